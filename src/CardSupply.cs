/*
 * Drives one supply pile's on-screen piece: a half-size card face built through pCard, a
 * remaining-count badge, embargo and trade-route markers, lock and bane overlays, a preview plus
 * button and per-player adventure tokens. Sizes and offsets scale from the card button's width
 * against a 147-unit reference. setSupplyCard configures pCard, so it must run before calls that
 * depend on the face. setCount also moves the pile and hides the plus. Drag events are passed to
 * the shared "drag" zone.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

public class CardSupply : MonoBehaviour {
	public Image img_plus;
	public Image img_highlight_plus;
	public Image img_embargo;
	public Text txt_embargo;
	public Image trade_route;
	public Image img_count;
	public Text txt_count;
	public Button btn_card;
	public RectTransform plus;
	public Button btn_plus;

	public CardBuilderCard pCard;
	/// <summary>
	/// Set true by setSupply whenever it receives a non-empty string.
	/// </summary>
	public bool isHalf = false;
	/// <summary>
	/// Latch that lets setSupplyCard configure pCard only on its first call.
	/// </summary>
	public bool pHasCardBuilderCard = false;
	private Image pBane = null;
	private Image pLock = null;
	public RectTransform pHighlight = null;
	public GameObject pParticleHighlight = null;
	public GameObject pParticleBane = null;
	public GameObject pParticleTrade = null;
	public GameObject pParticleEmbargo = null;

	/// <summary>
	/// Face last given to pCard; getCardFace returns it, and it stays empty for the grouped prize
	/// and upgrade piles.
	/// </summary>
	private string pCardFace = string.Empty;
	public string pExpand = string.Empty;
	private List<GamePlayMenuAdventuresToken> pAdventuresTokens = new List<GamePlayMenuAdventuresToken>();

	/// <summary>
	/// Tracks which counter sprite is shown, so setColor swaps the sprite only when the state
	/// changes.
	/// </summary>
	private bool pIsBlue = true;
	/// <summary>
	/// Latches on once an ordinary pile reports more than 7 cards; until then the badge never turns
	/// red.
	/// </summary>
	private bool pIsRedEnable = false;
	/// <summary>
	/// Cleared for ruins, black market, prize, upgrade, spoils, madman and mercenary piles, so
	/// their badges never turn red.
	/// </summary>
	private bool pNotSpecial = true;

	void Start () {
	}

	/// <summary>
	/// Hides every assigned particle object along with the pile; OnEnable shows all of them again,
	/// whatever state each had before.
	/// </summary>
	void OnDisable() {
		if(pParticleHighlight != null) {
			pParticleHighlight.SetActive(false);
		}
		if(pParticleBane != null) {
			pParticleBane.SetActive(false);
		}
		if(pParticleTrade != null) {
			pParticleTrade.SetActive(false);
		}
		if(pParticleEmbargo != null) {
			pParticleEmbargo.SetActive(false);
		}
	}

	void OnEnable() {
		if(pParticleHighlight != null) {
			pParticleHighlight.SetActive(true);
		}
		if(pParticleBane != null) {
			pParticleBane.SetActive(true);
		}
		if(pParticleTrade != null) {
			pParticleTrade.SetActive(true);
		}
		if(pParticleEmbargo != null) {
			pParticleEmbargo.SetActive(true);
		}
	}

	/// <summary>
	/// Creates the lock overlay once, moves it to the last child so it draws over the card, and
	/// sizes it to the button. It stays active even when unlocked, at alpha 0.
	/// </summary>
	public void setLock(bool value) {
		RectTransform recttransform = btn_card.GetComponent<RectTransform>();
		if(pLock == null) {
			GameObject objLock = Instantiate (Resources.Load ("Prefab/card_supply/lock", typeof(GameObject)), transform.position, transform.rotation) as GameObject;
			pLock = objLock.GetComponent<Image>();
			objLock.name = "lock";
		}
		RectTransform spriteTransform = pLock.GetComponent<RectTransform> ();
		DomUtils.AddParentLast (pLock.transform, transform);
		spriteTransform.localScale = Vector3.one;
		spriteTransform.sizeDelta = recttransform.sizeDelta;
		pLock.gameObject.SetActive(true);
	
		if(value) {
			// Fades over half the duration factor only when the grandparent is shown; otherwise it
			// jumps straight to the final alpha.
			if(transform.parent.parent.gameObject.activeSelf) {
				lockAlpha(0.0f);
				iTween.ValueTo(gameObject,iTween.Hash(new object[]{"from",0.0f, "to",1.0f, "time",DomSetting.getDurationFactor()*0.5f, "onupdate","lockAlpha"}));	
			} else {
				lockAlpha(1.0f);
			}
		} else {
			if(transform.parent.parent.gameObject.activeSelf) {
				lockAlpha(1.0f);
				iTween.ValueTo(gameObject,iTween.Hash(new object[]{"from",1.0f, "to",0.0f, "time",DomSetting.getDurationFactor()*0.5f, "onupdate","lockAlpha"}));		
			} else {
				lockAlpha(0.0f);
			}
		}
	}

	/// <summary>
	/// iTween calls this by name through "onupdate", so renaming it breaks both fades.
	/// </summary>
	private void lockAlpha(float val) {
		pLock.color = new Color (1.0f,1.0f,1.0f,val);
	}

	void Update () {
	
	}

	public void setEmbargo(int value) {
		// Zero or negative hides both the embargo icon and its number.
		if(value > 0) {
			txt_embargo.text = string.Empty + value;
			txt_embargo.gameObject.SetActive(true);
			img_embargo.gameObject.SetActive(true);
		} else {
			txt_embargo.gameObject.SetActive(false);
			img_embargo.gameObject.SetActive(false);
		}
	}

	public void setTradeRoute(bool value) {
		if(value) {
			RectTransform recttransform = btn_card.GetComponent<RectTransform>();
			// Offset by half the button's size, e.g. a 147x200 button puts the marker at (73.5,
			// -100).
			trade_route.transform.localPosition = new Vector3(recttransform.sizeDelta.x/2.0f, -recttransform.sizeDelta.y/2.0f, 0.0f);
		}
		trade_route.gameObject.SetActive(value);
	}

	public Button getBtnCard() {
		return btn_card;
	}

	public void setSupply(string card) {
		if(card == string.Empty) {
			isHalf = false;
		} else {
			isHalf = true;
		}
		setExpand();
	}

	/// <summary>
	/// With expandable piles on, the first name match in this order sets pExpand. With them off,
	/// pExpand keeps its earlier value. Only a non-empty pExpand makes the button image visible.
	/// </summary>
	public void setExpand() {
		if (DomConfig.expandablePiles) {
			string name = transform.parent.name;
			if (name.Contains ("ruins")) {
				pExpand = "ruins";
			} else if (name.Contains ("knights")) {
				pExpand = "knights";
			} else if (name.Contains ("prizes")) {
				pExpand = "prizes";
			} else if (name.Contains ("pageUpgrades")) {
				pExpand = "pageUpgrades";
			} else if (name.Contains ("peasantUpgrades")) {
				pExpand = "peasantUpgrades";
			} else {
				pExpand = string.Empty;
			}

		}

		if (pExpand != string.Empty) {
			btn_card.image.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		} else {
			btn_card.image.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		}
	}

	public void setExpandPlus() {
		btn_card.image.sprite = GamePlayHud.i().pExpand_kingdom_blue;
	}

	public void setExpandNormal() {
		btn_card.image.sprite = GamePlayHud.i().pExpand_kingdom;
	}

	/// <summary>
	/// Runs its body only once per pile; later calls are ignored, even with a different card.
	/// </summary>
	public void setSupplyCard(string card) {
		if(!pHasCardBuilderCard) {
			RectTransform recttransform = btn_card.GetComponent<RectTransform>();
			pCard.pWidth = recttransform.sizeDelta.x;
			pCard.pHeight = recttransform.sizeDelta.y;
			pCard.pIsHalf = true;
			pHasCardBuilderCard = true;
			setExpand ();
			// Ruins and the black market deck show the back of a gold card instead of a face.
			if (card == "ruins" || card == "blackMarketDeck") {
				pNotSpecial = false;
				pCard.setCard ("gold");
				pCard.setDisplayMode ("HALFBACK");
			} else {
				if (DomConfig.expandablePiles) {
					// Prize and upgrade piles collapse to their group's face and return early.
					// This skips the bane check and leaves pCardFace empty.
					if (card == "prizes" || GamePlayHud.i().pCardManager.isCardPrize (card)) {
						pNotSpecial = false;
						pCard.setCard ("prizes");
						pCard.setDisplayMode ("HALFIMAGE");
						return;
					}
				}
				if (DomConfig.expandablePiles) {
					if (card == "pageUpgrades" || CardZone.cardsPageUpgrades.Contains (card)) {
						pNotSpecial = false;
						pCard.setCard ("pageUpgrades");
						pCard.setDisplayMode ("HALFIMAGE");
						return;
					}
				}
				if (DomConfig.expandablePiles) {
					if (card == "peasantUpgrades" || CardZone.cardsPeasantUpgrades.Contains (card)) {
						pNotSpecial = false;
						pCard.setCard ("peasantUpgrades");
						pCard.setDisplayMode ("HALFIMAGE");
						return;
					}
				}
				// These still show their own face but never get the red badge.
				if (card == "spoils" || card == "madman" || card == "mercenary") {
					pNotSpecial = false;
				}
				// pCardFace starts empty, so on this single pass this only returns for an empty
				// card.
				if (pCardFace == card) {
					return;
				}
				pCardFace = card;
				pCard.setCard(card);
				pCard.setDisplayMode("HALFIMAGE");
				if(GamePlayHud.i().pCardManager.pBaneCard == card) {
					setBane(true);
				} 
			}
		}
	}

	/// <summary>
	/// Returns null unless pCard shows a face (HALFIMAGE), so back-shown piles and a missing pCard
	/// give null.
	/// </summary>
	public string getCardFace() {
		if(pCard != null && pCard.pDisplayMode == "HALFIMAGE") {
			return pCardFace;
		}
		return null;
	}

	/// <summary>
	/// The overlay is created only when first switched on, and the bane particles are fetched once
	/// at the zone's particle position.
	/// </summary>
	private void setBane(bool value) {
		if(pBane != null) {
			DomUtils.AddParentLast(pBane.transform, transform);
			pBane.gameObject.SetActive(value);
		} else if(value) {
			pBane = pCard.createBane();
			DomUtils.AddParentLast(pBane.transform, transform);
			pBane.gameObject.SetActive(value);
			if(pParticleBane == null) {
				pParticleBane = ParticlesManager.i().getParticles(ParticlesManager.i().pParticleBane, transform.parent.GetComponent<CardZone>().getPosParticles());
			}
		}
	}

	public void setDisable(bool value) {
		// Depends on a CanvasGroup on pCard's object.
		CanvasGroup canvas = pCard.gameObject.GetComponent<CanvasGroup>();
		if(value) {
			canvas.alpha = 0.5f;
		} else {
			canvas.alpha = 1.0f;
		}
	}

	public void setCount(int count, Vector3 pos) {
		// Example: a pile first reported at 10 latches red; it switches to the red sprite at 3 and
		// back at 4. A pile first seen at 7 or fewer never switches.
		if(!pIsRedEnable && count > 7 && pNotSpecial) {
			pIsRedEnable = true;
		}

		// Event cards have no count, so their badge is always hidden.
		if(pCard != null && pCard.isCardEvent()) {
			count = 0;
		}

		if(count > 0) {
			txt_count.text = string.Empty + count;
			img_count.gameObject.SetActive(true);
			txt_count.gameObject.SetActive(true);
			setColor(count);
		} else {
			img_count.gameObject.SetActive(false);
			txt_count.gameObject.SetActive(false);
		}
		setCountSize();
		setViewPlus(false);
		// pos is a world position; each count update also moves the pile and hides the plus.
		gameObject.transform.position = pos;

	}

	private void setColor(int count) {
		if(pIsBlue && count <= 3 && pIsRedEnable) {
			img_count.sprite = GamePlayHud.i().pGamePlayAssets.getSprite("supply/supply_counter_background_state2");
			pIsBlue = false;
		} else if(!pIsBlue && count > 3 && pIsRedEnable){
			img_count.sprite = GamePlayHud.i().pGamePlayAssets.getSprite("supply/supply_counter_background");
			pIsBlue = true;
		}
	}

	private void setCountSize() {
		RectTransform recttransform = btn_card.GetComponent<RectTransform>();
		float scale = getScalePlus();
		// Keeps the badge 16 units in from the top-right, scaled: width 147 gives (131, -16),
		// width 73.5 gives (65.5, -8).
		img_count.transform.localPosition =  new Vector3(recttransform.sizeDelta.x-(16.0f*scale), -16.0f*scale, 0.0f);
	}

	private float getScalePlus() {
		RectTransform recttransform = btn_card.GetComponent<RectTransform>();
		return recttransform.sizeDelta.x/147.0f;
	}

	private void setPlusSize() {
		float scale = getScalePlus();
		float offset = 12.0f;
		// At scale 1 this gives (0, 0); at 0.5 it gives (-67.5, 58). The hit area stays 44x44 at
		// every scale.
		plus.transform.localPosition =  new Vector3(-(147.0f-offset) - (offset*scale) + 147.0f * scale, 128.0f - offset + offset*scale - 128.0f*scale, 0.0f);
		btn_plus.GetComponent<RectTransform>().sizeDelta = new Vector2 (44.0f,44.0f);
	}

	public void setViewPlus(bool value, bool blue = true) {
		plus.gameObject.SetActive(value);
		// Event cards always get the blue plus.
		if(blue || pCard.isCardEvent()) {
			setPlusBlue ();
		} else {
			setPlusOrange ();
		}
		setPlusSize ();
	}

	public void setPlusBlue() {
		img_highlight_plus.color = new Color (66.0f/255.0f,99.0f/255.0f,216.0f/255.0f);
		img_plus.sprite = GamePlayHud.i().pGamePlayAssets.getSprite("supply/ui_button_preview_plus");
	}

	public void setPlusOrange() {
		img_highlight_plus.color = new Color (1.0f,94.0f/255.0f,35.0f/255.0f);
		img_plus.sprite = GamePlayHud.i().pGamePlayAssets.getSprite("supply/ui_button_preview_plus_orange");
	}

	public void setCosts(string cost, string coin) {
		if(pCard != null) {
			pCard.setCosts(cost,coin);
		}
	}

	/// <summary>
	/// Looks up a token by type and player. Enabling a missing one creates it, enabling an existing
	/// one refreshes it, and disabling an existing one destroys it. Disabling a missing one does
	/// nothing. Every call relays the tokens out.
	/// </summary>
	public void setPlayersToken(int player, string type, bool enable) {
		int index = -1;
		for(int i=0; i<pAdventuresTokens.Count; i++) {
			if(pAdventuresTokens[i].getTypeToken() == type && pAdventuresTokens[i].getPlayer() == player) {
				index = i;
				break;
			}
		}
		if(index < 0 && enable) {
			addPlayersToken(player, type);
		} else if(enable) {
			pAdventuresTokens[index].setPlayersToken(player,type,true);
		} else if(index >= 0) {
			GamePlayMenuAdventuresToken adventureToken = pAdventuresTokens[index];
			pAdventuresTokens.RemoveAt(index);
			Destroy(adventureToken.gameObject);
		}
		setPosPlayersToken ();
	}
	private void addPlayersToken(int player, string type) {
		// Reset to an identity local transform here; setPosPlayersToken places and scales it right
		// after.
		GameObject objToken = Instantiate (Resources.Load ("Prefab/AdventuresToken", typeof(GameObject))) as GameObject;
		GamePlayMenuAdventuresToken token = objToken.GetComponent<GamePlayMenuAdventuresToken>();

		DomUtils.AddParentLast(objToken.transform, transform);
		objToken.transform.localPosition =  new Vector3(0.0f, 0.0f, 0.0f);
		objToken.transform.localRotation = Quaternion.Euler (0.0f, 0.0f, 0.0f);
		objToken.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
		token.setPlayersToken (player, type, true);
		pAdventuresTokens.Add(token);
	}

	private void setPosPlayersToken() {
		RectTransform recttransform = btn_card.GetComponent<RectTransform>();
		float scale = recttransform.sizeDelta.x/147.0f;
		for(int i=0; i<pAdventuresTokens.Count; i++) {
			// Three tokens per row, 36 units apart: index 4 is row 1, column 1, at (76, -81) when
			// scale is 1.
			int yFactor = i / 3;
			int xFactor = i % 3;
			pAdventuresTokens[i].transform.localPosition = new Vector3(40.0f*scale + (xFactor * 36*scale) , -45.0f*scale + yFactor*(-36.0f*scale), 0.0f);
			pAdventuresTokens[i].transform.localScale = new Vector3(scale, scale, scale);
		}
	}

	public void OnDrop(PointerEventData eventData) {

	}

	public void OnEndDrag(PointerEventData eventData) {
		(GamePlayHud.i().pCardManager.pZones["drag"] as CardZoneDrag).endDragCard(null,eventData);
	}
	
	public void OnDrag(PointerEventData eventData) {
		(GamePlayHud.i().pCardManager.pZones["drag"] as CardZoneDrag).dragCard(null,eventData);
	}

	public void OnBeginDrag(PointerEventData eventData) {
		// A drag starts only while the plus is visible and the card is not an event. It uses the
		// zone's top card and needs destinations from nodeReceive; null means no drag.
		if(!plus.gameObject.activeSelf || pCard.isCardEvent()) {
			return;
		}
		Card card = transform.parent.GetComponent<CardZone>().getLast();
		if(card == null) {
			return;
		}
		Dictionary<string,string> destinations = DomClient.i().nodeReceive.getCardDestinations(card.getName());
		if(destinations != null){
			(GamePlayHud.i().pCardManager.pZones["drag"] as CardZoneDrag).beginDragCard(card, destinations,eventData);
		}
	}
}
