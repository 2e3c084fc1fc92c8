/*
 * Switches a reveal panel and its card zone between an upper and a lower layout. clickReveal flips
 * both positions and the up/down buttons, then has the affected card zones refresh their fly
 * sources. setVisible flips the panel first when the HUD's stored position for it differs from the
 * current one.
 */
using UnityEngine;
using UnityEngine.UI;

public class GamePlayBackgroudReveal : MonoBehaviour {
	public const float globalRevealY=242f;
	public const float globalRevealTwoY=-242f;
	public const float globalRevealZoneY=384f;
	public const float globalRevealTwoZoneY=-100f;
	public string zoneName;
	public RectTransform pReveal;
	public RectTransform pZone;
	public Button pBtnUp,pBtnDown;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	public int getPos(){
		// Returns 0 only at exactly y = 242 (upper); any other y counts as lower. The exact
		// comparison works because clickReveal writes these exact constants.
		return pReveal.localPosition.y==globalRevealY?0:1;
	}
	public bool isVisible(){
		return pReveal.gameObject.activeSelf;
	}
	public void setVisible(bool value){
		if (value && !isVisible()){
			// globalRevealTwo reads HUD slot 1; every other panel reads slot 0.
			if (GamePlayHud.i().getPosReveal(zoneName=="globalRevealTwo"?1:0)!=getPos()){
				clickReveal();
			}
		}
		pReveal.gameObject.SetActive(value);
	}
	public void clickReveal(){
		if (pReveal.localPosition.y==globalRevealY){
			pReveal.localPosition= new Vector3(pReveal.localPosition.x,globalRevealTwoY,pReveal.localPosition.z);
			pZone.localPosition= new Vector3(pZone.localPosition.x,globalRevealTwoZoneY,pZone.localPosition.z);
			fixPosCard();
			pBtnUp.gameObject.SetActive(true);
			pBtnDown.gameObject.SetActive(false);

		}else{
			
			pReveal.localPosition= new Vector3(pReveal.localPosition.x,globalRevealY,pReveal.localPosition.z);
			pZone.localPosition= new Vector3(pZone.localPosition.x,globalRevealZoneY,pZone.localPosition.z);
			fixPosCard();
		pBtnUp.gameObject.SetActive(false);
		pBtnDown.gameObject.SetActive(true);
		}
	}
	private void fixPosCard(){
		if (zoneName=="globalReveal"){
			GamePlayHud.i().pCardManager.pZones["globalReveal"].setFlySource();
			GamePlayHud.i().pCardManager.pZones["reveal.0"].setFlySource();
		}else{
			GamePlayHud.i().pCardManager.pZones[zoneName].setFlySource();
		}
	}
}
