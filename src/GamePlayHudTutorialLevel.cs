/*
 * Activates one tutorial step at a time and remembers its index, so clickContinue forwards to the
 * step shown last.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GamePlayHudTutorialLevel : MonoBehaviour {
	public List<GamePlayHudTutorialStep> pSteps;
	private int pStep;
	public void show(int step) {
		// Indexes past the last step are ignored and the previous step stays current.
		if (step < pSteps.Count) {
			pStep = step;
			this.gameObject.SetActive(true);
			pSteps[pStep].show();
		}
	}
	void Start () {
	
	}
	void Update () {
	
	}
	public void clickContinue() {
		this.gameObject.SetActive(false);
		// Before any successful show, this forwards to step 0.
		pSteps[pStep].clickContinue();
	}
}
