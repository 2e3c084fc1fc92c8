/*
 * Animates a row of indicator images by moving a single blue highlight along them, and shows
 * itself either at once or after a delay. show with showNow false only starts a pending timer.
 * onUpdateCheckToShow must be called each frame from outside to advance it, and it activates the
 * object after loadingDelay seconds. hide cancels a pending show as well as hiding. On phones the
 * indicator is drawn at double scale.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingIndicator : MonoBehaviour
{
    [SerializeField] private Image[] indicators;
    [SerializeField] private Sprite blackIndicator;
    [SerializeField] private Sprite blueIndicator;

    /// <summary>
    /// Fixed steps between moves of the highlight.
    /// </summary>
    public int frequency = 30;

    private int currentValue;

    private int currentIndicator;

    [SerializeField] private Text loadingMessage;
    [SerializeField] private Text actionMessage;

    public bool waitingToShow = false;

    private float loadingTimer = 0f;
    private static float loadingDelay = 1.5f;

    void Start() {
        this.currentValue = 0;
        this.currentIndicator = 0;
    }

    /// <summary>
    /// Time accumulates only while something calls this, since the object is still inactive while
    /// it waits.
    /// </summary>
    public void onUpdateCheckToShow() {
        if(waitingToShow && !gameObject.activeSelf) {
            loadingTimer += Time.deltaTime;
            if(loadingTimer >= loadingDelay) {
                if(DomConfig.isPhone())
                    transform.localScale = new Vector3(2.0f, 2.0f, 1.0f);
                gameObject.SetActive(true);
                waitingToShow = false;
            }
        }
    }

    /// <summary>
    /// With frequency 30, every 30th fixed step turns the current image black and the next one
    /// blue, wrapping to the first after the last.
    /// </summary>
    void FixedUpdate()
    {
        this.currentValue++;
        if (this.currentValue >= this.frequency)
        {
            this.indicators[currentIndicator].sprite = this.blackIndicator;
            this.currentIndicator++;
            if (this.currentIndicator >= this.indicators.Length)
            {
                this.currentIndicator = 0;
            }
            this.indicators[currentIndicator].sprite = this.blueIndicator;
            this.currentValue = 0;
        }
    }

    /// <summary>
    /// Texts change only for non-null arguments; if already visible or pending, nothing else
    /// happens.
    /// </summary>
    public void show(string message, bool showNow = false, string subMessage = null) {
        if(loadingMessage != null && message != null)
            loadingMessage.text = message;
        if(actionMessage != null && subMessage != null)
            actionMessage.text = subMessage;

        if(gameObject.activeSelf == false && !waitingToShow) {
            if(showNow) {
                if(DomConfig.isPhone())
                    transform.localScale = new Vector3(2.0f, 2.0f, 1.0f);
                gameObject.SetActive(true);
                waitingToShow = false;
            } else {
                waitingToShow = true;
                loadingTimer = 0f;
            }
        }
    }

    public void hide() {
        waitingToShow = false;
        if(gameObject.activeSelf == true) {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Tapping disconnects the client and shows an error.
    /// </summary>
    public void tapAction()
    {
        DomClient.i().disconnectAndShowError();
    }
}
