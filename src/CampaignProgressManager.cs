using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

/// <summary>
/// Campaign progress of a player who is not logged in, kept in PlayerPrefs. Each entry is a set and
/// act with the next level to play there, as the server sends progress for logged-in players.
/// </summary>
public class CampaignProgressManager
{
	private const string PREF_KEY = "CampaignProgressManager.localProgress";

	// The first entries always exist, in this order: Tutorial act 1, then Base acts 1 to 3 (what
	// AATKitController reads at 1 to 3).
	private static string[] pDefaultSets = new string[] { "Tutorial", "Base", "Base", "Base" };
	private static int[] pDefaultActs = new int[] { 1, 1, 2, 3 };

	private class Entry
	{
		public string set;
		public int act;
		public int level;
		public bool played;
	}

	private static CampaignProgressManager pInstance;

	public static CampaignProgressManager Instance
	{
		get
		{
			if (pInstance == null)
			{
				pInstance = new CampaignProgressManager();
			}
			return pInstance;
		}
	}

	private List<Entry> pEntries;

	private CampaignProgressManager()
	{
		load();
	}

	/// <summary>
	/// Records that level is now the next level to play in the set's act. Progress never goes
	/// back, so replaying an earlier level changes nothing.
	/// </summary>
	public void saveCampaignProgress(string set, int act, int level)
	{
		Entry entry = find(set, act);
		if (entry == null)
		{
			entry = new Entry();
			entry.set = set;
			entry.act = act;
			entry.level = 1;
			pEntries.Add(entry);
		}
		entry.played = true;
		if (level > entry.level)
		{
			entry.level = level;
		}

		PlayerPrefs.SetString(PREF_KEY, toJSON(false));
		PlayerPrefs.Save();
	}

	/// <summary>
	/// The progress as a JSON array of {"set", "act", "level"}. With includeUnplayed the fixed first
	/// entries are always there (level 1 when not played yet), so they can be read by index;
	/// without it only the acts played are listed.
	/// </summary>
	public string getLocalProgressJSON(bool includeUnplayed)
	{
		return toJSON(includeUnplayed);
	}

	private Entry find(string set, int act)
	{
		for (int i = 0; i < pEntries.Count; i++)
		{
			if (pEntries[i].set == set && pEntries[i].act == act)
			{
				return pEntries[i];
			}
		}
		return null;
	}

	private void load()
	{
		pEntries = new List<Entry>();
		for (int i = 0; i < pDefaultSets.Length; i++)
		{
			Entry entry = new Entry();
			entry.set = pDefaultSets[i];
			entry.act = pDefaultActs[i];
			entry.level = 1;
			pEntries.Add(entry);
		}

		string saved = PlayerPrefs.GetString(PREF_KEY, string.Empty);
		if (string.IsNullOrEmpty(saved))
		{
			return;
		}
		JSONNode node = JSON.Parse(saved);
		if (node == null || node.AsArray == null)
		{
			return;
		}
		foreach (JSONNode item in node.AsArray.Childs)
		{
			string set = item["set"].Value;
			int act = item["act"].AsInt;
			Entry entry = find(set, act);
			if (entry == null)
			{
				entry = new Entry();
				entry.set = set;
				entry.act = act;
				pEntries.Add(entry);
			}
			entry.level = item["level"].AsInt;
			entry.played = true;
		}
	}

	private string toJSON(bool includeUnplayed)
	{
		string json = "[";
		bool first = true;
		for (int i = 0; i < pEntries.Count; i++)
		{
			Entry entry = pEntries[i];
			if (!entry.played && !includeUnplayed)
			{
				continue;
			}
			if (!first)
			{
				json += ", ";
			}
			first = false;
			json += "{\"set\":\"" + DomUtils.cleanForJSON(entry.set) + "\", \"act\":" + entry.act + ", \"level\":" + entry.level + "}";
		}
		json += "]";
		return json;
	}
}
