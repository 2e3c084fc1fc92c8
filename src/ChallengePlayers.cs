/*
 * Runs the challenge tab, where the player names one to five opponents, picks options and sends a
 * challenge. initialize does the one-time setup: it loads saved prefs, fills the shared suggestion
 * box and shows the right fields, then refreshes the player name on every call. The toggles,
 * suggestion box and send button all work on the same userFields array, indexed 0 to 4.
 * clickChallenge records the names it sends so that challengeError can later match a server error
 * to a field by position. Prefs are saved on send, on leaving the tab and on destroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Acts as the combo box listener, so a picked suggestion comes back through
/// comboBoxOptionSelected.
/// </summary>
public class ChallengePlayers : MonoBehaviour, ComboBoxSelector.Listener
{
    public int numberOfChallengees = 1;
    /// <summary>
    /// Starts true, so toggle callbacks that arrive before initialize are ignored.
    /// </summary>
    private bool ignoreToggles = true;
    [SerializeField]
    private Text challengerText;
    [SerializeField]
    private ChallengeUserField[] userFields;
    [SerializeField]
    private Toggle vpToggle;
    [SerializeField]
    private Toggle ratedToggle;
    public ChallengeKingdomManager kingdomManager;

    private bool initialized = false;
    /// <summary>
    /// Holds one entry per field that was sent, in field order, so a list index is also a
    /// userFields index.
    /// </summary>
    private List<string> lastNamesSent;

    private List<string> suggestions;
    private ChallengeUserField suggestingField;

    /// <summary>
    /// Static, so the flag is shared by every instance; initialize clears it and clickChallenge
    /// sets it.
    /// </summary>
    public static bool waitingForChallengeReply = false;

    public void initialize()
    {
        if (!initialized)
        {
            // Set before loadPrefs because loadPrefs does nothing while this is false;
            // setupVisibleSuggestionButtons then reads the suggestions that loadPrefs loaded.
            initialized = true;
            loadPrefs();
            MainMenu.i().challengeeSuggestionBox.setup(suggestions, null);
            setupVisibleFields();
            setupVisibleSuggestionButtons();
        }
        refreshPlayerName();
        ignoreToggles = false;
        waitingForChallengeReply = false;
    }

    public void refreshPlayerName()
    {
        challengerText.text = DomUser.i().playerName;
    }

    public void refreshSuggestions(List<string> _suggestions)
    {
        // Before initialize, the incoming list is dropped, since initialize loads suggestions
        // itself.
        if (initialized)
        {
            this.suggestions = _suggestions;
            MainMenu.i().challengeeSuggestionBox.setup(this.suggestions, null);
            this.setupVisibleSuggestionButtons();
        }
    }

    private void setupVisibleSuggestionButtons()
    {
        bool visible = suggestions.Count > 0;
        // Assumes exactly five fields, indexes 0 to 4.
        for (int i = 0; i <= 4; i++)
        {
            userFields[i].setSuggestionButtonVisible(visible);
        }
    }

    private void setupVisibleFields()
    {
        // Field 0 is left alone and so stays visible; field i shows when the count is at least
        // i+1. For example, a count of 2 shows fields 0 and 1 and hides 2 to 4.
        for (int i = 1; i <= 4; i++)
        {
            userFields[i].setIsVisible(numberOfChallengees >= i + 1);
        }
    }

    public void toggleChallengee(int index)
    {
        if (!ignoreToggles)
        {
            // Blocks toggle callbacks raised while the count and field visibility change.
            ignoreToggles = true;
            // when you click the at index equal to number of opponents, return back to toe single game
            if (numberOfChallengees == index && index != 1)
            {
                numberOfChallengees = index - 1;
            } else
            {
                numberOfChallengees = index;
            }
            setupVisibleFields();
            ignoreToggles = false;
        }
    }

    public void showSuggestions(ChallengeUserField field)
    {
        // Clicking the same field's button while the box is open closes it; any other field takes
        // the box over.
        if (MainMenu.i().challengeeSuggestionBox.gameObject.activeSelf && suggestingField == field)
        {
            hideSuggestions(null);
        } else
        {
            suggestingField = field;
            MainMenu.i().challengeeSuggestionBox.show(this, field.gameObject.GetComponent<RectTransform>(), true);
        }
    }

    public void hideSuggestions(ChallengeUserField field = null)
    {
        // A null argument closes the box whatever field owns it.
        if (field == null || suggestingField == field)
        {
            MainMenu.i().challengeeSuggestionBox.gameObject.SetActive(false);
            suggestingField = null;
        }
    }

    public void comboBoxOptionSelected(string text)
    {
        // Relies on showSuggestions having set suggestingField while the box was open.
        suggestingField.setText(text);
        hideSuggestions(null);
    }

    public void clearErrors()
    {
        for (int i = 0; i < 5; i++)
        {
            userFields[i].clearError();
        }
    }

    private string trim(string text) {
        // Strips line breaks anywhere in the text, then trims spaces at the ends. For example, "
        // ab\ncd " becomes "abcd".
        var trimmedText = text.Replace("\n", string.Empty);
        trimmedText = trimmedText.Replace("\r", string.Empty);
        return trimmedText.Trim();
    }

    public void clickChallenge() {
        if (waitingForChallengeReply) {
            return;
        }
        clearErrors();
        // Saves the raw field text before trimming.
        savePrefs();
        lastNamesSent = new List<string>();
        string namesArraySerializedForJSON = string.Empty;
        // Builds a JSON array by hand. For example, two names give ["x", "y"], with a comma and a
        // space between entries and no comma for a single name.
        for (int i = 0; i < numberOfChallengees; i++)
        {
            var textFieldString = userFields[i].textField.text;
            var trimmedString = trim(textFieldString);
            userFields[i].setText(trimmedString); // reflect the actual name sent in name UI
            lastNamesSent.Add(trimmedString);
            string cleanString = DomUtils.cleanForJSON(trimmedString, false);
            string serializedName = "\"" + cleanString + "\"";
            if (namesArraySerializedForJSON.Length > 0)
            {
                namesArraySerializedForJSON += ", ";
            }
            namesArraySerializedForJSON += serializedName;
        }
        namesArraySerializedForJSON = "[" + namesArraySerializedForJSON + "]";
        // Set before the request, so repeat clicks return early until initialize clears it.
        waitingForChallengeReply = true;

        DomClient.i().challenge(namesArraySerializedForJSON, vpToggle.isOn, ratedToggle.isOn, kingdomManager.kingdom);
    }

    private void savePrefs()
    {
        DomUtils.setPrefString("ChallengePlayer.player0", userFields[0].textField.text);
        DomUtils.setPrefString("ChallengePlayer.player1", userFields[1].textField.text);
        DomUtils.setPrefString("ChallengePlayer.player2", userFields[2].textField.text);
        DomUtils.setPrefString("ChallengePlayer.player3", userFields[3].textField.text);
        DomUtils.setPrefString("ChallengePlayer.player4", userFields[4].textField.text); 
        DomUtils.setPrefInt("ChallengePlayer.numberOfChallengees", numberOfChallengees);
        DomUtils.setPrefInt("ChallengePlayer.useVPs", vpToggle.isOn ? 1 : 0);
        DomUtils.setPrefInt("ChallengePlayer.ratedGame", ratedToggle.isOn ? 1 : 0);
        PlayerPrefs.Save();
    }

    public void loadPrefs()
    {
        if (initialized)
        {
            userFields[0].setText(DomUtils.getPrefString("ChallengePlayer.player0", string.Empty));
            userFields[1].setText(DomUtils.getPrefString("ChallengePlayer.player1", string.Empty));
            userFields[2].setText(DomUtils.getPrefString("ChallengePlayer.player2", string.Empty));
            userFields[3].setText(DomUtils.getPrefString("ChallengePlayer.player3", string.Empty));
            userFields[4].setText(DomUtils.getPrefString("ChallengePlayer.player4", string.Empty));
            numberOfChallengees = DomUtils.getPrefInt("ChallengePlayer.numberOfChallengees", 1);
            // -1 marks a value that was never saved, and then the seek tab's VP preference is
            // used; a missing rated value defaults to on.
            int vpToggleValue = DomUtils.getPrefInt("ChallengePlayer.useVPs", -1);
            vpToggle.isOn = vpToggleValue == -1 ? SeekGame.vpCountersPreferenceForChallengePlayers() : vpToggleValue == 1;
            int ratedGameToggleValue = DomUtils.getPrefInt("ChallengePlayer.ratedGame", 1);
            ratedToggle.isOn = ratedGameToggleValue == 1;
            suggestions = ChallengeManager.getSuggestions();
        }
    }

    public void willDisplayTab()
    {
        initialize();
        kingdomManager.initialize();
    }

    public void leavingTab()
    {
        savePrefs();
    }

    public bool challengeError(string name, string error)
    {
        if (lastNamesSent != null)
        {
            // The first sent name that matches gets the error. The method returns false if nothing
            // was sent or no name matches.
            for (int index = 0; index < lastNamesSent.Count; index++)
            {
                string nameSent = lastNamesSent[index];
                if (nameSent == name)
                {
                    ChallengeUserField field = userFields[index];
                    field.showError(error);
                    return true;
                }
            }
        }
        return false;
    }

    private void OnDestroy()
    {
        // Fields never loaded from the prefs (the tab was not shown) would overwrite them.
        if (initialized)
        {
            savePrefs();
        }
    }

}
