// Test helper: the add-in as the host example joins it — the stand-in Excel, the module created from its
// ProgId and connected, the local sheet store, and a copy of a sample workpaper — plus the user's answers to dialogs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using AddinExpress.MSO;
using ExcelStandIn;
using LocalServers;
using LorraRex;

// One add-in module per process (AddinModule.CurrentInstance) and one set of open forms: sessions cannot run side by side.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace LorraRex.Tests
{
    public sealed class AddinSession : IDisposable
    {
        public static readonly string Root = FindRoot();
        public readonly ApplicationClass Excel = new ApplicationClass();
        public readonly StringWriter Output = new StringWriter();
        public readonly LocalServer Server;
        public readonly AddinModule Module;
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "lorrarex-" + Guid.NewGuid().ToString("N"));
        /// <summary>The text of every dialog answered so far.</summary>
        public readonly List<string> Dialogs = new List<string>();
        /// <summary>How the next dialogs are answered: the caption of the button to click, in order; an empty queue closes them (see WithDialogs for error boxes).</summary>
        public readonly Queue<string> Answers = new Queue<string>();
        /// <summary>What the user types into the next dialogs that have a text box (e.g. a password), in order, before answering them.</summary>
        public readonly Queue<string> Entries = new Queue<string>();
        /// <summary>Answers a dialog whose WPF view does not run here by driving its view model (true when it did), before Answers are tried.</summary>
        public Func<Form, bool> ViewAnswer;

        public AddinSession()
        {
            Directory.CreateDirectory(Folder);
            Excel.Output = Output;
            int port = FreePort();
            Server = LocalServers.Program.Create(port, Path.Combine(Root, "stubs", "Servers", "data"));
            Server.Start();
            SetSetting("SheetStoreURL", "http://127.0.0.1:" + port + "/sheets2026/");
            foreach (string[] setting in new[] { new[] { "DeleteConnectionsURL", "cleanup/api/DeleteConnections?code=YOUR_FUNCTION_KEY" }, new[] { "XeroLoginURL", "xero/login/" },
                new[] { "XeroIdentityURL", "xero/identity/" }, new[] { "XeroApiURL", "xero/api/" }, new[] { "ReckonIdentityURL", "reckon/identity/" }, new[] { "ReckonApiURL", "reckon/api/" }, new[] { "FYIApiURL", "fyi/v1/" } })
                SetSetting(setting[0], "http://127.0.0.1:" + port + "/" + setting[1]);
            Environment.SetEnvironmentVariable("BROWSER", Path.Combine(Root, "stubs", "bin", "browser"));
            Module = (AddinModule)ADXAddinModule.CreateModule("LorraRex.AddinModule", typeof(AddinModule).Assembly);
            Module.Connect(Excel);
            // Earlier sessions' licences drop their lease in their finalizers, and the status change then closes the
            // task panes of whichever module is current: let those finalizers run now, before this session's panes open.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>Opens a copy of a sample from samples/, answering the dialogs its activation shows.</summary>
        public WorkbookClass Open(string sample = "EWS Workpaper.xlsm")
        {
            string copy = Path.Combine(Folder, sample);
            File.Copy(Path.Combine(Root, "samples", sample), copy, true);
            return WithDialogs(() => Excel.OpenWorkbook(copy));
        }

        /// <summary>
        /// Runs an action as the user would meet it: each modal dialog it opens is read and answered from Answers.
        /// An error box that no queued answer closes fails the action: a test that expects one queues its answer.
        /// </summary>
        public T WithDialogs<T>(Func<T> action)
        {
            var unexpected = new List<string>();
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList())
                {
                    if (ViewAnswer != null && ViewAnswer(form)) continue;
                    string text = string.Join(" | ", new[] { form.Text }.Concat(Texts(form)));
                    Dialogs.Add(text);
                    // Mono's file dialog has no text box: the names go into its editable file-name box ("a" "b" for several)
                    Control box = All(form).OfType<TextBox>().FirstOrDefault() ?? (Control)All(form).OfType<ComboBox>().FirstOrDefault(c => c.DropDownStyle == ComboBoxStyle.DropDown);
                    bool typed = box != null && Entries.Count > 0;
                    if (typed) box.Text = Entries.Dequeue();
                    string caption = Answers.Count > 0 ? Answers.Dequeue() : null;
                    Control button = caption == null ? null : All(form).FirstOrDefault(c => c is IButtonControl && c.Text.Replace("&", "") == caption);
                    // after typing, the click may open a further dialog (e.g. a refused password): click outside the tick, where Mono's timer keeps firing
                    if (button != null && typed) form.BeginInvoke((System.Action)(() => ((IButtonControl)button).PerformClick()));
                    else if (button != null) ((IButtonControl)button).PerformClick();
                    else
                    {
                        if (form is ErrorMessage || text.IndexOf("error has occurred", StringComparison.OrdinalIgnoreCase) >= 0) unexpected.Add(text);
                        form.Close();
                    }
                }
            };
            timer.Start();
            T result;
            try { result = action(); }
            finally { timer.Stop(); timer.Dispose(); }
            if (unexpected.Count > 0) throw new Xunit.Sdk.XunitException("Error box that no queued answer closes: " + string.Join(Environment.NewLine, unexpected));
            return result;
        }

        public void WithDialogs(System.Action action) => WithDialogs<object>(() => { action(); return null; });

        /// <summary>
        /// Starts behind the licence check, as the add-in runs once licensed: the ribbon of the open EWS
        /// workpaper enabled and the sheet events attached. The licence itself stays refused.
        /// </summary>
        public EWSEvents AttachAsLicensed()
        {
            var workpapers = Module.wsWorkpapers;
            workpapers.ewsEvents.AttachEvents();
            workpapers.thisRibbon.RibbonEnabled = true;
            return workpapers.ewsEvents;
        }

        /// <summary>The same for an open LORLEDOR workpaper: its hyperlink and window events attached and its ribbon enabled.</summary>
        public LORLEDOREvents AttachLorledorAsLicensed()
        {
            var workpapers = Module.wsWorkpapers;
            workpapers.lorledorEvents.AttachEvents();
            workpapers.thisRibbon.RibbonEnabled = true;
            return workpapers.lorledorEvents;
        }

        /// <summary>A ribbon control of the module, by its Id.</summary>
        public T Control<T>(string id) where T : ADXRibbonCustomControl => (T)Module.FindRibbonControl(id);

        private static IEnumerable<Control> All(Control parent) => parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        /// <summary>The texts a dialog shows; Mono's message box keeps its message in a field of its own.</summary>
        private static IEnumerable<string> Texts(Form form)
        {
            var message = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(form) as string;
            return new[] { message }.Concat(All(form).Where(c => !(c is IButtonControl)).Select(c => c.Text)).Where(t => !string.IsNullOrWhiteSpace(t));
        }

        /// <summary>Points one of the add-in's application settings at this machine, as the host's .config does.</summary>
        private static void SetSetting(string name, string value)
        {
            Type settings = typeof(AddinModule).Assembly.GetType("LorraRex.Properties.Settings");
            object instance = settings.GetProperty("Default", BindingFlags.Public | BindingFlags.Static).GetValue(null);
            settings.GetProperty("Item", new[] { typeof(string) }).SetValue(instance, value, new object[] { name });
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (dir != null && !File.Exists(Path.Combine(dir, "LorraRex.sln")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return dir;
        }

        public void Dispose()
        {
            WithDialogs((System.Action)(() => { Excel.Quit(); Module.Disconnect(); }));
            Server.Dispose();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
