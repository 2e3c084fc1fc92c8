/*
 * Controls which expansion tabs of the card-picking screen can be pressed and passes the chosen
 * tab to the card grid. setup makes Base always pressable and enables each other expansion only if
 * the owned sets allow choosing its cards. It then sets up the grid with the same ownership data.
 */
using UnityEngine;

public class KingdomExpansionSelector : MonoBehaviour
{
    [SerializeField]
    private UnityEngine.UI.Button adventuresButton;

    [SerializeField]
    private UnityEngine.UI.Button alchemyButton;

    [SerializeField]
    private UnityEngine.UI.Button baseSetButton;

    [SerializeField]
    private UnityEngine.UI.Button cornucopiaButton;

    [SerializeField]
    private UnityEngine.UI.Button darkAgesButton;

    [SerializeField]
    private UnityEngine.UI.Button guildsButton;

    [SerializeField]
    private UnityEngine.UI.Button hinterlandsButton;

    [SerializeField]
    private UnityEngine.UI.Button intrigueButton;

    [SerializeField]
    private UnityEngine.UI.Button prosperityButton;

    [SerializeField]
    private UnityEngine.UI.Button seasideButton;

    [SerializeField]
    private UnityEngine.UI.Button promosButton;

    [SerializeField]
    private KingdomCardGrid grid;
    
    public void setup(Kingdom kingdom, KingdomOwnedSets ownedSets)
    {
        this.baseSetButton.interactable = true;
        this.adventuresButton.interactable = ownedSets.canChooseCards("Adventures");
        this.alchemyButton.interactable = ownedSets.canChooseCards("Alchemy");
        this.cornucopiaButton.interactable = ownedSets.canChooseCards("Cornucopia");
        this.darkAgesButton.interactable = ownedSets.canChooseCards("Dark Ages");
        this.guildsButton.interactable = ownedSets.canChooseCards("Guilds");
        this.hinterlandsButton.interactable = ownedSets.canChooseCards("Hinterlands");
        this.intrigueButton.interactable = ownedSets.canChooseCards("Intrigue");
        this.prosperityButton.interactable = ownedSets.canChooseCards("Prosperity");
        this.seasideButton.interactable = ownedSets.canChooseCards("Seaside");
        // Promos depends only on owned promo cards, not promo events, unlike the randomizer's
        // Promos button.
        this.promosButton.interactable = ownedSets.ownsPromoCards();

        // The grid is set up after the buttons and receives the same owned-sets object.
        this.grid.setup(ownedSets);
    }

    /// <summary>
    /// Only forwards the name. The grid decides which cards to show for it.
    /// </summary>
    public void onExpansionSelected(string expansion)
    {
        this.grid.onExpansionSelected(expansion);
    }
}
