// Stand-in for the game's server: campaign map, levels and progress. Each set's acts have 20 levels
// (the Tutorial's one act 8); a player reaches a level by winning the one before it, and an act
// after the previous act is mastered (all its levels won). A level is a bot game on a kingdom drawn
// from the set's cards; favors used before it add extra turns to its turn limit.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class Campaign
    {
        public static readonly string[] Sets = { "Tutorial", "Base", "Intrigue", "Seaside", "Prosperity", "Cornucopia", "Hinterlands", "Alchemy", "Dark Ages", "Guilds", "Adventures" };
        static readonly int[] ActCounts = { 1, 3, 3, 3, 3, 1, 3, 1, 4, 1, 3 };
        // Each set's kingdom cards; level n of act a takes ten of them from place (a-1)*20+n-1 on (round).
        static readonly string[][] KingdomCards = {
            new[] { "cellar", "market", "militia", "mine", "moat", "remodel", "smithy", "village", "woodcutter", "workshop" },
            new[] { "cellar", "chapel", "moat", "chancellor", "village", "woodcutter", "workshop", "bureaucrat", "feast", "gardens", "militia", "moneylender", "remodel", "smithy", "spy", "thief", "throneRoom", "councilRoom", "festival", "laboratory", "library", "market", "mine", "witch", "adventurer" },
            new[] { "courtyard", "pawn", "secretChamber", "greatHall", "masquerade", "shantyTown", "steward", "swindler", "wishingWell", "baron", "bridge", "conspirator", "coppersmith", "ironworks", "miningVillage", "scout", "duke", "minion", "saboteur", "torturer", "tradingPost", "tribute", "upgrade", "harem", "nobles" },
            new[] { "embargo", "haven", "lighthouse", "nativeVillage", "pearlDiver", "ambassador", "fishingVillage", "lookout", "smugglers", "warehouse", "caravan", "cutpurse", "island", "navigator", "pirateShip", "salvager", "seaHag", "treasureMap", "bazaar", "explorer", "ghostShip", "merchantShip", "outpost", "tactician", "treasury", "wharf" },
            new[] { "loan", "tradeRoute", "watchtower", "bishop", "monument", "quarry", "talisman", "workersVillage", "city", "contraband", "countingHouse", "mint", "mountebank", "rabble", "royalSeal", "vault", "venture", "goons", "grandMarket", "hoard", "bank", "expand", "forge", "kingsCourt", "peddler" },
            new[] { "hamlet", "fortuneTeller", "menagerie", "farmingVillage", "horseTraders", "remake", "tournament", "youngWitch", "harvest", "hornOfPlenty", "huntingParty", "jester", "fairgrounds" },
            new[] { "crossroads", "duchess", "foolsGold", "develop", "oasis", "oracle", "scheme", "tunnel", "jackOfAllTrades", "nobleBrigand", "nomadCamp", "silkRoad", "spiceMerchant", "trader", "cache", "cartographer", "embassy", "haggler", "highway", "illGottenGains", "inn", "mandarin", "margrave", "stables", "borderVillage", "farmland" },
            new[] { "transmute", "vineyard", "herbalist", "apothecary", "scryingPool", "university", "alchemist", "familiar", "philosophersStone", "golem", "apprentice", "possession" },
            new[] { "poorHouse", "beggar", "squire", "vagrant", "forager", "hermit", "marketSquare", "sage", "storeroom", "urchin", "armory", "deathCart", "feodum", "fortress", "ironmonger", "marauder", "procession", "rats", "scavenger", "wanderingMinstrel", "bandOfMisfits", "banditCamp", "catacombs", "count", "counterfeit", "cultist", "graverobber", "junkDealer", "knights", "mystic", "pillage", "rebuild", "rogue", "altar", "huntingGrounds" },
            new[] { "candlestickMaker", "stonemason", "doctor", "masterpiece", "advisor", "plaza", "taxman", "herald", "baker", "butcher", "journeyman", "merchantGuild", "soothsayer" },
            new[] { "coinOfTheRealm", "page", "peasant", "ratcatcher", "raze", "amulet", "caravanGuard", "dungeon", "gear", "guide", "duplicate", "magpie", "messenger", "miser", "port", "ranger", "transmogrify", "artificer", "bridgeTroll", "distantLands", "giant", "hauntedWoods", "lostCity", "relic", "royalCarriage", "storyteller", "swampHag", "treasureTrove", "wineMerchant", "hireling" },
        };
        // Young Witch's bane (a card costing 2 or 3 that is not in the kingdom): the first of these that is free.
        static readonly string[] BaneCards = { "moat", "cellar", "chapel", "village", "woodcutter", "workshop" };
        static readonly string[] Bots = { "Lord Rattington", "Countess Bramble", "Baron Vex", "Sir Pemberton" };
        public const int StartingFavors = 2;
        // Turns a level gives before favors add to them.
        public int TurnLimit = 30;

        class Progress
        {
            public readonly Dictionary<string, int> next = new Dictionary<string, int>();   // "<set> <act>" -> next level to play
            public int favors = StartingFavors;
        }

        readonly Server pServer;
        readonly object pLock = new object();
        readonly Dictionary<Player, Progress> pProgress = new Dictionary<Player, Progress>();
        readonly HashSet<Table> pCounted = new HashSet<Table>();

        public Campaign(Server server) { pServer = server; }

        public void Register(Dictionary<string, Action<Session, JsonObject>> h)
        {
            h["getOwnedExpansions"] = (s, m) => s.Send(OwnedExpansions(s.Player));
            h["getLevelData"] = GetLevelData;
            h["playCampaign"] = PlayCampaign;
            // A game ends on a player's move or resignation: after those, a campaign game that has just ended counts.
            After(h, "uiMultiSelectResponse", (s, m, ducats) => GameEnded(s));
            After(h, "resign", (s, m, ducats) => GameEnded(s));
            // Favors bought in the store: one for a ducat (paid when the ducats went down), ten with a paid receipt.
            After(h, "purchase", (s, m, ducats) => { if (Str(m["product"]) == "Favor" && s.Player.Ducats < ducats) AddFavors(s.Player, 1); });
            After(h, "verifyAppleReceipt", (s, m, ducats) => { if (Str(m["productId"]) == "favors10" && pServer.Store.ReceiptPaid(Str(m["receipt"]))) AddFavors(s.Player, 10); });
        }

        // Runs then after another area's handler, with the player's ducats from before it (nothing without a player).
        static void After(Dictionary<string, Action<Session, JsonObject>> h, string name, Action<Session, JsonObject, int> then)
        {
            Action<Session, JsonObject> inner;
            h.TryGetValue(name, out inner);
            h[name] = (s, m) =>
            {
                int ducats = s.Player == null ? 0 : s.Player.Ducats;
                if (inner != null) inner(s, m);
                if (s.Player != null) then(s, m, ducats);
            };
        }

        public static int Levels(string set) { return set == "Tutorial" ? 8 : 20; }

        public static int Acts(string set) { int i = Array.IndexOf(Sets, set); return i < 0 ? 0 : ActCounts[i]; }

        Progress Of(Player p)
        {
            Progress pr;
            if (!pProgress.TryGetValue(p, out pr)) pProgress[p] = pr = new Progress();
            return pr;
        }

        /// <summary>The next level this player plays in the set's act (1 if none was won; Levels+1 when mastered).</summary>
        public int NextLevel(Player p, string set, int act)
        {
            int level;
            lock (pLock) return Of(p).next.TryGetValue(set + " " + act, out level) ? level : 1;
        }

        public int Favors(Player p) { lock (pLock) return Of(p).favors; }

        public void AddFavors(Player p, int n) { lock (pLock) Of(p).favors += n; }

        /// <summary>A won level moves the act's progress on when it was the act's next level.</summary>
        public void LevelWon(Player p, string set, int act, int level)
        {
            lock (pLock)
                if (level == NextLevel(p, set, act) && level <= Levels(set)) Of(p).next[set + " " + act] = level + 1;
        }

        // A campaign level's game that is over moves its player's progress on once, when the player won:
        // did not resign and outscored every other seat that did not resign.
        void GameEnded(Session s)
        {
            Table t = pServer.Game.TableOf(s);
            JsonObject level = t == null ? null : t.Options["campaign"] as JsonObject;
            if (level == null || !t.Over || s.Player == null) return;
            lock (pLock) if (!pCounted.Add(t)) return;
            int me = t.SeatOf(s);
            bool won = !t.Seats[me].Resigned;
            for (int i = 0; i < t.Seats.Count; i++)
                if (i != me && !t.Seats[i].Resigned && t.VictoryPoints(i) >= t.VictoryPoints(me)) won = false;
            if (won) LevelWon(s.Player, Str(level["set"]), Server.AsInt(level["act"], 0), Server.AsInt(level["level"], 0));
        }

        public bool Owns(Player p, string set) { return set == "Tutorial" || p.OwnedSets.Contains(set); }

        // getOwnedExpansionsResult: owned sets, mastered acts, and the next level of every act played in.
        JsonObject OwnedExpansions(Player p)
        {
            if (p == null) return new JsonObject { ["message"] = "getOwnedExpansionsResult", ["result"] = "Please sign in first." };
            JsonArray owned = new JsonArray(), mastered = new JsonArray(), progress = new JsonArray();
            foreach (string set in Sets)
            {
                if (Owns(p, set) && set != "Tutorial") owned.Add(set);
                for (int act = 1; act <= Acts(set); act++)
                {
                    int next = NextLevel(p, set, act);
                    if (next > 1) progress.Add(new JsonObject { ["set"] = set, ["act"] = act, ["level"] = next });
                    if (next > Levels(set)) mastered.Add(new JsonObject { ["set"] = set, ["act"] = act });
                }
            }
            return new JsonObject { ["message"] = "getOwnedExpansionsResult", ["result"] = "OK", ["ownedExpansions"] = owned,
                ["mastered"] = mastered, ["progress"] = progress };
        }

        /// <summary>Why this player may not play that level, or null when it may.</summary>
        public string Refusal(Player p, string set, int act, int level)
        {
            if (p == null) return "Please sign in first.";
            if (act < 1 || act > Acts(set) || level < 1 || level > Levels(set)) return "There is no such level.";
            if (!Owns(p, set)) return "You do not own " + set + " yet. It can be bought in the store.";
            if (act > 1 && NextLevel(p, set, act - 1) <= Levels(set)) return "Finish act " + (act - 1) + " of " + set + " first.";
            int next = NextLevel(p, set, act);
            if (level > next) return "Win game " + next + " of this act first.";
            return null;
        }

        /// <summary>The level's kingdom: ten of the set's cards (always the same ten for one level).</summary>
        public static List<string> Kingdom(string set, int act, int level)
        {
            string[] cards = KingdomCards[Array.IndexOf(Sets, set)];
            List<string> kingdom = new List<string>();
            for (int i = 0; i < 10; i++) kingdom.Add(cards[((act - 1) * 20 + level - 1 + i) % cards.Length]);
            return kingdom;
        }

        static string Bane(List<string> kingdom)
        {
            if (!kingdom.Contains("youngWitch")) return null;
            foreach (string c in BaneCards) if (!kingdom.Contains(c)) return c;
            return null;
        }

        static JsonObject StartingDeck() { return new JsonObject { ["copper"] = 7, ["estate"] = 3 }; }

        // The same deck as the game takes it: a card name per card.
        static JsonArray StartingCards()
        {
            JsonArray cards = new JsonArray();
            foreach (KeyValuePair<string, JsonNode> e in StartingDeck())
                for (int i = 0; i < (int)e.Value; i++) cards.Add(e.Key);
            return cards;
        }

        static string Str(JsonNode n) { return n == null ? null : n.GetValueKind() == System.Text.Json.JsonValueKind.String ? n.GetValue<string>() : n.ToJsonString(); }

        void GetLevelData(Session s, JsonObject m)
        {
            string set = Str(m["set"]);
            int act = Server.AsInt(m["act"], 0), level = Server.AsInt(m["level"], 0);
            string refusal = Refusal(s.Player, set, act, level);
            if (refusal != null)
            {
                s.Send(new JsonObject { ["message"] = "getLevelDataResult", ["result"] = refusal });
                return;
            }
            List<string> kingdom = Kingdom(set, act, level);
            JsonArray kingdomDeck = new JsonArray();
            foreach (string c in kingdom) kingdomDeck.Add(c);
            JsonObject data = new JsonObject { ["message"] = "getLevelDataResult", ["result"] = "OK",
                ["players"] = new JsonArray {
                    new JsonObject { ["who"] = "Human", ["avatarId"] = s.Player.AvatarId, ["startingDeck"] = StartingDeck() },
                    new JsonObject { ["who"] = Bots[(level - 1) % Bots.Length], ["avatarId"] = Lobby.DefaultAvatarId, ["startingDeck"] = StartingDeck() } },
                ["kingdomDeck"] = kingdomDeck, ["eventCards"] = new JsonArray(), ["baneCard"] = Bane(kingdom) ?? "",
                ["story"] = set + ", act " + act + ": game " + level + " of " + Levels(set) + ". Win within " + TurnLimit + " turns to move on.",
                ["favors"] = Favors(s.Player) };
            s.Send(data);
        }

        // playCampaign {set, act, level, favors}: favors used come off the player's and add extra turns.
        void PlayCampaign(Session s, JsonObject m)
        {
            string set = Str(m["set"]);
            int act = Server.AsInt(m["act"], 0), level = Server.AsInt(m["level"], 0), favors = Math.Max(0, Server.AsInt(m["favors"], 0));
            string refusal = Refusal(s.Player, set, act, level);
            lock (pLock)
            {
                if (refusal == null && favors > Of(s.Player).favors) refusal = "You do not have " + favors + " favors.";
                if (refusal == null) Of(s.Player).favors -= favors;
            }
            if (refusal != null)
            {
                // Code 19: the result is "title:message" (the reply's own "message" field is its name).
                s.Send(new JsonObject { ["message"] = "playCampaignResult", ["result"] = "Locked Campaign:" + refusal, ["resultCode"] = 19 });
                return;
            }
            s.Send(new JsonObject { ["message"] = "playCampaignResult", ["result"] = "OK", ["resultCode"] = 0 });
            List<string> kingdom = Kingdom(set, act, level);
            JsonArray cards = new JsonArray();
            foreach (string c in kingdom) cards.Add(c);
            JsonObject options = new JsonObject { ["kingdom"] = cards, ["startingDecks"] = new JsonArray { StartingCards(), StartingCards() },
                ["tutorialLevel"] = set == "Tutorial" ? level : 0, ["turnLimit"] = TurnLimit + favors,
                ["campaign"] = new JsonObject { ["set"] = set, ["act"] = act, ["level"] = level } };
            if (Bane(kingdom) != null) options["baneCard"] = Bane(kingdom);
            pServer.Game.StartGame(new List<Session> { s }, 1, options);
        }
    }
}
