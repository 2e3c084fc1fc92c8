using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class KingdomExpansionButton : MonoBehaviour {

    [SerializeField] private Button button;
    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private List<GameObject> checks;

    /// <summary>
    /// Stays in 0..3 and counts how many of the three checkmarks are shown.
    /// </summary>
    private int currentValue;

    public bool isEnabled = true;

    public void onClick() {
        KingdomBuilder.hasModifications = true;
        // Cycles through 0, 1, 2, 3 and back to 0, so a fourth click from 3 clears every
        // checkmark.
        currentValue++;
        if (currentValue > (4 - 1)) {
            currentValue = 0;
        }
        updateCheckmarks();
    }

    private void updateCheckmarks() {
        // A value of n lights the first n checks, so the list needs at least three entries.
        checks[0].SetActive(currentValue >= 1);
        checks[1].SetActive(currentValue >= 2);
        checks[2].SetActive(currentValue >= 3);
    }

    public void setEnabled(bool enabled) {
        isEnabled = enabled;
        button.interactable = enabled;
        // Resetting to 0 always passes setValue's guard, even when the button has just been made
        // non-interactable.
        setValue(0);
    }

    public int getValue() {
        return currentValue;
    }

    public void setValue(int newValue) {
        // A non-interactable button only accepts 0; other values are ignored.
        if (!button.IsInteractable() && newValue != 0) {
            return;
        }
        // Out-of-range input is clamped, so 7 becomes 3 and -2 becomes 0.
        currentValue = Mathf.Clamp(newValue, 0, 4 - 1);
        updateCheckmarks();
    }
}
