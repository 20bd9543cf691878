/*
 * Builds a report on the D4 worksheet when its "run report" cell is clicked. Workbook macros clear
 * the sheet and refill it from the COA sheet. Rows whose four amount columns are all zero or blank
 * are then removed, header rows are optionally removed, and totals and P&L rows are added.
 * Finally, any account code not listed on the B1 sheet has its whole row's font recoloured. The
 * code parsing depends on SuffixSeparator, which both constructors load from the Setup sheet
 * before any other method can run. Each COM Range obtained along the way is released in a finally
 * block.
 */
using LorraRex.Global;
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Linq;
namespace LorraRex
{
    public class D4Sheet : EWSBaseSheet
    {
        /// <summary>
        /// Wraps an existing worksheet object. Like the name-based constructor below, it loads the
        /// separator straight away, so the code-parsing methods never see an unset value unless a
        /// caller later assigns one.
        /// </summary>
        public D4Sheet(Worksheet pWS) : base(pWS, false)
        {
            GetSuffixSeparator();
        }

        public D4Sheet(string SheetName) : base(SheetName)
        {
            GetSuffixSeparator();
        }

        /// <summary>
        /// The text that splits an account code into a left account number and a right suffix, for
        /// example "4100/2" with "/". Only its first occurrence in a code is used.
        /// </summary>
        public string SuffixSeparator { get; set; }
        #region Generate Report Methods
        /// <summary>
        /// Reads the Setup sheet's "Separator" named range and falls back to "/" when it is null or
        /// empty, so IndexOf in the parsing methods always searches for real text.
        /// </summary>
        public void GetSuffixSeparator()
        {
            EWSBaseSheet setupSheet = new EWSBaseSheet("Setup");
            SuffixSeparator = setupSheet.GetRangeValue("Separator");

            if(string.IsNullOrEmpty(SuffixSeparator))
            {
                SuffixSeparator = "/";
            }
        }

