/*
 * Fills a fixed row of kingdom card holders from a Kingdom. setup clears every holder, draws up to
 * ten cards into slots 0 to 9 and the bane card into slot 10, then calls the internalSetup hook.
 * Subclasses change the card scale, the close button and the per-card handling by overriding
 * getScale, shouldShowCloseButton and internalDrawCard, which both drawCard overloads consult.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CardsGrid : MonoBehaviour {

	[SerializeField]
	protected List<KingdomCardHolder> cardHolders;

	[SerializeField]
	protected GameObject storeCardPrefab;

	public bool hasYoungWitch;

	protected virtual void internalSetup(Kingdom kingdom)
	{
	}


	public void setup(Kingdom kingdom)
	{
		foreach(KingdomCardHolder kch in cardHolders)
		{
			kch.deleteCard();
			kch.storeCardPrefab = storeCardPrefab;
		}
		
		if((kingdom != null))
		{
			hasYoungWitch = kingdom.cards.Contains("youngWitch");
			for(int i = 0; i < kingdom.cards.Count && i < 10; i++)
			{
				drawCard(i, kingdom.cards[i]);
			}

			if(!string.IsNullOrEmpty(kingdom.baneCard))
			{
				drawCard(10, kingdom.baneCard);
			}
		}
		else
		{
			hasYoungWitch = false;
		}
		// Slot 10 is shown only when the kingdom contains youngWitch, so a bane card drawn there
		// stays hidden otherwise.
		cardHolders[10].gameObject.SetActive (hasYoungWitch);

		internalSetup(kingdom);

	}

	protected virtual void internalDrawCard(KingdomCardHolder kch)
	{

	}

	protected virtual float getScale()
	{
		return 0.566f;
	}

	protected virtual bool shouldShowCloseButton()
	{
		return true;
	}

	protected void drawCard(int slot, string cardName)
	{
		KingdomCardHolder kch = cardHolders[slot].drawCard(cardName, getScale(), shouldShowCloseButton());

		internalDrawCard(kch);
	}

	protected void drawCard(KingdomCardHolder holder, string cardName)
	{
		KingdomCardHolder kch = holder.drawCard(cardName, getScale(), shouldShowCloseButton());
		internalDrawCard(kch);
	}
}
