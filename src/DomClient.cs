using System;
using System.Collections;
using UnityEngine;
using SimpleJSON;

/// <summary>
/// The client's hub. i() creates it on first use: a "DomClient" object kept across scenes that
/// carries the connection, the message dispatcher, the UI sender, the ads controller, the card art,
/// the asset bundles and the sound manager, and sends the requests that are not built elsewhere.
/// </summary>
public class DomClient : MonoBehaviour
{
	private static DomClient pInstance;

	public static DomClient i()
	{
		if (pInstance == null)
		{
			// Awake sets pInstance before it adds the parts, so their Awake can already call i().
			GameObject go = new GameObject("DomClient");
			go.AddComponent<DomClient>();
		}
		return pInstance;
	}

	// The parts are made in Awake, not filled in from a scene.
	[NonSerialized] public WebSocketConnector conn;
	[NonSerialized] public NodeReceive nodeReceive;
	[NonSerialized] public UISend uiSend;
	[NonSerialized] public DomLoading pLoading;
	[NonSerialized] public AATKitController pAATKitController;
	[NonSerialized] public CardBuilderAssets pCardBuilderAssets;
	[NonSerialized] public Syvolia.AssetManager assetManager;
	[NonSerialized] public SoundManager pSoundManager;

	// Set after a playCampaign "OK"; while set, NotificationUI keeps the loading indicator up until
	// the game setup arrives.
	public bool pWaitGameSetup = false;
	// Set while a real-money purchase is open; cleared when its result or cancel arrives.
	public bool pIsPurchase = false;
	// Set while an interstitial ad is on screen.
	public bool pIsAds = false;
	// Set by the host web page when it handles signing out itself.
	public bool pHideSignOut = false;
	// Set when the player confirmed quitting.
	public bool pAllowQuitting = false;
	// Set when the background bundle of this screen size is loaded; the first load of the menu waits
	// for it (WebSocketConnector.waitBackground).
	public bool pBackgroundEnable = false;
	// The log URL of the last game.
	public string pLastLogsUrl = string.Empty;

	// Authentication fragment (", \"fbtoken\":\"...\"" or the one the web page gives) and the
	// header (", \"authAgent\":\"local\",\"token\":\"...\"") that loginPlayer/getPlayer carry.
	private string pAuthenticator = string.Empty;
	private string pHeader = string.Empty;

	private bool pAssetsDownloaded = false;

	// Game message polling: on from a request that can start a game until the game is set up or the
	// request is abandoned. A new start or a stop ends the running loop.
	private static float POLL_INTERVAL = 3.0f;
	private bool pPolling = false;
	private int pPollRun = 0;

	// Waiting for a game reply or for the socket to open. After HAVING_TROUBLE_DELAY seconds the
	// "having trouble" indicator appears; tapping it calls disconnectAndShowError.
	private static float HAVING_TROUBLE_DELAY = 10.0f;
	private bool pWaitingForResponse = false;
	private bool pWaitingToConnect = false;
	private float pWaitingSince = 0;
	private bool pShowingHavingTrouble = false;

	void Awake()
	{
		if (pInstance != null && pInstance != this)
		{
			Destroy(gameObject);
			return;
		}
		pInstance = this;
		DontDestroyOnLoad(gameObject);

		nodeReceive = gameObject.AddComponent<NodeReceive>();
		uiSend = gameObject.AddComponent<UISend>();

		// The loading bar turns its own object on and off, so it gets a child object of its own.
		GameObject loading = new GameObject("DomLoading");
		loading.transform.SetParent(transform);
		pLoading = loading.AddComponent<DomLoading>();

		pAATKitController = gameObject.AddComponent<AATKitController>();
		pCardBuilderAssets = gameObject.AddComponent<CardBuilderAssets>();

		assetManager = gameObject.AddComponent<Syvolia.AssetManager>();
		assetManager.Init();
		assetManager.SetServerURL(DomConfig.getBundlesUrl());
		assetManager.AddAssetToLoad("avatarhead");
		assetManager.AddAssetToLoad("avatarbody");
		assetManager.AddAssetToLoad("backgrounds_hd");
		assetManager.AddAssetToLoad("backgrounds_sd");
		assetManager.StartLoadAsset(doneLoadAssets);

		pSoundManager = gameObject.AddComponent<SoundManager>();

		// Last: its Awake probes the server and opens the socket, which uses everything above.
		conn = gameObject.AddComponent<WebSocketConnector>();
	}

