/*
 * Rolls last year's closing balances forward as the opening balances of each numbered N1 sheet. It
 * counts how many consecutive N1.n sheets last year's workbook has, up to the N1Qty value on its
 * Workbench sheet, and asks the workpapers to show that many N1 sheets. It then copies each
 * sheet's closing-balance range into the matching opening-balance range of this year's sheet.
 * LOCKED or TRACK CHANGES sheets are skipped, the found count is written back to N1Qty, and errors
 * go to ErrorMessage with an "N1: " prefix.
 */
using System;
using Microsoft.Office.Interop.Excel;

namespace LorraRex
{
    internal class RollForwardN1 : RollForwardSheet
    {
        public override void RollForwardSheetData()
        {
            Worksheet wsLY = null, wsTY = null;
            Range fromRange = null, toRange = null;
            try
            {
                int n1Qty = 1;
                // If N1Qty does not parse, tempN1Qty is 0, the loop does not run and n1Qty stays
                // 1, so nothing is rolled forward.
                int.TryParse(new EWSBaseSheet(WB_LY.Sheets["Workbench"]).GetRangeValue("N1Qty"), out int tempN1Qty);
                // n1Qty ends one past the last consecutive sheet found: with N1Qty 3 and only N1.1
                // and N1.2 present it breaks at 3; with all three present it ends at 4.
                for (n1Qty = 1; n1Qty <= tempN1Qty; n1Qty++)
                {
                    if (!CheckSheetExists(WB_LY, "N1." + n1Qty.ToString()))
                        break;
                }
                if (n1Qty > 1)
                {
                    AddinModule.CurrentInstance.wsWorkpapers.ShowMultiSheets("N1", n1Qty - 1, 0);

                    for (int n1n = 1; n1n < n1Qty; n1n++)
                    {
                        string sheetname = string.Format("N1.{0}", n1n);
                        wsLY = WB_LY.Sheets[sheetname];
                        wsTY = WB_TY.Sheets[sheetname];

                        EWSBaseSheet TY_EWS = new EWSBaseSheet(wsTY);
                        EWSBaseSheet LY_EWS = new EWSBaseSheet(wsLY);
                        string ReviewStatus = TY_EWS.reviewStatus.Status;
                        if (ReviewStatus != "LOCKED" && ReviewStatus != "TRACK CHANGES")
                        {
                            // sheet not locked
                            if (LY_EWS.CheckIfRangeExists("rClosingBal"))
                                fromRange = wsLY.Range["rClosingBal"];
                            else
                                fromRange = wsLY.Range["J59"];

                            // Named ranges are preferred on both sides, with J59 and J11 as the
                            // fixed source and target cells when the names are absent.
                            if (TY_EWS.CheckIfRangeExists("rOpeningBal"))
                                toRange = wsTY.Range["rOpeningBal"];
                            else
                                toRange = wsTY.Range["J11"];

                            // Protection is lifted only for the write and restored straight after
                            // by the same SheetProtect instance.
                            SheetProtect SP = new SheetProtect(TY_EWS);
                            SP.CheckProtection();
                            toRange.Value2 = fromRange.Value2;
                            SP.Reprotect();

                            // Releasing and nulling each reference here lets the next iteration
                            // reuse the variables and keeps the finally block from releasing them
                            // a second time.
                            if (fromRange != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(fromRange); fromRange = null; }
                            if (toRange != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(toRange); toRange = null; }
                            if (wsLY != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(wsLY); wsLY = null; }
                            if (wsTY != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(wsTY); wsTY = null; }
                        }
                    }
                    new EWSBaseSheet("Workbench").SetRangeValue<int>(n1Qty - 1, "N1Qty");

                }
            }
            catch (Exception exception)
            {
                ErrorMessage = "N1: " + exception.Message;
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
        public RollForwardN1(Workbook ty, Workbook ly, int ly_Version, string sheetName)
            : base(ty, ly, ly_Version, sheetName)
        {
        }
    }
}
