/*
 * Resign confirmation dialog, enlarged on phones, that blocks card input while shown. Yes sends
 * the resign request and No just closes; both hide the dialog and restore input.
 */
using UnityEngine;

public class GamePlayMenuResign : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	public void show(bool value)
	{ 
		if (DomConfig.isPhone () && value == true) {
			this.transform.localScale = new Vector3 (1.5f, 1.5f, 1f);
		}
	
		this.gameObject.SetActive (value);
		GamePlayHud.i().pCardManager.pInputEnable = !value;
	}
	
	public void clickNo()
	{
		show (false);
	}
	
	public void clickYes()
	{
		DomClient.i().uiSend.resign ();
		show (false);
	}
}
