/*
 * Adds a link to the workbook's index. AddNow first normalizes the path of a new link and writes a
 * "Link" row to the hidden sheet through AddToHiddenSheet. Only when that reports 1 does it insert
 * and format a row at the end of the section on the Workbench sheet and update b1Sheet. Codes 2
 * and 3 show a duplicate-ID or reserved-ID message, and AddNow then returns 0. Screen updating is
 * off for the whole call; errors are shown, logged and rethrown.
 */
using System.Windows;
using System;

namespace LorraRex
{
    public class Link
    {
        public string LinkPath { get; set; }
        public string LinkType { get; set; }
        public string LinkName { get; set; }
        public string LinkID { get; set; }
        public bool RollForward { get; set; }
        private EWSWorkpapers ewsWorkpapers { get; set; }
        public Link()
        {
            // Taken from the add-in's current instance, which supplies the hidden sheet and
            // b1Sheet.
            ewsWorkpapers = (EWSWorkpapers)AddinModule.CurrentInstance.wsWorkpapers;
        }
        public int AddNow(string Section)
        {
            Microsoft.Office.Interop.Excel.Application oApp = (Microsoft.Office.Interop.Excel.Application)AddinModule.CurrentInstance.ExcelApp;
            Functions.Events_ScreenUpdating(false);
            try
            {
                // Rolled-forward links keep their stored path unchanged; only new links are
                // normalized.
                if (this.RollForward == false)
                {
                    if (LinkType == "Web")
                    {
                        if (LinkPath.IndexOf("http") == -1)
                        {
                            LinkPath = "http://" + LinkPath;
                        }
                    }
                    else
                    {
                        // Every type other than "Web" is passed through HyperlinkHelper.
                        LinkPath = HyperlinkHelper.GetPath_TypeDependingOnSetup(LinkPath);
                    } 
                }

                // From the messages below, 1 means added, 2 means the ID is taken and 3 means it
                // is reserved; any other value returns 0.
                int result = AddToHiddenSheet(Section);

                if (result == 2) MessageBox.Show("Name " + LinkID + "  already exists.  Please enter a different link id.");
                if (result == 3) MessageBox.Show("Name " + LinkID + " is reserved.  Please enter a different link id.");
                if (result == 1)
                {
                    var workBenchSheet = new WorkBenchSheet("Workbench");
                    int lastRow = workBenchSheet.GetLastRowInSection(Section);
                    // The new Workbench row is inserted at the current last row of the section, so
                    // the link lands at the end of it.
                    workBenchSheet.InsertRow(lastRow);
                    workBenchSheet.AddAndFormatWorkBenchItem(lastRow, this);
                    ewsWorkpapers.b1Sheet.UpdateB1Custom(LinkID);
                    return 1;
                }
                return 0;
            }
            catch (Exception myError)
            {
                var err = new ErrorMessage("An error has occurred while trying to add a link.  "
                    + ErrorMessages.ContactSupport, myError.Message);
                err.ShowDialog();
                new ErrorLog(myError, false);
                // Rethrows after the dialog and the log, so callers still see the failure.
                throw;
            }
            finally
            {
                // Runs even after an error, so Excel is never left with screen updating off.
                Functions.Events_ScreenUpdating(true);
            }
        }
        public int AddToHiddenSheet(string Section)
        {
            HiddenSheet hiddenSheet = this.ewsWorkpapers.hiddenSheet;
            // The next index within Section gives the link the position after the last existing
            // entry there.
            double nextIndex = hiddenSheet.GetNextIndexInSection(Section);
            var sheetData = new SheetData();
            sheetData.SheetType = "Link";
            sheetData.TabName = LinkID;
            sheetData.SheetTitle = LinkName;
            // These values are the same for every link row, since a link has no file of its own.
            sheetData.OnOff = 1;
            sheetData.Index = nextIndex;
            sheetData.Section = Section;
            sheetData.MultiSheet = 0;
            sheetData.FileName = "n/a";
            sheetData.Hyperlink = LinkPath;
            return hiddenSheet.AddSheetRow(sheetData, true);
        }
    }
}
