/*
 * Expansion buttons of the event grid: enables Adventures and Promos by ownership, sets up the
 * grid and forwards expansion choices to it.
 */
using UnityEngine;
using UnityEngine.UI;

public class KingdomEventSelector : MonoBehaviour
{
    [SerializeField]
    private Button adventuresButton;
    [SerializeField]
    private Button promosButton;
    [SerializeField]
    private KingdomEventGrid eventGrid;

    public void setup(Kingdom kingdom, KingdomOwnedSets ownedSets)
    {
        adventuresButton.interactable = ownedSets.canChooseCards("Adventures");
        promosButton.interactable = ownedSets.ownsPromoEvents();
        eventGrid.setup(ownedSets);
    }

    public void onExpansionSelected(string expansion)
    {
        eventGrid.onExpansionSelected(expansion);
    }
}
