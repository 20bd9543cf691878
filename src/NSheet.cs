/*
 * Maintains the current account lead sheet N. It registers N itself in the hidden sheet list
 * beside N1. It also fills rows of its r{type}Summary tables, which show each listed tab's account
 * name and closing balance through formulas, with protection checked before the writes and
 * reapplied after them.
 */
using System;
using Microsoft.Office.Interop.Excel;

namespace LorraRex {

    public class NSheet : EWSBaseSheet
    {
        public NSheet(Worksheet pWS) : base(pWS, false)
        {
        }
        public NSheet(string SheetName) : base(SheetName)
        {
        }

        /// <summary>
        /// Builds N's hidden-sheet entry from N1's: same section, an index 0.1 lower (N1 at 5 gives
        /// N at 4.9), switched on, and not a multi-sheet.
        /// </summary>
        public void AddNSheetToHidden()
        {
            HiddenSheet wsH = new HiddenSheet();
            SheetData shn1 = new SheetData();

            shn1 = wsH.RetrieveSheetData("N1");

            SheetData n0_1 = new SheetData();

            n0_1.SheetType = "N";
            n0_1.TabName = "N";
            n0_1.SheetTitle = "Current account lead sheet";
            n0_1.OnOff = 1;
            n0_1.Index = shn1.Index - 0.1;
            n0_1.Section = shn1.Section;
            n0_1.MultiSheet = 0;
            n0_1.FileName = "N.xlsm";
            n0_1.B1Section = "n/a";
            
            wsH.AddSheetRow(n0_1);
        }

        /// <summary>
        /// sheetType picks the table, so N2 gives rN2Summary, but the columns written are always
        /// colWpRef, colN1Name and colN1Balance.
        /// </summary>
        public void AddNewRowForSheetN(string tabName, string sheetType)
        {
            Microsoft.Office.Interop.Excel.Range wsCells = null;
            Microsoft.Office.Interop.Excel.Range wcell = null;
            Microsoft.Office.Interop.Excel.Range cellName = null;
            Microsoft.Office.Interop.Excel.Range cellBalance = null;
            SheetProtect sp = null;

            try
            {
                // Protection
                sp = new SheetProtect(this);
                sp.CheckProtection();

                // Retrieve row number from the WpRef table
                double rowNumber = GetRowNumberForValue(string.Format("r{0}Summary", sheetType), tabName);

                // IF xx sheet is not found in the WpRef table then we need to add new row and retrieve the row number
                if (rowNumber == 0)
                {
                    double lastRow = GetLastRowInRange(string.Format("r{0}Summary", sheetType));
                    CopyAndInsertRow(lastRow, lastRow);
                    rowNumber = lastRow;
                }

                // Wp Ref 
                wsCells = WS.Cells;
                wcell = wsCells[rowNumber, GetColumnOfRange("colWpRef")];
                wcell.Value2 = tabName;

                // Level I name
                cellName = wsCells[rowNumber, GetColumnOfRange("colN1Name")];
                // Doubled single quotes keep tab names such as Client's valid inside the quoted
                // sheet reference. IFERROR leaves the cell blank while rAccountName or rClosingBal
                // cannot be resolved.
                cellName.Formula = "=IFERROR('" + tabName.Replace("'", "''") + "'!rAccountName,\"\")";

                // Level I Balance
                cellBalance = wsCells[rowNumber, GetColumnOfRange("colN1Balance")];
                cellBalance.Formula = "=IFERROR('" + tabName.Replace("'", "''") + "'!rClosingBal,\"\")";

                // Protection
                sp.Reprotect(false);
            }
            catch (Exception ex)
            {
                // Reprotect runs here too, so a failed write still ends with the protection call.
                // Nothing is rethrown.
                sp?.Reprotect(false);
                ErrorMessage errFrm = new ErrorMessage("An error has occurred while trying to add formulas to the current accounts header sheet (N). " + ErrorMessages.ContactSupport, ex.Message);
                errFrm.ShowDialog();
                new ErrorLog(ex, false);
            }
            finally
            {
                if (wcell != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(wcell);

                if (wsCells != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(wsCells);

                if (cellName != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cellName);

                if (cellBalance != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cellBalance);
            }
        }
    }


}
