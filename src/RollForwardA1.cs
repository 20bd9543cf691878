/*
 * Rolls the A1 worksheet forward from last year's workbook into this year's. It runs only when
 * last year's workbook has an A1 sheet, AddSheet returns 1 or 2, last year's version cell parses
 * to a number above 2025.1, and this year's review status is neither LOCKED nor TRACK CHANGES. The
 * steps run in order: lift protection, copy the named values, shift the year columns, grow the
 * expandable blocks to last year's size, copy values row by row, then reprotect. Any failure is
 * stored in ErrorMessage with an "A1: " prefix.
 */
using System;
using Excel = Microsoft.Office.Interop.Excel;

namespace LorraRex
{
    class RollForwardA1 : RollForwardSheet
    {
        public RollForwardA1(Excel.Workbook ty, Excel.Workbook ly, int ly_Version, string sheetName) : base(ty, ly, ly_Version, sheetName)
        {
        }

        public override void RollForwardSheetData()
        {
            Excel.Worksheet LYWorksheet = null;
            Excel.Worksheet TYWorksheet = null;
            SheetProtect protection = null;

            try
            {
                if (CheckSheetExists(WB_LY, "A1"))
                {
                    var sheetResult = AddinModule.CurrentInstance.wsWorkpapers.AddSheet("A1");
                    // Any other AddSheet result skips the roll forward without setting an error.
                    if (sheetResult == 1 || sheetResult == 2)
                    {
                        LYWorksheet = WB_LY.Sheets["A1"];
                        TYWorksheet = WB_TY.Sheets["A1"];
                        var LY = new EWSBaseSheet(LYWorksheet, false);
                        var TY = new EWSBaseSheet(TYWorksheet, false);

                        // A version that cannot be parsed skips the roll forward silently. A
                        // parsed version at or below the threshold throws, and the catch below
                        // turns that into ErrorMessage.
                        if (double.TryParse(LY.GetRangeValue("version"), out double version))
                        {
                            if (version > 2025.1)
                            {
                                var status = TY.reviewStatus.Status;
                                if (status != "LOCKED" && status != "TRACK CHANGES")
                                {
                                    // All four column numbers are read from this year's sheet and
                                    // are then used to read last year's cells as well, so the row
                                    // copy below assumes both sheets share column positions.
                                    double LY_cStart = TY.GetColumnOfRange("colCurrent");
                                    double TY_c1 = TY.GetColumnOfRange("colYr1");
                                    double TY_c2 = TY.GetColumnOfRange("colYr2");
                                    double TY_cCodes = TY.GetColumnOfRange("rA1Codes");

                                    protection = new SheetProtect(TY);
                                    protection.CheckProtection();

                                    TY.SetRangeValue(LY.GetRangeValue("rAutoValues"), "rAutoValues");
                                    TY.SetRangeValue(LY.GetRangeValue("rA1Code"), "rA1Code");
                                    // The year columns move back one place: last year's colCurrent
                                    // becomes this year's colYr1, and last year's colYr1 becomes
                                    // this year's colYr2.
                                    TYWorksheet.Range["colYr1"].Value2 = LYWorksheet.Range["colCurrent"].Value2;
                                    TYWorksheet.Range["colYr2"].Value2 = LYWorksheet.Range["colYr1"].Value2;

                                    // For each of the blocks rExpand1 to rExpand8, rows are
                                    // inserted at that block's End range until this year's block
                                    // has as many rows as last year's; for example, 7 rows last
                                    // year and 5 this year means two inserts. A failing block
                                    // records an error only when both sheets have that range.
                                    // Either way, the loop moves on to the next block.
                                    for (var i = 1; i <= 8; i++)
                                    {
                                        try
                                        {
                                            string r = $"rExpand{i}";

                                            double LY_Count = LY.GetRowCountForRange(r);
                                            double TY_Count = TY.GetRowCountForRange(r);
                                            if (LY_Count > TY_Count)
                                            {
                                                for (var j = TY_Count; j < LY_Count; j++)
                                                {
                                                    TY.CopyAndInsertRow($"{r}End", 0);
                                                }
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            if (LY.CheckIfRangeExists($"rExpand{i}") && TY.CheckIfRangeExists($"rExpand{i}"))
                                                ErrorMessage = "A1: " + e.Message;
                                        }
                                    }

                                    // The end row is read after the inserts, so it includes them.
                                    // Rows 15 up to the row before ExternalFormulas are copied.
                                    // The two year cells are written together, and both depend
                                    // only on the protection of the first one. Code cells are
                                    // checked separately. Cells that are protected keep their
                                    // existing contents.
                                    double TY_rEnd = TY.GetRowNumberForRange("ExternalFormulas");
                                    for (int i = 15; i < TY_rEnd; i++)
                                    {
                                        string TY_cRngSt = TY.GetAddressOfRange_R1C1_Single(i, TY_c1);
                                        string TY_cRngEnd = TY.GetAddressOfRange_R1C1_Single(i, TY_c2);
                                        string TY_cRngCode = TY.GetAddressOfRange_R1C1_Single(i, TY_cCodes);

                                        if (!TY.CheckCellProtection(TY_cRngSt))
                                        {
                                            TY.SetRangeValue(LY.GetRangeValue_R1C1(i, LY_cStart), TY_cRngSt);
                                            TY.SetRangeValue(LY.GetRangeValue_R1C1(i, TY_c1), TY_cRngEnd);
                                        }
                                        if (!TY.CheckCellProtection(TY_cRngCode))
                                        {
                                            TY.SetRangeValue(LY.GetRangeValue_R1C1(i, TY_cCodes), TY_cRngCode);
                                        }
                                    }
                                    protection.Reprotect();
                                }
                            }
                            else
                            {
                                throw new Exception("A1 will not roll forward as last year's worksheet needs to be version 2025.2 or later");
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Protection is still null if the failure came before it was lifted, so in that
                // case there is nothing to restore.
                ErrorMessage = "A1: " + e.Message;
                protection?.Reprotect();
            }
            finally
            {
                // The worksheet COM references are released whether the roll forward succeeded or
                // failed.
                if (LYWorksheet != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(LYWorksheet);
                if (TYWorksheet != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(TYWorksheet);
            }
        }
    }
}
