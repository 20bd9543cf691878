/*
 * Routes hyperlink clicks on one worksheet by the text of the clicked range's top-left cell. The
 * "R" and "£" glyphs expand or collapse a named section. "view" below row 9 maps the clicked cell
 * to a section heading, which is passed to ViewSDocsInSection. Both lookups test which named range
 * contains the clicked cell in a fixed order, so the first match wins. After the switch, a click
 * inside PageBreakTrigger also resets page breaks.
 */
using System;
using Microsoft.Office.Interop.Excel;
using System.Windows.Forms;
using static LorraRex.AddinModule;
using static LorraRex.Functions;
using static LorraRex.Globals;
using Serilog;

namespace LorraRex
{
    public class V1Sheet : EWSBaseSheet
    {
        #region Constructors

        public V1Sheet(Worksheet pWS)
            : base(pWS, false)
        {
        }

        public V1Sheet(string SheetName)
            : base(SheetName)
        {
        }
        #endregion

        #region EventHanders

        public override void HandleHyperlinkClick(Range range)
        {
            // There is no catch here: exceptions from the base handler, the cell read or the
            // switch go to the caller after the COM wrappers are released.
            Range rngCells = null, rngCell = null;
            try
            {
                base.HandleHyperlinkClick(range);
                rngCells = range.Cells;
                rngCell = rngCells[1, 1];
                switch (rngCell.Value2.ToString())
                {
                    case "R":
                    case "£":
                        // hide / show sections
                        this.HideShowSections(rngCell, rngCell.Value2.ToString());
                        break;

                    case "view":
                        string Section = "";
                        // Rows 1 to 9 are ignored even when they hold "view"; if no named range
                        // below matches, Section stays empty and ViewSDocsInSection is still
                        // called with "".
                        if (rngCell.Row > 9)
                        {
                            // Example: a "view" cell inside rViewIntHP fails the first five tests
                            // and yields "Interest - hire purchase".
                            if (CheckIntercept("rViewACC", rngCell)) Section = "ACC";
                            else if (CheckIntercept("rViewEnt", rngCell)) Section = "Entertainment";
                            else if (CheckIntercept("rViewFBT", rngCell)) Section = "FBT";
                            else if (CheckIntercept("rViewIns", rngCell)) Section = "Insurance";
                            else if (CheckIntercept("rViewIntBO", rngCell)) Section = "Interest - bank overdraft";
                            else if (CheckIntercept("rViewIntHP", rngCell)) Section = "Interest - hire purchase";
                            else if (CheckIntercept("rViewIntBL", rngCell)) Section = "Interest - bank loan";
                            else if (CheckIntercept("rViewIntO", rngCell)) Section = "Interest - other";
                            else if (CheckIntercept("rViewUOMI", rngCell)) Section = "Use of Money Interest";
                            else if (CheckIntercept("rViewLea", rngCell)) Section = "Lease payments";
                            else if (CheckIntercept("rViewLeg", rngCell)) Section = "Legal";
                            else if (CheckIntercept("rViewRat", rngCell)) Section = "Rates";
                            else if (CheckIntercept("rViewRen", rngCell)) Section = "Rent";
                            else if (CheckIntercept("rViewRep", rngCell)) Section = "Repairs & maintenance (items over $1000)";
                            else if (CheckIntercept("rViewVeh", rngCell)) Section = "Vehicle expenses";
                            else if (CheckIntercept("rViewNon", rngCell)) Section = "Non-deductible expenses";
                            else if (CheckIntercept("rViewOther", rngCell)) Section = "Other expenses";
                            // Now have got the heading
                            this.ViewSDocsInSection(Section);
                        }
                        break;
                }

                // This check runs for every click, whatever the caption, so one cell can both
                // trigger a case above and reset page breaks.
                if (CheckIntercept("PageBreakTrigger", rngCell))
                {
                    this.SetPageBreaks();
                }
            }
            finally
            {
                if (rngCell != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rngCell);
                if (rngCells != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rngCells);
            }
        }

        /// <summary>
        /// Finds the first checkbox range containing rg and toggles its paired section range with
        /// the flags val == "R" and val == "£", so for either glyph exactly one is true; for
        /// example, clicking "£" in rV1ChkRat calls ToggleExpandRange("rV1Rat", false, true).
        /// </summary>
        public void HideShowSections(Range rg, string val)
        {
            try
            {
                // The ACC section is found through the range rT2ChkACC; a cell outside every
                // listed range does nothing.
                if (CheckIntercept("rT2ChkACC", rg)) ToggleExpandRange("rV1ACC", val == "R", val == "£");
                else if (CheckIntercept("rV1ChkEnt", rg)) ToggleExpandRange("rV1Ent", val == "R", val == "£");
                else if (CheckIntercept("rV1ChkFBT", rg)) ToggleExpandRange("rV1FBT", val == "R", val == "£");
                else if (CheckIntercept("rV1ChkIns", rg)) ToggleExpandRange("rV1Ins", val == "R", val == "£");
                else if (CheckIntercept("rV1ChkInt", rg)) ToggleExpandRange("rV1Int", val == "R", val == "£");
                else if (CheckIntercept("rV1ChkLea", rg)) ToggleExpandRange("rV1Lea", val == "R", val == "£");
                else if (CheckIntercept("rV1ChkLeg", rg)) ToggleExpandRange("rV1Leg", val == "R", val == "£");
                else if (CheckIntercept("rV1ChkRat", rg)) ToggleExpandRange("rV1Rat", val == "R", val == "£");
                else if (CheckIntercept("rV1ChkRen", rg)) ToggleExpandRange("rV1Ren", val == "R", val == "£");
                else if (CheckIntercept("rV1ChkRep", rg)) ToggleExpandRange("rV1Rep", val == "R", val == "£");
                else if (CheckIntercept("rV1ChkVeh", rg)) ToggleExpandRange("rV1Veh", val == "R", val == "£");
                else if (CheckIntercept("rV1ChkAna", rg)) ToggleExpandRange("rV1Ana", val == "R", val == "£");
                else if (CheckIntercept("rV1ChkNon", rg)) ToggleExpandRange("rV1Non", val == "R", val == "£");
                else if (CheckIntercept("rV1ChkOther", rg)) ToggleExpandRange("rV1Other", val == "R", val == "£");
            }
            catch (Exception ex)
            {
                // Errors are shown to the user and logged here, not passed back to
                // HandleHyperlinkClick.
                ErrorMessage frm = new ErrorMessage(
                    "An error has occurred while trying to hide / show a section on this sheet. " + ErrorMessages.ContactSupport,
                    ex.Message);
                frm.ShowDialog();
                new ErrorLog(ex);
            }
        }
        #endregion
    }
}
