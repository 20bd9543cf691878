/*
 * Copies the Custom Validation Points sheet from last year's workbook into this year's. Each of
 * the two data tables is first grown in the target to at least the source's row count. The table
 * values, heading and description are then copied across as Value2 arrays. The target sheet is
 * unprotected for the duration and reprotected on success or failure, and failures are recorded in
 * ErrorMessage rather than thrown. The COM objects held in the method's outer variables are
 * released in finally.
 */
using System;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;

namespace LorraRex
{
    class RollForwardValidationPoints : RollForwardSheet
    {
        public RollForwardValidationPoints(Microsoft.Office.Interop.Excel.Workbook ty, Microsoft.Office.Interop.Excel.Workbook ly, int ly_Version, string sheetName) : base(ty, ly, ly_Version, sheetName)
        {

        }

        public override void RollForwardSheetData()
        {
            Worksheet LyValPoints = null;
            Worksheet TyValPoints = null;
            Range lyValData = null;
            Range tyValData = null;
            Range lyAssData = null;
            Range tyAssData = null;
            Range lyHeading = null;
            Range lyDescription = null;
            SheetProtect tySheetProtect = null;

            try
            {
                // When last year's workbook has no such sheet, nothing is copied and no error is
                // set.
                if (CheckSheetExists(WB_LY, "Custom Validation Points"))
                {
                    LyValPoints = WB_LY.Sheets["Custom Validation Points"];
                    TyValPoints = WB_TY.Sheets["Custom Validation Points"];

                    EWSBaseSheet LyValPts = new EWSBaseSheet(LyValPoints);
                    EWSBaseSheet TyValPts  = new EWSBaseSheet(TyValPoints);

                    tySheetProtect = new SheetProtect(TyValPts);
                    tySheetProtect.CheckProtection();

                    double LyValRows = LyValPts.GetRowCountForRange("CVValidationTableData");
                    double TyValRows = TyValPts.GetRowCountForRange("CVValidationTableData");
                    // One row is inserted per missing row; for example, 3 target rows and 5 source
                    // rows give two inserts, and when the target already has as many or more rows,
                    // the loop does not run. lastRow is read again on each pass so each insert
                    // uses the current end of the range.
                    for(double i = TyValRows; i< LyValRows; i++)
                    {
                        double lastRow = TyValPts.GetLastRowInRange("CVValidationTableData");
                        TyValPts.CopyAndInsertRow<double>(lastRow);
                    }
                    lyValData = LyValPoints.Range["CVValidationTableData"];
                    // Resizing the target to the source's row count gives both ranges the same
                    // number of rows for the Value2 array assignment.
                    tyValData = TyValPoints.Range["CVValidationTableData"].Resize[LyValRows, Type.Missing];
                    tyValData.Value2 = lyValData.Value2;

                    double LyAssRows = LyValPts.GetRowCountForRange("CVAssignmentTableData");
                    double TyAssRows = TyValPts.GetRowCountForRange("CVAssignmentTableData");
                    for (double i = TyAssRows; i < LyAssRows; i++)
                    {
                        double lastRow = TyValPts.GetLastRowInRange("CVAssignmentTableData");
                        TyValPts.CopyAndInsertRow<double>(lastRow);
                    }
                    lyAssData = LyValPoints.Range["CVAssignmentTableData"];
                    tyAssData = TyValPoints.Range["CVAssignmentTableData"].Resize[LyAssRows, Type.Missing];
                    tyAssData.Value2 = lyAssData.Value2;

                    lyHeading = LyValPoints.Range["rCVHeading"];
                    Range tyHeading = TyValPoints.Range["rCVHeading"];
                    tyHeading.Value2 = lyHeading.Value2;

                    lyDescription = LyValPoints.Range["rCVDescription"];
                    Range tyDescription = TyValPoints.Range["rCVDescription"];
                    tyDescription.Value2 = lyDescription.Value2;

                    // Reprotect here covers the success path; the catch block does the same on
                    // failure, where the null check allows for an error thrown before the
                    // protector was created.
                    tySheetProtect.Reprotect();
                }

            }
            catch (Exception ex)
            {
                this.ErrorMessage = "Custom Validation Points: " + ex.Message;
                tySheetProtect?.Reprotect();
            }
            finally
            {
                if (LyValPoints != null)
                    Marshal.ReleaseComObject(LyValPoints);

                if (TyValPoints != null)
                    Marshal.ReleaseComObject(TyValPoints);

                if (lyValData != null)
                    Marshal.ReleaseComObject(lyValData);

                if (tyValData != null)
                    Marshal.ReleaseComObject(tyValData);

                if(lyAssData!= null)
                    Marshal.ReleaseComObject(lyAssData);

                if (tyAssData != null)
                    Marshal.ReleaseComObject(tyAssData);
            }
        }
    }
}
