/*
 * Lays out cards in play in a centred row, capping the width at maxCard slots and closing up the
 * cards beyond that. A card already in the zone is only re-laid, never added twice.
 */
using UnityEngine;

public class CardZonePlay : CardZone
{

    private float pCurrentOffsetX = 110f;
    private int maxCard = 5;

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

        // Calling moveCard for a card already in pCards just re-runs the layout, so pCards holds
        // each card once.
        if (pCards.IndexOf(card) < 0)
        {
            addCard(card);

        }

        sortCards();
    }
    void sortCards()
    {
        float offsetX = currentOffsetX;
        float totalCards = pCards.Count;
        float centerOffset = offsetX * 0.5f * (totalCards - 1);


        // Example with 7 cards at scale 1: centerOffset = 220 and the spacing becomes 440 / 6 ≈
        // 73.3.
        if (totalCards > maxCard)
        {
            centerOffset = offsetX * 0.5f * (maxCard - 1);
            offsetX = centerOffset * 2f / (totalCards - 1);
        }
        for (int i = 0; i < totalCards; i++)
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
    /// Inserts at pos and re-attaches the transforms from pos onward in list order, so the order
    /// matches the new list position.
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
    // Update is called once per frame
    void Update()
    {

    }
}
