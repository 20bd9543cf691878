/*
 * Fills one row of the bank reconciliation lead sheet's rFSummary table for a tab. It finds the
 * row already holding the tab name or appends a new one, writes the name, and links three cells to
 * named ranges on that tab with formulas. Protection is checked before any write, and Reprotect is
 * called on both the success path and the error path. Every range taken is released in the finally
 * block.
 */
using System;
using Microsoft.Office.Interop.Excel;

namespace LorraRex {
    public class FSheet : EWSBaseSheet
    {
        public FSheet(Worksheet pWS) : base(pWS, false)
        {
        }
        public FSheet(string SheetName) : base(SheetName)
        {
        }

        /// <summary>
        /// A row number of 0 means the tab is not yet listed. In that case the last row of
        /// rFSummary is copied and inserted, and that row is filled. Repeated calls for one tab
        /// overwrite its existing row instead of adding another.
        /// </summary>
        public void AddNewRowForSheet(string tabName)
        {
            Microsoft.Office.Interop.Excel.Range wsCells = null;
            Microsoft.Office.Interop.Excel.Range wcell = null;
            Microsoft.Office.Interop.Excel.Range cellBank = null;
            Microsoft.Office.Interop.Excel.Range cellBalance = null;
            Microsoft.Office.Interop.Excel.Range cellGL = null;
            Microsoft.Office.Interop.Excel.Range summaryRange = null;
            SheetProtect sp = null;

            try
            {
                // Protection
                sp = new SheetProtect(this);
                sp.CheckProtection();

                // Retrieve row number from the WpRef table
                double rowNumber = GetRowNumberForValue("rFSummary", tabName);

                // IF sheet is not found in the WpRef table then we need to add new row and retrieve the row number
                if (rowNumber == 0)
                {
                    double lastRowInWpRef = GetLastRowInRange("rFSummary");
                    CopyAndInsertRow(lastRowInWpRef, lastRowInWpRef);
                    rowNumber = lastRowInWpRef;
                }

                // Wp Ref 
                wsCells = WS.Cells;
                // The tab name goes in the first column of rFSummary itself, while the three
                // formula cells use columns found through their own named ranges.
                summaryRange = WS.Range["rFSummary"];
                int columnNumberWpRef = summaryRange.Column;
                wcell = wsCells[rowNumber, columnNumberWpRef];
                wcell.Value2 = tabName;

                // Current Bank
                cellBank = wsCells[rowNumber, GetColumnOfRange("colBank_accounts")];
                // Single quotes are doubled as Excel requires inside a quoted sheet name, so tab
                // Client's gives 'Client''s'!nameBank. IFERROR leaves the cell blank while the tab
                // or its named range cannot be resolved.
                cellBank.Formula = "=IFERROR('" + tabName.Replace("'", "''") + "'!nameBank,\"\")";

                // Current Balance
                cellBalance = wsCells[rowNumber, GetColumnOfRange("colBank_statement_balance")];
                // SUM gives one total even if bank_statement_bal covers several cells.
                cellBalance.Formula = "=IFERROR(SUM('" + tabName.Replace("'", "''") + "'!bank_statement_bal),\"\")";

                // General Ledger
                cellGL = wsCells[rowNumber, GetColumnOfRange("colGeneral_ledger")];
                cellGL.Formula = "=IFERROR('" + tabName.Replace("'", "''") + "'!GLBal,\"\")";

                // Protection
                sp.Reprotect(false);
            }
            catch (Exception ex)
            {
                // sp is null if the SheetProtect constructor threw, hence the null-conditional
                // call. The error is shown to the user and logged but not rethrown.
                sp?.Reprotect(false);
                ErrorMessage errFrm = new ErrorMessage("An error has occurred while trying to add formulas to the Bank reconciliation lead sheet (F). " + ErrorMessages.ContactSupport, ex.Message);
                errFrm.ShowDialog();
                new ErrorLog(ex, false);
            }
            finally
            {
                if (summaryRange != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(summaryRange);

                if (wsCells != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(wsCells);

                if (wcell != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(wcell);

                if (cellBank != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cellBank);

                if (cellBalance != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cellBalance);

                if (cellGL != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cellGL);
            }
        }

    }
}
