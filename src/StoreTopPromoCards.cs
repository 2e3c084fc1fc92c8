/*
 * Shows a promo screen with one buy button per id in pCardId. setView pushes the screen with
 * addToStack and fills the buttons from DomUser's product map. A button is hidden when its id is
 * "owned" and otherwise shows a looked-up price. clickBuy hands the chosen id to the parent
 * StoreTopMenu's purchase, and setViewCard opens the zoom card.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class StoreTopPromoCards : ScreenWithBackButton {

    public StoreTopZoomCard pCard;
    /// <summary>
    /// pBtnCards, pBtnTextCards and pBtnImageDucats are parallel to pCardId: entry i of each
    /// belongs to pCardId[i], so each list needs at least pCardId.Count entries.
    /// </summary>
    public List<Button> pBtnCards;
    public List<Text> pBtnTextCards;
    public List<Image> pBtnImageDucats;
    public List<string> pCardId;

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
        for(int i=0; i<pCardId.Count; i++)
        {
            // The dictionary indexer throws if an id is absent. Any value other than "owned" goes
            // through int.Parse as the index given to getPrices.
            if(products[pCardId[i]] == "owned")
            {
                pBtnCards[i].gameObject.SetActive( false );
            }
            else
            {
                // The ducat icon is only ever hidden here, so a buy button always shows just the
                // dollar price.
                pBtnImageDucats[i].gameObject.SetActive( false );
                pBtnTextCards[i].text = "Unlock for $" + DomUser.i().getPrices(int.Parse(products[pCardId[i]])).price;
                pBtnCards[i].gameObject.SetActive( true );
            }
        }
    }

    void Update() {

    }

    public void clickBack()
    {
        removeFromStack( this );
        gameObject.SetActive( false );
    }

    public void clickBuy(int promo)
    {
        StoreTopMenu ducatPopUp = transform.parent.GetComponent<StoreTopMenu>();
        ducatPopUp.purchase( pCardId[promo] );
    }

    public void setViewCard(string cardName)
    {
        pCard.setCard( cardName );
        pCard.gameObject.SetActive( true );
    }

}
