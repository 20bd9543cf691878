/*
 * Keeps a worksheet's section rows in step with workpaper tabs and handles the sheet's clicks and
 * edits. The constructors first read the six named column ranges into column numbers, which every
 * row method uses. To update, a tab's record comes from the hidden sheet; for each comma-separated
 * section in it, the row holding the tab's label is found or inserted by copying the section's
 * last row, then given a hyperlink, a title and a formula that pulls the tab's WPBal named range.
 * Update methods unprotect the sheet first and always reprotect it. Button, activate and change
 * events call base handlers, then workbook macros through ExcelApp.Run.
 */
using LorraRex;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace LorraRex
{
    public class B1Sheet : EWSBaseSheet
    {

        /// <summary>
        /// Builds on an existing worksheet object and then fills the column properties, so they are
        /// set before any row method runs.
        /// </summary>
        public B1Sheet(Microsoft.Office.Interop.Excel.Worksheet pWS) : base(pWS)
        {
            SetColumns();
        }

        /// <summary>
        /// Resolves the sheet by name in the base class, then fills the column properties as the
        /// other constructor does.
        /// </summary>
        public B1Sheet(string SheetName) : base(SheetName)
        {
            SetColumns();
        }


        /// <summary>
        /// One-based column numbers taken from the named ranges. If SetColumns fails partway, the
        /// columns read before the failure are kept and the rest stay 0.
        /// </summary>
        public int TabNameCol { get; set; }
        public int DescriptionCol { get; set; }
        public int WPBalCol { get; set; }
        public int GLBalCol { get; set; }
        public int CodeCol { get; set; }
        public int ReconciledCol { get; set; }

        /// <summary>
        /// Reads the first column of each of six named ranges. A missing name throws; the error is
        /// logged and not rethrown, so later names are not read. Every range object is released in
        /// finally, whether or not it was reached.
        /// </summary>
        public void SetColumns()
        {
            Microsoft.Office.Interop.Excel.Range r = null;
            Microsoft.Office.Interop.Excel.Range r1 = null;
            Microsoft.Office.Interop.Excel.Range r2 = null;
            Microsoft.Office.Interop.Excel.Range r3 = null;
            Microsoft.Office.Interop.Excel.Range r4 = null;
            Microsoft.Office.Interop.Excel.Range r5 = null;
            try
            {
                r = WS.Range["TabNameCol"];
                this.TabNameCol = r.Column;

                r1 = WS.Range["DescriptionCol"];
                this.DescriptionCol = r1.Column;

                r2 = WS.Range["WPBalCol"];
                this.WPBalCol = r2.Column;

                r3 = WS.Range["GLBalCol"];
                this.GLBalCol = r3.Column;

                r4 = WS.Range["CodeCol"];
                this.CodeCol = r4.Column;

                r5 = WS.Range["ReconciledCol"];
                this.ReconciledCol = r5.Column;
            }
            catch (Exception ex)
            {
                new ErrorLog(ex);
            }
            finally
            {
                if (r != null) Marshal.ReleaseComObject(r);
                if (r1 != null) Marshal.ReleaseComObject(r1);
                if (r2 != null) Marshal.ReleaseComObject(r2);
                if (r3 != null) Marshal.ReleaseComObject(r3);
                if (r4 != null) Marshal.ReleaseComObject(r4);
                if (r5 != null) Marshal.ReleaseComObject(r5);
            }
        }

        /// <summary>
        /// For each comma-separated section in the tab's record, finds the row labelled with the
        /// tab name plus that section's bracket suffix, adds the row if absent, and writes the
        /// WPBal formula. Example: tab "A.10" with B1Section "CAReview(1),CLReview(2)" gives,
        /// first, label "A.10 (1)" looked up in CATabName with WPBal1, then "A.10 (2)" in CLTabName
        /// with WPBal2.
        /// </summary>
        public void UpdateB1Multi(string tabName)
        {
            SheetProtect sp = new SheetProtect(this);
            try
            {
                sp.CheckProtection();
                SheetData sD = new SheetData();
                sD = thisWorkbook.hiddenSheet.RetrieveSheetData(tabName);

                // "n/a" marks a tab with no section rows; nothing is changed for it.
                if (sD.B1Section != "n/a")
                {
                    string[] sections = sD.B1Section.Split(',');

                    for (int i = 0; i < sections.Length; i++)
                    {
                        // The record's B1Section is overwritten with the single section so that
                        // AddRowToSection sees only that one.
                        sD.B1Section = sections[i];
                        sD.WPBalRange = string.Format("WPBal{0}", (i + 1).ToString());

                        string searchRange = GetB1TabName_MultiSection(tabName, sD.B1Section);
                        string tabNameRng = GetTabNameRange(sD.B1Section);
                        // A result of 0 is treated as "label not found".
                        double rowNumber = GetRowNumberForValue(tabNameRng, searchRange, 0);
                        if (rowNumber == 0)
                        {
                            rowNumber = AddRowToSection(sD, searchRange);
                        }
                        // Runs whether the row was found or just added, so an existing row's
                        // formula is rewritten too.
                        SetWPBal(rowNumber, tabName, sD.WPBalRange);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are shown in a dialog and logged, not rethrown; a null record also lands
                // here.
                ErrorMessage f = new ErrorMessage("An error has occurred while trying to update B1 sheet. " + ErrorMessages.ContactSupport, ex.ToString());
                f.ShowDialog();
                new ErrorLog(ex);
            }
            finally
            {
                sp.Reprotect();
            }
        }

        /// <summary>
        /// Returns the text before the first "(", or the whole string if there is none.
        /// "CAReview(1)" gives "CAReview"; "A.10 (1)" gives "A.10 " with its trailing space.
        /// </summary>
        public string TrimBrackets(string section)
        {
            int index = section.IndexOf("(");
            if (index == -1)
            {
                return section;
            }
            else
            {
                return section.Substring(0, index);
            }
        }

        /// <summary>
        /// Appends the bracketed part of the section, brackets included, to the tab name with a
        /// space. "A.10" and "NCAReview(3)" give "A.10 (3)"; a section with no "(" gives the tab
        /// name unchanged.
        /// </summary>
        public string GetB1TabName_MultiSection(string tabName, string b1Section)
        {
            int start = b1Section.IndexOf("(");
            if (start == -1)
            {
                return tabName;
            }
            try
            {
                int end = b1Section.IndexOf(")");
                // If ")" is missing or comes before "(", the length is negative and Substring
                // throws; the catch then returns the plain tab name.
                string sectionNumber = b1Section.Substring(start, end - start + 1);
                return string.Format("{0} {1}", tabName, sectionNumber);
            }
            catch
            {
                return tabName;
            }
        }

        /// <summary>
        /// Adds no rows. Rewrites the formula on every row already labelled with the tab's name in
        /// any of its sections, numbering them in the order found: the first row gets WPBal1, the
        /// second WPBal2, and so on.
        /// </summary>
        public void UpdateB1Single(string tabName)
        {
            SheetProtect sp = new SheetProtect(this);
            try
            {
                sp.CheckProtection();
                SheetData sD = new SheetData();
                sD = thisWorkbook.hiddenSheet.RetrieveSheetData(tabName);

                // Unlike the multi and custom paths, a null record is checked here and skipped
                // quietly.
                if (sD != null && sD.B1Section != "n/a")
                {
                    List<double> rowNumbers = GetRowNumbersForSheetData(sD);
                    for (int i = 1; i <= rowNumbers.Count; i++)
                    {
                        string wpBalRange = string.Format("WPBal{0}", i.ToString());
                        // The list is zero-based while the WPBal names start at 1, hence the
                        // offset.
                        SetWPBal(rowNumbers[i - 1], sD.TabName, wpBalRange);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorMessage f = new ErrorMessage("An error has occurred while trying to update B1 sheet. " + ErrorMessages.ContactSupport, ex.ToString());
                f.ShowDialog();
                new ErrorLog(ex);
            }
            finally
            {
                sp.Reprotect();
            }
        }

        /// <summary>
        /// Treats B1Section as a whole, without splitting on commas. A row is added only when the
        /// label is missing and the section is not "n/a". A formula is written only for sheet type
        /// "Z", and only on a newly added row; existing rows are left as they are.
        /// </summary>
        public void UpdateB1Custom(string tabName)
        {
            SheetProtect sp = new SheetProtect(this);
            try
            {
                sp.CheckProtection();
                SheetData sD = new SheetData();
                sD = thisWorkbook.hiddenSheet.RetrieveSheetData(tabName);
                // "n/a" or any name not in the mapping gives an empty range name here, before the
                // "n/a" check below.
                string tabNameRange = GetTabNameRange(sD.B1Section);

                double rowNumber = GetRowNumberForValue(tabNameRange, tabName, 0);
                if (rowNumber == 0)
                {
                    if (sD.B1Section != "n/a")
                    {
                        rowNumber = AddRowToSection(sD);
                        if (sD.SheetType == "Z")
                        {
                            sD.WPBalRange = "WPBal1";
                            SetWPBal(rowNumber, sD.TabName, sD.WPBalRange);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorMessage f = new ErrorMessage("An error has occurred while trying to update B1 sheet. " + ErrorMessages.ContactSupport, ex.ToString());
                f.ShowDialog();
                new ErrorLog(ex);
            }
            finally
            {
                sp.Reprotect();
            }
        }

        /// <summary>
        /// Has no catch, so exceptions reach the caller after the sheet is reprotected. Every
        /// section gets numWPSections labels, "Tab (1)" to "Tab (n)", each paired with WPBal1 to
        /// WPBaln. Example: two sections with numWPSections 3 give six lookups. A value of 0 or
        /// less does nothing.
        /// </summary>
        public void UpdateB1Sections(SheetData sheetData, int numWPSections)
        {
            SheetProtect sp = new SheetProtect(this);
            try
            {
                sp.CheckProtection();
                if (sheetData.B1Section != "n/a")
                {
                    string[] sections = sheetData.B1Section.Split(',');

                    for (int i = 0; i < sections.Length; i++)
                    {
                        for (int j = 1; j <= numWPSections; j++)
                        {
                            sheetData.B1Section = sections[i];
                            sheetData.WPBalRange = string.Format("WPBal{0}", j);

                            string tabNameRng = GetTabNameRange(sheetData.B1Section);
                            string sheetTabName = string.Format("{0} ({1})", sheetData.TabName, j);
                            // Only a row added here gets a formula; rows that already exist are
                            // not touched.
                            double rowNumber = GetRowNumberForValue(tabNameRng, sheetTabName, 0);
                            if (rowNumber == 0)
                            {
                                rowNumber = AddRowToSection(sheetData, sheetTabName);
                                SetWPBal(rowNumber, sheetData.TabName, sheetData.WPBalRange);
                            }
                        }
                    }
                }
            }
            finally
            {
                sp.Reprotect();
            }
        }

        /// <summary>
        /// Writes into the WPBal column of the given row a formula that reads the named range on
        /// the tab's sheet. Tab "A.5" with range "WPBal1" gives =iferror('A.5'!WPBal1,0), which
        /// shows 0 while the sheet or the name cannot be resolved. The quotes around the sheet name
        /// keep names with spaces or dots valid in the reference.
        /// </summary>
        public void SetWPBal(double RowNum, string tabName, string wPBalRange)
        {
            Microsoft.Office.Interop.Excel.Range r = null;
            Microsoft.Office.Interop.Excel.Range r2 = null;
            try
            {
                r = WS.Cells;
                r2 = r[RowNum, WPBalCol];
                string wPBalFormula = string.Format("=iferror('{0}'!{1},0)", tabName, wPBalRange);
                r2.Formula = wPBalFormula;
            }
            finally
            {
                if (r != null) Marshal.ReleaseComObject(r);
                if (r2 != null) Marshal.ReleaseComObject(r2);
            }
        }

        /// <summary>
        /// The row is searched using the record's TabName, not the argument passed in, and within
        /// the range mapped from the record's section. The row is deleted only when a positive row
        /// number comes back; errors are shown and logged.
        /// </summary>
        public void DeleteCustomRow(string TabName)
        {
            try
            {
                SheetData sD = thisWorkbook.hiddenSheet.RetrieveSheetData(TabName);
                string tabNameRange = GetTabNameRange(sD.B1Section);
                double RowNumber = GetRowNumberForValue(tabNameRange, sD.TabName, 0);
                if (RowNumber > 0)
                {
                    DeleteRow((int)RowNumber);
                }
            }
            catch (Exception ex)
            {
                ErrorMessage f = new ErrorMessage("An error has occurred while trying to delete a row on B1. " + ErrorMessages.ContactSupport, ex.ToString());
                f.ShowDialog();
                new ErrorLog(ex);
            }
        }

        /// <summary>
        /// Inserts a copy of the section's last row and labels it. The label is b1TabName, or the
        /// record's TabName when b1TabName is empty. Returns the row where the new entry was
        /// written. There is no catch here; callers handle failures.
        /// </summary>
        public double AddRowToSection(SheetData sheetData, string b1TabName = "")
        {
            Microsoft.Office.Interop.Excel.Range s = null;
            Microsoft.Office.Interop.Excel.Range s1 = null;
            Microsoft.Office.Interop.Excel.Range r = null;

            try
            {
                string tabName = b1TabName == "" ? sheetData.TabName : b1TabName; ; //this sets it to the tab name i.e. "A.5", if it's a blank string.

                //Need to remove bracketed section information for multi-section tabs i.e. A.10 (1)
                string section = TrimBrackets(sheetData.B1Section);

                // The trimmed section text is used directly as a worksheet range name, for example
                // "CAReview".
                s = WS.Range[section];
                s1 = s.Rows;
                // The last row of the named range serves both as the template to copy and as the
                // fallback insert position.
                r = s1[s1.Count];
                double rowNumber = GetRowToInsertAbove(tabName, section);
                // When no position comes back for the tab's prefix, the new row goes at the
                // section's last row. Example: a section over rows 10–20 with a result of 0
                // inserts at row 20.
                if (rowNumber == 0)
                {
                    rowNumber = r.Row;
                }

                // Captured before the insert, so it points at the template row as it was.
                double lastSheetRowNum = r.Row;

                CopyAndInsertRow(lastSheetRowNum, rowNumber);
                NewRow_AddTabNameAndLink(rowNumber, sheetData, tabName);
                return rowNumber;
            }
            finally
            {
                if (s != null) Marshal.ReleaseComObject(s);
                if (s1 != null) Marshal.ReleaseComObject(s1);
                if (r != null) Marshal.ReleaseComObject(r);
            }
        }

        /// <summary>
        /// Splits off the label's prefix and its separator to find the row for a new entry. A dot
        /// is checked first: "A.5" gives "A" with "."; "Misc (2)" gives "Misc" with " ("; a label
        /// with neither is passed whole with an empty separator. "A.10 (1)" gives "A" with ".".
        /// </summary>
        public double GetRowToInsertAbove(string tabName, string section)
        {
            string sep = "";
            if (tabName.IndexOf(".") != -1) sep = ".";
            else if (tabName.IndexOf(" (") != -1) sep = " (";
            string found = tabName;
            if (sep != "")
            {
                found = tabName.Substring(0, tabName.IndexOf(sep));
            }

            return GetLastRowForSheetType(found, section, TabNameCol, sep);
        }

        /// <summary>
        /// Drops everything from "(" onward and maps the six review section names to their tab-name
        /// range names, so "NCLReview(3)" gives "NCLTabName". The match is exact and
        /// case-sensitive; any other text, including "n/a" or a name with a leading space, gives
        /// "".
        /// </summary>
        public string GetTabNameRange(string B1Section)
        {
            int sectionNumberStartIndex = B1Section.IndexOf("(");
            if (sectionNumberStartIndex > -1)
            {
                B1Section = B1Section.Substring(0, sectionNumberStartIndex);
            }
            switch (B1Section)
            {
                case "CAReview":
                    return "CATabName";
                case "CLReview":
                    return "CLTabName";
                case "NCAReview":
                    return "NCATabName";
                case "NCLReview":
                    return "NCLTabName";
                case "PLReview":
                    return "PLTabName";
                case "CAAReview":
                    return "CAATabName";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Collects the rows labelled with the record's TabName across every section except "n/a",
        /// in section order and in the order returned within each section. Section entries are not
        /// trimmed, so text after a comma keeps any leading space.
        /// </summary>
        public List<double> GetRowNumbersForSheetData(SheetData sheetData)
        {
            List<double> rowNumbers = new List<double>();
            string[] sections = sheetData.B1Section.Split(',');

            for (int i = 0; i < sections.Length; i++)
            {
                if (sections[i] != "n/a")
                {
                    rowNumbers.AddRange(GetRowNumbersForValueInRange(sheetData.TabName, GetTabNameRange(sections[i]), 0, ""));
                }
            }
            return rowNumbers;
        }

        /// <summary>
        /// Fills a newly inserted row. The tab cell gets a hyperlink whose address is column 6 of
        /// the rHiddenLinkData row for the record's TabName and whose text is the B1 label.
        /// Example: TabName "A.10" with label "A.10 (1)" gives
        /// =HYPERLINK(VLOOKUP("A.10",rHiddenLinkData,6,FALSE),"A.10 (1)").
        /// </summary>
        public void NewRow_AddTabNameAndLink(double SheetRow, SheetData sheetData, string B1TabName = "")
        {
            Microsoft.Office.Interop.Excel.Range r = null;
            Microsoft.Office.Interop.Excel.Range r2 = null;
            Microsoft.Office.Interop.Excel.Range r3 = null;
            Microsoft.Office.Interop.Excel.Range r4 = null;
            Microsoft.Office.Interop.Excel.Range r5 = null;
            Microsoft.Office.Interop.Excel.Range r6 = null;

            try
            {
                if (B1TabName == "")
                    B1TabName = sheetData.TabName;
                r6 = WS.Cells;
                r = r6[SheetRow, TabNameCol];
                r.Formula = string.Format("=HYPERLINK(VLOOKUP(\"{0}\",rHiddenLinkData,6,FALSE),\"{1}\")", sheetData.TabName, B1TabName);
                CopyFormatFromCellBelow(r);
                // The font turns blue when column 3 of the same lookup row equals 1.
                string condition = string.Format("=VLOOKUP(\"{0}\",rHiddenLinkData,3,FALSE)=1", sheetData.TabName);
                ApplyConditionalFormattingFontColor(r, Colours.Blue, condition);

                //set the link type to be colour coded.
                if (sheetData.SheetType == "Link")
                {
                    // The cell just right of the tab cell gets 2 for "Link" sheets; for other
                    // types it is left as copied from the template row.
                    r2 = r.Offset[0, 1];
                    r2.Value2 = 2;
                }

                // The description column gets the record's SheetTitle.
                r3 = r6[SheetRow, DescriptionCol];
                r3.Value2 = sheetData.SheetTitle;
            }
            finally
            {
                if (r != null) Marshal.ReleaseComObject(r);
                if (r2 != null) Marshal.ReleaseComObject(r2);
                if (r3 != null) Marshal.ReleaseComObject(r3);
                if (r4 != null) Marshal.ReleaseComObject(r4);
                if (r5 != null) Marshal.ReleaseComObject(r5);
                if (r6 != null) Marshal.ReleaseComObject(r6);
            }
        }

        /// <summary>
        /// Copies the section's last row into the section's last position, which grows the named
        /// section by one row. Protection is lifted only around the insert. Errors are shown and
        /// logged.
        /// </summary>
        public void AddBlankRowToSection(string Section)
        {
            Microsoft.Office.Interop.Excel.Range s = null;
            Microsoft.Office.Interop.Excel.Range s1 = null;
            Microsoft.Office.Interop.Excel.Range r = null;
            try
            {
                s = WS.Range[Section];
                s1 = s.Rows;
                r = s1[s1.Count];
                double lastRowInSheet = r.Row;
                SheetProtect sp = new SheetProtect(this);
                sp.CheckProtection();
                CopyAndInsertRow(lastRowInSheet, lastRowInSheet);
                sp.Reprotect();
            }
            catch (Exception ex)
            {
                ErrorMessage f = new ErrorMessage("An error has occurred while trying to add a row to this section. " + ErrorMessages.ContactSupport, ex.ToString());
                f.ShowDialog();
                new ErrorLog(ex);
            }
            finally
            {
                if (s != null) Marshal.ReleaseComObject(s);
                if (s1 != null) Marshal.ReleaseComObject(s1);
                if (r != null) Marshal.ReleaseComObject(r);
            }
        }

        /// <summary>
        /// The base handler runs first. The action is then chosen by the text of the clicked
        /// range's top-left cell, and for some actions also by which named range holds that cell.
        /// Text that matches no case does nothing.
        /// </summary>
        public void HandleHyperlinkClick(Microsoft.Office.Interop.Excel.Range range)
        {
            base.HandleHyperlinkClick(range);
            Microsoft.Office.Interop.Excel.Range r = null;
            Microsoft.Office.Interop.Excel.Range r1 = null;
            try
            {
                r = range.Cells;
                r1 = r[1, 1];
                switch (r1.Value2.ToString())
                {
                    case "browse":
                        // "browse" is acted on only inside rBrowseRefresh.
                        if (CheckIntercept("rBrowseRefresh", r1))
                            BrowseRefresh();
                        break;
                    case "hide unused rows":
                        HideUnusedRows();
                        break;
                    case "show all":
                        ShowAllRows();
                        break;
                    case "Ì add row":
                        SheetProtect sp = new SheetProtect(this);
                        sp.CheckProtection();
                        // The section is chosen by which add-row named range holds the clicked
                        // cell; if none does, no row is added but protection is still restored.
                        if (CheckIntercept("CAAddRow", r1))
                            AddBlankRowToSection("CAReview");
                        else if (CheckIntercept("CLAddRow", r1))
                            AddBlankRowToSection("CLReview");
                        else if (CheckIntercept("NCAAddRow", r1))
                            AddBlankRowToSection("NCAReview");
                        else if (CheckIntercept("NCLAddRow", r1))
                            AddBlankRowToSection("NCLReview");
                        else if (CheckIntercept("PLAddRow", r1))
                            AddBlankRowToSection("PLReview");
                        else if (CheckIntercept("CAAAddRow", r1))
                            AddBlankRowToSection("CAAReview");
                        sp.Reprotect();
                        break;
                    // Opens notes for the row; the glyph case below opens the row's documents.
                    // Both check the count in the next cell first.
                    case "(":
                        HandleNoteClick(r1);
                        break;
                    case "\uE16C":
                        HandleSDClick(r1);
                        break;

                }
            }
            finally
            {
                if (r != null) Marshal.ReleaseComObject(r);
                if (r1 != null) Marshal.ReleaseComObject(r1);
            }
        }

        /// <summary>
        /// Runs the base activation and then the workbook macro "B1Activate". A failure is
        /// swallowed; a dialog appears only when Functions.AreEventsEnabled reports false.
        /// </summary>
        public void HandleSheetActivate()
        {
            try
            {
                base.HandleSheetActivate();
                ExcelApp.Run("B1Activate");
            }
            catch
            {
                if (!Functions.AreEventsEnabled())
                {
                    var ErrorForm = new ErrorMessage(ErrorMessages.MacrosDisabled + ErrorMessages.ContactSupport, "");
                    ErrorForm.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Hides zero-balance rows in each of the six sections while screen updating is off, and
        /// turns it back on in finally. Excel names are not case-sensitive, so the lower-case
        /// "review" spellings resolve to the same ranges used elsewhere.
        /// </summary>
        public void HideUnusedRows() //hides unused rows in b1
        {
            Functions.Events_ScreenUpdating(false);
            try
            {
                HideUnusedRowsInSection("CAReview");
                HideUnusedRowsInSection("CLreview");
                HideUnusedRowsInSection("NCAreview");
                HideUnusedRowsInSection("NCLreview");
                HideUnusedRowsInSection("PLreview");
                HideUnusedRowsInSection("CAAreview");
            }
            catch
            {
                if (!Functions.AreEventsEnabled())
                {
                    var ErrorForm = new ErrorMessage(ErrorMessages.MacrosDisabled + ErrorMessages.ContactSupport, "");
                    ErrorForm.ShowDialog();
                }
            }
            finally
            {
                Functions.Events_ScreenUpdating(true);
            }
        }

        /// <summary>
        /// A row is hidden only when both the GL and WP balance texts are "0" or empty; any other
        /// text shows it again. GL "0" with WP "" hides the row, and GL "0" with WP "12.5" shows
        /// it. The comparison is on text as returned by GetRangeValue_R1C1, so a value that reads
        /// as "0.00" counts as used. Errors are logged, not shown.
        /// </summary>
        public void HideUnusedRowsInSection(string Section)
        {
            Microsoft.Office.Interop.Excel.Range r = null;
            Microsoft.Office.Interop.Excel.Range r1 = null;
            Microsoft.Office.Interop.Excel.Range r2 = null;
            try
            {
                r = WS.Range[Section];
                r1 = r.Rows;
                for (int i = 1; i <= r1.Count; i++)
                {
                    r2 = r1[i];
                    string balExcel = GetRangeValue_R1C1(r2.Row, GLBalCol);
                    string balWP = GetRangeValue_R1C1(r2.Row, WPBalCol);
                    if ((balExcel == "0" || balExcel == "") && (balWP == "0" || balWP == ""))
                    {

                        r2.Hidden = true;
                    }
                    else
                    {
                        r2.Hidden = false;
                    }
                    // Each row object is released inside the loop because r2 is reassigned on
                    // every pass.
                    if (r2 != null) Marshal.ReleaseComObject(r2);
                }
            }
            catch (Exception ex)
            {
                new ErrorLog(ex);
            }
            finally
            {
                if (r != null) Marshal.ReleaseComObject(r);
                if (r1 != null) Marshal.ReleaseComObject(r1);
                if (r2 != null) Marshal.ReleaseComObject(r2);
            }
        }

        /// <summary>
        /// Delegates to the workbook macro "ShowRows_Click". Failures are handled the same way as
        /// on activation.
        /// </summary>
        public void ShowAllRows()
        {
            try
            {
                ExcelApp.Run("ShowRows_Click");
            }
            catch
            {
                if (!Functions.AreEventsEnabled())
                {
                    var ErrorForm = new ErrorMessage(ErrorMessages.MacrosDisabled + ErrorMessages.ContactSupport, "");
                    ErrorForm.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Delegates to the workbook macro "btnBrowseRefresh_Click". Failures are handled the same
        /// way as on activation.
        /// </summary>
        public void BrowseRefresh()
        {
            try
            {
                ExcelApp.Run("btnBrowseRefresh_Click");
            }
            catch
            {
                if (!Functions.AreEventsEnabled())
                {
                    var ErrorForm = new ErrorMessage(ErrorMessages.MacrosDisabled + ErrorMessages.ContactSupport, "");
                    ErrorForm.ShowDialog();
                }
            }
        }

        /// <summary>
        /// The base handler runs first. A single-cell edit inside rStatus gets the manual-status
        /// check, which may undo the edit. "B1Change" then runs for every edit, including one that
        /// was just undone.
        /// </summary>
        public void HandleSheetUpdate(Microsoft.Office.Interop.Excel.Range range)
        {
            base.HandleSheetUpdate(range);
            try
            {
                if (range.Count == 1 && CheckIntercept("rStatus", range))
                {
                    CheckManualStatusUpdate(range);
                }
                ExcelApp.Run("B1Change", range);
            }
            catch
            {
                if (!Functions.AreEventsEnabled())
                {
                    var ErrorForm = new ErrorMessage(ErrorMessages.MacrosDisabled + ErrorMessages.ContactSupport, "");
                    ErrorForm.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Warns once about a manual status edit unless the hidden sheet's rManualStatusAcknowledge
        /// holds "1". Cancel undoes the edit. OK can store "1" so the warning is skipped from then
        /// on.
        /// </summary>
        public void CheckManualStatusUpdate(Microsoft.Office.Interop.Excel.Range range)
        {
            try
            {
                EWSBaseSheet s;
                s = new EWSBaseSheet("hidden");
                var ManStatAck = s.GetRangeValue("rManualStatusAcknowledge");

                if (ManStatAck != "1")
                {
                    if (MessageBox.Show("Manually changing the status for this item will mean it will no longer updates automatically when you set the status for the sheet using the buttons in the Status section of the MELRILIX Workpaper ribbon.  Click the '?' button in the MELRILIX Workpaper ribbon and search for 'sheet status' for more information.  Do you wish to continue?", "Change status manually", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
                    {
                        // Switched off just before Undo; the finally block turns it back on on
                        // every path, including when no prompt was shown.
                        Functions.Events_ScreenUpdating(false);
                        ExcelApp.Undo();
                    }
                    else
                    {
                        if (MessageBox.Show("Remember this decision for future status updates on B1?", "Change status manually", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            s.SetRangeValue("1", "rManualStatusAcknowledge");
                        }
                    }
                }
            }
            finally
            {
                Functions.Events_ScreenUpdating(true);
            }

        }

        /// <summary>
        /// Opens the notes pane for the row's tab when the cell right of the clicked one holds a
        /// count above zero. The tab name comes from the row's label with its bracket suffix
        /// removed.
        /// </summary>
        public void HandleNoteClick(Microsoft.Office.Interop.Excel.Range rg)
        {
            Microsoft.Office.Interop.Excel.Range r = null;
            try
            {
                r = rg.Offset[0, 1];
                if ((int)r.Value2 > 0)
                {
                    string tName = GetTabName(rg.Row);
                    AddinModule.CurrentInstance.notesVM.RetrieveNotes(tName);
                    AddinModule.CurrentInstance.ctpNotes.Visible = true;
                }
            }
            finally
            {
                if (r != null) Marshal.ReleaseComObject(r);
            }
        }

        /// <summary>
        /// Opens document management for the row's tab, with the same count check and tab-name
        /// lookup as note clicks.
        /// </summary>
        public void HandleSDClick(Microsoft.Office.Interop.Excel.Range rg)
        {
            Microsoft.Office.Interop.Excel.Range r = null;
            try
            {
                r = rg.Offset[0, 1];
                if ((int)r.Value2 > 0)
                {
                    string tName = GetTabName(rg.Row);
                    thisWorkbook.ewsRibbonEvents.ManageDocs(false, true, tName);
                }
            }
            finally
            {
                if (r != null) Marshal.ReleaseComObject(r);
            }
        }

        /// <summary>
        /// Reads the tab cell's value and cuts it before the character that precedes "(", so "A.10
        /// (1)" gives "A.10". A "(" at position 0 leaves the text unchanged.
        /// </summary>
        public string GetTabName(double row)
        {
            Microsoft.Office.Interop.Excel.Range r = null;
            Microsoft.Office.Interop.Excel.Range r1 = null;
            try
            {
                r1 = WS.Cells;
                r = r1[row, TabNameCol];
                string tabName = r.Value2;
                if (tabName.IndexOf("(") > 0)
                {
                    tabName = tabName.Substring(0, tabName.IndexOf("(") - 1);
                }
                return tabName;
            }
            finally
            {
                if (r != null) Marshal.ReleaseComObject(r);
                if (r1 != null) Marshal.ReleaseComObject(r1);
            }
        }

        /// <summary>
        /// The section argument is used directly as the range to search. Returns the Code column
        /// text of the matching row, or an empty string when there is no match, the cell is empty,
        /// or any error occurs.
        /// </summary>
        public string GetGLCodeFromTabID(string tab, string section)
        {
            Microsoft.Office.Interop.Excel.Range r = null;
            Microsoft.Office.Interop.Excel.Range CodeRg = null;
            try
            {
                double TabRow = GetRowNumberForValue(section, tab, 0);
                if (TabRow > 0)
                {
                    r = WS.Cells;
                    CodeRg = r[TabRow, CodeCol];
                    return (CodeRg.Value2 == null ? string.Empty : CodeRg.Value2.ToString());
                }
                return string.Empty;
            }
            catch
            {
                return string.Empty;
            }
            finally
            {
                if (r != null) Marshal.ReleaseComObject(r);
                if (CodeRg != null) Marshal.ReleaseComObject(CodeRg);
            }
        }
        /// <summary>
        /// Counts consecutive numbered IDs present in the range by stepping the ".n" part up one at
        /// a time from ".1". Example: "A.1" with A.1, A.2 and A.3 present checks A.1, A.2, A.3 and
        /// A.4, stops at A.4 and returns 3. If the starting ID is not found, it returns 0.
        /// </summary>
        public int GetMaxMultiple(string MinimumTabID, string section)
        {
            int ctr = 1;
            string Current = MinimumTabID;
            while (FindValueInRange(Current, section))
            {
                // Replace changes every occurrence of ".n" in the ID, not only the last one.
                Current = Current.Replace(string.Format(".{0}", ctr), string.Format(".{0}", ctr + 1));
                ctr++;
            }

            return ctr - 1;
        }
    }
}
