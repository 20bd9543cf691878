/*
 * Carries last year's custom sheets and links into this year's workbook. RollForward reads the
 * "Hidden" index sheet of WB_LY. It collects the rows typed Custom, then those typed Z, then those
 * typed Link. For each row whose tab name also names a sheet in WB_LY, it passes the row's stored
 * SheetData to RollForwardCustomSheet or RollForwardLink. These rebuild the item as an
 * ImportedWorksheet or a Link in the same section, and can also run RollForwardSD for a sheet. COM
 * references taken from WB_LY are released in finally blocks.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace LorraRex
{
    internal class RollForwardCustom
    {
        public Microsoft.Office.Interop.Excel.Workbook WB_TY { get; set; }
        public Microsoft.Office.Interop.Excel.Workbook WB_LY { get; set; }
        public string ErrorMessage { get; set; }

        public RollForwardCustom(Microsoft.Office.Interop.Excel.Workbook ty, Microsoft.Office.Interop.Excel.Workbook ly)
        {
            this.WB_TY = ty;
            this.WB_LY = ly;
        }

        public void RollForward(bool rollSD)
        {
            Microsoft.Office.Interop.Excel.Worksheet oWS_LY = null;
            try
            {
                // The indexer throws if WB_LY has no "Hidden" sheet; the exception goes up to the
                // caller, and the finally has nothing to release.
                oWS_LY = this.WB_LY.Sheets["Hidden"];
                var hiddenSheet = new HiddenSheet(oWS_LY, false);
                var tabNameCol = hiddenSheet.GetColumnOfRange("tabNameCol");

                // Custom and Z rows share one list, Custom first, so sheets are added in that
                // order before any link.
                List<double> rowNumbers = hiddenSheet.GetRowNumbersForValueInRange("Custom", "sheetTypeCol",0);
                rowNumbers.AddRange(hiddenSheet.GetRowNumbersForValueInRange("Z", "sheetTypeCol",0));
                List<double> linkNumbers = hiddenSheet.GetRowNumbersForValueInRange("Link", "sheetTypeCol",0);

                for (int i = 0; i < rowNumbers.Count; i++)
                {
                    string tabName = hiddenSheet.GetRangeValue_R1C1(rowNumbers[i], tabNameCol);
                    SheetData sheetData = hiddenSheet.RetrieveSheetData(tabName);
                    // Rows whose sheet data cannot be retrieved are skipped without a message.
                    if (sheetData != null)
                    {
                        // Only tabs that still exist in WB_LY are carried forward; each check
                        // takes and releases its own COM references.
                        if (CheckSheetExistsLY(tabName)) RollForwardCustomSheet(sheetData, rollSD);
                    }
                }
                // Links come after all sheets; a link's tab name is its link id, not a sheet.
                for (int i = 0; i < linkNumbers.Count; i++)
                {
                    string tabName = hiddenSheet.GetRangeValue_R1C1(linkNumbers[i], tabNameCol);
                    SheetData sheetData = hiddenSheet.RetrieveSheetData(tabName);
                    if (sheetData != null)
                    {
                        RollForwardLink(sheetData);
                    }
                }
            }
            finally
            {
                if (oWS_LY != null)
                {
                    // Only the Hidden sheet reference is released here, even when the loops throw.
                    Marshal.ReleaseComObject(oWS_LY);
                }
            }

        }

        public void RollForwardCustomSheet(SheetData sheetData, bool rollSD)
        {
            var importedSheet = new ImportedWorksheet();
            importedSheet.TabName = sheetData.TabName;
            importedSheet.SheetType = sheetData.SheetType;
            importedSheet.WorkpaperTitle = sheetData.SheetTitle;
            importedSheet.OldSheetName = sheetData.TabName;
            // WB_LY is the source, and AddNow places the copy in the section the row recorded.
            importedSheet.SourceWB = this.WB_LY;
            importedSheet.AddNow(sheetData.Section);
            if (rollSD)
            {
                // A new RollForwardSD is made for each sheet and works only on that sheet's tab
                // name.
                var rollForwardSD = new RollForwardSD(WB_TY, WB_LY);
                rollForwardSD.RollForward(sheetData.TabName);
            }
        }

        public void RollForwardLink(SheetData sheetData)
        {
            var link = new Link();
            link.LinkID = sheetData.TabName;
            link.LinkName = sheetData.SheetTitle;
            link.LinkPath = sheetData.Hyperlink;
            // RollForward set to true makes Link.AddNow keep the stored path instead of rewriting
            // it.
            link.RollForward = true;
            link.AddNow(sheetData.Section);
        }
        /// <summary>
        /// Returns true when the Sheets indexer finds tabName; any exception from the lookup, a
        /// missing name included, gives false.
        /// </summary>
        public bool CheckSheetExistsLY(string tabName)
        {
            Microsoft.Office.Interop.Excel.Worksheet ws = null;
            Microsoft.Office.Interop.Excel.Sheets wss = null;
            try
            {
                wss = this.WB_LY.Sheets;
                ws = wss[tabName];
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                // Both the sheet and the Sheets collection are released, in reverse order of
                // taking them.
                if (ws != null) Marshal.ReleaseComObject(ws);
                if (wss != null) Marshal.ReleaseComObject(wss);
            }
        }
    }
}
