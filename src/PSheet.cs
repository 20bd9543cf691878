/*
 * Adds or refreshes one tab's row in the rPSummary range. An existing row holding the tab name is
 * reused; otherwise the range's last row is copied and inserted. The name goes in the range's
 * first column, and six IFERROR formulas fill the cells to its right. Each formula reads a named
 * cell on that tab and shows empty text if the name or tab is missing. Sheet protection is lifted
 * for the writes and restored on both success and failure.
 */
using System;
using EWSBaseLibrary;

namespace LorraRex
{
    public class PSheet: EWSBaseSheet
    {
        public PSheet(Microsoft.Office.Interop.Excel.Worksheet pWS) : base(pWS, false) { }
        public PSheet(string SheetName) : base(SheetName) { }

        // Add new row with required formulas for newly created hp sheet.
        public void AddNewRowForSheet(String tabName)
        {
            Microsoft.Office.Interop.Excel.Range cRG = null;
            Microsoft.Office.Interop.Excel.Range oRNG = null;
            Microsoft.Office.Interop.Excel.Range fRG = null;
            Microsoft.Office.Interop.Excel.Range ownNG = null;
            Microsoft.Office.Interop.Excel.Range intNG = null;
            Microsoft.Office.Interop.Excel.Range balNG = null;
            Microsoft.Office.Interop.Excel.Range unexNG = null;
            Microsoft.Office.Interop.Excel.Range currNG = null;
            Microsoft.Office.Interop.Excel.Range termNG = null;
            SheetProtect sp = null;

            try
            {
                string quotedTabName = tabName.Replace("'", "''"); // a sheet name in a formula, quoted as Excel does
                sp = new SheetProtect(this);
                sp.CheckProtection();

                // 0 means no row holds this name; any other value is the row that is reused, so a
                // repeat call rewrites it.
                double newRow = GetRowNumberForValue("rPSummary", tabName);

                if (newRow == 0.0)
                {
                    double lastRw = GetLastRowInRange("rPSummary");
                    CopyAndInsertRow(lastRw, lastRw);
                    newRow = lastRw;
                }

                cRG = WS.Cells;
                oRNG = WS.Range["rPSummary"];
                int c = oRNG.Column;

                // Placement is fixed by offset. If the name lands in column B, Lender goes in C,
                // Interest in D, Balance in E, Unexpired in F, Current in G and Term in H. A
                // column added inside this block therefore misaligns every formula.
                fRG = cRG[newRow, c]; fRG.Value2 = tabName;

                ownNG = fRG.get_Offset(0, 1);
                // The quoted name keeps tabs with apostrophes valid. For example, It's 1 becomes
                // =IFERROR('It''s 1'!Lender,"").
                ownNG.Formula = string.Format("=IFERROR('{0}'!Lender,\"\")", quotedTabName);

                intNG = ownNG.get_Offset(0, 1);
                intNG.Formula = string.Format("=IFERROR('{0}'!Interest,\"\")", quotedTabName);

                balNG = intNG.get_Offset(0, 1);
                balNG.Formula = string.Format("=IFERROR('{0}'!Balance,\"\")", quotedTabName);

                unexNG = balNG.get_Offset(0, 1);
                unexNG.Formula = string.Format("=IFERROR('{0}'!Unexpired,\"\")", quotedTabName);

                currNG = unexNG.get_Offset(0, 1);
                currNG.Formula = string.Format("=IFERROR('{0}'!Current,\"\")", quotedTabName);

                termNG = currNG.get_Offset(0, 1);
                termNG.Formula = string.Format("=IFERROR('{0}'!Term,\"\")", quotedTabName);

                sp.Reprotect(false);
            }
            catch (Exception x)
            {
                // sp is null when SheetProtect was never created, so protection is only restored
                // if it was taken.
                sp?.Reprotect(false);
                ErrorMessage eMsg = new ErrorMessage("An error has occurred while trying to add formulas to the hire purchase header sheet (P). " + ErrorMessages.ContactSupport,
                    x.Message);
                eMsg.ShowDialog();
                ErrorLog ErrLog = new ErrorLog(x, false);
            }
            finally
            {
                // Every COM reference is released whether the writes finished or not; ones never
                // reached are still null and skipped.
                if (oRNG != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oRNG);
                if (cRG != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cRG);
                if (fRG != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(fRG);

                if (ownNG != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(ownNG);
                if (intNG != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(intNG);
                if (balNG != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(balNG);
                if (unexNG != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(unexNG);
                if (currNG != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(currNG);
                if (termNG != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(termNG);
            }
        }
    }
}
