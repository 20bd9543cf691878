/*
 * Handles a P2 worksheet: preparation adds a row for it to the P sheet, edits to the period-count
 * input unhide the matching block of period rows, and a clicked hyperlink whose first cell reads
 * "Goal seek" runs the GoalSeek workbook macro. The period count defaults to 30 when the input is
 * blank and is capped at 312. COM ranges fetched along the way are released in finally blocks.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Windows;

namespace LorraRex
{
    public class P2Sheet : EWSBaseSheet
    {

        public P2Sheet(Worksheet pWS)
            : base(pWS, false)
        { }

        public P2Sheet(string SheetName)
            : base(SheetName)
        { }


        public override void PrepareWorksheet_Multi(SheetData sheetData)
        {
            base.PrepareWorksheet_Multi(sheetData);
            PSheet pWork = new PSheet("P");
            pWork.AddNewRowForSheet(WS.Name);
        }       

        public void HandleHyperlinkClick(Range range)
        {
            base.HandleHyperlinkClick(range);
            Range HyperlinkRange = null, FirstCell = null;
            try
            {
                HyperlinkRange = range.Cells;
                // Only the top-left cell of the clicked range is checked for the link text.
                FirstCell = HyperlinkRange[1, 1];

                if (FirstCell.Value2.ToString() == "Goal seek")
                    GoalSeek();

            }
            finally
            {
                if (FirstCell != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(FirstCell);
                if (HyperlinkRange != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(HyperlinkRange);
            }
        }

        public void HandleSheetUpdate(Range range)
        {
            try
            {
                base.HandleSheetUpdate(range);
                if (CheckIntercept("rPeriodNoInput", range))
                {
                    // Turned off around the row change, then switched back on in the finally block
                    // whether or not the input was hit or an exception occurred.
                    Functions.Events_ScreenUpdating(false);
                    ShowRows();
                }
            }
            finally
            {
                Functions.Events_ScreenUpdating(true);
            }
        }

        public void ShowRows()
        {
            Range WholeRange = null, TotalRows = null;

            try
            {
                // Resets the rPeriodNo rows before the chosen block is unhidden, so lowering the
                // count does not leave earlier rows showing.
                HideShowRows("rPeriodNo", true, false);
                string Input = GetRangeValue("rPeriodNoInput");
                // Non-numeric input makes int.Parse throw, which the catch below reports and logs.
                // For example, "400" becomes 312 with a warning, and a blank input becomes 30.
                int Number = Input == "" ? 30 : int.Parse(Input);
                if (Number > 312)
                {
                    Number = 312;
                    MessageBox.Show("The maximum number of periods available in this worksheet is 312.  If you require more than this, contact support on 0800 000 000 or support@helpdesk.example.", "Row limit reached", MessageBoxButton.OK, MessageBoxImage.Hand);
                }

                // Looks up the rows holding period 1 and the last wanted period. If those are rows
                // 10 and 39, the address built below is "10:39".
                double StartRow = GetRowNumberForValue<int>("rPeriodNo", 1, 0);
                double EndRow = GetRowNumberForValue<int>("rPeriodNo", Number, 0);

                WholeRange = WS.Rows;
                // Whole-number doubles format without decimals, so the result is a valid row
                // address.
                TotalRows = WholeRange[string.Format("{0}:{1}", StartRow, EndRow)];
                TotalRows.Hidden = false;
            }
            catch (Exception ex)
            {
                ErrorMessage pErr = new ErrorMessage(string.Format("An error has occurred whilst trying to show the correct number of rows on this sheet. {0}", ErrorMessages.ContactSupport), ex.ToString());
                pErr.ShowDialog();
                new ErrorLog(ex, false);
            }
            finally
            {
                if (WholeRange != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(WholeRange);
                if (TotalRows != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(TotalRows);
            }
        }

        public void GoalSeek()
        {
            try
            {
                // Application.Run takes the macro name followed by 30 optional arguments, each
                // passed as Type.Missing here.
                ExcelApp.Run("GoalSeek", Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                    Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                    Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                    Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            }
            catch (Exception ex)
            {
                // When events are off, the failure is reported as disabled macros and is not
                // logged; otherwise the full exception is shown and logged.
                if (!Functions.AreEventsEnabled())
                {
                    ErrorMessage pMacrosDisabled = new ErrorMessage(string.Format("{0}{1}", ErrorMessages.MacrosDisabled, ErrorMessages.ContactSupport), "");
                    pMacrosDisabled.ShowDialog();
                }
                else
                {
                    ErrorMessage pErr = new ErrorMessage(string.Format("An error has occurred whilst trying to run the goal seek on this sheet. {0}", ErrorMessages.ContactSupport), ex.ToString());
                    pErr.ShowDialog();
                    new ErrorLog(ex, false);
                }
            }
        }
    }
}
