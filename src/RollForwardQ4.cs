/*
 * Rolls the Q4 share register from last year's workbook into this year's. It grows this year's
 * expandable block to hold last year's rows, copies the definitions in column B, then copies a
 * last-year shares column into this year's opening shares column. When last year's sheet is
 * version 2025.1 or later, it also turns last year's Q4b share-change block into plain values and
 * inserts those columns into this year's Q4b before end_ty. Errors go to ErrorMessage with a "Q4:
 * " prefix, and finally re-enables Excel alerts and releases the COM objects.
 */
using System;using System.Collections.Generic;using System.Linq;using System.Text;using System.Windows.Forms;using System.Data;using System.Runtime.InteropServices;using Microsoft.Office.Interop.Excel;using System.Configuration;
using Excel = Microsoft.Office.Interop.Excel;
namespace LorraRex

{    class RollForwardQ4 : RollForwardSheet    {
        public RollForwardQ4(Microsoft.Office.Interop.Excel.Workbook ty, Microsoft.Office.Interop.Excel.Workbook ly, int ly_Version, string sheetName)            : base(ty, ly, ly_Version, sheetName)
        { }


        public override void RollForwardSheetData()
        {
            Microsoft.Office.Interop.Excel.Worksheet lyQ4 = null;
            Microsoft.Office.Interop.Excel.Worksheet tyQ4 = null;
            Microsoft.Office.Interop.Excel.Worksheet lyQ4b = null;
            Microsoft.Office.Interop.Excel.Worksheet tyQ4b = null;

            Microsoft.Office.Interop.Excel.Range lyQ4ExpansionStart = null;
            Microsoft.Office.Interop.Excel.Range lyQ4ExpansionEnd = null;
            Microsoft.Office.Interop.Excel.Range tyQ4ExpansionStart = null;
            Microsoft.Office.Interop.Excel.Range tyQ4ExpansionEnd = null;
            Microsoft.Office.Interop.Excel.Range rLY = null;
            Microsoft.Office.Interop.Excel.Range rTY = null;
            Microsoft.Office.Interop.Excel.Range changeDateRange = null;
            Microsoft.Office.Interop.Excel.Range copyRange = null;
            Microsoft.Office.Interop.Excel.Range insertRange = null;
            // Declared outside the try so the catch block can reprotect this year's Q4b after a
            // failure. It stays null unless the 2025.1 branch reached it, so older sheets skip
            // that reprotect.
            SheetProtect protTy = null;
            
            try
            {
                if (CheckSheetExists(WB_LY, "Q4"))
                {
                    // Roll forward continues only when AddSheet returns 1 or 2.
                    int rc = AddinModule.CurrentInstance.wsWorkpapers.AddSheet("Q4", "");
                    if (rc == 1 || rc == 2)
                    {
                        lyQ4 = WB_LY.Sheets["Q4"];
                        tyQ4 = WB_TY.Sheets["Q4"];

                        EWSBaseSheet lyBs = new EWSBaseSheet(lyQ4);
                        Q4Sheet tyQ4Class = new Q4Sheet(tyQ4);
                        string strStatus = tyQ4Class.reviewStatus.Status;
                        if (strStatus != "LOCKED" && strStatus != "TRACK CHANGES")
                        {
                            lyQ4ExpansionStart = lyBs.CheckIfRangeExists("rHeader") ? lyQ4.get_Range("rHeader") : lyQ4.get_Range("B9");
                            lyQ4ExpansionEnd = lyQ4.get_Range("rExpand1End");
                            // Counts the rows strictly between the header and rExpand1End. For
                            // example, a header at row 9 and rExpand1End at row 15 give 15 - 9 - 1
                            // = 5 data rows, rows 10 to 14.
                            double lyExpansionRowCount = lyQ4ExpansionEnd.Row - lyQ4ExpansionStart.Row - 1;

                            tyQ4ExpansionStart = tyQ4Class.CheckIfRangeExists("rHeader") ? tyQ4.get_Range("rHeader") : tyQ4.get_Range("B9");
                            tyQ4ExpansionEnd = tyQ4.get_Range("rExpand1End");
                            double tyExpansionRowCount = tyQ4ExpansionEnd.Row - tyQ4ExpansionStart.Row - 1;

                            // Adds one row per missing row, so a this-year count of 2 against last
                            // year's 5 makes three calls. A larger this-year block is left as it
                            // is, and only its first last-year-count rows are written below.
                            if (lyExpansionRowCount > tyExpansionRowCount)
                            {
                                for (double i = tyExpansionRowCount; i < lyExpansionRowCount; i++)
                                {
                                    tyQ4Class.CheckForExpandableRange_AddRow(tyQ4ExpansionEnd);
                                }
                            }

                            // Definitions columns
                            string lyRangeStr = string.Format("B{0}:B{1}", lyQ4ExpansionStart.Row + 1, lyQ4ExpansionEnd.Row - 1);
                            // The target is sized by last year's row count so both ranges match.
                            // With header row 9 and five last-year rows it is B10:B14.
                            string tyRangeStr = string.Format("B{0}:B{1}", tyQ4ExpansionStart.Row + 1, tyQ4ExpansionStart.Row + lyExpansionRowCount);
                            rTY = tyQ4.get_Range(tyRangeStr);
                            rLY = lyQ4.get_Range(lyRangeStr);
                            rTY.Value = rLY.Value;
                            //Marshall cleanup after value set/copy from ly
                            if (rTY != null) Marshal.ReleaseComObject(rTY);
                            if (rLY != null) Marshal.ReleaseComObject(rLY);

                            double sharesColNbr = tyQ4Class.GetColumnOfRange("colOpeningShares");
                            // Addresses this year's opening shares column over the same rows as
                            // the definitions copy.
                            string tyRange = tyQ4Class.GetAddressOfRange_R1C1(tyQ4ExpansionStart.Row + 1, sharesColNbr, tyQ4ExpansionStart.Row + lyExpansionRowCount, sharesColNbr);

                            // The version value in last year's sheet decides which column holds
                            // the shares to carry over. Older sheets use the column right after
                            // colDateOfChange. A version value that is not numeric makes Parse
                            // throw, which lands in the catch.
                            double lyColNbr;
                            // Versions prior to 2025.1 do not have the share change columns for Q4
                            if (double.Parse(lyBs.GetRangeValue("version")) < 2025.1)
                            {
                                lyColNbr = lyBs.GetColumnOfRange("colDateOfChange") + 1;
                            }
                            else
                            {
                                // From 2025.1 the shares sit in the colsToInsertBefore column, and
                                // the Q4b share-change columns are carried over as well.
                                lyColNbr = lyBs.GetColumnOfRange("colsToInsertBefore");

                                // Q4b
                                lyQ4b = WB_LY.Sheets["Q4b"];
                                tyQ4b = WB_TY.Sheets["Q4b"];
                                EWSBaseSheet lyQ4bBs = new EWSBaseSheet(lyQ4b);
                                EWSBaseSheet tyQ4bBs = new EWSBaseSheet(tyQ4b);

                                // Get changeDate row number 
                                double cellRow = lyQ4bBs.GetRowNumberForRange("change_date");
                                double colSharesChangeStart = lyQ4bBs.GetColumnOfRange("start_ty_changes");
                                double colSharesChangeEnd = lyQ4bBs.GetColumnOfRange("end_ty") - 1;
                                double cellRowLink = lyQ4bBs.GetRowNumberForRange("rExpand1Link");
                                // Builds a one-row range on the change_date row, spanning from
                                // start_ty_changes to the column before end_ty.
                                string rangeAddress = lyQ4bBs.GetAddressOfRange_R1C1(cellRow, colSharesChangeStart, cellRow, colSharesChangeEnd);

                                changeDateRange = lyQ4b.get_Range(rangeAddress);

                                SheetProtect protLy = new SheetProtect(lyQ4bBs);
                                // Protection on last year's Q4b is checked before its cells are
                                // edited.
                                protLy.CheckProtection();

                                changeDateRange.MergeCells = false;
                                changeDateRange.HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;
                                // The block from the change_date row down to the rExpand1Link row
                                // is copied and pasted onto itself as values. This replaces
                                // formulas in last year's Q4b with their results before the
                                // columns are copied across.
                                string linkAddress = lyQ4bBs.GetAddressOfRange_R1C1(cellRow, colSharesChangeStart, cellRowLink, colSharesChangeEnd);
                                copyRange = lyQ4b.get_Range(linkAddress);
                                copyRange.Copy();
                                copyRange.PasteSpecial(Excel.XlPasteType.xlPasteValues);

                                // Insert a column
                                AddinModule.CurrentInstance.ExcelApp.DisplayAlerts = false;
                                // DisplayAlerts was turned off just above so that Excel shows no
                                // prompts during the column insert, and finally turns it back on.
                                protTy = new SheetProtect(tyQ4bBs);
                                protTy.CheckProtection();
                                double endColTY = tyQ4bBs.GetColumnOfRange("end_ty");
                                // end_ty in this year's Q4b marks where the copied columns go:
                                // they are inserted in front of it.
                                string endColTYAddress = tyQ4bBs.GetAddressOfColumnRange(endColTY, endColTY);
                                Excel.Range endColTYRange = tyQ4b.get_Range(endColTYAddress);
                                string insertTargetRange = lyQ4bBs.GetAddressOfColumnRange(colSharesChangeStart, colSharesChangeEnd);
                                insertRange = lyQ4b.get_Range(insertTargetRange);
                                // Copying last year's whole columns and then calling Insert on
                                // this year's end_ty column inserts the copied cells there,
                                // shifting end_ty and everything to its right.
                                insertRange.Copy();
                                endColTYRange.Insert(Excel.XlInsertShiftDirection.xlShiftToRight);
                                // Setting CutCopyMode to 0 clears the copy state left by the Copy
                                // calls.
                                AddinModule.CurrentInstance.ExcelApp.CutCopyMode = 0;
                                protTy.Reprotect(false);
                            }

                            // The source spans the same rows as the definitions copy, from the row
                            // after the header to the row before rExpand1End, in the shares column
                            // chosen above.
                            string lySharesStr = lyBs.GetAddressOfRange_R1C1(lyQ4ExpansionStart.Row + 1, lyColNbr, lyQ4ExpansionEnd.Row - 1, lyColNbr);
                     
                            rTY = tyQ4.get_Range(tyRange);
                            rLY = lyQ4.get_Range(lySharesStr);
                            // Only values are copied into this year's opening shares column.
                            rTY.Value = rLY.Value;

                            // Clean-up
                            if (rTY != null) Marshal.ReleaseComObject(rTY);
                            if (rLY != null) Marshal.ReleaseComObject(rLY);
                        }
                    }
                }
            }
            catch (Exception ex)
            { ErrorMessage = "Q4: " + ex.Message; protTy?.Reprotect(false); }
            finally
            {
                // Restored unconditionally, because the 2025.1 branch may have turned alerts off
                // before a failure.
                AddinModule.CurrentInstance.ExcelApp.DisplayAlerts = true;

                if (lyQ4 != null)
                { Marshal.ReleaseComObject(lyQ4); }
                if (tyQ4 != null)
                { Marshal.ReleaseComObject(tyQ4); }
                if (lyQ4ExpansionEnd != null)
                { Marshal.ReleaseComObject(lyQ4ExpansionEnd); }
                if (lyQ4ExpansionStart != null)
                { Marshal.ReleaseComObject(lyQ4ExpansionStart); }
                if (tyQ4ExpansionEnd != null)
                { Marshal.ReleaseComObject(tyQ4ExpansionEnd); }
                if (tyQ4ExpansionStart != null)
                { Marshal.ReleaseComObject(tyQ4ExpansionStart); }

                if (rLY != null)
                { Marshal.ReleaseComObject(rLY); }

                if (rTY != null)
                { Marshal.ReleaseComObject(rTY); }

                if (changeDateRange != null)
                { Marshal.ReleaseComObject(changeDateRange); }

                if (copyRange != null)
                { Marshal.ReleaseComObject(copyRange); }

                if (lyQ4b != null)
                { Marshal.ReleaseComObject(lyQ4b); }

                if (tyQ4b != null)
                { Marshal.ReleaseComObject(tyQ4b); }

                if (insertRange != null)
                { Marshal.ReleaseComObject(insertRange); }
            }
        }
    }}
