using System;
using System.Collections;
using UnityEngine;
using SimpleJSON;

public class WebSocketConnector : NodeConnector
{
	/// <summary>
	/// -1 means no game message yet, so the first one accepted must have sequence number 0.
	/// </summary>
	public static int lastGameMessageSequenceNumber = -1;
	private bool gameInForeground = true; 
	
	void Awake()
	{
		StartCoroutine(checkConnectConnection());
	}
	/// <summary>
	/// connectionAttempts must go above this before an error is shown, so up to four wait cycles
	/// run.
	/// </summary>
	private static int MAXIMUM_CONNECTION_ATTEMPTS = 3;
	
	void Start()
	{

	}

	// This detects unwanted app background when on mobile device and typing, then foreground.
	// This detection must use both above and below functions as not to trigger multiple times
	// with certain Android devices which trigger both
	private void onApplicationFocusChange(bool focusStatus)
	{
		StartupMessageManager.setMustInitialize(); // In case app was closed as against so service
		
		// Focus and pause events can both fire, so only a change from background to foreground
		// counts, and a reconnect starts at most once per return.
		bool backInForeground = !gameInForeground && focusStatus == true;
		gameInForeground = focusStatus; 
		if (backInForeground == true)
		{
			if (wsController == null || wsController.IsAlive() == false)
			{			
				StartCoroutine(waitConnection());
			}
		}
	}
	
	private void OnApplicationFocus(bool focusStatus) //focusin and focusout
	{
		onApplicationFocusChange(focusStatus);
	}
	
	private void OnApplicationPause(bool pauseStatus) //pause and unpause
	{
		onApplicationFocusChange(!pauseStatus);
	}
	
	// The Client initial login point - connects to the web socket server
	public void initConnection()
	{
		StartCoroutine(connectController(onInitialConnect));
	}
	
	private void onInitialConnect()
	{
		DomClient.i().checkClientVersionWithController(onInitialConnectAfterCheckClientVersion);
		StartCoroutine(waitBackground());
	}
	
	private void onInitialConnectAfterCheckClientVersion()
	{	
		DomClient.i().getDucatsTiers(DomUser.i().doneDucatsTier);

		bool autologinResult = LoginManager.i().autologin();		
		if (!autologinResult) 
		{
			NotificationUI.HideLoadingIndicator(true);
		}
	}
	
	public IEnumerator waitBackground()
	{	
		while (DomClient.i().pBackgroundEnable == false) 
		{			
			yield return null;
		}	
		
		if (Application.loadedLevel != 1) 
		{
			DomClient.i().pLoading.loadLevel(1, 1.0f);
		}
	}

	public bool isControllerConnected()
	{
		return connectedController;
	}
	
	// Used mostly when connectControllerAttempts is sent back to false, password change, unknown players etc.
	public void clearLastSend()
	{
		pLastSend = null;
		toSendOnReconnect = null;
	}
	
	// When socket is reconnected, this keeps track of the last message so we can resend it so to prevent ansynchronous client server states.
	private string pLastSend;
	private string toSendOnReconnect;
	public bool connectingToController = false;
	private bool connectedController = false;
	public WebSocket wsController;
	
	public override IEnumerator connectController(Action onConnect)
	{
		if (clientBlocked == false) 
		{
			DomClient.i().setWaitingToConnect(true);
		
			wsController = new WebSocket(new Uri(DomConfig.getHostWSController()));	

			yield return StartCoroutine(wsController.Connect());
			
			DomClient.i().setWaitingToConnect(false);	
			
			if (wsController != null && string.IsNullOrEmpty(wsController.error) && wsController.IsAlive())
			{
				onControllerConnect();
				
				if (NotificationUI.showingConnectionFailedDialog())
				{
					NotificationUI.closeInstance();
				}
				
				startTimeout();
				
				// The receive loop is started only when the link goes from down to up, so two
				// loops never read the same socket.
				if (connectedController == false)
				{
					connectedController = true;
					StartCoroutine(receiveMsgController());
				}
				
				// A successful link resets the attempt count that tryConnectionAgain checks.
				WebSocketConnector.connectionAttempts = 0;
				
				onConnect();
			}
			else
			{
				tryConnectionAgain();
			}
		}
	}
	
