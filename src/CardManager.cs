using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Game board of a match: owns every card zone by the name the server uses (pZones), builds the
/// supply piles and their pages, creates cards and moves, puts and takes them for the server
/// messages, and gates card input.
/// </summary>
public class CardManager : MonoBehaviour
{
    /// <summary>
    /// Supply overlay (CardSupply on the root) that CardZone.createInfo puts on supply and deck zones.
    /// </summary>
    public RectTransform cardSupplyPrefab;
    /// <summary>
    /// Card view template; the Card component is on the root or a child.
    /// </summary>
    public Transform cardPrefab;
    /// <summary>
    /// Parent of every zone; hidden when the game-over screen cleans the table.
    /// </summary>
    public GameObject pObjZones;
    /// <summary>
    /// Layer above the zones that flying cards are parented to.
    /// </summary>
    public Transform flyCard;
    /// <summary>
    /// Off-board spot: new cards come from here and cards to hidden piles fly here.
    /// </summary>
    public Transform outZoneCard;
    /// <summary>
    /// Pose that gained supply cards pause at on their way to discard or deck.
    /// </summary>
    public RectTransform zoomPurchases;

    public Dictionary<string, CardZone> pZones = new Dictionary<string, CardZone>();
    public string pBaneCard = string.Empty;

    private bool pInput = true;
    private List<GameObject> pSupplyPages = new List<GameObject>();
    private int pActivePage = 0;
    private bool pShow12Supplies = false;

    // The local player is always seat 0; player-owned zones are named "<area>.<seat>".
    private static List<string> matNames = new List<string> { "nativeVillageMat", "islandMat", "durationMat", "tavernMat", "inheritanceMat" };
    // Piles shown beside the kingdom, on every supply page.
    private static List<string> baseCards = new List<string> { "copper", "silver", "gold", "platinum", "potion", "curse", "estate", "duchy", "province", "colony" };

    private const float ZONE_WIDTH = 106f;
    private const float ZONE_HEIGHT = 160f;
    private const float SUPPLY_WIDTH = 147f;
    private const float SUPPLY_HEIGHT = 128f;
    // GamePlayMenuShowMore scrolls through up to nine cards and pages anything else five at a time.
    private const int SHOW_MORE_CARDS = 9;

    /// <summary>
    /// Card input gate, closed while menus, zoom, log or dialogs are open; the zones stop taking
    /// clicks and drags while it is closed.
    /// </summary>
    public bool pInputEnable
    {
        get { return pInput; }
        set
        {
            pInput = value;
            CanvasGroup group = pObjZones.GetComponent<CanvasGroup>();
            if (group == null)
            {
                group = pObjZones.AddComponent<CanvasGroup>();
            }
            group.blocksRaycasts = value;
        }
    }

