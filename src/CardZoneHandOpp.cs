/*
 * Fans out the opponent's hand face down, using the same arc formula as the local hand with a
 * spacing of 25 and a width cap of 5 slots. Every card that enters is renamed to a back, and the
 * fan is rebuilt on each add and each removal.
 */
using UnityEngine;

public class CardZoneHandOpp : CardZone
{

    private float pCurrentOffsetX = 25f;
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
        if (!card.getName().StartsWith("back"))
        {
            // A card named "stash" becomes "back.stash", so stash cards can still be told apart.
            // Any other name becomes "back".
            card.setName(card.getName() == "stash" ? "back.stash" : "back");
        }
        addCard(card);
        sortCards();
    }



    /// <summary>
    /// Arc placement: the radius is 25 * 5 * 0.5 = 62.5 at scale 1, and each 25 units of offset
    /// adds 10 degrees of tilt.
    /// </summary>
    void moveFan(int i, float diffX, float diffZ)
    {
        float fanR = currentOffsetX * maxCard * 0.5f;
        float fanAngleOffset = 0f + diffX * 10f / currentOffsetX;
        float fanX = fanR * Mathf.Sin(fanAngleOffset / 360f * 2f * Mathf.PI);
        float fanY = fanR * Mathf.Cos(fanAngleOffset / 360f * 2f * Mathf.PI);
        fanY += fanAngleOffset / 180f * currentOffsetX;

        pCards[i].StartFlightTo(pTransForm.position + new Vector3(fanX, fanY - fanR, diffZ), getScale(), pTransForm.eulerAngles + new Vector3(0, 0, -fanAngleOffset), this);
    }

    void sortCards()
    {
        float offsetX = currentOffsetX;
        float totalCards = pCards.Count;
        float centerOffset = offsetX * 0.5f * (totalCards - 1);


        // Example with 8 cards at scale 1: centerOffset = 50 and the spacing becomes 100 / 7 ≈
        // 14.3, so the fan keeps the width of 5 cards.
        if (totalCards > maxCard)
        {
            centerOffset = offsetX * 0.5f * (maxCard - 1);
            offsetX = centerOffset * 2f / (totalCards - 1);
        }
        for (int i = 0; i < pCards.Count; i++)
        {
            moveFan(i, offsetX * i - centerOffset, pOffsetZ * i);
        }
    }

    public override void remove(Card card)
    {
        removeCard(card);
        sortCards();
    }
    // Update is called once per frame
    void Update()
    {

    }
}
