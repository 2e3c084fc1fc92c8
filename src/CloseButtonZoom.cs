/*
 * Widens the clickable area of a small UI element. At start, unless a click area is already
 * assigned, it compares the element's pixel width on the root canvas with a minimum taken from
 * DomConfig. If the element is narrower, it adds a transparent Image child, which still catches
 * clicks.
 */
using UnityEngine;
using UnityEngine.UI;

public class CloseButtonZoom : MonoBehaviour {

	public GameObject pClickArea;

	void Start () {
		if (pClickArea == null) {
			RectTransform pRect = GetComponent<RectTransform>();

			Rect pPixels = RectTransformUtility.PixelAdjustRect(pRect, getCanvas());
			float pSize = minSize();
			if ( pSize > pPixels.width ) {
				pClickArea = new GameObject("clickArea");
				Image pImage = pClickArea.AddComponent<Image>();
				pImage.color = new Color(1,1,1,0);

				pClickArea.transform.SetParent(transform);
				pClickArea.transform.localPosition = Vector3.zero;
				pClickArea.transform.localScale = Vector3.one;

				// For example, a 40 px wide element against a 60 px minimum gives 1.5, so the
				// child's size is 1.5 times this rect's.
				float pScale = pSize / pPixels.width;
				pClickArea.GetComponent<RectTransform>().sizeDelta = pRect.sizeDelta * pScale;
			}
		}
	}

	private float minSize() {
		return 280f / DomConfig.getInch();
	}

	private Canvas getCanvas(){
		Transform tran = transform;
		while (tran.parent != null) {
			tran = tran.parent;
		}
		return tran.GetComponent<Canvas>();
	}

	void Update () {
	
	}
}
