/*
 * Displays buy, action, coin and potion counts and tints their icons by game phase. Two
 * backgrounds exist, one with a potion counter and one without; setPotion shows one of them and
 * records the choice. Coins are written to both coin fields so whichever layout is visible stays
 * current, and getPosCounter reads positions from the visible one.
 */
using UnityEngine;
using UnityEngine.UI;

public class GamePlayHudCounters : MonoBehaviour
{
	public GameObject pBg;
	public GameObject pBgPotion;

	public Image pImgActions;
	public Image pImgBuy;
	public Image pImgCoins;
	public Image pImgCoinsPotion;
	public Image pImgPotion;

	public Text pActions;
	public Text pBuy;
	public Text pCoins;
	public Text pCoinsPotion;
	public Text pPotion;

	/// <summary>
	/// Set by setPotion; chooses which coin field getPosCounter measures.
	/// </summary>
	private bool pIsPotion;
	
	/// <summary>
	/// Last applied phase; starts null, so the first call always applies colours.
	/// </summary>
	private string pDominionPhase;

	/// <summary>
	/// Light grey for the active phase's icons, darker grey for the others.
	/// </summary>
	private Color pColorOn = new Color(230/255f, 230/255f, 230/255f, 1);
	private Color pColorOff = new Color(180/255f, 180/255f, 180/255f, 1);

	public GamePlayHudCounters()
    {
	}
	
	//Use this for initialization
	private void Start()
	{
	}
	

	//Update is called once per frame
	private void Update()
	{

	}


	/// <summary>
	/// Returns the counter's local x and y with z forced to 0; an unknown name gives the origin.
	/// </summary>
	public Vector3 getPosCounter(string name)
	{
		if (name == "coinCount") {
			if (pIsPotion) {
				RectTransform r = pCoinsPotion.GetComponent<RectTransform>();
				return new Vector3(r.localPosition.x,r.localPosition.y,0);
			}
			RectTransform p = pCoins.GetComponent<RectTransform>();
			return new Vector3(p.localPosition.x,p.localPosition.y,0);
		}
		if (name == "actionCount") {
			RectTransform p = pActions.GetComponent<RectTransform>();
			return new Vector3(p.localPosition.x,p.localPosition.y,0);
		}
		if (name == "buyCount") {
			RectTransform p = pBuy.GetComponent<RectTransform>();
			return new Vector3(p.localPosition.x,p.localPosition.y,0);
		}
		return new Vector3(0,0,0);
	}



	public void setCounters(int numBuys, int numActions, int numCoins, int numPotions, string dominionPhase)
	{
		pBuy.text = string.Empty + numBuys;
		pActions.text = string.Empty + numActions;

		pCoins.text = string.Empty + numCoins;
		// Both coin fields get the same value so a later setPotion switch needs no rewrite.
		pCoinsPotion.text = string.Empty + numCoins;
		pPotion.text = string.Empty + numPotions;
		
		setDominionPhase(dominionPhase);
	}

	private void setDominionPhase(string dominionPhase)
	{
		// Colours change only on a new phase; a phase other than "action" or "buy" is stored but
		// leaves colours as they were.
		if (dominionPhase != pDominionPhase) {
			pDominionPhase = dominionPhase;
			
			if (pDominionPhase == "action") {
				pImgActions.color = pColorOn;
				pImgBuy.color = pColorOff;
				pImgCoins.color = pColorOff;
				pImgCoinsPotion.color = pColorOff;
				pImgPotion.color = pColorOff;
			}
			else if (pDominionPhase == "buy"){
				pImgActions.color = pColorOff;
				pImgBuy.color = pColorOn;
				pImgCoins.color = pColorOn;
				pImgCoinsPotion.color = pColorOn;
				pImgPotion.color = pColorOn;
				
			}
			
		}
	}

	public void setPotion(bool value)
	{
		pIsPotion = value;
		if (pIsPotion) {
			pBgPotion.SetActive(true);
			pBg.SetActive(false);
			
			
		}
		else {

			pBgPotion.SetActive(false);
			pBg.SetActive(true);
			
			
		}
	}
}
