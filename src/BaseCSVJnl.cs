/*
 * Builds a journal upload CSV from an Excel journal sheet through COM interop. The constructor
 * reads the non-cash flag and balance date. CopyCSVFile then copies the journal rows from JnlFrom
 * to JnlTo, as values, into a new workbook and records LastRow. SaveWorkbook writes that workbook
 * as a versioned CSV file and closes it. Callers set JnlFrom, JnlTo and CSVPath before these
 * calls, and each method releases the COM objects it obtains in a finally block.
 */
using System;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;

namespace LorraRex
{
    /// <summary>
    /// Base class for journal exports; ArrangeCSV and CheckBalance are virtual so subclasses can
    /// change how the sheet is shaped and how balance is checked.
    /// </summary>
    public class BaseCSVJnl
    {
        /// <summary>
        /// Backing field for CSVSheet; the setter releases the old COM reference held here before
        /// storing a new one.
        /// </summary>
        private Worksheet csvSheet;

        /// <summary>
        /// Backing field for CSVWB; released the same way as csvSheet when it is replaced and again
        /// in the finalizer.
        /// </summary>
        private Workbook csvWB;

        public Worksheet Source { get; set; }

        public _Application ExcelApp { get; set; }

        public Range SourceClls { get; set; }

        public int LastRow { get; set; }

        public bool Reversing { get; set; }

        public bool IsAO { get; set; }

        public DateTime BalanceDate { get; set; }

        public bool NonCash { get; set; }

        public int JnlFrom { get; set; }

        public int JnlTo { get; set; }

        public string CSVPath { get; set; }

        public string AmtCol { get; set; }

        public string GSTCol { get; set; }

        public int HeaderRow { get; set; }

        public Worksheet CSVSheet
        {
            get
            {
                return csvSheet;
            }
            set
            {
                if (csvSheet != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(csvSheet);
                }
                csvSheet = value;
            }
        }

        public Workbook CSVWB
        {
            get
            {
                return csvWB;
            }
            set
            {
                if (csvWB != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(csvWB);
                }
                csvWB = value;
            }
        }

        /// <summary>
        /// Needs AddinModule.CurrentInstance to be set. NonCash and BalanceDate are read once here,
        /// so later edits to the sheet are not seen by this instance.
        /// </summary>
        public BaseCSVJnl(Worksheet ws)
        {
            Source = ws;
            SourceClls = ws.Cells;
            ExcelApp = AddinModule.CurrentInstance.ExcelApp;

            GetNonCashValue();
            GetBalanceDate();
        }

        /// <summary>
        /// Runs on the finalizer thread and releases only the CSV sheet, CSV workbook and cached
        /// Source cells; Source and ExcelApp are left to the caller.
        /// </summary>
        ~BaseCSVJnl()
        {
            if (csvSheet != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(csvSheet);
            }
            if (csvWB != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(csvWB);
            }
            if (SourceClls != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(SourceClls);
            }
        }

