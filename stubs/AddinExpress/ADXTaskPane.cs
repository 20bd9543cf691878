// Stands in for Add-in Express's ADXTaskPane (AddinExpress.MSO): an Excel custom task pane that keeps its state, makes its control from ControlProgID when shown, and raises VisibleStateChange.
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;

namespace AddinExpress.MSO
{
    public class ADXTaskPane : Component
    {
        private bool visible;

        public ADXTaskPane()
        {
        }

        public ADXTaskPane(IContainer container)
        {
            if (container != null)
                container.Add(this);
        }

        public string ControlProgID { get; set; }
        public string Title { get; set; }
        public int Width { get; set; }

        /// <summary>The control made from ControlProgID the first time the pane is shown; null when it cannot be made here.</summary>
        public object Control { get; private set; }

        public bool Visible
        {
            get { return visible; }
            set
            {
                if (visible == value)
                    return;
                visible = value;
                if (visible && Control == null)
                    Control = CreateControl();
                ADXTaskPaneVisibleStateChange_EventHandler handler = VisibleStateChange;
                if (handler != null)
                {
                    try
                    {
                        handler(this, new ADXTaskPaneInstance(this));
                    }
                    catch (Exception ex)
                    {
                        if (ADXAddinModule.CurrentInstance == null || !ADXAddinModule.CurrentInstance.RaiseError(ex))
                            throw;
                    }
                }
            }
        }

        public event ADXTaskPaneVisibleStateChange_EventHandler VisibleStateChange;

        /// <summary>
        /// Finds the control type in the assemblies already loaded, by full type name or else by a
        /// ProgIdAttribute whose value equals ControlProgID, and makes it with its public
        /// parameterless constructor; Office would instead create a registered COM control from the
        /// ProgID. A missing type or a failing constructor is only printed, and Control stays null.
        /// </summary>
        private object CreateControl()
        {
            try
            {
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type type = assembly.GetType(ControlProgID, false);
                    if (type == null)
                    {
                        foreach (Type candidate in SafeTypes(assembly))
                        {
                            ProgIdAttribute attribute = (ProgIdAttribute)Attribute.GetCustomAttribute(candidate, typeof(ProgIdAttribute));
                            if (attribute != null && attribute.Value == ControlProgID)
                                type = candidate;
                        }
                    }
                    if (type != null)
                        return Activator.CreateInstance(type);
                }
                Console.WriteLine("Task pane '" + Title + "': no control '" + ControlProgID + "' is registered here.");
            }
            catch (Exception ex)
            {
                Exception inner = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                Console.WriteLine("Task pane '" + Title + "': cannot make control '" + ControlProgID + "' here: " + inner.GetType().Name + ": " + inner.Message);
            }
            return null;
        }

        private static Type[] SafeTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return Array.FindAll(ex.Types, t => t != null);
            }
            catch
            {
                return new Type[0];
            }
        }
    }
}
