/*
 * Shows a card's large image, loaded from Resources at "cards/large_" plus the name. Start loads
 * pName if it is set, and hasTexture reports whether a load has happened.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class ZoomCard : MonoBehaviour {

	public Image pCard;
	public string pName;
	private bool pHasTexture;
	// Use this for initialization
	void Start () {
		pHasTexture=false;
		if (pName!=null){
			setCard(pName);
		}
	}
	
    public void setCard(string aName){
		pName=aName;
		Texture2D itemBGTexture = Resources.Load<Texture2D>("cards/large_"+pName);
		// Each call builds a new sprite over the whole texture, centred, at 100 pixels per unit.
		Sprite s=Sprite.Create(itemBGTexture, new Rect(0,0,itemBGTexture.width,itemBGTexture.height), new Vector2(0.5f,0.5f), 100 );
		pCard.sprite=s;
		pCard.enabled=true;
		pHasTexture=true;
		
	}
	public bool hasTexture(){
		return pHasTexture;
	}
	// Update is called once per frame
	void Update () {
	
	}
}
