/*
 * Shows the subscription offers using the product map from DomUser. The long-term offer's info
 * line uses DomSetting's end date. An optional "expiration" entry fills the expiration label. Buy
 * buttons send fixed product keys to the parent StoreTopMenu's purchase, and clickSets opens its
 * sets-subscription screen.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class StoreTopSubscriptions : ScreenWithBackButton {

    public GameObject pSubscription2016;
    public GameObject pSubscription30Days;
    public Text pInfoSubscription2016;
    public Text pTextSubscription2016;
    public Text pTextSubscription30Days;
    public Image pImageSubscription2016;
    public Image pImageSubscription30Days;
    public Text pTextExpiration;

    public override void closeScreen() {
        clickBack();
    }

    public void setView()
    {
        addToStack( this );
        setProducts( DomUser.i().getDucats(), DomUser.i().getProducts());
        gameObject.SetActive( true );
    }

    public void setProducts(int ducats, Dictionary<string, string> products)
    {
        string endDate = DomSetting.getEndDate();
        // An empty end date falls back to the fixed "through December 31" wording.
        if(endDate == string.Empty)
            pInfoSubscription2016.text = "Subscription from now\nthrough December 31";
        else
            pInfoSubscription2016.text = "Subscription from now\nuntil "+endDate;            

        // "expiration" is optional, unlike the two subscription keys read below, which must be
        // present or the indexer throws.
        if(products.ContainsKey("expiration"))
        {
            pTextExpiration.text = products["expiration"];
            pTextExpiration.gameObject.SetActive( true );
        }
        else
        {
            pTextExpiration.gameObject.SetActive( false );
        }
        
        // When "Subscription 2016" is "unavailable" or "owned", both offers are hidden and the
        // 30-day entry is not checked.
        if(products["Subscription 2016"] == "unavailable" || products["Subscription 2016"] == "owned")
        {
            pSubscription2016.SetActive( false );
            pSubscription30Days.SetActive( false );
        }
        else
        {
            // Both ducat icons are hidden, so the labels show only the dollar price from
            // getPrices.
            pImageSubscription2016.gameObject.SetActive( false );
            pImageSubscription30Days.gameObject.SetActive( false );
            pTextSubscription2016.text = "Unlock for $" + DomUser.i().getPrices(int.Parse(products["Subscription 2016"])).price;
            pSubscription2016.SetActive( true );

            // The 30-day offer is evaluated only when the 2016 offer is shown, using the same
            // "unavailable"/"owned"/price-index rules.
            if(products["Subscription 30 Days"] == "unavailable" || products["Subscription 30 Days"] == "owned")
            {
                pSubscription30Days.SetActive( false );
            }
            else
            {
                pTextSubscription30Days.text = "Unlock for $" + DomUser.i().getPrices(int.Parse(products["Subscription 30 Days"])).price;
                pSubscription30Days.SetActive( true );
            }
        }
    }

    public void clickBack()
    {
        removeFromStack( this );
        gameObject.SetActive( false );
    }

    public void clickSubscription2016()
    {
        StoreTopMenu ducatPopUp = transform.parent.GetComponent<StoreTopMenu>();
        ducatPopUp.purchase( "Subscription 2016" );
    }

    public void clickSets()
    {
        StoreTopMenu ducatPopUp = transform.parent.GetComponent<StoreTopMenu>();
        ducatPopUp.pSetsSubscriptions.setView();
    }

    public void clickSubscription30Days()
    {
        StoreTopMenu ducatPopUp = transform.parent.GetComponent<StoreTopMenu>();
        ducatPopUp.purchase( "Subscription 30 Days" );
    }
}
