/*
 * Top store screen that holds its sub-panels. Product updates go to the collection, the promo
 * cards, and the set info panel when it is visible. checkComplete chooses what to show: the
 * subscriptions view when DomConfig enables subscriptions, otherwise the sets-and-promo view if
 * the bundle price is 0. clickBack pops the back stack. When the store was opened from the
 * campaign, it reopens Adventures and hides only after that screen is active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoreTopMenu : ScreenWithBackButton
{
    public GameObject pAddDucats;
    public StoreTopPromoCards pPromoCards;
    public StoreTopCollection pCollection;
    public StoreTopSets pSets;
    public StoreTopSets pSetsAndPromo;
    public StoreTopSubscriptions pSubscriptions;
    public StoreTopSets pSetsSubscriptions;
    public StoreTopSetInfo pSetInfo;
    public StoreTopSetInfoCards pSetInfoCards;
    public StoreTopDucats pBuyDucats;
    public StoreTopConfirmPurchase pConfirm;
    public Text pDucats;

    public StoreTopStandalonePurchase pStandalonePurchase;

    private bool pReturnCampaign = false;

    public override void closeScreen()
    {
        clickBack();
    }

    private void Awake()
    {
        if (!DomConfig.getSubscriptions())
        {
            // The sets-and-promo panel starts visible only when the bundle price is 0.
            pSetsAndPromo.gameObject.SetActive(DomUser.i().getProductPrice("Complete My Collection") == 0);
        }
        pAddDucats.SetActive(false);
    }

    void Start()
    {

    }

    public void setCurrency(int ducats, int coins, int victoryTokens)
    {
        // Only the ducat count is shown. The coins and victory tokens are not displayed.
        pDucats.text = string.Empty + ducats;
    }

    public void setDucats(int ducats)
    {
        pDucats.text = string.Empty + ducats;
    }

    public void setProducts(int ducats, Dictionary<string, string> products)
    {
        pDucats.text = string.Empty + ducats;

        checkComplete();
        pCollection.setProducts(ducats, products);
        pPromoCards.setProducts(ducats, products);
        // The set info panel is refreshed only while it is visible.
        if (pSetInfo.gameObject.activeSelf)
        {
            pSetInfo.setProducts(ducats, products);
        }
    }

    public void purchase(string product)
    {
        // Pays directly through DomUser without the confirmation dialog.
        DomUser.i().payCurrency(product);
    }

    public void clickSets()
    {
        pSets.setView();
    }

    public void setViewGuest()
    {
        setView();
    }

    public void setView()
    {
        checkComplete();
        gameObject.SetActive(true);
        ScreenWithBackButton.addToStack(this);
    }

    public void setViewCampaign()
    {
        setView();
        // Set after setView so that clickBack returns to the campaign.
        pReturnCampaign = true;
    }

    void checkComplete()
    {
        if (DomConfig.getSubscriptions())
        {
            pSubscriptions.setView();
        }
        else
        {
            // A price of 0 shows the sets-and-promo panel. Any other price closes it.
            if (DomUser.i().getProductPrice("Complete My Collection") == 0)
            {
                pSetsAndPromo.setView();
            }
            else
            {
                pSetsAndPromo.clickBack();
            }
        }
    }

    public void setViewSubscriptions()
    {
        // Closes the set info panel and the subscription set list if they are open.
        if (pSetInfo.gameObject.activeSelf)
        {
            pSetInfo.clickBack();
        }
        if (pSetsSubscriptions.gameObject.activeSelf)
        {
            pSetsSubscriptions.clickBack();
        }
    }

    void Update()
    {

    }

    public void clickBack()
    {
        ScreenWithBackButton.removeFromStack(this);
        if (pReturnCampaign)
        {
            // Cleared first, so the next back press simply hides the screen.
            pReturnCampaign = false;
            MainMenu mm = MainMenu.i();
            if (mm != null)
            {
                mm.clickAdventures();
                // The coroutine runs on this object, which stays active until Adventures is
                // showing.
                StartCoroutine(waitAdventuresForExit());
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    IEnumerator waitAdventuresForExit()
    {
        // Polls every 0.1 seconds. MainMenu.i() must stay non-null during the wait.
        while (!MainMenu.i().pAdventures.gameObject.activeSelf)
        {
            yield return new WaitForSeconds(0.1f);
        }
        gameObject.SetActive(false);
    }

    public void clickAdd_currency()
    {
        pBuyDucats.setView();
    }

    public void clickTerms_of_Services()
    {
        MainMenu.i().clickTerms_of_Services();
    }
}
