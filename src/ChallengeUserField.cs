using UnityEngine;
using UnityEngine.UI;

public class ChallengeUserField : MonoBehaviour
{
    public int index;

    public InputField textField;
    public Toggle toggle;
    public Text errorLabel;
    public Button suggestionsButton;

    /// <summary>
    /// Set by showError; onValueChange checks it so the error label is cleared once the user edits
    /// the field.
    /// </summary>
    bool displayingError;
    bool canShowSuggestions = true;

    public void clearError()
    {
        errorLabel.text = string.Empty;
    }

    public void onValueChange()
    {
        if (displayingError == true)
        {
            clearError();
        }
    }

    public void showError(string error)
    {
        errorLabel.text = error;
        displayingError = true;
    }

    public void setText(string text)
    {
        textField.text = text;
    }

    public void setSuggestionButtonVisible(bool visible)
    {
        canShowSuggestions = visible;
        updateSuggestionButtonVisible();
    }

    void updateSuggestionButtonVisible()
    {
        // The button shows only when this row's own object is active and suggestions are allowed,
        // so a hidden row keeps its button off.
        suggestionsButton.gameObject.SetActive(gameObject.activeSelf && canShowSuggestions);
    }

    public void setIsVisible(bool isVisible)
    {
        // Only the row object and toggle are changed when either differs from isVisible, which
        // brings both back into step.
        if(gameObject.activeSelf != isVisible || toggle.isOn != isVisible)
        {
            gameObject.SetActive(isVisible);
            toggle.isOn = isVisible;
        }
        // This runs even when nothing changed, so the button always matches the current row state.
        updateSuggestionButtonVisible();
    }
}
