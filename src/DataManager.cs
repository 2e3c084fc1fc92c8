/*
 * Loads card, card-type and avatar data from JSON text assets under Resources into a lazily
 * created singleton, then answers lookups from it. i() creates the hosting GameObject on first
 * use, and Awake sets the instance before running the three loaders. Cards are indexed twice, by
 * nameId and by display name, and both entries point at the same DataCard object.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class DataManager : MonoBehaviour {
	private static DataManager _instance = null;
	public static DataManager i() {
		if( _instance == null ) {
			// Added to an object of its own, so Awake runs, sets _instance and loads the data.
			GameObject go = new GameObject("DataManager");
			go.AddComponent<DataManager>();
		}
		return _instance;
	}

	private Dictionary<string, DataCard> pDataCards;
	private Dictionary<string, DataCard> pDataCardsFromNames;
	private List<string> pAvatarMaleIds = new List<string>();
	private List<string> pAvatarFemaleIds = new List<string>();
	
    public JSONNode pCardTypes;

	// -----------------------------------------------
	// MonoBehaviour
	// -----------------------------------------------
	void Awake () {
		_instance = this;
		loadCards();
        loadCardTypes();
        loadAvatar();
	}
	// MonoBehaviour
	// -----------------------------------------------

    public List<string> loadCardsSet(string setId)
    {
        List<string> cardNames = new List<string>();
        foreach (var card in pDataCards)
        {
            // Matching is a substring test on the card's set field, so setId "x" matches any set
            // value that contains "x-".
            if (card.Value.pDataCard["set"].Value.Contains(setId + "-"))
            {
                cardNames.Add(card.Key);
            }
        }
        // The returned ids are sorted alphabetically, not kept in file order.
        cardNames.Sort();
        return cardNames;
    }

	private void loadAvatar() {
    	TextAsset jsonFile = Resources.Load<TextAsset>("json/avatar");        
    	JSONNode data = JSON.Parse( jsonFile.text );
    	JSONArray avatares = data["avatar"].AsArray;
       
        foreach (JSONNode av in avatares.Childs) {
        	string gender = av["Gender"].Value;
			string avatarId = av["id"].Value;

			// Any gender other than exactly "Male", including a missing one, goes into the female
			// list.
			if (gender == "Male") {
				pAvatarMaleIds.Add(avatarId);
			} else {
				pAvatarFemaleIds.Add(avatarId);
			}
        }
	}


	private void loadCards() {
		pDataCards = new Dictionary<string, DataCard>();
		pDataCardsFromNames = new Dictionary<string, DataCard>();
    	
    	TextAsset jsonFile = Resources.Load<TextAsset>("json/cards");
        
        
    	JSONNode data = JSON.Parse( jsonFile.text );
    	JSONArray itemCards = data["cards"].AsArray;
       
        foreach(JSONNode card in itemCards.Childs) {
        	string nameId = card["nameId"].Value;       	

        	// Dictionary.Add throws on a repeated nameId or name, so both must be unique across
        	// the file.
        	pDataCards.Add( nameId, new DataCard(card) );
        	pDataCardsFromNames.Add( card["name"]["0"].Value, pDataCards[ nameId ] );
        }
	}
    
    private void loadCardTypes()
    {
        TextAsset fileTxt = Resources.Load<TextAsset>("json/cardTypes");
        JSONNode data = JSON.Parse(fileTxt.text);
        pCardTypes = data["cardTypes"];
    }

	public DataCard getDataCard( string id ) {
		if( pDataCards.ContainsKey( id ) ) {
			return pDataCards[id];
		} else if( id == "ruins" ) {
			return getDataCard("ruinedMarket");
		}

		return null;
	}

	public DataCard getDataCardFromName( string name ) {
		if( pDataCardsFromNames.ContainsKey( name ) ) {
			return pDataCardsFromNames[ name ];
		}

		return null;
	}

	/// <summary>
	/// Returns the live list, so changes a caller makes are visible to every later caller.
	/// </summary>
	public List<string> getAvatarMaleIds() {
		return pAvatarMaleIds;
	}

	public List<string> getAvatarFemaleIds() {
		return pAvatarFemaleIds;
	}
}
