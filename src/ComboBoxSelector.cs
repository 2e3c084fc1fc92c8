using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A pop-up list of options shown at the button it is opened from. Picking an option tells the
/// listener that opened it.
/// </summary>
public class ComboBoxSelector : MonoBehaviour
{
	public interface Listener
	{
		void comboBoxOptionSelected(string option);
	}

	// The list itself, placed by showFromOrigin.
	[SerializeField]
	protected RectTransform scrollRect;

	// Where the option buttons go.
	[SerializeField]
	protected RectTransform content;

	// The button the list was opened from.
	protected RectTransform origin;

	private Listener pListener;
	private bool pHideOnSelect = true;
	private List<GameObject> pOptionButtons = new List<GameObject>();

	/// <summary>
	/// Fills the list with options, in order. Options also in specialItems (such as "Standard
	/// Random") are shown in italics to set them apart from the player's own entries.
	/// </summary>
	public void setup(List<string> options, List<string> specialItems = null)
	{
		for (int i = 0; i < pOptionButtons.Count; i++)
		{
			Destroy(pOptionButtons[i]);
		}
		pOptionButtons.Clear();

		for (int i = 0; i < options.Count; i++)
		{
			string option = options[i];

			GameObject buttonGO = new GameObject("Option " + i);
			buttonGO.transform.SetParent(content, false);
			buttonGO.AddComponent<Image>();
			Button button = buttonGO.AddComponent<Button>();

			GameObject textGO = new GameObject("Text");
			textGO.transform.SetParent(buttonGO.transform, false);
			Text text = textGO.AddComponent<Text>();
			text.text = option;
			if (specialItems != null && specialItems.Contains(option))
			{
				text.fontStyle = FontStyle.Italic;
			}

			button.onClick.AddListener(() => { optionSelected(option); });
			pOptionButtons.Add(buttonGO);
		}
	}

	/// <summary>
	/// Opens the list at originRect for listener. With hideOnSelect the list closes once an
	/// option is picked.
	/// </summary>
	public void show(Listener listener, RectTransform originRect, bool hideOnSelect)
	{
		pListener = listener;
		origin = originRect;
		pHideOnSelect = hideOnSelect;
		gameObject.SetActive(true);
		showFromOrigin();
	}

	public void hide()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Places the list just below the origin, centred on it, keeping the list's own depth.
	/// </summary>
	protected virtual void showFromOrigin()
	{
		float posX = origin.position.x;
		float posY = origin.position.y - (origin.sizeDelta.y + scrollRect.sizeDelta.y) / 2f;
		float posZ = scrollRect.position.z;
		scrollRect.position = new Vector3(posX, posY, posZ);
	}

	private void optionSelected(string option)
	{
		if (pHideOnSelect)
		{
			hide();
		}
		if (pListener != null)
		{
			pListener.comboBoxOptionSelected(option);
		}
	}
}
