// The WinForms journal upload dialog (base of frmJnlUpload_LORLEDOR): pick a journal range of the active journal sheet and upload it to Xero.
using Microsoft.Office.Interop.Excel;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace LorraRex
{
    public partial class frmJnlUpload : Form
    {
        /// <summary>
        /// The Excel application, taken from the add-in when the form is constructed;
        /// SetJournalNumbers uses its WorksheetFunction to find the highest journal number.
        /// </summary>
        public _Application ExcelApp { get; set; }

        /// <summary>
        /// The sheet that was active when the form was constructed. Every later step reads its
        /// named ranges, and cmdOk_Click passes its name to the upload.
        /// </summary>
        public Worksheet JSheet { get; set; }

        public frmJnlUpload()
        {
            InitializeComponent();
            ExcelApp = AddinModule.CurrentInstance.ExcelApp;
            JSheet = (Worksheet)ExcelApp.ActiveSheet;
            this.Load += frmJnlUpload_Load;
            this.cmdOk.Click += cmdOk_Click;
            this.cmdCancel.Click += cmdCancel_Click;
        }

        /// <summary>
        /// Fills both combo boxes before the form shows.
        /// </summary>
        public virtual void frmJnlUpload_Load(object sender, EventArgs e)
        {
            SetJournalNumbers();
        }

        /// <summary>
        /// From holds the first journal after rLastPosted (at least the sheet's first number), To runs from there to the highest number in rJournalNos.
        /// </summary>
        public virtual void SetJournalNumbers()
        {
            Range journalNos = null;
            Range lastPosted = null;
            WorksheetFunction wsf = null;
            try
            {
                journalNos = JSheet.Range["rJournalNos"];
                wsf = ExcelApp.WorksheetFunction;
                double jnlMax = wsf.Max(journalNos);
                lastPosted = JSheet.Range["rLastPosted"];
                // An empty rLastPosted counts as zero, meaning nothing has been posted yet.
                double jnlFrom = lastPosted.Value2 == null ? 0 : lastPosted.Value2;
                // Each of D1, D2 and D3 has a floor one below its first journal number. For
                // example, on D2 a last-posted value of 1500 is raised to 1999, so From becomes
                // 2000. Any other sheet name keeps its value.
                switch (JSheet.Name)
                {
                    case "D1":
                        if (jnlFrom < 1000)
                            jnlFrom = 999;
                        break;
                    case "D2":
                        if (jnlFrom < 2000)
                            jnlFrom = 1999;
                        break;
                    case "D3":
                        if (jnlFrom < 3000)
                            jnlFrom = 2999;
                        break;
                }

                // With nothing left to post (for example, last posted 1205 and highest 1205) or no
                // journal numbers at all, the form closes at once.
                if (jnlFrom == jnlMax || jnlMax == 0)
                {
                    Close();
                    return;
                }

                // From offers only the next unposted journal. To lists every number from there to
                // the highest: last posted 1203 and highest 1206 give From 1204 and To 1204–1206,
                // with 1206 selected.
                CboFrom.Items.Add(jnlFrom + 1);
                for (int i = (int)(jnlFrom + 1); i <= jnlMax; i++)
                {
                    CboTo.Items.Add(i);
                }

                CboFrom.SelectedIndex = 0;
                CboTo.SelectedIndex = CboTo.Items.Count - 1;
            }
            finally
            {
                // The release happens in finally so the COM references are freed even when a named
                // range lookup throws.
                if (journalNos != null)
                    Marshal.ReleaseComObject(journalNos);
                if (lastPosted != null)
                    Marshal.ReleaseComObject(lastPosted);
                if (wsf != null)
                    Marshal.ReleaseComObject(wsf);
            }
        }

        public virtual void cmdOk_Click(object sender, EventArgs e)
        {
            try
            {
                var jnlFrom = Convert.ToInt32(CboFrom.Text);
                var jnlTo = Convert.ToInt32(CboTo.Text);
                X_Jnl_Upload thisUpload = new X_Jnl_Upload(JSheet.Name, jnlFrom, jnlTo);
                // The form closes before the upload runs.
                Close();
                int lastJnlPosted = thisUpload.UploadJournals(false, true);
                // A positive result is written back to rLastPosted, so the next opening starts
                // after it. Any exception is passed to ErrorLog and not rethrown.
                if (lastJnlPosted > 0)
                {
                    SetLastJournalPosted(lastJnlPosted);
                }
            }
            catch (Exception ex)
            {
                ErrorLog errLog = new ErrorLog(ex, false);
            }
        }

        public virtual void SetLastJournalPosted(int jnlTo)
        {
            Range lastPosted = null;
            try
            {
                lastPosted = JSheet.Range["rLastPosted"];
                lastPosted.Value2 = jnlTo;
            }
            finally
            {
                if (lastPosted != null)
                    Marshal.ReleaseComObject(lastPosted);
            }
        }

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