    /// <summary>
    /// Zones are built in Start, after every Awake, because deck overlays and seat count come from
    /// the HUD. Supply piles come later with createZoneSupply.
    /// </summary>
    void Start()
    {
        Transform parent = pObjZones.transform;

        // Cards sent to the supply without a pile of their own. The zone gets no name, so its area
        // stays NONE: its cards are not drawn and not clickable.
        GameObject objSupply = new GameObject("supply", typeof(RectTransform));
        DomUtils.AddParentLast(objSupply.transform, outZoneCard);
        objSupply.transform.localPosition = Vector3.zero;
        CardZone supply = objSupply.AddComponent<CardZone>();
        supply.pCardSupply = null;
        supply.pTransForm = objSupply.GetComponent<RectTransform>();
        pZones["supply"] = supply;

        createZone<CardZone>("trash", parent, 430f, -60f);
        createZone<CardZonePlay>("play", parent, 0f, -60f);
        createZone<CardZoneDrag>("drag", parent, 0f, 0f);
        // The "show more" popup's cards lie in the popup's own zone, which shows them only while it is open; the
        // zone is made here, awake, and then moved there.
        DomUtils.AddParentLast(createZone<CardZoneShowMore>("showMore", parent, -312f, 0f).transform, GamePlayHud.i().pShowMore.pZone.transform);
        createZone<CardZoneStashes>("stashes", parent, 0f, 60f);
        createZone<CardZoneStashes>("stash", parent, 0f, -120f);
        createZone<CardZoneGlobalReveal>("globalReveal", parent, 0f, GamePlayBackgroudReveal.globalRevealY);
        createZone<CardZoneGlobalReveal>("globalRevealTwo", parent, 0f, GamePlayBackgroudReveal.globalRevealTwoY);
        createZone<CardZoneGlobalReveal>("globalRevealBlackMarket", parent, 0f, GamePlayBackgroudReveal.globalRevealY);
        // Trash and mat contents are shown here while GamePlayMenuTrash / GamePlayMenuMats are open.
        createZone<CardZoneTrashReveal>("trashReveal", parent, 0f, 0f);
        createZone<CardZoneTrashReveal>("revealMat", parent, 0f, 0f);

        // One set of player zones per seat panel of the HUD.
        int seats = GamePlayHud.i().pPlayers.Count;
        for (int i = 0; i < seats; i++)
        {
            float x = (i == 0) ? 0f : 560f;
            float y = (i == 0) ? -300f : 330f - 110f * (i - 1);
            if (i == 0)
            {
                createZone<CardZoneHand>("hand.0", parent, x, y);
            }
            else
            {
                createZone<CardZoneHandOpp>("hand." + i, parent, x, y);
            }
            createZone<CardZone>("deck." + i, parent, (i == 0) ? -430f : x, y);
            createZone<CardZone>("discard." + i, parent, (i == 0) ? 430f : x, y);
            createZone<CardZoneGlobalReveal>("reveal." + i, parent, x, (i == 0) ? GamePlayBackgroudReveal.globalRevealY : y);
            foreach (string mat in matNames)
            {
                createZone<CardZoneMats>(mat + "." + i, parent, (i == 0) ? -430f : x, (i == 0) ? -120f : y);
            }
        }
    }

    private T createZone<T>(string name, Transform parent, float x, float y, float width = ZONE_WIDTH, float height = ZONE_HEIGHT) where T : CardZone
    {
        GameObject obj = new GameObject(name, typeof(RectTransform));
        DomUtils.AddParentLast(obj.transform, parent);
        RectTransform rect = obj.GetComponent<RectTransform>();
        rect.localPosition = new Vector3(x, y, 0f);
        rect.localRotation = Quaternion.Euler(0, 0, 0);
        rect.localScale = new Vector3(1f, 1f, 1f);
        rect.sizeDelta = new Vector2(width, height);

        T zone = obj.AddComponent<T>();
        // A new zone has no overlay yet; setZone builds one for supply and deck zones.
        zone.pCardSupply = null;
        zone.setZone(name, rect);
        pZones[name] = zone;
        return zone;
    }

    /// <summary>
    /// Instantiates a card view inside the zone, already at the zone's pose; the caller adds it to
    /// the zone's list.
    /// </summary>
    public Card createCard(string cardName, CardZone zone)
    {
        Transform obj = Instantiate(cardPrefab, zone.getPos(), zone.getTransForm().rotation);
        Card card = obj.GetComponentInChildren<Card>();
        DomUtils.AddParentLast(card.transform, zone.transform);
        card.transform.position = zone.getPos();
        card.transform.localRotation = Quaternion.Euler(0, 0, 0);
        card.transform.localScale = zone.getScale();
        card.gameObject.SetActive(true);
        card.setCardZone(zone);
        card.setName(cardName);
        card.setFlySource();
        return card;
    }

