/*
 * Keeps a table of the workbook's tabs in a hidden worksheet. Each row holds one tab's type, name,
 * title, on/off flag, sort index, section, hyperlink, multi-sheet flag and counters, and workbook
 * named ranges locate the columns. Both constructors call SetColumns, which turns those names into
 * column numbers and creates the two status column names if they are absent; every later read or
 * write depends on those numbers. GetDataRow finds a tab's row, RetrieveSheetData and SetSheetData
 * read and write it, and AddSheetRow appends a row and then re-sorts the table by index. COM
 * ranges taken in a method are released in its finally block, and the three cached ranges are
 * released by the finalizer.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Range = Microsoft.Office.Interop.Excel.Range;

namespace LorraRex
{
    /// <summary>
    /// Worksheet wrapper over the hidden tab table; WS, ExcelApp, thisWorkbook and the cell helpers
    /// come from EWSBaseSheet.
    /// </summary>
    public class HiddenSheet : EWSBaseSheet
    {
        /// <summary>
        /// Cached named ranges for the sheet type, tab name and section columns. GetDataRow and
        /// GetNextIndexInSection run MATCH against them, AddSheetRow uses End(xlDown) from
        /// SheetTypeRg, and the finalizer releases them.
        /// </summary>
        public Range SheetTypeRg;
        public Range TabNameRg;
        public Range SectionRg;
        /// <summary>
        /// Passes the worksheet name Hidden to the base constructor, then resolves all column
        /// numbers so that the object is ready for row access.
        /// </summary>
        public HiddenSheet() : base("Hidden")
        {
            SetColumns();
        }

        /// <summary>
        /// Wraps an existing worksheet and forwards releaseSheet to the base; the column numbers
        /// are still resolved here, so the worksheet must carry the named ranges.
        /// </summary>
        public HiddenSheet(Worksheet pWS,bool releaseSheet) : base(pWS,releaseSheet)
        {
            SetColumns();
        }

        /// <summary>
        /// Releases only the three cached ranges held in fields; every other range is released by
        /// the method that obtained it.
        /// </summary>
        ~HiddenSheet()
        {
            if (TabNameRg != null)
            {
                Marshal.ReleaseComObject(TabNameRg);
            }
            if (SheetTypeRg != null)
            {
                Marshal.ReleaseComObject(SheetTypeRg);
            }
            if (SectionRg != null)
            {
                Marshal.ReleaseComObject(SectionRg);
            }
        }

        /// <summary>
        /// One-based worksheet column numbers, each filled by SetColumns from the named range of
        /// the same name and used by every row read and write below.
        /// </summary>
        public int SheetTypeCol { get; set; }
        public int TabNameCol { get; set; }
        public int SheetTitleCol { get; set; }
        public int OnOffCol { get; set; }
        public int IndexCol { get; set; }
        public int SectionCol { get; set; }
        public int HyperlinkCol { get; set; }
        public int MultiSheetCol { get; set; }
        public int SheetCountCol { get; set; }
        public int FileNameCol { get; set; }
        public int JournalCol { get; set; }
        public int B1SectionCol { get; set; }
        public int NotesCountCol { get; set; }
        public int F1ODGSTCol { get; set; }
        public int F1UCGSTCol { get; set; }
        public int SheetStatusCol { get; set; }
        public int ReviewStatusCol { get; set; }

        public SheetData sheetData { get; set; }

        /// <summary>
        /// Caches the three ranges used for lookups, then turns each named column into a number.
        /// F1UCGSTCol must be set before SetNewColumns runs, because any missing status columns are
        /// placed relative to it.
        /// </summary>
        public void SetColumns()
        {
            SheetTypeRg = WS.get_Range("SheetTypeCol");
            TabNameRg = WS.get_Range("TabNameCol");
            SectionRg = WS.get_Range("SectionCol");

            SheetTypeCol = GetColumnOfRange("SheetTypeCol");
            TabNameCol = GetColumnOfRange("TabNameCol");
            SheetTitleCol = GetColumnOfRange("SheetTitleCol");
            OnOffCol = GetColumnOfRange("OnOffCol");
            IndexCol = GetColumnOfRange("IndexCol");
            SectionCol = GetColumnOfRange("SectionCol");
            HyperlinkCol = GetColumnOfRange("HyperlinkCol");
            MultiSheetCol = GetColumnOfRange("MultiSheetCol");
            SheetCountCol = GetColumnOfRange("SheetCountCol");
            FileNameCol = GetColumnOfRange("FileNameCol");
            JournalCol = GetColumnOfRange("JournalCol");
            B1SectionCol = GetColumnOfRange("B1SectionCol");
            NotesCountCol = GetColumnOfRange("NotesCountCol");
            F1ODGSTCol = GetColumnOfRange("F1ODGSTCol");
            F1UCGSTCol = GetColumnOfRange("F1UCGSTCol");
            SetNewColumns();
        }

        public void SetNewColumns()
        {
            // A 0 from GetColumnOfRange for Sheet_Status is treated as absent, so both status
            // names are created before their numbers are read back.
            if(GetColumnOfRange("Sheet_Status")==0)
            {
                AddStatusColumnsToHiddenSheet();
            }
            SheetStatusCol = GetColumnOfRange("Sheet_Status");
            ReviewStatusCol = GetColumnOfRange("Review_Status");
        }

        /// <summary>
        /// Names the two columns just to the right of F1UCGSTCol; for example, with F1UCGSTCol =
        /// 15, Sheet_Status becomes column 16 and Review_Status becomes column 17.
        /// </summary>
        public void AddStatusColumnsToHiddenSheet()
        {
            int col = F1UCGSTCol;
            AssignNameToColumn(col + 1, "Sheet_Status");
            AssignNameToColumn(col + 2, "Review_Status");
        } 

        /// <summary>
        /// Builds a SheetData from the row that GetDataRow finds for tabName, or returns null when
        /// no row matches. OnOff, Index and MultiSheet go through strict int or double parsing,
        /// while the count, journal and status fields go through Functions.CellValueToInt. The two
        /// F1 GST columns are not read into the result.
        /// </summary>
        public SheetData RetrieveSheetData(string tabName)
        {
            var SheetData = new SheetData();
            double row = GetDataRow(tabName);
            if (row!=0)
            {
                SheetData.SheetType = GetRangeValue_R1C1(row, SheetTypeCol);
                SheetData.TabName = GetRangeValue_R1C1(row, TabNameCol);
                SheetData.SheetTitle = GetRangeValue_R1C1(row, SheetTitleCol);
                SheetData.OnOff = int.Parse(GetRangeValue_R1C1(row, OnOffCol));
                SheetData.Index = double.Parse(GetRangeValue_R1C1(row, IndexCol));
                SheetData.Section = GetRangeValue_R1C1(row, SectionCol);
                SheetData.Hyperlink = GetRangeValue_R1C1(row, HyperlinkCol);
                SheetData.MultiSheet = int.Parse(GetRangeValue_R1C1(row, MultiSheetCol));
                SheetData.SheetCount = Functions.CellValueToInt(GetRangeValue_R1C1(row, SheetCountCol));
                SheetData.FileName = GetRangeValue_R1C1(row, FileNameCol);
                SheetData.Journal = Functions.CellValueToInt(GetRangeValue_R1C1(row, JournalCol));
                SheetData.B1Section = GetRangeValue_R1C1(row, B1SectionCol);
                SheetData.NotesCount = Functions.CellValueToInt(GetRangeValue_R1C1(row, NotesCountCol));
                SheetData.ReviewStatus = GetRangeValue_R1C1(row, ReviewStatusCol);
                SheetData.SheetStatus = Functions.CellValueToInt(GetRangeValue_R1C1(row, SheetStatusCol));
                return SheetData;
            }
            return null;
        }

        /// <summary>
        /// Writes one value into the row for tabName, choosing the column by the field name in
        /// dataName. When no row matches, nothing is written. An unrecognised dataName leaves col
        /// at 0, which is passed on as is. Any exception raised while writing is handed to ErrorLog
        /// and not rethrown.
        /// </summary>
        public void SetSheetData<T>(string tabName, string dataName, T dataVal, bool isFunction = false)
        {
            double row = GetDataRow(tabName);
            if (row > 0)
            {
                int col = 0;
                try
                {
                    switch (dataName)
                    {
                        case "SheetType":
                            col = SheetTypeCol;
                            break;
                        case "TabName":
                            col = TabNameCol;
                            break;
                        case "SheetTitle":
                            col = SheetTitleCol;
                            break;
                        case "OnOff":
                            col = OnOffCol;
                            break;
                        case "Index":
                            col = IndexCol;
                            break;
                        case "Section":
                            col = SectionCol;
                            break;
                        case "Hyperlink":
                            col = HyperlinkCol;
                            break;
                        case "MultiSheet":
                            col = MultiSheetCol;
                            break;
                        case "SheetCount":
                            col = SheetCountCol;
                            break;
                        case "FileName":
                            col = FileNameCol;
                            break;
                        case "Journal":
                            col = JournalCol;
                            break;
                        case "B1Section":
                            col = B1SectionCol;
                            break;
                        case "NotesCount":
                            col = NotesCountCol;
                            break;
                        case "F1UCGST":
                            col = F1UCGSTCol;
                            break;
                        case "F1ODGST":
                            col = F1ODGSTCol;
                            break;
                        case "SheetStatus":
                            col = SheetStatusCol;
                            break;
                        case "ReviewStatus":
                            col = ReviewStatusCol;
                            break;
                    }
                    // With isFunction set, dataVal's string form is written as an R1C1 formula
                    // rather than a value, so relative references resolve from the target cell.
                    if (isFunction)
                    {
                        SetRangeFormula_R1C1(dataVal.ToString(),row,col);
                    }
                    else
                    {
                        SetRangeValue_R1C1(dataVal,row,col);
                    }
                }
                catch (Exception ex)
                {
                    new ErrorLog(ex, false);
                }
            }
        }

        /// <summary>
        /// Returns the one-based position of TabName from an exact MATCH, which callers use
        /// directly as a worksheet row number. The tab name column is searched first, and the sheet
        /// type column only if that fails. MATCH throws when nothing matches, so 0 means the name
        /// is found in neither column.
        /// </summary>
        public double GetDataRow(string TabName)
        {
            try{
                return ExcelApp.WorksheetFunction.Match(TabName, TabNameRg, 0);
            } 
            catch 
            {
                try{
                    return ExcelApp.WorksheetFunction.Match(TabName, SheetTypeRg, 0);
                }
                catch{
                    return 0;
                }
            }
        }

        /// <summary>
        /// Writes the firm name into the FirmName named range and releases the range even if the
        /// write fails.
        /// </summary>
        public void SetFirmName(string firmname)
        {
            Microsoft.Office.Interop.Excel.Range fname = null;
            try
            {
                fname = WS.get_Range("FirmName");
                fname.Value2 = firmname;
            }
            finally
            {
                if (fname != null)
                {
                    Marshal.ReleaseComObject(fname);
                }
            }
        }

        //loop down sheet names until not multi and id is - sheetname
        public string GetInsertBeforeSheet(string curSheet, double index)
        {
            // Starts on the row after curSheet and walks down the tab name column until the first
            // empty cell. It returns the first tab that exists in the workbook, has an index
            // greater than index and has a multi-sheet flag of 0. For example, with curSheet on
            // row 5 and index 2.1, a row 6 tab indexed 2.05 is skipped and a row 7 tab indexed 3
            // with flag 0 is returned. If curSheet is not in the table, MATCH throws and the
            // exception leaves after cleanup.
            Microsoft.Office.Interop.Excel.WorksheetFunction wsf = null;
            Range lookInnerCell = null;
            Range lookIdCell = null;
            Range multiCell = null;
            Range wsCells = null;
            string s = "";
            try
            {
                wsCells = WS.Cells;
                wsf = ExcelApp.WorksheetFunction;
                double innerMatch = wsf.Match(curSheet, TabNameRg, 0);
                innerMatch++;
                do
                {
                    // Cells read in the loop are released at the end of each pass, so only the
                    // current row's cells are held; the finally block covers an early return.
                    lookInnerCell = wsCells[innerMatch, TabNameCol];
                    s = lookInnerCell.Value2 == null ? "" : lookInnerCell.Value2.ToString();
                    if (s != "")
                    {
                        if (thisWorkbook.CheckIfSheetExists(s))
                        {
                            lookIdCell = wsCells[innerMatch, IndexCol];
                            // An empty index cell becomes -1 and can never be greater than index,
                            // so such rows are passed over.
                            double target = -1;
                            if (lookIdCell.Value2 != null)
                            {
                                target = (double)lookIdCell.Value2;
                            }
                            if (target > index)
                            {
                                multiCell = wsCells[innerMatch, MultiSheetCol];
                                int multi = 0;
                                if (multiCell.Value2 != null)
                                {
                                    multi = (int)multiCell.Value2;
                                }
                                if (multi == 0)
                                {
                                    return s;
                                }
                            }
                        }
                    }
                    if (lookInnerCell != null) { Marshal.ReleaseComObject(lookInnerCell); lookInnerCell = null; }
                    if (lookIdCell != null) { Marshal.ReleaseComObject(lookIdCell); lookIdCell = null; }
                    if (multiCell != null) { Marshal.ReleaseComObject(multiCell); multiCell = null; }
                    innerMatch++;
                } while (s != "");
                // Reached when an empty tab name cell ends the walk without any candidate; callers
                // get an empty string.
                return string.Empty;
            }
            finally
            {
                if (wsf != null)
                {
                    Marshal.ReleaseComObject(wsf);
                }
                if (lookInnerCell != null)
                {
                    Marshal.ReleaseComObject(lookInnerCell);
                }
                if (lookIdCell != null)
                {
                    Marshal.ReleaseComObject(lookIdCell);
                }
                if (multiCell != null)
                {
                    Marshal.ReleaseComObject(multiCell);
                }
                if (wsCells != null)
                {
                    Marshal.ReleaseComObject(wsCells);
                }
            }
        }

        //loop until actual next index with wb section
        public double GetNextIndexInSection(string section)
        {
            // Finds the first row of section, then steps down until the section cell holds a
            // different value. It returns the index from the row above that cell plus 0.01. For
            // example, if the section's rows are indexed 3.01, 3.02 and 3.03, the next row differs
            // and 3.03 + 0.01 = 3.04 is returned. A missing section makes MATCH throw.
            Microsoft.Office.Interop.Excel.WorksheetFunction wsf = null;
            Range sectionRange = null;
            Range IdRg = null;
            Range wsCells = null;
            try
            {
                wsCells = WS.Cells;
                wsf = ExcelApp.WorksheetFunction;
                double secondRow = wsf.Match(section, SectionRg, 0) + 1;
                string match = string.Empty;
                do
                {
                    sectionRange = wsCells[secondRow, SectionCol];
                    match = sectionRange.Value2 == null ? string.Empty : sectionRange.Value2.ToString();
                    
                    if (match != section)
                    {
                        // The row above the first non-matching row is the last row of the section,
                        // so its index is the largest in the section when the table is sorted by
                        // index.
                        IdRg = wsCells[secondRow-1, IndexCol];
                        return (double)IdRg.Value2 + 0.01;
                    }
                    secondRow++;
                } while (match != string.Empty);
                return 0;
            }
            finally
            {
                if (wsf != null)
                {
                    Marshal.ReleaseComObject(wsf);
                }
                if (IdRg != null)
                {
                    Marshal.ReleaseComObject(IdRg);
                }
                if (sectionRange != null)
                {
                    Marshal.ReleaseComObject(sectionRange);
                }
                if (wsCells != null)
                {
                    Marshal.ReleaseComObject(wsCells);
                }
            }
        }

        /// <summary>
        /// Clones the row for sheetType under a new tab name, turned off and marked single.
        /// Hyperlink and SheetCount are left unset, so AddSheetRow builds the hyperlink formula and
        /// writes the default count.
        /// </summary>
        public void AddMultiSheetRow(string sheetType,string sheetName)
        {
            SheetData curSheet = new SheetData();
            curSheet = RetrieveSheetData(sheetType);
            SheetData newSheet = new SheetData();
            newSheet.SheetType = curSheet.SheetType;
            newSheet.TabName = sheetName;
            newSheet.SheetTitle = curSheet.SheetTitle;
            newSheet.OnOff = WorkbookSheet.OnOffEnum.Off;
            newSheet.Index = curSheet.Index;
            newSheet.Section = curSheet.Section;
            newSheet.MultiSheet = WorkbookSheet.MultiSheetEnum.Single;
            newSheet.FileName = curSheet.FileName;
            newSheet.Journal = curSheet.Journal;
            newSheet.B1Section = curSheet.B1Section;

            AddSheetRow(newSheet);

        }

        /// <summary>
        /// Appends a row for newData and re-sorts the table by index. It returns 1 when a row is
        /// added, 2 when the tab is already listed and must be kept, and 3 when customSheet is set
        /// and the name's base tab is a multi-sheet. A listed row of type Custom or Z whose
        /// worksheet no longer exists is deleted first and then added again.
        /// </summary>
        public int AddSheetRow(SheetData newData, bool customSheet = false)
        {
            Range sheetListStart = null;
            Range sheetTypeRange = null;
            Range tabNameRange = null;
            Range sheetTitleRange = null;
            Range onOffRange = null;
            Range indexRange = null;
            Range sectionRange = null;
            Range hyperlinkRange = null;
            Range multiSheetRange = null;
            Range sheetCountRange = null;
            Range fileNameRange = null;
            Range journalRange = null;
            Range B1SectionRange = null;
            Range wsCells = null;
            try
            {
                wsCells = WS.Cells;
                if (customSheet){
                    if (CheckIfTabNameIsMulti(newData.TabName))
                    {
                        return 3;
                    }
                }

                // GetDataRow also searches the sheet type column, so a tab name equal to an
                // existing sheet type counts as already listed.
                if (GetDataRow(newData.TabName) != 0)
                {
                    if (!thisWorkbook.CheckIfSheetExists(newData.TabName))
                    {
                        var workPaperRetrieved = RetrieveSheetData(newData.TabName);
                        if (workPaperRetrieved.SheetType == "Custom" || workPaperRetrieved.SheetType == "Z")
                        {
                            DeleteSheetRow(newData.TabName);
                        }
                        else
                        {
                            return 2;
                        }
                    }
                    else
                    {
                        return 2;
                    }
                }


                // The new row goes directly under the cell that End(xlDown) reaches from the sheet
                // type range, so any gap in that column decides where the row lands.
                sheetListStart = SheetTypeRg.get_End(XlDirection.xlDown);
                int lastRow = sheetListStart.Row + 1;

                sheetTypeRange = wsCells[lastRow, SheetTypeCol];
                sheetTypeRange.Value2 = newData.SheetType;
                tabNameRange = wsCells[lastRow, TabNameCol];
                int temp;
                // Prefixing a purely numeric name with an apostrophe makes Excel store it as text,
                // so that a later MATCH on the string finds it; for example, 123 is written as
                // '123.
                if (int.TryParse(newData.TabName, out temp))
                {
                    tabNameRange.Value2 = string.Format("'{0}",temp.ToString());
                }
                else
                {
                    tabNameRange.Value2 = newData.TabName;
                }

                sheetTitleRange = wsCells[lastRow, SheetTitleCol];
                sheetTitleRange.Value2 = newData.SheetTitle;
                onOffRange = wsCells[lastRow, OnOffCol];
                onOffRange.Value2 = newData.OnOff;
                indexRange = wsCells[lastRow, IndexCol];
                indexRange.Value2 = newData.Index;
                sectionRange = wsCells[lastRow, SectionCol];
                sectionRange.Value2 = newData.Section;
                hyperlinkRange = wsCells[lastRow, HyperlinkCol];
                if (newData.Hyperlink == null)
                {
                    // Builds a formula that gives a link to the tab's A1 only while its on/off
                    // cell equals 1. get_Address(false) makes only the row relative; for example,
                    // with OnOff at D7 and tab Cash this yields =if($D7=1,"#'Cash'!A1","#rc").
                    hyperlinkRange.Formula = string.Format("=if({0}=1,\"#'{1}'!A1\",\"#rc\")", onOffRange.get_Address(false), newData.TabName);
                }
                else
                {
                    hyperlinkRange.Value2 = newData.Hyperlink;
                }
                multiSheetRange = wsCells[lastRow, MultiSheetCol];
                multiSheetRange.Value2 = newData.MultiSheet;
                sheetCountRange = wsCells[lastRow, SheetCountCol];
                sheetCountRange.Value2 = newData.SheetCount;
                fileNameRange = wsCells[lastRow, FileNameCol];
                fileNameRange.Value2 = newData.FileName;
                journalRange = wsCells[lastRow, JournalCol];
                journalRange.Value2 = newData.Journal;
                B1SectionRange = wsCells[lastRow, B1SectionCol];
                // A null B1Section is derived from the workbook section through
                // GetB1SectionFromWBSection, so an unmapped section is stored as n/a.
                B1SectionRange.Value2 = (newData.B1Section == null) ? GetB1SectionFromWBSection(newData.Section) : newData.B1Section;
                // After this sort, lastRow no longer points at the new row, so later lookups must
                // go through GetDataRow.
                SortSheetDataByIndex();
                return 1;
            }
            finally
            {
                if (sheetListStart != null)
                {
                    Marshal.ReleaseComObject(sheetListStart);
                }

                if (sheetTypeRange != null)
                {
                    Marshal.ReleaseComObject(sheetTypeRange);
                }
                if (tabNameRange != null)
                {
                    Marshal.ReleaseComObject(tabNameRange);
                }
                if (sheetTitleRange != null)
                {
                    Marshal.ReleaseComObject(sheetTitleRange);
                }
                if (onOffRange != null)
                {
                    Marshal.ReleaseComObject(onOffRange);
                }
                if (indexRange != null)
                {
                    Marshal.ReleaseComObject(indexRange);
                }
                if (sectionRange != null)
                {
                    Marshal.ReleaseComObject(sectionRange);
                }
                if (hyperlinkRange != null)
                {
                    Marshal.ReleaseComObject(hyperlinkRange);
                }
                if (multiSheetRange != null)
                {
                    Marshal.ReleaseComObject(multiSheetRange);
                }
                if (sheetCountRange != null)
                {
                    Marshal.ReleaseComObject(sheetCountRange);
                }
                if (fileNameRange != null)
                {
                    Marshal.ReleaseComObject(fileNameRange);
                }
                if (journalRange != null)
                {
                    Marshal.ReleaseComObject(journalRange);
                }
                if (B1SectionRange != null)
                {
                    Marshal.ReleaseComObject(B1SectionRange);
                }
                if (wsCells != null)
                {
                    Marshal.ReleaseComObject(wsCells);
                }
            }
        }

        /// <summary>
        /// Reduces the name to the part before its first dot, as in B3.2 to B3, and reports whether
        /// that base tab's row is marked Multi. A name with no dot, or with a dot only in first
        /// position, is looked up whole, and an unlisted name gives false.
        /// </summary>
        private bool CheckIfTabNameIsMulti(string tabName)
        {
            string sheetTab;
            if (tabName.IndexOf(".") > 0)
            {
                sheetTab = tabName.Substring(0, tabName.IndexOf("."));
            }
            else
            {
                sheetTab = tabName;
            }
            var sheet = RetrieveSheetData(sheetTab);
            if (sheet != null)
            {
                return sheet.MultiSheet == WorkbookSheet.MultiSheetEnum.Multi;
            }
            return false;
        }

        /// <summary>
        /// Maps the five named workbook sections to their review names; any other value, including
        /// null, gives n/a.
        /// </summary>
        public string GetB1SectionFromWBSection(string WBSection)
        {
            switch (WBSection)
            {
                case "Current Assets":
                    return "CAReview";
                case "Non-Current Assets":
                    return "NCAReview";
                case "Current Liabilities":
                    return "CLReview";
                case "Non-Current Liabilities":
                    return "NCLReview";
                case "Profit and Loss":
                    return "PLReview";
                default:
                    return "n/a";
            }
        }

        /// <summary>
        /// Sorts the SheetInfo named range in ascending order on the IndexCol named range, treating
        /// the first row as a header. The worksheet's Sort object keeps its fields between uses, so
        /// they are cleared first to avoid sorting on older keys as well.
        /// </summary>
        private void SortSheetDataByIndex()
        {
            Range indexRange = null;
            Range infoRange = null;
            Sort oSort = null;
            try
            {
                oSort = WS.Sort;
                oSort.SortFields.Clear();
                indexRange = WS.get_Range("IndexCol");
                infoRange = WS.get_Range("SheetInfo");
                oSort.SortFields.Add(indexRange, XlSortOn.xlSortOnValues, XlSortOrder.xlAscending);
                oSort.SetRange(infoRange);
                oSort.Header = XlYesNoGuess.xlYes;
                oSort.Apply();
            }
            finally
            {
                if (indexRange != null)
                {
                    Marshal.ReleaseComObject(indexRange);
                }
                if (infoRange != null)
                {
                    Marshal.ReleaseComObject(infoRange);
                }
                if(oSort !=null)
                {
                    Marshal.ReleaseComObject(oSort);
                }
            }
        }

        /// <summary>
        /// Removes the cells from the sheet type column through column 50 in the tab's row and
        /// shifts the cells below up, so that the table stays contiguous. Nothing happens when the
        /// tab is not found.
        /// </summary>
        public void DeleteSheetRow(string tabName)
        {
            Range selectRange = null;
            Range rowEndCell = null;
            Range sheetTypeRange = null;
            Range wsCells = null;
            try
            {
                wsCells = WS.Cells;
                double row = GetDataRow(tabName);
                if (row > 0)
                {
                    sheetTypeRange = wsCells[row, SheetTypeCol];
                    rowEndCell = wsCells[row, 50];
                    selectRange = WS.Range[sheetTypeRange, rowEndCell];
                    selectRange.Delete(XlDeleteShiftDirection.xlShiftUp);
                }
            }
            finally
            {
                if(selectRange != null)
                {
                    Marshal.ReleaseComObject(selectRange);
                }
                if(rowEndCell != null)
                {
                    Marshal.ReleaseComObject(rowEndCell);
                }
                if(sheetTypeRange != null)
                {
                    Marshal.ReleaseComObject(sheetTypeRange);
                }
                if (wsCells != null)
                {
                    Marshal.ReleaseComObject(wsCells);
                }
            }
        }

        /// <summary>
        /// Maps the show flag to the On or Off enum value and stores it in the OnOff column through
        /// SetSheetData, so a missing tab is ignored.
        /// </summary>
        public void UpdateHiddenOnOff( string tabName, bool show, bool IsSheetType = false)
        {
            int onOff = (show) ? WorkbookSheet.OnOffEnum.On : WorkbookSheet.OnOffEnum.Off;
            SetSheetData(tabName, "OnOff", onOff);
        }

        /// <summary>
        /// Applies the worksheet SUM function to the whole notes count column; SUM skips text and
        /// blank cells, so header text does not change the total.
        /// </summary>
        public double SumNotesColumn()
        {
            Range tblRange = null;
            Range cols = null;
            Microsoft.Office.Interop.Excel.WorksheetFunction wsFn = null;
            try
            {
                cols = WS.Columns;
                tblRange = cols[NotesCountCol];
                wsFn = ExcelApp.WorksheetFunction;
                return wsFn.Sum(tblRange);
            }
            finally{
                if(tblRange != null)
                {
                    Marshal.ReleaseComObject(tblRange);
                }
                if(cols != null)
                {
                    Marshal.ReleaseComObject(cols);
                }
                if(wsFn != null)
                {
                    Marshal.ReleaseComObject(wsFn);
                }
            }
        }
    }
}
