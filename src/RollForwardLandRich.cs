/*
 * Rolls the "Land Rich Entities" sheet forward from last year's workbook (WB_LY) into this year's
 * (WB_TY) by copying cell values between ranges of the same name. Nothing happens unless the LY
 * workbook has the sheet and it is visible. In that case the TY sheet's protection is checked
 * through SheetProtect, the sheet is shown and its hidden state is recorded before any writes. The
 * owner count, the owner lists and each property block's carry-forward column are then copied,
 * with the LY carry-forward values landing in the TY prior-year disallowed column. Reprotect is
 * called at the end or on failure, errors go to ErrorMessage, and COM references are released in
 * the finally block.
 */
using System;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using Excel = Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace LorraRex
{
    /// <summary>
    /// Roll-forward step for the land rich sheet; the base constructor receives both workbooks, the
    /// LY version and the sheet name.
    /// </summary>
    class RollForwardLandRich : RollForwardSheet
    {
        public RollForwardLandRich(Microsoft.Office.Interop.Excel.Workbook ty, Microsoft.Office.Interop.Excel.Workbook ly, int ly_Version, string sheetName) : base(ty, ly, ly_Version, sheetName)
        {
        }

        public override void RollForwardSheetData()
        {
            // These COM references are declared before the try so the finally block can release
            // whichever ones were obtained before a failure.
            Microsoft.Office.Interop.Excel.Worksheet WS_LY_LandRich = null;
            Microsoft.Office.Interop.Excel.Worksheet WS_TY_LandRich = null;

            Microsoft.Office.Interop.Excel.Range rSourceRange1 = null;
            Microsoft.Office.Interop.Excel.Range rTargetRange1 = null;
            Microsoft.Office.Interop.Excel.Range rSourceRange2 = null;
            Microsoft.Office.Interop.Excel.Range rTargetRange2 = null;
            Microsoft.Office.Interop.Excel.Range rSourceRange3 = null;
            Microsoft.Office.Interop.Excel.Range rTargetRange3 = null;
            Microsoft.Office.Interop.Excel.Range rSourceRange4 = null;
            Microsoft.Office.Interop.Excel.Range rTargetRange4 = null;
            Microsoft.Office.Interop.Excel.Range rSourceRange5 = null;
            Microsoft.Office.Interop.Excel.Range rTargetRange5 = null;
            Microsoft.Office.Interop.Excel.Range rSourceRange6 = null;
            Microsoft.Office.Interop.Excel.Range rTargetRange6 = null;
            Microsoft.Office.Interop.Excel.Range rSourcePropertyRange = null;
            Microsoft.Office.Interop.Excel.Range rTargetPropertyRange = null;
            // Kept outside the try so the catch can call Reprotect when a failure comes after
            // protection was checked; the null-conditional covers failures before that point.
            SheetProtect lr = null;


            try
            {

                if (CheckSheetExists(WB_LY, "Land Rich Entities"))
                {
                    WS_LY_LandRich = (Microsoft.Office.Interop.Excel.Worksheet)WB_LY.Sheets["Land Rich Entities"];
                    EWSBaseSheet wsLY_LandRich = new EWSBaseSheet(WS_LY_LandRich);

                    // A hidden LY sheet is treated as unused, so nothing is copied and the TY
                    // sheet is left as it is.
                    if (wsLY_LandRich.GetVisibility())
                    {
                        WS_TY_LandRich = WB_TY.Sheets["Land Rich Entities"];
                        EWSBaseSheet sheetTY_LandRich = new EWSBaseSheet(WS_TY_LandRich);
                        lr = new SheetProtect(sheetTY_LandRich);
                        lr.CheckProtection();

                        // The TY sheet is shown and the workpapers' hidden-sheet record is updated
                        // to match, so both agree that the sheet is in use.
                        sheetTY_LandRich.HideShowSheet(true);
                        AddinModule.CurrentInstance.wsWorkpapers.hiddenSheet.UpdateHiddenOnOff("Land Rich Entities", true);

                        string strOwnerCount = wsLY_LandRich.GetRangeValue("rOwnerCount");
                        double iOwnerCount = (strOwnerCount == "") ? 0 : Convert.ToDouble(strOwnerCount);
                        sheetTY_LandRich.SetRangeValue(iOwnerCount, "rOwnerCount");
                        LandRichEntitiesSheet lrSheet = new LandRichEntitiesSheet("Land Rich Entities");
                        lrSheet.UpdateOwnerCount(iOwnerCount);

                        rSourceRange1 = WS_LY_LandRich.Range["rLR_OwnerList"];
                        // Resize keeps the top-left cell and uses the cell count of the LY range
                        // as the row count, three columns wide: a one-column range of 5 cells
                        // gives 5 rows by 3 columns. The TY block uses the same LY count so both
                        // arrays have equal shape for the Value2 assignment.
                        rSourceRange2 = rSourceRange1.Resize[rSourceRange1.Count, 3];
                        rTargetRange1 = WS_TY_LandRich.Range["rLR_OwnerList"];
                        rTargetRange2 = rTargetRange1.Resize[rSourceRange1.Count, 3];
                        rTargetRange2.Value2 = rSourceRange2.Value2;

                        double iLY_CarryForward = wsLY_LandRich.GetColumnOfRange("colCarryFoward");
                        // The value is used as a 1-based column position counted from the range's
                        // first column, so the Offsets below move it minus one columns; the
                        // fallback 10 gives an offset of 9.
                        if (iLY_CarryForward == 0) { iLY_CarryForward = 10; };//Perform a check to make sure the carryforward column exists on the table

                        double iTY_LYDisallowedAmount = sheetTY_LandRich.GetColumnOfRange("colLYDisallowed");
                        if (iTY_LYDisallowedAmount == 0) { iTY_LYDisallowedAmount = 8; }; //Perform a check to make sure the lylosses column exists on the table

                        // Offset keeps the shape of rLR_OwnerList but moves it one row down, so LY
                        // carry-forward values become TY prior-year disallowed values.
                        rSourceRange3 = rSourceRange1.Offset[1, iLY_CarryForward - 1];
                        rTargetRange3 = rTargetRange1.Offset[1, iTY_LYDisallowedAmount - 1];
                        rTargetRange3.Value2 = rSourceRange3.Value2;

                        #region "Copy Disallowed Interest to next year for Collection"
                        // The same three-column copy and the same column mapping are applied to
                        // rLR_Owner and then to each numbered property range.
                        rSourceRange4 = WS_LY_LandRich.Range["rLR_Owner"];
                        rSourceRange5 = rSourceRange4.Resize[rSourceRange4.Count, 3];
                        rTargetRange4 = WS_TY_LandRich.Range["rLR_Owner"];
                        rTargetRange5 = rTargetRange4.Resize[rSourceRange4.Count, 3];
                        rTargetRange5.Value2 = rSourceRange5.Value2;

                        int i = 1;
                        // Properties are numbered from 1, and the loop stops at the first number
                        // missing from the LY sheet, so if rLR_Property2 is absent then
                        // rLR_Property3 is never copied. The TY sheet must hold every range that
                        // LY has, or Range throws and the catch ends the copy.
                        while (wsLY_LandRich.CheckIfRangeExists("rLR_Property" + Convert.ToString(i)))
                        {
                            rSourcePropertyRange = WS_LY_LandRich.Range["rLR_Property" + Convert.ToString(i)];
                            rTargetPropertyRange = WS_TY_LandRich.Range["rLR_Property" + Convert.ToString(i)];

                            rSourceRange6 = rSourcePropertyRange.Offset[1, iLY_CarryForward - 1];
                            rTargetRange6 = rTargetPropertyRange.Offset[1, iTY_LYDisallowedAmount - 1];
                            rTargetRange6.Value2 = rSourceRange6.Value2;
                            i++;

                            // Each pass reassigns these variables, so their references are
                            // released inside the loop rather than left to the finally block.
                            if (rSourcePropertyRange != null) { Marshal.ReleaseComObject(rSourcePropertyRange); }
                            if (rTargetPropertyRange != null) { Marshal.ReleaseComObject(rTargetPropertyRange); }
                            if (rSourceRange6 != null) { Marshal.ReleaseComObject(rSourceRange6); }
                            if (rTargetRange6 != null) { Marshal.ReleaseComObject(rTargetRange6); }
                        }
                        #endregion

                        lr.Reprotect(false);
                    }

                }

            }
            catch (Exception e)
            {
                // The error is stored in ErrorMessage, not rethrown, so the method returns
                // normally.
                ErrorMessage = "Land rich entities: " + e.Message;
                lr?.Reprotect(false);
            }
            finally
            {
                if (WS_LY_LandRich != null) { Marshal.ReleaseComObject(WS_LY_LandRich); }
                if (WS_TY_LandRich != null) { Marshal.ReleaseComObject(WS_TY_LandRich); }
                if (rSourceRange2 != null) { Marshal.ReleaseComObject(rSourceRange2); }
                if (rTargetRange2 != null) { Marshal.ReleaseComObject(rTargetRange2); }
                if (rSourceRange3 != null) { Marshal.ReleaseComObject(rSourceRange3); }
                if (rTargetRange3 != null) { Marshal.ReleaseComObject(rTargetRange3); }
                if (rSourceRange1 != null) { Marshal.ReleaseComObject(rSourceRange1); }
                if (rTargetRange1 != null) { Marshal.ReleaseComObject(rTargetRange1); }
                if (rSourceRange5 != null) { Marshal.ReleaseComObject(rSourceRange5); }
                if (rTargetRange5 != null) { Marshal.ReleaseComObject(rTargetRange5); }
                if (rSourceRange4 != null) { Marshal.ReleaseComObject(rSourceRange4); }
                if (rTargetRange4 != null) { Marshal.ReleaseComObject(rTargetRange4); }
                if (rSourcePropertyRange != null) { Marshal.ReleaseComObject(rSourcePropertyRange); }
                if (rTargetPropertyRange != null) { Marshal.ReleaseComObject(rTargetPropertyRange); }
                if (rSourceRange6 != null) { Marshal.ReleaseComObject(rSourceRange6); }
                if (rTargetRange6 != null) { Marshal.ReleaseComObject(rTargetRange6); }
            }

        }


    }
}
