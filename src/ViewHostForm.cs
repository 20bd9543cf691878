// The WinForms shells' common part: hosting a WPF view in an ElementHost. Where WPF cannot
// load (Mono), the form opens without its view, and the view model is driven as the view would drive it.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace LorraRex
{
    public class ViewHostForm : Form
    {
        /// <summary>Adds the view that makeView returns (a WPF element), unless WPF cannot load here.</summary>
        protected void HostView(Func<object> makeView)
        {
            try
            {
                AddView(makeView);
            }
            catch (FileNotFoundException) { }
            catch (TypeLoadException) { }
        }

        // The WPF types are named only here, so the form itself loads where WPF does not.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddView(Func<object> makeView)
        {
            var elementHost1 = new System.Windows.Forms.Integration.ElementHost { AutoSize = true, Dock = DockStyle.Fill, Name = "elementHost1" };
            elementHost1.Child = (System.Windows.UIElement)makeView();
            this.Controls.Add(elementHost1);
        }
    }
}
