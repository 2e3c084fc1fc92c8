/*
 * Lets the player place several stash cards into a face-down row of their deck and reports the
 * chosen positions. show puts stash backs in the "stash" zone and plain backs in the "stashes"
 * zone. Each left, right or card click moves the last stash card into the row, and once all are
 * placed sendPos sends the positions as JSON; the view closes after the cards finish flying.
 * pBlockMove drops clicks until each move's flight is over.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class GamePlayMenuStashes : MonoBehaviour
{
	public GameObject pContent;
	public GameObject pZoneStashes;
	public GameObject pZoneStash;

	/// <summary>
	/// Stash cards still to place; sendPos counts it down and sends the answer at 0.
	/// </summary>
	private int pPlaceStashes;
	private bool pBlockMove;

	// Use this for initialization
	void Start ()
	{
	}

	// Update is called once per frame
	void Update ()
	{
	}

	#region SHOW-CARDS
	public void show(int placeStashes)
	{	//Instant render zones
		pPlaceStashes = placeStashes;

		// Plain backs shown in the row: deck.0 holding 10 cards with 2 stashes to place gives 8.
		int deckCount = GamePlayHud.i().pCardManager.pZones["deck.0"].pCards.Count - pPlaceStashes;
		
		CardZoneStashes zoneStashes = GamePlayHud.i().pCardManager.pZones["stashes"] as CardZoneStashes;
		CardZoneStashes zoneStash = GamePlayHud.i().pCardManager.pZones["stash"] as CardZoneStashes;

		for (int i = 0; i < placeStashes; i++)
		{
			zoneStash.createCard("back.stash");
		}

		zoneStashes.removeAll();
		for (int i = 0; i < deckCount; i++)
		{
			zoneStashes.createCard("back");
		}

		pContent.gameObject.SetActive(true);
		pZoneStashes.gameObject.SetActive(true);
		pZoneStash.gameObject.SetActive(true);
	}
	#endregion
	#region PRIVATE
	public void clickLeft()
	{
		if (pBlockMove)
		{
			return;
		}
		pBlockMove = true;
		// Position 0 puts the stash at the top of the row.
		sendPos(0);
		StartCoroutine(pauseClickMove());
	}

	public void clickRight()
	{
		if (pBlockMove)
		{
			return;
		}
		pBlockMove = true;
		// Using the current card count places the stash after the last card.
		sendPos(GamePlayHud.i().pCardManager.pZones["stashes"].pCards.Count);
		StartCoroutine(pauseClickMove());
	}

	public void clickCard(Card card)
	{
		if (pBlockMove)
		{
			return;
		}
		pBlockMove = true;

		int index = GamePlayHud.i().pCardManager.pZones["stashes"].pCards.IndexOf(card);
		// Clicking the card at index puts the stash after it. Left is position 0 (top) and right is
		// after the last card.
		sendPos(index+1);
		StartCoroutine(pauseClickMove());
	}

	private void sendPos(int pos)
	{
		CardZoneStashes zoneStashes = GamePlayHud.i().pCardManager.pZones["stashes"] as CardZoneStashes;
		CardZoneStashes zoneStash = GamePlayHud.i().pCardManager.pZones["stash"] as CardZoneStashes;

		// Always moves the last card of the stash zone into the row at the given position.
		zoneStashes.moveCardPos(pos, zoneStash.getLast());
		pPlaceStashes--;
		if (pPlaceStashes < 1)	//send
		{
			// Positions 0 and 5 give {"stashLocations":[0,5]}.
			string res = "{\"stashLocations\":[";
			List<int> stashes = zoneStashes.getStashesPos();
			for (int i = 0; i < stashes.Count; i++)
			{
				if (i > 0)
				{
					res += ",";
				}
				res += ("" + stashes[i]);
			}
			res += "]}";
			DomClient.i().uiSend.uiMultiSelectResponse(res);
			StartCoroutine("pauseView");
		}
	}
	
	private void exitSelect()
	{
		CardZoneStashes zoneStashes = GamePlayHud.i().pCardManager.pZones["stashes"] as CardZoneStashes;
		zoneStashes.removeAll();
		
		pContent.SetActive(false);
		pZoneStashes.gameObject.SetActive(false);
		pZoneStash.gameObject.SetActive(false);
	}
	#endregion
	#region TIMER
	private IEnumerator pauseClickMove()
	{
		// Waits one card-flight duration plus 0.1 seconds before accepting the next click.
		yield return new WaitForSeconds(DomSetting.getFlyDuration() + 0.1f);	//move cards duration
		pBlockMove = false;
	}

	private IEnumerator pauseView()
	{
		yield return new WaitForSeconds(DomSetting.getFlyDuration() + 0.1f);	//move cards duration
		exitSelect();
	}
	#endregion
}
