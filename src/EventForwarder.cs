using UnityEngine;

/// <summary>
/// Passes the mouse messages Unity sends to this object on as a C# event, so another component
/// can react to clicks on it.
/// </summary>
public class EventForwarder : MonoBehaviour
{
	public event System.Action OnMouseUpAsButtonEvent;

	void OnMouseUpAsButton()
	{
		if (OnMouseUpAsButtonEvent != null)
		{
			OnMouseUpAsButtonEvent();
		}
	}
}
