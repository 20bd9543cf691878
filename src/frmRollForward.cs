/*
 * Windows Forms shell for the roll-forward WPF view; SetDataContext binds the hosted control and
 * gives RollForwardVM a reference back to this form.
 */
using AddinExpress.MSO;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using System;
using System.Windows.Forms;
using System.Windows.Interop;
using Application = Microsoft.Office.Interop.Excel.Application;
using Button = System.Windows.Controls.Button;
using CheckBox = System.Windows.Controls.CheckBox;
using Range = Microsoft.Office.Interop.Excel.Range;
using Style = Microsoft.Office.Interop.Excel.Style;

namespace LorraRex
{
    public partial class frmRollForward : Form
    {
        public frmRollForward()
        {
            InitializeComponent();
        }

        public void SetDataContext(RollForwardVM rollVM)
        {
            rollForward1.DataContext = rollVM;
            rollVM.CurrentForm = this;
        }

        /// <summary>
        /// The designer wires this to the host's ChildChanged event, and its empty body means
        /// changing the hosted child has no side effect.
        /// </summary>
        private void elementHost1_ChildChanged(object sender, System.Windows.Forms.Integration.ChildChangedEventArgs e)
        {

        }
    }
}
