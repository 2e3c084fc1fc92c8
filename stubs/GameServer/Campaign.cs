// Stand-in for the game's server: campaign map, levels and progress.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class Campaign
    {
        readonly Server pServer;

        public Campaign(Server server) { pServer = server; }

        public void Register(Dictionary<string, Action<Session, JsonObject>> h)
        {
        }
    }
}
