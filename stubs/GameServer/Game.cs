// Stand-in for the game's server: the plain card game: seeks, bot games, turns, game messages.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class Game
    {
        readonly Server pServer;

        public Game(Server server) { pServer = server; }

        public void Register(Dictionary<string, Action<Session, JsonObject>> h)
        {
        }

        /// <summary>Starts a game for these players and this many bots. options may hold "kingdom" (card
        /// names), "baneCard", "startingDecks", "tutorialLevel", "useVPCounters", "turnLimit".</summary>
        public void StartGame(List<Session> humans, int bots, JsonObject options)
        {
        }
    }
}
