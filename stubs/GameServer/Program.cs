// Starts the game's server stand-in and keeps it running until Ctrl+C.
//   dotnet run --project stubs/GameServer -- [--port N] [--data DIR] [--servers "1:S1;2:S2"] [--gift-code CODE]
using System;
using System.Text;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.OutputEncoding = Encoding.UTF8;
            var settings = ServerSettings.FromEnvironmentAndArgs(args);
            using var host = GameServerHost.Start(settings);
            var done = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => done.Set();
            Console.WriteLine("GameServer data folder: " + (host.Resources.Dir ?? "not found (set GAME_SERVER_DATA or --data)"));
            Console.WriteLine("GameServer listening on " + host.BaseUrl);
            done.Wait();
            return 0;
        }
    }
}
