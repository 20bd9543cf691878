// Stands in for Excel starting with the add-in: the local services, the stand-in Excel, the add-in module (by ProgId), then the commands on the UI thread.
using System;
using System.Collections.Concurrent;
using System.Configuration;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using AddinExpress.MSO;
using ExcelStandIn;
using LocalServers;

namespace ExcelHost
{
    public static class Program
    {
        private const string ProgId = "LorraRex.AddinModule";

        // ExcelHost.exe [--script <file>] [workbook ...]
        [STAThread]
        public static int Main(string[] args)
        {
            string script = null;
            ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--script" && i + 1 < args.Length)
                    script = args[++i];
                else
                    lines.Enqueue("open " + Quote(args[i]));
            }

            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            Application.ThreadException += (s, e) => Console.WriteLine("error: " + e.Exception);

            int port = SheetStorePort();
            LocalServer server = LocalServers.Program.Create(port, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"));
            server.Start();
            Console.WriteLine("local server on " + server.BaseAddress);
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("BROWSER")))
                Environment.SetEnvironmentVariable("BROWSER", Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../bin/browser")));

            ApplicationClass excel = new ApplicationClass();
            ADXAddinModule module = ADXAddinModule.CreateModule(ProgId, typeof(LorraRex.AddinModule).Assembly);
            Commands commands = new Commands(excel, module, server);

            // A timer on the UI thread posts each command to the UI thread's message queue, so commands go on
            // running inside a modal dialog's message loop (Mono does not fire a timer again inside its own Tick).
            Control ui = new Control();
            _ = ui.Handle;
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            bool connected = false;
            bool posted = false;
            timer.Tick += (s, e) =>
            {
                commands.AnnounceDialogs();
                string line = null;
                if (posted || (connected && !lines.TryDequeue(out line)))
                    return;
                posted = true;
                ui.BeginInvoke((Action)(() =>
                {
                    posted = false;
                    if (connected)
                    {
                        commands.Execute(line);
                        return;
                    }
                    connected = true;
                    Console.WriteLine("connecting " + ProgId);
                    commands.Run(() => module.Connect(excel));
                }));
            };

            Thread reader = new Thread(() =>
            {
                TextReader input = script != null ? new StreamReader(script) : Console.In;
                string line;
                while ((line = input.ReadLine()) != null)
                    lines.Enqueue(line);
                lines.Enqueue("quit");
            }) { IsBackground = true };

            timer.Start();
            reader.Start();
            Application.Run();
            return 0;
        }

        /// <summary>The port of the sheet store's address in this program's .config (the add-in's SheetStoreURL setting).</summary>
        private static int SheetStorePort()
        {
            ClientSettingsSection section = ConfigurationManager.GetSection("applicationSettings/LorraRex.Properties.Settings") as ClientSettingsSection;
            SettingElement setting = section?.Settings.Get("SheetStoreURL");
            if (setting == null)
                return LocalServers.Program.DefaultPort;
            return new Uri(setting.Value.ValueXml.InnerText.Trim()).Port;
        }

        private static string Quote(string text)
        {
            return "\"" + text + "\"";
        }
    }
}
