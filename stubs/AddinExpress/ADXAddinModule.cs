// Stands in for Add-in Express's ADXAddinModule (AddinExpress.MSO): the add-in module base, plus the host-facing members a host example uses to load, connect, drive and disconnect it.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;

namespace AddinExpress.MSO
{
    public class ADXTaskPanesCollection : Collection<ADXTaskPane>
    {
    }

    public class ADXAddinModule : Component
    {
        private static ADXAddinModule currentInstance;

        public ADXAddinModule()
        {
            currentInstance = this;
        }

        public static ADXAddinModule CurrentInstance
        {
            get { return currentInstance; }
        }

        /// <summary>The host's Application object; set by Connect.</summary>
        public object HostApplication { get; private set; }

        public string AddinName { get; set; }
        public ADXOfficeHostApp SupportedApps { get; set; }
        public ADXTaskPanesCollection TaskPanes { get; } = new ADXTaskPanesCollection();

        public event ADXEvents_EventHandler AddinInitialize;
        public event ADXEvents_EventHandler AddinStartupComplete;
        public event ADXEvents_EventHandler AddinFinalize;
        public event ADXError_EventHandler OnError;

        /// <summary>COM registration: nothing to write here; a host finds the module by its ProgId (CreateModule).</summary>
        public static void ADXRegister(Type t)
        {
        }

        public static void ADXUnregister(Type t)
        {
        }

        public virtual void UninstallControls()
        {
        }

        public virtual IContainer GetContainer()
        {
            return null;
        }

        /// <summary>Not installed from a network MSI here, so there is never an update to look for.</summary>
        public bool IsMSINetworkDeployed()
        {
            return false;
        }

        public bool IsMSIUpdatable()
        {
            return false;
        }

        /// <summary>Answers "no update" (an empty string).</summary>
        public string CheckForMSIUpdates()
        {
            return string.Empty;
        }

        /// <summary>Starts the command line: a program (quoted or not) followed by its arguments.</summary>
        public bool CreateProcess(string commandLine)
        {
            string line = commandLine.Trim();
            string program;
            string arguments;
            if (line.StartsWith("\""))
            {
                int end = line.IndexOf('"', 1);
                program = line.Substring(1, end - 1);
                arguments = line.Substring(end + 1).Trim();
            }
            else
            {
                int space = line.IndexOf(' ');
                program = space < 0 ? line : line.Substring(0, space);
                arguments = space < 0 ? "" : line.Substring(space + 1).Trim();
            }
            Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false });
            return true;
        }

        /// <summary>Gives an exception from an event handler to OnError; true when a handler marked it handled.</summary>
        internal bool RaiseError(Exception error)
        {
            ADXError_EventHandler handler = OnError;
            if (handler == null)
                return false;
            ADXErrorEventArgs e = new ADXErrorEventArgs(error);
            handler(e);
            return e.Handled;
        }

        #region Host side

        /// <summary>Creates the module registered under the ProgId, from a loaded assembly or the given one.</summary>
        public static ADXAddinModule CreateModule(string progId, Assembly assembly = null)
        {
            IEnumerable<Assembly> assemblies = assembly != null ? new[] { assembly } : AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly candidate in assemblies)
            {
                Type[] types;
                try
                {
                    types = candidate.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types;
                }
                foreach (Type type in types)
                {
                    if (type == null || !typeof(ADXAddinModule).IsAssignableFrom(type))
                        continue;
                    ProgIdAttribute attribute = (ProgIdAttribute)Attribute.GetCustomAttribute(type, typeof(ProgIdAttribute));
                    if (attribute != null && attribute.Value == progId)
                        return (ADXAddinModule)Activator.CreateInstance(type);
                }
            }
            throw new ArgumentException("No add-in module is registered as '" + progId + "'.");
        }

        /// <summary>Connects the module to the host application: its application-event components subscribe, then AddinInitialize and AddinStartupComplete are raised.</summary>
        public void Connect(object hostApplication)
        {
            currentInstance = this;
            HostApplication = hostApplication;
            foreach (ADXExcelAppEvents appEvents in ComponentsOf<ADXExcelAppEvents>())
                appEvents.Attach(hostApplication);
            RaiseModuleEvent(AddinInitialize);
            RaiseModuleEvent(AddinStartupComplete);
        }

        /// <summary>Disconnects: AddinFinalize is raised, then the application-event components unsubscribe.</summary>
        public void Disconnect()
        {
            RaiseModuleEvent(AddinFinalize);
            foreach (ADXExcelAppEvents appEvents in ComponentsOf<ADXExcelAppEvents>())
                appEvents.Detach();
            HostApplication = null;
        }

        /// <summary>Every ribbon component of the module (tabs, groups, buttons, drop-downs, items, ...).</summary>
        public IEnumerable<ADXRibbonCustomControl> RibbonControls
        {
            get { return ComponentsOf<ADXRibbonCustomControl>(); }
        }

        /// <summary>The ribbon component with this Id, or null.</summary>
        public ADXRibbonCustomControl FindRibbonControl(string id)
        {
            foreach (ADXRibbonCustomControl control in RibbonControls)
            {
                if (control.Id == id)
                    return control;
            }
            return null;
        }

        /// <summary>
        /// Whether the user can reach the control as Office shows it: it and every tab, group, box
        /// or menu it sits in are visible and enabled.
        /// </summary>
        public bool IsRibbonControlAvailable(ADXRibbonCustomControl control)
        {
            foreach (ADXRibbonTab tab in ComponentsOf<ADXRibbonTab>())
            {
                if (IsReachable(tab, control))
                    return true;
            }
            return false;
        }

        private static bool IsReachable(ADXRibbonCustomControl parent, ADXRibbonCustomControl target)
        {
            if (!parent.Visible || !parent.Enabled)
                return false;
            if (parent == target)
                return true;
            ADXRibbonControls children = (parent as ADXRibbonTab)?.Controls ?? (parent as ADXRibbonGroup)?.Controls
                ?? (parent as ADXRibbonBox)?.Controls ?? (parent as ADXRibbonButtonGroup)?.Controls
                ?? (parent as ADXRibbonSplitButton)?.Controls ?? (parent as ADXRibbonMenu)?.Controls;
            if (children != null)
            {
                foreach (ADXRibbonCustomControl child in children)
                {
                    if (IsReachable(child, target))
                        return true;
                }
            }
            return false;
        }

        private IEnumerable<T> ComponentsOf<T>() where T : class
        {
            List<T> found = new List<T>();
            IContainer container = GetContainer();
            if (container != null)
            {
                foreach (IComponent component in container.Components)
                {
                    if (component is T)
                        found.Add((T)component);
                }
            }
            return found;
        }

        private void RaiseModuleEvent(ADXEvents_EventHandler handler)
        {
            try
            {
                handler?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                if (!RaiseError(ex))
                    throw;
            }
        }

        #endregion
    }
}
