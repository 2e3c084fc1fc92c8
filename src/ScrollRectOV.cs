using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scroll rect of the zoomable campaign map.
/// </summary>
public class ScrollRectOV : ScrollRect
{
	/// <summary>
	/// After a pinch changed the content's scale, moves the content back so it still covers the
	/// view: its centre may move at most half the difference of the scaled content and the view.
	/// </summary>
	public void FixPos()
	{
		if (content == null)
		{
			return;
		}

		RectTransform view = GetComponent<RectTransform>();
		Vector3 scale = content.localScale;
		float maxX = Mathf.Max(0f, (content.sizeDelta.x * scale.x - view.sizeDelta.x) * 0.5f);
		float maxY = Mathf.Max(0f, (content.sizeDelta.y * scale.y - view.sizeDelta.y) * 0.5f);

		Vector3 pos = content.localPosition;
		content.localPosition = new Vector3(Mathf.Clamp(pos.x, -maxX, maxX), Mathf.Clamp(pos.y, -maxY, maxY), pos.z);
	}
}
