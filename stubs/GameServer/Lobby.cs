// Stand-in for the game's server (the real one is not rebuilt), on this machine's loopback:
// players (in memory) and the lobby messages: version check, ducat tiers, ping, login (also through
// Facebook or a token), logout, sign-up, forgot password, profile.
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
        public bool Paid; // has paid real money (no startup messages, no ads)
        public string PlayerId;
        public string Token;
        public bool IsGuest;
        public string AppleId;
        public string Email = "";
        public string FacebookToken;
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
            h["loginPlayer"] = LoginPlayer;
            h["getPlayer"] = (s, m) => s.Send(new JsonObject { ["message"] = "getPlayerResult", ["player"] = s.Player == null ? null
                : new JsonObject { ["name"] = s.Player.Name, ["avatarId"] = s.Player.AvatarId, ["ducats"] = s.Player.Ducats } });
            h["logout"] = (s, m) => { s.Player = null; s.Send(new JsonObject { ["message"] = "logoutResult" }); };
            h["signUp"] = SignUp;
            h["forgotPassword"] = (s, m) => s.Send(new JsonObject { ["message"] = "forgotPasswordResult",
                ["result"] = Players.Exists(p => p.Email != "" && string.Equals(p.Email, Str(m, "email"), StringComparison.OrdinalIgnoreCase)) ? "OK" : "No account uses that e-mail address." });
            h["updateProfile"] = UpdateProfile;
        }

        void SignUp(Session s, JsonObject m)
        {
            string name = (Str(m, "name") ?? "").Trim();
            string result = "OK";
            lock (pLock)
            {
                if (name == "" || string.IsNullOrEmpty(Str(m, "password"))) result = "Please enter a username and a password.";
                else if (pPlayers.ContainsKey(name)) result = "That username is taken.";
                else AddPlayer(name, Str(m, "password")).Email = Str(m, "email") ?? "";
            }
            s.Send(new JsonObject { ["message"] = "signUpResult", ["result"] = result });
        }

        // The profile form (name, e-mail, password; an absent field stays) or the avatar picker (avatarId).
        void UpdateProfile(Session s, JsonObject m)
        {
            Player p = s.Player;
            string result = "OK";
            string name = Str(m, "name");
            lock (pLock)
            {
                if (p == null) result = "Please sign in first.";
                else if (name != null && (name.Trim() == "" || (pPlayers.TryGetValue(name, out Player other) && other != p))) result = "That username is taken.";
                else
                {
                    if (name != null) { pPlayers.Remove(p.Name); p.Name = name; pPlayers[name] = p; }
                    if (Str(m, "email") != null) p.Email = Str(m, "email");
                    if (!string.IsNullOrEmpty(Str(m, "password"))) p.Password = Str(m, "password");
                    if (Str(m, "avatarId") != null) p.AvatarId = Str(m, "avatarId");
                }
            }
            s.Send(new JsonObject { ["message"] = "updateProfileResult", ["result"] = result });
        }

        // Outside sign-in: "authorizationAgent":"facebook" with the Facebook token (one player per
        // Facebook user; the token stands for the user here), or the token header of a local player.
        void LoginPlayer(Session s, JsonObject m)
        {
            Player p = null;
            string fbToken = Str(m, "fbtoken");
            if (Str(m, "authorizationAgent") == "facebook" && !string.IsNullOrEmpty(fbToken))
            {
                foreach (Player q in Players) if (q.FacebookToken == fbToken) p = q;
                if (p == null)
                {
                    int n;
                    lock (pLock) { n = pPlayers.Count + 1; }
                    p = AddPlayer("FacebookUser" + n, NewId());
                    p.FacebookToken = fbToken;
                }
            }
            else if (Str(m, "token") != null)
                foreach (Player q in Players) if (q.Token == Str(m, "token")) p = q;
            LoginReply(s, p, "loginPlayerResult", "Facebook sign-in failed.");
        }

        public static JsonObject DucatsTiers()
        {
            JsonArray tiers = new JsonArray();
            // The store's bundles (StoreTopDucats asks for 15, 80, 160, 450 and 700) and one that covers every product.
            int[] amounts = { 15, 80, 160, 450, 700, 1500 };
            double[] prices = { 0.99, 4.99, 9.99, 24.99, 34.99, 69.99 };
            for (int i = 0; i < amounts.Length; i++)
                tiers.Add(new JsonObject { ["name"] = "ducats", ["idBraintree"] = "ducats" + amounts[i], ["price"] = prices[i], ["amount"] = amounts[i] });
            return new JsonObject { ["message"] = "getDucatsTiersResult", ["body"] = new JsonObject { ["tiers"] = tiers } };
        }

        // login: name+password, guest (appleId), or secret (a token); "reconnect":true (after a dropped
        // connection in a game) logs in the same way and moves the player's seat to this session.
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
                // The secret is the player's token, or the Facebook token the web page hands on.
                foreach (Player q in Players) if (q.Token == secret || q.FacebookToken == secret) p = q;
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
            if (p != null && Str(m, "reconnect") == "true") s.Server.Game.Rejoin(s, p);
            LoginReply(s, p, "loginResult", error);
        }

        // A player signs in on one client at a time: another session of that player is signed out.
        void LoginReply(Session s, Player p, string reply, string error)
        {
            if (p == null)
            {
                s.Send(new JsonObject { ["message"] = reply, ["result"] = error, ["resultCode"] = LoginFailedCode });
                return;
            }
            foreach (Session other in s.Server.Sessions)
                if (other != s && other.Player == p)
                {
                    other.Player = null;
                    other.Send(new JsonObject { ["message"] = "chat", ["context"] = "system", ["title"] = "Signing You Out",
                        ["text"] = "You have signed in on another device." });
                }
            s.Player = p;
            s.Send(new JsonObject { ["message"] = reply, ["result"] = "OK", ["resultCode"] = 0, ["name"] = p.Name,
                ["avatarId"] = p.AvatarId, ["playerId"] = p.PlayerId, ["token"] = p.Token,
                ["paid"] = p.Paid, ["experienced"] = true, ["firstPlay"] = false });
        }
    }

    public partial class Session
    {
        // For tests: the server drops this connection, as a network fault would.
        public void Drop() { pSocket.Context.WebSocket.Close(); }

        // For tests: the server stops answering on this connection, as a paused server would.
        public bool Silent;
    }
}
