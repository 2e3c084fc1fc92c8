/*
 * Opens or closes a panel image by tweening its fill amount between 0 and 1, and flips the arrow
 * to match. The tween lasts half a second times the duration factor. Clicks are ignored while a
 * tween runs, and the completion callback turns them back on and sets the image's final active
 * state.
 */
using UnityEngine;
using UnityEngine.UI;

public class GamePlayMenuButtonPhone : MonoBehaviour
{
	public Image pImage;
	public RectTransform pBtnArrow;

	private bool pClickEnable = true;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	public void click()
	{
		if (!pClickEnable) return;
		pClickEnable = false;

		if (pImage.gameObject.activeSelf) {
			pBtnArrow.localRotation = Quaternion.Euler(0, 0, 0);

			// iTween calls resizeUI and the completion method by name on this object, so renaming
			// either one stops the fill updates and leaves clicks disabled.
			iTween.ValueTo(this.gameObject, iTween.Hash(
				"from", 1.0f,
				"to", 0.0f, 
				"time", 0.5f * DomSetting.getDurationFactor(),
				"onupdate", "resizeUI",
				"oncomplete", "imageClose"
			));
		} else {
			pBtnArrow.localRotation = Quaternion.Euler(0, 0, 180);
			pImage.gameObject.SetActive (true);
			// Fill starts at 0 so the newly activated image does not flash at full size before the
			// first tween update.
			pImage.fillAmount = 0;

			iTween.ValueTo(this.gameObject, iTween.Hash(
				"from", 0.0f,
				"to", 1.0f, 
				"time", 0.5f * DomSetting.getDurationFactor(),
				"onupdate", "resizeUI",
				"oncomplete", "imageOpen"
			));
		}
	}

	void resizeUI(float val)
	{
		pImage.fillAmount = val;
	}

	public void imageClose()
	{
		pImage.gameObject.SetActive(false);
		pClickEnable = true;
	}

	public void imageOpen()
	{
		pImage.gameObject.SetActive(true);
		pClickEnable = true;
	}
}
