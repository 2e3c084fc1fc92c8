/*
 * One slot of the selected-cards panel. drawCard instantiates a store card prefab under the
 * holder, scales it, places it at the anchor, hides its optional toggle and routes clicks to
 * clickSelectedCardDelegate. deleteCard destroys that card and shows the empty background again.
 */
using UnityEngine;
using UnityEngine.UI;

public class KingdomCardHolder : MonoBehaviour
{

    public delegate void clickedSelectedCard(StoreCard card);

    [SerializeField]
    private Image background;
    [SerializeField]
    private Button closeButton;
    [SerializeField]
    private Transform cardHolder;
    public bool isEventHolder;
    public GameObject storeCardPrefab;
    public GameObject cardGO;

    private string cName = string.Empty;
    private StoreCard card;
    public clickedSelectedCard clickSelectedCardDelegate;

    void setBackgroundActive(bool active)
    {
        background.gameObject.SetActive(active);
    }

    public KingdomCardHolder drawCard(string cardName, float scale, bool showCloseButton = true)
    {
        cName = cardName;
        cardGO = GameObject.Instantiate(storeCardPrefab);
        card = cardGO.GetComponent<StoreCard>();
        card.setCard(cardName);
        cardGO.SetActive(true);

        cardGO.transform.SetParent(cardHolder);

        // Scales are reset after parenting so that the requested scale is the one applied. The
        // zero anchoredPosition puts the card at the holder's anchor.
        UIUtils.resetScales(cardGO.transform);
        cardGO.transform.localScale = new Vector3(scale, scale, 1);
        RectTransform rect = cardGO.GetComponent<RectTransform>();
        rect.anchoredPosition = Vector3.zero;
        card.optionalToggle.gameObject.SetActive(false);

        Button btn = cardGO.GetComponent<Button>();

        // The delegate is read at click time, so one assigned after drawCard still receives the
        // click.
        btn.onClick.AddListener(delegate { clickCard(cardName); });

        setBackgroundActive(false);
        closeButton.gameObject.SetActive(showCloseButton);
        return this;
    }

    public void changeScale(float newScale)
    {
        if (cardGO != null)
        {
            cardGO.transform.localScale = new Vector3(newScale, newScale, 1);
        }
    }


    /// <summary>
    /// Leaves cName null rather than empty, so getCardName returns null after deletion but
    /// string.Empty before any card is drawn.
    /// </summary>
    public void deleteCard()
    {
        if (cardGO != null)
        {
            GameObject.Destroy(cardGO);
        }
        setBackgroundActive(true);
        card = null;
        cName = null;
        clickSelectedCardDelegate = null;
        closeButton.gameObject.SetActive(false);
    }

    public string getCardName()
    {
        return cName;
    }

    void clickCard(string cardName)
    {
        if (clickSelectedCardDelegate != null)
        {
            clickSelectedCardDelegate(card);
        }
    }
}
