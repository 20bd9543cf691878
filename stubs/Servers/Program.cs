// Stands in for the outside services' hosts: starts the local server (127.0.0.1 only) with its routes.
using System;
using System.IO;
using System.Threading;

namespace LocalServers
{
    public static class Program
    {
        public const int DefaultPort = 5087;

        // LocalServers.exe [port] [--data <folder>]
        public static int Main(string[] args)
        {
            int port = DefaultPort;
            string dataDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length)
                    dataDir = args[++i];
                else if (!int.TryParse(args[i], out port))
                {
                    Console.Error.WriteLine("usage: LocalServers.exe [port] [--data <folder>]");
                    return 2;
                }
            }

            using (LocalServer server = Create(port, dataDir))
            {
                server.Start();
                Console.WriteLine("listening on " + server.BaseAddress + " (data: " + Path.GetFullPath(dataDir) + ")");
                ManualResetEvent stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
            return 0;
        }

        /// <summary>The server with every stood-in service's routes; tests may start it in-process.</summary>
        public static LocalServer Create(int port, string dataDir)
        {
            // Every stood-in service shares one port and is told apart only by its path prefix.
            // The real services each have their own host names.
            LocalServer server = new LocalServer(port);
            SheetStore.Register(server, Path.Combine(dataDir, "sheets2026"));
            Xero.Register(server, Path.Combine(dataDir, "xero"));
            Reckon.Register(server, Path.Combine(dataDir, "reckon"));
            Fyi.Register(server, Path.Combine(dataDir, "fyi"));
            IFirm.Register(server, Path.Combine(dataDir, "ifirm"));
            return server;
        }
    }
}
