/*
 * Plain notice panel. setView shows a text, by default a browser-purchase message, and clickCancel
 * hides it, with no back-stack calls.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreTopStandalonePurchase : MonoBehaviour {

    public Text pDesc;

    public void setView(string desc = "A browser window has been activated to continue the purchase process and upon successful completion the Ducats will be added to your account.")
    {
        pDesc.text = desc;
        gameObject.SetActive( true );
    }

    public void clickCancel()
    {
        gameObject.SetActive( false );
    }
}
