/*
 * Adds or refreshes one tab's row in the rOSummary range. An existing row holding the tab name is
 * reused; otherwise the range's last row is copied and inserted. The name is written in the
 * range's first column, and IFERROR formulas pull that tab's named cells, showing empty text when
 * a name is missing. The worksheet's "version" value picks the layout. Blank means fixed positions
 * to the right of the name. Any other value means columns are found through named column ranges
 * and an accrued-interest cell is added, plus two last-year cells when the version is above 2021.
 * Protection is lifted around the writes.
 */
using System;
using EWSBaseLibrary;

namespace LorraRex
{
    public class OSheet: EWSBaseSheet
    {
        public OSheet(Microsoft.Office.Interop.Excel.Worksheet pWS) : base(pWS, false) { }
        public OSheet(string SheetName) : base(SheetName) { }

        // Add new row with required formulas for newly created term loan sheet.
        public void AddNewRowForSheet(String tabName)
        {
            Microsoft.Office.Interop.Excel.Range cRG = null;
            Microsoft.Office.Interop.Excel.Range oRNG = null;
            Microsoft.Office.Interop.Excel.Range fRG = null;
            Microsoft.Office.Interop.Excel.Range len_NG = null;
            Microsoft.Office.Interop.Excel.Range bInt_NG = null;
            Microsoft.Office.Interop.Excel.Range pInt_NG = null;
            Microsoft.Office.Interop.Excel.Range curr_NG = null;
            Microsoft.Office.Interop.Excel.Range term_NG = null;
            Microsoft.Office.Interop.Excel.Range aInt_NG = null;
            Microsoft.Office.Interop.Excel.Range currLY_NG = null;
            Microsoft.Office.Interop.Excel.Range termLY_NG = null;
            SheetProtect sp = null;

            try
            {
                // Example: a tab named Loan's 1 is written as 'Loan''s 1'!Lender in the formulas
                // below.
                string quotedTabName = tabName.Replace("'", "''"); // a sheet name in a formula, quoted as Excel does
                sp = new SheetProtect(this);
                sp.CheckProtection();

                // A result of 0 means no row holds this name yet. Any other value points at the
                // row to overwrite, so a repeat call rewrites the formulas in place.
                double newRow = GetRowNumberForValue("rOSummary", tabName);

                if (newRow == 0.0)
                {
                    double lastRw = GetLastRowInRange("rOSummary");
                    CopyAndInsertRow(lastRw, lastRw);
                    // The new row is written at lastRw, the position passed to CopyAndInsertRow as
                    // both source and target.
                    newRow = lastRw;
                }

                cRG = WS.Cells;
                oRNG = WS.Range["rOSummary"];
                int c = oRNG.Column;

                // The tab name always goes in the first column of rOSummary, on the found or
                // inserted row.
                fRG = cRG[newRow, c]; fRG.Value2 = tabName;

                string vers = GetRangeValue("version");

                // In the blank-version layout each cell sits one column right of the previous one:
                // name, lender, business, private, current, term. No accrued-interest or last-year
                // cells are written.
                if (vers == "")
                {
                    len_NG = fRG.get_Offset(0, 1);

                    bInt_NG = len_NG.get_Offset(0, 1);

                    pInt_NG = bInt_NG.get_Offset(0, 1);

                    curr_NG = pInt_NG.get_Offset(0, 1);

                    term_NG = curr_NG.get_Offset(0, 1);
                }
                else
                {
                    len_NG = cRG[newRow, GetColumnOfRange("colLender_name")];

                    bInt_NG = cRG[newRow, GetColumnOfRange("colBusinessInt")];

                    pInt_NG = cRG[newRow, GetColumnOfRange("colPrivateInt")];

                    curr_NG = cRG[newRow, GetColumnOfRange("colCurrent")];

                    term_NG = cRG[newRow, GetColumnOfRange("colTerm")];

                    aInt_NG = cRG[newRow, GetColumnOfRange("colAccruedInt")];
                    aInt_NG.Formula = string.Format("=IFERROR('{0}'!amountOBalance,\"\")", quotedTabName);

                    // A version of "2022" parses to 2022 and fills both last-year cells; "2021" or
                    // lower skips them. A version that is not a number throws and ends in the
                    // catch below.
                    if (Decimal.Parse(vers) > 2021)
                    {
                        currLY_NG = cRG[newRow, GetColumnOfRange("colCurrent_LY")];
                        // The tab name sits in a string literal for MATCH, not in a sheet
                        // reference, so it is not quote-doubled. MATCH gives the position within
                        // CLTabName, and adding ROW(CLTabName)-1 turns it into a row of
                        // 'B1'!A1:W1000. For example, if CLTabName starts at row 5 and the tab is
                        // its 3rd entry, the result is 3+5-1 = row 7. Column 11 of that row is
                        // negated, and 0 is used when there is no match.
                        currLY_NG.Formula = string.Format("=IFERROR(-@INDEX('B1'!A1:W1000,MATCH(\"{0}\",CLTabName,0)+@ROW(CLTabName)-1,11),0)", tabName);

                        termLY_NG = cRG[newRow, GetColumnOfRange("colTerm_LY")];
                        termLY_NG.Formula = string.Format("=IFERROR(-@INDEX('B1'!A1:W1000,MATCH(\"{0}\",NCLTabName,0)+@ROW(NCLTabName)-1,11),0)", tabName);
                    }
                }

                // Both layouts reach these five writes; the branch above only decides which cells
                // they land in.
                len_NG.Formula = string.Format("=IFERROR('{0}'!Lender,\"\")", quotedTabName);
                bInt_NG.Formula = string.Format("=IFERROR('{0}'!Business,\"\")", quotedTabName);
                pInt_NG.Formula = string.Format("=IFERROR('{0}'!Private,\"\")", quotedTabName);
                curr_NG.Formula = string.Format("=IFERROR('{0}'!Current,\"\")", quotedTabName);
                term_NG.Formula = string.Format("=IFERROR('{0}'!Term,\"\")", quotedTabName);

                // Protection is restored only after every write; a failure midway reaches the
                // Reprotect call in the catch instead.
                sp.Reprotect(false);
            }
            catch (Exception x)
            {
                // sp is still null if the failure happened before SheetProtect was created, hence
                // the null-conditional call.
                sp?.Reprotect(false);
                ErrorMessage eMsg = new ErrorMessage("An error has occurred while trying to add formulas to the term loans header sheet (O). " + ErrorMessages.ContactSupport,
                    x.Message);
                eMsg.ShowDialog();
                ErrorLog ErrLog = new ErrorLog(x, false);
            }
            finally
            {
                // References never assigned because of an early failure stay null and are skipped.
                if (oRNG != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oRNG);
                if (cRG != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cRG);
                if (fRG != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(fRG);

                if (len_NG != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(len_NG);
                if (bInt_NG != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(bInt_NG);
                if (pInt_NG != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(pInt_NG);
                if (curr_NG != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(curr_NG);
                if (aInt_NG != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(aInt_NG);
                if (term_NG != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(term_NG);
                if (currLY_NG != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(currLY_NG);
                if (termLY_NG != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(termLY_NG);
            }
        }
    }
}
