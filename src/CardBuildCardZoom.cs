/*
 * Shows one card in a zoom view with a plus button. createCard fills the card from an id and hides
 * the plus, and setPlus then picks the plus sprite and shows or hides it. A plus click goes to the
 * assigned zone if there is one, otherwise to the callback, and it always closes the phone zoom.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardBuildCardZoom : MonoBehaviour {
	public CardBuilderCard pPrefabCard;
	public GameObject pPlus;
	 private CardZone pZone;

	// Use this for initialization
	void Start () {
	  
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	public void setZone(CardZone zone){
		pZone=zone;
	}
	public void setPlus(bool plus){
		// The plus is orange only when the received node targets orange and the card is not an
		// event. Both sprites come from GamePlayAssets keys.
		bool blue = !DomClient.i().nodeReceive.pTargetsOrange || pPrefabCard.isCardEvent();
		if(blue){
			setPlusBlue();
		} else {
			setPlusOrange();
		}
		pPlus.SetActive(plus);
	}
	public void clickPlus(){
		if (pZone!=null){
			pZone.clickButtonPlus();
		}else if (pClickPlusCallback!=null){
			pClickPlusCallback(pPrefabCard.pId);
		}
		GamePlayHud.i().pZoomCardPhone.clickClose();
	}
	public delegate void clickPlusCallback(string card);
	public clickPlusCallback pClickPlusCallback;
	public void createCard(string id){
		if (id=="back"){
			pPrefabCard.setCard("curse");
		}else if (id.Contains("setCardCostGraphic_")){
			// Example: "setCardCostGraphic_art_village" gives illustration "art" and card
			// "village"; any later segments are dropped.
			string illustration=id.Split('_')[1];
			string idCard=id.Split('_')[2];
			pPrefabCard.setCard(idCard);
			pPrefabCard.setIllustration(illustration);
		}else{
			pPrefabCard.setCard(id);
		}
		pPrefabCard.setDisplayMode(id.StartsWith("back")?"BACK":"FRONT");
		CardBuilderCardManager cardBuilderManager=CardBuilderCardManager.i() ;

		if (cardBuilderManager!=null){
			cardBuilderManager.setCostCardBuilder(pPrefabCard);
		}
		pPrefabCard.gameObject.SetActive(true);
		pPlus.SetActive(false);
	}
	public void setPlusBlue() {
		pPlus.GetComponent<Image>().sprite = GamePlayHud.i().pGamePlayAssets.getSprite("supply/ui_button_preview_plus");
	}
	public void setPlusOrange() {
		pPlus.GetComponent<Image>().sprite = GamePlayHud.i().pGamePlayAssets.getSprite("supply/ui_button_preview_plus_orange");
	}
}
