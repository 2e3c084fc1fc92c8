/*
 * Shows an enlarged card overlay during play and blocks the card manager's input while it is open.
 * Each set method builds a fresh card from a prefab through createCard and activates the overlay.
 * Some also show a plus button, positioned and colored for that card, and checkZoom then enlarges
 * the content when zoom is configured. click or clickPlus closes the overlay and turns input back
 * on; clickPlus also forwards to either the stored CardZone or the stored callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class GamePlayZoomCard : MonoBehaviour {

	public ZoomCard pCard;
	public GameObject pContent;
	public RectTransform pBackground;
	public CardBuilderCard pPrefabCard;
	/// <summary>
	/// The card currently shown. createCard replaces it, and checkZoom, clickPlus and the plus
	/// color all read it.
	/// </summary>
	private CardBuilderCard pOldCard;

	public GameObject pPlus;
	private CardZone pZone;

	public clickPlusCallback pClickPlusCallback;

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
	}

	public void setCostGraphic (string card) {
		createCard (card);
		gameObject.SetActive (true);
		GamePlayHud.i ().pCardManager.pInputEnable = false;

		if (pPlus != null) pPlus.SetActive (false);
		checkZoom();
	}

	public void setCard(Card card) {
		createCard (card.getNameFace());
		gameObject.SetActive (true);
		GamePlayHud.i ().pCardManager.pInputEnable = false;

		if (pPlus != null) pPlus.SetActive (false);
		checkZoom();
	}

	public void setCardId(string card) {
		createCard (card);
		gameObject.SetActive (true);
		GamePlayHud.i ().pCardManager.pInputEnable = false;

		if (pPlus != null) pPlus.SetActive (false);
		checkZoom();
	}

	public void setCardIdPlus(string card, clickPlusCallback callBack) {
		// Clearing the zone makes clickPlus use the callback instead.
		pZone = null;
		pClickPlusCallback = callBack;
		createCard (card);
		gameObject.SetActive (true);
		GamePlayHud.i ().pCardManager.pInputEnable = false;

		if (pPlus != null) {
			DomUtils.AddParentLast (pPlus.transform, transform);
			// Event cards always get the blue plus; other cards get the orange plus when the
			// received node's pTargetsOrange flag is set.
			bool plus_normal =  !DomClient.i ().nodeReceive.pTargetsOrange || pOldCard.isCardEvent ();
			if (plus_normal) {
				setPlusBlue ();
			} else {
				setPlusOrange();
			}
			pPlus.SetActive (true);
		}
		checkZoom();
	}

	void checkZoom () {
		if (pContent != null && DomConfig.getZoom()) {
			if (pOldCard.isCardEvent()) {
				// Event cards, which use the wide background, scale to 1.6, and other cards scale
				// to 1.5.
				pContent.transform.localScale = new Vector3 (1.6f, 1.6f, 1f);
			} else {
				pContent.transform.localScale = new Vector3 (1.5f, 1.5f, 1f);
			}
		}
	}

	public void setCardAndPlus(Card card, CardZone zone, bool plus) {
		createCard (card.getNameFace());
		gameObject.SetActive (true);
		GamePlayHud.i ().pCardManager.pInputEnable = false;
		pZone = zone;
		pClickPlusCallback = null;

		if (pPlus != null) {
			DomUtils.AddParentLast (pPlus.transform, transform);
			bool plus_normal =  !DomClient.i ().nodeReceive.pTargetsOrange || pOldCard.isCardEvent ();
			if (plus_normal) {
				setPlusBlue ();
			} else {
				setPlusOrange();
			}
			pPlus.SetActive (plus);
		}
		checkZoom();
	}

	public void setPlusBlue () {
		pPlus.GetComponent<Image>().sprite = GamePlayHud.i().pGamePlayAssets.getSprite("supply/ui_button_preview_plus");
	}

	public void setPlusOrange () {
		pPlus.GetComponent<Image>().sprite = GamePlayHud.i().pGamePlayAssets.getSprite("supply/ui_button_preview_plus_orange");
	}

	public void setCardFromFace(string cardFace, CardZone zone, bool plus) {
		createCard (cardFace);
		gameObject.SetActive (true);
		GamePlayHud.i ().pCardManager.pInputEnable = false;
		pZone = zone;
		pClickPlusCallback = null;

		if (pPlus != null) {
			DomUtils.AddParentLast (pPlus.transform, transform);
			bool plus_normal =  true;
			if (plus_normal) {
				setPlusBlue ();
			} else {
				setPlusOrange();
			}
			pPlus.SetActive (plus);
		}
		checkZoom();
	}

	public void clickPlus () {
		gameObject.SetActive (false);
		GamePlayHud.i ().pCardManager.pInputEnable = true;

		// A zone takes priority over the callback; the callback receives the shown card's pId.
		if (pZone != null) {
			pZone.clickButtonPlus ();
		} else if (pClickPlusCallback != null) {
			pClickPlusCallback (pOldCard.pId);
		}
	}

	public void setCardBack () {
		createCard ("back");
		gameObject.SetActive (true);
		GamePlayHud.i ().pCardManager.pInputEnable = false;

		if (pPlus != null) pPlus.SetActive (false);
	}

	void createCard (string id) {
		if (pOldCard != null) {
			// The previous card is destroyed immediately, so this overlay holds only the card it
			// just created.
			GameObject.DestroyImmediate (pOldCard.gameObject);
		}

		Transform t = Instantiate (pPrefabCard.transform, pPrefabCard.transform.position, pPrefabCard.transform.rotation);
		DomUtils.AddParentLast (t, pPrefabCard.transform.parent);
		t.localScale = pPrefabCard.transform.localScale;

		pOldCard = t.GetComponent<CardBuilderCard> ();
		t.name = "Card: " + id;

		// The id back shows a curse card. An id containing setCardCostGraphic_ is split on
		// underscores: part 1 is the cost illustration and part 2 is the card. For example,
		// setCardCostGraphic_gold_village sets the card village with the illustration gold.
		if (id == "back") {
			pOldCard.setCard ("curse");
		}else if (id.Contains("setCardCostGraphic_")) {
			string costIllustration = id.Split('_')[1];
			string cardId = id.Split('_')[2];
			pOldCard.setCard (cardId);
			pOldCard.setIllustration (costIllustration);
		} else {
			pOldCard.setCard (id);
		}

		// Any id that starts with back, not only back itself, gets the BACK display mode.
		pOldCard.setDisplayMode (id.StartsWith ("back") ? "BACK" : "FRONT");

		CardBuilderCardManager manager = CardBuilderCardManager.i ();
		if (manager != null) {
			manager.setCostCardBuilder (pOldCard);
		}

		pOldCard.gameObject.SetActive (true);
		if (pBackground != null) {
			setBackground (!pOldCard.isCardEvent ());
		}

		if (pPlus != null) {
			// The plus offset depends on card type and zoom: event cards sit at x 470 or 360,
			// other cards at x 210. The y value is -345 when zoomed and -207 otherwise.
			if (pOldCard.isCardEvent ()) {
				if (DomConfig.getZoom()) {
					pPlus.transform.localPosition = new Vector3 (470, -345, pPlus.transform.localPosition.z);
				} else {
					pPlus.transform.localPosition = new Vector3 (360, -207, pPlus.transform.localPosition.z);
				}
			}else{
				if (DomConfig.getZoom()) {
					pPlus.transform.localPosition = new Vector3 (210, -345, pPlus.transform.localPosition.z);
				} else {
					pPlus.transform.localPosition = new Vector3 (210, -207, pPlus.transform.localPosition.z);
				}

			}
		}
	}

	public void setBackground (bool value) {
		if (value) {
			// The background is 407 by 614 for ordinary cards and 780 by 500 for event cards.
			pBackground.sizeDelta = new Vector2 (407, 614);
		} else {
			pBackground.sizeDelta = new Vector2 (780, 500);
		}
	}

	public void click() {
		// Closing only when active keeps a click on a hidden overlay from turning input back on.
		if (gameObject.activeSelf) {
			gameObject.SetActive (false);
			GamePlayHud.i ().pCardManager.pInputEnable = true;
		}

	}

	public delegate void clickPlusCallback(string card);
}
