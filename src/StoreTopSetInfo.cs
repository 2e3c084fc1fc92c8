/*
 * Shows the detail page for one expansion set named by string. setView fills the title,
 * description, sprite, events button and unlock button, reading the product map from DomUser.
 * setViewCampaign does the same but marks that the page was opened from a campaign, which changes
 * what clickBack does. The see-cards, see-events and buy actions all go through the parent
 * StoreTopMenu using the stored set name. getButton and getDesc switch on that name, and an
 * unknown name gets a null sprite and an empty description.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class StoreTopSetInfo : ScreenWithBackButton {

    public Sprite btn_set_adventures;
    public Sprite btn_set_alchemy;
    public Sprite btn_set_cornucopia;
    public Sprite btn_set_dark_ages;
    public Sprite btn_set_guilds;
    public Sprite btn_set_hinterlands;
    public Sprite btn_set_intrigue;
    public Sprite btn_set_prosperity;
    public Sprite btn_set_seaside;

    public Image pImgSet;
    public Text pTitle;
    public Text pTextCards;
    public Text pText2;

    public Button pButtonUnlock;
    public Text pTextUnlock;
    public Image pImageDucatsUnlock;

    /// <summary>
    /// The current set name, set only by setView. getButton, getDesc, getCards, setProducts and the
    /// click handlers all read it, so setView must run before any of them.
    /// </summary>
    private string pSet;
    /// <summary>
    /// True only after setViewCampaign. It makes clickBack return to the Adventures menu and close
    /// the whole store instead of just hiding this page.
    /// </summary>
    private bool pReturnCampaign = false;
    /// <summary>
    /// Events button root, shown only for the "Adventures" set.
    /// </summary>
    public GameObject pGOEvents;

    public override void closeScreen() {
        clickBack();
    }

    public void setCards()
    {
    }

    /// <summary>
    /// setView runs first because it resets pReturnCampaign to false and clears pText2. Setting
    /// both afterwards keeps the campaign message and flag.
    /// </summary>
    public void setViewCampaign(string setName)
    {
        setView( setName );
        pText2.text = "Before you can play the "+setName+" campaign, you must purchase the "+setName+" set.";
        pReturnCampaign = true;
    }

    public void setView(string setName)
    {
        pGOEvents.SetActive( setName == "Adventures");
        pReturnCampaign = false;
        pSet = setName;
        pTitle.text = pSet;
        pTextCards.text = getDesc();
        pText2.text = string.Empty;

        Dictionary<string, string> products = DomUser.i().getProducts();
        // The product map must contain the set name or this throws. The value is "unavailable",
        // "owned" or an integer string used as a price index.
        string price = products[ pSet ];
        if(price == "unavailable" || price == "owned")
        {
            pButtonUnlock.gameObject.SetActive( false );
        }
        else
        {
            // The ducat icon is hidden but never re-shown here, so the unlock label is
            // dollar-only.
            pImageDucatsUnlock.gameObject.SetActive( false );
            // "Dark Ages" gets a fixed price label and skips the getPrices lookup; every other set
            // parses its product value.
            if(setName == "Dark Ages")
                pTextUnlock.text = "Unlock for $18.99";
            else
                pTextUnlock.text = "Unlock for $" + DomUser.i().getPrices(int.Parse(price)).price;
            pButtonUnlock.gameObject.SetActive( true );
        }

        pImgSet.sprite = getButton();
        // pText2 is cleared again at the end, so any message must be set after setView returns, as
        // setViewCampaign does.
        pText2.text = string.Empty;
        gameObject.SetActive( true );
        addToStack( this );
    }

    /// <summary>
    /// Maps pSet to its sprite field. Names outside the nine listed fall to default and return
    /// null.
    /// </summary>
    Sprite getButton()
    {
        switch(pSet)
        {
            case "Adventures": return btn_set_adventures;
            case "Alchemy": return btn_set_alchemy;
            case "Cornucopia": return btn_set_cornucopia;
            case "Dark Ages": return btn_set_dark_ages;
            case "Guilds": return btn_set_guilds;
            case "Hinterlands": return btn_set_hinterlands;
            case "Intrigue": return btn_set_intrigue;
            case "Prosperity": return btn_set_prosperity;
            case "Seaside": return btn_set_seaside;
            default:
                break;
        }

        return null;
    }

    /// <summary>
    /// Repeats the unlock-button rules of setView for the set already stored in pSet, taking a
    /// fresh product map; the ducats argument is not read.
    /// </summary>
    public void setProducts(int ducats, Dictionary<string, string> products)
    {
        string price = products[pSet];
        if(price == "unavailable" || price == "owned")
        {
            pButtonUnlock.gameObject.SetActive( false );
        }
        else
        {
            pImageDucatsUnlock.gameObject.SetActive( false );
            if(pSet == "Dark Ages")
                pTextUnlock.text = "Unlock for $18.99";
            else
                pTextUnlock.text = "Unlock for $" + DomUser.i().getPrices(int.Parse(price)).price;
            pButtonUnlock.gameObject.SetActive( true );
        }
    }

    /// <summary>
    /// Returns a fixed blurb and card list per set name. Any other name, including one never set,
    /// yields an empty string.
    /// </summary>
    public string getDesc()
    {
        switch(pSet)
        {
            case "Adventures":    return "Life is either a daring adventure or nothing. You're not sure which, but at least you've narrowed it down.\nAdventures includes the most unique cards of any set. Unlock a three-act campaign, 20 different Event cards, and these kingdom/upgrade cards: Amulet, Artificer, Bridge Troll, Caravan Guard, Champion, Coin of the Realm, Disciple, Distant Lands, Dungeon, Duplicate, Fugitive, Gear, Giant, Guide, Haunted Woods, Hero, Hireling, Lost City, Magpie, Messenger, Miser, Page, Peasant, Port, Ranger, Ratcatcher, Raze, Relic, Royal Carriage, Soldier, Storyteller, Swamp Hag, Teacher, Transmogrify, Treasure Hunter, Treasure Trove, Warrior, Wine Merchant.";
            case "Alchemy":       return "There are strange things going on in your basement laboratories.\nUnlock a one-act campaign and these cards: Alchemist, Apothecary, Apprentice, Familiar, Golem, Herbalist, Philosopher's Stone, Possession, Potion, Scrying Pool, Transmute, Vineyard.";
            case "Cornucopia":    return "Autumn. It seemed like the summer would never end, but that fortune teller was right. It's over.\nUnlock a one-act campaign and these cards: Bag of Gold, Diadem, Fairgrounds, Farming Village, Followers, Fortune Teller, Hamlet, Harvest, Horn of Plenty, Horse Traders, Hunting Party, Jester, Menagerie, Princess, Remake, Tournament, Trusty Steed, Young Witch.";
            case "Dark Ages":     return "Times have been hard.\nUnlock a four-act campaign and these cards: Altar, Armory, Band of Misfits, Bandit Camp, Beggar, Catacombs, Count, Counterfeit, Cultist, Death Cart, Feodum, Forager, Fortress, Graverobber, Hermit, Hunting Grounds, Ironmonger, Junk Dealer, Knights, Marauder, Market Square, Mystic, Pillage, Poor House, Procession, Rats, Rebuild, Rogue, Sage, Scavenger, Squire, Storeroom, Urchin, Vagrant, Wandering Minstrel.";
            case "Guilds":        return "Jobs, everyone’s worried about jobs.\nUnlock a one-act campaign and these cards: Advisor, Baker, Butcher, Candlestick Maker, Doctor, Herald, Journeyman, Masterpiece, Merchant Guild, Plaza, Soothsayer, Stonemason, Taxman.";
            case "Hinterlands":   return "The world is big and your kingdom small — it is time to stretch your borders.\nUnlock a three-act campaign and these cards: Border Village, Cache, Cartographer, Crossroads, Develop, Duchess, Embassy, Farmland, Fool's Gold, Haggler, Highway, Ill-gotten Gains, Inn, Jack of all Trades, Mandarin, Margrave, Noble Brigand, Nomad Camp, Oasis, Oracle, Scheme, Silk Road, Spice Merchant, Stables, Trader, Tunnel.";
            case "Intrigue":      return "There are secret plots brewing, you're sure of it.\nUnlock a three-act campaign and these cards: Baron, Bridge, Conspirator, Coppersmith, Courtyard, Duke, Great Hall, Harem, Ironworks, Masquerade, Mining Village, Minion, Nobles, Pawn, Saboteur, Scout, Secret Chamber, Shanty Town, Steward, Swindler, Torturer, Trading Post, Tribute, Upgrade, Wishing Well.";
            case "Prosperity":    return "Ah, money. There's nothing like the sound of coins clinking in your hands.\nUnlock a three-act campaign and these cards: Bank, Bishop, City, Contraband, Counting House, Expand, Forge, Goons, Grand Market, Hoard, King's Court, Loan, Mint, Monument, Mountebank, Peddler, Quarry, Rabble, Royal Seal, Talisman, Trade Route, Vault, Venture, Watchtower, Worker's Village.";
            case "Seaside":       return "All you ask is a tall ship and a star to steer her by.\nUnlock a three-act campaign and these cards: Ambassador, Bazaar, Caravan, Cutpurse, Embargo, Explorer, Fishing Village, Ghost Ship, Haven, Island, Lighthouse, Lookout, Merchant Ship, Native Village, Navigator, Outpost, Pearl Diver, Pirate Ship, Salvager, Sea Hag, Smugglers, Tactician, Treasure Map, Treasury, Warehouse, Wharf.";
        }

        return string.Empty;
    }

    /// <summary>
    /// Joins store card display names with ", " and closes with a period. For example, two ids with
    /// names A and B give "A, B.", and no cards give an empty string.
    /// </summary>
    public string getCards()
    {
        List<string> cards = StoreCard.getCardsStore( pSet );
        string cardsStr = string.Empty;
        for(int i=0; i<cards.Count; i++)
        {
            if(i > 0)
            {
                cardsStr += ", ";
            }
            cardsStr += DataManager.i().getDataCard( cards[i] ).pName;
        }
        if(cards.Count > 0)
        {
            cardsStr += ".";
        }
        return cardsStr;
    }

    /// <summary>
    /// In campaign mode, with a MainMenu present, Adventures is opened first and the coroutine
    /// closes the store once that menu is active. Without a MainMenu, the page and the parent store
    /// are closed at once.
    /// </summary>
    public void clickBack()
    {
        removeFromStack( this );
        if(pReturnCampaign)
        {
            MainMenu menu = MainMenu.i();
            if(menu != null)
            {
                menu.clickAdventures();
                StartCoroutine( waitAdventuresForExit() );
            }
            else
            {
                gameObject.SetActive(false);
                StoreTopMenu storeTop = transform.parent.GetComponent<StoreTopMenu>();
                storeTop.clickBack();
            }
        }
        else
        {
            gameObject.SetActive( false );
        }
    }

    /// <summary>
    /// Polls every 0.1 seconds until MainMenu's Adventures object is active. Only then are this
    /// page and the store top closed, so they stay up until Adventures is showing.
    /// </summary>
    IEnumerator waitAdventuresForExit()
    {
        while(!MainMenu.i().pAdventures.gameObject.activeSelf)
        {
            yield return new WaitForSeconds(0.1f);
        }
        gameObject.SetActive( false );
        MainMenu.i().pStoreTop.clickBack();
    }

    public void clickSeeEvents()
    {
        StoreTopMenu storeTop = transform.parent.GetComponent<StoreTopMenu>();
        // The "_Events" suffix tells StoreTopSetInfoCards.setInfo to strip it and load the event
        // list instead of the set's cards.
        storeTop.pSetInfoCards.setInfo( pSet+ "_Events" );
    }

    public void clickSeeCards()
    {
        StoreTopMenu storeTop = transform.parent.GetComponent<StoreTopMenu>();
        storeTop.pSetInfoCards.setInfo( pSet );
    }

    public void clickBuy()
    {
        StoreTopMenu storeTop = transform.parent.GetComponent<StoreTopMenu>();
        // Purchase is keyed by the set name, the same string used as the product map key.
        storeTop.purchase( pSet );
    }
}
