/*
 * Collects a kingdom name in a modal panel: show stores the callback and clears the field, each
 * edit re-validates to enable or dim Save, and Save hands the text to the callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class KingdomSaveDialog : MonoBehaviour {
	[SerializeField] private InputField nameField = null;
	[SerializeField] private Button saveButton = null;
	[SerializeField] private CanvasGroup saveCanvasGroup = null;
	public SaveDelegate saveDelegate;

	public delegate void SaveDelegate(string name);

	public void show(SaveDelegate _saveDelegate) {
		saveDelegate = _saveDelegate;
		gameObject.SetActive(true);
		nameField.Select();
		nameField.text = string.Empty;
		// Re-validates the now empty text so Save starts in its correct state.
		onNameChange();
	}

	public void hide() {
		gameObject.SetActive(false);
	}

	public void clickCancel() {
		this.hide();
	}

	public void onNameChange() {
		bool isValid = KingdomBuilder.validateName(nameField.text);
		saveButton.interactable = isValid;
		saveCanvasGroup.alpha = isValid ? 1f : 0.5f;
	}

	public void clickSave() {
		if (saveDelegate != null) {
			saveDelegate(nameField.text);
		}
	}
}
