// Stand-in for the game's server: products, purchases, leaderboard and startup message.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class Store
    {
        // Ducat prices of the products the store lists (getProductsResult keys). "Complete My
        // Collection" costs what the sets and promos still unowned cost together.
        public static readonly string[] Sets = { "Dark Ages", "Alchemy", "Prosperity", "Cornucopia", "Guilds", "Hinterlands", "Adventures", "Seaside", "Intrigue" };
        public static readonly string[] Promos = { "Walled Village", "Governor", "Prince", "Stash", "Black Market", "Envoy", "Summon" };
        public const string Collection = "Complete My Collection", Yearly = "Subscription 2016", Monthly = "Subscription 30 Days";
        public const int PageSize = 10;
        // Bought with real money through the store's billing (receipt checked by verifyAppleReceipt).
        static readonly Dictionary<string, int> MoneyPrices = new Dictionary<string, int> { [Yearly] = 700, [Monthly] = 80 };

        readonly Server pServer;

        public Store(Server server) { pServer = server; }

        public void Register(Dictionary<string, Action<Session, JsonObject>> h)
        {
            h["getProducts"] = (s, m) => s.Send(Products(s.Player));
            h["purchase"] = Purchase;
            h["verifyAppleReceipt"] = VerifyReceipt;
            h["getLeaderboard"] = (s, m) => s.Send(Leaderboard(s.Player, Server.AsInt(m["startIndex"], -1)));
            h["getStartupMessage"] = (s, m) => s.Send(new JsonObject { ["message"] = "getStartupMessageResult",
                ["title"] = "Welcome Back", ["text"] = "New players are waiting for a game in the lobby." });
            h["crossDevicePlayerPref"] = (s, m) => s.Send(new JsonObject { ["message"] = "crossDevicePlayerPrefResult", ["result"] = s.Player == null ? "Please sign in first." : "OK" });
        }

        static string Str(JsonObject m, string key) { return m[key] == null ? "" : m[key].ToString(); }

        public static int SetPrice(string product)
        {
            if (Array.IndexOf(Sets, product) >= 0) return product == "Dark Ages" ? 200 : product == "Alchemy" || product == "Cornucopia" || product == "Guilds" ? 75 : 150;
            return Array.IndexOf(Promos, product) >= 0 ? 15 : 0;
        }

        // Ducats the player still has to pay for a product; 0 when owned, -1 when not sold for ducats.
        static int Cost(Player p, string product)
        {
            if (product == "Favor") return 1;
            if (product == Collection)
            {
                int sum = 0;
                foreach (string x in Sets) sum += p.OwnedSets.Contains(x) ? 0 : SetPrice(x);
                foreach (string x in Promos) sum += p.OwnedSets.Contains(x) ? 0 : SetPrice(x);
                return sum;
            }
            int price = SetPrice(product);
            return price == 0 ? -1 : p.OwnedSets.Contains(product) ? 0 : price;
        }

        // Each product "owned", "unavailable" or its ducat price; a guest sees the full prices.
        static JsonObject Products(Player p)
        {
            Player who = p ?? new Player();
            JsonObject products = new JsonObject();
            foreach (string x in Sets) products[x] = Offer(who, x);
            foreach (string x in Promos) products[x] = Offer(who, x);
            products[Collection] = Offer(who, Collection);
            bool yearly = who.OwnedSets.Contains(Yearly);
            products[Yearly] = yearly ? "owned" : MoneyPrices[Yearly].ToString();
            products[Monthly] = yearly ? "unavailable" : who.OwnedSets.Contains(Monthly) ? "owned" : MoneyPrices[Monthly].ToString();
            return new JsonObject { ["message"] = "getProductsResult", ["result"] = "OK", ["ducats"] = who.Ducats, ["products"] = products };
        }

        static string Offer(Player p, string product)
        {
            int cost = Cost(p, product);
            return cost == 0 ? "owned" : cost.ToString();
        }

        static void Grant(Player p, string product)
        {
            List<string> all = new List<string>(Sets);
            all.AddRange(Promos);
            foreach (string x in product == Collection ? all : new List<string> { product })
                if (!p.OwnedSets.Contains(x)) p.OwnedSets.Add(x);
        }

        // Pays a product with ducats, or refuses with the ducats still needed and their price in pennies.
        void Purchase(Session s, JsonObject m)
        {
            Player p = s.Player;
            string product = Str(m, "product");
            JsonObject r = new JsonObject { ["message"] = "purchaseResult", ["product"] = product, ["ducatsPaid"] = 0 };
            lock (this)
            {
                int cost = p == null ? -1 : Cost(p, product);
                if (p == null) r["result"] = "Please sign in first.";
                else if (cost <= 0) r["result"] = cost == 0 ? "You already own " + product + "." : product + " is not sold for ducats.";
                else if (p.Ducats < cost)
                {
                    r["result"] = "You need " + (cost - p.Ducats) + " more ducats.";
                    r["ducatsToBuy"] = cost - p.Ducats;
                    foreach (JsonNode tier in Lobby.DucatsTiers()["body"]["tiers"].AsArray())
                        if (r["penniesNeeded"] == null && tier["amount"].GetValue<int>() >= cost - p.Ducats)
                            r["penniesNeeded"] = (int)Math.Round(tier["price"].GetValue<double>() * 100);
                }
                else
                {
                    p.Ducats -= cost;
                    if (product != "Favor") Grant(p, product);
                    r["result"] = "OK";
                    r["ducatsPaid"] = cost;
                }
                r["ducatsCost"] = Math.Max(cost, 0);
                r["ducatsRemaining"] = p == null ? 0 : p.Ducats;
            }
            s.Send(r);
        }

        // For tests: the app store's answer when a receipt is checked with it. It answers unpaid, so
        // every receipt is refused, unless a test's own call sets this.
        public bool StoreAnswersPaid;

        public bool ReceiptPaid(string receipt) { return StoreAnswersPaid && !string.IsNullOrEmpty(receipt); }

        // A paid store purchase: ducats_<n> adds n ducats, a subscription is owned, favors10 is used
        // by the client; the player counts as paying from then on.
        void VerifyReceipt(Session s, JsonObject m)
        {
            Player p = s.Player;
            string product = Str(m, "productId"), receipt = Str(m, "receipt");
            int amount = 0;
            bool known = product == "favors10" || MoneyPrices.ContainsKey(product) || (product.StartsWith("ducats_") && int.TryParse(product.Substring(7), out amount));
            JsonObject r = new JsonObject { ["message"] = "standalonePurchaseResult" };
            lock (this)
            {
                if (p == null || !ReceiptPaid(receipt) || !known) r["result"] = "The purchase could not be verified.";
                else
                {
                    p.Ducats += amount;
                    if (MoneyPrices.ContainsKey(product)) Grant(p, product);
                    p.Paid = true;
                    r["result"] = "OK";
                }
                r["ducats"] = p == null ? 0 : p.Ducats;
            }
            s.Send(r);
        }

        // Players ranked by rating; a page of PageSize from startIndex, or without one the page that
        // holds the asking player.
        JsonObject Leaderboard(Player me, int startIndex)
        {
            List<Player> ranked = pServer.Lobby.Players;
            ranked.Sort((a, b) => b.Rating != a.Rating ? b.Rating.CompareTo(a.Rating) : string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase));
            if (startIndex < 0) startIndex = Math.Max(ranked.IndexOf(me), 0) / PageSize * PageSize;
            JsonArray rows = new JsonArray();
            for (int i = startIndex; i < ranked.Count && i < startIndex + PageSize; i++)
                rows.Add(new JsonObject { ["competitionRank"] = i + 1, ["name"] = ranked[i].Name, ["rating"] = ranked[i].Rating, ["provisional"] = false });
            return new JsonObject { ["message"] = "getLeaderboardResult", ["startIndex"] = startIndex, ["leaderboard"] = rows };
        }
    }
}
