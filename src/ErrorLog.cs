/*
 * Records an error, from an exception or a plain message, as a new row on the "ErrorLog" worksheet
 * of the add-in's current workbook. Each constructor captures the time, message and details, then
 * immediately calls LogError, so creating an instance is the act of logging.
 */
using System;
using Excel = Microsoft.Office.Interop.Excel;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace LorraRex
{
    public class ErrorLog
    {
        public ErrorLog(Exception ex, bool stackOnly = false)
        {
            ErTime = DateTime.Now;
            Message = ex.Message;
            Details = ex.StackTrace;
            ExcelApp = AddinModule.CurrentInstance.ExcelApp;
           
            wsWorkpapers = AddinModule.CurrentInstance.wsWorkpapers;

            LogError(stackOnly);
        }
        public ErrorLog(string ex, bool stackOnly = false)
        {
            ExcelApp = AddinModule.CurrentInstance.ExcelApp;
            // Excel events are switched off while this message is written and switched back on
            // afterwards, so the cell writes raise no workbook events; the exception constructor
            // does not do this.
            ExcelApp.EnableEvents = false;

            ErTime = DateTime.Now;
            Message = ex;
            Details = "";
           
            wsWorkpapers = AddinModule.CurrentInstance.wsWorkpapers;
            LogError(stackOnly);
            ExcelApp.EnableEvents = true;
        }

        public DateTime ErTime { get; set; }
        public string Message { get; set; }
        public string Details { get; set; }
        public Excel._Application ExcelApp { get; set; }
        private BaseWorkbook wsWorkpapers { get; set; }

        private void LogError(bool stackOnly)
        {
            Excel.Sheets Sheets = null;
            Excel.Worksheet Sheet = null;
            Excel.Range lastCell = null;
            Excel.Range TSDate = null;
            Excel.Range TSReason = null;
            Excel.Range TSDetails = null;
            Excel.Range Cells = null;
            try
            {

                Sheets = wsWorkpapers.WB.Worksheets;
                Sheet = Sheets["ErrorLog"];
               Cells = Sheet.Cells;
                // Jumps up from the last grid row to the last filled cell in column A; if A5 is
                // the last entry, row becomes 6, and an empty column lands on A1, giving row 2.
                lastCell = Cells[1048576, 1].End[Excel.XlDirection.xlUp];
                int row = lastCell.Row + 1;

                TSDate = Cells[row, 1];
                TSReason = Cells[row, 2];
                TSDetails = Cells[row, 3];

                TSDate.Value2 = ErTime;
                // With stackOnly set, column B stays blank and only the time and details are
                // written.
                if (!stackOnly) TSReason.Value2 = Message;
                TSDetails.Value2 = Details;
                return;
            }
            catch
            {
                // Any failure, such as a missing ErrorLog sheet, is swallowed so logging never
                // throws back to the caller.
                return;
            }
            finally
            {
                // Each COM wrapper that was obtained is released here, whether the write succeeded
                // or not.
                if (Sheet != null)
                {
                    Marshal.ReleaseComObject(Sheet);
                }
                if (TSDate != null)
                {
                    Marshal.ReleaseComObject(TSDate);
                }
                if (TSReason != null)
                {
                    Marshal.ReleaseComObject(TSReason);
                }
                if (TSDetails != null)
                {
                    Marshal.ReleaseComObject(TSDetails);
                }
                if (lastCell != null)
                {
                    Marshal.ReleaseComObject(lastCell);
                }
                if (Cells != null)
                {
                    Marshal.ReleaseComObject(Cells);
                }
            }
        }
    }
}
