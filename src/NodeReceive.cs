/*
 * Turns JSON messages from the WebSocket connection into game and menu UI actions. Array messages
 * of the form [type, payload] are queued by receive and drained one at a time by the processList
 * coroutine, which Update starts and which dispatches each message through processReceive. Other
 * messages go straight to processNonStandardMessages. Handlers set pPause or pPrePauseWasNeeded,
 * and the coroutine waits that many seconds before the next message so animations can finish.
 * gameSetup stores pGameSetupData, which holds the queue until doneLoadScene, loadCards,
 * callbackLoadCards and setupGame have run and cleared it. Server player indices pass through
 * getPossesionPlayer and then getSwapPlayer to become screen seats where the local player is seat
 * 0. uiMultiSelect fills cardsMoves and pClickables, which the getters below later read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using Random = UnityEngine.Random;

public class NodeReceive : MonoBehaviour
{
    /// <summary>
    /// Taken from DomClient in Start. It is also used in chat to filter out system messages.
    /// </summary>
    private WebSocketConnector conn;

    // ui controller
    public UIReceive ui;

    /// <summary>
    /// Pile names in the order given by the pileInfos of the last game setup. The list is rebuilt
    /// on each call to setPilesNames.
    /// </summary>
    public List<string> pPilesNames;

    // contains game resources, set when gameSetup message read!
    private JSONNode pGameSetupData;

    /// <summary>
    /// Seconds to wait before re-running the current message. moveCards sets it when it defers a
    /// batch. processList waits, resets it to 0 and runs the same message again.
    /// </summary>
    private float pPrePauseWasNeeded = 0;

    /// <summary>
    /// Seconds processList waits after the current message. moveCards raises it to the longest
    /// flight time, while pauseUI and the overpay branch of updateState overwrite it. Update does
    /// not start a new drain while it is non-zero.
    /// </summary>
    private float pPause = 0;

    // queue of messages to proccess
    private List<JSONNode> listMsg = new();

    // enables or disables next message proccess
    private bool pEnableProccess = false;

    // used to pause up ui to do nothing
    public bool pTrashPause;

    // look for play state
    public bool pPossessionPlay = false;

    // the state of possession
    public bool pPossession = false;

    // possessee player index
    public int pPossesseePlayerIndex;

    // possessor player index
    public int pPossessorPlayerIndex;

    // player index
    private int pPlayerIndex;

    // is my turn
    public bool myTurn;

    // determines if an opponent just revealed a card, so we can pause for it
    public bool pPreviouslyRevealing;

    // expand ruins
    public bool pExpandRuins;

    // expand knights
    public bool pExpandKnights;

    // expand prizes
    public bool pExpandPrizes;

    // expand page upgrades
    public bool pExpandPageUpgrades;

    // expand peasant upgrades
    public bool pExpandPeasantUpgrades;

    // determines the mode we need to destroy full screen before Adyen pops up
    public bool pIsFullScreenStoreDucats;

    // detects if highlight are orange because click clickables
    public bool pTargetsOrange;

    /// <summary>
    /// Set by uiMultiSelect when aiInfo carries the watchtower.chooseDestination code. While it is
    /// set, getCardDestination prefers the trash destination when seat 0 is not taking its turn.
    /// </summary>
    private bool pAIWatchtower;

    /// <summary>
    /// Maps a card name to a map from destination key to a JSON copy of its draggable entry that
    /// holds a single "destination". A key is the area name, with ".seat" appended when the area
    /// has a player index, for example "discard.0".
    /// </summary>
    private Dictionary<string, Dictionary<string, string>> cardsMoves = new();
    /// <summary>
    /// Maps a supply deck name to the JSON text of its clickable target. Only "buy" clickables that
    /// target the supply are recorded.
    /// </summary>
    private Dictionary<string, string> pClickables = new();
    /// <summary>
    /// Fallback highlight used by setCardHighlight when the first destination is not discard, trash
    /// or a reveal area. Empty means no override.
    /// </summary>
    public string pHighlightState = string.Empty;

    // estate graphic cost things
    public Dictionary<string, string> pEstateSetCardCostsGraphic = new();

    /// <summary>
    /// conn must be set before the callback is registered, and ui must exist before pEnableProccess
    /// turns true. Otherwise Update could start processList and dispatch messages to a missing UI
    /// controller.
    /// </summary>
    private void Start() {
        conn = DomClient.i().conn;
        conn.addReceiveController(receive);
        ui = gameObject.AddComponent<UIReceive>();
        pEnableProccess = true;
    }

    private void Update() {
        // Starts a drain only when no game setup is pending, no pause is running, no drain is
        // active and the trash pause is off. Because of this, a message that sets pPause is
        // followed by an idle gap before the next run begins.
        if (pGameSetupData == null && pPause == 0 && pEnableProccess && !pTrashPause) {
            StartCoroutine(processList());
        }
    }

    public IEnumerator processList() {
        // Cleared first so Update cannot start another coroutine while this one yields.
        pEnableProccess = false;
        // Takes the current batch and installs a new empty queue, so receive can keep appending
        // while this batch plays out.
        var messages = listMsg;
        listMsg = new List<JSONNode>();

        var i = 0;
        while (i < messages.Count) {
            processReceive(messages[i]);
            // A non-zero value means moveCards deferred the batch without moving cards. After the
            // wait, the same message is run again, and this time pPreviouslyRevealing is false, so
            // the moves happen.
            if (pPrePauseWasNeeded > 0) {
                yield return new WaitForSeconds(pPrePauseWasNeeded);
                pPrePauseWasNeeded = 0;
                processReceive(messages[i]);
            }

            if (pPause > 0) // something is flying into a pile
            {
                yield return new WaitForSeconds(pPause);
                // Reset so the next message starts with no pending pause. Update also needs 0 to
                // start a later drain.
                pPause = 0;
            }

            while (pTrashPause) yield return new WaitForFixedUpdate();

            while (pGameSetupData != null) yield return new WaitForFixedUpdate();
            // The two waits above block the rest of the batch while the trash pause is on, and
            // while a gameSetup message is still loading its scene. The second wait ends only when
            // callbackLoadCards clears pGameSetupData.
            i++;
        }

        // Lets Update start the next run for any messages queued meanwhile.
        pEnableProccess = true;
    }

    // received on every invalidate()
    public virtual void receive(JSONNode msg) {
        // Only array messages go through the paced queue. Lobby, account and other object messages
        // are handled at once, with no pause.
        var array = msg.AsArray;
        if (array != null)
            listMsg.Add(msg);
        else
            processNonStandardMessages(msg);
    }

    // called by gamemanager when cards are loaded!
    public void doneLoadScene() {
        // Does nothing unless a gameSetup message is waiting. The log and chat are cleared before
        // the new game's cards are loaded.
        if (pGameSetupData != null) {
            ui.logClear();
            GamePlayHud.i().pChat.clearText();
            loadCards();
        }
    }

    // once cards are loaded, we can do this
    private void setPilesNames(JSONArray piles, GameManager game) {
        // Records pile names in order. The black market pile also hands its card list to the
        // GameManager.
        pPilesNames = new List<string>();
        foreach (JSONNode jsonPile in piles.Childs) {
            pPilesNames.Add(jsonPile["name"].Value);
            if (jsonPile["name"].Value == "blackMarketDeck")
                game.setBlackMarketDeck(getBlackMarketDeck(jsonPile["cardNames"].AsArray));
        }
    }

    private List<string> getBlackMarketDeck(JSONArray cards) {
        var list = new List<string>();
        foreach (JSONNode card in cards.Childs) list.Add(card.Value);
        return list;
    }

    /// <summary>
    /// Finds the scene's GameManager, sets up piles from pileInfos, then asks it to load the named
    /// cards. callbackLoadCards continues the setup once loading is done.
    /// </summary>
    public void loadCards() {
        var game = FindObjectOfType(typeof(GameManager)) as GameManager;
        setPilesNames(pGameSetupData["pileInfos"].AsArray, game);
        var cards = pGameSetupData["cards"].AsArray;
        var cardsList = new List<string>();
        foreach (JSONNode card in cards.Childs) cardsList.Add(card.Value);
        game.loadCards(cardsList, callbackLoadCards);
    }

    /// <summary>
    /// setupGame must run before pGameSetupData is cleared, because clearing it releases the
    /// waiting processList loop and lets Update dispatch later game messages against a fully set-up
    /// HUD.
    /// </summary>
    public void callbackLoadCards() {
        setupGame(pGameSetupData);
        pGameSetupData = null;
    }

    // received on every invalidate()
    public virtual void processReceive(JSONNode vJSONMsg) {
        // Element 0 is the message type and element 1 is its payload. Types not listed in the
        // switch are ignored.
        var array = vJSONMsg.AsArray;
        if (array != null) {
            var messageType = array[0].Value;
            var msg = array[1];

            switch (messageType) {
                case "gameSetup":
                    gameSetup(msg);
                    break;
                case "uiMultiSelect":
                    uiMultiSelect(msg);
                    break;
                case "moveCards":
                    moveCards(msg);
                    break;
                case "putCards":
                    putCards(msg);
                    break;
                case "takeCards":
                    takeCards(msg);
                    break;
                case "updateState":
                    updateState(msg);
                    break;
                case "setCardCosts":
                    setCardCosts(msg);
                    break;
                case "doSetContainerStates":
                    doSetContainerStates(msg);
                    break;
                case "setPlayerAvatarStates":
                    setPlayerAvatarStates(msg);
                    break;
                case "pauseUI":
                    pauseUI(msg);
                    break;
                case "showStatusMessage":
                    showStatusMessage(msg);
                    break;
                case "doParticleEffectAnimations":
                    doParticleEffectAnimations(msg);
                    break;
                case "addLog":
                    addLog(msg);
                    break;
                case "gameEvent":
                    gameEvent(msg);
                    break;
                case "gameEvent2":
                    gameEvent2(msg);
                    break;
                case "addChat":
                    addChat(msg);
                    break;
                case "gameOver":
                    gameOver(msg);
                    break;
            }
        }
        else {
            // this could be a lobby message, connection count message, WSConnector error message,
            // HTTPGetApp message, app disconnected message, etc
            processNonStandardMessages(vJSONMsg);
        }
    }

    /// <summary>
    /// MessageManager gets the first chance at every message. The switch runs only when it returns
    /// false, and unknown message names are dropped.
    /// </summary>
    public void processNonStandardMessages(JSONNode data) {
        string message = data["message"];

        if (!MessageManager.handleMessage(message, data))
            switch (message) {
                case "pollGameMessagesResult":
                    DomClient.i().pollGameMessagesResult(data);
                    break;
                case "chat":
                    chat(data);
                    break;
                case "getStartupMessageResult":
                    StartupMessageManager.getStartupMessageResult(data);
                    break;
                case "logoutResult":
                    logoutResult(data);
                    break;
                case "gameServerDisconnected":
                    NotificationUI.ShowQuitServerIndicator();
                    break;
                case "purchaseResult":
                    purchaseResult(data);
                    break;
                case "updateProfileResult":
                    updateProfileResult(data);
                    break;
                case "forgotPasswordResult":
                    forgotPasswordResult(data);
                    break;
                case "getOwnedExpansionsResult":
                    getOwnedExpansionsResult(data);
                    break;
                case "getOwnedExpansionsAndCardsResult":
                    getOwnedExpansionsAndCardsResult(data);
                    break;
                case "standalonePurchaseResult":
                    standalonePurchaseResult(data);
                    // The purchase flag is cleared after the result is handled, both here and on
                    // cancel.
                    DomClient.i().pIsPurchase = false;
                    break;
                case "cancelStandalonePayment":
                    // Restores the full-screen state saved in pIsFullScreenStoreDucats before the
                    // payment window was shown.
                    Screen.fullScreen = pIsFullScreenStoreDucats;
                    DomClient.i().pIsPurchase = false;
                    break;
                case "playCampaignResult":
                    playCampaignResult(data);
                    break;
                case "getLevelDataResult":
                    getLevelDataResult(data);
                    break;
                case "challengeResult":
                    // Both an answer to our challenge and a challenge from someone else end the
                    // wait for a reply.
                    ChallengePlayers.waitingForChallengeReply = false;
                    ChallengeManager.challengeResult(data);
                    break;
                case "incomingChallenge":
                    ChallengePlayers.waitingForChallengeReply = false;
                    ChallengeManager.incomingChallenge(data);
                    break;
                case "challengeAccepted":
                    ChallengeManager.challengeAccepted(data);
                    break;
                case "challengeCancelled":
                    ChallengeManager.challengeCancelled(data);
                    break;
                case "checkCardsOwnershipResult":
                    checkCardsOwnershipResult(data);
                    break;
                case "gameFinishedSetup":
                    gameFinishedSetup(data);
                    break;
                case "subscribeToSeekInfoResult":
                    subscribeToSeekInfoResult(data);
                    break;
            }
    }

    /// <summary>
    /// Routes by context. System text goes to the in-game chat in yellow. Game conversation is
    /// coloured by the sender's player index. Global chat goes to the main menu, where it shows
    /// only if a MainMenu is present.
    /// </summary>
    private void chat(JSONNode data) {
        var context = data["context"].Value;
        if (context == "system"
        ) {
            var ghud = GamePlayHud.i();
            // System text is shown only when the HUD and its chat exist, and conn.isSystemMessage
            // does not claim the message.
            if (ghud != null && ghud.pChat != null && !conn.isSystemMessage(data))
            {
                var message = data["text"].Value;
                var messagePlain = "<color=#ffff00ff>System" + ": " + message + "</color>";
                ghud.pChat.addText(null, messagePlain, true, "System", null);
            }
        }
        else {
            var from = data["from"].Value;
            var avatarIdJson = data["avatarId"];
            var avatarId = avatarIdJson != null ? avatarIdJson.Value : null;
            if (context == "gameConversation"
            ) {
                var ghud = GamePlayHud.i();
                if (ghud != null)
                {
                    var color = GamePlayUtils.getColor(ghud.getPlayerIndex(from), false);
                    ghud.pChat.addText("<color=" + color + ">" + from + ": </color>",
                        "<color=white>" + data["text"].Value + "</color>", false, from, avatarId);
                }
            }
            else if (context == "globalChat"
            ) {
                var menu = FindObjectOfType(typeof(MainMenu)) as MainMenu;
                if (menu != null) {
                    // The local player's own lines are shown in red and everyone else's in cyan.
                    var colorName = from == DomUser.i().playerName ? "red" : "cyan";
                    var message = data["text"].Value;

                    // Padding the angle brackets with spaces turns user text such as <b> into " <
                    // b > ", so the chat's rich text no longer reads it as a tag.
                    message = message.Replace("<", " < ");
                    message = message.Replace(">", " > ");

                    menu.addTextChat("<color=" + colorName + ">" + from + ": </color>",
                        "<color=white>" + message + "</color>", from, avatarId);
                }
            }
        }
    }

    /// <summary>
    /// The header is reset to empty and the loading indicator hidden even when no main menu is
    /// open.
    /// </summary>
    private void logoutResult(JSONNode data) {
        var menu = MainMenu.i();
        if (menu != null)
            menu.signOutDone();
        DomClient.i().setHeader(string.Empty);
        NotificationUI.HideLoadingIndicator(true);
    }

    /// <summary>
    /// Reports the purchase, sends a pingResult to the controller, then copies the result into a
    /// string dictionary with numbers converted by string concatenation. "Favor" purchases go to
    /// the campaign pre-screen and every other product goes to the store confirmation dialog.
    /// </summary>
    private void purchaseResult(JSONNode data) {
        DomClient.i().sendInGamePurchaseEvent(data["product"].Value, data["ducatsRemaining"].AsInt,
            data["ducatsCost"].AsInt);
        DomClient.i().conn.sendController("{\"message\":\"pingResult\"}", false);

        var result = new Dictionary<string, string>();
        result.Add("result", data["result"].Value);
        result.Add("product", data["product"].Value);
        result.Add("ducatsPaid", string.Empty + data["ducatsPaid"].AsInt);
        result.Add("ducatsRemaining", string.Empty + data["ducatsRemaining"].AsInt);
        result.Add("ducatsCost", string.Empty + data["ducatsCost"].AsInt);
        result.Add("ducatsToBuy", string.Empty + data["ducatsToBuy"].AsInt);
        result.Add("penniesNeeded", string.Empty + data["penniesNeeded"].AsInt);

        if (result["product"] == "Favor")
        {
            var campaignPreScreen = FindObjectOfType<CampaignPreScreen>();
            if (campaignPreScreen != null) campaignPreScreen.onPurchaseResult(result);
        }
        else
        {
            var top = FindObjectOfType(typeof(StoreTopMenu)) as StoreTopMenu;
            if (top != null) top.pConfirm.purchaseResult(result);
        }
    }

    /// <summary>
    /// A null argument means success. Otherwise the server's result text is passed on as the error.
    /// </summary>
    private void updateProfileResult(JSONNode data) {
        var menu = MainMenu.i();
        if (menu != null) {
            if (data["result"].Value == "OK")
                menu.updateProfileDone(null);
            else
                menu.updateProfileDone(data["result"].Value);
        }
    }

    /// <summary>
    /// Same convention as updateProfileResult: null for "OK", otherwise the result text.
    /// </summary>
    private void forgotPasswordResult(JSONNode data) {
        var menu = MainMenu.i();
        if (menu != null) {
            if (data["result"].Value == "OK")
                menu.forgotPasswordDone(null);
            else
                menu.forgotPasswordDone(data["result"].Value);
        }
    }

    /// <summary>
    /// The second argument is true when the result is anything other than "OK".
    /// </summary>
    private void getOwnedExpansionsResult(JSONNode data) {
        var menu = MainMenu.i();
        if (menu != null) {
            if (data["result"].Value == "OK")
                menu.getOwnedExpansionsResult(data, false);
            else
                menu.getOwnedExpansionsResult(data, true);
        }
    }

    private void getOwnedExpansionsAndCardsResult(JSONNode data) {
        var menu = MainMenu.i();
        if (menu != null) menu.pPlayView.pChallengePlayers.kingdomManager.getOwnedExpansionsAndCardsResult(data);
    }

    /// <summary>
    /// Ducats are updated only on "OK". An active campaign pre-screen is notified first. Otherwise
    /// an open buy-ducats panel is closed. The full-screen state is restored whatever the result.
    /// </summary>
    private void standalonePurchaseResult(JSONNode data) {
        if (data["result"].Value == "OK")
        {
        DomUser.i().setDucats(data["ducats"].AsInt);
        var campaignPreScreen = FindObjectOfType<CampaignPreScreen>();
        if (campaignPreScreen != null && campaignPreScreen.gameObject.activeSelf)
            campaignPreScreen.onStandalonePurchaseResult();
        else
        {
                var menu = MainMenu.i();
                if (menu != null && menu.pStoreTop.pBuyDucats.gameObject.activeSelf)
                    menu.pStoreTop.pBuyDucats.clickBack();
            }
        }
        Screen.fullScreen = pIsFullScreenStoreDucats;
    }

    private void playCampaignResult(JSONNode data) {
        var camMap = FindObjectOfType<CampaignMap>();
        if (camMap != null) camMap.playCampaignResult(data);
    }

    private void getLevelDataResult(JSONNode data) {
        var camMap = FindObjectOfType<CampaignMap>();
        // The flag passed is true when the level data request did not return "OK".
        if (camMap != null) camMap.getLevelDataResult(data, data["result"].Value != "OK");
    }

    private void checkCardsOwnershipResult(JSONNode data) {
        var ghud = GamePlayHud.i();
        if (ghud != null) ghud.pGameOver.onCheckCardsOwnerShipResult(data);
    }

    /// <summary>
    /// Resets the game message sequence number to -1. setupGame raises a negative value to 0 at the
    /// start of the next game.
    /// </summary>
    private void gameFinishedSetup(JSONNode data) {
        var ghud = GamePlayHud.i();
        if (ghud != null) ghud.gameFinishedSetup(data["rematchAvailable"].AsBool, data["saveKingdomAvailable"].AsBool);
        WebSocketConnector.lastGameMessageSequenceNumber = -1;
    }

    private void subscribeToSeekInfoResult(JSONNode data) {
        var menu = MainMenu.i();
        if (menu != null) {
            var playersOnline = data["playersOnline"].AsInt;
            var gamesInProgress = data["gamesInProgress"].AsInt;
            var activeSeeks = data["activeSeeks"].AsInt;
            menu.pPlayView.pSeekGame.updateSeekInfo(playersOnline, gamesInProgress, activeSeeks);
        }
    }

    /// <summary>
    /// Undoes everything uiMultiSelect set up: buttons, teacher buttons, highlight state, drag
    /// moves, clickables and call cards. It then recomputes which reveal areas stay visible and
    /// collapses any expanded supply groups.
    /// </summary>
    public void clearCardsMoves() {
        pTargetsOrange = false;

        setButtons(new Dictionary<string, DataButton>());
        GamePlayHud.i().pButtonsTeacher.setButtons(new Dictionary<string, DataButton>());
        pHighlightState = string.Empty;
        cardsMoves.Clear();
        pClickables.Clear();

        var gHud = GamePlayHud.i();
        gHud.pCallCard.show(new List<string>());
        gHud.pCardManager.pZones["globalReveal"].gameObject.SetActive(true);
        // The second global reveal area is hidden once it is empty.
        if (gHud.pCardManager.pZones["globalRevealTwo"].pCards.Count < 1) gHud.setViewGlobalRevealTwo(false);

        // The global reveal stays visible if either it or the local player's own reveal area (seat
        // 0) still holds cards.
        if (gHud.pCardManager.pZones["globalReveal"].pCards.Count < 1
            && GamePlayHud.i().pCardManager.pZones["reveal.0"].pCards.Count < 1)
            gHud.setViewGlobalReveal(false);
        else
            gHud.setViewGlobalReveal(true);
        if (gHud.pCardManager.pZones["globalRevealBlackMarket"].pCards.Count < 1)
            gHud.setViewGlobalRevealBlackMarket(false);
        else
            gHud.setViewGlobalRevealBlackMarket(true);

        // Starts at seat 1 because seat 0's reveal area is covered by the global reveal check
        // above.
        for (int i = 1, e = gHud.pNumPlayers; i < e; i++)
            if (gHud.pCardManager.pZones["reveal." + i].pCards.Count < 1)
                gHud.pPlayers[i].viewReveal(false);

        // Each expandable group is found through the supply zone of its first card, then set back
        // to normal size.
        if (pExpandRuins)
            gHud.pCardManager.pZones[gHud.pCardManager.getCardZone("supply", CardZone.cardsRuins[0])].pCardSupply
                .setExpandNormal();
        if (pExpandKnights)
            gHud.pCardManager.pZones[gHud.pCardManager.getCardZone("supply", CardZone.cardsKnights[0])].pCardSupply
                .setExpandNormal();
        if (pExpandPrizes)
            gHud.pCardManager.pZones[gHud.pCardManager.getCardZone("supply", CardZone.cardsPrizes[0])].pCardSupply
                .setExpandNormal();
        if (pExpandPeasantUpgrades)
            gHud.pCardManager.pZones[gHud.pCardManager.getCardZone("supply", CardZone.cardsPeasantUpgrades[0])]
                .pCardSupply.setExpandNormal();
        if (pExpandPageUpgrades)
            gHud.pCardManager.pZones[gHud.pCardManager.getCardZone("supply", CardZone.cardsPageUpgrades[0])].pCardSupply
                .setExpandNormal();
    }

    /// <summary>
    /// Returns the stored target JSON, or an empty string when that supply pile cannot be clicked.
    /// </summary>
    public string getClickables(string supply) {
        if (pClickables.ContainsKey(supply)) return pClickables[supply];
        return string.Empty;
    }

    /// <summary>
    /// Returns null, not an empty map, for a card with no drag moves.
    /// </summary>
    public Dictionary<string, string> getCardDestinations(string name) {
        if (cardsMoves.ContainsKey(name)) return cardsMoves[name];
        return null;
    }

    /// <summary>
    /// Returns the move JSON for one destination of the card. In the watchtower case, trash is
    /// chosen on an opponent's turn. Otherwise keys are sorted and the first wins, so keys "trash",
    /// "discard.0" and "hand.0" give "discard.0". A card with no moves returns an empty string.
    /// </summary>
    public string getCardDestination(string name) {
        if (cardsMoves.ContainsKey(name)) {
            var dest = cardsMoves[name];
            if (pAIWatchtower && !GamePlayHud.i().pPlayers[0].isTurn() && dest.ContainsKey("trash"))
                return dest["trash"];

            var zones = new List<string>();
            foreach (var entry in dest)
                zones.Add(entry.Key);

            zones.Sort();

            if (zones.Count > 0)
                return cardsMoves[name][zones[0]];
        }

        return string.Empty;
    }

    // card is draggable and destination is a deck wait for all info
    public bool isDestinationDeck(string name) {
        // Goes through DomClient's nodeReceive rather than this instance. It parses the chosen
        // move JSON and checks whether its destination area name contains "deck".
        var dest = DomClient.i().nodeReceive.getCardDestination(name);
        if (dest != string.Empty) {
            var json = JSON.Parse(dest);
            return json["destination"]["area"]["name"].Value.Contains("deck");
        }

        return false;
    }

    /// <summary>
    /// Exact lookup by destination key, with an empty string when either the card or the key is
    /// absent.
    /// </summary>
    public string getCardMove(string name, string destination) {
        if (cardsMoves.ContainsKey(name)) {
            var dest = cardsMoves[name];
            if (dest.ContainsKey(destination)) return dest[destination];
        }

        return string.Empty;
    }

    /// <summary>
    /// Passes every choosable card value, even an empty list, to the show-more panel with an empty
    /// second argument.
    /// </summary>
    private void setChoosableCards(JSONArray choosableCards) {
        var cards = choosableCards.Childs.GetEnumerator();

        var cardsList = new List<string>();
        while (cards.MoveNext()) {
            var card = cards.Current;
            cardsList.Add(card.Value);
        }

        GamePlayHud.i().pShowMore.show(cardsList, string.Empty);
    }

    private void setDraggables(JSONArray draggables) {
        // Old moves are cleared before the early return. An empty draggables array leaves no
        // moves, but it also skips the supply markers and reveal-area updates below.
        cardsMoves.Clear();
        if (draggables.Count <= 0) return;

        var dragables = draggables.Childs.GetEnumerator();
        var supplies = new List<string>();

        var highLightSupplies = false;
        var highLightSuppliesBlackMarket = false;
        while (dragables.MoveNext()) {
            var jsonDragable = dragables.Current;
            var rawDragableData = jsonDragable.ToString();
            // Round-tripping through text gives a copy that can be changed without touching the
            // message node.
            var dragable = JSON.Parse(rawDragableData);
            var cardName = dragable["card"].Value;
            var source = dragable["source"]["area"]["name"].Value;
            var sourceDestination = source;

            // Builds the zone key for the source, for example "hand.0", using the same seat
            // mapping as the destination keys.
            if (dragable["source"]["area"]["playerIndex"].Value != string.Empty)
                sourceDestination =
                    sourceDestination + "." + getSwapPlayer(
                        getPossesionPlayer(dragable["source"]["area"]["playerIndex"].AsInt));

            // Supply sources are collected for the plus markers instead of being highlighted one
            // card at a time.
            if (source == "supply") {
                var supplyName = dragable["source"]["area"]["supplyDeck"].Value;
                supplies.Add(supplyName);
            }

            if (source == "globalReveal") highLightSupplies = true;
            if (source == "globalRevealBlackMarket") highLightSuppliesBlackMarket = true;

            var destinations = dragable["destinations"].AsArray;
            var jsonDestination = destinations.Childs.GetEnumerator();
            var mapDestinations = new Dictionary<string, string>();
            var firstDestination = string.Empty;

            while (jsonDestination.MoveNext()) {
                var destination = jsonDestination.Current;
                // Parsed again for each destination, so each stored entry is a separate object
                // holding only its own destination.
                var destinationData = JSON.Parse(rawDragableData);
                var destinationName = destination["area"]["name"].Value;

                // very bad workaround but it works when first cards to move are in reveal area
                if (firstDestination == string.Empty) firstDestination = destinationName;

                if (destinationName == "globalReveal" || destinationName == "reveal")
                    highLightSupplies = true;
                if (destinationName == "globalRevealBlackMarket") highLightSuppliesBlackMarket = true;

                // Replaces the destinations list with the single destination. The stored JSON then
                // describes exactly one move, which isDestinationDeck reads as
                // destination.area.name.
                destinationData["destination"] = destination;
                destinationData.Remove(destinationData["destinations"]);

                // for bots, destination should be myplay index.
                if (destination["area"]["playerIndex"].Value != string.Empty)
                    destinationName = destinationName + "." + getSwapPlayer(
                        getPossesionPlayer(destination["area"]["playerIndex"].AsInt));

                mapDestinations.Add(destinationName, destinationData.ToString());
            }

            // The highlight colour follows the card's first destination, not the sorted one that
            // getCardDestination picks.
            if (source != "supply") setCardHighlight(cardName, sourceDestination, firstDestination);

            cardsMoves.Add(cardName, mapDestinations);
            if (source != "supply")
                GamePlayHud.i()
                    .pCardManager.pZones[sourceDestination].getCardFromName(cardName).setHighlightDestination();
        }

        ui.supplyPlus(supplies);

        // Any move from or to a reveal area forces the global reveal view on. Otherwise the card
        // manager decides from the area's contents.
        if (highLightSupplies)
            GamePlayHud.i().setViewGlobalReveal(highLightSupplies);
        else
            GamePlayHud.i().pCardManager.checkRevealArea();

        if (highLightSuppliesBlackMarket)
            GamePlayHud.i().setViewGlobalRevealBlackMarket(highLightSuppliesBlackMarket);
        else
            GamePlayHud.i().pCardManager.checkRevealAreaBlackMarket();
    }

    /// <summary>
    /// Maps the first destination to a colour: discard gives orange, trash gives red, and reveal or
    /// globalReveal gives blue. Any other destination uses pHighlightState, which may be empty.
    /// </summary>
    public void setCardHighlight(string cardName, string source, string destination) {
        var highLight = pHighlightState;
        if (destination == "discard")
            highLight = "highlightOrange";
        else if (destination == "trash")
            highLight = "highlightRed";
        else if (destination == "reveal" || destination == "globalReveal")
            highLight = "highlightBlue";

        GamePlayHud.i().pCardManager.pZones[source].getCardFromName(cardName).setHighlight(highLight);
    }

    /// <summary>
    /// Only "buy" clickables that target a supply pile are stored, keyed by supply deck name. Every
    /// other clickable type is ignored.
    /// </summary>
    private void setClickables(JSONArray clickables) {
        pClickables.Clear();
        if (clickables.Count <= 0) return;

        var it = clickables.Childs.GetEnumerator();
        var supplies = new List<string>();
        while (it.MoveNext()) {
            // we only have three types "none", "buy" and "select"

            var jsonClickable = it.Current;
            var rawClickableData = jsonClickable.ToString();
            var clickable = JSON.Parse(rawClickableData);
            var type = clickable["type"].Value;
            if (type == "buy") // disable none and select atm, maybe later
            {
                var targetArea = clickable["target"]["area"]["name"].Value;
                if (targetArea == "supply") {
                    var supplyName = clickable["target"]["area"]["supplyDeck"].Value;
                    supplies.Add(supplyName);
                    // A supply deck listed twice in one message would make Dictionary.Add throw.
                    pClickables.Add(supplyName, clickable["target"].ToString());
                }
            }
        }

        ui.supplyPlus(supplies);
    }

    // two types of buttons, call buttons, and normal buttons
    private Dictionary<string, DataButton> removeCallButtons(JSONArray buttons) {
        var treatedButtons = new Dictionary<string, DataButton>();
        var calls = new List<string>();
        var it = buttons.Childs.GetEnumerator();
        var i = 0;
        while (it.MoveNext()) {
            var button = it.Current;
            if (button["id"].Value.IndexOf("call_") == 0)
            {
            calls.Add(button["id"].Value.Replace("call_", string.Empty));
            }
            else {
                var dataButton = new DataButton();

                dataButton.pId = button["id"].Value;
                dataButton.pName = button["name"].Value;
                dataButton.pImage = button["image"].Value;
                dataButton.pText = button["text"].Value;

                treatedButtons.Add("button" + i, dataButton);
                i++;
            }
        }

        GamePlayHud.i().pCallCard.show(calls);
        return treatedButtons;
    }

    private void setButtons(Dictionary<string, DataButton> buttons) {
        ui.setButtons(buttons);
    }

    private void setButtonsCheck(Dictionary<string, DataButton> buttons,
        int numCheck) {
        ui.setButtonsCheck(buttons, numCheck);
    }

    /// <summary>
    /// Applies the stored game setup: preview cards, optional zoom cards, mats, sequence number,
    /// tutorial, player count, local index, VP counters, seats and avatars, bane card, and player
    /// counters.
    /// </summary>
    public void setupGame(JSONNode vJSONMsg) {
        var previewCards = new List<string>();
        foreach (JSONNode card in vJSONMsg["previewCards"].AsArray.Childs) previewCards.Add(card.Value);

        GamePlayHud.i().setPreviewCards(previewCards);

        if (DomConfig.getZoomCard())
        {
        var allCardsData = new List<string>();
        foreach (JSONNode card in vJSONMsg["cards"].AsArray.Childs) allCardsData.Add(card.Value);

        GamePlayHud.i().pZoomCardPhone.setCards(allCardsData);
        }

        var matNames = new List<string>();
        foreach (JSONNode card in vJSONMsg["matNames"].AsArray.Childs)
            matNames.Add(card.Value);

        GamePlayHud.i().pCardManager.createZonesMats(matNames);

        if (WebSocketConnector.lastGameMessageSequenceNumber < 0)
            WebSocketConnector.lastGameMessageSequenceNumber = 0;
        var tutorialLevel = vJSONMsg["tutorialLevel"].AsInt;
        // The message's tutorial level counts from 1 and createTutorial takes it from 0, so level
        // 1 becomes 0. A level of 0 means no tutorial.
        if (tutorialLevel > 0) GamePlayHud.i().createTutorial(tutorialLevel - 1);

        var jsonPlayersStartingDecks = vJSONMsg["startingDecks"].AsArray;
        var playersStartingDecks = jsonPlayersStartingDecks.Childs.GetEnumerator();
        var x = 0;
        var cardTypes = new Dictionary<string, int>();
        while (playersStartingDecks.MoveNext()) {
            var playerStartingDeck = playersStartingDecks.Current.AsArray;
            var singleStartingDeck = playerStartingDeck.Childs.GetEnumerator();
            while (singleStartingDeck.MoveNext()) {
                var card = singleStartingDeck.Current.Value;
                if (cardTypes.ContainsKey(card))
                    cardTypes[card]++;
                else
                    cardTypes[card] = 0;
            }

            x++;
        }

        var numPlayers = vJSONMsg["numPlayers"].AsInt;

        GamePlayHud.i().setNumPlayers(numPlayers);

        // This must come before the playerInfos loop, because getSwapPlayer reads pPlayerIndex to
        // place each player.
        pPlayerIndex = vJSONMsg["playerIndex"].AsInt; // should be first info to be loaded

        var useVPCounters = vJSONMsg["useVPCounters"].AsBool;

        GamePlayHud.i().setVPCountersEnabled(useVPCounters);

        var playerInfos = vJSONMsg["playerInfos"].AsArray.Childs.GetEnumerator();
        x = 0;
        while (playerInfos.MoveNext()) {
            var playerInfo = playerInfos.Current;

            // Server order is mapped to seats. With playerIndex 1, info 0 goes to seat 1 and info
            // 1 goes to seat 0, the local player.
            GamePlayHud.i().pPlayers[getSwapPlayer(x)].pName = playerInfo["name"].Value;
            var avatarId = "721dd33da8d02a7303f0e8ab756a3ad5eee66cbc";
            // The built-in avatar id is used whenever the player info has no avatarId.
            if (playerInfo["avatarId"].Value != string.Empty) avatarId = playerInfo["avatarId"].Value;
            var seat = getSwapPlayer(x);
            GamePlayHud.i().pPlayers[seat].setAvatarId(seat, avatarId, true);

            x++;
        }

        if (vJSONMsg["baneCard"].Value != string.Empty) {
            GamePlayHud.i().pCardManager.pBaneCard = vJSONMsg["baneCard"].Value;
            GameManager.setBaneCard(vJSONMsg["baneCard"].Value);
        }
        else {
            // Cleared explicitly so a bane card from an earlier game does not carry over.
            GamePlayHud.i().pCardManager.pBaneCard = string.Empty;
            GameManager.setBaneCard(string.Empty);
        }

        setPlayersCounters(vJSONMsg["counterNames"].AsArray);

        // This count includes journeyToken, which setPlayersCounters leaves out of the counter
        // list.
        GamePlayHud.i().pCallCard.pCounters = vJSONMsg["counterNames"].AsArray.Count;
    }

    /// <summary>
    /// journeyToken is not shown as a counter. It turns on the players' journey token display
    /// instead, and every other name becomes a counter.
    /// </summary>
    private void setPlayersCounters(JSONArray counters) {
        var it = counters.Childs.GetEnumerator();
        var counterNames = new List<string>();
        while (it.MoveNext()) {
            var counterName = it.Current.Value;
            if (counterName != "journeyToken")
                counterNames.Add(counterName);
            else
                GamePlayHud.i().setPlayersJourneyToken();
        }

        GamePlayHud.i().setPlayersCounters(counterNames);
    }

    /// <summary>
    /// Pending challenges are dropped and the setup data stored. Storing it also makes processList
    /// hold the rest of the queue until the scene has loaded and callbackLoadCards has run.
    /// </summary>
    private void gameSetup(JSONNode data) {
        ChallengeManager.removeAllChallenges();
        pGameSetupData = data;
        if (DomClient.i().pWaitGameSetup)
        {
        DomClient.i().pWaitGameSetup = false;
        NotificationUI.HideLoadingIndicator(true);
        }
        DomClient.i().pLoading.loadLevel(2, 0.7f);
    }

    /// <summary>
    /// Builds the prompt for a player choice: highlight and AI flags, stashes, triggers or buttons,
    /// clickable supply piles, drag moves, choosable cards, tutorial response, supply scroll and
    /// reveal cleanup.
    /// </summary>
    public void uiMultiSelect(JSONNode vJSONMsg) {
        pPreviouslyRevealing = false;
        pTargetsOrange = vJSONMsg["targets"].Value == "orange"
                         || vJSONMsg["highlightState"].Value == "orange";

        // A non-empty string form of aiInfo is used as the test for whether the field is present.
        pAIWatchtower = vJSONMsg["aiInfo"].ToString() != string.Empty
                        && vJSONMsg["aiInfo"]["code"].Value == "watchtower.chooseDestination";

        pHighlightState = string.Empty;
        if (vJSONMsg["highlightState"].Value != string.Empty)
            pHighlightState = vJSONMsg["highlightState"].Value;
        var numStashes = vJSONMsg["placeStashes"].AsInt;

        if (numStashes > 0) GamePlayHud.i().pStashes.show(numStashes);

        var triggers = vJSONMsg["triggers"].AsArray;
        if (triggers.Count > 0) {
            GamePlayHud.i().pTriggers.show(vJSONMsg["prompt"].Value, vJSONMsg["buttons"].AsArray,
                vJSONMsg["triggers"].AsArray);
        }
        else {
            // Button layout is chosen in order. Token images on button0 go to the teacher panel.
            // More than one button to check, or more than three buttons, uses the check layout: 4
            // buttons with numButtonsToCheck 0 take the check layout. Anything else uses plain
            // buttons.
            var buttonsTreated = removeCallButtons(vJSONMsg["buttons"].AsArray);

            var numButtonsToCheck = vJSONMsg["numButtonsToCheck"].AsInt;

            if (buttonsTreated.Count > 0 && buttonsTreated.ContainsKey("button0") &&
                isButtonsTeacher(buttonsTreated["button0"].pImage))
                GamePlayHud.i().pButtonsTeacher.setButtons(buttonsTreated);
            else if (numButtonsToCheck > 1 || buttonsTreated.Count > 3)
                setButtonsCheck(buttonsTreated, numButtonsToCheck);
            else
                setButtons(buttonsTreated);
        }

        // Clickables are set before draggables. Both pass their supply piles to ui.supplyPlus, and
        // setDraggables also rebuilds cardsMoves.
        setClickables(vJSONMsg["clickables"].AsArray);
        setDraggables(vJSONMsg["draggables"].AsArray);
        setChoosableCards(vJSONMsg["choosableCards"].AsArray);

        // Runs after setDraggables, so the local hand can reflect the card highlights just set.
        GamePlayHud.i().pCardManager.pZones["hand.0"].setHighlightDestination();

        if (vJSONMsg["requiredResponse"].ToString() != string.Empty)
            GamePlayHud.i().pTutorial.setRequiredResponse(vJSONMsg["requiredResponse"]);

        if (vJSONMsg["kingdomSupplyScrollPosition"].Value !=
            string.Empty) // this may cause problems because of the concept of expandable piles
        {
            // With expandable piles, prizes are shown and an expanded prize group is expanded
            // again. Otherwise the supply jumps to the given page.
            if (DomConfig.expandablePiles)
            {
            CardZone.showCardsPrizes();
            if (pExpandPrizes)
                GamePlayHud.i().pCardManager.pZones[
                    GamePlayHud.i().pCardManager.getCardZone("supply", CardZone.cardsPrizes[0])].pCardSupply
                    .setExpandPlus();
            }
            else
                GamePlayHud.i().pCardManager.setActiveSupplyPage(vJSONMsg["kingdomSupplyScrollPosition"].AsInt);
        }

        // After the squire.trashed or catacombs.trashed AI codes, the global reveal area is hidden
        // and deactivated.
        if (vJSONMsg["aiInfo"].ToString() != string.Empty
                && (vJSONMsg["aiInfo"]["code"].Value == "squire.trashed"
                    || vJSONMsg["aiInfo"]["code"].Value == "catacombs.trashed"))
        {
        GamePlayHud.i().setViewGlobalReveal(false);
            GamePlayHud.i().pCardManager.pZones["globalReveal"].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// True only for the four token images; these route the buttons to the teacher panel.
    /// </summary>
    public bool isButtonsTeacher(string img) {
        return (img == "plus_1_card_token"
                || img == "plus_1_action_token"
                || img == "plus_1_buy_token"
                || img == "plus_1_coin_token");
    }

    /// <summary>
    /// Makes two passes over the moves. The first sets pPause to the longest flight time and notes
    /// any use of a reveal area. The second hands each move to the UI. When this batch takes cards
    /// out of a reveal area right after a batch put cards into one, the moves are deferred for the
    /// reveal pause.
    /// </summary>
    public void moveCards(JSONNode vJSONMsg) {
        var moves = vJSONMsg["moves"].AsArray;
        var it = moves.Childs.GetEnumerator();
        var flyDuration = DomSetting.getFlyDuration();
        var reveal = false;
        var newReveal = false;

        // calculate total fly duration per moves
        while (it.MoveNext()) {
            var move = it.Current;
            var card = move["sourceCard"].Value;
            // Card ids carry a dot-separated suffix, and the part before the first dot is the card
            // name, for example "copper.12" gives "copper".
            var cardName = card.Split('.')[0];
            var source = move["source"]["area"]["name"].Value;
            var destination = move["destination"]["area"]["name"].Value;

            if (source == "globalReveal"
                    || source == "globalRevealTwo"
                    || source == "globalRevealBlackMarket"
                    || source == "reveal") reveal = true;

            if (destination == "globalReveal"
                    || destination == "globalRevealTwo"
                    || destination == "globalRevealBlackMarket"
                    || destination == "reveal") newReveal = true;

            var sourcePlayerIndex = -1;
            if (move["source"]["area"]["playerIndex"].Value != string.Empty) {
                sourcePlayerIndex =
                    getSwapPlayer(getPossesionPlayer(move["source"]["area"]["playerIndex"].AsInt));
                source = source + "." + sourcePlayerIndex;
            }

            var destinationPlayerIndex = -1;
            if (move["destination"]["area"]["playerIndex"].Value != string.Empty) {
                destinationPlayerIndex =
                    getSwapPlayer(getPossesionPlayer(move["destination"]["area"]["playerIndex"].AsInt));
                destination = destination + "." + destinationPlayerIndex;
            }

            // The flight multiplier is looked up with seat-suffixed zone names. A zoomed card
            // flies twice as long plus the gain pause: a 0.4 s flight becomes 0.8 s plus that
            // pause.
            var flyTime = flyDuration * DomSetting.getFlightTimeMultiplier(source, destination);

            if (Card.NeedsToBeZoomed(myTurn, cardName, source, destination))
                flyTime = flyTime * 2 + DomSetting.getPauseForGain();

            if (flyTime > pPause) pPause = flyTime;
        }

        // Returning here moves nothing. processList waits for pPrePauseWasNeeded and calls this
        // again, and since pPreviouslyRevealing is now false, the second call performs the moves.
        if (reveal && pPreviouslyRevealing) {
            pPrePauseWasNeeded = DomSetting.getPauseForReveal();
            pPreviouslyRevealing = false;
            return;
        }

        // Remembered so the next batch can tell whether it is taking cards out of a reveal area
        // that was just filled.
        pPreviouslyRevealing = newReveal;

        // move cards into destination zones
        it = moves.Childs.GetEnumerator();
        while (it.MoveNext()) {
            var move = it.Current;
            var card = move["sourceCard"].Value;
            var cardName = card.Split('.')[0];
            var source = move["source"]["area"]["name"].Value;
            var supplyFrom = string.Empty;
            if (source == "supply")
                supplyFrom = move["source"]["area"]["supplyDeck"].Value;

            var playerFrom = -1;
            if (move["source"]["area"]["playerIndex"].Value != string.Empty)
                playerFrom = getSwapPlayer(
                    getPossesionPlayer(move["source"]["area"]["playerIndex"].AsInt));

            var destination = move["destination"]["area"]["name"].Value;

            var supplyTo = string.Empty;
            if (destination == "supply")
                supplyTo = move["destination"]["area"]["supplyDeck"].Value;

            var playerTo = -1;
            if (move["destination"]["area"]["playerIndex"].Value != string.Empty)
                playerTo = getSwapPlayer(
                    getPossesionPlayer(move["destination"]["area"]["playerIndex"].AsInt));

            // Passed to ui.moveCard as the showBack argument.
            var showBack = move["destination"]["area"]["opponentsSeeBacks"].AsBool;
            ui.moveCard(cardName, card, source, playerFrom, destination, playerTo, supplyFrom, supplyTo, showBack);
        }
    }

    /// <summary>
    /// While pPossession is set, possessor and possessee indices swap and all others pass through.
    /// With possessee 1 and possessor 0, 1 maps to 0, 0 maps to 1 and 2 stays 2.
    /// </summary>
    public int getPossesionPlayer(int player) {
        var p = player;

        if (pPossession)
        {
            if (pPossesseePlayerIndex == player) p = pPossessorPlayerIndex;
        else if (pPossessorPlayerIndex == player) p = pPossesseePlayerIndex;
        }

        return p;
    }

    /// <summary>
    /// Swaps the local seat with seat 0 so the local player is always drawn as player 0. With
    /// pPlayerIndex 2, seat 2 becomes 0 and seat 0 becomes 2, and seat 1 stays 1.
    /// </summary>
    public int getSwapPlayer(int player) {
        var p = player;
        if (pPlayerIndex != 0) {
            if (p == pPlayerIndex)
                p = 0;
            else if (p == 0)
                p = pPlayerIndex;
        }

        return p;
    }

    /// <summary>
    /// The target here sits directly under "target" rather than under an area. Full card ids are
    /// passed, and the seat is -1 when the target has no player index.
    /// </summary>
    public void putCards(JSONNode vJSONMsg) {
        var cards = vJSONMsg["cards"].AsArray;
        String destination = vJSONMsg["target"]["name"];

        var supply = string.Empty;
        if (destination == "supply")
            supply = vJSONMsg["target"]["supplyDeck"];

        var destinationPlayerIndex = -1;
        if (vJSONMsg["target"]["playerIndex"].ToString() != string.Empty)
            destinationPlayerIndex =
                getSwapPlayer(getPossesionPlayer(vJSONMsg["target"]["playerIndex"].AsInt));
        var cardsList = new List<string>();
        var it = cards.Childs.GetEnumerator();
        while (it.MoveNext()) {
            var cardNode = it.Current;
            var card = cardNode.Value;
            cardsList.Add(card);
        }

        ui.putCards(cardsList, destination, destinationPlayerIndex, supply);
    }

    /// <summary>
    /// Each card is passed to the UI separately as both its name and its full id.
    /// </summary>
    public void takeCards(JSONNode vJSONMsg) {
        var cards = vJSONMsg["cards"].AsArray;
        String source = vJSONMsg["target"]["name"];

        var supply = string.Empty;
        if (source == "supply")
            supply = vJSONMsg["target"]["supplyDeck"];

        var sourcePlayerIndex = -1;
        if (vJSONMsg["target"]["playerIndex"].ToString() != string.Empty)
            sourcePlayerIndex =
                getSwapPlayer(getPossesionPlayer(vJSONMsg["target"]["playerIndex"].AsInt));

        var it = cards.Childs.GetEnumerator();
        while (it.MoveNext()) {
            var cardNode = it.Current;
            var card = cardNode.Value;
            var cardName = card.Split('.')[0];
            ui.takeCard(cardName, card, source, sourcePlayerIndex, supply);
        }
    }

    /// <summary>
    /// Every section below is optional and applied independently. The resource counters are read
    /// only when numBuys is present.
    /// </summary>
    public void updateState(JSONNode vJSONMsg) {
        if (vJSONMsg["numBuys"].ToString() != string.Empty) {
            var numBuys = vJSONMsg["numBuys"].AsInt;
            var numActions = vJSONMsg["numActions"].AsInt;
            var numCoins = vJSONMsg["numCoins"].AsInt;
            var numPotions = vJSONMsg["numPotions"].AsInt;
            var numPlayerTurns = vJSONMsg["numPlayerTurns"].AsInt;
            var dominionPhase = vJSONMsg["dominionPhase"].Value;

            ui.updateState(numBuys, numActions, numCoins, numPotions, numPlayerTurns, dominionPhase);
        }

        if (vJSONMsg["overpay"] != null) {
            var location = vJSONMsg["overpay"]["target"]["name"].Value;
            var card = vJSONMsg["overpay"]["card"].Value;

            // Only a discard location gets a seat suffix. Any other overpay location is used as
            // the zone name directly.
            if (location == "discard")
                location = location + "." +
                           getSwapPlayer(getPossesionPlayer(
                               vJSONMsg["overpay"]["target"]["playerIndex"].AsInt));

            var value = vJSONMsg["overpay"]["value"].AsInt;
            GamePlayHud.i().pCardManager.pZones[location].getCardFromName(card).setOUICoin(value);
            // Overwrites any pause already set, so processList waits the opponent-move duration.
            pPause = DomSetting.getOpponentMoveDuration();
        }

        if (vJSONMsg["prohibited"] != null) {
            var location = vJSONMsg["prohibited"]["deckName"].Value;
            // Falls back to the card name when no deck name is given, and looks up the supply zone
            // from it.
            if (location == string.Empty) location = vJSONMsg["prohibited"]["card"].Value;
            var prohibited = vJSONMsg["prohibited"]["prohibited"].AsBool;

            GamePlayHud.i().pCardManager.pZones[GamePlayHud.i().pCardManager.getCardZone("supply", location)]
                .setLock(prohibited);
        }

        if (vJSONMsg["possession"] != null) {
            var ghud = GamePlayHud.i();
            // An empty possession object ends possession but keeps the last indices, so the swaps
            // below run again with the same seats and undo the earlier exchange.
            if (vJSONMsg["possession"].Count == 0)
            {
            pPossession = false;
            pPossessionPlay = false;
            }
            else {
                pPossesseePlayerIndex = vJSONMsg["possession"]["possesseePlayerIndex"].AsInt;
                pPossessorPlayerIndex = vJSONMsg["possession"]["possessorPlayerIndex"].AsInt;

                // pPossession, which drives getPossesionPlayer, is set only when the local player
                // is the possessor.
                if (pPossessorPlayerIndex == pPlayerIndex) pPossession = true;

                pPossessionPlay = true;
            }

            // swap avatar
            var possessorAvatarId = ghud.pPlayers[getSwapPlayer(pPossessorPlayerIndex)].pAvatarId;
            var possessorSeat = getSwapPlayer(pPossessorPlayerIndex);
            ghud.pPlayers[possessorSeat].setAvatarId(possessorSeat, ghud.pPlayers[getSwapPlayer(pPossesseePlayerIndex)].pAvatarId);
            var possesseeSeat = getSwapPlayer(pPossesseePlayerIndex);
            ghud.pPlayers[possesseeSeat].setAvatarId(possesseeSeat, possessorAvatarId);

            // change ui possessor counter
            var possessorCounter = ghud.pPlayers[getSwapPlayer(pPossessorPlayerIndex)].pCounters.vpCounter.transform.parent;
            var possesseeCounter = ghud.pPlayers[getSwapPlayer(pPossesseePlayerIndex)].pCounters.vpCounter.transform.parent;
            // The original parent and both positions are saved first, because the first SetParent
            // changes the possessor counter's parent.
            var possessorCounterParent = possessorCounter.parent;
            var possessorCounterPosition = possessorCounter.localPosition;
            var possesseeCounterPosition = possesseeCounter.localPosition;
            possessorCounter.SetParent(possesseeCounter.parent,
                false);
            possesseeCounter.SetParent(possessorCounterParent, false);
            possessorCounter.localPosition = possesseeCounterPosition;
            possesseeCounter.localPosition = possessorCounterPosition;

            // change ui possesor token
            var possessorTokens = ghud.pPlayers[getSwapPlayer(pPossessorPlayerIndex)].getTokens();

            // Tokens are exchanged both when possession starts and when it ends. The seat passed
            // with them is the other seat during possession and the owner's own seat afterwards.
            if (pPossessionPlay)
            {
                ghud.pPlayers[getSwapPlayer(pPossessorPlayerIndex)].setTokens(getSwapPlayer(pPossesseePlayerIndex),
                    ghud.pPlayers[getSwapPlayer(pPossesseePlayerIndex)].getTokens());
                ghud.pPlayers[getSwapPlayer(pPossesseePlayerIndex)].setTokens(getSwapPlayer(pPossessorPlayerIndex),
                    possessorTokens);
            }
            else
            {
                ghud.pPlayers[getSwapPlayer(pPossessorPlayerIndex)].setTokens(getSwapPlayer(pPossessorPlayerIndex),
                    ghud.pPlayers[getSwapPlayer(pPossesseePlayerIndex)].getTokens());
                ghud.pPlayers[getSwapPlayer(pPossesseePlayerIndex)].setTokens(getSwapPlayer(pPossesseePlayerIndex),
                    possessorTokens); 
            }
        }

        if (vJSONMsg["tradeRoute"] != null) {
            var location = vJSONMsg["tradeRoute"]["deckName"].Value;
            var tradeRoute = vJSONMsg["tradeRoute"]["tradeRoute"].AsBool;

            GamePlayHud.i().pCardManager.pZones[GamePlayHud.i().pCardManager.getCardZone("supply", location)]
                .setTradeRoute(tradeRoute);
        }

        if (vJSONMsg["embargoTokenCount"] != null) {
            var location = vJSONMsg["embargoTokenCount"]["deckName"].Value;
            var embargoTokenCount = vJSONMsg["embargoTokenCount"]["embargoTokenCount"].AsInt;

            GamePlayHud.i().pCardManager.pZones[GamePlayHud.i().pCardManager.getCardZone("supply", location)]
                .setEmbargo(embargoTokenCount);
        }

        // Unlike the single embargo update above, this applies a whole list of deck and count
        // pairs.
        var embargoTokenCounts = vJSONMsg["embargoTokenCounts"].AsArray;
        var itEmbargoTokenCounts = embargoTokenCounts.Childs.GetEnumerator();
        while (itEmbargoTokenCounts.MoveNext()) {
            var embargoTokenCount = itEmbargoTokenCounts.Current;
            var location = embargoTokenCount["deckName"].Value;
            var count = embargoTokenCount["embargoTokenCount"].AsInt;

            GamePlayHud.i().pCardManager.pZones[GamePlayHud.i().pCardManager.getCardZone("supply", location)]
                .setEmbargo(count);
        }

        // Token counters use the same possession and seat mapping as card moves.
        if (vJSONMsg["pirateCoins"] != null) {
            GamePlayHud.i().setCounterValue("pirateCoins",
                getSwapPlayer(getPossesionPlayer(vJSONMsg["pirateCoins"]["playerIndex"].AsInt)),
                vJSONMsg["pirateCoins"]["numPirateCoins"].AsInt);
        }

        if (vJSONMsg["coinTokens"] != null) {
            GamePlayHud.i().setCounterValue("coinTokens",
                getSwapPlayer(getPossesionPlayer(vJSONMsg["coinTokens"]["playerIndex"].AsInt)),
                vJSONMsg["coinTokens"]["numCoinTokens"].AsInt);
        }

        if (vJSONMsg["victoryPointTokens"] != null) {
            GamePlayHud.i().setCounterValue("victoryPointTokens",
                getSwapPlayer(getPossesionPlayer(vJSONMsg["victoryPointTokens"]["playerIndex"].AsInt)),
                vJSONMsg["victoryPointTokens"]["numVictoryPointTokens"].AsInt);
        }

        if (vJSONMsg["tradeRouteTokens"] != null) {
            GamePlayHud.i().setCounterValue("tradeRouteTokens",
                getSwapPlayer(getPossesionPlayer(vJSONMsg["tradeRouteTokens"]["playerIndex"].AsInt)),
                vJSONMsg["tradeRouteTokens"]["numTradeRouteTokens"].AsInt);
        }

        if (vJSONMsg["swampHagPenalty"] != null) {
            GamePlayHud.i().setPlayersPenaltyToken(
                getSwapPlayer(getPossesionPlayer(vJSONMsg["swampHagPenalty"]["playerIndex"].AsInt)),
                "swampHagPenalty", vJSONMsg["swampHagPenalty"]["exists"].AsBool);
        }

        if (vJSONMsg["hauntedWoodsPenalty"] != null) {
            GamePlayHud.i().setPlayersPenaltyToken(
                getSwapPlayer(getPossesionPlayer(vJSONMsg["hauntedWoodsPenalty"]["playerIndex"].AsInt)),
                "hauntedWoodsPenalty", vJSONMsg["hauntedWoodsPenalty"]["exists"].AsBool);
        }

        if (vJSONMsg["journeyToken"] != null) {
            GamePlayHud.i().setJourneyToken(
                getSwapPlayer(getPossesionPlayer(vJSONMsg["journeyToken"]["playerIndex"].AsInt)),
                vJSONMsg["journeyToken"]["faceUp"].AsBool);
        }

        if (vJSONMsg["-1coin"] != null) {
            GamePlayHud.i().setPlayersPenaltyToken(
                getSwapPlayer(getPossesionPlayer(vJSONMsg["-1coin"]["playerIndex"].AsInt)),
                "-1coin", vJSONMsg["-1coin"]["exists"].AsBool);
        }

        if (vJSONMsg["-1card"] != null) {
            GamePlayHud.i().setPlayersPenaltyToken(
                getSwapPlayer(getPossesionPlayer(vJSONMsg["-1card"]["playerIndex"].AsInt)),
                "-1card", vJSONMsg["-1card"]["exists"].AsBool);
        }

        // Unlike the counters above, these token positions skip getPossesionPlayer and only swap
        // seats. The location is deckName when present, otherwise the location field.
        if (vJSONMsg["+1card"] != null) {
            GamePlayHud.i().pCardManager.setPlayersToken(
                getSwapPlayer(vJSONMsg["+1card"]["playerIndex"].AsInt),
                vJSONMsg["+1card"]["deckName"].Value == string.Empty
                    ? vJSONMsg["+1card"]["location"].Value
                    : vJSONMsg["+1card"]["deckName"].Value,
                "+1card", vJSONMsg["+1card"]["exists"].AsBool);
        }

        if (vJSONMsg["+1action"] != null) {
            GamePlayHud.i().pCardManager.setPlayersToken(
                getSwapPlayer(vJSONMsg["+1action"]["playerIndex"].AsInt),
                vJSONMsg["+1action"]["deckName"].Value == string.Empty
                    ? vJSONMsg["+1action"]["location"].Value
                    : vJSONMsg["+1action"]["deckName"].Value,
                "+1action", vJSONMsg["+1action"]["exists"].AsBool);
        }

        if (vJSONMsg["+1coin"] != null) {
            GamePlayHud.i().pCardManager.setPlayersToken(
                getSwapPlayer(vJSONMsg["+1coin"]["playerIndex"].AsInt),
                vJSONMsg["+1coin"]["deckName"].Value == string.Empty
                    ? vJSONMsg["+1coin"]["location"].Value
                    : vJSONMsg["+1coin"]["deckName"].Value,
                "+1coin", vJSONMsg["+1coin"]["exists"].AsBool);
        }

        if (vJSONMsg["+1buy"] != null) {
            GamePlayHud.i().pCardManager.setPlayersToken(
                getSwapPlayer(vJSONMsg["+1buy"]["playerIndex"].AsInt),
                vJSONMsg["+1buy"]["deckName"].Value == string.Empty
                    ? vJSONMsg["+1buy"]["location"].Value
                    : vJSONMsg["+1buy"]["deckName"].Value,
                "+1buy", vJSONMsg["+1buy"]["exists"].AsBool);
        }

        if (vJSONMsg["-2cost"] != null) {
            GamePlayHud.i().pCardManager.setPlayersToken(
                getSwapPlayer(vJSONMsg["-2cost"]["playerIndex"].AsInt),
                vJSONMsg["-2cost"]["deckName"].Value == string.Empty
                    ? vJSONMsg["-2cost"]["location"].Value
                    : vJSONMsg["-2cost"]["deckName"].Value,
                "-2cost", vJSONMsg["-2cost"]["exists"].AsBool);
        }

        if (vJSONMsg["trashing"] != null) {
            GamePlayHud.i().pCardManager.setPlayersToken(
                getSwapPlayer(vJSONMsg["trashing"]["playerIndex"].AsInt),
                vJSONMsg["trashing"]["deckName"].Value == string.Empty
                    ? vJSONMsg["trashing"]["location"].Value
                    : vJSONMsg["trashing"]["deckName"].Value,
                "trashing", vJSONMsg["trashing"]["exists"].AsBool);
        }
    }

    /// <summary>
    /// Each entry either sets a cost graphic or a plain cost and coin. Estate cards with a graphic
    /// are also remembered and sent to the card builder under a key made from the graphic name.
    /// </summary>
    public void setCardCosts(JSONNode vJSONMsg) {
        var costs = vJSONMsg["costs"].AsArray;
        var it = costs.Childs.GetEnumerator();
        while (it.MoveNext()) {
            var entry = it.Current;
            var card = entry["card"].Value;
            var cost = entry["cost"].Value;
            var coin = entry["coin"].Value;
            var graphic = entry["graphic"].Value;

            if (graphic != string.Empty) {
                if (card.Contains("estate."))
                {
                    // Add followed by assignment leaves the entry holding the latest graphic,
                    // whether or not the card was already present.
                    if (!pEstateSetCardCostsGraphic.ContainsKey(card)) pEstateSetCardCostsGraphic.Add(card, graphic);

                    pEstateSetCardCostsGraphic[card] = graphic;
                    CardBuilderCardManager.i().setCosts("setCardCostGraphic_estate_" + graphic, cost, coin);
                }

                ui.setCardCostGraphic(card, cost, coin, graphic);
            }
            else {
                ui.setCardCost(card, cost, coin);
            }
        }
    }

    /// <summary>
    /// The name part of the card id, the full id, the area and the state are passed to the UI for
    /// each entry.
    /// </summary>
    public void doSetContainerStates(JSONNode vJSONMsg) {
        var states = vJSONMsg["states"].AsArray;
        var it = states.Childs.GetEnumerator();
        while (it.MoveNext()) {
            var state = it.Current;
            var card = state["target"]["card"].Value;
            var cardName = card.Split('.')[0];
            var zoneName = state["target"]["area"]["name"].Value;
            var containerState = state["state"].Value;

            ui.doSetContainerState(cardName, card, zoneName, containerState);
        }
    }

    /// <summary>
    /// A "turn" state for a player remapped by possession is shown as "possesion". With possessee 1
    /// and possessor 0, a turn for player 1 is shown at player 0's seat.
    /// </summary>
    public void setPlayerAvatarStates(JSONNode vJSONMsg) {
        var states = vJSONMsg["states"].AsArray;
        var it = states.Childs.GetEnumerator();
        while (it.MoveNext()) {
            var state = it.Current;
            var playerIndex = state["playerIndex"].AsInt;
            var playerState = state["state"].Value;

            var remappedIndex = getPossesionPlayer(playerIndex);

            if (remappedIndex != playerIndex && playerState == "turn")
                ui.setPlayerAvatarStates("possesion", getSwapPlayer(remappedIndex));
            else
                ui.setPlayerAvatarStates(playerState, getSwapPlayer(remappedIndex));
        }
    }

    public void pauseUI(JSONNode vJSONMsg) {
        // The server time is scaled by the duration factor. 1000 ms with factor 1.5 gives 1500 ms
        // for the UI and a 1.5 s pause for processList.
        var timeInMillis = vJSONMsg["timeInMillis"].AsInt * DomSetting.getDurationFactor();
        ui.pauseTimeInMillis((int)timeInMillis);
        pPause = timeInMillis * 0.001f;
    }

    public void showStatusMessage(JSONNode vJSONMsg) {
        ui.showStatusMessage(vJSONMsg["message"].Value, vJSONMsg["summaryMessage"].AsBool,
            vJSONMsg["fadeOut"].AsBool);
    }

    public void doParticleEffectAnimations(JSONNode vJSONMsg) {
        var animations = vJSONMsg["animations"].AsArray;
        var it = animations.Childs.GetEnumerator();
        while (it.MoveNext()) {
            var animation = it.Current;
            var type = animation["type"].Value;

            var sourceCard = animation["source"]["card"].Value;
            var cardName = sourceCard.Split('.')[0];

            var sourceArea = animation["source"]["area"]["name"].Value;
            var sourcePlayerIndex = -1;
            if (
                animation["source"]["area"]["playerIndex"].Value != string.Empty
            )
                sourcePlayerIndex =
                    getSwapPlayer(getPossesionPlayer(animation["source"]["area"]["playerIndex"].AsInt));

            var destinationArea = animation["destination"]["area"]["name"].Value;
            var destinationPlayerIndex = -1;
            if (
                animation["destination"]["area"]["playerIndex"].Value != string.Empty
            )
                destinationPlayerIndex =
                    getSwapPlayer(getPossesionPlayer(animation["destination"]["area"]["playerIndex"].AsInt));

            ui.doParticleEffectAnimation(cardName, sourceCard, sourceArea, sourcePlayerIndex, destinationArea,
                destinationPlayerIndex, type);
            ParticlesManager.i().createVFX(animation);
        }
    }

    public void addLog(JSONNode vJSONMsg) {
        if (GamePlayHud.i() == null) return;
        // A log URL takes precedence. Text is added only when no URL is sent.
        if (vJSONMsg["logUrl"].Value != string.Empty) {
            GamePlayHud.i().pLog.pUrlLog = vJSONMsg["logUrl"].Value;
            DomClient.i().pLastLogsUrl = vJSONMsg["logUrl"].Value;
        }
        else if (vJSONMsg["text"].Value != string.Empty) {
            // The setup header in the log also triggers a check of the supply button pages.
            if (vJSONMsg["text"].Value.Contains("--- Game Setup ---")) GamePlayHud.i().pCardManager.checkButtonPage();

            ui.addLog(vJSONMsg["text"].Value);
        }
    }

    public void gameEvent(JSONNode vJSONMsg) {
    }

    private void playGameSound(string sound) {
        DomClient.i().pSoundManager.playFx(sound);
    }

    /// <summary>
    /// Plays sounds for game events, and on system.onStartTurn updates myTurn, which moveCards uses
    /// to decide whether cards are zoomed.
    /// </summary>
    public void gameEvent2(JSONNode vJSONMsg) {
        var code = vJSONMsg["code"].Value;

        switch (code) {
            case "ui.cardMouseClick":
            case "ui.cardMouseDown":
                // Random.Range with int bounds excludes the upper bound, so one of playCard1 to
                // playCard4 is chosen.
                playGameSound("playCard" + Random.Range(1, 5));
            break;
            case "system.startGame":
                playGameSound("startGame");
                break;
            case "system.onGameOver":
                var winners = new List<int>();
                var winnerPlayerIndexes = vJSONMsg["winnerPlayerIndexes"].AsArray;
                var it = winnerPlayerIndexes.Childs.GetEnumerator();
                while (it.MoveNext()) winners.Add(it.Current.AsInt);

                // Winners are compared with the server player index, not the screen seat.
                if (winners.IndexOf(pPlayerIndex) < 0)
                    playGameSound("loseGame");
                else
                    playGameSound("winGame");

                break;
            case "system.onShuffle":
                playGameSound("shuffleCards" + Random.Range(1, 2));
                break;
            case "system.onStartTurn":
                var nextTurnPlayerIndex = vJSONMsg["playerIndex"].AsInt;
                myTurn = nextTurnPlayerIndex == pPlayerIndex;

                if (myTurn) playGameSound("startTurn");

                break;
            case "gold.onBeforeGain":
                playGameSound("gainGold");
            break;
            case "platinum.onBeforeGain":
                playGameSound("gainGold");
            break;
            case "province.onBeforeGain":
                playGameSound("gainProvince");
            break;
            case "colony.onBeforeGain":
                playGameSound("gainProvince");
            break;
        }
    }

    /// <summary>
    /// The sender name is always yellow. The message colour gets "ff" appended as its alpha.
    /// Without a HUD the message is dropped.
    /// </summary>
    public void addChat(JSONNode vJSONMsg) {
        var text = vJSONMsg["text"].Value;
        var color = vJSONMsg["color"].Value;
        var playerName = vJSONMsg["playerName"].Value;
        var lockVisible = vJSONMsg["lockVisible"].AsBool;

        if (GamePlayHud.i() != null)
        GamePlayHud.i().pChat.addText("<color=#ffff00ff>" + playerName + ":</color>",
            "<color=" + color + "ff>" + text + "</color>", lockVisible, playerName, null);
    }

    /// <summary>
    /// Builds one DataGameOverPlayer per score entry and shows the scores, then closes the side log
    /// if it is open.
    /// </summary>
    public void gameOver(JSONNode vJSONMsg) {
        if (GamePlayHud.i() == null) return;

        var scores = vJSONMsg["scores"].AsArray;
        var it = scores.Childs.GetEnumerator();
        var isTutorial = vJSONMsg["tutorial"].AsBool;
        var playersScores = new List<DataGameOverPlayer>();
        while (it.MoveNext()) {
            var score = it.Current;
            playersScores.Add(new DataGameOverPlayer(score));
        }

        GamePlayHud.i().setScore(isTutorial, playersScores);

        if (GamePlayHud.i().sideLogToggled)
            GamePlayHud.i().toggleSideLog();
    }
}