	private bool loginBackOnLevelWasLoaded = false;
	
	public static bool clientBlocked = false;
	public static int connectionAttempts = 0;
	
	public void tryConnectionAgain(bool freshAttempt = false)
	{
		if (freshAttempt)
		{
			connectionAttempts = 0;
		}
		
		if (!NotificationUI.showingLoadingWindow())
		{
			NotificationUI.closeInstance();
		}
		
		if (connectionAttempts > MAXIMUM_CONNECTION_ATTEMPTS)
		{
			DomClient.i().disconnectAndShowError();
		}
		else
		{
			StartCoroutine(waitConnection());	
		}
	}

	private IEnumerator sendAfterDelay(float delay, string text)
	{
		yield return new WaitForSeconds(delay);
		
		saveAndSend(text, true);
	}
	
	// Called mostly when the web socket is disconnected
	public void reconnectControllerLogin()
	{
		DomClient.i().checkClientVersionWithController(onReconnectControllerLoginAfterCheckClientVersion);
	}
	
	public void onReconnectControllerLoginAfterCheckClientVersion()
	{
		// toSendOnReconnect is the game messages that were lost in transit
		string sendOnReconnect = toSendOnReconnect;
		// A copy is taken first because the field is cleared below, before the delayed resend
		// runs.
		if (LoginManager.i().isLoggedIn)
		{
			bool isGame = checkIsGame();
			if (isGame)
			{
				LoginManager.i().reconnect(); // Reconnect to game server	
			}  
			else 
			{
				LoginManager.i().loginBack(); // Reconnect to lobby server
			}
		}
		else
		{
			// No reconnection, just return to login screen
			pLastSend = null;
		}
		
		if (sendOnReconnect != null)
		{
			// The resend waits 2 s so the login or game rejoin above goes out first. saveAndSend
			// stores it again as the last send.
			StartCoroutine(sendAfterDelay(2.0f, sendOnReconnect));
		}
		
		toSendOnReconnect = null;
		NotificationUI.HideLoadingIndicator(true);
	}

	public void failReconnect()
	{
		pLastSend = null;
		toSendOnReconnect = null;
		
		// Cannot access modules from here, must load level then perform loginBack in WebSocketConnector:OnLevelWasLoaded
		loginBackOnLevelWasLoaded = true;
		DomClient.i().pLoading.loadLevel(1, 1.0f);
	}
	
	//for matchmaking pages we need to use this on mobile, because onDestroy is not guaranteed to be called
	public void OnLevelWasLoaded(int level) 
	{
		callLevelWasLoaded(level);
	}
	
	public void callLevelWasLoaded(int level)
	{
		if (loginBackOnLevelWasLoaded)
		{
			LoginManager.i().loginBack();
		}
		
		loginBackOnLevelWasLoaded = false;
	}
	
	public IEnumerator receiveMsgController()
	{
		while (connectedController && wsController != null)
		{
			// RecvString is polled once per frame and returns null when no message is waiting.
			string reply = wsController.RecvString();
			
			if (wsController.error != null)
			{
				OnError(wsController.error);
				break;
			}
			
			if (reply != null)
			{
				OnMessageController(reply);
			}
			
			yield return 0;
		}
	}
	
	// Used when No Account Found, or Login Taken
	public void blockClient()
	{
		clientBlocked = true;
		
		fullCloseController();
	}
	
	public void fullCloseController()
	{
		connectedController = false;
		DomClient.i().setWaitingForResponse(false);
		DomClient.i().setWaitingToConnect(false);
		
		closeController();
	}
	
	public override void closeController()
	{

		if (wsController != null)
		{
			wsController.Close();
			wsController = null;
		}
	}
	
	public override void sendController(string msg, bool saveToResendOnDisconnect = false)
	{
		// The base call always gets false; saving for a resend is handled only by saveAndSend.
		base.sendController(msg, false);
		saveAndSend(msg, saveToResendOnDisconnect);
	}

