/*
 * Panel for buying ducats. setTextBuy fetches a price for each fixed pack amount and can add one
 * extra pack sized to exactly the bundle shortfall. setHighlight marks the first pack that covers
 * a required amount. clickBuy pays for the pack at a button index. pDucats is rebuilt by
 * setTextBuy, so it must run before setHighlight or clickBuy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoreTopDucats : MonoBehaviour
{
    public Button pButtonClose;
    public GameObject pButtonComplete;
    public List<Text> pTextBuy;
    public Text pTitle;

    public List<DataDucats> pDucats; //price and amount
    public List<GameObject> pDucatsHighlight;
    /// <summary>
    /// pTextBuy needs one more entry than this list, for the shortfall pack.
    /// </summary>
    List<int> pDucatsAmount = new List<int>() { 15, 80, 160, 450, 700 };

    void Start()
    {
        
    }

    private void setTextBuy()
    {
        pDucats = new List<DataDucats>();
        int count = pDucatsAmount.Count;
        for (int i = 0; i < count; i++)
        {
            pDucats.Add(DomUser.i().getPrices(pDucatsAmount[i]));
            pTextBuy[i].text = "$" + pDucats[i].price + " for " + pDucats[i].amount;
        }

        string complete = string.Empty;
        if (DomConfig.getSubscriptions())
        {
            // The bundle key depends on the subscription setting.
            complete = DomUser.i().getProducts()["Subscription 2016"];
        }
        else
        {
            complete = DomUser.i().getProducts()["Complete My Collection"];
        }
        // The extra pack is hidden when the bundle is owned, unavailable or already affordable.
        if (complete == "owned" || complete == "unavailable" || DomUser.i().getDucats() >= int.Parse(complete))
        {
            pButtonComplete.SetActive(false);
        }
        else
        {
            // Example: bundle "500" with 120 ducats held requests a pack of 380 at index 5.
            pDucats.Add(DomUser.i().getPrices(int.Parse(complete) - DomUser.i().getDucats()));
            pTextBuy[count].text = "$" + pDucats[count].price + " for " + pDucats[count].amount;
            pButtonComplete.SetActive(true);
        }
    }

    public void setView()
    {
        pTitle.text = "You have " + DomUser.i().getDucats() + " Ducats. Buy now?";

        setTextBuy();
        // With isHighlight false, every highlight is turned off.
        setHighlight(0, false);
        // The parent is activated if needed, so this panel can appear when it is opened from
        // elsewhere.
        if (!transform.parent.gameObject.activeSelf)
        {
            transform.parent.gameObject.SetActive(true);
        }
        gameObject.SetActive(true);
    }

    public void setHighlight(int ducats, bool isHighlight)
    {
        int end = pDucats.Count - 1;
        for (int i = 0; i <= end; i++)
        {
            // Scans in list order and highlights the first pack that is at least the needed amount
            // and no larger than the last pack. Setting isHighlight to false limits the result to
            // one highlighted pack. Example: needing 100 from 15, 80, 160, 450 and 700 marks 160.
            if (isHighlight && pDucats[i].amount >= ducats && pDucats[end].amount >= pDucats[i].amount)
            {
                isHighlight = false;
                pDucatsHighlight[i].SetActive(true);
            }
            else
            {
                pDucatsHighlight[i].SetActive(false);
            }
        }
    }

    public void setViewDucats(int ducats)
    {
        pTitle.text = "You have " + DomUser.i().getDucats() + " Ducats. To make this purchase requires at least " + ducats + " more Ducats. Buy now?";

        setTextBuy();
        setHighlight(ducats, true);
        gameObject.SetActive(true);
    }

    public void setViewDText(string title)
    {
        pTitle.text = title;

        setTextBuy();
        gameObject.SetActive(true);
    }

	void Update () {
	
	}

    public void clickBack()
    {
        gameObject.SetActive(false);
    }
    
    public void capture(int ducats)
    {
        Application.CaptureScreenshot("Capture/ducats" + ducats + ".png");
    }

    public void clickBuy(int button)
    {
		// Index 5 exists only while the shortfall pack is shown.
		DomUser.i().payCurrency("ducats_" + pDucats[button].amount);
    }
}
