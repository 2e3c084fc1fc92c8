/*
 * Event grid of the kingdom builder. setup collects the Adventures events when that expansion is
 * owned, plus separately owned events, then sorts and draws them. It opens Adventures when owned,
 * else Promos when promo events are owned, else Adventures. Selection hooks forward to the event
 * slots of the selected-cards panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class KingdomEventGrid : KingdomGrid
{
    [SerializeField]
    private KingdomEventSelector eventSelector;



    public override void setup(KingdomOwnedSets _ownedSets)
    {
        ownedSets = _ownedSets;
        if (ownedSets.ownedExpansions.Contains("Adventures"))
        {
            allOwnedCards.AddRange(StoreCard.getEvents("Adventures"));
        }
        allOwnedCards.AddRange(ownedSets.ownedEvents);
        allOwnedCards.Sort(delegate (string dc1, string dc2) { return dc1.CompareTo(dc2); });
        drawAllCards();
        if (ownedSets.ownedExpansions.Contains("Adventures"))
        {
            onExpansionSelected("Adventures");
        }
        else if (ownedSets.ownsPromoEvents())
        {
            onExpansionSelected("Promos");
        }
        else
        {
            onExpansionSelected("Adventures");
        }
    }

    /// <summary>
    /// Searches only visibleCards, so the event's expansion must be shown. An unmatched name does
    /// nothing.
    /// </summary>
    public void selectEvent(string name)
    {
        foreach (StoreCard card in visibleCards)
        {
            if (card.pName == name)
            {
                fullSelectCard(card);
                return;
            }
        }
    }

    override protected void showSelectErrorNotification()
    {
        NotificationUI.ShowNotification("Select Event", "There are no free event slots for this event");
    }

    override protected bool onCardSelected(string cardName)
    {
        return selectedCards.eventSelected(cardName);
    }

    override protected void onCardUnselected(string cardName)
    {
        selectedCards.eventUnselected(cardName);
    }

    override protected bool isCardSelected(string name)
    {
        return selectedCards.isEventSelected(name);
    }

    override protected List<string> getExpansionCards(string expansion)
    {
        return StoreCard.getEvents(expansion);
    }
}
