/*
 * Keeps pending game challenges from the server and drives the challenge dialogue over them.
 * Challenge parses one challenge's JSON into ChallengeUser entries and marks the local player's
 * entry. ChallengeManager keeps every known challenge in a static list and routes server events to
 * the matching Challenge and to the dialogue offered by the in-game HUD or the main menu. It works
 * out previous/next navigation from list positions. Challenge partners are also saved to
 * PlayerPrefs as a JSON list of up to 15 names, most recent first.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class Challenge
{
	public string challengeId;
	public List<ChallengeUser> users = new List<ChallengeUser>();
	public ChallengeUser currentUser = null;
	public string description;
	public bool useVPCounters;
	public string cancelReason;
	public bool cancelled = false;
	public string ratingSystem;
	public Kingdom kingdom;
	
	public Challenge(JSONNode json)
	{
		challengeId = (string)json["challengeId"];
		useVPCounters = json["useVPCounters"].AsBool;
		description = (string)json["description"];
		
		JSONArray jsonUsers = json["players"].AsArray;
		for(int i = 0, l = jsonUsers.Count; i < l; i++)
		{
			JSONNode jsonUser = jsonUsers[i];
			JSONNode jsonIsBot = jsonUser["isBot"];
			string name = (string)jsonUser["name"];
			string avatarId = (string)jsonUser["avatarId"];
			bool accepted = jsonUser["accepted"].AsBool;
			bool isBot = false;
			// A missing isBot field leaves the player marked as human.
			if(jsonIsBot != null)
			{
				isBot = jsonIsBot.AsBool;
			}
			ChallengeUser user = new ChallengeUser(name, avatarId, accepted, isBot);
			users.Add(user);
			
			// The first player whose name matches the local player becomes currentUser; it stays
			// null if none matches.
			if(currentUser == null && name == DomUser.i ().playerName)
			{
				currentUser = user;
			}
		}

		// ranked info
		ratingSystem = (string)json["ratingSystem"];
		// A missing or empty rating system falls back to "professional".
		if(string.IsNullOrEmpty(ratingSystem))
		{
			ratingSystem = "professional";
		}
		
		if(json["kingdom"] != null)
		{
			kingdom = new Kingdom(json["kingdom"]);
		}
	}
	
	public ChallengeUser getUser(int i)
	{
		// An index at or past the end gives null.
		if(i < users.Count)
		{
			return users[i];
		}
		return null;
	}
	
	public ChallengeUser getUser(string name)
	{
		// Exact name match; with duplicate names the first entry wins.
		foreach(ChallengeUser user in users)
		{
			if(user.name == name)
			{
				return user;
			}
		}
		return null;
	}
	
	public void challengeAccepted(string name)
	{
		ChallengeUser user = getUser(name);
		if(user != null)
		{
			user.accepted = true;
		}
	}
	
	public void challengeCancelled(string name, string reason)
	{
		// The whole challenge is marked cancelled even when the name matches no player.
		this.cancelReason = reason;
		cancelled = true;
		
		ChallengeUser user = getUser(name);
		if(user != null)
		{
			user.declined = true;
		}
	}
}

public class ChallengeUser
{
	public string name;
	public string avatarId;
	public bool accepted;
	public bool declined;
	public bool isBot;
	
	public ChallengeUser(string _name, string _avatarId, bool _accepted, bool _isBot)
	{
		this.name = _name;
		this.avatarId = _avatarId;
		this.accepted = _accepted;
		this.isBot = _isBot;
	}
}

public class ChallengeManager : MonoBehaviour
{
	public static List<Challenge> challenges = new List<Challenge>();
	public static bool lastChallengeWasRematch = false;
	
	private static ChallengeDialogue getDialogue()
	{
		// The in-game HUD takes precedence over the main menu; null when neither exists.
		GamePlayHud gameHud = GamePlayHud.i();
		if(gameHud != null)
		{
			return gameHud.getChallengeDialogue();
		}

		MainMenu mainMenu = MainMenu.i();
		if(mainMenu != null)
		{
			return mainMenu.getChallengeDialogue();
		}
		
		return null;
	}
	
	private static Challenge getChallenge(string challengeId)
	{
		foreach(Challenge challenge in challenges)
		{
			if(challenge.challengeId == challengeId)
			{
				return challenge;
			}
		}
		return null;
	}
	
	public static void challengeResult(JSONNode json)
	{
		bool handled = false;
		// An error naming a player is first offered to a visible ChallengePlayers list.
		if(json["name"] != null && json["error"] != null)
		{
			string name = json["name"].Value;
			string error = json["error"].Value;
			
			ChallengePlayers playersList = GameObject.FindObjectOfType<ChallengePlayers>();
			if(playersList != null && playersList.gameObject.activeSelf)
			{
				handled = playersList.challengeError(name, error);
			}
		}
		
		if(!handled)
		{
			// Unhandled errors are shown only when the context matches, either a rematch while in
			// game or a non-rematch while in the menu.
			bool isInGame = (GamePlayHud.i() != null);
			bool lastChallengeWasInGame = ChallengeManager.lastChallengeWasRematch == isInGame;
			if(lastChallengeWasInGame == true)
			{
				NotificationUI.ShowNotification("Challenge Error", json["result"].Value);
			}
		}
	}
	
	public static void incomingChallenge(JSONNode json)
	{
		ChallengeDialogue dialogue = ChallengeManager.getDialogue();
		// With no dialogue available, the incoming challenge is dropped and never added to the
		// list.
		if(dialogue != null)
		{
			Challenge challenge = new Challenge(json);
			challenges.Add(challenge);
			
			addPlayersToSuggestions(challenge);
			
			// If the dialogue already shows another challenge, the new one is only queued and the
			// navigation buttons refresh.
			if(dialogue.gameObject.activeSelf == false)
			{
				dialogue.setup(challenge);
				
				DomClient.i ().pSoundManager.playFx("challenge");
			}
			
			setupDialoguePreviousNextButtons(dialogue);
		}
	}

	public static void acceptChallenge(Challenge ch)
	{
		ch.currentUser.accepted = true;
		
		DomClient.i().acceptChallenge(ch.challengeId);
		
		DomClient.i().pSoundManager.playFx("challenge_accept");
		
		DomClient.startPollingGameMessages();
	}
	
	public static void declineChallenge(ChallengeDialogue dialogue, Challenge ch, string reason = "")
	{
		// The index is taken before removal, so it points at the entry that slid into the declined
		// one's place.
		int challengeIndex = ChallengeManager.challenges.IndexOf(ch);
		
		ChallengeManager.removeChallenge(ch);
		
		// The server is told only if the other side has not already cancelled.
		if(ch.cancelled == false)
		{
			DomClient.i ().declineChallenge(ch.challengeId, reason);
		}
		
		// show next/previous challenge
		if(challengeIndex >= 0 && challengeIndex < ChallengeManager.challenges.Count)
		{
			ChallengeManager.showChallenge(dialogue, challengeIndex);
		}
		else if(challengeIndex > 0 && challengeIndex <= ChallengeManager.challenges.Count)
		{
			ChallengeManager.showChallenge(dialogue, challengeIndex-1);
		}
		else
		{
			dialogue.closeDialogue();
			
			DomClient.stopPollingGameMessages();
		}
		
		DomClient.i ().pSoundManager.playFx("challenge_decline");
	}
	
	public static void removeAllChallenges()
	{
		ChallengeManager.challenges.Clear();
	}

	public static void challengeAccepted(JSONNode json)
	{
		string challengeId = (string)json["challengeId"];
		
		Challenge challenge = ChallengeManager.getChallenge(challengeId);
		
		if(challenge != null)
		{
			string name = (string)json["name"];
			
			challenge.challengeAccepted(name);
			
			ChallengeDialogue dialogue = ChallengeManager.getDialogue();
			if(dialogue != null && dialogue.challenge == challenge)
			{
				dialogue.challengeAccepted(name);
				
				DomClient.i ().pSoundManager.playFx("challenge_accept");
			}
		}
	}
	
	public static void challengeCancelled(JSONNode json)
	{
		string challengeId = (string)json["challengeId"];
		
		Challenge challenge = ChallengeManager.getChallenge(challengeId);
		
		if(challenge != null)
		{
			string name = (string)json["name"];
			string reason = (string)json["reason"];
			
			challenge.challengeCancelled(name, reason);
			
			// The count is checked before removal, so polling stops when this was the only pending
			// challenge.
			if(ChallengeManager.challenges.Count == 1)
			{
				DomClient.stopPollingGameMessages();
			}
			
			ChallengeDialogue dialogue = ChallengeManager.getDialogue();
			bool wantRemove = true;
			
			// A challenge shown in the dialogue stays in the list so the dialogue can display the
			// cancellation. removeCancelledChallenges or declineChallenge removes it later.
			if(dialogue != null && dialogue.challenge == challenge)
			{
				dialogue.challengeCancelled(name, reason);
				
				DomClient.i ().pSoundManager.playFx("challenge_decline");
				
				wantRemove = false;
			}
			
			if(wantRemove == true)
			{
				ChallengeManager.removeChallenge(challenge);
				
				if(dialogue != null)
				{
					ChallengeManager.setupDialoguePreviousNextButtons(dialogue);
				}
			}
		}
	}
	
	public static void removeChallenge(Challenge ch)
	{
		ChallengeManager.challenges.Remove(ch);
	}
	
	private static void removeCancelledChallenges(Challenge activeChallenge)
	{
		// Matches are collected first and removed afterwards, because a List cannot be changed
		// inside its own foreach. The active challenge is kept even if cancelled.
		List<Challenge> challengesToRemove = null;
		foreach(Challenge challenge in challenges)
		{
			if((challenge != activeChallenge) && (challenge.cancelled == true))
			{
				if(challengesToRemove == null)
				{
					challengesToRemove = new List<Challenge>();
				}
				
				challengesToRemove.Add(challenge);
			}
		}
		
		if(challengesToRemove != null)
		{
			foreach(Challenge challenge in challengesToRemove)
			{
				challenges.Remove(challenge);
			}
		}
	}
	
	private static void setupDialoguePreviousNextButtons(ChallengeDialogue dialogue)
	{
		removeCancelledChallenges(dialogue.challenge);
		
		int thisChallengeIndex = ChallengeManager.challenges.IndexOf(dialogue.challenge);
		
		// With three challenges, index 0 gives next only and index 2 gives previous only. An index
		// of -1 (not listed) gives neither.
		bool wantPrevious = (ChallengeManager.challenges.Count > 1 && thisChallengeIndex > 0);
		bool wantNext = (ChallengeManager.challenges.Count > 1 && thisChallengeIndex >= 0 && thisChallengeIndex < ChallengeManager.challenges.Count-1);
		
		dialogue.setupNavigationButtons(wantPrevious, wantNext);
	}

	public static void showChallenge(ChallengeDialogue dialogue, int index)
	{
		// Out-of-range indices are ignored, so stepping past either end does nothing.
		if(index >= 0 && index < ChallengeManager.challenges.Count)
		{
			Challenge ch = ChallengeManager.challenges[index];
			dialogue.setup(ch);
			setupDialoguePreviousNextButtons(dialogue);
		}
	}
	
	public static void showPreviousChallenge(ChallengeDialogue dialogue)
	{
		// If the shown challenge is not in the list, IndexOf gives -1. Previous then does nothing
		// and next shows the first entry.
		int i = ChallengeManager.challenges.IndexOf(dialogue.challenge);
		i--;
		ChallengeManager.showChallenge(dialogue, i);
	}
	
	public static void showNextChallenge(ChallengeDialogue dialogue)
	{
		int i = ChallengeManager.challenges.IndexOf(dialogue.challenge);
		i++;
		ChallengeManager.showChallenge(dialogue, i);
	}

	public static void showExistingChallenges()
	{
		if(ChallengeManager.challenges.Count > 0)
		{
			ChallengeDialogue dialogue = ChallengeManager.getDialogue();
			// The first challenge opens only when the dialogue is hidden, leaving any shown
			// challenge in place.
			if(dialogue != null && dialogue.gameObject.activeSelf == false)
			{
				ChallengeManager.showChallenge(dialogue, 0);
			}
		}
	}
	
	public static List<string> getSuggestions()
	{
		// A missing key yields null, which jsonToSuggestions turns into an empty list.
		string json = PlayerPrefs.GetString("ChallengePlayer.suggestions", null);
		return jsonToSuggestions(json);
	}
	
	public static void saveSuggestions(List<string> suggestions)
	{
		PlayerPrefs.SetString("ChallengePlayer.suggestions", suggestionsToJSON(suggestions));
		PlayerPrefs.Save ();
	} 
	
	private static void addNameToSuggestions(List<string> suggestions, string name)
	{
		// Removing before inserting moves an existing name to the front instead of duplicating it.
		suggestions.Remove(name);
		suggestions.Insert(0, name);
	}
	
	public static void addPlayersToSuggestions(Challenge ch)
	{
		List<string> suggestions = getSuggestions();
		// The loop runs backwards so that, after each insert at the front, the first listed player
		// ends up on top. Bots and the local player are skipped.
		for(int i = ch.users.Count-1; i >= 0; i--)
		{
			ChallengeUser user = ch.users[i];
			if(user.isBot == false && user.name != DomUser.i ().playerName)
			{
				addNameToSuggestions(suggestions, user.name);
			}
		}
		
		// chop off to the top 15
		while(suggestions.Count > 15)
		{
			suggestions.RemoveAt(15);
		}
		
		ChallengeManager.saveSuggestions(suggestions);
		
		MainMenu mainMenu = MainMenu.i();
		if(mainMenu != null)
		{
			mainMenu.pPlayView.pChallengePlayers.refreshSuggestions(suggestions);
		}
	}
	
	public static string suggestionsToJSON(List<string> suggestions)
	{
		// The array is built by hand, each name escaped through DomUtils.cleanForJSON. For
		// example, a and b give ["a", "b"].
		string json = "[";
		bool isFirst = true;
		foreach(string suggestion in suggestions)
		{
			if(!isFirst)
			{
				json += ", ";
			}
			isFirst = false;
			json += "\"" + DomUtils.cleanForJSON(suggestion, false) + "\"";
		}
		json += "]";
		return json;
	}
	
	public static List<string> jsonToSuggestions(string json)
	{
		List<string> suggestions = new List<string>();
		
		// Null or empty input yields an empty list without parsing.
		if(json != null && json.Length > 0)
		{
			JSONArray jsonSuggestions = JSON.Parse(json).AsArray;
			for(int s = 0; s < jsonSuggestions.Count; s++)
			{
				suggestions.Add((string)jsonSuggestions[s]);
			}
		}
		
		return suggestions;
	}
}
