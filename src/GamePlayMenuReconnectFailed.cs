/*
 * Shows or hides the reconnect-failed dialog, enlarged on phones, and blocks card input while it
 * is visible; No reports the failed reconnect to the connection.
 */
using UnityEngine;

public class GamePlayMenuReconnectFailed : MonoBehaviour
{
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
		DomClient.i().conn.failReconnect();
	}
}
