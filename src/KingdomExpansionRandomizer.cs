/*
 * Keeps one button per expansion and converts between those buttons and a kingdom's three
 * expansion lists. setup enables each button from ownership and builds the list of enabled
 * buttons. It then loads values from the kingdom's expansionsAgainst, expansions and
 * expansionsBias lists as 1, 2 and 3. addExpansionsToKingdom does the reverse, writing each
 * button's value back into the matching list. The buttons list is only built in setup, so
 * setValueToAll, the check-all handlers and hasExpansionsSelected rely on setup having run first.
 */
using System.Collections.Generic;

using UnityEngine;

public class KingdomExpansionRandomizer : MonoBehaviour
{
    [SerializeField]
    private KingdomExpansionButton adventuresButton;

    [SerializeField]
    private KingdomExpansionButton alchemyButton;

    [SerializeField]
    private KingdomExpansionButton baseSetButton;

    [SerializeField]
    private KingdomExpansionButton cornucopiaButton;

    [SerializeField]
    private KingdomExpansionButton darkAgesButton;

    [SerializeField]
    private KingdomExpansionButton guildsButton;

    [SerializeField]
    private KingdomExpansionButton hinterlandsButton;

    [SerializeField]
    private KingdomExpansionButton intrigueButton;

    [SerializeField]
    private KingdomExpansionButton prosperityButton;

    [SerializeField]
    private KingdomExpansionButton seasideButton;

    [SerializeField]
    private KingdomExpansionButton promosButton;

    /// <summary>
    /// Holds Base plus every expansion button that was enabled at the last setup. Disabled buttons
    /// are left out, so bulk changes and the selection check ignore them.
    /// </summary>
    private List<KingdomExpansionButton> buttons;

    private KingdomOwnedSets ownedSets;

    /// <summary>
    /// Rebuilt from scratch on each call. Base is added unconditionally, matching setup, which
    /// always enables it, so the list is never empty.
    /// </summary>
    private void createButtonsArray()
    {
        this.buttons = new List<KingdomExpansionButton>();

        if (this.adventuresButton.isEnabled)
        {
            this.buttons.Add(this.adventuresButton);
        }

        if (this.alchemyButton.isEnabled)
        {
            this.buttons.Add(this.alchemyButton);
        }

        this.buttons.Add(this.baseSetButton);

        if (this.cornucopiaButton.isEnabled)
        {
            this.buttons.Add(this.cornucopiaButton);
        }

        if (this.darkAgesButton.isEnabled)
        {
            this.buttons.Add(this.darkAgesButton);
        }

        if (this.guildsButton.isEnabled)
        {
            this.buttons.Add(this.guildsButton);
        }

        if (this.hinterlandsButton.isEnabled)
        {
            this.buttons.Add(this.hinterlandsButton);
        }

        if (this.intrigueButton.isEnabled)
        {
            this.buttons.Add(this.intrigueButton);
        }

        if (this.prosperityButton.isEnabled)
        {
            this.buttons.Add(this.prosperityButton);
        }

        if (this.seasideButton.isEnabled)
        {
            this.buttons.Add(this.seasideButton);
        }

        if (this.promosButton.isEnabled)
        {
            this.buttons.Add(this.promosButton);
        }
    }

    /// <summary>
    /// Maps a kingdom list entry to its button. Both "Base" and "Base Set" reach the Base button,
    /// and an unmatched name is silently ignored.
    /// </summary>
    private void setValueToExpansion(string expansion, int value)
    {
        switch (expansion)
        {
            case "Adventures":
                this.adventuresButton.setValue(value); break;
            case "Alchemy":
                this.alchemyButton.setValue(value); break;
            case "Base":
            case "Base Set":
                this.baseSetButton.setValue(value); break;
            case "Cornucopia":
                this.cornucopiaButton.setValue(value); break;
            case "Dark Ages":
                this.darkAgesButton.setValue(value); break;
            case "Guilds":
                this.guildsButton.setValue(value); break;
            case "Hinterlands":
                this.hinterlandsButton.setValue(value); break;
            case "Intrigue":
                this.intrigueButton.setValue(value); break;
            case "Prosperity":
                this.prosperityButton.setValue(value); break;
            case "Seaside":
                this.seasideButton.setValue(value); break;
            case "Promos":
                this.promosButton.setValue(value); break;
        }
    }