    /// <summary>
    /// Builds the game's card renders and one supply pile per pile of the setup, once every card
    /// image is loaded. Base piles stay in view; the other piles are split into pages of 10, or of
    /// 12 when there are more than 10.
    /// </summary>
    public void createZoneSupply(List<string> cards)
    {
        CardBuilderCardManager.i().createCards(cards);

        // Grouped cards (knights, ruins, expandable groups) share one pile; a card that is not a
        // pile of the setup (shelters, heirlooms, ...) gets none.
        List<string> pilesNames = DomClient.i().nodeReceive.pPilesNames;
        List<string> piles = new List<string>();
        foreach (string card in cards)
        {
            string pile = getPileName(card);
            if (!piles.Contains(pile) && (pilesNames.Contains(card) || pilesNames.Contains(pile)))
            {
                piles.Add(pile);
            }
        }
        if (pilesNames.Contains("blackMarketDeck") && !piles.Contains("blackMarketDeck"))
        {
            piles.Add("blackMarketDeck");
        }

        List<string> kingdom = new List<string>();
        GameObject objBase = createSupplyContainer("supplyBase");
        int b = 0;
        foreach (string pile in baseCards)
        {
            if (piles.Contains(pile))
            {
                createSupply(pile, objBase.transform, -520f + (b / 5) * (SUPPLY_WIDTH + 4f), 300f - (b % 5) * (SUPPLY_HEIGHT + 4f), -1);
                b++;
            }
        }
        foreach (string pile in piles)
        {
            if (!baseCards.Contains(pile))
            {
                kingdom.Add(pile);
            }
        }

        pShow12Supplies = kingdom.Count > 10;
        int perPage = pShow12Supplies ? 12 : 10;
        int columns = perPage / 2;
        for (int k = 0; k < kingdom.Count; k++)
        {
            int page = k / perPage;
            if (page >= pSupplyPages.Count)
            {
                pSupplyPages.Add(createSupplyContainer("supplyPage" + page));
            }
            int col = (k % perPage) % columns;
            int row = (k % perPage) / columns;
            createSupply(kingdom[k], pSupplyPages[page].transform, 80f + (col - (columns - 1) * 0.5f) * (SUPPLY_WIDTH + 4f), 300f - row * (SUPPLY_HEIGHT + 4f), page);
        }
        setActiveSupplyPage(0);

        // Slot cards of the "show more" popup; it renames and hides them as needed.
        CardZone showMore = pZones["showMore"];
        for (int i = 0; i < SHOW_MORE_CARDS; i++)
        {
            showMore.moveCard(createCard("copper", showMore));
        }
    }

    private GameObject createSupplyContainer(string name)
    {
        GameObject obj = new GameObject(name, typeof(RectTransform));
        DomUtils.AddParentLast(obj.transform, pObjZones.transform);
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localRotation = Quaternion.Euler(0, 0, 0);
        obj.transform.localScale = new Vector3(1f, 1f, 1f);
        return obj;
    }

    private void createSupply(string pile, Transform parent, float x, float y, int page)
    {
        CardZone zone = createZone<CardZone>("supply." + pile, parent, x, y, SUPPLY_WIDTH, SUPPLY_HEIGHT);
        zone.pBlackMarketDeck = (pile == "blackMarketDeck");
        zone.pPage = page;
    }

    /// <summary>
    /// Pile a card belongs to: knights and ruins always share a pile, the prize and upgrade groups
    /// only with expandable piles.
    /// </summary>
    private string getPileName(string card)
    {
        if (card == "knights" || CardZone.cardsKnights.Contains(card))
        {
            return "knights";
        }
        if (card == "ruins" || CardZone.cardsRuins.Contains(card))
        {
            return "ruins";
        }
        if (DomConfig.expandablePiles)
        {
            if (card == "prizes" || isCardPrize(card))
            {
                return "prizes";
            }
            if (card == "pageUpgrades" || CardZone.cardsPageUpgrades.Contains(card))
            {
                return "pageUpgrades";
            }
            if (card == "peasantUpgrades" || CardZone.cardsPeasantUpgrades.Contains(card))
            {
                return "peasantUpgrades";
            }
        }
        return card;
    }

