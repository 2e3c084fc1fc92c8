/*
 * Debug overlay for a Unity client. It records connector traffic and developer log lines in a
 * capped list, keeps a capped text copy of DomLog output, and draws an immediate-mode GUI of named
 * test buttons. Start hooks the shared connection's receive and send callbacks and registers each
 * test delegate under a label. OnGUI then draws one button per registered entry and calls its
 * delegate when clicked. Most tests either feed a fixed JSON message to the client's
 * nodeReceive.receive as if it had arrived from the server, or call a menu, HUD, notification or
 * particle method directly. The msgToSend and dataToSend fields are shared by the GUI text boxes,
 * the Get Index button and several tests.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using SimpleJSON;

public class NodeConnectorTest : MonoBehaviour
{
    /// <summary>
    /// Filled from the DomClient singleton in Start, which then registers this component's receive
    /// and send callbacks on it.
    /// </summary>
    public NodeConnector conn;

    /// <summary>
    /// Rolling message log. Each append path adds one entry and then removes the oldest once the
    /// count exceeds pMaxLog.
    /// </summary>
    public List<string> logString = new List<string>();
    public Vector2 scrollPosition;
    public Vector2 scrollPositionLog;
    /// <summary>
    /// Select which OnGUI panel is drawn. isDebug is tested first, so it wins if both are set.
    /// </summary>
    public bool     isDebug = false;
    public bool     isDebugLog = false;
    public string   msgToSend = "msg";
    public string   dataToSend = "data";
    /// <summary>
    /// Text of the Get Index field. OnGUI limits it to three characters, so it can name indexes 0
    /// to 999.
    /// </summary>
    public string   indexToGet = "0";
    public int      pMaxLog = 100;
    public string   log = string.Empty;
    public UISend   uiSend;

    /// <summary>
    /// The scene object named "EventSystem", found when a panel opens. It stays deactivated while
    /// either panel is shown and is reactivated when that panel closes.
    /// </summary>
    private GameObject pEvents = null;
    /// <summary>
    /// DomLog output received through addDomLog, trimmed to its last 10000 characters.
    /// </summary>
    public string pDomLog;

    private string      pConfig;
    /// <summary>
    /// Parameterless callback type shared by every test button.
    /// </summary>
    public delegate void testfunc();

    /// <summary>
    /// Size of the message scroll view. pWidth also places the test-button column and the
    /// bottom-row buttons.
    /// </summary>
    int pHeight = 300;
    int pWidth = 600;

    /// <summary>
    /// Label-to-test map drawn as buttons. Dictionary.Add throws on a repeated key, so every label
    /// passed to addTest must be distinct.
    /// </summary>
    public Dictionary<string, testfunc> buttonsTest = new Dictionary<string, testfunc>();
    /// <summary>
    /// The first draggable of the last uiMultiSelect message seen by receive, reshaped by
    /// setDraggable; empty when there is none.
    /// </summary>
    string draggableData    = string.Empty;

    public NodeConnectorTest()
    {

    }
 
    void Awake()
    {
        // Routes DomLog developer messages into logString, tagged "DevLog".
        DomLog.devLogCallback = devLogEvent;
    }

    // Use this for initialization
    void Start()
    {
        // DomClient and its connection must already exist when Start runs, because every later
        // step dereferences them.
        conn = DomClient.i().conn;
        conn.addReceiveController(receiveController);
        uiSend = DomClient.i().uiSend;
        conn.addSendController(sendControllerLog);

        // Registration order is the order entries are added to buttonsTest. OnGUI stacks the
        // buttons in the dictionary's enumeration order.
        addTest("SubscriptionNotice", subscriptionNotice);

        addTest("Campaigns", showCampaigns);
        addTest("Play", showPlay);
        addTest("Store", showStore);
        addTest("level1", level1);

        addTest("showLoading", showLoading);
        addTest("hideLoading", hideLoading);
        addTest("showNotification", showNotification);

        addTest("Menu", mainMenu);
        addTest("updatePlayer", test4);
        addTest("Javascript Login to Controller", javascriptLogin);
        addTest("Reconnect Controller", reconnectController);
        addTest("test VP", testVP);
        addTest("decompress", decompress);
        // The trailing spaces are part of these keys and count toward button width. "GoldBall   "
        // has 11 characters, so ceil(11/8) = 2 and its button is 120 pixels wide.
        addTest("GoldBall   ", testGoldBall);
        addTest("BlueBall   ", testBlueBall);
        addTest("WhiteBall   ", testWhiteBall);
        addTest("OrangeBall   ", testOrangeBall);
        addTest("Login FB iOS", loginiOS);
        addTest("VerifyAppleReceipt", testVerifyAppleReceipt);
        addTest("Reset Player Prefs", resetPlayerPrefs);
        addTest("Simulate back button", simulateBackButton);
        addTest("Simulate message", simulateMessage);
        addTest("chat 700", chat700);
        addTest("chat 480", chat480);
        addTest("show4Buttons", show4Buttons);
        addTest("showTokenSwampHagPenalty", showTokenSwampHagPenalty);
        addTest("showTokenHauntedWoodsPenalty", showTokenHauntedWoodsPenalty);
        addTest("showTriggers", showTriggers);
        addTest("showjourneyToken", showjourneyToken);
        addTest("showTokenPlayerCoin", showTokenPlayerCoin);
        addTest("showTokenPlayerCard", showTokenPlayerCard);
        addTest("showCallButton", showCallButton);
        addTest("showTokenTournament", showTokenTournament);
        addTest("showTokenTournament1", showTokenTournament1);
        addTest("showTokenTournament2", showTokenTournament2);
        addTest("showTokenTournament3", showTokenTournament3);
        addTest("showTokenTournament4", showTokenTournament4);
        addTest("showTokenTournament5", showTokenTournament5);
        addTest("Send Logs", sendLogs);
        
        // Set last, so DomLog output only starts reaching addDomLog once all tests are registered.
        DomLog.pLogCallback = addDomLog;        
    }

    public void level1() {
    }

    public void chat480() {
        GamePlayHud.i().pChat.resizeWidth(480);
    }

    public void chat700() {
        GamePlayHud.i().pChat.resizeWidth(700);
    }

    public void showCampaigns() {
        MainMenu.i().clickAdventures();
    }

    public void showPlay() {
        MainMenu.i().clickPlay();
    }

    public void showStore() {
        MainMenu.i().clickStore();
    }

    public void simulateMessage() {
        // Replays whatever JSON is typed into the data field through the normal receive path.
        DomClient.i().nodeReceive.receive(JSON.Parse(dataToSend));
    }

    public void showjourneyToken() {
        // Every simulated server message follows the same shape: a two-element array holding a
        // command name and then a payload object. This one shows a face-up journey token for
        // player 0.
        JSONNode data = JSON.Parse("[\"updateState\",{\"journeyToken\": {\"playerIndex\": 0,\"faceUp\": true}}]");
        DomClient.i().nodeReceive.receive(data);
    }

    public void embargoTokenCounts() {
        // Not registered as a button. It sets embargo counts on three named piles, and
        // embargoTokenCounts2 sends the same piles with different counts.
        JSONNode data = JSON.Parse("[\"updateState\",{\"embargoTokenCounts\": [{\"deckName\":\"militia\",\"embargoTokenCount\": 1},{\"deckName\":\"crossroads\",\"embargoTokenCount\": 2},{\"deckName\":\"island\",\"embargoTokenCount\": 0}]}]");
        DomClient.i().nodeReceive.receive(data);
    }

    public void embargoTokenCounts2() {
        JSONNode data = JSON.Parse( "[\"updateState\",{\"embargoTokenCounts\": [{\"deckName\":\"militia\",\"embargoTokenCount\": 0},{\"deckName\":\"crossroads\",\"embargoTokenCount\": 0},{\"deckName\":\"island\",\"embargoTokenCount\": 3}]}]");
        DomClient.i().nodeReceive.receive(data);
    }

    public void showCallButton() {
        // A uiMultiSelect message with five image buttons for the call selection UI.
        JSONNode data = JSON.Parse("[\"uiMultiSelect\",{\"buttons\": [{\"id\":\"call_guide\",\"image\":\"call_guide\",\"name\":\"button0\"},{\"id\":\"call_wineMerchant\",\"image\":\"call_wineMerchant\",\"name\":\"button1\"},{\"id\":\"call_royalCarriage\",\"image\":\"call_royalCarriage\",\"name\":\"button2\"},{\"id\":\"call_duplicate\",\"image\":\"call_duplicate\",\"name\":\"button3\"},{\"id\":\"done\",\"image\":\"done\",\"name\":\"button0\"}]}]");
        DomClient.i().nodeReceive.receive(data);
    }

    public void show4Buttons() {
        // Four buttons that all return the id "done" and differ only in image.
        JSONNode data = JSON.Parse("[\"uiMultiSelect\",{\"buttons\": [{\"id\":\"done\",\"image\":\"plus_1_card_token\",\"name\":\"button0\"},{\"id\":\"done\",\"image\":\"plus_1_action_token\",\"name\":\"button1\"},{\"id\":\"done\",\"image\":\"plus_1_buy_token\",\"name\":\"button2\"},{\"id\":\"done\",\"image\":\"plus_1_coin_token\",\"name\":\"button3\"}]}]");
        DomClient.i().nodeReceive.receive(data);
    }

    public void showTokenSwampHagPenalty() {
        JSONNode data = JSON.Parse("[\"updateState\",{\"swampHagPenalty\": {\"playerIndex\": 0,\"exists\": true}}]");
        DomClient.i().nodeReceive.receive(data);
    }

    public void showTokenHauntedWoodsPenalty() {
        JSONNode data = JSON.Parse("[\"updateState\",{\"hauntedWoodsPenalty\": {\"playerIndex\": 0,\"exists\": true}}]");
        DomClient.i().nodeReceive.receive(data);
    }

    public void showTokenPlayerCoin() {
        JSONNode data = JSON.Parse("[\"updateState\",{\"-1coin\": {\"playerIndex\": 0,\"exists\": true}}]");
        DomClient.i().nodeReceive.receive(data);
    }

    public void showTokenPlayerCard() {
        JSONNode data = JSON.Parse("[\"updateState\",{\"-1card\": {\"playerIndex\": 0,\"exists\": true}}]");
        DomClient.i().nodeReceive.receive(data);
    }

    public void showTokenTournament() {
        // Token updates keyed by token name, carrying a player index, an optional pile name and an
        // exists flag. The Tournament1 to Tournament5 variants change only the key.
        JSONNode data = JSON.Parse("[\"updateState\",{\"-2cost\": {\"playerIndex\": 0,\"deckName\": \"tournament\",\"exists\": true}}]");
        DomClient.i().nodeReceive.receive(data);
    }

    public void showTokenVillage0() {
        // This and showTokenVillage1 differ only in playerIndex, 0 versus 1.
        JSONNode data = JSON.Parse("[\"updateState\",{\"-2cost\": {\"playerIndex\": 0,\"deckName\": \"village\",\"exists\": true}}]");
        DomClient.i().nodeReceive.receive(data);
    }

    public void showTokenVillage1() {
        JSONNode data = JSON.Parse("[\"updateState\",{\"-2cost\": {\"playerIndex\": 1,\"deckName\": \"village\",\"exists\": true}}]");
        DomClient.i().nodeReceive.receive(data);
    }

    public void showTokenTournament1()
    {
        JSONNode data = JSON.Parse("[\"updateState\",{\"+1coin\": {\"playerIndex\": 0,\"deckName\": \"tournament\",\"exists\": true}}]");
        DomClient.i().nodeReceive.receive(data);
    }

    public void showTokenTournament2()
    {
        JSONNode data = JSON.Parse("[\"updateState\",{\"+1card\": {\"playerIndex\": 0,\"deckName\": \"tournament\",\"exists\": true}}]");
        DomClient.i().nodeReceive.receive(data);
    }

    public void showTokenTournament3()
    {
        JSONNode data = JSON.Parse("[\"updateState\",{\"trashing\": {\"playerIndex\": 0,\"deckName\": \"tournament\",\"exists\": true}}]");
        DomClient.i().nodeReceive.receive(data);
    }

    public void showTokenTournament4()
    {
        JSONNode data = JSON.Parse("[\"updateState\",{\"+1buy\": {\"playerIndex\": 0,\"deckName\": \"tournament\",\"exists\": true}}]");
        DomClient.i().nodeReceive.receive(data);
    }

    public void showTokenTournament5()
    {
        JSONNode data = JSON.Parse("[\"updateState\",{\"+1action\": {\"playerIndex\": 0,\"deckName\": \"tournament\",\"exists\": true}}]");
        DomClient.i().nodeReceive.receive(data);
    }
    
    public void showTriggers()
    {
        // Footer buttons for the trigger panel.
        JSONArray buttons = JSON.Parse("[{\"id\":\"done\", \"name\":\"done\", \"image\":\"done\"}, {\"id\":\"resolve_all\", \"name\":\"resolve_all\",\"image\": \"resolve_all\"}]").AsArray;
        // Four trigger rows, each naming two cards, its buttons and a count as text. The two pairs
        // are identical; showTriggers2 sends only one pair.
        JSONArray buttons2 = JSON.Parse("[ {\"card\":\"page\", \"card2\":\"treasureHunter\", \"buttons\":[ {\"id\":\"page.exchange_do_all\", \"image\":\"exchange_do_all\"}, {\"id\":\"page.exchange_do_all\", \"image\":\"exchange_do_all\"} ], \"count\":\"2\"}, {\"card\":\"peasant\", \"card2\":\"soldier\", \"buttons\":[ {\"id\":\"peasant.exchange\", \"image\":\"exchange\"} ], \"count\":\"1\"} ,{\"card\":\"page\", \"card2\":\"treasureHunter\", \"buttons\":[ {\"id\":\"page.exchange_do_all\", \"image\":\"exchange_do_all\"}, {\"id\":\"page.exchange_do_all\", \"image\":\"exchange_do_all\"} ], \"count\":\"2\"}, {\"card\":\"peasant\", \"card2\":\"soldier\", \"buttons\":[ {\"id\":\"peasant.exchange\", \"image\":\"exchange\"} ], \"count\":\"1\"}]").AsArray;
        
        GamePlayHud.i().pTriggers.show("text",buttons, buttons2);
    }

    public void showTriggers2(){
        JSONArray buttons = JSON.Parse("[{\"id\":\"done\", \"name\":\"done\", \"image\":\"done\"}, {\"id\":\"resolve_all\", \"name\":\"resolve_all\",\"image\": \"resolve_all\"}]").AsArray;
        JSONArray buttons2 = JSON.Parse("[ {\"card\":\"page\", \"card2\":\"treasureHunter\", \"buttons\":[ {\"id\":\"page.exchange_do_all\", \"image\":\"exchange_do_all\"}, {\"id\":\"page.exchange_do_all\", \"image\":\"exchange_do_all\"} ], \"count\":\"2\"}, {\"card\":\"peasant\", \"card2\":\"soldier\", \"buttons\":[ {\"id\":\"peasant.exchange\", \"image\":\"exchange\"} ], \"count\":\"1\"} ]").AsArray;
        
        GamePlayHud.i().pTriggers.show("text",buttons, buttons2);
    }

    public void showNotification() {
        NotificationUI.ShowNotification("notif", "asdfasdf");
    }

    public void subscriptionNotice()
    {
        NotificationUI.showSubscriptionNotice();
    }

    public void showLoading() {
        NotificationUI.ShowLoadingIndicatorWithMessage("loading text");
    }

    public void hideLoading() {
        NotificationUI.HideLoadingIndicator(true);
    }

    public void showMobilePlatformsPopup() {
        NotificationUI.showMobilePlatformsPopup();
    }

    public void showNewUserWelcomePopup() {
        NotificationUI.showNewUserWelcomePopup();
    }

    public void showFacebookLogin() {
        NotificationUI.ShowFacebookLogin();
    }

    public void sendLogs() {
        // Builds a mailto link. The body holds the player name, every logString entry, then the
        // DomLog text.
        string recipient        = "debug.logs@mailhost.example";
        // EscapeURL form-encodes spaces as '+', which a mailto handler does not turn back into a
        // space, so each '+' is rewritten as %20. A literal plus sign is already encoded as %2B
        // and is not affected.
        string subject          = WWW.EscapeURL("Dominion: Logs").Replace("+", "%20");
        string body             = string.Empty;

        body += "User: " + DomUser.i().playerName;
        body += "\nMessages:";
        foreach (string msg in logString) {
            body += "\n" + msg;
        }
        body += "\nLogs:\n" + pDomLog;
        body                    = WWW.EscapeURL(body).Replace("+", "%20");

        DomUtils.openUrl("mailto:" + recipient + "?subject=" + subject + "&body=" + body);
    }

    public void showAdventures() {
        MainMenu.i().pStoreTop.pSetInfoCards.setInfo("Adventures");
    }

    public void decompress() {
        (conn as WebSocketConnector).OnMessageController(dataToSend);
    }

    public void resetPlayerPrefs() {
        // Removes every stored PlayerPrefs key, for all features, not only debug settings.
        PlayerPrefs.DeleteAll();
    }

    public void simulateBackButton() {
        ScreenWithBackButton.popStack();
    }

    public void testVerifyAppleReceipt() {
        DomClient.i().verifyAppleReceipt("favors10", "favors10", string.Empty, string.Empty);
    }

    public void testVP() {
        string test = "Alice - gains Colony";
        // Renames player slot 1 to match the name in the sample line, so parseLogLineForVPs can
        // tie the line to a player. This needs at least two entries in pPlayers.
        GamePlayHud.i().pPlayers[1].pName = "Alice";
        GamePlayHud.i().parseLogLineForVPs(test);
    }

    /// <summary>
    /// Appends one line, then keeps only the tail. At 10050 characters, Substring(50) keeps the
    /// last 10000, so the oldest text is cut, possibly mid-line.
    /// </summary>
    public void addDomLog(string str) {
        
        // String concatenation treats a null pDomLog as empty, so the first call needs no
        // initialisation.
        pDomLog += str + "\n";

        int maxLength = 10000;

        if (pDomLog.Length > maxLength) {
            pDomLog = pDomLog.Substring(pDomLog.Length - maxLength);
        }
    }

    public void testOrangeBall() {
        // Uses the most recent card in the play zone as the effect's source. If the zone is empty,
        // nothing is shown.
        Card c = GamePlayHud.i().pCardManager.pZones["play"].getLast();
        if (c != null) {
            // The four ball tests differ only in destination and type: deck/card here,
            // coinCount/coin, buyCount/buy and actionCount/action in the others.
            string jsonString = "{\"source\":{\"area\":{\"name\":\"play\"},\"card\":\"" + c.getName() + "\"},\"destination\":{\"area\":{\"name\":\"deck\",\"playerIndex\":0}},\"type\":\"card\"}";
            JSONNode vfxMessage = JSON.Parse(jsonString);
            ParticlesManager.i().createVFX(vfxMessage);
        }
    }

    public void testGoldBall() {
        Card c = GamePlayHud.i().pCardManager.pZones["play"].getLast();
        if (c != null) {
            string jsonString = "{\"source\":{\"area\":{\"name\":\"play\"},\"card\":\"" + c.getName() + "\"},\"destination\":{\"area\":{\"name\":\"coinCount\"}},\"type\":\"coin\"}";
            JSONNode vfxMessage = JSON.Parse(jsonString);
            ParticlesManager.i().createVFX(vfxMessage);
        }
    }

    public void testBlueBall() {
        Card c = GamePlayHud.i().pCardManager.pZones["play"].getLast();
        if (c != null) {
            string jsonString = "{\"source\":{\"area\":{\"name\":\"play\"},\"card\":\"" + c.getName() + "\"},\"destination\":{\"area\":{\"name\":\"buyCount\"}},\"type\":\"buy\"}";
            JSONNode vfxMessage = JSON.Parse(jsonString);
            ParticlesManager.i().createVFX(vfxMessage);
        }
    }

    public void testWhiteBall() {
        Card c = GamePlayHud.i().pCardManager.pZones["play"].getLast();
        if (c != null) {
            string jsonString = "{\"source\":{\"area\":{\"name\":\"play\"},\"card\":\"" + c.getName() + "\"},\"destination\":{\"area\":{\"name\":\"actionCount\"}},\"type\":\"action\"}";
            JSONNode vfxMessage = JSON.Parse(jsonString);
            ParticlesManager.i().createVFX(vfxMessage);
        }
    }

    public void testShowMoreArrows() {
        // Flips the arrow flag on each call.
        GamePlayHud.i().pShowMore.pShowArrows = !GamePlayHud.i().pShowMore.pShowArrows;
    }

    public void addTest (string buttonName, testfunc callfunc) {
        // Adds one button label and its delegate to buttonsTest.
        buttonsTest.Add(buttonName, callfunc);
    }

    public void mainMenu() {    
		// Does nothing when level 1 is already loaded. Otherwise it closes the debug panel and
		// drops the stored EventSystem reference without reactivating it, then loads level 1.
		if(Application.loadedLevel != 1){
			isDebug = false;
	        pEvents = null;
	        DomClient.i().pLoading.loadLevel(1, 1);
		}
    }

    public void loginiOS() {
        DomFacebook.i().loginFacebook();
    }

    public void test0() {    
        // test0 and test1 answer a pending multi-select with fixed button ids.
        uiSend.uiMultiSelectResponseButton("done");
    }

    public void test1() {    
        uiSend.uiMultiSelectResponseButton("playAll");
    }

    public void test2() {    
        // Sends only after setDraggable has captured a draggable from a received message.
        if (draggableData != string.Empty) {
            uiSend.uiMultiSelectResponseDraggable(draggableData);
        }
    }

    public void test3() {
        if (draggableData != string.Empty) {
            // Reads the card and destination area name from the single-destination shape that
            // setDraggable writes, and answers with them as a card choice.
            JSONNode node = JSON.Parse(draggableData);
            string cardName = node["card"].Value;
            string destName = node["destination"]["area"]["name"].Value;
            uiSend.uiMultiSelectResponseCard(cardName, destName);
        }
    }

    public void test4() {    
        // Needs a scene object named "JavascriptLogin" that carries a JavascriptLogin component.
        JavascriptLogin jsLogin = GameObject.Find("JavascriptLogin").GetComponent<JavascriptLogin>();
        jsLogin.updatePlayer(string.Empty);
    }

    public void javascriptLogin() {
        
        // Writes a comma-led list of key-value pairs with placeholder values, not a complete JSON
        // object, into the data field. This overwrites whatever the field held.
        dataToSend = ", \"authAgent\":\"twitter\", \"token\"" + ":\"[tokenHere]\", \"tokenSecret\":\"tokenSecretHere\", \"screenName\":\"screennameHere\""; 
        JavascriptLogin jsLogin = GameObject.Find("JavascriptLogin").GetComponent<JavascriptLogin>();
        jsLogin.setAuthenticator(dataToSend);
    }

    public void reconnectController() {
        DomClient.i().conn.tryConnectionAgain(false);
    }

    public void test7() {
        string title = "1,500 Coins";

        // Requests a purchase by item title with no callback.
        DomClient.i().purchaseWithVirtualCurrency(title, null);
    }

    public void test8() {    
    }

    public void callbackGetPlayer(JSONNode aResult)
    {
    }

    void setDraggable(string msg) {
        
        JSONNode message = JSON.Parse(msg);
        
        // ToString on a string node keeps its JSON quotes, so they are trimmed before the command
        // is compared.
        string cmd = message[0].ToString().Trim(new char[]{'\"'});
        
        if (cmd == "uiMultiSelect") {
            
            JSONArray draggables = message.AsArray[1]["draggables"].AsArray;
            
            if (draggables.Count > 0) {
                
                string draggable    = draggables[0].ToString();
                
                // Working on a reparsed copy, the first entry of "destinations" is moved into a
                // single "destination" and the array is dropped. For example,
                // {"card":"x","destinations":[A,B]} becomes {"card":"x","destination":A}.
                JSONNode node       = JSON.Parse(draggable);
                node["destination"] = node["destinations"].AsArray[0];
                node.Remove(node["destinations"]);
                draggableData = node.ToString();

                return;
            }
        }

        // Any other command, or an empty draggables list, clears the stored draggable so test2 and
        // test3 do nothing.
        draggableData   = string.Empty;
    }

    private string getTimestamp() {
        // Local wall-clock time in the system's long time format, used in every log entry tag.
        return System.DateTime.Now.ToLongTimeString();
    }

    public void sendLog(string msg, string data) {
        // "CS" marks outgoing traffic. Wrapping msg and data as a two-element array lets Get Index
        // split the entry back into the two fields.
        logString.Add("CS(" + getTimestamp() + ")-> [\"" + msg + "\", " + data + "]");
        if (logString.Count > pMaxLog) {
            logString.RemoveAt(0);
        }
    }

    public void devLogEvent(string data) {
        // Entry format "DevLog(time): text", which the Get Index parsing also expects.
        logString.Add("DevLog(" + getTimestamp() + "): " + data);
        if (logString.Count > pMaxLog) {
            logString.RemoveAt(0);
        }
    }

    public void sendControllerLog(string data) {
        // Outgoing traffic as already-serialised text, registered on conn in Start.
        logString.Add("CS(" + getTimestamp() + ")-> " + data);
        if (logString.Count > pMaxLog) {
            logString.RemoveAt(0);
        }
    }

    public void send(string msg, string data) {
    }
    
    void OnGUI() {
        // Three exclusive modes: the message panel, the full-screen DomLog panel, or just the two
        // buttons that open them.
        if(isDebug == true) {
            GUI.color = new Color32(0, 0, 0, 255);
            // Opaque black backdrop of fixed size behind the message panel.
            GUI.Box(new Rect(0, 0, 1024, 768), "");
            GUI.color = Color.white;
            scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.Width(pWidth), GUILayout.Height(pHeight));
            // Always draws 100 rows. Rows past the end of the log are blank labels, and entries
            // above index 99 are not shown.
            for(int i=0; i<100; i++){
                string str = string.Empty;
                if(logString.Count > i){
                    str = "index " + i +": " + logString[i];
                }
                GUILayout.Label(str);
            }

            GUILayout.EndScrollView();

            // Closing the panel reactivates the EventSystem that was deactivated when it opened.
            if(GUI.Button(new Rect(pWidth - 175, 310, 80, 20), "Debug Off")){
                isDebug = false;
                if(pEvents != null){
                    pEvents.SetActive(true);
                }
            }

            int count = 0;
            foreach (var function in buttonsTest) {
                // Width grows by 60 pixels per started group of eight label characters. "Menu" (4
                // characters) gives 60, and "showTokenSwampHagPenalty" (24 characters) gives 180.
                // Buttons stack 25 pixels apart from the top of the screen.
                float multiplyBy = Mathf.Ceil(function.Key.Length/8.0f);
                if(GUI.Button(new Rect(pWidth + 5, count * 25, 60 * multiplyBy, 20), function.Key)){
                    function.Value();
                }
                ++count;
            }

            // Clears only the message list; the DomLog text is cleared from the other panel.
            if(GUI.Button(new Rect(pWidth - 90, 310, 80, 20), "Clear")){
                logString.Clear();
            }

            if(GUI.Button(new Rect(155, 310, 60, 20), "Send")){
                send(msgToSend, dataToSend);
            }

            if(GUI.Button(new Rect(270, 310, 80, 20), "Get Index")){
                int index;
                // A failed parse leaves index at 0, so text that is not a number selects the first
                // entry. An index outside the log selects nothing.
                int.TryParse(indexToGet, out index);
                if(index >= 0 && index < logString.Count){
                    // Each stored entry opens with a tag and a timestamp, as in "CS(12:00:00 PM)->
                    // [...]" or "DevLog(12:00:00 PM): ...", so the text after the first space past
                    // the closing parenthesis is parsed.
                    string entry = logString[index];
                    string payload = entry.Substring(entry.IndexOf(' ', entry.IndexOf(')')) + 1);
                    JSONNode data = JSON.Parse(payload);
                    // Array payloads, such as the ones sendLog writes, split into command and
                    // data. Anything else clears the message field and copies the whole payload
                    // into the data field.
                    if(data.AsArray != null){
                        msgToSend = data.AsArray[0].Value;
                        dataToSend = data.AsArray[1].ToString();
                    } else {
                        msgToSend = string.Empty;
                        dataToSend = data.ToString();
                    }
                }
            }

            // The fields are drawn each frame, and their returned text is written back, which is
            // how typed input persists between frames.
            indexToGet = GUI.TextField(new Rect(225, 310, 40, 20), indexToGet, 3);
            msgToSend = GUI.TextField(new Rect(10, 310, 140, 20), msgToSend, 25);
            dataToSend = GUI.TextArea(new Rect(10, 330, pWidth, 60), dataToSend, 10000);
        } else if (isDebugLog == true) {
            GUI.color = new Color32(0, 0, 0, 255);
            // The log panel covers the whole screen, sized from Screen at draw time.
            GUI.Box(new Rect(0, 0, Screen.width, Screen.height), "");
            GUI.color = Color.white;
            scrollPositionLog = GUILayout.BeginScrollView(scrollPositionLog, GUILayout.Width(Screen.width - 30), GUILayout.Height(Screen.height - 50));
            GUILayout.Label(pDomLog);
            GUILayout.EndScrollView();
            
            GUIStyle style = GUI.skin.GetStyle("label");
            // Changes the skin's shared label style, not a copy, so labels drawn on later frames
            // use the larger font.
            style.fontSize = 20;
            if(GUI.Button(new Rect(10, Screen.height - 30, 80, 20), "Log Off")){
                if(pEvents != null){
                    pEvents.SetActive(true);
                }
                isDebugLog = false;
            }

            if(GUI.Button(new Rect(100, Screen.height - 30, 80, 20), "Clear")){
                // Empties the DomLog text only; logString is left alone.
                pDomLog = string.Empty;
            }
        } else {
            if(GUI.Button(new Rect(10, 10, 100, 20), "Debug On")){
                // Deactivates the EventSystem, if one is found, so the scene UI stops taking input
                // while the overlay is shown.
                pEvents = GameObject.Find("EventSystem");
                if(pEvents  != null){
                    pEvents.SetActive(false);
                }
                isDebug = true;
            }

            if(GUI.Button(new Rect(150, 10, 100, 20), "Log On")){
                pEvents = GameObject.Find("EventSystem");
                if(pEvents != null){
                    pEvents.SetActive(false);
                }
                isDebugLog = true;
            }
        }
    }

    public void receive(string msg) {
        // Incoming traffic, tagged "SC". This path also refreshes draggableData, whereas
        // receiveController does not.
        logString.Add("SC(" + getTimestamp() + ")-> " + msg);
        setDraggable(msg);
        if (logString.Count > pMaxLog) {
            logString.RemoveAt(0);
        }
    }

    /// <summary>
    /// Registered on conn in Start. It serialises the parsed message back to text before logging
    /// it.
    /// </summary>
    public void receiveController(JSONNode data) {
        string msg = data.ToString();
        logString.Add("SC(" + getTimestamp() + ")-> " + msg);
        if (logString.Count > pMaxLog) {
            logString.RemoveAt(0);
        }
    }
}
