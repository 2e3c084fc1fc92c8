// Stand-in for the game's server: saved kingdoms and owned cards.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class Kingdoms
    {
        readonly Server pServer;

        public Kingdoms(Server server) { pServer = server; }

        public void Register(Dictionary<string, Action<Session, JsonObject>> h)
        {
        }
    }
}
