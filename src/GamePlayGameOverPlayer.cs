/*
 * Fills one player row on the game-over screen with avatar, name, victory points and a card for
 * each entry in pCardInfos, centred on the card prefab's position. Cards sit 90 apart; with more
 * than six, the row keeps the width six cards would take and squeezes the spacing. Example: 4
 * cards land at -135, -45, 45 and 135; 9 cards span -225 to 225 at 56.25 apart.
 */
using UnityEngine;
using UnityEngine.UI;


public class GamePlayGameOverPlayer : MonoBehaviour
{
	public Text pVP;
	public Text pName;

	public Image pImgAvatar;
    public Image pImgAvatarX;

	public CardVictory pPrefabCard;

    private float pCurrentOffsetX = 90;
    private int maxCard = 6;

	// Use this for initialization
	void Start()
	{
	}

    private float currentOffsetX
    {
        get
        { 
            return pCurrentOffsetX;
        }
    }

	// Update is called once per frame
	void Update()
	{


	}

	/// <summary>
	/// Places the clone offsetX from the prefab and shows per-card VP multiplied by the count.
	/// </summary>
	private CardVictory createCard(DataGameOverCardVictory data, float offsetX)
	{
		Transform transform = Instantiate(pPrefabCard.transform, pPrefabCard.transform.position, Quaternion.Euler(0, 0, 0));
		CardVictory card = transform.GetComponentInChildren<CardVictory>();
		DomUtils.AddParentLast(card.transform, pPrefabCard.transform.parent);
        card.transform.localPosition = pPrefabCard.transform.localPosition + new Vector3(offsetX, 0, 0);
		card.transform.localRotation = Quaternion.Euler(0, 0, 0);
		card.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		card.gameObject.SetActive(true);
		card.name = "card: " + data.pName;

		card.setCard(data.pName, data.pCount, data.pVp * data.pCount);

		return card;
	}

	public void setScore(DataGameOverPlayer player)
	{
		// The avatar comes from the HUD player slot at this player's swapped index.
		GamePlayHud.i().pPlayers[DomClient.i().nodeReceive.getSwapPlayer(player.pId)].setImagePlayer(pImgAvatar);
		this.pName.text = player.pName;
		this.pVP.text = "" + player.pVp;

        int len = player.pCardInfos.Count;

        float spaceX = currentOffsetX;

        float offSetX = spaceX * 0.5f * (len - 1); // apply a offset width according to its index

        if (len > maxCard)
        {
            offSetX = spaceX * 0.5f * (maxCard - 1);
            spaceX = offSetX * 2 / (len - 1);
        }

        for (int i = 0; i < len; i++)
        {
            createCard(player.pCardInfos[i], (spaceX * i) - offSetX);
        }


		pPrefabCard.gameObject.SetActive(false);
    }
}