	void OnDestroy()
	{
		if (pInstance == this)
		{
			pInstance = null;
		}
	}

	void Update()
	{
		// The socket's close event (a close the server made) is handed on to the connector here.
		WebSocket socket = conn.wsController;
		if (socket != null && socket.closed != null)
		{
			conn.OnClose(socket, socket.closed);
		}

		if (!pBackgroundEnable)
		{
			string backgrounds = BackgroundLoader.isHD() ? "backgrounds_hd" : "backgrounds_sd";
			if (pAssetsDownloaded || assetManager.IsLoadedAsset(backgrounds))
			{
				pBackgroundEnable = true;
			}
		}

		if ((pWaitingForResponse || pWaitingToConnect) && !pShowingHavingTrouble
			&& Time.time - pWaitingSince >= HAVING_TROUBLE_DELAY)
		{
			pShowingHavingTrouble = true;
			if (!NotificationUI.showingConnectionFailedDialog())
			{
				NotificationUI.ShowLoadingIndicatorHavingTrouble();
			}
		}
	}

	private void doneLoadAssets()
	{
		pAssetsDownloaded = true;
	}

	public bool allAssetsDownloaded()
	{
		return pAssetsDownloaded;
	}

	//-- connection state -----------------------------------------------------------------------//

	public void setWaitingForResponse(bool waiting)
	{
		bool wasWaiting = pWaitingForResponse || pWaitingToConnect;
		pWaitingForResponse = waiting;
		waitingChanged(wasWaiting);
	}

	public void setWaitingToConnect(bool waiting)
	{
		bool wasWaiting = pWaitingForResponse || pWaitingToConnect;
		pWaitingToConnect = waiting;
		waitingChanged(wasWaiting);
	}

	private void waitingChanged(bool wasWaiting)
	{
		bool waiting = pWaitingForResponse || pWaitingToConnect;
		if (waiting && !wasWaiting)
		{
			pWaitingSince = Time.time;
		}
		else if (!waiting && wasWaiting)
		{
			// The trouble indicator goes when the wait ends, unless another window replaced it.
			if (pShowingHavingTrouble && NotificationUI.loadingWindow() == NotificationUI.LoadingWindow.HavingTrouble)
			{
				NotificationUI.HideLoadingIndicator(true);
			}
			pShowingHavingTrouble = false;
		}
	}

	/// <summary>
	/// Gives up on the connection: closes the socket and shows the connection-failed dialog, whose
	/// retry button starts connecting again.
	/// </summary>
	public void disconnectAndShowError()
	{
		conn.fullCloseController();
		NotificationUI.showConnectionFailed();
	}

	//-- start-up requests ----------------------------------------------------------------------//

	/// <summary>
	/// Asks the server whether this client version may play. Only an "OK" goes on; any other
	/// answer is shown as a required update.
	/// </summary>
	public void checkClientVersionWithController(Action onChecked)
	{
		MessageManager.sendMessage("checkClientVersion", "\"clientVersion\":\"" + DomConfig.getVersion() + "\"",
			delegate(JSONNode result)
			{
				if (result["result"].Value == "OK")
				{
					onChecked();
				}
				else
				{
					NotificationUI.ShowNotificationUpdate("Update Required", result["result"].Value);
				}
			});
	}

	public void getDucatsTiers(CallbacksController.ServerResponseCallback callback)
	{
		MessageManager.sendMessage("getDucatsTiers", null, callback);
	}

	public void getStartupMessage(bool firstRun)
	{
		// The reply is routed by NodeReceive to StartupMessageManager.
		conn.sendController("{\"message\":\"getStartupMessage\", \"firstRun\":" + jsonBool(firstRun) + "}");
	}

	//-- game messages --------------------------------------------------------------------------//

