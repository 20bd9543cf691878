/*
 * Wraps one Excel worksheet behind helpers that read and write cells, copy and insert rows and
 * columns, hide and show rows, columns and the sheet itself, look up rows by value, name ranges,
 * sort and apply formats. Both constructors first run the virtual Assignments, which takes the
 * workbook wrapper and the Excel application from AddinModule.CurrentInstance, and only then set
 * WS, so whatever Assignments sets up is in place before a sheet is attached. Most helpers resolve
 * an address or defined name through WS.Range, hold each intermediate COM object in a local, and
 * release those locals in a finally block, so references are let go even when Excel throws. Many
 * lookups catch errors and answer 0, an empty string or false, while others let the exception
 * reach the caller. The Handle methods, InsertRow and DeleteRow are empty virtual methods that
 * derived sheets can override.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Linq;


namespace LorraRex
{
    public class BaseSheet
    {
        /// <summary>
        /// The wrapped worksheet. The WS setter releases it when a new one is assigned, and the
        /// finalizer releases it only when cleanUpWS is true.
        /// </summary>
        private Worksheet ws;

        /// <summary>
        /// releaseWS decides whether the finalizer releases the worksheet; with the default false
        /// the caller stays responsible for pWS. WS is assigned last, after Assignments, and since
        /// ws is still null at that point the setter has nothing earlier to release.
        /// </summary>
        public BaseSheet(Worksheet pWS, bool releaseWS = false)
        {
            this.cleanUpWS = releaseWS;

            Assignments();

            WS = pWS;
        }

        /// <summary>
        /// Looks the sheet up by name in thisWorkbook.WSheets, which only works because Assignments
        /// has already filled thisWorkbook. cleanUpWS is forced to true because the worksheet
        /// object comes from this lookup rather than from the caller.
        /// </summary>
        public BaseSheet(string sheetName)
        {
            cleanUpWS = true;

            Assignments();

            WS = thisWorkbook.WSheets[sheetName];

        }

        /// <summary>
        /// Fills the two shared references the other members lean on: thisWorkbook for sheet
        /// lookup, data checks and names, and ExcelApp for copy mode, Intersect, worksheet
        /// functions and screen updating. An override that skips these assignments leaves both
        /// null, and the string constructor would then fail on thisWorkbook.
        /// </summary>
        public virtual void Assignments()
        {
            thisWorkbook = AddinModule.CurrentInstance.wsWorkpapers;

            ExcelApp = AddinModule.CurrentInstance.ExcelApp;
        }

        //Destructor
        ~BaseSheet()
        {
            // clean up the worksheet object if it was assigned
            if (ws != null && cleanUpWS)
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ws);
        }

        /// <summary>
        /// Setting a worksheet releases whichever one was held before, whatever cleanUpWS says, so
        /// a caller should stop using the old object once it has been replaced here.
        /// </summary>
        public Worksheet WS
        {
            get
            {
                return ws;
            }
            set
            {
                // clean up anything previously assigned
                if (ws != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(ws);
                ws = value;
            }
        }

        /// <summary>
        /// Set by Assignments; used for CutCopyMode, Intersect, WorksheetFunction and
        /// ScreenUpdating.
        /// </summary>
        public _Application ExcelApp { get; set; }

        /// <summary>
        /// Set by Assignments; supplies WSheets for the name constructor, WorkbookHasData for
        /// ForceCalculation and the Names collection used by AssignNameToColumn.
        /// </summary>
        public BaseWorkbook thisWorkbook { get; set; }

        /// <summary>
        /// Written by HideShowSheet on each attempt with the visibility the sheet had before that
        /// call changed anything.
        /// </summary>
        public bool wasVisible { get; set; }

        /// <summary>
        /// Replaced with a new PageBreakSetter each time SetPageBreaks finds the SectionIDCol
        /// range; otherwise it keeps its last value.
        /// </summary>
        public PageBreakSetter pageBreakSetter { get; set; }

        /// <summary>
        /// Consecutive failure count for HideShowSheet; set back to 0 after a success or after the
        /// error has been logged.
        /// </summary>
        public int tryCount { get; set; }

        /// <summary>
        /// Read only by the finalizer: true means the finalizer releases ws.
        /// </summary>
        public bool cleanUpWS { get; set; }

        /// <summary>
        /// Copies one or more whole rows and inserts the copy above rowToInsertAbove, whose default
        /// of 0 means directly above the copied rows. rowToCopy is either a string address or name,
        /// or a value the Rows indexer accepts, such as a row number. Example: rowToCopy 5 with the
        /// default inserts a copy of row 5 at row 5 and pushes the original down to row 6. Copy
        /// mode is switched off and every COM object released in the finally block, even if the
        /// insert fails.
        /// </summary>
        public void CopyAndInsertRow<T>(T rowToCopy, double rowToInsertAbove = 0)
        {
            Range rg = null;
            Range newrange = null;
            Range sourceRow = null;
            Range rngInsert = null;
            Range rCells = null;
            Range rows = null;
            Range hdn = null;

            try
            {

                rows = WS.Rows;

                // The check is on the runtime type name, so a string goes through WS.Range and can
                // be a name or a multi-row address such as "B5:B7" (expanded to rows 5 to 7),
                // while any other value indexes Rows directly.
                if (rowToCopy.GetType().Name == "String")
                {
                    rCells = WS.Range[rowToCopy];
                    rg = rCells.EntireRow;
                }

                else
                    rg = rows[rowToCopy];

                // The height to restore is taken from the row directly above the first copied row,
                // not from the copied row itself; copying row 12 reads the height of row 11.
                sourceRow = rows[rg.Row - 1];

                //1.  Get the height of the row to be copied and then made the same.

                double height = sourceRow.RowHeight;

                // Zero means the copy lands where rg starts, pushing the source rows down by the
                // number of rows copied.
                if (rowToInsertAbove == 0)
                    rowToInsertAbove = rg.Row;

                // newrange is the row the copy is inserted at. rg.Copy() inside the Insert call
                // puts the rows into copy mode, so Insert places the copied rows there rather than
                // blank ones and shifts everything from that row down.
                newrange = rows[rowToInsertAbove];

                // Clears the contents and formats of cell A2 on this sheet on every call, before
                // the insert; ClearCell swallows any error it meets.
                ClearCell("A2");

                //2.  Insert the row
                newrange.Insert(XlInsertShiftDirection.xlShiftDown, rg.Copy());


                //3.  Assign a rngInsert variable for the rowToCopy.
                rngInsert = rows[rowToInsertAbove];



                //4.  Copy formatting
                for (int i = 0; i < rg.Rows.Count; i++)
                {
                    // The loop walks the newly inserted rows, offset i from the first inserted
                    // row, for as many rows as rg has. Copying a 3-row range to row 10 visits rows
                    // 10, 11 and 12, and each is unhidden even if its source row was hidden.
                    hdn = rngInsert.Offset[i];
                    hdn.Hidden = false;

                    // Only rows collapsed below 1 point get the saved height; rows that already
                    // have a height keep what the copy gave them. A hidden source row copied at
                    // height 0 comes back at the height of the row above the source.
                    if (hdn.RowHeight < 1)
                        hdn.RowHeight = height;

                    // A new Range is obtained on each pass, so each one is released before the
                    // next pass.
                    if (hdn != null)
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(hdn);
                }
            }
            finally
            {


                // rg.Copy() left Excel in copy mode; setting CutCopyMode to 0 ends it. Doing this
                // in finally means copy mode is cleared even when a step above throws.
                ExcelApp.CutCopyMode = 0;
                if (rg != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rg);
                if (newrange != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(newrange);
                if (sourceRow != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(sourceRow);
                if (rngInsert != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngInsert);
                if (rCells != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rCells);
                if (rows != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rows);
                if (hdn != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(hdn);
            }
        }

        /// <summary>
        /// Inserts a copy of column columnToCopy (1-based) directly to its left, pushing the
        /// original one column right. Errors are not caught; the finally block still clears copy
        /// mode and releases each range.
        /// </summary>
        public void CopyAndInsertColumn(double columnToCopy)
        {
            Range cols = null;
            Range rg = null;
            Range rgRtn = null;

            try
            {

                cols = WS.Columns;
                // As with rows, rg.Copy() inside the Insert call puts the column into copy mode,
                // so Insert places the copied column rather than a blank one.
                rg = cols[columnToCopy].EntireColumn;


                //2.  Insert the column
                rg.Insert(XlInsertShiftDirection.xlShiftToRight, rg.Copy());

                //3.  Unhide the inserted column
                rgRtn = rg.Offset[0, -1];
                // After the insert, rg still points at the original column, now one place to the
                // right, so the offset of -1 is the new copy. Copying column 4 puts the copy in D
                // and the original in E; rgRtn is D and is unhidden, even when column 4 was
                // hidden.
                rgRtn.Hidden = false;



            }
            finally
            {

                ExcelApp.CutCopyMode = 0;
                if (cols != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cols);
                if (rg != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rg);
                if (rgRtn != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rgRtn);
            }
        }

        /// <summary>
        /// Copies the column or columns that rangeWithColsToCopy spans and inserts them to the left
        /// of the column holding rangeWithColToInsertBefore. Both arguments go through WS.Range, so
        /// they can be addresses or names. The source columns are shown for the copy and hidden
        /// again afterwards, so they end up hidden even if they were visible before the call.
        /// </summary>
        public void CopyAndInsertColumn_NamedRange(string rangeWithColsToCopy, string rangeWithColToInsertBefore)
        {
            Range sourceCol = null;
            Range newcol = null;
            Range cll = null;
            Range rg = null;
            Range rCells = null;
            Range rngInsert = null;

            try
            {


                sourceCol = WS.Range[rangeWithColsToCopy];
                rg = sourceCol.EntireColumn;
                rg.Hidden = false; //ensure source is not hidden column

                // The target column is taken before the insert; the inserted columns push it
                // right, so they sit immediately to its left. Example: source column H and target
                // "D5" put the copy in D and move the old D to E.
                cll = WS.Range[rangeWithColToInsertBefore];
                newcol = cll.EntireColumn;


                //2.  Insert the column
                newcol.Insert(XlInsertShiftDirection.xlShiftToRight, rg.Copy());


                // rg still refers to the source columns, which have moved right if they lay at or
                // after the target column, so the intended columns are the ones hidden again.
                rg.Hidden = true;


            }
            finally
            {

                ExcelApp.CutCopyMode = 0;
                if (sourceCol != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(sourceCol);
                if (newcol != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(newcol);
                if (cll != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cll);
                if (rg != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rg);
                if (rCells != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rCells);
                if (rngInsert != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngInsert);

            }
        }


        /// <summary>
        /// Clears values, formulas and formats of the given cell or range. Any error, such as an
        /// unknown name, is caught and ignored, so callers get no sign of failure.
        /// </summary>
        public void ClearCell(string cellRef)
        {
            Range rCells = null;
            try
            {

                rCells = WS.Range[cellRef];
                rCells.Clear();
            }
            catch
            {

            }
            finally
            {
                if (rCells != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rCells);
            }
        }

        /// <summary>
        /// Does nothing in this class; derived sheets can override it.
        /// </summary>
        public virtual void InsertRow(int rowToInsertAbove)
        {

        }

        /// <summary>
        /// Does nothing in this class; derived sheets can override it with their own handling of
        /// rownumber.
        /// </summary>
        public virtual void DeleteRow<T>(T rownumber)
        {

        }

        /// <summary>
        /// Copies only the formats of the cell directly above onto cll, going through the clipboard
        /// with Copy and PasteSpecial. A cell in row 1 has no row above, so Offset fails and the
        /// exception reaches the caller. Copy mode is cleared only when the paste succeeds, since
        /// that step is not in the finally block.
        /// </summary>
        public void CopyFormatFromCellAbove(Range cll)
        {
            Range rngAbove = null;

            try
            {

                rngAbove = cll.Offset[-1, 0];

                //copy top
                rngAbove.Copy();

                cll.PasteSpecial(XlPasteType.xlPasteFormats);
                ExcelApp.CutCopyMode = 0;



            }
            finally
            {

                if (rngAbove != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngAbove);

            }
        }

        /// <summary>
        /// Mirror of CopyFormatFromCellAbove using the cell directly below; a cell on the sheet's
        /// last row has none. Again, copy mode is cleared only when the paste succeeds.
        /// </summary>
        public void CopyFormatFromCellBelow(Range cll)
        {
            Range rngBelow = null;


            try
            {

                rngBelow = cll.Offset[1, 0];

                //copy bottom
                rngBelow.Copy();

                cll.PasteSpecial(XlPasteType.xlPasteFormats);
                ExcelApp.CutCopyMode = 0;

            }
            finally
            {

                if (rngBelow != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngBelow);

            }
        }

        /// <summary>
        /// Replaces every conditional format on rg with one expression rule that sets the font
        /// colour wherever formula is true. formula is an Excel formula written for the top-left
        /// cell of rg, such as "=$C2&gt;0", and its relative parts shift for the other cells.
        /// colour is an Excel colour value with red in the low byte, so 255 gives red.
        /// </summary>
        public void ApplyConditionalFormattingFontColor(Range rg, long colour, string formula)
        {
            FormatConditions fcs = null;
            FormatCondition fc = null;

            try
            {

                fcs = rg.FormatConditions;
                // Deleting first means repeated calls do not stack rules; after Add, the
                // collection holds only the new condition.
                fcs.Delete();
                fcs.Add(XlFormatConditionType.xlExpression, Type.Missing, formula, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                // The condition just added is the last one, so it is fetched by index Count.
                fc = fcs[fcs.Count];
                fc.Font.Color = colour;

            }
            finally
            {

                if (fc != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(fc);
                if (fcs != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(fcs);

            }

        }

        /// <summary>
        /// Returns the top-left cell of the range as text, "" when that cell is empty, and "" on
        /// any error such as an unknown name. Value2 gives raw values, so a date comes back as its
        /// serial number and a currency amount as a plain number.
        /// </summary>
        public string GetRangeValue(string rangeName)
        {
            Range rng = null;
            Range rCells = null;
            Range cll = null;

            try
            {

                rng = WS.Range[rangeName];
                rCells = rng.Cells;

                cll = rCells[1, 1];

                // ToString on a number follows the current culture, so 2.5 may read "2,5" on some
                // systems.
                return (cll.Value2 != null) ? cll.Value2.ToString() : string.Empty;
            }
            catch
            {
                return "";
            }
            finally
            {
                if (rng != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rng);

                if (cll != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cll);

                if (rCells != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rCells);


            }
        }

        /// <summary>
        /// Same as GetRangeValue but for the cell at row and col, both 1-based; a row or column of
        /// 0 throws inside the try and yields "". It reads through the ws field rather than WS,
        /// which hold the same object.
        /// </summary>
        public string GetRangeValue_R1C1(double row, double col)
        {

            Range rng = null;
            Range rCells = null;
            Range cll = null;

            try
            {

                rng = ws.Cells[row, col];

                rCells = rng.Cells;

                cll = rCells[1, 1];

                return (cll.Value2 != null) ? cll.Value2.ToString() : string.Empty;
            }
            catch
            {
                return "";
            }
            finally
            {
                if (rng != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rng);

                if (cll != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cll);

                if (rCells != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rCells);
            }
        }

        /// <summary>
        /// Writes value into the range found by rangeName, moved by offSetRow rows and offSetColumn
        /// columns. With a multi-cell range, every cell of the moved range gets the same value.
        /// Example: "Total" on B10 with offsets 1 and 0 writes into B11. Errors are not caught.
        /// </summary>
        public void SetRangeValue<T>(T value, string rangeName, double offSetRow = 0, double offSetColumn = 0)
        {
            Range rng = null;
            Range rCells = null;

            try
            {

                rng = WS.Range[rangeName];
                rCells = rng.Offset[offSetRow, offSetColumn];
                rCells.Value2 = value;
            }
            finally
            {
                if (rng != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rng);

                if (rCells != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rCells);
            }
        }

        /// <summary>
        /// Writes value into the single cell at row and column, both 1-based; errors are not
        /// caught.
        /// </summary>
        public void SetRangeValue_R1C1<T>(T value, double row, double column)
        {
            Range rng = null;

            try
            {

                rng = ws.Cells[row, column];

                rng.Value2 = value;
            }
            finally
            {
                if (rng != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rng);
            }
        }

        /// <summary>
        /// Sets a formula on the named range, preferring Formula2, where Excel treats the text as a
        /// dynamic array formula; Formula, used as the fallback, reads the same text with implicit
        /// intersection instead.
        /// </summary>
        public void SetRangeFormula(string formula, string rangeName)
        {
            Range rg = null;


            try
            {
                //Formula2 is not available on older interop versions, so it is set through reflection
                rg = WS.Range[rangeName];

                // Any exception from this call, whether the property cannot be bound or Excel
                // rejects the formula, sends control to the catch, which tries again through
                // Formula.
                rg.GetType().InvokeMember("Formula2", System.Reflection.BindingFlags.SetProperty, null, rg, new object[] { formula });

            }
            catch
            {
                //try older method
                rg.Formula = formula;
            }
            finally
            {

                if (rg != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rg);

            }

        }

        /// <summary>
        /// Sets a formula on the cell at row and column. Only the position is numeric: Formula
        /// expects A1-style formula text such as "=SUM(A1:A5)". Errors reach the caller.
        /// </summary>
        public void SetRangeFormula_R1C1(string formula, double row, double column)
        {
            Range rng = null;

            try
            {

                rng = ws.Cells[row, column];
                rng.Formula = formula;
            }
            finally
            {
                if (rng != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rng);

            }
        }

        /// <summary>
        /// True when the range named by range1 and range2 share at least one cell;
        /// Application.Intersect returns null when they do not. Any error, such as an unknown name
        /// or ranges on different sheets, gives false.
        /// </summary>
        public bool CheckIntercept(string range1, Range range2)
        {
            Range rngOne = null;

            try
            {
                rngOne = WS.Range[range1];

                if (ExcelApp.Intersect(rngOne, range2) != null)
                    return true;
                else
                    return false;

            }
            catch
            {
                return false;
            }
            finally
            {


                if (rngOne != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngOne);

            }

        }

        /// <summary>
        /// Does nothing in this class, like the other Handle methods; derived sheets can override
        /// them.
        /// </summary>
        public virtual void HandleSheetActivate()
        {

        }

        public virtual void HandleHyperlinkClick(Range range)
        {

        }

        /// <summary>
        /// Does nothing, and because it is not virtual a derived sheet can only hide it with new,
        /// not override it.
        /// </summary>
        public void ViewSDocsHeader()
        {

        }

        public virtual void HandleSheetUpdate(Range range)
        {

        }

        public virtual void HandleSheetUpdate_Basic(Range range)
        {

        }

        public virtual void HandleSelectionChange(Range range)
        {

        }

        /// <summary>
        /// Hides or shows every row of the named range; an unknown name does nothing. With Toggle,
        /// the first row's state decides for all: if the range's first row is visible, every row
        /// becomes hidden, so a mixed range ends up uniform. Errors are handed to ErrorLog rather
        /// than thrown.
        /// </summary>
        public void HideShowRows(string RangeName, bool Hide = false, bool Toggle = false)
        {
            Range rngRow = null;
            Range rng = null;
            Range rows = null;

            try
            {

                if (CheckIfRangeExists(RangeName))
                {

                    rng = WS.Range[RangeName];

                    rows = rng.Rows;

                    if (Toggle)
                    {
                        rngRow = rows[1];
                        Hide = !rngRow.Hidden;
                    }

                    rows.Hidden = Hide;
                }
            }
            catch (Exception ex)
            {
                new ErrorLog(ex, false);
            }
            finally
            {

                if (rng != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rng);
                if (rows != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rows);
                if (rngRow != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngRow);
            }

        }

        /// <summary>
        /// The same for one sheet row, 1-based. Toggle flips that row's own hidden state, and
        /// errors go to ErrorLog.
        /// </summary>
        public void HideShowRow(double rowNum, bool Hide = false, bool Toggle = false)
        {
            Range rows = null;
            Range rngRow = null;


            try
            {

                rows = WS.Rows;
                rngRow = rows[rowNum];

                if (Toggle)
                {

                    Hide = !rngRow.Hidden;
                }

                rngRow.Hidden = Hide;
            }
            catch (Exception ex)
            {
                new ErrorLog(ex, false);
            }
            finally
            {

                if (rows != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rows);
                if (rngRow != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngRow);

            }

        }

        /// <summary>
        /// Shows the first NumberOfRows rows of the range and hides the rest. Example: a 10-row
        /// range with NumberOfRows 3 leaves its rows 1 to 3 visible and hides 4 to 10; with 0,
        /// every row is hidden. Errors go to ErrorLog, and rows already changed stay changed.
        /// </summary>
        public void ShowRowsForPartRange(string RangeName, int NumberOfRows)
        {

            Range rng = null;
            Range rows = null;
            Range rngRow = null;
            int count;


            try
            {


                rng = WS.Range[RangeName];

                rows = rng.Rows;

                count = rows.Count;

                for (int i = 1; i <= NumberOfRows; i++)
                {
                    rngRow = rows[i];
                    rngRow.Hidden = false;

                    if (rngRow != null)
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(rngRow);


                }

                for (int i = NumberOfRows + 1; i <= count; i++)
                {
                    rngRow = rows[i];
                    rngRow.Hidden = true;

                    if (rngRow != null)
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(rngRow);
                }
            }
            catch (Exception ex)
            {
                new ErrorLog(ex, false);

            }
            finally
            {
                if (rng != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rng);
                if (rows != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rows);
                if (rngRow != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngRow);

            }
        }

        /// <summary>
        /// Sets page breaks only when the sheet has a range named SectionIDCol; GetColumnOfRange
        /// answers 0 when that name is missing, and then nothing happens. Otherwise a new
        /// PageBreakSetter receives WS and that column number and is kept in pageBreakSetter.
        /// </summary>
        public void SetPageBreaks()
        {
            int oCol = GetColumnOfRange("SectionIDCol");

            if (oCol != 0)
            {
                pageBreakSetter = new PageBreakSetter(WS, oCol);
                pageBreakSetter.SetPageBreaks();
            }
        }

        /// <summary>
        /// Excel rejects an invalid or duplicate sheet name with an exception, which reaches the
        /// caller.
        /// </summary>
        public void RenameSheet(string newName)
        {
            WS.Name = newName;
        }

        /// <summary>
        /// Shows the sheet or hides it, with very choosing xlSheetVeryHidden, which the Excel
        /// interface cannot unhide, over plain hidden. Only xlSheetVisible counts as visible, so a
        /// call to hide a sheet that is already hidden changes nothing, even with very set.
        /// </summary>
        public void HideShowSheet(bool show, bool very = false)
        {

            try
            {


                wasVisible = (WS.Visible == XlSheetVisibility.xlSheetVisible) ? true : false;

                if (show != wasVisible)
                {
                    if (show)
                        WS.Visible = XlSheetVisibility.xlSheetVisible;
                    else if (very)
                        WS.Visible = XlSheetVisibility.xlSheetVeryHidden;
                    else
                        WS.Visible = XlSheetVisibility.xlSheetHidden;
                }
                // Reaching here means the change worked, so the failure count starts fresh for the
                // next call.
                tryCount = 0;
            }
            catch (Exception ex)
            {
                // On failure the method calls itself again at once, with no pause. tryCount
                // reaches 11 on the eleventh consecutive failure, so there are 11 attempts in all
                // before the error is logged and the count reset; the exception itself is never
                // rethrown.
                tryCount++;
                if (tryCount <= 10)
                    HideShowSheet(show, very);
                else
                {
                    tryCount = 0;
                    new ErrorLog(ex, false);
                }
            }
        }

        /// <summary>
        /// Returns the sheet row of the first exact match of value, or 0 when nothing matches or
        /// any error occurs. With col above 0 the whole column col is searched and range is
        /// ignored. MATCH gives a 1-based position, so the first row is added and 1 taken off.
        /// Example: range "B10:B20" with the value in its third cell gives 3 + 10 - 1 = 12; for a
        /// whole column the first row is 1, so the position is the row.
        /// </summary>
        public double GetRowNumberForValue<T>(string range, T value, int col = 0)
        {
            Range rngVal = null;
            Range rngRow = null;
            Range rngRowFirst = null;


            WorksheetFunction oWorksheetfunct = null;
            Range oColumns = null;

            try
            {

                oColumns = WS.Columns;

                if (col > 0)

                    rngVal = oColumns[col];

                else
                    rngVal = WS.Range[range];

                rngRow = rngVal.Rows;
                rngRowFirst = rngRow[1];


                double y = rngRowFirst.Row;

                oWorksheetfunct = ExcelApp.WorksheetFunction;

                // MATCH with match type 0 needs a single row or column; WorksheetFunction.Match
                // throws when nothing is found, and the catch turns that into 0.
                return oWorksheetfunct.Match(value, rngVal, 0) + y - 1;
            }
            catch
            {
                return 0;
            }
            finally
            {

                if (rngVal != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngVal);
                if (rngRow != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngRow);
                if (rngRowFirst != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngRowFirst);
                if (oWorksheetfunct != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oWorksheetfunct);
                if (oColumns != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oColumns);
            }
        }

        /// <summary>
        /// Top row of the named range, or 0 when the name cannot be resolved.
        /// </summary>
        public double GetRowNumberForRange(string rangeName)
        {

            Range rng = null;

            try
            {
                rng = WS.Range[rangeName];
                return rng.Row;
            }
            catch
            {
                return 0;
            }
            finally
            {

                if (rng != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rng);
            }
        }

        /// <summary>
        /// Returns the row of the lowest non-empty cell, or 0 when every cell is empty. With
        /// colnumber above 0 the whole column colnumber is used; otherwise the named range is moved
        /// offset columns to the right. Errors are not caught.
        /// </summary>
        public double GetLastUsedRowInRange(string RangeName, int offset = 0, int colnumber = 0)
        {
            Range rng = null;
            Range foundcell = null;
            Range rngRows = null;
            Range firstCell = null;
            Range rngCells = null;
            Range cols = null;

            try
            {
                cols = WS.Columns;

                if (colnumber > 0)

                    rng = cols[colnumber];

                else
                {
                    rng = WS.Range[RangeName].Offset[0, offset];
                }

                rngCells = rng.Cells;
                rngRows = rng.Rows;
                firstCell = rngCells[1, 1];

                // Starting after the first cell and searching backwards by rows wraps round to the
                // end of the range, so the first hit is the last used row. Looking in formulas
                // also counts cells whose formula shows nothing. Example: A5:A50 with data down to
                // A32 gives 32.
                foundcell = rng.Find("*", firstCell, LookIn: XlFindLookIn.xlFormulas, LookAt: XlLookAt.xlPart,
                    SearchOrder: XlSearchOrder.xlByRows, SearchDirection: XlSearchDirection.xlPrevious);

                return (foundcell == null) ? 0 : foundcell.Row;
            }
            finally
            {

                if (rng != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rng);
                if (foundcell != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(foundcell);
                if (rngRows != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngRows);
                if (firstCell != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(firstCell);
                if (rngCells != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngCells);
                if (cols != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cols);
            }
        }

        /// <summary>
        /// Returns the column of the last non-empty cell in a row, found by moving left from the
        /// row's final column as End does. Example: data in A to F gives 6, and an empty row gives
        /// 1. If the final column itself holds a value, End moves away from it, so that column is
        /// not the one returned.
        /// </summary>
        public double GetLastUsedColumnInRow(double rowNumber)
        {
            Range rng = null;
            Range foundcell = null;
            Range rngcell = null;
            Range rngRow = null;
            Range fndCols = null;
            Range rows = null;


            try
            {

                rows = WS.Rows;

                rng = rows[rowNumber];
                rngRow = rng.Cells;
                fndCols = rng.Columns;

                // fndCols.Count is the number of columns in a whole row, the sheet's width, so
                // rngcell is the row's last cell.
                rngcell = rngRow[1, fndCols.Count];
                foundcell = rngcell.End[XlDirection.xlToLeft];

                return foundcell.Column;
            }
            finally
            {

                if (rng != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rng);
                if (foundcell != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(foundcell);
                if (rngcell != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngcell);
                if (rngRow != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngRow);
                if (fndCols != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(fndCols);
                if (rows != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rows);
            }
        }

        /// <summary>
        /// Returns the column of the first non-empty cell in a row. If column A holds a value the
        /// answer is 1; otherwise End to the right from A stops at the first filled cell, so data
        /// starting in D gives 4. An empty row gives the sheet's last column number.
        /// </summary>
        public double GetFirstUsedColumnInRow(double rowNumber)
        {
            Range rng = null;
            Range foundcell = null;
            Range rngcell = null;
            Range rngRow = null;
            Range fndCols = null;
            Range rows = null;


            try
            {

                rows = WS.Rows;

                rng = rows[rowNumber];
                rngRow = rng.Cells;
                fndCols = rng.Columns;

                rngcell = rngRow[1, 1];
                foundcell = rngcell.End[XlDirection.xlToRight];

                return rngcell.Value2 != null ? rngcell.Column : foundcell.Column;
            }
            finally
            {

                if (rng != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rng);
                if (foundcell != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(foundcell);
                if (rngcell != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngcell);
                if (rngRow != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngRow);
                if (fndCols != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(fndCols);
                if (rows != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rows);
            }
        }

        /// <summary>
        /// Deletes the whole column or columns that colRange selects in WS.Columns, such as a
        /// number or column letters, and shifts later columns left. Errors reach the caller.
        /// </summary>
        public void DeleteCols<T>(T colRange)
        {
            Range rg = null;
            Range cols = null;

            try
            {
                cols = WS.Columns;
                rg = cols[colRange];
                rg.EntireColumn.Delete();
            }
            finally
            {

                if (rg != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rg);
                if (cols != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cols);
            }
        }

        /// <summary>
        /// Inserts blank whole columns at colRange, pushing the columns already there to the right.
        /// Errors reach the caller.
        /// </summary>
        public void InsertCols<T>(T colRange)
        {
            Range rg = null;
            Range cols = null;

            try
            {
                cols = WS.Columns;
                rg = cols[colRange];
                rg.EntireColumn.Insert();
            }
            finally
            {

                if (rg != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rg);
                if (cols != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cols);
            }
        }

        /// <summary>
        /// Returns the bottom row of the range, computed as its first row plus its row count minus
        /// 1. Example: "B4:D9" gives 4 + 6 - 1 = 9. For a range with several areas, Rows counts
        /// only the first area. Errors, such as an unknown name, are not caught.
        /// </summary>
        public double GetLastRowInRange(string RangeName)
        {
            double intRows;
            Range rng = null;
            Range rng_Row = null;
            Range rows = null;

            try
            {

                rng = WS.Range[RangeName];

                rows = rng.Rows;
                intRows = rows.Count;

                rng_Row = rows[1];

                return rng_Row.Row + intRows - 1;
            }
            finally
            {

                if (rng != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rng);
                if (rng_Row != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rng_Row);
                if (rows != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rows);

            }
        }

        /// <summary>
        /// Sheet row of the range's top row. Errors are not caught here, whereas
        /// GetRowNumberForRange answers 0 for an unknown name.
        /// </summary>
        public double GetFirstRowInRange(string RangeName)
        {
            Range rng = null;
            Range rows = null;
            Range rngRow = null;

            try
            {

                rng = WS.Range[RangeName];

                rows = rng.Rows;
                rngRow = rows[1];
                return rngRow.Row;
            }
            finally
            {

                if (rng != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rng);
                if (rngRow != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngRow);
                if (rows != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rows);
            }

        }

        /// <summary>
        /// Hides the whole row of each cell in the range that is empty or equal to 0; an unknown
        /// name does nothing. It never shows rows, so rows hidden earlier stay hidden and rows with
        /// other values are left as they are.
        /// </summary>
        public void HideUnusedRowsIfZeroORBlank(string rangeName)
        {
            Range cells = null;
            Range entrow = null;
            Range rng = null;

            try
            {

                if (CheckIfRangeExists(rangeName))
                {
                    rng = WS.Range[rangeName];
                    cells = rng.Cells;
                    

                    foreach (Range cell in cells)
                    {
                        // A blank cell becomes 0 here, so blanks and zeros take the same branch.
                        var cellVal = cell.Value2 ?? 0;
                        if (cellVal == 0 || cell.Value2 == null)
                        {
                            entrow = cell.EntireRow;
                            entrow.Hidden = true;
                        }

                        if (cell != null)
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(cell);
                        if (entrow != null)
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(entrow);
                    }

                    return;
                }

            }
            finally
            {

                if (rng != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rng);
                if (entrow != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(entrow);
                if (cells != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cells);
                
            }

        }

        /// <summary>
        /// Hides the whole row of each cell whose value is numeric 0. A blank cell compares as not
        /// equal to 0, so its row stays as it was. An unknown name does nothing.
        /// </summary>
        public void HideUnusedRowsIfZero(string rangeName)
        {
            Range cells = null;
            Range entrow = null;
            Range rng = null;

            try
            {

                if (CheckIfRangeExists(rangeName))
                {
                    rng = WS.Range[rangeName];
                    cells = rng.Cells;


                    foreach (Range cell in cells)
                    {

                        if (cell.Value2 == 0)
                        {
                            entrow = cell.EntireRow;
                            entrow.Hidden = true;
                        }

                        if (cell != null)
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(cell);
                        if (entrow != null)
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(entrow);
                    }

                    return;
                }

            }
            finally
            {

                if (rng != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rng);
                if (entrow != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(entrow);
                if (cells != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cells);
            }

        }

        /// <summary>
        /// Hides the whole row of each empty cell. A formula showing "" has a text value rather
        /// than null, so its row is not hidden, and neither is a row holding 0.
        /// </summary>
        public void HideUnusedRowsIfBlank(string rangeName)
        {
            Range cells = null;
            Range entrow = null;
            Range rng = null;

            try
            {

                if (CheckIfRangeExists(rangeName))
                {
                    rng = WS.Range[rangeName];
                    cells = rng.Cells;


                    foreach (Range cell in cells)
                    {

                        if (cell.Value2 == null)
                        {
                            entrow = cell.EntireRow;
                            entrow.Hidden = true;
                        }

                        if (cell != null)
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(cell);
                        if (entrow != null)
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(entrow);


                    }

                    return;
                }

            }
            finally
            {

                if (rng != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rng);
                if (entrow != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(entrow);
                if (cells != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cells);

            }

        }

        /// <summary>
        /// Shows or hides the whole rows of the named range; an unknown name does nothing. With no
        /// flags, the first row's state is flipped for all rows. showRow alone always shows and
        /// hideRow alone always hides; with both set, neither branch matches and nothing changes.
        /// </summary>
        public void ToggleExpandRange(string rangeName, bool showRow = false, bool hideRow = false)
        {
            Range entrow = null;
            Range rng = null;
            Range rows = null;
            Range rng_Row = null;

            try
            {

                if (CheckIfRangeExists(rangeName))
                {
                    rng = WS.Range[rangeName];
                    entrow = rng.EntireRow;

                    rows = rng.Rows;
                    rng_Row = rows[1];

                    // Example: first row hidden and no flags makes the first test true, so the
                    // rows are shown; first row visible and no flags fails the first test and
                    // passes the second, so the rows are hidden.
                    if ((rng_Row.Hidden == true || showRow) && !hideRow)
                    {
                        entrow.Hidden = false;
                        return;
                    }

                    else if ((rng_Row.Hidden == false || hideRow) && !showRow)
                    {
                        entrow.Hidden = true;

                        return;
                    }
                }

            }
            finally
            {
                if (rng_Row != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rng_Row);

                if (rows != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rows);

                if (entrow != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(entrow);

                if (rng != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rng);
            }
        }

        /// <summary>
        /// True when WS.Range can resolve the text, which covers any valid address as well as
        /// names; Excel throws for anything else, and the catch answers false.
        /// </summary>
        public bool CheckIfRangeExists(string rangeName)
        {
            Range rng = null;

            try
            {

                rng = WS.Range[rangeName];
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {

                if (rng != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rng);

            }
        }

        /// <summary>
        /// True when MATCH finds an exact match for val in the range. MATCH throws when there is
        /// none, and any other error, such as an unknown name, also gives false.
        /// </summary>
        public bool FindValueInRange<T>(T val, string rangeName)
        {

            Range rng = null;
            WorksheetFunction wofct = null;

            try
            {

                rng = WS.Range[rangeName];
                wofct = ExcelApp.WorksheetFunction;
                wofct.Match(val, rng, 0);
                return true;
            }
            catch
            {

                return false;
            }
            finally
            {

                if (rng != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rng);
                if (wofct != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(wofct);

            }
        }

        /// <summary>
        /// Hides or shows every column of the named range. With Toggle, the first column's state
        /// decides for all, as in HideShowRows. There is no existence check and no catch, so an
        /// unknown name throws to the caller.
        /// </summary>
        public void HideShowCols(string RangeName, bool Hide, bool Toggle = false)
        {
            Range rng = null;
            Range rngCol = null;
            Range cols = null;

            try
            {

                rng = WS.Range[RangeName];

                cols = rng.Columns;

                if (Toggle)
                {
                    rngCol = cols[1];
                    Hide = !rngCol.Hidden;

                }
                cols.Hidden = Hide;
            }
            finally
            {

                if (rng != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rng);
                if (rngCol != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngCol);
                if (cols != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cols);
            }
        }

        /// <summary>
        /// Sets the Text number format "@" on the range, or on the whole merge area when the range
        /// is merged. Only the first cell is checked: if it already has "@", nothing is written for
        /// the rest. Later entries in such cells are kept as text, but existing numbers are not
        /// converted by the format change. Errors are swallowed.
        /// </summary>
        public void SetNumberFormatToString(string rangename)
        {
            Range rg = null;
            Range rg2 = null;
            Range rng2 = null;

            try
            {
                rg = WS.Range[rangename];

                if (rg.MergeCells)
                    rg2 = rg.MergeArea;
                else
                    rg2 = rg.Cells;

                rng2 = rg2[1];

                if (rng2.NumberFormat != "@")
                    rg2.NumberFormat = "@";
            }
            catch
            {

            }
            finally
            {

                if (rg2 != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rg2);
                if (rng2 != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rng2);

                if (rg != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rg);

            }
        }

        /// <summary>
        /// Recalculates the sheet when the workbook has data, with screen updating off. Calculation
        /// is turned on, then off, then on again in finally; switching EnableCalculation from false
        /// back to true makes Excel recalculate the sheet.
        /// </summary>
        public void ForceCalculation()
        {

            try
            {
                ExcelApp.ScreenUpdating = false;

                if (thisWorkbook.WorkbookHasData())
                {
                    WS.EnableCalculation = true;

                    WS.EnableCalculation = false;
                }

            }
            finally
            {
                // The finally block leaves calculation enabled and screen updating on, even when
                // WorkbookHasData throws.
                WS.EnableCalculation = true;
                ExcelApp.ScreenUpdating = true;
            }

        }

        /// <summary>
        /// Column number of the first cell of the range, or 0 when the name or address cannot be
        /// resolved; SetPageBreaks treats 0 as a missing name.
        /// </summary>
        public int GetColumnOfRange(string namedRange)
        {

            Range rng = null;
            Range rngF = null;

            try
            {

                rng = WS.Range[namedRange];
                rngF = rng.Cells[1];
                return rngF.Column;
            }
            catch
            {
                return 0;
            }
            finally
            {

                if (rng != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rng);
                if (rngF != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngF);

            }
        }

        /// <summary>
        /// Adds a name through the worksheet's Names collection that refers to rg. Errors, such as
        /// a name Excel rejects, reach the caller.
        /// </summary>
        public void AddNamedRange(Range rg, string name)
        {
            Names namedRanges = null;
            Microsoft.Office.Interop.Excel.Name name2 = null;

            try
            {

                namedRanges = WS.Names;
                name2 = namedRanges.Add(name, rg);
            }
            finally
            {

                if (namedRanges != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(namedRanges);
                if (name2 != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(name2);
            }
        }

        /// <summary>
        /// As AddNamedRange, but the target is text resolved through WS.Range, so an A1 address
        /// such as "B2:D9" or an existing name works.
        /// </summary>
        public void AddNamedRange_R1C1(string address, string name)
        {
            Names namedRanges = null;
            Microsoft.Office.Interop.Excel.Name name2 = null;
            Range rng = null;

            try
            {
                rng = WS.Range[address];
                namedRanges = WS.Names;
                name2 = namedRanges.Add(name, rng);
            }
            finally
            {

                if (namedRanges != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(namedRanges);
                if (rng != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rng);
                if (name2 != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(name2);
            }

        }

        /// <summary>
        /// Row of the sheet's last cell, the bottom-right corner of the area Excel tracks as used.
        /// This can include cells that were formatted or cleared, so it may lie below the last
        /// value.
        /// </summary>
        public double GetLastRow_Sheet()
        {
            Range cells = null;
            Range rng = null;

            try
            {

                cells = WS.Cells;
                rng = cells.SpecialCells(XlCellType.xlCellTypeLastCell);
                return rng.Row;
            }
            finally
            {

                if (rng != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rng);
                if (cells != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cells);
            }
        }

        /// <summary>
        /// Lists the sheet rows whose cell in column col, across the rows of rg, equals searchVal;
        /// with col 0 the first column of rg is used. A searchVal of "*" matches every non-empty
        /// value other than excludeVal, and text from "(" onwards is cut off before comparing. Rows
        /// come in ascending order, and an empty list means no match. Errors are not caught.
        /// </summary>
        public List<double> GetRowNumbersForValueInRange(string searchVal, string rg, int col = 0, string excludeVal = "")
        {
            Range cells = null;
            Range rng = null;
            Range lastCell = null;
            Range firstCell = null;
            Range range = null;
            Range rngCell = null;

            List<double> lstRows = new List<double>();

            try
            {

                cells = WS.Cells;
                rng = WS.Range[rg];

                //fastest way to find all rows containing the searchVal
                double fr = GetFirstRowInRange(rg);

                // With col 0, rg itself is scanned and col takes rg's first column, so the loop
                // reads that column.
                if (col == 0)
                {
                    col = rng.Column;

                    range = rng;
                }

                else
                {
                    // With col given, a one-column range is built in column col from the first to
                    // the last row of rg; rg "B5:D20" with col 6 gives "$F$5:$F$20".
                    double lr = GetLastRowInRange(rg);

                    firstCell = cells[fr, col];

                    lastCell = cells[lr, col];

                    range = WS.Range[$"{firstCell.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1]}:{lastCell.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1]}"];


                }

                double lRow = GetLastRowInRange(range.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1]);

                // From the range's last row, End up finds the lowest filled cell in that column
                // when the last cell is empty, and range_Max measures it from fr. Example: fr 5,
                // lRow 20 and data down to row 12 give 12 - 4 = 8, so the loop runs rows 5 to 13,
                // one row past the data.
                double range_Max = cells[lRow, range.Column].End[XlDirection.xlUp].Row - (fr - 1);

                for (double y = fr; y <= (fr + range_Max); y += 1)
                {
                    rngCell = cells[y, col];
                    string result = (rngCell.Value2 != null) ? rngCell.Value2.ToString() : string.Empty;

                    // The cut stops one character before "(", dropping the space there: "Item 3
                    // (old)" has "(" at index 7 and becomes "Item 3". A "(" at index 0 is left
                    // alone.
                    if (result.IndexOf("(") > 0)
                        result = result.Substring(0, result.IndexOf("(") - 1);

                    // Example with searchVal "*" and excludeVal "Total": rows showing "A", "Total"
                    // and "" give only the row with "A".
                    if ((result == searchVal) || (searchVal == "*" && result != "" && result != excludeVal))
                        lstRows.Add(rngCell.Row);
                    if (rngCell != null)
                    {
                        // FinalReleaseComObject drops every reference held on the cell before the
                        // next pass.
                        System.Runtime.InteropServices.Marshal.FinalReleaseComObject(rngCell);
                    }
                }

                return lstRows;
            }
            finally
            {

                if (rng != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rng);
                if (rngCell != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngCell);
                if (range != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(range);
                if (cells != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cells);
                if (lastCell != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(lastCell);
                if (firstCell != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(firstCell);

            }
        }

        /// <summary>
        /// Writes each non-empty cell's Value2 back onto itself, one cell at a time in range order.
        /// A formula cell is read as its result, so the write replaces the formula with that
        /// constant; empty cells are skipped.
        /// </summary>
        public void RefreshCellValues(Range range)
        {
            Range cell = null;

            try
            {

                for (double rCell = 1; rCell <= range.Count; rCell++)
                {
                    cell = range[rCell];

                    if (cell.Value2 != null)
                        cell.Value2 = cell.Value2;

                    if (cell != null)
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(cell);
                }

            }
            finally
            {

                if (cell != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cell);


            }
        }

        /// <summary>
        /// Sorts the rows of tableAddress by the values in sortAddress, ascending by default. Sort
        /// fields already on the sheet's Sort object are cleared first, so only this one key
        /// applies. Example: ("A2:F40", "C2:C40", false) orders the rows by column C, largest
        /// first; with hasHeader true, the first row of the table stays on top.
        /// </summary>
        public void SortTable(string tableAddress, string sortAddress, bool ascending = true, bool hasHeader = false)
        {
            Range sortAddressRange = null;
            Range range = null;
            Sort sort = null;

            try
            {
                sort = WS.Sort;

                sort.SortFields.Clear();
                sortAddressRange = WS.Range[sortAddress];
                range = WS.Range[tableAddress];

                XlSortOrder xlsortOrder = (ascending) ? XlSortOrder.xlAscending : XlSortOrder.xlDescending;

                sort.SortFields.Add(sortAddressRange, XlSortOn.xlSortOnValues, xlsortOrder);

                sort.SetRange(range);
                sort.Header = (hasHeader) ? XlYesNoGuess.xlYes : XlYesNoGuess.xlNo;

                sort.Apply();

            }
            finally
            {

                if (sortAddressRange != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(sortAddressRange);
                if (range != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(range);
                if (sort != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(sort);

            }
        }

        /// <summary>
        /// COUNTA of the range: every non-empty cell, including formulas showing "". An unknown
        /// name gives 0.
        /// </summary>
        public double CountAll(string range)
        {
            WorksheetFunction wsf = null;
            Range rng = null;

            try
            {

                rng = WS.Range[range];
                wsf = ExcelApp.WorksheetFunction;
                return wsf.CountA(rng);
            }
            catch
            {
                return 0;
            }
            finally
            {

                if (wsf != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(wsf);
                if (rng != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rng);
            }
        }

        /// <summary>
        /// Absolute A1 address of the rectangle with the two given corners, all 1-based. Example:
        /// (2, 1, 10, 3) gives "$A$2:$C$10"; Excel orders the corners, so (10, 3, 2, 1) gives the
        /// same. Errors are not caught.
        /// </summary>
        public string GetAddressOfRange_R1C1(double firstRow, double firstCol, double lastRow, double lastCol)
        {
            Range rng = null;
            Range rngFirst = null;
            Range rngLast = null;
            Range cells = null;

            try
            {
                cells = WS.Cells;

                rngFirst = cells[firstRow, firstCol];
                rngLast = cells[lastRow, lastCol];


                rng = WS.Range[rngFirst.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1] + ":" + rngLast.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1]];


                return rng.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1];
            }
            finally
            {

                if (rng != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rng);
                if (rngFirst != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngFirst);
                if (rngLast != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngLast);
                if (cells != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cells);
            }

        }

        /// <summary>
        /// Absolute address of the whole columns from firstColumn to lastColumn; (2, 4) gives
        /// "$B:$D".
        /// </summary>
        public string GetAddressOfColumnRange(double firstColumn, double lastColumn)
        {
            Range rng = null;
            Range rngFirst = null;
            Range rngLast = null;
            Range cols = null;

            try
            {
                cols = WS.Columns;

                rngFirst = cols[firstColumn];
                rngLast = cols[lastColumn];

                rng = WS.Range[rngFirst, rngLast];

                return rng.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1];
            }
            finally
            {

                if (rng != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rng);
                if (cols != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cols);
                if (rngFirst != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngFirst);
                if (rngLast != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngLast);

            }

        }

        /// <summary>
        /// Absolute address of one cell: (3, 2) gives "$B$3".
        /// </summary>
        public string GetAddressOfRange_R1C1_Single(double rowNum, double colNum)
        {

            Range rng = null;
            Range cells = null;

            try
            {

                cells = WS.Cells;

                rng = cells[rowNum, colNum];


                return rng.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1];
            }
            finally
            {

                if (rng != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rng);
                if (cells != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cells);

            }

        }
        /// <summary>
        /// Absolute A1 address of a name or address, without the sheet name; an unknown name throws
        /// to the caller.
        /// </summary>
        public string GetAddressOfNamedRange(string nameOfRange)
        {
            Range rng = null;

            try
            {
                rng = WS.Range[nameOfRange];

                return rng.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1];

            }
            finally
            {

                if (rng != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rng);
            }

        }

        /// <summary>
        /// Clears the contents, not the formats, of each cell whose text equals valueToFind
        /// exactly. Numbers are compared through ToString, so a cell holding 5 matches "5", and the
        /// comparison is case-sensitive. Errors reach the caller.
        /// </summary>
        public void FindAndDeleteValueInRange(string valueToFind, string rgToSearch)
        {
            Range rng = null;

            try
            {

                rng = WS.Range[rgToSearch];

                for (double i = 1; i <= rng.Cells.Count; i++)
                {
                    Range CurCell = rng.Cells[i];
                    string cellValue = (CurCell.Value2 != null) ? CurCell.Value2.ToString() : string.Empty;

                    if (cellValue == valueToFind)
                    {
                        CurCell.ClearContents();
                    }

                    if (CurCell != null)
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(CurCell);
                }
            }
            finally
            {

                if (rng != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rng);
            }
        }

        /// <summary>
        /// True only for xlSheetVisible; hidden and very hidden both give false. GetVisibility
        /// answers the same.
        /// </summary>
        public bool CheckVisibility()
        {
            return (WS.Visible == XlSheetVisibility.xlSheetVisible) ? true : false;
        }

        /// <summary>
        /// Hidden state of one sheet row, 1-based; errors reach the caller.
        /// </summary>
        public bool CheckRowHidden(double rowNum)
        {
            Range rngRow = null;
            Range rows = null;

            try
            {

                rows = WS.Rows;
                rngRow = rows[rowNum];
                return rngRow.Hidden;
            }
            finally
            {


                if (rows != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rows);
                if (rngRow != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngRow);
            }
        }

        /// <summary>
        /// MAX over the range, ignoring text and blanks, so an all-blank range gives 0. A range
        /// holding an error value such as #N/A makes the call throw, and nothing here catches it.
        /// </summary>
        public double GetMaxNumberInRange(string range)
        {
            WorksheetFunction wsf = null;
            Range rng = null;

            try
            {

                wsf = ExcelApp.WorksheetFunction;

                rng = WS.Range[range];
                return wsf.Max(rng);
            }
            finally
            {

                if (wsf != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(wsf);
                if (rng != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rng);
            }
        }

        /// <summary>
        /// Adds a name for a whole column by passing R1C1 text as the tenth argument of Names.Add,
        /// RefersToR1C1. Example: column 3 on a sheet named "Data" refers to "=Data!C3", which is
        /// column C. The sheet name is inserted as it is, without quote marks.
        /// </summary>
        public void AssignNameToColumn(int column, string name)
        {
            Names wbNN = null;
            Microsoft.Office.Interop.Excel.Name n2 = null;

            try
            {

                wbNN = thisWorkbook.WB.Names;

                n2 = wbNN.Add(name, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, $"={WS.Name}!C{column}", Type.Missing);
            }
            finally
            {

                if (wbNN != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(wbNN);
                if (n2 != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(n2);

            }
        }

        /// <summary>
        /// COUNTIF of colRange against criteria, or COUNTIFS over both pairs when colRange2 is
        /// given. Criteria are Excel criteria text such as "&gt;5" or "Yes". Example: ("B:B",
        /// "Yes", "C:C", "&gt;5") counts rows with Yes in B and more than 5 in C. COUNTIFS needs
        /// both ranges to be the same size; errors go to ErrorLog and give 0.
        /// </summary>
        public double CountIf_Column(string colRange, string criteria, string colRange2 = "", string criteria2 = "")
        {
            WorksheetFunction wsf = null;
            Range rng = null;
            Range rng2 = null;

            try
            {

                wsf = ExcelApp.WorksheetFunction;

                rng = WS.Range[colRange];
                if (colRange2 != "")
                {
                    rng2 = WS.Range[colRange2];
                    return wsf.CountIfs(rng, criteria, rng2, criteria2);
                }

                return wsf.CountIf(rng, criteria);
            }
            catch (Exception ex)
            {
                new ErrorLog(ex, false);
                return 0;
            }
            finally
            {

                if (wsf != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(wsf);
                if (rng != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rng);
                if (rng2 != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rng2);
            }
        }

        public bool GetVisibility()
        {
            return (WS.Visible == XlSheetVisibility.xlSheetVisible) ? true : false;
        }

        /// <summary>
        /// Row count of the range, counting only the first area when there are several; errors
        /// reach the caller.
        /// </summary>
        public double GetRowCountForRange(string rangeName)
        {
            Range rng = null;
            Range rows = null;

            try
            {

                rng = WS.Range[rangeName];
                rows = rng.Rows;
                return rows.Count;
            }
            finally
            {

                if (rng != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rng);
                if (rows != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rows);
            }
        }
        /// <summary>
        /// Column count of the range, with the same first-area rule; errors reach the caller.
        /// </summary>
        public double GetColumnCountForRange(string rangeName)
        {
            Range rng = null;
            Range cols = null;

            try
            {

                rng = WS.Range[rangeName];
                cols = rng.Columns;
                return cols.Count;
            }
            finally
            {

                if (rng != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rng);
                if (cols != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cols);

            }
        }

        /// <summary>
        /// Number of rows in the first visible block of the range. Hidden rows split the visible
        /// cells into areas, and Rows counts only the first, so A1:A10 with row 4 hidden gives 3.
        /// When nothing is visible, SpecialCells throws and the catch gives 0.
        /// </summary>
        public double GetRowCountVisibleForRange(string rangeName)
        {
            Range rng = null;
            Range rngVis = null;
            Range rows = null;

            try
            {

                rng = WS.Range[rangeName];

                rngVis = rng.SpecialCells(XlCellType.xlCellTypeVisible);

                rows = rngVis.Rows;

                return rows.Count;
            }
            catch
            {

                return 0;
            }
            finally
            {

                if (rng != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rng);
                if (rngVis != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngVis);
                if (rows != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rows);

            }
        }

        /// <summary>
        /// Absolute A1 address of the range moved by offsetRow rows and offsetCol columns, keeping
        /// its size. Example: ("B2", 1, 2) gives "$D$3". A move off the sheet or an unknown name
        /// gives "".
        /// </summary>
        public string GetRangeOffsetAddress(string rangeName, int offsetRow, int offsetCol)
        {
            Range rng = null;
            Range rngOff = null;

            try
            {
                rng = WS.Range[rangeName];

                rngOff = rng.Offset[offsetRow, offsetCol];

                return rngOff.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1];
            }
            catch
            {
                return "";
            }
            finally
            {

                if (rng != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rng);
                if (rngOff != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngOff);
            }
        }

        /// <summary>
        /// Locked state of the range; a locked cell only blocks edits once the sheet is protected.
        /// Any error, including an unknown name, goes to ErrorLog and gives true.
        /// </summary>
        public bool CheckCellProtection(string rangeName)
        {
            Range rng = null;

            try
            {

                rng = WS.Range[rangeName];

                return rng.Locked;
            }
            catch (Exception ex)
            {
                new ErrorLog(ex, false);
                return true;
            }
            finally
            {

                if (rng != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rng);
            }
        }
    }
}
