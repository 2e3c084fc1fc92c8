// The root objects of the game's scenes, as Unity's scene files would hold them. The blank scene
// fills every serialized field that is not set here; only what a job needs beyond that is set.
using UnityEngine;

public static class Scenes
{
	static T root<T>() where T : Component
	{
		return new GameObject(typeof(T).Name).AddComponent<T>();
	}

	/// <summary>Boot: preLoading starts the client; the web page's calls come in on JavascriptLogin.</summary>
	public static void scene0()
	{
		root<preLoading>();
		root<JavascriptLogin>();
	}

	/// <summary>The lobby; DomFacebook carries its Facebook sign-in.</summary>
	public static void scene1()
	{
		root<DataManager>();
		lobbyScreens(root<MainMenu>());
		playView(MainMenu.i().pPlayView);
		kingdomBuilder(MainMenu.i().pKingdomBuilder);
		campaignMap(MainMenu.i());
		// The avatar picker's three slots: the previous look, the current one, the next.
		MenuSelectYourAvatar picker = MainMenu.i().pSelectAvatar;
		for (int i = 0; i < 3; i++) picker.pImgAvatar.Add(child(picker.gameObject, "avatar" + i).AddComponent<UnityEngine.UI.Image>());
		// The sign-in prompt's text is part of its view.
		MainMenu.i().pPleaseLoginText.transform.SetParent(MainMenu.i().pPleaseLoginView.transform, false);
		root<DomFacebook>();
		root<MainMenuOptions>();
		// The debug overlay; IMGUI is not drawn here, its buttons are its public methods.
		root<NodeConnectorTest>();
	}

	/// <summary>The store as its prefab holds it, and the leaderboard with a page of rows (its
	/// Awake counts them, so they are set before it wakes).</summary>
	static void lobbyScreens(MainMenu menu)
	{
		Object.DestroyImmediate(menu.pStoreTop.gameObject);
		GameObject store = Object.Instantiate(Resources.Load("Prefab/StoreTopMenu")) as GameObject;
		store.transform.SetParent(menu.transform, false);
		store.SetActive(false);
		menu.pStoreTop = store.GetComponent<StoreTopMenu>();

		Object.DestroyImmediate(menu.pLeaderboard.gameObject);
		GameObject board = new GameObject("pLeaderboard");
		board.transform.SetParent(menu.transform, false);
		board.SetActive(false);
		menu.pLeaderboard = board.AddComponent<Leaderboard>();
		menu.pLeaderboard.rows = new LeaderboardRow[10];
		for (int i = 0; i < 10; i++)
		{
			GameObject row = new GameObject("row" + i);
			row.transform.SetParent(board.transform, false);
			menu.pLeaderboard.rows[i] = row.AddComponent<LeaderboardRow>();
		}
	}

	static readonly string[] campaignSets = { "tutorial", "base", "intrigue", "seaside", "prosperity", "cornucopia", "hinterlands", "alchemy", "darkAges", "guilds", "adventures" };
	static readonly int[] campaignActs = { 1, 3, 3, 3, 3, 1, 3, 1, 4, 1, 3 };

	/// <summary>The campaign map as its Inspector holds it: an area per act (named set and act, e.g.
	/// "darkAges2"), a banner with a progress counter per act, the sub-map (its image, footprints and
	/// title inside it) and the level-button and player-marker prefabs. Built inactive, so its Awake
	/// finds the areas; its pre-screen is left to be loaded from its prefab.</summary>
	static void campaignMap(MainMenu menu)
	{
		Object.DestroyImmediate(menu.pAdventures.gameObject);
		GameObject go = new GameObject("pAdventures");
		go.SetActive(false);
		go.transform.SetParent(menu.transform, false);
		CampaignMap map = menu.pAdventures = go.AddComponent<CampaignMap>();
		System.Collections.Generic.List<CampaignMapArea> all = new System.Collections.Generic.List<CampaignMapArea>();
		for (int s = 0; s < campaignSets.Length; s++)
		{
			CampaignMapArea[] areas = new CampaignMapArea[campaignActs[s]];
			UnityEngine.UI.Text[] counters = new UnityEngine.UI.Text[campaignActs[s]];
			for (int a = 0; a < areas.Length; a++)
			{
				GameObject area = child(go, campaignSets[s] + (a + 1));
				area.AddComponent<UnityEngine.UI.Image>();
				all.Add(areas[a] = area.AddComponent<CampaignMapArea>());
				GameObject banner = child(go, campaignSets[s] + (a + 1) + "Banner");
				banner.AddComponent<UnityEngine.UI.Image>();
				counters[a] = child(child(banner, "progress"), "counter").AddComponent<UnityEngine.UI.Text>();
			}
			set(map, campaignSets[s] + "Areas", areas);
			set(map, campaignSets[s] + "ProgressCounters", counters);
		}
		set(map, "allAreas", all.ToArray());
		Object.DestroyImmediate(((Component)get(map, "campaignPreScreen")).gameObject);
		set(map, "campaignPreScreen", null);

		GameObject subMap = map.campaignSubMap.gameObject;
		subMap.SetActive(false);
		foreach (string part in new[] { "subMap", "subMapCampaignTitle" }) ((Component)get(map, part)).transform.SetParent(subMap.transform, false);
		map.footprintHolder.SetParent(subMap.transform, false);

		GameObject prefabs = child(go, "prefabs");
		prefabs.SetActive(false);
		GameObject button = map.levelButtonPrefab = child(prefabs, "levelButton");
		button.AddComponent<UnityEngine.UI.Image>();
		button.AddComponent<UnityEngine.UI.Button>();
		child(button, "level_icon").AddComponent<UnityEngine.UI.Image>();
		child(button, "background").AddComponent<UnityEngine.UI.Image>();
		child(button, "level_number").AddComponent<UnityEngine.UI.Text>();
		map.userIndicatorPrefab = child(prefabs, "userIndicator");
		child(map.userIndicatorPrefab, "avatar").AddComponent<UnityEngine.UI.Image>();
	}

