/*
 * Holds a card while it is being dragged. beginDragCard records the source zone and index, turns
 * the destination map into allowed drop-area names, opens reveal views when needed and pulls the
 * card in. dragCard makes the card follow the pointer and highlights the drop area under it.
 * endDragCard either sends the chosen destination through DomClient and moves the card to the
 * matching zone, or returns it to its source. A non-null cardZone marks a drag in progress.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CardZoneDrag : CardZone
{
    /// <summary>
    /// The source zone of the current drag, or null when no drag is active.
    /// </summary>
    private CardZone cardZone;
    /// <summary>
    /// The card's index in its source zone, passed to moveCardPos when the drag is cancelled.
    /// </summary>
    private int cardZoneIndex;
    /// <summary>
    /// Keys are area names and values are the responses sent through uiMultiSelectResponse on a
    /// drop.
    /// </summary>
    private Dictionary<string, string> destinations;
    /// <summary>
    /// Each destination key with the "rectDrag_" prefix added, for example "reveal.1" becomes
    /// "rectDrag_reveal.1".
    /// </summary>
    private List<string> pAreaDestinations;
    /// <summary>
    /// Set only when this drag opened the view, so endDragCard closes only the views it opened.
    /// </summary>
    private bool pGlobalReveal;
    private bool pGlobalRevealBlackMarket;

	public CardZoneDrag()
	{
	}

	/// <summary>
	/// Ignored while a drag is active or when the card has no zone. The source and index must be
	/// recorded before moveCard, because moveCard removes the card from cardZone.
	/// </summary>
	public void beginDragCard(Card card, Dictionary<string, string> dest, PointerEventData eventData)
	{
        if (this.cardZone != null || card.pZone == null)
		{
			return;
		}
	    pGlobalReveal = false;
        pGlobalRevealBlackMarket = false;
		this.cardZone = card.pZone;
		this.cardZoneIndex = card.pZone.pCards.IndexOf(card);
		this.destinations = dest;
		this.pAreaDestinations = new List<string>();

	    foreach (KeyValuePair<string, string> destination in this.destinations)
	    {
	        this.pAreaDestinations.Add("rectDrag_" + destination.Key);
	        if (!GamePlayHud.i().isViewGlobalReveal())
	        {
	            if ((destination.Key == "globalReveal") || (destination.Key.Contains("reveal.")))
	            {
	                pGlobalReveal = true;
	                GamePlayHud.i().setViewGlobalReveal(true);
	            }
	        }
	        if (!GamePlayHud.i().isViewGlobalRevealBlackMarket())
	        {
	            if (destination.Key == "globalRevealBlackMarket")
	            {
	                pGlobalRevealBlackMarket = true;
	                GamePlayHud.i().setViewGlobalRevealBlackMarket(true);
	            }
	        }

	        // Set the reveal positions
	        if ((destination.Key == "globalReveal") || (destination.Key.Contains("reveal.")))
	        {
	            // Reveal positions are set for every reveal key, even when the view was already
	            // open.
	            zoneChecker.setRevealPos();
	        }


            GamePlayHud.i().pDragHighlight.enableZone(destination.Key);
	    }
		this.moveCard(card);
	}

	public bool intersectsZone(Card card, PointerEventData eventData)
	{
        
		return false;
	}

    public void endDragCard(Card card, PointerEventData eventData)
	{
	    // A null card stands for the first card held here. The drop only proceeds for that card
	    // during an active drag.
	    if ((pCards.Count >= 1) && (card == null))
	    {
	        card = pCards[0];
	    }

        if (this.cardZone == null || pCards.Count < 1 || (pCards[0] != card))
        {
            return;
        }

	    if (pGlobalReveal)
	    {
	        pGlobalReveal = false;
	        GamePlayHud.i().setViewGlobalReveal(false);
	    }

	    if (pGlobalRevealBlackMarket)
	    {
	        pGlobalRevealBlackMarket = false;
	        GamePlayHud.i().setViewGlobalRevealBlackMarket(false);
	    }

        card.setHighlight(string.Empty);
        card.setFlySource();
		Vector3 pointer = Camera.main.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, 0f));
		float pointerY = pointer.y;
        // Only the pointer's world y and the allowed area names are given to the checker.
        string dropZone = this.zoneChecker.intersectsZone(card, this.pAreaDestinations, pointerY);
		if (dropZone != null)
		{
			dropZone = dropZone.Replace("rectDrag_", string.Empty);
			string destination = this.destinations[dropZone];
			DomClient.i().uiSend.uiMultiSelectResponse(destination);
			// An empty key means the response has been sent but no local zone receives the card.
			dropZone = GamePlayHud.i().pCardManager.getCardZone(dropZone, card.getNameFace());
			if (dropZone != string.Empty)
			{
				GamePlayHud.i().pCardManager.pZones[dropZone].moveCard(card);
			}		    
		}
		else
		{
		    // On a miss the card goes back to its source, whose moveCardPos may ignore the index,
		    // and the source's highlight is refreshed after a delay.
		    this.cardZone.moveCardPos(card, this.cardZoneIndex);
		    this.cardZone.setHighlightDestinationDelay();                
		}
        // Cleared on both paths so that the next beginDragCard is accepted.
        this.cardZone = null;
        GamePlayHud.i().pDragHighlight.disableZones();
	}

	public void dragCard(Card card, PointerEventData eventData)
	{
	    if ((pCards.Count >= 1) && (card == null))
	    {
	        card = pCards[0];
	    }

	    // Uses the same guard as endDragCard.
	    if (this.cardZone == null || pCards.Count < 1 || (pCards[0] != card))
		{
			return;
		}
		Vector3 pointer = Camera.main.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, 0f));
		float pointerY = pointer.y;
		// The card keeps its own depth while following the pointer.
		pointer.z = card.transform.position.z;
		card.transform.position = pointer;
		// Subtracting (106,-100,0) shifts the card 106 local units left and 100 up from the
		// pointer.
		card.transform.localPosition -= new Vector3(106f, -100f, 0f);
		card.activeDragZone(this.intersectsZone(card, eventData));
		string dropZone = this.zoneChecker.intersectsZone(card, this.pAreaDestinations, pointerY);
		if (dropZone != null)
		{
			card.setHighlightDestination();
			GamePlayHud.i().pDragHighlight.setArrow(dropZone.Replace("rectDrag_", string.Empty));

		}
		else
		{
			GamePlayHud.i().pDragHighlight.removeArrow();

            card.setHighlight(string.Empty);			    
		}
	}

	/// <summary>
	/// Raycasts every UI object under the pointer and returns the name of the first one listed in
	/// pAreaDestinations, or null.
	/// </summary>
	private string checkPlayArea(PointerEventData eventData)
	{
		List<RaycastResult> results = new List<RaycastResult>();
		EventSystem.current.RaycastAll(eventData, results);
		foreach (RaycastResult result in results)
		{
			if (this.pAreaDestinations.IndexOf(result.gameObject.name) > -1)
			{
				return result.gameObject.name;
			}
		}
		return null;
	}

    void Start()
    {

    }

    void Update()
    {
        
    }

    /// <summary>
    /// Requires cardZone to be set, which beginDragCard does before calling this. The card is
    /// reparented here and then removed from its source, which makes the source refresh and
    /// restack. Local rotation and scale are reset directly, with no flight.
    /// </summary>
    public override void moveCard(Card card)
    {
        DomUtils.AddParentLast(card.transform, this.gameObject.transform);
        addCard(card);
        this.cardZone.pDrag = true;
        this.cardZone.remove(card);
        this.cardZone.pDrag = false;
        card.setCardZone(this);
        card.transform.localRotation = Quaternion.Euler(0, 0, 0);
        card.transform.localScale = new Vector3(1, 1, 1);
    }

    /// <summary>
    /// Removes the card from the list only, skipping the base class's panel and restacking steps.
    /// </summary>
    public override void remove(Card card) 
    {
        removeCard(card);
    }

    /// <summary>
    /// The created card is parented and listed here without setting cardZone.
    /// </summary>
    public void createCard(string cardName)
    {
        Card c = GamePlayHud.i().pCardManager.createCard(cardName, this);
        DomUtils.AddParentLast(c.transform, this.gameObject.transform);
        addCard(c);
    }

}