    /// <summary>
    /// Maps an area ("hand.0", "supply", "supply.&lt;pile&gt;", ...) to a key of pZones. A supply area
    /// without a pile uses name (card face or pile) and resolves to the pile holding it, or to the
    /// plain "supply" zone. Anything the board has no zone for gives the empty string.
    /// </summary>
    public string getCardZone(string area, string name)
    {
        if (area == "supply" || area.StartsWith("supply."))
        {
            string pile = (area.Length > 7) ? area.Substring(7) : string.Empty;
            if (pile == string.Empty)
            {
                pile = name;
            }
            string zone = "supply." + getPileName(pile);
            if (pZones.ContainsKey(zone))
            {
                return zone;
            }
            zone = "supply." + pile;
            if (pZones.ContainsKey(zone))
            {
                return zone;
            }
            return "supply";
        }
        if (pZones.ContainsKey(area))
        {
            return area;
        }
        return string.Empty;
    }

    /// <summary>
    /// Key of the pile named after this card face, or "supply" when there is none (grouped faces
    /// such as single knights are not matched).
    /// </summary>
    public string getSupplyZone(string cardFace)
    {
        string zone = "supply." + cardFace;
        if (pZones.ContainsKey(zone))
        {
            return zone;
        }
        return "supply";
    }

    /// <summary>
    /// Every supply pile by its pile name.
    /// </summary>
    public Dictionary<string, CardZone> getZonesSupplys()
    {
        Dictionary<string, CardZone> supplys = new Dictionary<string, CardZone>();
        foreach (KeyValuePair<string, CardZone> zone in pZones)
        {
            if (zone.Key.StartsWith("supply."))
            {
                supplys[zone.Value.getZoneNameCard()] = zone.Value;
            }
        }
        return supplys;
    }

    public List<string> getEmptyPilesSupply()
    {
        List<string> list = new List<string>();
        foreach (KeyValuePair<string, CardZone> zone in getZonesSupplys())
        {
            if (zone.Value.isDisable())
            {
                list.Add(zone.Key);
            }
        }
        return list;
    }

    public bool isCardPrize(string cardName)
    {
        return CardZone.cardsPrizes.Contains(cardName);
    }

    /// <summary>
    /// False only for a supply pile on a supply page that is not shown.
    /// </summary>
    public bool isPage(string zoneName)
    {
        if (!pZones.ContainsKey(zoneName))
        {
            return true;
        }
        int page = pZones[zoneName].pPage;
        return page < 0 || page == pActivePage;
    }

    public bool isShowing12Supplies()
    {
        return pShow12Supplies;
    }

    public void setActiveSupplyPage(int page)
    {
        if (page < 0 || page >= pSupplyPages.Count)
        {
            return;
        }
        pActivePage = page;
        for (int i = 0; i < pSupplyPages.Count; i++)
        {
            pSupplyPages[i].SetActive(i == page);
        }
    }

    public void switchSupplyPages()
    {
        if (pSupplyPages.Count > 1)
        {
            setActiveSupplyPage((pActivePage + 1) % pSupplyPages.Count);
        }
    }

    /// <summary>
    /// The page switch button shows only when the kingdom needs more than one page.
    /// </summary>
    public void checkButtonPage()
    {
        GamePlayHud.i().setBtnSupply(pSupplyPages.Count > 1);
    }

