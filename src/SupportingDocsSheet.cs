/*
 * Drives the supporting-documents worksheet. Hyperlink clicks, sheet activation, selection changes
 * and edits go either to VBA macros, called through ExcelApp.Run, or to C# row and column
 * maintenance. Each tab is keyed by its name in the rSDTabNames range. AddRowSD copies a two-row
 * template (RowToCopy and the blank row under it), and PopulateSDRow writes a HYPERLINK formula
 * into the new row. Link cells sit in a band from column 2 to two columns left of
 * rSupportingDocsFirstRow; the address helpers compute that band and the reader methods walk it to
 * build Hyperlink, SupportingDoc and SDSection lists. Edits are wrapped in SheetProtect
 * CheckProtection/Reprotect, and COM objects fetched are released with Marshal.ReleaseComObject in
 * finally blocks.
 */
using System;
using System.Collections.Generic;
using Excel = Microsoft.Office.Interop.Excel;
using System.Windows.Forms;
using System.Drawing;


namespace LorraRex
{
    /// <summary>
    /// Members used here without qualification, such as WS, ExcelApp, GetRowNumberForValue,
    /// CopyAndInsertRow, DeleteRow and CountAll, are not declared in this class, so they come from
    /// EWSBaseSheet or its ancestors. The named ranges read below (rNewCol, rSDTabNames,
    /// rSupportingDocsFirstRow, rSupportingDocsLastRow, RowToCopy, rHiddenLinkData) must exist on
    /// the sheet.
    /// </summary>
    public class SupportingDocsSheet : EWSBaseSheet
    {
        /// <summary>
        /// Passes the sheet name straight to the base constructor; this class keeps no state of its
        /// own.
        /// </summary>
        public SupportingDocsSheet(string SheetName)
            : base(SheetName)
        {
        }

        /// <summary>
        ///		Constructor.
        //		In is a link to the Excel worksheet.
        /// </summary>
        /// <param name="pWS"></param>
        public SupportingDocsSheet(Excel.Worksheet pWS, bool releaseWS = false) : base(pWS, releaseWS)
        {

        }

