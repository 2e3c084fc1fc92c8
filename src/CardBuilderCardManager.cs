/*
 * Keeps pools of prebuilt card objects, keyed by card id, and hands them out to zones. It also
 * tracks the cards it has handed out so that cost changes reach them. Awake must create the
 * dictionaries before createCards or getCard runs. getCard takes a pooled card or builds one with
 * createFromId, reparents it with setTransform and records it in pCardsUse, while removeCard drops
 * a card from every list and destroys it. Costs come in through setCosts, are kept in pCostCards
 * and are pushed to in-use cards and to graphic cost cards in pGraphicCards, and
 * setCostCardBuilder copies the current cost into each newly placed card.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CardBuilderCardManager : MonoBehaviour {
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so i() returns null before Awake runs and after the
	/// object is destroyed.
	/// </summary>
	private static CardBuilderCardManager _instance;
	
	public CardManager pCardManager;
	public Transform cardPrefab;

	public static float CARD_WIDTH = 212;
	public static float CARD_HEIGHT = 320;

	/// <summary>
	/// Unplaced cards per id, and getCardOrNull hands out index 0 first. createCard adds a key here
	/// and in pCardsUse together.
	/// </summary>
	private Dictionary<string,List<CardBuilderCard>> pCards;
	/// <summary>
	/// Cards handed out per id. setCosts updates them, and setCostCardBuilder copies the cost of
	/// entry 0 into new cards of the same id.
	/// </summary>
	private Dictionary<string,List<CardBuilderCard>> pCardsUse;
	/// <summary>
	/// Keyed by the third '_' part of a graphic cost id, not by the full id. For example,
	/// "setCardCostGraphic_X_Y" is filed under "Y".
	/// </summary>
	private Dictionary<string,List<CardBuilderCard>> pGraphicCards = new Dictionary<string, List<CardBuilderCard>>();
	/// <summary>
	/// The last cost and coin received through setCosts for each card name, read when no supply
	/// card or in-use card can give a cost.
	/// </summary>
	private Dictionary<string, CostCard> pCostCards = new Dictionary<string, CostCard>();
	       
	public static CardBuilderCardManager i() {
		return _instance;
	}

	void OnDestroy() {
		_instance = null;
	}

	/// <summary>
	/// Puts a card into a zone: it is appended under zoneTransform, given identity local position,
	/// rotation and scale, and activated.
	/// </summary>
	private void setTransform(CardBuilderCard card, Transform zoneTransform) {
		DomUtils.AddParentLast (card.transform, zoneTransform);			
		card.transform.localPosition = new Vector3(0, 0, 0);			
		card.transform.localRotation = Quaternion.Euler (0, 0, 0);			
		card.transform.localScale = new Vector3 (1, 1, 1);			
		card.gameObject.SetActive(true);
	}

	/// <summary>
	/// Returns at once for a known id, so repeated calls never grow or reset a pool. A new id gets
	/// an empty in-use list and a pool holding one prebuilt card.
	/// </summary>
	public void createCard(String cardId) {
		if (pCards.ContainsKey (cardId)) {
			return;
		}
		List<CardBuilderCard> tCardList = new List<CardBuilderCard >();
		pCardsUse.Add (cardId, new List<CardBuilderCard>());
		
		tCardList.Add (createFromId (cardId));
		pCards.Add (cardId, tCardList); 
	}

	/// <summary>
	/// The "back" pool ends with 21 cards: one from createCard plus 20. "back.stash", each listed
	/// id and "aceOfSpades" get one card each. createCard skips ids that are repeated in the list.
	/// </summary>
	public void createCards(List<String> cards) {
		createCard("back");
		for (int i = 0; i< 20; i++) {
			pCards["back"].Add(createFromId("back"));
		}
		createCard("back.stash");
		foreach (String cardId in cards) {
			createCard(cardId);
		}
		createCard("aceOfSpades");
	}

	/// <summary>
	/// Builds one inactive card under this manager; setTransform activates it when it is placed in a
	/// zone.
	/// </summary>
	private CardBuilderCard createFromId(string cardId) {
		// The CardBuilderCard may sit on a child of the prefab instance, and only that child is
		// reparented under this manager.
		Transform toCard = Instantiate(cardPrefab, transform.position, Quaternion.Euler(0, 0, 0));
		CardBuilderCard card = toCard.GetComponentInChildren<CardBuilderCard>();
		
		DomUtils.AddParentLast (card.transform, this.transform);
		card.transform.localPosition = new Vector3(0, 0, 0);			
		card.transform.localRotation = Quaternion.Euler (0, 0, 0);			
		card.transform.localScale = new Vector3 (1, 1, 1);			
		
		card.gameObject.SetActive(false);

		card.pWidth = CARD_WIDTH;
		card.pHeight = CARD_HEIGHT;
		
		if (cardId == "back.stash") {
			card.setCard("back.stash");
			card.setDisplayMode("BACK");
		} else if (cardId == "back") {
			card.setCard("back");
			card.setDisplayMode("BACK");
		}
		//CARD SPECIAL TO GRAPHIC COST
		else if (cardId.Contains("setCardCostGraphic_")) {
			string tIllustration = cardId.Split ('_')[1];			
			string tCardId = cardId.Split ('_')[2];			
			card.setCard (tCardId);			
			card.setIllustration (tIllustration);			
			card.setDisplayMode("FRONT_IMAGE");			
			if(!pGraphicCards.ContainsKey(tCardId)) {
				pGraphicCards.Add (tCardId, new List<CardBuilderCard>());
			}
			pGraphicCards[tCardId].Add (card);
		}
		else {			
			card.setCard(cardId);
			card.setDisplayMode("FRONT_IMAGE");
		}
		card.name = "card: " + cardId;
		
		setCostCardBuilder(card);

		return card;
	}

	/// <summary>
	/// Picks a cost source in order. First is the supply card of the card's supply zone in
	/// GamePlayHud's card manager, used when that zone is not the literal "supply" and holds a
	/// card. Next is the first in-use card with the same pId, and last the stored pCostCards entry.
	/// If none applies, the card's cost is left as it is.
	/// </summary>
	public void setCostCardBuilder(CardBuilderCard card) {
		string supply = GamePlayHud.i ().pCardManager.getSupplyZone(card.pId);
		if (supply != "supply" 
		    && GamePlayHud.i ().pCardManager.pZones.ContainsKey (supply) 
		    && GamePlayHud.i ().pCardManager.pZones[supply].pCardSupply != null
		    && GamePlayHud.i ().pCardManager.pZones[supply].pCardSupply.pCard != null) {
			card.duplicateCost(GamePlayHud.i ().pCardManager.pZones[supply].pCardSupply.pCard);
		}
		//LINK COSTS WITH ALL OTHER CARDS BUILDED
		else if (pCardsUse.ContainsKey(card.pId) && pCardsUse[card.pId].Count > 0) {
			card.duplicateCost (pCardsUse[card.pId][0]);
		}
		//SET CORRECT COST IF EXIST
		else if (pCostCards.ContainsKey(card.pId)) {
			card.setCosts (pCostCards[card.pId].pCost, pCostCards[card.pId].pCoin);
		}
	}

	/// <summary>
	/// For an id with no pool, getCardOrNull returns null. createCard then registers the id with
	/// one prebuilt card, and the retry takes that card.
	/// </summary>
	public CardBuilderCard getCard(string cardId, Transform zoneTransform) {
		CardBuilderCard card = getCardOrNull (cardId, zoneTransform);
		if (card == null) {
			createCard(cardId);
			card = getCardOrNull(cardId, zoneTransform);
		}
		return card;
	}

	/// <summary>
	/// Returns null only when the id has no pool entry. An empty pool does not stop the call: it
	/// builds a new card, which createFromId has already costed.
	/// </summary>
	public CardBuilderCard getCardOrNull(string cardId, Transform zoneTransform) {
		CardBuilderCard card = null;
		if (pCards.ContainsKey (cardId)) {
			if (pCards[cardId].Count > 0) {
				card = pCards[cardId][0];
				pCards[cardId].RemoveAt(0);
				setTransform(card, zoneTransform);
				// Runs before the card is added to pCardsUse, so the in-use lookup copies from an
				// earlier card rather than from this one.
				setCostCardBuilder(card);
				card.gameObject.SetActive (true);
				if (pCardsUse.ContainsKey (cardId)) {
					pCardsUse[cardId].Add (card);
				}
				return card;
			} else {
				card = createFromId(cardId);
				setTransform(card, zoneTransform);
				if (pCardsUse.ContainsKey (cardId)) {
					pCardsUse[cardId].Add (card);
				}
				return card;
			}
		}
		return card;
	}

	/// <summary>
	/// Except for "back.stash" and graphic cost cards, the card's pId replaces name. The card is
	/// then removed under name, under pId and, for graphic ids, under the extracted id, so it
	/// leaves every pool, in-use and graphic list whichever key it was filed under.
	/// </summary>
	public void removeCard(String name, CardBuilderCard card) {
		if (name != "back.stash" && !card.pIsSetCostGraphic) {
			name = card.pId;
		}
		if (pCardsUse.ContainsKey (name)) {
			pCardsUse[name].Remove(card);
		}
		if (pCardsUse.ContainsKey (card.pId)) {
			pCardsUse[card.pId].Remove(card);
		}
		if (pGraphicCards.ContainsKey(name)) {
			pGraphicCards[name].Remove(card);
		}
		if (pGraphicCards.ContainsKey(card.pId)) {
			pGraphicCards[card.pId].Remove(card);
		}
		if (pCards.ContainsKey (name)) {
			pCards[name].Remove(card);
		}
		if (pCards.ContainsKey (card.pId)) {
			pCards[card.pId].Remove(card);
		}
		if (name.Contains("setCardCostGraphic_")) {
			string tCardId = name.Split ('_')[2];	
			if (pCardsUse.ContainsKey (tCardId)) {
				pCardsUse[tCardId].Remove(card);
			}
			if(pGraphicCards.ContainsKey(tCardId)) {
				pGraphicCards[tCardId].Remove(card);
			}
			if (pCards.ContainsKey (tCardId)) {
				pCards[tCardId].Remove(card);
			}
		}
		DestroyObject (card.gameObject);
	}

	/// <summary>
	/// Destroys only pooled cards; cards in pCardsUse and pGraphicCards are dropped from tracking
	/// but not destroyed.
	/// </summary>
	public void cleanCards() {
		foreach (KeyValuePair<string, List<CardBuilderCard>> tCards in  pCards) {
			foreach (CardBuilderCard tCard in  tCards.Value) {
				DestroyObject(tCard.gameObject);
			}
			tCards.Value.Clear ();
		}
		pCards.Clear ();
		pCardsUse.Clear ();
		pGraphicCards.Clear ();
		pCostCards.Clear ();
		// The graphic-cost data held by DomClient's nodeReceive is cleared together with the local
		// cost table.
		DomClient.i().nodeReceive.pEstateSetCardCostsGraphic.Clear();
	}

	// Use this for initialization
	void Awake () {
		// The only place these two dictionaries are created. Any createCard or getCard call before
		// Awake meets a null dictionary.
		pCards = new Dictionary<string,List<CardBuilderCard>>();
		pCardsUse = new Dictionary<string,List<CardBuilderCard>>();
		_instance = this;
	}

	public String estateCost() {
		if (!pCostCards.ContainsKey ("estate")) {
			// The estate cost defaults to "2" until setCosts stores an "estate" entry.
			return "2";
		}
		return pCostCards ["estate"].pCost;
	}

	/// <summary>
	/// Stores or updates the cost first, so setGraphicCosts and setGraphicCostsEstate read the new
	/// values.
	/// </summary>
	public void setCosts(String name, String cost, String coin) {
		if (!pCostCards.ContainsKey(name)) {
			pCostCards.Add(name, new CostCard (cost, coin, null));
		} else {
			pCostCards[name].pCoin = coin;
			pCostCards[name].pCost = cost;
		}
		setGraphicCosts (name);
		if (name == "estate") {
			setGraphicCostsEstate ();
		}
		if (!pCardsUse.ContainsKey (name)) {
			return;
		}
		// In-use cards flagged pDestroy are collected and removed after the loop, because changing
		// a List during foreach throws InvalidOperationException.
		List<CardBuilderCard> tToDelete = new List<CardBuilderCard>();
		foreach (CardBuilderCard card in pCardsUse[name]) {
			if (card.pDestroy) {
				tToDelete.Add (card);
			} else {
				card.setCosts (cost, coin);
			}
		}
		foreach (CardBuilderCard card in tToDelete) {
			pCardsUse[name].Remove (card);
		}
	}

	/// <summary>
	/// Walks every graphic list, not just one key, and gives each isEstateImage card the estate
	/// cost. It is only called after the "estate" entry has been stored.
	/// </summary>
	private void setGraphicCostsEstate() {
		foreach(KeyValuePair<string, List<CardBuilderCard>> tCards in  pGraphicCards) {
			foreach(CardBuilderCard tCard in  tCards.Value) {
				if (tCard.isEstateImage) {
					tCard.setCosts (pCostCards["estate"].pCost, pCostCards["estate"].pCoin);
				}
			}
		}
	}

	/// <summary>
	/// Skips isEstateImage cards, which take the estate cost from setGraphicCostsEstate instead of
	/// the cost of the card they are filed under.
	/// </summary>
	private void setGraphicCosts(string name) {
		if (pCostCards.ContainsKey (name) && pGraphicCards.ContainsKey(name)) {
			foreach(CardBuilderCard tCard in  pGraphicCards[name]) {
				if (!tCard.isEstateImage) {
					tCard.setCosts (pCostCards[name].pCost, pCostCards[name].pCoin);
				}
			}
		}
	}
	
	void Start () {
		
	}
	
	void Update () {
		
	}
}
