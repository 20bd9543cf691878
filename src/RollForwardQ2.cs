/*
 * Copies the Q2 sheet's expandable row blocks from last year's workbook into this year's. Once
 * AddSheet reports Q2 added and the sheet is not LOCKED or TRACK CHANGES, protection is lifted.
 * The named blocks rExpand1, rExpand2 and so on are then processed in turn until last year's sheet
 * lacks the next number. Each block in this year's sheet is grown to last year's row count, two
 * columns are copied row by row, and protection is restored at the end.
 */
using System;
using Microsoft.Office.Interop.Excel;

namespace LorraRex
{
    internal class RollForwardQ2 : RollForwardSheet
    {
        public override void RollForwardSheetData()
        {
            Worksheet wsLY = null, wsTY = null;
            int result;

            try
            {
                if (CheckSheetExists(WB_LY, "Q2"))
                {
                    result = AddinModule.CurrentInstance.wsWorkpapers.AddSheet("Q2");
                    if (result == 1 || result == 2)
                    {   // added
                        wsLY = WB_LY.Sheets["Q2"];
                        wsTY = WB_TY.Sheets["Q2"];

                        EWSBaseSheet LY_EWS = new EWSBaseSheet(wsLY);
                        EWSBaseSheet TY_EWS = new EWSBaseSheet(wsTY);
                        string ReviewStatus = TY_EWS.reviewStatus.Status;
                        if (ReviewStatus != "LOCKED" && ReviewStatus != "TRACK CHANGES")
                        {
                            SheetProtect SP = new SheetProtect(TY_EWS);
                            SP.CheckProtection();
                            int rExpand = 1;
                            // A gap in the numbering ends the loop, so a block after a missing
                            // number is never copied.
                            while (LY_EWS.CheckIfRangeExists(string.Format("rExpand{0}", rExpand)))
                            {
                                double FromStart = LY_EWS.GetFirstRowInRange(string.Format("rExpand{0}", rExpand));
                                // Lengths are inclusive row counts: a block from row 10 to 14
                                // gives 5; if this year's block spans rows 12 to 13 (2 rows), the
                                // loop below inserts 3 rows, for k = 2, 3 and 4.
                                double FromLength = LY_EWS.GetLastRowInRange(string.Format("rExpand{0}", rExpand)) - FromStart + 1;
                                double ToStart = TY_EWS.GetFirstRowInRange(string.Format("rExpand{0}", rExpand));
                                double ToLength = TY_EWS.GetLastRowInRange(string.Format("rExpand{0}", rExpand)) - ToStart + 1;
                                if (FromLength > ToLength)
                                    for (double k = ToLength; k < FromLength; k++)
                                    {   // add extra rows as required
                                        // The end marker's row is read again on each pass because
                                        // every inserted row moves it down.
                                        double EndRow = TY_EWS.GetFirstRowInRange(string.Format("rExpand{0}End", rExpand));
                                        TY_EWS.CopyAndInsertRow<double>(EndRow, 0);
                                    }
                                string CellValue;
                                for (double j = 0; j < FromLength; j = j + 1)
                                {
                                    double iRowFrom = FromStart + j;
                                    double iRowTo = ToStart + j;
                                    // Column 3 maps to column 3 and column 10 maps to column 6,
                                    // each value passing through as a string.
                                    CellValue = LY_EWS.GetRangeValue_R1C1(iRowFrom, 3);
                                    TY_EWS.SetRangeValue_R1C1(CellValue, iRowTo, 3);
                                    CellValue = LY_EWS.GetRangeValue_R1C1(iRowFrom, 10);
                                    TY_EWS.SetRangeValue_R1C1(CellValue, iRowTo, 6);
                                }
                                rExpand = rExpand + 1;
                            }
                            SP.Reprotect();
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                ErrorMessage = "Q2: " + exception.Message;
            }
            finally
            {
                if (wsLY != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(wsLY);
                if (wsTY != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(wsTY);
            }
        }
        public RollForwardQ2(Workbook ty, Workbook ly, int ly_Version, string sheetName)
            : base(ty, ly, ly_Version, sheetName)
        {
        }
    }
}