        #region Events
        /// <summary>
        /// Lets the base class handle the click first, then dispatches on the text of the clicked
        /// cell. The match is exact and case-sensitive, so any other text does nothing here.
        /// </summary>
        public void HandleHyperlinkClick(Excel.Range range)
        {
            base.HandleHyperlinkClick(range);
            Excel.Range rg = null;
            Excel.Range actionCell = null;
            try
            {
                rg = range.Cells;
                // Only the top-left cell decides the action, even when the clicked range spans
                // several cells.
                actionCell = rg[1, 1];
                string actionText = actionCell.Value2.ToString();

                switch (actionText)
                {
                    case "browse": BrowseToBase(); break;
                    case "show all": ShowAllRows(); break;
                    case "hide unused rows": HideUnusedRows(); break;
                    case "+ column": AddSDColumn(); break;
                }
            }
            finally
            {
                // Only the two ranges fetched in this method are released; the range passed in
                // belongs to the caller.
                if (actionCell != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(actionCell);
                if (rg != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rg);
            }
        }

        /// <summary>
        /// The base call is inside the try, so a failure there is handled the same way as a failed
        /// macro. Any exception is swallowed; the macros-disabled message appears only when
        /// Functions.AreEventsEnabled() returns false, and otherwise the failure is silent.
        /// </summary>
        public void HandleSheetActivate()
        {
            try
            {
                base.HandleSheetActivate();
                ExcelApp.Run("SDActivate");
            }
            catch
            {
                if (!Functions.AreEventsEnabled())
                {
                    ErrorMessage frm = new ErrorMessage(ErrorMessages.MacrosDisabled + ErrorMessages.ContactSupport, "");
                    frm.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Unlike HandleSheetActivate, the base call sits outside the try, so an exception from the
        /// base handler reaches the caller instead of being swallowed.
        /// </summary>
        public void HandleSelectionChange(Excel.Range rg)
        {
            base.HandleSelectionChange(rg);
            try
            {
                // The new selection is passed to the SDSelectionChange macro as its argument.
                ExcelApp.Run("SDSelectionChange", rg);
            }
            catch
            {
                if (!Functions.AreEventsEnabled())
                {
                    ErrorMessage frm = new ErrorMessage(ErrorMessages.MacrosDisabled + ErrorMessages.ContactSupport, "");
                    frm.ShowDialog();
                }
            }
        }

        /// <summary>
        /// All row hiding is done by the SD_HideUnusedRows macro. Errors follow the same
        /// swallow-unless-events-disabled pattern as the other macro wrappers.
        /// </summary>
        public void HideUnusedRows()
        {
            try
            {
                ExcelApp.Run("SD_HideUnusedRows");
            }
            catch
            {
                if (!Functions.AreEventsEnabled())
                {
                    ErrorMessage frm = new ErrorMessage(ErrorMessages.MacrosDisabled + ErrorMessages.ContactSupport, "");
                    frm.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Inserts a copy of the template column marked by rNewCol. For example, if rNewCol is in
        /// column 8, column 8 is copied and inserted with xlShiftToRight. The copy lands in column
        /// 8 and the original moves to column 9, and the columnToInsert reference follows it there.
        /// Offset(0,-1) then points at the new copy in column 8, which is unhidden because it
        /// inherits the template's Hidden state.
        /// </summary>
        public void AddSDColumn()
        {
            Excel.Range newColumn = null;
            Excel.Range columnToInsert = null;
            Excel.Range newColumnHeading = null;
            Excel.Range columns = null;

            SheetProtect sheetProtect = new SheetProtect(this);
            try
            {
                // Protection is lifted before any cell is touched. Reprotect sits in the finally,
                // so the sheet is protected again even if the insert throws. There is no catch, so
                // the exception itself still reaches the caller.
                sheetProtect.CheckProtection();

                // Get the named range where the new column will be inserted
                newColumn = WS.Range["rNewCol"];

                // Copy and insert the column
                int newHomeCols = newColumn.Column;
                columns = WS.Columns;
                columnToInsert = columns[newHomeCols];
                // Copy must come before Insert: Insert pastes the clipboard contents into the
                // inserted column, and without the copy only a blank column would be inserted.
                columnToInsert.Copy();
                columnToInsert.Insert(Excel.XlInsertShiftDirection.xlShiftToRight);
                newColumnHeading = columnToInsert.Offset[0, -1];
                newColumnHeading.Hidden = false;
            }
            finally
            {
                // Runs in the finally so the copy mode is cleared even when the insert fails.
                ExcelApp.CutCopyMode = 0; //turn off the "marching ants" border
                if (newColumn != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(newColumn);
                if (columnToInsert != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(columnToInsert);
                if (newColumnHeading != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(newColumnHeading);
                if (columns != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(columns);
                sheetProtect.Reprotect();
            }
        }

        // Call method in VBA
        public void ShowAllRows()
        {
            try
            {
                // Delegates entirely to the SD_ShowAllRows macro; failures are swallowed unless
                // Functions.AreEventsEnabled() returns false.
                ExcelApp.Run("SD_ShowAllRows");
            }
            catch
            {
                if (!Functions.AreEventsEnabled())
                {
                    ErrorMessage frm = new ErrorMessage(ErrorMessages.MacrosDisabled + ErrorMessages.ContactSupport, "");
                    frm.ShowDialog();
                }
            }
        }

        public void BrowseToBase()
        {
            try
            {
                // The "browse" action runs the macro named btnSupportLink_Click directly, rather
                // than going through any control on the sheet.
                ExcelApp.Run("btnSupportLink_Click");
            }
            catch
            {
                if (!Functions.AreEventsEnabled())
                {
                    ErrorMessage frm = new ErrorMessage(ErrorMessages.MacrosDisabled + ErrorMessages.ContactSupport, "");
                    frm.ShowDialog();
                }
            }
        }


        /// <summary>
        /// Adds a row only when GetRowNumberForValue returns 0, which this code treats as "tab not
        /// listed". Calling it twice with the same tab name therefore adds at most one row.
        /// </summary>
        public void UpdateSD(string tabName)
        {
            double r = GetRowNumberForValue("rSDTabNames", tabName, 0);
            if (r == 0)
            {
                AddRowSD(tabName);
            }
        }
        #endregion

        #region Row Maintenance

        /// <summary>
        /// Adds the two-row block for a tab. It copies the template pair, inserts it at the chosen
        /// row and writes the tab's link formula. Errors are shown to the user and logged, not
        /// rethrown.
        /// </summary>
        public void AddRowSD(string tabName)
        {
            Excel.Range lastRow = null;
            Excel.Range allRows = null;
            Excel.Range lastRowIfEmpty = null;
            Excel.Range RowToCopyRange = null;
            SheetProtect sheetProtect = null;

            try
            {
                // Get the last row available
                lastRow = WS.Range["rSupportingDocsLastRow"];
                allRows = lastRow.Rows;
                // The first row of rSupportingDocsLastRow anchors the default insert position used
                // below.
                lastRowIfEmpty = allRows[1];

                RowToCopyRange = WS.Range["RowToCopy"];
                double RowToCopy = RowToCopyRange.Row;
                // Example: if RowToCopy is at row 10, the template address is "10:11", covering
                // both the template row and its blank spacer.
                double blankRow = RowToCopy + 1; //blank row sits immediately under row to copy
                string rowAddressToCopy = string.Format("{0}:{1}", RowToCopy.ToString(), blankRow.ToString());

                // Determine which row the new row needs to be copied to
                double copyToRow = lastRowIfEmpty.Row + 2;
                // A dot at index 0 fails the > 0 test, so such a name keeps the default position.
                // Otherwise the text before the first dot is the sheet type; for example, "P.3"
                // gives "P".
                if (tabName.IndexOf(".") > 0)
                {
                    string sheetType = tabName.Substring(0, tabName.IndexOf("."));
                    //Get the last row for the current section
                    double lastRowForCurrentSection = GetLastRowForSheetType(sheetType, "rSDTabNames", 1, ".");
                    // When the section's last row is found, the new block goes directly under it.
                    // A result of 0 leaves the default position in place.
                    if (lastRowForCurrentSection > 0)
                    {
                        copyToRow = lastRowForCurrentSection + 1;
                    }
                }

                // Protection is lifted only after the positions are worked out, so a failed lookup
                // above never unprotects the sheet.
                sheetProtect = new SheetProtect(this);
                sheetProtect.CheckProtection();

                // Copy the row
                // Always insert a row to maintain the background colours on all lines on this sheet
                CopyAndInsertRow(rowAddressToCopy, copyToRow);

                // Populate the newly created rows
                PopulateSDRow(copyToRow, tabName);

                // Reprotect is called here on success and in the catch on failure, not in a
                // finally, so each path must keep its own call.
                sheetProtect.Reprotect();
            }
            catch (Exception ex)
            {
                // The null check is needed because the exception may come before sheetProtect is
                // created.
                sheetProtect?.Reprotect();
                ErrorMessage frm = new ErrorMessage("An error has occurred while trying to add a row to the supporting docs sheet. " + ErrorMessages.ContactSupport, ex.ToString());
                frm.ShowDialog();
                new ErrorLog(ex, false);
            }
            finally
            {
                if (lastRow != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(lastRow);
                if (allRows != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(allRows);
                if (lastRowIfEmpty != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(lastRowIfEmpty);
                if (RowToCopyRange != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(RowToCopyRange);
            }
        }

        /// <summary>
        /// Writes the tab's link into column 1 of the given row. The link target is looked up from
        /// column 6 of rHiddenLinkData, and "#rc" is used when the lookup fails; the displayed text
        /// is the tab name.
        /// </summary>
        public void PopulateSDRow(double row, string tabName)
        {
            Excel.Range Cells = null;
            Excel.Range thisRow = null;

            try
            {
                // Get the first cell in the row
                Cells = WS.Cells;
                thisRow = Cells[row, 1];

                // Add the hyperlink formula for the tab name
                thisRow.Formula = "=HYPERLINK(IFERROR(VLOOKUP(\"" + tabName + "\",rHiddenLinkData,6,FALSE),\"#rc\"),\"" + tabName + "\")";
                // Formatting is applied after the formula is set, so the cell keeps the look of
                // the row above it.
                CopyFormatFromCellAbove(thisRow);
            }
            finally
            {
                if (Cells != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(Cells);
                if (thisRow != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(thisRow);
            }
        }

        /// <summary>
        /// Deletes W/P from SD, called when W/P is deleted
        /// </summary>
        /// <param name="TabName"></param>
        public void DeleteCustomRow(string TabName)
        {
            try
            {
                // The same 0-means-absent convention as UpdateSD applies, so an unlisted tab is
                // silently ignored.
                double rowToDelete = GetRowNumberForValue("rSDTabNames", TabName, 0);
                if (rowToDelete > 0)
                {
                    // Deletes the found row and the one below it, matching the two-row block
                    // AddRowSD inserts. A tab found at row 25 deletes "25:26".
                    int rowBelow = (int)rowToDelete + 1;
                    string rowAddress = string.Format("{0}:{1}", rowToDelete.ToString(), rowBelow.ToString());
                    DeleteRow(rowAddress);
                }
            }
            catch (Exception ex)
            {
                // Errors are reported and logged here rather than rethrown, so the caller's own
                // deletion carries on.
                ErrorMessage frm = new ErrorMessage("An error has occurred while trying to delete a row from the supporting docs sheet. " + ErrorMessages.ContactSupport, ex.ToString());
                frm.ShowDialog();
                new ErrorLog(ex, false);
            }

        }
        #endregion

        #region VBA Calls

        public void HandleSheetUpdate(Excel.Range range)
        {
            // The base handler runs outside the try, so its exceptions reach the caller. Only a
            // failure of the SDUpdate macro is swallowed.
            base.HandleSheetUpdate(range);
            // Call method in VBA
            try
            {
                // The changed range is forwarded to the macro unchanged.
                ExcelApp.Run("SDUpdate", range);
            }
            catch
            {
                if (!Functions.AreEventsEnabled())
                {
                    ErrorMessage frm = new ErrorMessage(ErrorMessages.MacrosDisabled + ErrorMessages.ContactSupport, "");
                    frm.ShowDialog();
                }
            }
        }

        #endregion

        #region Hyperlink Methods
        /// <summary>
        /// Opens every link in the tab's band: all contiguous rows that carry the tab name, built
        /// by GetHyperlinkRangeForSheet.
        /// </summary>
        public void OpenAllHyperlinksForSheet(string tabName)
        {
            Excel.Range hyperlinkRange = null;
            try
            {
                hyperlinkRange = WS.Range[GetHyperlinkRangeForSheet(tabName)];
                FollowHyperlinksInRange(hyperlinkRange, tabName);
            }
            finally
            {
                if (hyperlinkRange != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(hyperlinkRange);
            }
        }

        /// <summary>
        /// Opens the links on the single row of the named section. The tabName argument is passed
        /// through for opening embedded documents.
        /// </summary>
        public void OpenAllHyperlinksForSection(string sectionName, string tabName)
        {
            Excel.Range hyperlinkRange = null;
            try
            {
                hyperlinkRange = WS.Range[GetHyperlinkRangeAddressForSection(sectionName)];
                FollowHyperlinksInRange(hyperlinkRange, tabName);
            }
            finally
            {
                if (hyperlinkRange != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(hyperlinkRange);
            }
        }

        /// <summary>
        /// Returns the full range of hyperlinks on the supporting docs sheet for the given tab name, if the 
        /// given tab name exists on the supporting docs sheet. If not, returns an empty string.
        /// </summary>
        /// <param name="tabName"></param>
        /// <returns></returns>
        public string GetHyperlinkRangeForSheet(string tabName)
        {
            Excel.Range firstRh = null;
            Excel.Range firstCell = null;
            Excel.Range lastCell = null;

            Excel.Range statusRangeTop = null;

            try
            {
                // rSupportingDocsFirstRow supplies the column that holds the tab names for
                // document rows; the link band ends two columns to its left.
                firstRh = WS.Range["rSupportingDocsFirstRow"];
                int firstDocsCol = firstRh.Column;

                // The tab name is first searched in that column. If it is not found there, the
                // search falls back to the rSDTabNames range.
                double firstDocsRow = GetRowNumberForValue("", tabName, firstDocsCol);

                if (firstDocsRow == 0)
                {
                    firstDocsRow = GetRowNumberForValue("rSDTabNames", tabName, 0);
                }

                if (firstDocsRow > 0)
                {
                    // Example: with firstDocsCol = 10, the link band runs from column 2 to column
                    // 8.
                    int hyperlinkEndCol = firstDocsCol - 2;
                    int hyperlinkStartCol = 2;
                    double endRow;

                    statusRangeTop = WS.Cells[firstDocsRow, firstDocsCol];
                    double i = firstDocsRow;
                    // find the last contiguous row that holds the tab name
                    while (statusRangeTop != null && statusRangeTop.Value2 == tabName)
                    {
                        if (statusRangeTop != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(statusRangeTop);
                        i++;
                        statusRangeTop = WS.Cells[i, firstDocsCol];
                    }

                    // Example: if rows 12 to 14 match, the loop stops at i = 15 and endRow is 14.
                    // If the start row came from the rSDTabNames fallback and does not match, the
                    // loop never advances and endRow equals firstDocsRow, giving one row.
                    endRow = (i > firstDocsRow ? (i - 1) : firstDocsRow); // minus 1 because loop will stop when end of range is reached.

                    firstCell = WS.Cells[firstDocsRow, hyperlinkStartCol];
                    lastCell = WS.Cells[endRow, hyperlinkEndCol];

                    // Range.Address defaults to absolute references, so the result looks like
                    // "$B$12:$H$14".
                    return firstCell.Address[Type.Missing, Type.Missing, Excel.XlReferenceStyle.xlA1] + ":" + lastCell.Address[Type.Missing, Type.Missing, Excel.XlReferenceStyle.xlA1];
                }
                else
                {
                    return "";
                }
            }
            finally
            {
                if (firstRh != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(firstRh);
                if (firstCell != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(firstCell);
                if (lastCell != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(lastCell);
                if (statusRangeTop != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(statusRangeTop);
            }
        }

        /// <summary>
        /// Returns the link band of the one row whose rSDTabNames entry equals the section name, or
        /// "" when no such row exists. It uses the same column span as GetHyperlinkRangeForSheet,
        /// from column 2 to two columns left of rSupportingDocsFirstRow.
        /// </summary>
        public string GetHyperlinkRangeAddressForSection(string sectionName)
        {
            Excel.Range firstRh = null;
            try
            {
                firstRh = WS.Range["rSupportingDocsFirstRow"];
                int firstDocsCol = firstRh.Column;
                double row = GetRowNumberForValue("rSDTabNames", sectionName, 0);
                if (row > 0)
                {
                    int hyperlinkEndCol = firstDocsCol - 2;
                    int hyperlinkStartCol = 2;
                    return GetAddressOfRange_R1C1(row, hyperlinkStartCol, row, hyperlinkEndCol);
                }
                return "";
            }
            finally
            {
                if (firstRh != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(firstRh);
            }
        }

        /// <summary>
        /// Places a link or embedded document in the first empty cell of the section's band,
        /// scanning left to right. If every cell is filled, a column is added and the last cell of
        /// the widened band is used. Nothing is written if that cell turns out to be non-empty.
        /// </summary>
        public void AddLinkToSection(string sectionName, string targetSheet, string URL, string friendlyName, bool embed = false)
        {
            Excel.Range sdHyperlinkHeadingRange = null, newHyperlinkHeadingRange = null, rg = null;
            try
            {
                sdHyperlinkHeadingRange = WS.Range[GetHyperlinkRangeAddressForSection(sectionName)];
                // Cells are visited in index order, which for this single-row band is left to
                // right.
                for (double i = 1; i <= sdHyperlinkHeadingRange.Cells.Count; i++)
                {
                    rg = sdHyperlinkHeadingRange.Cells[i];
                    if (rg.Value2 == null)
                    {
                        //embed
                        if (embed)
                        {
                            EmbeddedDoc pdfDocument = new EmbeddedDoc(targetSheet);
                            pdfDocument.Path = URL;		// Path of PDF file
                            pdfDocument.Cell = rg;			// Where to Put it in WorkPaper
                            pdfDocument.DisplayName = friendlyName;	// Caption on Icon
                            pdfDocument.SaveToCell();
                        }
                        // link path
                        else
                        {
                            AddLink(rg, URL, friendlyName);
                        }
                        return;
                    }
                    else
                    {
                        // Filled cells are released at once. The empty cell found is kept in rg
                        // for the write and released in the finally.
                        if (rg != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(rg); rg = null; }
                        // check next
                    }
                }
                // if got to end, add new column with link
                AddSDColumn();
                // get reference to new range after adding column
                newHyperlinkHeadingRange = WS.Range[GetHyperlinkRangeAddressForSection(sectionName)];
                // get column to add link to
                rg = newHyperlinkHeadingRange.Cells[newHyperlinkHeadingRange.Cells.Count];
                // check that column doesn't have a value
                if (rg.Value2 == null)
                {
                    //embed
                    if (embed)
                    {
                        EmbeddedDoc pdfDocument = new EmbeddedDoc(targetSheet);
                        pdfDocument.Path = URL;		// Path of PDF file
                        pdfDocument.Cell = rg;			// Where to Put it in WorkPaper
                        pdfDocument.DisplayName = friendlyName;	// Caption on Icon
                        pdfDocument.SaveToCell();
                    }
                    // link path
                    else
                    {
                        AddLink(rg, URL, friendlyName);
                    }
                    return;
                }
            }
            finally
            {
                if (sdHyperlinkHeadingRange != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(sdHyperlinkHeadingRange);
                if (newHyperlinkHeadingRange != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(newHyperlinkHeadingRange);
                if (rg != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rg);
            }
        }

        /// <summary>
        /// Excel caps a text constant inside a formula at 255 characters. Longer URLs therefore
        /// become a Hyperlink object on the cell, and shorter ones a HYPERLINK formula.
        /// </summary>
        public void AddLink(Excel.Range rg, string URL, string friendlyName)
        {
            Excel.Hyperlinks hyperlinks = null;
            Excel.Hyperlink hyperlink = null;
            try
            {
                if (URL.Length > 255)
                {
                    hyperlinks = WS.Hyperlinks;
                    hyperlink = hyperlinks.Add(rg, URL, Type.Missing, Type.Missing, friendlyName);
                }
                else
                {
                    // Example: URL "C:\docs\a.pdf" and name "a.pdf" produce
                    // =HYPERLINK("C:\docs\a.pdf","a.pdf").
                    rg.Formula = ("=HYPERLINK(\"" + URL + "\",\"" + friendlyName + "\")");
                }
            }
            finally
            {
                if (hyperlinks != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(hyperlinks);
                if (hyperlink != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(hyperlink);
            }
        }

        /// <summary>
        /// FollowHyperlink opens files through ExcelApp.ActiveWorkbook, so thisWorkbook.WB is
        /// activated again after each link. Otherwise the next link would be followed from whatever
        /// workbook had just opened.
        /// </summary>
        public void FollowHyperlinksInRange(Excel.Range rg, string tabName)
        {
            foreach (Hyperlink hyperlink in GetHyperlinksInRange(rg))
            {
                FollowHyperlink(hyperlink.Address, tabName);
                // switch back to WPs
                thisWorkbook.WB.Activate();
            }
        }

        /// <summary>
        /// Builds one Hyperlink per non-empty cell, in the range's enumeration order. Empty cells
        /// give an empty formula and are skipped.
        /// </summary>
        public System.Collections.Generic.List<Hyperlink> GetHyperlinksInRange(Excel.Range rg)
        {
            Excel.Hyperlinks oTargetLinks = null;
            Excel.Hyperlink targetLink = null;
            System.Collections.Generic.List<Hyperlink> linkList = new System.Collections.Generic.List<Hyperlink>();

            try
            {
                foreach (Excel.Range targetCell in rg)
                {
                    string rangeFormula = targetCell.Value2 == null ? "" : targetCell.Formula;

                    if (rangeFormula != "")
                    {
                        oTargetLinks = targetCell.Hyperlinks;

                        // First case: the cell has a Hyperlink object and its formula is not a
                        // HYPERLINK formula. The first hyperlink's name and address are taken.
                        if (oTargetLinks.Count > 0 && rangeFormula.IndexOf("=HYPERLINK") == -1)
                        {
                            targetLink = oTargetLinks[1];
                            Hyperlink thisLink = new Hyperlink();
                            thisLink.Name = targetLink.Name;
                            thisLink.Address = targetLink.Address;
                            linkList.Add(thisLink);
                        }
                        else if (targetCell.Value2.ToString().IndexOf("_Object") == 0)
                        {
                            string embedPath = targetCell.Value2.ToString();
                            Hyperlink thisLink = new Hyperlink();
                            thisLink.Name = embedPath;
                            thisLink.Address = embedPath;
                            linkList.Add(thisLink);
                        }
                        else
                        {
                            // Any other non-empty cell is parsed by GetHyperlinkPathFromFormula.
                            // Plain text is treated as a path.
                            Hyperlink thisLink = GetHyperlinkPathFromFormula(targetCell.Formula);
                            linkList.Add(thisLink);
                        }
                    }

                    if (targetCell != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(targetCell);
                    if (oTargetLinks != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oTargetLinks);
                    if (targetLink != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(targetLink);
                }

                return linkList;
            }
            finally
            {
                if (oTargetLinks != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oTargetLinks);
                if (targetLink != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(targetLink);
            }
        }

        /// <summary>
        /// Any exception, including a failure building the range for a tab that is not listed,
        /// yields 0 instead of propagating.
        /// </summary>
        public double GetCountOfHyperlinksForSheet(string tabName)
        {
            Excel.Range hyperlinkRange = null;
            try
            {
                hyperlinkRange = WS.Range[GetHyperlinkRangeForSheet(tabName)];
                return CountAll(hyperlinkRange.Address[Type.Missing, Type.Missing, Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing]);
            }
            catch
            {
                return 0;
            }
            finally
            {
                if (hyperlinkRange != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(hyperlinkRange);
            }
        }

        /// <summary>
        /// Turns each row of the tab's link band into an SDSection. When the tab is not listed, the
        /// address is "" and an empty list is returned.
        /// </summary>
        public System.Collections.Generic.List<SDSection> GetHyperlinkSectionsForSheet(string tabName)
        {
            Excel.Range hyperlinkRange = null;
            Excel.Range sd = null;
            Excel.Range sdRows = null;

            try
            {
                System.Collections.Generic.List<SDSection> SDSectionList = new System.Collections.Generic.List<SDSection>();
                string hyperlinkRangeAddress = GetHyperlinkRangeForSheet(tabName);

                if (hyperlinkRangeAddress != "")
                {
                    hyperlinkRange = WS.Range[hyperlinkRangeAddress];
                    sdRows = hyperlinkRange.Rows;
                    for (double i = 1; i <= sdRows.Count; i++)
                    {
                        sd = sdRows[i];
                        if (PopulateSDSection(sd) != null) SDSectionList.Add(PopulateSDSection(sd));
                        if (sd != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(sd);
                    }
                }

                return SDSectionList;
            }
            finally
            {
                if (hyperlinkRange != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(hyperlinkRange);
                if (sd != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(sd);
                if (sdRows != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(sdRows);
            }
        }

        /// <summary>
        /// The section name comes from the rSDTabNames column of the same row. Each non-empty cell
        /// in the row becomes a SupportingDoc. Its name is the cell's value, its address comes in
        /// A1 style, and its path is resolved in the order below before SetIcon is called.
        /// </summary>
        private SDSection PopulateSDSection(Excel.Range rg)
        {
            Excel.Range heading = null;
            Excel.Hyperlinks oHeadingLinks = null;
            Excel.Hyperlink oHeadingLink = null;
            try
            {
                SDSection section = new SDSection();

                double rowNo = rg.Row;
                double colNo = GetColumnOfRange("rSDTabNames");
                section.Name = GetRangeValue_R1C1(rowNo, colNo);
                System.Collections.Generic.List<SupportingDoc> supportingDocList = new System.Collections.Generic.List<SupportingDoc>();

                for (double i = 1; i <= rg.Cells.Count; i++)
                {
                    heading = rg.Cells[i];
                    if (heading.get_Value(Type.Missing) != null)
                    {
                        SupportingDoc doc = new SupportingDoc();
                        doc.Name = heading.get_Value(Type.Missing).ToString();
                        doc.CellAddress = heading.Address[Type.Missing, Type.Missing, Excel.XlReferenceStyle.xlA1];
                        oHeadingLinks = heading.Hyperlinks;
                        // Unlike GetHyperlinksInRange, a Hyperlink object is used here without
                        // checking whether the formula is a HYPERLINK formula.
                        if (oHeadingLinks.Count > 0)
                        {
                            oHeadingLink = oHeadingLinks[1];
                            doc.Path = oHeadingLink.Address;
                        }
                        else if (heading.Value2.ToString().IndexOf("_Object") == 0)
                        {
                            // It's an embedded file
                            doc.Path = heading.Value2.ToString();
                        }
                        else
                        {
                            Hyperlink link = GetHyperlinkPathFromFormula(heading.Formula);
                            doc.Path = link.Address;
                        }
                        doc.SetIcon();
                        supportingDocList.Add(doc);
                    }
                    if (heading != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(heading);
                    if (oHeadingLinks != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oHeadingLinks);
                    if (oHeadingLink != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oHeadingLink);
                }

                section.Documents = supportingDocList;
                return section;
            }
            finally
            {
                if (heading != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(heading);
                if (oHeadingLinks != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oHeadingLinks);
                if (oHeadingLink != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oHeadingLink);
            }
        }

        /// <summary>
        /// For a HYPERLINK formula, the address is the text inside the first pair of double quotes
        /// and the name the text inside the next pair. For example,
        /// =HYPERLINK("C:\a\b.pdf","b.pdf") gives address C:\a\b.pdf and name b.pdf.
        /// </summary>
        private Hyperlink GetHyperlinkPathFromFormula(string formula)
        {
            Hyperlink link = new Hyperlink();
            if (formula.IndexOf("=HYPERLINK") > -1)
            {
                int addressStart = formula.IndexOf("\"", 0) + 1;
                int addressEnd = formula.IndexOf("\"", addressStart);
                link.Address = formula.Substring(addressStart, addressEnd - addressStart);

                int nameStart = formula.IndexOf("\"", addressEnd + 1) + 1;
                int nameEnd = formula.IndexOf("\"", nameStart);
                link.Name = formula.Substring(nameStart, nameEnd - nameStart);
            }
            else
            {
                // Any other text is taken as the path itself. The name is its file-name part, or
                // the whole text when GetFileName returns "", as for "C:\docs\".
                link.Address = formula;
                string strName = System.IO.Path.GetFileName(formula);
                link.Name = (strName == "") ? formula : strName;
            }
            return link;
        }

        /// <summary>
        /// Embedded-document markers are opened through EmbeddedDoc, using the text before the
        /// first ':'. For example, "_Object12:b.pdf" opens "_Object12".
        /// </summary>
        public void FollowHyperlink(string path, string tabName)
        {
            try
            {
                if (path.IndexOf("_Object") == 0)
                {
                    EmbeddedDoc embed = new EmbeddedDoc(tabName);
                    embed.OpenFile(path.Substring(0, path.IndexOf(":")));
                }
                else
                {
                    // All other paths are opened by the active workbook, which is why callers
                    // re-activate their own workbook afterwards.
                    ExcelApp.ActiveWorkbook.FollowHyperlink(path);
                }
            }
            catch (Exception ex)
            {
                // Errors are shown with the path and logged but not rethrown, so
                // FollowHyperlinksInRange moves on to the next link.
                ErrorMessage frm = new ErrorMessage(string.Format("An error has occurred while trying to open the file at {0}. Check that you have the rights to open this file and that the file exists. " + ErrorMessages.ContactSupport, path), ex.Message);
                frm.ShowDialog();
                new ErrorLog(ex, false);
            }
        }

        #endregion

        // Name and address of one supporting-doc link (not Excel's Hyperlink).
        public class Hyperlink
        {
            public string Name { get; set; }
            public string Address { get; set; }
        }

    }

}
