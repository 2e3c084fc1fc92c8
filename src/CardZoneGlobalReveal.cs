/*
 * Lays out the cards in a reveal zone. The cards are either spread in a single centred row or,
 * once the zone holds countCombineCards (10) or more, stacked by face so each face takes one slot
 * and shows a count badge. moveCard and moveCardPos add a card and re-lay the zone. On the first
 * card they also switch on the HUD panel picked from pNameZone and activate the zone. remove
 * reverses this when the zone becomes empty while not being dragged. All spacing is multiplied by
 * the HUD's side-log resize scale.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardZoneGlobalReveal : CardZone
{

    /// <summary>
    /// Unscaled spacing between neighbouring cards when the row holds at most maxCard slots, for
    /// zones other than "reveal.N" with N not 0.
    /// </summary>
    private float pCurrentOffsetX = 156f;
    /// <summary>
    /// Slot count that caps the row width: beyond this many slots the row stays as wide as maxCard
    /// slots at the aux spacing, and the cards close up.
    /// </summary>
    private int maxCard = 3;
    /// <summary>
    /// Card count from which sortCards switches from a plain row to grouping by face.
    /// </summary>
    private int countCombineCards = 10;

    // Use this for initialization
    void Start()
    {

    }


    /// <summary>
    /// Per-card spacing for a short row. "reveal.1", "reveal.2" and so on get 25.35, while
    /// "reveal.0" and every non-"reveal." zone get pCurrentOffsetX (156). The match is
    /// case-sensitive, so "globalRevealTwo" does not count as a "reveal." zone.
    /// </summary>
    float currentOffsetX
    {
        get
        {
            if (pNameZone.Contains("reveal.") && pNameZone != "reveal.0")
            {
                return 25.35f * GamePlayHud.i().getSideLogResizeScale();
            }
            return pCurrentOffsetX * GamePlayHud.i().getSideLogResizeScale();
        }
    }

    /// <summary>
    /// Spacing used only to fix the capped row width once the row holds more than maxCard slots.
    /// Example for a non-"reveal.N" zone at scale 1: the width is 212 * (3 - 1) = 424.
    /// </summary>
    float currentOffsetXAux
    {
        get
        {
            if (pNameZone.Contains("reveal.") && pNameZone != "reveal.0")
            {
                return 34.45f * GamePlayHud.i().getSideLogResizeScale();
            }
            return 212f * GamePlayHud.i().getSideLogResizeScale();
        }
    }

    public override void moveCard(Card card)
    {
        DomUtils.AddParentLast(card.transform, gameObject.transform);
        addCard(card);

        // Only the card that makes the zone non-empty turns the panel on; later additions only
        // re-lay out.
        if (pCards.Count == 1)
        {
            if (pNameZone == "globalRevealTwo")
            {
                GamePlayHud.i().setViewGlobalRevealTwo(true);
            }
            else if (pNameZone.Contains("reveal."))
            {
                // The player index is the text after the dot, for example "reveal.2" gives 2.
                // int.Parse throws if that text is not an integer.
                int player = int.Parse(pNameZone.Split('.')[1]);
                GamePlayHud.i().pPlayers[player].viewReveal(true);
            }
            else if (pNameZone == "globalRevealBlackMarket")
            {
                GamePlayHud.i().setViewGlobalRevealBlackMarket(true);
            }
            else
            {
                GamePlayHud.i().setViewGlobalReveal(true);
            }
            gameObject.SetActive(true);
        }
        // Re-lays out every card, not just the new one, because centring and spacing depend on the
        // total count.
        sortCards();
    }

    void sortCards()
    {
        //no combine
        if (pCards.Count < countCombineCards)
        {
            noCombineCards();
        }
        //combine
        else
        {
            combineCards();
        }
    }

    void noCombineCards()
    {
        float offsetX = currentOffsetX;
        float totalCards = pCards.Count;
        // Half the row width, subtracted so the row is centred on the zone. Example at scale 1
        // with 3 cards: 156 * 0.5 * 2 = 156, so the cards sit at -156, 0 and 156.
        float centerOffset = offsetX * 0.5f * (totalCards - 1);

        // Example with 5 cards at scale 1: centerOffset = 212 * 0.5 * 2 = 212 and offsetX = 424 /
        // 4 = 106, so the cards sit at -212, -106, 0, 106 and 212.
        if (totalCards > maxCard)
        {
            offsetX = currentOffsetXAux;
            centerOffset = offsetX * 0.5f * (maxCard - 1);
            offsetX = centerOffset * 2f / (totalCards - 1);
        }

        for (int i = 0; i < pCards.Count; i++)
        {
            // Each later card gets a further pOffsetZ in depth, so overlapping cards stack in list
            // order.
            pCards[i].StartFlightTo( pTransForm.position + new Vector3(offsetX * i - centerOffset, 0, pOffsetZ * i), getScale(), pTransForm.eulerAngles, this);
            // Sets a group value of 1 on every card, which overwrites any count left from an
            // earlier grouped layout.
            pCards[i].showGroup(1);
        }
    }


    /// <summary>
    /// Groups cards by face name using three maps. cardsPoz gives each face the slot of its first
    /// appearance, cardsCount counts its copies, and cards keeps the last copy seen. j ends as the
    /// number of distinct faces, and that number, not the card count, drives the spacing.
    /// </summary>
    void combineCards()
    {
        //dictionar cu cartile posibile
        Dictionary<string, int> cardsPoz = new Dictionary<string, int>();
        Dictionary<string, int> cardsCount = new Dictionary<string, int>();
        Dictionary<string, Card> cards = new Dictionary<string, Card>();

        int j = 0;
        foreach (Card item in pCards)
        {
            string key = item.getNameFace();
            if (cards.ContainsKey(key))
            {
                cardsCount[key]++;
                // The last copy in list order becomes the face's representative, which shows the
                // total count.
                cards[key] = item;
            }
            else
            {
                cards.Add(key, item);
                cardsCount.Add(key, 1);
                cardsPoz.Add(key, j);
                j++;
            }

        }

        float offsetX = currentOffsetX;
        // Only distinct faces take slots. Twelve cards with four faces are laid out like four
        // cards.
        float totalCards = j;
        float centerOffset = offsetX * 0.5f * (totalCards - 1);


        if (totalCards > maxCard)
        {
            offsetX = currentOffsetXAux;
            centerOffset = offsetX * 0.5f * (maxCard - 1);
            offsetX = centerOffset * 2f / (totalCards - 1);
        }


        // Placement comes from cardsPoz, so the order in which the dictionary enumerates faces
        // does not change where anything lands.
        foreach (KeyValuePair<string, Card> entry in cards)
        {
            // entry.Value's face is the entry key itself, so this is the face's first-seen slot.
            int poz = cardsPoz[entry.Value.getNameFace()];

            // Counts the copies of this face, so each earlier copy gets its own badge.
            int copies = 0;
            foreach (Card cd in pCards)
            {
                if (cd.getNameFace() == entry.Value.getNameFace())
                {
                    copies++;
                    // Every copy of a face flies to the same x and the same depth, using poz
                    // rather than the card's own index, so the copies sit exactly on top of one
                    // another.
                    cd.StartFlightToVisible(pTransForm.position + new Vector3(offsetX * poz - centerOffset, 0, pOffsetZ * poz), getScale(), pTransForm.eulerAngles, this, true);
                    // Example with three copies of one face: the first two get badges 1 and 2, and
                    // the representative gets cardsCount = 3.
                    if (cd == cards[entry.Value.getNameFace()])
                    {
                        entry.Value.showGroup(cardsCount[entry.Value.getNameFace()]);
                    }
                    else
                    {
                        cd.showGroup(copies);
                    }
                }
            }
        }
    }

    /// <summary>
    /// removeCard runs first so the count below already excludes the removed card. The panel stays
    /// open while pDrag is set, even if the zone is empty.
    /// </summary>
    public override void remove(Card card)
    {
        removeCard(card);
        if (pCards.Count == 0 && !pDrag)
        {
            if (pNameZone == "globalRevealTwo")
            {
                GamePlayHud.i().setViewGlobalRevealTwo(false);
            }
            else if (pNameZone.Contains("reveal."))
            {
                int player = int.Parse(pNameZone.Split('.')[1]);
                GamePlayHud.i().pPlayers[player].viewReveal(false);
            }
            else if (pNameZone == "globalRevealBlackMarket")
            {
                GamePlayHud.i().setViewGlobalRevealBlackMarket(false);
            }
            else
            {
                GamePlayHud.i().setViewGlobalReveal(false);
            }
            gameObject.SetActive(false);
        }
        // If the removed card was showing a count image, it came from a group, so only the badges
        // are recomputed. Otherwise the whole zone is laid out again.
        if (card.pImgCount.IsActive())
        {
            setCountsCards();
        }
        else
        {
            sortCards();
        }

        // Clears the group display on the card that has left this zone.
        card.showGroup(0);
    }
    /// <summary>
    /// Recomputes the face groups after a removal and only updates badges, without moving any card.
    /// Each face's last copy gets the face's total count and is activated.
    /// </summary>
    void setCountsCards()
    {
        //dictionar cu cartile posibile
        Dictionary<string, int> cardsPoz = new Dictionary<string, int>();
        Dictionary<string, int> cardsCount = new Dictionary<string, int>();
        Dictionary<string, Card> cards = new Dictionary<string, Card>();

        int j = 0;
        foreach (Card item in pCards)
        {
            string key = item.getNameFace();
            if (cards.ContainsKey(key))
            {
                cardsCount[key]++;
                cards[key] = item;
            }
            else
            {
                cards.Add(key, item);
                cardsCount.Add(key, 1);
                cardsPoz.Add(key, j);
                j++;
            }

        }
        float offsetX = currentOffsetX;
        float totalCards = j;
        float centerOffset = offsetX * 0.5f * (totalCards - 1);


        if (totalCards > maxCard)
        {
            centerOffset = offsetX * 0.5f * (maxCard - 1);
            offsetX = centerOffset * 2f / (totalCards - 1);
        }
        foreach (KeyValuePair<string, Card> entry in cards)
        {
            foreach (Card cd in pCards)
            {
                if (cd.getNameFace() == entry.Value.getNameFace())
                {
                    if (cd == cards[entry.Value.getNameFace()])
                    {
                        entry.Value.showGroup(cardsCount[entry.Value.getNameFace()]);
                        entry.Value.gameObject.SetActive(true);
                    }
                    else
                    {
                        entry.Value.showGroup(1);
                    }
                }
            }
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
    /// <summary>
    /// Inserts the card at pos without calling addCard. Then it calls AddParentLast for every card
    /// from pos to the end in list order, so those transforms are re-attached in the new order.
    /// Cards before pos are left as they are.
    /// </summary>
    public override void moveCardPos(Card card, int pos)
    {
        pCards.Insert(pos, card);

        for (int i = pos; i < pCards.Count; i++)
        {
            DomUtils.AddParentLast(pCards[i].transform, gameObject.transform);
        }
        // Same first-card panel switch as in moveCard.
        if (pCards.Count == 1)
        {
            if (pNameZone == "globalRevealTwo")
            {
                GamePlayHud.i().setViewGlobalRevealTwo(true);
            }
            else if (pNameZone.Contains("reveal."))
            {
                int player = int.Parse(pNameZone.Split('.')[1]);
                GamePlayHud.i().pPlayers[player].viewReveal(true);
            }
            else if (pNameZone == "globalRevealBlackMarket")
            {
                GamePlayHud.i().setViewGlobalRevealBlackMarket(true);
            }
            else
            {
                GamePlayHud.i().setViewGlobalReveal(true);
            }
            gameObject.SetActive(true);
        }
        sortCards();
    }
}
