/*
 * Holds the signed-in player's profile, currencies and store prices in a lazily created singleton,
 * and sends profile and collection requests to the server controller. LoginManager fills it
 * through setupLoggedIn and the token fields, and setLoggedOut resets it to a guest with default
 * prices. Prices come from either the fixed table in getProductsDefault or the server's
 * getProducts reply, which getProductsResult copies key by key into a new dictionary. setProducts
 * and setDucats push new values to the main menu store bar when a MainMenu instance exists.
 * Outgoing JSON is built by string concatenation, with user text passed through
 * DomUtils.cleanForJSON.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;

public class DomUser
{

	#region Variables Members
    private static DomUser _instance = null;

	public string pToken = string.Empty;
	public string playerName;
    public string playerEmail = string.Empty;
	private string pPlayerId = string.Empty;
	public string authAgent = "local";
    private string pSecret;
    public string pAvatar;
    /// <summary>
    /// Raw node taken from the login reply. saveCrossDevicePlayerPref sends updates but does not
    /// change this field.
    /// </summary>
    public JSONNode pCrossDevicePlayerPref;

    private int pDucats;
    private int pCoins;
    private int pVictoryTokens;
    public int pFavors;
    /// <summary>
    /// Maps product name to price string. A value may also be "unavailable" or "owned", which
    /// getProductPrice treats as 0. hasProducts reports false until setProducts has run.
    /// </summary>
    private Dictionary<string, string> pProducts;
    public List<Kingdom> userKingdoms;

    public bool isCampaignGame = false;
    public bool isCampaignGameRematch = false;

    public int currentAct = 0;
    public int currentLevel = 0;
    public bool isContinueButton = false; //set true is we jump to gameplay, so MainMenu will know

    public string currentSet = string.Empty;

    //ducats
    private List<DataDucats> pPricesDucats = new List<DataDucats>();
	#endregion

	#region Methods Members
    public bool hasProducts()
    {
        return(pProducts != null);
    }

    public static DomUser i()
    {
		if (_instance == null) {
			_instance = new DomUser ();
		}
		return _instance;
	}

    /// <summary>
    /// Returns the first tier whose amount covers the request, so it is the smallest fit only if
    /// tiers are in ascending order. With tiers 100, 500 and 1000, a request of 300 returns the 500
    /// tier, and a request above 1000 returns null.
    /// </summary>
    public DataDucats getPrices(int ducats)
    {
        for(int i = 0; i < pPricesDucats.Count; i++)
        {
            if(ducats <= pPricesDucats[i].amount)
            {
                return pPricesDucats[i];
            }
        }
        return null;
    }

    public string getPlayerId()
    {
        return pPlayerId;
    }

    #endregion

	#region Unity Methods
	void Awake()
    {
		_instance = this;

        setLoggedOut();
	}

    /// <summary>
    /// Replaces the tier list with the entries of body.tiers named ducats and skips all other
    /// entries. The server's order is kept, and getPrices depends on that order.
    /// </summary>
    public void doneDucatsTier(JSONNode aDucatsTiersResult)
    {

        var vNode = aDucatsTiersResult["body"];
        pPricesDucats.Clear();
        var vArrayNode = vNode["tiers"].AsArray;

        foreach (JSONNode vDucatsNode in vArrayNode)
        {
            string name = vDucatsNode["name"].Value;

            if (name == "ducats")
            {
                DataDucats vDucat = new DataDucats();
                vDucat.idBraintree = vDucatsNode["idBraintree"].Value;
                vDucat.price = vDucatsNode["price"].AsFloat;
                vDucat.amount = vDucatsNode["amount"].AsInt;
                pPricesDucats.Add(vDucat);
            }
        }

    }

    /// <summary>
    /// Built fresh on every call, so a caller may modify the result without affecting other
    /// callers.
    /// </summary>
    public Dictionary<string, string> getProductsDefault()
    {
        Dictionary<string, string> vProducts = new Dictionary<string, string>();

		vProducts.Add("Dark Ages", "200");
		vProducts.Add("Walled Village", "15");
		vProducts.Add("Alchemy", "75");
		vProducts.Add("Prosperity", "150");
		vProducts.Add("Cornucopia", "75");
		vProducts.Add("Guilds", "75");
		vProducts.Add("Hinterlands", "150");
		vProducts.Add("Adventures", "150");
		vProducts.Add("Seaside", "150");
		vProducts.Add("Governor", "15");
		vProducts.Add("Prince", "15");
		vProducts.Add("Stash", "15");
		vProducts.Add("Black Market", "15");
        vProducts.Add("Favor", "1");
		vProducts.Add("Envoy", "15");
		vProducts.Add("Intrigue", "150");
		vProducts.Add("Summon", "15");
        vProducts.Add("Complete My Collection", "1280");
        // The store reads both subscription keys; the account's own offers come with getProducts.
        vProducts.Add("Subscription 2016", "unavailable");
        vProducts.Add("Subscription 30 Days", "unavailable");

        return vProducts;
    }

    /// <summary>
    /// Also resets the ducat balance to 0, because setProducts sets both the balance and the table.
    /// </summary>
    public void setProductsDefault()
    {
        setProducts(0, getProductsDefault());
    }

    /// <summary>
    /// Guest state: name Guest, every balance 0, and token, id and secret cleared. Default prices
    /// are restored, and mInitSession is called with the three flags that loginSuccess takes from
    /// the reply (paid, experienced, firstPlay), all false here.
    /// </summary>
    public void setLoggedOut()
    {
        playerName = "Guest";
        playerEmail = string.Empty;
        pAvatar = string.Empty;
        pDucats = 0;
        pFavors = 0;
        pCoins = 0;
        pToken = string.Empty;
        pPlayerId = string.Empty;
        pSecret = string.Empty;
        pVictoryTokens = 0;

        userKingdoms = null;

        setProductsDefault();
        DomClient.i().pAATKitController.mInitSession(false, false, false);
    }

    public void getProfile()
    {
        DomClient.i().conn.sendController("{\"message\":\"getProfile\"}");
    }

    public void updateProfileAvatar(string avatar)
    {
        // The avatar is stored locally before the server has confirmed it.
        pAvatar = avatar;
        string content = "{\"message\":\"updateProfile\", \"avatarId\":\"" + DomUtils.cleanForJSON(avatar) + "\"}";
        DomClient.i().conn.sendController(content);
    }

    /// <summary>
    /// The name is always sent. An empty email is left out, and so is a null or empty password. For
    /// name X and email Y the content is {"message":"updateProfile", "name":"X", "email":"Y"}.
    /// </summary>
    public void updateProfile(string name, string email, string password = null)
    {
        string vEmail = string.Empty;
        if (email != string.Empty)
        {
            vEmail = ", \"email\":\"" + DomUtils.cleanForJSON(email) + "\"";
        }
        var content = "{\"message\":\"updateProfile\", \"name\":\"" + DomUtils.cleanForJSON(name) + "\"" + vEmail;
        if (!string.IsNullOrEmpty(password))
        {
            content = content + ", \"password\":\"" + DomUtils.cleanForJSON(password) + "\"";
        }
        content = content + "}";
        DomClient.i().conn.sendController(content);
    }

    public void getOwnedExpansions()
    {
        DomClient.i().conn.sendController("{\"message\":\"getOwnedExpansions\"}");
    }

    public void getKingdomDecks()
    {
        DomClient.i().conn.sendController("{\"message\":\"getDecks\"}");
    }

    public void getExpansionsAndCards()
    {
        DomClient.i().conn.sendController("{\"message\":\"getOwnedExpansionsAndCards\"}");
    }

    public void getCampaignLevel(string set, string act)
    {
        // act is inserted as a raw JSON number, so it must already be numeric text. set is escaped
        // and quoted.
        DomClient.i().conn.sendController("{\"message\":\"getCampaignLevel\", \"set\":\"" + DomUtils.cleanForJSON(set) + "\", \"act\":" + act + "}");
    }

	public int getCoins()
	{
		return pCoins;
	}

    public int getDucats()
    {
        return pDucats;
    }

    public int getVictoryTokens()
    {
        return pVictoryTokens;
    }

	/// <summary>
	/// A null playerId keeps the previous id. loginSuccess passes zero for all three balances.
	/// </summary>
	public void setupLoggedIn(string name, string avatar, string playerId, int ducats, int coins, int victoryTokens)
	{
		playerName = name;
        pAvatar = avatar;
        pDucats = ducats;
		pCoins = coins;
        pVictoryTokens = victoryTokens;
		if(playerId != null) 
		{
            pPlayerId = playerId;
		}
	}

    /// <summary>
    /// Drops the first two characters and wraps the rest in braces so it parses as a JSON object.
    /// This matches fragments like , "fbtoken":"abc", which become {"fbtoken":"abc"} and give
    /// pSecret abc. token wins over fbtoken, and if neither exists pSecret keeps its value. The
    /// null checks rely on SimpleJSON comparing a missing member equal to null. An input shorter
    /// than two characters makes Substring throw.
    /// </summary>
    public void setSecret(string secret)
    {

        string vSecret = secret.Substring(2);

        vSecret = vSecret.Insert(0, "{");
        vSecret = vSecret.Insert(vSecret.Length, "}");

        JSONNode vJSON = JSON.Parse(vSecret);

        if (vJSON["token"] != null)
        {
            vSecret = vJSON["token"].ToString();
            vSecret = vSecret.Trim(new char[] { '"' });
            pSecret = vSecret;
        }
        else if(vJSON["fbtoken"] != null)
        {
            vSecret = vJSON["fbtoken"].ToString();
            vSecret = vSecret.Trim(new char[] { '"' });
            pSecret = vSecret;
        }
    }

    public string getSecret()
    {
        return pSecret;
    }

    /// <summary>
    /// The store bar is updated only when MainMenu.i() returns a menu.
    /// </summary>
    public void setDucats(int ducats)
    {
        pDucats = ducats;
        MainMenu vMenu = MainMenu.i();
        if (vMenu != null)
        {
            vMenu.pStoreTop.setDucats(ducats);
        }
    }
    //SEND MESSAGE
    public void sendGetProducts()
    {
        // The reply goes to getProductsResult.
        MessageManager.sendMessage("getProducts", null, getProductsResult);
    }

    public void saveCrossDevicePlayerPref(string playerPref)
    {
        MessageManager.sendMessage("crossDevicePlayerPref", playerPref, saveCrossDevicePlayerPrefResult);
    }

    public void saveCrossDevicePlayerPrefResult(JSONNode data)
    {
        if(data["result"].Value == "OK")
        {
        }
    }

    /// <summary>
    /// Only an OK reply changes state. Favor is not among the copied keys, so after this reply
    /// getProductPrice returns 0 for it. The expiration entry is added only when the reply carries
    /// a non-empty one.
    /// </summary>
    public void getProductsResult(JSONNode data)
    {
        if(data["result"].Value == "OK")
        {
            int vDucats = data["ducats"].AsInt;
            Dictionary<string, string> vProducts = new Dictionary<string, string>();
            
			vProducts.Add("Dark Ages", data["products"]["Dark Ages"].Value);
            vProducts.Add("Walled Village", data["products"]["Walled Village"].Value);
            vProducts.Add("Alchemy", data["products"]["Alchemy"].Value);
            vProducts.Add("Prosperity", data["products"]["Prosperity"].Value);
            vProducts.Add("Cornucopia", data["products"]["Cornucopia"].Value);
            vProducts.Add("Guilds", data["products"]["Guilds"].Value);
            vProducts.Add("Hinterlands", data["products"]["Hinterlands"].Value);
            vProducts.Add("Adventures", data["products"]["Adventures"].Value);
            vProducts.Add("Seaside", data["products"]["Seaside"].Value);
			vProducts.Add("Governor", data["products"]["Governor"].Value);
			vProducts.Add("Prince", data["products"]["Prince"].Value);
			vProducts.Add("Stash", data["products"]["Stash"].Value);
			vProducts.Add("Black Market", data["products"]["Black Market"].Value);
			vProducts.Add("Envoy", data["products"]["Envoy"].Value);
            vProducts.Add("Summon", data["products"]["Summon"].Value);
			vProducts.Add("Intrigue", data["products"]["Intrigue"].Value);
            vProducts.Add("Complete My Collection", data["products"]["Complete My Collection"].Value);
            vProducts.Add("Subscription 2016", data["products"]["Subscription 2016"].Value);
            vProducts.Add("Subscription 30 Days", data["products"]["Subscription 30 Days"].Value);

            if (data["expiration"].Value != string.Empty)
            {
                vProducts.Add("expiration", data["expiration"].Value);
            }

            setProducts(vDucats, vProducts);
        }

    }

    /// <summary>
    /// Replaces the whole table reference instead of merging, then mirrors both values to the store
    /// bar if the menu exists.
    /// </summary>
    public void setProducts(int ducats, Dictionary<string, string> products)
    {
        pDucats = ducats;
        pProducts = products;

        MainMenu vMenu = MainMenu.i();
        if (vMenu != null)
        {
            vMenu.pStoreTop.setProducts(ducats, products);
        }
    }

    public Dictionary<string, string> getProducts()
    {
        return pProducts;
    }

    /// <summary>
    /// Returns 0 for a null table, an unknown product, "unavailable" or "owned". Any other value
    /// must parse as an int, or int.Parse throws. With the default table, Alchemy gives 75.
    /// </summary>
    public int getProductPrice(string product)
    {
        if (pProducts != null)
        {
            if (pProducts.ContainsKey(product))
            {
                string str = pProducts[product];
                if (str == "unavailable" || str == "owned")
                {
                    return 0;
                }
                else
                {
                    return int.Parse(str);
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Compares against the cached balance, which changes only through setupLoggedIn, setProducts
    /// or setDucats.
    /// </summary>
    public bool hasDucats(int ducats)
    {
        return (pDucats >= ducats);
    }

    public bool hasCoins(int coins)
    {
        return (pCoins >= coins);
    }

	public bool hasVictoryTokens(int victoryTokens)
	{
        return (pVictoryTokens >= victoryTokens);
	}

    public void payCurrency(string item)
    {
        // DomClient is flagged as purchasing before IAPManager receives the item.
        DomClient.i().pIsPurchase = true;
        IAPManager.i().purchase(item);
    }

    public bool getSideLogToggledPreference()
    {
        // Stored as 0 or 1 in PlayerPrefs, and a missing key counts as off.
        return PlayerPrefs.GetInt("sidelog_toggled", 0) == 1;
    }

    public void setSideLogToggledPreference(bool val)
    {
        PlayerPrefs.SetInt("sidelog_toggled", System.Convert.ToInt32(val));
        PlayerPrefs.Save();
    }
    #endregion
}
