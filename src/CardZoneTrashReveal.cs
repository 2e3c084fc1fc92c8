/*
 * Lays out a trash reveal zone, stacked by face by default or in a plain centred row when
 * pNotCombineCard is set. Once the row holds more than maxCard slots, its width is fixed at 212 *
 * 3 (scaled) and the cards close up. Both layouts are rebuilt after every add and every removal.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardZoneTrashReveal : CardZone
{

    private float pCurrentOffsetX = 156f;
    private int maxCard = 4;
    /// <summary>
    /// When true, every card gets its own slot; otherwise copies of a face share one slot with a
    /// count badge.
    /// </summary>
    public bool pNotCombineCard = false;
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

    void sortCards()
    {
        // Unlike the other reveal zones, grouping here does not depend on the card count.
        if (pNotCombineCard)
        {
            noCombineCards();
        }
        else
        {
            combineCards();
        }
    }

    void noCombineCards()
    {
        float offsetX = currentOffsetX;
        float totalCards = pCards.Count;
        float centerOffset = offsetX * 0.5f * (totalCards - 1);

        if (totalCards > maxCard)
        {
            // Example with 6 cards at scale 1: centerOffset = 318 and the spacing becomes 636 / 5
            // = 127.2.
            offsetX = 212f*GamePlayHud.i().getSideLogResizeScale();
            centerOffset = offsetX * 0.5f * (maxCard - 1);
            offsetX = centerOffset * 2f / (totalCards - 1);
        }

        // This layout leaves each card's group display as it was.
        for (int i = 0; i < pCards.Count; i++)
        {
            pCards[i].StartFlightTo(pTransForm.position + new Vector3(offsetX * i - centerOffset, 0, pOffsetZ * i), getScale(), pTransForm.eulerAngles, this);
        }
    }

    /// <summary>
    /// Stacks copies of each face into the slot of its first appearance. The last copy shows the
    /// total and earlier copies show their running number.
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

        float offsetX = currentOffsetX;
        float totalCards = j;
        float centerOffset = offsetX * 0.5f * (totalCards - 1);


        if (totalCards > maxCard)
        {
            offsetX = 212f * GamePlayHud.i().getSideLogResizeScale();
            centerOffset = offsetX * 0.5f * (maxCard - 1);
            offsetX = centerOffset * 2f / (totalCards - 1);
        }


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
                    // All copies of a face share one position and one depth.
                    cd.StartFlightToVisible(pTransForm.position + new Vector3(offsetX * poz - centerOffset, 0, pOffsetZ * poz), getScale(), pTransForm.eulerAngles, this, true);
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

    public override void remove(Card card)
    {
        removeCard(card);
        sortCards();
        // Clears the group display on the removed card after the zone is re-laid.
        card.showGroup(0);
    }
    // Update is called once per frame
    void Update()
    {

    }
}
