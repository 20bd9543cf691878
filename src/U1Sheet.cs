/*
 * Drives an Excel worksheet's reactions to cell edits and hyperlink clicks. When an edited cell
 * falls in a watched question range, the matching named row block is toggled through the base
 * sheet's ToggleExpandRange. Hyperlink text chooses between hiding blank rows and showing every
 * row of a block, and a click on the page-break trigger recomputes page breaks. Hyperlink-driven
 * row changes run with screen updating off, and a finally block turns it back on.
 */
using Microsoft.Office.Interop.Excel;
using System;

namespace LorraRex
{
    public class U1Sheet : EWSBaseSheet
    {
        public U1Sheet(Worksheet pWS) :
            base(pWS, false)
        {
        }

        public U1Sheet(string SheetName) :
            base(SheetName)
        { 
        }

        #region KO HANDLERS
        
        public void HandleSheetUpdate(Range range)
        { 
            try
            {
                // Only the first matching question is handled. A "Yes" answer passes true as the
                // second argument, while "No" or an empty cell passes true as the third. Any other
                // value passes false for both.
                if (CheckIntercept("qSalWages", range))
                {
                    ToggleExpandRange("rSalWages", range.Value2 == "Yes", range.Value2 == "No" || range.Value2 == null);
                }
                else
                    if (CheckIntercept("qSchedularB", range))
                    {
                        ToggleExpandRange("rSchedularB", range.Value2 == "Yes", range.Value2 == "No" || range.Value2 == null);
                    }
                    else
                        if (CheckIntercept("qContractor", range))
                        {
                            ToggleExpandRange("rContractor", range.Value2 == "Yes", range.Value2 == "No" || range.Value2 == null);
                        }
                        else
                            if (CheckIntercept("qProfessional", range))
                            {
                                ToggleExpandRange("rProfessional", range.Value2 == "Yes", range.Value2 == "No" || range.Value2 == null);
                            }
                            else
                                if (CheckIntercept("qOther", range))
                                {
                                    ToggleExpandRange("rOther", range.Value2 == "Yes", range.Value2 == "No" || range.Value2 == null);
                                }
                                else
                                    if (CheckIntercept("qPlanning", range))
                                    {
                                        ToggleExpandRange("rPlanning", range.Value2 == "Yes", range.Value2 == "No" || range.Value2 == null);
                                    }
               
                        // Runs for every edit, matched or not, but only if the toggling above did
                        // not throw.
                        base.HandleSheetUpdate(range);
            }
            catch (Exception ex)
            {
                // The exception is recorded through ErrorLog and swallowed, so a failing edit
                // never raises an error back into Excel.
                ErrorLog el = new ErrorLog(ex, false);
            }
        }

        /// <summary>
        /// Function to handle Hyperlinks that will be associated to a Worksheet or Document.
        /// </summary>
        /// <param name="range"></param>
        public void HandleHyperlinkClick(Range range)
        {
            // Runs before and outside the try, so an exception here skips the cleanup and the
            // screen-updating restore below.
            base.HandleHyperlinkClick(range);

            Range cells = null;
            Range cell = null;

            try
            {
                cells = range.Cells;
                // Only the top-left cell of the clicked range is read, and its text selects the
                // action.
                cell = cells[1, 1];

                switch (cell.Value2.ToString())
                {
                    case "hide unused rows":
                        Functions.Events_ScreenUpdating(false);
                        // The clicked cell itself is passed, so its position decides which block
                        // is hidden.
                        HideUnusedRows(cell);
                        break;
                    case "show all":
                        Functions.Events_ScreenUpdating(false);
                        ShowAll(cell);
                        break;
                }

                // Checked separately from the switch, so any click inside the trigger range resets
                // page breaks whatever the link text.
                if (CheckIntercept("PageBreakTrigger", cell))
                {
                    SetPageBreaks();
                }
            }
            finally
            {
                /*Cleanup the Excel Reference*/
                if (cell != null)
                {
                    // Releases the COM wrappers so Excel's references are freed promptly. The
                    // single cell is released before the Cells collection it was taken from.
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cell);
                }

                if (cells != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cells);
                }

                // Always re-enables updating, even on a throw or when no action had switched it
                // off.
                Functions.Events_ScreenUpdating(true);
            }
        }
        #endregion

        #region SHOW / HIDE LOGICS
        public void HideShowTable(Range rg)
        {
            if (CheckIntercept("qSalWages", rg))
            {
                // Passes false for both flags whatever the cell holds, so this gives the same call
                // as an unrecognised answer in HandleSheetUpdate.
                ToggleExpandRange("rSalWages", false, false);
            }
            else if (CheckIntercept("qSchedularB", rg))
            {
                ToggleExpandRange("rSchedularB", false, false);
            }
            else if (CheckIntercept("qContractor", rg))
            {
                ToggleExpandRange("rContractor", false, false);
            }
            else if (CheckIntercept("qProfessional", rg))
            {
                ToggleExpandRange("rProfessional", false, false);
            }
            else if (CheckIntercept("qOther", rg))
            {
                ToggleExpandRange("rOther", false, false);
            }
            else if (CheckIntercept("qPlanning", rg))
            {
                ToggleExpandRange("rPlanning", false, false);
            }
        }

        public void HideUnusedRows(Range rg)
        {
            if (CheckIntercept("qSchedular", rg))
            {
                // The block is chosen by which question range contains rg, and rows are hidden
                // only when blank.
                HideUnusedRowsIfBlank("rSchedular");
            }
            else if (CheckIntercept("qPayNotInc", rg))
            {
                HideUnusedRowsIfBlank("rPayNotInc");
            }
        }

        public void ShowAll(Range rg)
        {
            if (CheckIntercept("qSchedular", rg))
            {
                // Passes the same flags as a "Yes" answer to expand the whole block.
                ToggleExpandRange("rSchedular", true, false);
            }
            else if (CheckIntercept("qPayNotInc", rg))
            {
                ToggleExpandRange("rPayNotInc", true, false);
            }
        }

        #endregion
    }
}
