using System.Collections.Generic;

/// <summary>
/// Splits owned content into full packs, sub-packs, loose promo cards and events, and single cards
/// listed by their expansion, then works out for each expansion whether it can be randomized and
/// whether its cards can be picked.
/// </summary>
public class KingdomOwnedSets
{
    public List<string> ownedExpansions;

    public List<string> ownedSubexpansions;

    public List<string> ownedCards;

    public List<string> ownedEvents;

    public Dictionary<string, bool> randomizableExpansions = new Dictionary<string, bool>();
    public Dictionary<string, bool> chooseCardsExpansions = new Dictionary<string, bool>();

    /// <summary>
    /// A mapping of expansion names to the individually owned cards that belong to that expansion
    /// </summary>
    public Dictionary<string, List<string>> ownedExpansionsCards = new Dictionary<string, List<string>>();

    public KingdomOwnedSets(List<string> _ownedExpansions, List<string> _ownedSubexpansions, List<string> _ownedCards)
    {
        this.ownedExpansions = _ownedExpansions;
        this.ownedSubexpansions = _ownedSubexpansions;
        this.ownedCards = new List<string>();
        this.ownedEvents = new List<string>();
        foreach (string card in _ownedCards)
        {
            string expansion = StoreCard.getExpansionForCard(card);

            // Cards that have no expansion, or that are in Promos, count as promos and are split
            // into events and cards.
            if (expansion == null || expansion == "Promos")
            {
                if (DataManager.i().getDataCard(card).isEvent())
                {
                    this.ownedEvents.Add(card);
                }
                else
                {
                    this.ownedCards.Add(card);
                }
            }
            else
            {
                // Single cards from a real expansion do not make it randomizable; they only allow
                // picking.
                if (!this.ownedExpansionsCards.ContainsKey(expansion))
                {
                    this.ownedExpansionsCards.Add(expansion, new List<string>());
                }

                this.ownedExpansionsCards[expansion].Add(card);
            }
        }
        
        // the current randomizable expansions list

        this.randomizableExpansions["Base"] = true;
        this.randomizableExpansions["Adventures"] = this.ownedExpansions.Contains("Adventures");
        this.randomizableExpansions["Alchemy"] = this.ownedExpansions.Contains("Alchemy");
        this.randomizableExpansions["Cornucopia"] = this.ownedExpansions.Contains("Cornucopia");
        this.randomizableExpansions["Dark Ages"] = this.ownedExpansions.Contains("Dark Ages") || this.ownedSubexpansions.Contains("Dark Ages 1") || this.ownedSubexpansions.Contains("Dark Ages 2") || this.ownedSubexpansions.Contains("Dark Ages 3");
        this.randomizableExpansions["Guilds"] = this.ownedExpansions.Contains("Guilds");
        this.randomizableExpansions["Hinterlands"] = this.ownedExpansions.Contains("Hinterlands") || this.ownedSubexpansions.Contains("Hinterlands 1") || this.ownedSubexpansions.Contains("Hinterlands 2");
        this.randomizableExpansions["Intrigue"] = this.ownedExpansions.Contains("Intrigue") || this.ownedSubexpansions.Contains("Intrigue 1") || this.ownedSubexpansions.Contains("Intrigue 2");
        this.randomizableExpansions["Prosperity"] = this.ownedExpansions.Contains("Prosperity") || this.ownedSubexpansions.Contains("Prosperity 1") || this.ownedSubexpansions.Contains("Prosperity 2");
        this.randomizableExpansions["Seaside"] = this.ownedExpansions.Contains("Seaside") || this.ownedSubexpansions.Contains("Seaside 1") || this.ownedSubexpansions.Contains("Seaside 2");

        // the list of expansions with cards pickable
        this.chooseCardsExpansions["Base"] = true;
        this.chooseCardsExpansions["Adventures"] = this.randomizableExpansions["Adventures"] || this.ownedExpansionsCards.ContainsKey("Adventures");
        this.chooseCardsExpansions["Alchemy"] = this.randomizableExpansions["Alchemy"] || this.ownedExpansionsCards.ContainsKey("Alchemy");
        this.chooseCardsExpansions["Cornucopia"] = this.randomizableExpansions["Cornucopia"] || this.ownedExpansionsCards.ContainsKey("Cornucopia");
        // Owning only the third Dark Ages sub-pack is already enough for randomizing, so this term
        // adds nothing beyond the line above.
        this.chooseCardsExpansions["Dark Ages"] = this.randomizableExpansions["Dark Ages"] || this.ownedSubexpansions.Contains("Dark Ages 3") || this.ownedExpansionsCards.ContainsKey("Dark Ages");
        this.chooseCardsExpansions["Guilds"] = this.randomizableExpansions["Guilds"] || this.ownedExpansionsCards.ContainsKey("Guilds");
        this.chooseCardsExpansions["Hinterlands"] = this.randomizableExpansions["Hinterlands"] || this.ownedExpansionsCards.ContainsKey("Hinterlands");
        this.chooseCardsExpansions["Intrigue"] = this.randomizableExpansions["Intrigue"] || this.ownedExpansionsCards.ContainsKey("Intrigue");
        this.chooseCardsExpansions["Prosperity"] = this.randomizableExpansions["Prosperity"] || this.ownedExpansionsCards.ContainsKey("Prosperity");
        this.chooseCardsExpansions["Seaside"] = this.randomizableExpansions["Seaside"] || this.ownedExpansionsCards.ContainsKey("Seaside");
    }

    /**
     * Determines wether the expansion can have its cards randomized.
     * 
     * Base, Alchemy, Cornucopia, Guilds Adventures don't have special packs (they are included)
     * Dark Ages has a main pack or 3 subpacks.
     * Hinterlands has a main pack or 2 subpacks.
     * Intrigue has a main pack or 2 subpacks
     * Prosperity has a main pack or 2 subpacks
     * Seaside has a main pack or 2 subpacks
     */
    public bool canRandomize(string exp)
    {
        // The keys are "Base" and the nine named expansions. "Promos", "Base Set" and any other
        // name throw KeyNotFoundException.
        return this.randomizableExpansions[exp];
    }

    /**
     * Determines if the expansion has a pack that we own, or needs specific cards to unlock from other packs.
     */
    public bool canChooseCards(string exp)
    {
        // Uses the same keys as canRandomize, so promos must be checked with ownsPromoCards.
        return this.chooseCardsExpansions[exp];
    }

    public bool ownsPromoCards()
    {
        return this.ownedCards.Count > 0;
    }

    public bool ownsPromoEvents()
    {
        return this.ownedEvents.Count > 0;
    }
}
