/*
 * Handles hyperlink clicks on one worksheet: a top-left cell reading "Goal seek" runs the workbook
 * macro NilTaxableIncome through Excel's Application.Run. If the macro fails, the message depends
 * on whether events are enabled in Excel.
 */
using System;
using Microsoft.Office.Interop.Excel;
using static LorraRex.AddinModule;
using static LorraRex.Functions;
using static LorraRex.Globals;

namespace LorraRex
{
    public class V3Sheet : EWSBaseSheet
    {
        #region Constructors

        public V3Sheet(Worksheet pWS)
            : base(pWS, false)
        {
        }

        public V3Sheet(string SheetName)
            : base(SheetName)
        {
        }

        #endregion
        #region EventHanders

        public override void HandleHyperlinkClick(Range range)
        {
            base.HandleHyperlinkClick(range);
            // The base handler runs before the try, and this method has no catch, so its
            // exceptions and those from reading the cell go to the caller; GoalSeek handles its
            // own.
            Range rngCells = null, rngCell = null;
            try
            {
                rngCells = range.Cells;
                rngCell = rngCells[1, 1];
                // Only the exact caption "Goal seek" acts; other text is ignored, and an empty
                // cell gives a null Value2, so ToString throws.
                switch (rngCell.Value2.ToString())
                {
                    case "Goal seek":
                        // run goalseek
                        this.GoalSeek();
                        break;
                }
            }
            finally
            {
                if (rngCell != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rngCell);
                if (rngCells != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rngCells);
            }
        }

        /// <summary>
        /// Application.Run takes the macro name followed by optional arguments; every argument slot
        /// gets Type.Missing, so the macro is called with no arguments.
        /// </summary>
        public void GoalSeek()
        {
            try
            {
                ExcelApp.Run(
                    "NilTaxableIncome",
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing);
            }
            catch (Exception ex)
            {
                // When AreEventsEnabled returns false, the failure is reported as disabled macros
                // and not logged; otherwise the exception message is shown and logged.
                if (!AreEventsEnabled())
                {
                    ErrorMessage frm = new ErrorMessage(ErrorMessages.MacrosDisabled + ErrorMessages.ContactSupport, "");
                    frm.ShowDialog();
                }
                else
                {
                    ErrorMessage frm = new ErrorMessage("An error has occurred while trying to run the goal seek on this sheet. " + ErrorMessages.ContactSupport, ex.Message);
                    frm.ShowDialog();
                    new ErrorLog(ex, false);
                }
            }
        }

        #endregion
    }
}
