/*
 * Drives the seek-a-game tab. It loads seek options from player prefs into toggles and sprites,
 * tracks the user's edits in private fields, and on search waits for asset bundles before sending
 * a seekGame message built from those fields. initialize runs once and must come before loadPref,
 * which does nothing until initialized is set. willDisplayTab and leavingTab bracket each visit:
 * they subscribe to and unsubscribe from seek statistics, and leaving also saves the prefs.
 * pIsSeek swaps the config and search views, sentSeek marks a seek outstanding, and cancelSeek
 * clears it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using SimpleJSON;

public class SeekGame : ScreenWithBackButton, ComboBoxSelector.Listener {

	public GameObject pSeekConfigLeft;
	public GameObject pSeekConfig;
	public GameObject pSeekSearch;
	public GameObject pSeekSearchBg;
	public GameObject pCancelButton;

	[SerializeField]
	private Text seekInfoText;

	public CanvasGroup pAvancedPanel;
	public CanvasGroup biasPanel;
	public CanvasGroup oponentRatingPanel;
	public CanvasGroup allowExpansionsPanel;

	public Image p2Player;
	public Image p3Player;
	public Image p4Player;

	public Image pHumans;
	public Image pHumansBots;
	public Image pBots;
	public Image pAvanced;

	public Toggle pCompatibleRatingIfAvailableToggle;
	public Toggle pCompatibleRatingToggle;
	public Toggle pAnyRatingToggle;

	public Toggle pSetAdventures;
	public Toggle pSetAlchemy;
	public Toggle pSetBase;
	public Toggle pSetCornucopia;
	public Toggle pSetDarkAges;
	public Toggle pSetGuilds;
	public Toggle pSetHinterlands;
	public Toggle pSetIntrigue;
	public Toggle pSetProsperity;
	public Toggle pSetSeaside;
	public Toggle pSetPromos;

	[SerializeField]
	private RectTransform vpCountersButtonRect;
	[SerializeField]
	private Text vpCountersButtonText; 
	private string vpCountersSetting;

	public Toggle pAllow;

	public SeekGameResources resources;

	private string pParamHumansBots = "humans";
	private string pParamOpponentRatings = "any";
	private bool pIsAvancedPanel = false;
	private bool pIsSeek = false;

	/// <summary>
	/// True from sendSeek until cancelSeek; it stops a second send and decides whether cancelling
	/// must message the server.
	/// </summary>
	private bool sentSeek = false;
	private bool initialized = false;

	/// <summary>
	/// Starts true so setParamOpponentRatings ignores changes until loadPref has assigned the
	/// rating toggles; assigning Toggle.isOn raises the toggle's value-changed event, so any
	/// handler wired to it runs during loading.
	/// </summary>
	private bool ignoreRatingChanges = true;

	/// <summary>
	/// Slots 0, 1 and 2 stand for 2, 3 and 4 players, null meaning not wanted; loadPref and
	/// togglePlayer keep at least one slot set.
	/// </summary>
	private int?[] paramNumPlayer = new int?[3] { null, null, null };
	/// <summary>
	/// Index 0 is Alchemy through 10 Adventures and must match the index used by each clickSet_
	/// handler, loadPref and prefSave; null means no bias toward that expansion.
	/// </summary>
	private string[] paramBiasExpansions = new string[11] { "Alchemy", "Base", "Cornucopia", "Dark Ages", "Guilds", "Hinterlands", "Intrigue", "Prosperity", "Seaside", "Promos", "Adventures" };

	private SeekInfo seekInfo = new SeekInfo ();

	public void initialize(){
		if(!initialized){
			initialized = true;
			
			pSeekConfigLeft.SetActive(true);
			pSeekConfig.SetActive(true);
			pSeekSearch.SetActive(false);
			pSeekSearchBg.SetActive(false);
			pCancelButton.SetActive(true);
			
			// comboBoxOptionSelected maps these labels back by their first word, so changing a
			// label's opening word changes the stored setting.
			MainMenu.i().vpSuggestionBox.setup(new System.Collections.Generic.List<string>(new string[]{"Always! (Reject matches without counters)", "Yes, I prefer playing with them", "No, I prefer playing without them", "Never! (Reject matches with counters)"}));
			
			// Runs after initialized is set, since loadPref returns at once otherwise.
			loadPref();
		}
	}

    public override void closeScreen()
    {
        // Closing the screen, e.g. by the back button, cancels any running seek.
        clickCancelSeek();
    }

	public void willDisplayTab(){
		initialize();
		
		DomClient.i().subscribeToSeekInfo();
	}

	public void clickSelectVPSetting()
	{
		if (MainMenu.i().vpSuggestionBox.gameObject.activeSelf)
		{
			MainMenu.i().vpSuggestionBox.gameObject.SetActive(false);
		}
		else
		{
			// A second click while the box is open hides it instead.
			MainMenu.i().vpSuggestionBox.show(this, this.vpCountersButtonRect, true);
		}
	}

	private void refreshSeekInfoText(){
		seekInfoText.text = seekInfo.toString ();
	}

	public void updateSeekInfo(int playersOnline, int gamesInProgress, int activeSeeks){
		// While this client's own seek is out, at least 1 active seek is shown even if the server
		// reports 0; likewise at least 1 player online.
		if(sentSeek && activeSeeks <= 0){
			activeSeeks = 1;
		}
		
		if(playersOnline == 0){
			playersOnline = 1;
		}
		
		seekInfo.update (playersOnline, gamesInProgress, activeSeeks);
		
		refreshSeekInfoText ();
		
		seekInfoText.gameObject.SetActive(true);
	}

	private void setPanelEnabled(CanvasGroup cg, bool value){
		// Half alpha with raycasts off dims the panel and stops it taking pointer input without
		// deactivating it.
		cg.alpha = value ? 1f : 0.5f;
		cg.blocksRaycasts = value;
	}

	public void clickBots()
	{
		if (pParamHumansBots != "bots")
		{
			this.pParamHumansBots = "bots";
			pHumans.sprite = resources.humansOff;
			pHumansBots.sprite = resources.eitherOff;
			pBots.sprite = resources.botsOn;
			// Bot seeks send fixed rating and unowned-expansion values in sendSeek, so these
			// panels are disabled.
			setPanelEnabled(oponentRatingPanel, false);
			setPanelEnabled(allowExpansionsPanel, false);
		}
	}
	
	public void clickHumansBots()
	{
		if (pParamHumansBots != "either")
		{
			this.pParamHumansBots = "either";
			pHumans.sprite = resources.humansOff;
			pHumansBots.sprite = resources.eitherOn;
			pBots.sprite = resources.botsOff;
			setPanelEnabled(oponentRatingPanel, true);
			setPanelEnabled(allowExpansionsPanel, true);
		}
	}
	
	public void clickHumans()
	{
		if (pParamHumansBots != "humans")
		{
			this.pParamHumansBots = "humans";
			pHumans.sprite = resources.humansOn;
			pHumansBots.sprite = resources.eitherOff;
			pBots.sprite = resources.botsOff;
			setPanelEnabled(oponentRatingPanel, true);
			setPanelEnabled(allowExpansionsPanel, true);
		}
	}

	private void togglePlayer(Image icon, int index, int amount){
		int? current = this.paramNumPlayer [index];
		
		// Clicking a selected count deselects it unless it is the only one; e.g. with only 2
		// players set, clicking 2 does nothing. Clicking an unselected count adds it.
		if (current.HasValue && current.Value == amount) {
			if(getNumPlayersParamCount() <= 1){
				return;
			}
			
			this.paramNumPlayer[index] = null;
			icon.sprite = resources.getPlayersSprite(amount, false);
		} else {
			this.paramNumPlayer[index] = amount;
			icon.sprite = resources.getPlayersSprite(amount, true);
		}
		
	}

	public void click2Player()
	{
		this.togglePlayer (this.p2Player, 0, 2);
	}

	public void click3Player()
	{
		this.togglePlayer (this.p3Player, 1, 3);
	}
	
	public void click4Player()
	{
		this.togglePlayer (this.p4Player, 2, 4);
	}

	private int getNumPlayersParamCount(){
		int count = 0;
		
		for (int i = 0; i < paramNumPlayer.Length; i++){
			int? n = paramNumPlayer[i];
			
			if(n.HasValue){
				count++;
			}
		}
		
		return count;
	}
	
	public void clickAvanced()
	{
		this.pIsAvancedPanel = !this.pIsAvancedPanel;		
		this.setAvancedView();
	}

	public void setAvancedView()
	{
		// The arrow icon is turned 90 degrees while the panel is closed.
		this.pAvanced.rectTransform.localEulerAngles = this.pIsAvancedPanel ? new Vector3(0,0,0) : new Vector3(0,0,90);
		this.pAvancedPanel.gameObject.SetActive(this.pIsAvancedPanel);
	}

	private void setParamOpponentRatings(string param)
	{
		MainMenu.i().vpSuggestionBox.hide ();

		// Ignored while loadPref is running and before it first runs.
		if(!ignoreRatingChanges && this.pParamOpponentRatings != param){
			this.pParamOpponentRatings = param;
		}
	}

	public void clickCompatible_rating_if_available()
	{
		this.setParamOpponentRatings ("compatible");
	}

	public void clickCompatible_rating()
	{
		this.setParamOpponentRatings ("minimum");
	}
	
	public void clickAny_rating()
	{
		this.setParamOpponentRatings ("any");
	}
	
	public void clickSet_Alchemy()
	{
		MainMenu.i().vpSuggestionBox.hide ();
		// Reads the toggle's current isOn, so it reflects the state after the click; each handler
		// writes only its own index.
		this.paramBiasExpansions [0] = (this.pSetAlchemy.isOn ? "Alchemy" : null);
	}
	
	public void clickSet_Base()
	{
				MainMenu.i().vpSuggestionBox.hide ();
		this.paramBiasExpansions [1] = (this.pSetBase.isOn ? "Base" : null);
	}
	
	public void clickSet_Cornucopia()
	{
				MainMenu.i().vpSuggestionBox.hide ();
		this.paramBiasExpansions [2] = (this.pSetCornucopia.isOn ? "Cornucopia" : null);
	}

	public void clickSet_Dark_Ages()
	{
				MainMenu.i().vpSuggestionBox.hide ();
		this.paramBiasExpansions [3] = (this.pSetDarkAges.isOn ? "Dark Ages" : null);
	}

	public void clickSet_Guilds()
	{
				MainMenu.i().vpSuggestionBox.hide ();
		this.paramBiasExpansions [4] = (this.pSetGuilds.isOn ? "Guilds" : null);
	}

	public void clickSet_Hinterlands()
	{
				MainMenu.i().vpSuggestionBox.hide ();
		this.paramBiasExpansions [5] = (this.pSetHinterlands.isOn ? "Hinterlands" : null);
	}
	
	public void clickSet_Intrigue()
	{
				MainMenu.i().vpSuggestionBox.hide ();
		this.paramBiasExpansions [6] = (this.pSetIntrigue.isOn ? "Intrigue" : null);
	}
	
	public void clickSet_Prosperity()
	{
				MainMenu.i().vpSuggestionBox.hide ();
		this.paramBiasExpansions [7] = (this.pSetProsperity.isOn ? "Prosperity" : null);
	}
	
	public void clickSet_Seaside()
	{
				MainMenu.i().vpSuggestionBox.hide ();
		this.paramBiasExpansions [8] = (this.pSetSeaside.isOn ? "Seaside" : null);
	}
		
	public void clickSet_Promos()
	{
				MainMenu.i().vpSuggestionBox.hide ();
		this.paramBiasExpansions [9] = (this.pSetPromos.isOn ? "Promos" : null);
	}

	public void clickSet_Adventures()
	{
				MainMenu.i().vpSuggestionBox.hide ();
		this.paramBiasExpansions [10] = (this.pSetAdventures.isOn ? "Adventures" : null);
	}

	private void unsubscribeFromSeekInfo(){
		seekInfoText.text = string.Empty;
		seekInfoText.gameObject.SetActive(false);
		DomClient.i ().unsubscribeFromSeekInfo ();
	}
	
	public void leavingTab()
	{
		MainMenu.i().vpSuggestionBox.hide ();
		this.prefSave ();
		this.clickCancelSeek ();

		unsubscribeFromSeekInfo ();
	}

	private void setupSeekingGame(bool seeking){
		// Acts only on a change, so addToStack and removeFromStack run once per transition.
		if(seeking != pIsSeek){
			this.pIsSeek = seeking;
			
			this.pSeekConfigLeft.SetActive(!seeking);
			this.pSeekConfig.SetActive(!seeking);
			this.pSeekSearch.SetActive(seeking);
			this.pSeekSearchBg.SetActive(seeking);
			this.pCancelButton.SetActive(!seeking);
			
			if(seeking){
				addToStack(this);
			}else{
				removeFromStack(this);
			}
		}
	}

	public void clickSeekGame()
	{
		MainMenu.i().vpSuggestionBox.hide ();
		DomUser.i().isCampaignGame = false;
		
		if (!this.pIsSeek)
		{
			// Frame rate goes to 60 while searching and back to 30 on cancel.
			Application.targetFrameRate = 60;
			
			setupSeekingGame(true);
			
			if(!sentSeek){
				// Started by name so clickCancelSeek can stop it with StopCoroutine(string), which
				// only stops coroutines started by name.
				StartCoroutine("waitForBundlesThenSeek");
			}
		}
	}

	public void clickCancelSeek()
	{
		if (this.pIsSeek)
		{
			Application.targetFrameRate = 30;
			
			setupSeekingGame(false);
			
			// Stops a wait still pending for bundles; sentSeek is then still false, so no cancel
			// message is sent.
			StopCoroutine("waitForBundlesThenSeek");
			
			if(sentSeek){
				cancelSeek(true);
			}
		}
	}
	
	private void cancelSeek(bool sendCancelMessage){
		// Stops the polling begun in sendSeek; sendCancelMessage is false when the server has
		// already rejected the seek.
		DomClient.stopPollingGameMessages ();
		
		if(sendCancelMessage){
			DomClient.i ().conn.sendController ("{\"message\": \"cancelSeek\"}");
		}
		
		sentSeek = false;
		
		// The shown count drops at once rather than waiting for the next server update.
		seekInfo.activeSeeks --;
		refreshSeekInfoText ();
	}
	
	private IEnumerator waitForBundlesThenSeek(){
		DomClient dc = DomClient.i ();
		
		// Checks once per frame until every asset is downloaded.
		while (!dc.allAssetsDownloaded()) {
			yield return null;
		}
		
		if(!sentSeek){
			sendSeek ();
		}
	}
	
	private void sendSeek(){
		// Saves the current options first so they are restored next time even if the seek fails.
		prefSave ();
		
		seekInfo.activeSeeks ++;
		refreshSeekInfoText ();
		
		string numberOfPlayers = "";
		
		// Joins the selected counts, e.g. [2, null, 4] gives "2, 4".
		for (int i = 0; i < paramNumPlayer.Length; i++) {
			int? n = paramNumPlayer[i];

			if(n.HasValue){
				if(numberOfPlayers.Length > 0){
					numberOfPlayers += ", ";
				}

				numberOfPlayers += paramNumPlayer [i];
			}
		}

		string expansionBias = "";
		
		// With Base and Seaside set this builds ,"Base","Seaside" and then drops the leading
		// comma; with none set the expansionBias key is left out entirely.
		for (int i = 0; i < paramBiasExpansions.Length; i++) {
			if(paramBiasExpansions[i] != null){
				expansionBias = expansionBias + ",\""+paramBiasExpansions[i]+"\"";
			}
		}

		if(expansionBias.Length > 1){
			expansionBias = expansionBias.Substring(1);
		}

		string expansionBiasString = string.IsNullOrEmpty (expansionBias) ? string.Empty : ", \"expansionBias\":["+expansionBias+"]";

		string param = null;
		
		// Bot seeks always send opponentRatings any and allowUnownedExpansions true; other seeks
		// send the panel values, with isOn lowered to JSON true or false.
		if (this.pParamHumansBots == "bots") {
			param = "\"humansBots\":\"bots\", \"opponentRatings\":\"any\", \"numberOfPlayers\":["+numberOfPlayers+"], \"allowUnownedExpansions\": true"+expansionBiasString+", \"vpCounters\":\""+vpCountersSetting+"\"";
		} else {
			param = "\"humansBots\":\""+this.pParamHumansBots+"\", \"opponentRatings\":\""+this.pParamOpponentRatings+"\", \"numberOfPlayers\":["+numberOfPlayers+"], \"allowUnownedExpansions\": "+pAllow.isOn.ToString().ToLower()+expansionBiasString+", \"vpCounters\":\""+vpCountersSetting+"\"";
		}

		DomClient.startPollingGameMessages ();
		// The reply goes to seekGameResult; sentSeek is set right after sending, before any reply.
		MessageManager.sendMessage ("seekGame", param, this.seekGameResult);
		
		sentSeek = true;
	}

	public void comboBoxOptionSelected(string option){
		// Matches by prefix; any other option, including the "No" label, maps to prefer_no.
		if (option.StartsWith ("Always")) {
			vpCountersSetting = "always";
		} else if (option.StartsWith ("Yes")) {
			vpCountersSetting = "prefer_yes";
		} else if (option.StartsWith ("Never")) {
			vpCountersSetting = "never";
		} else {
			vpCountersSetting = "prefer_no";
		}

		setupVPCountersButton ();
	}

	private void setupVPCountersButton(){
		if (vpCountersSetting == "always") {
			vpCountersButtonText.text = "Always! (Reject matches without counters)";
		} else if (vpCountersSetting == "prefer_yes") {
			vpCountersButtonText.text = "Yes, I prefer playing with them";
		}else if (vpCountersSetting == "never") {
			vpCountersButtonText.text = "Never! (Reject matches with counters)";
		} else {
			// A null or unknown setting shows the prefer_no label.
			vpCountersButtonText.text = "No, I prefer playing without them";
		}
	
	}
	
	public void seekGameResult(JSONNode json){
		string result = json ["result"].Value;
		
		// Any result other than OK undoes the seek locally without messaging the server and shows
		// the result text.
		if (result != "OK") {
			cancelSeek(false);
			NotificationUI.ShowNotification ("Error", result, null, null);
		}
	}

	/// <summary>
	/// True for always and prefer_yes, false for the rest.
	/// </summary>
	public static bool vpCountersPreferenceForChallengePlayers(){
		string vpSetting = vpCountersPreference ();
		return vpSetting == "always" || vpSetting == "prefer_yes";
	}
	
	public static string vpCountersPreference(){
		// When no string setting is stored, falls back to the integer key: 1 gives prefer_yes,
		// anything else prefer_no.
		string vpSetting = DomUtils.getPrefString ("seek_vpCounters", null);
		
		if (vpSetting == null) {
			int preferVpCounters = DomUtils.getPrefInt ("seek_preferVPCounterss", 0);

			if(preferVpCounters == 1){
				vpSetting = "prefer_yes";
			}else{
				vpSetting = "prefer_no";
			}
		}

		return vpSetting;
	}
	
	public void loadPref()
	{
		// Does nothing until initialize has set initialized.
		if(this.initialized){
		ignoreRatingChanges = true;

		this.pParamHumansBots = DomUtils.getPrefString ("seek_humansBots", "either");
		
		pHumans.sprite = resources.getHumansSprite(this.pParamHumansBots);
		pBots.sprite = resources.getBotsSprite(this.pParamHumansBots);
		pHumansBots.sprite = resources.getEitherSprite(this.pParamHumansBots);
		
		this.pParamOpponentRatings = DomUtils.getPrefString ("seek_opponentRatings", "any");
		pCompatibleRatingIfAvailableToggle.isOn = this.pParamOpponentRatings == "compatible";
		pCompatibleRatingToggle.isOn = this.pParamOpponentRatings == "minimum";
		pAnyRatingToggle.isOn = this.pParamOpponentRatings == "any";

		// Stored as three numbers with 0 for an unselected slot; the default [2,0,0] selects only
		// 2 players.
		string numberOfPlayers = DomUtils.getPrefString ("seek_numberOfPlayers", "[2,0,0]");
		JSONArray numberOfPlayersArray = JSON.Parse (numberOfPlayers).AsArray;
		
		for (int i = 0; i < numberOfPlayersArray.Count; i++) {
			int p = numberOfPlayersArray[i].AsInt;
			paramNumPlayer[i] = p;
			
			if(paramNumPlayer[i] == 0){
				paramNumPlayer[i] = null;
			}
		}
		
		// If every slot is 0, 2 players is selected so at least one count stays set.
		if(paramNumPlayer[0] == null && paramNumPlayer[1] == null && paramNumPlayer[2] == null){
			paramNumPlayer[0] = 2;
		}
		
		p2Player.sprite = resources.getTwoPlayersSprite(this.paramNumPlayer);
		p3Player.sprite = resources.getThreePlayersSprite(this.paramNumPlayer);
		p4Player.sprite = resources.getFourPlayersSprite(this.paramNumPlayer);

		// Stored as strings with "null" for unselected; the default has ten entries, so index 10
		// keeps its current value, "Adventures" on first load, and entries past eleven are
		// skipped.
		string expansionBias = DomUtils.getPrefString ("seek_expansionBias", "[\"null\",\"null\",\"null\",\"null\",\"null\",\"null\",\"null\",\"null\",\"null\",\"null\"]");
		JSONArray expansionBiasArray = JSON.Parse (expansionBias).AsArray;
		
		for (int i = 0; i < expansionBiasArray.Count; i++) {
			if(i < paramBiasExpansions.Length){
				paramBiasExpansions[i] = expansionBiasArray [i].Value;
				
				if(paramBiasExpansions [i] == "null"){
					paramBiasExpansions [i] = null;
				}
			}
		}
		
		pSetAlchemy.isOn = (paramBiasExpansions [0] != null);
		pSetBase.isOn = (paramBiasExpansions [1] != null);
		pSetCornucopia.isOn = (paramBiasExpansions [2] != null);
		pSetDarkAges.isOn = (paramBiasExpansions [3] != null);
		pSetGuilds.isOn = (paramBiasExpansions [4] != null);
		pSetHinterlands.isOn = (paramBiasExpansions [5] != null);
		pSetIntrigue.isOn = (paramBiasExpansions [6] != null);
		pSetProsperity.isOn = (paramBiasExpansions [7] != null);
		pSetSeaside.isOn = (paramBiasExpansions [8] != null);
	 	pSetPromos.isOn = (paramBiasExpansions [9] != null);
	 	pSetAdventures.isOn = (paramBiasExpansions [10] != null);
		
		pAllow.isOn = (DomUtils.getPrefInt ("seek_allowUnownedExpansions", 0) == 1);

		vpCountersSetting = vpCountersPreference();
		
		bool allowPanelClick = pParamHumansBots != "bots";
		setPanelEnabled (oponentRatingPanel, allowPanelClick);
		setPanelEnabled (allowExpansionsPanel, allowPanelClick);
		
		pIsAvancedPanel = (DomUtils.getPrefInt ("seek_avancedPanel", 0) == 1);
		
		setAvancedView ();
		
		// Every toggle is set, so rating clicks are accepted again.
		ignoreRatingChanges = false;

		setupVPCountersButton();
	}
	}
	
	// Saving Pref
	
	private void prefSave(){
		
		// Writes each option under the key and format loadPref reads back.
		DomUtils.setPrefString ("seek_humansBots", this.pParamHumansBots);

		DomUtils.setPrefString ("seek_opponentRatings", this.pParamOpponentRatings);
		
		string numberOfPlayers = "";
		
		for (int i = 0; i < this.paramNumPlayer.Length; i++) {
			int? n = paramNumPlayer[i];
			
			if(!n.HasValue){
				// e.g. [2, null, 4] is stored as "[2,0,4]"; with three slots the string is never
				// empty, so Substring(1) only drops the leading comma.
				numberOfPlayers = numberOfPlayers + "," + 0;
			} else {
				numberOfPlayers = numberOfPlayers + "," + paramNumPlayer[i];
			}
		}
		
		numberOfPlayers = "[" + numberOfPlayers.Substring(1) + "]";
		
		DomUtils.setPrefString ("seek_numberOfPlayers", numberOfPlayers);

		string expansionBias = "";
		
		for (int i = 0; i < this.paramBiasExpansions.Length; i++) {
			if(paramBiasExpansions[i] == null){
				// A null entry is stored as the string "null", which loadPref turns back into
				// null; all eleven entries are written.
				expansionBias += ",\"null\"";
			} else {
				expansionBias = expansionBias + ",\""+paramBiasExpansions[i]+"\"";
			}
		}

		if(expansionBias.Length > 1){
			expansionBias = expansionBias.Substring(1);
		}

		expansionBias = "["+ expansionBias +"]";
		
		DomUtils.setPrefString ("seek_expansionBias", expansionBias);
		
		DomUtils.setPrefInt ("seek_allowUnownedExpansions", pAllow.isOn ? 1 : 0);

		DomUtils.setPrefString ("seek_vpCounters", vpCountersSetting);
		DomUtils.setPrefInt ("seek_avancedPanel", pIsAvancedPanel ? 1 : 0);
		
		// Writes the prefs to disk now.
		PlayerPrefs.Save ();
	}
	
	private void OnDestroy(){
		// Fields never loaded from the prefs (the tab was not shown) would overwrite them.
		if(this.initialized){
			this.prefSave ();
		}
	}
}


/// <summary>
/// Maps each seek option's state to its on or off sprite.
/// </summary>
public class SeekGameResources : MonoBehaviour
{
	public Sprite humansOn;
	public Sprite humansOff;
	public Sprite botsOn;
	public Sprite botsOff;
	public Sprite eitherOn;
	public Sprite eitherOff;
	public Sprite twoPlayersOn;
	public Sprite twoPlayersOff;
	public Sprite threePlayersOn;
	public Sprite threePlayersOff;
	public Sprite fourPlayersOn;
	public Sprite fourPlayersOff;

	public Sprite getHumansSprite(string pref){
		return pref == "humans" ? humansOn : humansOff;
	}
	
	public Sprite getBotsSprite(string pref){
		return pref == "bots" ? botsOn : botsOff;
	}
	
	public Sprite getEitherSprite(string pref){
		return pref == "either" ? eitherOn : eitherOff;
	}
	
	public Sprite getTwoPlayersSprite(int?[] players){
		int? two = players [0];
		return two.HasValue ? twoPlayersOn : twoPlayersOff;
	}
	
	public Sprite getThreePlayersSprite(int?[] players){
		int? three = players [1];
		return three.HasValue ? threePlayersOn : threePlayersOff;
	}
	
	public Sprite getFourPlayersSprite(int?[] players){
		int? four = players [2];
		return four.HasValue ? fourPlayersOn : fourPlayersOff;
	}
	
	/// <summary>
	/// Any number other than 2 or 3 gets the four-player sprites.
	/// </summary>
	public Sprite getPlayersSprite(int number, bool on){
		if (number == 2) {
			return on ? twoPlayersOn : twoPlayersOff;
		} else if (number == 3) {
			return on ? threePlayersOn : threePlayersOff;
		} else {
			return on ? fourPlayersOn : fourPlayersOff;
		}
	
	}

}

/// <summary>
/// Holds the seek statistics; e.g. 3, 1, 1 formats as "3 players online. 1 games in progress. 1
/// active seek.", singular only for exactly one seek.
/// </summary>
public class SeekInfo {
	public int playersOnline;
	public int gamesInProgress;
	public int activeSeeks;

	public void update(int playersOnline, int gamesInProgress, int activeSeeks){
		this.playersOnline = playersOnline;
		this.gamesInProgress = gamesInProgress;
		this.activeSeeks = activeSeeks;
	}

	public string toString(){
		string constSeek = (activeSeeks == 1) ? " active seek." : " active seeks.";
		
		return string.Empty + playersOnline + " players online. " + gamesInProgress + " games in progress. " + activeSeeks + constSeek;
	}
}
