using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lets pointer hits pass through this object's graphic to what lies below it.
/// </summary>
public class RaycastIgnore : MonoBehaviour
{
	void Awake()
	{
		Graphic graphic = GetComponent<Graphic>();
		if (graphic != null)
		{
			graphic.raycastTarget = false;
		}
	}
}
