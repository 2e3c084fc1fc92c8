/*
 * Keeps player settings in static fields backed by PlayerPrefs, and derives animation timings from
 * the card speed setting. Getters of stored settings load every field lazily on first use through
 * ensureInit, while setters update the field, write the preference and save at once. The timing
 * getters read values that calculateDurations last computed, which happens only in ensureInit and
 * setSpeedCard, so they return zero until one of those has run. getFlightTimeMultiplier scales a
 * flight by the pair of zone names a card moves between.
 */
using UnityEngine;
using System;

public class DomSetting
{

	private static bool musicEnabled;
	private static bool soundFxEnabled;
	private static float speedCard;
	private static bool stackCardEnabled;
	/// <summary>
	/// Starts at 3, but ensureInit overwrites it, with 2 when the key is missing.
	/// </summary>
	private static int particlesLevel = 3;
	private static int screen_width;
	private static int screen_height;
	private static bool screen_fullscreen;
	private static bool eventsBefore = true;
	
	private static float durationFactor;
	private static float flyDuration;
	private static float particleDuration;
	private static float opponentMoveDuration;
	
	private static bool initialized = false;
	
	private static string endDate = string.Empty;
	private static string endOfLifeDialog_title = string.Empty;
	private static string endOfLifeDialog_message = string.Empty;
	private static string endOfLifeDialog_linkText = string.Empty;
	private static string endOfLifeDialog_linkUrl = string.Empty;

	

	
	
	/// <summary>
	/// Loads every setting once; missing keys take the defaults given here, with screen width and
	/// height -1 when never set.
	/// </summary>
	private static void ensureInit()
	{
		if (!initialized)
		{
			screen_fullscreen = PlayerPrefs.GetInt("screen_fullscreen", 1) == 1;
			screen_width = PlayerPrefs.GetInt("screen_width", -1);
			screen_height = PlayerPrefs.GetInt("screen_height", -1);
			musicEnabled = PlayerPrefs.GetInt("musicEnabled", 1) == 1;
			soundFxEnabled = PlayerPrefs.GetInt("soundFxEnabled", 1) == 1;
			speedCard = DomUtils.getPrefFloat("speedCard", 0.5f);
			stackCardEnabled = DomUtils.getPrefInt("stackCardEnabled", 0) == 1;
			eventsBefore = DomUtils.getPrefInt("eventsBefore", 1) == 1;
			particlesLevel = DomUtils.getPrefInt("particlesLevel", 2);
			endDate = PlayerPrefs.GetString("endDate", "2017-01-01");
			endOfLifeDialog_title = PlayerPrefs.GetString("endOfLifeDialog_title", "Dominion Service Has Ended");
			endOfLifeDialog_message = PlayerPrefs.GetString("endOfLifeDialog_message", "Sample Studio's license to Dominion has expired and we can no longer operate Dominion servers. Please follow the following link for more information, including how to receive a generous amount of free currency in other Sample Studio games.");
			endOfLifeDialog_linkText = PlayerPrefs.GetString("endOfLifeDialog_linkText", "Click here for more information.");
			endOfLifeDialog_linkUrl = PlayerPrefs.GetString("endOfLifeDialog_linkUrl", "http://www.game-info.example");
			
			calculateDurations();
			
			initialized = true;
		}
	}
	
	/// <summary>
	/// Forces every field to be read again from the preferences and the durations to be recomputed.
	/// </summary>
	public static void reinitialize()
	{
		initialized = false;
		ensureInit();
	}
	
	//----
	
	public static void setParticlesLevel(int level)
	{
		particlesLevel = level;
		DomUtils.setPrefInt("particlesLevel", particlesLevel);
		Save();
	}
	
	public static int getParticlesLevel()
	{
		ensureInit();
		return particlesLevel;
	}
	
	public static void setScreen(int width, int height, bool fs)
	{
		screen_fullscreen = fs;
		screen_width = width;
		screen_height = height;
		PlayerPrefs.SetInt("screen_width", width);
		PlayerPrefs.SetInt("screen_height", height);
		// Fullscreen is stored as 1 or 2 and ensureInit treats only 1 as true, so a missing key
		// means fullscreen.
		PlayerPrefs.SetInt("screen_fullscreen", fs ? 1 : 2);
		Save();
	}
	
