/*
 * Confirmation dialog for one purchase. setView stores the product. clickAgree sends a JSON
 * purchase message through DomClient's connection and locks the buttons. purchaseResult unlocks
 * them, refreshes the products after a fully paid purchase, or opens the ducats panel for the
 * shortfall.
 */
using System.Collections.Generic;
using UnityEngine;

public class StoreTopConfirmPurchase : MonoBehaviour
{
    /// <summary>
    /// Set by clickAgree and cleared only by purchaseResult, so Agree and Cancel do nothing while a
    /// purchase is pending.
    /// </summary>
    bool pBlockButton = false;
    private string pProduct = string.Empty;

    public void setView(string product)
    {
        pProduct = product;
        gameObject.SetActive(true);
    }

    public void clickAgree()
    {
        if (pBlockButton)
            return;

        pBlockButton = true;
        gameObject.SetActive(false);

        string ret = "{ \"message\":\"purchase\", \"product\":\"" + pProduct + "\" }";
        DomClient.i().conn.sendController(ret, false);
    }

    public void purchaseResult(Dictionary<string, string> dic)
    {
        // All four keys must be present in dic, because a missing key throws KeyNotFoundException.
        if (dic["result"] == "OK" && dic["ducatsPaid"] == dic["ducatsCost"])
        {
            DomUser.i().sendGetProducts();
        }
        else if (dic["ducatsToBuy"] != "0")
        {
            // Short of ducats: the store offers the ducats still needed.
            transform.parent.GetComponent<StoreTopMenu>().pBuyDucats.setViewDucats(int.Parse(dic["ducatsToBuy"]));
        }
        pBlockButton = false;
        gameObject.SetActive(false);
    }

    public void clickCancel()
    {
        if (pBlockButton)
            return;

        pProduct = string.Empty;
        gameObject.SetActive(false);
    }
}
