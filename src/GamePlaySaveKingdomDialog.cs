/*
 * A Unity dialog where the player names the current kingdom card set and saves it to the server.
 * The first show() builds the card grid from GameManager.kingdomCards plus any bane card, whose
 * marker image a coroutine positions after a short delay. Clicking save loads the player's
 * kingdoms through "getDecks" if none are cached, and getDecksResult stores them and calls
 * clickSaveKingdomButton again. The save then rejects a name already in use, splits event cards
 * from other cards and sends "saveDeck". An "OK" reply closes the dialog and replaces the cached
 * kingdom list with the reply's decks.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class GamePlaySaveKingdomDialog : MonoBehaviour
{
    /// <summary>
    /// Set after the first show() so the grid is built only once. Later shows reuse the same cards
    /// even if GameManager.kingdomCards has changed since.
    /// </summary>
    private bool _builtKingdom;

    [SerializeField]
    private Transform kingdomGrid;
    [SerializeField]
    private Button kingdomDialogSaveButton;
    [SerializeField]
    private Text kingdomDialogSaveButtonText;
    [SerializeField]
    private InputField kingdomDialogKingdomName;

    [SerializeField]
    private RectTransform baneImageRect;

    public void onKingdomNameChangeValue()
    {
        // Runs on each edit of the name field, so the save button is enabled only while
        // KingdomBuilder.validateName accepts the current text.
        setSaveButtonState(KingdomBuilder.validateName(kingdomDialogKingdomName.text));
    }

    private void setSaveButtonState(bool enable)
    {
        kingdomDialogSaveButton.interactable = enable;
        Color textColor = kingdomDialogSaveButtonText.color;
        // Disabled state is shown by drawing the button text at half opacity.
        textColor.a = enable ? 1.0f : 0.5f;
        kingdomDialogSaveButtonText.color = textColor;
    }

    private void saveDeckSuccess(JSONNode data)
    {
        clickCloseSaveKingdom();
        NotificationUI.ShowNotification("Success", "Kingdom saved succesfully!", null, null);

        // Updates the list of kingdoms for the player
        JSONArray decks = data["decks"] != null ? data["decks"].AsArray : null;
        // The reply's "decks" array replaces the whole cached list. When the reply has no "decks",
        // the old cache is left as it is.
        if (decks != null)
        {
            List<Kingdom> kingdoms = new List<Kingdom>();
            for (int i = 0; i < decks.Count; i++)
            {
                var deck = decks[i];
                Kingdom newKingdom = new Kingdom(deck);
                kingdoms.Add(newKingdom);
            }
            DomUser.i().userKingdoms = kingdoms;
        }
    }

    public void saveDeckResult(JSONNode data)
    {
        // Any result other than "OK" is shown to the player as the notification's message.
        if (data["result"].Value == "OK")
        {
            saveDeckSuccess(data);
        }
        else
        {
            NotificationUI.ShowNotification("Save Kingdom", (string)data["result"], null, null);
        }
    }

    public void getDecksResult(JSONNode data)
    {
        // Hides the indicator shown before the "getDecks" request.
        NotificationUI.HideLoadingIndicator(true);
        JSONArray decks = data["decks"] != null ? data["decks"].AsArray : null;
        if (decks != null)
        {
            List<Kingdom> kingdoms = new List<Kingdom>();
            for (int i = 0; i < decks.Count; i++)
            {
                var deck = decks[i];
                Kingdom newKingdom = new Kingdom(deck);
                kingdoms.Add(newKingdom);
            }
            DomUser.i().userKingdoms = kingdoms;
            // Retries the save now that the cache is filled. With no "decks" in the reply the
            // cache stays null and the save does not continue.
            clickSaveKingdomButton();
        }
    }

    public void clickSaveKingdomButton()
    {
        Debug.Log("Save Kingdom");

        // First, let's load user's kingdoms up if we haven't done so before.
        List<Kingdom> userKingdoms = DomUser.i().userKingdoms;
        // Null means the list was never loaded. An empty list counts as loaded and skips the
        // request.
        if (userKingdoms == null)
        {
            NotificationUI.ShowLoadingIndicatorDefault(false);
            MessageManager.sendMessage("getDecks", null, new CallbacksController.ServerResponseCallback(getDecksResult), false);
            return;
        }

        // Let's make sure a user can't save two kingdoms with the same name.
        foreach (Kingdom existingKingdom in userKingdoms)
        {
            // Exact, case-sensitive match against the name with trailing whitespace and newlines
            // removed, which is the same form that is saved below.
            if (existingKingdom.name == DomUtils.trimTrailingWhitespacesAndNewlines(kingdomDialogKingdomName.text))
            {
                NotificationUI.ShowNotification("Kingdom name taken", "You already have a Kingdom with that name, please choose another.", null, null);
                return;
            }
        }

        // Now we can go ahead and save a kingdom
        var kingdom = new Kingdom();
        // Counts event cards so getEventsStringForKingdom can set the kingdom's events field.
        int eventCounter = 0;
        foreach (string cardName in GameManager.kingdomCards)
        {
            if (StoreCard.isEvent(cardName))
            {
                kingdom.eventCards.Add(cardName);
                eventCounter++;
            }
            else
            {
                kingdom.cards.Add(cardName);
            }
        }
        kingdom.name = DomUtils.trimTrailingWhitespacesAndNewlines(kingdomDialogKingdomName.text);
        kingdom.baneCard = GameManager.kingdomBaneCard;
        kingdom.platinumsColonies = (GameManager.kingdomUsesPlatinumColonies) ? "Always" : "Never";
        kingdom.shelters = (GameManager.kingdomUsesShelter) ? "Always" : "Never";
        kingdom.events = getEventsStringForKingdom(eventCounter);
        NotificationUI.ShowLoadingIndicatorDefault(false);
        MessageManager.sendMessage("saveDeck", kingdom.toJSONString(), new CallbacksController.ServerResponseCallback(saveDeckResult), false);
    }

    /// <summary>
    /// Maps the event count to a string: 1 gives "1" and 2 gives "2". Zero or three or more, for
    /// example three events, give "Never".
    /// </summary>
    private string getEventsStringForKingdom(int eventCounter)
    {
        if (eventCounter == 1)
            return "1";

        if (eventCounter == 2)
            return "2";

        return "Never";
    }


    GameObject drawCard(GameObject cardPrefab, string cName)
    {
        // Each card is a fresh instance of the prefab, named by setCard, parented to the grid,
        // with its scale reset after parenting.
        GameObject card = Instantiate<GameObject>(cardPrefab);
        card.SetActive(true);
        StoreCard storeCard = card.GetComponent<StoreCard>();
        storeCard.setCard(cName);
        card.transform.SetParent(kingdomGrid);
        UIUtils.resetScales(card.transform);
        Button button = card.GetComponent<Button>();
        button.onClick.AddListener(() => { });
        return card;
    }

    public void clickCloseSaveKingdom()
    {
        hide();
    }

    public void show()
    {
        if (DomConfig.getZoom())
        {
            // With zoom on, the dialog moves to y = -40 and is drawn at 1.5 times its size.
            transform.localPosition = new Vector3(transform.localPosition.x, -40.0f, transform.localPosition.z);
            transform.localScale = new Vector3(1.5f, 1.5f, 1f);
        }
        this.gameObject.SetActive(true);
        if (!_builtKingdom)
        {
            // build all the kingdom stuff. cards and all
            List<string> allKingdomCards = new List<string>(GameManager.kingdomCards);
            GameObject cardPrefab = Resources.Load("Prefab/halfCard") as GameObject;
            foreach (string cName in allKingdomCards)
            {
                drawCard(cardPrefab, cName);
            }
            if (!string.IsNullOrEmpty(GameManager.kingdomBaneCard))
            {

                // The bane card is added after all kingdom cards, so it is the last child in the
                // grid.
                GameObject cardGO = drawCard(cardPrefab, GameManager.kingdomBaneCard);

                StartCoroutine(placeBaneCard(cardGO));
            }

            _builtKingdom = true;
        }
    }

    IEnumerator placeBaneCard(GameObject cardGO)
    {
        // adds the bane image in its place
        yield return new WaitForSeconds(0.1f);
        // The card's position is read only after a 0.1 second wait, not in the same frame the card
        // was added.
        baneImageRect.SetParent(kingdomGrid);
        var rt = cardGO.GetComponent<RectTransform>();
        var pos = cardGO.transform.localPosition;
        // Shifts the marker by half the card's size, right and down. For a 100 by 140 card it
        // moves 50 on x and -70 on y from the card's local position.
        pos.x += rt.sizeDelta.x / 2;
        pos.y -= rt.sizeDelta.y / 2;
        baneImageRect.localPosition = pos;
        baneImageRect.gameObject.SetActive(true);
    }

    public void hide()
    {
        // Only deactivates the dialog. The built cards and the bane marker stay in the grid for
        // the next show().
        this.gameObject.SetActive(false);
    }
}
