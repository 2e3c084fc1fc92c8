/*
 * Turns an image region of the campaign map into a pressable area. The highlight turns grey while
 * pressed, and on release over the same area the GameObject's name is reported through
 * onAreaPress. Presses are ignored while a notification is shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class CampaignMapArea : MonoBehaviour {

	public OnAreaPress onAreaPress;
	Image highlight;

	public PolygonCollider2D fourThreeCollider;
	public PolygonCollider2D sixteenNineCollider;
    public PolygonCollider2D sixteenTenCollider;

    Vector3 parentPos;

	void Awake() {
		if (highlight==null) {
			highlight=GetComponent<Image>();
			if (highlight==null) {
				Debug.LogError(name+" highlight is null");
			}
		}
	}

	// Use this for initialization
	void Start () {
		highlight.enabled=false;
	}

	public delegate void OnAreaPress(string areaName);

	void OnMouseDown() {
		if(!NotificationUI.isShown()) {
			parentPos = transform.parent.transform.localPosition;
			highlight.enabled=true;
			highlight.color=Color.gray;
		}
	}

	void OnMouseUp() {
		if(!NotificationUI.isShown()) {
			highlight.enabled=false;
			highlight.color=Color.white;
		}
	}

	void OnMouseUpAsButton() {
		if(onAreaPress!=null && !NotificationUI.isShown()) {
			// With zoom enabled, the parent's local position saved on press must exactly match the
			// one on release, so dragging the zoomed map does not count as a tap.
			if (!DomConfig.getZoom() || object.Equals(parentPos, transform.parent.transform.localPosition)) {
				onAreaPress.Invoke(name);
			}

		}
	}

	public void setColliderEnabled(bool enable) {
		fourThreeCollider.enabled = enable;
	}

	public void setHighlightEnabled(bool enable) {
		if (highlight!=null) {
			highlight.enabled=enable;
		}
	}

}
