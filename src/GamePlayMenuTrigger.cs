/*
 * Fills one trigger prompt from a JSON node: one or two card images, an optional count badge and
 * one or two buttons. setData reads the node, sets the buttons and chooses the one-card or
 * two-card layout. createCard then clones the card prefab onto a placeholder slot, sizes the clone
 * to that slot and makes the slot's button zoom the card.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class GamePlayMenuTrigger : MonoBehaviour
{
	public Transform pPrefabCard;
	public GameObject pContentCard2;
	public GameObject pContentCard1;
	public GameObject pCount;
	public Text pCountText;
	public GamePlayMenuTriggerButton pButton0;
	public GamePlayMenuTriggerButton pButton1;

	public RectTransform pContent1Card1;
	public RectTransform pContent2Card1;
	public RectTransform pContent2Card2;

	public string pIdCard1;
	public string pIdCard2;
	public bool pHasCard2;
	public int pCountValue;

	// Use this for initialization
	void Start ()
	{
	}

	// Update is called once per frame
	void Update ()
	{
	}
	
	public void setData(JSONNode data)
	{
		pIdCard1 = data["card"].Value;
		pIdCard2 = data["card2"].Value;
		pHasCard2 = (pIdCard2 != "");
		pCountValue = data["count"].AsInt;
		// The badge is shown only for counts above 1.
		if (pCountValue > 1)
		{
			pCount.SetActive(true);
			pCountText.text = "" + pCountValue;
		}
		else
		{
			pCount.SetActive(false);
		}

		List<DataButton> buttons = GamePlayMenuTriggers.getButtons(data["buttons"].AsArray);

		// The first button is always shown, so the buttons array needs at least one entry; the
		// second button is hidden when there is only one.
		pButton0.show(buttons[0].pId, buttons[0].pText);
		if (buttons.Count > 1)
		{
			pButton1.show(buttons[1].pId, buttons[1].pText);
		}
		else
		{
			pButton1.gameObject.SetActive(false);
		}

		if (pHasCard2)
		{
			pContentCard2.SetActive(true);
			pContentCard1.SetActive(false);

			createCard(true);
			createCard(false);
		}
		else
		{
			createCard(true);
			pContentCard2.SetActive(false);
			pContentCard1.SetActive(true);
		}
	}

	private void createCard(bool card1)
	{
		// Defaults to the single slot of the one-card layout; the two-card layout swaps in its own
		// parent and the slot matching card1.
		RectTransform destContent = pContent1Card1;
		Transform parent = pContentCard1.transform;

		if (pHasCard2)
		{
			parent = pContentCard2.transform;
			if (card1)
			{
				destContent = pContent2Card1;
			}
			else
			{
				destContent = pContent2Card2;
			}
		}

		// Only the slot's image is made transparent, so its Button keeps working while only the
		// card is visible.
		destContent.gameObject.GetComponent<Image>().color = new Color(1,1,1,0);	//invisible

		GameObject cardClone = Instantiate(pPrefabCard.gameObject, destContent.position, Quaternion.Euler(0.0f, 0.0f,0.0f));
		CardBuilderCard cardBuilder = cardClone.GetComponentInChildren<CardBuilderCard>();

		DomUtils.AddParentLast(cardBuilder.transform, parent);
		
		// Resets the local transform after reparenting, then copies the slot's size and local
		// position onto the card.
		cardBuilder.transform.localPosition = new Vector3(0, 0, 0);
		cardBuilder.transform.localRotation = Quaternion.Euler(0.0f, 0.0f,0.0f);
		cardBuilder.transform.localScale = new Vector3(1, 1, 1);
		
		RectTransform cardRect = cardBuilder.GetComponent<RectTransform>();
		cardRect.sizeDelta = destContent.sizeDelta;
		cardBuilder.transform.localPosition = destContent.localPosition;

        cardBuilder.pHeight = cardRect.sizeDelta.y;
        cardBuilder.pWidth = cardRect.sizeDelta.x;

		Button cardButton = destContent.gameObject.GetComponent<Button>();

		cardBuilder.pIsHalf = true;

		// Clears old listeners first so repeated setData calls do not stack zoom handlers on the
		// same slot.
		cardButton.onClick.RemoveAllListeners();
		if (card1)
		{
			cardButton.onClick.AddListener(
				() =>
				{
					clickButtonCard1();
				}
				);
			cardBuilder.setCard(pIdCard1);
		}
		else
		{
			cardButton.onClick.AddListener(
				() =>
				{
					clickButtonCard2();
				}
				);
			cardBuilder.setCard(pIdCard2);
		}
        cardBuilder.setDisplayMode("HALFIMAGE");
		
		cardBuilder.gameObject.SetActive(true);

		// Re-adds the slot under the same parent after the card is added, so its clickable button
		// is ordered after the card.
		DomUtils.AddParentLast(destContent, parent);
	}

	private void clickButtonCard1()
	{
		GamePlayHud.i().pZoomCard.setCardId(pIdCard1);
	}

	private void clickButtonCard2()
	{
		GamePlayHud.i().pZoomCard.setCardId(pIdCard2);
	}
}
