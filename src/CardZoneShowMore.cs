/*
 * Shows cards left-aligned from the zone origin at a fixed scaled spacing, and getPos gives the
 * spot where the next card will go. It also drives a fixed set of five slot cards. setCards and
 * setCardsView rename and show or hide these slots, and setClickablesCard and cleanCardsPlus
 * attach or clear click callbacks on them.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardZoneShowMore : CardZone
{
    private float pCurrentOffsetX = 156f;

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
        float offsetX = currentOffsetX;
        float totalCards = pCards.Count;
        for (int i = 0; i < totalCards; i++)
        {
            // No centring, no width cap and no depth offset: card i sits at i * spacing to the
            // right of the zone origin.
            pCards[i].StartFlightTo(pTransForm.position + new Vector3(offsetX * i, 0, 0), getScale(), pTransForm.eulerAngles, this);
        }
    }
    /// <summary>
    /// Centred layout with a depth offset per card, the same as other zones but with no width cap.
    /// </summary>
    void sortCardsOld()
    {
        float offsetX = currentOffsetX;
        float totalCards = pCards.Count;
        float centerOffset = offsetX * 0.5f * (totalCards - 1);
        for (int i = 0; i < pCards.Count; i++)
        {
            pCards[i].StartFlightTo(pTransForm.position + new Vector3(offsetX * i - centerOffset, 0, pOffsetZ * i), getScale(), pTransForm.eulerAngles,this);
        }
    }

    public override void remove(Card card)
    {
        removeCard(card);
        sortCards();
    }
    /// <summary>
    /// The next free slot, one spacing past the last card. With 2 cards at scale 1 it is 312 to the
    /// right of the origin.
    /// </summary>
    public override Vector3 getPos()
    {
        return pTransForm.position + new Vector3(currentOffsetX * pCards.Count, 0, 0);
    }
    // Update is called once per frame
    void Update()
    {

    }



    /// <summary>
    /// Renames the first cards.Count slots in order and shows them, and hides any slots beyond
    /// that. Extra names beyond the number of slots are ignored.
    /// </summary>
    public void setCardsView(List<string> cards)
    {
        int count = pCards.Count;
        for (int i = 0; i < count; i++)
        {
            if (i < cards.Count)
            {
                pCards[i].setName(cards[i]);
                pCards[i].gameObject.SetActive(true);
            }
            else
            {
                pCards[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Resets every slot to the name "copper" and removes its click callback.
    /// </summary>
    public void cleanCardsPlus()
    {
        int count = pCards.Count;
        for (int i = 0; i < count; i++)
        {
            pCards[i].setName("copper");
            pCards[i].setClickPlus(null);
        }
    }
    /// <summary>
    /// Only slots that are active and whose face gets a non-empty clickables string from the client
    /// receive the callback. The others keep whatever callback they had.
    /// </summary>
    public void setClickablesCard(Card.clickCardPlusCallback callback)
    {
        int count = pCards.Count;
        for (int i = 0; i < count; i++)
        {
            var item = pCards[i];
            if (item.gameObject.activeSelf)
            {
                string clickables = DomClient.i().nodeReceive.getClickables(item.getNameFace());
                if (clickables != string.Empty)
                {
                    item.setClickPlus(callback);
                }
            }
        }
    }

    /// <summary>
    /// Fills the five slots so the shown cards stay centred. Five names fill slots 0 to 4; four
    /// fill 0 to 3; three fill 1 to 3; two fill 1 and 2; one fills slot 2. Unused slots are hidden.
    /// With no names or more than five, nothing changes, and pCards must hold at least five cards.
    /// </summary>
    public void setCards(List<string> cards)
    {
        int i = 0;
        int count = cards.Count;

        if (count == 5)
        {
            for (; i < count; i++)
            {
                pCards[i].setName(cards[i]);
                pCards[i].gameObject.SetActive(true);
            }
        }
        else if (count == 4)
        {
            for (; i < count; i++)
            {
                pCards[i].setName(cards[i]);
                pCards[i].gameObject.SetActive(true);
            }
            pCards[4].gameObject.SetActive(false);
        }
        else if (count == 3)
        {
            for (; i < count; i++)
            {
                pCards[i + 1].setName(cards[i]);
                pCards[i + 1].gameObject.SetActive(true);
            }
            pCards[0].gameObject.SetActive(false);
            pCards[4].gameObject.SetActive(false);
        }
        else if (count == 2)
        {
            for (; i < count; i++)
            {
                pCards[i + 1].setName(cards[i]);
                pCards[i + 1].gameObject.SetActive(true);
            }
            pCards[0].gameObject.SetActive(false);
            pCards[3].gameObject.SetActive(false);
            pCards[4].gameObject.SetActive(false);
        }
        else if (count == 1)
        {
            pCards[0].gameObject.SetActive(false);
            pCards[1].gameObject.SetActive(false);
            pCards[2].setName(cards[0]);
            pCards[2].gameObject.SetActive(true);
            pCards[3].gameObject.SetActive(false);
            pCards[4].gameObject.SetActive(false);
        }
    }
}
