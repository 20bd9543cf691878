/*
 * Handles hyperlink clicks on the T2 worksheet by reading the text of the clicked cell and
 * branching on it. "+/- rows" toggles a section's extra rows. "R" or "£" toggles a whole section
 * and then its extra rows. "view" finds which view range the cell falls in and passes that
 * section's display name to ViewSDocsInSection. Sections are found by testing the clicked cell
 * with CheckIntercept against range names, so these names must match the names defined on the
 * sheet.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Dynamic;
using System.Runtime.InteropServices;

namespace LorraRex
{
    // EWS custom class definitions for the T2 tab
    public class T2Sheet : EWSBaseSheet
    {
        #region Constructors

        /// <summary>
        /// A sheet can be built from a live Worksheet object or from a sheet name; the rest of the
        /// setup is done by EWSBaseSheet.
        /// </summary>
        public T2Sheet(Worksheet pWS) : base(pWS, false) { }
        public T2Sheet(string SheetName) : base(SheetName) { }

        #endregion

        /// <summary>
        /// The base handler runs first. Only the top-left cell of the clicked range decides what
        /// happens, so a link spanning several cells acts like its first cell.
        /// </summary>
        public void HandleHyperlinkClick(Range range)
        {
            // Declared outside the try so the finally block can release whichever COM ranges were
            // actually obtained, even if a later step throws.
            Range InitialRange = null;
            Range LinkedRange = null;
            try
            {
                base.HandleHyperlinkClick(range);
                InitialRange = range.Cells;
                LinkedRange = InitialRange[1, 1];

                string LinkRef = LinkedRange.Value2.ToString();
                // The matches are exact and case-sensitive. Any other text skips all three
                // branches and only reaches the page-break check below.
                if(LinkRef == "+/- rows") { HideShowRows(LinkedRange); }
                else if (LinkRef == "R" || LinkRef == "£") { HideShowSections(LinkedRange, LinkRef); }
                else if (LinkRef == "view")
                {
                    string sectionName = "";
                    // "view" links on rows 1 to 9 are ignored. Below row 9, the first matching
                    // range wins, so rViewLPI is tested before rViewLPIE and rViewOFC before
                    // rViewOFCE. If no range matches, the empty name is still passed on.
                    if (LinkedRange.Row > 9)
                    {
                        // Find out which section the link is in
                        if (CheckIntercept("rViewNZIR", LinkedRange)) { sectionName = "NZ interest received"; }
                        else if (CheckIntercept("rViewNZDR", LinkedRange)) { sectionName = "NZ dividends received"; }
                        else if (CheckIntercept("rViewLPI", LinkedRange)) { sectionName = "Listed PIE income"; }
                        else if (CheckIntercept("rViewLPIE", LinkedRange)) { sectionName = "Listed PIE income - excluded"; }
                        else if (CheckIntercept("rViewUPI", LinkedRange)) { sectionName = "Unlisted PIE income"; }
                        else if (CheckIntercept("rViewOFC", LinkedRange)) { sectionName = "Overseas FDR/CV"; }
                        else if (CheckIntercept("rViewOCO", LinkedRange)) { sectionName = "Overseas CV only"; }
                        else if (CheckIntercept("rViewOFCE", LinkedRange)) { sectionName = "Overseas FDR/CV exempt"; }

                        ViewSDocsInSection(sectionName);
                    }
                }
                // This runs after every branch, including text that matched nothing, and also
                // after an error that HideShowRows or HideShowSections caught. So a trigger cell
                // always resets the page breaks.
                if (CheckIntercept("PageBreakTrigger", LinkedRange)) { SetPageBreaks(); }
            }
            finally
            {
                // The ranges are released in reverse order of acquisition. The range passed in
                // belongs to the caller and is not released here.
                if (LinkedRange != null) { Marshal.ReleaseComObject(LinkedRange); }
                if (InitialRange != null) { Marshal.ReleaseComObject(InitialRange); }
            }
        }

        #region Show / Hide Sections Methods

        /// <summary>
        /// At most one section's Extra range is toggled, with both flags false. A cell outside
        /// every hide/show range does nothing.
        /// </summary>
        public void HideShowRows(Range rg)
        {
            try
            {
                // Check whether this is a hide / show rows link
                if (CheckIntercept("rHideShowNZIR", rg)) { ToggleExpandRange("rT2NZIExtra", false, false); }
                else if (CheckIntercept("rHideShowNZDR", rg)) { ToggleExpandRange("rT2NZDExtra", false, false); }
                else if (CheckIntercept("rHideShowLPI", rg)) { ToggleExpandRange("rT2LPIExtra", false, false); }
                else if (CheckIntercept("rHideShowLPIE", rg)) { ToggleExpandRange("rT2LPIEExtra", false, false); }
                else if (CheckIntercept("rHideShowUPI", rg)) { ToggleExpandRange("rT2UPIExtra", false, false); }
                else if (CheckIntercept("rHideShowOFC", rg)) { ToggleExpandRange("rT2OFCExtra", false, false); }
                else if (CheckIntercept("rHideShowOCO", rg)) { ToggleExpandRange("rT2OCOExtra", false, false); }
                else if (CheckIntercept("rHideShowOFCE", rg)) { ToggleExpandRange("rT2OFCEExtra", false, false); }
            }
            catch (Exception err) {
                // The modal dialog blocks until it is closed. The error is then logged and
                // swallowed rather than rethrown.
                ErrorMessage frm = new ErrorMessage("An error has occurred while trying to hide / show rows on this sheet. " + ErrorMessages.ContactSupport, err.Message);
                frm.ShowDialog(); new ErrorLog(err, false);
            }
        }

        /// <summary>
        /// The caller passes only "R" or "£". These set the first or the second flag of
        /// ToggleExpandRange, and the main range is toggled before its Extra range.
        /// </summary>
        public void HideShowSections(Range rg, string val)
        {
            try
            {
                // Check whether this is a hide / show section link
                if (CheckIntercept("rT2ChkNZI", rg))
                {
                    // For example, clicking "£" in rT2ChkNZI calls ToggleExpandRange("rT2NZI",
                    // false, true) and then ToggleExpandRange("rT2NZIExtra", false, true).
                    ToggleExpandRange("rT2NZI", val == "R", val == "£");
                    ToggleExpandRange("rT2NZIExtra", false, true);
                }
                else if (CheckIntercept("rT2ChkNZD", rg))
                {
                    ToggleExpandRange("rT2NZD", val == "R", val == "£");
                    ToggleExpandRange("rT2NZDExtra", false, true);
                }
                else if (CheckIntercept("rT2ChkLPI", rg))
                {
                    ToggleExpandRange("rT2LPI", val == "R", val == "£");
                    ToggleExpandRange("rT2LPIExtra", false, true);
                }
                else if (CheckIntercept("rT2ChkLPIE", rg))
                {
                    ToggleExpandRange("rT2LPIE", val == "R", val == "£");
                    ToggleExpandRange("rT2LPIEExtra", false, true);
                }
                else if (CheckIntercept("rT2ChkUPI", rg))
                {
                    ToggleExpandRange("rT2UPI", val == "R", val == "£");
                    ToggleExpandRange("rT2UPIExtra", false, true);
                }
                else if (CheckIntercept("rT2ChkOFC", rg))
                {
                    ToggleExpandRange("rT2OFC", val == "R", val == "£");
                    ToggleExpandRange("rT2OFCExtra", false, true);
                }
                else if (CheckIntercept("rT2ChkOCO", rg))
                {
                    ToggleExpandRange("rT2OCO", val == "R", val == "£");
                    ToggleExpandRange("rT2OCOExtra", false, true);
                }
                else if (CheckIntercept("rT2ChkOFCE", rg))
                {
                    ToggleExpandRange("rT2OFCE", val == "R", val == "£");
                    ToggleExpandRange("rT2OFCEExtra", false, true);
                }
            }
            catch (Exception err) {
                // Errors are handled the same way as in HideShowRows: the user sees the message,
                // and the exception is logged without being rethrown.
                ErrorMessage frm = new ErrorMessage("An error has occurred while trying to hide / show a section on this sheet. " + ErrorMessages.ContactSupport, err.Message);
                frm.ShowDialog(); new ErrorLog(err, false);
            }
        }

        #endregion
    }
}
