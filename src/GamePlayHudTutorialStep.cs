/*
 * Runs one scripted tutorial step. show displays its text and either zooms a named card or offers
 * the exit button. clickContinue then replays the step's scripted input: a hand card click, a zone
 * plus click and a multi-select response. When pNext is set, it pauses trashing and asks the
 * tutorial for the next step.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GamePlayHudTutorialStep : MonoBehaviour {
	public Text		pText;
	public string	pZoomCard;
	public string	pAction;
	public bool		pNext;
	public string	pClickCard;
	public string	pClickPlus;

	public void show() {
		this.gameObject.SetActive(true);
		setText();
		// While a card is zoomed, the exit button is hidden; otherwise it is shown.
		if (pZoomCard != null && pZoomCard != string.Empty) {
			GamePlayHud.i().pTutorial.pBtnExit.SetActive(false);
			GamePlayHud.i().pZoomCard.setCardId(pZoomCard);
		} else {
			GamePlayHud.i().pTutorial.pBtnExit.SetActive(true);
		}
	}
	private void	setText() {
		// Replace changes the stored text, so a second show finds no "%name" placeholder left.
		pText.text = pText.text.Replace("%name", DomUser.i().playerName);
	}
	public void clickContinue() {
		this.gameObject.SetActive(false);
		if (pZoomCard != null && pZoomCard != string.Empty) {
				// Clicking the zoomed card closes the zoom opened in show.
				GamePlayHud.i().pZoomCard.click();
		} else {
			GamePlayHud.i().pTutorial.pBtnExit.SetActive(false);
		}
		// The pause flag takes the value of pNext and is set before the scripted clicks and
		// response are sent.
		if (pNext) {
			DomClient.i().nodeReceive.pTrashPause = true;
		} else {
			DomClient.i().nodeReceive.pTrashPause = false;
		}
		if (pClickCard != null && pClickCard != string.Empty) {
			// The card is looked up by name in zone "hand.0".
			GamePlayHud.i().pCardManager.pZones["hand.0"].getCardFromName(pClickCard).clickButton();
		}
		if (pClickPlus != null && pClickPlus != string.Empty) {
			GamePlayHud.i().pCardManager.pZones[pClickPlus].clickButtonPlus();
		}
		if (pAction != null && pAction != string.Empty) {
			DomClient.i().uiSend.uiMultiSelectResponse(pAction);
		}
		if (pNext) {
			GamePlayHud.i().pTutorial.nextStep();
		}
	}
}