    public void setup(Kingdom kingdom, KingdomOwnedSets _ownedSets)
    {
        this.ownedSets = _ownedSets;
        this.adventuresButton.setEnabled(this.ownedSets.canRandomize("Adventures"));
        this.alchemyButton.setEnabled(this.ownedSets.canRandomize("Alchemy"));
        this.baseSetButton.setEnabled(true);
        this.cornucopiaButton.setEnabled(this.ownedSets.canRandomize("Cornucopia"));
        this.darkAgesButton.setEnabled(this.ownedSets.canRandomize("Dark Ages"));
        this.guildsButton.setEnabled(this.ownedSets.canRandomize("Guilds"));
        this.hinterlandsButton.setEnabled(this.ownedSets.canRandomize("Hinterlands"));
        this.intrigueButton.setEnabled(this.ownedSets.canRandomize("Intrigue"));
        this.prosperityButton.setEnabled(this.ownedSets.canRandomize("Prosperity"));
        this.seasideButton.setEnabled(this.ownedSets.canRandomize("Seaside"));
        // The owned-sets randomizable table has no Promos entry, so Promos is enabled when any
        // promo card or any promo event is owned.
        this.promosButton.setEnabled(this.ownedSets.ownsPromoCards() || this.ownedSets.ownsPromoEvents());

        this.createButtonsArray();

        // The three passes run in the order against, normal, bias, so an expansion in more than
        // one list keeps the last value written. For example, one in both expansions and
        // expansionsBias ends at 3. Names the player cannot randomize are skipped, and that button
        // keeps its value.
        foreach (string expansion in kingdom.expansionsAgainst)
        {
            // Promos goes through the promo ownership check because canRandomize has no Promos
            // entry.
            if ((expansion == "Promos" ? this.ownedSets.ownsPromoCards() || this.ownedSets.ownsPromoEvents() : this.ownedSets.canRandomize(expansion)))
            {
                setValueToExpansion(expansion, 1);
            }
        }

        foreach (string expansion in kingdom.expansions)
        {
            if ((expansion == "Promos" ? this.ownedSets.ownsPromoCards() || this.ownedSets.ownsPromoEvents() : this.ownedSets.canRandomize(expansion)))
            {
                setValueToExpansion(expansion, 2);
            }
        }

        foreach (string expansion in kingdom.expansionsBias)
        {
            if ((expansion == "Promos" ? this.ownedSets.ownsPromoCards() || this.ownedSets.ownsPromoEvents() : this.ownedSets.canRandomize(expansion)))
            {
                setValueToExpansion(expansion, 3);
            }
        }

        // Only enabled buttons are checked. A kingdom whose listed expansions are all unowned, or
        // which lists none, falls back to including every enabled set at value 2.
        bool atLeastOneOwnedSelected = false;
        foreach (KingdomExpansionButton b in this.buttons)
        {
            if (b.getValue() > 0)
            {
                atLeastOneOwnedSelected = true;
                break;
            }
        }

        if (!atLeastOneOwnedSelected)
        {
            this.setValueToAll(2);
        }
    }


    public void clickUncheckAll()
    {
        // Marks the builder as edited before changing values. Unchecking sets every enabled
        // button, Base included, to 0.
        KingdomBuilder.hasModifications = true;
        this.setValueToAll(0);
    }

    public void clickCheckAll()
    {
        // Checking sets every enabled button to 2, the value that addExpansionsToKingdom writes
        // into the plain expansions list.
        KingdomBuilder.hasModifications = true;
        this.setValueToAll(2);
    }

    /// <summary>
    /// Changes only the enabled buttons in the list. Disabled ones keep whatever value they had.
    /// </summary>
    private void setValueToAll(int value)
    {
        foreach (KingdomExpansionButton button in this.buttons)
        {
            button.setValue(value);
        }
    }

    /// <summary>
    /// Returns true as soon as any enabled button has a value above 0. Otherwise it returns false,
    /// including when only Base is listed and its value is 0.
    /// </summary>
    public bool hasExpansionsSelected()
    {
        foreach (KingdomExpansionButton button in this.buttons)
        {
            if (button.getValue() > 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Values 1, 2 and 3 append to expansionsAgainst, expansions and expansionsBias. A value of 0,
    /// or any other value, adds nothing.
    /// </summary>
    private void checkAddBias(KingdomExpansionButton button, string expansion, Kingdom kingdom)
    {
        int value = button.getValue();
        switch (value)
        {
            case 1:
                kingdom.expansionsAgainst.Add(expansion);
                break;
            case 2:
                kingdom.expansions.Add(expansion);
                break;
            case 3:
                kingdom.expansionsBias.Add(expansion);
                break;
        }
    }

    /// <summary>
    /// Reads all eleven buttons, disabled ones included, and appends them under the names the
    /// kingdom lists use, with "Base" for the base set. Nothing is cleared first, so the caller
    /// decides whether the lists start empty.
    /// </summary>
    public void addExpansionsToKingdom(Kingdom kingdom)
    {
        this.checkAddBias(this.adventuresButton, "Adventures", kingdom);
        this.checkAddBias(this.alchemyButton, "Alchemy", kingdom);
        this.checkAddBias(this.baseSetButton, "Base", kingdom);
        this.checkAddBias(this.cornucopiaButton, "Cornucopia", kingdom);
        this.checkAddBias(this.darkAgesButton, "Dark Ages", kingdom);
        this.checkAddBias(this.guildsButton, "Guilds", kingdom);
        this.checkAddBias(this.hinterlandsButton, "Hinterlands", kingdom);
        this.checkAddBias(this.intrigueButton, "Intrigue", kingdom);
        this.checkAddBias(this.prosperityButton, "Prosperity", kingdom);
        this.checkAddBias(this.seasideButton, "Seaside", kingdom);
        this.checkAddBias(this.promosButton, "Promos", kingdom);
    }
}
