// Stand-in for the game's server: the console entry (dotnet run --project stubs/GameServer [-- --port 5080] [--past-tutorial]).
using System;
using System.Threading;

namespace GameServer
{
    static class Program
    {
        public static int Main(string[] args)
        {
            int port = 5080;
            bool pastTutorial = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length) port = int.Parse(args[++i]);
                else if (args[i].StartsWith("--port=")) port = int.Parse(args[i].Substring(7));
                else if (args[i] == "--past-tutorial") pastTutorial = true;
                else { Console.Error.WriteLine("usage: GameServer [--port N] [--past-tutorial]"); return 2; }
            }
            using (Server server = new Server(port, pastTutorial))
            {
                server.Start();
                Console.WriteLine("game server stand-in on http://127.0.0.1:" + port + "/" + (pastTutorial ? " (new users past the tutorial)" : ""));
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