	public bool isWSConnected()
	{
		return wsController != null && wsController.IsAlive();
	}

	public void sendWithoutSaving(string send) 
	{
		if(isWSConnected()) 
		{
			wsController.SendString(send);
		} 
		else 
		{
			StartCoroutine(waitConnection());
		}
	}

	private void saveAndSend(string send, bool saveLastSend = false)
	{
		if (saveLastSend)
		{
			pLastSend = send;
		}
			
		if (isWSConnected())
		{
			wsController.SendString(send);
		} 
		else 
		{
			// Only a message marked for saving is queued for reconnect, and a newer one replaces
			// any older queued message.
			if (saveLastSend)
			{
				toSendOnReconnect = send;
			}
			
			StartCoroutine(waitConnection());
		}
	}
	
	 // Returns all websocket messages on the web socket connection in ahighly bandwidth effecient way, as short as possible names and only exact data needed.
	public void OnMessageController(string text)
	{
		// Any incoming message, ping included, pushes back the 45 s timeout.
		resetTimeout();

		var json = JSON.Parse(text);
		if (json["message"].Value == "GameMessage") 
		{
			if (json["data"] != null && json["data"]["data"] != null) 
			{
				int seqNumber = json["data"]["data"]["sequenceNumber"].AsInt;
				int nextSeqNumber = lastGameMessageSequenceNumber + 1;
				// Only the next number in order is handled. Lower numbers are duplicates and are
				// dropped. A gap triggers a poll instead of applying messages out of order.
				if (seqNumber == nextSeqNumber) 
				{
					lastGameMessageSequenceNumber = seqNumber;

					// The notification goes out before the group is applied, so UISend clears its
					// waiting state first.
					NotificationManager.dispatch(new GameMessageReceivedNotification(seqNumber));

					if (json["data"]["messageName"].Value == "messageGroup") 
					{
						// The group comes as one string that is first decompressed and then has
						// its keywords expanded. Each entry is passed on as a [message, jsonData]
						// pair, in order.
						string groupText = DomUtils.decompressKeywords(DomUtils.decompressString(json["data"]["data"]["messages"].Value));
						var messageObject = JSON.Parse(groupText);
						var messages = messageObject.AsArray;
						foreach (JSONNode entry in messages.Childs) 
						{
							string message = entry["message"].Value;
							JSONNode jsonData = entry["jsonData"];
							JSONArray pair = new JSONArray();
							pair.Add(message);
							pair.Add(jsonData);
							receiveController(pair);
						}
					}
				}
				else if (seqNumber > nextSeqNumber) 
				{	
					DomClient.i().sendPollGameMessages();
				}
			}
		} 
		else if (isSystemMessage(json)) 
		{ 
			receiveController(json); // Log it
			processSystemMessage(json); // Display it
		} 
		else if (json["message"].Value == "ping") 
		{
			receiveController(json); // Log it, for testing purposes
			sendController("{\"message\":\"pingResult\"}");
		} 
		else 
		{
			receiveController(json);
		}
	}

    // Return true if (message == chat and context == system)
    // These Indictate System Messages e.g. Colloseum Remove Card Voiting Request
    public bool isSystemMessage(JSONNode msgJson)
    {
        return (msgJson["message"].Value == "chat" && msgJson["context"].Value == "system" && msgJson["title"].Value != string.Empty) || msgJson["system"].Value == "Upgrade Now Available";
    }

    public void processSystemMessage(JSONNode data)
    {
        if (data["context"].Value == "system")
        {
            // Show a popup notification
            string text = data["text"].Value;
            if (data["title"] != null) {
                string title = data["title"].Value;
                // This title cancels the reconnect rather than showing a popup, so another
                // client's login is not fought.
                if (title == "Signing You Out") {
                    // Blocked login. Must cancel the reconnect attempt.
                    LoginManager.i().signedOutByAnotherClient(text);
                } else {
                    NotificationUI.ShowNotification(title, text, null, null);
                }
            }
        }
    }
	
	public void OnError(string error)
	{
		DomLog.ReleaseLog(this, "Connection Error: " + error);
		handleConnectionClosed();
	}
	
