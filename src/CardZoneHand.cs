/*
 * Lays out the local player's hand as a fan of cards along an arc. sortCards stacks cards by face
 * when the game is not a tutorial and either the hand holds maxShowCard or more cards or the stack
 * setting is on. Otherwise it spreads every card. Both layouts work out a horizontal offset per
 * slot, and moveFan turns that offset into a position on the arc and a tilt. Stacking also
 * reorders pCards so that the copies of each face are next to each other.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardZoneHand : CardZone
{

    /// <summary>
    /// Unscaled spacing between neighbouring slots. It also sets the fan radius in moveFan.
    /// </summary>
    private float pCurrentOffsetX = 310f;
    /// <summary>
    /// Slot count that caps the fan width. It also scales the arc radius.
    /// </summary>
    private int maxCard = 5;

    /// <summary>
    /// Card count at which the hand starts stacking by face.
    /// </summary>
    public int maxShowCard = 10;

    // Use this for initialization
    void Start()
    {

    }
    float currentOffsetX
    {
        get
        {
            return pCurrentOffsetX * GamePlayHud.i().getSideLogResizeScale();
        }
    }
    public override void moveCard(Card card)
    {
        DomUtils.AddParentLast(card.transform, gameObject.transform);
        addCard(card);

        sortCards();
    }

    /// <summary>
    /// Maps a horizontal offset onto an arc of radius currentOffsetX * maxCard * 0.5, giving 10
    /// degrees of angle per spacing. Example at scale 1: the radius is 775, and diffX = 310 gives
    /// 10 degrees. Then x = 775 * sin 10° ≈ 134.6 and y ≈ 763.2 + 17.2 - 775 ≈ 5.5, with a z
    /// rotation of -10 degrees.
    /// </summary>
    void moveFan(int i, float diffX, float diffZ, bool show)
    {
        float fanR = currentOffsetX * maxCard * 0.5f;
        float fanAngleOffset = 0f + diffX * 10f / currentOffsetX;
        float fanX = fanR * Mathf.Sin(fanAngleOffset / 360f * 2f * Mathf.PI);
        float fanY = fanR * Mathf.Cos(fanAngleOffset / 360f * 2f * Mathf.PI);
        // This linear term raises cards on the right and lowers cards on the left. At -10 degrees
        // it gives y ≈ 763.2 - 17.2 - 775 ≈ -29, so the fan is not symmetric.
        fanY += fanAngleOffset / 180f * currentOffsetX;

        pCards[i].StartFlightToVisible(pTransForm.position + new Vector3(fanX, fanY - fanR, diffZ), getScale(), pTransForm.eulerAngles + new Vector3(0, 0, -fanAngleOffset), this, show);
    }

    /// <summary>
    /// Inserts at pos directly instead of calling addCard. Re-attaches the transforms from pos
    /// onward in list order, then re-lays the whole hand.
    /// </summary>
    public override void moveCardPos(Card card, int pos)
    {
        pCards.Insert(pos, card);

        for (int i = pos; i < pCards.Count; i++)
        {
            DomUtils.AddParentLast(pCards[i].transform, gameObject.transform);
        }
        sortCards();
    }

    /// <summary>
    /// Tutorials never stack, so every card stays visible one by one.
    /// </summary>
    public void sortCards()
    {
        //fan
        if (GamePlayHud.i().isTutorial() == false)
        {
            if (pCards.Count >= maxShowCard || DomSetting.isStackCardEnabled())
            {
                combineCards();
            }
            else
            {
                noCombineCards();
            }
        }
        else
        {
            noCombineCards();
        }
    }

    /// <summary>
    /// Stacks copies of each face into one fan slot, with badges as in the other zones. It also
    /// rebuilds pCards so that all copies of a face are consecutive.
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

        // Spacing is based on the number of distinct faces (j), not the number of cards.
        float offsetX = currentOffsetX;
        float totalCards = j;
        float centerOffset = offsetX * 0.5f * (totalCards - 1);


        if (totalCards > maxCard)
        {
            centerOffset = offsetX * 0.5f * (maxCard - 1);
            offsetX = centerOffset * 2f / (totalCards - 1);
        }

        var grouped = new List<Card>();
        foreach (KeyValuePair<string, Card> entry in cards)
        {
            int poz = cardsPoz[entry.Value.getNameFace()];

            // Counts the copies of this face, so each earlier copy gets its own badge.
            int copies = 0;
            foreach (Card cd in pCards)
            {
                if (cd.getNameFace() == entry.Value.getNameFace())
                {
                    copies++;

                    // IndexOf looks in the old pCards order, which is still in place until the end
                    // of the method, so moveFan moves this very card.
                    moveFan(pCards.IndexOf(cd),offsetX * poz - centerOffset, 0, true);

                    if (cd == cards[entry.Value.getNameFace()])
                    {
                        entry.Value.showGroup(cardsCount[entry.Value.getNameFace()]);
                    }
                    else
                    {
                        cd.showGroup(copies);
                    }

                    // Every card matches exactly one face, so grouped ends with the same cards as
                    // pCards, only reordered.
                    grouped.Add(cd);
                }
            }
        }
        // From here on, list order follows face grouping in the order the dictionary enumerates
        // faces, and later inserts and removals work on this order.
        pCards = grouped;
    }

    /// <summary>
    /// Refreshes the badges only: each face's last copy shows its total and is activated, and the
    /// other copies are set to 1. No card is moved.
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
                        cd.showGroup(1);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Spreads every card on the fan with a growing depth offset, capping the width at maxCard
    /// slots. Example with 7 cards at scale 1: centerOffset = 620 and the spacing becomes 1240 / 6
    /// ≈ 206.7.
    /// </summary>
    void noCombineCards()
    {
        float offsetX = currentOffsetX;
        float totalCards = pCards.Count;
        float centerOffset = offsetX * 0.5f * (totalCards - 1);


        if (totalCards > maxCard)
        {
            centerOffset = offsetX * 0.5f * (maxCard - 1);
            offsetX = centerOffset * 2f / (totalCards - 1);
        }
        for (int i = 0; i < pCards.Count; i++)
        {
            moveFan(i, offsetX * i - centerOffset, pOffsetZ * i, true);
            pCards[i].showGroup(1);
        }
    }


    public override void remove(Card card)
    {
        // Counts are refreshed in place only while the hand stays stacked; otherwise it is laid
        // out again.
        removeCard(card);
        // Counts are refreshed in place only while the hand stays stacked; otherwise it is laid
        // out again.
        if (card.pImgCount.IsActive() && (pCards.Count >= maxShowCard || DomSetting.isStackCardEnabled()))
        {
            setCountsCards();
        }
        else
        {
            sortCards();
        }
        // The removed card's group display is cleared after the hand is re-laid.
        card.showGroup(0);
        // Passes the card's own current parent to AddParentLast, so the card is not moved under
        // this zone.
        DomUtils.AddParentLast(card.transform, card.gameObject.transform.parent);

    }
    // Update is called once per frame
    void Update()
    {

    }
}
