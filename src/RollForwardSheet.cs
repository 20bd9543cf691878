/*
 * Carries one sheet from last year's workbook into this year's, by default by running the
 * RollForwardSheets macro inside this year's workbook. Subclasses override RollForwardSheetData
 * and reuse the helpers here to copy named-range values and test for sheets. Failures are stored
 * in ErrorMessage instead of being thrown, so callers must read it after each call.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Runtime.InteropServices;

namespace LorraRex
{
    internal class RollForwardSheet
    {

        public Workbook WB_TY { get; set; }
        public Workbook WB_LY { get; set; }
        public string RollForwardMacro { get; set; }
        public string SheetName { get; set; }
        public int LY_version { get; set; }
        public string ErrorMessage { get; set; }

        public RollForwardSheet(Workbook ty, Workbook ly, int ly_Version, string sheetName)
        {
            WB_TY = ty;
            WB_LY = ly;

            // Qualifying the macro with the quoted workbook name, for example
            // 'Client.xlsm'!RollForwardSheets, runs that workbook's copy of the macro.
            RollForwardMacro = String.Format("'{0}'!RollForwardSheets", WB_TY.Name);
            LY_version = ly_Version;
            SheetName = sheetName;
        }

        public virtual void RollForwardSheetData()
        {
            try
            {
                AddinModule.CurrentInstance.ExcelApp.Run(RollForwardMacro, SheetName, WB_LY, WB_TY, LY_version);
            }
            catch (Exception ex)
            {
                this.ErrorMessage = SheetName + ":  " + ex.Message;
            }
        }


        /// <summary>
        /// Copies a named range's value as text from the last-year sheet to the this-year sheet.
        /// Any error is only logged, so the caller carries on.
        /// </summary>
        public void CopyValuesBetweenWorkbooks(Worksheet wsLY, Worksheet wsTY, string namedRange)
        {
            try
            {

                var source = new EWSBaseSheet(wsLY, false);
                var target = new EWSBaseSheet(wsTY, false);

                string copyValue = source.GetRangeValue(namedRange);
                target.SetRangeValue(copyValue, namedRange);

            }
            catch (Exception ex)
            {
                new ErrorLog(ex, false);
            }
        }

        /// <summary>
        /// Indexing Sheets with an unknown name throws, and that exception, like any other, gives
        /// false.
        /// </summary>
        public bool CheckSheetExists(Workbook wb, string sheet)
        {
            Worksheet ws = null;

            try
            {
                ws = wb.Sheets[sheet];
                return true;

            }
            catch
            {
                return false;
            }
            finally
            {
                if (ws != null)
                    Marshal.ReleaseComObject(ws);
            }
        }

        /// <summary>
        /// Only xlSheetVisible counts, so hidden and very hidden sheets return false, as missing
        /// ones do.
        /// </summary>
        public bool CheckSheetIsVisible(Workbook wb, string sheet)
        {
            Worksheet ws = null;

            try
            {
                ws = wb.Sheets[sheet];
                return (ws.Visible == XlSheetVisibility.xlSheetVisible);

            }
            catch
            {
                return false;
            }
            finally
            {
                if (ws != null)
                    Marshal.ReleaseComObject(ws);
            }
        }


    }
}
