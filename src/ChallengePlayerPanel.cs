/*
 * Shows one challenge participant's name, optional avatar and accept or decline marks; a null user
 * hides the panel. updateAccepted recomputes the marks from challengeUser and can be called again
 * when that user's state changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengePlayerPanel : MonoBehaviour {

	public Text label;
	public Image check;
	public Image cross;
	public Image avatar;
	public ChallengeUser challengeUser;

	public void setup(ChallengeUser cu)
	{
		challengeUser = cu;
		gameObject.SetActive(cu!=null);
		if(cu != null)
		{
			label.text = cu.name;
			avatar.gameObject.SetActive(cu.avatarId != null);
			avatar.sprite = (cu.avatarId != null) ? ResourceHelper.getAvatarHead(cu.avatarId) : null;
			updateAccepted();
		}
	}

	private bool accepted()
	{
		if(challengeUser == null) return false;
		// Declining overrides accepting, so at most one mark shows.
		if(challengeUser.declined) return false;
		return challengeUser.accepted;
	}

	private bool declined()
	{
		if(challengeUser == null) return false;
		return challengeUser.declined;
	}

	public void updateAccepted()
	{
		check.gameObject.SetActive(accepted());
		cross.gameObject.SetActive(declined());
	}
}
