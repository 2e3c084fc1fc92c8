using UnityEngine;

public class FadeInFadeOut : MonoBehaviour 
{
    [SerializeField]
    private CanvasGroup canvasGroup = null;

    private bool fadingEnabled;

    //enables the script to fade the canvasgroup.
    public void setFadingEnabled(bool enabled)
    {
        fadingEnabled = enabled;

        //if the user wants it to stop fading, return it to regular alpha
        if(!enabled)
        {
            canvasGroup.alpha = 1;
        }
    }

	// every frame, use sin to increase/decrease alpha amount
	void Update () 
    {
        if(fadingEnabled)
        {
            // Alpha swings between 0.3 and 1.0; the period is pi / 2, about 1.57 s.
            canvasGroup.alpha = (Mathf.Abs(Mathf.Sin(Time.time * 2)) * 0.7f) + 0.3f;
        }
	}
}
