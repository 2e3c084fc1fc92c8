// Stand-in for the game's server (the real one is not rebuilt), on this machine's loopback:
// players (in memory) and the lobby messages: version check, ducat tiers, ping, login, logout.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class Player
    {
        public string Name;
        public string Password;
        public string AvatarId = Lobby.DefaultAvatarId;
        public int Ducats;
        public List<string> OwnedSets = new List<string> { "Base" };
        public int Rating;
        public string PlayerId;
        public string Token;
        public bool IsGuest;
        public string AppleId;
    }

    public class Lobby
    {
        public const string ClientVersion = "2.1.7.5";
        public const string DefaultAvatarId = "721dd33da8d02a7303f0e8ab756a3ad5eee66cbc";
        // The client treats login codes 16, 25, 35 and 37 specially; any other code shows the text.
        public const int LoginFailedCode = 1;

        readonly object pLock = new object();
        readonly Dictionary<string, Player> pPlayers = new Dictionary<string, Player>(StringComparer.OrdinalIgnoreCase);
        int pGuests;

        // Seeds from env GAME_SERVER_USERS="alice:secret1,bob:secret2" (default "tester:password").
        public Lobby()
        {
            string users = Environment.GetEnvironmentVariable("GAME_SERVER_USERS");
            if (string.IsNullOrEmpty(users)) users = "tester:password";
            foreach (string pair in users.Split(','))
            {
                int colon = pair.IndexOf(':');
                if (colon > 0) AddPlayer(pair.Substring(0, colon).Trim(), pair.Substring(colon + 1));
            }
        }

        public Player AddPlayer(string name, string password)
        {
            Player p = new Player { Name = name, Password = password, PlayerId = NewId(), Token = NewId() };
            lock (pLock) { pPlayers[name] = p; }
            return p;
        }

        public Player FindPlayer(string name)
        {
            Player p;
            lock (pLock) { return pPlayers.TryGetValue(name, out p) ? p : null; }
        }

        public List<Player> Players { get { lock (pLock) { return new List<Player>(pPlayers.Values); } } }

        static string NewId() { return Guid.NewGuid().ToString("N"); }

        static string Str(JsonObject m, string key)
        {
            JsonNode n = m[key];
            if (n == null) return null;
            return n.GetValueKind() == System.Text.Json.JsonValueKind.String ? n.GetValue<string>() : n.ToJsonString();
        }

        public void Register(Dictionary<string, Action<Session, JsonObject>> h)
        {
            h["checkClientVersion"] = (s, m) => s.Send(new JsonObject { ["message"] = "checkClientVersionResult",
                ["result"] = Str(m, "clientVersion") == ClientVersion ? "OK" : "Please update your client to version " + ClientVersion });
            h["getDucatsTiers"] = (s, m) => s.Send(DucatsTiers());
            h["pingResult"] = (s, m) => s.LastPingResult = DateTime.UtcNow;
            h["login"] = Login;
            h["logout"] = (s, m) => { s.Player = null; s.Send(new JsonObject { ["message"] = "logoutResult" }); };
        }

        static JsonObject DucatsTiers()
        {
            JsonArray tiers = new JsonArray();
            int[] amounts = { 500, 1200, 2500 };
            double[] prices = { 4.99, 9.99, 19.99 };
            for (int i = 0; i < amounts.Length; i++)
                tiers.Add(new JsonObject { ["name"] = "ducats", ["idBraintree"] = "ducats" + amounts[i], ["price"] = prices[i], ["amount"] = amounts[i] });
            return new JsonObject { ["message"] = "getDucatsTiersResult", ["body"] = new JsonObject { ["tiers"] = tiers } };
        }

        // login: name+password, guest (appleId), or secret (a token); "reconnect":true logs in the same way.
        void Login(Session s, JsonObject m)
        {
            string name = Str(m, "name");
            string appleId = Str(m, "appleId");
            string secret = Str(m, "secret");
            Player p = null;
            string error = "Incorrect user name or password.";
            if (name != null)
            {
                p = FindPlayer(name);
                if (p != null && p.Password != Str(m, "password")) p = null;
            }
            else if (secret != null)
            {
                foreach (Player q in Players) if (q.Token == secret) p = q;
                error = "Your sign-in has expired. Please sign in again.";
            }
            else if (appleId != null)
            {
                foreach (Player q in Players) if (q.IsGuest && q.AppleId == appleId) p = q;
                if (p == null)
                {
                    int n;
                    lock (pLock) { n = ++pGuests; }
                    p = AddPlayer("Guest" + n, NewId());
                    p.IsGuest = true;
                    p.AppleId = appleId;
                }
            }
            if (p == null)
            {
                s.Send(new JsonObject { ["message"] = "loginResult", ["result"] = error, ["resultCode"] = LoginFailedCode });
                return;
            }
            s.Player = p;
            s.Send(new JsonObject { ["message"] = "loginResult", ["result"] = "OK", ["resultCode"] = 0, ["name"] = p.Name,
                ["avatarId"] = p.AvatarId, ["playerId"] = p.PlayerId, ["token"] = p.Token,
                ["paid"] = false, ["experienced"] = true, ["firstPlay"] = false });
        }
    }
}
