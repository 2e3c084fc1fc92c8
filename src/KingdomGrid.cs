/*
 * Base behaviour for a scrolling grid of store cards that the player can browse by expansion,
 * search by name, sort and tick for selection. Subclasses supply the content through virtual
 * hooks: the owned card list, which cards belong to an expansion, whether a card is selected, and
 * what selecting or unselecting does. drawAllCards creates the card objects once and syncs their
 * toggles. After that, filtering and search only switch card objects on and off. Every toggle
 * change, whether from a grid card, the zoom view or the single-result Enter shortcut, ends in
 * togglePressed, which calls the selection hooks.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using System.Text.RegularExpressions;

public class KingdomGrid : MonoBehaviour
{
    [SerializeField]
    protected KingdomSelectedCards selectedCards;

    [SerializeField]
    protected Text title;

    [SerializeField]
    protected KingdomToggleButton sortButton;

    [SerializeField]
    protected InputField searchField;

    [SerializeField]
    protected StoreCard storeCardPrefab;

    [SerializeField]
    protected RectTransform contentRect;

    [SerializeField]
    protected StoreTopZoomCard zoom;

    [SerializeField]
    protected GameObject cardTogglePrefab;

    [SerializeField]
    protected Toggle zoomToggle;

    [SerializeField]
    protected Scrollbar scrollbar;

    [SerializeField]
    protected GameObject cardTogglePosition;

    [SerializeField]
    protected GameObject cardTogglePositionEvents;

    /// <summary>
    /// Built lazily from visibleCards by ensureSortersInitialized and reset to null by clearAll.
    /// Its order is the sibling order applied by the last sort.
    /// </summary>
    protected List<CardSorter> cardSorters;

    /// <summary>
    /// Holds the search field's focus state at the end of the previous frame, for Update to read.
    /// </summary>
    protected bool searchFieldWasFocused;

    /// <summary>
    /// False while drawAllCards sets toggle states, so togglePressed ignores the value-change
    /// events those writes raise.
    /// </summary>
    protected bool initialized;

    protected KingdomOwnedSets ownedSets;

    protected string currentSort = "A-Z";

    protected string currentExpansion = "Base Set";

    protected List<string> allOwnedCards = new List<string>();

    protected List<StoreCard> visibleCards = new List<StoreCard>();

    protected List<StoreCard> searchResults = new List<StoreCard>();

    /// <summary>
    /// drawAllCards marks these card ids as not selectable: they show at half opacity with their
    /// toggle hidden, and setSelectingBaneCard never re-enables them.
    /// </summary>
    public static List<string> nonSelectableCards = new List<string>(new string[] { "copper", "silver", "gold", "platinum", "potion", "curse", "estate", "duchy", "province", "colony", "abandonedMine", "ruinedLibrary", "ruinedMarket", "ruinedVillage", "survivors", "overgrownEstate", "hovel", "necropolis", "bagOfGold", "diadem", "followers", "princess", "trustySteed", "treasureHunter", "warrior", "hero", "champion", "soldier", "fugitive", "disciple", "teacher", "spoils", "madman", "mercenary" });
    public static List<string> allExpansions = new List<string>(new string[] { "Base", "Alchemy", "Cornucopia", "Dark Ages", "Guilds", "Hinterlands", "Intrigue", "Prosperity", "Seaside", "Adventures", "Promos" });

    private void Start()
    {
        // Routes the sort toggle's option changes into onToggleFieldOptionChanged.
        this.sortButton.callback = new KingdomToggleButton.ToggleButtonCallback(this.onToggleFieldOptionChanged);
    }

    /// <summary>
    /// Destroys the card objects and empties the lists so the next drawAllCards rebuilds them.
    /// cardSorters is nulled so that sorting rebuilds its list from the new cards. The current
    /// expansion and sort option are kept.
    /// </summary>
    public void clearAll()
    {
        this.searchField.text = string.Empty;
        this.allOwnedCards.Clear();
        this.ownedSets = null;
        this.cardSorters = null;

        foreach (StoreCard card in this.visibleCards)
        {
            Object.Destroy(card.gameObject);
        }

        this.visibleCards.Clear();
    }

    void Update()
    {
        // Enter either submits a search or, when the field is not focused, moves focus to it.
        if (Input.GetKeyDown("enter") || Input.GetKeyDown(KeyCode.Return))
        {
            // Uses the focus state recorded below at the end of the previous frame. This way,
            // Enter still counts as a submit in a frame where the field has already lost focus.
            if (this.searchFieldWasFocused)
            {
                this.pickSingleSearchResult();
            }
            else if (!this.searchField.isFocused)
            {
                this.searchField.Select();
            }
        }
        this.searchFieldWasFocused = this.searchField.isFocused;
    }

    void pickSingleSearchResult()
    {
        // Acts only when the search narrowed the grid to exactly one card. Zero or several results
        // do nothing.
        if (this.searchResults.Count == 1)
        {
            StoreCard card = this.searchResults[0];
            if (card.canBeSelected && ! isCardSelected(card.pName))
            {
                // Turning the toggle on fires its listener, which runs togglePressed and the
                // subclass's onCardSelected. The search is then cleared, and the empty-text path
                // of onSearchTextChange restores the current expansion's view.
                this.fullSelectCard(card);
                this.searchField.text = string.Empty;
                this.onSearchTextChange();
            }
        }
    }

    public virtual void setup(KingdomOwnedSets _ownedSets)
    { }

    protected void drawAllCards()
    {
        this.initialized = false;

        // Card objects are created only when none exist, so repeated calls just resync the
        // toggles. clearAll must run before the owned list can be redrawn.
        if (this.visibleCards.Count == 0)
        {
            foreach (string cardname in this.allOwnedCards)
            {
                GameObject newcard = GameObject.Instantiate(this.storeCardPrefab.gameObject);
                StoreCard card = newcard.GetComponent<StoreCard>();
                card.setCard(cardname);
                newcard.SetActive(true);
                newcard.transform.SetParent(this.contentRect);
                this.visibleCards.Add(card);
                UIUtils.resetScales(newcard.transform);
                newcard.transform.localScale = new Vector3(0.8175f, 0.8175f, 1);
                newcard.transform.localPosition = new Vector3(newcard.transform.localPosition.x, newcard.transform.localPosition.y, 0);
                // The name and toggle are copied into locals so each listener refers to its own
                // card.
                string cName = card.pName;
                Button button = card.gameObject.GetComponent<Button>();
                button.onClick.AddListener(() => { this.zoomCard(card); });

                Toggle t = card.optionalToggle;
                card.optionalToggle.onValueChanged.AddListener((bool a) => { this.togglePressed(t, cName); });

                card.selectable = !KingdomGrid.nonSelectableCards.Contains(cName);
                this.setupSelectable(card, card.selectable);
            }
        }

        foreach (StoreCard card in this.visibleCards)
        {
            // Runs while initialized is false, so these writes do not call the selection hooks.
            card.optionalToggle.isOn = this.isCardSelected(card.pName);
        }

        this.initialized = true;
    }

    protected virtual bool isCardSelected(string name)
    {
        return false;
    }

    /// <summary>
    /// Writes the toggle visibility and alpha only when they differ from the wanted state.
    /// pickSingleSearchResult and zoomCard check the canBeSelected flag set here.
    /// </summary>
    void setupSelectable(StoreCard card, bool selectable)
    {
        if (card.optionalToggle.gameObject.activeSelf != selectable)
        {
            card.optionalToggle.gameObject.SetActive(selectable);
        }

        float canvasAlpha = (selectable ? 1.0f : 0.5f);

        if (card.canvasGroup.alpha != canvasAlpha)
        {
            card.canvasGroup.alpha = canvasAlpha;
        }

        card.canBeSelected = selectable;
    }

    protected virtual List<string> getExpansionCards(string expansion)
    {
        return null;
    }

    public void onExpansionSelected(string expansion)
    {
        // The base getExpansionCards returns null, and Contains would then throw, so a subclass
        // must return a list here. Cards outside the list are hidden, including any current search
        // results.
        List<string> expansionCards = this.getExpansionCards(expansion);

        foreach (StoreCard card in this.visibleCards)
        {
            card.gameObject.SetActive(expansionCards.Contains(card.pName));
        }
        
        // Resets the scrollbar to 1 and retitles the grid. currentExpansion is what an emptied
        // search returns to.
        this.scrollbar.value = 1.0f;
        this.title.text = expansion;
        this.currentExpansion = expansion;
    }

    /// <summary>
    /// Every non-empty word must occur in the card's lowercase name, in any order. For example, a
    /// name "feast" matches "fe st" because both "fe" and "st" occur in it. Empty words, which come
    /// from repeated or leading spaces, are skipped.
    /// </summary>
    private bool shouldCardBeVisible(StoreCard card, string[] searchWords)
    {
        foreach (string searchWord in searchWords)
        {
            if (searchWord.Length > 0 && !card.getLowerCaseName().Contains(searchWord))
            {
                return false;
            }
        }

        return true;

    }

    /// <summary>
    /// Cards in nonSelectableCards are left alone. In bane mode a card stays selectable only with
    /// no potion cost and a cost of 2 or 3: cost 3 with potion cost 0 passes, cost 2 with potion
    /// cost 1 does not. Leaving bane mode makes every other card selectable again.
    /// </summary>
    public void setSelectingBaneCard(bool selectingBaneCard)
    {
        this.ensureSortersInitialized();
        foreach (CardSorter cardSorter in this.cardSorters)
        {
            if (cardSorter.card.selectable)
            {
                bool shouldBeSelectable;
                if (selectingBaneCard)
                {
                    shouldBeSelectable = (cardSorter.data.pPotionCost == 0 && (cardSorter.data.pCost == 2 || cardSorter.data.pCost == 3));
                }
                else
                {
                    shouldBeSelectable = true;
                }

                this.setupSelectable(cardSorter.card, shouldBeSelectable);
            }
        }
    }


    public void onSearchTextChange()
    {
        this.title.text = "Search Results";
        this.scrollbar.value = 1.0f;

        string searchText = this.searchField.text;
        // Trimming happens before non-letters are removed, so "1 lab" becomes " lab". The leading
        // empty word that splitting then gives is ignored by shouldCardBeVisible.
        searchText = searchText.Trim();
        Regex noCharPattern = new Regex("[^a-zA-Z ]");
        searchText = noCharPattern.Replace(searchText, string.Empty);

        // Cleared on both paths, so after an empty search pickSingleSearchResult finds nothing to
        // pick.
        this.searchResults.Clear();

        if (!string.IsNullOrEmpty(searchText))
        {
            string lowerSearchText = searchText.ToLower();
            string[] searchWords = lowerSearchText.Split(new char[] { ' ' });

            // Search runs over every card, not only the current expansion, and shows or hides each
            // one.
            foreach (StoreCard card in this.visibleCards)
            {
                bool visible = this.shouldCardBeVisible(card, searchWords);

                if (visible)
                {
                    this.searchResults.Add(card);
                }

                card.gameObject.SetActive(visible);
            }
        }
        else
        {
            // When no searchable text is left, for example text of only digits or punctuation, the
            // grid goes back to the current expansion and its title.
            this.onExpansionSelected(this.currentExpansion);
        }
    }

    /// <summary>
    /// Built once from visibleCards. If it is called before any card is drawn, the list stays empty
    /// until clearAll resets it to null.
    /// </summary>
    void ensureSortersInitialized()
    {
        if (this.cardSorters == null)
        {
            this.cardSorters = new List<CardSorter>();
            foreach (StoreCard card in this.visibleCards)
            {
                DataCard data = DataManager.i().getDataCard(card.pName);
                this.cardSorters.Add(new CardSorter(card, data));
            }
        }
    }

    /// <summary>
    /// Sorts the sorter list by name or by cost, then sets each card's sibling index to its
    /// position so the layout follows the sorted order. An unrecognised option skips sorting but
    /// still reapplies the current order.
    /// </summary>
    public void onToggleFieldOptionChanged(string newOption)
    {
        this.currentSort = newOption;

        this.ensureSortersInitialized();

        switch (this.currentSort)
        {
            case "A-Z":
                this.cardSorters.Sort((CardSorter dc1, CardSorter dc2) => { return dc1.compareByName(dc2); }); break;
            case "cost":
                this.cardSorters.Sort((CardSorter dc1, CardSorter dc2) => { return dc1.compareByCost(dc2); }); break;
        }

        for (int x = 0; x < this.cardSorters.Count; x++)
        {
            CardSorter cardSorter = this.cardSorters[x];
            RectTransform rectTransform = cardSorter.card.rectTransform;
            rectTransform.SetSiblingIndex(x);

            // force a refresh of scrollrect
            if (cardSorter.card.gameObject.activeSelf)
            {
                // Only active cards are cycled, so cards hidden by a filter or search stay hidden.
                cardSorter.card.gameObject.SetActive(false);
                cardSorter.card.gameObject.SetActive(true);
            }
        }
    }

    private void updateTogglePosition()
    {
    }

    /// <summary>
    /// Listeners are removed before isOn is set, so syncing the zoom toggle to the card's state
    /// does not flip the card. The new listener flips the grid card's own toggle, so selection
    /// still runs through togglePressed.
    /// </summary>
    public void zoomCard(StoreCard card)
    {
        this.zoom.setCard(card.pName);

        this.zoomToggle.onValueChanged.RemoveAllListeners();
        this.zoomToggle.isOn = this.isCardSelected(card.pName);
        this.zoomToggle.onValueChanged.AddListener((bool a) => { card.optionalToggle.isOn = !card.optionalToggle.isOn; });

        // Events and cards use different anchor positions for the zoom toggle.
        this.zoomToggle.transform.position = DataManager.i().getDataCard(card.pName).isEvent() ? cardTogglePositionEvents.transform.position : cardTogglePosition.transform.position;
        // Hidden when the card cannot be selected, such as a non-selectable card or one excluded
        // while picking a bane.
        this.zoomToggle.gameObject.SetActive(card.canBeSelected);
    }

    protected void fullSelectCard(StoreCard card)
    {
        card.optionalToggle.isOn = true;
    }

    /// <summary>
    /// Returns true when the change was handled, and false when it was ignored or rejected. Does
    /// nothing before drawAllCards has finished, or while it resyncs toggles.
    /// </summary>
    protected virtual bool togglePressed(Toggle t, string cardName)
    {
        if (this.initialized)
        {
            if (t.isOn)
            {
                bool selected = this.onCardSelected(cardName);
                if (!selected)
                {
                    // A rejected selection calls the error hook and turns the toggle back off. For
                    // grid card toggles, that write fires their listener again, which re-enters
                    // here with isOn false and calls onCardUnselected.
                    this.showSelectErrorNotification();
                    t.isOn = false;
                    return false;
                }
            }
            else
            {
                this.onCardUnselected(cardName);
            }

            // Hides the zoom view after any handled change.
            this.zoom.gameObject.SetActive(false);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Finds the card above and the toggle below the object the pointer event selected. Nothing
    /// happens if either is missing.
    /// </summary>
    protected void onCardTogglePressed(UnityEngine.EventSystems.PointerEventData data)
    {
        StoreCard card = data.selectedObject.GetComponentInParent<StoreCard>();
        Toggle toggle = data.selectedObject.GetComponentInChildren<Toggle>();

        if (card != null && toggle != null)
        {
            this.togglePressed(toggle, card.pName);
        }
    }

    protected virtual void showSelectErrorNotification() { }
    protected virtual bool onCardSelected(string cardName) { return false; }
    protected virtual void onCardUnselected(string cardName) { }

    /// <summary>
    /// Looks up the card among the siblings of the pressed toggle and identifies it by pId. After a
    /// handled change, the matching grid card's toggle is set to the same state.
    /// </summary>
    protected void onZoomCardTogglePressed(UnityEngine.EventSystems.PointerEventData data)
    {
        if (this.initialized)
        {
            CardBuilderCard card = data.selectedObject.transform.parent.GetComponentInChildren<CardBuilderCard>();
            Toggle toggle = data.selectedObject.GetComponent<Toggle>();

            if (card != null && toggle != null)
            {
                bool pressedResult = this.togglePressed(toggle, card.pId);
                if (pressedResult)
                {
                    this.setToggleForCard(card.pId, toggle.isOn);
                }
            }
        }
    }

    /// <summary>
    /// Updates the first grid card with that name. Setting isOn fires its listener only when the
    /// state actually changes.
    /// </summary>
    public void setToggleForCard(string cardName, bool toggled)
    {
        foreach (StoreCard card in this.visibleCards)
        {
            if (card.pName == cardName)
            {
                Toggle foundToggle = card.optionalToggle;
                if (foundToggle != null)
                {
                    foundToggle.isOn = toggled;
                }

                break;
            }
        }
    }
}
