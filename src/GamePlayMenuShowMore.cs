/*
 * Shows a list of card ids in a popup card zone and handles clicks on them. The cards appear
 * either as one horizontal scroll of all cards or as pages of five with left and right arrows.
 * show stores the list and the pile name, fills the shared "showMore" zone through the card
 * manager and picks the layout. showcards and showScroll then run a pile-specific pass (prizes,
 * knights, ruins, page or peasant upgrades) that grays cards missing from the supply and attaches
 * "plus" callbacks. A non-empty pile turns on the close button, and clickCard reads that button's
 * state to choose between zooming a card for information and sending it back as the player's
 * choice. Every path that closes the menu goes through exitSelect.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GamePlayMenuShowMore : MonoBehaviour
{
	public GameObject pBackground;
	public Button pBtn_Close;
	public Button pBtn_Left;
	public Button pBtn_Right;
	public GameObject pImage;
	public GameObject pZone;
	public RectTransform pContent;
	public ScrollRect pScroll;

	/// <summary>
	/// Full list given to show; in the paged layout showcards reads a window of it starting at
	/// pPos.
	/// </summary>
	private List<string> pCards;
	/// <summary>
	/// When set, forces the five-per-page arrow layout whatever the card count.
	/// </summary>
	public bool pShowArrows;
	/// <summary>
	/// Index of the first card on the current page, reset to 0 by show and moved by clickLeft and
	/// clickRight in steps of five, so it stays a multiple of five.
	/// </summary>
	private int pPos = 0;
	/// <summary>
	/// Marks that showKnights has already run during this opening, so it jumps a page at most once;
	/// exitSelect clears it.
	/// </summary>
	private bool pIsShowKnights = false;

	/// <summary>
	/// Pile being browsed. An empty value means the menu is a choice prompt, and each named value
	/// selects the extra pass in showcards, showScroll and clickCard.
	/// </summary>
	private string pPile = "";

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	public void setCards()
	{
		// Closes the menu half a second later through pauseView; the coroutine is started by its
		// name, so renaming pauseView breaks this call.
		StartCoroutine("pauseView");
	}

	public void show(List<string> cards, string pile = "")
	{
		pCards = cards;
		// An empty list closes the menu at once, leaving pPile and the layout from the previous
		// opening untouched.
		if (pCards.Count < 1)
		{
			exitSelect();
			return;
		}
		pPile = pile;
		// The close button's active state later tells clickCard whether it is browsing a pile or
		// answering a choice.
		pBtn_Close.gameObject.SetActive(pPile != "");
		pPos = 0;
		pScroll.horizontalNormalizedPosition = 0;
		CardZoneShowMore zone = GamePlayHud.i().pCardManager.pZones["showMore"] as CardZoneShowMore;
		zone.setCardsView(cards);
		// The paged layout is used unless there are 5 to 9 cards and arrows are not forced: 3 or
		// 12 cards page, 7 cards scroll. With 3 cards the single page shows them all and both
		// arrows stay hidden.
		if (pShowArrows || cards.Count > 9 || cards.Count < 5)
		{	//adjust the scroller
			// Five slots of 156 units with the last 15-unit gap dropped: 156*5-15 = 765.
			pContent.sizeDelta = new Vector2(156*5 - 15, pContent.sizeDelta.y);
			showcards();
		}
		else
		{
			// The content is as wide as all cards: 7 cards give 156*7-15 = 1077, so the scroll
			// view can reach the last one.
			pContent.sizeDelta = new Vector2(156*pCards.Count - 15, pContent.sizeDelta.y);
			showScroll();
		}

		pImage.gameObject.SetActive(true);
		pZone.gameObject.SetActive(true);

	}

	/// <summary>
	/// Scroll layout: refills the zone with every card, sets the full width again, then runs the
	/// pile pass over the whole list.
	/// </summary>
	private void showScroll()
	{
		CardZoneShowMore zone = GamePlayHud.i().pCardManager.pZones["showMore"] as CardZoneShowMore;
		zone.cleanCardsPlus();
		zone.setCardsView(pCards);
		pContent.sizeDelta = new Vector2(156*pCards.Count - 15, pContent.sizeDelta.y);

		if (pPile == "prizes")
		{
			showPrizes();
		}
		else if (pPile == "knights")
		{
			showKnights();
		}
		else if (pPile == "ruins")
		{
			showRuins();
		}
		else if (pPile == "pageUpgrades")
		{
			showPageUpgrades();
		}
		else if (pPile == "peasantUpgrades")
		{
			showPeasantUpgrades();
		}
	}

	/// <summary>
	/// Builds the window pCards[pPos .. pPos+4], clipped at the list end, and places only that in
	/// the zone; 12 cards at pPos 10 show indices 10 and 11. The left arrow shows when an earlier
	/// page exists and the right arrow when cards remain past this window.
	/// </summary>
	private void showcards()
	{
		List<string> cards = new List<string>();
		for (int p = pPos; p < pPos + 5 && p < pCards.Count; p++)
		{
			cards.Add(pCards[p]);
		}
		CardZoneShowMore zone = GamePlayHud.i().pCardManager.pZones["showMore"] as CardZoneShowMore;
		zone.cleanCardsPlus();
		zone.setCards(cards);
		if (pPos > 0)
		{
			pBtn_Left.gameObject.SetActive(true);	
		}
		else
		{
			pBtn_Left.gameObject.SetActive(false);
		}

		if (pPos + 5 < pCards.Count)
		{
			pBtn_Right.gameObject.SetActive(true);	
		}
		else
		{
			pBtn_Right.gameObject.SetActive(false);	
		}
		pContent.sizeDelta = new Vector2(156*5 - 15, pContent.sizeDelta.y);
		
		// The pile pass runs after setCards so it can find the copies just placed in the zone.
		if (pPile == "prizes")
		{
			showPrizes();
		}
		else if (pPile == "knights")
		{
			showKnights();
		}
		else if (pPile == "ruins")
		{
			showRuins();
		}
		else if (pPile == "pageUpgrades")
		{
			showPageUpgrades();
		}
		else if (pPile == "peasantUpgrades")
		{
			showPeasantUpgrades();
		}
	}

	public void clickLeft()
	{
		// Stepping back only from pPos 5 or more keeps pPos from going negative.
		if (pPos >= 5)
		{
			pPos -= 5;
			showcards();
		}
	}

	public void clickRight()
	{
		// Same test that shows the right arrow, so a click with no later page does nothing.
		if (pPos + 5 < pCards.Count)
		{
			pPos += 5;
			showcards();
		}
	}

	/// <summary>
	/// For the first four ids, finds each card's supply zone and top copy. With no copy left, the
	/// shown card is grayed with a count of 0; otherwise it shows how many of that face the supply
	/// holds. A card with a destination gets the page-upgrade plus callback, and the clickable
	/// check runs after it, so when both apply isClickablesCard is the one set last.
	/// </summary>
	private void showPageUpgrades()
	{
		pBackground.SetActive(true);

		for(int i = 0; i < 4; i++)
		{
			string id = pCards[i];

			string zId = GamePlayHud.i().pCardManager.getCardZone("supply", id);

			Card card = GamePlayHud.i().pCardManager.pZones[zId].getLastCardFace(id);
			Card shownCard = GamePlayHud.i().pCardManager.pZones["showMore"].getLastCardFace(id);


			shownCard.setGrayScale((card == null));
			shownCard.showCountPrizes((card == null) ? 0 : GamePlayHud.i().pCardManager.pZones[zId].getCountCardFace(id));

			if (card != null)
			{
				string plus = DomClient.i().nodeReceive.getCardDestination(card.getName());
				if (plus != "")
				{
					shownCard.setClickPlus(clickCardPageUpgradesPlus);
				}
			}
			
			string clickable = DomClient.i().nodeReceive.getClickables(shownCard.getNameFace());
			if (clickable != "")
			{
				shownCard.setClickPlus(isClickablesCard);
			}
		}
	}

	/// <summary>
	/// Same pass as showPageUpgrades, wiring clickCardPeasantUpgradesPlus instead.
	/// </summary>
	private void showPeasantUpgrades()
	{
		pBackground.SetActive(true);
		
		for(int i = 0; i < 4; i++)
		{
			string id = pCards[i];
			
			string zId = GamePlayHud.i().pCardManager.getCardZone("supply", id);
			
			Card card = GamePlayHud.i().pCardManager.pZones[zId].getLastCardFace(id);
			Card shownCard = GamePlayHud.i().pCardManager.pZones["showMore"].getLastCardFace(id);
			
			
			shownCard.setGrayScale((card == null));
			shownCard.showCountPrizes((card == null) ? 0 : GamePlayHud.i().pCardManager.pZones[zId].getCountCardFace(id));
			
			if (card != null)
			{
				string plus = DomClient.i().nodeReceive.getCardDestination(card.getName());
				if (plus != "")
				{
					shownCard.setClickPlus(clickCardPeasantUpgradesPlus);
				}
			}
			
			string clickable = DomClient.i().nodeReceive.getClickables(shownCard.getNameFace());
			if (clickable != "")
			{
				shownCard.setClickPlus(isClickablesCard);
			}
		}
	}


	/// <summary>
	/// Same pass over the first five ids, but the count shown is only 1 or 0 rather than the supply
	/// count.
	/// </summary>
	private void showPrizes()
	{
		pBackground.SetActive(true);

		bool move = false;
		for(int i = 0; i < 5; i++)
		{
			string id = pCards[i];

			string zId = GamePlayHud.i().pCardManager.getCardZone("supply", id);

			Card card = GamePlayHud.i().pCardManager.pZones[zId].getLastCardFace(id);
			Card shownCard = GamePlayHud.i().pCardManager.pZones["showMore"].getLastCardFace(id);


			shownCard.setGrayScale((card == null));
			shownCard.showCountPrizes((card == null) ? 0 : 1);

			if (card != null)
			{
				string plus = DomClient.i().nodeReceive.getCardDestination(card.getName());
				if (plus != "")
				{
					shownCard.setClickPlus(clickCardPrizesPlus);
					// Remembers that at least one prize can be taken, which triggers the shift
					// below.
					move = true;
				}
			}

			string clickable = DomClient.i().nodeReceive.getClickables(shownCard.getNameFace());
			if (clickable != "")
			{
				shownCard.setClickPlus(isClickablesCard);
			}
		}

		#region MOVE CARDS TO HAND
		// Moves the whole menu to x = 110 while a prize can be moved; exitSelect puts it back at
		// 0.
		if (move)
		{
			RectTransform rect = gameObject.GetComponent<RectTransform>();
			rect.localPosition = new Vector3(110, rect.localPosition.y, rect.localPosition.z);
		}
		#endregion
	}


	/// <summary>
	/// Gives every shown card the clickable handler through the zone, then checks only the top card
	/// of the ruins supply. The shown copy with that face gets the ruins plus callback when the
	/// client reports a destination for it.
	/// </summary>
	private void showRuins()
	{
		pBackground.SetActive(true);
		
		CardZoneShowMore zone = GamePlayHud.i().pCardManager.pZones["showMore"] as CardZoneShowMore;
		zone.setClickablesCard(isClickablesCard);
		
		string zoneId = GamePlayHud.i().pCardManager.getCardZone("supply", "ruins");
		Card card = GamePlayHud.i().pCardManager.pZones[zoneId].getLast();
		// An empty ruins pile leaves the shown cards without plus callbacks.
		if (card == null)
		{
			return;
		}
		
		Card shownCard = GamePlayHud.i().pCardManager.pZones["showMore"].getLastCardFace(card.getNameFace());

		if (shownCard != null)
		{
			string plus = DomClient.i().nodeReceive.getCardDestination(card.getName());
			if (plus != "")
			{
				shownCard.setClickPlus(clickCardRuinsPlus);
			}
		}
	}
	
	/// <summary>
	/// Same pass as showRuins for the knights pile, with one extra step when the top knight is not
	/// among the shown cards.
	/// </summary>
	private void showKnights()
	{
		pBackground.SetActive(true);
		
		CardZoneShowMore zone = GamePlayHud.i().pCardManager.pZones["showMore"] as CardZoneShowMore;
		zone.setClickablesCard(isClickablesCard);
		
		string zoneId = GamePlayHud.i().pCardManager.getCardZone("supply", "knights");
		Card card = GamePlayHud.i().pCardManager.pZones[zoneId].getLast();
		if (card == null)
		{
			// An empty pile still counts as handled, so later page turns do not try to jump.
			pIsShowKnights = true;
			return;
		}
		
		Card shownCard = GamePlayHud.i().pCardManager.pZones["showMore"].getLastCardFace(card.getNameFace());
		
		if (shownCard != null)
		{
			string plus = DomClient.i().nodeReceive.getCardDestination(card.getName());
			if (plus != "")
			{
				shownCard.setClickPlus(clickCardKnightsPlus);
			}
		}
		else
		if (!pIsShowKnights)
		{
			// The top knight is not on this page, so on the first pass only the menu steps to the
			// next page. The flag is set before clickRight because clickRight calls showcards,
			// which calls showKnights again, and the flag stops a second jump.
			pIsShowKnights = true;
			clickRight();
		}
		pIsShowKnights = true;
	}

	/// <summary>
	/// Info-mode click on a page upgrade: decides which zoom view to open from the state of that
	/// card's supply pile.
	/// </summary>
	public void clickCardPageUpgrades(Card card)
	{
		string zoneId = GamePlayHud.i().pCardManager.getCardZone("supply", card.getNameFace());
		Card cardTop = GamePlayHud.i().pCardManager.pZones[zoneId].getLastCardFace(card.getNameFace());
		// No copy left in the supply, so there is nothing to act on and the card is only zoomed.
		if (cardTop == null)
		{
			GamePlayHud.i().pZoomCard.setCard(card);
			return;
		}

		string plus = DomClient.i().nodeReceive.getCardDestination(cardTop.getName());
		// A destination takes priority over a clickable entry; the zoom view gets a plus action
		// that runs clickCardPageUpgradesPlus. If neither applies, the card is only zoomed.
		if (plus != "")
		{
			GamePlayHud.i().pZoomCard.setCardIdPlus(card.getNameFace(), clickCardPageUpgradesPlus);
		}
		else
			{
				string clickable = DomClient.i().nodeReceive.getClickables(card.getNameFace());
				if (clickable != "")
			{
				GamePlayHud.i().pZoomCard.setCardIdPlus(card.getNameFace(), isClickablesCard);
			}
			else
			{
				GamePlayHud.i().pZoomCard.setCard(card);
			}
		}
	}

	/// <summary>
	/// Same decision as clickCardPageUpgrades, with the peasant-upgrade plus callback.
	/// </summary>
	public void clickCardPeasantUpgrades(Card card)
	{
		string zoneId = GamePlayHud.i().pCardManager.getCardZone("supply", card.getNameFace());
		Card cardTop = GamePlayHud.i().pCardManager.pZones[zoneId].getLastCardFace(card.getNameFace());
		if (cardTop == null)
		{
			GamePlayHud.i().pZoomCard.setCard(card);
			return;
		}
		
		string plus = DomClient.i().nodeReceive.getCardDestination(cardTop.getName());
		if (plus != "")
		{
			GamePlayHud.i().pZoomCard.setCardIdPlus(card.getNameFace(), clickCardPeasantUpgradesPlus);
		}
		else
		{
			string clickable = DomClient.i().nodeReceive.getClickables(card.getNameFace());
			if (clickable != "")
			{
				GamePlayHud.i().pZoomCard.setCardIdPlus(card.getNameFace(), isClickablesCard);
			}
			else
			{
				GamePlayHud.i().pZoomCard.setCard(card);
			}
		}
	}

	/// <summary>
	/// Same decision as clickCardPageUpgrades, with the prizes plus callback.
	/// </summary>
	public void clickCardPrizes(Card card)
	{
		string zoneId = GamePlayHud.i().pCardManager.getCardZone("supply", card.getNameFace());
		Card cardTop = GamePlayHud.i().pCardManager.pZones[zoneId].getLastCardFace(card.getNameFace());
		if (cardTop == null)
		{
			GamePlayHud.i().pZoomCard.setCard(card);
			return;
		}

		string plus = DomClient.i().nodeReceive.getCardDestination(cardTop.getName());
		if (plus != "")
		{
			GamePlayHud.i().pZoomCard.setCardIdPlus(card.getNameFace(), clickCardPrizesPlus);
		}
		else
			{
			string clickable = DomClient.i().nodeReceive.getClickables(card.getNameFace());
				if (clickable != "")
			{
				GamePlayHud.i().pZoomCard.setCardIdPlus(card.getNameFace(), isClickablesCard);
			}
			else
			{
				GamePlayHud.i().pZoomCard.setCard(card);
			}
		}
	}

	/// <summary>
	/// Closes the menu only when uiSend.isClickables reports success; on false the menu stays open.
	/// </summary>
	public void isClickablesCard(string card)
	{
		if (DomClient.i().uiSend.isClickables(card))
		{	//Success, close menu
			exitSelect();
			return;
		}
	}

	/// <summary>
	/// A clickable entry takes priority. Otherwise it asks the client for a destination for the
	/// supply's top copy, maps that destination and the card face to a zone id, moves the card
	/// there and closes. An empty zone id leaves the menu open and the card where it was.
	/// </summary>
	public void clickCardPageUpgradesPlus(string card)
	{
		string clickable = DomClient.i().nodeReceive.getClickables(card);
		if (clickable != "")
		{
			isClickablesCard(card);
		}
		else
		{
			string zoneId = GamePlayHud.i().pCardManager.getCardZone("supply", card);
			Card cardTop = GamePlayHud.i().pCardManager.pZones[zoneId].getLastCardFace(card);
			// The pile has no copy of this face any more, so there is nothing to move.
			if (cardTop == null)
			{
				return;
			}

			string id = DomClient.i().uiSend.uiMultiSelectCardDestination(cardTop.getName());
			id = GamePlayHud.i().pCardManager.getCardZone(id, cardTop.getNameFace());
			if (id != "")
			{
				GamePlayHud.i().pCardManager.pZones[id].moveCard(cardTop);
				exitSelect();
			}
		}
	}

	/// <summary>
	/// Same flow as clickCardPageUpgradesPlus.
	/// </summary>
	public void clickCardPeasantUpgradesPlus(string card)
	{
		string clickable = DomClient.i().nodeReceive.getClickables(card);
		if (clickable != "")
		{
			isClickablesCard(card);
		}
		else
		{
			string zoneId = GamePlayHud.i().pCardManager.getCardZone("supply", card);
			Card cardTop = GamePlayHud.i().pCardManager.pZones[zoneId].getLastCardFace(card);
			if (cardTop == null)
			{
				return;
			}
			
			string id = DomClient.i().uiSend.uiMultiSelectCardDestination(cardTop.getName());
			id = GamePlayHud.i().pCardManager.getCardZone(id, cardTop.getNameFace());
			if (id != "")
			{
				GamePlayHud.i().pCardManager.pZones[id].moveCard(cardTop);
				exitSelect();
			}
		}
	}

	/// <summary>
	/// Same flow as clickCardPageUpgradesPlus.
	/// </summary>
	public void clickCardPrizesPlus(string card)
	{
		string clickable = DomClient.i().nodeReceive.getClickables(card);
		if (clickable != "")
		{
			isClickablesCard(card);
		}
		else
		{
			string zoneId = GamePlayHud.i().pCardManager.getCardZone("supply", card);
			Card cardTop = GamePlayHud.i().pCardManager.pZones[zoneId].getLastCardFace(card);
			if (cardTop == null)
			{
				return;
			}

			string id = DomClient.i().uiSend.uiMultiSelectCardDestination(cardTop.getName());
			id = GamePlayHud.i().pCardManager.getCardZone(id, cardTop.getNameFace());
			if (id != "")
			{
				GamePlayHud.i().pCardManager.pZones[id].moveCard(cardTop);
				exitSelect();
			}
		}
	}

	/// <summary>
	/// Only a card matching the top of the knights pile can act; any other knight is just zoomed.
	/// Unlike the upgrade handlers, the destination is mapped through getCardZone before the test,
	/// so a destination with no matching zone falls through to the clickable or plain zoom.
	/// </summary>
	public void clickCardKnights(Card card)
	{
		string zoneId = GamePlayHud.i().pCardManager.getCardZone("supply", "knights");
		Card cardTop = GamePlayHud.i().pCardManager.pZones[zoneId].getLast();
		if (cardTop == null || card.getNameFace() != cardTop.getNameFace())
		{
			GamePlayHud.i().pZoomCard.setCard(card);
			return;
		}

		string plus = DomClient.i().nodeReceive.getCardDestination(cardTop.getName());
		plus = GamePlayHud.i().pCardManager.getCardZone(plus, cardTop.getNameFace());
		if (plus != "")
		{
			GamePlayHud.i().pZoomCard.setCardIdPlus(card.getNameFace(), clickCardKnightsPlus);
		}
		else
		{
			string clickable = DomClient.i().nodeReceive.getClickables(card.getNameFace());
			if (clickable != "")
			{
				GamePlayHud.i().pZoomCard.setCardIdPlus(card.getNameFace(), isClickablesCard);
			}
			else
			{
				GamePlayHud.i().pZoomCard.setCardId(card.getNameFace());
			}
		}
	}

	/// <summary>
	/// When the card is not clickable, presses the knights supply zone's own plus button instead of
	/// moving a card from here, then closes.
	/// </summary>
	public void clickCardKnightsPlus(string card)
	{
		string clickable = DomClient.i().nodeReceive.getClickables(card);
		if (clickable != "")
		{
			isClickablesCard(card);
		}
		else
		{	//+
			string zoneId = GamePlayHud.i().pCardManager.getCardZone("supply", "knights");
			GamePlayHud.i().pCardManager.pZones[zoneId].clickButtonPlus();
			exitSelect();
		}
	}
	
	/// <summary>
	/// Same rules as clickCardKnights, applied to the top of the ruins pile.
	/// </summary>
	public void clickCardRuins(Card card)
	{
		string zoneId = GamePlayHud.i().pCardManager.getCardZone("supply", "ruins");
		Card cardTop = GamePlayHud.i().pCardManager.pZones[zoneId].getLast();
		if (cardTop == null || card.getNameFace() != cardTop.getNameFace())
		{
			GamePlayHud.i().pZoomCard.setCard(card);
			return;
		}
		
		string plus = DomClient.i().nodeReceive.getCardDestination(cardTop.getName());
		plus = GamePlayHud.i().pCardManager.getCardZone(plus, cardTop.getNameFace());
		if (plus != "")
		{
			GamePlayHud.i().pZoomCard.setCardIdPlus(card.getNameFace(), clickCardRuinsPlus);
		}
		else
		{
			string clickable = DomClient.i().nodeReceive.getClickables(card.getNameFace());
			if (clickable != "")
			{
				GamePlayHud.i().pZoomCard.setCardIdPlus(card.getNameFace(), isClickablesCard);
			}
			else
			{
				GamePlayHud.i().pZoomCard.setCardId(card.getNameFace());
			}
		}
	}
	
	/// <summary>
	/// Same flow as clickCardKnightsPlus, pressing the ruins supply zone's plus button.
	/// </summary>
	public void clickCardRuinsPlus(string card)
	{
		string clickable = DomClient.i().nodeReceive.getClickables(card);
		if (clickable != "")
		{
			isClickablesCard(card);
		}
		else
		{	//+
			string zoneId = GamePlayHud.i().pCardManager.getCardZone("supply", "ruins");
			GamePlayHud.i().pCardManager.pZones[zoneId].clickButtonPlus();
			exitSelect();
		}
	}

	public void clickCard(Card card)
	{
		// The close button is on only when show received a pile name, so this separates browsing
		// from choosing.
		if (pBtn_Close.gameObject.activeSelf)
		{
			#region INFO
			if (pPile == "prizes")
			{
				clickCardPrizes(card);
			}
			else if (pPile == "knights")
			{
				clickCardKnights(card);
			}
			else if (pPile == "ruins")
			{
				clickCardRuins(card);
			}
			else if (pPile == "pageUpgrades")
			{
				clickCardPageUpgrades(card);
			}
			else if (pPile == "peasantUpgrades")
			{
				clickCardPeasantUpgrades(card);
			}
			else
			{
				// A pile with no dedicated handler just zooms the card by its face.
				GamePlayHud.i().pZoomCard.setCardId(card.getNameFace());
			}
			#endregion
		}
		else
		{	//Get Card
			// Choice mode: a card whose face is abc sends {"chooseCard":"abc"}, then the menu
			// closes.
			string res = "{\"chooseCard\":\"" + card.getNameFace() + "\"}";
			DomClient.i().uiSend.uiMultiSelectResponse(res);
			exitSelect();
		}
	}

	public void clickBackground()
	{
		exitSelect();
	}

	public void clickClose()
	{
		exitSelect();
	}

	/// <summary>
	/// Hides the panels, arrows, close button and background. It also moves the menu back to x = 0,
	/// undoing the shift from showPrizes, and clears the knights flag so the next opening can jump
	/// again.
	/// </summary>
	private void exitSelect()
	{
		pImage.gameObject.SetActive(false);
		pZone.gameObject.SetActive(false);
		pBtn_Left.gameObject.SetActive(false);
		pBtn_Right.gameObject.SetActive(false);
		pBtn_Close.gameObject.SetActive(false);
		pBackground.SetActive(false);

		RectTransform rect = gameObject.GetComponent<RectTransform>();
		rect.localPosition = new Vector3(0, rect.localPosition.y, rect.localPosition.z);

		pIsShowKnights = false;
	}

	/// <summary>
	/// Waits 0.5 seconds, hides the zone and runs exitSelect.
	/// </summary>
	private IEnumerator pauseView()
	{
		yield return new WaitForSeconds(0.5f);
		pZone.SetActive(false);
		exitSelect();
	}
}
