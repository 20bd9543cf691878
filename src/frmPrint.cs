// The "Print All Sheets" dialog: lists the visible sheets of the workpaper (all ticked),
// and Print sets each ticked sheet's page breaks (PageBreakSetter, through SetPageBreaks) and prints it.
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;

namespace LorraRex
{
    public class frmPrint : Form
    {
        public Label lblMessage;
        public CheckedListBox lstSheets;
        public Button btnPrint;
        public Button btnCancel;

        public frmPrint()
        {
            InitializeComponent();
            // The sheets come from the add-in's wsWorkpapers.WB workbook, which need not be the
            // active one.
            Workbook wb = AddinModule.CurrentInstance.wsWorkpapers.WB;
            Sheets sheets = wb.Worksheets;
            // Excel's Worksheets collection is 1-based, so the loop runs from 1 to Count. Hidden
            // and very hidden sheets are left out, and each listed sheet starts ticked.
            for (int i = 1; i <= sheets.Count; i++)
            {
                Worksheet ws = sheets[i];
                if (ws.Visible == XlSheetVisibility.xlSheetVisible)
                    lstSheets.Items.Add(ws.Name, true);
            }
        }

        private void btnPrint_Click(object sender, EventArgs e)
        {
            try
            {
                // Screen updating and events are switched off for the whole loop. The finally
                // block turns them back on even when printing fails.
                Functions.Events_ScreenUpdating(false);
                // Sheets print in list order, which is workbook order. An exception stops the
                // sheets still left in the list.
                foreach (string name in lstSheets.CheckedItems)
                {
                    // Page breaks are set on each sheet just before its PrintOut.
                    EWSBaseSheet sheet = new EWSBaseSheet(name);
                    sheet.SetPageBreaks();
                    sheet.WS.PrintOut();
                }
            }
            catch (Exception ex)
            {
                ErrorMessage emsg = new ErrorMessage("An error has occurred while trying to print all sheets. " + ErrorMessages.ContactSupport, ex.ToString());
                emsg.ShowDialog();
                new ErrorLog(ex);
            }
            finally
            {
                Functions.Events_ScreenUpdating(true);
            }
            // This is reached after a caught error too, so the dialog closes with OK either way.
            this.DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.lblMessage = new Label();
            this.lstSheets = new CheckedListBox();
            this.btnPrint = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // lblMessage
            // 
            this.lblMessage.Location = new Point(12, 12);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new Size(360, 20);
            this.lblMessage.Text = "Prints all visible sheets in this workbook.";
            // 
            // lstSheets
            // 
            this.lstSheets.CheckOnClick = true;
            this.lstSheets.Location = new Point(12, 36);
            this.lstSheets.Name = "lstSheets";
            this.lstSheets.Size = new Size(360, 200);
            // 
            // btnPrint
            // 
            this.btnPrint.Location = new Point(216, 246);
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new Size(75, 23);
            this.btnPrint.Text = "Print";
            this.btnPrint.Click += new EventHandler(this.btnPrint_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(297, 246);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.Text = "Close";
            // 
            // frmPrint
            // 
            this.AcceptButton = this.btnPrint;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(384, 281);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.lstSheets);
            this.Controls.Add(this.btnPrint);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmPrint";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Print All Sheets";
            this.ResumeLayout(false);
        }
    }
}
