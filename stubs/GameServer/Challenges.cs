// Stand-in for the game's server: challenges, lobby chat and seek info.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class Challenges
    {
        readonly Server pServer;

        public Challenges(Server server) { pServer = server; }

        public void Register(Dictionary<string, Action<Session, JsonObject>> h)
        {
        }
    }
}
