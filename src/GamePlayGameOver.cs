/*
 * Drives the game-over screen. setScore builds one row per player from a prefab, derives the title
 * from resign and quit flags and ranks, records campaign progress on a win, and lays out the
 * empty-pile cards; gameFinishedSetup then toggles the rematch and save-kingdom buttons. Saving a
 * kingdom is a two-step exchange: clickSaveKingdom sends a checkCardsOwnership request and shows a
 * loading indicator, and onCheckCardsOwnerShipResult either opens the save dialog or shows one
 * randomly picked unowned card with a route to the store. The challenge button replays the
 * campaign level, starts a campaign rematch or requests a multiplayer rematch, depending on
 * tutorial and campaign state.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GamePlayGameOver : MonoBehaviour
{
    public List<string> listEmpty;
    public Text pTitle;
    public GamePlayGameOverPlayer pPrefabPlayer;
    [SerializeField] private RectTransform pPanelButtons;
    public RectTransform pEmptyPiles;
    public GameObject challengeButton;

	[SerializeField] private GameObject kingdomSaveButton;
	[SerializeField] private RectTransform scrollViewRectTransform;
	[SerializeField] private RectTransform verticalScrollbarRectTransform;
	[SerializeField] private GamePlaySaveKingdomDialog kingdomSaveDialog;
	[SerializeField] private GameObject unownedCardDialog;
	[SerializeField] private Text unownedCardMessage;
	[SerializeField] private StoreTopZoomCard unownedCardZoom;
	private string unownedCard;
	private string unownedSet;

	private StoreTopMenu store;

    /// <summary>
    /// Phone layout raises and shortens the scroll view to height 485 and scales the button panel
    /// by 1.5.
    /// </summary>
    private void Awake()
    {
        if (DomConfig.isPhone())
        {
            scrollViewRectTransform.localPosition = new Vector3(scrollViewRectTransform.localPosition.x,
                35,
                scrollViewRectTransform.localPosition.z);
            scrollViewRectTransform.sizeDelta = new Vector2(scrollViewRectTransform.sizeDelta.x, 485);

            pPanelButtons.localScale = new Vector3(1.5f, 1.5f, 1.0f);
        }
    }

    private bool tutorial;
    private List<DataGameOverPlayer> players;
    private bool challengeSent;

    /// <summary>
    /// Leaves the chat conversation by joining an empty one, then loads level 1; the ad controller
    /// is notified only outside the tutorial.
    /// </summary>
    public void clickContinue()
    {
        DomClient.i().joinConversation(string.Empty);
        DomUser.i().isContinueButton = true;
        DomClient.i().pLoading.loadLevel(1, 1f);

        if (tutorial == false)
        {
            DomClient.i().pAATKitController.mContinue();
        }
    }

    /// <summary>
    /// challengeSent makes the button act once per game-over screen; only setScore clears it.
    /// </summary>
    public void clickChallenge()
    {
        if (challengeSent)
            return;
        challengeSent = true;
        if (tutorial)
        {
            // Tutorial path: asks the controller to replay the current campaign level with favors
            // 0, starting game-message polling before the request is sent.
            string jsonStr =
                "{\"message\": \"playCampaign\", " +
                "\"set\":\"" + DomUser.i().currentSet + "\", " +
                "\"act\":\"" + DomUser.i().currentAct + "\", " +
                "\"level\":" + DomUser.i().currentLevel + ", " +
                "\"favors\":0}";
            DomClient.startPollingGameMessages();
            DomClient.i().conn.sendController(jsonStr);
        }
        else if (DomUser.i().isCampaignGame)
        {
            // Campaign path: sets the rematch flag and then reuses the ordinary continue flow.
            DomUser.i().isCampaignGameRematch = true;
            DomClient.i().pAATKitController.mRematch();
            clickContinue();
        }
        else
        {
            // Multiplayer path: builds a JSON array of every other player's name, escaped with
            // cleanForJSON; the comma flag stays true until the first name is written. Example:
            // opponents A and B give ["A", "B"].
            challengeButton.SetActive(false);
            string str = "[";
            bool comma = true;
            foreach (var player in players)
            {
                if (player.pName != DomUser.i().playerName)
                {
                    if (!comma)
                        str += ", ";
                    comma = false;
                    str = str + '\"' + DomUtils.cleanForJSON(player.pName) + '\"';
                }
            }
            str += "]";

            DomClient.i().rematch(str);
        }
    }

    public void clickLog()
    {
        GamePlayHud.i().pLog.setLog();
    }

    public void clickChat()
    {
        GamePlayHud.i().showChat();
    }

    public bool isKingdomSaveShown()
    {
        return this.kingdomSaveDialog.gameObject.activeSelf;
    }

    /// <summary>
    /// Each card name is written with a trailing comma and the last character is cut before the
    /// array is closed; the reply arrives in onCheckCardsOwnerShipResult, which hides the
    /// indicator.
    /// </summary>
    public void clickSaveKingdom()
    {
        string json = "{\"message\":\"checkCardsOwnership\", \"cards\":[";
		if (GameManager.kingdomCards != null)
		{
			foreach (string s in GameManager.kingdomCards)
			{
				json += '\"' + s + "\",";
			}
		}
		else
		{
			Debug.LogError("Kingdom list is null!");
		}

		// Remove the extraneous , from the JSON string
        json = json.Substring(0, json.Length - 1); 

        json += "]}";

        DomClient.i().conn.sendController(json);

        NotificationUI.ShowLoadingIndicatorDefault(disableBackground: false);
    }

    /// <summary>
    /// Opens the save kingdom dialog if users have all the kingdom cards.
    /// </summary>
    private void openSaveKingdomDialog()
    {
        this.kingdomSaveDialog.show();
    }

    /// <summary>
    /// A missing unownedCards entry means every kingdom card is owned; otherwise one set is picked
    /// at random from the reply and then one card from it.
    /// </summary>
    public void onCheckCardsOwnerShipResult(JSONNode data)
    {
        NotificationUI.HideLoadingIndicator(disableBackground: true);

        if (data["unownedCards"] == null)
        {
            openSaveKingdomDialog();
        }
        else
        {
            JSONArray unownedCardsJsonArray = data["unownedCards"].AsArray;
			int setIndex = UnityEngine.Random.Range(0, unownedCardsJsonArray.Count);
			JSONNode set = unownedCardsJsonArray[setIndex];
			unownedSet = set["name"].Value;

			if (this.unownedSet == "adventures") //special case: if we don't have all of adventures, random card will often be adventures event. We don't want this to be the case, so we special case it to ensure a non-event card show up in dialog.
			{
				// If every card in the set is an event, the loop ends with the last card chosen.
				foreach (string s in set["cards"].AsArray)
				{
					unownedCard = s;
					if (!DataManager.i().getDataCard(unownedCard).isEvent())
						break;
				}
			}
			else
			{
				int index = UnityEngine.Random.Range(0, set["cards"].Count);
				unownedCard = set["cards"][index].Value;
			}

            if (DataManager.i().getDataCard(unownedCard).isEvent()) //adventures event is too big to fit the zoom card, so we want to shrink it.
            {
                unownedCardZoom.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            }
            else
            {
                unownedCardZoom.transform.localScale = Vector3.one;
            }

            setupUnownedCardDialog();
        }
    }

    /// <summary>
    /// The message names the card in {0} and its set in {1}; the zoom card is shown with clicks
    /// disabled.
    /// </summary>
    private void setupUnownedCardDialog()
    {
        string format = "You can't save this kingdom because you don't own all the cards. " +
			"This kingdom contains the {0} ";
		DataCard markedCard = DataManager.i().getDataCard(unownedCard);
		format += "card from {1}, which you do not own.";
		unownedCardMessage.text = string.Format(format, markedCard.pName, unownedSet);
        unownedCardZoom.setEnableClick(false);
        unownedCardZoom.setCard(unownedCard);
        unownedCardDialog.SetActive(true);
    }

    public void clickUnownedCardDialogOKButton()
    {
        unownedCardDialog.SetActive(false);
    }

    /// <summary>
    /// Loads the store prefab for the platform, stretches it over this panel with zero offsets, and
    /// opens it at the unowned card's set, or at the promo view when that set is Promos.
    /// </summary>
    public void clickUnownedCardStoreButton()
    {
        unownedCardDialog.SetActive(false);
        GameObject store;
        if (DomConfig.isPhone())
            store = Instantiate(Resources.Load("Prefab/StoreTopMenuPhone", typeof(GameObject))) as GameObject;
        else
            store = Instantiate(Resources.Load("Prefab/StoreTopMenu", typeof(GameObject))) as GameObject;
        store.transform.SetParent(this.transform);
        store.transform.SetAsLastSibling();

        RectTransform dialog = store.GetComponent<RectTransform>();
        dialog.offsetMin = Vector2.zero;
        dialog.offsetMax = Vector2.zero;

        store.SetActive(true);
        this.store = store.GetComponent<StoreTopMenu>();
        this.store.setProducts(DomUser.i().getDucats(), DomUser.i().getProducts());
        if (unownedSet != "Promos")
        {
            this.store.pSetInfo.setView(unownedSet);
        }
        else
        {
            this.store.pPromoCards.setView();
        }
    }

    /// <summary>
    /// Clones the row prefab under the prefab's own parent and names the clone after the player id
    /// passed in.
    /// </summary>
    private GamePlayGameOverPlayer createPlayer(int index)
    {
        Transform transform = Instantiate(pPrefabPlayer.transform, pPrefabPlayer.transform.position, Quaternion.Euler(0, 0, 0));
        GamePlayGameOverPlayer player = transform.GetComponentInChildren<GamePlayGameOverPlayer>();
		if (player == null || pPrefabPlayer == null || pPrefabPlayer.transform == null)
		{
			Debug.LogError("Something's wrongfully null here");
		}
        DomUtils.AddParentLast(player.transform, pPrefabPlayer.transform.parent);
        player.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        player.gameObject.SetActive(true);
        player.name = "player" + index;

        return player;
    }

    /// <summary>
    /// The player whose swapped index is 0 is the local player; every other player's resign and
    /// quit flags count for opponents, and quitters get the X mark on their avatar.
    /// </summary>
    public void setScore(bool _tutorial, List<DataGameOverPlayer> _players)
    {
        challengeSent = false;

        tutorial = _tutorial;

        players = _players;
        bool thisPlayerResign = false;
        bool otherResign = false;
        bool thisPlayerQuit = false;
        bool otherQuit = false;
        int notWinners = 0;
        int localRank = 1;

        foreach (DataGameOverPlayer player in players)
        {
            GamePlayGameOverPlayer playerUI = createPlayer(player.pId);
            playerUI.setScore(player);
            if (player.pRank > 1)
                ++notWinners;

            if (DomClient.i().nodeReceive.getSwapPlayer(player.pId) == 0)
            {
                thisPlayerResign = player.pResign;
                thisPlayerQuit = player.pQuit;
                localRank = player.pRank;
            }
            else
            {
                if (player.pResign)
                {
                    otherResign = true;
                }
                if (player.pQuit)
                {
                    otherQuit = true;
                    playerUI.pImgAvatarX.gameObject.SetActive(true);
                }
            }
        }
        // With three rows or fewer the scrollbar is destroyed; otherwise the scrollbar moves 10
        // right and the scroll view 10 left to make room.
        if (players.Count <= 3)
        {
            Destroy(verticalScrollbarRectTransform.gameObject);
        }
        else
        {
            verticalScrollbarRectTransform.localPosition += new Vector3(10, 0, 0);
            scrollViewRectTransform.localPosition -= new Vector3(10, 0, 0);
        }

        pPrefabPlayer.gameObject.SetActive(false);

        // Title priority runs own resign, opponent resign, own quit, opponent quit; a tie (nobody
        // ranked above 1) or a local rank above 1 overrides them all. Example: a local player who
        // resigned and ranked 2 sees Game Over.
        string title = "You Win!";
        if (thisPlayerResign)
        {
            title = "You Resign";
        }
        else if (otherResign)
        {
            title = "Opponent Resigned";
        }
        else if (thisPlayerQuit)
        {
            title = "You Quit";
        }
        else if (otherQuit)
        {
            title = "Opponent Quit";
        }

        if (notWinners == 0)
            title = "Tie Game";
        else if (localRank > 1)
            title = "Game Over";


        DomUser user = DomUser.i();
        // Winning a campaign level unlocks the next one; a guest's progress is also saved locally.
        if (title == "You Win!" && user.isCampaignGame)
        {
            if (!LoginManager.i().isLoggedInFullUser)
            {
                // The stored value is the next level, currentLevel + 1.
                CampaignProgressManager.Instance.saveCampaignProgress(user.currentSet, user.currentAct, user.currentLevel + 1);
            }

            DomClient.i().pAATKitController.mUpdateProgress(user.currentSet, user.currentAct, user.currentLevel + 1);
        }

        pTitle.text = title;

        setEmptyPiles();

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Each name in listEmpty becomes a 53 by 80 card, placed 70 units apart starting at
    /// pEmptyPiles and scaled to its size, so a 106-wide marker gives x scale 2; the marker itself
    /// is then hidden.
    /// </summary>
    private void setEmptyPiles()
    {
        int len = listEmpty.Count;
        float spaceX = 70;
        for (int i = 0; i < len; i++)
        {
            Transform transform = Instantiate(CardBuilderCardManager.i().cardPrefab, this.transform.position, Quaternion.Euler(0, 0, 0));
            CardBuilderCard card = transform.GetComponentInChildren<CardBuilderCard>();

            DomUtils.AddParentLast(card.transform, pEmptyPiles.transform.parent);
            card.transform.localPosition = new Vector3(0, 0, 0);
            card.transform.localRotation = Quaternion.Euler(0, 0, 0);
            card.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            card.pWidth = 53;
            card.pHeight = 80;
            card.setCard(listEmpty[i]);
            card.setDisplayMode("FRONT");
            card.transform.localPosition = pEmptyPiles.localPosition + new Vector3(spaceX * i, 0, 0);
            card.transform.localScale = new Vector3(pEmptyPiles.sizeDelta.x / card.pWidth, pEmptyPiles.sizeDelta.y / card.pHeight, 1.0f);

            setClickButtons(card);

        }

        pEmptyPiles.gameObject.SetActive(false);
    }

    /// <summary>
    /// Saving a kingdom is offered only to full logged-in users even when the server allows it.
    /// </summary>
    public void gameFinishedSetup(bool rematchAvailable, bool saveKingdomAvailable)
    {
        challengeButton.SetActive(rematchAvailable);
        kingdomSaveButton.SetActive(saveKingdomAvailable && LoginManager.i().isLoggedInFullUser);
    }

    /// <summary>
    /// Clicking a pile card opens that card in the HUD zoom view.
    /// </summary>
    private void setClickButtons(CardBuilderCard card)
    {
        Button button = card.gameObject.AddComponent<Button>();
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(delegate ()
        {
            GamePlayHud.i().pZoomCard.setCardId(card.pId);
        });
    }
}
