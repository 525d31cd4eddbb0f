// Stand-in for the game's server (not rebuilt here), written for this project's client (src/Api*.cs):
// starts GameServerHost on 127.0.0.1, port from the first argument or GAME_SERVER_PORT (default 8765).
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string setting = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
            int port = string.IsNullOrEmpty(setting) ? 8765 : int.Parse(setting);
            var host = new GameServerHost();
            host.Start(port);
            Console.WriteLine("[GameServer] listening on http://127.0.0.1:" + host.Port + "/");
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            stop.Wait();
            host.Stop();
        }
    }
}
