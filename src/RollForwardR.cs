/*
 * Rolls the R sheet and its per-property R1.n sheets forward from last year's workbook into this
 * year's. It runs only if the LY workbook has an R sheet containing rCalcMethod, and only after
 * the workpapers' AddSheet call for R returns 1 or 2. The calculation method is copied and applied
 * first, then the portfolio carry-forward, then one property's cells per loop pass. For each
 * property whose LY R1 sheet exists, its name and total disallowed interest move to the TY R1
 * sheet, the interest as prior disallowed interest. Lastly the property count is written to the
 * Workbench sheet, and COM references are released per pass and in the finally block.
 */
using System;
using Microsoft.Office.Interop.Excel;
using Excel = Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace LorraRex
{
    /// <summary>
    /// Roll-forward step for the R sheet, built with the same workbook, version and sheet-name
    /// arguments as RollForwardLandRich.
    /// </summary>
    class RollForwardR : RollForwardSheet
    {
        public RollForwardR(Microsoft.Office.Interop.Excel.Workbook ty, Microsoft.Office.Interop.Excel.Workbook ly, int ly_Version, string sheetName) : base(ty, ly, ly_Version, sheetName)
        {
        }

        public override void RollForwardSheetData()
        {
            // Declared before the try so the finally block can release whatever was obtained
            // before a failure, including references from the last loop pass.
            Microsoft.Office.Interop.Excel.Worksheet WS_LY_R = null;
            Microsoft.Office.Interop.Excel.Worksheet WS_LY_R1 = null;

            Microsoft.Office.Interop.Excel.Range rPropNameLY = null;
            Microsoft.Office.Interop.Excel.Range rIncludePropertyLY = null;
            Microsoft.Office.Interop.Excel.Range rSaleDateLY = null;
            Microsoft.Office.Interop.Excel.Range rCarryForwardLY = null;

            Microsoft.Office.Interop.Excel.Range rIncludePropertyTY = null;
            Microsoft.Office.Interop.Excel.Range rSaleDateTY = null;
            Microsoft.Office.Interop.Excel.Range rPriorLossesTY = null;
            Microsoft.Office.Interop.Excel.Range rElectedTY = null;

            Microsoft.Office.Interop.Excel.Range rTargetRange1 = null;
            Microsoft.Office.Interop.Excel.Range rTargetRange2 = null;
            Microsoft.Office.Interop.Excel.Range rTargetRange3 = null;
            Microsoft.Office.Interop.Excel.Range rTargetRange4 = null;
            Microsoft.Office.Interop.Excel.Range rTargetRange5 = null;

            Microsoft.Office.Interop.Excel.Range rSourceRange1 = null;
            Microsoft.Office.Interop.Excel.Range rSourceRange2 = null;
            Microsoft.Office.Interop.Excel.Range rSourceRange3 = null;
            Microsoft.Office.Interop.Excel.Range rSourceRange4 = null;
            Microsoft.Office.Interop.Excel.Range rSourceRange5 = null;

            Microsoft.Office.Interop.Excel.Worksheet WS_TY_R = null;
            Microsoft.Office.Interop.Excel.Worksheet WS_TY_R1 = null;

            Microsoft.Office.Interop.Excel.Range rPropNameTY = null;
            Microsoft.Office.Interop.Excel.Range rTotalDisallowedInterestLY = null;
            Microsoft.Office.Interop.Excel.Range rPriorDisallowedInterestTY = null;

            try
            {
                if (CheckSheetExists(WB_LY, "R"))
                {
                    WS_LY_R = WB_LY.Sheets["R"];
                    EWSBaseSheet wsLYR = new EWSBaseSheet(WS_LY_R);

                    // An LY R sheet without rCalcMethod is skipped entirely and AddSheet is never
                    // called.
                    if (wsLYR.CheckIfRangeExists("rCalcMethod"))
                    {

                        int sheetResult = 0;
                        // AddSheet's result gates the roll-forward: only 1 or 2 continue, and any
                        // other value skips all copying below.
                        sheetResult = AddinModule.CurrentInstance.wsWorkpapers.AddSheet("R");
                        if (sheetResult == 1 || sheetResult == 2)
                        {
                            WS_TY_R = WB_TY.Sheets["R"];

                            // The TY sheet is reached two ways: WS_TY_R for raw range copies, and
                            // the RSheet wrapper for protection and named-value writes.
                            RSheet wbR = new RSheet("R");
                            SheetProtect r = new SheetProtect(wbR);
                            r.CheckProtection();

                            string CalcMethodLY = wsLYR.GetRangeValue("rCalcMethod");
                            double CarryForwardLY = Convert.ToDouble(wsLYR.GetRangeValue("rCarryForward"));

                            // The calculation method is written and UpdateForCalcType is run on it
                            // before the carry-forward or any property value is written.
                            wbR.SetRangeValue(CalcMethodLY, "rCalcMethod");
                            wbR.UpdateForCalcType();
                            wbR.SetRangeValue(CarryForwardLY, "rPriorLossesPortfolio");

                            // These LY ranges and their TY counterparts are indexed by the same k,
                            // so both workbooks must place the properties in the same positions.
                            rIncludePropertyLY = WS_LY_R.Range["rIncludePropertyAll"];
                            rSaleDateLY = WS_LY_R.Range["rSaleDateAll"];
                            rCarryForwardLY = WS_LY_R.Range["rCarryForwardProperty"];
                            int i = (int)wbR.GetRowNumberForRange("rElected");

                            rIncludePropertyTY = WS_TY_R.Range["rIncludePropertyAll"];
                            rSaleDateTY = WS_TY_R.Range["rSaleDateAll"];
                            rPriorLossesTY = WS_TY_R.Range["rPriorLossesByProperty"];
                            rElectedTY = WS_TY_R.Range["rElectedAll"];

                            // Range[k] picks the k-th cell of the range, so the loop skips the
                            // first and last cells and handles cells 2 to Count-1. With 7 cells, k
                            // runs from 2 to 6 and covers properties 1 to 5 (k - 1).
                            for (int k = 2; k < rIncludePropertyLY.Count; k++)
                            {
                                // Called with property number k - 1 before that property's cells
                                // are copied.
                                AddinModule.CurrentInstance.wsWorkpapers.ShowMultiSheets("R1", k - 1, 0);

                                rSourceRange1 = rIncludePropertyLY[k];
                                // Each property uses its include cell and the cell one row below
                                // it, its sale date cell, and the cell two rows below the sale
                                // date; that last one is copied into the TY elected range.
                                rSourceRange2 = rSourceRange1.Offset[1, 0];
                                rSourceRange3 = rSaleDateLY[k];
                                rSourceRange4 = rSourceRange3.Offset[2, 0];
                                rSourceRange5 = rCarryForwardLY[k];
                                rTargetRange1 = rIncludePropertyTY[k];
                                rTargetRange2 = rTargetRange1.Offset[1, 0];
                                rTargetRange3 = rSaleDateTY[k];
                                rTargetRange4 = rElectedTY[k];
                                rTargetRange5 = rPriorLossesTY[k];

                                // Value2 moves stored values only, overwriting whatever the TY
                                // cells held, formulas included.
                                rTargetRange1.Value2 = rSourceRange1.Value2;
                                rTargetRange2.Value2 = rSourceRange2.Value2;
                                rTargetRange3.Value2 = rSourceRange3.Value2;
                                rTargetRange4.Value2 = rSourceRange4.Value2;
                                rTargetRange5.Value2 = rSourceRange5.Value2;

                                // Per-property sheets are named "R1." plus the property number,
                                // for example R1.3 for k = 4. A property without an LY sheet gets
                                // only the R cells above. The TY sheet of the same name must
                                // exist, or Sheets throws and the catch ends the roll-forward.
                                if (CheckSheetExists(WB_LY, "R1." + Convert.ToString(k - 1)))
                                {
                                    WS_LY_R1 = WB_LY.Sheets["R1." + Convert.ToString(k - 1)];
                                    rPropNameLY = WS_LY_R1.Range["rPropertyName"];

                                    WS_TY_R1 = WB_TY.Sheets["R1." + Convert.ToString(k - 1)];
                                    rPropNameTY = WS_TY_R1.Range["rPropertyName"];
                                    rPropNameTY.Value2 = rPropNameLY.Value2;

                                    rTotalDisallowedInterestLY = WS_LY_R1.Range["rTotalDisallowedInterest"];
                                    rPriorDisallowedInterestTY = WS_TY_R1.Range["rPriorDisallowedInterest"];
                                    // LY total disallowed interest becomes TY prior disallowed
                                    // interest for the same property.
                                    rPriorDisallowedInterestTY.Value2 = rTotalDisallowedInterestLY.Value2;

                                }

                                // Each pass reassigns these variables, so their references are
                                // released here before the next pass.
                                if (WS_LY_R1 != null) { Marshal.ReleaseComObject(WS_LY_R1); }
                                if (rPropNameLY != null) { Marshal.ReleaseComObject(rPropNameLY); }
                                if (rSourceRange1 != null) { Marshal.ReleaseComObject(rSourceRange1); }
                                if (rSourceRange3 != null) { Marshal.ReleaseComObject(rSourceRange3); }
                                if (rSourceRange2 != null) { Marshal.ReleaseComObject(rSourceRange2); }
                                if (rSourceRange4 != null) { Marshal.ReleaseComObject(rSourceRange4); }
                                if (rSourceRange5 != null) { Marshal.ReleaseComObject(rSourceRange5); }
                                if (rTotalDisallowedInterestLY != null) { Marshal.ReleaseComObject(rTotalDisallowedInterestLY); }
                                if (WS_TY_R1 != null) { Marshal.ReleaseComObject(WS_TY_R1); }
                                if (rPropNameTY != null) { Marshal.ReleaseComObject(rPropNameTY); }
                                if (rTargetRange1 != null) { Marshal.ReleaseComObject(rTargetRange1); }
                                if (rTargetRange3 != null) { Marshal.ReleaseComObject(rTargetRange3); }
                                if (rTargetRange2 != null) { Marshal.ReleaseComObject(rTargetRange2); }
                                if (rTargetRange4 != null) { Marshal.ReleaseComObject(rTargetRange4); }
                                if (rTargetRange5 != null) { Marshal.ReleaseComObject(rTargetRange5); }
                                if (rPriorDisallowedInterestTY != null) { Marshal.ReleaseComObject(rPriorDisallowedInterestTY); }

                            }

                            // Reprotect is called only on this success path, before the Workbench
                            // update, which writes to a different sheet.
                            r.Reprotect(false);

                            EWSBaseSheet wbWorkbench = new EWSBaseSheet("Workbench");
                            // _R1Qty receives Count - 2, the number of properties the loop
                            // handled: with 7 cells that is 5, matching R1.1 to R1.5.
                            wbWorkbench.SetRangeValue(rIncludePropertyLY.Count - 2, "_R1Qty");
                        }

                    }
                }

            }
            catch (Exception e)
            {
                // The message is prefixed with the sheet name and stored in ErrorMessage rather
                // than rethrown, so the method returns normally.
                ErrorMessage = "R: " + e.Message;
            }
            finally
            {
                // Each reference is released if set; those never assigned are still null and are
                // passed over.
                if (WS_LY_R != null) { Marshal.ReleaseComObject(WS_LY_R); }
                if (WS_LY_R1 != null) { Marshal.ReleaseComObject(WS_LY_R1); }
                if (rPropNameLY != null) { Marshal.ReleaseComObject(rPropNameLY); }
                if (rIncludePropertyLY != null) { Marshal.ReleaseComObject(rIncludePropertyLY); }
                if (rSourceRange1 != null) { Marshal.ReleaseComObject(rSourceRange1); }
                if (rSaleDateLY != null) { Marshal.ReleaseComObject(rSaleDateLY); }
                if (rSourceRange3 != null) { Marshal.ReleaseComObject(rSourceRange3); }
                if (rSourceRange2 != null) { Marshal.ReleaseComObject(rSourceRange2); }
                if (rSourceRange4 != null) { Marshal.ReleaseComObject(rSourceRange4); }
                if (rCarryForwardLY != null) { Marshal.ReleaseComObject(rCarryForwardLY); }
                if (rSourceRange5 != null) { Marshal.ReleaseComObject(rSourceRange5); }
                if (rTotalDisallowedInterestLY != null) { Marshal.ReleaseComObject(rTotalDisallowedInterestLY); }
                if (WS_TY_R != null) { Marshal.ReleaseComObject(WS_TY_R); }
                if (WS_TY_R1 != null) { Marshal.ReleaseComObject(WS_TY_R1); }
                if (rPropNameTY != null) { Marshal.ReleaseComObject(rPropNameTY); }
                if (rIncludePropertyTY != null) { Marshal.ReleaseComObject(rIncludePropertyTY); }
                if (rTargetRange1 != null) { Marshal.ReleaseComObject(rTargetRange1); }
                if (rSaleDateTY != null) { Marshal.ReleaseComObject(rSaleDateTY); }
                if (rTargetRange3 != null) { Marshal.ReleaseComObject(rTargetRange3); }
                if (rTargetRange2 != null) { Marshal.ReleaseComObject(rTargetRange2); }
                if (rTargetRange4 != null) { Marshal.ReleaseComObject(rTargetRange4); }
                if (rElectedTY != null) { Marshal.ReleaseComObject(rElectedTY); }
                if (rPriorLossesTY != null) { Marshal.ReleaseComObject(rPriorLossesTY); }
                if (rTargetRange5 != null) { Marshal.ReleaseComObject(rTargetRange5); }
                if (rPriorDisallowedInterestTY != null) { Marshal.ReleaseComObject(rPriorDisallowedInterestTY); }

            }

        }


    }
}
