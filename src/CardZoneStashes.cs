/*
 * Lays out the stash row in a centred line that closes up once it holds more than maxCard cards.
 * Cards can be appended, created by name through the card manager, or inserted at an index, and
 * each change re-lays the row. getStashesPos reports where the stash backs sit in the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardZoneStashes : CardZone
{

    private float pCurrentOffsetX = 115f;
    private int maxCard = 8;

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
    /// <summary>
    /// Returns the list indexes of the cards named exactly "back.stash", in ascending order.
    /// </summary>
    public List<int> getStashesPos()
    {
        List<int> indexes = new List<int>();
        for (int i = 0; i < pCards.Count; i++)
        {
            if (pCards[i].getName() == "back.stash")
            {
                indexes.Add(i);
            }
        }
        return indexes;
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
        float centerOffset = offsetX * 0.5f * (totalCards - 1);

        if (totalCards > maxCard)
        {
            // Past 8 cards the row width is fixed at 120 * 7 = 840 (scaled). Example with 10
            // cards: centerOffset = 420 and the spacing becomes 840 / 9 ≈ 93.3.
            offsetX = 120f * GamePlayHud.i().getSideLogResizeScale();
            centerOffset = offsetX * 0.5f * (maxCard - 1);
            offsetX = centerOffset * 2f / (totalCards - 1);
        }

        for (int i = 0; i < pCards.Count; i++)
        {
            pCards[i].StartFlightTo(pTransForm.position + new Vector3(offsetX * i - centerOffset, 0, pOffsetZ * i), getScale(), pTransForm.eulerAngles, this);
        }
    }

    public override void remove(Card card)
    {
        removeCard(card);
        sortCards();
    }

    /// <summary>
    /// The new card is created through the card manager with this zone passed in, then attached and
    /// placed like a moved card.
    /// </summary>
    public void createCard(string cardName)
    {
        var card = GamePlayHud.i().pCardManager.createCard(cardName, this);
        DomUtils.AddParentLast(card.transform, gameObject.transform);
        addCard(card);
        sortCards();
    }
    /// <summary>
    /// The argument order differs from the base moveCardPos, so this is a separate overload. It
    /// attaches only the inserted card's transform.
    /// </summary>
    public void moveCardPos(int pos, Card card)
    {
        DomUtils.AddParentLast(card.transform, gameObject.transform);

        pCards.Insert(pos, card);
        sortCards();
    }
    // Update is called once per frame
    void Update()
    {

    }
}
