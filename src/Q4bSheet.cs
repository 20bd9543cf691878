/*
 * Wraps the Q4b worksheet and adds two behaviours to the base sheet's event handling. A click on a
 * "+ prior year" cell inserts a copy of the historical_col column relative to end_ty, with screen
 * updating off and sheet protection lifted. After the base handler adds a row to an expandable
 * range, workbooks with a version above 2025 also get a row inserted on Q4b at the row of that
 * range's "Link" named range.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Windows;

namespace LorraRex
{
    /// <summary>
    /// This class represents the sheet that holds the data for the queries Q
    /// </summary>
    public class Q4bSheet : EWSBaseSheet
    {
        public Q4bSheet(Worksheet pWS) : base(pWS, false)
        {
        }

        public Q4bSheet(string SheetName) : base(SheetName)
        {
        }

        #region Events
        /// <summary>
        /// Handles a user clicking a cell on a sheet
        /// </summary>
        /// <param name="range"></param>
        public void HandleHyperlinkClick(Range range)
        {
            base.HandleHyperlinkClick(range);

            // Both COM references start as null so the finally block releases only what was
            // actually acquired.
            Range cells = null;
            Range cellClicked = null;
            try
            {
                cells = range.Cells;
                cellClicked = cells[1, 1];

                // Only the top-left cell of the clicked range is checked, and the match is exact
                // and case-sensitive.
                if (cellClicked.Value2.ToString() == "+ prior year")
                {
                    CopyHistoricalColumn();
                }
            }
            finally
            {
                Functions.ReleaseCOMObject(cellClicked);
                Functions.ReleaseCOMObject(cells);
            }
        }
        #endregion

        #region + year event

        /// <summary>
        /// Copies and inserts a historical column automatically next to the named range "end_ty"
        /// </summary>
        public void CopyHistoricalColumn()
        {
            Range currentDataRange = null;
            try
            {
                // Screen updating is restored in the finally block, whether or not the copy
                // succeeds.
                Functions.Events_ScreenUpdating(false);
                SheetProtect sheetProt = new SheetProtect(this);
                // If the insert throws, Reprotect is skipped and the error dialog is shown
                // instead.
                sheetProt.CheckProtection();

                CopyAndInsertColumn_NamedRange("historical_col", "end_ty");
                
                sheetProt.Reprotect(false);
            }
            catch (Exception ex)
            {
                ErrorMessage message = new ErrorMessage("An error has occurred while trying to add a change column. " + ErrorMessages.ContactSupport, ex.ToString());
                message.ShowDialog();
            }
            finally
            {
                Functions.Events_ScreenUpdating(true);
                Functions.ReleaseCOMObject(currentDataRange);
            }
        }

        public override void CheckForExpandableRange_AddRow(Range range)
        {
            base.CheckForExpandableRange_AddRow(range);
            Range cell = null;
            Range firstCellOfRange = null;
            try
            {
                //Before 2025, expandable ranges were placed on the Q4 tab
                decimal version = Functions.CellValueToDecimal(this.GetRangeValue("version"));
                // The version is compared as a decimal, so 2025 itself does not take this path,
                // while 2025.1 or 2026 does.
                if (version > 2025)
                {
                    string rangeName = this.GetSelectedExpandableRangeName(range);
                    
                    // An empty name skips the Q4b insert entirely.
                    if (rangeName != "")
                    {
                        EWSBaseSheet wsQ4b = new EWSBaseSheet("Q4b");
                        SheetProtect sheetProt = new SheetProtect(wsQ4b);
                        sheetProt.CheckProtection();

                        //Link ranges are easier to find
                        cell = wsQ4b.WS.Range[rangeName + "Link"];

                        // For a selected range named "x", the new row goes in at the row of the
                        // cell named "xLink".
                        wsQ4b.CopyAndInsertRow(cell.Row);

                        sheetProt.Reprotect(false);
                    }
                }
            }
            finally
            {
                Functions.ReleaseCOMObject(cell);
                Functions.ReleaseCOMObject(firstCellOfRange);
            }
        }

        #endregion + year event
    }
}