        /// <summary>
        /// Copies a CSV file from our own format to a generic 6column format to standardize procedures 
        /// </summary>
        public void CopyCSVFile()
        {
            Workbooks workbooks = null;
            Sheets sheets = null;
            Range csvSheetCells = null;
            Range copyRange = null;
            Range rng1 = null;

            try
            {
                // create new workbook holding our converted csv source
                workbooks = ExcelApp.Workbooks;
                CSVWB = workbooks.Add();
                sheets = CSVWB.Worksheets;
                CSVSheet = sheets[1];
                csvSheetCells = CSVSheet.Cells;

                EWSBaseSheet baseSheet = new EWSBaseSheet(Source, false);
                // Starts one row above the row holding JnlFrom and ends at the row of the next
                // journal, JnlTo + 1. For example, with journal 3 on row 20 and journal 6 on row
                // 40, JnlFrom 3 and JnlTo 5 copy A19:Z40.
                double startingRow = baseSheet.GetRowNumberForValue<int>("rJournalNos", JnlFrom) - 1;
                double endingRow = baseSheet.GetRowNumberForValue<int>("rJournalNos", JnlTo + 1);

                // A result of 0 means the lookup for the next journal number gave no row, so the
                // copy ends at the rJournalUnder row instead.
                if (endingRow == 0.0)
                    endingRow = baseSheet.GetRowNumberForRange("rJournalUnder");

                rng1 = Source.Range[string.Format("A{0}:Z{1}", startingRow, endingRow)];
                // Copies through the clipboard so that PasteSpecial can paste values only, which
                // turns formulas into fixed numbers and text.
                rng1.Copy();
                // paste to CSV sheet
                csvSheetCells.PasteSpecial(XlPasteType.xlPasteValues);

                // clear copy buffer for excel
                ExcelApp.CutCopyMode = (Microsoft.Office.Interop.Excel.XlCutCopyMode)0;

                // set lastrow
                SetLastRow();
            }

            finally
            {
                if (copyRange != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(copyRange);
                if (csvSheetCells != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(csvSheetCells);
                if (workbooks != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(workbooks);
                if (sheets != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(sheets);
                if (rng1 != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rng1);
            }
        }

        protected void TrimSheet()
        {

        }

        // PROTECTED METHODS

        protected void SetLastRow()
        {
            Range cll = null;
            Range lstRow = null;

            try
            {
                cll = CSVSheet.Range["F65536"];
                lstRow = cll.End[XlDirection.xlUp];
                LastRow = lstRow.Row + 1;
            }
            finally
            {
                if (cll != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cll);
                if (lstRow != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(lstRow);
            }
        }

        /// <summary>
        /// Match with match type 0 needs an exact match and gives the 1-based position of the first
        /// cell in column F equal to JnlFrom. HeaderRow is two rows above it, so a match on row 5
        /// gives 3. If nothing matches, Match raises a COM exception, which the caller receives
        /// after the finally block runs.
        /// </summary>
        protected void SetHeaderRow()
        {
            Range colF = null;
            WorksheetFunction wsFunc = null;
            Range cls = null;

            try
            {
                wsFunc = ExcelApp.WorksheetFunction;

                cls = CSVSheet.Columns;

                colF = cls[6];

                HeaderRow = (Convert.ToInt32(wsFunc.Match(JnlFrom, colF, 0)) - 2);
            }
            finally
            {
                if (wsFunc != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(wsFunc);
                if (colF != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(colF);
                if (cls != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cls);
            }
        }

        

        /// <summary>
        /// NonCash is true when the rChkNonCash cell holds the text "R".
        /// </summary>
        private void GetNonCashValue()
        {
            Range cell = null;

            try
            {
                cell = Source.Range["rChkNonCash"];

                NonCash = cell.Value2 == "R";
            }
            finally
            {
                if (cell != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cell);
            }
        }

        /// <summary>
        /// Reads BalanceDate from the Workbench sheet. If that text cannot be turned into a date,
        /// BalanceDate becomes DateTime.MinValue and no error is raised.
        /// </summary>
        private void GetBalanceDate()
        {
            string dte;
            EWSBaseSheet ewsBase = new EWSBaseSheet("Workbench");

            dte = ewsBase.GetRangeValue("BalanceDate");

            try
            {
                BalanceDate = DateConverter.GetDateFromExcelString(dte);
            }
            catch
            {
                BalanceDate = default(DateTime);
            }
        }

        /// <summary>
        /// A one-dimensional array assigned to Value2 fills one row from left to right, so the
        /// range should be one row as wide as Headings.
        /// </summary>
        public void SetHeaders(string range, string[] Headings)
        {
            Range cell = null;
            try
            {
                cell = CSVSheet.Range[range];
                cell.Value2 = Headings;
            }
            finally
            {
                if (cell != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cell);
            }

        }

        /// <summary>
        /// Deletes every comma from all cell contents on the CSV sheet, including commas inside
        /// text values.
        /// </summary>
        private void RemoveCommas()
        {
            Range cells = null;
            try
            {
                cells = CSVSheet.Cells;
                cells.Replace(",", "");
            }
            finally
            {
                if (cells != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cells);
            }

        }

        /// <summary>
        /// Tries names "&lt;client&gt; v1", "&lt;client&gt; v2" and so on until no file with that
        /// name exists in CSVPath. With v1 and v2 present, it saves as v3. The word "reversal" is
        /// added only when Reversing and IsAO are both set. Directory.GetFiles throws if CSVPath
        /// does not exist.
        /// </summary>
        public void SaveWorkbook()
        {
            var baseSheet =  new EWSBaseSheet("Workbench");
            string clientName = baseSheet.GetRangeValue("ClientName");
            string runName;
            int i = 0;
            string fileName;
            string[] lst;

            if (Reversing && IsAO)
                runName = string.Format("{0} reversal v", clientName);
            else
                runName = string.Format("{0} v", clientName);

            do
            {
                i++;

                // check if the file name exists already for the current version of the file...
                fileName = runName + i;

                lst = System.IO.Directory.GetFiles(CSVPath, $"{fileName}.csv");
            }
            while (lst.Length > 0);



            // SAVE with No Prompts

            var flName = $"{CSVPath}\\{fileName}.csv";

            // The xlCSV format writes only the active sheet, which is the first sheet of the new
            // workbook. The workbook is closed right after without saving again.
            CSVWB.SaveAs(flName, XlFileFormat.xlCSV, AccessMode: XlSaveAsAccessMode.xlNoChange);
            CSVWB.Close(false);

            MessageBox.Show($"Journal upload file created and saved at {CSVPath}\\{fileName}.csv");
        }

        /// <summary>
        /// Walks the rJournalNos cells in order. For each whole number from JnlFrom to JnlTo, it
        /// writes a formula five columns to the left that shows "R" while column F of that row
        /// still holds that number. It stops at JnlTo or at the first larger number, so it expects
        /// the journal numbers to rise down the range.
        /// </summary>
        public void SetReversingIndicator()
        {
            Range rangex = null;
            Range cell = null;
            Range cleanCell = null;

            try
            {
                rangex = Source.Range["rJournalNos"];
                int cnt = rangex.Count;

                for (int i = 1; i <= cnt; i++)
                {
                    cell = rangex[i];

                    if (cell.Value2 != null)
                    {
                        int no;
                        // we have a number
                        if (int.TryParse(cell.Value2.ToString(), out no))
                        {
                            // we have a clean number
                            if (no <= JnlTo && no >= JnlFrom)
                            {
                                // we have a journal that needs a reverse
                                int rw = cell.Row;
                                cleanCell = cell.Offset[0, -5];

                                // Sheet protection is lifted only around the formula write and
                                // restored at once, for each journal found.
                                SheetProtect protect = new SheetProtect(new EWSBaseSheet(Source, false));
                                protect.CheckProtection();
                                // For journal 4 on row 25 this writes =if(F25=4,"R",""). The
                                // column F reference is fixed and does not follow the rJournalNos
                                // column.
                                cleanCell.Formula = string.Format("=if(F{0}={1},\"R\",\"\")", rw, no);
                                protect.Reprotect(false);

                                if (no == JnlTo)
                                    return;

                            }
                            else if (no > JnlTo)
                            {
                                // no more reveral journal could be in range
                                return;
                            }

                        }

                    }

                    // Releases the cell and its offset cell on each pass, so only one pair is held
                    // at a time.
                    if (cell != null)
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(cell);
                    if (cleanCell != null)
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(cleanCell);
                }


            }
            finally
            {
                if (rangex != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rangex);
                if (cell != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cell);
                if (cleanCell != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cleanCell);
            }


        }

        /// <summary>
        /// Does nothing here; subclasses can override it to rearrange the copied sheet.
        /// </summary>
        public virtual void ArrangeCSV()
        {

        }

        /// <summary>
        /// Reads the named range variance. If it is nonzero, a warning is shown; choosing Cancel
        /// closes the CSV workbook without saving and returns false. Any exception, such as a
        /// missing variance name, returns true and the export goes on.
        /// </summary>
        public virtual bool CheckBalance()
        {
            Range variance = null;

            try
            {
                variance = Source.Range["variance"];

                if (variance.Value2 != 0)
                {
                    if (MessageBox.Show("Warning: Journal does not balance!", "Warning", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
                    {
                        CSVWB.Close(false);
                        return false;
                    }
                }

                return true;
            }
            catch
            {
                return true;
            }
            finally
            {
                if (variance != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(variance);
            }
        }
    }
}
