/*
 * Shows one player's token marker in the Adventures menu. setPlayersToken records the owner and
 * token type, tints the background with the player's colour and loads the type's sprite. The
 * getters return those values to callers looking tokens up.
 */
using UnityEngine;
using UnityEngine.UI;

public class GamePlayMenuAdventuresToken : MonoBehaviour {

	public	Image	pTokenBg;
	public	Image	pTokenImg;
	private	string	pType;
	private	int		pPlayer;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	public void	setPlayersToken(int player, string type, bool enable) {
		pType = type;
		pPlayer = player;

		GamePlayHudPlayer.setColorImage(pTokenBg, player);

		pTokenImg.sprite = GamePlayHud.i().pGamePlayAssets.getSprite("ui_gameplay/token_" + type);

		// Only the background object is toggled, so the owner and type stay stored while hidden.
		pTokenBg.gameObject.SetActive(enable);
	}
	public string getTypeToken() {
		return pType;
	}
	public int	getPlayer() {
		return pPlayer;
	}
}
