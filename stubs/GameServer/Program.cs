// Stand-in for the game's server (the real one is not rebuilt), on this machine's loopback.
// Start: dotnet run --project stubs/GameServer [port]   (default 8443, or env GAME_SERVER_PORT)
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public const int DefaultPort = 8443;

        public static int Main(string[] args)
        {
            int port = DefaultPort;
            string setting = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
            if (!string.IsNullOrEmpty(setting) && !int.TryParse(setting, out port))
            {
                Console.Error.WriteLine("usage: GameServer [port]   (bad port '" + setting + "')");
                return 2;
            }

            Server server = new Server();
            server.Start(port);
            Console.WriteLine("game server stand-in listening on https://127.0.0.1:" + server.Port + "/ (socket " + Server.ControllerPath + "/)");
            // Runs until killed (Ctrl+C ends the process).
            new ManualResetEvent(false).WaitOne();
            return 0;
        }
    }
}
