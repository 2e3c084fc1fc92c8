/*
 * Builds and tears down the pre-game screen for a campaign level: title, story, up to twelve
 * kingdom cards, fanned user and bot decks, avatars, the favors panel and an animated
 * rules-variant line. setupCampaignPrescreen fills the screen and Close destroys everything it
 * created, and the two must alternate, because setup refuses to run again while kingdom cards
 * exist. The screen's camera sits behind until the first frame is drawn, and drops back again
 * while the ducats store is open. favorCount and maxFavors track favors chosen for extra turns
 * against favors owned; button clicks and purchase callbacks update both, along with the text
 * shown.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class CampaignPreScreen : ScreenWithBackButton {
	public delegate void OnCampaignPreScreenClose();
	public OnCampaignPreScreenClose closeDelegate;

    [SerializeField] private Canvas canvas;

    [SerializeField] private BlurOptimized blur;
    [SerializeField] private Text title;
    [SerializeField] private Text story;
    [SerializeField] private GameObject goZoomStory;
    [SerializeField] private GameObject btnZoomStory;
    [SerializeField] private Text zoomStory;
    [SerializeField] private Text userName;
    [SerializeField] private Text botName;
    [SerializeField] private Image userAvatar;
    [SerializeField] private Image botAvatar;
    [SerializeField] private GameObject favorsPanel;
    [SerializeField] private Text favorText;
    [SerializeField] private Text variantText;
    [SerializeField] private Outline variantTextOutline;
    /// <summary>
    /// Read in Awake; it is the start colour for the outline shine lerp and is restored when the
    /// animation stops.
    /// </summary>
    Color outlineStartColor;
    [SerializeField] private Color outlineShineColor;

    /// <summary>
    /// Number of favors committed to extra turns on this opening, returned by getSelectedFavors.
    /// </summary>
    int favorCount = 0;
    /// <summary>
    /// Favors the user owns for this screen; it rises by one per ducats purchase and by ten per
    /// standalone purchase.
    /// </summary>
    int maxFavors = 0;
    [SerializeField] private RectTransform kingdomGrid;
    [SerializeField] private RectTransform userCardsParent;
    [SerializeField] private RectTransform botCardsParent;
    public StoreCard storeCardPrefab;
    public GameObject counterPrefab;
    public Button ducatsStoreCloseButton;
    [SerializeField] private Camera preScreenCamera;

    List<StoreCard> kingdom = new List<StoreCard>();
    List<StoreCard> userCards = new List<StoreCard>();
    List<StoreCard> botCards = new List<StoreCard>();
    List<GameObject> counters = new List<GameObject>();

    [SerializeField]
    private GameObject termsOfServices;

    #region Ducats
    [SerializeField]
    private GameObject ducatsPanel;
    [SerializeField]
    private Text ducatsCount;
    [SerializeField]
    private StoreTopZoomCard zoom;

    public Button playButton;
    #endregion

    /// <summary>
    /// Missing references fall back to the main camera's blur and to the camera tagged
    /// PreScreenCamera, and the canvas is then rendered through that camera.
    /// </summary>
    void Awake() {
        outlineStartColor = variantTextOutline.effectColor;
        btnZoomStory.SetActive(DomConfig.isPhone());

        if (blur == null) {
            blur = Camera.main.GetComponent<BlurOptimized>();
        }
        
        if (preScreenCamera ==null) {
            preScreenCamera = GameObject.FindGameObjectWithTag("PreScreenCamera").GetComponent<Camera>();
        }

        canvas.worldCamera = preScreenCamera;
    }

    public void clickZoomStory() {
        goZoomStory.SetActive(true);
    }

	public override void closeScreen() {
		Close();
	}

    /// <summary>
    /// Moves events to the front and keeps relative order within each group, e.g. [A, E1, B, E2]
    /// becomes [E1, E2, A, B]. With the setting off, the same list instance is returned.
    /// </summary>
    public List<DataCard> getSortEvents(List<DataCard> list) {
        if (DomSetting.isEventsBefore()) {
            List<DataCard> tmp = new List<DataCard>();
            foreach (DataCard dcard in list) {
                if (dcard.isEvent()) {
                    tmp.Add(dcard);
                }
            }

            foreach (DataCard dcard in list) {
                if (!dcard.isEvent()) {
                    tmp.Add(dcard);
                }
            }

            return tmp;
        } else {
            return list;
        }
    }

    public void setupCampaignPrescreen(string set, int act, int level, string storyText, string[] kingdomDeck, SortedList<string, int> userDeck, SortedList<string, int> botDeck, string botNameText,
    string botAvatarID, int favors, string variantKey, int? optionalVariantInt, string variantCard) {

        // A screen that is active but has no kingdom cards (already closed) falls through and is
        // filled again.
        if (!gameObject.activeSelf) {
            gameObject.SetActive(true);
        } else if (kingdom.Count > 0) {
            //this can happen if a user clicks too fast on a bunch of buttons
            //we want to prevent a lot of these and only bring up the first
            //but also allow the user to close and reopen the prescreen
            return;
        }

        blur.enabled = true;
        // Held behind other cameras until waitToDisplayPreScreen raises it to depth 4 at the end
        // of the frame.
        preScreenCamera.depth = -1;

        title.text = set+": Act "+act+", Game "+level;
        story.text = storyText;
        zoomStory.text = storyText;
        botName.text = botNameText;
        userName.text = DomUser.i().playerName;

        if (String.IsNullOrEmpty(userName.text)) {
            userName.text = "Guest";
        }

        List<DataCard> dataCards = new List<DataCard>();
        foreach (string kingdomCard in kingdomDeck) {
            DataCard data = DataManager.i().getDataCard(kingdomCard);
            dataCards.Add(data);
        }

        // Ordered by DataCard.CompareTo first, so events and non-events each keep this order after
        // getSortEvents.
        dataCards.Sort(delegate (DataCard dc1, DataCard dc2) { return dc1.CompareTo(dc2); });

        dataCards = getSortEvents(dataCards);
            
        // At most twelve kingdom cards are shown; any beyond that are dropped.
        for (int i = 0; i < dataCards.Count && i < 12; i++) {

            string card = dataCards[i].pId;

            GameObject newCard = Instantiate(storeCardPrefab.gameObject);
            StoreCard storeCard = newCard.GetComponent<StoreCard>();
            storeCard.setCard(card);
            newCard.SetActive(true);
            newCard.transform.SetParent(kingdomGrid);
            kingdom.Add(storeCard);

            UIUtils.resetScales(newCard.transform);

            Button storeCardButton = storeCard.gameObject.GetComponent<Button>();
            // storeCard is declared inside the loop, so each lambda captures its own card and each
            // button zooms the card it belongs to.
            storeCardButton.onClick.AddListener( () => { zoomCard(storeCard); });
        }

        int counter = 0;
        // SortedList keys iterate in sorted order, so card i of n gets fan slot i from
        // getDataFan(i, n, 620).
        foreach (string card in userDeck.Keys) {
            GameObject newCard = Instantiate(storeCardPrefab.gameObject);
            StoreCard storeCard = newCard.GetComponent<StoreCard>();
            storeCard.pIsFullCard = true;
            storeCard.setCard(card);
            newCard.SetActive(true);
            newCard.transform.SetParent(base.transform);
            userCards.Add(storeCard);

            UIUtils.resetScales(newCard.transform);

            RectTransform rt = newCard.GetComponent<RectTransform>();
            rt.sizeDelta = new Vector2(424, 640);
            // The card is first parented to the screen so resetScales can run, then moved into the
            // deck area with its scale forced back to one.
            rt.SetParent(userCardsParent);
            rt.localScale = Vector3.one;
            DataCardFan fan = DomUtils.getDataFan(counter, userDeck.Count, 620);
            counter++;
            rt.rotation = Quaternion.Euler(fan.pRot);
            rt.localPosition = fan.pPos;

            // The count badge appears only for duplicates; for example, a value of 3 shows "3" on
            // a single fanned card.
            if (userDeck[card] > 1) {
                storeCard.optionalCardCounter.SetActive(true);
                storeCard.optionalCardCounter.transform.localScale = new Vector3(5.714286f, 5.714286f, 1f);
                storeCard.optionalCardCounter.GetComponentInChildren<Text>().text = userDeck[card].ToString();
            } else {
                storeCard.optionalCardCounter.SetActive(false);
            }
        }

        counter = 0;
        foreach (string card in botDeck.Keys) {
            GameObject newCard = Instantiate(storeCardPrefab.gameObject);
            StoreCard storeCard = newCard.GetComponent<StoreCard>();
            storeCard.pIsFullCard = true;
            storeCard.setCard(card);
            newCard.SetActive(true);
            storeCard.transform.SetParent(base.transform);
            botCards.Add(storeCard);

            UIUtils.resetScales(newCard.transform);
            
            RectTransform rt = newCard.GetComponent<RectTransform>();
            rt.sizeDelta = new Vector2(424, 640);
            rt.SetParent(botCardsParent);
            rt.localScale = Vector3.one;
            DataCardFan fan = DomUtils.getDataFan(counter, botDeck.Count, 620);
            counter++;
            rt.eulerAngles = fan.pRot;
            rt.localPosition = fan.pPos;

            if (botDeck[card] > 1) {
                storeCard.optionalCardCounter.SetActive(true);
                storeCard.optionalCardCounter.transform.localScale = new Vector3(5.714286f, 5.714286f, 1f);
                storeCard.optionalCardCounter.GetComponentInChildren<Text>().text = botDeck[card].ToString();
            } else {
                storeCard.optionalCardCounter.SetActive(false);
            }
        }

        // Close resets the grid to unit scale, so each opening shows it at 0.75.
        kingdomGrid.localScale = kingdomGrid.localScale*0.75f;

        string avatar;
        // Users who are not full users get a fixed avatar id.
        if (LoginManager.i().isLoggedInFullUser) {
            avatar = DomUser.i().pAvatar;
        } else {
            avatar = "fca2cf0ac68487a6730b4a3768e1e9fc5e9e621b";
        }

        // Both sprite sheets load as coroutines, so the avatars can appear after the rest of the
        // screen.
        StartCoroutine(setAvatarBodyFromBundle(userAvatar, avatar+"_3_SpriteSheet"));
        StartCoroutine(setAvatarBodyFromBundle(botAvatar, botAvatarID+"_3_SpriteSheet"));

        // Terms of service are hidden here and shown only in the full-user branch below.
        termsOfServices.SetActive(false);

        if (LoginManager.i().isLoggedInFullUser) {
            favorsPanel.SetActive(true);
            ducatsPanel.SetActive(false);
            termsOfServices.SetActive(true);

            maxFavors = favors;
            if (favors == 1) {
                favorText.text = string.Format("You have {0} favor to use for extra turns", favors);
            } else {
                favorText.text = string.Format("You have {0} favors to use for extra turns", favors);
            }
            favorCount = 0;

            // With at least one favor the button offers an extra turn; with none it offers a
            // purchase.
            SetDucatsButton(favors > 0);
        } else {
            favorsPanel.SetActive(false);
            ducatsPanel.SetActive(false);
        }

        //set variant
        if (!string.IsNullOrEmpty(variantKey)) {
            // The variant line starts fully transparent and fades in over 2.5 s through
            // colorAlphaUpdate; the outline shine is delayed by the same 2.5 s so it begins once
            // the text is visible.
            Color varCol = variantText.color;
            varCol.a = 0f;
            variantText.color = varCol;

            variantText.text = getCampaignVariantText(variantKey, optionalVariantInt, variantCard);
            // Also appended, in a coloured rich-text tag, to the enlarged story view.
            zoomStory.text += "\n<color=#e2e2afff>"+variantText.text+"</color>";

            iTween.ValueTo(gameObject, iTween.Hash("from", 0f,
				"to", 1f,
				"time", 2.5f,
				"easetype", iTween.EaseType.easeInOutQuad,
				"onupdate", "colorAlphaUpdate"));

            startVariantTextAnimation();
        } else {
            variantText.text = String.Empty;
        }

        ducatsCount.text = DomUser.i().getDucats().ToString();

        StartCoroutine(waitToDisplayPreScreen());
    }

    /// <summary>
    /// Waits until the end of the frame, after the UI built above has been drawn, before bringing
    /// the camera forward.
    /// </summary>
    IEnumerator waitToDisplayPreScreen() {
        yield return new WaitForEndOfFrame();
        preScreenCamera.depth = 4;
    }

    private void startVariantTextAnimation() {
        // Passed to onCompleteAnimation through iTween's oncompleteparams, which is how it knows
        // which direction just finished.
        bool? inverse = false;
        iTween.ValueTo(gameObject, iTween.Hash("delay", 2.5f,
            "from", 0f,
            "to", 1f,
            "time", 2f,
            "easetype", iTween.EaseType.easeInOutQuad,
            "onupdate", "colorLerpUpdate",
            "oncompletetarget", gameObject,
            "oncomplete", "onCompleteAnimation",
            "oncompleteparams", inverse));
    }

    private void startInverseVariantTextAnimation() {
        bool? inverse = true;
        iTween.ValueTo(gameObject, iTween.Hash("from", 1f,
            "to", 0f,
            "time", 2f,
            "easetype", iTween.EaseType.easeInOutQuad,
            "onupdate", "colorLerpUpdate",
            "oncompletetarget", gameObject,
            "oncomplete", "onCompleteAnimation",
            "oncompleteparams", inverse));
    }

    /// <summary>
    /// Stops every iTween on this object, including a fade still running, and resets the counter so
    /// the next opening shines again.
    /// </summary>
    private void stopVariantTextAnimation() {
        iTween.Stop(gameObject);
        pingPongCount = 0;
        variantTextOutline.effectColor = outlineStartColor;
    }

    public void colorLerpUpdate(float val) {
        variantTextOutline.effectColor = Color.Lerp(outlineStartColor, outlineShineColor, val);
    }

    public void colorAlphaUpdate(float val) {
        Color color = variantText.color;
        color.a = val;
        variantText.color = color;
    }

    private int pingPongCount = 0;
    
    /// <summary>
    /// Trace: forward ends (count 0), reverse starts and count becomes 1; reverse ends, forward
    /// starts and count becomes 2; forward ends and the count stops it. The outline therefore
    /// shines, fades, shines again and stays at the shine colour.
    /// </summary>
    public void onCompleteAnimation(bool? inverse) {
        if (pingPongCount > 1) { return; }
        if (inverse.Value) {
            startVariantTextAnimation();
        } else {
            startInverseVariantTextAnimation();
        }
        pingPongCount++;
    }
    
    public void zoomCard(StoreCard card) {
        zoom.setCard(card.pName);
    }

    /// <summary>
    /// Clearing kingdom is what allows setupCampaignPrescreen to run again. The grid scale is
    /// restored so the next 0.75 reduction starts from one. closeDelegate runs after the object is
    /// deactivated but before the animations are stopped.
    /// </summary>
    public void Close() {

        ScreenWithBackButton.removeFromStack(this);

        foreach (StoreCard storeCard in kingdom) {
            Destroy(storeCard.gameObject);
        }
        kingdom.Clear();

        foreach (StoreCard storeCard in userCards) {
            Destroy(storeCard.gameObject);
        }
        userCards.Clear();

        foreach (StoreCard storeCard in botCards) {
            Destroy(storeCard.gameObject);
        }
        botCards.Clear();

        foreach (GameObject counter in counters) {
            Destroy(counter);
        }
        counters.Clear();

        userAvatar.sprite = null;
        botAvatar.sprite = null;

        blur.enabled = false;

        kingdomGrid.localScale = Vector3.one;

        gameObject.SetActive(false);

        if (closeDelegate!=null) {
            closeDelegate.Invoke();
        }

        stopVariantTextAnimation();

    }

    public int getSelectedFavors() {
        return favorCount;
    }

    /// <summary>
    /// Polls once per frame and stops as soon as the asset manager is ready or the avatarbody
    /// bundle is loaded. A missing sprite leaves the image unchanged, which is null after Close.
    /// </summary>
    IEnumerator setAvatarBodyFromBundle(Image img, String avatar) {
        DomClient dc = DomClient.i();
        while (!dc.assetManager.IsReady && !dc.assetManager.IsLoadedAsset("avatarbody")) {
            yield return null;
        }

        Sprite sprite = dc.assetManager.GetAssetFromBundle<Sprite>("avatarbody", avatar);

        if (sprite != null) {
            img.sprite = sprite;
        }
    }

    /// <summary>
    /// Unknown keys give an empty string, as do handSize, extraTurnsAtStart and extraActionsAtStart
    /// without optionalInt. For example, extraTurnsAtStart with 2 gives "...you get 2 extra turns
    /// at the start of the game."
    /// </summary>
    string getCampaignVariantText(string key, int? optionalInt, string card) {

        string varText = String.Empty;

        switch (key) {
            case "sixteenProvinces":
                varText = "In this rules variant the supply starts with 16 Provinces.";
                break;
            case "sixteenGardens":
                varText = "In this rules variant the supply starts with 16 Gardens.";
                break;
            case "gainCopper":
                varText = "In this rules variant you gain a copper with every turn.";
                break;
            case "royalSealOnGain":
                varText = "In this rules variant when you gain an Action or Treasure costing 1 or more coins, put it in your deck.";
                break;
            case "throneRoomAtStart":
                varText = "In this rules variant the first action is played twice, as if a Throne Room had been played at the start.";
                break;
            case "highwayAtStart":
                varText = "In this rules variant all cards cost 1 less, as if a Highway had been played at the start.";
                break;
            case "trashAtStart":
                varText = "In this rules variant you must trash a card at the start of every turn.";
                break;
            case "trashAtStartOptional":
                varText = "In this rules variant at the start of every turn you may trash a card.";
                break;
            case "handSize":
                if (optionalInt!=null) {
                    varText = string.Format("In this rules variant your hand consists of {0} cards, not 5.", optionalInt);
                }
                break;
            case "extraTurnsAtStart":
                if (optionalInt!=null) {
                    if (optionalInt == 1 && optionalInt!=null) {
                        varText = string.Format("In this rules variant you get {0} extra turn at the start of the game.", optionalInt);
                    } else {
                        varText = string.Format("In this rules variant you get {0} extra turns at the start of the game.", optionalInt);
                    }
                }
                break;
            case "extraActionsAtStart":
                if (optionalInt != null) {
                    if (optionalInt == 1 && optionalInt!=null) {
                        varText = string.Format("In this rules variant you get {0} extra action at the start of each turn.", optionalInt);
                    } else {
                        varText = string.Format("In this rules variant you get {0} extra actions at the start of each turn.", optionalInt);
                    }
                }
                break;
            case "eventAtGameStart":
                // The card id is turned into its display name through DataManager.
                varText = string.Format("In this variant the {0} event is executed for you at the start of the game.", DataManager.i().getDataCard(card).pName);
                break;
            case "tavernMatCard":
                varText = string.Format("In this variant {0} begins on your Tavern Mat.", DataManager.i().getDataCard(card).pName);
                break;
        }

        return varText;
    }

    #region Ducats
    /// <summary>
    /// ClickDucatsStoreCloseButton undoes these camera changes and removes the listener added here,
    /// so repeated open and close cycles do not stack listeners.
    /// </summary>
    public void OpenDucatsStore() {
        //turn off BlurOptimized on main menu camera, then 
        //set priority to the back camera, this way it shows up over the port
        blur.enabled = false;
        preScreenCamera.depth = 0;

        MainMenu mm = MainMenu.i();
        mm.pStoreTop.pBuyDucats.setView();
        ducatsStoreCloseButton.onClick.AddListener(ClickDucatsStoreCloseButton);
    }

    /// <summary>
    /// Once every owned favor is committed, the click requests a "favors10" payment instead.
    /// Example with maxFavors 3: the first click gives "1 Extra Turn. You have 2 favors left"; the
    /// third gives "3 Extra Turns. " and switches the button to the purchase offer.
    /// </summary>
    public void ClickFavorsButton() {
        if (favorCount + 1 > maxFavors) {
            DomUser.i().payCurrency("favors10");
        } else {
            favorCount++;
            string favorString = String.Empty;

            int remainingFavors = maxFavors - favorCount;
            if (remainingFavors > 0) {
                if (remainingFavors == 1) {
                    favorString = "You have 1 favor left";
                } else {
                    favorString = "You have " + remainingFavors + " favors left";
                }
            }

            if (favorCount == 1) {
                favorText.text = "1 Extra Turn. " + favorString;
            } else {
                favorText.text = favorCount.ToString() + " Extra Turns. " + favorString;
            }
        }

        SetDucatsButton(favorCount < maxFavors);
    }

    private void SetDucatsButton(bool hasDucats) {
        if (hasDucats) {
            ducatsBtnText.text = "Take extra turn";
        } else {
            ducatsBtnText.text = "Purchase 10 Favors";
        }
    }

    [SerializeField]
    private Text ducatsBtnText;
    [SerializeField]
    private Text ducatsValueText;
    [SerializeField]
    private Image ducatsImage;

    /// <summary>
    /// Restores the blur and the camera depth, then refreshes the ducats count, which the store may
    /// have changed.
    /// </summary>
    private void ClickDucatsStoreCloseButton() {
        blur.enabled = true;
        preScreenCamera.depth = 4;

        ducatsCount.text = DomUser.i().getDucats().ToString();

        MainMenu mm = MainMenu.i();
        mm.pStoreTop.gameObject.SetActive(false);
        ducatsStoreCloseButton.onClick.RemoveListener(ClickDucatsStoreCloseButton);
    }

    /// <summary>
    /// Expects the keys ducatsPaid and ducatsCost; if they differ, an error is shown and nothing
    /// changes. On success the paid ducats are deducted and the bought favor is committed at once,
    /// because both counters rise by one and the remaining count stays the same.
    /// </summary>
    public void onPurchaseResult(Dictionary<string, string> dict) {
        NotificationUI.HideLoadingIndicator(true);

        if (dict["ducatsPaid"] != dict["ducatsCost"]) {
            NotificationUI.ShowNotification("Error", "There was an error purchasing favors!", null, null);
        } else {
            DomUser.i().setDucats(DomUser.i().getDucats() - Int32.Parse(dict["ducatsPaid"]));
            ducatsCount.text = DomUser.i().getDucats().ToString();
            maxFavors++;
            favorCount++;

            string favorString = String.Empty;

            int remainingFavors = maxFavors - favorCount;
            if (remainingFavors > 0) {
                if (remainingFavors == 1) {
                    favorString = "You have 1 favor left";
                } else {
                    favorString = "You have " + remainingFavors + " favors left";
                }
            }

            if (favorCount == 1) {
                favorText.text = "1 Extra Turn. " + favorString;
            } else {
                favorText.text = favorCount.ToString() + " Extra Turns. " + favorString;
            }

            SetDucatsButton(favorCount < maxFavors);
        }
    }

    /// <summary>
    /// Adds ten owned favors without committing any, so the remaining count rises by ten.
    /// </summary>
    public void onStandalonePurchaseResult() {
        maxFavors += 10;
        string favorString = String.Empty;

        int remainingFavors = maxFavors - favorCount;
        if (remainingFavors > 0) {
            if (remainingFavors == 1) {
                favorString = "You have 1 favor left";
            } else {
                favorString = "You have " + remainingFavors + " favors left";
            }
        }

        if (favorCount == 1) {
            favorText.text = "1 Extra Turn. " + favorString;
        } else {
            favorText.text = favorCount.ToString() + " Extra Turns. " + favorString;
        }

        SetDucatsButton(favorCount < maxFavors);
    }
    #endregion
    
    public void clickTerms_of_Services() {
		MainMenu.i().clickTerms_of_Services();
	}
}
