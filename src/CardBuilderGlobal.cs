/*
 * Holds string constants and static helpers for drawing cards: display mode names, font names,
 * tags and the card type identifiers in CardBuilderType. CardBuilderHelper maps a card type to its
 * frame and builds image paths from a card's data dictionary, reading the keys "type", "nameId",
 * "set" and "back". getLoadImages and getLoadCardImages list resource paths under "cardbuilder/"
 * to load, and the frame names in that list match the paths getCardImages builds.
 * CardBuilderTextLineData holds one laid-out text line together with its width and height.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// Card Builder helper to global variables / constants
public class CardBuilderGlobal
{
	/// <summary>
	/// The full size of 424 by 640 is exactly twice CARD_WIDTH by CARD_HEIGHT (212 by 320) in
	/// CardBuilderCardManager.
	/// </summary>
	public const float FullSizeW = 424;
	public const float FullSizeH = 640;
	/// <summary>
	/// The half size keeps the full width of 424 and shortens only the height, to 368.
	/// </summary>
	public const float HalfSizeW = 424;
	public const float HalfSizeH = 368;
	
	/// Display mode
	public const string DisplayMode_FRONT = "FRONT";
	/// <summary>
	/// "FRONT_IMAGE" and "BACK" are the same literals CardBuilderCardManager passes to
	/// setDisplayMode. The half modes are written without an underscore, as in "HALFBACK".
	/// </summary>
	public const string DisplayMode_FRONT_IMAGE = "FRONT_IMAGE";
	public const string DisplayMode_BACK = "BACK";
	public const string DisplayMode_HALF_BACK = "HALFBACK";
	public const string DisplayMode_HALF_IMAGE = "HALFIMAGE";
	public const string DisplayMode_HALF_TEXT = "HALFTEXT";
	
	public const string Fonts_TRAJAN_PRO = "TrajanPro";
	public const string Fonts_MINION_PRO_BOLD_CN = "MinionPro-BoldCn";
	
	public const string ObjectTemplateTags_TAG_SET = "Dominion Expansion";
	public const string ObjectTemplateTags_TAG_CARD = "Dominion Card";
}

/// Card Builder helper
/// 
/// Represent the helper for CardBuilder plugins
public class CardBuilderHelper
{
	/// Card types as written in the card data ("type"), the same values as CardBuilderType
	public const string CARD_TYPE_ACTION_ATTACK = CardBuilderType.ACTION_ATTACK;
	/// <summary>
	/// Each entry is a const alias of CardBuilderType, so changing a CardBuilderType value changes
	/// it here too. Only some of the types have an alias.
	/// </summary>
	public const string CARD_TYPE_ACTION_ATTACK_POTION = CardBuilderType.ACTION_ATTACK_POTION;
	public const string CARD_TYPE_ACTION_GUILDS = CardBuilderType.ACTION_GUILDS;
	public const string CARD_TYPE_ACTION_RUINS = CardBuilderType.ACTION_RUINS;
	public const string CARD_TYPE_CURSE = CardBuilderType.CURSE;
	public const string CARD_TYPE_EVENT = CardBuilderType.EVENT;
	public const string CARD_TYPE_REACTION_SHELTER = CardBuilderType.REACTION_SHELTER;
	public const string CARD_TYPE_SPECIAL = CardBuilderType.SPECIAL;
	public const string CARD_TYPE_TREASURE = CardBuilderType.TREASURE;
	public const string CARD_TYPE_TREASURE_ATTACK = CardBuilderType.TREASURE_ATTACK;
	public const string CARD_TYPE_TREASURE_GUILDS = CardBuilderType.TREASURE_GUILDS;
	public const string CARD_TYPE_TREASURE_POTION = CardBuilderType.TREASURE_POTION;
	public const string CARD_TYPE_TREASURE_REACTION = CardBuilderType.TREASURE_REACTION;
	public const string CARD_TYPE_TREASURE_RESERVE = CardBuilderType.TREASURE_RESERVE;
	public const string CARD_TYPE_TREASURE_VICTORY = CardBuilderType.TREASURE_VICTORY;
	public const string CARD_TYPE_VICTORY = CardBuilderType.VICTORY;
	public const string CARD_TYPE_VICTORY_REACTION = CardBuilderType.VICTORY_REACTION;

	/// Text colours and font styles
	public const string FILL_STYLE_BLACK = "black";
	public const string FILL_STYLE_GREEN = "green";
	public const string FILL_STYLE_RED = "red";
	public const string FILL_STYLE_WHITE = "white";
	public const string FONT_STYLE_NORMAL = "normal";
	public const string FONT_STYLE_BOLD = "bold";
	public const string FONT_STYLE_ITALIC = "italic";

	/// Font names, keys of CardBuilderCard's text prefabs
	public const string FONT_TRAJAN_PRO = CardBuilderGlobal.Fonts_TRAJAN_PRO;
	/// <summary>
	/// Unlike the Trajan Pro name, this font name is a literal with spaces and has no
	/// CardBuilderGlobal counterpart.
	/// </summary>
	public const string FONT_TIMES_NEW_ROMAN = "Times New Roman";

	/// <summary>
	/// Returns false only for special, curse, victory, treasure and treasure-potion, and true for
	/// any other string, including an unknown type. For example, "treasure-victory" returns true.
	/// When it is false, getCardImages stores an empty frontImage.
	/// </summary>
	public static bool hasFrontImage (string cardType)
	{
		return !(cardType == CardBuilderType.SPECIAL || 
			cardType == CardBuilderType.CURSE || 
			cardType == CardBuilderType.VICTORY ||
			cardType == CardBuilderType.TREASURE ||
			cardType == CardBuilderType.TREASURE_POTION);
	}    
	
	/// <summary>
	/// Folds variant types onto a type that has its own frame image. For example,
	/// "action-attack-knight" becomes "action-attack", so getCardImages builds
	/// "/frame/action-attack-full". A type not listed here is returned unchanged and needs a frame
	/// image under its own name, as "action-duration" has in getLoadImages.
	/// </summary>
	public static string getCardFrame (string cardType)
	{
		if (cardType == CardBuilderType.ACTION_LOOTER 
			|| cardType == CardBuilderType.ACTION_PRIZE 
			|| cardType == CardBuilderType.ACTION_GUILDS){
			return CardBuilderType.ACTION;
		}
		else if (cardType == CardBuilderType.ACTION_ATTACK_LOOTER 
			|| cardType == CardBuilderType.ACTION_ATTACK_KNIGHT 
			|| cardType == CardBuilderType.ACTION_ATTACK_PRIZE) {
			return CardBuilderType.ACTION_ATTACK;
		}
		else if (cardType == CardBuilderType.ACTION_ATTACK_KNIGHT_VICTORY) {
			return CardBuilderType.ACTION_VICTORY;
		}
		else if (cardType == CardBuilderType.TREASURE_PRIZE 
			|| cardType == CardBuilderType.TREASURE_GUILDS) {
			return CardBuilderType.TREASURE_ILLUSTRATED;
		}
		else if (cardType == CardBuilderType.ACTION_ATTACK_POTION) {
			return CardBuilderType.ACTION_POTIONCOIN;
		}
		else {
			return cardType;
		}
	}
	
	/// <summary>
	/// Only the "icon" key is produced. The dictionary indexer throws KeyNotFoundException if
	/// cardSet has no "nameId".
	/// </summary>
	public static Dictionary<string, string> getCardSetImages (Dictionary<string, string> cardSet)
	{
		Dictionary<string, string> images = new Dictionary<string, string>();
		
		images["icon"] = "/icon/"+ cardSet["nameId"];
		
		return images;
	}
	
	/// <summary>
	/// A special card gets only frameFullImage, built from its nameId with no "-full" suffix, as
	/// "frame/aceOfSpades" appears in the load list. Any other card needs "type", "nameId", "set"
	/// and "back", or the indexer throws. For example, type "action-attack-looter", nameId N, set S
	/// and back "main" give "/icon/S", "/illustration/N", "/back/main-full", "/back/main-half",
	/// "/frame/action-attack-full" and "/frame/action-attack-half".
	/// </summary>
	public static Dictionary<string, string> getCardImages (Dictionary<string, string> card)
	{
		Dictionary<string, string> images = new Dictionary<string, string> ();
		
		if (card["type"] == CardBuilderType.SPECIAL) {
			images.Add("frameFullImage", "/frame/"+ card["nameId"]);
			return images;
		}
		
		// The frame is worked out from the type up front and is used only for the two frame
		// entries at the end.
		string cardFrame = getCardFrame(card["type"]);
		
		images.Add("setIcon", "/icon/"+ card["set"]);
		// Events take their illustration from a separate "event" folder by nameId. Prizes, page
		// upgrades and peasant upgrades share one fixed illustration per type and ignore nameId.
		if (card["type"] == CardBuilderType.EVENT) {
			images.Add("frontImage", "/illustration/event/"+ card["nameId"]);
		}
		else if (card["type"] == CardBuilderType.PRIZES) {
			images.Add("frontImage", "/illustration/tournament");
		}
		else if (card["type"] == CardBuilderType.PAGE_UPGRADES) {
			images.Add("frontImage", "/illustration/page");
		}
		else if (card["type"] == CardBuilderType.PEASANT_UPGRADES) {
			images.Add("frontImage", "/illustration/peasant");
		}
		else {
			// The frontImage key is always added, holding string.Empty when hasFrontImage is
			// false, so callers can read it without checking for the key.
			images.Add("frontImage", hasFrontImage (card["type"]) ? "/illustration/"+ card["nameId"] : string.Empty);
		}
		images.Add("backFullImage", "/back/"+ card["back"]+"-full");
		images.Add("backHalfImage", "/back/"+ card["back"]+"-half");
		images.Add("frameFullImage", "/frame/"+ cardFrame +"-full");
		images.Add("frameHalfImage", "/frame/"+ cardFrame +"-half");

		return images;
	}
	
	/// <summary>
	/// Builds a new list on each call, so getLoadCardImages can append to it safely. The list holds
	/// the back images, default icons, every frame as a -full and -half pair, and set icons, all
	/// with the "cardbuilder/" prefix that getCardImages paths leave out.
	/// </summary>
	public static List<String> getLoadImages() {
		List<String> images = new List<String> ();
		
		images.Add ("cardbuilder/back/main-full");
		images.Add ("cardbuilder/back/main-half");
		images.Add ("cardbuilder/back/opt1-full");
		images.Add ("cardbuilder/back/opt1-half");
		
		images.Add ("cardbuilder/default/images/achievement");
		images.Add ("cardbuilder/default/images/bane-full");
		images.Add ("cardbuilder/default/images/bane-half");
		images.Add ("cardbuilder/default/images/coin");
		images.Add ("cardbuilder/default/images/coin-large");
		images.Add ("cardbuilder/default/images/hor-line");
		images.Add ("cardbuilder/default/images/potion");
		images.Add ("cardbuilder/default/images/premium-full");
		images.Add ("cardbuilder/default/images/premium-half");
		images.Add ("cardbuilder/default/images/victory-point");
		images.Add ("cardbuilder/default/images/victory-point-large");
		
		images.Add ("cardbuilder/frame/aceOfSpades");
		images.Add ("cardbuilder/frame/action-attack-full");
		images.Add ("cardbuilder/frame/action-attack-half");
		images.Add ("cardbuilder/frame/action-attack-looter-full");
		images.Add ("cardbuilder/frame/action-attack-looter-half");
		images.Add ("cardbuilder/frame/action-duration-full");
		images.Add ("cardbuilder/frame/action-duration-half");
		images.Add ("cardbuilder/frame/action-full");
		images.Add ("cardbuilder/frame/action-half");
		images.Add ("cardbuilder/frame/action-potion-full");
		images.Add ("cardbuilder/frame/action-potion-half");
		images.Add ("cardbuilder/frame/action-potioncoin-full");
		images.Add ("cardbuilder/frame/action-potioncoin-half");
		images.Add ("cardbuilder/frame/action-reaction-full");
		images.Add ("cardbuilder/frame/action-reaction-half");
		images.Add ("cardbuilder/frame/action-ruins-full");
		images.Add ("cardbuilder/frame/action-ruins-half");
		images.Add ("cardbuilder/frame/action-shelter-full");
		images.Add ("cardbuilder/frame/action-shelter-half");
		images.Add ("cardbuilder/frame/action-victory-full");
		images.Add ("cardbuilder/frame/action-victory-half");
		images.Add ("cardbuilder/frame/curse-full");
		images.Add ("cardbuilder/frame/curse-half");
		images.Add ("cardbuilder/frame/reaction-shelter-full");
		images.Add ("cardbuilder/frame/reaction-shelter-half");
		images.Add ("cardbuilder/frame/treasure-full");
		images.Add ("cardbuilder/frame/treasure-half");
		images.Add ("cardbuilder/frame/treasure-philosopher-full");
		images.Add ("cardbuilder/frame/treasure-philosopher-half");
		images.Add ("cardbuilder/frame/treasure-potion-full");
		images.Add ("cardbuilder/frame/treasure-potion-half");
		images.Add ("cardbuilder/frame/treasure-reaction-full");
		images.Add ("cardbuilder/frame/treasure-reaction-half");
		images.Add ("cardbuilder/frame/treasure-victory-full");
		images.Add ("cardbuilder/frame/treasure-victory-half");
		images.Add ("cardbuilder/frame/treasureillustrated-full");
		images.Add ("cardbuilder/frame/treasureillustrated-half");
		images.Add ("cardbuilder/frame/victory-full");
		images.Add ("cardbuilder/frame/victory-half");
		images.Add ("cardbuilder/frame/victory-potion-full");
		images.Add ("cardbuilder/frame/victory-potion-half");
		images.Add ("cardbuilder/frame/victory-reaction-full");
		images.Add ("cardbuilder/frame/victory-reaction-half");
		images.Add ("cardbuilder/frame/victory-shelter-full");
		images.Add ("cardbuilder/frame/victory-shelter-half");
		images.Add ("cardbuilder/frame/victoryillustrated-full");
		images.Add ("cardbuilder/frame/victoryillustrated-half");
		
		images.Add ("cardbuilder/icon/promo-BlackMarket");
		images.Add ("cardbuilder/icon/promo-Envoy");
		images.Add ("cardbuilder/icon/promo-Governor");
		images.Add ("cardbuilder/icon/promo-Prince");
		images.Add ("cardbuilder/icon/promo-Stash");
		images.Add ("cardbuilder/icon/promo-WalledVillage");
		images.Add ("cardbuilder/icon/promo-Summon");
		images.Add ("cardbuilder/icon/alchemy");
		images.Add ("cardbuilder/icon/baseSet");
		images.Add ("cardbuilder/icon/cornucopia");
		images.Add ("cardbuilder/icon/guilds");
		images.Add ("cardbuilder/icon/hinterlands");
		
		return images;
	}
	
	/// <summary>
	/// Adds "cardbuilder/illustration/" plus each id exactly as given, with no duplicate removal.
	/// For example, ["a", "a"] adds two identical paths after the fixed list.
	/// </summary>
	public static List<String> getLoadCardImages (List<String> cards) {
		List<String> images = getLoadImages ();
		foreach (string card in cards) {
			images.Add ("cardbuilder/illustration/" + card);
		}
		return images;
	}
}

/// Card Builder helper for card text block breaklines
/// 
/// Class used to represent a text line with linefeed
public class CardBuilderTextLineData {
	/// <summary>
	/// One line split into pieces, each a string-keyed dictionary. pWidth and pHeight are the
	/// line's size as passed to the constructor.
	/// </summary>
	public List<Dictionary<string, string>> pLine;
	public float pWidth;
	public float pHeight;

	public CardBuilderTextLineData(List<Dictionary<string, string>> line, float width, float height) {
		pLine = line;
		pWidth = width;
		pHeight = height;
	}
}

/// Card Builder helper for card type
/// 
/// Represent the helper for card types on CardBuilder plugins
public class CardBuilderType
{
	/// <summary>
	/// These values appear in a card's "type" field, and for frame types they are also the frame
	/// image names. For example, "action-attack" loads "frame/action-attack-full".
	/// </summary>
	public const string ACTION = "action";
	public const string ACTION_ATTACK = "action-attack";
	public const string ACTION_REACTION = "action-reaction";
	public const string ACTION_DURATION = "action-duration";
	public const string ACTION_VICTORY = "action-victory";
	public const string ACTION_RUINS = "action-ruins";
	public const string ACTION_SHELTER = "action-shelter";
	//Cornucopia
	public const string ACTION_LOOTER = "action-looter";
	public const string ACTION_ATTACK_LOOTER = "action-attack-looter";
	public const string ACTION_ATTACK_KNIGHT_VICTORY = "action-attack-knight-victory";
	public const string ACTION_ATTACK_KNIGHT = "action-attack-knight";
	public const string ACTION_PRIZE = "action-prize";
	public const string ACTION_ATTACK_PRIZE = "action-attack-prize";
	public const string ACTION_ATTACK_POTION = "action-attack-potion";
	public const string ACTION_POTION = "action-potion";
	public const string ACTION_POTIONCOIN = "action-potioncoin";
	public const string REACTION_SHELTER = "reaction-shelter";
	/// <summary>
	/// The illustrated types are written without a hyphen, matching the "treasureillustrated-full"
	/// and "victoryillustrated-full" frame files.
	/// </summary>
	public const string VICTORY_ILLUSTRATED = "victoryillustrated";
	public const string VICTORY = "victory";
	public const string VICTORY_SHELTER = "victory-shelter";
	public const string VICTORY_REACTION = "victory-reaction";
	public const string VICTORY_POTION = "victory-potion";
	public const string TREASURE = "treasure";
	public const string TREASURE_VICTORY = "treasure-victory";
	public const string TREASURE_ILLUSTRATED = "treasureillustrated";
	public const string TREASURE_PRIZE = "treasure-prize";
	public const string TREASURE_REACTION = "treasure-reaction";
	public const string TREASURE_POTION = "treasure-potion";
	public const string TREASURE_PHILOSOPHER = "treasure-philosopher";
	//Guilds
	public const string TREASURE_GUILDS = "treasure-guilds";
	public const string ACTION_GUILDS = "action-guilds";
	public const string ACTION_RESERVE = "action-reserve";
	public const string TREASURE_RESERVE = "treasure-reserve";
	public const string ACTION_RESERVE_VICTORY = "action-reserve-victory";
	public const string ACTION_DURATION_REACTION = "action-duration-reaction";
	public const string ACTION_ATTACK_DURATION = "action-attack-duration";
	//Adventures
	public const string ACTION_TRAVELLER = "action-traveller";
	public const string TREASURE_ATTACK = "treasure-attack";
	public const string ACTION_ATTACK_TRAVELLER = "action-attack-traveller";
	public const string EVENT = "event";
	public const string CURSE = "curse";
	public const string SPECIAL = "special";
	/// <summary>
	/// These camelCase types only choose fixed illustrations in getCardImages. getCardFrame leaves
	/// them unchanged, so their frame path uses the raw value.
	/// </summary>
	public const string PRIZES = "prizes";
	public const string PAGE_UPGRADES = "pageUpgrades";
	public const string PEASANT_UPGRADES = "peasantUpgrades";
}
