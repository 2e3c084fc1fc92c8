/*
 * Renders card faces offscreen and caches each result as a Texture2D keyed by card id. Awake
 * creates a 212×320 render texture, fits the orthographic camera and the shared pCard to it, and
 * starts a loop that renders the camera every frame. renderCard returns cached textures at once
 * and sends misses to a coroutine. That coroutine handles one request at a time: it configures
 * pCard, waits for frame end, copies the render texture, caches the copy and calls back.
 * cleanCards destroys every cached texture.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class CardBGCamera : MonoBehaviour
{
	public delegate void RenderCardBgCallback(Texture2D aTexture);

	public CardBuilderCard pCard;
	public RenderCardBgCallback cardBGCallback;

	private RenderTexture _renderTexture;
	public Dictionary<string, Texture2D> pCards = new Dictionary<string, Texture2D>();

	static CardBGCamera _instance = null;
	public static CardBGCamera i()
	{
		return _instance;
	}

	private void Awake()
	{
		// Local static reference.
		_instance = this;

		// A check to make sure the camera is setup correctly.
		if (!GetComponent<Camera>().orthographic)
		{
			Debug.LogError("The particle camera must be orthographic in order to work.");
		}

		// Create the RenderTexture with the card's size in pixels.
		_renderTexture = new RenderTexture(renderTextureWidth, renderTextureHeight, 16);
		GetComponent<Camera>().targetTexture = _renderTexture;
		pCard.pWidth = renderTextureWidth;
		pCard.pHeight = renderTextureHeight;
		pCard.transform.localPosition = new Vector3(-renderTextureWidth * 0.5f , renderTextureHeight * 0.5f, 0f);
		// Orthographic size is half the view height, so 160 (160*320/320) makes the 320-pixel
		// texture span 320 world units, one unit per pixel.
		GetComponent<Camera>().orthographicSize = 160 * renderTextureHeight / 320f;
		StartCoroutine(RenderCamera());

		gameObject.SetActive(true);
	}

	public void cleanCards()
	{
		GamePlayHud.i().pCardManager.pObjZones.SetActive(false);
		CardBuilderCardManager.i().cleanCards();

		foreach(var kv in pCards)
		{
			Destroy(kv.Value);
		}
		pCards.Clear();
	}

	public void renderCard(string cardId, RenderCardBgCallback callBG)
	{
		// On a cache hit the callback runs synchronously, before renderCard returns.
		if (pCards.ContainsKey(cardId)) 
		{
			callBG(pCards[cardId]);
		}
		else
		{
			StartCoroutine(renderCardCoroutine(cardId, callBG));
		}
	}

	/// <summary>
	/// Gate that makes renderCardCoroutine calls run one after another. It is cleared only at the
	/// coroutine's end, so if a callback throws, every later render waits forever.
	/// </summary>
	bool pRender = false;
	public IEnumerator renderCardCoroutine(string cardId, RenderCardBgCallback callBG)
	{
		while(pRender)
		{
			yield return new WaitForFixedUpdate();
		}

		pRender = true;

		// Checked again after the wait, because an earlier queued render of the same id may have
		// cached it by now.
		if (pCards.ContainsKey(cardId)) 
		{
			callBG(pCards[cardId]);
		}
		else
		{
			if (cardId == "back.stash")
			{
				pCard.setCard("back.stash");
				pCard.setDisplayMode("BACK");
			}
			else if (cardId == "back")
			{
				pCard.setCard("back");
				pCard.setDisplayMode("BACK");
			}
			else if (cardId.Contains("setCardCostGraphic_"))
			{
				// For "setCardCostGraphic_X_Y", Split gives ["setCardCostGraphic","X","Y"], so X
				// is the illustration and Y the card. An id with fewer than two underscores throws
				// here.
				string illustration = cardId.Split('_')[1];
				string graphic = cardId.Split('_')[2];

				pCard.setCard(graphic);
				pCard.setIllustration(illustration);
				pCard.setDisplayMode("FRONT");
			}
			else
			{
				pCard.setCard(cardId);
				pCard.setDisplayMode("FRONT");
			}

			pCard.hideImages();
			SetLayerRecursively(pCard.gameObject, 13);

			yield return new WaitForEndOfFrame();

			// Reading after frame end means the camera has already drawn the newly configured
			// card. The previously active render texture is restored afterwards.
			var originalActive = RenderTexture.active;

			RenderTexture.active = _renderTexture;
			var output = new Texture2D(renderTextureWidth, renderTextureHeight, TextureFormat.ARGB32, false);
			output.ReadPixels(new Rect(0, 0, renderTextureWidth, renderTextureHeight), 0, 0);
			output.Apply(false);
			RenderTexture.active = originalActive;
			pCards.Add(cardId, output);


			callBG(pCards[cardId]);

			// Re create that texture; the old one is released first.
			Destroy(_renderTexture);
			_renderTexture = new RenderTexture(renderTextureWidth, renderTextureHeight, 16);
			_renderTexture.Create();
			GetComponent<Camera>().targetTexture = _renderTexture;

			yield return new WaitForEndOfFrame();
			// After one more frame, the shared card goes back to a back face, using the stash back
			// for ids ending in "stash".
			pCard.setCard(cardId.EndsWith("stash") ? "back.stash" : "back");
			pCard.setDisplayMode("BACK");
		}

		pRender = false;
	}

	public int renderTextureWidth
	{
		get { return 212; }
	}
	public int renderTextureHeight
	{
		get { return 320; }
	}

	private void SetLayerRecursively(GameObject obj, int newLayer)
	{
		if (null == obj)
		{
			return;
		}
		
		obj.layer = newLayer;
		
		foreach (Transform child in obj.transform)
		{
			if (null == child)
			{
				continue;
			}
			
			SetLayerRecursively(child.gameObject, newLayer);
		}
	}

	IEnumerator RenderCamera()
	{
		// Renders by hand each frame into the camera's current targetTexture, so the replacement
		// texture made in renderCardCoroutine is picked up.
		while (true) {
			RenderTexture currentRT = RenderTexture.active;
			RenderTexture.active = GetComponent<Camera>().targetTexture;
			GetComponent<Camera>().Render();
			RenderTexture.active = currentRT; 
			yield return new WaitForEndOfFrame();
		}
	}
	
	void OnDestroy() {
		_instance = null;
	}
}
