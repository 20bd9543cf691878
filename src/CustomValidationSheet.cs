/*
 * Drives a worksheet that holds a table of numbered validation points and a table that assigns
 * those points to sheets, with yes/no responses stored in each assignment row. Hyperlink clicks
 * are dispatched to adding a validation point row, opening the assignment dialog or deleting an
 * assignment row, and a change to the sort selector re-sorts the assignment table.
 * GetCustomSection reads the assignments for one sheet into an RFSection, and SaveSection writes
 * the answered questions back, either updating the matching assignment row or appending one
 * through AddAssignment. Methods that edit the sheet wrap their writes between CheckProtection and
 * Reprotect, and most of them report failures through ErrorMessage and ErrorLog.
 */
using LorraRex.Controls.Validation;
using LorraRex.Controls.ViewModels;
using LorraRex.Windows;
using Excel = Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace LorraRex
{
    public class CustomValidationSheet : EWSBaseSheet
    {
        public CustomValidationSheet(Excel.Worksheet pWS) : base(pWS, false)
        { }

        public CustomValidationSheet(string SheetName) : base(SheetName)
        { }

        #region HANDLE CELL CLICKS

        /// <summary>
        /// The base handler runs first; the action is then chosen from the text of the top-left
        /// cell of the clicked range, and any other text does nothing here.
        /// </summary>
        public void HandleHyperlinkClick(Excel.Range range)
        {
            base.HandleHyperlinkClick(range);

            Excel.Range cells = null;
            Excel.Range cell = null;

            try
            {
                cells = range.Cells;
                cell = cells[1, 1];
                string value = cell.Value2.ToString();

                if (value == "assign")
                {
                    ShowAssignmentDialog(cell);
                }
                else if (value == "delete")
                {
                    DeleteAssignment(cell);
                }
                else if (value == "Ì add row")
                {
                    AddRow_ValidationPoints(cell);
                }
            }
            finally
            {
                // Each COM wrapper taken from the range is released in the finally block, so it is
                // freed even when a handler throws.
                if (cell != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(cell); }
                if (cells != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(cells); }
            }
        }

        /// <summary>
        /// The column, highest number and last row are all read before the sheet is unprotected.
        /// Example: if the highest number is 7 and the last row is 20, a row is copied and
        /// inserted, then 8 is written into the number column at row 20.
        /// </summary>
        public void AddRow_ValidationPoints(Excel.Range rg)
        {
            var protect = new SheetProtect(this);
            try
            {
                double valNoColumn = GetColumnOfRange("colValNo");
                double maxValNumber = GetMaxNumberInRange("colValNo");
                double lastValIdRow = GetLastRowInRange("colValNo");

                protect.CheckProtection();

                CopyAndInsertRow(lastValIdRow);

                this.SetRangeValue_R1C1(maxValNumber + 1, lastValIdRow, valNoColumn);
            }
            catch (Exception ex)
            {
                var error = new ErrorMessage($"An error has occurred while trying to add a row to the validation point table. {ErrorMessages.ContactSupport}", ex.ToString());
                error.ShowDialog();
                new ErrorLog(ex, false);
            }
            finally
            {
                // Runs on success and on failure, so the sheet is protected again even after an
                // error dialog.
                protect.Reprotect(false);
            }
        }

        /// <summary>
        /// Nothing opens if the clicked row lacks a number or question. After the modal form
        /// closes, only the sheets left checked in the view model become assignments, and nothing
        /// is written when none are checked.
        /// </summary>
        public void ShowAssignmentDialog(Excel.Range rg)
        {
            try
            {
                var point = GetValidationPoint(rg);

                if (point != null)
                {
                    var _dataContext = new Validation_CustomVM(point);

                    var form = new frmValidation_Custom();
                    form.SetDataContext(_dataContext);
                    form.ShowDialog();

                    if (_dataContext.Sheets != null)
                    {
                        var newSheets = _dataContext.Sheets.Where(s => s.IsChecked).ToList();
                        if (newSheets.Count > 0)
                        {
                            AddAssignment(newSheets, point);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                var error = new ErrorMessage($"An error has occurred while trying to load the assignment form. {ErrorMessages.ContactSupport}", ex.ToString());
                error.ShowDialog();
                new ErrorLog(ex, false);
            }
        }

        #endregion

        #region SORT ASSIGNMENTS TABLE

        public void HandleSheetUpdate(Excel.Range range)
        {
            base.HandleSheetUpdate(range);

            // Only changes that CheckIntercept matches to the sort selector cell trigger a
            // re-sort; every other edit stops after the base handler.
            if (CheckIntercept("rAssignmentSortSelection", range))
            {
                SortAssignmentTable();
            }
        }

        public void SortAssignmentTable()
        {
            var protect = new SheetProtect(this);
            try
            {
                // The exact text "Validation point" sorts by point number; any other selector
                // value sorts by sheet.
                string byColumn = GetRangeValue("rAssignmentSortSelection") == "Validation point" ? "colAssValNo" : "colAssSheet";
                string tableName = "CVAssignmentTableData";

                protect.CheckProtection();

                SortTable(tableName, byColumn);
            }
            catch (Exception ex)
            {
                var error = new ErrorMessage($"An error has occurred while trying to sort the assignment table. {ErrorMessages.ContactSupport}", ex.ToString());
                error.ShowDialog();
                new ErrorLog(ex, false);
            }
            finally
            {
                protect.Reprotect(false);
            }
        }

        #endregion

        #region ADD ASSIGNMENT

        /// <summary>
        /// Removes the whole worksheet row of the clicked delete link.
        /// </summary>
        public void DeleteAssignment(Excel.Range range)
        {
            var protect = new SheetProtect(this);
            try
            {
                protect.CheckProtection();

                this.DeleteRow(range.Row);
            }
            catch (Exception ex)
            {
                var error = new ErrorMessage($"An error has occurred while trying to delete an assignment. {ErrorMessages.ContactSupport}", ex.ToString());
                error.ShowDialog();
                new ErrorLog(ex, false);
            }
            finally
            {
                protect.Reprotect(false);
            }
        }

        /// <summary>
        /// Reads number, question and URL from the same row as the clicked cell. A number that is
        /// not an integer makes int.Parse throw, and that exception reaches the catch in
        /// ShowAssignmentDialog.
        /// </summary>
        public RFQuestion GetValidationPoint(Excel.Range range)
        {
            var row = range.Row;

            string number = GetRangeValue_R1C1(row, GetColumnOfRange("colValNo"));
            string question = GetRangeValue_R1C1(row, GetColumnOfRange("colValQ"));
            string url = GetRangeValue_R1C1(row, GetColumnOfRange("colValUrl"));

            if (number == "" || question == "")
            {
                System.Windows.MessageBox.Show("Information is missing.  A number and question is required for a validation point.", "Information missing", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                return null;
            }

            return new RFQuestion() { ID = int.Parse(number), Question = question, URL = url };
        }

        /// <summary>
        /// Works in two passes. The first skips sheets already assigned to this point and inserts
        /// rows while the table is full; lastRow is not refreshed after an insert, so once the next
        /// row reaches it, every further new sheet inserts another row. Example: last used row 10
        /// and last row 12 give next rows 11 (no insert), then 12 and 13 (one insert each).
        /// </summary>
        public void AddAssignment(List<Sheet_Item> sheets, RFQuestion point)
        {
            var protect = new SheetProtect(this);
            // Screen updating is turned off for the many single-cell writes and turned back on in
            // the finally block.
            Functions.Events_ScreenUpdating(false);
            try
            {
                protect.CheckProtection();

                var vPointCol = GetColumnOfRange("colAssValNo");
                var questionCol = GetColumnOfRange("colAssValQ");
                var sheetCol = GetColumnOfRange("colAssSheet");
                var yesCol = GetColumnOfRange("colAssYes");
                var noCol = GetColumnOfRange("colAssNo");
                var dataName = "CVAssignmentTableData";

                var _warning = false;

                var lastUsedRow = GetLastUsedRowInRange(dataName);
                var lastRow = GetLastRowInRange(dataName);
                double nextUsedRow = lastUsedRow + 1;

                var newSheets = new List<Sheet_Item>();

                foreach (var sheet in sheets)
                {
                    if (!CheckAssignmentExists(sheet.SheetType, point.ID.ToString()))
                    {
                        if (nextUsedRow >= lastRow)
                        {
                            CopyAndInsertRow(lastRow);
                        }
                        newSheets.Add(sheet);
                        nextUsedRow++;
                    }
                    else
                    {
                        _warning = true;
                    }
                }

                // Restarts at the first free row so the second pass fills the rows that the first
                // pass counted.
                nextUsedRow = lastUsedRow + 1;

                foreach (var sheet in newSheets)
                {
                    this.SetRangeValue_R1C1(point.ID, nextUsedRow, vPointCol);
                    this.SetRangeValue_R1C1(point.Question, nextUsedRow, questionCol);
                    this.SetRangeValue_R1C1(sheet.SheetType, nextUsedRow, sheetCol);

                    // When both flags are set, the Yes column gets 1 and the No column gets 0;
                    // with neither flag set, the response cells are left empty.
                    if (point.YesResponse || point.NoResponse)
                    {
                        this.SetRangeValue_R1C1(1, nextUsedRow, point.YesResponse ? yesCol : noCol);
                        this.SetRangeValue_R1C1(0, nextUsedRow, !point.YesResponse ? yesCol : noCol);
                    }

                    nextUsedRow++;
                }

                // The warning comes after the new rows are written, so any new sheets are still
                // added when some are duplicates.
                if (_warning)
                {
                    System.Windows.MessageBox.Show("One or more assignments already exist in the assignment table and have not been added", "", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                }
            }
            catch (Exception ex)
            {
                var error = new ErrorMessage($"An error has occurred while trying to add a new assignment. {ErrorMessages.ContactSupport}", ex.ToString());
                error.ShowDialog();
                new ErrorLog(ex, false);
            }
            finally
            {
                protect.Reprotect(false);
                Functions.Events_ScreenUpdating(true);
            }
        }

        /// <summary>
        /// Matches row numbers from two separate lookups: an assignment exists when one row has the
        /// sheet in CVSheets and the point number in colAssValNo. This only works while both ranges
        /// cover the same worksheet rows.
        /// </summary>
        public bool CheckAssignmentExists(string sheet, string vPointID)
        {
            var rows1 = GetRowNumbersForValueInRange(sheet, "CVSheets");
            var rows2 = GetRowNumbersForValueInRange(vPointID, "colAssValNo");

            foreach (var row in rows1)
            {
                if (rows2.Any(v => v == row)) { return true; }
            }

            return false;
        }

        #endregion

        #region GET USER INPUTS

        /// <summary>
        /// The section ID is always 1, and a missing heading or description becomes an empty
        /// string.
        /// </summary>
        public RFSection GetCustomSection(string sheetType, string tabName)
        {
            Excel.Range range = null;
            try
            {
                var section = new RFSection() { SectionID = 1 };
                string heading = GetRangeValue("rCVHeading");
                section.Heading = heading == null ? "" : heading;
                string desc = GetRangeValue("rCVDescription");
                section.Description = desc == null ? "" : desc;
                section.Questions = GetCustomQuestions(sheetType, tabName);
                return section;
            }
            finally
            {
                if (range != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(range); }
            }
        }

        private ObservableCollection<RFQuestion> GetCustomQuestions(string sheetType, string tabName)
        {
            Excel.Range cells = null;
            Excel.Range cell = null;
            try
            {
                ObservableCollection<RFQuestion> validationPoints = new ObservableCollection<RFQuestion>();
                // Rows listing either the sheet type or the tab name are merged by Union, with
                // tab-name rows first and repeated row numbers removed.
                var rows1 = GetRowNumbersForValueInRange(sheetType, "CVSheets");
                var rows2 = GetRowNumbersForValueInRange(tabName, "CVSheets");
                var rows = rows2.Union(rows1).ToList();
                int vPointCol = GetColumnOfRange("colAssValNo");
                int yesCol = GetColumnOfRange("colAssYes");
                int noCol = GetColumnOfRange("colAssNo");

                cells = WS.Cells;
                foreach (var row in rows)
                {
                    cell = cells[row, vPointCol];
                    // Rows whose point number is empty or not an integer are skipped, and a point
                    // already collected from an earlier row is not added again, so the first row
                    // found sets its responses.
                    if (int.TryParse(cell.Value2 != null ? cell.Value2.ToString() : "", out int iValNo))
                    {
                        if (!validationPoints.Any(p => p.ID == iValNo))
                        {
                            var q = GetCustomValidationPoint(iValNo);
                            q.ID = iValNo;
                            q.SheetType = sheetType;
                            q.TabName = tabName;
                            string yes = GetRangeValue_R1C1(row, yesCol);
                            string no = GetRangeValue_R1C1(row, noCol);
                            // A response is set only when its cell is not empty; "1" means true
                            // and any other text means false.
                            if (yes != "")
                            {
                                q.YesResponse = yes == "1" ? true : false;
                            }
                            if (no != "")
                            {
                                q.NoResponse = no == "1" ? true : false;
                            }
                            validationPoints.Add(q);
                        }
                    }
                    // Released and set to null on every iteration, so the finally block does not
                    // release the same cell twice.
                    if (cell != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(cell); cell = null; }
                }
                return validationPoints;
            }
            finally
            {
                if (cells != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(cells); }
                if (cell != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(cell); }
            }
        }

        /// <summary>
        /// If the number is not found or its question is empty, an RFQuestion with no question is
        /// returned. The caller then fills in the ID and sheet fields.
        /// </summary>
        public RFQuestion GetCustomValidationPoint(int valNumber)
        {
            var point = new RFQuestion();

            var row = this.GetRowNumberForValue("colValNo", valNumber);

            if (row > 0)
            {
                double qcol = GetColumnOfRange("colValQ");
                double ucol = GetColumnOfRange("colValUrl");
                string question = GetRangeValue_R1C1(row, qcol);
                if (question != "")
                {
                    point.Question = question;
                    point.URL = GetRangeValue_R1C1(row, ucol);
                    point.YesMessage = "N/A";
                    point.NoMessage = "N/A";
                }
            }

            return point;
        }

        #endregion

        #region SAVE

        public void SaveSection(RFSection section)
        {
            // Only questions with a yes or no response are saved, and each one goes through its
            // own SaveResponse call.
            var responses = section.Questions.Where(q => q.YesResponse || q.NoResponse).ToList();

            foreach (var item in responses)
            {
                SaveResponse(item);
            }
        }

        private void SaveResponse(RFQuestion question)
        {
            var protect = new SheetProtect(this);
            try
            {
                double firstRow = GetFirstRowInRange("colAssValNo");
                double lastRow = GetLastRowInRange("colAssValNo");

                double sValNoCol = GetColumnOfRange("colAssValNo");
                double sSheetCol = GetColumnOfRange("colAssSheet");
                double sYesCol = GetColumnOfRange("colAssYes");
                double sNoCol = GetColumnOfRange("colAssNo");

                // Both branches give the tab name whenever the two differ, and the shared value
                // when they are equal, so val is always the tab name.
                string val = question.SheetType == question.TabName ? question.SheetType : question.TabName;

                protect.CheckProtection();

                // The first row that matches the point number and has either the tab name or the
                // sheet type in the sheet column is updated in place; the return still runs the
                // finally block and reprotects the sheet.
                for (double r = firstRow; r <= lastRow; r++)
                {
                    if (GetRangeValue_R1C1(r, sValNoCol) == question.ID.ToString() && (GetRangeValue_R1C1(r, sSheetCol) == val || GetRangeValue_R1C1(r, sSheetCol) == question.SheetType))
                    {
                        this.SetRangeValue_R1C1(1, r, question.YesResponse ? sYesCol : sNoCol);
                        this.SetRangeValue_R1C1(0, r, !question.YesResponse ? sYesCol : sNoCol);
                        return;
                    }
                }

                // adding new
                var newSheet = new List<Sheet_Item>();
                var newItem = new Sheet_Item() { SheetType = val };
                newSheet.Add(newItem);
                // When no row matches, a single assignment keyed by the tab name is appended, and
                // AddAssignment writes the response because the question has one set.
                AddAssignment(newSheet, question);
            }
            finally
            {
                protect.Reprotect(false);
            }
        }
        #endregion
    }
}
