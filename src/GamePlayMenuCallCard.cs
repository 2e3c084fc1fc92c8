/*
 * Lays out a grid of call buttons and shows one button for each requested id. Buttons are created
 * as needed and never destroyed, and any extra ones are only hidden, so lookups by name consider
 * active buttons alone.
 */
using System.Collections.Generic;
using UnityEngine;

public class GamePlayMenuCallCard : MonoBehaviour
{
	public GamePlayMenuCallButton pBtn1;
	public int pCounters;

	private List<GamePlayMenuCallButton> pButtons = new List<GamePlayMenuCallButton> ();

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	/// <summary>
	/// The first button reuses pBtn1, shifted right by pCounters*35. Later buttons are clones
	/// placed in two columns from that shifted spot. Example: the fourth button (num 3) gets row 1
	/// and column 1, so it sits at +80 x and +70 y.
	/// </summary>
	private void addButton()
	{
		if (pButtons.Count > 0) {
			GameObject instanceGame = GameObject.Instantiate (pBtn1.gameObject);
			DomUtils.AddParentLast (instanceGame.transform, this.transform);
			instanceGame.transform.localRotation = Quaternion.Euler (0, 0, 0);
			instanceGame.transform.localScale = new Vector3 (1, 1, 1);

			int num = pButtons.Count;
			int row = num / 2;
			int column = num % 2;
			
			instanceGame.transform.localPosition = new Vector3 (pBtn1.transform.localPosition.x + column * 80, pBtn1.transform.localPosition.y + row * 70, 0);
			
			pButtons.Add (instanceGame.GetComponent<GamePlayMenuCallButton>());
		} else {
			pBtn1.transform.localPosition = new Vector3 (pBtn1.transform.localPosition.x + pCounters * 35, pBtn1.transform.localPosition.y, 0);
			pButtons.Add (pBtn1);
		}
	}

	public void show(List<string> buttons)
	{
		// Grows the pool up to the requested count; a shorter list later reuses the existing pool.
		for (int i = pButtons.Count; i < buttons.Count; i++) 
		{
			addButton();
		}
		
		for (int i = 0; i < pButtons.Count; i++) 
		{
			if (i < buttons.Count) {
				// wineMerchant is labelled Discard instead of Call.
				if (buttons [i] == "wineMerchant") {
					pButtons [i].show (buttons [i], "Discard");
				} else {
					pButtons [i].show (buttons [i], "Call");
				}
			} else {
				pButtons [i].gameObject.SetActive (false);
			}
		}
		this.gameObject.SetActive (true);
	}

	public bool isCallCard(string name)
	{
		foreach (GamePlayMenuCallButton cb in pButtons) {
			if(cb.gameObject.activeSelf && cb.pId == name) {
				return true;
			}
		}
		return false;
	}

	public void clickCallCard(string name)
	{
		// Clicks every active button with this id, not just the first one.
		foreach (GamePlayMenuCallButton cb in pButtons) {
			if(cb.gameObject.activeSelf && cb.pId == name) {
				cb.click();
			}
		}
	}
}
