/*
 * Runs the tutorial overlay as a list of levels, each holding steps. pLevel picks the level and
 * pStep counts the steps shown so far. nextStep shows the current step and advances, and
 * clickContinue hides the overlay and hands the click to the level. Exiting goes through a
 * confirmation dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class GamePlayHudTutorial : MonoBehaviour {
	public GameObject	pBtnExit;
	public GameObject	pExitDialog;
	public List<GamePlayHudTutorialLevel>	pLevels;
	public int			pLevel;
	public int			pStep;
	public bool			pIsTutorial;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
    /// <summary>
    /// The response content is ignored; any required response advances the tutorial while
    /// pIsTutorial is set.
    /// </summary>
    public void setRequiredResponse(JSONNode requiredResponse) {
        if (pIsTutorial) {
            this.nextStep();
        }
    }
	public void nextStep() {
		// pLevel is not changed here. pStep grows on every call, even once the level has no step
		// at that index and shows nothing.
		if (pLevel < pLevels.Count) {
			gameObject.SetActive(true);
			pLevels[pLevel].show(pStep);
			pStep++;
		}
	}
	public void clickExit() {
		pExitDialog.gameObject.SetActive(true);
	}
	public void clickExitYes() {
		// Clearing pIsTutorial first stops setRequiredResponse from advancing steps.
		pIsTutorial = false;
		GamePlayHud.i().destroyTutorial();
	}
	public void clickExitNo() {
		pExitDialog.gameObject.SetActive(false);
	}
	public void clickContinue() {
		this.gameObject.SetActive(false);
		if (pLevel < pLevels.Count) {
			pLevels[pLevel].clickContinue();
		}
	}
}
