/*
 * Routes hyperlink clicks on this sheet by the text of the clicked cell. "+/- rows" collapses one
 * section's extra rows, "R" or "£" toggles a whole section, and "view" below row 9 opens documents
 * for the section whose view range holds the cell. Sections are named ranges, tested in turn with
 * CheckIntercept; the first one containing the cell is acted on. After any click inside
 * PageBreakTrigger, print page breaks are recomputed.
 */
using System;
using System.Windows.Forms;
using EWSBaseLibrary;

namespace LorraRex
{
    public class T1Sheet: EWSBaseSheet
    {
        public T1Sheet(Microsoft.Office.Interop.Excel.Worksheet pWS) : base(pWS, false) { }
        public T1Sheet(string SheetName) : base(SheetName) { }

        // Catch clicks on hyperlinks in the sheet.
        public void HandleHyperlinkClick(Microsoft.Office.Interop.Excel.Range range)
        {
            Microsoft.Office.Interop.Excel.Range hRG = null;
            Microsoft.Office.Interop.Excel.Range fRG = null;

            try
            {
                // The base call sits inside try, so the references below are released even if it
                // throws.
                base.HandleHyperlinkClick(range); // Catch ModRG references.

                hRG = range.Cells;
                fRG = hRG[1, 1];
                // Only the first cell's text picks the action. Any other text falls through to
                // default and leaves only the page-break check.
                String val = fRG.Value2.ToString();

                switch (val)
                {
                    case "+/- rows":
                        HideShowRows(fRG);
                        break;
                    case "R":
                    case "£":
                        HideShowSections(fRG, val);
                        break;
                    case "view":
                        String vsdIdentifier = "";

                        // Links in rows 1 to 9 do nothing.
                        if (fRG.Row > 9)
                        {
                            if (CheckIntercept("rViewIR", fRG))
                                vsdIdentifier = "Interest receivable";
                            else if (CheckIntercept("rViewFR", fRG))
                                vsdIdentifier = "FBT reimbursement";
                            else if (CheckIntercept("rViewO1", fRG))
                                vsdIdentifier = "T1 - Other 1";
                            else if (CheckIntercept("rViewO2", fRG))
                                vsdIdentifier = "T1 - Other 2";
                            else if (CheckIntercept("rViewO3", fRG))
                                vsdIdentifier = "T1 - Other 3";

                            // If no view range holds the cell, the identifier stays empty and is
                            // still passed on.
                            ViewSDocsInSection(vsdIdentifier);
                        }
                        break;
                    default:
                        break;
                }

                // This check runs after every click, whatever the cell's text.
                if (CheckIntercept("PageBreakTrigger", fRG))
                    SetPageBreaks(); // Refresh print page breaks.
            }
            finally
            {
                if (fRG != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(fRG);
                if (hRG != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(hRG);
            }
        }

        // Hide or show rows in the expandable sections of the worksheet.
        public void HideShowRows(Microsoft.Office.Interop.Excel.Range rg)
        {
            try
            {
                // There is no branch for the FR section here, so a "+/- rows" click there matches
                // nothing.
                if (CheckIntercept("rHideShowIR", rg))
                    ToggleExpandRange("rT1IRExtra", false, false); // Hide rows.
                else if (CheckIntercept("rHideShowT1O1", rg))
                    ToggleExpandRange("rT1O1Extra", false, false); // Hide rows.
                else if (CheckIntercept("rHideShowT1O2", rg))
                    ToggleExpandRange("rT1O2Extra", false, false); // Hide rows.
                else if (CheckIntercept("rHideShowT1O3", rg))
                    ToggleExpandRange("rT1O3Extra", false, false); // Hide rows.
            }
            catch (Exception x)
            {
                // Errors are shown and logged but not rethrown, so the caller still reaches its
                // page-break check.
                ErrorMessage eMsg = new ErrorMessage(
                    "An error has occurred while trying to hide / show rows on this sheet. " + ErrorMessages.ContactSupport,
                    x.Message);
                eMsg.ShowDialog();
                ErrorLog ErrLog = new ErrorLog(x, false);
            }
        }

        // Hide or expand sections in the worksheet.
        public void HideShowSections(Microsoft.Office.Interop.Excel.Range rg, String val)
        {
            try
            {
                // "R" passes (true, false) and "£" passes (false, true) for the section range. The
                // matching Extra range always gets (false, true), whichever symbol was clicked. If
                // neither name matches, nothing is toggled.
                if (CheckIntercept("rT1ChkIR", rg))
                {
                    ToggleExpandRange("rT1IR", (val == "R"), (val == "£"));
                    ToggleExpandRange("rT1IRExtra", false, true);
                }
                else if (CheckIntercept("rT1ChkFR", rg))
                {
                    ToggleExpandRange("rT1FR", (val == "R"), (val == "£"));
                    ToggleExpandRange("rT1FRExtra", false, true);
                }
                else if (CheckIntercept("rT1ChkO1", rg))
                {
                    ToggleExpandRange("rT1O1", (val == "R"), (val == "£"));
                    ToggleExpandRange("rT1O1Extra", false, true);
                }
                else if (CheckIntercept("rT1ChkO2", rg))
                {
                    ToggleExpandRange("rT1O2", (val == "R"), (val == "£"));
                    ToggleExpandRange("rT1O2Extra", false, true);
                }
                else if (CheckIntercept("rT1ChkO3", rg))
                {
                    ToggleExpandRange("rT1O3", (val == "R"), (val == "£"));
                    ToggleExpandRange("rT1O3Extra", false, true);
                }
            }
            catch (Exception x)
            {
                // As in HideShowRows, the error is reported and logged here and control returns to
                // the click handler.
                ErrorMessage eMsg = new ErrorMessage(
                    "An error has occurred while trying to hide / show a section on this sheet. " + ErrorMessages.ContactSupport,
                    x.Message);
                eMsg.ShowDialog();
                ErrorLog ErrLog = new ErrorLog(x, false);
            }
        }
    }
}
