/*
 * Runs the campaign map screen. An owned-expansions reply from the server enables the map areas
 * for each owned set, fills the act progress counters and mastery banners, and rebuilds the
 * per-set, per-act progress table. Pressing an area resolves its set and act, lays out pooled
 * level buttons and footprint dots from a bundled positions file, downloads the sub-map image, and
 * places the player's avatar above the next playable level. Clicking an unlocked level stores the
 * choice on DomUser and sends getLevelData; getLevelDataResult opens the pre-screen, whose play
 * button sends playCampaign, and playCampaignResult handles that reply. getOwnedExpansionsResult
 * must run before any area press, because it builds the progress dictionary that getCampaignLevel
 * reads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class CampaignMap : ScreenWithBackButton {

	/// <summary>
	/// Set name and act of the open sub-map, written by onAreaPressAux; the act is kept as a
	/// decimal string such as "2", and OnLevelButtonClick ignores clicks while either is empty.
	/// </summary>
	private string currentSet;
	private string currentAct;
	/// <summary>
	/// Next playable level of the open act, 1-based. With a value of 5, buttons 1 to 4 are drawn
	/// complete, 5 and above are drawn open, and only levels 1 to 5 accept clicks.
	/// </summary>
	private int currentLevel = 1;

	/// <summary>
	/// Set name -&gt; (act -&gt; next playable level). Filled from the "progress" array, with
	/// values kept in 1..21 by the clamp in getOwnedExpansionsResult.
	/// </summary>
	private Dictionary<string, Dictionary<int, int>> campaignProgress;

	[SerializeField] private MainMenu mainMenu;
	public CampaignMapZoom pMapZoom;
	public CampaignSubMapBackground campaignSubMap;
	[SerializeField] private Image subMap;

	public CampaignMapArea[] tutorialAreas;
	public CampaignMapArea[] baseAreas;
	public CampaignMapArea[] adventuresAreas;
	public CampaignMapArea[] guildsAreas;
	public CampaignMapArea[] darkAgesAreas;
	public CampaignMapArea[] hinterlandsAreas;
	public CampaignMapArea[] cornucopiaAreas;
	public CampaignMapArea[] prosperityAreas;
	public CampaignMapArea[] alchemyAreas;
	public CampaignMapArea[] seasideAreas;
	public CampaignMapArea[] intrigueAreas;

	public Sprite avatarGuest;

	[SerializeField] private CampaignMapArea[] allAreas;

	private SimpleJSON.JSONNode _maps_regions;
	private GameObject userIndicator;
	public GameObject levelButtonPrefab;
	public GameObject userIndicatorPrefab;

	/// <summary>
	/// Reused level buttons; slot i holds the button for level i+1, so the array length caps how
	/// many buttons one sub-map can show.
	/// </summary>
	private GameObject[] levelButtonPool = new GameObject[20];
	public Sprite dotSprite;
	[SerializeField] private Sprite levelButtonSprite;
	[SerializeField] private Sprite levelButtonCompleteSprite;
	[SerializeField] private Sprite normalLevelBackground;
	[SerializeField] private Sprite hardLevelBackground;
	[SerializeField] private Sprite bossLevelBackground;
	[SerializeField] private Sprite completeLevelBackground;
	public Transform footprintHolder;
	public Transform masteryBannerHolder;
	/// <summary>
	/// True while a level-data or play request is pending; OnLevelButtonClick does nothing while it
	/// is set, and results, closes and a reopened connection clear it.
	/// </summary>
	private bool _lockLevelButtons;
	/// <summary>
	/// Gate for onAreaPress. It is cleared when a press arrives and set again by onAreaPressAux or
	/// clickMainMenu.
	/// </summary>
	private bool pEnableClickArea = true;
	
	//unlock expansions
	[SerializeField] private Button intrigueLock;
	[SerializeField] private Button seasideLock;
	[SerializeField] private Button prosperityLock;
	[SerializeField] private Button cornucopiaLock;
	[SerializeField] private Button hinterlandsLock;
	[SerializeField] private Button alchemyLock;
	[SerializeField] private Button darkagesLock;
	[SerializeField] private Button guildsLock;
	[SerializeField] private Button adventuresLock;

	//mastery banners
	[SerializeField] private Sprite[] tutorialMasteryBanners;
	[SerializeField] private Sprite[] baseMasteryBanners;
	[SerializeField] private Sprite[] intrigueMasteryBanners;
	[SerializeField] private Sprite[] seasideMasteryBanners;
	[SerializeField] private Sprite[] prosperityMasteryBanners;
	[SerializeField] private Sprite[] cornucopiaMasteryBanners;
	[SerializeField] private Sprite[] hinterlandsMasteryBanners;
	[SerializeField] private Sprite[] alchemyMasteryBanners;
	[SerializeField] private Sprite[] darkAgesMasteryBanners;
	[SerializeField] private Sprite[] guildsMasteryBanners;
	[SerializeField] private Sprite[] adventuresMasteryBanners;

	[SerializeField] private Image intrigueLabel;
	[SerializeField] private Image seasideLabel;
	[SerializeField] private Image prosperityLabel;
	[SerializeField] private Image cornucopiaLabel;
	[SerializeField] private Image hinterlandsLabel;
	[SerializeField] private Image alchemyLabel;
	[SerializeField] private Image darkAgesLabel;
	[SerializeField] private Image guildsLabel;
	[SerializeField] private Image adventuresLabel;
	[SerializeField] private Text[] tutorialProgressCounters;
	[SerializeField] private Text[] baseProgressCounters;
	[SerializeField] private Text[] intrigueProgressCounters;
	[SerializeField] private Text[] seasideProgressCounters;
	[SerializeField] private Text[] prosperityProgressCounters;
	[SerializeField] private Text[] cornucopiaProgressCounters;
	[SerializeField] private Text[] hinterlandsProgressCounters;
	[SerializeField] private Text[] alchemyProgressCounters;
	[SerializeField] private Text[] darkAgesProgressCounters;
	[SerializeField] private Text[] guildsProgressCounters;
	[SerializeField] private Text[] adventuresProgressCounters;

	[SerializeField] private CampaignPreScreen campaignPreScreen;

	[SerializeField] private Image subMapTitleBannerBg;
	[SerializeField] private Text subMapCampaignTitle;

	/// <summary>
	/// Button count of the last positions file, used to clamp the avatar indicator's button index;
	/// 20 until a sub-map has loaded.
	/// </summary>
	private int maxLevel = 20;


	/// <summary>
	/// The connection listener registered here is removed in OnDestroy, so the handler is not
	/// called after this object is gone. Every area group is then wired to onAreaPress.
	/// </summary>
	void Awake() {

		NotificationManager.addListener(ConnectionOpenedNotification.EVENT_NAME, connectionOpenedHandler);

		setAreasDelegate(tutorialAreas, onAreaPress);
		setAreasDelegate(baseAreas, onAreaPress);
		setAreasDelegate(adventuresAreas, onAreaPress);
		setAreasDelegate(guildsAreas, onAreaPress);
		setAreasDelegate(darkAgesAreas, onAreaPress);
		setAreasDelegate(hinterlandsAreas, onAreaPress);
		setAreasDelegate(cornucopiaAreas, onAreaPress);
		setAreasDelegate(prosperityAreas, onAreaPress);
		setAreasDelegate(alchemyAreas, onAreaPress);
		setAreasDelegate(seasideAreas, onAreaPress);
		setAreasDelegate(intrigueAreas, onAreaPress);
	}

	void OnDestroy() {
		NotificationManager.removeListener(ConnectionOpenedNotification.EVENT_NAME, connectionOpenedHandler);
	}

	/// <summary>
	/// The back button goes through clickMainMenu, so it shares that method's early return while
	/// ads are showing.
	/// </summary>
	public override void closeScreen() {
		clickMainMenu();
	}
	
	/// <summary>
	/// Rebuilt on every owned-expansions reply so entries from an earlier reply do not linger. The
	/// keys must match the server's set strings exactly, including the space in "Dark Ages".
	/// </summary>
	private void initCampaignProgressDictionary() {
		campaignProgress = new Dictionary<string, Dictionary<int, int>>();
		campaignProgress.Add("Tutorial", new Dictionary<int, int>());
		campaignProgress.Add("Base", new Dictionary<int, int>());
		campaignProgress.Add("Adventures", new Dictionary<int, int>());
		campaignProgress.Add("Guilds", new Dictionary<int, int>());
		campaignProgress.Add("Dark Ages", new Dictionary<int, int>());
		campaignProgress.Add("Hinterlands", new Dictionary<int, int>());
		campaignProgress.Add("Cornucopia", new Dictionary<int, int>());
		campaignProgress.Add("Prosperity", new Dictionary<int, int>());
		campaignProgress.Add("Alchemy", new Dictionary<int, int>());
		campaignProgress.Add("Seaside", new Dictionary<int, int>());
		campaignProgress.Add("Intrigue", new Dictionary<int, int>());
	}

	/// <summary>
	/// Puts the map into its locked default state: every area is hidden, only tutorial areas are
	/// shown, counters read "0/8" for the tutorial and "0/20" elsewhere, and each expansion shows
	/// its lock, hides its label and hides its banners. getOwnedExpansionsResult then reopens what
	/// the user owns; base areas stay hidden until "Base" is listed.
	/// </summary>
	public void ResetAvailableAreas() {
		//disable all areas
		setAreasEnabled(allAreas, false);

		//enable tutorial
		setAreasEnabled(tutorialAreas, true);
		resetProgressCountersFromArray(tutorialProgressCounters, 8);

		resetProgressCountersFromArray(baseProgressCounters, 20);
		// expansions
		adventuresLock.gameObject.SetActive(true);
		adventuresLabel.gameObject.SetActive(false);
		setMasteryBannersEnabledFromCounters(adventuresProgressCounters, false);
		resetProgressCountersFromArray(adventuresProgressCounters, 20);

		guildsLock.gameObject.SetActive(true);
		guildsLabel.gameObject.SetActive(false);
		setMasteryBannersEnabledFromCounters(guildsProgressCounters, false);
		resetProgressCountersFromArray(guildsProgressCounters, 20);

		darkagesLock.gameObject.SetActive(true);
		darkAgesLabel.gameObject.SetActive(false);
		setMasteryBannersEnabledFromCounters(darkAgesProgressCounters, false);
		resetProgressCountersFromArray(darkAgesProgressCounters, 20);

		hinterlandsLock.gameObject.SetActive(true);
		hinterlandsLabel.gameObject.SetActive(false);
		setMasteryBannersEnabledFromCounters(hinterlandsProgressCounters, false);
		resetProgressCountersFromArray(hinterlandsProgressCounters, 20);

		cornucopiaLock.gameObject.SetActive(true);
		cornucopiaLabel.gameObject.SetActive(false);
		setMasteryBannersEnabledFromCounters(cornucopiaProgressCounters, false);
		resetProgressCountersFromArray(cornucopiaProgressCounters, 20);

		prosperityLock.gameObject.SetActive(true);
		prosperityLabel.gameObject.SetActive(false);
		setMasteryBannersEnabledFromCounters(prosperityProgressCounters, false);
		resetProgressCountersFromArray(prosperityProgressCounters, 20);
		
		alchemyLock.gameObject.SetActive(true);
		alchemyLabel.gameObject.SetActive(false);
		setMasteryBannersEnabledFromCounters(alchemyProgressCounters, false);
		resetProgressCountersFromArray(alchemyProgressCounters, 20);

		seasideLock.gameObject.SetActive(true);
		seasideLabel.gameObject.SetActive(false);
		setMasteryBannersEnabledFromCounters(seasideProgressCounters, false);
		resetProgressCountersFromArray(seasideProgressCounters, 20);

		intrigueLock.gameObject.SetActive(true);
		intrigueLabel.gameObject.SetActive(false);
		setMasteryBannersEnabledFromCounters(intrigueProgressCounters, false);
		resetProgressCountersFromArray(intrigueProgressCounters, 20);
    }

	/// <summary>
	/// Gives every area in the array the press callback onAreaPress; an empty array leaves nothing
	/// to do.
	/// </summary>
	private void setAreasDelegate(CampaignMapArea[] array, CampaignMapArea.OnAreaPress func) {
		for(int i = 0; i < array.Length; ++i) {
			array[i].onAreaPress = onAreaPress;
		}
	}

	/// <summary>
	/// Shows or hides each area's whole GameObject, not just its collider.
	/// </summary>
	private void setAreasEnabled(CampaignMapArea[] array, bool enable) {
		for(int i = 0; i < array.Length; ++i) {
			array[i].gameObject.SetActive(enable);
		}
	}

	public void clickMainMenu() {
        // Re-enabled before the ads check, so area presses work again even when the screen stays
        // open.
        pEnableClickArea = true;

        if (DomClient.i().pIsAds)
         {
             return;
         }
        
		// Otherwise leaves the map: pops it from the screen stack, hides it, restores the area
		// colliders turned off by onAreaPressAux and unlocks the level buttons.
		removeFromStack(this);
		gameObject.SetActive(false);
		foreach(CampaignMapArea area in allAreas) {
			area.setColliderEnabled(true);
		}
		_lockLevelButtons = false;
	}

	/// <summary>
	/// Tears down an open sub-map. Footprint dots are destroyed because each load creates new ones,
	/// while pooled level buttons are kept for reuse. The sprite reference is dropped before
	/// UnloadUnusedAssets so the downloaded texture can be freed.
	/// </summary>
	public void clickCloseSubMap() {
		removeFromStack(campaignSubMap);
		campaignSubMap.gameObject.SetActive(false);
		foreach(CampaignMapArea area in allAreas) {
			area.setColliderEnabled(true);
		}
		if (userIndicator != null) {
			userIndicator.SetActive(false);
		}
		foreach (Transform footprint in footprintHolder) {
			Destroy(footprint.gameObject);
		}
		_lockLevelButtons = false;
		subMap.sprite = null;
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// With the zoom option on, handling waits 0.1 s in a coroutine; otherwise it runs at once.
	/// </summary>
	private void onAreaPress(string areaName) {
        if (!pEnableClickArea)
        {
            return; 
        }
        // Off until the press is handled, so a second press during the zoom delay is ignored.
        pEnableClickArea = false;

        if (DomConfig.getZoom())
        {
            StartCoroutine(onDelayAreaPressAux(areaName));
        }
        else
        {
            onAreaPressAux(areaName);
        }
	}

    /// <summary>
    /// If the screen was hidden during the wait, the press is dropped, and area presses stay gated
    /// until clickMainMenu sets the flag again.
    /// </summary>
    private IEnumerator onDelayAreaPressAux(string areaName)
    {
        yield return new WaitForSeconds(0.1f);

        if (gameObject.activeSelf)
        {
            onAreaPressAux(areaName);
        }
    }

    /// <summary>
    /// Resolves the pressed area to its set and act. Guests pressing Base acts 2 or 3 get the login
    /// prompt instead.
    /// </summary>
    private void onAreaPressAux(string areaName)
    {
        pEnableClickArea = true;
        
        string[] setAndAct = getSetAndActFromAreaName(areaName);
        if (setAndAct == null) {
            Debug.LogError("Could not parse set and act");
            return;
        }

        currentSet = setAndAct[0];
        currentAct = setAndAct[1];

        if (!LoginManager.i().isLoggedInFullUser && setAndAct[0] == "Base") {
            if (setAndAct[1] == "2" || setAndAct[1] == "3") {
                mainMenu.setViewPleaseLogin("requireLogin");
                return;
            }
        }

        // Every area collider is turned off so the main map cannot be pressed under the sub-map.
        // Closing the sub-map or a failed image load turns them back on.
        StartCoroutine(loadSubMap(setAndAct, areaName));
        foreach(CampaignMapArea area in allAreas) {
            area.setColliderEnabled(false);
        }
    }

    /// <summary>
    /// Loads and shows one act's sub-map. If several areas share the name, the last one in allAreas
    /// wins. The coroutine yields a frame at a time until the "avatarhead" bundle is loaded, then
    /// reads the next playable level and lays out buttons and dots before downloading the image.
    /// </summary>
    private IEnumerator loadSubMap(string[] setAndAct, string areaName) {
		NotificationUI.ShowLoadingIndicatorDefault(false);

        CampaignMapArea area = null;

        foreach(CampaignMapArea campArea in allAreas) {
            if(areaName == campArea.name) {
                area = campArea;
            }
        }
		while(!DomClient.i().assetManager.IsLoadedAsset("avatarhead")) {
			yield return null;
		}

		string spriteName = setAndAct[0] + setAndAct[1];
		currentLevel = getCampaignLevel(setAndAct[0], int.Parse(setAndAct[1]));
		setLevelButtonsForSubMap (setAndAct[0], setAndAct[1]);

		string domain = DomConfig.getBundlesUrl() + "/SubMaps/";
		if (Screen.height < 1152) {
			domain += "SHD/";
		}

		spriteName = WWW.EscapeURL (spriteName);
		spriteName = spriteName.Replace ("+", "%20");
		string url = domain + spriteName + ".jpg";
		WWW www = new WWW(url);
		yield return www;
        // A missing texture or any request error clears highlights, re-enables the area colliders,
        // hides the loading indicator and ends the coroutine without showing the sub-map.
        if (www.texture != null && string.IsNullOrEmpty(www.error)) {
			subMap.sprite = Sprite.Create(www.texture, new Rect(0f, 0f, www.texture.width, www.texture.height), Vector2.one * 0.5f);
		} else {
			Debug.LogError("Could not load sub map texture");
			if (!string.IsNullOrEmpty (www.error)) {
				Debug.LogError (www.error);
			}
			foreach(CampaignMapArea campArea in allAreas) {
				campArea.setHighlightEnabled(false);
				campArea.setColliderEnabled(true);
			}
			NotificationUI.HideLoadingIndicator (true);
            yield break;
		}

		subMapCampaignTitle.text = setAndAct[0] + " - Act " + setAndAct[1];
		subMapTitleBannerBg.color = getColorForSubMapBanner(setAndAct[0]);

		// The avatar indicator is created once and parented to the sub-map image, then moved to
		// the last sibling so it draws above the level buttons.
		if(userIndicator == null) {
			userIndicator = Instantiate(userIndicatorPrefab);
			userIndicator.transform.SetParent(subMap.transform);
		}
		userIndicator.transform.SetAsLastSibling();

		if(userIndicator == null) {
			userIndicator = Instantiate(userIndicatorPrefab);
			userIndicator.transform.SetParent(subMap.transform);
		}
		userIndicator.transform.SetAsLastSibling();

		// Full users get their own avatar from the bundle; guests get the guest sprite.
		Image avatar = userIndicator.transform.FindChild("avatar").GetComponent<Image>();
		if (LoginManager.i().isLoggedInFullUser) {
			StartCoroutine(setAvatarImage(avatar, DomUser.i().pAvatar));
		} else {
			avatar.sprite = avatarGuest;
		}

		// The indicator goes 80 units above the next playable level's button. Example:
		// currentLevel 21 on a 20-button map gives index 20, which is clamped to 19, the last
		// button.
		int levelBtnIdx = currentLevel - 1;
		if(levelBtnIdx >= maxLevel) {
			levelBtnIdx = maxLevel - 1;
		} else if(levelBtnIdx < 0) {
            levelBtnIdx = 0;
		}
		GameObject currentLevelButton = levelButtonPool[levelBtnIdx];
		Vector2 pos = currentLevelButton.GetComponent<RectTransform>().anchoredPosition;
		pos.y += 80;
		userIndicator.GetComponent<RectTransform>().anchoredPosition = pos;
		if(!userIndicator.activeSelf) {
			userIndicator.SetActive(true);
		}
		campaignSubMap.gameObject.SetActive(true);
        addToStack(campaignSubMap);
		area.setHighlightEnabled(false);

        // After a campaign game, set by playCampaign, the flag is cleared. On a rematch the same
        // level's button action is replayed, so its level request takes over the loading
        // indicator; otherwise the indicator is hidden.
        if (DomUser.i().isCampaignGame)
        {
        	DomUser.i().isCampaignGame = false;
            if (DomUser.i().isCampaignGameRematch)
            {
                DomUser.i().isCampaignGameRematch = false;
                OnLevelButtonClick(DomUser.i().currentLevel - 1);
            }
            else
            {
                NotificationUI.HideLoadingIndicator(true);
            }
        }
        else
        {
        	NotificationUI.HideLoadingIndicator(true);
        }
	}

	/// <summary>
	/// The wait loop runs only while the asset manager is not ready and the bundle is not loaded,
	/// so either condition ends it. The sprite is looked up as avatar id + "_2_SpriteSheet"; if it
	/// is missing, only an error is logged and the image keeps its current sprite.
	/// </summary>
	private IEnumerator setAvatarImage(Image avatarRef, string avatar) {
        DomClient dc = DomClient.i();
        while (!dc.assetManager.IsReady && !dc.assetManager.IsLoadedAsset("avatarhead")) {
            yield return null;
        }
		Sprite sprite = dc.assetManager.GetAssetFromBundle<Sprite>("avatarhead", avatar + "_2_SpriteSheet");
		if (sprite != null) {
			avatarRef.sprite = sprite;
		} else {
			Debug.LogError("Could not load avatar");
		}

        yield break;
    }

	/// <summary>
	/// Each counter's grandparent is its banner object, so this toggles the banner that contains
	/// the counter.
	/// </summary>
	private void setMasteryBannersEnabledFromCounters(Text[] counters, bool enabled) {
		for(int i = 0; i < counters.Length; i++) {
			counters[i].transform.parent.parent.gameObject.SetActive(enabled);
		}
	}

	/// <summary>
	/// Writes "0/max" into each counter, for example "0/20".
	/// </summary>
	private void resetProgressCountersFromArray(Text[] counters, int max) {
		for(int i = 0; i < counters.Length; i++) {
			counters[i].text = "0/" + max;
		}
	}

	/// <summary>
	/// Applies the owned-expansions reply. On error it shows the message and returns before the
	/// progress dictionary is built. Each owned set shows its areas, hides its lock and shows its
	/// label and banners. For "Base", all areas are shown first, and then acts 2 and 3 (indices 1
	/// and 2) and their banners are kept only for full users, so at least three base areas and
	/// counters are required.
	/// </summary>
	public void getOwnedExpansionsResult(SimpleJSON.JSONNode data, bool error) {
		if(error) {
			NotificationUI.ShowNotification("Error", data.Value);
			return;
		}
		var expansionList = data["ownedExpansions"].AsArray;
		for(int i = 0; i < expansionList.Count; i++) {
			switch(expansionList[i].Value) {
				case "Base":
					setAreasEnabled(baseAreas, true);
					bool isLoggedIn = LoginManager.i().isLoggedInFullUser;
					baseAreas[1].gameObject.SetActive(isLoggedIn);
					baseAreas[2].gameObject.SetActive(isLoggedIn);
					baseProgressCounters[1].transform.parent.parent.gameObject.SetActive(isLoggedIn);
					baseProgressCounters[2].transform.parent.parent.gameObject.SetActive(isLoggedIn);
					break;
				case "Adventures":
					setAreasEnabled(adventuresAreas, true);
					setMasteryBannersEnabledFromCounters(adventuresProgressCounters, true);
					adventuresLock.gameObject.SetActive(false);
					adventuresLabel.gameObject.SetActive(true);
					break;
				case "Guilds":
					setAreasEnabled(guildsAreas, true);
					setMasteryBannersEnabledFromCounters(guildsProgressCounters, true);
					guildsLock.gameObject.SetActive(false);
					guildsLabel.gameObject.SetActive(true);
					break;
				case "Dark Ages":
					setAreasEnabled(darkAgesAreas, true);
					setMasteryBannersEnabledFromCounters(darkAgesProgressCounters, true);
					darkagesLock.gameObject.SetActive(false);
					darkAgesLabel.gameObject.SetActive(true);
					break;
				case "Hinterlands":
					setAreasEnabled(hinterlandsAreas, true);
					setMasteryBannersEnabledFromCounters(hinterlandsProgressCounters, true);
					hinterlandsLock.gameObject.SetActive(false);
					hinterlandsLabel.gameObject.SetActive(true);
					break;
				case "Cornucopia":
					setAreasEnabled(cornucopiaAreas, true);
					setMasteryBannersEnabledFromCounters(cornucopiaProgressCounters, true);
					cornucopiaLock.gameObject.SetActive(false);
					cornucopiaLabel.gameObject.SetActive(true);
					break;
				case "Prosperity":
					setAreasEnabled(prosperityAreas, true);
					setMasteryBannersEnabledFromCounters(prosperityProgressCounters, true);
					prosperityLock.gameObject.SetActive(false);
					prosperityLabel.gameObject.SetActive(true);
					break;
				case "Alchemy":
					setAreasEnabled(alchemyAreas, true);
					setMasteryBannersEnabledFromCounters(alchemyProgressCounters, true);
					alchemyLock.gameObject.SetActive(false);
					alchemyLabel.gameObject.SetActive(true);
					break;
				case "Seaside":
					setAreasEnabled(seasideAreas, true);
					setMasteryBannersEnabledFromCounters(seasideProgressCounters, true);
					seasideLock.gameObject.SetActive(false);
					seasideLabel.gameObject.SetActive(true);
					break;
				case "Intrigue":
					setAreasEnabled(intrigueAreas, true);
					setMasteryBannersEnabledFromCounters(intrigueProgressCounters, true);
					intrigueLock.gameObject.SetActive(false);
					intrigueLabel.gameObject.SetActive(true);
					break;
			}
		}

		//get mastery progress data
		var masteredList = data["mastered"];
		if(masteredList.Count > 0) {
			for(int i = 0; i < masteredList.Count; i++) {
				setMasteryForSetAndAct(masteredList[i]["set"].Value, masteredList[i]["act"].AsInt);
			}
		}

		initCampaignProgressDictionary();

		// Each progress entry's level string is parsed (a failed parse gives 0), reduced by one
		// and clamped to 0..20 for the counter, then raised by one and stored. Example: level "5"
		// shows "4/20" and stores 5 as the next playable level; level "30" shows "20/20" and
		// stores 21.
		var progressList = data["progress"].AsArray;
		for(int i = 0; i < progressList.Count; ++i) {
			string set = progressList[i]["set"].Value;
			string level = progressList[i]["level"].Value;
			
			int levelNum;
			int.TryParse(level, out levelNum);
			--levelNum; // 0 based index

			if (levelNum > 20) {
				levelNum = 20;
			} else if(levelNum < 0) {
                levelNum = 0;
            }
            
			// The act is 1-based and indexes the set's counter array; tutorial counters are
			// written out of 8, but the clamp above still allows up to 20.
			switch(set) {
			case "Tutorial": 
				if(levelNum > 8) level = "8"; 
				tutorialProgressCounters[progressList[i]["act"].AsInt - 1].text = levelNum + "/8"; 
				break;
			case "Base": 
				baseProgressCounters[progressList[i]["act"].AsInt - 1].text = levelNum + "/20"; 
				break;
			case "Adventures": 
				adventuresProgressCounters[progressList[i]["act"].AsInt - 1].text = levelNum + "/20"; 
				break;
			case "Guilds": 
				guildsProgressCounters[progressList[i]["act"].AsInt - 1].text = levelNum + "/20"; 
				break;
			case "Dark Ages": 
				darkAgesProgressCounters[progressList[i]["act"].AsInt - 1].text = levelNum + "/20"; 
				break;
			case "Hinterlands": 
				hinterlandsProgressCounters[progressList[i]["act"].AsInt - 1].text = levelNum + "/20"; 
				break;
			case "Cornucopia": 
				cornucopiaProgressCounters[progressList[i]["act"].AsInt - 1].text = levelNum + "/20"; 
				break;
			case "Prosperity": 
				prosperityProgressCounters[progressList[i]["act"].AsInt - 1].text = levelNum + "/20"; 
				break;
			case "Alchemy": 
				alchemyProgressCounters[progressList[i]["act"].AsInt - 1].text = levelNum + "/20"; 
				break;
			case "Seaside": 
				seasideProgressCounters[progressList[i]["act"].AsInt - 1].text = levelNum + "/20"; 
				break;
			case "Intrigue": 
				intrigueProgressCounters[progressList[i]["act"].AsInt - 1].text = levelNum + "/20"; 
				break;
			}

			++levelNum;

			// Dictionary.Add throws on a second entry for the same set and act, and indexing
			// throws for a set name outside the eleven keys.
			campaignProgress[set].Add(progressList[i]["act"].AsInt, levelNum);
		}
		// When returning from a campaign game, the sub-map of the set and act just played is
		// reopened; otherwise the loading indicator is hidden.
		DomUser du = DomUser.i();
		if(du.isCampaignGame) {
			onAreaPress(getAreaNameFromSetAndAct(du.currentSet, du.currentAct));
		} else {
			NotificationUI.HideLoadingIndicator(true);
		}
	}

	/// <summary>
	/// Picks the set's banner sprites and counters; an unknown set or empty arrays change nothing.
	/// act - 1 indexes both arrays, so act must be at least 1.
	/// </summary>
	private void setMasteryForSetAndAct(string set, int act) {
		Sprite[] sprites = null;
		Text[] counters = null;
		switch(set) {
			case "Tutorial": sprites = tutorialMasteryBanners; counters = tutorialProgressCounters; break;
			case "Base": sprites = baseMasteryBanners; counters = baseProgressCounters; break;
			case "Adventures": sprites = adventuresMasteryBanners; counters = adventuresProgressCounters; break;
			case "Guilds": sprites = guildsMasteryBanners; counters = guildsProgressCounters; break;
			case "Dark Ages": sprites = darkAgesMasteryBanners; counters = darkAgesProgressCounters; break;
			case "Hinterlands": sprites = hinterlandsMasteryBanners; counters = hinterlandsProgressCounters; break;
			case "Cornucopia": sprites = cornucopiaMasteryBanners; counters = cornucopiaProgressCounters; break;
			case "Prosperity": sprites = prosperityMasteryBanners; counters = prosperityProgressCounters; break;
			case "Alchemy": sprites = alchemyMasteryBanners; counters = alchemyProgressCounters; break;
			case "Seaside": sprites = seasideMasteryBanners; counters = seasideProgressCounters; break;
			case "Intrigue": sprites = intrigueMasteryBanners; counters = intrigueProgressCounters; break;
		}
		if(sprites != null && sprites.Length > 0 && counters != null && counters.Length > 0) {
			GameObject parent = counters[act - 1].transform.parent.parent.gameObject;
			var img = parent.GetComponent<Image>();
			img.sprite = sprites[act - 1];
		}
	}

	/// <summary>
	/// Builds a sub-map's dots and level buttons from the Resources text asset
	/// "campaign/&lt;set&gt;_&lt;act&gt;", for example "campaign/Base_2". "dots" maps a name to an
	/// [x, y, z] array; each "levelButtons" entry is [x, y, z, kind]. A missing file logs an error
	/// and returns before any pooled button is touched.
	/// </summary>
	private void setLevelButtonsForSubMap(string set, string act) {

		TextAsset asset = Resources.Load<TextAsset>("campaign/" + set + "_" + act);

		if (asset == null) {
			Debug.LogError("Could not load " + set + " " + act + " positions file!");
			return;
		}
		JSONObject file = JSONObject.Create(asset.text, -2, false, false);
		JSONObject dots = file["dots"];
		JSONObject buttons = file["levelButtons"];

		// Create footprints
		for(int i = 0; i < dots.list.Count; i++) {
			GameObject dot = new GameObject(dots.keys[i]);
			Image img = dot.AddComponent<Image>();
			img.sprite = dotSprite;
			dot.transform.SetParent(footprintHolder);
			dot.transform.localScale = Vector3.one;
			dot.transform.localPosition = new Vector3(dots[i][0].n, dots[i][1].n, dots[i][2].n);
			img.SetNativeSize();
			img.rectTransform.sizeDelta /= 2.0f;
		}
		// Every pooled button is hidden first, so buttons left over from a larger sub-map do not
		// stay visible.
		for (int i = 0; i < levelButtonPool.Length; ++i) {
			if ( levelButtonPool[i] != null) {
				levelButtonPool[i].SetActive(false);
			}
		}

		int level = 1;
        // maxLevel is set before the loop so the avatar indicator is clamped to this map's button
        // count.
        maxLevel = buttons.list.Count;
		for(var i = 0; i < buttons.list.Count; i++) {
			GameObject btnGO = levelButtonPool[level-1];

			if (btnGO == null) {
				btnGO = Instantiate(levelButtonPrefab);
				levelButtonPool[level-1] = btnGO;
			}
			btnGO.name = "level" + level;

			btnGO.transform.SetParent(subMap.transform);
			
			Transform levelIconTrans	= btnGO.transform.Find("level_icon");
			Transform backgroundTrans	= btnGO.transform.Find("background");


			Image backgroundImg = backgroundTrans.GetComponent<Image>();
			Image iconImg				= levelIconTrans.GetComponent<Image>();

			// Levels at or above currentLevel get the open icon, and normal kinds get the normal
			// background; lower levels get the complete icon and, for normal kinds, the complete
			// background. Hard and boss backgrounds replace either choice, so they look the same
			// whether completed or not.
			if(level >= currentLevel) {
				iconImg.sprite = levelButtonSprite;
                if (buttons[i][3].str == "normal_lvl") {
                    backgroundImg.sprite = normalLevelBackground;
                }
			} else {
                if (buttons[i][3].str == "normal_lvl") {
                    backgroundImg.sprite = completeLevelBackground;
                }
				iconImg.sprite = levelButtonCompleteSprite;
			}

			switch(buttons[i][3].str) {
			case "hard_lvl": backgroundImg.sprite = hardLevelBackground; break;
			case "boss_lvl": backgroundImg.sprite = bossLevelBackground; break;
			}

			Transform levelNumber = btnGO.transform.Find("level_number");
			levelNumber.GetComponent<Text>().text = level.ToString();

			btnGO.transform.localScale = Vector3.one;
			btnGO.transform.localPosition = new Vector3(buttons[i][0].n, buttons[i][1].n, buttons[i][2].n);

			iconImg.SetNativeSize();
			iconImg.rectTransform.sizeDelta /= 2.0f;
			
			Button button = btnGO.GetComponent<Button>();
			// lvlID is a new variable on every pass, so each click closure keeps its own index
			// rather than sharing one.
			int lvlID = level - 1;
			// Pooled buttons keep their listeners, so the previous sub-map's one is removed first.
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(() => { OnLevelButtonClick(lvlID); });

			if (!btnGO.activeSelf) {
				btnGO.SetActive(true);
			}

			level++;
		}
	}

	/// <summary>
	/// Variant layout read from "campaign/maps_region", parsed once and cached in _maps_regions.
	/// Only keys starting with "game" count, of the form "game_&lt;level&gt;$&lt;sprite
	/// folder&gt;", for example "game_7$a" for level 7. A key whose part before '$' has more than
	/// two '_' pieces is skipped.
	/// </summary>
	private void setLevelButtonsForSubMap(string subMapName) {
		if (_maps_regions == null) {
			TextAsset tAsset = Resources.Load<TextAsset>("campaign/maps_region");
			if (tAsset == null) {
				Debug.LogError("Could not load maps region JSON");
				return;
			}
			_maps_regions = SimpleJSON.JSON.Parse(tAsset.text);
		}
		for (int i = 0; i < levelButtonPool.Length; ++i) {
			if ( levelButtonPool[i] != null) {
				levelButtonPool[i].SetActive(false);
			}
		}
		SimpleJSON.JSONClass subMapData = _maps_regions[subMapName] as SimpleJSON.JSONClass;
		char[] sep = new char[]{'$'};
		char[] uSep = new char[]{'_'};
		
		foreach(string key in subMapData.m_Dict.Keys) {
			if (key.StartsWith("game")) {
				
				string[] kSplit = key.Split(sep);
				
				string[] kuSPlit = kSplit[0].Split(uSep);
				if ( kuSPlit.Length > 2 ) {
					continue;
				}
				int level = int.Parse(kuSPlit[kuSPlit.Length-1]);
				// The JSON y value is negated so it grows downward in UI space, and then a fixed
				// offset of +35 x and -33 y is added.
				Vector3 pos = new Vector2(subMapData[key]["x"].AsInt, -subMapData[key]["y"].AsInt);
				pos.x += 35;
				pos.y -= 33;
				// load button
				GameObject btnGO = levelButtonPool[level-1];

				if (btnGO == null) {
					btnGO = Instantiate(levelButtonPrefab);
					levelButtonPool[level-1] = btnGO;
				}
				
				if (!btnGO.activeSelf) {
					btnGO.SetActive(true);
				}
				int lvlID = level - 1;
				Button button = btnGO.GetComponent<Button>();
				SpriteState spr = button.spriteState;
				// The first three sprites of the folder serve as normal and pressed, highlighted,
				// and disabled, so each folder needs at least three.
				Sprite[] sprites = Resources.LoadAll<Sprite>("campaign/submaps/ui_assets/" + kSplit[1]);
				button.image.sprite = sprites[0];
				spr.pressedSprite = sprites[0];
				spr.highlightedSprite = sprites[1];
				spr.disabledSprite = sprites[2];
				button.spriteState = spr;
				button.onClick.RemoveAllListeners();
				button.onClick.AddListener(() => { OnLevelButtonClick(lvlID); });

				btnGO.name = "level" + level;
				btnGO.transform.SetParent(subMap.transform);
				btnGO.GetComponent<RectTransform>().anchoredPosition = pos;
			}
		}

		// Dots are added only after all buttons are placed, because setFootprints reads the
		// buttons' positions.
		setFootprints();
	}
	

	//
	//	Get levels JSON data from areaName
	//
	private string[] getSetAndActFromAreaName(string areaName) {

		int i;
		for(i = 0; i < tutorialAreas.Length; ++i) {
			if (tutorialAreas[i].name == areaName) {
				return new string[]{"Tutorial", (i+1).ToString(), "0"};
			}
		}
		
		for(i = 0; i < baseAreas.Length; ++i) {
			
			if (baseAreas[i].name == areaName) {
				return new string[]{"Base", (i+1).ToString(), "1"};
			}
		}

		for(i = 0; i < intrigueAreas.Length; ++i) {

			if (intrigueAreas[i].name == areaName) {
				return new string[]{"Intrigue", (i+1).ToString(), "4"};
			}
		}

		for(i = 0; i < guildsAreas.Length; ++i) {
			if (guildsAreas[i].name == areaName) {
				return new string[]{"Guilds", (i+1).ToString(), "6"};
			}
		}

		for(i = 0; i < darkAgesAreas.Length; ++i) {
			
			if (darkAgesAreas[i].name == areaName) {
				return new string[]{"Dark Ages", (i+1).ToString(), "5"};
			}
		}
		
		for(i = 0; i < hinterlandsAreas.Length; ++i) {
			
			if (hinterlandsAreas[i].name == areaName) {
				return new string[]{"Hinterlands", (i+1).ToString(), "8"};
			}
		}
		
		for(i = 0; i < cornucopiaAreas.Length; ++i) {
			
			if (cornucopiaAreas[i].name == areaName) {
				return new string[]{"Cornucopia", (i+1).ToString(), "7"};
			}
		}

		for(i = 0; i < prosperityAreas.Length; ++i) {
			
			if (prosperityAreas[i].name == areaName) {
				return new string[]{"Prosperity", (i+1).ToString(), "3"};
			}
		}
		
		for(i = 0; i < alchemyAreas.Length; ++i) {
			if (alchemyAreas[i].name == areaName) {
				return new string[]{"Alchemy", (i+1).ToString(), "6"};
			}
		}

		for(i = 0; i < seasideAreas.Length; ++i) {
			if (seasideAreas[i].name == areaName) {
				return new string[]{"Seaside", (i+1).ToString(), "2"};
			}
		}

		for(i = 0; i < adventuresAreas.Length; ++i) {
			if (adventuresAreas[i].name == areaName) {
				return new string[]{"Adventures", (i+1).ToString(), "2"};
			}
		}

		return null;
	}

	/// <summary>
	/// Reverse lookup from set and 1-based act to the area's name; an unknown set returns null.
	/// </summary>
	private string getAreaNameFromSetAndAct(string set, int act) {
		string areaName = null;
		switch(set) {
			case "Tutorial": areaName = tutorialAreas[act - 1].name; break;
			case "Base": areaName = baseAreas[act - 1].name; break;
			case "Adventures": areaName = adventuresAreas[act - 1].name; break;
			case "Guilds": areaName = guildsAreas[act - 1].name; break;
			case "Dark Ages": areaName = darkAgesAreas[act - 1].name; break;
			case "Hinterlands": areaName = hinterlandsAreas[act - 1].name; break;
			case "Cornucopia": areaName = cornucopiaAreas[act - 1].name; break;
			case "Prosperity": areaName = prosperityAreas[act - 1].name; break;
			case "Alchemy": areaName = alchemyAreas[act - 1].name; break;
			case "Seaside": areaName = seasideAreas[act - 1].name; break;
			case "Intrigue": areaName = intrigueAreas[act - 1].name; break;
		}
		return areaName;
	}
	//
	// footsteps
	//
	private void setFootprints() {
		for(int i = 1; i < levelButtonPool.Length; i++) {
			GameObject curButton = levelButtonPool[i];
			if(curButton != null && curButton.activeSelf) {
				for(int j = 0; j < 3; j++) {
					GameObject foot = new GameObject("footprint_" + (i - 1) + "_" + i);
					foot.transform.SetParent(footprintHolder);
					Image img = foot.AddComponent<Image>();
					img.rectTransform.sizeDelta = new Vector2(32, 32);
					GameObject prevButton = levelButtonPool[i-1];
					Vector3 origin = prevButton.transform.position + (curButton.transform.position * 0.5f);
					Vector3 curVec = prevButton.transform.position - origin;
					Vector3 nextVec = curButton.transform.position - origin;
					foot.transform.position = Vector3.Slerp(curVec, nextVec, (j + 1) * 0.25f) + origin;
					float xDiff = curButton.transform.position.x - foot.transform.position.x;
					float yDiff = curButton.transform.position.y - foot.transform.position.y;
					float dir = Mathf.Atan2(yDiff, xDiff) * 57.29578f;
					foot.transform.rotation = Quaternion.Euler(new Vector3(0, 0, dir));
				}
			}
		}
	}
	
	/// <summary>
	/// Handles a click on a 0-based level index. The checks run in order: lock, no open act, and a
	/// level not yet reached. With currentLevel 5, indices 0 to 4 pass and 5 or more are ignored.
	/// </summary>
	void OnLevelButtonClick(int levelID) {
		if(_lockLevelButtons) {
			return;
		}

		if(string.IsNullOrEmpty(currentSet) || string.IsNullOrEmpty(currentAct)) {
			return;
		}

		if(levelID >= currentLevel) {
			return;
		}

		// For the tutorial, index 8 (a ninth button) leaves the map entirely.
		if(currentSet == "Tutorial") {
			if(levelID == 8) {
				clickCloseSubMap();
				clickMainMenu();
				return;
			}
		} else {
			// In other sets, index 20 ends the act. The acts listed here are a set's last act and
			// leave the map; any other act closes the sub-map and presses the area for act + 1, so
			// Dark Ages act 2 opens Dark Ages act 3.
			if(levelID == 20) {
				//advance to the next act
				string set = currentSet;
				string act = currentAct;
				
				if(act == "3") {
					if(set == "Base" || set == "Intrigue" || set == "Seaside" || set == "Prosperity" || set == "Hinterlands" || set == "Adventures") {
						clickCloseSubMap();
						clickMainMenu();
						return;
					}
				} else if(act == "1") {
					if(set == "Tutorial" || set == "Cornucopia" || set == "Alchemy" || set == "Guilds") {
						clickCloseSubMap();
						clickMainMenu();
						return;
					}
				} else if(act == "4") {
					if(set == "Dark Ages") {
						clickCloseSubMap();
						clickMainMenu();
						return;
					}
				}
				
				clickCloseSubMap();
				currentSet = set;
				currentAct = act;
				onAreaPress(getAreaNameFromSetAndAct(set, int.Parse(act) + 1));
				return;
			}
		}

        // Stores the choice on DomUser with the act as an int and a 1-based level, locks clicks
        // and sends, for example, {"message": "getLevelData", "set":"Base", "act":"2", "level":5};
        // the act is quoted and the level is not.
        NotificationUI.ShowLoadingIndicatorDefault(false);
		DomUser.i().currentSet = currentSet;
		DomUser.i().currentAct = int.Parse(currentAct);
		DomUser.i().currentLevel = levelID + 1;
		
		_lockLevelButtons = true;

        string json = "{\"message\": \"getLevelData\", \"set\":\"" + DomUser.i().currentSet + "\", \"act\":\"" + DomUser.i().currentAct + "\", \"level\":" + DomUser.i().currentLevel + "}";

        DomClient.i().conn.sendController(json);
    }

	/// <summary>
	/// Builds the pre-screen from a level-data reply. On error it shows the message and unlocks the
	/// buttons, since no pre-screen will follow.
	/// </summary>
	public void getLevelDataResult(SimpleJSON.JSONNode node, bool error) {
		if (error) {
			NotificationUI.ShowNotification("Error", node["result"].Value);
			_lockLevelButtons = false;
			return;
		}
		NotificationUI.HideLoadingIndicator(true);

		DomUser du = DomUser.i();


		string enemyPlayer = string.Empty;
		string enemyAvatar = string.Empty;
		bool enemyFound = false;
		bool humanFound = false;
		SortedList<string,int> humanDeck = new SortedList<string, int>();
		SortedList<string,int> enemyDeck = new SortedList<string, int>();
		// Only the first non-"Human" player becomes the opponent and only the first "Human" player
		// is used; later players of either kind are ignored. Decks map card name to count.
		for( int i = 0; i < node["players"].Count; ++i) {
			if (node["players"][i]["who"].Value != "Human") {
				if(!enemyFound) {
					enemyPlayer = node["players"][i]["who"].Value;
					enemyAvatar = node["players"][i]["avatarId"].Value;
					var jObj = node["players"][i]["startingDeck"].AsObject;
					foreach(string key in jObj.m_Dict.Keys) {
						enemyDeck.Add(key, node["players"][i]["startingDeck"][key].AsInt);
					}
					enemyFound = true;
				}

			} else {
				if(!humanFound) {
					var jObj = node["players"][i]["startingDeck"].AsObject;
					foreach(string key in jObj.m_Dict.Keys) {
						humanDeck.Add(key, node["players"][i]["startingDeck"][key].AsInt);
					}
					humanFound = true;
				}
			}
		}
		
		// The pile holds the kingdom cards, then the bane card if non-empty, then event cards.
		// Example: 10 kingdom cards, a bane and 2 events make 13 slots, with the bane at index 10
		// and the events at 11 and 12.
		string[] kingPile = new string[node["kingdomDeck"].Count + node["eventCards"].Count + (node["baneCard"].Value != string.Empty ? 1:0)];
		
		var arrayDeck = node["kingdomDeck"].AsArray;
		int pileIndex = 0;
		foreach(SimpleJSON.JSONNode kingCard in arrayDeck.Childs) {
			kingPile[pileIndex]= kingCard.Value;
			pileIndex++;
		}


		if(node["baneCard"].Value != string.Empty) {
			kingPile[pileIndex]= node["baneCard"].Value;
			pileIndex++;
		}

		var arrayEvents = node["eventCards"].AsArray;
		foreach(SimpleJSON.JSONNode eventCard in arrayEvents.Childs) {
			kingPile[pileIndex]= eventCard.Value;
			pileIndex++;
		}
		
		string specialSituation = string.Empty;
		int? optionalNumber = null;
		string eventName = string.Empty;

		// The first listed key found in the node's key order becomes the special situation, and
		// the loop stops there. Numeric ones also carry their int value, and the start event and
		// tavern mat carry a card or event name.
		foreach(var s in node.AsObject.m_Dict.Keys) {
			if(
				s == "sixteenProvinces" || 
				s == "sixteenGardens" || 
				s == "gainCopper" || 
				s == "royalSealOnGain" || 
				s == "throneRoomAtStart" || 
				s == "highwayAtStart" || 
				s == "trashAtStart" || 
				s == "trashAtStartOptional") {
				specialSituation = s;
				break;
			} else if(s == "handSize" || s == "extraTurnsAtStart" || s == "extraActionsAtStart") {
				specialSituation = s;
				optionalNumber = node[s].AsInt;
				break;
			} else if(s == "eventAtGameStart") {
				specialSituation = s;
				eventName = node[s].Value;
				break;
			} else if(s == "tavernMatCard") {
				specialSituation = s;
				eventName = node[s].Value;
				break;
			}
		}
	
		DomUser.i().pFavors = node["favors"].AsInt;

		// The pre-screen is created from a Resources prefab on first use and placed just before
		// the last sibling. Its play button is wired only here, so it is wired once, while the
		// close delegate is set on every call.
		if(campaignPreScreen == null) {
			GameObject cpsGameObj = (GameObject)Resources.Load("Prefab/CampaignMap/CampaignPreScreen", typeof(GameObject));
			GameObject instGameObj = GameObject.Instantiate(cpsGameObj);
			RectTransform instRect = instGameObj.GetComponent<RectTransform>();
			instRect.SetAsLastSibling();
			instRect.SetSiblingIndex(instRect.GetSiblingIndex() - 1);
			campaignPreScreen = instGameObj.GetComponent<CampaignPreScreen>();
			campaignPreScreen.ducatsStoreCloseButton = MainMenu.i().pStoreTop.pBuyDucats.pButtonClose;
            campaignPreScreen.playButton.onClick.AddListener(() => {
                playCampaign();
            });
        }
		campaignPreScreen.closeDelegate = closedCampaignPreScreen;
		campaignPreScreen.setupCampaignPrescreen(du.currentSet, du.currentAct, du.currentLevel, node["story"].Value, kingPile, humanDeck, enemyDeck, enemyPlayer, enemyAvatar, node["favors"].AsInt, specialSituation, optionalNumber, eventName);
		addToStack(campaignPreScreen);
    }
 
    /// <summary>
    /// Closes the pre-screen, locks clicks and sets isCampaignGame, which makes the next
    /// owned-expansions reply and sub-map load return to this act. Message polling starts before
    /// the playCampaign request, which carries the favors chosen on the pre-screen.
    /// </summary>
    public void playCampaign()
    {
        campaignPreScreen.Close();
        NotificationUI.ShowLoadingIndicatorDefault(true);
		_lockLevelButtons = true;
		DomUser.i().isCampaignGame = true;
		// int.Parse on currentAct throws a FormatException if the act string is not numeric.
		string json = "{\"message\": \"playCampaign\", \"set\":\"" + currentSet + "\", \"act\":\"" + int.Parse(currentAct) + "\", \"level\":" + DomUser.i().currentLevel + ", \"favors\":" + campaignPreScreen.getSelectedFavors() + "}";

		DomClient.startPollingGameMessages();
        DomClient.i().conn.sendController(json);
    }

	/// <summary>
	/// Any reopened connection clears the level-button lock, so clicks work again.
	/// </summary>
	public void connectionOpenedHandler(Notification notif) {
		_lockLevelButtons = false;
	}

	/// <summary>
	/// Any result other than "OK" stops polling, shows a notification and unlocks the buttons. For
	/// codes other than 19, fixed text is used when the node has no title or message. On "OK" the
	/// client is told to wait for game setup.
	/// </summary>
	public void playCampaignResult(SimpleJSON.JSONNode node) {
		string result = node["result"].Value;

		if(result != "OK") {
			DomClient.stopPollingGameMessages();
			string title;
			string msg;
			// With result code 19 the result string is expected as "title:message" and is split at
			// the first colon into the two parts; without a colon it is all title.
			if(node["resultCode"].AsInt == 19) {
				string[] parseResult = result.Split(new char[] { ':' }, 2);
				title = parseResult[0];
				msg = parseResult.Length > 1 ? parseResult[1] : string.Empty;
			} else {
				title = node["title"] != null ? node["title"].Value : "Locked Campaign";
				msg = node["message"] != null ? node["message"].Value : "Level locked or expansion not owned";
			}
			NotificationUI.ShowNotification(title, msg);
			_lockLevelButtons = false;
		} else {
			DomClient.i().pWaitGameSetup = true;
		}
	}

	/// <summary>
	/// Closing the pre-screen unlocks the level buttons without sending anything.
	/// </summary>
	private void closedCampaignPreScreen () {
		_lockLevelButtons = false;
	}

	/// <summary>
	/// Returns the stored next playable level, or 1 for a set or act with no progress entry. It
	/// throws if called before the progress dictionary has been built.
	/// </summary>
	private int getCampaignLevel(string set, int act) {
		int level = 1;

		if(campaignProgress.ContainsKey(set) && campaignProgress[set].ContainsKey(act)) {
			level = campaignProgress[set][act];
		}
		
		return level;
	}

	/// <summary>
	/// Guests get the login prompt. For full users, a set that is listed in the products and not
	/// marked "unavailable" opens its info view and leaves the map; otherwise a notice is shown.
	/// </summary>
	public void OnLockedIconClick(string setName) {
		if (!LoginManager.i().isLoggedInFullUser) {
			mainMenu.setViewPleaseLogin("requireLogin");
			return;
		}
		Dictionary<string, string> availableSets = DomUser.i().getProducts();
		if (availableSets.ContainsKey(setName) && availableSets[setName] != "unavailable") {
			mainMenu.campaignInfoSet(setName);
			clickMainMenu();
		} else {
			NotificationUI.ShowNotification("Set Unavailable", "This set is currently unavailable for purchase");
		}
	}

	/// <summary>
	/// Banner tint from 0 to 255 channel values divided by 255. Tutorial and Base share a colour,
	/// and Adventures and any unknown set stay white.
	/// </summary>
	private Color getColorForSubMapBanner(string expansion) {
		Color c = Color.white;
		switch(expansion) {
			case "Tutorial": c = new Color(95.0f / 255.0f, 78.0f / 255.0f, 58.0f / 255.0f); break;
			case "Base": c = new Color(95.0f / 255.0f, 78.0f / 255.0f, 58.0f / 255.0f); break;
			case "Adventures": c = Color.white; break;
			case "Guilds": c = new Color(161.0f / 255.0f, 63.0f / 255.0f, 147.0f / 255.0f); break;
			case "Dark Ages": c = new Color(122.0f / 255.0f, 63.0f / 255.0f, 63.0f / 255.0f); break;
			case "Hinterlands": c = new Color(53.0f / 255.0f, 124.0f / 255.0f, 63.0f / 255.0f); break;
			case "Cornucopia": c = new Color(169.0f / 255.0f, 86.0f / 255.0f, 27.0f / 255.0f); break;
			case "Prosperity": c = new Color(113.0f / 255.0f, 169.0f / 255.0f, 46.0f / 255.0f); break;
			case "Alchemy": c = new Color(86.0f / 255.0f, 62.0f / 255.0f, 141.0f / 255.0f); break;
			case "Seaside": c = new Color(31.0f / 255.0f, 97.0f / 255.0f, 191.0f / 255.0f); break;
			case "Intrigue": c = new Color(114.0f / 255.0f, 114.0f / 255.0f, 114.0f / 255.0f); break;
		}

		return c;
    }

    /// <summary>
    /// Calls playCampaign and does nothing else.
    /// </summary>
    private void fp()
    {
        playCampaign();
    }
}
