/*
 * Shows a rendered card texture on this object's RawImage. Update checks every frame whether
 * pCardId differs from the last id requested, and if so asks CardBGCamera for that id.
 * setTextureCard then assigns the texture and enables the image, which Awake hides until a texture
 * arrives.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(RawImage))]
public class CardBGLayer : MonoBehaviour {
	[SerializeField]
	private RawImage pCardImage;
	public string pCardId;
	private Image pBgBlack;

	private string currentCardId = string.Empty;

	private void Awake()
	{
		if (pCardImage == null)
		{
			pCardImage = GetComponent<RawImage>();
			pCardImage.enabled = false;
		}

		DomClient.i();
	}

	void Update(){
		renderCardId();
	}

	public void setGrayScale(bool value)
	{
		if (pCardImage != null)
		{
			pCardImage.material = value ? GamePlayHud.i().pGrayScale : null;
		}
	}
	
	public void setCardId(string cardId){
		pCardId = cardId;

		renderCardId();
	}

	public void renderCardId()
	{
		if (currentCardId != pCardId)
		{
			currentCardId = pCardId;
			CardBGCamera.i().renderCard(currentCardId, setTextureCard);
		}
	}
		
	public void setTextureCard(Texture2D textureCard)
	{
		// A destroyed Unity object compares equal to null, so a callback that arrives after this
		// layer is gone does nothing.
		if (this == null)
		{
			return;
		}

		if (pCardImage == null)
		{
			pCardImage = GetComponent<RawImage> ();
		}

		pCardImage.texture = textureCard;
		pCardImage.enabled = true;
	}

	public void setBGBlack(Image bgBlack){
		pBgBlack = bgBlack;
		pBgBlack.enabled = false;
	}
}
