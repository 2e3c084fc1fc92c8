/*
 * Describes one kingdom setup: its name, chosen card ids, event cards, expansion choices and the
 * platinum/colony, shelters and events settings. It can be built from a JSON node, copied from
 * another Kingdom, or created with every setting at "Randomize". toJSONString writes it back out
 * as JSON members, and the constructors fill the lists by appending to the empty lists the field
 * initialisers create.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class Kingdom{
	public bool isCustom;
	
	public string name;
	public List<string> expansions = new List<string>();
	public List<string> expansionsBias = new List<string>();
	public List<string> expansionsAgainst = new List<string>();
	public string platinumsColonies;
	public string shelters;
	public string events;
	public List<string> cards = new List<string>();
	public List<string> eventCards = new List<string>();
    public string baneCard;

	public string originalName;

	// --------------------------------------------------------------------------
	// builders
	// --------------------------------------------------------------------------
	public Kingdom(JSONNode data)
	{
		name = (string)data["name"];
		platinumsColonies = (string)data["platinumsColonies"];
		shelters = (string)data["shelters"];
		events = (string)data["events"];
		// A missing or empty events value becomes "Randomize", the same default the parameterless
		// constructor uses.
		if (String.IsNullOrEmpty(events))
		{
			events = "Randomize";
		}
		addJSONValuesToList(cards, data, "cards");
		addJSONValuesToList(expansions, data, "expansions");
		addJSONValuesToList(expansionsBias, data, "expansionsBias");
		addJSONValuesToList(expansionsAgainst, data, "expansionsAgainst");
		addJSONValuesToList(eventCards, data, "eventCards");
		// A baneCard given in the JSON takes priority over one derived from an eleventh card
		// below.
		baneCard = data["baneCard"] != null ? (string)data["baneCard"] : null;
		// Only ten kingdom cards are kept. With 12 ids and no baneCard, the 11th id becomes the
		// bane, and the loop then removes the 11th and 12th ids.
		if (cards.Count > 10)
		{
		    if (baneCard == null)
		    {
                baneCard = cards[10];
		    }
			while (cards.Count > 10)
			{
				cards.RemoveAt(10);
			}
		}
	}

	/// <summary>
	/// The copy keeps the source's name and also records it as originalName, which toJSONString
	/// emits; a null source gives the defaults instead.
	/// </summary>
	public Kingdom(Kingdom copy)
	{
		if (copy != null)
		{
			this.name = copy.name;
			platinumsColonies = copy.platinumsColonies;
			shelters = copy.shelters;
			events = copy.events;
			cards.AddRange(copy.cards);
			expansions.AddRange(copy.expansions);
			expansionsBias.AddRange(copy.expansionsBias);
			expansionsAgainst.AddRange(copy.expansionsAgainst);
			eventCards.AddRange(copy.eventCards);
			baneCard = copy.baneCard;
			this.originalName = copy.name;
		}
		else
		{
			basicInitialization();
		}
	}

	public Kingdom()
	{
		basicInitialization();
	}

	/// <summary>
	/// A missing key leaves the list untouched; found values are appended after anything already in
	/// the list.
	/// </summary>
	private void addJSONValuesToList(List<string> list, JSONNode data, string key)
	{
		if (data[key] != null)
		{
			JSONArray cardArray = data[key].AsArray;
			for (int i = 0; i < cardArray.Count; ++i)
			{
				string value = (string)cardArray[i];
				list.Add(value);
			}
		}
	}

	private void basicInitialization()
	{
		name = string.Empty;
		platinumsColonies = "Randomize";
		shelters = "Randomize";
		events = "Randomize";
	}
	// --------------------------------------------------------------------------
	// builders
	// --------------------------------------------------------------------------

	private string listToJSON(List<string> list)
	{
		// For ids a and b this yields ["a", "b"]; an empty list yields [].
		string text = "[";
		bool first = true;
		foreach (string card in list)
		{
			if (!first)
            {
				text += (", ");
			}

			first = false;
			text += ("\"" + card + "\"");
		}
		text += ("]");

		return text;
	}

	// ----------------------------------
	public string toJSONString()
	{
		// Produces bare members with no surrounding braces, so the caller must wrap or embed the
		// text; only name goes through DomUtils.cleanForJSON.
		string text = "\"name\":\"" + DomUtils.cleanForJSON(name, true) + "\", ";
		text += "\"platinumsColonies\":\"" + platinumsColonies + "\", ";
		text += "\"shelters\":\"" + shelters + "\", ";
		text += "\"events\":\"" + events + "\", ";
		text += "\"eventCards\":" + listToJSON(eventCards) + ", ";
		text += "\"cards\":" + listToJSON(cards) + ", ";
		text += "\"expansions\":" + listToJSON(expansions) + ", ";
		text += "\"expansionsBias\":" + listToJSON(expansionsBias) + ", ";
		text += "\"expansionsAgainst\":" + listToJSON(expansionsAgainst) + "";
		// baneCard and originalName are written only when non-empty, so a reader must treat both
		// as optional.
		if(baneCard != null && baneCard.Length > 0)
		{
			text += ", \"baneCard\":\"" + baneCard + "\"";
		}
        if (originalName != null && originalName.Length > 0)
        {
            text += ", \"originalName\":\"" + originalName + "\"";
        }

		return text;
	}

	/// <summary>
	/// Leaves cards and eventCards in place.
	/// </summary>
	public void clearExpansions()
	{
		expansions.Clear();
		expansionsBias.Clear();
		expansionsAgainst.Clear();
	}
	// ----------------------------------
}
