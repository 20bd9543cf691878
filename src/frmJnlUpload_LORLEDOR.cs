/*
 * Runs the journal upload form. On load, From offers only the next unposted journal number, and To
 * lists every number from there up to the highest on the sheet. The form closes at once if nothing
 * is left to post. OK uploads the chosen range with X_Jnl_Upload_LORLEDOR, writes the last posted
 * number back to rLastPosted, and calls the workbook's lockjournals macro.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Runtime.InteropServices;

namespace LorraRex
{
    class frmJnlUpload_LORLEDOR : frmJnlUpload
    {
        public override void frmJnlUpload_Load(object sender, EventArgs e)
        {
            SetJournalNumbers();
        }

        public override void SetJournalNumbers()
        {
            Range journalNos = null;
            Range lastPosted = null;
            WorksheetFunction wsf = null;
            try
            {
                journalNos = JSheet.Range["rJournalNos"];
                wsf = ExcelApp.WorksheetFunction;
                // This is the highest value in rJournalNos. It is 0 when the range holds no
                // numbers, and that case closes the form below.
                double jnlMax = wsf.Max(journalNos);
                lastPosted = JSheet.Range["rLastPosted"];
                // An empty rLastPosted counts as 0. Any value under 1000 is raised to 999, so
                // numbering starts at 1000. For example, with a blank rLastPosted and a maximum of
                // 1003, From offers 1000 and To lists 1000 to 1003, with 1003 selected.
                double jnlFrom = lastPosted.Value2 == null ? 0 : lastPosted.Value2;
                if (jnlFrom < 1000)
                {
                    jnlFrom = 999;
                }

                // The form closes when every journal is already posted or when the sheet has none.
                if (jnlFrom == jnlMax || jnlMax == 0)
                {
                    Close();
                    return;
                }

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
                if (journalNos != null)
                {
                    Marshal.ReleaseComObject(journalNos);
                }

                if (lastPosted != null)
                {
                    Marshal.ReleaseComObject(lastPosted);
                }

                if (wsf != null)
                {
                    Marshal.ReleaseComObject(wsf);
                }
            }
        }

        public override void cmdOk_Click(object sender, EventArgs e)
        {
            try
            {
                var jnlFrom = Convert.ToInt32(CboFrom.Text);
                var jnlTo = Convert.ToInt32(CboTo.Text);
                X_Jnl_Upload_LORLEDOR thisUpload = new X_Jnl_Upload_LORLEDOR(JSheet.Name, jnlFrom, jnlTo);
                // The form is closed before the upload runs. rLastPosted is updated only when the
                // upload reports a positive journal number, and any exception is logged.
                Close();
                int lastJnlPosted = thisUpload.UploadJournals(false, true);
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

        public override void SetLastJournalPosted(int jnlTo)
        {
            Range lastPosted = null;
            try
            {
                // Screen updating is switched on before the cell is written. The lockjournals
                // workbook macro then receives the new last posted number.
                Functions.Events_ScreenUpdating(true);
                lastPosted = JSheet.Range["rLastPosted"];
                lastPosted.Value2 = jnlTo;

                // Lock the journals
                ExcelApp.Run("lockjournals", jnlTo);
            }
            finally
            {
                if (lastPosted != null)
                {
                    Marshal.ReleaseComObject(lastPosted);
                }
            }
        }
    }
}
