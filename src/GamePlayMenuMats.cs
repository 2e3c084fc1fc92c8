/*
 * Manages the mat panel. It moves mat background groups into slot positions, shows or hides one
 * player's background for a named mat, and opens or closes the panel. Opening pauses trash
 * handling on the node receiver and asks the card manager to show the named mat. Closing hides
 * that mat display at once, then a coroutine waits half a second before lifting the pause and
 * deactivating the panel. pIsVisible guards against double opens and closes, and pName remembers
 * which mat to hide.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GamePlayMenuMats : MonoBehaviour
{
	public Image pTrashReveal;
	public List<Image> pBgNativeVillageMat;
	public List<Image> pBgIslandMat;
	public List<Image> pBgDurationMat;
	public List<Image> pBgInheritanceMat;
	public List<Image> pBgTavernMat;
	
	private bool pIsVisible;
	private string pName;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	public void bgOrder(List<string> mats)
	{
		// Records every group's positions in a fixed slot order before anything moves, so later
		// moves read the original layout and not positions already changed.
		List<List<Vector3>> vectPosOrigin = new List<List<Vector3>> ();

		vectPosOrigin.Add (new List<Vector3> ());
		foreach (Image bg in pBgDurationMat)
			vectPosOrigin [0].Add (bg.transform.localPosition+new Vector3 ());
		
		vectPosOrigin.Add (new List<Vector3> ());
		foreach (Image bg in pBgIslandMat)
			vectPosOrigin [1].Add (bg.transform.localPosition+new Vector3 ());
		
		vectPosOrigin.Add (new List<Vector3> ());
		foreach (Image bg in pBgNativeVillageMat)
			vectPosOrigin [2].Add (bg.transform.localPosition+new Vector3 ());
		
		vectPosOrigin.Add (new List<Vector3> ());
		foreach (Image bg in pBgTavernMat)
			vectPosOrigin [3].Add (bg.transform.localPosition+new Vector3 ());
			
		vectPosOrigin.Add (new List<Vector3> ());
		foreach (Image bg in pBgInheritanceMat)
			vectPosOrigin [4].Add (bg.transform.localPosition+new Vector3 ());

		int slot = 0;
		// The mat at index n takes the positions of slot n's group, matched image by image.
		// Example: with tavernMat first and durationMat second, the tavern images go to the
		// duration group's old spots and the duration images go to the island group's old spots.
		// Unknown names still use up a slot. A group must have no more images than the group whose
		// slot it takes.
		foreach (string mat in mats) {
			if (mat == "durationMat") {
				for (int i = 0; i < pBgDurationMat.Count; i++)
					pBgDurationMat [i].transform.localPosition = vectPosOrigin[slot][i];
			} 
			else if (mat == "islandMat") {
				for (int i = 0; i < pBgIslandMat.Count; i++)
					pBgIslandMat [i].transform.localPosition = vectPosOrigin[slot][i];
			}
			else if (mat == "nativeVillageMat") {
				for (int i = 0; i < pBgNativeVillageMat.Count; i++)
					pBgNativeVillageMat [i].transform.localPosition = vectPosOrigin[slot][i];
			}
			else if (mat == "tavernMat") {
				for (int i = 0; i < pBgTavernMat.Count; i++)
					pBgTavernMat [i].transform.localPosition = vectPosOrigin[slot][i];
			} 
			else if (mat == "inheritanceMat") {
				for (int i = 0; i < pBgInheritanceMat.Count; i++)
					pBgInheritanceMat [i].transform.localPosition = vectPosOrigin[slot][i];
			}		
			slot++;						
		}
	}

	public void bgView(string name, int player, bool value)
	{
		// player is an index into the chosen list; the tavern background is also tinted with that
		// player's colour before it is shown or hidden.
		List<Image> mat = null;

		if (name == "nativeVillageMat") {
			mat = pBgNativeVillageMat;
		}
		else if (name == "islandMat") {
			mat = pBgIslandMat;
		}
		else if (name == "durationMat") {
			mat = pBgDurationMat;
		}
		else if (name == "inheritanceMat") {
			mat = pBgInheritanceMat;
		}
		else if (name == "tavernMat") {
			mat = pBgTavernMat;
			GamePlayHudPlayer.setColorImage(mat[player], player);
		}
		
		mat[player].gameObject.SetActive (value);
	}

	public void showCards(string name)
	{
		if (!pIsVisible) {
			pName = name;
			// A close still waiting to hide the panel would hide it again.
			StopCoroutine("pauseExit");
		
			this.gameObject.SetActive (true);
			pIsVisible = true;
			//pauso el trasheo
			DomClient.i().nodeReceive.pTrashPause = true;
			pTrashReveal.gameObject.SetActive(true);
			GamePlayHud.i().pCardManager.showMats (name, true);
		}
	}

	public void clickCard(string card)
	{
		if (pIsVisible) {
			pIsVisible = false;
		
			GamePlayHud.i().pCardManager.showMats (pName, false);
			pTrashReveal.gameObject.SetActive(false);
			// Started by name so that the StopCoroutine call in showCards can cancel it if the
			// panel reopens within the half second.
			StartCoroutine ("pauseExit");
			
			// Passes the chosen card to the call-card menu after the panel closes, and that menu
			// clicks any active call button with the same id.
			GamePlayHud.i ().pCallCard.clickCallCard (card);
		}
	}
	public void click()
	{
		if (pIsVisible) {
			pIsVisible = false;

			GamePlayHud.i().pCardManager.showMats (pName, false);
			pTrashReveal.gameObject.SetActive(false);
			StartCoroutine ("pauseExit");
		}
	}
	
	private IEnumerator pauseExit()
	{
		yield return new WaitForSeconds (0.5f);
		// The trash pause is lifted only here, so it stays set for half a second after closing.
		DomClient.i().nodeReceive.pTrashPause = false;
		this.gameObject.SetActive (false);
	}	
}
