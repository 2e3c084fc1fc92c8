/*
 * Drives the kingdom editing screen. It creates or copies a Kingdom and loads the name field,
 * option toggles, selected-card panel and expansion pickers from it. It switches between
 * randomizer, card-choosing and events tabs and remembers the last tab in a preference. Saving
 * needs either a randomizer expansion or a full card panel, asks for a name if it is blank, and
 * confirms before overwriting a kingdom of the same name. It then copies the UI state into the
 * kingdom and hands it to the listener. Cancelling offers to save when isModified sees changes.
 * createKingdom or editKingdom must run before save or cancel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class KingdomBuilder : MonoBehaviour
{

    /// <summary>
    /// Receives the finished Kingdom from confirmSave, so it must be assigned before a save can
    /// complete.
    /// </summary>
    public interface Listener
    {
        void kingdomFinishedEditing(Kingdom _kingdom);
    }

    /// <summary>
    /// None is only the starting activeTab and is never returned by getTab, so the first showTab
    /// call always applies its changes.
    /// </summary>
    private enum Tab
    {
        Randomizer = 0,
        ChooseCards = 1,
        Events = 2,
        None = 3
    }

    /// <summary>
    /// Preference key that stores the last tab as 1 to 3. getTab maps these numbers back to tabs.
    /// </summary>
    private static string prefs_tab_number = "kingdom_builder_tab";
    private static int randomizer_tab_number = 1;
    private static int choose_cards_tab_number = 2;
    private static int events_tab_number = 3;

    [SerializeField]
    InputField nameField;
    [SerializeField]
    private Button saveButton;
    [SerializeField]
    private CanvasGroup saveButtonCanvasGroup;
    [SerializeField]
    private KingdomToggleButton platinumsColoniesButton;
    [SerializeField]
    private KingdomToggleButton sheltersButton;
    [SerializeField]
    private KingdomToggleButton eventsButton;
    [SerializeField]
    private Text eventsText;
    [SerializeField]
    private KingdomSelectedCards selectedCards;
    [SerializeField]
    private KingdomExpansionRandomizer expansionRandomizer;
    [SerializeField]
    private KingdomExpansionSelector expansionSelector;
    [SerializeField]
    private KingdomEventSelector eventSelector;
    [SerializeField]
    private KingdomCardGrid cardsGrid;
    [SerializeField]
    private KingdomEventGrid eventsGrid;
    [SerializeField]
    private KingdomSaveDialog saveDialog;
    [SerializeField]
    private GameObject randomizerGO;
    [SerializeField]
    private GameObject chooseCardsGO;
    [SerializeField]
    private GameObject eventsGO;
    [SerializeField]
    private TabButton randomizerTabButton;
    [SerializeField]
    private TabButton chooseCardsTabButton;
    [SerializeField]
    private TabButton eventsTabButton;

    public Listener listener;

    public static bool hasModifications;

    public Kingdom kingdom;
    private string originalKingdomName;
    private List<Kingdom> existingKingdoms;

    public KingdomOwnedSets ownedSets;

    private Tab activeTab = Tab.None;


    /// <summary>
    /// Any unknown number falls back to Randomizer, including the -1 read when no preference is
    /// stored.
    /// </summary>
    Tab getTab(int tabNumber)
    {
        switch (tabNumber)
        {
            case 1:
                return Tab.Randomizer;
            case 2:
                return Tab.ChooseCards;
            case 3:
                return Tab.Events;
            default:
                return Tab.Randomizer;
        }
    }


    /// <summary>
    /// None maps to 0, which getTab would read back as Randomizer.
    /// </summary>
    int getTabNumber(Tab tab)
    {
        switch (tab)
        {
            case Tab.Randomizer:
                return randomizer_tab_number;
            case Tab.ChooseCards:
                return choose_cards_tab_number;
            case Tab.Events:
                return events_tab_number;
            default:
                return 0;
        }
    }

    void Start()
    {
        // Restores the saved tab, then shows the events controls and wires the events toggle to
        // jump to the events tab.
        showTab(getTab(DomUtils.getPrefInt(prefs_tab_number, -1)));
        eventsButton.gameObject.SetActive(true);
        eventsText.gameObject.SetActive(true);
        eventsTabButton.gameObject.SetActive(true);
        eventsButton.callback = onEventsToggleButtonPressed;
    }

    public void createKingdom(List<Kingdom> _existingKingdoms)
    {
        setup(new Kingdom(), _existingKingdoms);
    }

    public void editKingdom(Kingdom _kingdom, List<Kingdom> _existingKingdoms)
    {
        // Edits a new Kingdom built from the given one, not the passed instance itself.
        setup(new Kingdom(_kingdom), _existingKingdoms);
    }

    void setup(Kingdom _kingdom, List<Kingdom> _existingKingdoms)
    {
        // Reset for each session. isModified treats a true value as an unsaved change before
        // comparing any fields.
        hasModifications = false;
        kingdom = _kingdom;
        existingKingdoms = _existingKingdoms;

        // The starting name, possibly null for a new kingdom, is used both to detect edits and to
        // skip the duplicate check when saving under the same name.
        originalKingdomName = kingdom.name;
        nameField.text = kingdom.name != null ? kingdom.name : string.Empty;

        platinumsColoniesButton.setup(kingdom.platinumsColonies);
        sheltersButton.setup(kingdom.shelters);
        eventsButton.setup(kingdom.events);
        selectedCards.setup(kingdom);

        expansionSelector.setup(kingdom, ownedSets);
        expansionRandomizer.setup(kingdom, ownedSets);
        eventSelector.setup(kingdom, ownedSets);

        // Refreshes the save button state for the loaded name before the screen is shown.
        onKingdomNameChange();

        gameObject.SetActive(true);
    }

    public void setNeedsReset()
    {
        cardsGrid.clearAll();
        eventsGrid.clearAll();
    }

    /// <summary>
    /// Valid only when at least one character remains after trimTrailingWhitespacesAndNewlines.
    /// </summary>
    public static bool validateName(string name)
    {
        string noTrailingWhitespaceName = DomUtils.trimTrailingWhitespacesAndNewlines(name);
        return noTrailingWhitespaceName.Length > 0;
    }

    public void onKingdomNameChange()
    {
        bool valid = validateName(nameField.text);
        saveButton.interactable = valid;
        saveButtonCanvasGroup.alpha = valid ? 1f : 0.5f;
    }

    /// <summary>
    /// Does nothing when the tab is unchanged. Otherwise it stores the tab number and sets every
    /// panel and tab button so that only the chosen tab is active.
    /// </summary>
    private void showTab(Tab newTab)
    {
        if (newTab != activeTab)
        {
            activeTab = newTab;
            DomUtils.setPrefInt(prefs_tab_number, getTabNumber(newTab));
            randomizerGO.SetActive(activeTab == Tab.Randomizer);
            randomizerTabButton.setActiveTab(activeTab == Tab.Randomizer);
            selectedCards.setChoosingCards(activeTab == Tab.ChooseCards);
            chooseCardsGO.gameObject.SetActive(activeTab == Tab.ChooseCards);
            chooseCardsTabButton.setActiveTab(activeTab == Tab.ChooseCards);
            eventsGO.gameObject.SetActive(activeTab == Tab.Events);
            eventsTabButton.setActiveTab(activeTab == Tab.Events);
            selectedCards.showPanel(activeTab == Tab.Events);
        }
    }

    public void clickRandomizer()
    {
        showTab(Tab.Randomizer);
    }

    public void clickChooseCards()
    {
        showTab(Tab.ChooseCards);
    }

    public void clickEvents()
    {
        showTab(Tab.Events);
    }

    /// <summary>
    /// Any change of the events toggle switches to the events tab and updates the number of event
    /// slots.
    /// </summary>
    public void onEventsToggleButtonPressed(string newOption)
    {
        showTab(Tab.Events);
        selectedCards.updateNumberOfEventHolders();
    }

    public void clickSave()
    {
        // Manual picks that leave slots empty are rejected unless at least one randomizer set is
        // chosen.
        if (!expansionRandomizer.hasExpansionsSelected() && !selectedCards.isFull())
        {
            NotificationUI.ShowNotification("Kingdom Builder", "Choose one or more sets to randomize from, or fill all ten slots with cards.");
            return;
        }

        bool overwrite = false;
        string strippedName = DomUtils.trimTrailingWhitespacesAndNewlines(nameField.text);
        // A blank name opens the save dialog. Its delegate fills in the name and calls clickSave
        // again.
        if (strippedName.Length == 0)
        {
            saveDialog.show(saveDialogDelegate);
        }
        else
        {
            // The duplicate check is skipped when the name is unchanged. Example: renaming kingdom
            // "A" to "B" while "B" exists asks to overwrite, but saving "A" as "A" does not.
            if (originalKingdomName == null || strippedName != originalKingdomName)
            {
                foreach (Kingdom existingKingdom in existingKingdoms)
                {
                    if (existingKingdom.name == strippedName)
                    {
                        overwrite = true;
                        break;
                    }
                }
            }
            if (overwrite)
            {
                string message = "\"" + strippedName + "\" already exists. Do you want to overwrite it?";
                // The dialog's answer comes back through confirmSave.
                NotificationUI.showConfirmationDialog("Save Kingdom", message, "Cancel", "Overwrite", confirmSave);
            }
            else
            {
                confirmSave(true);
            }
        }
    }

    private void saveDialogDelegate(string newName)
    {
        saveDialog.hide();
        nameField.text = newName;
        onKingdomNameChange();
        clickSave();
    }

    /// <summary>
    /// On true, copies name, toggles, cards, events and bane card into the kingdom and replaces its
    /// expansions with the randomizer's before notifying the listener. On false, only the dialog is
    /// closed.
    /// </summary>
    private void confirmSave(bool decision)
    {
        NotificationUI.closeInstance();
        if (decision)
        {
            kingdom.name = DomUtils.trimTrailingWhitespacesAndNewlines(nameField.text);
            kingdom.shelters = sheltersButton.selectedValue;
            kingdom.platinumsColonies = platinumsColoniesButton.selectedValue;
            kingdom.events = eventsButton.selectedValue;
            kingdom.cards = selectedCards.selectedCards;
            kingdom.eventCards = selectedCards.selectedEvents;
            kingdom.baneCard = selectedCards.baneCard;
            kingdom.clearExpansions();
            expansionRandomizer.addExpansionsToKingdom(kingdom);

            listener.kingdomFinishedEditing(kingdom);
        }
    }

    /// <summary>
    /// Compares the name and toggles with the kingdom's values. Selected cards are not compared
    /// here, so card edits count only through hasModifications.
    /// </summary>
    bool isModified()
    {
        if (hasModifications == true)
        {
            return true;
        }
        if (DomUtils.trimTrailingWhitespacesAndNewlines(nameField.text) != originalKingdomName)
        {
            return true;
        }
        if (kingdom.shelters != sheltersButton.selectedValue)
        {
            return true;
        }
        if (kingdom.platinumsColonies != platinumsColoniesButton.selectedValue)
        {
            return true;
        }
        if (kingdom.events != eventsButton.selectedValue)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// When there are changes, the dialog routes to confirmCancel, where true saves and false
    /// hides.
    /// </summary>
    public void clickCancel()
    {
        if (isModified())
        {
            string message = "You have unsaved changes in your Kingdom";
            NotificationUI.showConfirmationDialog("Save Kingdom", message, "Discard", "Save", confirmCancel);
        }
        else
        {
            confirmCancel(false);
        }
    }

    public void confirmCancel(bool decision)
    {
        NotificationUI.closeInstance();
        if (decision)
        {
            clickSave();
        }
        else
        {
            hide();
        }
    }

    /// <summary>
    /// Clears both card grids before deactivating the screen.
    /// </summary>
    public void hide()
    {
        setNeedsReset();
        gameObject.SetActive(false);
    }
}
