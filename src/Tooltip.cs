/*
 * Holds tooltip text and offsets; setMessage stores the text and updates the label only when one
 * exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class Tooltip : MonoBehaviour {

	public float delaySeconds = 0.2f;

	public string message;
	public float offsetX;
	public float offsetY;

	private Text label;

	public void setMessage(string str) {
		message = str;

		if (label != null) {
			label.text = message;
		}
	}

}
