/*
 * Reshapes an imported journal CSV sheet in place into a fixed layout, using templates and named
 * ranges kept on a worksheet named "Hidden" in the active workbook. ArrangeCSV runs the steps in a
 * set order. It moves a column for non-"D3" sources and deletes rows whose column H is blank. It
 * then rewrites the template formulas on Hidden with plain cell references, inserts four rows
 * above the data, pastes the layout and formula template into them, fills the formulas down and
 * freezes them to values. Finally it reorders columns by row 2, applies number formats named in
 * row 3, and drops surplus columns, column A and rows 2 to 4. Later steps find their data by fixed
 * rows and columns that earlier steps create, so the order matters, and every COM object each step
 * obtains is released in a finally block.
 */
using System;
using System.Linq;

using Excel = Microsoft.Office.Interop.Excel;
using Microsoft.Office.Interop.Excel;
using System.Windows.Forms;


namespace LorraRex 
{
    /// <summary>
    /// The new CSV journal import for myOB Export. This is called myOB AO New because of its file export names.
    /// Previous myOB Exports had different column configs which would be imported using a different addon. 
    /// </summary>
    public class myobAONewCSVJnl : BaseCSVJnl
    {
        public myobAONewCSVJnl(Worksheet ws) : base(ws)
        {
            // The sheet is looked up by name in whichever workbook is active at construction.
            // SetFormulasOnHidden, Convert_Named_Range_To_Ref and CopyCSVLayout read their
            // templates and names from it, so that workbook must contain a sheet called "Hidden".
            Hidden = ExcelApp.ActiveWorkbook.Sheets["Hidden"];
        }

        ~myobAONewCSVJnl()
        {
            // Releases the COM wrapper for Hidden when the object is finalized; this runs on the
            // finalizer thread at a time the garbage collector picks, not when ArrangeCSV returns.
            if (Hidden != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(Hidden);
                Hidden = null;
            }
        }

        /// <summary>
        /// Publicly settable; the finalizer releases whatever sheet it holds at that time.
        /// </summary>
        public Worksheet Hidden { get; set; }

        /// <summary>
        /// Process the Arrangation of the CSV
        /// </summary>
        public override void ArrangeCSV()
        {
            // SetFormulasOnHidden must run before CopyCSVLayout, which pastes the rewritten
            // CSVFormula range. FillFormulas needs the template row 4 that CopyCSVLayout creates.
            // Sortcolumns and SetColumnFormats read rows 2 and 3 of the pasted layout.
            // RemoveUnnecessaryRowsAndColumns deletes rows 2 to 4, so it has to come after
            // everything that reads them.
            InsertColumnsIfNotD3();
            RemoveRowsWithNoGLCode();

            SetFormulasOnHidden();
            CopyCSVLayout();
            FillFormulas();
            Sortcolumns();
            SetColumnFormats();

            // Performed last
            RemoveUnnecessaryRowsAndColumns();
        }