	public static void setFullscreen(bool fs)
	{
		screen_fullscreen = fs;
		PlayerPrefs.SetInt("screen_fullscreen", fs ? 1 : 2);
		Save();
	}
	
	public static bool isFullscreen()
	{
		ensureInit();
		return screen_fullscreen;	
	}
	
	public static int getScreenWidth()
	{
		ensureInit();
		return screen_width;	
	}
	
	public static int getScreenHeight()
	{
		ensureInit();
		return screen_height;	
	}
	
	public static void setMusicEnabled(bool aEnabled)
	{
		musicEnabled = aEnabled;
		PlayerPrefs.SetInt("musicEnabled", aEnabled ? 1 : 0);
		Save();
	}
	
	public static void setSoundFxEnabled(bool aEnabled)
	{
		soundFxEnabled = aEnabled;
		PlayerPrefs.SetInt("soundFxEnabled", aEnabled ? 1 : 0);
		Save();
	}
	
	public static void setSpeedCard(float aSpeed)
	{
		speedCard = aSpeed;
		DomUtils.setPrefFloat("speedCard", aSpeed);
		// Timings depend on the speed, so they are recomputed before saving.
		calculateDurations();
		Save();
	}
	
	public static void setStackCardEnabled(bool aEnabled)
	{
		stackCardEnabled = aEnabled;
		DomUtils.setPrefInt("stackCardEnabled", (aEnabled ? 1 : 0));
		Save();
	}
	
	public static void setEventsBefore(bool aEnabled)
	{
		eventsBefore = aEnabled;
		DomUtils.setPrefInt("eventsBefore", (aEnabled ? 1 : 0));
		Save();
	}
	
	public static bool isMusicEnabled()
	{
		ensureInit();
		return musicEnabled;
	}
	
	public static bool isSoundFxEnabled()
	{
		ensureInit();
		return soundFxEnabled;
	}
	
	public static float getSpeedCard()
	{
		ensureInit();
		return speedCard;
	}
	
	public static bool isStackCardEnabled()
	{
		ensureInit();
		return stackCardEnabled;
	}
	
	public static bool isEventsBefore()
	{
		ensureInit();
		return eventsBefore;
	}
	
	public static void Save()
	{
		PlayerPrefs.Save();
	}
	
	public static void setEndDate(string date)
	{
		endDate = date;
		DomUtils.setPrefString("endDate", endDate);
		Save();
	}
	
	public static string getEndDate()
	{
		ensureInit();
		return endDate;
	}
	
	public static void setEndOfLifeDialog(string title, string message, string linkText, string linkUrl)
	{
		endOfLifeDialog_title = title;
		endOfLifeDialog_message = message;
		endOfLifeDialog_linkText = linkText;
		endOfLifeDialog_linkUrl = linkUrl;
		DomUtils.setPrefString("endOfLifeDialog_title", endOfLifeDialog_title);
		DomUtils.setPrefString("endOfLifeDialog_message", endOfLifeDialog_message);
		DomUtils.setPrefString("endOfLifeDialog_linkText", endOfLifeDialog_linkText);
		DomUtils.setPrefString("endOfLifeDialog_linkUrl", endOfLifeDialog_linkUrl);
		Save();
	}
	
	public static string getEndOfLifeDialog_title()
	{
		ensureInit();
		return endOfLifeDialog_title;
	}
	
	public static string getEndOfLifeDialog_message()
	{
		ensureInit();
		return endOfLifeDialog_message;
	}
	
	public static string getEndOfLifeDialog_linkText()
	{
		ensureInit();
		return endOfLifeDialog_linkText;
	}
	