	/// <summary>
	/// Asks for the game messages after the last one applied, for a gap in the sequence or while
	/// polling.
	/// </summary>
	public void sendPollGameMessages()
	{
		conn.sendController("{\"message\":\"pollGameMessages\", \"sequenceNumber\":" + WebSocketConnector.lastGameMessageSequenceNumber + "}");
	}

	/// <summary>
	/// Each returned frame goes through the connector as if it had just arrived, so the sequence
	/// check drops the ones already applied.
	/// </summary>
	public void pollGameMessagesResult(JSONNode data)
	{
		JSONArray frames = data["messages"].AsArray;
		if (frames == null)
		{
			return;
		}
		foreach (JSONNode frame in frames.Childs)
		{
			string text = frame.Value;
			if (string.IsNullOrEmpty(text))
			{
				text = frame.ToString();
			}
			conn.OnMessageController(text);
		}
	}

	public static void startPollingGameMessages()
	{
		DomClient client = i();
		client.pPolling = true;
		client.pPollRun++;
		client.StartCoroutine(client.pollGameMessages(client.pPollRun));
	}

	public static void stopPollingGameMessages()
	{
		if (pInstance != null)
		{
			pInstance.pPolling = false;
			pInstance.pPollRun++;
		}
	}

	private IEnumerator pollGameMessages(int run)
	{
		while (true)
		{
			yield return new WaitForSeconds(POLL_INTERVAL);
			if (!pPolling || run != pPollRun)
			{
				yield break;
			}
			// While the socket is down the reconnect is left to the connector.
			if (conn.isWSConnected())
			{
				sendPollGameMessages();
			}
		}
	}

	//-- lobby ----------------------------------------------------------------------------------//

	public void subscribeToSeekInfo()
	{
		conn.sendController("{\"message\":\"subscribeToSeekInfo\"}");
	}

	public void unsubscribeFromSeekInfo()
	{
		conn.sendController("{\"message\":\"unsubscribeFromSeekInfo\"}");
	}

	/// <summary>
	/// names is a JSON array of escaped names; a null kingdom means a standard random one.
	/// </summary>
	public void challenge(string names, bool useVPCounters, bool rated, Kingdom kingdom)
	{
		string text = "{\"message\":\"challenge\", \"names\":" + names + ", \"useVPCounters\":" + jsonBool(useVPCounters) + ", \"rated\":" + jsonBool(rated);
		if (kingdom != null)
		{
			text += ", \"kingdom\":{" + kingdom.toJSONString() + "}";
		}
		text += "}";
		conn.sendController(text);
	}

	public void acceptChallenge(string challengeId)
	{
		conn.sendController("{\"message\":\"acceptChallenge\", \"challengeId\":\"" + DomUtils.cleanForJSON(challengeId) + "\"}");
	}

	public void declineChallenge(string challengeId, string reason)
	{
		conn.sendController("{\"message\":\"declineChallenge\", \"challengeId\":\"" + DomUtils.cleanForJSON(challengeId) + "\", \"reason\":\"" + DomUtils.cleanForJSON(reason) + "\"}");
	}

	/// <summary>
	/// names is a JSON array of the opponents' escaped names.
	/// </summary>
	public void rematch(string names)
	{
		conn.sendController("{\"message\":\"rematch\", \"names\":" + names + "}");
	}

	public void joinConversation(string conversation)
	{
		conn.sendController("{\"message\":\"joinConversation\", \"conversation\":\"" + DomUtils.cleanForJSON(conversation) + "\"}");
	}

	//-- player and authentication --------------------------------------------------------------//

	/// <summary>
	/// Keeps the authentication fragment for loginPlayer and takes its token as the secret. One that
	/// comes from the web page is the answer to the page login asked for at autologin, so it logs
	/// in with that secret right away.
	/// </summary>
	public void setAuthenticator(string authenticator, bool fromJavascript)
	{
		pAuthenticator = authenticator == null ? string.Empty : authenticator;
		// setSecret expects the fragment's leading ", ".
		if (pAuthenticator.Length > 2)
		{
			DomUser.i().setSecret(pAuthenticator);
			if (fromJavascript && !string.IsNullOrEmpty(DomUser.i().getSecret()))
			{
				LoginManager.i().loginSecret(DomUser.i().getSecret());
			}
		}
	}