        /// <summary>
        /// Insert Extra column if csv is not D3
        /// </summary>
        public void InsertColumnsIfNotD3()
        {
            // A source named exactly "D3" is left alone. For any other source, whole column L is
            // copied over column N, replacing what N held, and L is then emptied, so L's data ends
            // up two columns to the right and nothing is inserted.
            if (Source.Name != "D3")
            {
                Excel.Range rngLtoO = null;
                Excel.Range rngN = null;
                Excel.Range rngCols = null;
                try
                {
                    rngCols = CSVSheet.Columns;
                    rngLtoO = rngCols["L"];
                    rngN = rngCols["N"];
                    // Copy with a destination argument writes straight into N without going
                    // through the clipboard.
                    rngLtoO.Copy(rngN);
                    rngLtoO.ClearContents();
                }
                finally
                {
                    // The ranges are released even if Copy or ClearContents throws, so no
                    // reference into the sheet stays open in Excel.
                    if (rngCols != null)
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(rngCols);
                        rngCols = null;
                    }
                    if (rngLtoO != null)
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(rngLtoO);
                        rngLtoO = null;
                    }
                    if (rngN != null)
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(rngN);
                        rngN = null;
                    }
                }
            }
        }

        /// <summary>
        /// Remove rows which have no GL code. myOB Exports can have summary rows at the bottom of the export.
        /// </summary>
        public void RemoveRowsWithNoGLCode()
        {
            Excel.Range rngFirstCell = null;
            Excel.Range rngLastCell = null;

            Excel.Range rngWorksheetArea = null;
            Excel.Range rngNoValue = null;

            try
            {
                rngFirstCell = CSVSheet.get_Range("A1");

                // xlCellTypeLastCell gives the bottom-right cell of the area Excel considers used,
                // so the area runs from A1 to that cell and field 8 of the filter is sheet column
                // H.
                rngLastCell = rngFirstCell.SpecialCells(Excel.XlCellType.xlCellTypeLastCell);

                // with the first cell and last cell we have the worksheet area
                rngWorksheetArea = CSVSheet.get_Range(rngFirstCell, rngLastCell);

                // filter the rows where the code is blank
                rngWorksheetArea.AutoFilter(8, "=", XlAutoFilterOperator.xlAnd);
                // The criterion "=" shows only rows whose column H is blank. The visible cells
                // also include the area's first row, which AutoFilter keeps shown as its header,
                // so that row is deleted together with the blank-code rows. If no row has a blank
                // code, only that first row goes.
                rngNoValue = rngWorksheetArea.SpecialCells(Excel.XlCellType.xlCellTypeVisible);
                rngNoValue.EntireRow.Delete(System.Type.Missing);
                // Turning AutoFilterMode off removes the filter, so all remaining rows are visible
                // again for the later steps.
                CSVSheet.AutoFilterMode = false;
            }
            finally
            {
                if (rngFirstCell != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngFirstCell);
                    rngFirstCell = null;
                }

                if (rngLastCell != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngLastCell);
                    rngLastCell = null;
                }

                if (rngWorksheetArea != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngWorksheetArea);
                    rngWorksheetArea = null;
                }

                if (rngNoValue != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngNoValue);
                    rngNoValue = null;
                }
            }
        }

        /// <summary>
        /// Set the formulas in the Hidden worksheet
        /// </summary>
        public void SetFormulasOnHidden()
        {
            Excel.Range rngCSVFormula = null;
            Excel.Range rngSetupFormula = null;
            Excel.Range rngFormulaCell = null;

            try
            {
                #region Copy Formulas to CSV Formula Sheet
                // In the Hidden sheet, we set the Formula that will be apply to the CSV Sheet #
                rngCSVFormula = Hidden.get_Range("CSVFormula");
                rngSetupFormula = Hidden.get_Range("CSVSetup_Formula");
                // Only values cross over through Value2. The loop below then reads each cell back
                // through Formula, which for a constant returns the constant as text, and rewrites
                // it.
                rngCSVFormula.Cells.Value2 = rngSetupFormula.Cells.Value2; // assign it

                #region Setup CSV Formulas
                // When we get the Headers that will be used on the CSV, unlike normally we are now getting the column position rather than the column letter for the range
                string strDateVal = Convert_Named_Range_To_Ref("DateVal");
                // Each lookup turns a name on Hidden into a bare relative address such as "Q2";
                // Convert_Named_Range_To_Ref shows how.
                string strCodeDescVal = Convert_Named_Range_To_Ref("CodeDescVal");
                string strNoVal = Convert_Named_Range_To_Ref("NoVal");
                string strRefVal = Convert_Named_Range_To_Ref("RefVal");
                string strCodeVal = Convert_Named_Range_To_Ref("CodeVal");
                string strQtyVal = Convert_Named_Range_To_Ref("QtyVal");
                string strAmountVal = Convert_Named_Range_To_Ref("AmountVal");
                string strGSTCodeVal = Convert_Named_Range_To_Ref("GSTCodeVal");
                string strGSTVal = Convert_Named_Range_To_Ref("GSTVal");
                string strNarrationVal = Convert_Named_Range_To_Ref("NarrationVal");

                // Cells are visited by linear index across the whole CSVFormula range, row by row
                // when the range spans several rows.
                for (int intRwCnt = 1; intRwCnt <= rngCSVFormula.Cells.Count; intRwCnt++)
                {
                    rngFormulaCell = rngCSVFormula.Cells[intRwCnt];
                    string strFormula = rngFormulaCell.Formula;
                    // A cell whose formula text is exactly "0" skips the substitution and is
                    // written back as an empty string, leaving it blank. Any other text, including
                    // an empty cell's "", goes through the replacements and is written back.
                    if (strFormula != "0")
                    {
                        // each replace this with column reference Ex. "Q2 + Q3 => 23 + 24" 
                        // hopefully this way this is more tolerant to setup sheet layout changes.
                        strFormula = strFormula.Replace("DateVal", strDateVal);
                        strFormula = strFormula.Replace("CodeDescVal", strCodeDescVal);
                        strFormula = strFormula.Replace("NoVal", strNoVal);
                        strFormula = strFormula.Replace("RefVal", strRefVal);
                        // GSTCodeVal is replaced before CodeVal because "CodeVal" is contained in
                        // "GSTCodeVal". Swapping these two lines would turn GSTCodeVal into "GST"
                        // followed by the CodeVal address. Any new token that contains another
                        // token must likewise be replaced before it.
                        strFormula = strFormula.Replace("GSTCodeVal", strGSTCodeVal);
                        strFormula = strFormula.Replace("CodeVal", strCodeVal);
                        strFormula = strFormula.Replace("QtyVal", strQtyVal);
                        strFormula = strFormula.Replace("AmountVal", strAmountVal);
                        strFormula = strFormula.Replace("GSTVal", strGSTVal);
                        strFormula = strFormula.Replace("NarrationVal", strNarrationVal);
                    }

                    rngFormulaCell.Formula = strFormula == "0" ? "" : strFormula;

                    // Each cell wrapper is released inside the loop so references don't pile up
                    // over many cells; the finally block covers a cell left over when a step
                    // throws mid-loop.
                    if (rngFormulaCell != null)
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(rngFormulaCell);
                        rngFormulaCell = null;
                    }
                }
                #endregion
                #endregion
            }
            finally
            {
                if (rngCSVFormula != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngCSVFormula);
                    rngCSVFormula = null;
                }

                if (rngSetupFormula != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngSetupFormula);
                    rngSetupFormula = null;
                }

                if (rngFormulaCell != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngFormulaCell);
                    rngFormulaCell = null;
                }
            }
        }

        /// <summary>
        /// Convert the set up sheet named range to a ref location so we can use this when setting our formulas.
        /// It is going to be used to find it's relative location in the header and center of the worksheet
        /// </summary>
        /// <param name="namedRange"></param>
        /// <returns></returns>
        public string Convert_Named_Range_To_Ref(string namedRange)
        {
            Excel.Names names = null;
            Excel.Name name = null;
            try
            {
                names = Hidden.Names;
                name = names.Item(namedRange, System.Type.Missing, System.Type.Missing);

                // Example: a name whose RefersTo is "=Hidden!$Q$2" becomes "Q2". Dropping the "$"
                // signs makes the address relative, so the references shift along when
                // CopyCSVLayout pastes the formulas and FillFormulas drags them down. Dropping
                // "Hidden!" makes them refer to the sheet they are pasted into. A name on another
                // sheet keeps that sheet's prefix, and a multi-cell name yields a range such as
                // "Q2:Q5".
                return name.RefersTo.Replace("=", "").Replace("$", "").Replace("Hidden!", "");
            }
            finally
            {
                if (names != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(names);
                    names = null;
                }

                if (name != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(name);
                    name = null;
                }
            }
        }

        /// <summary>
        /// Copy the format and insert the csv layout
        /// </summary>
        public void CopyCSVLayout()
        {
            Excel.Range rngFormatCells = null;
            Excel.Range rngCSVLayout = null;
            Excel.Range rngFormulaCells = null;
            Excel.Range rngPasteCells = null;
            Excel.Range rngHeaderRows = null;
            Excel.Range rngHeaderRange = null;
            try
            {
                #region Setup Headers
                rngHeaderRows = CSVSheet.Rows;
                // Four rows are inserted above row 1, pushing the existing rows down by four.
                // CSVLayout's values then go in from B1 and CSVFormula from B4. Later steps read
                // row 2 for sorting and the last column, read row 3 for number formats, and fill
                // row 4 down. Column A is left empty here and deleted at the end.
                rngHeaderRange = rngHeaderRows["1:4"];

                // we need to add four (4) more headers
                rngHeaderRange.Insert(Excel.XlInsertShiftDirection.xlShiftDown);

                // Copy the headers
                rngCSVLayout = Hidden.Range["CSVLayout"]; // in Hidden sheet
                rngCSVLayout.Copy();
                rngFormatCells = CSVSheet.Range["B1"];
                // Values only, so the layout text arrives without Hidden's formatting or formulas.
                rngFormatCells.PasteSpecial(Excel.XlPasteType.xlPasteValues, Excel.XlPasteSpecialOperation.xlPasteSpecialOperationNone);

                rngFormulaCells = Hidden.Range["CSVFormula"]; // in Hidden sheet
                rngFormulaCells.Copy();
                rngPasteCells = CSVSheet.Range["B4"];
                // Copy our formula
                rngPasteCells.PasteSpecial(Excel.XlPasteType.xlPasteAll, Excel.XlPasteSpecialOperation.xlPasteSpecialOperationNone);
                #endregion

                // This runs after both pastes because PasteSpecial needs the copy still active.
                ExcelApp.CutCopyMode = (Excel.XlCutCopyMode)0; // clears copied cells

            }
            finally
            {
                if (rngFormatCells != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngFormatCells);
                    rngFormatCells = null;
                }

                if (rngCSVLayout != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngCSVLayout);
                    rngCSVLayout = null;
                }

                if (rngFormulaCells != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngFormulaCells);
                    rngFormulaCells = null;
                }

                if (rngHeaderRange != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngHeaderRange);
                    rngHeaderRange = null;
                }

                if (rngPasteCells != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngPasteCells);
                    rngPasteCells = null;
                }

                if (rngHeaderRows != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngHeaderRows);
                    rngHeaderRows = null;
                }
            }
        }

        /// <summary>
        /// Setting up the formulas per cell doesn't work as it does not recognize excel functions made by Excel 2010
        /// By doing processing the Autofill for fill formulas seems to be working every time.
        /// </summary>
        public void FillFormulas()
        {
            Excel.Range rngSourceFormula = null;
            Excel.Range rngStartFormulaCell = null;
            Excel.Range rngStartformulaCellCol = null;
            Excel.Range rngEndFormulaCell = null;
            Excel.Range rngEndformulaCellRow = null;
            Excel.Range rngEndformulaCellCol = null;
            Excel.Range rng_Cells = null;
            Excel.Range rngValue2 = null;

            try
            {
                // The Range where the formulas would start
                int intHeaderStartRow = 4;
                // Template formulas start in row 4, column 15 (column O); columns B to N of row 4
                // are not filled down.
                int intHeaderStartCol = 15;

                rng_Cells = CSVSheet.Cells;
                EWSBaseSheet selectedCSVWorksheet = new EWSBaseSheet(CSVSheet, false);
                double dblLastRowUsed = selectedCSVWorksheet.GetLastUsedRowInRange("", 0, 8);

                double dblCol = intHeaderStartCol;
                double dblLastUsedColInRow = selectedCSVWorksheet.GetLastUsedColumnInRow(intHeaderStartRow);

                rngStartFormulaCell = rng_Cells[intHeaderStartRow, dblCol];
                // The source is row 4 from column O to the last used column in that row, e.g.
                // O4:AD4 when the template ends in column AD.
                rngEndFormulaCell = rng_Cells[intHeaderStartRow, dblLastUsedColInRow];

                rngSourceFormula = CSVSheet.Range[
                    rngStartFormulaCell.get_Address(System.Type.Missing, System.Type.Missing, Excel.XlReferenceStyle.xlA1, System.Type.Missing, System.Type.Missing),
                    rngEndFormulaCell.get_Address(System.Type.Missing, System.Type.Missing, Excel.XlReferenceStyle.xlA1, System.Type.Missing, System.Type.Missing)
                    ];

                rngStartformulaCellCol = rng_Cells[intHeaderStartRow, rngStartFormulaCell.Column];
                // The destination runs from O4 down to the last used row in the template's last
                // column, e.g. O4:AD250 for data ending in row 250. It contains the source row, as
                // AutoFill requires; if the last used row is 4, destination and source are the
                // same. rngStartformulaCellCol is the same cell as rngStartFormulaCell.
                rngEndformulaCellRow = rng_Cells[dblLastRowUsed, rngEndFormulaCell.Column];

                rngEndformulaCellCol = CSVSheet.Range[
                    rngStartformulaCellCol.get_Address(System.Type.Missing, System.Type.Missing, Excel.XlReferenceStyle.xlA1, System.Type.Missing, System.Type.Missing),
                    rngEndformulaCellRow.get_Address(System.Type.Missing, System.Type.Missing, Excel.XlReferenceStyle.xlA1, System.Type.Missing, System.Type.Missing)
                    ];

                // Perform Autofill
                rngSourceFormula.AutoFill(rngEndformulaCellCol, Excel.XlAutoFillType.xlFillDefault);

                // Clear the format of Numbers to plain text because this messes with the CSV auto import 
                rngValue2 = CSVSheet.UsedRange;
                // Writing Value2 back onto itself replaces every formula in the used range with
                // its current result. The later sort and the row and column deletions then move
                // fixed values instead of formulas whose references would shift or break.
                rngValue2.Value2 = rngValue2.Value2;
            }
            finally
            {
                if (rngSourceFormula != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngSourceFormula);
                    rngSourceFormula = null;
                }

                if (rngStartFormulaCell != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngStartFormulaCell);
                    rngStartFormulaCell = null;
                }

                if (rngStartformulaCellCol != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngStartformulaCellCol);
                    rngStartformulaCellCol = null;
                }

                if (rngEndFormulaCell != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngEndFormulaCell);
                    rngEndFormulaCell = null;
                }

                if (rngEndformulaCellRow != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngEndformulaCellRow);
                    rngEndformulaCellRow = null;
                }

                if (rngEndformulaCellCol != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngEndformulaCellCol);
                    rngEndformulaCellCol = null;
                }

                if (rng_Cells != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rng_Cells);
                    rng_Cells = null;
                }

                if (rngValue2 != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngValue2);
                    rngValue2 = null;
                }
            }
        }

        /// <summary>
        /// Sort columns per txn number. 
        /// </summary>
        public void Sortcolumns()
        {
            Excel.Sort objSort = null;
            Excel.Range rngSetUsedSort = null;
            Excel.Range rngSortFieldKey = null;
            Excel.Range rngRow = null;
            try
            {
                objSort = CSVSheet.Sort;

                // Reset any sorted columns
                objSort.SortFields.Clear();
                rngSetUsedSort = CSVSheet.UsedRange;
                rngRow = rngSetUsedSort.Rows;
                // This is row 2 of the used range, which is sheet row 2 because CopyCSVLayout has
                // written into row 1.
                rngSortFieldKey = rngRow[2]; // assuming txn number is always in row 2 (TXN #)


                objSort.SortFields.Add(rngSortFieldKey, Excel.XlSortOn.xlSortOnValues, Excel.XlSortOrder.xlAscending,
                                       System.Type.Missing, Excel.XlSortDataOption.xlSortTextAsNumbers);

                objSort.SetRange(rngSetUsedSort);

                objSort.Header = Excel.XlYesNoGuess.xlYes;
                objSort.MatchCase = false;
                // Because the key is a row, the sort runs left to right: whole columns of the used
                // range are reordered by their row 2 values, smallest first, with numeric text
                // compared as numbers.
                objSort.Orientation = Excel.XlSortOrientation.xlSortRows;
                objSort.SortMethod = Excel.XlSortMethod.xlPinYin;
                objSort.Apply();
            }
            finally
            {
                if (objSort != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(objSort);
                    objSort = null;
                }
                if (rngSetUsedSort != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngSetUsedSort);
                    rngSetUsedSort = null;
                }
                if (rngSortFieldKey != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngSortFieldKey);
                    rngSortFieldKey = null;
                }
                if (rngRow != null)
                {

                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngRow);
                    rngRow = null;
                }
            }
        }

        /// <summary>
        /// Set the formats of the particular columns in the imported CSV.
        /// </summary>
        public void SetColumnFormats()
        {
            Excel.Range rngColHeader = null;
            Excel.Range rngDataType = null;
            Excel.Range rngUsedSort = null;

            try
            {
                int intFormatInHeader = 3; // 'get CSV column definition from row 3'

                CSVColumns objCSVColumns = new CSVColumns(CSVSheet);

                rngUsedSort = CSVSheet.UsedRange;
                // we don't need to format these as url will apply format only, rather than format and hyperlink
                rngUsedSort.NumberFormat = "General";

                rngColHeader = rngUsedSort.Columns;

                for (int i = 1, loopTo = rngColHeader.Count; i <= loopTo; i++) // read each cell
                {
                    // Row 3 is read by sheet column index, not relative to the used range. The
                    // sort above moved each column's row 3 code along with it, so the codes still
                    // line up with their columns.
                    rngDataType = CSVSheet.Cells[intFormatInHeader, i]; // For example: 0, 0.00, General, url
                    string strType = rngDataType.Value2 == null ? "" : rngDataType.Value2.ToString();
                    // Empty codes and the exact lower-case "general" are skipped; the comparisons
                    // are case-sensitive. "currency" is passed on as "0.00", and any other code,
                    // such as "0" or "0.00", is passed unchanged.
                    if (strType != "" && strType != "general")
                    {
                        // Set Format
                        // we dont need it to be url, as, excel will not create it anyway. Also, url will conflict with our CSVColumn.SetColumnFormat()
                        objCSVColumns.SetColumnFormat(i, strType == "currency" ? "0.00" : strType); // always pass string
                    }

                    if (rngDataType != null)
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(rngDataType);
                    }
                }
            }
            catch (Exception exc)
            {
                // A failure here is shown in a dialog and handed to ErrorLog, then swallowed.
                // ArrangeCSV therefore still goes on to RemoveUnnecessaryRowsAndColumns, with the
                // columns possibly only partly formatted.
                var err = new ErrorMessage(
                    string.Format("An error has occurred while trying to format columns in this CSV sheet. {0}",
                        ErrorMessages.ContactSupport), exc.ToString()); // some generic message for any error caught here as well
                err.ShowDialog();
                var log = new ErrorLog(exc,false);

            }
            finally
            {

                if (rngColHeader != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngColHeader);
                    rngColHeader = null;
                }

                if (rngDataType != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngDataType);
                    rngDataType = null;
                }

                if (rngUsedSort != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngUsedSort);
                    rngUsedSort = null;
                }


            }
        }

        /// <summary>
        /// Remove unwanted rows and columns
        /// </summary>
        public void RemoveUnnecessaryRowsAndColumns()
        {

            Excel.Range rngUsedRange = null;
            Excel.Range rngNext = null;
            Excel.Range rngDelete = null;
            Excel.Range rngFirstCell = null;
            Excel.Range rngLastCell = null;

            Excel.Range rngUsedColumns = null;
            Excel.Range rngDeleteColumns = null;
            Excel.Range rngDeleteColumn = null;
            Excel.Range rngDeleteRows = null;
            Excel.Range rngDeleteRow = null;


            try
            {
                EWSBaseSheet selectedCSVWorksheet = new EWSBaseSheet(CSVSheet, false);
                // Row 2's last used column marks the last column to keep. Columns from the next
                // one through one past the used range's column count are deleted. Example: row 2
                // used up to column 20 and 25 used columns gives columns 21 to 26 (U:Z) deleted.
                // The count equals the last used column only when the used range starts in column
                // A.
                double intLastColumnUsed = selectedCSVWorksheet.GetLastUsedColumnInRow(2); // Txn # column

                rngUsedRange = CSVSheet.UsedRange;

                rngUsedColumns = rngUsedRange.Columns;
                double intColumns = rngUsedColumns.Count;

                // Delete extra column
                rngFirstCell = CSVSheet.Cells[1, intLastColumnUsed + 1]; // hopefully we wont continue the columns if db changes
                rngLastCell = CSVSheet.Cells[1, intColumns + 1];
                rngNext = CSVSheet.Range[
                    rngFirstCell.get_Address(System.Type.Missing, System.Type.Missing, Excel.XlReferenceStyle.xlA1, System.Type.Missing, System.Type.Missing),
                    rngLastCell.get_Address(System.Type.Missing, System.Type.Missing, Excel.XlReferenceStyle.xlA1, System.Type.Missing, System.Type.Missing)
                    ];

                rngDelete = rngNext.EntireColumn;
                // The extra columns go first, while the indices taken from row 2 and the used
                // range are still valid; deleting column A before would shift every column left by
                // one.
                rngDelete.Delete(System.Type.Missing);

                // Delete first column
                rngDeleteColumns = CSVSheet.Columns;
                rngDeleteColumn = rngDeleteColumns[1];
                // Column A is removed; CopyCSVLayout never wrote to it, since both pastes start in
                // column B.
                rngDeleteColumn.Delete(System.Type.Missing);

                // Delete unnecessary rows
                rngDeleteRows = CSVSheet.Rows;
                rngDeleteRow = rngDeleteRows["2:4"];
                // Rows 2 to 4 held the sort key, the format codes and the formula template. Once
                // they are deleted, the top layout row sits directly above the data.
                rngDeleteRow.Delete(System.Type.Missing);
            }
            finally
            {
                if (rngUsedRange != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngUsedRange);
                    rngUsedRange = null;
                }
                if (rngNext != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngNext);
                    rngNext = null;
                }
                if (rngDelete != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngDelete);
                    rngDelete = null;
                }
                if (rngDeleteRow != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngDeleteRow);
                    rngDeleteRow = null;
                }
                if (rngFirstCell != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngFirstCell);
                    rngFirstCell = null;
                }
                if (rngLastCell != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngLastCell);
                    rngLastCell = null;
                }

                if (rngUsedColumns != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngUsedColumns);
                    rngUsedColumns = null;
                }

                if (rngDeleteColumns != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngDeleteColumns);
                    rngDeleteColumns = null;
                }

                if (rngDeleteColumn != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngDeleteColumn);
                    rngDeleteColumn = null;
                }

                if (rngDeleteRows != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rngDeleteRows);
                    rngDeleteRows = null;
                }

            }

        }
    }
}
