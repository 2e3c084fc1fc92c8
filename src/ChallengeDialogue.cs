/*
 * Shows one challenge invitation. setup fills up to six player panels, the options panel and the
 * card grid from a Challenge, and picks the pending, accepted or cancelled buttons. It also
 * shrinks the panel height for missing players and for a challenge with no cards. Updates arrive
 * through challengeAccepted and challengeCancelled, which find a panel by user name, and the
 * button handlers forward to ChallengeManager. closeDialogue clears the challenge and every
 * panel's user, so name lookups find nothing until the next setup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using SimpleJSON;

public class ChallengeDialogue : MonoBehaviour
{

	[SerializeField]
	private ChallengeCardsGrid cardsGrid;

	[SerializeField]
	private ChallengePlayerPanel player1;

	[SerializeField]
	private ChallengePlayerPanel player2;

	[SerializeField]
	private ChallengePlayerPanel player3;

	[SerializeField]
	private ChallengePlayerPanel player4;

	[SerializeField]
	private ChallengePlayerPanel player5;

	[SerializeField]
	private ChallengePlayerPanel player6;

	public ChallengePlayerPanel currentUserPanel;

	[SerializeField]
	private ChallengeOptionsPanel optionsPanel;

	[SerializeField]
	private Text descriptionText;

	[SerializeField]
	private Text cancelReasonText;

    [SerializeField]
    private Button previousChallengeButton;

    [SerializeField]
    private CanvasGroup previousButtonCanvasGroup;

    [SerializeField]
    private Button nextChallengeButton;

    [SerializeField]
    private CanvasGroup nextButtonCanvasGroup;

    [SerializeField]
	private RectTransform rectTransform;

	[SerializeField]
	private GameObject pendingButtons;

	[SerializeField]
	private GameObject acceptedButtons;

	[SerializeField]
	private GameObject cancelledButtons;

	public Challenge challenge;

	/// <summary>
	/// A negative value means the height has not been measured yet. The first setup stores the
	/// prefab's height, so later resizes start from it and not from an already shrunk size.
	/// </summary>
	private float initialHeight = -1f;

	/// <summary>
	/// Loads the dialogue prefab and parents it to the canvas without keeping its world position,
	/// placing it 38 units below the parent's origin.
	/// </summary>
	public static ChallengeDialogue create(Canvas canvas)
	{
		var go = (GameObject)GameObject.Instantiate(Resources.Load("Prefab/ChallengeDialog/challengePanel", typeof(GameObject)));
		go.transform.SetParent(canvas.transform, false);
		RectTransform t = go.GetComponent<RectTransform> ();
		t.localPosition = new Vector3 (0, -38, 0);
        return go.GetComponent<ChallengeDialogue>();
	}

	/// <summary>
	/// Maps a slot index from 0 to 5 onto the six serialized panels; any other index gives null.
	/// </summary>
	private ChallengePlayerPanel getPanel(int i)
	{
		switch (i) {
		case 0:
			return player1;
		case 1:
			return player2;
		case 2:
			return player3;
		case 3:
			return player4;
		case 4:
			return player5;
		case 5:
			return player6;
		default:
			return null;
		}
	}

	public ChallengePlayerPanel getPanel(string username)
	{
		// Panels with no user are skipped, so empty slots never match.
		for (int i = 0; i < 6; i++) {
			ChallengePlayerPanel panel = getPanel(i);
			if (panel.challengeUser != null && panel.challengeUser.name == username) {
				return panel;
			}
		}
		return null;
	}

	public void setup(Challenge ch)
	{
		challenge = ch;
		if(initialHeight < 0f)
		{
			initialHeight = rectTransform.sizeDelta.y;
		}
		for(int i = 0; i < 6; i++)
		{
			ChallengeUser cu = ch.getUser(i);
			ChallengePlayerPanel panel = getPanel(i);
			panel.setup(cu);

			// The panel whose user name equals the logged-in player's name becomes
			// currentUserPanel, which acceptChallenge updates.
			if(cu != null && cu.name == DomUser.i().playerName)
			{
				currentUserPanel = panel;
			}
		}

		int userCount = ch.users.Count;
		int missingUsers = 6 - userCount;

		optionsPanel.setup(ch);
		descriptionText.text = ch.description;
		cancelReasonText.text = string.Empty;

        // Cancellation takes precedence, so a cancelled challenge shows the cancelled buttons even
        // if the current user had accepted.
        if (ch.cancelled)
        {
            setupCancelled();
        }
        else if (ch.currentUser.accepted)
        {
            setupAccepted();
        }
        else
        {
            setupPending();
        }

		cardsGrid.setup(ch.kingdom);
		bool hasCards = ch.kingdom != null;
		cardsGrid.gameObject.SetActive(hasCards);
		
		// Each missing player removes 40 units of height, and a challenge without a kingdom also
		// removes the grid's height. For example, with 4 users, a kingdom and an initial height of
		// 600, the panel becomes 600 - 2*40 = 520.
		int deltaPlayer = missingUsers*40;
		int deltaCards = hasCards ? 0 : (int)cardsGrid.gridTransform.sizeDelta.y;
		int deltaY = (int)initialHeight - deltaPlayer - deltaCards;
		rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, deltaY);

		gameObject.SetActive(true);
	}

    public void setupNavigationButtons(bool previousEnabled, bool nextEnabled)
    {
        // Both arrows appear when either direction is available; a disabled arrow stays visible at
        // half opacity with its Button component turned off.
        bool somethingEnabled = previousEnabled || nextEnabled;
        previousChallengeButton.gameObject.SetActive(somethingEnabled);
        previousChallengeButton.enabled = previousEnabled;
        previousButtonCanvasGroup.alpha = previousEnabled ? 1f : 0.5f;
        nextChallengeButton.gameObject.SetActive(somethingEnabled);
        nextChallengeButton.enabled = nextEnabled;
        nextButtonCanvasGroup.alpha = nextEnabled ? 1f : 0.5f;
    }

    public bool previousButtonEnabled()
    {
        return previousChallengeButton.enabled;
    }

    public bool nextButtonEnabled()
    {
        return nextChallengeButton.enabled;
    }

    private void setupPending()
	{
		pendingButtons.SetActive(true);
		acceptedButtons.SetActive(false);
		cancelledButtons.SetActive(false);
		optionsPanel.gameObject.SetActive(true);
		UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(pendingButtons);
	}
	
	private void setupAccepted()
	{
		pendingButtons.SetActive(false);
		acceptedButtons.SetActive(true);
		cancelledButtons.SetActive(false);
		optionsPanel.gameObject.SetActive(true);
		descriptionText.text = "Waiting for other players...";
	}

	private void setupCancelled()
	{
		pendingButtons.SetActive(false);
		acceptedButtons.SetActive(false);
		cancelledButtons.SetActive(true);
		optionsPanel.gameObject.SetActive(false);
		descriptionText.text = "Challenge cancelled";
	}

	public void challengeAccepted(string name)
	{
		ChallengePlayerPanel panel = getPanel(name);
		if(panel != null)
		{
			panel.updateAccepted();
		}
	}

	public void challengeCancelled(string name, string reason)
	{
		// Refreshes the named user's marks, then switches the whole dialogue to cancelled.
		// setupCancelled overwrites the description, so the reason goes into its own text field.
		ChallengePlayerPanel panel = getPanel(name);
		if(panel != null)
		{
			panel.updateAccepted();
		}
		setupCancelled();
		cancelReasonText.text = reason;
	}

	public void acceptChallenge()
	{
		// Updates the local view right after sending the acceptance.
		ChallengeManager.acceptChallenge(challenge);
		setupAccepted();
		currentUserPanel.updateAccepted();
	}

	public void declineChallenge()
	{
		ChallengeManager.declineChallenge(this, challenge, string.Empty);
	}

    public void previousChallenge()
    {
        ChallengeManager.showPreviousChallenge(this);
    }

    public void nextChallenge()
    {
        ChallengeManager.showNextChallenge(this);
    }

    public void closeDialogue()
	{
		challenge = null;
		currentUserPanel = null;
		for(int i = 0; i < 6; i++)
		{
			ChallengePlayerPanel panel = getPanel(i);
			panel.challengeUser = null;
		}

		gameObject.SetActive(false);
	}
}
