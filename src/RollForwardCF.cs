/*
 * Carries the CF sheet's comment table from last year's workbook into this year's. When last
 * year's workbook has a CF sheet and AddSheet reports it added, the method skips LOCKED or TRACK
 * CHANGES sheets and grows this year's CommentCol block to fit. It then copies columns B to H over
 * one shared row span as a single block. Exceptions become a "CF: " message in ErrorMessage, and
 * the finally block releases each COM object obtained.
 */
using System;
using Microsoft.Office.Interop.Excel;

namespace LorraRex
{
    internal class RollForwardCF : RollForwardSheet
    {
        public override void RollForwardSheetData()
        {
            Worksheet wsLY = null, wsTY = null;
            Range TY_col = null, LY_Range = null, TY_Range = null;
            int result;

            try
            {
                if (CheckSheetExists(WB_LY, "CF"))
                {
                    result = AddinModule.CurrentInstance.wsWorkpapers.AddSheet("CF");
                    if (result == 1 || result == 2)
                    {  // sheet added

                        wsLY = WB_LY.Sheets["CF"];
                        wsTY = WB_TY.Sheets["CF"];

                        EWSBaseSheet LY_EWS = new EWSBaseSheet(wsLY);
                        EWSBaseSheet TY_EWS = new EWSBaseSheet(wsTY);
                        string ReviewStatus = TY_EWS.reviewStatus.Status;

                        if (ReviewStatus != "LOCKED" && ReviewStatus != "TRACK CHANGES")
                            {
                                double totalRowsDataLY = LY_EWS.GetLastUsedRowInRange("CommentCol");
                                // Nothing is copied unless last year's CommentCol reports a used
                                // row above zero.
                                if (totalRowsDataLY > 0)
                                {
                                    double totalRowsResTY = TY_EWS.GetLastRowInRange("CommentCol") - 1;
                                    TY_col = wsTY.Range["CommentCol"];
                                    // The loop is inclusive at both ends: with totalRowsDataLY 20
                                    // and totalRowsResTY 15 it calls the add-row helper six times,
                                    // for i from 15 to 20.
                                    if (totalRowsDataLY > totalRowsResTY)
                                        for (double i = totalRowsResTY; i <= totalRowsDataLY; i++)
                                        {   // add extra rows as required
                                            TY_EWS.CheckForExpandableRange_AddRow(TY_col);
                                        }

                                    // The address starts at this year's CommentCol row and ends at
                                    // last year's last used row, e.g. B10:H20, and is applied to
                                    // both sheets so rows line up by absolute position.
                                    string TY_RangeLine = string.Format("B{0}:H{1}", TY_col.Row, totalRowsDataLY);

                                    LY_Range = wsLY.Range[TY_RangeLine];
                                    TY_Range = wsTY.Range[TY_RangeLine];

                                    // Assigning Value2 copies values only, so formulas or formats
                                    // on last year's sheet are not carried across.
                                    TY_Range.Value2 = LY_Range.Value2;
                                }
                            }
                    }
                }
            }
            catch (Exception exception)
            {
                ErrorMessage = "CF: " + exception.Message;
            }
            finally
            {
                if (wsLY != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(wsLY);
                if (wsTY != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(wsTY);
                if (TY_col != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(TY_col);
                if (LY_Range != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(LY_Range);
                if (TY_Range != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(TY_Range);
            }
        }
        public RollForwardCF(Workbook ty, Workbook ly, int ly_Version, string sheetName)
            : base(ty, ly, ly_Version, sheetName)
        {
        }
    }
}
