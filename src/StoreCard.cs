/*
 * Shows one card in the UI by cloning a template CardBuilderCard, and holds static tables that map
 * set names to card ids. setCard only records the name and shows the loader, and the next Update
 * builds the clone, so a card is built one frame after it is chosen. The hasTexture flag links the
 * two steps: setCard clears it and Update sets it before building. On the static side, getCards is
 * the master list; getCardsStore and getCardsKingdom filter its result, and getExpansionForCard
 * inverts it into a lazily built reverse map.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class StoreCard : MonoBehaviour
{
	/// <summary>
	/// Reverse map from card id to expansion, shared by every instance and built on the first
	/// getExpansionForCard call.
	/// </summary>
	private static Dictionary<string,string> cardToExpansion = null;
	/// <summary>
	/// Order in which the reverse map is filled. Each name must match a case in getCards, because
	/// an unmatched name gets an empty list and its cards never enter the map.
	/// </summary>
	private static List<string> ALL_EXPANSIONS = new List<string>{"Base", "Alchemy", "Cornucopia", "Dark Ages", "Guilds", "Hinterlands", "Intrigue",
			"Prosperity", "Seaside", "Adventures", "Promos"};
	/// <summary>
	/// Ids reported by isEvent: the Adventures ids from getEvents plus "summon", which getEvents
	/// lists under Promos. The lookup is case-sensitive, so ids must match exactly.
	/// </summary>
	private static HashSet<string> ALL_EVENTS = new HashSet<string>{"alms", "borrow", "quest", "save", "scoutingParty", "travellingFair", "bonfire",
			"expedition", "ferry", "plan", "mission", "pilgrimage", "ball", "raid", "seaway", "trade", "lostArts", "training", "inheritance",
			"pathfinding", "summon"};
    public RectTransform rectTransform;
    public CanvasGroup canvasGroup;
    public Toggle optionalToggle;
    public bool selectable;
    public bool canBeSelected;
    /// <summary>
    /// Chooses the full display modes (FRONT/BACK) or the half modes (HALFIMAGE/HALFBACK) in
    /// createCard.
    /// </summary>
    public bool pIsFullCard = false;
    public Image pLoader;
    public string pName = null;
	/// <summary>
	/// Cached lower-case form of pName, cleared by setCard so it is rebuilt for the new name.
	/// </summary>
	public string pNameLower = null;
    public CardBuilderCard pPrefabCard;
    /// <summary>
    /// The clone currently shown. setCard destroys it before a new one is built.
    /// </summary>
    private CardBuilderCard pOldCard = null;
    /// <summary>
    /// False means Update still has to build a clone for pName.
    /// </summary>
    private bool hasTexture;
	public GameObject optionalCardCounter;

    private void Start()
    {
		hasTexture = false;
        // A name set in the Inspector goes through setCard, so it is built by the first Update.
        if (pName != null)
        {
            setCard(pName);
        }
    }

	public string getLowerCaseName()
	{
		// pName must be non-null here, because ToLowerInvariant on null throws
		// NullReferenceException.
		if (pNameLower == null) {
			pNameLower = pName.ToLowerInvariant();
		}
		return pNameLower;
	}

	public void setCard(string aName)
	{
		// DestroyImmediate removes the old clone at once, so the old and new clones are never both
		// under the parent.
		if (pOldCard != null)
			DestroyImmediate(pOldCard.gameObject);

        pName = aName;
		pNameLower = null;

        if (pLoader != null)
        {
            pLoader.gameObject.SetActive(true);
        }
        // The clone is not built here. Clearing the flag makes the next Update build it.
        hasTexture = false;
	}

    private void Update()
    {
        if (!hasTexture)
        {
            if (pName != null)
            {
                // The flag is set before createCard, so each setCard leads to exactly one clone.
                hasTexture = true;
                createCard(pName);
                if (pLoader != null)
                {
                    pLoader.gameObject.SetActive(false);
                }
            }
        }
    }

    private void createCard(string id)
    {
        // Clones the template with its world position and rotation. The template itself is never
        // changed.
        Transform t = Instantiate(pPrefabCard.transform, pPrefabCard.transform.position, pPrefabCard.transform.rotation);
        // Attaches the clone to the template's parent through DomUtils.AddParentLast, and the
        // scale is then copied to match the template.
        DomUtils.AddParentLast(t, pPrefabCard.transform.parent);
        t.localScale = pPrefabCard.transform.localScale;
        pOldCard = t.GetComponent<CardBuilderCard>();

        t.name = "Card: " + id;
        // An id that starts with "back", for example "backRed", shows the card back and never
        // reaches pOldCard.setCard. Any other id is passed to setCard as a card name.
        if (pIsFullCard == true)
        {
            if (id.StartsWith("back"))
            {
                pOldCard.setDisplayMode("BACK");
            }
            else
            {
                pOldCard.setCard(id);
                pOldCard.setDisplayMode("FRONT");
            }
        }
        else
        {
            // pIsHalf is set for both half modes, the back as well as the image.
            pOldCard.pIsHalf = true;
            if (id.StartsWith("back"))
            {
                pOldCard.setDisplayMode("HALFBACK");
            }
            else
            {
				// Size is assigned before setCard, so the card is built at these dimensions.
				pOldCard.pWidth = 159f;
				pOldCard.pHeight = 138f;
                pOldCard.setCard(id);
                pOldCard.setDisplayMode("HALFIMAGE");
            }
        }
        pOldCard.gameObject.SetActive(true);
        
        // In Unity UI, later siblings draw on top. Moving the toggle and the counter last keeps
        // them above the clone that was just added.
        if (optionalToggle != null)
        {
            optionalToggle.transform.SetAsLastSibling();
        }
		if(optionalCardCounter != null){
			optionalCardCounter.transform.SetAsLastSibling();
		}
    }

	/// <summary>
	/// getCards returns a new list on each call, so removing the "knights" pile here changes no
	/// other caller's list. Names other than "Dark Ages" pass through unchanged.
	/// </summary>
	public static List<string> getCardsStore(string setName){
		List<string> ret = getCards(setName);
		if(setName == "Dark Ages"){
			ret.Remove("knights");
		}
		return ret;
	}

	/// <summary>
	/// Example: "chapel" appears only in the Base list, so the lookup returns "Base".
	/// </summary>
	public static string getExpansionForCard(string cardName)
	{
		// "summon" is in no getCards list, so it is answered before the map is used.
		if (cardName == "summon") {
			return "Promos";
		}
		if (cardToExpansion == null) {
			cardToExpansion = new Dictionary<string,string>();
			foreach (string expansion in ALL_EXPANSIONS) {
				foreach (string card in getCards(expansion)) {
					// Dictionary.Add throws ArgumentException on a duplicate key, so each card id
					// must appear in only one expansion list.
					cardToExpansion.Add(card, expansion);
				}
			}
		}
		// The indexer throws KeyNotFoundException for an id that is not in the map, such as an
		// Adventures event id.
		return cardToExpansion[ cardName ];
	}

	/// <summary>
	/// Splits an expansion's cards into named groups. Cornucopia, Alchemy and Guilds give empty
	/// lists, and any unknown name gives null rather than the empty list that getCards returns.
	/// </summary>
	public static List<string> getCardsForSubExpansion(string setName){
		switch(setName)
		{
		case "Seaside 1": return new List<string>(new string[]{"ambassador","bazaar","caravan","cutpurse","embargo","nativeVillage","outpost","pearlDiver",
				"salvager","smugglers","treasury","warehouse","wharf"});
		case "Seaside 2": return new List<string>(new string[]{"explorer","fishingVillage","ghostShip","haven","island","lighthouse","lookout","merchantShip",
				"navigator","pirateShip","seaHag","tactician","treasureMap"});

		case "Intrigue 1": return new List<string>(new string[]{"coppersmith","duke","greatHall","harem","ironworks","masquerade","nobles","scout","shantyTown",
				"torturer","tribute","upgrade","wishingWell"});
		case "Intrigue 2": return new List<string>(new string[]{"baron","bridge","conspirator","courtyard","miningVillage","minion","pawn","saboteur","secretChamber",
				"steward","swindler","tradingPost"});

		case "Prosperity 1": return new List<string>(new string[]{"bank","bishop","city","expand","forge","goons","grandMarket","kingsCourt","monument","peddler",
				"tradeRoute","vault","workersVillage"});
		case "Prosperity 2": return new List<string>(new string[]{"contraband","countingHouse","hoard","loan","mint","mountebank","quarry","rabble","royalSeal",
				"talisman","venture","watchtower"});

		case "Dark Ages 1": return new List<string>(new string[]{"vagrant","sage","armory","fortress","ironmonger","procession","scavenger","count","banditCamp",
				"cultist","altar","bandOfMisfits"});
		case "Dark Ages 2": return new List<string>(new string[]{"beggar","forager","deathCart","feodum","rats","wanderingMinstrel","catacombs","junkDealer","mystic",
				"pillage","rebuild","marketSquare"});
		case "Dark Ages 3": return new List<string>(new string[]{"poorHouse","squire","storeroom","marauder","counterfeit","graverobber","rogue","huntingGrounds",
				"hermit","urchin","knights"});
		case "Cornucopia": return new List<string>(new string[]{});
		
		case "Hinterlands 1": return new List<string>{"duchess","foolsGold","develop","scheme","nomadCamp","spiceMerchant","trader","cache","illGottenGains","stables",
				"borderVillage","mandarin","haggler"};
		case "Hinterlands 2": return new List<string>{"crossroads","oasis","oracle","tunnel","jackOfAllTrades","nobleBrigand","silkRoad","cartographer","embassy","highway",
				"inn","margrave","farmland"};

		case "Alchemy": return new List<string>(new string[]{});
		case "Guilds": return new List<string>(new string[]{});
		}
		
		return null;
	}

	/// <summary>
	/// Gives the group names that getCardsForSubExpansion accepts. Single-group expansions return
	/// their own name. Base, Adventures, Promos and unknown names return null.
	/// </summary>
	public static List<string> getSubexpansionsForExpansion(string setName){
		switch(setName)
		{
		case "Alchemy": return new List<string>(new string[]{"Alchemy"});
		case "Cornucopia": return new List<string>(new string[]{"Cornucopia"});
	
		case "Dark Ages": return new List<string>(new string[]{"Dark Ages 1", "Dark Ages 2", "Dark Ages 3"});

		case "Guilds": return new List<string>(new string[]{"Guilds"});
		case "Hinterlands": return new List<string>{"Hinterlands 1", "Hinterlands 2"};
		case "Intrigue": return new List<string>{"Intrigue 1", "Intrigue 2"};
		case "Prosperity": return new List<string>{"Prosperity 1", "Prosperity 2"};
		
		case "Seaside": return new List<string>{"Seaside 1", "Seaside 2"};
		}
		
		return null;
	}

	/// <summary>
	/// For Dark Ages, removes the ten individual knight ids and keeps the single "knights" pile.
	/// This is the reverse of getCardsStore, which keeps the individuals and drops the pile.
	/// </summary>
	public static List<string> getCardsKingdom(string setName){
		List<string> ret = getCards(setName);
		if(setName == "Dark Ages"){
			ret.Remove("dameAnna");
			ret.Remove("dameJosephine");
			ret.Remove("dameMolly");
			ret.Remove("dameNatalie");
			ret.Remove("dameSylvia");
			ret.Remove("sirBailey");
			ret.Remove("sirDestry");
			ret.Remove("sirMartin");
			ret.Remove("sirMichael");
			ret.Remove("sirVander");
		}
		return ret;
	}

    /// <summary>
    /// Accepts the aliases "Base Set" and "Promo Cards". It builds a new list on every call, so
    /// callers can mutate the result. An unknown name yields an empty list, never null.
    /// </summary>
    private static List<string> getCards(string setName)
    {
        switch(setName)
        {
		case "Adventures": return new List<string>{"amulet","artificer","bridgeTroll","caravanGuard","champion","coinOfTheRealm","disciple","distantLands",
                "dungeon","duplicate","fugitive","gear","giant","guide","hauntedWoods","hero","hireling","lostCity","magpie","messenger","miser","page",
                "peasant","port","ranger","ratcatcher","raze","relic","royalCarriage","soldier","storyteller","swampHag","teacher","transmogrify",
                "treasureHunter","treasureTrove","warrior","wineMerchant"};
        case "Alchemy": return new List<string>{"alchemist","apothecary","apprentice","familiar","golem","herbalist","philosophersStone","possession",
                "potion","scryingPool","transmute","university","vineyard"};
        case "Base": case "Base Set": return new List<string>{"adventurer","bureaucrat","cellar","chancellor","chapel","councilRoom","feast","festival",
                "gardens","laboratory","library","market","militia","mine","moat","moneylender","remodel","smithy","spy","thief","throneRoom","village",
                "witch","woodcutter","workshop"};
        case "Cornucopia": return new List<string>{"bagOfGold","diadem","fairgrounds","farmingVillage","followers","fortuneTeller","hamlet","harvest",
                "hornOfPlenty","horseTraders","huntingParty","jester","menagerie","princess","remake","tournament","trustySteed","youngWitch"};
        case "Dark Ages": return new List<string>{"abandonedMine","altar","armory","banditCamp","bandOfMisfits","beggar","catacombs","count",
                "counterfeit","cultist","dameAnna","dameJosephine","dameMolly","dameNatalie","dameSylvia","deathCart","feodum","forager","fortress",
                "graverobber","hermit","hovel","huntingGrounds","ironmonger","junkDealer","knights","madman","marauder","marketSquare","mercenary",
                "mystic","necropolis","overgrownEstate","pillage","poorHouse","procession","rats","rebuild","rogue","ruinedLibrary","ruinedMarket",
                "ruinedVillage","sage","scavenger","sirBailey","sirDestry","sirMartin","sirMichael","sirVander","spoils","squire","storeroom","survivors",
                "urchin","vagrant","wanderingMinstrel"};
		case "Guilds": return new List<string>{"advisor", "baker", "butcher", "candlestickMaker", "doctor", "herald", "journeyman", "masterpiece", 
                "merchantGuild", "plaza", "soothsayer", "stonemason", "taxman"};
		case "Hinterlands": return new List<string>{"borderVillage","cache","cartographer","crossroads","develop","duchess","embassy",
                "farmland","foolsGold","haggler","highway","illGottenGains","inn","jackOfAllTrades","mandarin","margrave",
				"nobleBrigand","nomadCamp","oasis","oracle","scheme","silkRoad","spiceMerchant","stables","trader","tunnel"};
		case "Intrigue": return new List<string>{"baron", "bridge","conspirator","coppersmith","courtyard","duke","greatHall","harem","ironworks",
                "masquerade","miningVillage","minion","nobles","pawn","saboteur","scout","secretChamber","shantyTown","steward","swindler",
                "torturer","tradingPost","tribute","upgrade","wishingWell"};
		case "Prosperity": return new List<string>{"bank","bishop","city","colony","contraband","countingHouse","expand","forge",
                "goons","grandMarket","hoard","kingsCourt","loan","mint","monument","mountebank","peddler","platinum","quarry","rabble",
                "royalSeal","talisman","tradeRoute","vault","venture","watchtower","workersVillage"};
		case "Seaside": return new List<string>{"ambassador","bazaar","caravan","cutpurse","embargo","explorer","fishingVillage",
                "ghostShip","haven","island","lighthouse","lookout","merchantShip","nativeVillage","navigator","outpost",
                "pearlDiver","pirateShip","salvager","seaHag","smugglers","tactician","treasureMap","treasury","warehouse","wharf"};
        case "Promo Cards": case "Promos": return new List<string>{"blackMarket","envoy","governor","prince","stash","walledVillage"};
        }
        return new List<string>();
    }

	public static bool isEvent(string cardName)
	{
		return ALL_EVENTS.Contains(cardName);
	}

    /// <summary>
    /// Only "Adventures" and "Promos"/"Promo Cards" have events. Any other name gets a new empty
    /// list.
    /// </summary>
    public static List<string> getEvents(string setName)
    {
        switch (setName)
        {
		case "Adventures": return new List<string>{"alms","borrow","quest","save","scoutingParty","travellingFair","bonfire","expedition",
                                                   "ferry","plan","mission","pilgrimage","ball","raid","seaway","trade","lostArts","training",
                                                   "inheritance","pathfinding"};
        case "Promo Cards": case "Promos": return new List<string>{"summon"};
        }
        return new List<string>();
    }
}
