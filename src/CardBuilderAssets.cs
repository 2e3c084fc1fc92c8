/*
 * Maps card-builder image paths to sprites assigned in the Inspector, and falls back to Resources
 * for any other path. Start fills pImgs with one entry per path, and several paths share a sprite.
 * The four darkAges sets share one icon, attack frames reuse the plain action frames, and the
 * pageUpgrades and peasantUpgrades halves reuse the prizes sprite. getSprite makes a path start
 * with "cardbuilder", returns the mapped sprite if the key exists, and otherwise loads from
 * Resources. A lookup made before Start runs finds the dictionary empty and goes to Resources.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CardBuilderAssets : MonoBehaviour
{
	/// <summary>
	/// Each sprite field is set in the Inspector. An unassigned field stays null and is still added
	/// to pImgs under its paths.
	/// </summary>
	public Sprite back_main_full;
	public Sprite back_main_half;
	public Sprite back_opt1_full;
	public Sprite default_images_achievement;
	public Sprite default_images_bane_full;
	public Sprite default_images_bane_half;
	public Sprite default_images_coin;
	public Sprite default_images_coin_large;
	public Sprite default_images_hor_line;
	public Sprite default_images_potion;
	public Sprite default_images_premium_full;
	public Sprite default_images_premium_half;
	public Sprite default_images_victory_point;
	public Sprite default_images_victory_point_large;
	public Sprite icon_promo_BlackMarket;
	public Sprite icon_promo_Envoy;
	public Sprite icon_promo_Governor;
	public Sprite icon_promo_Prince;
	public Sprite icon_promo_Stash;
	public Sprite icon_promo_WalledVillage;
	public Sprite icon_promo_Summon;
	public Sprite icon_adventures;
	public Sprite icon_alchemy;
	public Sprite icon_baseSet;
	public Sprite icon_cornucopia;
	public Sprite icon_darkAges;
	public Sprite icon_guilds;
	public Sprite icon_hinterlands;
	public Sprite icon_intrigue;
	public Sprite icon_prosperity;
	public Sprite icon_samplerSet;
	public Sprite icon_seaside;
	public Sprite frame_aceOfSpades;
	public Sprite frame_action_duration_full;
	public Sprite frame_action_duration_half;
	public Sprite frame_action_full;
	public Sprite frame_action_half;
	public Sprite frame_action_potion_full;
	public Sprite frame_action_potion_half;
	public Sprite frame_action_potioncoin_full;
	public Sprite frame_action_potioncoin_half;
	public Sprite frame_action_reaction_full;
	public Sprite frame_action_reaction_half;
	public Sprite frame_action_ruins_full;
	public Sprite frame_action_ruins_half;
	public Sprite frame_action_shelter_full;
	public Sprite frame_action_shelter_half;
	public Sprite frame_action_victory_full;
	public Sprite frame_action_victory_half;
	public Sprite frame_curse_full;
	public Sprite frame_curse_half;
	public Sprite frame_reaction_shelter_full;
	public Sprite frame_reaction_shelter_half;
	public Sprite frame_treasure_full;
	public Sprite frame_treasure_half;
	public Sprite frame_treasure_philosopher_full;
	public Sprite frame_treasure_philosopher_half;
	public Sprite frame_treasure_potion_full;
	public Sprite frame_treasure_potion_half;
	public Sprite frame_treasure_reaction_full;
	public Sprite frame_treasure_reaction_half;
	public Sprite frame_treasure_victory_full;
	public Sprite frame_treasure_victory_half;
	public Sprite frame_treasureillustrated_full;
	public Sprite frame_treasureillustrated_half;
	public Sprite frame_victory_full;
	public Sprite frame_victory_half;
	public Sprite frame_victory_potion_full;
	public Sprite frame_victory_potion_half;
	public Sprite frame_victory_reaction_full;
	public Sprite frame_victory_reaction_half;
	public Sprite frame_victory_shelter_full;
	public Sprite frame_victory_shelter_half;
	public Sprite frame_victoryillustrated_full;
	public Sprite frame_victoryillustrated_half;
	public Sprite frame_action_reserve_full;
	public Sprite frame_action_reserve_half;
	public Sprite frame_treasure_reserve_full;
	public Sprite frame_treasure_reserve_half;
	public Sprite frame_action_reserve_victory_full;
	public Sprite frame_action_reserve_victory_half;
	public Sprite frame_action_duration_reaction_full;
	public Sprite frame_action_duration_reaction_half;
	/// <summary>
	/// Only a full traveller frame exists. The half traveller paths map to frame_action_half
	/// instead.
	/// </summary>
	public Sprite frame_action_traveller_full;
	
	public Sprite frame_event_full;
	public Sprite frame_event_half;
	public Sprite frame_prizes_half;

	/// <summary>
	/// Keyed by the full path including the "cardbuilder" prefix, with keys compared
	/// case-sensitively. Filled once in Start.
	/// </summary>
	public Dictionary<string, Sprite> pImgs = new Dictionary<string, Sprite>();

	/// <summary>
	/// Dictionary.Add throws ArgumentException for a key already present. Running Start twice on
	/// one instance, or listing a path twice, stops the fill at that entry and leaves later paths
	/// unmapped.
	/// </summary>
	void Start()
	{
		pImgs.Add("cardbuilder/back/main-full", back_main_full);
		pImgs.Add("cardbuilder/back/main-half", back_main_half);
		pImgs.Add("cardbuilder/back/opt1-full", back_opt1_full);
		// The opt1 half back has no field of its own and reuses back_main_half.
		pImgs.Add("cardbuilder/back/opt1-half", back_main_half);
		// Bane and premium get both full and half keys. The other default images each have a
		// single key with no size suffix.
		pImgs.Add("cardbuilder/default/images/achievement", default_images_achievement);
		pImgs.Add("cardbuilder/default/images/bane-full", default_images_bane_full);
		pImgs.Add("cardbuilder/default/images/bane-half", default_images_bane_half);
		pImgs.Add("cardbuilder/default/images/coin", default_images_coin);
		pImgs.Add("cardbuilder/default/images/coin-large", default_images_coin_large);
		pImgs.Add("cardbuilder/default/images/hor-line", default_images_hor_line);
		pImgs.Add("cardbuilder/default/images/potion", default_images_potion);
		pImgs.Add("cardbuilder/default/images/premium-full", default_images_premium_full);
		pImgs.Add("cardbuilder/default/images/premium-half", default_images_premium_half);
		pImgs.Add("cardbuilder/default/images/victory-point", default_images_victory_point);
		pImgs.Add("cardbuilder/default/images/victory-point-large", default_images_victory_point_large);
		// Keys are case-sensitive, so a lookup must match "promo-BlackMarket" exactly, including
		// capitals.
		pImgs.Add("cardbuilder/icon/promo-BlackMarket", icon_promo_BlackMarket);
		pImgs.Add("cardbuilder/icon/promo-Envoy", icon_promo_Envoy);
		pImgs.Add("cardbuilder/icon/promo-Governor", icon_promo_Governor);
		pImgs.Add("cardbuilder/icon/promo-Prince", icon_promo_Prince);
		pImgs.Add("cardbuilder/icon/promo-Stash", icon_promo_Stash);
		pImgs.Add("cardbuilder/icon/promo-WalledVillage", icon_promo_WalledVillage);
		pImgs.Add("cardbuilder/icon/promo-Summon", icon_promo_Summon);
		pImgs.Add("cardbuilder/icon/adventures", icon_adventures);
		pImgs.Add("cardbuilder/icon/alchemy", icon_alchemy);
		pImgs.Add("cardbuilder/icon/baseSet", icon_baseSet);
		pImgs.Add("cardbuilder/icon/cornucopia", icon_cornucopia);
		// All four darkAges-* keys map to the single icon_darkAges sprite. There is no plain
		// "cardbuilder/icon/darkAges" key, so that path falls through to Resources.Load.
		pImgs.Add("cardbuilder/icon/darkAges-KnightsAndKnaves", icon_darkAges);
		pImgs.Add("cardbuilder/icon/darkAges-ParadeOfMisfits", icon_darkAges);
		pImgs.Add("cardbuilder/icon/darkAges-SheltersAndRuins", icon_darkAges);
		pImgs.Add("cardbuilder/icon/darkAges-VandalsAndVermin", icon_darkAges);
		pImgs.Add("cardbuilder/icon/guilds", icon_guilds);
		pImgs.Add("cardbuilder/icon/hinterlands", icon_hinterlands);
		// Hinterlands is the one expansion reachable both with and without a suffix, and all three
		// keys give icon_hinterlands.
		pImgs.Add("cardbuilder/icon/hinterlands-FarawayLands", icon_hinterlands);
		pImgs.Add("cardbuilder/icon/hinterlands-ForeignCoins", icon_hinterlands);
		// Intrigue, prosperity and seaside have only suffixed keys, so their plain icon paths fall
		// through to Resources.Load.
		pImgs.Add("cardbuilder/icon/intrigue-PeasantsAndAristocrats", icon_intrigue);
		pImgs.Add("cardbuilder/icon/intrigue-Underlings", icon_intrigue);
		pImgs.Add("cardbuilder/icon/prosperity-BiggerAndBetter", icon_prosperity);
		pImgs.Add("cardbuilder/icon/prosperity-TreasureTrove", icon_prosperity);
		pImgs.Add("cardbuilder/icon/samplerSet", icon_samplerSet);
		pImgs.Add("cardbuilder/icon/seaside-PortsAndBeaches", icon_seaside);
		pImgs.Add("cardbuilder/icon/seaside-ShipsAndSailors", icon_seaside);
		// aceOfSpades is the only frame key without a card type or a size suffix.
		pImgs.Add("cardbuilder/frame/aceOfSpades", frame_aceOfSpades);
		// Attack action frames, including the looter ones, get the plain frame_action_full/half
		// sprites.
		pImgs.Add("cardbuilder/frame/action-attack-full", frame_action_full);
		pImgs.Add("cardbuilder/frame/action-attack-half", frame_action_half);
		pImgs.Add("cardbuilder/frame/action-attack-looter-full", frame_action_full);
		pImgs.Add("cardbuilder/frame/action-attack-looter-half", frame_action_half);
		pImgs.Add("cardbuilder/frame/action-duration-full", frame_action_duration_full);
		pImgs.Add("cardbuilder/frame/action-duration-half", frame_action_duration_half);
		pImgs.Add("cardbuilder/frame/action-full", frame_action_full);
		pImgs.Add("cardbuilder/frame/action-half", frame_action_half);
		pImgs.Add("cardbuilder/frame/action-potion-full", frame_action_potion_full);
		pImgs.Add("cardbuilder/frame/action-potion-half", frame_action_potion_half);
		pImgs.Add("cardbuilder/frame/action-potioncoin-full", frame_action_potioncoin_full);
		pImgs.Add("cardbuilder/frame/action-potioncoin-half", frame_action_potioncoin_half);
		pImgs.Add("cardbuilder/frame/action-reaction-full", frame_action_reaction_full);
		pImgs.Add("cardbuilder/frame/action-reaction-half", frame_action_reaction_half);
		pImgs.Add("cardbuilder/frame/action-ruins-full", frame_action_ruins_full);
		pImgs.Add("cardbuilder/frame/action-ruins-half", frame_action_ruins_half);
		pImgs.Add("cardbuilder/frame/action-shelter-full", frame_action_shelter_full);
		pImgs.Add("cardbuilder/frame/action-shelter-half", frame_action_shelter_half);
		pImgs.Add("cardbuilder/frame/action-victory-full", frame_action_victory_full);
		pImgs.Add("cardbuilder/frame/action-victory-half", frame_action_victory_half);
		pImgs.Add("cardbuilder/frame/curse-full", frame_curse_full);
		pImgs.Add("cardbuilder/frame/curse-half", frame_curse_half);
		pImgs.Add("cardbuilder/frame/reaction-shelter-full", frame_reaction_shelter_full);
		pImgs.Add("cardbuilder/frame/reaction-shelter-half", frame_reaction_shelter_half);
		pImgs.Add("cardbuilder/frame/treasure-full", frame_treasure_full);
		pImgs.Add("cardbuilder/frame/treasure-half", frame_treasure_half);
		pImgs.Add("cardbuilder/frame/treasure-philosopher-full", frame_treasure_philosopher_full);
		pImgs.Add("cardbuilder/frame/treasure-philosopher-half", frame_treasure_philosopher_half);
		pImgs.Add("cardbuilder/frame/treasure-potion-full", frame_treasure_potion_full);
		pImgs.Add("cardbuilder/frame/treasure-potion-half", frame_treasure_potion_half);
		pImgs.Add("cardbuilder/frame/treasure-reaction-full", frame_treasure_reaction_full);
		pImgs.Add("cardbuilder/frame/treasure-reaction-half", frame_treasure_reaction_half);
		pImgs.Add("cardbuilder/frame/treasure-victory-full", frame_treasure_victory_full);
		pImgs.Add("cardbuilder/frame/treasure-victory-half", frame_treasure_victory_half);
		pImgs.Add("cardbuilder/frame/treasureillustrated-full", frame_treasureillustrated_full);
		pImgs.Add("cardbuilder/frame/treasureillustrated-half", frame_treasureillustrated_half);
		pImgs.Add("cardbuilder/frame/victory-full", frame_victory_full);
		pImgs.Add("cardbuilder/frame/victory-half", frame_victory_half);
		pImgs.Add("cardbuilder/frame/victory-potion-full", frame_victory_potion_full);
		pImgs.Add("cardbuilder/frame/victory-potion-half", frame_victory_potion_half);
		pImgs.Add("cardbuilder/frame/victory-reaction-full", frame_victory_reaction_full);
		pImgs.Add("cardbuilder/frame/victory-reaction-half", frame_victory_reaction_half);
		pImgs.Add("cardbuilder/frame/victory-shelter-full", frame_victory_shelter_full);
		pImgs.Add("cardbuilder/frame/victory-shelter-half", frame_victory_shelter_half);
		pImgs.Add("cardbuilder/frame/victoryillustrated-full", frame_victoryillustrated_full);
		pImgs.Add("cardbuilder/frame/victoryillustrated-half", frame_victoryillustrated_half);
		pImgs.Add("cardbuilder/frame/action-reserve-full", frame_action_reserve_full);
		pImgs.Add("cardbuilder/frame/action-reserve-half", frame_action_reserve_half);
		pImgs.Add("cardbuilder/frame/treasure-reserve-full", frame_treasure_reserve_full);
		pImgs.Add("cardbuilder/frame/treasure-reserve-half", frame_treasure_reserve_half);
		pImgs.Add("cardbuilder/frame/action-reserve-victory-full", frame_action_reserve_victory_full);
		pImgs.Add("cardbuilder/frame/action-reserve-victory-half", frame_action_reserve_victory_half);
		// action-duration-reaction has dedicated sprites, while the attack-duration keys below
		// reuse the plain duration frames.
		pImgs.Add("cardbuilder/frame/action-duration-reaction-full", frame_action_duration_reaction_full);
		pImgs.Add("cardbuilder/frame/action-duration-reaction-half", frame_action_duration_reaction_half);
		pImgs.Add("cardbuilder/frame/action-attack-duration-full", frame_action_duration_full);
		pImgs.Add("cardbuilder/frame/action-attack-duration-half", frame_action_duration_half);
		pImgs.Add("cardbuilder/frame/action-traveller-full", frame_action_traveller_full);
		// Both half traveller keys resolve to frame_action_half, while both full traveller keys
		// share frame_action_traveller_full.
		pImgs.Add("cardbuilder/frame/action-traveller-half", frame_action_half);
		// Treasure-attack keys reuse the illustrated treasure frames, not treasure-full/half.
		pImgs.Add("cardbuilder/frame/treasure-attack-full", frame_treasureillustrated_full);
		pImgs.Add("cardbuilder/frame/treasure-attack-half", frame_treasureillustrated_half);
		pImgs.Add("cardbuilder/frame/action-attack-traveller-full", frame_action_traveller_full);
		pImgs.Add("cardbuilder/frame/action-attack-traveller-half", frame_action_half);
		pImgs.Add("cardbuilder/frame/event-full", frame_event_full);
		pImgs.Add("cardbuilder/frame/event-half", frame_event_half);
		// Prizes exist only as a half frame. pageUpgrades and peasantUpgrades reuse the same
		// sprite, and none of the three has a -full key, so full requests for them go to
		// Resources.
		pImgs.Add("cardbuilder/frame/prizes-half", frame_prizes_half);
		pImgs.Add("cardbuilder/frame/pageUpgrades-half", frame_prizes_half);
		pImgs.Add("cardbuilder/frame/peasantUpgrades-half", frame_prizes_half);
	}

	/// <summary>
	/// Example: "/frame/curse-full" does not start with "cardbuilder", so it becomes
	/// "cardbuilder/frame/curse-full" and is found in the dictionary. The prefix is joined with no
	/// separator, so "frame/curse-full" becomes "cardbuilderframe/curse-full" and goes to
	/// Resources. A null path throws at IndexOf.
	/// </summary>
	public Sprite getSprite (string path)
	{
		// IndexOf returns 0 only when the path begins with the prefix. Both -1 (absent) and later
		// positions trigger the prepend, so "x/cardbuilder/y" becomes
		// "cardbuilderx/cardbuilder/y".
		if (path.IndexOf("cardbuilder")!=0)
		{
			path = "cardbuilder" + path;
		}

		// A key whose value is null because its field was unassigned returns null here and never
		// tries Resources.
		if (pImgs.ContainsKey(path))
		{
			return pImgs[path];
		}
		else
		{
			// Resources.Load returns null when no sprite exists at that path under a Resources
			// folder, so callers must handle null from either branch.
			return Resources.Load<Sprite>(path);
		}
	}
}
