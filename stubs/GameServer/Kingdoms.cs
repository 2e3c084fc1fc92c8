// Stand-in for the game's server: saved kingdoms and owned cards.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class Kingdoms
    {
        public const string StandardRandom = "Standard Random";
        static readonly string[] Fields = { "name", "platinumsColonies", "shelters", "events", "eventCards", "cards", "expansions", "expansionsBias", "expansionsAgainst", "baneCard" };

        readonly Server pServer;
        readonly object pLock = new object();
        readonly Dictionary<Player, List<JsonObject>> pDecks = new Dictionary<Player, List<JsonObject>>();

        public Kingdoms(Server server) { pServer = server; }

        public void Register(Dictionary<string, Action<Session, JsonObject>> h)
        {
            h["getOwnedExpansionsAndCards"] = (s, m) =>
            {
                JsonArray sets = new JsonArray();
                if (s.Player != null) foreach (string set in s.Player.OwnedSets) sets.Add(set);
                s.Send(new JsonObject { ["message"] = "getOwnedExpansionsAndCardsResult", ["expansions"] = sets, ["subexpansions"] = new JsonArray(), ["cards"] = new JsonArray() });
            };
            h["getDecks"] = (s, m) => s.Send(new JsonObject { ["message"] = "getDecksResult", ["decks"] = DecksJson(s.Player) });
            h["saveDeck"] = (s, m) =>
            {
                string result = s.Player == null ? "Please sign in first." : Save(s.Player, m);
                JsonObject reply = new JsonObject { ["message"] = "saveDeckResult", ["result"] = result };
                // The reply carries the new list, as the client reads it like getDecksResult.
                if (result == "OK") reply["decks"] = DecksJson(s.Player);
                s.Send(reply);
            };
            h["deleteDeck"] = (s, m) =>
            {
                string name = Str(m["deckName"]);
                int removed = 0;
                if (s.Player != null) lock (pLock) removed = DecksOf(s.Player).RemoveAll(k => Str(k["name"]) == name);
                s.Send(new JsonObject { ["message"] = "deleteDeckResult", ["result"] = removed > 0 ? "OK" : "There is no kingdom with that name." });
            };
        }

        static string Str(JsonNode n) { return Game.Str(n); }

        List<JsonObject> DecksOf(Player p)
        {
            List<JsonObject> list;
            if (!pDecks.TryGetValue(p, out list)) pDecks[p] = list = new List<JsonObject>();
            return list;
        }

        /// <summary>The player's saved kingdoms (copies), in saving order.</summary>
        public List<JsonObject> Decks(Player p)
        {
            List<JsonObject> copy = new List<JsonObject>();
            lock (pLock) foreach (JsonObject k in DecksOf(p)) copy.Add((JsonObject)k.DeepClone());
            return copy;
        }

        JsonArray DecksJson(Player p)
        {
            JsonArray decks = new JsonArray();
            if (p != null) foreach (JsonObject k in Decks(p)) decks.Add(k);
            return decks;
        }

        /// <summary>saveDeck {Kingdom members[, originalName]}: replaces the player's kingdom of that name, or the
        /// one it was renamed from, else adds it. Returns "OK" or why it was not saved.</summary>
        public string Save(Player p, JsonObject m)
        {
            string name = (Str(m["name"]) ?? "").Trim();
            if (name == "" || name == StandardRandom) return "Please choose another name for your kingdom.";
            JsonObject k = new JsonObject();
            foreach (string f in Fields) if (m[f] != null) k[f] = m[f].DeepClone();
            k["name"] = name;
            string original = Str(m["originalName"]);
            lock (pLock)
            {
                List<JsonObject> list = DecksOf(p);
                int at = list.FindIndex(d => Str(d["name"]) == name);
                int was = original == null || original == name ? -1 : list.FindIndex(d => Str(d["name"]) == original);
                if (at < 0) at = was;
                if (at < 0) list.Add(k);
                else list[at] = k;
                if (was >= 0 && was != at) list.RemoveAt(was);
            }
            return "OK";
        }
    }
}
