/*
 * Shows a progress bar that persists across scene loads while the game switches scenes. loadLevel
 * stops message polling, clears the back stack and notifications, and starts loadLevelAsync. That
 * coroutine first loads scene 0, unloads unused assets and collects garbage, then loads the target
 * scene asynchronously. Update scales the load progress by pTotalProgres, so progress 0.5 with a
 * total of 0.8 gives 0.4.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class DomLoading : MonoBehaviour {
	
	public Image pBg;
	
	public Image pBar;
	
	public Image pBar_Bg;
	
	public RectTransform pRectBar;
	
	private AsyncOperation pAO;
	
	private float pTotalProgres = 1.0f;

	void Start () {
		
	}

	void Awake () {
		DontDestroyOnLoad(this);
		DomConfig.migrate();
	}

	void Update () {
		if (pAO != null)
		{
			setProgress(pAO.progress * pTotalProgres);
		}
	}
	
	public void setProgress (float aValue)
	{
		// Only the bar width changes, and the height is kept. For example, 0.4 gives 0.4 × 1056 =
		// 422.4.
		pRectBar.sizeDelta = new Vector2 (aValue * 1056, pRectBar.sizeDelta.y);
	}
	
	public void loadLevel (int level, float totalProgres = 1f)
	{
		DomClient.stopPollingGameMessages ();
		if (level == 1) {
			// The message sequence number is reset only when going to scene 1.
			WebSocketConnector.lastGameMessageSequenceNumber = -1;
		}
		pTotalProgres = totalProgres;
		
		setProgress(0);
		
		gameObject.SetActive(true);
		
		ScreenWithBackButton.clearStack ();

		NotificationManager.reset();
		
		StartCoroutine(loadLevelAsync(level));
	}
	public void setEnable(float totalProgres)
	{
		pTotalProgres = totalProgres;
		setProgress(totalProgres);
		
		gameObject.SetActive(true);		
	}

	public void setDisable()
	{
		gameObject.SetActive(false);
	}
	
	IEnumerator loadLevelAsync (int level) {
		DontDestroyOnLoad (this);
		if (Application.levelCount != 0) {
			SceneManager.LoadScene (0);
			yield return Resources.UnloadUnusedAssets();
			GC.Collect();
		}
		pAO = SceneManager.LoadSceneAsync (level);
		yield return pAO;
		pAO = null;
	}
}
