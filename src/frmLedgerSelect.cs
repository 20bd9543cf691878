// Stands in for the missing WinForms shell that hosts the WPF LedgerSelect view in an ElementHost and links it to its view model.
// Where WPF cannot load (Mono), the form opens without its view, and the view model is driven as the view would drive it.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace LorraRex
{
    public partial class frmLedgerSelect : Form
    {
        /// <summary>The view model the view is bound to.</summary>
        public LedgerSelectVM DataContext { get; private set; }

        public frmLedgerSelect()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Call this before showing the form: every command of the view model closes CurrentForm.
        /// </summary>
        public void SetDataContext(LedgerSelectVM selectVM)
        {
            DataContext = selectVM;
            selectVM.CurrentForm = this;
            try
            {
                HostView(selectVM);
            }
            catch (FileNotFoundException) { }
            catch (TypeLoadException) { }
        }

        // The WPF types are named only here, so the form itself loads where WPF does not.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HostView(LedgerSelectVM selectVM)
        {
            var elementHost1 = new System.Windows.Forms.Integration.ElementHost { AutoSize = true, Dock = DockStyle.Fill, Name = "elementHost1" };
            elementHost1.Child = new LedgerSelect { DataContext = selectVM };
            this.Controls.Add(elementHost1);
        }
    }
}
