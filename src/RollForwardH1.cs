/*
 * Copies last year's H1 closing figure into this year's H1 opening cell when last year's workbook
 * has an H1 sheet. The copy runs only when AddSheet returns 1 or 2 and this year's review status
 * is neither LOCKED nor TRACK CHANGES. Any exception is caught and its message stored in
 * ErrorMessage with an "H1: " prefix rather than rethrown. Every COM object obtained is released
 * in the finally block.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;

namespace LorraRex
{    class RollForwardH1 : RollForwardSheet    {
        public RollForwardH1(Microsoft.Office.Interop.Excel.Workbook ty, Microsoft.Office.Interop.Excel.Workbook ly, int ly_Version, string sheetName)            : base(ty, ly, ly_Version, sheetName)
        {}

        
        public override void RollForwardSheetData()
        {            Microsoft.Office.Interop.Excel.Worksheet lyH1 = null;            Microsoft.Office.Interop.Excel.Worksheet tyH1 = null;
            Microsoft.Office.Interop.Excel.Range rTYDiff = null;            Microsoft.Office.Interop.Excel.Range rLastYDiff = null;

            try
            {
                if (CheckSheetExists(WB_LY, "H1"))                {
                    int rc = AddinModule.CurrentInstance.wsWorkpapers.AddSheet("H1", "");
                    if (rc == 1 || rc == 2)
                    {
                        lyH1 = WB_LY.Sheets["H1"];                        tyH1 = WB_TY.Sheets["H1"];
                        EWSBaseSheet lyBs = new EWSBaseSheet(lyH1);                        EWSBaseSheet tyBs = new EWSBaseSheet(tyH1);

                        string strStatus = tyBs.reviewStatus.Status;
                        // A locked or tracked sheet is left untouched. Named ranges rH1Closing and
                        // rH1Opening are preferred, and the fixed cells G22 and G10 are used when
                        // a sheet lacks the name.
                        if (strStatus != "LOCKED" && strStatus != "TRACK CHANGES")
                        {                            rLastYDiff = lyBs.CheckIfRangeExists("rH1Closing") ? lyH1.get_Range("rH1Closing") : lyH1.get_Range("G22");
                            rTYDiff = tyBs.CheckIfRangeExists("rH1Opening") ? tyH1.get_Range("rH1Opening") : tyH1.get_Range("G10");
                            // Assigning Value writes the source's values only, so a formula in
                            // last year's closing cell arrives as its result.
                            rTYDiff.Value = rLastYDiff.Value;
                        }
                    }
                }
            }
            catch (Exception ex)
            { ErrorMessage = "H1: " + ex.Message; }
            finally
            {
                if (lyH1 != null)
                { Marshal.ReleaseComObject(lyH1); }

                if (tyH1 != null)
                { Marshal.ReleaseComObject(tyH1); }

                if (rTYDiff != null)
                { Marshal.ReleaseComObject(rTYDiff); }

                if (rLastYDiff != null)
                { Marshal.ReleaseComObject(rLastYDiff); }
            }
        }    }}
