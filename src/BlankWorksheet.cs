// BlankWorksheet: an empty custom workpaper listed on the Workbench.
// AddNow follows ImportedWorksheet.AddNow with a new empty sheet in place of the imported one.
using System;
using Microsoft.Office.Interop.Excel;

namespace LorraRex
{
    public class BlankWorksheet
    {
        public string TabName { get; set; }
        public string WorkpaperTitle { get; set; }

        private EWSWorkpapers ewsWorkpapers { get; set; }

        public BlankWorksheet()
        {
            ewsWorkpapers = (EWSWorkpapers)AddinModule.CurrentInstance.wsWorkpapers;
        }

        /// <summary>
        /// Returns 1 when the sheet was created and listed on the Workbench. Returns 0 when
        /// AddSheetRow rejects the tab name or gives any other code. Errors are shown, logged and
        /// rethrown.
        /// </summary>
        public int AddNow(string Section)
        {
            try
            {
                // This position is stored as the row's Index and is also used later to choose
                // which sheet the new tab goes before.
                double position = ewsWorkpapers.hiddenSheet.GetNextIndexInSection(Section);

                SheetData sd = new SheetData();
                sd.SheetType = "Custom";
                sd.TabName = TabName;
                sd.SheetTitle = WorkpaperTitle;
                // The row starts Off and is switched On only after the Excel sheet has been
                // created and named.
                sd.OnOff = WorkbookSheet.OnOffEnum.Off;
                sd.Index = position;
                sd.Section = Section;
                sd.MultiSheet = WorkbookSheet.MultiSheetEnum.Single;
                sd.FileName = "n/a";

                int result = ewsWorkpapers.hiddenSheet.AddSheetRow(sd, true);
                // AddSheetRow codes: 2 means the tab name is already used and 3 means it is
                // reserved; neither case creates a sheet.
                if (result == 2)
                {
                    System.Windows.MessageBox.Show("Sheet " + TabName + " already exists.  Please enter a different tabname.");
                    return 0;
                }
                else if (result == 3)
                {
                    System.Windows.MessageBox.Show("Tabname " + TabName + " is reserved.  Please enter a different tabname.");
                    return 0;
                }
                else if (result == 1)
                {
                    string sheetBefore = ewsWorkpapers.hiddenSheet.GetInsertBeforeSheet(TabName, position);
                    // An empty result means no listed sheet follows this position, so the new tab
                    // is placed before "Supporting Docs".
                    if (sheetBefore == String.Empty)
                    {
                        sheetBefore = "Supporting Docs";
                    }
                    Sheets sheets = ewsWorkpapers.WB.Sheets;
                    Worksheet ws = sheets.Add(Before: sheets[sheetBefore]);
                    ws.Name = TabName;
                    ws.Range["A1"].Value2 = WorkpaperTitle;

                    ewsWorkpapers.hiddenSheet.SetSheetData<int>(TabName, "OnOff", WorkbookSheet.OnOffEnum.On, false);

                    WorkBenchSheet workBenchSheet = new WorkBenchSheet("Workbench");
                    // A row is inserted at the section's last row, and the new item is written
                    // into it.
                    int row = workBenchSheet.GetLastRowInSection(Section);
                    workBenchSheet.InsertRow(row);
                    workBenchSheet.AddAndFormatWorkBenchItem<BlankWorksheet>(row, this);
                    ewsWorkpapers.b1Sheet.UpdateB1Custom(TabName);

                    new EWSBaseSheet(TabName).PrepareSheetStatus();
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                ErrorMessage formError = new ErrorMessage("An error has occurred while trying to add a blank worksheet. " + ErrorMessages.ContactSupport, ex.Message);
                formError.ShowDialog();

                new ErrorLog(ex, false);
                // Rethrowing after the dialog and log keeps the original stack trace and still
                // reports the failure to the caller.
                throw;
            }
        }
    }
}
