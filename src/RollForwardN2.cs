/*
 * Rolls last year's closing balances forward as the opening balances of each numbered N2 sheet, in
 * the same steps as the N1 roll-forward. Consecutive N2.n sheets in last year's workbook are
 * counted, up to the N2Qty value on its Workbench sheet, and that many are shown through the
 * workpapers. For each unlocked sheet, the closing-balance range of last year's copy is written
 * into its opening-balance range. The found count is then stored back in N2Qty, and any error
 * becomes an "N2: " message in ErrorMessage.
 */
using System;
using Microsoft.Office.Interop.Excel;

namespace LorraRex
{
    internal class RollForwardN2 : RollForwardSheet
    {
        public override void RollForwardSheetData()
        {
            Worksheet wsLY = null, wsTY = null;
            Range fromRange = null, toRange = null;
            try
            {
                int n2Qty = 1;
                int.TryParse(new EWSBaseSheet(WB_LY.Sheets["Workbench"]).GetRangeValue("N2Qty"), out int tempN2Qty);
                // The loop stops at the first missing sheet, so with N2Qty 4 and N2.3 absent n2Qty
                // ends at 3 and only N2.1 and N2.2 are handled.
                for (n2Qty = 1; n2Qty <= tempN2Qty; n2Qty++)
                {
                    if (!CheckSheetExists(WB_LY, "N2." + n2Qty.ToString()))
                        break;
                }
                if (n2Qty > 1)
                {
                    AddinModule.CurrentInstance.wsWorkpapers.ShowMultiSheets("N2", n2Qty - 1, 0);

                    for (int n2n = 1; n2n < n2Qty; n2n++)
                    {
                        string sheetname = string.Format("N2.{0}", n2n);
                        wsLY = WB_LY.Sheets[sheetname];
                        wsTY = WB_TY.Sheets[sheetname];

                        EWSBaseSheet TY_EWS = new EWSBaseSheet(wsTY);
                        EWSBaseSheet LY_EWS = new EWSBaseSheet(wsLY);
                        string ReviewStatus = TY_EWS.reviewStatus.Status;
                        if (ReviewStatus != "LOCKED" && ReviewStatus != "TRACK CHANGES")
                        {
                            // sheet not locked 
                            if (LY_EWS.CheckIfRangeExists("rN2Closing"))
                                fromRange = wsLY.Range["rN2Closing"];
                            else
                                fromRange = wsLY.Range["E45"];

                            // Named ranges are used when they exist, with E45 and E9 as the fixed
                            // source and target cells otherwise.
                            if (TY_EWS.CheckIfRangeExists("rN2Opening"))
                                toRange = wsTY.Range["rN2Opening"];
                            else
                                toRange = wsTY.Range["E9"];

                            // The value is written directly, with no SheetProtect step around it.
                            toRange.Value2 = fromRange.Value2;

                            if (fromRange != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(fromRange); fromRange = null; }
                            if (toRange != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(toRange); toRange = null; }
                            if (wsLY != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(wsLY); wsLY = null; }
                            if (wsTY != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(wsTY); wsTY = null; }
                        }
                    }
                    // n2Qty - 1 is the number of sheets actually found, which may be less than the
                    // original N2Qty.
                    new EWSBaseSheet("Workbench").SetRangeValue<int>(n2Qty - 1, "N2Qty");

                }
            }
            catch (Exception exception)
            {
                ErrorMessage = "N2: " + exception.Message;
            }
            finally
            {
                if (fromRange != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(fromRange);
                if (toRange != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(toRange);
                if (wsLY != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(wsLY);
                if (wsTY != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(wsTY);
            }
        }
        public RollForwardN2(Workbook ty, Workbook ly, int ly_Version, string sheetName)
            : base(ty, ly, ly_Version, sheetName)
        {
        }
    }
}
