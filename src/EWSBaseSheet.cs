using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace LorraRex
{
    /// <summary>
    /// A worksheet class that inherits from the BaseSheet class. This class contains functions for worksheets that have the 
    /// more functionality that the generic BaseSheet class, such as the ability to add additional rows and remove rows.
    /// A reference to a worksheet object should be of type EWSBaseSheet (e.g. "EWSBaseSheet wsPBC = new EWSBaseSheet(pWS)")
    /// </summary>
    public class EWSBaseSheet : BaseSheet
    {
        public EWSBaseSheet(Microsoft.Office.Interop.Excel.Worksheet pWS, bool releaseWS = false)
            : base(pWS, releaseWS)
        {
            reviewStatus = new ReviewStatus(this);
        }

        public EWSBaseSheet(string sheetName)
            : base(sheetName)
        {
            reviewStatus = new ReviewStatus(this);
        }

        public ReviewStatus reviewStatus { get; set; }

        /// <summary>
        /// Insert a row above the specified row.
        /// </summary>
        /// <param name="rowToInsertAbove">Row to insert above</param>
        public override void InsertRow(int rowToInsertAbove)
        {
            Microsoft.Office.Interop.Excel.Range rg = null;
            Microsoft.Office.Interop.Excel.Range rngToInsert = null;
            SheetProtect sp = null;

            try
            {
                sp = new SheetProtect(this);
                sp.CheckProtection();

                rngToInsert = WS.Rows;
                rg = rngToInsert[rowToInsertAbove];
                rg.Insert(XlInsertShiftDirection.xlShiftDown, XlInsertFormatOrigin.xlFormatFromRightOrBelow);
            }
            finally
            {
                sp?.Reprotect(false);
                if (rg != null) Marshal.ReleaseComObject(rg);
                if (rngToInsert != null) Marshal.ReleaseComObject(rngToInsert);
            }
        }

        /// <summary>
        /// Delete a row in the sheet.
        /// </summary>
        /// <param name="rownumber">Row to delete</param>
        public override void DeleteRow<T>(T rownumber)
        {
            Microsoft.Office.Interop.Excel.Range rg = null;
            Microsoft.Office.Interop.Excel.Range rngToDelete = null;
            SheetProtect sp = null;

            try
            {
                rngToDelete = WS.Rows;
                rg = rngToDelete[rownumber];

                sp = new SheetProtect(this);
                sp.CheckProtection();
                rg.Delete();
            }
            finally
            {
                sp?.Reprotect(false);
                if (rg != null) Marshal.ReleaseComObject(rg);
                if (rngToDelete != null) Marshal.ReleaseComObject(rngToDelete);
            }
        }

        /// <summary>
        /// Called by the ribbon when a link is clicked.
        /// </summary>
        /// <param name="range"></param>
        public override void HandleHyperlinkClick(Microsoft.Office.Interop.Excel.Range range)
        {
            Microsoft.Office.Interop.Excel.Range rg = null;
            Microsoft.Office.Interop.Excel.Range rgOffset = null;
            Microsoft.Office.Interop.Excel.Range rngCells = null;

            try
            {
                rngCells = range.Cells;
                rg = rngCells[1, 1];
                rgOffset = rg.Offset[0, -1];

                string linktype = rg.Value2.ToString();
                if (linktype.IndexOf("change preparer") > -1)
                {
                    this.ShowPreparerForm();
                    return;
                }

                switch (linktype)
                {
                    case "q":
                        rgOffset.Select();

                        KeyboardControl kbc = new KeyboardControl();
                        kbc.GetStates();

                        ExcelApp.SendKeys("%{down}", Type.Missing);

                        kbc.ResetStates();
                        return;
                    case "view":
                        if (rg.Row < 10) // if this link is in the section headers, then show the Supporting Docs panel
                        {
                            ViewSDocsInSection();
                        }
                        return;
                    case "+/- rows":
                        SheetData sd = new SheetData();
                        sd = thisWorkbook.hiddenSheet.RetrieveSheetData(WS.Name);
                        string rName = string.Format("r{0}Extend", sd.SheetType);

                        if (CheckIfRangeExists(rName))
                        {
                            this.ToggleExpandRange(rName);
                        }
                        return;
                    case "R":
                    case "£":
                        string newValue = (linktype == "£") ? "R" : "£";

                        SheetProtect sproteciton = new SheetProtect(this);
                        sproteciton.CheckProtection();
                        rg.Value2 = newValue;
                        sproteciton.Reprotect(false);
                        return;
                    case "Test":
                        SetPageBreaks();
                        return;
                }
            }
            finally
            {
                if (rgOffset != null) Marshal.ReleaseComObject(rgOffset);
                if (rg != null) Marshal.ReleaseComObject(rg);
                if (rngCells != null) Marshal.ReleaseComObject(rngCells);
            }
        }

        public void ShowPreparerForm()
        {
            try
            {
                ExcelApp.Run("ShowFormPrepRev");
            }
            catch
            {
                if (!Functions.AreEventsEnabled())
                {
                    ErrorMessage em = new ErrorMessage(ErrorMessages.MacrosDisabled + ErrorMessages.ContactSupport, "");
                    em.ShowDialog();
                }
            }
        }

        public void ViewSDocsInSection(string section = "")
        {
            Microsoft.Office.Interop.Excel.Worksheet activeWS = null;

            try
            {
                activeWS = ExcelApp.ActiveSheet;
                section = (section == "") ? activeWS.Name : section;

                SupportingDocsSheet sds = new SupportingDocsSheet("Supporting Docs");
                sds.OpenAllHyperlinksForSection(section, activeWS.Name);

                ExcelApp.CutCopyMode = 0;
            }
            catch (Exception ex)
            {
                ErrorMessage em = new ErrorMessage("An error has occurred while trying to open a supporting document. " + ErrorMessages.ContactSupport, ex.ToString());
                em.ShowDialog();

                ErrorLog el = new ErrorLog(ex, false);
            }
            finally
            {
                if (activeWS != null) Marshal.ReleaseComObject(activeWS);
            }
        }

        /// <summary>
        /// Called when cells on the worksheet are updated.
        /// </summary>
        /// <param name="range"></param>
        public override void HandleSheetUpdate(Microsoft.Office.Interop.Excel.Range range)
        {
            HandleSheetUpdate_Basic(range);
            if (CheckIntercept("PageBreakTrigger", range)) { this.SetPageBreaks(); }
        }

        /// <summary>
        /// Called when cells on the worksheet are updated.
        /// </summary>
        /// <param name="range"></param>
        public override void HandleSheetUpdate_Basic(Microsoft.Office.Interop.Excel.Range range)
        {
            if (reviewStatus.Status == "TRACK CHANGES")
            {
                if (!CheckIntercept("STATUS", range))
                {
                    bool eventsState = ExcelApp.EnableEvents;
                    if (eventsState) { Functions.Events_ScreenUpdating(false); }
                    if (WS.Name != "adj sheet") { this.HighlightChangedCells(range); }
                    this.UpdateTrackedChangesSheet(range);
                    if (eventsState) { Functions.Events_ScreenUpdating(true); }
                }
            }

            ReconciliationButtonSetter buttonSetter = new ReconciliationButtonSetter();
            buttonSetter.SetReconciledButton(WS.Name);
        }

        /// <summary>
        /// Called by the ribbon when a selection change occurs on this sheet. This will toggle the Add Row button in the ribbon 
        /// and open the Supporting Docs panel when a user selects an 'add/edit' cell.
        /// </summary>
        /// <param name="range">The new selection.</param>
        public override void HandleSelectionChange(Microsoft.Office.Interop.Excel.Range range)
        {
            Microsoft.Office.Interop.Excel.Range rgToCheck = null;

            try
            {
                // toggle the state of the 'Add Row' button
                thisWorkbook.btnAddRow.Enabled = GetSelectedExpandableRangeName(range) != "";

                rgToCheck = range[1];

                // if we selected a cell and it contains a value
                if (rgToCheck.Value2 != null)
                {
                    switch (rgToCheck.Value2.ToString())
                    {
                        case "add/edit":
                        case "add / edit":
                            // not a huge fan of making a new object everytime the code goes through here, but it's needed until Sheets are finished so they know if they've reconciled or not
                            // which means that sheets that don't inherit from BaseSheet won't have the 'WorksheetReconciled' function
                            EWSBaseSheet wsSD = new EWSBaseSheet("Supporting Docs");

                            // if the sheet isn't visible, open the panel
                            if (!wsSD.CheckVisibility())
                            {
                                this.OpenSupportingDocsPanel(rgToCheck);
                            }
                            break;
                    }
                }
            }
            finally
            {
                if (rgToCheck != null) Marshal.ReleaseComObject(rgToCheck);
            }
        }

        /// <summary>
        /// Opens the Supporting Docs panel.
        /// </summary>
        /// <remarks>
        /// Finds section name based on the reference in the cell (via the MATCH statement in the formula) and then calls the function to open the panel
        /// </remarks>
        /// <param name="rg">A range object to investigate</param>
        public void OpenSupportingDocsPanel(Microsoft.Office.Interop.Excel.Range rg)
        {
            Microsoft.Office.Interop.Excel.Range rgOffset = null;

            try
            {
                string sectionName = this.GetSupportingDocsSectionFromFormula(rg.Formula.ToString());

                this.OpenSupportingDocsPanelForSection(sectionName);

                Functions.Events_ScreenUpdating(false);
                rgOffset = rg.Offset[0, -1];
                rgOffset.Select();
            }
            catch (Exception ex)
            {
                ErrorMessage em = new ErrorMessage("An error has occurred while trying to open the supporting docs panel. " + ErrorMessages.ContactSupport, ex.ToString());
                em.ShowDialog();

                ErrorLog el = new ErrorLog(ex, false);
            }
            finally
            {
                if (rgOffset != null) Marshal.ReleaseComObject(rgOffset);
                Functions.Events_ScreenUpdating(true);
            }
        }

        /// <summary>
        /// Opens the Supporting Docs panel at the given section
        /// </summary>
        /// <param name="section">The section to open.</param>
        public void OpenSupportingDocsPanelForSection(string section)
        {
            AddinModule.CurrentInstance.supportingDocsVM.LoadSections(this.WS.Name);
            AddinModule.CurrentInstance.supportingDocsVM.SetSelectedSection(section);
            AddinModule.CurrentInstance.ctpSupportingDocs.Visible = true;
        }

        public string GetSupportingDocsSectionFromFormula(string formula)
        {
            int index = formula.IndexOf("MATCH(") + 6;
            var next_comma_idx = formula.IndexOf(",", index);
            var code = formula.Substring(index, next_comma_idx - index);
            string section = "";

            switch (code)
            {
                case "SheetRef":
                    section = this.WS.Name;
                    break;
                case "":
                    break;
                default:
                    section = this.GetRangeValue(code);
                    break;
            }

            return section;
        }

        /// <summary>
        /// Checks to see if the selected cell is in an expandable range and that that the 'Add Row' cell is the last in that range.
        /// If it is:
        /// 1) it'll move the 'Add Row' text one row
        /// 2) it'll copy the values/format from the 'Add Row' cell to the new row
        /// 3) it'll add the named range to the new row
        /// </summary>
        public virtual void CheckForExpandableRange_AddRow(Microsoft.Office.Interop.Excel.Range range)
        {
            Microsoft.Office.Interop.Excel.Range rgNamedRange = null;
            SheetProtect spSheetProtection = null;

            try
            {
                string strExpand = this.GetSelectedExpandableRangeName(range);

                if (strExpand != "")
                {
                    rgNamedRange = WS.Range[string.Format("{0}{1}", strExpand, "End")];

                    double rowToCopy = rgNamedRange.Row;
                    spSheetProtection = new SheetProtect(this);
                    spSheetProtection.CheckProtection();
                    CopyAndInsertRow(rowToCopy);
                }
            }
            finally
            {
                spSheetProtection?.Reprotect(false);
                if (rgNamedRange != null) Marshal.ReleaseComObject(rgNamedRange);
            }
        }

        /// <summary>
        /// Outputs (if it exists) the name of the expandable range being considered. Pass in the range of the cell to see which expandable range (if any) is being considered
        /// </summary>
        public string GetSelectedExpandableRangeName(Microsoft.Office.Interop.Excel.Range range)
        {
            Microsoft.Office.Interop.Excel.Range rg = null;
            Microsoft.Office.Interop.Excel.Range rgTotalRow = null;

            try
            {
                bool bRangeExists = CheckIfRangeExists("rExpand1");
                int iRangeCount = 1;
                int iSelectedRow = range.Row;

                // selected range may be in an unused expandable range so you'll need to keep looping through named ranges until you run out of them
                while (bRangeExists)
                {
                    rg = WS.Range[string.Format("{0}{1}", "rExpand", iRangeCount.ToString())];

                    int iStartRow = rg.Row;
                    rgTotalRow = rg.Rows;
                    int iEndRow = iStartRow + rgTotalRow.Count - 1;

                    // check if selected cell is within this expandable range. if so then return its name (e.g. 'rExpand1' to indicate that 'Add Row' was to be clicked on the first expandable range)
                    if (iSelectedRow >= iStartRow && iSelectedRow <= iEndRow)
                    {
                        return string.Format("{0}{1}", "rExpand", iRangeCount.ToString());
                    }

                    iRangeCount++;

                    if (rg != null) Marshal.ReleaseComObject(rg);
                    if (rgTotalRow != null) Marshal.ReleaseComObject(rgTotalRow);

                    bRangeExists = CheckIfRangeExists(string.Format("{0}{1}", "rExpand", iRangeCount.ToString()));
                }

                return "";
            }
            catch
            {
                return "";
            }
            finally
            {
                if (rg != null) Marshal.ReleaseComObject(rg);
                if (rgTotalRow != null) Marshal.ReleaseComObject(rgTotalRow);
            }
        }

        /// <summary>
        /// Highlights any cells that changed
        /// </summary>
        public void HighlightChangedCells(Microsoft.Office.Interop.Excel.Range range)
        {
            try
            {
                ExcelApp.Run("HighlightChangedCells", range);
            }
            catch
            {
                if (!Functions.AreEventsEnabled())
                {
                    ErrorMessage em = new ErrorMessage(ErrorMessages.MacrosDisabled + ErrorMessages.ContactSupport, "");
                    em.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Updates the tracked changes sheet
        /// </summary>
        public void UpdateTrackedChangesSheet(Microsoft.Office.Interop.Excel.Range range)
        {
            try
            {
                ExcelApp.Run("UpdateTrackedChangesSheet", range);
            }
            catch
            {
                if (!Functions.AreEventsEnabled())
                {
                    ErrorMessage em = new ErrorMessage(ErrorMessages.MacrosDisabled + ErrorMessages.ContactSupport, "");
                    em.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Goes through each cell and resets its formula back to the formula defined by the developer.
        /// </summary>
        public virtual void ResetFormulas(bool removeLeadingCharacter = true)
        {
            Microsoft.Office.Interop.Excel.Range rg = null;
            Microsoft.Office.Interop.Excel.Range rgMerge = null;

            try
            {
                // if this sheet has formulas to be reset then
                if (CheckIfRangeExists("rExtLinks"))
                {
                    // grab the range containing this sheets formulas (set by developer at design time)
                    rg = WS.Range["rExtLinks"];

                    // go through each cell...
                    foreach (Microsoft.Office.Interop.Excel.Range rFormula in rg.Cells)
                    {
                        if (!removeLeadingCharacter) // used when updating the Tracked Changes sheet, Ribbon > Prepare > Apply Link Formatting
                        {
                            // put back in the macro innitial formula after data import overwrites it
                            rFormula.Formula = rFormula.Formula;
                        }
                        else
                        {
                            // it's also possible others don't if they're blank then we don't want to to dp anything
                            if (rFormula.Value2 != null)
                            {
                                // get the formula defined by the developer
                                string strFormula = rFormula.Value2.ToString();

                                // 'Value' contains the developers formula, 'Formula' contains the developers formula preceeded with an apostrophe (so Excel displays it as an 'actual' formula and not a warning type symbol)
                                // remove the left-most character (hence how a '.Substring(1)' is used) to remove the apostrophe and re-display the formula
                                rFormula.Formula = strFormula.Substring(1);

                                if (strFormula.IndexOf("HYPERLINK") > -1) // if this is a supporting doc link we want to apply the correct style for it
                                {
                                    if (rFormula.MergeCells == true)
                                    {
                                        // have to grab the merge area and apply the style to that seperately, can't do it to the original cell
                                        rgMerge = rFormula.MergeArea;
                                        rgMerge.Style = "Link sml";
                                    }
                                    else
                                    { 
                                        rFormula.Style = "Link sml";
                                    }
                                }
                            }
                        }

                        if (rFormula != null) Marshal.ReleaseComObject(rFormula);
                        if (rgMerge != null) Marshal.ReleaseComObject(rgMerge);
                    }
                }
            }
            finally
            {
                if (rg != null) Marshal.ReleaseComObject(rg);
                if (rgMerge != null) Marshal.ReleaseComObject(rgMerge);
            }
        }

        public void AddConnectingFormulasTarget()
        {
            Microsoft.Office.Interop.Excel.Range rg = null;

            try
            {
                if (this.CheckIfRangeExists("TargetSheets"))
                {
                    rg = WS.Range["TargetSheets"];
                    string sheets = rg.Value2;
                    string[] sheetsSplit = sheets.Split(',');
                    List<string> listSheetNames = sheetsSplit.ToList();

                    foreach (string sheetName in listSheetNames)
                    {
                        if (thisWorkbook.CheckIfSheetExists(sheetName))
                        {
                            EWSBaseSheet sheet = new EWSBaseSheet(sheetName);
                            sheet.AddConnectingFormulas();
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ErrorLog err = new ErrorLog(exc, false);
            }
            finally
            {
                if (rg != null) Marshal.ReleaseComObject(rg);
            }
        }

        /// <summary>
        /// Goes through each external formula and resets the formula of any source cell that is blank.
        /// </summary>
        public void AddConnectingFormulas()
        {
            Microsoft.Office.Interop.Excel.Range rg = null;
            Microsoft.Office.Interop.Excel.Range rgcell = null;
            Microsoft.Office.Interop.Excel.Range rgChild = null;

            try
            {
                // if this sheet has formulas with connections to other sheets then
                if (this.CheckIfRangeExists("ExternalFormulas"))
                {
                    // grab the range containing this sheets formulas (set by developer at design time)
                    rg = WS.Range["ExternalFormulas"];

                    // go through each cell..
                    for (int i = 1; i <= rg.Count; i++)
                    {
                        // loop through each cell defined as having an external formula
                        rgcell = rg[i];

                        // get the external formula
                        string strFormula = rgcell.Value2;

                        // if there's a value there
                        if (!string.IsNullOrEmpty(strFormula))
                        {
                            // (the formula has the format, TargetSheetName/Source1:TargetRange1#Source2:TargetRange2 
                            // example Left_TNA_Entity/D7:D7#D24:D24)

                            // extract the name of the targetsheet
                            int idx = strFormula.IndexOf("/");
                            string targetsheet_name = strFormula.Substring(0, idx);

                            if (this.thisWorkbook.CheckIfSheetExists(targetsheet_name))
                            {
                                // extract the rest of the formula info.
                                int idx2 = idx + 1;
                                int strLength = strFormula.Length - idx2;
                                string substr = strFormula.Substring(idx2, strLength);

                                List<string> ar = substr.Split('#').ToList();

                                // split on the # symbol since there maybe several sources/ranges affected 
                                foreach (string f in ar)
                                {
                                    // get the source ...
                                    idx = f.IndexOf(":");
                                    if (idx > 0)
                                    {
                                        string source = f.Substring(0, idx);

                                        // ...and range names
                                        idx2 = idx + 1;
                                        strLength = f.Length - idx2;
                                        string range_name = f.Substring(idx2, strLength);

                                        // if the source cell in the external formula is blank, then
                                        rgChild = WS.Range[source];

                                        if (rgChild.Value2 == null || rgChild.Value2.ToString() == "" || rgChild.Value2.ToString() == " ")
                                        {
                                            // reset its formula 
                                            SheetProtect sp = new SheetProtect(this);
                                            sp.CheckProtection();
                                            SetRangeFormula(range_name, source);
                                            sp.Reprotect(false);
                                        }

                                        if (rgChild != null) Marshal.ReleaseComObject(rgChild);
                                    }
                                }
                            }
                        }

                        if (rgcell != null) Marshal.ReleaseComObject(rgcell);
                    }
                }
            }
            catch (Exception exc)
            {
                ErrorLog err = new ErrorLog(exc, false);
            }
            finally
            {
                if (rg != null) Marshal.ReleaseComObject(rg);
                if (rgcell != null) Marshal.ReleaseComObject(rgcell);
                if (rgChild != null) Marshal.ReleaseComObject(rgChild);
            }
        }

        public double GetLastRowForSheetType(string sheetType, string range, int sheetColNumber, string separator = ".")
        {
            Microsoft.Office.Interop.Excel.Range rgRange = null;
            Microsoft.Office.Interop.Excel.Range rgFirstRow = null;
            Microsoft.Office.Interop.Excel.Range rgRows = null;
            Microsoft.Office.Interop.Excel.Range rg = null;
            Microsoft.Office.Interop.Excel.Range rgCells = null;

            try
            {
                rgRange = WS.Range[range];
                rgCells = WS.Cells;

                rgRows = rgRange.Rows;
                rgFirstRow = rgRows[1];
                double iFirstRow = rgFirstRow.Row;
                double iNumberRows = rgRows.Count;

                // loop through each row in the named 'Range' until a match is found
                for (double i = iFirstRow; i <= (iFirstRow + iNumberRows); i++)
                {
                    rg = rgCells[i, sheetColNumber]; // e.g. "Left_TNA_COA.27.0"

                    string code = (rg.Value2 == null) ? string.Empty : rg.Value2.ToString();

                    if (rg != null) Marshal.ReleaseComObject(rg);

                    // check to see what the start of that string is (i.e. "Left_TNA_COA") and if it's a for the required sheetType, then
                    if (code.IndexOf(string.Concat(sheetType, separator)) == 0)
                    {
                        // we have a match, loop through this sheetType's rows until we've reached the end
                        while (true)
                        {
                            // get the next cell
                            rg = rgCells[i, sheetColNumber];

                            string newcode = (rg.Value2 == null) ? string.Empty : rg.Value2.ToString();

                            if (rg != null) Marshal.ReleaseComObject(rg);

                            if (newcode.IndexOf(string.Concat(sheetType, separator)) == 0)
                            {
                                i = i + 1;
                            }
                            else
                            {
                                // this cell isn't for the sheetType, check whether the one below it is
                                i = i + 1;
                                rg = rgCells[i, sheetColNumber];

                                string nextcode = (rg.Value2 == null) ? string.Empty : rg.Value2.ToString();

                                if (rg != null) Marshal.ReleaseComObject(rg);

                                // if neither cell has the same sheetType as you're looking for then stop
                                if (nextcode.IndexOf(string.Concat(sheetType, separator)) != 0)
                                {
                                    break;
                                }
                            }
                        }

                        // return the row of the first cell that isn't for the sheetType
                        return i - 1;
                    }
                }

                return 0;
            }
            finally
            {
                if (rgFirstRow != null) Marshal.ReleaseComObject(rgFirstRow);
                if (rgRows != null) Marshal.ReleaseComObject(rgRows);
                if (rg != null) Marshal.ReleaseComObject(rg);
                if (rgCells != null) Marshal.ReleaseComObject(rgCells);
                if (rgRange != null) Marshal.ReleaseComObject(rgRange);
            }
        }

        public void UnprotectAndResetFormulas()
        {
            // you can't use 'UnpotectSheet' on its own, if the sheet is protected already then it'll throw a runtime error that the sheet is already protected
            // so either have to store the protection state and restore as you did before, or unprotect it first but you need to know if it's already protected
            // so have to do a 'check' to see what the state of play is
            // using a Class that'll store the state of affair during a session to speed this up for large workbooks
            SheetProtect sp = new SheetProtect(this);
            sp.CheckProtection();
            this.ResetFormulas();
            sp.Reprotect(false);
        }

        public string GetRedFlagCountText_Ribbon()
        {
            RedFlagData rfd = new RedFlagData(WS.Name);
            List<RFSection> rfss = rfd.GetRedFlagCurrentSections().ToList();

            int iCntrQuestionsCurrentlyFlagged = 0;
            int iCntrQuestionsTotal = 0;

            foreach (RFSection rfs in rfss)
            {
                List<RFQuestion> rfc = rfs.Questions.ToList();
                iCntrQuestionsTotal += rfc.Count();

                iCntrQuestionsCurrentlyFlagged += rfc.Where(q => (q.NoResponse || q.YesResponse)).Count();
            }

            const string sRFCtStart = "Validation points ";

            return $"{sRFCtStart}({iCntrQuestionsCurrentlyFlagged}/{iCntrQuestionsTotal})";
        }

        /// <summary>
        /// Determines whether a worksheet has any red flags checked
        /// </summary>
        /// <returns>the number of red flags, 0 = none</returns>
        public int HasRedFlags()
        {
            Microsoft.Office.Interop.Excel.Range rg = null;
            Microsoft.Office.Interop.Excel.Range rgCells = null;
            Microsoft.Office.Interop.Excel.Range rgValue2 = null;

            try
            {
                if (this.CheckIfRangeExists("rRedFlagCount"))
                {
                    int i;
                    Int32.TryParse(this.GetRangeValue("rRedFlagCount"), out i);

                    return (i >= 0) ? i : 0;
                }
                else if (this.CheckIfRangeExists("rRedFlagQuestions"))
                {
                    rg = WS.Range["rRedFlagQuestions"];
                    rgCells = rg.Cells;
                    rgValue2 = rgCells[1, 1];

                    if (rgValue2.Value2 != null) { return 1; }
                }

                return 0;
            }
            catch (Exception exc)
            {
                ErrorLog err = new ErrorLog(exc, false);
                return 0;
            }
            finally
            {
                if (rg != null) Marshal.ReleaseComObject(rg);
                if (rgCells != null) Marshal.ReleaseComObject(rgCells);
                if (rgValue2 != null) Marshal.ReleaseComObject(rgValue2);
            }
        }

        /// <summary>
        /// Determines whether a worksheet has any red flags checked
        /// </summary>
        /// <returns>the number of custom red flags, 0 = none</returns>
        public int HasRedFlags_Custom()
        {
            if (WS.Name != "Hidden" && WS.Name != "COA" && WS.Name != "Tracked Changes")
            {
                if (!CheckIfRangeExists("rRedFlagCount_Custom")) { this.AddCustomValidationCountFormula(); }

                int i;
                Int32.TryParse(GetRangeValue("rRedFlagCount_Custom"), out i);

                return (i >= 0) ? i : 0;
            }
            return 0;
        }

        /// <summary>
        /// Called when addin detects that a sheet doesn't have the 'rRedFlagCount_Custom' named range defined
        /// </summary>
        public void AddCustomValidationCountFormula()
        {
            Microsoft.Office.Interop.Excel.Range rg = null;
            Microsoft.Office.Interop.Excel.Range rgRows = null;
            SheetProtect sp = new SheetProtect(this);

            Functions.Events_ScreenUpdating(false);

            try
            {
                double lastused = GetLastUsedRowInRange("A:Z");
                lastused = lastused + 1000;

                rg = WS.Cells[lastused, 2];
                sp.CheckProtection();

                AddNamedRange(rg, "rRedFlagCount_Custom");
                rg.Formula = string.Format(@"=iferror(countif(CVSheets,IFERROR(LEFT(""{0}"",FIND(""."",""{0}"")-1),""{0}"")),0)", WS.Name);

                rgRows = rg.EntireRow;
                rgRows.Hidden = true;
            }
            catch (Exception exc)
            {
                ErrorLog err = new ErrorLog(exc, false);
            }
            finally
            {
                if (rg != null) Marshal.ReleaseComObject(rg);
                if (rgRows != null) Marshal.ReleaseComObject(rgRows);
                sp.Reprotect(false);
                Functions.Events_ScreenUpdating(true);
            }
        }

        public virtual void PrepareWorksheet_Single(SheetData sheetData)
        {
            PrepareWorksheet_General();

            thisWorkbook.b1Sheet.UpdateB1Single(this.WS.Name);

            if (WS.Name != sheetData.TabName) { this.HideShowSheet(false); }
            else { thisWorkbook.hiddenSheet.UpdateHiddenOnOff(WS.Name, true, false); }

            PrepareSheetStatus();
        }

        public virtual void PrepareWorksheet_Multi(SheetData sheetData)
        {
            PrepareWorksheet_General();

            this.SetRangeValue<string>(WS.Name, "SheetRef", 0, 0);

            thisWorkbook.b1Sheet.UpdateB1Multi(WS.Name);
            thisWorkbook.hiddenSheet.UpdateHiddenOnOff(WS.Name, true, false);

            SupportingDocsSheet sd = new SupportingDocsSheet("Supporting Docs");
            sd.UpdateSD(WS.Name);

            PrepareSheetStatus();
        }

        public virtual void PrepareWorksheet_General()
        {
            ResetFormulas();
            this.AddConnectingFormulasTarget();
            this.AddConnectingFormulas();
        }

        public string GetSheetType()
        {
            return AddinModule.CurrentInstance.wsWorkpapers.hiddenSheet.RetrieveSheetData(WS.Name).SheetType;
        }

        public void LockWorksheet()
        {
            SheetProtect sheetprotect = new SheetProtect(this);
            sheetprotect.Reprotect(true);
        }

        public void PrepareSheetStatus()
        {
            // if the workbench status is 'rework required' then 
            if (thisWorkbook.hiddenSheet.RetrieveSheetData("Workbench").SheetStatus == (int)EnumSectionStatus.rework_required)
            {
                // set the X sheets you've created with B1 Creator Splurge to 'prep at preparer'
                SheetStatus pstatus = new SheetStatus(this.WS.Name, false);
                pstatus.SetSheetStatus_Single(WS.Name, EnumSheetStatus.rework_required);
            }
            else // otherwise, status is 'prep at preparer' (to do or already done)
            {
                thisWorkbook.hiddenSheet.SetSheetData<int>(WS.Name, "SheetStatus", (int)EnumSheetStatus.not_started, false);
                thisWorkbook.hiddenSheet.SetSheetData<string>(WS.Name, "ReviewStatus", "", false);
            }
        }
    }
}
