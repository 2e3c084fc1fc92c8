/*
 * Collection screen that lists owned products and the products still to unlock, and offers the
 * "Complete My Collection" bundle. When subscriptions are enabled, setView hands off to the parent
 * StoreTopMenu. Otherwise it pushes this screen on the back stack and fills it from DomUser.
 * clickUnlock also purchases through the parent menu.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoreTopCollection : ScreenWithBackButton
{
    public Button pButtonUnlock;
    public Image pImageUnlock;
    public Text pTextUnlock;
    public Text pOwn;

    public override void closeScreen()
    {
        clickBack();
    }

    public void setView()
    {
        if (DomConfig.getSubscriptions())
        {
            // The parent object must carry a StoreTopMenu.
            StoreTopMenu parent = transform.parent.GetComponent<StoreTopMenu>();
            parent.setViewSubscriptions();
            return;
        }
        ScreenWithBackButton.addToStack(this);
        setProducts(DomUser.i().getDucats(), DomUser.i().getProducts());
        gameObject.SetActive(true);
    }

    public void setProducts(int ducats, Dictionary<string, string> products)
    {
        string own = "You already own: ";
        string sOwn = string.Empty;
        bool comma = false;

        List<string> owned = new List<string>();
        List<string> unlock = new List<string>();

        foreach (var x in products)
        {
            // A value of "owned" goes to the owned list, and any value except "unavailable" goes
            // to the unlock list. The bundle entry itself is left out of both.
            if (x.Value == "owned" && x.Key != "Complete My Collection")
            {
                owned.Add(x.Key);
            }
            else if (x.Value != "unavailable" && x.Key != "Complete My Collection")
            {
                unlock.Add(x.Key);
            }
        }

        // "Base Set" is always added, so the owned sentence is always shown.
        owned.Add("Base Set");

        // Example: {Seaside: owned, Intrigue: "300"} produces "You already own: Base Set,
        // Seaside.\nYou will unlock: Intrigue."
        owned.Sort();
        unlock.Sort();

        foreach (string x in owned)
        {
            if (comma) { own += ", "; } else { comma = true; }
            own += x;
        }
        own += ".";

        if (comma)
            sOwn += own;

        string uOwn = "You will unlock: ";
        comma = false;

        foreach (string x in unlock)
        {
            if (comma) { uOwn += ", "; } else { comma = true; }
            uOwn += x;
        }
        uOwn += ".";

        if (sOwn != string.Empty)
        {
            sOwn += "\n";
        }
        if (comma)
        {
            sOwn += uOwn;
        }
        else
        {
            sOwn += "You have unlocked all cards.";
        }

        pOwn.text = sOwn;

        // The products map must contain this key. A value that is not "owned" or "unavailable"
        // must parse as an int, which is passed to getPrices.
        string c = products["Complete My Collection"];
        if (c == "owned" || c == "unavailable")
        {
            pButtonUnlock.gameObject.SetActive(false);
        }
        else
        {
            pImageUnlock.gameObject.SetActive(false);
            pTextUnlock.text = "Unlock for $" + DomUser.i().getPrices(int.Parse(c)).price;
            pButtonUnlock.gameObject.SetActive(true);
        }
    }

    public void clickBack()
    {
        ScreenWithBackButton.removeFromStack(this);
        gameObject.SetActive(false);
    }

    public void clickUnlock()
    {
        StoreTopMenu st = transform.parent.GetComponent<StoreTopMenu>();
        st.purchase("Complete My Collection");
    }
}
