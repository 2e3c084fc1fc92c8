/*
 * Card-choosing grid of the kingdom builder. setup gathers every kingdom card the player owns:
 * from whole expansions, owned subexpansions, extra per-expansion cards and loose owned cards. It
 * sorts the names, draws them and opens the Base Set. Selection hooks forward to the
 * selected-cards panel. Browsing lists Promos from the owned cards and any other set from its
 * store list plus extra owned cards.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class KingdomCardGrid : KingdomGrid
{
    public override void setup(KingdomOwnedSets _ownedSets)
    {
        ownedSets = _ownedSets;
        // Subexpansions are consulted only for expansions that are not owned outright.
        bool ownsCardSubexpansions = ownedSets.ownedSubexpansions.Count > 0;

        foreach (string expansion in allExpansions)
        {
            if (ownedSets.ownedExpansions.Contains(expansion))
            {
                allOwnedCards.AddRange(StoreCard.getCardsKingdom(expansion));
            }
            else if (ownsCardSubexpansions)
            {
                List<string> subExpansions = StoreCard.getSubexpansionsForExpansion(expansion);
                if (subExpansions != null)
                {
                    foreach (string subExpansion in subExpansions)
                    {
                        if (ownedSets.ownedSubexpansions.Contains(subExpansion))
                        {
                            allOwnedCards.AddRange(StoreCard.getCardsForSubExpansion(subExpansion));
                        }
                    }
                }
            }

            // Extra cards are added only when absent, whether or not the expansion itself is
            // owned.
            if (ownedSets.ownedExpansionsCards.ContainsKey(expansion)) {
                foreach(string cardInExpansion in ownedSets.ownedExpansionsCards[expansion])
                {
                    if (!allOwnedCards.Contains(cardInExpansion))
                    {
                        allOwnedCards.Add(cardInExpansion);
                    }
                }
            }
        }
        // Loose owned cards are appended without a duplicate check.
        allOwnedCards.AddRange(ownedSets.ownedCards);
        allOwnedCards.Sort(delegate (string dc1, string dc2) { return dc1.CompareTo(dc2); });
        // Adjacent duplicates left after sorting are removed only when more than one subexpansion
        // is owned. Example: [a, a, b] removes index 0, rechecks index 0 and ends as [a, b].
        if (ownedSets.ownedSubexpansions.Count > 1)
        {
            int i = 0;
            while (i < allOwnedCards.Count - 1)
            {
                if (allOwnedCards[i] == allOwnedCards[i + 1])
                {
                    allOwnedCards.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }
        drawAllCards();
        onExpansionSelected("Base Set");
    }

    override protected void showSelectErrorNotification()
    {
        NotificationUI.ShowNotification("Select Card", "There are no free kingdom slots for this card");
    }

    override protected bool onCardSelected(string cardName)
    {
        return selectedCards.cardSelected(cardName);
    }

    override protected void onCardUnselected(string cardName)
    {
        selectedCards.cardUnselected(cardName);
    }

    override protected bool isCardSelected(string name)
    {
        return selectedCards.isCardSelected(name);
    }

    override protected List<string> getExpansionCards(string expansion)
    {
        return expansion == "Promos" ? getPromos() : getCardExpansion(expansion);
    }

    private List<string> getPromos()
    {
        return (ownedSets != null) ? ownedSets.ownedCards : new List<string>();
    }

    private List<string> getCardExpansion(string expansion)
    {
        // Unlike setup, extra owned cards are appended here without a duplicate check.
        List<string> cardList = StoreCard.getCardsKingdom(expansion);
        if (ownedSets.ownedExpansionsCards.ContainsKey(expansion))
        {
            foreach (string card in ownedSets.ownedExpansionsCards[expansion])
            {
                cardList.Add(card);
            }
        }

        return cardList;
    }
}
