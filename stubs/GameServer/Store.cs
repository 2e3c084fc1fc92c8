// Stand-in for the game's server: products, purchases, leaderboard and startup message.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class Store
    {
        readonly Server pServer;

        public Store(Server server) { pServer = server; }

        public void Register(Dictionary<string, Action<Session, JsonObject>> h)
        {
        }
    }
}
