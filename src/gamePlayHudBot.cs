using UnityEngine;
using UnityEngine.UI;

public class GamePlayHudBot : MonoBehaviour
{
	/// <summary>
	/// Last avatar state set; Start resets it to empty.
	/// </summary>
	private string pState;

	public GamePlayHudBot()
	{
	}

	//Use this for initialization
	void Start()
	{
		pState = string.Empty;
	}

	// Update is called once per frame
	void Update()
	{
	}

	public void setPlayerAvatarStates (string state)
	{
		// Repeated calls with the same state return early; only a change is stored in pState.
		if (pState == state) {
			return;
		}

		pState = state;
		
	}
}
