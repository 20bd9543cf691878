/*
 * Runs the add-in's lifetime inside Excel: at start-up it sets up licence checks, update checks
 * and view models, and it swaps in a workbook handler whenever the active workbook changes. A
 * static assembly resolver is installed once per AppDomain, before any instance work, so dependent
 * DLLs stored beside the add-in can load. Workbook activation sets wbIdentifier.WB, and its
 * WBChanged event disconnects the previous handler, picks an EWS or LORLEDOR handler by WbID and
 * prepares the active workbook. Licence status changes toggle the activate and deactivate buttons,
 * and window deactivation hides the handler's ribbon tab and every task pane.
 */
using LorraRex;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Remoting.Contexts;
using Microsoft.Office.Interop.Excel;
using Microsoft.Win32;
using Newtonsoft.Json;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;

namespace LorraRex
{
    [System.Runtime.InteropServices.GuidAttribute("DA324D0E-FD31-4735-ACD4-767CC0E94691")]
    [System.Runtime.InteropServices.ProgIdAttribute("LorraRex.AddinModule")]
    public partial class AddinModule : AddinExpress.MSO.ADXAddinModule
    {
        /// <summary>
        /// Guards the one-time installation below, so that the static and instance constructors
        /// racing on different threads add the AssemblyResolve handler only once.
        /// </summary>
        private static readonly object AssemblyResolverLock = new object();
        private static bool assemblyResolverInstalled;
        /// <summary>
        /// Case-insensitive set of assembly names read from the add-in's .config file; it only
        /// decides whether a probe is traced, not whether it loads.
        /// </summary>
        private static HashSet<string> redirectedAssemblyNames;

        /// <summary>
        /// Runs before the first instance is built, so the resolver is in place even before the
        /// instance constructor runs.
        /// </summary>
        static AddinModule()
        {
            EnsureAssemblyResolverInstalled();
        }

        public WorkbookIdentifier wbIdentifier = new WorkbookIdentifier();
        /// <summary>
        /// The handler for the current recognised workbook; it stays null until an EWS or LORLEDOR
        /// workbook is seen, and it is replaced only when the handler type must change.
        /// </summary>
        public BaseWorkbook wsWorkpapers;
        public RedFlagVM redFlagVM;
        public NotesVM notesVM;
        public SupportingDocsVM supportingDocsVM;
        public OneDriveBrowserVM oneDriveBrowserVM;
        public FYIBrowserVM fYIBrowserVM;
        public SuiteFilesBrowserVM suiteFilesBrowserVM;


        public bool showLicenseForm = true;

        public AddinModule()
        {
            EnsureAssemblyResolverInstalled();
            System.Windows.Forms.Application.EnableVisualStyles();
            InitializeComponent();
        }


		/// <summary>
		/// Double-checked locking: the first test skips the lock once installed, and the second
		/// test stops a thread that waited on the lock from subscribing the handler a second time.
		/// </summary>
		private static void EnsureAssemblyResolverInstalled()
		{
			if (assemblyResolverInstalled)
			{
				return;
			}

			lock (AssemblyResolverLock)
			{
				if (assemblyResolverInstalled)
				{
					return;
				}

				redirectedAssemblyNames = LoadRedirectedAssemblyNames();
				AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
				// Set last, so another thread never sees the flag as true before the handler is
				// attached and the name set is loaded.
				assemblyResolverInstalled = true;
			}
		}