	public void OnClose(System.Object sender, WebSocketSharp.CloseEventArgs e)
	{
		DomLog.ReleaseLog(this, "Connection Closed. Code: " + e.Code + ", Reason: " + e.Reason);
		handleConnectionClosed();
	}

	private void handleConnectionClosed()
	{
		// The socket is dropped and marked down before waitConnection runs, so connectController
		// builds a new one.
		wsController = null;
		connectedController = false;	
		DomClient.i().setWaitingForResponse(false);
		DomClient.i().setWaitingToConnect(false);
		StartCoroutine(waitConnection());
	}

	private void Update()
	{
		if (_startTimeout)
		{
			timeOutCounter -= Time.deltaTime;
			if (timeOutCounter <= 0)
			{
				_startTimeout = false;
				timeout();
			}
		}
	}
	
	// Helps the reconnecct() know is the user in the game server or lobby server
	private bool checkIsGame()
	{
		
		// Counts as a game only while the HUD exists, the game is not over and the
		// reconnect-failed panel is hidden; otherwise the lobby is used.
		if (GamePlayHud.i() != null && !GamePlayHud.i().isGameOver() && !GamePlayHud.i().pReconnectFailed.gameObject.activeSelf)
		{
			return true;
		}
		
		return false;
	}
	
	// Start a timer to see if the connection is still live timeOut reached
	// This is started when both connected and waiting to connect.
	private bool _startTimeout;
	private float timeOutCounter;
	
	public void startTimeout()
	{
		resetTimeout();
		_startTimeout = true;
	}
	
	private void timeout()
	{
		resetTimeout();
		
		closeController();
		handleConnectionClosed();
	}
	
	public void resetTimeout()
	{
		// 45 s of silence from the server triggers timeout().
		timeOutCounter = 45.0f;
	}
	
	public IEnumerator checkConnectConnection()
	{
		NotificationUI.ShowLoadingIndicatorWithMessage("Connecting", false); //Wait
		WWW www = new WWW(DomConfig.getUrlMFP()); 
		yield return www;
		if (www.isDone && www.bytesDownloaded > 0) {
			// Success
			if (String.IsNullOrEmpty(LoginManager.i().getAutologinMethod())) {
				NotificationUI.HideLoadingIndicator(true);
			}
			initConnection(); //Connect Start		
		} 
		if (www.isDone && www.bytesDownloaded == 0) {
			// Fail
			DomLog.ReleaseLog(this, www.error);
			NotificationUI.ShowNoConnection();
		}

	}

	private IEnumerator waitConnection()
	{
		// The guard stops a second wait loop from running while one is already active.
		if (clientBlocked == false && connectingToController == false)
		{
			
			connectingToController = true;
			
			WebSocketConnector.connectionAttempts ++;
			
			bool isConnected = false;
			
			NotificationUI.ShowLoadingIndicatorWithMessage("Connecting", false); //Wait
			
			int dnsAttempts = 0;
			
			// Up to 15 HTTP probes are made, and probing stops early when the failed-connection
			// dialog is open.
			while (!isConnected && dnsAttempts < 15 && !NotificationUI.showingConnectionFailedDialog())
			{
			
				dnsAttempts ++;
				
				WWW www = new WWW(DomConfig.getUrlMFP()); 
				yield return www;
				
				if (www.isDone && www.bytesDownloaded > 0) 
				{
					isConnected = true;
				}
				if (www.isDone && www.bytesDownloaded == 0) 
				{
					isConnected = false;
				}
			}
			
			connectingToController = false;
			
			if (isConnected == true) 
			{ // Connected
				NotificationManager.dispatch(new ConnectionOpenedNotification());

				if (LoginManager.i().isLoggedIn && checkIsGame() == true)
				{
					// The last saved message is queued for resend only when the player is back in
					// a live game.
					toSendOnReconnect = pLastSend;
				}	
			    StartCoroutine(connectController(reconnectControllerLogin));
			} 
			else 
			{
				tryConnectionAgain(); // Fail
			}
		}
	}
}
