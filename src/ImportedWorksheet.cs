/*
 * Copies one worksheet from another open workbook into the add-in's workpaper workbook and
 * registers it with the add-in. AddNow first adds a row for the sheet to the hidden sheet index,
 * marked Off. Only when that call returns 1 does it copy the sheet in through ImportSheet, switch
 * the row On, add a Workbench row, update the B1 sheet and reset the new sheet's status while its
 * protection is lifted. Callers must set SourceWB, OldSheetName and TabName before calling AddNow.
 */
using System;
using System.Linq;

using Microsoft.Office.Interop.Excel;
namespace LorraRex
{
    public class ImportedWorksheet
    {
        /// <summary>
        /// Name of the sheet inside SourceWB; ImportSheet renames the source sheet only for the
        /// copy and then restores this name.
        /// </summary>
        public string OldSheetName { get; set; }
        public string WorkpaperTitle { get; set; }
        public string TabName { get; set; }
        public string SheetType { get; set; }
        public Microsoft.Office.Interop.Excel.Workbook SourceWB { get; set; }

        #region Properties

        /// <summary>
        /// Taken from AddinModule.CurrentInstance in the constructor, so that instance must already
        /// exist when an ImportedWorksheet is created.
        /// </summary>
        private EWSWorkpapers ewsWorkpapers { get; set; }

        #endregion

        public ImportedWorksheet()
        {
            ewsWorkpapers = (EWSWorkpapers)AddinModule.CurrentInstance.wsWorkpapers;
        }

        /// <summary>
        /// Returns 1 on success and 0 when the hidden sheet rejects the row or returns any code
        /// other than 1, 2 or 3. Exceptions are shown in a dialog, logged and rethrown.
        /// </summary>
        public int AddNow(string Section)
        {
            Microsoft.Office.Interop.Excel.Application appExcel = (Microsoft.Office.Interop.Excel.Application)AddinModule.CurrentInstance.ExcelApp;

            try
            {
                // Get the correct position for the flat wp
                double position = ewsWorkpapers.hiddenSheet.GetNextIndexInSection(Section);

                SheetData sd = new SheetData();
                // A null SheetType is stored as "Custom".
                sd.SheetType = SheetType ?? "Custom";
                sd.TabName = TabName;
                sd.SheetTitle = WorkpaperTitle;
                // The row starts Off and is switched On only after the copy succeeds.
                sd.OnOff = WorkbookSheet.OnOffEnum.Off;
                sd.Index = position;
                sd.Section = Section;
                sd.MultiSheet = WorkbookSheet.MultiSheetEnum.Single;
                sd.FileName = "n/a";

                int result = ewsWorkpapers.hiddenSheet.AddSheetRow(sd, true);
                // Code 2 means the tab name is taken and code 3 means it is reserved; each shows a
                // message and returns 0 without copying anything.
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
                    string sheetBefore = String.Empty;
                    sheetBefore = ewsWorkpapers.hiddenSheet.GetInsertBeforeSheet(TabName, position);
                    // An empty result makes the sheet go before "Supporting Docs". That sheet must
                    // exist in the workbook, or the indexer in ImportSheet throws.
                    if (sheetBefore == String.Empty)
                    {
                        sheetBefore = "Supporting Docs";
                    }
                    ImportSheet(sheetBefore);

                    ewsWorkpapers.hiddenSheet.SetSheetData<int>(TabName, "OnOff", WorkbookSheet.OnOffEnum.On, false);

                    WorkBenchSheet workBenchSheet = new WorkBenchSheet("Workbench");
                    // The new Workbench row is inserted at the last row of the section, then
                    // filled from this object.
                    int row = workBenchSheet.GetLastRowInSection(Section);
                    workBenchSheet.InsertRow(row);
                    workBenchSheet.AddAndFormatWorkBenchItem<ImportedWorksheet>(row, this);
                    ewsWorkpapers.b1Sheet.UpdateB1Custom(TabName);

                    // Update the status of the sheet
                    EWSBaseSheet newSheet = new EWSBaseSheet(TabName);
                    // Protection is checked before the status and formulas are changed, and
                    // reapplied afterwards.
                    SheetProtect p = new SheetProtect(newSheet);
                    p.CheckProtection();
                    newSheet.PrepareSheetStatus();
                    newSheet.ResetFormulas(false);
                    p.Reprotect(false);

                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                ErrorMessage formError = new ErrorMessage("An error has occurred while trying to add an imported worksheet. " + ErrorMessages.ContactSupport, ex.Message);
                formError.ShowDialog();

                ErrorLog err = new ErrorLog(ex, false);
                // A bare throw keeps the original stack trace after the dialog and the log entry.
                throw;
            }
        }

        private void ImportSheet(string SheetBefore)
        {
            Microsoft.Office.Interop.Excel.Application appExcel = (Microsoft.Office.Interop.Excel.Application)AddinModule.CurrentInstance.ExcelApp;

            Sheets destinationSheets = ewsWorkpapers.WB.Worksheets;
            Sheets sourceSheets = null;
            Worksheet XLSheet = null;
            Worksheet copiedSheet = null;
            Name nm = null;
            Names names = null;

            try
            {
                string sourceWBName = SourceWB.Name;
                sourceSheets = SourceWB.Sheets;
                XLSheet = sourceSheets[OldSheetName];
                XLSheet.Visible = XlSheetVisibility.xlSheetVisible;
                XLSheet.Name = TabName;

                XLSheet.Copy(Before: destinationSheets[SheetBefore]);

                copiedSheet = destinationSheets[TabName];
                XLSheet.Name = OldSheetName;

                names = copiedSheet.Names;
                foreach (object name in names)
                {
                    nm = (Name)name;

                    // Delete any names remaining from source worksheets
                    if (((string)nm.RefersToLocal).IndexOf(sourceWBName) > -1)
                    {
                        DeleteName(nm);
                    }

                    if (nm != null)
                    {
                        // Each Name is released inside the loop and nm is cleared, so the finally
                        // block releases only one left over by an exception.
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(nm);
                        nm = null;
                    }
                }
            }
            finally
            {
                if (XLSheet != null && XLSheet.Name != OldSheetName)
                {
                    XLSheet.Name = OldSheetName;
                }
                if (names != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(names);
                }
                if (nm != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(nm);
                }
                if (destinationSheets != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(destinationSheets);
                }
                if (sourceSheets != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(sourceSheets);
                }
                if (XLSheet != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(XLSheet);
                }
                if (copiedSheet != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(copiedSheet);
                }
            }
        }

        /// <summary>
        /// Any exception from Delete is swallowed, so one name that can't be deleted doesn't stop
        /// the loop over the rest.
        /// </summary>
        private void DeleteName(Name nm)
        {
            try
            {
                nm.Delete();
            }
            catch
            {

            }
        }
    }
}
