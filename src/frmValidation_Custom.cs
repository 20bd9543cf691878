/*
 * Hosts the custom-validation WPF view; SetDataContext binds it to Validation_CustomVM and stores
 * this form as that view model's CurrentForm.
 */
using AddinExpress.MSO;
using Microsoft.Office.Interop.Excel;
using System;
using Microsoft.Office.Core;
using System.Windows.Forms;
using Application = Microsoft.Office.Interop.Excel.Application;
using Range = Microsoft.Office.Interop.Excel.Range;
using Style = Microsoft.Office.Interop.Excel.Style;

namespace LorraRex
{
    public partial class frmValidation_Custom : Form
    {
        public frmValidation_Custom()
        {
            InitializeComponent();
        }

        public void SetDataContext(Validation_CustomVM valVM)
        {
            validation_Custom1.DataContext = valVM;
            valVM.CurrentForm = this;
        }
    }
}
