/*
 * Lays out cards on a player's mat area and shows or hides that mat's background through the HUD
 * as the zone fills or empties. pNameZone must have the form "name.N", which setBgView splits into
 * a mat name and a player index. Cards are spread in a row capped at maxCard slots, or stacked by
 * face when the stack setting is on. moveCard and remove keep the background, the zone's active
 * state and the layout in step.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardZoneMats : CardZone
{

    /// <summary>
    /// Unscaled spacing. setBgView lowers it to 23 for any player index above 0.
    /// </summary>
    private float pCurrentOffsetX = 38f;
    /// <summary>
    /// Slot count that caps the row width.
    /// </summary>
    private int maxCard = 2;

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
    /// Splits pNameZone, for example "name.1" into "name" and player 1. int.Parse throws if the
    /// part after the dot is not an integer.
    /// </summary>
    void setBgView(bool value)
    {
        string[] nameSplit = pNameZone.Split('.');

        int player = int.Parse(nameSplit[1]);
        if (player > 0)
        {
            // The change to pCurrentOffsetX lasts, so every later layout in this zone uses 23.
            pCurrentOffsetX = 23f;
        }

        GamePlayHud.i().pMats.bgView(nameSplit[0], player, value);
    }

    public override void moveCard(Card card)
    {
        DomUtils.AddParentLast(card.transform, gameObject.transform);
        addCard(card);

        // Only the first card shows the background and activates the zone.
        if (pCards.Count == 1)
        {
            setBgView(true);
            gameObject.SetActive(true);
        }
        sortCards();
    }

    /// <summary>
    /// The choice depends only on the stack setting, not on how many cards the zone holds.
    /// </summary>
    void sortCards()
    {
        //no stack
        if (!DomSetting.isStackCardEnabled())
        {
            noCombineCards();
        }
        //stack enabled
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

        // Example with 4 cards at scale 1 and spacing 38: centerOffset = 19 and the spacing
        // becomes 38 / 3 ≈ 12.7.
        if (totalCards > maxCard)
        {
            centerOffset = offsetX * 0.5f * (maxCard - 1);
            offsetX = centerOffset * 2f / (totalCards - 1);
        }

        for (int i = 0; i < pCards.Count; i++)
        {
            pCards[i].StartFlightTo(pTransForm.position + new Vector3(offsetX * i - centerOffset, 0, pOffsetZ * i), getScale(), pTransForm.eulerAngles, this);
            // Sets a group value of 1 on every card, which overwrites any count left from
            // stacking.
            pCards[i].showGroup(1);
        }
    }

    /// <summary>
    /// Groups cards by face. The first-seen order gives each face a slot, and the last copy shows
    /// the total count while earlier copies show their running number.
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
        // Hides the background and deactivates the zone when its last card leaves. The zone is
        // still re-laid afterwards, which does nothing when it holds no cards.
        if (pCards.Count == 0)
        {
            setBgView(false);
            gameObject.SetActive(false);
        }
        sortCards();
        // Clears the group display on the removed card.
        card.showGroup(0);
    }
    // Update is called once per frame
    void Update()
    {

    }

}