		/// <summary>
		/// Resolves any failed load by looking for "&lt;simple name&gt;.dll" in the add-in's own
		/// folder, ignoring version and culture. For example, a request for "Newtonsoft.Json,
		/// Version=…" probes "&lt;addin dir&gt;\Newtonsoft.Json.dll". It returns null, so normal
		/// failure goes on, when there is no folder, no file, or any exception.
		/// </summary>
		private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
		{
			try
			{
				AssemblyName requestedAssembly = new AssemblyName(args.Name);
				string assemblyDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
				if (string.IsNullOrEmpty(assemblyDirectory))
				{
					return null;
				}

				string candidatePath = Path.Combine(assemblyDirectory, requestedAssembly.Name + ".dll");
				if (!File.Exists(candidatePath))
				{
					return null;
				}

				// Membership only adds a debug trace; every existing candidate is loaded whether
				// or not it is listed.
				bool hasRedirect = redirectedAssemblyNames != null
					&& redirectedAssemblyNames.Count > 0
					&& redirectedAssemblyNames.Contains(requestedAssembly.Name);

				if (hasRedirect)
				{
					System.Diagnostics.Debug.WriteLine("Redirected assembly probe: " + requestedAssembly.FullName + " -> " + candidatePath);
				}

				return Assembly.LoadFrom(candidatePath);
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Reads "&lt;add-in path&gt;.config" and gathers each dependentAssembly's assemblyIdentity
		/// name from the asm.v1 binding namespace. A missing path, a missing file or a parse error
		/// returns an empty set, or whatever was collected before the error.
		/// </summary>
		private static HashSet<string> LoadRedirectedAssemblyNames()
		{
			HashSet<string> names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

			try
			{
				string executingAssemblyPath = Assembly.GetExecutingAssembly().Location;
				if (string.IsNullOrEmpty(executingAssemblyPath))
				{
					return names;
				}

				string configPath = executingAssemblyPath + ".config";
				if (!File.Exists(configPath))
				{
					return names;
				}

				System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
				doc.Load(configPath);
				System.Xml.XmlNamespaceManager ns = new System.Xml.XmlNamespaceManager(doc.NameTable);
				// The binding elements live in this XML namespace, so an XPath without the prefix
				// would match nothing.
				ns.AddNamespace("asm", "urn:schemas-microsoft-com:asm.v1");

				System.Xml.XmlNodeList nodes = doc.SelectNodes("/configuration/runtime/asm:assemblyBinding/asm:dependentAssembly/asm:assemblyIdentity", ns);
				if (nodes == null)
				{
					return names;
				}

				foreach (System.Xml.XmlNode node in nodes)
				{
					System.Xml.XmlAttribute nameAttr = node.Attributes != null ? node.Attributes["name"] : null;
					if (nameAttr != null && !string.IsNullOrWhiteSpace(nameAttr.Value))
					{
						names.Add(nameAttr.Value);
					}
				}
			}
			catch
			{
				// Ignore config parsing issues; resolver has simple fallback probe path.
			}

			return names;
		}

        /// <summary>
        /// Creates the component container lazily, so the framework can ask for it before
        /// InitializeComponent has run.
        /// </summary>
        public override IContainer GetContainer()
        {
            if (components == null)
                components = new System.ComponentModel.Container();
            return components;
        }

        #region ComRegister Functions

        [System.Runtime.InteropServices.ComRegisterFunctionAttribute()]
        public static void AddinRegister(System.Type t)
        {
            AddinExpress.MSO.ADXAddinModule.ADXRegister(t);
        }

        [System.Runtime.InteropServices.ComUnregisterFunctionAttribute()]
        public static void AddinUnregister(System.Type t)
        {
            AddinExpress.MSO.ADXAddinModule.ADXUnregister(t);
        }

        public override void UninstallControls()
        {
            base.UninstallControls();
        }

        #endregion
        public TALicenceWrapper licenceWrapper { get; set; }

        public Excel._Application ExcelApp
        {
            get { return this.HostApplication as Excel._Application; }
        }

        public new static AddinModule CurrentInstance
        {
            get { return AddinExpress.MSO.ADXAddinModule.CurrentInstance as AddinModule; }
        }

        private void AddinModule_AddinInitialize(object sender, EventArgs e)
        {
            try
            {
                // Forces TLS 1.2 before the licence and update calls below make any network
                // requests.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                licenceWrapper = new TALicenceWrapper();

                wbIdentifier.WBChanged += new ChangedEventHandler(wbIdentifier_WBChanged);
                // Subscribed before CheckIfActivated, so a status change raised by that check
                // already updates the ribbon buttons.
                licenceWrapper.licence.StatusChanged += new ChangedEventHandler(license_StatusChanged);

                //Check if addin active when starting Excel
                licenceWrapper.CheckIfActivated();
                // If any step here throws, the rest is skipped and reported, and later steps such as
                // the view models stay unset.
                CheckForProgramUpdates();

                //Create VMs
                this.redFlagVM = new RedFlagVM();
                this.notesVM = new NotesVM();
                this.supportingDocsVM = new SupportingDocsVM();
            }
            catch (Exception ex)
            {
                ErrorMessage errFrm = new ErrorMessage("An error has occurred while starting MELRILIX Workpapers. " + ErrorMessages.ContactSupport, ex.Message);
                errFrm.ShowDialog();
                new ErrorLog(ex, false);
            }
        }

        private void CheckForProgramUpdates()
        {
            try
            {
                // The check runs only for a network-deployed, updatable MSI install; a non-empty
                // result enables the update button and swaps its image from index 0 to index 1 of
                // RibbonImages.
                if (IsMSINetworkDeployed() && this.IsMSIUpdatable())
                {
                    string output = this.CheckForMSIUpdates();
                    if (!string.IsNullOrEmpty(output))
                    {
                        this.btnUpdateAddin.Enabled = true;
                        this.btnUpdateAddin.Image = 1;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog errorLog = new ErrorLog(ex, false);
            }
        }

        private void LorraRexEvents_WorkbookActivate(object sender, object hostObj)
        {
            try
            {
                // Reacts only when the user controls Excel, so activation driven by automation
                // does not change wbIdentifier; any failure disconnects the current handler
                // instead.
                if (CurrentInstance.ExcelApp.UserControl)
                {
                    wbIdentifier.WB = this.ExcelApp.ActiveWorkbook;
                }
            }
            catch
            {
                Disconnect_Workbook();
            }
        }

        /// <summary>
        /// Always disconnects first, so the old handler is disposed and its licence released before
        /// another handler takes over. An existing handler of the right type is reused; otherwise
        /// one is created for "EWS" or "LORLEDOR". Any other WbID leaves the handler unprepared.
        /// </summary>
        private void wbIdentifier_WBChanged(object sender, EventArgs e)
        {
            try
            {
                Disconnect_Workbook();
                if (this.wsWorkpapers != null)
                {
                    Type workbookType = this.wsWorkpapers.GetType();
                    if (this.wbIdentifier.WbID == "EWS" && !workbookType.Equals(typeof(EWSWorkpapers)))
                    {
                        this.wsWorkpapers = new EWSWorkpapers();
                    }
                    else if (this.wbIdentifier.WbID == "LORLEDOR" && !workbookType.Equals(typeof(LORLEDORWorkpapers)))
                    {
                        this.wsWorkpapers = new LORLEDORWorkpapers();
                    }
                }
                else if (this.wbIdentifier.WbID == "EWS")
                {
                    this.wsWorkpapers = new EWSWorkpapers();
                }
                else if (this.wbIdentifier.WbID == "LORLEDOR")
                {
                    this.wsWorkpapers = new LORLEDORWorkpapers();
                }

                if (this.wbIdentifier.WbID == "EWS" || this.wbIdentifier.WbID == "LORLEDOR")
                {
                    this.wsWorkpapers.PrepareWorkbook(this.ExcelApp.ActiveWorkbook, false);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Acts only on an active handler: it disposes it and then releases the licence it held,
        /// and errors are swallowed.
        /// </summary>
        private void Disconnect_Workbook()
        {
            try
            {
                if (this.wsWorkpapers != null && this.wsWorkpapers.isActive == true)
                {
                    this.wsWorkpapers.DisposeWorkbook();
                    this.licenceWrapper.ReleaseTFLicense();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The two buttons always show opposite states, and task panes are hidden only when the
        /// add-in is both unactivated and has zero trial days left.
        /// </summary>
        private void license_StatusChanged(object sender, EventArgs e)
        {
            try
            {
                btnActivate.Enabled = !licenceWrapper.licence.IsActivated;
                btnDeactivate.Enabled = licenceWrapper.licence.IsActivated;

                //If not licensed and expired then close the task panes
                if (!licenceWrapper.licence.IsActivated && licenceWrapper.licence.TrialDaysRemaining == 0)
                {
                    CloseTaskPanes();
                }
            }
            catch (Exception ex)
            {
                ErrorLog errorLog = new ErrorLog(ex, false);
            }
        }

        public void CloseTaskPanes()
        {
            // Hides every pane registered with the module, which covers the notes, red flags and
            // supporting-docs panes added in InitializeComponent.
            foreach (AddinExpress.MSO.ADXTaskPane ctp in CurrentInstance.TaskPanes)
            {
                ctp.Visible = false;
            }
        }

        private void AddinModule_AddinFinalize(object sender, EventArgs e)
        {
            // Releases the licence on shutdown even if no workbook handler was ever active.
            this.licenceWrapper.ReleaseTFLicense();
        }

        private void LorraRexEvents_WindowDeactivate(object sender, object hostObj, object window)
        {
            try
            {
                if (this.wsWorkpapers != null && this.wsWorkpapers.isActive == true)
                {
                    // When Excel's window loses focus, hides the active handler's own ribbon tab
                    // and all panes.
                    this.wsWorkpapers.thisRibbon.TabVisible = false;
                    LorraRex.AddinModule.CurrentInstance.CloseTaskPanes();
                }
            }
            catch
            {
            }
        }

        public int ShowSheet(string SheetName)
        {
            try
            {
                // Returns whatever AddSheet reports, or 0 after logging if the handler is null or
                // the call fails.
                return wsWorkpapers.AddSheet(SheetName, "");
            }
            catch (Exception ex)
            {
                ErrorLog errorLog = new ErrorLog(ex, false);
                return 0;
            }
        }

        public int ShowMultiSheets(string SheetType, int Qty, int OldQty)
        {
            try
            {
                // Returns 1 when the handler call completes and 0 after logging any failure.
                this.wsWorkpapers.ShowMultiSheets(SheetType, Qty, OldQty);
                return 1;
            }
            catch (Exception ex)
            {
                ErrorLog errorLog = new ErrorLog(ex, false);
                return 0;
            }
        }
        public string GetAddinVersion()
        {
            return "2026";
        }
        /// <summary>
        /// Returns three levels: 2 when activated, 1 during a trial with days left, and 0 when
        /// neither holds.
        /// </summary>
        public int Isactivated()
        {
            if (this.licenceWrapper.licence.IsActivated)
                return 2;
            else if (this.licenceWrapper.licence.TrialDaysRemaining > 0)
                return 1;
            else
                return 0;
        }

        private void AddinModule_OnError(AddinExpress.MSO.ADXErrorEventArgs e)
        {
            // Marks every error as handled, so the framework's default error handling does not run
            // for it.
            e.Handled = true;
        }


        private void btnSetup_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {

        }
    }

}
