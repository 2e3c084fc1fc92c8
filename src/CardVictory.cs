using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class CardVictory : MonoBehaviour {
	public Text txt_count;
	public Text txt_vp;
	public Image img_victorypointtoken;

    public CardBuilderCard pCard;
	// Use this for initialization
	void Start () {
	 
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	public void setCard(string card,int count,int vp){
		// The "victoryPointToken" pseudo-card shows a token image in place of a card.
		if (card == "victoryPointToken"){
			img_victorypointtoken.gameObject.SetActive(true);
			pCard.gameObject.SetActive(false);
		}else{
			
			pCard.setCard(card);
			pCard.setDisplayMode("FRONT");
			pCard.gameObject.SetActive (true);
			img_victorypointtoken.gameObject.SetActive(false);
			setClickButtons(pCard);
		}
		txt_count.text = "" + count;
		txt_vp.text = "" + vp;
	}
	private void setClickButtons(CardBuilderCard card)
	{
		// A card set again keeps its Button; only one can be on the object.
		Button btn = card.gameObject.GetComponent<Button>();
		if (btn == null) btn = card.gameObject.AddComponent<Button>();
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener( () =>
        {

            // The click opens the zoom with whatever id the card holds at click time.
            GamePlayHud.i().pZoomCard.setCardId(card.pId);
        });
	}

}