	public static string getEndOfLifeDialog_linkUrl()
	{
		ensureInit();
		return endOfLifeDialog_linkUrl;
	}
	
	
	private static void calculateDurations()
	{
		// Speeds above 0.995 turn animations off. Otherwise the factor falls with the square of
		// the speed: the default 0.5 gives 1 / (20 * 0.25 + 1) = 1/6, so flyDuration is 0.25;
		// speed 0 gives factor 1 and flyDuration 1.5.
		if(speedCard > 0.995)
		{
			durationFactor = 0f;
			flyDuration = 0f;
			particleDuration = 0f;
			opponentMoveDuration = 0f;  
		}
		else
		{
			durationFactor = 1 / (20f * Mathf.Pow(speedCard, 2) + 1);
			
			flyDuration = 1.5f * durationFactor;
			particleDuration = 1.5f * durationFactor;
			opponentMoveDuration = flyDuration * 1f;
		}
	}
	
	public static float getDurationFactor()
	{
		return durationFactor;
	}
	
	public static float getFlyDuration()
	{			
		return flyDuration;
	}
	
	
	
	/// <summary>
	/// Gives the same value as the parameterless overload; the zones do not change it.
	/// </summary>
	public static float getFlyDuration(CardZone sourceZone, CardZone destinationZone)
	{
		return flyDuration;
	}
	
	
	/// <summary>
	/// Returns 1 when either name is null or no rule matches. The branches are tested in order, so
	/// a move out of a deck only ever gets the deck rules: deck to hand.0 gives 0.9, deck to hand.1
	/// gives 0.3, deck to globalReveal gives 1 rather than 0.45.
	/// </summary>
	public static float getFlightTimeMultiplier(string source,string destination)
	{
		float durFac = 1;
		
		if(source != null && destination != null)
		{
			// A move within one zone: play gives 0.6, a name containing .0 such as hand.0 gives
			// 0.4, any other gives 0.1.
			if(source == destination)
			{
				if(source == "play")
				{
					durFac = 0.6f;
				}
				else
				{
					if(source.Contains(".0"))
						durFac = 0.4f;
					else
						durFac = 0.1f;
				}
			}
			else
			{
				if (source.StartsWith("deck"))
				{
					if (destination.StartsWith("hand"))
					{
						if (destination == "hand.0")
						{
							durFac = 0.9f;
						}
						else
						{
							durFac = 0.3f;
						}
					}
				}
				else if (destination == "globalReveal" || destination == "globalRevealTwo" || destination == "globalRevealBlackMarket" || destination.StartsWith("reveal"))
				{
					durFac = 0.45f;
				}
				else if (destination == "play")
				{
					if (source == "hand.0")
					{
						durFac = 0.5f;
					}
					else
					{
						durFac = 1;
					}
				}
				else if (source.StartsWith("discard"))
				{
					if (destination.StartsWith("deck"))
					{
						if (destination == "deck.0")
						{
							durFac = 0.5f;
						}
						else
						{
							durFac = 0.3f;
						}
					}
				}
				else if (source.StartsWith("hand"))
				{
					if (destination.StartsWith("discard"))
					{
						if (destination == "discard.0")
						{
							durFac = 0.8f;
						}
						else
						{
							durFac = 0.4f;
						}
					}
				}
				else if (source == "play" && destination.StartsWith("discard"))
				{
					// Play to discard.0 gives 0.7 and play to another discard 0.5; play to any
					// zone not matched above keeps 1.
					if (destination == "discard.0")
					{
						durFac = 0.7f;
					}
					else
					{
						durFac = 0.5f;
					}
				}
			}
		}
		return durFac;
	}
	
	public static float getParticleDuration()
	{
		return particleDuration;
	}
	
	public static float getOpponentMoveDuration()
	{
		return opponentMoveDuration;
	}
	
	/// <summary>
	/// With the default factor 1/6 the pause is 0.2 + 0.8/6, about 0.333; with animations off it is
	/// 0.
	/// </summary>
	public static float getPauseForGain()
	{
		if (durationFactor == 0)
			return 0;
		return 0.2f + 0.8f * durationFactor;
	}
	
	public static float getPauseForReveal()
	{
		float res = getPauseForGain();
		// The factor is above zero whenever animations are on, so the pause is then over 0.2 and
		// this floor of 0.1 only applies with animations off.
		if (res < 0.1f)
			res = 0.1f;
		return res;
	}
	
	public static float getHighlightDelay()
	{
		return 0.07f;
	}
}
