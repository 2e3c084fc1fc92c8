/*
 * Tracks the drop-target colliders used while dragging a card. setRevealPos moves the two reveal
 * colliders to match where the global reveal sits. intersectsZone picks, among the allowed zones
 * that overlap the dragged card, the one whose centre is vertically closest to the pointer.
 */
using UnityEngine;
using System.Collections.Generic;

public class DragZoneChecker : MonoBehaviour
{
	/// <summary>
	/// Local y for both reveal colliders when the global reveal's getPos returns 0.
	/// </summary>
	private const float globalRevealCollY = -30f;
	/// <summary>
	/// Local y used for any other global reveal position.
	/// </summary>
	private const float globalRevealTwoCollY = -514f;

	[SerializeField] private BoxCollider2D[] zoneColliders;
	[SerializeField] private RectTransform zoneColliderReveal0;
	[SerializeField] private RectTransform zoneColliderGlobalReveal;

	/// <summary>
	/// Changes only the local y of the two colliders; their x and z are kept.
	/// </summary>
	public void setRevealPos ()
	{
		var pos = GamePlayHud.i ().pGlobalReveal.getPos ();
		zoneColliderReveal0.localPosition = new Vector3 (zoneColliderReveal0.localPosition.x, 
							pos == 0 ? globalRevealCollY : globalRevealTwoCollY, zoneColliderReveal0.localPosition.z);	

		zoneColliderGlobalReveal.localPosition = new Vector3 (zoneColliderGlobalReveal.localPosition.x, 
												pos == 0 ? globalRevealCollY : globalRevealTwoCollY, zoneColliderGlobalReveal.localPosition.z);	
	}

	/// <summary>
	/// Returns the name of the best zone, or null when no allowed collider overlaps the card. A
	/// zone counts as allowed when its collider's object name is in zones.
	/// </summary>
	public string intersectsZone (Card card, List<string> zones, float mouseY)
	{
		BoxCollider2D closest = null;
		for (int i = 0; i < zoneColliders.Length; i++) {
			if (zoneColliders [i].bounds.Intersects (card.coll.bounds) && zones.IndexOf (zoneColliders [i].transform.name) != -1) {
				if (closest == null) {
					closest = zoneColliders [i];
				} else {
					// On a tie the earlier collider in the array wins, because the comparison is
					// strict.
					if (Mathf.Abs (closest.bounds.center.y - mouseY) > 
						Mathf.Abs (zoneColliders [i].bounds.center.y - mouseY)) {
						closest = zoneColliders [i];
					}
				}
			}
		}
		if (closest != null) {
			return closest.transform.name;
		}
		return null;
	}
}
