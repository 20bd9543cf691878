/*
 * Handles hyperlink clicks on one worksheet by reading the text of the clicked range's top-left
 * cell and toggling a named column or row block for two known captions.
 */
using System;
using Microsoft.Office.Interop.Excel;
using static LorraRex.AddinModule;
using static LorraRex.Functions;
using static LorraRex.Globals;

namespace LorraRex
{
    public class Q3Sheet : EWSBaseSheet
    {
        #region Constructors

        public Q3Sheet(Worksheet pWS)
            : base(pWS, false)
        {
        }

        public Q3Sheet(string SheetName)
            : base(SheetName)
        {
        }
        #endregion

        #region EventHanders

        public override void HandleHyperlinkClick(Range range)
        {
            base.HandleHyperlinkClick(range);
            // Both COM wrappers are released in the finally, inner cell first, whether or not the
            // switch succeeds.
            Range rngCells = null, rngCell = null;
            try
            {
                rngCells = range.Cells;
                rngCell = rngCells[1, 1];


                // Captions must match exactly, including case; other text does nothing, and an
                // empty cell gives a null Value2, so ToString throws into the catch.
                switch (rngCell.Value2.ToString())
                {
                    case "Show pre 1990":
                        Events_ScreenUpdating(false);
                        HideShowCols("rQ3bPre1990", false, true);
                        break;

                    case "hide / show reconciliation":
                        Events_ScreenUpdating(false);
                        HideShowRows("rQ3aReconcileNonStandard", false, true);
                        break;
                }
            }
            catch (Exception ex)
            {
                ErrorMessage frm = new ErrorMessage(
                    "An error has occurred while trying to hide / unhide columns for pre 1990. " + ErrorMessages.ContactSupport,
                    ex.Message);
                frm.ShowDialog();
                new ErrorLog(ex);
            }
            finally
            {
                // Screen updating is switched back on after every click, including clicks where no
                // case turned it off.
                Events_ScreenUpdating(true);
                if (rngCell != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rngCell);
                if (rngCells != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rngCells);
            }
        }
        #endregion
    }
}
