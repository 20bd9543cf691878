/*
 * Finds the journal table on an Excel worksheet through workbook names and responds to sheet
 * events. Activation and changes are passed to the workbook macros JSActivate and JSChange, an
 * edit near the bottom of the table inserts more rows, and a selection change enables the delete
 * button only when a coded journal row is selected. A journal is a run of adjacent rows whose code
 * cells are filled. GetSelectedJournalRange finds the bounds of that run, and
 * DeleteSelectedJournal either removes those rows or clears them, keeping a struck-through number.
 * The column and row positions are set by SetColumns_Rows in each constructor and read by the
 * other methods.
 */
using System;
using System.Linq;
using Microsoft.Office.Core;
using Office = Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace LorraRex
{
    public class JournalSheet : EWSBaseSheet
    {
        /// <summary>
        /// Wraps an existing Worksheet and reads the table layout from its names straight away, so
        /// every later method can use the cached positions.
        /// </summary>
        public JournalSheet(Worksheet pWS) : base(pWS, false)
        {
            SetColumns_Rows();
        }

        /// <summary>
        /// Looks the sheet up by name through the base class, then caches the same layout positions
        /// as the other constructor.
        /// </summary>
        public JournalSheet(string SheetName) : base(SheetName)
        {
            SetColumns_Rows();
        }

        /// <summary>
        /// Last row inside the table, one above UnderTblRow. It is recalculated on each single-cell
        /// change and then used by AddJournalRows as the insertion point.
        /// </summary>
        public double LastJournalRow { get; set; }
        /// <summary>
        /// Stays 0 when the colDate name is absent, and CheckIsJournalSelected treats 0 as "no
        /// journal columns on this sheet".
        /// </summary>
        public double DateCol { get; set; }
        public double NumberCol { get; set; }
        public double CodeCol { get; set; }
        public double NarrationCol { get; set; }
        /// <summary>
        /// Row of the rJournalUnder name. Rows from here down are outside the table.
        /// </summary>
        public double UnderTblRow { get; set; }
        /// <summary>
        /// Row of the rJournalTitle name. Rows at or above it are outside the table.
        /// </summary>
        public double AboveTblRow { get; set; }

        /// <summary>
        /// Copies the column numbers of the named ranges colDate, colNumber, colCode and
        /// colNarration into the column properties. It also copies the rows of rJournalUnder and
        /// rJournalTitle into the table bounds.
        /// </summary>
        public void SetColumns_Rows()
        {
            Range cellDate = null;
            Range cellNumber = null;
            Range cellCode = null;
            Range cellNarration = null;
            Range cellJournalUnder = null;
            Range cellJournalTitle = null;

            try
            {

                // The existence of colDate decides whether all four column names are read, so
                // colNumber, colCode and colNarration must exist whenever colDate does.
                if (CheckIfRangeExists("colDate"))
                {
                    cellDate = WS.Range["colDate", Type.Missing];
                    this.DateCol = cellDate.Column;

                    cellNumber = WS.Range["colNumber", Type.Missing];
                    this.NumberCol = cellNumber.Column;

                    cellCode = WS.Range["colCode", Type.Missing];
                    this.CodeCol = cellCode.Column;

                    cellNarration = WS.Range["colNarration", Type.Missing];
                    this.NarrationCol = cellNarration.Column;
                }

                // The table bounds are read whether or not colDate exists, so a sheet without
                // these names makes the Range lookup throw out of the constructor.
                cellJournalUnder = WS.Range["rJournalUnder", Type.Missing];
                this.UnderTblRow = cellJournalUnder.Row;

                cellJournalTitle = WS.Range["rJournalTitle", Type.Missing];
                this.AboveTblRow = cellJournalTitle.Row;

            }
            finally
            {
                // Each Range wrapper is released even if a later lookup threw, so that Excel is
                // not held open by stray COM references.
                if (cellDate != null) { Marshal.ReleaseComObject(cellDate); }
                if (cellNumber != null) { Marshal.ReleaseComObject(cellNumber); }
                if (cellCode != null) { Marshal.ReleaseComObject(cellCode); }
                if (cellNarration != null) { Marshal.ReleaseComObject(cellNarration); }
                if (cellJournalUnder != null) { Marshal.ReleaseComObject(cellJournalUnder); }
                if (cellJournalTitle != null) { Marshal.ReleaseComObject(cellJournalTitle); }

            }

        }

        /// <summary>
        /// Calls the workbook macro JSActivate with the sheet name. ExcelApp.Run needs all 30
        /// optional arguments filled with Type.Missing.
        /// </summary>
        public void HandleSheetActivate()
        {
            try
            {
                ExcelApp.Run("JSActivate", this.WS.Name, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing); ;
            }
            catch
            {
                // A failed macro call is otherwise ignored. The macros-disabled dialog appears
                // only when Functions.AreEventsEnabled reports false.
                if (!Functions.AreEventsEnabled())
                {
                    ErrorMessage oError = new ErrorMessage(string.Format("{0}{1}", ErrorMessages.MacrosDisabled, ErrorMessages.ContactSupport), "");
                    oError.ShowDialog();
                }
            }


        }//Close Void HandleSheetActivate

        /// <summary>
        /// Runs the base change handling, may add rows, and then hands the changed range to the
        /// JSChange macro.
        /// </summary>
        public void HandleSheetUpdate(Microsoft.Office.Interop.Excel.Range range)
        {
            base.HandleSheetUpdate(range);

            Range cells = null;
            Range cell = null;
            Range cellNumber = null;

            try
            {
                cells = range.Cells;

                // Only single-cell edits can trigger row insertion. Multi-cell edits such as
                // pastes skip straight to the macro call.
                if (cells.Count == 1)
                {
                    LastJournalRow = this.UnderTblRow - 1;//Figure out how many rows above the line we are
                    double SelectedChangedRow = range.Row;
                    // Example: with UnderTblRow 60, LastJournalRow is 59, so an edit in rows 50 to
                    // 58 that also lies below AboveTblRow calls AddJournalRows. An edit in row 59
                    // itself does not.
                    if (SelectedChangedRow >= (LastJournalRow - 9) && SelectedChangedRow < LastJournalRow && SelectedChangedRow > this.AboveTblRow)
                    {
                        this.AddJournalRows();
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the row check are passed to ErrorLog rather than raised, so the
                // macro call below still runs.
                ErrorLog newErr = new ErrorLog(ex, false);
            }
            finally
            {
                if (cell != null)
                {
                    Marshal.FinalReleaseComObject(cell);
                }

                if (cellNumber != null)
                {
                    Marshal.FinalReleaseComObject(cellNumber);
                }

                if (cells != null)
                {
                    Marshal.FinalReleaseComObject(cells);
                }
            }

            //And THEN call the function that MIGHT run the macros
            this.HandleJournalSheetChangeVBA(range);
        }// on handle sheet update

        /// <summary>
        /// Passes the sheet name and the changed range to the workbook macro JSChange. Failures are
        /// handled the same way as in HandleSheetActivate.
        /// </summary>
        public void HandleJournalSheetChangeVBA(Microsoft.Office.Interop.Excel.Range rg)
        {
            try
            {
                ExcelApp.Run("JSChange", this.WS.Name, rg, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing); ;
            }
            catch
            {
                if (!Functions.AreEventsEnabled())
                {
                    ErrorMessage oError = new ErrorMessage(string.Format("{0}{1}", ErrorMessages.MacrosDisabled, ErrorMessages.ContactSupport), "");
                    oError.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Deletes the journal around the active cell. Journals numbered at or below the
        /// rLastPosted value are cleared and struck through, and later ones have their rows
        /// removed.
        /// </summary>
        public void DeleteSelectedJournal()
        {
            Range activeCell = null;
            Range journalRange = null;
            Range rLastPosted = null;

            // Protection is lifted and events and screen updating are turned off before any edit.
            // The finally block restores both on every exit path.
            SheetProtect sp = new SheetProtect(this);
            Functions.Events_ScreenUpdating(false);

            try
            {
                activeCell = ExcelApp.ActiveCell;

                journalRange = GetSelectedJournalRange(activeCell);

                //get journal number
                double journalNumber = GetJournalNumberFromRange(journalRange);
                rLastPosted = WS.Range["rLastPosted", Type.Missing];
                // An empty rLastPosted counts as 0, so every journal with a positive number takes
                // the row-deletion branch.
                double lastPosted = rLastPosted.Value2 == null ? 0 : (double)rLastPosted.Value2;

                sp.CheckProtection();

                // Example: with rLastPosted 12, journal 12 is cleared and struck through, while
                // journal 13 is deleted.
                if (journalNumber <= lastPosted)
                {
                    //format range as deleted
                    FormatRangeAsDeletedWithConfirmation(journalRange);
                }
                else
                {
                    //Delete Journal
                    DeleteJournalRowsWithConfirmation(journalRange, journalNumber);
                }

            }
            finally
            {
                sp.Reprotect(false);
                Functions.Events_ScreenUpdating(true);

                if (activeCell != null) { Marshal.ReleaseComObject(activeCell); }
                if (journalRange != null) { Marshal.ReleaseComObject(journalRange); }
                if (rLastPosted != null) { Marshal.ReleaseComObject(rLastPosted); }
            }
        }

        /// <summary>
        /// Asks for OK before deleting. Cancel leaves the sheet unchanged.
        /// </summary>
        private void DeleteJournalRowsWithConfirmation(Range range, double jnlNumber)
        {
            Range entireRow = null;

            try
            {
                if (MessageBox.Show(string.Format("Permanently delete journal rows?  {0}Note: any journal numbering greater than this journal will be adjusted", Environment.NewLine),
                    "Delete Journal", 
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                {
                    // The whole rows of the journal are passed to DeleteRow by their A1 address,
                    // not just the Date-to-Narration block.
                    entireRow = range.EntireRow;

                    DeleteRow(entireRow.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing]);
                }

            }
            finally
            {
                if(entireRow != null)
                {
                    Marshal.ReleaseComObject(entireRow);
                }
            }
        }

        /// <summary>
        /// Reads the number cell on the first row of the range and casts Value2 to double. The cell
        /// must therefore hold a number.
        /// </summary>
        private double GetJournalNumberFromRange(Range range)
        {
            Range cellNumber = null;

            try
            {
                double row = range.Row;

                cellNumber = WS.Cells[row, this.NumberCol];

                return (double)cellNumber.Value2;
            }
            finally
            {
                if(cellNumber != null)
                {
                    Marshal.ReleaseComObject(cellNumber);
                }
            }
        }

        /// <summary>
        /// After a Yes, blanks the journal's cells but leaves its number in place with
        /// strikethrough, then calls HideShowRows on the range. After a No, it explains why nothing
        /// changed.
        /// </summary>
        private void FormatRangeAsDeletedWithConfirmation(Range range)
        {
            Font rngFont = null;
            Range cellNumber = null;

            try
            {
                if (MessageBox.Show(string.Format("Have you manually deleted the journal from within your accounting software?  {0}Note: The journal will only be removed from the journal sheet in the workpapers", Environment.NewLine),
                      "Delete Journal",
                      MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {


                    double row = range.Row;

                    cellNumber = WS.Cells[row, this.NumberCol];

                    // The number is read before ClearContents because clearing erases it whenever
                    // the number column lies inside the range. It is written back as text.
                    string journalNumber = cellNumber.Value2.ToString();

                    range.ClearContents();

                    cellNumber.Value2 = journalNumber;

                    rngFont = cellNumber.Font;

                    rngFont.Strikethrough = true;

                    this.HideShowRows(range.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing], true, false);
                }
                else
                {
                    MessageBox.Show("Journal not deleted.  Delete the journal from within your accounting software and try again.", "Delete Journal",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            finally
            {
                if(rngFont != null)
                {
                    Marshal.ReleaseComObject(rngFont);
                }

                if(cellNumber != null)
                {
                    Marshal.ReleaseComObject(cellNumber);
                }
            }
        }

        /// <summary>
        /// Runs the base selection handling, then enables the workbook's delete button only when
        /// the new selection starts on a coded journal row.
        /// </summary>
        public void HandleSelectionChange(Microsoft.Office.Interop.Excel.Range range)
        {
            base.HandleSelectionChange(range);
            thisWorkbook.btnDeleteJournal.Enabled = CheckIsJournalSelected(range);
        }//Close Void HandleSelectionChange

        /// <summary>
        /// Clears any data validation on rg. Only for a "Xero - API" workbook that has data does it
        /// add a list restricting entries to codes in column A of the COA sheet.
        /// </summary>
        public void AddValidationList_XeroGL(Microsoft.Office.Interop.Excel.Range rg)
        {
            SheetProtect sheetProtect = new SheetProtect(this);
            ValidationList valList = new ValidationList(rg);

            sheetProtect.CheckProtection();
            //Delete any validation currently in place.  This will allow us to replace it with the right list
            valList.Delete();
            if (this.thisWorkbook.GetSystemType() == "Xero - API" && this.thisWorkbook.WorkbookHasData())
            {
                EWSBaseSheet cs = new EWSBaseSheet("COA");
                double lastUsedRow = cs.GetLastUsedRowInRange("A:A", 0, 0);

                valList.ErrorTitle = "Unexpected GL code";
                valList.ErrorMessage = "Code must exist in Xero chart of accounts for this client";
                // Example: if the last used row of COA column A is 150, the source is
                // "=COA!$A$2:$A$150", which skips the header in row 1.
                valList.SourceRange = string.Format("=COA!$A$2:$A${0}", lastUsedRow);
                valList.Add();
                
            }
            sheetProtect.Reprotect(false);
        }
        /// <summary>
        /// Returns the Date-to-Narration block of the journal containing the top row of range. It
        /// returns null when the row is not a coded journal row or when any COM call fails.
        /// </summary>
        public Microsoft.Office.Interop.Excel.Range GetSelectedJournalRange(Microsoft.Office.Interop.Excel.Range range)
        {
            Range jnlRange = null, cell = null, firstCell = null, lastCell = null;
            try
            {
                if (CheckIsJournalSelected(range))
                {
                    double topRow = range.Row;
                    cell = WS.Cells[topRow, this.CodeCol]; //On the row with the code in the selected range
                    // Walks up from the selected row while the code cell is filled and below the
                    // title row. The first empty or title row marks the row above the journal.
                    while (cell.Value2 != null && cell.Row > this.AboveTblRow)//While there's a code in the cell and it's below the table title
                    {
                        // Each cell wrapper is released before the variable is reassigned, because
                        // the finally block can only release the last one.
                        Marshal.ReleaseComObject(cell);//Let go of the RCW
                        topRow--;//Go up a row
                        cell = WS.Cells[topRow, this.CodeCol]; //and assign the next cell up.
                    }//Close While
                    // Example: with codes in rows 10 to 14 and row 12 selected, the walk stops at
                    // empty row 9, so the journal starts at row 10.
                    double topJournalRow = cell.Row + 1;

                    Marshal.ReleaseComObject(cell);
                    cell = null;

                    double bottomRow = range.Row;//The row we are passing in

                    cell = WS.Cells[bottomRow, this.CodeCol];
                    // Walks down while the code cell is filled and the row is no lower than
                    // UnderTblRow. The row where this walk stops becomes the last row of the
                    // returned range.
                    while (cell.Value2 != null && cell.Row <= this.UnderTblRow)//While there's a code in the cell and it's not past the last table row
                    {
                        Marshal.ReleaseComObject(cell);
                        bottomRow++;
                        cell = WS.Cells[bottomRow, this.CodeCol];
                    }//Close While
                    double bottomJournalRow = cell.Row;

                    Marshal.ReleaseComObject(cell);
                    cell = null;


                    firstCell = WS.Cells[topJournalRow, DateCol];
                    lastCell = WS.Cells[bottomJournalRow, NarrationCol];
                    // Builds the range from the A1 addresses of its corner cells. The caller owns
                    // the returned Range and must release it.
                    jnlRange = this.WS.Range[string.Format("{0}:{1}", firstCell.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing], lastCell.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing]), Type.Missing];
                    return jnlRange;
                }
                else
                {
                    return jnlRange;
                }
            }
            catch
            {
                return jnlRange;
            }
            finally
            {
                if(cell != null)
                {
                    Marshal.ReleaseComObject(cell);
                }

                if(firstCell != null)
                {
                    Marshal.ReleaseComObject(firstCell);
                }

                if(lastCell != null)
                {
                    Marshal.ReleaseComObject(lastCell);
                }
            }
        }

        /// <summary>
        /// True only when journal columns were found, the top row of range is strictly between the
        /// title and under-table rows, and that row's code cell is not empty. Any COM error gives
        /// false.
        /// </summary>
        public bool CheckIsJournalSelected(Microsoft.Office.Interop.Excel.Range range)
        {
            Range cell = null;

            try
            {
                if (DateCol > 0)
                {
                    if (range.Row > AboveTblRow && range.Row < UnderTblRow)//Inside the journal table
                    {
                        cell = WS.Cells[range.Row, CodeCol];
                        if (cell.Value2 != null)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
            catch
            {
                return false;
            }
            finally
            {
                if (cell != null)
                {
                    Marshal.ReleaseComObject(cell);
                }
            }
        }

        /// <summary>
        /// Inserts blank journal rows at LastJournalRow. It copies the rows of the NewRows name
        /// when that name exists, and otherwise inserts 21 copies of the row at LastJournalRow.
        /// </summary>
        public void AddJournalRows()
        {
            Range namedRange = null;
            Range entireRow = null;
            SheetProtect sheetProtect = null;

            try
            {
                // Protection is lifted here and restored on both the success and error paths.
                // Events and screen updating come back on in finally.
                sheetProtect = new SheetProtect(this);
                
                sheetProtect.CheckProtection();

                Functions.Events_ScreenUpdating(false);

                if (CheckIfRangeExists("NewRows"))//Test In Case There Is No NewRows Range
                {
                    namedRange = WS.Range["NewRows", Type.Missing];
                    entireRow = namedRange.EntireRow;

                    this.CopyAndInsertRow(entireRow.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing], LastJournalRow);

                }
                else
                {
                    // The loop runs for i from 0 to 20, which is 21 insertions.
                    for (int i = 0; i <= 20; i++)
                    {
                        this.CopyAndInsertRow(LastJournalRow, LastJournalRow);
                    }
                }

                sheetProtect.Reprotect(false);
            }
            catch (Exception ex)
            {
                // The null check covers a failure in the SheetProtect constructor itself.
                sheetProtect?.Reprotect(false);
                ErrorMessage oError = new ErrorMessage("An error has occurred while trying to add rows to this journal sheet. " + ErrorMessages.ContactSupport, ex.Message);
                oError.ShowDialog();
                ErrorLog newErr = new ErrorLog(ex, false);
            }
            finally
            {
                Functions.Events_ScreenUpdating(true);

                if (entireRow != null)
                {
                    Marshal.ReleaseComObject(entireRow);
                }

                if (namedRange != null)
                {
                    Marshal.ReleaseComObject(namedRange);
                }

            }
        }

        /// <summary>
        /// Refreshes the cell values in the rCodes range. When the name is missing, it tells the
        /// user to re-add the sheet from the Workbench instead of failing.
        /// </summary>
        public void RefreshCodesAll()
        {
            Range codes = null;

            try
            {
                if (CheckIfRangeExists("rCodes"))
                {
                    codes = WS.Range["rCodes", Type.Missing];
                    this.RefreshCellValues(codes);
                }
                else
                {
                    MessageBox.Show("Unable to refresh codes.  Try manually deleting this journal sheet (right click > delete tab) and re-adding from the Workbench to make sure you are using the most up-to-date version.",
                                    "Check version", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            finally
            {
                if(codes != null)
                {
                    Marshal.ReleaseComObject(codes);
                }
            }
        }
    }
}
