// Stand-in for the operator's server (not part of the product): starts TvServer.Server on 127.0.0.1.
// Settings: --port N (or env TVSERVER_PORT; default 8787), --data PATH (default data.json beside it).
using System;
using System.Threading;

namespace TvServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = int.TryParse(Environment.GetEnvironmentVariable("TVSERVER_PORT"), out var envPort) ? envPort : 8787;
            string dataPath = null;
            for (var i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port")
                    port = int.Parse(args[i + 1]);
                else if (args[i] == "--data")
                    dataPath = args[i + 1];
            }

            var server = new Server(dataPath);
            var url = server.Start(port);
            Console.WriteLine($"TvServer listening on {url} (Ctrl+C stops)");

            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
            stop.Wait();
            server.Stop();
        }
    }
}
