/*
 * Marks drop zones during dragging. Start registers the four serialized zones by name. setArrow
 * keeps at most one zone showing an arrow, tracked in pArrow. enableZone shows a zone and first
 * moves the reveal zone to the row the global reveal is using. disableZones hides them all.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GamePlayHudZoneDrag : MonoBehaviour {
	public CardHighlightZone	pTrash;
	public CardHighlightZone	pDeck0;
	public CardHighlightZone	pDiscard0;
	public CardHighlightZone	pReveal0;
	private CardHighlightZone	pArrow;
	private Dictionary<string, CardHighlightZone>	pZones = new Dictionary<string, CardHighlightZone>();

	void		Awake() {
	}
	/// <summary>
	/// Zones are registered in Start, so calls made before Start find no zone and do nothing.
	/// </summary>
	void		Start() {
		pZones.Add("trash", pTrash);
		pZones.Add("deck.0", pDeck0);
		pZones.Add("discard.0", pDiscard0);
		pZones.Add("reveal.0", pReveal0);
	}
	public void	setArrow(string zone) {
		// The previous arrow is cleared first; an unknown zone leaves no arrow shown.
		removeArrow();
		if (pZones.ContainsKey(zone)) {
			pArrow = pZones[zone];
			pArrow.setArrow(true);
		}
	}
	public void removeArrow() {
		if (pArrow != null) {
			pArrow.setArrow(false);
			pArrow = null;
		}
	}
	public void	enableZone(string zone) {
		if (zone == "reveal.0") {
			// Position 0 uses the first reveal row height; any other position uses the second row
			// height.
			int pos = GamePlayHud.i().pGlobalReveal.getPos();
			pReveal0.gameObject.transform.localPosition = new Vector3(
			    pReveal0.gameObject.transform.localPosition.x,
			    pos == 0 ? GamePlayBackgroudReveal.globalRevealY : GamePlayBackgroudReveal.globalRevealTwoY,
			    pReveal0.gameObject.transform.localPosition.z
			);
		}
		if (pZones.ContainsKey(zone)) {
			pZones[zone].gameObject.SetActive(true);
		}
	}
	public void	disableZones() {
		foreach (KeyValuePair <string, CardHighlightZone> zone in pZones)
		{
			zone.Value.gameObject.SetActive(false);
		}
	}
	void		Update() {
	}
}
