/*
 * Shows a paged preview of a card list. Non-event cards appear in pages of ten, taken from the
 * card manager, followed by a separate page of events built from the card prefab. setPreviewCards
 * must run before show or clickNext, because it creates the name lists they read. Each page change
 * clears the previous page, handing regular cards back to the manager and destroying event
 * instances. Clicking a shown card opens it in the zoom view.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class GamePlayMenuPreviewCards : MonoBehaviour
{
	public RectTransform pContent;
	
	private List<CardBuilderCard> pCards = new List<CardBuilderCard>();
	private List<CardBuilderCard> pEvents = new List<CardBuilderCard>();
	
	private List<string> pCardsNames;
	private List<string> pEventsNames;

	private int pPos;
	private bool pEventShow;

	public void setPreviewCards(List<string> cards)
	{
		pCardsNames = new List<string>();
		pEventsNames = new List<string>();
		
		// Splits the cards by the event flag in their card data, keeping the input order within
		// each list.
		foreach(string s in cards) {
			if(DataManager.i().getDataCard(s).isEvent()) {
				pEventsNames.Add(s);
			} else {
				pCardsNames.Add(s);
			}
		}
	}

	public void clickClose()
	{
		cleanPage ();
		pEventShow = false;
		this.gameObject.SetActive (false);
	}

	/// <summary>
	/// Moves ten cards forward. Past the end, the events page appears once if there are events, and
	/// the next click wraps to the first page. Example with 23 cards plus events: pPos goes 0, 10,
	/// 20, then 30 shows the events, then 40 resets to 0.
	/// </summary>
	public void clickNext()
	{
		pPos += 10;

		if (pPos >= pCardsNames.Count) {
			if (!pEventShow && pEventsNames.Count > 0) {
				pEventShow = true;
				showEvent ();
				return;
			} else {
				pPos = 0;
				pEventShow = false;
			}
		} 

		showPage ();
	}

	public void clickBack()
	{
	}

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	public void show()
	{
		pPos = 0;
		showPage ();
		this.gameObject.SetActive (true);
	}

	void cleanPage()
	{
		foreach (CardBuilderCard card in pCards) {
			CardBuilderCardManager.i ().removeCard (card.pId, card);
		}
		pCards.Clear ();

		foreach (CardBuilderCard card in pEvents) {
			GameObject.DestroyObject (card.gameObject);
		}
		pEvents.Clear ();
	}

	void showPage()
	{
		cleanPage ();
		
		int x;
		int y;
		int index;
		
		for (int i = 0; i < 10; i++) {
			// Two rows of five, 200 apart: i 0-4 sit at y 320 and i 5-9 at y 0. For example, i 7
			// gives x -106, y 0.
			x = i<5?-506+i*200:-506+(i-5)*200;
			
			y = i<5?320:0;
			
			index = pPos + i;
			
			if (index < pCardsNames.Count) {
				CardBuilderCard card = CardBuilderCardManager.i ().getCard (pCardsNames [index], pContent);
				card.gameObject.GetComponent<CanvasGroup> ().blocksRaycasts = true;
				card.transform.localPosition = new Vector3 (x,y,0);
				pCards.Add(card);
				setClickButtons(card);
			}
		}	
	}
	
	void showEvent()
	{
		cleanPage ();
		
		int x;
		int y;
		int index;
		
		// At most the first two events are laid out, 500 apart, at y 150.
		for (int i = 0; i < 2; i++) {
			x = -350+i*500;
			y = 150;
			index = i;
			
			if (index < pEventsNames.Count) {
				Transform instanceTrans = Transform.Instantiate (CardBuilderCardManager.i ().cardPrefab);
				DomUtils.AddParentLast (instanceTrans, this.pContent);
				instanceTrans.localScale = new Vector3 (0.5f, 0.5f, 0.5f);
				
				CardBuilderCard card = instanceTrans.GetComponent<CardBuilderCard> ();
				card.setCard (pEventsNames [index]);
				card.setDisplayMode ("FRONT");
				
				card.transform.localPosition = new Vector3 (x,y,0);
				pEvents.Add(card);
				setClickButtons(card);
			}
		}	
	}

	void setClickButtons(CardBuilderCard card)
	{
		Button bt = card.gameObject.GetComponent<Button> ();
		
		// A listener is added only when the card has no Button, so a card that already has one
		// keeps its existing handlers.
		if (bt == null) {
			bt = card.gameObject.AddComponent<Button> ();
			bt.onClick.RemoveAllListeners();
			bt.onClick.AddListener (delegate() {
				GamePlayHud.i ().pZoomCard.setCardId (card.pId);
			});	
		}
	}
}
