/*
 * Compact card grid for the challenge dialogue: cards are drawn small with no close button and can
 * be enlarged. On its first call, show saves the original cell size, grid size and position, then
 * switches to a two-column layout at full scale. hide restores those saved values and the small
 * scale. Clicking a card zooms it only while the grid is enlarged.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengeCardsGrid : CardsGrid {

	public RectTransform gridTransform;

	[SerializeField]
	private GridLayoutGroup grid;

	[SerializeField]
	private RectTransform enlargedGridRect;

	[SerializeField]
	private Button showCardsButton;

	[SerializeField]
	private Button hideCardsButton;

	[SerializeField]
	private StoreTopZoomCard zoom;

	[SerializeField]
	private Image baneImage;

	//values used in scaled down mode
	private Vector2 startingCellSize;
	private Vector2 startingGridSize;
	private Vector3 startingGridPosition;

	/// <summary>
	/// Makes sure the small-mode values are captured once, before the first enlargement overwrites
	/// them.
	/// </summary>
	private bool initialized = false;
	private bool enlarged = false;

	protected override void internalSetup(Kingdom kingdom)
	{
		showCardsButton.gameObject.SetActive(kingdom != null);
		hideCardsButton.gameObject.SetActive(false);
		this.gameObject.SetActive(kingdom != null);

		baneImage.gameObject.transform.localScale = new Vector3(getScale(), getScale(), 1f);
	}

	protected override float getScale()
	{
		return 0.314f;
	}

	protected override bool shouldShowCloseButton() {
		return false;
	}

	protected override void internalDrawCard(KingdomCardHolder kch)
	{
		kch.clickSelectedCardDelegate = zoomCard;
		RectTransform t = kch.cardGO.GetComponent<RectTransform> ();
		t.position = new Vector3 (t.position.x, t.position.y, 100f);
	}

	private void setScaleToAll(float newScale)
	{
		foreach(KingdomCardHolder kch in cardHolders)
		{
			kch.changeScale(newScale);
		}
		// The bane image is not one of the holders, so it is scaled separately to match them.
		baneImage.gameObject.transform.localScale = new Vector3(newScale, newScale, 1f);
	}

	public void zoomCard(StoreCard card)
	{
		if(enlarged) zoom.setCard(card.pName);
	}

	public void show()
	{
		if(!initialized)
		{
			startingCellSize = grid.cellSize;
			startingGridSize = gridTransform.sizeDelta;
			startingGridPosition = gridTransform.position;
			initialized = true;
		}

		enlarged = true;
		grid.cellSize = new Vector2(159, 138);
		grid.constraintCount = 2;
		gridTransform.sizeDelta = enlargedGridRect.sizeDelta;
		gridTransform.position = enlargedGridRect.position;
		setScaleToAll(1f);
		hideCardsButton.gameObject.SetActive(true);
		showCardsButton.gameObject.SetActive(false);
	}

	public void hide()
	{
		enlarged = false;
		grid.cellSize = startingCellSize;
		// Relies on show having run at least once, since only show records the starting values.
		grid.constraintCount = 1;
		gridTransform.sizeDelta = startingGridSize;
		gridTransform.position = startingGridPosition;
		setScaleToAll(getScale());
		hideCardsButton.gameObject.SetActive(false);
		showCardsButton.gameObject.SetActive(true);
	}
}
