// Stand-in for the game's server: the plain card game: seeks, bot games, turns, game messages.
// A game here has the base cards and ten kingdom piles; treasures give coins, piles are bought,
// victory cards score. A few kingdom cards act, each asking one kind of choice: Pawn (check two
// buttons), Workshop (choose a card), Militia with Moat (a reaction trigger, then discards by
// dragging), Teacher (a reserve called with a call button, then the teacher's token buttons),
// Stash (placed on a shuffle); other kingdom actions do nothing. Card data (names, costs,
// types, coins, points, sets) comes from the client's own src/Resources/json/cards.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class Game
    {
        public const int DefaultTurnLimit = 30;
        public static readonly string[] BaseCards = { "copper", "silver", "gold", "estate", "duchy", "province", "curse" };

        readonly Server pServer;
        readonly object pLock = new object();
        readonly Dictionary<Session, Table> pTables = new Dictionary<Session, Table>();
        readonly Dictionary<Session, JsonObject> pSeeks = new Dictionary<Session, JsonObject>();
        readonly List<Session> pSeekInfo = new List<Session>();
        readonly List<Table> pLive = new List<Table>();
        readonly Dictionary<int, Table> pGames = new Dictionary<int, Table>();

        // Turns each seat may take in a seek or rematch game that names no "turnLimit".
        public int TurnLimit = DefaultTurnLimit;

        public Game(Server server) { pServer = server; }

        // A scalar as text (the client's JSON writer quotes every scalar), or null.
        public static string Str(JsonNode n)
        {
            if (n == null) return null;
            return n.GetValueKind() == System.Text.Json.JsonValueKind.String ? n.GetValue<string>() : n.ToJsonString();
        }

        public static bool Bool(JsonNode n) { return Str(n) == "true"; }

        public void Register(Dictionary<string, Action<Session, JsonObject>> h)
        {
            h["seekGame"] = SeekGame;
            h["cancelSeek"] = (s, m) => { lock (pLock) pSeeks.Remove(s); SendSeekInfo(); };
            h["subscribeToSeekInfo"] = (s, m) => { lock (pLock) if (!pSeekInfo.Contains(s)) pSeekInfo.Add(s); SendSeekInfo(s); };
            h["unsubscribeFromSeekInfo"] = (s, m) => { lock (pLock) pSeekInfo.Remove(s); };
            h["uiMultiSelectResponse"] = (s, m) =>
            {
                s.Send(new JsonObject { ["message"] = "uiMultiSelectResponseResult" });
                Table t = TableOf(s);
                // A repeat of an answer already taken (resent after a reconnect) is not applied again.
                if (t != null && s.TakeAnswer(Server.AsInt(m["sequenceNumber"], int.MaxValue))) t.Respond(s, m["data"] as JsonObject);
            };
            h["resign"] = (s, m) => { Table t = TableOf(s); if (t != null) t.Resign(s); };
            h["rematch"] = (s, m) => { Table t = TableOf(s); if (t != null && t.Over) StartGame(t.Humans(), t.Bots, t.Options); };
            h["sendChat"] = (s, m) => GameChat(s, m);
            h["checkCardsOwnership"] = CheckCardsOwnership;
        }

        /// <summary>Starts a game for these players and this many bots. options may hold "kingdom" (card
        /// names), "expansionBias" (the sets the rest comes from), "baneCard", "startingDecks", "tutorialLevel",
        /// "useVPCounters", "turnLimit".</summary>
        public void StartGame(List<Session> humans, int bots, JsonObject options)
        {
            if (humans.Count + bots < 2) throw new ArgumentException("a game needs at least 2 seats");
            options = options == null ? new JsonObject() : (JsonObject)options.DeepClone();
            if (options["turnLimit"] == null) options["turnLimit"] = TurnLimit;
            Table t = new Table(this, humans, bots, options);
            lock (pLock)
            {
                foreach (Session s in humans)
                {
                    pSeeks.Remove(s);
                    pTables[s] = t;
                }
                pLive.Add(t);
                pGames[t.Id] = t;
            }
            foreach (Session s in humans) s.ResetGameMessages();
            t.Start();
            SendSeekInfo();
        }

        /// <summary>The game this player is in, or last played (kept for game-over chat and rematch).</summary>
        public Table TableOf(Session s)
        {
            Table t;
            lock (pLock) return pTables.TryGetValue(s, out t) ? t : null;
        }

        public int ActiveSeeks { get { lock (pLock) return pSeeks.Count; } }

        /// <summary>Where a game's log is served (this server's HTTPS port), and the log there: its lines, or null.</summary>
        public string LogUrl(Table t) { return "https://127.0.0.1:" + pServer.Port + "/log/" + t.Id; }

        public string LogOf(string id)
        {
            Table t;
            int n;
            lock (pLock) if (!int.TryParse(id, out n) || !pGames.TryGetValue(n, out t)) return null;
            lock (t) return string.Join("\n", t.LogLines) + "\n";
        }

        /// <summary>A player back after a dropped connection (login with "reconnect":true): their seat in a
        /// running game moves from the old session to this one, which carries on its game messages.</summary>
        public void Rejoin(Session s, Player p)
        {
            List<Table> live;
            lock (pLock) live = new List<Table>(pLive);
            foreach (Table t in live)
                lock (t)
                {
                    Seat seat = t.Over ? null : t.Seats.Find(x => x.Session != null && x.Session != s && x.Session.Player == p);
                    if (seat == null) continue;
                    Session old = seat.Session;
                    seat.Session = s;
                    lock (pLock) { pTables.Remove(old); pTables[s] = t; }
                    s.TakeGameMessages(old);
                }
        }

        internal void Ended(Table t)
        {
            lock (pLock) pLive.Remove(t);
            SendSeekInfo();
        }

        // seekGame: a bot seek starts at once; a human seek waits in the seek list.
        void SeekGame(Session s, JsonObject m)
        {
            string humansBots = Game.Str(m["humansBots"]);
            if (s.Player == null || humansBots == null)
            {
                s.Send(new JsonObject { ["message"] = "seekGameResult", ["result"] = s.Player == null ? "Please sign in first." : "Missing humansBots." });
                return;
            }
            s.Send(new JsonObject { ["message"] = "seekGameResult", ["result"] = "OK" });
            if (humansBots == "bots")
            {
                JsonArray counts = m["numberOfPlayers"] as JsonArray;
                int players = counts != null && counts.Count > 0 ? Server.AsInt(counts[0], 2) : 2;
                string vp = Game.Str(m["vpCounters"]);
                StartGame(new List<Session> { s }, Math.Max(1, players - 1), new JsonObject { ["useVPCounters"] = vp == "always" || vp == "prefer_yes",
                    ["expansionBias"] = m["expansionBias"] == null ? null : m["expansionBias"].DeepClone() });
                return;
            }
            lock (pLock) pSeeks[s] = m;
            SendSeekInfo();
        }

        void SendSeekInfo(Session only = null)
        {
            List<Session> to;
            int games, seeks;
            lock (pLock)
            {
                to = only != null ? new List<Session> { only } : new List<Session>(pSeekInfo);
                games = pLive.Count;
                seeks = pSeeks.Count;
            }
            int online = 0;
            foreach (Session s in pServer.Sessions) if (s.Player != null) online++;
            foreach (Session s in to)
                s.Send(new JsonObject { ["message"] = "subscribeToSeekInfoResult", ["playersOnline"] = online, ["gamesInProgress"] = games, ["activeSeeks"] = seeks });
        }

        /// <summary>sendChat from a player at a table (any context but the lobby's "globalChat") goes to
        /// that table's players as a gameConversation chat; returns whether it was such a chat.</summary>
        public bool GameChat(Session s, JsonObject m)
        {
            Table t = TableOf(s);
            if (t == null || s.Player == null || Game.Str(m["context"]) == "globalChat") return false;
            JsonObject chat = new JsonObject { ["message"] = "chat", ["context"] = "gameConversation", ["from"] = s.Player.Name,
                ["text"] = Game.Str(m["text"]) ?? "", ["avatarId"] = s.Player.AvatarId };
            foreach (Session h in t.Humans()) h.Send(chat.ToJsonString(Server.Json));
            return true;
        }

        // checkCardsOwnership {cards:[...]} -> checkCardsOwnershipResult, unownedCards[{name:set, cards}] only when some are unowned.
        void CheckCardsOwnership(Session s, JsonObject m)
        {
            Dictionary<string, JsonArray> unowned = new Dictionary<string, JsonArray>();
            JsonArray cards = m["cards"] as JsonArray;
            if (cards != null)
            {
                foreach (JsonNode n in cards)
                {
                    CardData c = CardData.Get(Game.Str(n));
                    if (c == null || (s.Player != null && s.Player.OwnedSets.Contains(c.StoreSet))) continue;
                    if (!unowned.ContainsKey(c.StoreSet)) unowned[c.StoreSet] = new JsonArray();
                    unowned[c.StoreSet].Add(c.Id);
                }
            }
            JsonObject result = new JsonObject { ["message"] = "checkCardsOwnershipResult", ["result"] = "OK" };
            if (unowned.Count > 0)
            {
                JsonArray sets = new JsonArray();
                foreach (KeyValuePair<string, JsonArray> e in unowned) sets.Add(new JsonObject { ["name"] = e.Key, ["cards"] = e.Value });
                result["unownedCards"] = sets;
            }
            s.Send(result);
        }
    }

    /// <summary>One card face of the client's card data.</summary>
    public class CardData
    {
        public string Id, Name, Type, Set;
        public int Cost, Coin, Vp;
        public bool IsTreasure { get { return Type.StartsWith("treasure"); } }
        public bool IsVictory { get { return Type.Contains("victory"); } }
        public bool Marked;
        // A kingdom pile's card: none of the base cards, Platinum, Colony, events, ruins, shelters, prizes, knights,
        // travellers, potion cards, nor a card whose cost is marked (one that comes from outside the supply).
        public bool IsKingdom
        {
            get
            {
                return Type != "special" && !Marked && Array.IndexOf(Game.BaseCards, Id) < 0 && Id != "platinum" && Id != "colony"
                    && !System.Text.RegularExpressions.Regex.IsMatch(Type, "event|ruins|shelter|prize|knight|traveller|potion");
            }
        }

        /// <summary>The set as the store names it: "Base", "Intrigue", "Dark Ages", "Promos".</summary>
        public string StoreSet
        {
            get
            {
                if (Set == "baseSet") return "Base";
                if (Set.StartsWith("promo")) return "Promos";
                string s = Set.Split('-')[0];
                string r = char.ToUpperInvariant(s[0]).ToString();
                for (int i = 1; i < s.Length; i++) r += (char.IsUpper(s[i]) ? " " : "") + s[i];
                return r;
            }
        }

        static Dictionary<string, CardData> sCards;
        public static readonly List<CardData> All = new List<CardData>();

        public static CardData Get(string id)
        {
            Load();
            CardData c;
            return id != null && sCards.TryGetValue(id, out c) ? c : null;
        }

        // Reads src/Resources/json/cards.json, found above the program's folder (or the working folder).
        static void Load()
        {
            lock (All)
            {
                if (sCards != null) return;
                string path = null;
                foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
                    for (string dir = start; path == null && dir != null; dir = Path.GetDirectoryName(dir))
                        if (File.Exists(Path.Combine(dir, "src", "Resources", "json", "cards.json"))) path = Path.Combine(dir, "src", "Resources", "json", "cards.json");
                Dictionary<string, CardData> cards = new Dictionary<string, CardData>();
                foreach (JsonNode n in (JsonArray)JsonNode.Parse(File.ReadAllText(path))["cards"])
                {
                    string cost = Game.Str(n["cost"]);
                    int digits = 0;
                    while (digits < cost.Length && char.IsDigit(cost[digits])) digits++;
                    CardData c = new CardData { Id = Game.Str(n["nameId"]), Name = Game.Str(n["name"]["0"]), Type = Game.Str(n["type"]),
                        Set = Game.Str(n["set"]), Cost = digits > 0 ? int.Parse(cost.Substring(0, digits)) : 0, Marked = cost.Contains("*"),
                        Coin = Server.AsInt(n["coin"], 0), Vp = Server.AsInt(n["vp"], 0) };
                    cards[c.Id] = c;
                    All.Add(c);
                }
                sCards = cards;
            }
        }
    }

    /// <summary>A seat at a table: a human's session or a bot (Session null), and its cards.</summary>
    public class Seat
    {
        public string Name, AvatarId;
        public Session Session;
        public bool Resigned;
        public int Turns;
        public readonly List<string> Deck = new List<string>(), Hand = new List<string>(), Discard = new List<string>(), Tavern = new List<string>();
        // The Teacher's tokens (+1card, +1action, +1buy, +1coin) and the pile each is on.
        public readonly Dictionary<string, string> Tokens = new Dictionary<string, string>();
    }

    /// <summary>One game: seats, supply, whose turn, and the game messages it sends.</summary>
    public class Table
    {
        readonly Game pGame;
        readonly Random pRandom = new Random();
        readonly List<KeyValuePair<Session, JsonObject>> pOut = new List<KeyValuePair<Session, JsonObject>>();
        int pNextId;

        public readonly JsonObject Options;
        public readonly int Bots, TurnLimit;
        public readonly List<Seat> Seats = new List<Seat>();
        public readonly List<string> PileNames = new List<string>();
        public readonly Dictionary<string, List<string>> Piles = new Dictionary<string, List<string>>();
        public readonly List<string> Play = new List<string>();
        // The game's log as its lines were sent; served at its logUrl.
        public readonly List<string> LogLines = new List<string>();
        public readonly int Id = System.Threading.Interlocked.Increment(ref sGames);
        static int sGames;
        public int Current, Coins, Buys, Actions;
        public bool Over;

        public Table(Game game, List<Session> humans, int bots, JsonObject options)
        {
            pGame = game;
            Options = options;
            Bots = bots;
            TurnLimit = Server.AsInt(options["turnLimit"], Game.DefaultTurnLimit);
            foreach (Session s in humans)
                Seats.Add(new Seat { Session = s, Name = s.Player != null ? s.Player.Name : "Player " + s.Id, AvatarId = s.Player != null ? s.Player.AvatarId : "" });
            for (int b = 1; b <= bots; b++) Seats.Add(new Seat { Name = "Bot " + b, AvatarId = "" });
        }

        public List<Session> Humans()
        {
            List<Session> list = new List<Session>();
            foreach (Seat seat in Seats) if (seat.Session != null) list.Add(seat.Session);
            return list;
        }

        public int SeatOf(Session s) { return Seats.FindIndex(x => x.Session == s); }

        string NewCard(string face) { return face + "." + (++pNextId) + "."; }
        static string Face(string id) { return id.Split('.')[0]; }
        static string Name(string id) { CardData c = CardData.Get(Face(id)); return c == null ? Face(id) : c.Name; }

        // ---- set-up ----

        // The cards of a set that act here, each asking a choice.
        static readonly Dictionary<string, string[]> ActingCards = new Dictionary<string, string[]>
        {
            ["Base"] = new[] { "workshop", "militia", "moat" }, ["Intrigue"] = new[] { "pawn" }, ["Adventures"] = new[] { "teacher" }, ["Promos"] = new[] { "stash" }
        };

        List<string> ChooseKingdom()
        {
            JsonNode given = Options["kingdom"];
            if (given is JsonObject) given = given["cards"];
            List<string> kingdom = new List<string>();
            if (given is JsonArray)
                foreach (JsonNode n in (JsonArray)given)
                {
                    string id = Game.Str(n);
                    if (kingdom.Count < 10 && CardData.Get(id) != null && Array.IndexOf(Game.BaseCards, id) < 0 && !kingdom.Contains(id)) kingdom.Add(id);
                }
            // A seek's sets (expansionBias, as the store names them): each set's acting cards, then its other kingdom
            // cards; the base set's fill the rest.
            List<string> sets = new List<string>();
            if (Options["expansionBias"] is JsonArray) foreach (JsonNode n in (JsonArray)Options["expansionBias"]) sets.Add(Game.Str(n));
            string[] acting;
            foreach (string set in sets)
                if (ActingCards.TryGetValue(set ?? "", out acting))
                    foreach (string id in acting) if (kingdom.Count < 10 && !kingdom.Contains(id)) kingdom.Add(id);
            CardData.Get("copper");
            foreach (List<string> from in new[] { sets, new List<string> { "Base" } })
            {
                List<string> pool = new List<string>();
                foreach (CardData c in CardData.All) if (c.IsKingdom && from.Contains(c.StoreSet) && !kingdom.Contains(c.Id)) pool.Add(c.Id);
                while (kingdom.Count < 10 && pool.Count > 0)
                {
                    int i = pRandom.Next(pool.Count);
                    kingdom.Add(pool[i]);
                    pool.RemoveAt(i);
                }
            }
            JsonArray kept = new JsonArray();
            foreach (string id in kingdom) kept.Add(id);
            Options["kingdom"] = kept;
            string bane = Game.Str(Options["baneCard"]);
            if (bane != null && CardData.Get(bane) != null && !kingdom.Contains(bane)) kingdom.Add(bane);
            return kingdom;
        }

        List<string> StartingDeck(int seat)
        {
            List<string> faces = new List<string>();
            JsonArray decks = Options["startingDecks"] as JsonArray;
            if (decks != null && seat < decks.Count && decks[seat] is JsonArray)
                foreach (JsonNode n in (JsonArray)decks[seat]) if (CardData.Get(Game.Str(n)) != null) faces.Add(Game.Str(n));
            if (faces.Count == 0)
                for (int i = 0; i < 10; i++) faces.Add(i < 7 ? "copper" : "estate");
            return faces;
        }

        public void Start()
        {
            lock (this)
            {
                int n = Seats.Count;
                List<string> kingdom = ChooseKingdom();
                PileNames.AddRange(Game.BaseCards);
                PileNames.AddRange(kingdom);
                List<string> faces = new List<string>(PileNames);
                JsonArray costs = new JsonArray(), pileInfos = new JsonArray(), decks = new JsonArray();
                foreach (string pile in PileNames)
                {
                    CardData c = CardData.Get(pile);
                    int size = pile == "copper" ? 60 - 7 * n : pile == "silver" ? 40 : pile == "gold" ? 30 : pile == "curse" ? 10 * (n - 1)
                        : c.IsVictory ? (n == 2 ? 8 : 12) : 10;
                    Piles[pile] = new List<string>();
                    for (int i = 0; i < size; i++) Piles[pile].Add(NewCard(pile));
                    pileInfos.Add(new JsonObject { ["name"] = pile });
                    costs.Add(new JsonObject { ["card"] = pile, ["cost"] = c.Cost, ["coin"] = 0 });
                }
                for (int i = 0; i < n; i++)
                {
                    JsonArray deck = new JsonArray();
                    foreach (string face in StartingDeck(i))
                    {
                        deck.Add(face);
                        Seats[i].Deck.Add(NewCard(face));
                        if (!faces.Contains(face)) faces.Add(face);
                    }
                    decks.Add(deck);
                }
                JsonArray playerInfos = new JsonArray();
                foreach (Seat seat in Seats) playerInfos.Add(new JsonObject { ["name"] = seat.Name, ["avatarId"] = seat.AvatarId });
                for (int i = 0; i < n; i++)
                {
                    if (Seats[i].Session == null) continue;
                    JsonArray cards = new JsonArray();
                    foreach (string face in faces) cards.Add(face);
                    JsonObject setup = new JsonObject
                    {
                        ["pileInfos"] = pileInfos.DeepClone(), ["cards"] = cards, ["previewCards"] = new JsonArray(), ["matNames"] = new JsonArray(),
                        ["tutorialLevel"] = Server.AsInt(Options["tutorialLevel"], 0), ["startingDecks"] = decks.DeepClone(), ["numPlayers"] = n,
                        ["playerIndex"] = i, ["useVPCounters"] = Game.Bool(Options["useVPCounters"]), ["playerInfos"] = playerInfos.DeepClone(),
                        ["counterNames"] = new JsonArray()
                    };
                    if (Game.Str(Options["baneCard"]) != null) setup["baneCard"] = Game.Str(Options["baneCard"]);
                    EmitTo(Seats[i].Session, "gameSetup", setup);
                }
                Log("--- Game Setup ---");
                Emit("addLog", new JsonObject { ["logUrl"] = pGame.LogUrl(this) });
                foreach (string pile in PileNames)
                    Emit("putCards", new JsonObject { ["cards"] = Ids(Piles[pile]), ["target"] = new JsonObject { ["name"] = "supply", ["supplyDeck"] = pile } });
                Emit("setCardCosts", new JsonObject { ["costs"] = costs });
                for (int i = 0; i < n; i++)
                {
                    Emit("putCards", new JsonObject { ["cards"] = Ids(Seats[i].Deck), ["target"] = new JsonObject { ["name"] = "deck", ["playerIndex"] = i } });
                    List<string> names = new List<string>();
                    foreach (string id in Seats[i].Deck) names.Add(Name(id));
                    Log(Seats[i].Name + " - starting cards: " + string.Join(", ", names));
                    // A tutorial deals its Coppers first (its steps name them); other games shuffle.
                    if (Server.AsInt(Options["tutorialLevel"], 0) > 0) Seats[i].Deck.Reverse();
                    else Shuffle(Seats[i].Deck);
                }
                Emit("gameEvent2", new JsonObject { ["code"] = "system.startGame" });
                for (int i = 0; i < n; i++) Draw(i, 5, null);
                if (Bots > 0) Emit("addChat", new JsonObject { ["text"] = "Good luck, have fun!", ["color"] = "#ffffff", ["playerName"] = Seats[n - 1].Name, ["lockVisible"] = false });
                StartTurn(0);
                Flush();
            }
        }

        // ---- turns ----

        static readonly string[] TokenNames = { "+1card", "+1action", "+1buy", "+1coin" };
        int pAskSeat = -1;
        Action<JsonObject> pAsk;
        bool pBuyPhase;

        static bool IsAction(string id) { return CardData.Get(Face(id)).Type.Contains("action"); }

        void StartTurn(int seat)
        {
            Current = seat;
            Coins = 0;
            Buys = 1;
            Actions = 1;
            pBuyPhase = false;
            Seats[seat].Turns++;
            JsonArray states = new JsonArray();
            for (int i = 0; i < Seats.Count; i++) states.Add(new JsonObject { ["playerIndex"] = i, ["state"] = i == seat ? "turn" : "normal" });
            Emit("setPlayerAvatarStates", new JsonObject { ["states"] = states });
            Emit("gameEvent2", new JsonObject { ["code"] = "system.onStartTurn", ["playerIndex"] = seat });
            Log("Turn " + Seats[seat].Turns + " - " + Seats[seat].Name);
            UpdateState();
            if (Seats[seat].Session == null) BotTurn();
            else CallReserves(Prompt);
        }

        int Turn()
        {
            int turns = 0;
            foreach (Seat s in Seats) turns += s.Turns;
            return turns;
        }

        void UpdateState()
        {
            Emit("updateState", new JsonObject { ["numBuys"] = Buys, ["numActions"] = Actions, ["numCoins"] = Coins, ["numPotions"] = 0,
                ["numPlayerTurns"] = Turn(), ["dominionPhase"] = pBuyPhase ? "buy" : "action" });
        }

        /// <summary>Asks a seat for a choice (the uiMultiSelect fields in prompt) and runs then with the answer; a bot
        /// answers botAnswer at once. In a tutorial game every choice names the response the tutorial expects. The
        /// status line (after the prompt) tells what is asked.</summary>
        void Ask(int seat, string status, JsonObject prompt, JsonObject botAnswer, Action<JsonObject> then)
        {
            if (Seats[seat].Session == null) { then(botAnswer ?? new JsonObject()); return; }
            foreach (string key in new[] { "buttons", "clickables", "draggables", "choosableCards", "triggers" })
                if (prompt[key] == null) prompt[key] = new JsonArray();
            // Cards that may be moved (draggables) are highlighted as sources: only a highlighted card can be dragged.
            if (prompt["highlightState"] == null) prompt["highlightState"] = ((JsonArray)prompt["draggables"]).Count > 0 ? "highlightSource" : "";
            if (Server.AsInt(Options["tutorialLevel"], 0) == 0) prompt.Remove("requiredResponse");
            else if (prompt["requiredResponse"] == null)
                prompt["requiredResponse"] = botAnswer != null ? botAnswer.DeepClone() : new JsonObject();
            pAskSeat = seat;
            pAsk = then;
            EmitTo(Seats[seat].Session, "uiMultiSelect", prompt);
            EmitTo(Seats[seat].Session, "showStatusMessage", new JsonObject { ["message"] = status, ["summaryMessage"] = false, ["fadeOut"] = false });
        }

        // The turn's own choice: play an action (action phase) or a treasure, buy an affordable pile, end the turn.
        void Prompt()
        {
            Seat seat = Seats[Current];
            JsonArray draggables = new JsonArray(), clickables = new JsonArray();
            bool treasures = false;
            foreach (string id in seat.Hand)
            {
                bool treasure = CardData.Get(Face(id)).IsTreasure;
                treasures |= treasure;
                if (treasure || (IsAction(id) && !pBuyPhase && Actions > 0))
                    draggables.Add(new JsonObject { ["card"] = id, ["source"] = Area("hand", Current), ["destinations"] = new JsonArray { Area("play", -1) } });
            }
            if (Buys > 0)
                foreach (string pile in PileNames)
                    if (Piles[pile].Count > 0 && CardData.Get(pile).Cost <= Coins)
                        clickables.Add(SupplyClickable(pile));
            JsonArray buttons = new JsonArray { Button("endTurn", "end_turn", "End Turn") };
            if (treasures) buttons.Add(Button("playTreasures", "play_all", "Play Treasures"));
            Ask(Current, "", new JsonObject { ["buttons"] = buttons, ["clickables"] = clickables, ["draggables"] = draggables,
                ["requiredResponse"] = new JsonObject { ["id"] = treasures ? "playTreasures" : "endTurn" } }, null, Answer);
        }

        void Answer(JsonObject data)
        {
            Seat seat = Seats[Current];
            string id = Game.Str(data["id"]);
            string card = Game.Str(data["card"]);
            JsonObject area = data["area"] as JsonObject;
            if (id == "endTurn")
            {
                EndTurn();
                return;
            }
            if (card != null && seat.Hand.Contains(card) && IsAction(card) && !pBuyPhase && Actions > 0)
            {
                PlayAction(card, Prompt);
                return;
            }
            if (id == "playTreasures") PlayTreasures(new List<string>(seat.Hand));
            else if (card != null) PlayTreasures(new List<string> { card });
            else if (area != null) Buy(Game.Str(area["supplyDeck"]));
            Prompt();
        }

        static JsonObject Button(string id, string image, string text)
        {
            return new JsonObject { ["id"] = id, ["name"] = text, ["image"] = image, ["text"] = text };
        }

        static JsonObject SupplyClickable(string pile)
        {
            return new JsonObject { ["type"] = "buy", ["target"] = new JsonObject { ["area"] = new JsonObject { ["name"] = "supply", ["supplyDeck"] = pile } } };
        }

        static JsonObject Area(string name, int playerIndex)
        {
            JsonObject area = new JsonObject { ["name"] = name };
            if (playerIndex >= 0) area["playerIndex"] = playerIndex;
            return new JsonObject { ["area"] = area };
        }

        /// <summary>A uiMultiSelectResponse from the seat that was asked: {"id"}/{"ids"} for buttons, the draggable with
        /// its destination for a card moved, the clickable's target for a pile, {"chooseCard"}, {"stashLocations"}.
        /// Scalars may come quoted.</summary>
        public void Respond(Session s, JsonObject data)
        {
            lock (this)
            {
                if (Over || data == null || pAsk == null || SeatOf(s) != pAskSeat) return;
                Action<JsonObject> then = pAsk;
                int seat = pAskSeat;
                pAsk = null;
                then(data);
                // A seat that its answer leaves with nothing to answer has its status line cleared.
                if (pAsk == null || pAskSeat != seat)
                    EmitTo(s, "showStatusMessage", new JsonObject { ["message"] = "", ["summaryMessage"] = false, ["fadeOut"] = false });
                Flush();
            }
        }

        public void Resign(Session s)
        {
            lock (this)
            {
                int seat = SeatOf(s);
                if (Over || seat < 0) return;
                Seats[seat].Resigned = true;
                Log(Seats[seat].Name + " - resigns");
                GameOver();
                Flush();
            }
        }

        void PlayTreasures(List<string> ids)
        {
            Seat seat = Seats[Current];
            JsonArray moves = new JsonArray();
            List<string> names = new List<string>();
            foreach (string id in ids)
            {
                CardData c = CardData.Get(Face(id));
                if (!seat.Hand.Contains(id) || !c.IsTreasure) continue;
                seat.Hand.Remove(id);
                Play.Add(id);
                Coins += Math.Max(c.Coin, 1);
                names.Add(c.Name);
                moves.Add(Move(id, Area("hand", Current), Area("play", -1)));
            }
            if (moves.Count == 0) return;
            pBuyPhase = true;
            Emit("moveCards", new JsonObject { ["moves"] = moves });
            Log(seat.Name + " - plays " + string.Join(", ", names));
            UpdateState();
        }

        bool Buy(string pile)
        {
            if (pile == null || !Piles.ContainsKey(pile) || Piles[pile].Count == 0 || Buys < 1 || CardData.Get(pile).Cost > Coins) return false;
            Coins -= CardData.Get(pile).Cost;
            Buys--;
            pBuyPhase = true;
            Gain(Current, pile);
            UpdateState();
            return true;
        }

        void Gain(int s, string pile)
        {
            List<string> cards = Piles[pile];
            string id = cards[cards.Count - 1];
            cards.RemoveAt(cards.Count - 1);
            Seats[s].Discard.Add(id);
            if (pile == "gold" || pile == "province") Emit("gameEvent2", new JsonObject { ["code"] = pile + ".onBeforeGain" });
            JsonObject source = Area("supply", -1);
            source["area"]["supplyDeck"] = pile;
            Emit("moveCards", new JsonObject { ["moves"] = new JsonArray { Move(id, source, Area("discard", s)) } });
            Log(Seats[s].Name + " - gains " + Name(id));
        }

        // An area whose cards the other players see face down.
        static JsonObject Hidden(JsonObject area) { area["area"]["opponentsSeeBacks"] = true; return area; }

        static JsonObject Move(string id, JsonObject source, JsonObject destination)
        {
            return new JsonObject { ["sourceCard"] = id, ["source"] = source, ["destination"] = destination };
        }

        void MoveOne(string id, JsonObject source, JsonObject destination)
        {
            Emit("moveCards", new JsonObject { ["moves"] = new JsonArray { Move(id, source, destination) } });
        }

        // ---- kingdom cards that ask something ----

        // Plays an action from the current player's hand.
        void PlayAction(string id, Action done)
        {
            Seat seat = Seats[Current];
            seat.Hand.Remove(id);
            Play.Add(id);
            Actions--;
            MoveOne(id, Area("hand", Current), Area("play", -1));
            Log(seat.Name + " - plays " + Name(id));
            Effect(id, () => { UpdateState(); done(); });
        }

        void Effect(string id, Action done)
        {
            Seat seat = Seats[Current];
            switch (Face(id))
            {
                // Militia here only runs its attack. The card game's Militia also gives +2 coins,
                // and this stub never adds them to Coins.
                case "militia": Militia(1, done); break;
                case "workshop": Workshop(done); break;
                case "pawn": Pawn(done); break;
                case "teacher":
                    // A reserve: it waits on the tavern mat until called.
                    Play.Remove(id);
                    seat.Tavern.Add(id);
                    MoveOne(id, Area("play", -1), Area("tavernMat", Current));
                    done();
                    break;
                default: done(); break;
            }
        }

        // Each other player in turn may reveal a Moat from hand (a trigger); else they discard down to 3 cards.
        void Militia(int k, Action done)
        {
            if (k >= Seats.Count) { done(); return; }
            int o = (Current + k) % Seats.Count;
            Action next = () => Militia(k + 1, done);
            if (Seats[o].Hand.Find(id => Face(id) == "moat") == null) { DiscardDown(o, next); return; }
            JsonObject trigger = new JsonObject { ["card"] = "moat", ["count"] = 1, ["buttons"] = new JsonArray { Button("moat", "reveal", "Reveal") } };
            Ask(o, "Reveal a reaction?", new JsonObject { ["prompt"] = "Militia: reveal a reaction?", ["triggers"] = new JsonArray { trigger },
                ["buttons"] = new JsonArray { Button("done", "done", "Done"), Button("resolveAll", "resolve_all", "Resolve All") } },
                new JsonObject { ["id"] = "moat" }, a =>
                {
                    if (Game.Str(a["id"]) == "done") { DiscardDown(o, next); return; }
                    Log(Seats[o].Name + " - reveals Moat");
                    next();
                });
        }

        // The player drags (or clicks) one card at a time from hand to their discard pile until 3 are left.
        void DiscardDown(int o, Action done)
        {
            Seat seat = Seats[o];
            if (seat.Hand.Count <= 3) { done(); return; }
            JsonArray draggables = new JsonArray();
            foreach (string id in seat.Hand) draggables.Add(new JsonObject { ["card"] = id, ["source"] = Area("hand", o), ["destinations"] = new JsonArray { Area("discard", o) } });
            Ask(o, "Discard " + (seat.Hand.Count - 3) + (seat.Hand.Count == 4 ? " card" : " cards"), new JsonObject { ["draggables"] = draggables }, new JsonObject { ["card"] = seat.Hand[0] }, a =>
            {
                string card = Game.Str(a["card"]);
                if (card != null && seat.Hand.Remove(card))
                {
                    seat.Discard.Add(card);
                    MoveOne(card, Area("hand", o), Area("discard", o));
                    Log(seat.Name + " - discards " + Name(card));
                }
                DiscardDown(o, done);
            });
        }

        // Gain a card costing up to 4, chosen from the list of such piles.
        void Workshop(Action done)
        {
            JsonArray faces = new JsonArray();
            foreach (string pile in PileNames) if (Piles[pile].Count > 0 && CardData.Get(pile).Cost <= 4) faces.Add(pile);
            Ask(Current, "Gain a card costing up to 4", new JsonObject { ["choosableCards"] = faces }, new JsonObject { ["chooseCard"] = "silver" }, a =>
            {
                string face = Game.Str(a["chooseCard"]);
                if (face != null && Piles.ContainsKey(face) && Piles[face].Count > 0 && CardData.Get(face).Cost <= 4) Gain(Current, face);
                done();
            });
        }

        // Two different of +1 Card, +1 Action, +1 Buy, +1 Coin, checked on four buttons.
        void Pawn(Action done)
        {
            JsonArray choices = new JsonArray();
            foreach (string t in TokenNames) choices.Add(Button(t.Substring(2), "pawn_" + t.Substring(2), t));
            Ask(Current, "Choose two", new JsonObject { ["buttons"] = choices, ["numButtonsToCheck"] = 2 }, new JsonObject { ["ids"] = new JsonArray { "card", "action" } }, a =>
            {
                List<string> picked = new List<string>();
                JsonArray ids = a["ids"] as JsonArray;
                if (ids != null) foreach (JsonNode n in ids) { if (!picked.Contains(Game.Str(n)) && picked.Count < 2) picked.Add(Game.Str(n)); }
                else if (Game.Str(a["id"]) != null) picked.Add(Game.Str(a["id"]));
                foreach (string p in picked)
                {
                    if (p == "action") Actions++;
                    else if (p == "buy") Buys++;
                    else if (p == "coin") Coins++;
                }
                Log(Seats[Current].Name + " - chooses " + string.Join(", ", picked));
                Draw(Current, picked.Contains("card") ? 1 : 0, done);
            });
        }

        // At the start of a turn a Teacher on the player's tavern mat may be called (a call button).
        void CallReserves(Action then)
        {
            Seat seat = Seats[Current];
            string teacher = seat.Tavern.Find(id => Face(id) == "teacher");
            if (teacher == null) { then(); return; }
            Ask(Current, "Call Teacher?", new JsonObject { ["buttons"] = new JsonArray { Button("call_teacher", "call_teacher", "Call"), Button("done", "done", "Done") } },
                new JsonObject { ["id"] = "done" }, a =>
                {
                    if (Game.Str(a["id"]) != "call_teacher") { then(); return; }
                    seat.Tavern.Remove(teacher);
                    Play.Add(teacher);
                    MoveOne(teacher, Area("tavernMat", Current), Area("play", -1));
                    Log(seat.Name + " - calls Teacher");
                    Teach(then);
                });
        }

        // Teacher: one of the four +1 tokens (teacher buttons) goes onto an action supply pile (a clickable pile)
        // that holds none of the player's tokens.
        void Teach(Action then)
        {
            Seat seat = Seats[Current];
            JsonArray tokens = new JsonArray();
            foreach (string t in TokenNames) tokens.Add(Button(t, "plus_1_" + t.Substring(2) + "_token", t));
            Ask(Current, "Choose a token", new JsonObject { ["buttons"] = tokens }, new JsonObject { ["id"] = "+1card" }, a =>
            {
                string token = Game.Str(a["id"]);
                JsonArray piles = new JsonArray();
                foreach (string pile in PileNames)
                    if (Piles[pile].Count > 0 && IsAction(pile) && !seat.Tokens.ContainsValue(pile)) piles.Add(SupplyClickable(pile));
                if (Array.IndexOf(TokenNames, token) < 0 || piles.Count == 0) { then(); return; }
                Ask(Current, "Choose a pile for the token", new JsonObject { ["clickables"] = piles }, (JsonObject)piles[0]["target"].DeepClone(), b =>
                {
                    string pile = Game.Str(b["area"] is JsonObject ? b["area"]["supplyDeck"] : null);
                    if (pile != null && Piles.ContainsKey(pile) && IsAction(pile) && !seat.Tokens.ContainsValue(pile))
                    {
                        JsonObject state = new JsonObject();
                        string old;
                        if (seat.Tokens.TryGetValue(token, out old)) state[token] = new JsonObject { ["playerIndex"] = Current, ["deckName"] = old, ["exists"] = false };
                        Emit("updateState", state);
                        // The token is only recorded and shown on its pile. Playing a card from
                        // that pile never gives the token's +1 here, unlike the card game, where
                        // the token's bonus comes before the card's own effect.
                        seat.Tokens[token] = pile;
                        Emit("updateState", new JsonObject { [token] = new JsonObject { ["playerIndex"] = Current, ["deckName"] = pile, ["exists"] = true } });
                        Log(seat.Name + " - puts the " + token + " token on " + Name(pile));
                    }
                    then();
                });
            });
        }

        // ---- bots, end of turn, drawing ----

        // Plays an action if it holds one, then buys the best card the coins cover: Province, Gold, Silver.
        void BotTurn()
        {
            string action = Seats[Current].Hand.Find(id => IsAction(id));
            if (action != null) PlayAction(action, BotBuys);
            else BotBuys();
        }

        void BotBuys()
        {
            PlayTreasures(new List<string>(Seats[Current].Hand));
            string[] wishes = { "province", "gold", "silver" };
            foreach (string pile in wishes)
                if (Buy(pile)) break;
            EndTurn();
        }

        void EndTurn()
        {
            Seat seat = Seats[Current];
            JsonArray moves = new JsonArray();
            foreach (string id in Play) moves.Add(Move(id, Area("play", -1), Area("discard", Current)));
            foreach (string id in seat.Hand) moves.Add(Move(id, Area("hand", Current), Area("discard", Current)));
            seat.Discard.AddRange(Play);
            seat.Discard.AddRange(seat.Hand);
            Play.Clear();
            seat.Hand.Clear();
            if (moves.Count > 0) Emit("moveCards", new JsonObject { ["moves"] = moves });
            Draw(Current, 5, () =>
            {
                int next = (Current + 1) % Seats.Count;
                // The game ends only when the Province pile is empty or the next seat reaches the
                // turn limit. The card game also ends when any three supply piles are empty, which
                // this stub never checks.
                if (Piles["province"].Count == 0 || Seats[next].Turns >= TurnLimit) GameOver();
                else StartTurn(next);
            });
        }

        // Draws count cards, shuffling the discard pile into the deck when it runs out; a player whose shuffled
        // deck holds Stashes first places them (placeStashes). then runs once the cards are drawn.
        void Draw(int s, int count, Action then)
        {
            Seat seat = Seats[s];
            JsonArray moves = new JsonArray();
            for (int k = 0; k < count; k++)
            {
                if (seat.Deck.Count == 0)
                {
                    if (seat.Discard.Count == 0) break;
                    if (moves.Count > 0) Emit("moveCards", new JsonObject { ["moves"] = moves });
                    moves = new JsonArray();
                    JsonArray back = new JsonArray();
                    foreach (string id in seat.Discard) back.Add(Move(id, Area("discard", s), Hidden(Area("deck", s))));
                    Emit("moveCards", new JsonObject { ["moves"] = back });
                    Emit("gameEvent2", new JsonObject { ["code"] = "system.onShuffle" });
                    Log(seat.Name + " - shuffles their deck");
                    seat.Deck.AddRange(seat.Discard);
                    seat.Discard.Clear();
                    Shuffle(seat.Deck);
                    int stashes = seat.Deck.FindAll(id => Face(id) == "stash").Count, left = count - k;
                    if (stashes > 0 && seat.Session != null)
                    {
                        Ask(s, "Place your Stash", new JsonObject { ["placeStashes"] = stashes }, null, a =>
                        {
                            PlaceStashes(seat, a["stashLocations"] as JsonArray);
                            Draw(s, left, then);
                        });
                        return;
                    }
                }
                string card = seat.Deck[seat.Deck.Count - 1];
                seat.Deck.RemoveAt(seat.Deck.Count - 1);
                seat.Hand.Add(card);
                moves.Add(Move(card, Area("deck", s), Hidden(Area("hand", s))));
            }
            if (moves.Count > 0) Emit("moveCards", new JsonObject { ["moves"] = moves });
            if (then != null) then();
        }

        // Puts the Stashes at the chosen places of the deck, counted from the top.
        void PlaceStashes(Seat seat, JsonArray places)
        {
            List<string> fromTop = new List<string>(seat.Deck), stashes = fromTop.FindAll(id => Face(id) == "stash");
            fromTop.Reverse();
            fromTop.RemoveAll(id => Face(id) == "stash");
            List<int> at = new List<int>();
            if (places != null) foreach (JsonNode n in places) at.Add(Server.AsInt(n, 0));
            at.Sort();
            for (int i = 0; i < stashes.Count; i++) fromTop.Insert(Math.Max(0, Math.Min(i < at.Count ? at[i] : 0, fromTop.Count)), stashes[i]);
            fromTop.Reverse();
            seat.Deck.Clear();
            seat.Deck.AddRange(fromTop);
            Log(seat.Name + " - places " + stashes.Count + " Stash");
        }

        void Shuffle(List<string> cards)
        {
            for (int i = cards.Count - 1; i > 0; i--)
            {
                int j = pRandom.Next(i + 1);
                string t = cards[i];
                cards[i] = cards[j];
                cards[j] = t;
            }
        }

        // ---- end ----

        public int VictoryPoints(int s)
        {
            int vp = 0;
            foreach (KeyValuePair<string, int> e in VictoryCards(s)) vp += e.Value * CardVp(e.Key, s);
            return vp;
        }

        List<string> Owned(int s)
        {
            List<string> all = new List<string>(Seats[s].Deck);
            all.AddRange(Seats[s].Hand);
            all.AddRange(Seats[s].Discard);
            all.AddRange(Seats[s].Tavern);
            if (s == Current) all.AddRange(Play);
            return all;
        }

        int CardVp(string face, int s)
        {
            return face == "gardens" ? Owned(s).Count / 10 : CardData.Get(face).Vp;
        }

        Dictionary<string, int> VictoryCards(int s)
        {
            Dictionary<string, int> counts = new Dictionary<string, int>();
            foreach (string id in Owned(s))
            {
                CardData c = CardData.Get(Face(id));
                if (c.IsVictory || c.Type == "curse" || c.Vp != 0) counts[c.Id] = (counts.ContainsKey(c.Id) ? counts[c.Id] : 0) + 1;
            }
            return counts;
        }

        void GameOver()
        {
            Over = true;
            int n = Seats.Count;
            int[] vps = new int[n];
            for (int i = 0; i < n; i++) vps[i] = VictoryPoints(i);
            JsonArray scores = new JsonArray(), winners = new JsonArray();
            for (int i = 0; i < n; i++)
            {
                int rank = 1;
                for (int j = 0; j < n; j++)
                    if (j != i && (Seats[i].Resigned ? !Seats[j].Resigned || j < i : !Seats[j].Resigned && vps[j] > vps[i])) rank++;
                if (rank == 1) winners.Add(i);
                JsonArray infos = new JsonArray();
                foreach (KeyValuePair<string, int> e in VictoryCards(i))
                    infos.Add(new JsonObject { ["name"] = e.Key, ["count"] = e.Value, ["victoryPoints"] = CardVp(e.Key, i) });
                scores.Add(new JsonObject { ["playerIndex"] = i, ["playerName"] = Seats[i].Name, ["victoryPoints"] = vps[i], ["resign"] = Seats[i].Resigned,
                    ["quit"] = false, ["bot"] = Seats[i].Session == null, ["rank"] = rank, ["cardInfos"] = infos });
            }
            Log("--- Game Over ---");
            Emit("gameEvent2", new JsonObject { ["code"] = "system.onGameOver", ["winnerPlayerIndexes"] = winners });
            Emit("gameOver", new JsonObject { ["scores"] = scores, ["tutorial"] = Server.AsInt(Options["tutorialLevel"], 0) > 0 });
        }

        // ---- messages ----

        static JsonArray Ids(List<string> ids)
        {
            JsonArray a = new JsonArray();
            foreach (string id in ids) a.Add(id);
            return a;
        }

        void Log(string text) { LogLines.Add(text); Emit("addLog", new JsonObject { ["text"] = text }); }
        void Emit(string type, JsonObject data) { EmitTo(null, type, data); }
        void EmitTo(Session s, string type, JsonObject data) { pOut.Add(new KeyValuePair<Session, JsonObject>(s, MessageGroups.Entry(type, data))); }

        // Sends what was emitted as one GameMessage to each human (entries meant for another seat left out);
        // after the game's end, the plain gameFinishedSetup.
        void Flush()
        {
            foreach (Session s in Humans())
            {
                List<JsonObject> entries = new List<JsonObject>();
                foreach (KeyValuePair<Session, JsonObject> e in pOut)
                    if (e.Key == null || e.Key == s) entries.Add((JsonObject)e.Value.DeepClone());
                if (entries.Count > 0) s.SendGameMessage(entries);
                if (Over) s.Send(new JsonObject { ["message"] = "gameFinishedSetup", ["rematchAvailable"] = true, ["saveKingdomAvailable"] = true });
            }
            pOut.Clear();
            if (Over) pGame.Ended(this);
        }
    }
}
