// Stand-in for the game's server: challenges, human seek matching and lobby chat.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Session
    {
        // The chat conversation this connection is in: "" is the lobby's (joinConversation).
        public string Conversation = "";
    }

    public class Challenges
    {
        readonly Server pServer;
        readonly object pLock = new object();
        readonly List<Challenge> pChallenges = new List<Challenge>();
        readonly Dictionary<Session, JsonObject> pSeeks = new Dictionary<Session, JsonObject>();
        int pNextId;

        public Challenges(Server server) { pServer = server; pServer.SessionClosed += Closed; }

        /// <summary>An open challenge: its players (the challenger first) and who has accepted.</summary>
        public class Challenge
        {
            public string Id;
            public List<Session> Players = new List<Session>();
            public List<bool> Accepted = new List<bool>();
            public bool UseVPCounters;
            public JsonObject Kingdom;
        }

        public List<Challenge> Open { get { lock (pLock) return new List<Challenge>(pChallenges); } }

        public void Register(Dictionary<string, Action<Session, JsonObject>> h)
        {
            h["challenge"] = NewChallenge;
            h["acceptChallenge"] = Accept;
            h["declineChallenge"] = Decline;
            h["joinConversation"] = (s, m) => s.Conversation = Str(m["conversation"]) ?? "";
            // The handlers Game registered first keep the other cases.
            Action<Session, JsonObject> seek, cancel, chat;
            h.TryGetValue("seekGame", out seek);
            h.TryGetValue("cancelSeek", out cancel);
            h.TryGetValue("sendChat", out chat);
            h["seekGame"] = (s, m) => { if (!TryMatch(s, m) && seek != null) seek(s, m); };
            h["cancelSeek"] = (s, m) => { lock (pLock) pSeeks.Remove(s); if (cancel != null) cancel(s, m); };
            h["sendChat"] = (s, m) => { if (Str(m["context"]) == "globalChat") LobbyChat(s, m); else if (chat != null) chat(s, m); };
        }

        static string Str(JsonNode n) { return Game.Str(n); }

        // The newest connection of the player with that name, if online.
        Session Online(string name)
        {
            Session found = null;
            foreach (Session s in pServer.Sessions)
                if (s.Player != null && string.Equals(s.Player.Name, name, StringComparison.OrdinalIgnoreCase)) found = s;
            return found;
        }

        bool Playing(Session s)
        {
            Table t = pServer.Game.TableOf(s);
            return t != null && !t.Over;
        }

        // ---- challenges ----

        void Result(Session s, string result, string name)
        {
            JsonObject r = new JsonObject { ["message"] = "challengeResult", ["result"] = result };
            if (name != null) { r["name"] = name; r["error"] = result; }
            s.Send(r);
        }

        // challenge {names[], useVPCounters, rated, kingdom?}: each name that is not an online other player
        // gets its own challengeResult error; else every player gets incomingChallenge.
        void NewChallenge(Session s, JsonObject m)
        {
            JsonArray names = m["names"] as JsonArray;
            if (s.Player == null || names == null || names.Count == 0)
            {
                Result(s, s.Player == null ? "Please sign in first." : "Please name a player to challenge.", null);
                return;
            }
            Challenge c = new Challenge { UseVPCounters = Game.Bool(m["useVPCounters"]), Kingdom = m["kingdom"] as JsonObject };
            c.Players.Add(s);
            c.Accepted.Add(true);
            bool failed = false;
            foreach (JsonNode n in names)
            {
                string sent = Str(n) ?? "", name = sent.Trim();
                Session o = name == "" ? null : Online(name);
                string error = null;
                if (name == "") error = "Please enter a name.";
                else if (pServer.Lobby.FindPlayer(name) == null) error = "There is no player with that name.";
                else if (o == null) error = "That player is not online.";
                else if (o.Player == s.Player) error = "You cannot challenge yourself.";
                else if (c.Players.Contains(o)) error = "That player is named twice.";
                if (error != null) { Result(s, error, sent); failed = true; }
                else { c.Players.Add(o); c.Accepted.Add(false); }
            }
            if (failed) return;
            lock (pLock) { c.Id = "c" + (++pNextId); pChallenges.Add(c); }
            JsonArray players = new JsonArray();
            for (int i = 0; i < c.Players.Count; i++)
            {
                Player p = c.Players[i].Player;
                players.Add(new JsonObject { ["name"] = p.Name, ["avatarId"] = p.AvatarId, ["accepted"] = c.Accepted[i], ["isBot"] = false });
            }
            JsonObject incoming = new JsonObject { ["message"] = "incomingChallenge", ["challengeId"] = c.Id, ["useVPCounters"] = c.UseVPCounters,
                ["description"] = s.Player.Name + " challenges you to a game.", ["ratingSystem"] = Game.Bool(m["rated"]) ? "professional" : "casual",
                ["players"] = players };
            if (c.Kingdom != null) incoming["kingdom"] = c.Kingdom.DeepClone();
            foreach (Session p in c.Players) p.Send(incoming.ToJsonString(Server.Json));
        }

        Challenge Find(Session s, JsonObject m)
        {
            string id = Str(m["challengeId"]);
            lock (pLock) return pChallenges.Find(c => c.Id == id && c.Players.Contains(s));
        }

        void SendOthers(Challenge c, Session from, JsonObject msg)
        {
            foreach (Session p in c.Players) if (p != from) p.Send(msg.ToJsonString(Server.Json));
        }

        // acceptChallenge {challengeId}: the others are told; the last acceptance starts the game.
        void Accept(Session s, JsonObject m)
        {
            Challenge c = Find(s, m);
            if (c == null) return;
            bool all;
            lock (pLock)
            {
                c.Accepted[c.Players.IndexOf(s)] = true;
                all = !c.Accepted.Contains(false);
                if (all) pChallenges.Remove(c);
                if (all) foreach (Session p in c.Players) pSeeks.Remove(p);
            }
            SendOthers(c, s, new JsonObject { ["message"] = "challengeAccepted", ["challengeId"] = c.Id, ["name"] = s.Player.Name });
            if (all) pServer.Game.StartGame(c.Players, 0, GameOptions(c));
        }

        // declineChallenge {challengeId, reason}: the challenge ends and the others are told why.
        void Decline(Session s, JsonObject m)
        {
            Challenge c = Find(s, m);
            if (c == null) return;
            lock (pLock) pChallenges.Remove(c);
            string reason = Str(m["reason"]);
            if (string.IsNullOrEmpty(reason)) reason = s.Player.Name + (c.Players[0] == s ? " withdrew the challenge." : " declined the challenge.");
            SendOthers(c, s, new JsonObject { ["message"] = "challengeCancelled", ["challengeId"] = c.Id, ["name"] = s.Player.Name, ["reason"] = reason });
        }

        // A connection closes: each open challenge of that player ends and the others are told why.
        void Closed(Session s)
        {
            List<Challenge> gone;
            lock (pLock)
            {
                gone = pChallenges.FindAll(c => c.Players.Contains(s));
                pChallenges.RemoveAll(c => c.Players.Contains(s));
            }
            string name = s.Player != null ? s.Player.Name : "";
            foreach (Challenge c in gone)
                SendOthers(c, s, new JsonObject { ["message"] = "challengeCancelled", ["challengeId"] = c.Id, ["name"] = name, ["reason"] = name + " has disconnected." });
        }

        /// <summary>The game's options from the challenge: its VP setting and its kingdom's cards and bane (the
        /// game fills a kingdom of fewer than ten cards at random).</summary>
        static JsonObject GameOptions(Challenge c)
        {
            JsonObject options = new JsonObject { ["useVPCounters"] = c.UseVPCounters };
            if (c.Kingdom == null) return options;
            options["kingdom"] = c.Kingdom["cards"] is JsonArray ? c.Kingdom["cards"].DeepClone() : new JsonArray();
            string bane = Str(c.Kingdom["baneCard"]);
            if (!string.IsNullOrEmpty(bane)) options["baneCard"] = bane;
            return options;
        }

        // ---- lobby chat ----

        // sendChat {context:"globalChat", text}: a chat to every signed-in player in the sender's conversation.
        void LobbyChat(Session s, JsonObject m)
        {
            if (s.Player == null) return;
            string chat = new JsonObject { ["message"] = "chat", ["context"] = "globalChat", ["from"] = s.Player.Name,
                ["text"] = Str(m["text"]) ?? "", ["avatarId"] = s.Player.AvatarId }.ToJsonString(Server.Json);
            foreach (Session o in pServer.Sessions) if (o.Player != null && o.Conversation == s.Conversation) o.Send(chat);
        }

        // ---- human seeks ----

        /// <summary>Holds a human seek ("humans" or "either") and, when the waiting seeks fill a table of a
        /// player count that all of them allow, answers seekGameResult and starts that game. Returns whether
        /// it did; otherwise the seek waits and the caller answers it.</summary>
        public bool TryMatch(Session s, JsonObject seek)
        {
            string kind = Str(seek["humansBots"]);
            if (s.Player == null || (kind != "humans" && kind != "either"))
            {
                lock (pLock) pSeeks.Remove(s);
                return false;
            }
            List<Session> table = null;
            bool vp;
            List<Session> online = pServer.Sessions;
            lock (pLock)
            {
                pSeeks[s] = seek;
                List<Session> waiting = new List<Session>();
                foreach (KeyValuePair<Session, JsonObject> e in pSeeks)
                    if (e.Key.Player != null && e.Key.Player != s.Player && online.Contains(e.Key) && !Playing(e.Key)) waiting.Add(e.Key);
                foreach (int count in Counts(seek))
                {
                    List<Session> group = new List<Session> { s };
                    foreach (Session w in waiting)
                        if (group.Count < count && Counts(pSeeks[w]).Contains(count)) group.Add(w);
                    if (group.Count == count) { table = group; break; }
                }
                if (table == null) return false;
                List<string> vps = new List<string>();
                foreach (Session w in table) { vps.Add(Str(pSeeks[w]["vpCounters"])); pSeeks.Remove(w); }
                // "always" wins, then "never", then any "prefer_yes".
                vp = vps.Contains("always") || (!vps.Contains("never") && vps.Contains("prefer_yes"));
            }
            s.Send(new JsonObject { ["message"] = "seekGameResult", ["result"] = "OK" });
            pServer.Game.StartGame(table, 0, new JsonObject { ["useVPCounters"] = vp, ["expansionBias"] = seek["expansionBias"] == null ? null : seek["expansionBias"].DeepClone() });
            return true;
        }

        static List<int> Counts(JsonObject seek)
        {
            List<int> counts = new List<int>();
            JsonArray a = seek["numberOfPlayers"] as JsonArray;
            if (a != null) foreach (JsonNode n in a) { int c = Server.AsInt(n, 0); if (c >= 2) counts.Add(c); }
            if (counts.Count == 0) counts.Add(2);
            counts.Sort();
            return counts;
        }
    }
}
