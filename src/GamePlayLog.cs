/*
 * Routes log lines to the full log container and, when enabled, to the side log. It also switches
 * between the two views. setLog opens the full panel or toggles the side log. click closes the
 * panel and gives card input back. toggleKey picks between the two from whether the panel is
 * active.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GamePlayLog : MonoBehaviour {

	public GamePlayLogContainer	logContainer;
	public GameObject			pBtnLog;
	public GamePlaySideLog		sideLog;
	public string				pUrlLog = string.Empty;

	public void setLogLine(string str) {
		logContainer.addLogLine(str);
		if (DomConfig.isSideLogEnabled()) {
			sideLog.addLogLine(str);
		}
	}

	void Awake() {
		if(DomConfig.isPhone()) {
			// On phones the panel is drawn 10% larger horizontally and vertically.
			transform.localScale = new Vector3(1.1f, 1.1f, 1.0f);
		}
	}

	public void cleanSideLog() {
		sideLog.logContainer.cleanText();
	}

	public void setListNames(List<string> allCards) {
		logContainer.setListNames(allCards);
		sideLog.setListNames(allCards);
	}

	/// <summary>
	/// Before game over with the side log enabled, this flips the saved side-log preference and
	/// toggles the side log. Otherwise it opens the full panel and blocks card input. The log link
	/// button is shown only after game over.
	/// </summary>
	public void setLog() {
		bool isGameOver = GamePlayHud.i().isGameOver();
		if (!isGameOver) {
			DomUser.i().setSideLogToggledPreference(!DomUser.i().getSideLogToggledPreference());
		}
		pBtnLog.SetActive(isGameOver);
		if (!DomConfig.isSideLogEnabled() || isGameOver) {
			this.gameObject.SetActive(true);
			logContainer.show();
		}
		if (DomConfig.isSideLogEnabled() && !isGameOver) {
			GamePlayHud.i().toggleSideLog();
		} else {
			GamePlayHud.i().pCardManager.pInputEnable = false;
		}
		// -1 never equals a scrollbar value, so the container's next Update reruns its visibility
		// pass.
		logContainer.lastLogPosition = -1f;
	}
	public void click() {
		this.gameObject.SetActive(false);
		GamePlayHud.i().pCardManager.pInputEnable = true;
		if (!GamePlayHud.i().isGameOver()) {
			// Before game over, the side log is toggled back on the way out.
			GamePlayHud.i().toggleSideLog();
		}
	}
	public void toggleKey() {
		if (gameObject.activeSelf) {
			click();
		} else {
			setLog();
		}
	}
	public void clickLog() {
		if (pUrlLog != string.Empty) {
			DomUtils.openUrl(pUrlLog);
		}
	}

}
