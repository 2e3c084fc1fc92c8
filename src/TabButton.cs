/*
 * Moves a tab button into the front or back container and shows its highlight when active; the
 * first call always applies, later calls only on a change.
 */
using UnityEngine;
using UnityEngine.UI;

public class TabButton : MonoBehaviour {

	public Button button;
	public Image highlight;
	
	public Transform tabButtonsBack;
	public Transform tabButtonsFront;

	private bool isActive;
	private bool initialized;

	public void setActiveTab(bool active){
		if(!initialized || active != isActive){
			this.isActive = active;
						
			this.transform.SetParent(isActive ? tabButtonsFront : tabButtonsBack, false);		
						
			if(this.highlight != null){
				highlight.gameObject.SetActive(isActive);
			}
			
			initialized = true;
		}			
	}
}
