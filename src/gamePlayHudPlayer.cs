/*
 * Drives one player's HUD panel: seat-coloured border, avatar head sprite, turn-state highlight,
 * optional counters and adventure tokens. The journey token's face is stored only as its
 * background colour: setPlayersJourneyToken paints it grey 0.5 when face down or copies the border
 * colour when face up, and getTokens reads that colour back. setTokens and setPlayersPenaltyToken
 * route token names to one of four penalty token widgets. Counter calls are forwarded to pCounters
 * only when one is assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class GamePlayHudPlayer : MonoBehaviour
{
	public Image pColorBorder;
	
	public GamePlayMenuAdventuresToken pAdventuresTokenSwampHagPenalty;
	public GamePlayMenuAdventuresToken pAdventuresTokenHauntedWoodsPenalty;
	public GamePlayMenuAdventuresToken pAdventuresTokenCard;
	public GamePlayMenuAdventuresToken pAdventuresTokenCoin;
	public Tooltip pJourneyTooltip;
	public Image pJourneyTokenBg;
	public Image pJourneyTokenImg;

	public GameObject pBgReveal;

	public Image pBgAvatar;
	public Image pImgAvatar;

	public GamePlayHudPlayerCounters pCounters;

	/// <summary>
	/// Starts empty so the first real state always changes the avatar background.
	/// </summary>
	private string pState = string.Empty;
	public string pName = "playerName";
	public string pAvatarId = "721dd33da8d02a7303f0e8ab756a3ad5eee66cbc";

	public GamePlayHudPlayer()
    {
	}
	
	
	//Use this for initialization
	private void Start()
	{
	}
	

	//Update is called once per frame
	private void Update()
	{

	}
	
	
	//token
	public Dictionary<string,bool> getTokens () 
	{
		Dictionary<string,bool> list = new Dictionary<string,bool>();
		
		// The journey token reads as face down only when its background is exactly the 0.5 grey
		// set for face down.
		list.Add("journey", (pJourneyTokenBg.color.r == 0.5f && pJourneyTokenBg.color.g == 0.5f && pJourneyTokenBg.color.b == 0.5f ) ? false : true);
		list.Add("swampHagPenalty", pAdventuresTokenSwampHagPenalty.pTokenBg.IsActive());
		list.Add("hauntedWoodsPenalty", pAdventuresTokenHauntedWoodsPenalty.pTokenBg.IsActive());
		list.Add("-1card", pAdventuresTokenCard.pTokenBg.IsActive());
		list.Add("-1coin", pAdventuresTokenCoin.pTokenBg.IsActive());

		return list;
	}

	public void setTokens (int player, Dictionary<string,bool> tokens)
	{
		// Border colour is set first because a face-up journey token copies it.
		setColorImage(pColorBorder,player);
		
		// Any key other than the four penalty names is treated as the journey token, so the
		// "journey" entry from getTokens round-trips.
		foreach (KeyValuePair<string, bool> d in tokens) {
			string key = d.Key;
			if (key == "-1card") {
				pAdventuresTokenCard.setPlayersToken(player,key, d.Value );
			}
			else if (key == "swampHagPenalty") {
				pAdventuresTokenSwampHagPenalty.setPlayersToken(player,key, d.Value );
			}
			else if (key == "hauntedWoodsPenalty") {
				pAdventuresTokenHauntedWoodsPenalty.setPlayersToken(player,key, d.Value );
			}
			else if (key == "-1coin") {
				pAdventuresTokenCoin.setPlayersToken(player,key, d.Value );
			}
			else {
				setPlayersJourneyToken(player,d.Value);
			}
		}
	}
	
	public void viewReveal(bool value)
	{
		// A panel without its own reveal background falls back to the global reveal view.
		if (pBgReveal != null) {
			pBgReveal.SetActive(value);
		}
		else {
			GamePlayHud.i().setViewGlobalReveal(value);
		}
	}
	
	public void setAvatarId(int player, string avatarId, bool setColor = true)
	{
		if (setColor) {
			setColorImage(pColorBorder, player);
		}
		
		pAvatarId = avatarId;
		
		setImagePlayer(pImgAvatar);
	}
	
	public void setImagePlayer(Image player)
	{
		// The sprite is replaced only when the helper returns one; otherwise the previous image
		// stays.
		Sprite imgPlayer = ResourceHelper.getAvatarHead(pAvatarId);
		if (imgPlayer != null) {
			player.sprite = imgPlayer;
		}
	}
	
	public void setCounterValue(string id, int value)
	{
		if (pCounters != null) {
			pCounters.setCounterValue(id,value);
		}
	}
	
	public void setPlayersPenaltyToken(int player, string type, bool enable)
	{
		// The index is first remapped through getPossesionPlayer, then passed to the token.
		player = DomClient.i().nodeReceive.getPossesionPlayer(player);
		if (type == "-1card") {
			pAdventuresTokenCard.setPlayersToken(player, type, enable);
		}
		else if (type == "swampHagPenalty") {
			pAdventuresTokenSwampHagPenalty.setPlayersToken(player,type, enable );
		}
		else if (type == "hauntedWoodsPenalty") {
			pAdventuresTokenHauntedWoodsPenalty.setPlayersToken(player, type, enable );
		}
		else {
			pAdventuresTokenCoin.setPlayersToken(player,type, enable );
		}
	}
	
	public void setPlayersJourneyToken(int player, bool value = true)
	{
		if (value) {
			// Face up takes the current border colour, so the border should already be coloured
			// for this player.
			pJourneyTokenBg.color = pColorBorder.color;

			pJourneyTokenImg.sprite = GamePlayHud.i().pGamePlayAssets.getSprite("ui_gameplay/journeyToken_on");

			pJourneyTooltip.setMessage("Journey token face up");
			pJourneyTooltip.offsetY = -20;
		}
		else {
			pJourneyTokenBg.color = new Color(0.5f,0.5f,0.5f);

			pJourneyTokenImg.sprite = GamePlayHud.i().pGamePlayAssets.getSprite("ui_gameplay/journeyToken_off");

			pJourneyTooltip.setMessage("Journey token face down");
			pJourneyTooltip.offsetY = -20;
		}
		pJourneyTokenBg.gameObject.SetActive(true);
		pJourneyTokenImg.gameObject.SetActive(true);
	}

	public void setCounters(List<string> counters)
	{
		if (pCounters != null) {
			pCounters.setCounters(counters);
		}
	}
	
	public bool isTurn ()
	{
		return pState == "turn";
	}
	
	public void setPlayerAvatarStates(string state)
	{
		// Repeating the current state does nothing; states other than the three listed are stored
		// but keep the old colour.
		if (pState != state) {
			pState = state;
			
			if (pState == "turn"){
				pBgAvatar.color = Color.yellow;
			}
			else if (state == "normal"){
				pBgAvatar.color = Color.grey;

			}
			else if (state == "possesion"){
				pBgAvatar.color = Color.magenta;
			}
		}
	}

	/// <summary>
	/// Seats 0 to 5 each get a fixed colour; any other index leaves the image colour unchanged.
	/// </summary>
	public static void setColorImage(Image img, int playerIndex) 
    {
		switch (playerIndex)
		{
			case 0:
				img.color = Color.red;
				break;
			case 1:
				img.color = DomUtils.hexToColor( "#00ffff" );
				break;
			case 2:
				img.color = DomUtils.hexToColor( "#ff00ff" );
				break;
			case 3:
				img.color = DomUtils.hexToColor( "#ffa500" );
				break;
			case 4:
				img.color = DomUtils.hexToColor( "#008080" );
				break;
			case 5:
				img.color = DomUtils.hexToColor( "#a52a2a" );
				break;
		}
	}

}
