/*
 * Maps resource-style path strings to sprites assigned in the inspector and serves them by path.
 * Start fills pImgs. getSprite returns a registered sprite, or else loads one from Resources at
 * the same path, so every call made before Start falls back to Resources. CardBuildCardZoom
 * fetches its plus sprites through the supply keys registered here.
 */
using UnityEngine;
using System.Collections.Generic;

public class GamePlayAssets : MonoBehaviour {
	
	/// <summary>
	/// Assigned in the inspector; each one is registered under a path in Start.
	/// </summary>
	public Sprite token_swampHagPenalty,token_hauntedWoodsPenalty,token_plus1action,token_plus1buy,
		token_plus1card,token_plus1coin,token_minus1card,token_minus1coin,token_minus2cost,token_trashing;
	public Sprite journeyToken_off,journeyToken_on;
	
	public Sprite log_victory_point,log_coin_token;
	public Sprite ui_large_card_stack_2, ui_large_card_stack_4, ui_large_card_stack_6, ui_large_card_stack_8;
	public Sprite ui_pirate_counter_background,ui_coin_token_counter_background,ui_victory_point_counter_background,ui_trade_route_token_counter_background;
	public Sprite ui_button_preview_plus,ui_small_kingdom_card_buy,ui_button_preview_plus_orange,ui_small_kingdom_card_buy_orange;
	public Sprite supply_counter_background_state2,supply_counter_background;
	/// <summary>
	/// Keys are paths, not field names: the plus tokens use "+1" in their keys, and the minus
	/// tokens use "-1" or "-2".
	/// </summary>
	public Dictionary<string,Sprite> pImgs = new Dictionary<string, Sprite>();

	// Use this for initialization
	void Start () {
		// Dictionary.Add throws on a key that is already present, so this registration must run
		// only once per component.
		pImgs.Add ("ui_gameplay/token_swampHagPenalty", token_swampHagPenalty);
		pImgs.Add ("ui_gameplay/token_hauntedWoodsPenalty", token_hauntedWoodsPenalty);
		pImgs.Add ("ui_gameplay/token_+1action", token_plus1action);
		pImgs.Add ("ui_gameplay/token_+1buy", token_plus1buy);
		pImgs.Add ("ui_gameplay/token_+1card", token_plus1card);
		pImgs.Add ("ui_gameplay/token_+1coin", token_plus1coin);
		pImgs.Add ("ui_gameplay/token_-1card", token_minus1card);
		pImgs.Add ("ui_gameplay/token_-1coin", token_minus1coin);
		pImgs.Add ("ui_gameplay/token_-2cost", token_minus2cost);
		pImgs.Add ("ui_gameplay/token_trashing", token_trashing);
		
		pImgs.Add ("ui_gameplay/journeyToken_off", journeyToken_off);
		pImgs.Add ("ui_gameplay/journeyToken_on", journeyToken_on);
		 
		pImgs.Add ("ui_gameplay/log/log_victory_point", log_victory_point);
		pImgs.Add ("ui_gameplay/log/log_coin_token", log_coin_token);
		
		pImgs.Add ("ui_gameplay/ui_large_card_stack_2", ui_large_card_stack_2);
		pImgs.Add ("ui_gameplay/ui_large_card_stack_4", ui_large_card_stack_4);
		pImgs.Add ("ui_gameplay/ui_large_card_stack_6", ui_large_card_stack_6);
		pImgs.Add ("ui_gameplay/ui_large_card_stack_8", ui_large_card_stack_8);
		
		pImgs.Add ("ui_gameplay/backgroundZones/ui_pirate_counter_background", ui_pirate_counter_background);
		pImgs.Add ("ui_gameplay/backgroundZones/ui_coin_token_counter_background", ui_coin_token_counter_background);
		pImgs.Add ("ui_gameplay/backgroundZones/ui_victory_point_counter_background", ui_victory_point_counter_background);
		pImgs.Add ("ui_gameplay/backgroundZones/ui_trade_route_token_counter_background", ui_trade_route_token_counter_background);
		// Uses the same path that CardBuildCardZoom.setPlusBlue asks for; the orange key below
		// matches setPlusOrange.
		pImgs.Add ("supply/ui_button_preview_plus", ui_button_preview_plus);
		pImgs.Add ("supply/ui_small_kingdom_card_buy", ui_small_kingdom_card_buy);
		pImgs.Add ("supply/ui_button_preview_plus_orange", ui_button_preview_plus_orange);
		pImgs.Add ("supply/ui_small_kingdom_card_buy_orange", ui_small_kingdom_card_buy_orange);
		pImgs.Add ("supply/supply_counter_background_state2", supply_counter_background_state2);
		pImgs.Add ("supply/supply_counter_background", supply_counter_background);
	}
	/// <summary>
	/// A registered key returns its field even when that field is unassigned (null), with no
	/// Resources fallback. An unknown path gives null from Resources.Load when no sprite exists
	/// there.
	/// </summary>
	public Sprite getSprite(string path){
		
		if (pImgs.ContainsKey (path)) {
			return pImgs [path];
		} else {
			return Resources.Load<Sprite>(path);
		}
	}
}