	public void setHeader(string header)
	{
		pHeader = header == null ? string.Empty : header;
	}

	/// <summary>
	/// Logs in with an outside authorization (authParams is a "key":value fragment). The reply is a
	/// login reply, so LoginManager handles it as one before the caller's callback runs.
	/// </summary>
	public void loginPlayer(string authParams, CallbacksController.ServerResponseCallback callback)
	{
		MessageManager.sendMessage("loginPlayer", joinParams(authParams + pAuthenticator + pHeader),
			delegate(JSONNode result)
			{
				LoginManager.i().internalLoginResult(result);
				if (callback != null)
				{
					callback(result);
				}
			});
	}

	public void getPlayer(CallbacksController.ServerResponseCallback callback)
	{
		MessageManager.sendMessage("getPlayer", joinParams(pHeader), callback);
	}

	/// <summary>
	/// Fetches the player again, e.g. after the web page or a canvas payment changed it.
	/// </summary>
	public void updatePlayer()
	{
		getPlayer(doneAuthenticatorPlayer);
	}

	/// <summary>
	/// Takes the fields the reply carries into DomUser.
	/// </summary>
	public void doneAuthenticatorPlayer(JSONNode result)
	{
		JSONNode player = result["player"];
		if (player == null)
		{
			return;
		}
		DomUser user = DomUser.i();
		if (player["name"] != null)
		{
			user.playerName = player["name"].Value;
		}
		if (player["avatarId"] != null)
		{
			user.pAvatar = player["avatarId"].Value;
		}
		if (player["ducats"] != null)
		{
			user.setDucats(player["ducats"].AsInt);
		}
	}

	//-- purchases ------------------------------------------------------------------------------//

	/// <summary>
	/// Buys a product with ducats. Without a callback the purchaseResult goes to NodeReceive, as
	/// for the store's own purchases.
	/// </summary>
	public void purchaseWithVirtualCurrency(string title, CallbacksController.ServerResponseCallback callback)
	{
		string product = "\"product\":\"" + DomUtils.cleanForJSON(title) + "\"";
		if (callback != null)
		{
			MessageManager.sendMessage("purchase", product, callback);
		}
		else
		{
			conn.sendController("{\"message\":\"purchase\", " + product + "}");
		}
	}

	/// <summary>
	/// Hands a store receipt to the server, which checks it and credits the product.
	/// </summary>
	public void verifyAppleReceipt(string productId, string product, string receipt, string transactionId)
	{
		conn.sendController("{\"message\":\"verifyAppleReceipt\", \"productId\":\"" + DomUtils.cleanForJSON(productId) +
			"\", \"product\":\"" + DomUtils.cleanForJSON(product) +
			"\", \"receipt\":\"" + DomUtils.cleanForJSON(receipt) +
			"\", \"transactionId\":\"" + DomUtils.cleanForJSON(transactionId) + "\"}");
	}

	//-- analytics ------------------------------------------------------------------------------//

	public void sendGameStartedEvent()
	{
		AnalyticsStandIn.sendEvent("gameStarted", "platform=" + DomConfig.getDeltaDNAPlatform() +
			", clientVersion=" + DomConfig.getVersion() + ", userID=" + DomUser.i().getPlayerId());
	}

	public void sendInGamePurchaseEvent(string product, int ducatsRemaining, int ducatsCost)
	{
		AnalyticsStandIn.sendEvent("inGamePurchase", "product=" + product + ", ducatsRemaining=" + ducatsRemaining +
			", ducatsCost=" + ducatsCost + ", userID=" + DomUser.i().getPlayerId());
	}

	//-- helpers --------------------------------------------------------------------------------//

	private static string jsonBool(bool value)
	{
		return value ? "true" : "false";
	}

	/// <summary>
	/// Fragments start with ", " when they follow others; MessageManager adds that itself.
	/// </summary>
	private static string joinParams(string parameters)
	{
		return parameters.TrimStart(' ', ',');
	}
}
