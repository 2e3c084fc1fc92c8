/*
 * Lets the player pick, create, edit or delete a saved kingdom (deck) for a challenge. The
 * selected name is kept in player prefs. initialize restores it and resolves it against the user's
 * deck list; if that list is not cached on DomUser, it requests it with getDecks and finishes in
 * getDecksResult. Create and edit first fetch the owned expansions and cards and then open the
 * kingdom builder. The builder reports back through kingdomFinishedEditing, which saves the deck
 * with saveDeck. A null kingdom means the Standard Random choice.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using SimpleJSON;

public class ChallengeKingdomManager : MonoBehaviour, ComboBoxSelector.Listener, KingdomBuilder.Listener {

	[SerializeField]
	private Button kingdomButton;
	
	[SerializeField]
	private Text kingdomButtonText;
	
	[SerializeField]
	private Button createButton;
	
	[SerializeField]
	private Button editButton;
	
	[SerializeField]
	private Button deleteButton;

	/// <summary>
	/// Pseudo-entry at the top of the combo box. It maps to a null kingdom and is rejected as a
	/// user kingdom name.
	/// </summary>
	private static string STANDARD_RANDOM_DECK = "Standard Random";

	public static bool isNameValid(string name) {
		return !string.IsNullOrEmpty(name) && name != STANDARD_RANDOM_DECK;
	}

	private List<string> specialItems = new List<string>(new string[] {STANDARD_RANDOM_DECK});
	
	public Kingdom kingdom;
	string selectedKingdomName;
	private List<Kingdom> kingdomsList;
	private List<string> selectableList;
	/// <summary>
	/// Records whether the pending owned-sets request was for editing or for creating.
	/// </summary>
	bool waitIsForEdit = false;
	
	public void reinitialize()
	{
		selectedKingdomName = DomUtils.getPrefString("ChallengeKingdomManager.selectedKingdom", null);
	}
	
	public void initialize()
	{
		setupSelectableList();
		if (selectedKingdomName == null)
		{
			selectedKingdomName = DomUtils.getPrefString("ChallengeKingdomManager.selectedKingdom", null);
		}
		
		// A stored empty name means Standard Random.
		if (selectedKingdomName != null && selectedKingdomName.Length == 0)
		{
			selectedKingdomName = STANDARD_RANDOM_DECK;
		}
		
		kingdom = getKingdom(selectedKingdomName);
		// The buttons are set before the deck list is known, without changing the stored name.
		// This way a custom name survives until the list arrives and kingdomSelected resolves it.
		setupButtons(false);

		kingdomsList = DomUser.i().userKingdoms;
		if(kingdomsList != null)
		{
			setupSelectableList();
			kingdomSelected(selectedKingdomName);
		}
		else
		{
			MessageManager.sendMessage("getDecks", null, getDecksResult, false);
		}
	}

	private void setupSelectableList()
	{
		MainMenu.i().pKingdomBuilder.listener = this;
		
		selectableList = new List<string>();
		selectableList.Add(STANDARD_RANDOM_DECK);
		
		if(kingdomsList != null)
		{
			foreach(Kingdom k in kingdomsList) {
				selectableList.Add(k.name);
			}
		}
		
		MainMenu.i().kingdomComboBox.setup(selectableList, specialItems);
	}

	public void setNeedsReset()
	{
		// Dropping the cached list leaves the combo box with Standard Random alone and clears the
		// selection.
		kingdomsList = null;
		setupSelectableList();
		kingdom = null;
		setupButtons(true);
	}

	public void getDecksResult(JSONNode data)
	{
		// A reply without decks keeps the previous list, but the selection is still resolved
		// again.
		JSONArray decksArray = (data["decks"] != null) ? data["decks"].AsArray : null;
		if (decksArray != null)
		{
			kingdomsList = new List<Kingdom>();
			for (int i = 0; i < decksArray.Count; i++)
			{
				JSONNode d = decksArray[i];
				Kingdom k = new Kingdom(d);
				kingdomsList.Add(k);
			}
			DomUser.i().userKingdoms = kingdomsList;
		}
		
		setupSelectableList();
		kingdomSelected(selectedKingdomName);
	}

	public void deleteDeckResult(JSONNode data)
	{
		// On success, the deleted kingdom is removed from the local list and the selection falls
		// back to Standard Random, which is also saved to player prefs.
		if (data["result"].Value == "OK")
		{
			if(kingdomsList != null)
			{
				kingdomsList.Remove(kingdom);
			}
			setupSelectableList();
			comboBoxOptionSelected(STANDARD_RANDOM_DECK);
		}
		else
		{
			NotificationUI.ShowNotification(string.Empty,"Failed to delete deck", null, null);
		}
	}

	public void saveDeckResult(JSONNode data)
	{
		if (data["result"].Value == "OK")
		{
			// The saveDeck reply is parsed like getDecks, so the refreshed deck list comes from
			// its decks array.
			getDecksResult(data);
			MainMenu.i().pKingdomBuilder.hide();
		}
		else
		{
			NotificationUI.ShowNotification("Save Kingdom", (string) data["result"], null, null);
		}
	}
	
	public void getOwnedExpansionsAndCardsResult(JSONNode data)
	{
		NotificationUI.HideLoadingIndicator(true);
		List<string> ownedExpansions = new List<string>();
		List<string> ownedSubExpansions = new List<string>();
		List<string> ownedCards = new List<string>();
		//Response
		//expansions[]: list of expansion names
		//cards[]: list of card names
		JSONNode expansionsNode = data["expansions"];
		// The reply must carry expansions and cards; subexpansions may be absent.
		for (int i = 0; i < expansionsNode.Count; i++)
		{
			ownedExpansions.Add(expansionsNode[i].Value);
		}

		JSONNode subExpansionsNode = data["subexpansions"];
		if (subExpansionsNode != null)
		{
			for (int i = 0; i < subExpansionsNode.Count; i++)
			{
				ownedSubExpansions.Add(subExpansionsNode[i].Value);
			}
		}
		
		JSONNode cardsNode = data["cards"];
		for (int i = 0; i < cardsNode.Count; i++)
		{
			ownedCards.Add(cardsNode[i].Value);
		}
		
		MainMenu.i().pKingdomBuilder.ownedSets = new KingdomOwnedSets(ownedExpansions, ownedSubExpansions, ownedCards);
		// waitIsForEdit, set by editKingdom or createKingdom, chooses which builder mode opens now
		// that the owned sets are known.
		if (waitIsForEdit)
		{
			MainMenu.i().pKingdomBuilder.editKingdom(kingdom, kingdomsList);
		}
		else
		{
			MainMenu.i().pKingdomBuilder.createKingdom(kingdomsList);
		}
	}

	public void kingdomFinishedEditing(Kingdom _kingdom)
	{
		kingdom = _kingdom;
		MessageManager.sendMessage("saveDeck", kingdom.toJSONString(), saveDeckResult, false);
		selectedKingdomName = kingdom.name;
		kingdomButtonText.text = selectedKingdomName;
		saveKingdomNameInPlayerPrefs(selectedKingdomName);
	}

	private Kingdom getKingdom(string name)
	{
		// Standard Random and unknown names both give null, which disables the edit and delete
		// buttons.
		if(name == STANDARD_RANDOM_DECK) return null;

		if(kingdomsList != null)
		{
			foreach(Kingdom k in kingdomsList)
			{
				if(k.name == name) return k;
			}
		}
		return null;
	}
	
	private void setupButtons(bool updateName)
	{
		if (kingdom == null)
		{
			if (updateName)
			{
				selectedKingdomName = STANDARD_RANDOM_DECK;
			}
			editButton.interactable = false;
			deleteButton.interactable = false;
		} else {
			if (updateName)
			{
				selectedKingdomName = kingdom.name;
			}
			editButton.interactable = true;
			deleteButton.interactable = true;
		}
		kingdomButtonText.text = selectedKingdomName;

	}

	private void kingdomSelected(string name) {
		kingdom = getKingdom(name);

		setupButtons(true);
	}

	private void saveKingdomNameInPlayerPrefs (string value) {
		DomUtils.setPrefString("ChallengeKingdomManager.selectedKingdom", value);
		PlayerPrefs.Save();
	}

	public void comboBoxOptionSelected(string option)
	{
		saveKingdomNameInPlayerPrefs(option);
		kingdomSelected(option); 
	}

	public void selectKingdom()
	{
		if(MainMenu.i().kingdomComboBox.gameObject.activeSelf)
		{
			MainMenu.i().kingdomComboBox.gameObject.SetActive(false);
		}
		else
		{
			MainMenu.i().kingdomComboBox.show(this, kingdomButton.gameObject.GetComponent<RectTransform>(), true);
		}
	}

	public void createKingdom()
	{
		MainMenu.i().kingdomComboBox.hide();
		NotificationUI.ShowLoadingIndicatorDefault(false);
		waitIsForEdit = false;
		DomUser.i().getExpansionsAndCards();
	}

	public void editKingdom()
	{
		MainMenu.i().kingdomComboBox.hide();
		NotificationUI.ShowLoadingIndicatorDefault(false);
		waitIsForEdit = true;
		DomUser.i().getExpansionsAndCards();
	}

	public void deleteKingdom()
	{
		MainMenu.i().kingdomComboBox.hide();
		// Confirmation is asked only for a selected kingdom whose isCustom flag is false.
		if(kingdom != null && !kingdom.isCustom)
		{
			string text = "Are you sure you want to delete \"" + kingdom.name + "\"?";
			NotificationUI.showConfirmationDialog("Delete Kingdom", text, "Cancel", "Delete", confirmDelete);
		}
	}

	public void confirmDelete(bool decision)
	{
		NotificationUI.closeInstance();
		if(decision)
		{
			// Backslashes are escaped before quotes, so the backslashes added for quotes are not
			// doubled. For example, the name Big "Deck" is sent as "deckName":"Big \"Deck\"".
			string escapedName = (kingdom.name ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"");
			string deckNameField = "\"deckName\":\"" + escapedName + "\"";
			MessageManager.sendMessage("deleteDeck", deckNameField, deleteDeckResult, false);
		}
	}
}