        /// <summary>
        /// Handles click events the GenerateReport range.
        /// </summary>
        /// <param name="range"></param>
        public void HandleHyperlinkClick(Range range)
        {
            // Both locals start as null so the finally block releases only the COM objects that
            // were actually obtained.
            Range selection = null;
            Range run_Report = null;
            try
            {
                // The base handler runs on every click, before the report check and whether or not
                // the cell asks for a report.
                base.HandleHyperlinkClick(range);
                selection = range.Cells;
                // Only the top-left cell of the clicked range is examined. The comparison
                // lower-cases its text, so "Run Report" and "RUN REPORT" both start the report.
                run_Report = selection[1, 1];
                if (run_Report.Value2.ToString().ToLower() == "run report")
                {
                    RunReport();
                }
            }
            finally
            {
                if (run_Report != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(run_Report);
                if (selection != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(selection);
            }
        }

        public void RunReport()
        {
            try
            {
                // Protection is checked before any cell is changed, and it is restored by
                // Reprotect only after every step below has finished.
                SheetProtect sheetProtect = new SheetProtect(this);
                sheetProtect.CheckProtection();
                EWSBaseSheet COASheet = new EWSBaseSheet("COA");
                EWSBaseSheet SetupSht = new EWSBaseSheet("Setup");
                // Both inputs are required: cell A1 on the COA sheet and the Setup range "codePL"
                // must be non-empty. If either is empty, the sheet is wiped to the no-data message
                // instead.
                if (COASheet.GetRangeValue("A1") != "" && SetupSht.GetRangeValue("codePL") != "")
                {
                    // Events and screen updating are turned off for the whole rebuild; the finally
                    // block turns them back on even when a step throws.
                    Functions.Events_ScreenUpdating(false);
                    ExcelApp.Run("ClearD4");
                    ExcelApp.Run("CopyFromCOA");
                    
                    // Zero rows are removed before CheckForData runs, so that macro sees only the
                    // rows that remain.
                    DeleteAllRowsWithZeros();
                    if (ExcelApp.Run("CheckForData") == false)
                    {
                        NoDataAction();
                    }
                    else
                    {
                        // The order matters: the sheet is formatted first, header rows are removed
                        // next, and totals are added only after those deletions so they cover the
                        // final rows.
                        ExcelApp.Run("FormatD4");
                        DeleteHeadersIfRequired();
                        ExcelApp.Run("AddTotals");
                        // If inserting the P&L fails, the partly built rows from 9 down are wiped,
                        // the same as when no data is found.
                        if (ExcelApp.Run("InsertPandLSuccess") == false)
                        {
                            NoDataAction();
                        }
                        else
                        {
                            // Codes are checked against B1 only after totals and P&L rows are in
                            // place, so those rows are checked as well.
                            FormatMissingOnB1();
                            // Writes six labels across B8:G8: columns B and C are cleared, and D
                            // to G receive the this-year and last-year debit and credit headings.
                            var headings = new string[6] { "", "", "This Yr DR", "This Yr CR", "Last Yr DR", "Last Yr CR" };
                            SetRangeValue(headings, "B8:G8");
                        }
                    }
                }
                else
                {
                    NoDataAction();
                }
                sheetProtect.Reprotect(false);
            }
            catch (Exception ex)
            {
                // When events are disabled, the macros-disabled message is shown without the
                // exception text. Otherwise a general message carries the exception details and
                // the exception is also passed to ErrorLog.
                if (!Functions.AreEventsEnabled())
                {
                    ErrorMessage err = new ErrorMessage(string.Format("{0}{1}", ErrorMessages.MacrosDisabled, ErrorMessages.ContactSupport), "");
                    err.ShowDialog();
                }
                else
                {
                    ErrorMessage err = new ErrorMessage("An error has occurred while trying to display the trial balance. " + ErrorMessages.ContactSupport, ex.ToString());
                    err.ShowDialog();
                    ErrorLog errorLog = new ErrorLog(ex, false);
                }
            }
            finally
            {
                Functions.Events_ScreenUpdating(true);
            }
        }

        /// <summary>
        /// Deletes whole rows 9 to 5000, which shifts anything below row 5000 upward, then leaves a
        /// single explanatory message in B9.
        /// </summary>
        public void NoDataAction()
        {
            Range allRows = null;
            Range entireSheet = null;
            Range noDataCell = null;

            try
            {
                allRows = WS.Rows;
                entireSheet = allRows["9:5000"];
                entireSheet.Delete();
                noDataCell = WS.Range["B9"];
                noDataCell.Value2 = "No data or no P & L data - please check your 'First balance sheet code' setting in Setup sheet";
            }
            finally
            {
                if (entireSheet != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(entireSheet);
                if (noDataCell != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(noDataCell);
                if (allRows != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(allRows);
            }
        }

        public void DeleteAllRowsWithZeros()
        {
            Range lastRow = null;
            Range lastCell = null;
            Range filteredRange = null;
            Range visibleColumns = null;

            try
            {
                //Find last used row in column B
                lastRow = WS.Cells[1048576, 2];
                lastCell = lastRow.End[XlDirection.xlUp];
                double lastCellRow = lastCell.Row;

                // The filter range includes header row 8 because AutoFilter treats the first row
                // as headers. The delete range starts at row 9, so the header row is never
                // deleted.
                string filterRange = $"B8:G{lastCellRow.ToString()}";
                string deleteRange = $"B9:G{lastCellRow.ToString()}";

                filteredRange = WS.Range[filterRange];
                //Apply auto filters to selected filter range
                filteredRange.AutoFilter(3, "=0", XlAutoFilterOperator.xlOr, "=");
                filteredRange.AutoFilter(4, "=0", XlAutoFilterOperator.xlOr, "=");
                filteredRange.AutoFilter(5, "=0", XlAutoFilterOperator.xlOr, "=");
                filteredRange.AutoFilter(6, "=0", XlAutoFilterOperator.xlOr, "=");

                //Filter Range
                visibleColumns = WS.Range[deleteRange];
                // When no data row is visible, SpecialCells throws; the catch then just removes
                // the filter, so nothing is deleted.
                visibleColumns.SpecialCells(XlCellType.xlCellTypeVisible).EntireRow.Delete();

                WS.AutoFilterMode = false;
            }
            catch
            {
                // The filter is cleared here as well, so a failure never leaves the sheet
                // filtered.
                WS.AutoFilterMode = false;
            }
            finally
            {

                if (lastRow != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(lastRow);
                if (lastCell != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(lastCell);
                if (filteredRange != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(filteredRange);
                if (visibleColumns != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(visibleColumns);
            }
        }

        /// <summary>
        /// Runs only when the Setup range "rB1RangeOpt" is not "R". It walks column B from row 9
        /// down to the last used row of B:C.
        /// </summary>
        public void DeleteHeadersIfRequired()
        {
            Range columnRange = null;
            Range cll = null;

            try
            {
                EWSBaseSheet setUpSht = new EWSBaseSheet("Setup");
                bool rngB1IsTicked = setUpSht.GetRangeValue("rB1RangeOpt") == "R" ;

                if (!rngB1IsTicked)
                {
                    double lastUsedRow = GetLastUsedRowInRange("B:C");
                    columnRange = WS.Range[$"B9:B{lastUsedRow}"];

                    // The cell count is read again on every pass. When a row is deleted, the
                    // helper returns counter - 1, so the loop increment lands on the same index,
                    // which now holds the row that moved up.
                    for (double counter = 1; counter <= columnRange.Count; counter++)
                    {
                        cll = columnRange[counter];

                        if (cll.Value2 != null)
                        {
                            // Replaces control character 2 with a space, trims the result, and
                            // writes it back into the cell before the code is tested.
                            cll.Value2 = cll.Value2.ToString().Replace((char)2, ' ').Trim();

                            if (!rngB1IsTicked)
                            {
                                counter = Check_Delete_HeaderRows(cll, counter);
                            }

                            if (cll != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(cll); cll = null; }
                        }
                    }
                }
            }
            finally
            {
                if (columnRange != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(columnRange);

                if (cll != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(cll);
            }
        }

        /// <summary>
        /// Deletes the row when this code has no usable suffix, the next row has the same account
        /// number, and the previous row has a different one. This means the code is the first row
        /// of a group. For example, with "/" and rows "4000", "4100", "4100/1": "4100" has right
        /// part 0 and left part 4100, its next row also gives 4100 and its previous row gives 4000,
        /// so the row is deleted and the method returns counter - 1.
        /// </summary>
        public double Check_Delete_HeaderRows(Range cll, double counter)
        {
            Range cllAfter = null;
            Range cllBefore = null;
            try
            {
                string code = cll.Value2.ToString();
                long selectedClAccountFirstNumber = GetRightPartOfCode_ToLong(code);
                long selectedAccountNo = GetLeftPartOfCode_ToLong(code);
                long clAccountNoAfter = 0;
                long clAccountNoBefore = 0;

                // A right part of 0 covers three cases: no separator, a suffix of 0, or a suffix
                // that is not a number.
                if (selectedClAccountFirstNumber == 0)
                {
                    cllAfter = cll.Offset[1];
                    // An empty neighbour counts as account 0, so it never matches. For the first
                    // data row, the previous row is header row 8.
                    string codeAfter = (cllAfter.Value2 == null) ? "" : cllAfter.Value2.ToString();
                    clAccountNoAfter = (codeAfter == "") ? 0 : GetLeftPartOfCode_ToLong(codeAfter);
                    cllBefore = cll.Offset[-1];
                    string codeBefore = (cllBefore.Value2 == null) ? "" : cllBefore.Value2.ToString();
                    clAccountNoBefore = (codeBefore == "") ? 0 : GetLeftPartOfCode_ToLong(codeBefore);

                    if (clAccountNoAfter == selectedAccountNo && clAccountNoBefore != selectedAccountNo)
                    {
                        cll.EntireRow.Delete();
                        // The returned counter is one lower so the caller revisits the same index
                        // after the rows below shift up.
                        return --counter;
                    }
                }

                return counter;
            }
            finally
            {
                if (cllAfter != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(cllAfter);
                if (cllBefore != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(cllBefore);
            }
        }

        /// <summary>
        /// Converts the text after the first separator to a number. With "/", "4100/2" gives 2.
        /// "4100" has no separator and gives 0, and "4100/" and "4100/A" also give 0 because the
        /// conversion throws.
        /// </summary>
        public long GetRightPartOfCode_ToLong(string code)
        {
            try
            {
                int suffixStartingPosition = code.IndexOf(SuffixSeparator);
                if (suffixStartingPosition > -1)
                {
                    // The + 1 skips exactly one character, which matches a single-character
                    // separator such as the "/" default.
                    return Convert.ToInt64(code.Substring(suffixStartingPosition + 1));
                }
                else
                {
                    return 0;
                }
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Converts the text before the first separator, or the whole code when no separator is
        /// present. With "/", "4100/2" and "4100" both give 4100, and text that is not numeric
        /// gives 0.
        /// </summary>
        public long GetLeftPartOfCode_ToLong(string code)
        {
            try
            {
                int suffixStartingPosition = code.IndexOf(SuffixSeparator);
                if (suffixStartingPosition > -1)
                {
                    return Convert.ToInt64(code.Substring(0, suffixStartingPosition));
                }
                else
                {
                    return Convert.ToInt64(code);
                }
            }
            catch
            {
                return 0;
            }
        }

        #endregion

        #region FormatMissingOnB1Methods

        /// <summary>
        /// Builds the full list of B1 codes once, then checks each code cell from B9 down against
        /// it. Any failure is only logged, so RunReport still goes on to write the headings.
        /// </summary>
        public void FormatMissingOnB1()
        {
            Range columnRange = null;
            Range glAccount = null;
            try
            {
                List<string> gLCodesOnB1 = GetListOfGLCodesOnB1();

                double lastUsedRow = GetLastUsedRowInRange("B:C");
                columnRange = WS.Range[$"B9:B{lastUsedRow}"];

                for (double counter = 1; counter <= columnRange.Count; counter++)
                {
                    glAccount = columnRange[counter];

                    if (glAccount.Value2 != null)
                    {
                        // The leading apostrophe stores the cleaned code as text. Reading Value2
                        // back returns the code without the apostrophe, so fullCode matches codes
                        // as they are written on B1.
                        glAccount.Value2 = string.Format("'{0}", glAccount.Value2.ToString().Replace((char)2, ' ').Trim());
                        string fullCode = glAccount.Value2.ToString();
                        string accountNumCode = fullCode;
                        int indexOfSeparator = fullCode.IndexOf(SuffixSeparator);
                        // If the separator is the last character, it is dropped and the bare
                        // number is also tried, so "4100/" can match "4100" on B1.
                        if (indexOfSeparator + 1 == fullCode.Length)
                        {
                            accountNumCode = fullCode.Substring(0, indexOfSeparator);
                        }
                        // The row is flagged only when neither the full code nor the shortened
                        // code appears in the B1 list.
                        if (!gLCodesOnB1.Contains(fullCode) && !gLCodesOnB1.Contains(accountNumCode))
                        {
                            FormatRowAsMissing(glAccount);
                        }
                    }

                    if (glAccount != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(glAccount); glAccount = null; }
                }
            }
            catch (Exception ex)
            {
                ErrorLog errorLog = new ErrorLog(ex, false);
            }
            finally
            {
                if (columnRange != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(columnRange);
                if (glAccount != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(glAccount);
            }
        }

        /// <summary>
        /// Changes the font colour of the whole row, not just the code cell.
        /// </summary>
        public void FormatRowAsMissing(Range cll)
        {
            Range wholeRow = null;

            try
            {
                wholeRow = cll.EntireRow;
                wholeRow.Font.Color = 255;
            }
            finally
            {
                if (wholeRow != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(wholeRow);
            }
        }

        /// <summary>
        /// Collects codes from six named ranges on the B1 sheet, then adds the codes returned by
        /// the macro for the "Total GST" and "Taxation Due" entries. Duplicates are kept, and only
        /// membership is tested later.
        /// </summary>
        public List<string> GetListOfGLCodesOnB1()
        {
            Range car_GLCodesRange = null;
            Range clr_GLCodesRange = null;
            Range ncar_GLCodesRange = null;
            Range nclr_GLCodesRange = null;
            Range caar_GLCodesRange = null;
            Range plr_GLCodesRange = null;

            try
            {
                EWSBaseSheet sheet = new EWSBaseSheet("B1");
                
                List<string> glCodes = new List<string>();

                car_GLCodesRange = sheet.WS.Range["CAReview"];
                List<string> car_GLCodes = GetListOfGLCodesFromB1CodeRange(car_GLCodesRange);
                glCodes.AddRange(car_GLCodes);

                clr_GLCodesRange = sheet.WS.Range["CLReview"];
                List<string> clr_GLCodes = GetListOfGLCodesFromB1CodeRange(clr_GLCodesRange);
                glCodes.AddRange(clr_GLCodes);

                ncar_GLCodesRange = sheet.WS.Range["NCAReview"];
                List<string> ncar_GLCodes = GetListOfGLCodesFromB1CodeRange(ncar_GLCodesRange);
                glCodes.AddRange(ncar_GLCodes);

                nclr_GLCodesRange = sheet.WS.Range["NCLReview"];
                List<string> nclr_GLCodes = GetListOfGLCodesFromB1CodeRange(nclr_GLCodesRange);
                glCodes.AddRange(nclr_GLCodes);

                caar_GLCodesRange = sheet.WS.Range["CAAReview"];
                List<string> caar_GLCodes = GetListOfGLCodesFromB1CodeRange(caar_GLCodesRange);
                glCodes.AddRange(caar_GLCodes);

                plr_GLCodesRange = sheet.WS.Range["PLReview"];
                List<string> plr_GLCodes = GetListOfGLCodesFromB1CodeRange(plr_GLCodesRange);
                glCodes.AddRange(plr_GLCodes);

                // The cast requires the macro to return a string array; any other result throws.
                List<string> totalGstCodes = ((string[])ExcelApp.Run("GetCodesInB1CodeEntry", "Total GST")).ToList();
                glCodes.AddRange(totalGstCodes);

                List<string> taxationDueCodes = ((string[])ExcelApp.Run("GetCodesInB1CodeEntry", "Taxation Due")).ToList();
                glCodes.AddRange(taxationDueCodes);

                return glCodes;
            }
            finally
            {
                if (car_GLCodesRange != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(car_GLCodesRange);
                if (clr_GLCodesRange != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(clr_GLCodesRange);
                if (ncar_GLCodesRange != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(ncar_GLCodesRange);
                if (nclr_GLCodesRange != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(nclr_GLCodesRange);
                if (caar_GLCodesRange != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(caar_GLCodesRange);
                if (plr_GLCodesRange != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(plr_GLCodesRange);
            }
        }

        /// <summary>
        /// Passes each non-empty cell's value to the GetCodesInB1CodeEntry macro and appends every
        /// code it returns, in cell order. Empty cells add nothing, so an all-empty range gives an
        /// empty list.
        /// </summary>
        public List<string> GetListOfGLCodesFromB1CodeRange(Range range)
        {
            Range b1_GLCode = null;

            List<string> glCodes = new List<string>();

            try
            {
                for (int i = 1; i <= range.Count; i++)
                {
                    b1_GLCode = range[i];
                    if (b1_GLCode.Value2 != null)
                    {
                        List<string> codesList = ((string[])ExcelApp.Run("GetCodesInB1CodeEntry", b1_GLCode.Value2)).ToList();
                        glCodes.AddRange(codesList);
                        if (b1_GLCode != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(b1_GLCode);
                    }
                }
                return glCodes;
            }
            finally
            {
                if (b1_GLCode != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(b1_GLCode);
            }
        }

        #endregion
    }
}