    /// <summary>
    /// Shows the plus on exactly the piles named (pile names or card faces) and hides it on every
    /// other pile; grouped piles also get their expand marker and NodeReceive's expand flag.
    /// </summary>
    public void supplyPlus(List<string> cards)
    {
        List<string> plusZones = new List<string>();
        foreach (string card in cards)
        {
            plusZones.Add(getCardZone("supply", card));
        }

        NodeReceive nodeReceive = DomClient.i().nodeReceive;
        List<CardZone> zones = new List<CardZone>();
        foreach (KeyValuePair<string, CardZone> zone in pZones)
        {
            if (zone.Key.StartsWith("supply.") && zone.Value.pCardSupply != null)
            {
                bool plus = plusZones.Contains(zone.Key);
                zone.Value.setPlus(plus, !nodeReceive.pTargetsOrange);
                if (plus)
                {
                    zones.Add(zone.Value);
                }
            }
        }

        if (DomConfig.expandablePiles)
        {
            nodeReceive.pExpandRuins = setExpand("ruins", plusZones);
            nodeReceive.pExpandKnights = setExpand("knights", plusZones);
            nodeReceive.pExpandPrizes = setExpand("prizes", plusZones);
            nodeReceive.pExpandPageUpgrades = setExpand("pageUpgrades", plusZones);
            nodeReceive.pExpandPeasantUpgrades = setExpand("peasantUpgrades", plusZones);
        }

        if (DomConfig.getZoomCard())
        {
            GamePlayHud.i().pZoomCardPhone.setPlus(zones);
        }
    }

    private bool setExpand(string pile, List<string> plusZones)
    {
        string zone = "supply." + pile;
        if (!pZones.ContainsKey(zone) || pZones[zone].pCardSupply == null)
        {
            return false;
        }
        bool plus = plusZones.Contains(zone);
        if (plus)
        {
            pZones[zone].pCardSupply.setExpandPlus();
        }
        else
        {
            pZones[zone].pCardSupply.setExpandNormal();
        }
        return plus;
    }

    /// <summary>
    /// Adventures tokens sit on the supply pile of the card (or pile) named.
    /// </summary>
    public void setPlayersToken(int playerIndex, string cardName, string token, bool enabled)
    {
        pZones[getCardZone("supply", cardName)].setPlayersToken(playerIndex, token, enabled);
    }

    /// <summary>
    /// Server move: the card is found in its source zone (face-down cards match any id), or in its
    /// destination when the player already moved it there, or comes in from off the board, turns to
    /// its real id, or to its back when it lands in an opponent's zone that opponents see face down,
    /// and flies to the destination.
    /// </summary>
    public void moveCard(string cardFace, string cardName, string sourcePile, string destinationPile, string sourceSupplyDeck, string destinationSupplyDeck, bool opponentsSeeBacks)
    {
        string source = getPileZone(sourcePile, sourceSupplyDeck, cardFace);
        string destination = getPileZone(destinationPile, destinationSupplyDeck, cardFace);

        Card card = null;
        if (source != string.Empty)
        {
            card = pZones[source].getCardFromName(cardName);
        }
        if (destination == string.Empty)
        {
            // The board shows no zone for this area, so the card leaves the table.
            if (card != null)
            {
                destroyCard(card);
            }
            return;
        }
        if (card == null)
        {
            // A card the player already moved there (clicked, dragged, bought) is used where it is.
            card = pZones[destination].pCards.Find(c => c.getName() == cardName);
        }
        if (card == null)
        {
            card = createCard(cardName, pZones[destination]);
            card.setFlySourceOut();
        }

        bool opponentZone = !destination.StartsWith("supply") && destination.Contains(".") && !destination.EndsWith(".0");
        if (opponentsSeeBacks && opponentZone)
        {
            card.setName(cardFace == "stash" ? "back.stash" : "back");
        }
        else
        {
            card.setName(cardName);
        }
        pZones[destination].moveCard(card);
    }

    /// <summary>
    /// Server put: new cards come in from off the board.
    /// </summary>
    public void putCards(List<string> names, string pile, string supplyDeck)
    {
        foreach (string name in names)
        {
            string zone = getPileZone(pile, supplyDeck, name.Split('.')[0]);
            if (zone == string.Empty)
            {
                continue;
            }
            Card card = createCard(name, pZones[zone]);
            card.setFlySourceOut();
            pZones[zone].moveCard(card);
        }
    }

