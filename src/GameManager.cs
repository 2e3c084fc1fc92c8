/*
 * Loads the supply cards for a game and keeps static kingdom state that other code reads. On the
 * first Update it tells the network receiver that the scene has finished loading. loadCards
 * derives kingdomCards from the card list and requests each card's sprites. A coroutine then
 * renders the cards one at a time, moves the loading bar from 0.7 to 1, builds the supply zone,
 * invokes the callback and finally disables the loading screen. The static fields persist across
 * instances. setBaneCard needs kingdomCards to be filled by an earlier loadCards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public delegate void LoadCardsCallback();

    private bool pInit;

    public static List<string> kingdomCards;
    public static string kingdomBaneCard;
    public static List<string> blackMarketDeck = new List<string>();
    public static bool kingdomUsesPlatinumColonies = false;
    public static bool kingdomUsesShelter = false;
    private static string[] knightsCardNames = new string[] { "dameAnna", "dameJosephine", "dameMolly", "dameNatalie", "dameSylvia", "sirBailey", "sirDestry", "sirMartin", "sirMichael", "sirVander" };

    private bool pLoadTexture;

    private void Awake()
    {
        DomClient.i();
    }

    private void Start()
    {
    }

    private void Update()
    {
        // pInit makes the scene-loaded notification fire once, on the first frame rather than in
        // Awake or Start.
        if (!this.pInit)
        {
            this.pInit = true;
            DomClient.i().nodeReceive.doneLoadScene();
        }
    }

    public void setBlackMarketDeck(List<string> cards)
    {
        blackMarketDeck = cards;
    }

    public void loadCards(List<string> cards, LoadCardsCallback callback)
    {
        processKingdomCardArray(cards);
        List<string> loadCardImages = CardBuilderHelper.getLoadCardImages(cards);
        for (int i = 0; i < loadCardImages.Count; i++)
        {
            DomClient.i().pCardBuilderAssets.getSprite(loadCardImages[i]);
        }
        StartCoroutine(removeLoading(cards, callback));
    }


    public void readTexture(Texture2D aTexture)
    {
        // Render callback: clearing pLoadTexture releases the wait loop in removeLoading so the
        // next card can be rendered.
        this.pLoadTexture = false;
    }

    public IEnumerator removeLoading(List<string> cards, LoadCardsCallback callback)
    {
        int totalSupplyCards = cards.Count;
        this.pLoadTexture = false;
        for (int i = 0; i < totalSupplyCards; i++)
        {
            this.pLoadTexture = true;
            // Progress runs from 0.7 to just under 1. With 10 cards, i = 5 gives 0.7 + 0.3 * 0.5 =
            // 0.85. The jump to 1 happens only after the supply zone is built.
            DomClient.i().pLoading.setProgress(0.7f + (0.3f * (i / (totalSupplyCards * (1.0f)))));
            CardBGCamera.i().renderCard(cards[i], readTexture);
            // Waits frame by frame until renderCard invokes readTexture. Without that callback the
            // coroutine does not leave this loop.
            while (this.pLoadTexture == true)
            {
                yield return new WaitForEndOfFrame();
            }
        }
        GamePlayHud.i().pCardManager.createZoneSupply(cards);
        callback();
        DomClient.i().pLoading.setProgress(1);
        // Waits for the fly animation plus a 0.1 s margin before opening the side log and hiding
        // the loading screen.
        yield return new WaitForSeconds(DomSetting.getFlyDuration() + 0.1f);
        bool sideLogTogglePreference = DomUser.i().getSideLogToggledPreference();
        if (sideLogTogglePreference)
        {
            GamePlayHud.i().toggleSideLog();
            DomUser.i().setSideLogToggledPreference(sideLogTogglePreference);
            yield return new WaitForSeconds(DomSetting.getDurationFactor() + 0.1f);
        }
        DomClient.i().pLoading.setDisable();
    }

    /// <summary>
    /// Works on a copy, so the caller's list is untouched. Black-market cards with no pile in
    /// pPilesNames are dropped, non-selectable cards are removed, all knights collapse into one
    /// "knights" entry, and a bane card left over from earlier is removed. Example: [sirMartin,
    /// dameAnna, village] becomes [village, knights].
    /// </summary>
    private static void processKingdomCardArray(List<string> kingdom)
    {
        // The platinum and shelter flags are read from the unfiltered input, before any removal.
        kingdomUsesPlatinumColonies = kingdom.Contains("platinum");
        kingdomUsesShelter = kingdom.Contains("necropolis") || kingdom.Contains("hovel") || kingdom.Contains("overgrownState");
        List<string> list = new List<string>(kingdom);
        foreach (string card in blackMarketDeck)
        {
            if (DomClient.i().nodeReceive.pPilesNames.IndexOf(card) < 0)
            {
                list.Remove(card);
            }
        }

        foreach (string nonSelectableCard in KingdomGrid.nonSelectableCards)
        {
            list.Remove(nonSelectableCard);
        }

        bool hasKnights = false;
        foreach (string knight in knightsCardNames)
        {
            if (list.Contains(knight))
            {
                list.Remove (knight);
                hasKnights = true;
            }
        }
        if (hasKnights)
        {
            list.Add("knights");
        }
        if (!string.IsNullOrEmpty(kingdomBaneCard))
        {
            list.Remove(kingdomBaneCard);
        }

        kingdomCards = list;
    }

    /// <summary>
    /// A null card is logged and ignored. Otherwise kingdomCards must already be set by
    /// processKingdomCardArray, since the card is removed from it directly.
    /// </summary>
    public static void setBaneCard(string card)
    {
        if (card == null)
        {
            Debug.LogError("Bane card is null");
            return;
        }
        kingdomBaneCard = card;
        kingdomCards.Remove(card);
    }
}
