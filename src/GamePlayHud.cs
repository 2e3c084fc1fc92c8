/*
 * Runs the in-game HUD as a scene singleton that other code reaches through i(). Awake picks the
 * phone or desktop button panel, sizes the HUD to the camera's aspect ratio, places the side log
 * to its right and sets up the particle layers. The tutorial and game-over panels are built from
 * prefabs on demand; game-over results that arrive before the panel exists are buffered in fields
 * and replayed once it is built. Log lines are parsed to keep per-player victory-point counters up
 * to date. Toggling the side log runs a coroutine that starts iTween animations, whose per-frame
 * and completion callbacks are methods of this class named by string, so renaming them breaks the
 * animation chain.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// The static instance is set at the end of Awake and cleared in OnDestroy, so i() returns null
/// before Awake has finished and after the HUD is destroyed.
/// </summary>
public class GamePlayHud : MonoBehaviour
{
    /// <summary>
    /// After Awake only one of these two panels is active, and pMenu points at the GamePlayHudMenu
    /// on that panel.
    /// </summary>
    public GameObject pButtonsRight;
    public GameObject pButtonsRightPhone;
    public GamePlayMenuPreviewCards pPreviewCards;
    public GamePlayMenuCallCard pCallCard;

    public Sprite pExpand_kingdom_blue, pExpand_kingdom;
    public Material pGrayScale;

    public GameObject pTutorialContent;
    public GameObject pGameOverContent;
    public GameObject pParticlesCards;
    public RectTransform pParticlesLayer,pParticlesLayerCat3;
    public GamePlayMenuReconnectFailed pReconnectFailed;
    public Text txt_count_deck;
    public Image img_count_deck;

    public GamePlayHudZoneDrag pDragHighlight;
    public CardManager pCardManager;
    public GamePlayHudMenu pMenu;
    public GamePlayHudCounters pCounters;
    public GamePlayHudButtons pButtons;
    public GamePlayHudButtonsTeacher pButtonsTeacher;
    public GamePlayHudButtonsCheck pButtonsCheck;
    public GamePlayGameOver pGameOver;

    public Canvas pChallengeDialogCanvas;

    /// <summary>
    /// Created on the first call to getChallengeDialogue and reused after that.
    /// </summary>
    private ChallengeDialogue pChallengeDialogue;

    public GamePlayMenuResign pResign;
    public GamePlayMenuShowMore pShowMore;
    public GamePlayMenuStashes pStashes;
    public GamePlayMenuMats pMats;
    public Button pBtnSupply;
    public Text pMessage;
    public GamePlayBackgroudReveal pGlobalReveal;
    public GamePlayBackgroudReveal pGlobalRevealBlackMarket;
    public GamePlayBackgroudReveal pGlobalRevealTwo;
    public GamePlayZoomCard pZoomCard; 
    public GamePlayMenuZoomPhone pZoomCardPhone;
    public GamePlayChat pChat;
    public GamePlayLog pLog;
    public GamePlayMenuSetting pMenuSetting;
    public GamePlayMenuTrash pMenuTrash;
    public List<GamePlayHudPlayer> pPlayers;
    /// <summary>
    /// The last turn value passed to the background, reset to 0 in Awake so a later call with the
    /// same value does not update it again.
    /// </summary>
    private int pNumPlayerTurns;
    /// <summary>
    /// Also bounds the search in getPlayerIndex, so players at index pNumPlayers or above are never
    /// found there.
    /// </summary>
    public int pNumPlayers;
    public GamePlayBackground pBackground;
    public GamePlayHudPlayerCounters[] pPlayerCounters;
    public GamePlayHudTutorial pTutorial;

    public GamePlayMenuTriggers pTriggers; 

    private static GamePlayHud _instance = null;

    /// <summary>
    /// The HUD's own RectTransform; resizeUI and scaleUI change its size, scale and position while
    /// the side log animates.
    /// </summary>
    private RectTransform rectTrans;
    /// <summary>
    /// Target HUD width chosen by setWidthProperty from the camera aspect: 1366, 1310, 1230 or
    /// 1024.
    /// </summary>
    private float width;
    private float originalWidth;
    private ASPECT_RATIO aspect_ratio;
    public GamePlaySideLog sideLog;

    public GamePlayAssets pGamePlayAssets;

    private static int counter = 0;

    private static Dictionary<string, int> eg;

    /// <summary>
    /// True while the side log is open; toggleSideLogEffect flips it before starting its tween, so
    /// the completion callbacks read the new state.
    /// </summary>
    public bool sideLogToggled = false;

    /// <summary>
    /// Blocks a second toggle while one is animating; cleared in toggleSideLog and set again at the
    /// end of toggleSideLogDelay.
    /// </summary>
    public bool enableTogleClick = true; 

    /// <summary>
    /// Anchored X of the HUD at the moment scaling starts; scaleUI shifts the HUD relative to this
    /// value. It starts at 512, the centre that resizeUI also uses.
    /// </summary>
    private float originalX = 512;

    /// <summary>
    /// The game-over panel is built over several frames, so a score that arrives earlier is kept
    /// here and applied by createGameOver when the panel exists.
    /// </summary>
    private bool isSetScore = false;
    private bool setScore_tutorial;
    private List<DataGameOverPlayer> setScore_players;

    /// <summary>
    /// Kept so that createGameOver can replay gameFinishedSetup on a panel built after that call
    /// arrived.
    /// </summary>
    private bool rematchAvailable = false;
    private bool saveKingdomAvailable = false;
    private bool gameFinishedSetupCalled = false;

    private bool iOSKeyboardVisible = false;
    public void setPreviewCards(List<string> cards)
    {
        pPreviewCards.setPreviewCards(cards);
    }

    public void previewCards()
    {
        pPreviewCards.show();
    }


    /// <summary>
    /// Creates the dialogue on the first call and returns the same one afterwards.
    /// </summary>
    public ChallengeDialogue getChallengeDialogue()
    {
        if (pChallengeDialogue == null)
        {
            pChallengeDialogue = ChallengeDialogue.create(pChallengeDialogCanvas);
        }
        return pChallengeDialogue;
    }

    /// <summary>
    /// The zoom setting decides which tutorial prefab is loaded.
    /// </summary>
    public void createTutorial(int tutorialLevel)
    {
        GameObject obj;
        if(DomConfig.getZoom() == true)
        {
            obj = (GameObject)Instantiate(Resources.Load("Prefab/TutorialZoom", typeof(GameObject)));
        }
        else
        {
            obj = (GameObject)Instantiate(Resources.Load("Prefab/Tutorial", typeof(GameObject)));
        }
        obj.transform.SetParent(pTutorialContent.transform);
        RectTransform rect = obj.GetComponent<RectTransform>();

        // A zero sizeDelta makes the rect match its anchor area, so with stretched anchors the
        // tutorial fills its parent.
        rect.localPosition = Vector3.zero;
        rect.sizeDelta = Vector2.zero;
        rect.localScale = Vector3.one;
        obj.name = "Tutorial";

        pTutorial = obj.GetComponent<GamePlayHudTutorial>();

        // i() is this same object once Awake has run, so these lines set flags on the tutorial
        // just created.
        i().pTutorial.pIsTutorial = true;
        i().pTutorial.pLevel = tutorialLevel;
    }

    /// <summary>
    /// Expects a tutorial to exist; with pTutorial null the first line throws. After removing the
    /// tutorial it unpauses trash handling and sends a resign to end the game.
    /// </summary>
    public void destroyTutorial()
    {
        i().pTutorial.pIsTutorial = false;
        i().pTutorial.pLevel = 0;
        DestroyObject(pTutorial.gameObject);
        pTutorial = null;

        DomClient.i().nodeReceive.pTrashPause = false;
        DomClient.i().uiSend.resign();
    }

    /// <summary>
    /// Stored as well as forwarded, because the panel may not exist yet; createGameOver applies the
    /// stored values when it builds the panel.
    /// </summary>
    public void gameFinishedSetup(bool rematchAvailable, bool saveKingdomAvailable)
    {
        this.rematchAvailable = rematchAvailable;
        this.saveKingdomAvailable = saveKingdomAvailable;
        gameFinishedSetupCalled = true;
        if (pGameOver != null)
        {
            pGameOver.gameFinishedSetup(rematchAvailable, saveKingdomAvailable);
        }
    }

    /// <summary>
    /// Coroutine that clears the board and builds the game-over panel. The empty supply piles are
    /// read before pCardManager.removeAll runs. The panel is instantiated only after a frame has
    /// passed and unused assets have been unloaded.
    /// </summary>
    public IEnumerator createGameOver()
    {
        pZoomCard.click();
        pPreviewCards.clickClose();
        pTriggers.clickExit();
        i().pCallCard.show(new List<string>());

        pGameOverContent.SetActive(true);
        List<string> listEmpty = i().pCardManager.getEmptyPilesSupply();

        pBackground.cleanImages();
        pCardManager.removeAll();
        CardBGCamera.i().cleanCards();
        pLog.cleanSideLog();
               
        // Waiting one frame lets the objects removed above finish being destroyed before
        // UnloadUnusedAssets runs; the coroutine then waits for that unload operation to complete.
        yield return null;
        yield return Resources.UnloadUnusedAssets();
        GC.Collect();

        GameObject obj = (GameObject)Instantiate(Resources.Load("Prefab/GameOver", typeof(GameObject)));
        obj.transform.SetParent(pGameOverContent.transform);
        RectTransform rect = obj.GetComponent<RectTransform>();
        rect.localPosition = Vector3.zero;
        rect.sizeDelta = Vector2.zero;
        rect.localScale = Vector3.one;
        obj.name = "GameOver";

        pGameOver = obj.GetComponent<GamePlayGameOver>();
        pGameOver.listEmpty = listEmpty;
        // setScore starts this coroutine and sets isSetScore right after, in the same frame. The
        // coroutine only reaches this check after its yields, so the flag and players are already
        // in place here.
        if (isSetScore)
        {
            pGameOver.setScore(setScore_tutorial, setScore_players);
            isSetScore = false;
        }
        if (gameFinishedSetupCalled)
        {
            pGameOver.gameFinishedSetup(rematchAvailable, saveKingdomAvailable);
        }
    }
    
    public bool isTutorial()
    {
        return pTutorial != null  && pTutorial.pIsTutorial;
    }
    /// <summary>
    /// Showing builds the panel if there is none yet, otherwise it reactivates the existing one.
    /// Hiding only deactivates it and never destroys it.
    /// </summary>
    public void setGameOverEnable(bool value)
    {
        if(value)
        {
            
            if ( pGameOver == null)
            {
                StartCoroutine(createGameOver());
            }
            else
            {
                pGameOver.gameObject.SetActive(value);
            }
        }
        else
        {
            if (pGameOver != null)
            {
                pGameOver.gameObject.SetActive(value);
            }
        }
    }
    /// <summary>
    /// Starts a fresh createGameOver every time, even when a panel already exists. The score is
    /// then buffered and applied once that coroutine reaches its end.
    /// </summary>
    public void setScore(bool _tutorial, List<DataGameOverPlayer> _players)
    {
        StartCoroutine(createGameOver());

        isSetScore = true;
        setScore_tutorial = _tutorial;
        setScore_players = _players;
    }
    
    public bool isGameOver()
    {
        return pGameOver != null && pGameOver.gameObject.activeSelf;
    }

    public static GamePlayHud i()
    {
        return _instance;
    }
    /// <summary>
    /// A zero or negative count hides both the image and the text.
    /// </summary>
    public void setCountDeck(int count)
    {
        if (count > 0)
        {
            txt_count_deck.text = "" + count;
            img_count_deck.gameObject.SetActive(true);
            txt_count_deck.gameObject.SetActive(true);
        }
        else
        {
            img_count_deck.gameObject.SetActive(false);
            txt_count_deck.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Each player is given its own list index as the token's player number.
    /// </summary>
    public void setPlayersJourneyToken()
    {
        for (int i = 0; i < pPlayers.Count; i++)
        {
            pPlayers[i].setPlayersJourneyToken(i, true);
        }
    }

    public void setPlayersCounters(List<string> counters)
    {
        foreach (GamePlayHudPlayer ghp in pPlayers)
        {
            ghp.setCounters(counters);
        }
    }

    /// <summary>
    /// The background is updated only when the count changes. The row layout and visibility are
    /// applied on every call.
    /// </summary>
    public void setNumPlayers(int num)
    {
        if (pNumPlayers != num)
        {
            pNumPlayers = num;
            pBackground.setPlayers(pNumPlayers);
        }

        for (int i = 0; i < pPlayers.Count; i++)
        {
            if (i > 0)
            {
                // With 5 or 6 players each row after the first is moved up by a step times its
                // index. For example, with 6 players the row at index 3 moves by 3 * -54 = -162.
                // The cast assumes every row past index 0 is a GamePlayHudPlayerBot; for any other
                // type it yields null and throws.
                if (num == 6)
                {
                    (pPlayers[i] as GamePlayHudPlayerBot).moveY(i * -54);
                }
                else if (num == 5)
                {
                    (pPlayers[i] as GamePlayHudPlayerBot).moveY(i * -32);
                }
            }
            // Rows at index num or above are hidden, so for num = 4 only rows 0 to 3 stay visible.
            pPlayers[i].gameObject.SetActive(i < num);

        }

        // Turning the first row off and on again makes Unity run its OnDisable and OnEnable
        // handlers again.
        pPlayers[0].gameObject.SetActive(false);
        pPlayers[0].gameObject.SetActive(true);
    }

    public void setNumPlayerTurns(int num)
    {
        if (pNumPlayerTurns != num)
        {
            pNumPlayerTurns = num;
            pBackground.setTurnPlayer(pNumPlayerTurns);
        }
    }

    public void setBtnSupply(bool value)
    {
        pBtnSupply.gameObject.SetActive(value);
    }

	/// <summary>
	/// setWidthProperty must run before the side-log sizing, because that sizing reads
	/// aspect_ratio. _instance is assigned last.
	/// </summary>
	void Awake()
    {
        Application.targetFrameRate = 60;
        if(DomConfig.isPhone())
        {
            pMenu = pButtonsRightPhone.GetComponent<GamePlayHudMenu>();
            pButtonsRightPhone.SetActive(true);
            pButtonsRight.SetActive(false);
        }
        else
        {
            pMenu = pButtonsRight.GetComponent<GamePlayHudMenu>();
            pButtonsRightPhone.SetActive(false);
            pButtonsRight.SetActive(true);
        }
        pNumPlayerTurns = 0;
        pMessage.text = string.Empty;

        rectTrans = GetComponent<RectTransform>();
        originalWidth = rectTrans.sizeDelta.x;
        setWidthProperty();

        Vector2 logSize = sideLog.rectTransform.sizeDelta;

        // On 17:10 the side log is 310 wide with its scroll bar turned off; on every other ratio
        // it is 260 wide.
        if (aspect_ratio == ASPECT_RATIO._17_10)
        {
            sideLog.setScrollBarEnabled(false);
            logSize.x = 310f;
        }
        else if (aspect_ratio == ASPECT_RATIO._4_3)
        {
            logSize.x = 260f;
        }
        else if (aspect_ratio == ASPECT_RATIO._16_10)
        {
            logSize.x = 260f;
        }
        else // aspect_ratio == ASPECT_RATIO._16_9
        {
            logSize.x = 260f;
        }

        sideLog.rectTransform.sizeDelta = logSize;

        Vector2 size = rectTrans.sizeDelta;
        size.x = width;
        rectTrans.sizeDelta = size;
        rectTrans.localScale = Vector3.one;

        Vector3 logPos = sideLog.rectTransform.position;
        // Puts the log just right of the HUD's right edge. For example, on 16:9: 512 + 1366 / 2 +
        // 260 / 2 = 1325.
        logPos.x = 512 + width / 2 + sideLog.rectTransform.sizeDelta.x / 2;
        sideLog.rectTransform.position = logPos;
        sideLog.gameObject.SetActive(DomConfig.isSideLogEnabled());

        initParticlesLayer();

        pChat.setSizeRatio(aspect_ratio, sideLogToggled);

        _instance = this;
    }

    /// <summary>
    /// Thresholds are checked from widest to narrowest. An aspect of 1.777 (16:9) gives 1366,
    /// exactly 1.7 gives 1310, 1.6 (16:10) gives 1230, and 1.333 (4:3) gives 1024.
    /// </summary>
    void setWidthProperty()
    {
        if (Camera.main.aspect >= 1.71f)
        {
            aspect_ratio = ASPECT_RATIO._16_9;
            width = 1366;
        }
        else if (Camera.main.aspect >= 1.7f)
        {
            aspect_ratio = ASPECT_RATIO._17_10;
            width = 1310;
        }
        else if (Camera.main.aspect >= 1.5f)
        {
            aspect_ratio = ASPECT_RATIO._16_10;
            width = 1230;
        }
        else
        {
            aspect_ratio = ASPECT_RATIO._4_3;
            width = 1024;
        }
    }

    /// <summary>
    /// A coarser version of setWidthProperty: any aspect of 1.7 or more maps to 1366, so 17:10 gets
    /// 1366 here instead of 1310. The particle layers use this width.
    /// </summary>
    float getOriginalWidth()
    {
        if( Camera.main.aspect>= 1.7f)
        {
            return 1366;
        }
        if( Camera.main.aspect>= 1.5f)
        {
            return 1230;
        }
        return 1024;
    }

    void OnDestroy()
    {
		_instance = null;
    }

    public void setVPCountersEnabled(bool enabled)
    {
        for (int i = 0; i < pPlayerCounters.Length; i++)
        {
            pPlayerCounters[i].setVPCounterEnabled(enabled);
        }
    }

    /// <summary>
    /// Matches a log line of the form "name - verb rest" against the patterns in turn; group 1 is
    /// the player name and group 2 is the rest of the line. Gains and starting cards add points,
    /// trashes and returns to the Supply take them away, and Distant Lands adds 4. Exchanges are
    /// settled inside their own branch, which then returns.
    /// </summary>
    public void parseLogLineForVPs(string str)
    {
        bool gained = false;
        bool thrashed = false;
        bool distantLands = false;

        Match m = Regex.Match(str, @"^(.*)\s\-\sgains(.*)$");
        if (m.Success)
        {
            gained = true;
        }
        else
        {
            m = Regex.Match(str, @"^(.*)\s\-\strashes(.*)$");
            if (m.Success)
            {
                // Trashes during a possession play are ignored, so no points are removed for them.
                if (DomClient.i().nodeReceive.pPossessionPlay)
                {
                    return;
                }
                thrashed = true;
            }
            else
            {
                m = Regex.Match(str, @"^(.*)\s\-\sexchanges(.*)$");
                if (m.Success)
                {
                    // Group 2 keeps the space that follows "exchanges", so after Split(' ') word 0
                    // is empty and the first real word is at index 1.
                    string cardsStr = m.Groups[2].Value;

                    // The name must match a row's pName exactly, and the index found is used
                    // directly in pPlayerCounters, so the two lists must share the same order.
                    int playerIndex = pPlayers.FindIndex(x => x.pName == m.Groups[1].Value);
                    if (playerIndex != -1)
                    {
                        // An exchange that removes an Estate takes 1 point off; a plural "Estate
                        // cards" exchange takes off the number in word 1. int.Parse throws if that
                        // word is not a number.
                        if(cardsStr.Contains("Estate for"))
                        {
                            pPlayerCounters[playerIndex].addVictoryPointsToCounter(-1);
                        }
                        else if(cardsStr.Contains("Estate cards"))
                        {
                            int number = int.Parse(cardsStr.Split(' ')[1]);
                            pPlayerCounters[playerIndex].addVictoryPointsToCounter(-number);
                        }

                        string[] words = cardsStr.Split(' ');
                        string cardRemoved = string.Empty;
                        string cardGained = string.Empty;
                        int j = 0;
                        // For the plural form, words from index 2 up to "for" make the removed
                        // card and words after it up to "cards" make the gained one. Words are
                        // joined with a space, so a two-word name such as "great hall" keeps the
                        // form the card tally uses. If "for" or the closing "cards" is missing,
                        // the index runs past the end and throws.
                        if (cardsStr.Contains("cards for"))
                        {
                            int number = int.Parse(words[1]);
                            j = 2;
                            for (; words[j] != "for"; j++)
                            {
                                cardRemoved += words[j] + " ";
                            }
                            j++;
                            for (; words[j] != "cards"; j++)
                            {
                                cardGained += words[j] + " ";
                            }
                            cardRemoved = cardRemoved.Trim().ToLower();
                            cardGained = cardGained.Trim().ToLower();
                            for (int i = 0; i < number; i++)
                            {
                                pPlayerCounters[playerIndex].addVictoryPointCard(cardGained, CardMethod.Gaining);
                                pPlayerCounters[playerIndex].addVictoryPointCard(cardRemoved, CardMethod.Thrashing);
                            }
                        }
                        else
                        {
                            // Singular form. For example, " Estate for Gold" splits into "",
                            // "Estate", "for", "Gold", which gives removed "estate" and gained
                            // "gold". If "for" is missing, the index runs past the end and throws.
                            j = 1;
                            for (; words[j] != "for"; j++)
                            {
                                cardRemoved += words[j] + " ";
                            }
                            j++;
                            for (; j < words.Length; j++)
                            {
                                cardGained += words[j] + " ";
                            }
                            cardRemoved = cardRemoved.Trim().ToLower();
                            cardGained = cardGained.Trim().ToLower();
                            pPlayerCounters[playerIndex].addVictoryPointCard(cardGained, CardMethod.Gaining);
                            pPlayerCounters[playerIndex].addVictoryPointCard(cardRemoved, CardMethod.Thrashing);
                        }
                        
                        
                    }
                    return;
                }
                else
                {
                    m = Regex.Match(str, @"^(.*)\s\-\sstarting cards:(.*)$");
                    if (m.Success)
                    {
                        gained = true;
                    }
                    else
                    {
                        m = Regex.Match(str, @"^(.*)\s\-\sreturns(.*)\sto\sthe\sSupply$");
                        if (m.Success)
                        {
                            thrashed = true;
                        }
                        else
                        {
                            m = Regex.Match(str, @"^(.*)\s\-\sputs Distant Lands on the Tavern Mat$");
                            if (m.Success)
                            {
                                distantLands = true;
                            }
                        }
                    }
                }
            }
            
        }

        // Lines that match none of the patterns leave the counters unchanged.
        if (!gained && !thrashed && !distantLands)
        {
            return;
        }

        Int32 vps = 0;

        int index = pPlayers.FindIndex(x => x.pName == m.Groups[1].Value);
        if (distantLands)
        {
            vps += 4;
        }
        else
        {
            // The card list is split on commas, and each name is trimmed and lower-cased before
            // scoring. For example, "Bob - gains Province, Curse" scores 6 - 1 = 5. A name not in
            // the switch adds 0 but is still tallied below.
            string[] cards = m.Groups[2].Value.Split(',');
            for (int i = 0; i < cards.Length; i++)
            {
                string cardName = cards[i].Trim().ToLower();
                switch (cardName)
                {
                    case "colony":
                        vps += 10;
                        break;
                    case "curse":
                        vps -= 1;
                        break;
                    case "duchy":
                        vps += 3;
                        break;
                    case "estate":
                        vps++;
                        break;
                    case "great hall":
                        vps++;
                        break;
                    case "harem":
                        vps += 2;
                        break;
                    case "island":
                        vps += 2;
                        break;
                    case "nobles":
                        vps += 2;
                        break;
                    case "province":
                        vps += 6;
                        break;
                    case "dame josephine":
                        vps += 2;
                        break;
                    case "tunnel":
                        vps += 2;
                        break;
                    case "farmland":
                        vps += 2;
                        break;
                }
                if (index != -1)
                {
                    if (gained)
                    {
                        // Gained and trashed cards are passed to the counter tally by name,
                        // separately from the point total.
                        pPlayerCounters[index].addVictoryPointCard(cardName, CardMethod.Gaining);
                    }
                    if (thrashed)
                    {
                        pPlayerCounters[index].addVictoryPointCard(cardName, CardMethod.Thrashing);
                    }
                }
            }
        }

        if (index != -1)
        {
            if (thrashed)
            {
                // A trash or return reverses the sign, so "Bob - trashes Duchy" subtracts 3.
                vps = -vps;
            }
            pPlayerCounters[index].addVictoryPointsToCounter(vps);
        }
        else
        {
            // An unknown player name only logs an error; no points are added.
            Debug.LogError("Could not parse player index");
        }
        
    }


    public void swapAvatarPlayer(int player1, int player2)
    {
    }

    /// <summary>
    /// isGameOver checks pGameOver for null first, so the second call cannot hit a null panel.
    /// </summary>
    bool isKingdomSaveShown()
    {
        return isGameOver() && pGameOver.isKingdomSaveShown();
    }

    void Update()
    {
    }

    /// <summary>
    /// Ignored while the side log is disabled in the config or while a previous toggle is still
    /// running.
    /// </summary>
    public void toggleSideLog()
    {
        if (DomConfig.isSideLogEnabled() && enableTogleClick)
        {
            enableTogleClick = false;
            StartCoroutine(toggleSideLogDelay());
        }
    }

    /// <summary>
    /// If the log is opening, it is shown and its scroll is reset before the animation starts. Card
    /// input and trash handling are held off during the animation, and the log container is hidden
    /// at the end if it was closing.
    /// </summary>
    IEnumerator toggleSideLogDelay()
    {
        bool wasToggled = sideLogToggled;

        if (!wasToggled)
        {
            sideLog.logContainer.show();
            sideLog.containerParent.SetActive(true);
            sideLog.logContainer.lastLogPosition = -1;
            sideLog.logContainer.fixScroll();
        }

        bool auxInputEnable = pCardManager.pInputEnable;
        bool auxTrashPause = DomClient.i().nodeReceive.pTrashPause;
        pCardManager.pInputEnable = false;
        DomClient.i().nodeReceive.pTrashPause = true;
        // The wait for getDurationFactor after the effect covers both half-length tweens, each 0.5
        // * getDurationFactor, that a two-stage toggle runs.
        yield return new WaitForSeconds(DomSetting.getFlyDuration());

        toggleSideLogEffect();

        yield return new WaitForSeconds(DomSetting.getDurationFactor());

        // Restores the saved values only if the flags still hold what this coroutine set, so
        // changes made by other code during the wait are kept.
        if (DomClient.i().nodeReceive.pTrashPause)
        {
            DomClient.i().nodeReceive.pTrashPause = auxTrashPause;
        }
        if (!pCardManager.pInputEnable)
        {
            pCardManager.pInputEnable = auxInputEnable;
        }

        enableTogleClick = true;

        if (wasToggled)
        {
            sideLog.containerParent.SetActive(false);
        }

        // Uses the state after the toggle, because toggleSideLogEffect already flipped
        // sideLogToggled.
        pChat.setSizeRatio(aspect_ratio, sideLogToggled);
    }

    /// <summary>
    /// Picks one of three animations by comparing width with the target from getSideResizeUI. If
    /// the target equals width minus the log, only the width changes (16:9: 1366 - 260 = 1106). If
    /// the target is clamped above that, the HUD first resizes to the target and then scales
    /// (16:10: resize to 1024, then scale to 970 / 1024 ≈ 0.947). If width is not above the target,
    /// the HUD only scales (4:3).
    /// </summary>
    public void toggleSideLogEffect()
    {
        GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;

        if (width > getSideResizeUI())
        {
            if (getSideResizeUI() == width - sideLog.rectTransform.sizeDelta.x)
            {
                if (sideLogToggled)
                {
                    sideLogToggled = false;
                    iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0f, "time", 0.5f * DomSetting.getDurationFactor(), "onupdate", "resizeUI", "oncomplete", "doneResizing"));
                }
                else
                {
                    sideLogToggled = true;
                    iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.5f * DomSetting.getDurationFactor(), "onupdate", "resizeUI", "oncomplete", "doneResizing"));
                }
            }
            else
            {
                if (sideLogToggled)
                {
                    sideLogToggled = false;
                    // Passed as oncompleteparams, which is delivered to
                    // doneResizingNowRescale(bool?) as its argument: false means the scale has
                    // been undone and the resize back still has to run.
                    bool? resize = false;
                    float toScale = (width - sideLog.rectTransform.sizeDelta.x) / getSideResizeUI();
                    iTween.ValueTo(gameObject, iTween.Hash("from", toScale, "to", 1f, "time", 0.5f * DomSetting.getDurationFactor(), "onupdate", "scaleUI", "oncomplete", "doneResizingNowRescale", "oncompleteparams", resize));
                }
                else
                {
                    sideLogToggled = true;
                    bool? resize = true;
                    // This value is captured again in doneResizingNowRescale after the resize, and
                    // that later value is the one scaleUI uses.
                    originalX = rectTrans.anchoredPosition.x;

                    float scaleValue = (aspect_ratio == ASPECT_RATIO._16_9 || aspect_ratio == ASPECT_RATIO._17_10) ? 1f : 1f;
                    iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", scaleValue, "time", 0.5f * DomSetting.getDurationFactor(), "onupdate", "resizeUI", "oncomplete", "doneResizingNowRescale", "oncompleteparams", resize));
                }
            }
        }
        else
        {
            // For 4:3 this gives (1024 - 260) / 1024 ≈ 0.746.
            float toScale = (width - sideLog.rectTransform.sizeDelta.x) / width;
            if (sideLogToggled)
            {
                sideLogToggled = false;
                iTween.ValueTo(gameObject, iTween.Hash("from", toScale, "to", 1f, "time", 0.5f * DomSetting.getDurationFactor(), "onupdate", "scaleUI", "oncomplete", "doneRescaling"));
            }
            else
            {
                sideLogToggled = true;
                iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", toScale, "time", 0.5f * DomSetting.getDurationFactor(), "onupdate", "scaleUI", "oncomplete", "doneRescaling"));
            }
        }
    }

    /// <summary>
    /// With the side log enabled, narrow screens and 12-supply layouts use doneRescaling, and the
    /// others use doneResizing.
    /// </summary>
    public void initParticlesLayer()
    {
        float OriginalWidth = getOriginalWidth();
        if (DomConfig.isSideLogEnabled())
        {
            if (Camera.main.aspect < 1.7f || pCardManager.isShowing12Supplies())
            {
                doneRescaling();
            }
            else
            {
                doneResizing();
            }
        }
        else
        {
            pParticlesLayer.sizeDelta = new Vector2(OriginalWidth, 768);
            pParticlesLayer.localPosition = new Vector2(0, 0);

            pParticlesLayerCat3.sizeDelta = new Vector2(OriginalWidth, 768);
            pParticlesLayerCat3.localPosition = new Vector2(0, 0);
        }
        // The main particle layer needs a particle level above 1; the Cat3 layer and the card
        // particles need a level above 0.
        pParticlesLayer.gameObject.SetActive(DomConfig.getParticlesEnabled() && DomSetting.getParticlesLevel() > 1);
        pParticlesLayerCat3.gameObject.SetActive( DomConfig.getParticlesEnabled() && DomSetting.getParticlesLevel() > 0);
        pParticlesCards.SetActive(DomConfig.getParticlesEnabled() && DomSetting.getParticlesLevel() > 0);
    }

    /// <summary>
    /// iTween completion callback. In both branches it sets each particle layer to getOriginalWidth
    /// by 768 at the origin, then asks the card manager to update particle positions.
    /// </summary>
    public void doneResizing()
    {
        float OriginalWidth = getOriginalWidth();
        if (sideLogToggled)
        {
            pParticlesLayer.sizeDelta = new Vector2(OriginalWidth, 768);
            pParticlesLayer.localPosition = new Vector2(0, 0);

            pParticlesLayerCat3.sizeDelta = new Vector2(OriginalWidth, 768);
            pParticlesLayerCat3.localPosition = new Vector2(0, 0);
        }
        else
        {
            pParticlesLayer.sizeDelta = new Vector2(OriginalWidth, 768);
            pParticlesLayer.localPosition = new Vector2(0, 0);

            pParticlesLayerCat3.sizeDelta = new Vector2(OriginalWidth, 768);
            pParticlesLayerCat3.localPosition = new Vector2(0, 0);


        }
        pCardManager.updatePosParticles();
    }

    /// <summary>
    /// Completion callback for the scaling tweens. It sets the same layer sizes and positions as
    /// doneResizing.
    /// </summary>
    public void doneRescaling()
    {
        float OriginalWidth = getOriginalWidth();
        if (sideLogToggled)
        {
            pParticlesLayer.sizeDelta = new Vector2(OriginalWidth, 768);
            pParticlesLayer.localPosition = new Vector2(0, 0);


            pParticlesLayerCat3.sizeDelta = new Vector2(OriginalWidth, 768);
            pParticlesLayerCat3.localPosition = new Vector2(0, 0);

        }
        else
        {
            pParticlesLayer.sizeDelta = new Vector2(OriginalWidth, 768);
            pParticlesLayer.localPosition = new Vector2(0, 0);

            pParticlesLayerCat3.sizeDelta = new Vector2(OriginalWidth, 768);
            pParticlesLayerCat3.localPosition = new Vector2(0, 0);


        }
        pCardManager.updatePosParticles();
    }

    /// <summary>
    /// The factor the HUD is scaled by while the log is open on scaled layouts, for example 0.746
    /// on 4:3. Layouts that open the log by shrinking the width get 1.
    /// </summary>
    public float getSideLogResizeScale()
    {
        if (sideLogToggled && (Camera.main.aspect < 1.7f || pCardManager.isShowing12Supplies()))
            return (width - sideLog.rectTransform.sizeDelta.x) / width;
        else
            return 1f;
    }

    /// <summary>
    /// Second stage of the two-stage toggle. When opening, it records the resized anchored X and
    /// scales from 1 to the log-fitting factor. When closing, it recomputes the width from the
    /// camera and resizes back from the target to that width.
    /// </summary>
    public void doneResizingNowRescale(bool? toggled)
    {
        float scaleValue = (width - sideLog.rectTransform.sizeDelta.x) / getSideResizeUI();
        if (toggled.Value)
        {
            originalX = rectTrans.anchoredPosition.x;
            iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", scaleValue, "time", 0.5f * DomSetting.getDurationFactor(), "onupdate", "scaleUI", "oncomplete", "doneRescaling"));
        }
        else
        {
            setWidthProperty();
            float fromValue = 1f;
            iTween.ValueTo(gameObject, iTween.Hash("from", fromValue, "to", 0f, "time", 0.5f * DomSetting.getDurationFactor(), "onupdate", "resizeUI", "oncomplete", "doneRescaling"));
        }
    }

    /// <summary>
    /// Target HUD width while the log is open: 1150 with 12 supplies, otherwise width minus the log
    /// width but never below 1024.
    /// </summary>
    private float getSideResizeUI()
    {
        // 4:3 is treated as its own case and always returns 1024, whatever the side log width is.
        if (aspect_ratio == ASPECT_RATIO._4_3)
            return 1024;
        if(pCardManager.isShowing12Supplies())
            return 1150;

        return (width - sideLog.rectTransform.sizeDelta.x > 1024 ? width - sideLog.rectTransform.sizeDelta.x : 1024);
    }

    /// <summary>
    /// val 0 gives the full width and val 1 gives the target width. Because the centre moves by
    /// half the width change, the left edge stays at 512 - width / 2. The chat follows the centre
    /// and the log sits just past the right edge.
    /// </summary>
    private void resizeUI(float val)
    {
        Vector2 newSizeDelta = rectTrans.sizeDelta;
        newSizeDelta.x = width - (width - getSideResizeUI()) * val;
        rectTrans.sizeDelta = newSizeDelta;

        Vector2 anchoredPosition = rectTrans.anchoredPosition;
        anchoredPosition.x = 512 - (width - getSideResizeUI()) * val / 2;
        rectTrans.anchoredPosition = anchoredPosition;

        Vector3 chatPos = pChat.chatRect.position;
        chatPos.x = anchoredPosition.x;
        pChat.chatRect.position = chatPos;

        Vector3 logPos = sideLog.rectTransform.position;
        logPos.x = anchoredPosition.x + newSizeDelta.x / 2 + sideLog.rectTransform.sizeDelta.x / 2;
        sideLog.rectTransform.position = logPos;
    }

    /// <summary>
    /// Scales the HUD and moves its centre left by half of what the scale removes, so the left edge
    /// stays put. For example, on 4:3 at 0.746, 1024 * 0.254 / 2 ≈ 130 moves the centre to about
    /// 382, and the log fills 764 to 1024.
    /// </summary>
    private void scaleUI(float val)
    {
        rectTrans.localScale = Vector3.one * val;

        Vector2 anchoredPosition = rectTrans.anchoredPosition;
        anchoredPosition.x = originalX - (getSideResizeUI()) * (1 - rectTrans.localScale.x) / 2;
        rectTrans.anchoredPosition = anchoredPosition;

        Vector3 chatPos = pChat.chatRect.position;
        chatPos.x = anchoredPosition.x;
        pChat.chatRect.position = chatPos;

        Vector3 logPos = sideLog.rectTransform.position;
        logPos.x = anchoredPosition.x + (rectTrans.sizeDelta.x / 2) * val + sideLog.rectTransform.sizeDelta.x / 2 ;
        sideLog.rectTransform.position = logPos;
    }

    /// <summary>
    /// Opening the chat also stops the notification pulse and destroys any chat particle effect.
    /// </summary>
    public void showChat()
    {
        if (pChat.gameObject.activeSelf)
        {
            pChat.gameObject.SetActive(false);
        }
        else
        {
            stopChatNotificationAnimation();
            pChat.showChat();
            if (pChat.pParticleChat != null)
            {
                Destroy(pChat.pParticleChat);
                pChat.pParticleChat = null;
            }
        }
    }

    /// <summary>
    /// Adds the button's local position to its container's local position, which gives the button's
    /// position in the container's parent space; scale and pivot are not applied.
    /// </summary>
    public Vector3 getPosParticleChat()
    {
        RectTransform rectButton = pMenu.chatBtn.GetComponent<RectTransform>();
        RectTransform rectContainer = pMenu.chatBtn.transform.parent.gameObject.GetComponent<RectTransform>();
        return new Vector3(rectContainer.localPosition.x + rectButton.localPosition.x, rectContainer.localPosition.y + rectButton.localPosition.y , 0);
    }

    /// <summary>
    /// This tween and reverseChatNotificationAnimation start each other on completion, so the
    /// button pulses white to orange and back, one second each way, until
    /// stopChatNotificationAnimation stops both by name.
    /// </summary>
    public void startChatNotificationAnimation()
    {
        iTween.ValueTo(gameObject, iTween.Hash("name", "startChatColorAnimation", "from", 0f, "to", 1f, "time", 1f, "onupdate", "chatColorUpdate", "oncomplete", "reverseChatNotificationAnimation"));
    }

    void reverseChatNotificationAnimation()
    {
        iTween.ValueTo(gameObject, iTween.Hash("name", "reverseChatColorAnimation", "from", 1f, "to", 0f, "time", 1f, "onupdate", "chatColorUpdate", "oncomplete", "startChatNotificationAnimation"));
    }

    public void stopChatNotificationAnimation()
    {
        iTween.StopByName(gameObject, "startChatColorAnimation");
        iTween.StopByName(gameObject, "reverseChatColorAnimation");
        // Stopping can leave the colour at any point of the pulse, so it is reset to white here.
        pMenu.chatBtn.image.color = Color.white;
    }

    void chatColorUpdate(float c)
    {
        // Color components are in the 0 to 1 range: orange is 255, 110, 0 out of 255.
        pMenu.chatBtn.image.color = Color.Lerp(Color.white, new Color(1f, 110f / 255f, 0f), c);
    }

    /// <summary>
    /// Reveal panels use slots 0 and 1. Each visible panel that sits on the current slot flips it.
    /// For example, with the global reveal at 0, a request for 0 returns 1.
    /// </summary>
    public int getPosReveal(int pos = 0)
    {
        if (pGlobalReveal.isVisible() && pos == pGlobalReveal.getPos())
        {
            pos = (pos + 1) % 2;
        }
        if (pGlobalRevealBlackMarket.isVisible() && pos == pGlobalRevealBlackMarket.getPos())
        {
            pos = (pos + 1) % 2;
        }
        if (pGlobalRevealTwo.isVisible() && pos == pGlobalRevealTwo.getPos())
        {
            pos = (pos + 1) % 2;
        }
        return pos;
    }

    public bool isViewGlobalReveal()
    {
        return pGlobalReveal.isVisible();
    }
    public void setViewGlobalReveal(bool value)
    {
        pGlobalReveal.setVisible(value);
    }
    public bool isViewGlobalRevealBlackMarket()
    {
        return pGlobalRevealBlackMarket.isVisible();
    }
    public void setViewGlobalRevealBlackMarket(bool value)
    {
        pGlobalRevealBlackMarket.setVisible(value);
    }
    public void clickGlobalRevealBlackMarket()
    {
        pGlobalRevealBlackMarket.clickReveal();
    }
    public void setViewGlobalRevealTwo(bool value)
    {
        pGlobalRevealTwo.setVisible(value);
    }

    public void switchSupplyPages()
    {
        pCardManager.switchSupplyPages();
    }

    /// <summary>
    /// The player argument indexes pPlayers directly; an out-of-range value throws.
    /// </summary>
    public void setPlayerAvatarStates(string state, int player)
    {
        pPlayers[player].setPlayerAvatarStates(state);
    }

    public void setJourneyToken(int player, bool value)
    {
        pPlayers[player].setPlayersJourneyToken(player, value);
    }

    public void setCounterValue(string id, int player, int value)
    {
        pPlayers[player].setCounterValue(id, value);
    }

    /// <summary>
    /// Only the first pNumPlayers rows are searched, and the result is -1 when no name matches.
    /// </summary>
    public int getPlayerIndex(string playerName)
    {
        for (int i = 0; i < pNumPlayers; i++)
        {
            if (playerName == pPlayers[i].pName)
            {
                return i;
            }
        }
        return -1;
    }

    public void setPlayersPenaltyToken(int player, string type, bool value)
    {
        pPlayers[player].setPlayersPenaltyToken(player, type,value);
    }
}