    /// <summary>
    /// Server take: the card is removed from its zone and destroyed.
    /// </summary>
    public void takeCard(string cardFace, string cardName, string pile, string supplyDeck)
    {
        string zone = getPileZone(pile, supplyDeck, cardFace);
        if (zone == string.Empty)
        {
            return;
        }
        Card card = pZones[zone].getCardFromName(cardName);
        if (card != null)
        {
            destroyCard(card);
        }
    }

    private string getPileZone(string pile, string supplyDeck, string cardFace)
    {
        if (pile == "supply" && supplyDeck != string.Empty)
        {
            return getCardZone("supply." + supplyDeck, cardFace);
        }
        return getCardZone(pile, cardFace);
    }

    private void destroyCard(Card card)
    {
        card.pZone.remove(card);
        card.removeRender(true);
        UnityEngine.Object.DestroyObject(card.gameObject);
    }

    /// <summary>
    /// Empties every zone and drops the supply overlays (game over).
    /// </summary>
    public void removeAll()
    {
        foreach (CardZone zone in pZones.Values)
        {
            zone.removeAllAndSupply();
        }
    }

    /// <summary>
    /// Lays the trash out in the trash view while GamePlayMenuTrash is open, and back afterwards.
    /// </summary>
    public void showTrash(bool show)
    {
        if (show)
        {
            pZones["trash"].moveAllCards(pZones["trashReveal"]);
        }
        else
        {
            pZones["trashReveal"].moveAllCards(pZones["trash"]);
        }
    }

    /// <summary>
    /// Lays a mat ("tavernMat.0", ...) out in the mat view while GamePlayMenuMats is open; cards
    /// that can be called are highlighted there, and a click on one calls it.
    /// </summary>
    public void showMats(string mat, bool show)
    {
        CardZone revealMat = pZones["revealMat"];
        if (show)
        {
            pZones[mat].moveAllCards(revealMat);
            foreach (Card card in revealMat.pCards)
            {
                if (GamePlayHud.i().pCallCard.isCallCard(card.getNameFace()))
                {
                    card.setHighlight("highlightBlue");
                }
            }
        }
        else
        {
            foreach (Card card in revealMat.pCards)
            {
                card.setHighlight(string.Empty);
            }
            revealMat.moveAllCards(pZones[mat]);
        }
    }

    /// <summary>
    /// Orders the mat backgrounds as the setup lists them and puts each player's mat zone on its
    /// background.
    /// </summary>
    public void createZonesMats(List<string> mats)
    {
        GamePlayMenuMats menuMats = GamePlayHud.i().pMats;
        menuMats.bgOrder(mats);
        foreach (string mat in mats)
        {
            List<Image> images = null;
            if (mat == "nativeVillageMat") images = menuMats.pBgNativeVillageMat;
            else if (mat == "islandMat") images = menuMats.pBgIslandMat;
            else if (mat == "durationMat") images = menuMats.pBgDurationMat;
            else if (mat == "tavernMat") images = menuMats.pBgTavernMat;
            else if (mat == "inheritanceMat") images = menuMats.pBgInheritanceMat;
            if (images == null)
            {
                continue;
            }
            for (int i = 0; i < images.Count; i++)
            {
                string name = mat + "." + i;
                if (pZones.ContainsKey(name))
                {
                    pZones[name].setZone(name, images[i].GetComponent<RectTransform>());
                }
            }
        }
    }

    /// <summary>
    /// The shared reveal view stays up while it or the local player's reveal zone holds cards.
    /// </summary>
    public void checkRevealArea()
    {
        GamePlayHud.i().setViewGlobalReveal(pZones["globalReveal"].pCards.Count > 0 || pZones["reveal.0"].pCards.Count > 0);
    }

    public void checkRevealAreaBlackMarket()
    {
        GamePlayHud.i().setViewGlobalRevealBlackMarket(pZones["globalRevealBlackMarket"].pCards.Count > 0);
    }

    public void updatePosParticles()
    {
        foreach (CardZone zone in pZones.Values)
        {
            zone.updatePosParticles();
        }
    }
}
