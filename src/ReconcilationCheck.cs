/*
 * Works out a tab's reconciliation state from two named ranges on the "Hidden" sheet, and selects
 * that tab's row on the B1 sheet. The tab name given at construction is used only for the row
 * lookup.
 */
using Microsoft.Office.Interop.Excel;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace LorraRex
{
    public class ReconcilationCheck
    {
        public ReconcilationCheck(string tabName) 
        { 
            this.TabName = tabName;
        }

        public string TabName { get; set; }

        /// <summary>
        /// reads the reconciliation flags on the hidden sheet to determine the reconciliation state
        /// </summary>
        public isReconciled CheckIfReconciled()
        {
            var hiddenWS = new EWSBaseSheet("Hidden");
            string rIsReconciled1 = hiddenWS.GetRangeValue("rIsReconciled1");
            string rIsReconciled2 = hiddenWS.GetRangeValue("rIsReconciled2");
            // This stays Not_applicable when neither flag matches, for example when both are
            // empty.
            isReconciled isReconciled = isReconciled.Not_applicable;

            // "P" in the first flag with "P" or "-1" in the second means reconciled. Otherwise an
            // "O" in either flag means not reconciled, so "P" with "O" gives Not_reconciled.
            if (rIsReconciled1 == "P" && (rIsReconciled2 == "P" || rIsReconciled2 == "-1"))
            {
                isReconciled = isReconciled.Reconciled;
            }
            else if (rIsReconciled1 == "O" || rIsReconciled2 == "O")
            {
                isReconciled = isReconciled.Not_reconciled;
            }
            return isReconciled;            
        }

        public void NavigateToB1Row()
        {            
            var sheetData = AddinModule.CurrentInstance.wsWorkpapers.hiddenSheet.RetrieveSheetData(this.TabName);
            var b1Sheet = AddinModule.CurrentInstance.wsWorkpapers.b1Sheet;
            List<double> rnums = b1Sheet.GetRowNumbersForSheetData(sheetData);
            // Nothing happens when no row is found, and only the first matching row is used.
            if (rnums.Count > 0)
            {
                Range rng = null;
                try
                {
                    // The row number is formatted into an "n:n" address, so 12 gives "12:12", a
                    // single full row.
                    rng = (Range)b1Sheet.WS.Rows[string.Format("{0}:{0}", rnums[0])];
                    // Goto with scroll set to true scrolls the window so that the row sits at the
                    // top.
                    AddinModule.CurrentInstance.ExcelApp.Goto(rng, true);
                }
                finally
                { 
                    // The Range COM reference is released even if Goto throws.
                    if (rng != null) Marshal.ReleaseComObject(rng); 
                }
            }
        }
    }
}
