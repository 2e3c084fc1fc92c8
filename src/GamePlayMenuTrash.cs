/*
 * Shows the trash reveal and sets nodeReceive.pTrashPause while it is open. pIsVisible makes
 * repeated show or click calls do nothing. click hides the reveal at once but keeps the pause for
 * another half second before deactivating the object.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GamePlayMenuTrash : MonoBehaviour
{
	public Image pTrashReveal;

	private bool pIsVisible = false;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	#region SHOW-CARDS
	public void show()
	{	//Instant render zones
		if (!pIsVisible)
		{
			gameObject.SetActive(true);
			pIsVisible = true;
			DomClient.i().nodeReceive.pTrashPause = true;
			pTrashReveal.gameObject.SetActive(true);
			GamePlayHud.i().pCardManager.showTrash(true);
		}
	}
	#endregion
	#region EVENTS
	public void click()
	{
		if (pIsVisible)
		{
			pIsVisible = false;
			GamePlayHud.i().pCardManager.showTrash(false);
			pTrashReveal.gameObject.SetActive(false);
			StartCoroutine("pauseExit");
		}
	}
	#endregion
	#region TIMER
	private IEnumerator pauseExit()
	{
		yield return new WaitForSeconds(0.5f);
		DomClient.i().nodeReceive.pTrashPause = false;
		gameObject.SetActive(false);
	}
	#endregion
}
