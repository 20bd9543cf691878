/*
 * Links this worksheet to workbook macros and to the summary sheet named "O".
 * PrepareWorksheet_Multi runs the base preparation, then adds this sheet's tab name as a row on
 * that summary sheet. Hyperlink clicks and cell changes are passed to workbook macros.
 */
using System;
using System.Windows.Forms;
using EWSBaseLibrary;

namespace LorraRex
{
    public class O1Sheet: EWSBaseSheet
    {
        public O1Sheet(Microsoft.Office.Interop.Excel.Worksheet pWS) : base(pWS, false) { }
        public O1Sheet(string SheetName) : base(SheetName) { }

        // Override.
        public override void PrepareWorksheet_Multi(SheetData sheetData)
        {
            base.PrepareWorksheet_Multi(sheetData);

            OSheet oSheet = new OSheet("O");
            // AddNewRowForSheet reuses a row that already holds this name, so preparing the same
            // sheet twice rewrites that row rather than adding a second one.
            oSheet.AddNewRowForSheet(this.WS.Name);
        }

        // Catch clicks on hyperlinks in the sheet.
        public void HandleHyperlinkClick(Microsoft.Office.Interop.Excel.Range range)
        {
            base.HandleHyperlinkClick(range);

            Microsoft.Office.Interop.Excel.Range hRG = null;
            Microsoft.Office.Interop.Excel.Range fRG = null;

            try
            {
                hRG = range.Cells;
                // Only the top-left cell of the clicked range is compared, so a multi-cell range
                // is judged by its first cell's text.
                fRG = hRG[1, 1];
                String val = fRG.Value2.ToString();

                if (val == "Goal seek")
                    this.GoalSeek();
            }
            finally
            {
                // The Cells collection and the cell taken from it are separate COM references;
                // both are released here even if reading the value throws.
                if (fRG != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(fRG);
                if (hRG != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(hRG);
            }            
        }

        // Goal seek.
        public void GoalSeek()
        {
            try
            {
                ExcelApp.Run("GoalSeekO1");
            }
            catch (Exception ex)
            {
                // With events off, the failure is reported as disabled macros and is not logged;
                // any other failure shows ex.Message and goes to the error log.
                if (!Functions.AreEventsEnabled())
                {
                    ErrorMessage eMsg = new ErrorMessage(ErrorMessages.MacrosDisabled + ErrorMessages.ContactSupport, "");
                    eMsg.ShowDialog();
                }
                else
                {
                    ErrorMessage eMsg = new ErrorMessage("An error has occurred while trying to run the goal seek on this sheet. " + ErrorMessages.ContactSupport, ex.Message);
                    eMsg.ShowDialog();
                    new ErrorLog(ex, false);
                }
            }
        }

        // Handle sheet update.
        public void HandleSheetUpdate(Microsoft.Office.Interop.Excel.Range range)
        {
            base.HandleSheetUpdate(range);

            try
            {
                ExcelApp.Run("O1Change", range);
            }
            catch
            {
                // Macro failures are ignored here unless events are disabled, and nothing is
                // logged either way.
                if (!Functions.AreEventsEnabled())
                {
                    ErrorMessage eMsg = new ErrorMessage(ErrorMessages.MacrosDisabled + ErrorMessages.ContactSupport, "");
                    eMsg.ShowDialog();
                }
            }
        }
    }
}
