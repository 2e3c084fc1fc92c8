/*
 * Plain data holders for avatars, buttons, card-fan placement, chat lines, purchasable amounts and
 * game-over results. Only the chat and game-over types have constructors, and the game-over ones
 * copy fields out of a JSON node and also keep the node itself.
 */
using UnityEngine;
using SimpleJSON;

public class DataAvatar {	
	public string pGender;
	public string pId;
}
    
public class DataButton {  public string pName;  public string pImage;  public string pId;  public string pText;}
public class DataCardFan { public Vector3 pPos; public Vector3 pRot; }

public class DataChat
{
    public string pFromStr;
    public string pFrom;
    public string pStr;
    public string pAvatarId;

    /// <summary>
    /// The parameter order (fromStr, str, from, avatarId) differs from the field order, so check
    /// call sites before reordering or adding arguments.
    /// </summary>
    public DataChat(string fromStr, string str, string from, string avatarId)
    {
        this.pFromStr = fromStr;
        this.pFrom = from;
        this.pStr = str;
        this.pAvatarId = avatarId;
    }
}

/// <summary>
/// Has no constructor, so its fields stay at zero or null until a caller sets them.
/// </summary>
public class DataDucats
{
    public int amount;
    public float price;
    public string idBraintree;
}


public class DataGameOverCardVictory
{
    public JSONNode pData;
    public int pCount;
    public int pVp;
    public string pName;

    public DataGameOverCardVictory(JSONNode data)
    {
        this.pCount = data["count"].AsInt;
        this.pVp = data["victoryPoints"].AsInt;
        this.pName = data["name"].Value;
        this.pData = data;
    }
}

public class DataGameOverPlayer
{
    public JSONNode pData;
    public int pId;
    public bool pResign;
    public bool pQuit;
    public bool pBot;
    public int pVp;
    public int pRank;
    public string pName;
    public System.Collections.Generic.List<DataGameOverCardVictory> pCardInfos;

    public DataGameOverPlayer(JSONNode data)
    {
        // pId holds the playerIndex value.
        this.pId = data["playerIndex"].AsInt;
        this.pName = data["playerName"].Value;
        this.pVp = data["victoryPoints"].AsInt;
        this.pResign = data["resign"].AsBool;
        this.pQuit = data["quit"].AsBool;
        this.pBot = data["bot"].AsBool;
        this.pRank = data["rank"].AsInt;
        JSONArray cards = data["cardInfos"].AsArray;

        // Each child of cardInfos becomes one DataGameOverCardVictory, kept in JSON order.
        this.pCardInfos = new System.Collections.Generic.List<DataGameOverCardVictory>();
        foreach (JSONNode card in cards.Childs)
        {
            DataGameOverCardVictory cardInfo = new DataGameOverCardVictory(card);
            this.pCardInfos.Add(cardInfo);
        }
        this.pData = data;
    }
}
