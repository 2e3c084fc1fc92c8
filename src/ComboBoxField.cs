/*
 * Shows one suggestion row: setup stores the text, wrapped in italic rich-text tags when special,
 * displays it and clears the selection.
 */
using UnityEngine;
using UnityEngine.UI;

public class ComboBoxField : MonoBehaviour {

	public RectTransform rectTransform;
	public Image background;
	public Button button;
	public Text textField;

	public bool isSelected;
	public string suggestion;

	public void setup(string text, bool isSpecial = false) {
		suggestion = isSpecial ? "<i>" + text + "</i>" : text;
		textField.text = suggestion;
		setSelected(false);
	}

	public void setSelected(bool selected) {
	}
}
