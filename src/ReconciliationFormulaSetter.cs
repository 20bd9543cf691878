// The reconciliation formula setter: links Hidden!rIsReconciled1/2 to the B1 "reconciled" cells of the sheet's B1 rows.
using Microsoft.Office.Interop.Excel;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace LorraRex
{
    public class ReconciliationFormulaSetter
    {
        /// <summary>
        /// Up to two B1 rows belong to a sheet; a missing row is written as -1 (see ReconcilationCheck.CheckIfReconciled).
        /// </summary>
        public void SetFormula(string sheetName)
        {
            BaseWorkbook workpapers = AddinModule.CurrentInstance.wsWorkpapers;
            SheetData sheetData = workpapers.hiddenSheet.RetrieveSheetData(sheetName);
            List<double> rows = new List<double>();
            if (sheetData != null && workpapers.CheckIfSheetExists("B1"))
                rows = workpapers.b1Sheet.GetRowNumbersForSheetData(sheetData);

            EWSBaseSheet hidden = new EWSBaseSheet("Hidden");
            hidden.SetRangeFormula(GetFormula(workpapers.b1Sheet, rows, 0), "rIsReconciled1");
            hidden.SetRangeFormula(GetFormula(workpapers.b1Sheet, rows, 1), "rIsReconciled2");
        }

        private string GetFormula(B1Sheet b1Sheet, List<double> rows, int index)
        {
            if (rows.Count <= index)
                return "-1";

            Range cells = null;
            Range cell = null;
            try
            {
                cells = b1Sheet.WS.Cells;
                cell = cells[rows[index], b1Sheet.ReconciledCol];
                return string.Format("='{0}'!{1}", b1Sheet.WS.Name, cell.Address[true, true]);
            }
            finally
            {
                if (cell != null) Marshal.ReleaseComObject(cell);
                if (cells != null) Marshal.ReleaseComObject(cells);
            }
        }
    }
}