	/// <summary>The play view's lobby chat (context "globalChat", sent when its input field ends
	/// editing), the challenge tab's five name fields and the seek's toggles (the rating toggles one
	/// group), each calling its handler when it changes.</summary>
	static void playView(PlayView view)
	{
		view.pChatText.context = "globalChat";
		view.pChatText.pInputField.onEndEdit.AddListener(view.pChatText.EndChat);
		ChallengeUserField[] fields = new ChallengeUserField[5];
		for (int i = 0; i < 5; i++)
		{
			fields[i] = child(view.pChallengePlayers.gameObject, "userField" + i).AddComponent<ChallengeUserField>();
			fields[i].index = i;
		}
		set(view.pChallengePlayers, "userFields", fields);
		SeekGame seek = view.pSeekGame;
		UnityEngine.UI.ToggleGroup ratings = seek.oponentRatingPanel.gameObject.AddComponent<UnityEngine.UI.ToggleGroup>();
		foreach (System.Reflection.FieldInfo f in typeof(SeekGame).GetFields())
		{
			string handler = f.Name.StartsWith("pSet") ? "clickSet_" + f.Name.Substring(4).Replace("DarkAges", "Dark_Ages")
				: f.Name == "pCompatibleRatingIfAvailableToggle" ? "clickCompatible_rating_if_available" : f.Name == "pCompatibleRatingToggle" ? "clickCompatible_rating" : f.Name == "pAnyRatingToggle" ? "clickAny_rating" : null;
			if (handler == null) continue;
			UnityEngine.UI.Toggle toggle = (UnityEngine.UI.Toggle)f.GetValue(seek);
			UnityEngine.Events.UnityAction click = (UnityEngine.Events.UnityAction)System.Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction), seek, handler);
			toggle.onValueChanged.AddListener(on => click());
			if (!f.Name.StartsWith("pSet")) toggle.group = ratings;
		}
	}

	/// <summary>The kingdom builder as its Inspector holds it: the option lists of its toggle buttons
	/// (each grid its own sort button), the eleven card and two event holders, three checks per
	/// expansion button, the card template (with its own card face) its holders and grids copy, and
	/// each grid's search field running its search as its text changes.</summary>
	static void kingdomBuilder(KingdomBuilder builder)
	{
		string[] randomize = { "Randomize", "Always", "Never" };
		set(get(builder, "platinumsColoniesButton"), "options", new System.Collections.Generic.List<string>(randomize));
		set(get(builder, "sheltersButton"), "options", new System.Collections.Generic.List<string>(randomize));
		set(get(builder, "eventsButton"), "options", new System.Collections.Generic.List<string> { "Randomize", "1", "2", "Never" });
		GameObject template = child(builder.gameObject, "storeCardPrefab");
		template.SetActive(false);
		template.AddComponent<UnityEngine.UI.Button>();
		StoreCard card = template.AddComponent<StoreCard>();
		card.pPrefabCard = child(template, "card").AddComponent<CardBuilderCard>();
		card.pPrefabCard.gameObject.SetActive(false);
		object selected = get(builder, "selectedCards");
		set(selected, "eventsButton", get(builder, "eventsButton"));
		set(selected, "storeCardPrefab", template);
		var holders = new System.Collections.Generic.List<KingdomCardHolder>();
		var eventHolders = new System.Collections.Generic.List<KingdomCardHolder>();
		for (int i = 0; i < 13; i++)
		{
			KingdomCardHolder holder = child((GameObject)get(selected, i < 11 ? "cardHoldersGO" : "eventHoldersGO"), "holder" + i).AddComponent<KingdomCardHolder>();
			holder.isEventHolder = i >= 11;
			(i < 11 ? holders : eventHolders).Add(holder);
		}
		set(selected, "cardHolders", holders);
		set(selected, "eventHolders", eventHolders);
		foreach (string grid in new[] { "cardsGrid", "eventsGrid" })
		{
			object g = get(builder, grid);
			KingdomToggleButton sort = child(((Component)g).gameObject, "sortButton").AddComponent<KingdomToggleButton>();
			set(sort, "options", new System.Collections.Generic.List<string> { "A-Z", "cost" });
			set(g, "sortButton", sort);
			set(g, "storeCardPrefab", card);
			((UnityEngine.UI.InputField)get(g, "searchField")).onValueChanged.AddListener(text => ((KingdomGrid)g).onSearchTextChange());
		}
		foreach (System.Reflection.FieldInfo f in typeof(KingdomExpansionRandomizer).GetFields(fieldFlags))
		{
			if (f.FieldType != typeof(KingdomExpansionButton)) continue;
			KingdomExpansionButton button = (KingdomExpansionButton)f.GetValue(get(builder, "expansionRandomizer"));
			set(button, "checks", new System.Collections.Generic.List<GameObject> { child(button.gameObject, "check1"), child(button.gameObject, "check2"), child(button.gameObject, "check3") });
		}
	}

	static GameObject child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	const System.Reflection.BindingFlags fieldFlags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
	static object get(object o, string field) { return o.GetType().GetField(field, fieldFlags).GetValue(o); }
	static void set(object o, string field, object value) { o.GetType().GetField(field, fieldFlags).SetValue(o, value); }

	/// <summary>The game table.</summary>
	public static void scene2()
	{
		root<DataManager>();
		root<ParticlesManager>();
		root<CardFXParticlesManager>();
		// Card renders come from this template (art blank).
		root<CardBuilderCardManager>().cardPrefab = prefab("cardBuilder");
		root<GameManager>();
		// The HUD's root is a canvas; its right-hand button rows (desktop, phone) hold the menu with the chat
		// button, which its Awake picks up.
		GameObject hudRoot = new GameObject("GamePlayHud", typeof(Canvas));
		hudRoot.SetActive(false);
		GamePlayHud hud = hudRoot.AddComponent<GamePlayHud>();
		hud.pButtonsRight.AddComponent<GamePlayHudMenu>();
		hud.pButtonsRightPhone.AddComponent<GamePlayHudMenu>();
		hudRoot.SetActive(true);
		// The reconnect-failed dialog is hidden until a reconnect fails.
		hud.pReconnectFailed.gameObject.SetActive(false);
		hud.pCardManager.cardPrefab = prefab("card");
		hud.pCardManager.cardSupplyPrefab = (RectTransform)prefab("cardSupply");
		// The card zooms (phone browser, desktop card) are closed until a card is zoomed.
		hud.pZoomCardPhone.gameObject.SetActive(false);
		hud.pZoomCard.gameObject.SetActive(false);
		hud.pZoomCardPhone.pPrefabCard = prefab("cardZoom").GetComponent<CardBuildCardZoom>();
		// The zoomed card is a copy of the hidden card template that the zoom panel holds; its plus is an image.
		Transform zoomed = Object.Instantiate(prefab("cardBuilder"));
		zoomed.SetParent(hud.pZoomCard.pContent.transform, false);
		zoomed.gameObject.SetActive(false);
		hud.pZoomCard.pPrefabCard = zoomed.GetComponent<CardBuilderCard>();
		hud.pZoomCard.pPlus.AddComponent<UnityEngine.UI.Image>();
		// The show-more popup is closed until a pile or a server choice opens it.
		GamePlayMenuShowMore showMore = hud.pShowMore;
		foreach (GameObject part in new[] { showMore.pImage, showMore.pZone, showMore.pBackground, showMore.pBtn_Close.gameObject, showMore.pBtn_Left.gameObject, showMore.pBtn_Right.gameObject }) part.SetActive(false);
		// The seat panels (seat 0 is the local player, the others slide out), each with its own counters.
		hud.pPlayerCounters = new GamePlayHudPlayerCounters[6];
		for (int i = 0; i < hud.pPlayerCounters.Length; i++)
		{
			GameObject panel = new GameObject("player" + i);
			panel.transform.SetParent(hud.transform, false);
			hud.pPlayerCounters[i] = own<GamePlayHudPlayerCounters>(panel.transform, "pCounters");
			GamePlayHudPlayer player = i == 0 ? panel.AddComponent<GamePlayHudPlayer>() : panel.AddComponent<GamePlayHudPlayerBot>();
			player.pCounters = hud.pPlayerCounters[i];
			hud.pPlayers.Add(player);
		}
		// The game-over screen comes from its prefab at the end (createGameOver), none is there before.
		Object.DestroyImmediate(hud.pGameOver.gameObject);
		hud.pGameOver = null;
		// Likewise the tutorial comes from its prefab in a tutorial game (createTutorial).
		Object.DestroyImmediate(hud.pTutorial.gameObject);
		hud.pTutorial = null;
		// Each prompt button's label sits on the button, so it shows only while the button does.
		hud.pButtons.txt_button0.transform.SetParent(hud.pButtons.button0.transform, false);
		hud.pButtons.txt_button1.transform.SetParent(hud.pButtons.button1.transform, false);
		hud.pButtons.txt_button2.transform.SetParent(hud.pButtons.button2.transform, false);
		// The chat field sends on Enter, in the game's conversation.
		hud.pChat.pInputField.onEndEdit.AddListener(hud.pChat.EndChat);
		hud.pChat.context = "gameConversation";
		// The trigger row template (under a hidden holder): its two buttons, its half-card template, card places that take clicks.
		GamePlayMenuTrigger trigger = hud.pTriggers.pPrefabTrigger.gameObject.AddComponent<GamePlayMenuTrigger>();
		GameObject templates = new GameObject("templates");
		templates.transform.SetParent(hud.pTriggers.transform, false);
		templates.SetActive(false);
		trigger.transform.SetParent(templates.transform, false);
		trigger.pButton0 = own<GamePlayMenuTriggerButton>(trigger.transform, "pButton0");
		trigger.pButton1 = own<GamePlayMenuTriggerButton>(trigger.transform, "pButton1");
		trigger.pPrefabCard = prefab("cardBuilder");
		foreach (RectTransform place in new[] { trigger.pContent1Card1, trigger.pContent2Card1, trigger.pContent2Card2 })
		{
			place.gameObject.AddComponent<UnityEngine.UI.Image>();
			place.gameObject.AddComponent<UnityEngine.UI.Button>();
		}
		// Each seat's tavern mat background (shown while the mat holds cards).
		for (int i = 0; i < hud.pPlayerCounters.Length; i++) hud.pMats.pBgTavernMat.Add(own<UnityEngine.UI.Image>(hud.pMats.transform, "bgTavernMat" + i));
		// Where a dragged card may be dropped: a region around the play area and around the player's discard pile
		// (over the zones the card manager lays out), each named after its zone.
		DragZoneChecker checker = root<DragZoneChecker>();
		BoxCollider2D[] drops = { drop(hud.pCardManager.pObjZones, "play", 0f, -60f, 400f, 200f), drop(hud.pCardManager.pObjZones, "discard.0", 430f, -300f, 300f, 300f) };
		set(checker, "zoneColliders", drops);
		// The side log keeps a log container of its own.
		hud.sideLog.logContainer = own<GamePlayLogContainer>(hud.sideLog.transform, "logContainer");
		// Each log's view scrolls its content with its scrollbar.
		foreach (GamePlayLogContainer log in new[] { hud.pLog.logContainer, hud.sideLog.logContainer })
		{
			UnityEngine.UI.ScrollRect view = ((RectTransform)get(log, "pRectParentContent")).gameObject.AddComponent<UnityEngine.UI.ScrollRect>();
			view.content = (RectTransform)get(log, "pRectContent");
			view.verticalScrollbar = (UnityEngine.UI.Scrollbar)get(log, "pScrollBarV");
		}
		// Renders each card of the game once (GameManager.loadCards); the camera must be orthographic.
		GameObject bgCamera = new GameObject("CardBGCamera");
		bgCamera.AddComponent<Camera>().orthographic = true;
		bgCamera.AddComponent<CardBGCamera>();
		// The debug overlay, live at the table too.
		root<NodeConnectorTest>();
	}

	static BoxCollider2D drop(GameObject parent, string zone, float x, float y, float width, float height)
	{
		BoxCollider2D c = child(parent, "rectDrag_" + zone).AddComponent<BoxCollider2D>();
		c.transform.localPosition = new Vector3(x, y, 0f);
		c.size = new Vector2(width, height);
		return c;
	}

	/// <summary>A new T of its own under parent (the blank scene would give it the one already there).</summary>
	static T own<T>(Transform parent, string name) where T : Component
	{
		T c = new GameObject(name).AddComponent<T>();
		c.transform.SetParent(parent, false);
		return c;
	}

	/// <summary>The game table's card templates (Prefab/Game/...), as the scene references them.</summary>
	static Transform prefab(string name)
	{
		return ((GameObject)Resources.Load("Prefab/Game/" + name, typeof(GameObject))).transform;
	}
}
