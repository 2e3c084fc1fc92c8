/*
 * A bot player panel that slides 313 units right and back when its background is clicked. Start
 * records the starting x and the original parents of reParentObjects, so it must run before
 * Toggle. Toggle tweens the x with iTween over 0.2 seconds, UpdateVal writes each tweened value,
 * and for the duration the reParentObjects are moved under this panel so they travel with it,
 * until ToggleFinish returns them to their original parents.
 */
using UnityEngine;
using UnityEngine.UI;

public class GamePlayHudPlayerBot : GamePlayHudPlayer
{

	public EventForwarder backgroundEvents;

	RectTransform rectTransform;
	/// <summary>
	/// Captured once in Start; both slide targets are relative to it, so drift cannot accumulate.
	/// </summary>
	float originalXPosition;
	bool toggled;

	public Transform[] reParentObjects;
	private Transform[] reParentObjectsOriginalParents;

	public GamePlayHudPlayerBot()
	{
	}

	void Start()
	{
		rectTransform = GetComponent<RectTransform>();
		originalXPosition = rectTransform.localPosition.x;
		iTween.Init(gameObject);

		reParentObjectsOriginalParents = new Transform[reParentObjects.Length];
		for (int i = 0; i < reParentObjects.Length; i++) {
			reParentObjectsOriginalParents[i] = reParentObjects[i].parent;
		}
	}

	public void moveY(float offset ) 
	{
		// Shifts this panel's y and the reParentObjects by the same amount, since those objects
		// usually sit under other parents and would not follow otherwise.
		RectTransform rectTransform = GetComponent<RectTransform>();
		rectTransform.localPosition = new Vector3(rectTransform.localPosition.x, rectTransform.localPosition.y+offset,rectTransform.localPosition.z);

		for (int i = 0; i < reParentObjects.Length; i++) {
			reParentObjects[i].localPosition = new Vector3(reParentObjects[i].localPosition.x, reParentObjects[i].localPosition.y+offset,reParentObjects[i].localPosition.z);
			
		}

	}

	void OnEnable ()
	{
		backgroundEvents.OnMouseUpAsButtonEvent += Toggle;
	}

	void OnDisable ()
	{
		backgroundEvents.OnMouseUpAsButtonEvent -= Toggle;
	}

	void UpdateVal (float val)
	{
		Vector3 pos = rectTransform.localPosition;
		pos.x = val;
		rectTransform.localPosition = pos;
	}

	public void Toggle ()
	{
		// Clicks are ignored while card input is disabled.
		if(!GamePlayHud.i().pCardManager.pInputEnable)
		{
			return;
		}

		toggled = !toggled;
		// Stopping the running tween lets a quick second click reverse from the current x rather
		// than finishing the first slide.
		iTween.Stop(gameObject);
		for (int i = 0; i < reParentObjects.Length; i++) {
			DomUtils.AddParentLast(reParentObjects[i], this.transform);
		}
		if (toggled)
		{
			iTween.ValueTo(gameObject, iTween.Hash("from", rectTransform.localPosition.x, "to", originalXPosition + 313f, "time", .2f, "easetype", iTween.EaseType.easeInCirc, "onupdate", "UpdateVal", "oncomplete", "ToggleFinish"));
		}
		else
		{
			iTween.ValueTo(gameObject, iTween.Hash("from", rectTransform.localPosition.x, "to", originalXPosition, "time", .2f, "easetype", iTween.EaseType.easeInCirc, "onupdate", "UpdateVal", "oncomplete", "ToggleFinish"));
		}
	}

	/// <summary>
	/// Called by iTween when the slide completes; puts each object back under its recorded parent.
	/// </summary>
	void ToggleFinish()
	{
		for (int i = 0; i < reParentObjects.Length; i++) {
			DomUtils.AddParentLast(reParentObjects[i], reParentObjectsOriginalParents[i]);
		}
	}

}
