/*
 * Handles clicks and edits on the workbench worksheet, routing each event either by the clicked
 * cell's text or by which named range (tested with CheckIntercept) the changed cell lies in.
 * Clicks toggle sheets on or off, store GST and IRD options on the hidden sheet, open the custom
 * workpaper dialog, delete items, or hide and show unused rows. Edits to the entity type, job
 * status or a quantity cell change which sheets the workbook shows. Shared state lives in
 * thisWorkbook and its hidden sheet, whose per-sheet records (on/off, single or multi, tab name,
 * count) drive the toggle and entity-type logic. Most methods release each COM Range in a finally
 * block. Methods that change cells bracket the work with SheetProtect.CheckProtection and
 * Reprotect, and bulk changes run with screen updating off.
 */
using System;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;
using System.Net;
using System.Windows.Forms;
using System.IO;
using Microsoft.Office.Core;
using System.Data.OleDb;
using System.ServiceModel;
using System.Dynamic;
using System.Web.UI;
using Point = System.Drawing.Point;
using System.Windows.Media;
using Splat;

namespace LorraRex
{
    /// <summary>
    /// Class based on the EWSBaseSheet.  This is used specifically for the workbench
    /// </summary>
    public class WorkBenchSheet : EWSBaseSheet
    {
        /// <summary>
        /// Default constructor that passes to the EWSBaseSheet
        /// </summary>
        public WorkBenchSheet(Worksheet pWS, bool releaseWS = false) : base(pWS, releaseWS) { }

        /// <summary>
        /// Overridden constructor that passes to the EWSBaseSheet
        /// </summary>
        /// <param name="SheetName"></param>
        public WorkBenchSheet(string SheetName) : base(SheetName) { }

        /// <summary>
        /// fires when user clicks a cell that has a hyperlink. using this to selectively do something, use intercepter classes
        /// </summary>
        /// <param name="range"></param>
        public void HandleHyperlinkClick(Range range)
        {
            // r holds the neighbouring cell for the branches that set it, so the single release
            // after the switch covers every branch; branches that never set it leave it null.
            Range r = null;
            // The clicked cell's text is the switch key; ToString needs a non-null Value2, so the
            // clicked cell must hold a value.
            var dest = range.Value2.ToString();

            switch (dest)
            {
                // QUICK
                case "q":
                    // The quick marker sits one column right of a drop-down cell; that cell is
                    // selected, and "%{down}" (Alt+Down) makes Excel open its list.
                    r = range.Offset[0, -1];
                    r.Select();
                    KeyboardControl CtrlDwn = new KeyboardControl();
                    CtrlDwn.GetStates();
                    ExcelApp.SendKeys("%{down}", Type.Missing);
                    CtrlDwn.ResetStates();
                    break;
                // use class intercepters to do certain things with the status dropdown
                case "¡":
                    // The status text is read from the cell to the right before the intercept
                    // check, but it is written only when the click lies inside rGSTOpt; clicks
                    // elsewhere do nothing.
                    r = range.Offset[0, 1];
                    var fieldValue = r.Value2;
                    if (CheckIntercept("rGSTOpt", range))
                    {
                        // update the var/range value
                        UpdateGSTStatus(fieldValue);
                    }
                    break;
                case "¤":
                    // Same handling as the previous marker: only a click inside rGSTOpt passes the
                    // neighbouring status text on.
                    r = range.Offset[0, 1];
                    var fieldValue2 = r.Value2;
                    if (CheckIntercept("rGSTOpt", range))
                    {
                        // update the var/range value
                        UpdateGSTStatus(fieldValue2);
                    }
                    break;
                // use class intercepters to do certain things with the IRD lookup
                case "R":
                    //IRD classification
                    if (CheckIntercept("rChkIRD", range))
                    {
                        UpdateIRDNoImportOption(range.Value2);
                    }
                    else
                    {
                        //IRD Importing
                        r = range.Offset[0, 1];
                        // Outside rChkIRD the cell to the right holds a tab name; a null or empty
                        // tab cell makes the click a no-op.
                        string IRDLookup = r.Value2;
                        if (!string.IsNullOrEmpty(IRDLookup))
                        {
                            // HideShowSheet reads the tab name again from the same neighbouring
                            // cell, then that tab cell is handed to the base class's
                            // HandleSheetUpdate_Basic.
                            HideShowSheet(range);
                            HandleSheetUpdate_Basic(r);
                        }
                    }
                    break;
                
                case "£":
                    // Same flow as the "R" branch, but the early break skips the toggle; here the
                    // stored IRD value is 1 because the marker text is not "R".
                    if (CheckIntercept("rChkIRD", range)) { UpdateIRDNoImportOption(range.Value2); break; }
                    r = range.Offset[0, 1];
                    var IRDLookup2 = r.Value2;
                    if (IRDLookup2 != null && IRDLookup2 != "")
                    {
                        HideShowSheet(range);
                        HandleSheetUpdate_Basic(r);
                    }
                    break;
                //add custom sheet
                case "Ì add custom workpaper":
                    // HandleCustomSheetClick decides from the clicked range which custom section
                    // the new workpaper belongs to.
                    HandleCustomSheetClick(range);
                    break;
                // delete item
                case "O":
                    // The delete marker is the same text that AddAndFormatWorkBenchItem gives the
                    // delete hyperlink, so clicks on those cells come here.
                    HandleDeleteItem(range);
                    break;  
                case "hide unused rows": // per 1.7.1, adding ability for user to toggle hidden/shown un-used rows
                    HideUnusedRows();
                    break;
                case "show all":
                    ShowAll();
                    break;
            }

            // Releases the neighbouring cell taken in whichever branch ran.
            if (r != null)
            {
                Marshal.ReleaseComObject(r);
            }
        }


        /// <summary>
        /// per 1.7.1, adding ability for user to toggle hidden/shown un-used rows
        /// </summary>
        public void HideUnusedRows()
        {
            try
            {
                // Screen updating stays off while many rows change, and the finally block turns it
                // back on even if a hide step throws.
                Functions.Events_ScreenUpdating(false);

                // general rows
                HideSheetNameRowsGeneral();

                // single rows
                HideSheetNameRowsSingleRow(EnumConditionalRanges.rB2Items.ToString());
                // The single-row passes run after the general pass, so for any row both passes
                // touch, the single-row result stands.
                HideSheetNameRowsSingleRow(EnumConditionalRanges.rDItems.ToString());

                // hard to predict that "blank clients" will not add additional sheets, so doing a basic hide/show on these
                HideShowRows(EnumConditionalRanges.rHeadFoot.ToString(), true);
            }
            finally
            {
                Functions.Events_ScreenUpdating(true);
            }

        }

        /// <summary>
        /// show all previous hidden items
        /// </summary>
        public void ShowAll()
        {
            try
            {
                // Unlike HideUnusedRows, this unhides only rWBItemsAll and rHeadFoot; rB2Items and
                // rDItems are not touched here.
                Functions.Events_ScreenUpdating(false);

                ShowRowsGeneral();

                // hard to predict that "blank clients" will not add additional sheets, so doing a basic hide/show on these
                HideShowRows(EnumConditionalRanges.rHeadFoot.ToString(), false);
            }
            finally
            {
                Functions.Events_ScreenUpdating(true);
            }

        }

        public void ShowRowsGeneral()
        {
            try
            {
                int dummy = Functions.CellValueToInt(GetRangeValue("Version"));

                // Unhides every row in rWBItemsAll; any error is logged and swallowed, so callers
                // carry on.
                HideShowRows(EnumConditionalRanges.rWBItemsAll.ToString(), false);

            }
            catch (Exception ex)
            {
                new ErrorLog(ex, false);
            }
        }

        /// <summary>
        /// THIS IS USED ONLY when hiding a SINGLE ROWS
        /// figure out which rows have sheetnames that are blank, and hide them accordingly, otherwise hide them
        /// </summary>
        public void HideSheetNameRowsSingleRow(string rangeName)
        {
            Range r = null;
            Range rng = null;
            Range cells = null;

            try
            {
                // Hides every row of the named range first, then re-shows each row whose cell
                // holds EnumRowType.R's name ("R"). Example: five cells where two hold "R" leave
                // three rows hidden and two shown.
                rng = WS.Range[rangeName];
                rng.EntireRow.Hidden = true;


                cells = rng.Cells;
                foreach (Range cell in cells)
                {
                    // Each cell and its row are released inside the loop so COM references do not
                    // build up over a long range.
                    r = cell.EntireRow;

                    // if the range is a " Remove" range, unfortunately unhiding an already hidden row which has been previously hidden will not show the row
                    if ((cell.Value) == EnumRowType.R.ToString())
                    {
                        r.Hidden = false;
                    }

                    if (cell != null)
                    {
                        Marshal.ReleaseComObject(cell);
                    }

                    if (r != null)
                    {
                        Marshal.ReleaseComObject(r);
                    }
                }


            }
            catch (Exception ex)
            {
                new ErrorLog(ex, false);
            }
            finally
            {
                // These releases also cover an exception thrown midway through the loop, when the
                // current row and the collections are still held.
                if (r != null)
                {
                    Marshal.ReleaseComObject(r);
                }
                if (rng != null)
                {
                    Marshal.ReleaseComObject(rng);
                }
                if (cells != null)
                {
                    Marshal.ReleaseComObject(cells);
                }
            }
        }

        /// <summary>
        /// figure out which rows have sheetnames that are blank, and hide them accordingly, otherwise hide them
        /// </summary>
        public void HideSheetNameRowsGeneral()
        {
            Range r = null;
            Range rng = null;
            Range cells = null;

            try
            {

                // Only hides, never unhides: each row whose cell is not "R" is hidden, including
                // rows with an empty cell. Example: cells "R", "", "X" hide rows two and three and
                // leave row one as it was. A row hidden earlier stays hidden until ShowAll.
                rng = WS.Range[EnumConditionalRanges.rWBItemsAll.ToString()];
                cells = rng.Cells;
                foreach (Range cell in cells)
                {
                    // Same per-cell release pattern as the single-row pass.
                    r = cell.EntireRow;

                    // if the range is a " Remove" range, unfortunately unhiding an already hidden row which has been previously hidden will not show the row
                    if (cell.Value != EnumRowType.R.ToString())
                    {
                        r.Hidden = true;
                    }

                    if (cell != null)
                    {
                        Marshal.ReleaseComObject(cell);
                    }

                    if (r != null)
                    {
                        Marshal.ReleaseComObject(r);
                    }
                }


            }
            catch (Exception ex)
            {
                new ErrorLog(ex, false);
            }
            finally
            {
                if (r != null)
                {
                    Marshal.ReleaseComObject(r);
                }
                if (rng != null)
                {
                    Marshal.ReleaseComObject(rng);
                }
                if (cells != null)
                {
                    Marshal.ReleaseComObject(cells);
                }
            }
        }

        public void HandleCustomSheetClick(Range range)
        {
            // The first of the six custom ranges that contains the click chooses the section; a
            // click in none of them leaves section empty, and no dialog opens.
            var section = "";

            if (CheckIntercept("rCustomCompilationAndReview", range))
            {
                section = EnumCustomSectionHeaders.CompilationAndReview.GetDescription();
            }
            else if (CheckIntercept("rCustomCurrentAssets", range))
            {
                section = EnumCustomSectionHeaders.CurrentAssets.GetDescription();
            }
            else if (CheckIntercept("rCustomNonCurrentAssets", range))
            {
                section = EnumCustomSectionHeaders.NonCurrentAssets.GetDescription();
            }
            else if (CheckIntercept("rCustomCurrentLiabilities", range))
            {
                section = EnumCustomSectionHeaders.CurrentLiabilities.GetDescription();
            }
            else if (CheckIntercept("rCustomNonCurrentLiabilities", range))
            {
                section = EnumCustomSectionHeaders.NonCurrentLiabilities.GetDescription();
            }
            else if (CheckIntercept("rCustomProfitAndLoss", range))
            {
                section = EnumCustomSectionHeaders.ProfitAndLoss.GetDescription();
            }

            if (section != "")
            {
                // The section text is the dialog's only input; ShowDialog blocks until the user
                // closes the form.
                CustomVM vm = new CustomVM(section);
                CustomForm form = new CustomForm();

                form.SetDataContext(vm);
                form.ShowDialog();
            }

        }

        /// <summary>
        /// Overridden method that handles updates to sheets specific to the 'Workbench' sheet
        /// </summary>
        /// <param name="range"></param>
        public new void HandleSheetUpdate(Range range)
        {
            // The new modifier hides the base method, so only calls made through a
            // WorkBenchSheet-typed reference reach this code; base handling runs first either way.
            try
            {
                Functions.Events_ScreenUpdating(false);
                // do base checks

                base.HandleSheetUpdate(range);

                // The checks run in order and at most one branch runs. The quantity ranges map
                // one-to-one to sheet types, and R1's range carries a leading underscore, the same
                // name UpdateSheetQty builds.
                if (CheckIntercept("qEntityType", range) && range.Value2 != null)
                {
                    UpdateEntityType(range.Value2.ToString());
                }
                else if(CheckIntercept("qJobStatus", range))
                {
                    // The date is stamped before SyncStatus runs because SyncStatus reads
                    // rStatusUpdate back and sends it with the status.
                    UpdateJobStatusUpdateDate();
                    // The push happens only while the ribbon's "ddiFirmSync" drop-down has
                    // "autosyncon" selected; otherwise only the date changes.
                    AddinExpress.MSO.ADXRibbonCustomDropDown firmSync = (AddinExpress.MSO.ADXRibbonCustomDropDown)ButtonRetrieval.GetDropDownFromRibbon(AddinModule.CurrentInstance.tabLorraRex, "ddiFirmSync");
                    if (firmSync.SelectedItemId == "autosyncon")
                        SyncStatus();

                }
                else if (CheckIntercept("F1Qty", range))
                    HandleMultiSheetQtyUpdate(EnumSheetType.F1.ToString(), range);
                else if (CheckIntercept("H2Qty", range))
                    HandleMultiSheetQtyUpdate(EnumSheetType.H2.ToString(), range);
                else if (CheckIntercept("H3Qty", range))
                    HandleMultiSheetQtyUpdate(EnumSheetType.H3.ToString(), range);
                else if (CheckIntercept("N1Qty", range))
                    HandleMultiSheetQtyUpdate(EnumSheetType.N1.ToString(), range);
                else if (CheckIntercept("N2Qty", range))
                    HandleMultiSheetQtyUpdate(EnumSheetType.N2.ToString(), range);
                else if (CheckIntercept("O1Qty", range))
                    HandleMultiSheetQtyUpdate(EnumSheetType.O1.ToString(), range);
                else if (CheckIntercept("P1Qty", range))
                    HandleMultiSheetQtyUpdate(EnumSheetType.P1.ToString(), range);
                else if (CheckIntercept("P2Qty", range))
                    HandleMultiSheetQtyUpdate(EnumSheetType.P2.ToString(), range);
                else if (CheckIntercept("_R1Qty", range))
                    HandleMultiSheetQtyUpdate(EnumSheetType.R1.ToString(), range);
                else if (CheckIntercept("V3Qty", range))
                    HandleMultiSheetQtyUpdate(EnumSheetType.V3.ToString(), range);
            }
            finally
            {
                Functions.Events_ScreenUpdating(true);
            }     
        }

        public void UpdateJobStatusUpdateDate()
        {
            // Uses local DateTime.Now; SyncStatus later reads this cell back as the status date.
            SetRangeValue(DateTime.Now, EnumConditionalRanges.rStatusUpdate.ToString());
        }

        public void SyncStatus()
        {
            try
            {
                // Only workbooks flagged isDVWorkbook sync; all others return without doing
                // anything.
                if (thisWorkbook.isDVWorkbook)
                {
                    // A null qJobStatus value skips the sync and leaves DV_Workbook unchanged.
                    var fStatus = GetRangeValue("qJobStatus");

                    if(fStatus != null)
                    {
                        // The cell holds an enum description, so it is mapped back to
                        // EnumSheetStatus before the status, the date and the sync call go to
                        // DV_Workbook.
                        DV_Workbook.fileStatus = Functions.GetEnumValueFromDescription<EnumSheetStatus>(fStatus);
                        DV_Workbook.StatusUpdatedDate = GetRangeValue(EnumConditionalRanges.rStatusUpdate.ToString());
                        DV_Workbook.SyncStatus();
                    }
                }
            }
            catch (WebException webException)
            {
                // If the server sent a response, its body text becomes the message; otherwise the
                // exception message is used.
                string message = webException.Response != null ? new StreamReader(webException.Response.GetResponseStream()).ReadToEnd() : webException.Message;
                // Format item {1} is a newline used twice, which leaves a blank line before the
                // retry hint.
                ErrorMessage addErrorMessage = new ErrorMessage(string.Format("An error has occurred while trying to sync the workpaper status to iFirm.  Error: {0}. {1} {1}Try again using the Sync button in the MELRILIX Workpaper tab of the Excel ribbon.  {2}", message, Environment.NewLine, ErrorMessages.ContactSupport), webException.ToString());
                addErrorMessage.ShowDialog();

                new ErrorLog(webException, false);
            }
            catch (Exception ex)
            {
                // Any other failure shows a generic message with the full exception text and is
                // logged; nothing is rethrown.
                ErrorMessage errorMessage = new ErrorMessage("An error has occurred while trying to sync the workpaper status to iFirm. " + ErrorMessages.ContactSupport, ex.ToString());
                errorMessage.ShowDialog();

                new ErrorLog(ex, false);
            }
        }

        /// <summary>
        /// handles multi sheet quantity updates
        /// </summary>
        private void HandleMultiSheetQtyUpdate(string SheetType, Range range)
        {
            // The current count comes from the hidden sheet's record; SheetCount.Value throws if
            // that record has no count.
            int SheetCt = thisWorkbook.hiddenSheet.RetrieveSheetData(SheetType).SheetCount.Value;

            var val = string.Empty;

            // Fix for increment/decrement buttons
            if (range.Value2 != null)
            {
                // Value2 is null when the quantity cell has been cleared, so ToString is called
                // only for a non-null value.
                val = range.Value2.ToString();
            }

            // Empty or non-integer text counts as 0. Example: 3 gives "3" and then qty 3, while
            // 2.5 gives "2.5", which fails to parse and gives 0.
            if (!Int32.TryParse(val, out int qty))
            {
                qty = 0;
            }

            // ShowMultiSheets gets both the requested quantity and the current count.
            thisWorkbook.ShowMultiSheets(SheetType, qty, SheetCt);
        }

        /// <summary>
        /// Handles the hide/show of a sheet when a user clicks the "+" or "-" symbol
        /// </summary>
        /// <param name="range"></param>
        private void HideShowSheet(Range range)
        {
            Range tabCell = null;
            try
            {
                // The tab name sits one column right of the clicked marker; ToString needs that
                // cell to be non-empty.
                tabCell = range.Offset[0, 1];
                string TabName = tabCell.Value2.ToString();
                SheetData sd = thisWorkbook.hiddenSheet.RetrieveSheetData(TabName);

                // A sheet that is on is turned off and one that is off is turned on. Multi-sheets
                // change by writing the quantity cell (0 or 1); single sheets are hidden or added
                // directly.
                if (sd.OnOff == WorkbookSheet.OnOffEnum.On)
                {
                    if (sd.MultiSheet == WorkbookSheet.MultiSheetEnum.Multi)
                    {
                        UpdateSheetQty(TabName, 0);
                    }
                    else
                    {
                        // Screen updating is switched off only in the branches that change sheets
                        // directly, but the finally block always switches it back on.
                        Functions.Events_ScreenUpdating(false);
                        thisWorkbook.ShowSheet(TabName, false);
                    }
                }
                else
                {
                    if (sd.MultiSheet == WorkbookSheet.MultiSheetEnum.Multi)
                    {
                        UpdateSheetQty(TabName, 1);
                    }
                    else
                    {
                        Functions.Events_ScreenUpdating(false);                      
                        thisWorkbook.AddSheet(TabName, "");
                        // After AddSheet, the workbook navigates back to the workbench so the user
                        // stays on the list they clicked.
                        thisWorkbook.NavigateToSheet(EnumSheetType.Workbench.ToString());
                    }
                }
            }
            finally
            {
                Functions.Events_ScreenUpdating(true);
            }
        }

        /// <summary>
        /// updates the quantity value of a multi-sheet
        /// </summary>
        public void UpdateSheetQty(string SheetType, int Qty)
        {
            Range r = null;
            try
            {
                // The range name is the sheet type plus "Qty", with an underscore prefix for R1.
                // Example: "F1" gives "F1Qty" and "R1" gives "_R1Qty".
                string RangeName = string.Format("{0}Qty", SheetType);
                if (SheetType == "R1")
                {
                    RangeName = "_" + RangeName;
                }
                r = WS.Range[RangeName];
                // Writing the number here is how HideShowSheet turns a multi-sheet on or off.
                r.Value2 = Qty;
            }
            finally
            {
                if (r != null)
                {
                    Marshal.ReleaseComObject(r);
                }
            }
        }


        /// <summary>
        /// updates the global GST status
        /// </summary>
        /// <param name="newStatus"></param>
        public void UpdateGSTStatus(string newStatus)
        {
            try
            {
                // The status is stored on the hidden sheet's gstStatus range through a fresh
                // EWSBaseSheet wrapper rather than on this sheet.
                EWSBaseSheet sheet = new EWSBaseSheet(EnumSheetType.Hidden.ToString());
                sheet.SetRangeValue(newStatus, EnumRangeName.gstStatus.ToString());

                // if GST is set to N/A
                if (newStatus == "N/A")
                {
                    // "N/A" hides L1; no other status shows L1 again here.
                    thisWorkbook.ShowSheet(EnumSheetType.L1.ToString(), false);
                }

                //May 2024 We need make sure that global var gstStatus varible remains updated for rollforward
                if (thisWorkbook.CheckIfSheetExists(EnumSheetType.C1.ToString()))
                {
                    // When C1 exists, its workbook macro runs after the new status has been stored
                    // on the hidden sheet.
                    UpdateC1Entity();
                }

            }
            catch (Exception ex)
            {
                // Failures are shown to the user with the exception message and logged, not
                // rethrown.
                ErrorMessage errorMessage = new ErrorMessage("An error has occurred while trying to update the GST status for this workbook. " + ErrorMessages.ContactSupport, ex.Message);
                errorMessage.ShowDialog();

                new ErrorLog(ex, false);
            }
        }

        /// <summary>
        /// update when user selects the IRD font button
        /// </summary>
        public void UpdateIRDNoImportOption(string val)
        {
            int newNum;

            // Only the exact text "R" gives 0; any other text, null included, gives 1.
            if (val == "R")
            {
                newNum = 0;
            }
            else
            {
                newNum = 1;
            }
            // The flag goes to the hidden sheet's rIRDNoImport range.
            EWSBaseSheet sheet = new EWSBaseSheet(EnumSheetType.Hidden.ToString());
            sheet.SetRangeValue(newNum, EnumRangeName.rIRDNoImport.ToString());
        }

        /// <summary>
        /// updates the entity type of a workbook
        /// </summary>
        public void UpdateEntityType(string EntityType)
        {
            try
            {
                //May 2024 If workbook has C1 sheet we need call the the sheet to at least set the sheet type.  
                if (thisWorkbook.CheckIfSheetExists(EnumSheetType.C1.ToString()))
                {
                    // The C1 macro runs before any sheet changes.
                    UpdateC1Entity();
                }

                // hide every entity specific B3 sheet first
                var oB3Sheet = thisWorkbook.hiddenSheet.RetrieveSheetData(EnumSheetType.B3.ToString());
                // The B3 and A2 records are fetched before the variants are hidden, and their
                // OnOff values later decide whether the chosen variant is shown. All three B3
                // variants are hidden under parent "B3".
                thisWorkbook.ShowSheet("B3c", false, "B3");
                thisWorkbook.ShowSheet("B3o", false, "B3");
                thisWorkbook.ShowSheet("B3t", false, "B3");

                // hide every entity specific A2 sheet first
                var oA2Sheet = thisWorkbook.hiddenSheet.RetrieveSheetData("A2");
                // Both A2 variants are hidden, so only the variant added back below is visible.
                thisWorkbook.ShowSheet("A2", false, "A2");
                thisWorkbook.ShowSheet("A2t", false, "A2");

                //PRD:If client is Company or LTC
                if (EntityType == "Company" || EntityType == "LTC")
                {
                    //Replace B3 Sheet with B3c
                    thisWorkbook.hiddenSheet.SetSheetData(EnumSheetType.B3.ToString(), "TabName", "B3c");
                    // The B3 record now points at B3c, and B3c is shown only if B3 was on.
                    if (oB3Sheet.OnOff == WorkbookSheet.OnOffEnum.On)
                    {
                        thisWorkbook.ShowSheet("B3c", true, "B3");
                    }

                    //Replace A2 Sheet with the tax planning A2
                    thisWorkbook.hiddenSheet.SetSheetData("A2", "TabName", "A2");
                    // Company and LTC use the tax planning A2, so the record's tab name, title and
                    // source file are set together.
                    thisWorkbook.hiddenSheet.SetSheetData("A2", "SheetTitle", "Tax Planning");
                    thisWorkbook.hiddenSheet.SetSheetData("A2", "FileName", "A1A2.xlsm");

                    if (oA2Sheet.OnOff == WorkbookSheet.OnOffEnum.On)
                    {
                        // The A2 sheet is added again only if it was on, and the workbook then
                        // returns to the workbench.
                        thisWorkbook.AddSheet("A2", "");
                        thisWorkbook.NavigateToSheet("Workbench");
                    }

                    if (EntityType == "LTC")
                    {
                        // LTC also hides Q3a and Q3b; no branch here shows them again.
                        thisWorkbook.ShowSheet("Q3a", false);
                        thisWorkbook.ShowSheet("Q3b", false);
                    }
                }
                //PRD:If client is Trust
                else if (EntityType == "Trust")
                {
                    //Replace B3 Sheet with B3t
                    thisWorkbook.hiddenSheet.SetSheetData(EnumSheetType.B3.ToString(), "TabName", EnumSheetType.B3t.ToString());
                    // Trust points the B3 record at B3t and shows it only if B3 was on.
                    if (oB3Sheet.OnOff == WorkbookSheet.OnOffEnum.On)
                    {
                        thisWorkbook.ShowSheet(EnumSheetType.B3t.ToString(), true);
                    }

                    //Replace A2 Sheet with A2t 
                    thisWorkbook.hiddenSheet.SetSheetData("A2", "TabName", "A2t");
                    // The A2 record now points at tab A2t with its own title and source file.
                    thisWorkbook.hiddenSheet.SetSheetData("A2", "SheetTitle", "Trust Distribution");
                    thisWorkbook.hiddenSheet.SetSheetData("A2", "FileName", "A2t.xlsm");

                    if (oA2Sheet.OnOff == WorkbookSheet.OnOffEnum.On)
                    {
                        // A2t is added only if A2 was on, then the workbook returns to the
                        // workbench.
                        thisWorkbook.AddSheet("A2t", "");
                        thisWorkbook.NavigateToSheet("Workbench");
                    }
                }
                else
                {
                    //Replace B3 Sheet with B3o
                    thisWorkbook.hiddenSheet.SetSheetData(EnumSheetType.B3.ToString(), "TabName", EnumSheetType.B3o.ToString());
                    // Every other entity type, an unrecognised one included, gets B3o and the tax
                    // planning A2.
                    if (oB3Sheet.OnOff == WorkbookSheet.OnOffEnum.On)
                    {
                        thisWorkbook.ShowSheet(EnumSheetType.B3o.ToString(), true);
                    }

                    //Replace A2 Sheet with the tax planning A2
                    thisWorkbook.hiddenSheet.SetSheetData("A2", "TabName", "A2");
                    thisWorkbook.hiddenSheet.SetSheetData("A2", "SheetTitle", "Tax Planning");
                    thisWorkbook.hiddenSheet.SetSheetData("A2", "FileName", "A1A2.xlsm");

                    if (oA2Sheet.OnOff == WorkbookSheet.OnOffEnum.On)
                    {
                        thisWorkbook.AddSheet("A2", "");
                        thisWorkbook.NavigateToSheet("Workbench");
                    }
                }

            }
            catch (Exception ex)
            {
                // Failures are shown to the user and logged; sheet changes made before the failure
                // stay in place.
                ErrorMessage errorMessage = new ErrorMessage("An error has occurred while trying to update the entity type for this workbook. " + ErrorMessages.ContactSupport, ex.Message);
                errorMessage.ShowDialog();

                new ErrorLog(ex, false);
            }
        }

        public void UpdateC1Entity()
        {
            try   
            {                  
                // Application.Run calls the workbook macro named UpdateC1Entity.
                ExcelApp.Run("UpdateC1Entity");
            }
            catch (Exception ex)
            {
                // A message is shown only when events are disabled; any other failure is swallowed
                // without logging.
                if(Functions.AreEventsEnabled() == false)
                {
                    ErrorMessage errorMessage = new ErrorMessage(string.Format("{0}{1}", ErrorMessages.MacrosDisabled, ErrorMessages.ContactSupport),"");
                    errorMessage.ShowDialog();
                }
            }
        }

        /// <summary>
        /// gets the last row of a given custom table
        /// </summary>
        /// <param name="SectionName"></param>
        /// <returns></returns>
        public int GetLastRowInSection(string SectionName)
        {
            Range sr = null;
            Range cells = null;
            try
            {
                // Maps a section description to its custom range and returns the row of that
                // range's first cell. Example: a range spanning B40:F40 gives 40. A description
                // matching no case leaves sr null, and the Cells access throws.
                switch (SectionName)
                {
                    case "Compilation and Review":
                        sr = WS.Range["rCustomCompilationAndReview"];
                        break;
                    case "Current Assets":
                        sr = WS.Range["rCustomCurrentAssets"];
                        break;
                    case "Non-Current Assets":
                        sr = WS.Range["rCustomNonCurrentAssets"];
                        break;
                    case "Current Liabilities":
                        sr = WS.Range["rCustomCurrentLiabilities"];
                        break;
                    case "Non-Current Liabilities":
                        sr = WS.Range["rCustomNonCurrentLiabilities"];
                        break;
                    case "Profit and Loss":
                        sr = WS.Range["rCustomProfitAndLoss"];
                        break;
                }
                cells = sr.Cells;

                return cells[1].Row;
            }
            finally
            {
                if (sr != null)
                {
                    Marshal.ReleaseComObject(sr);
                }
                if (cells != null)
                {
                    Marshal.ReleaseComObject(cells);
                }
            }
        }

        /// <summary>
        /// add and also format a workbench item
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="row"></param>
        /// <param name="Item"></param>
        public void AddAndFormatWorkBenchItem<T>(int row, T Item)
        {
            // The fixed column numbers put the delete link in B, the tab in C and the name in E.
            int DeleteCol = 2;
            int TabCol = 3;
            int NameCol = 5;

            Range DeleteCell = null;
            Range TabCell = null;
            Range NameCell = null;
            Range NameEndCell = null;
            Range numCell = null;
            Range oldRange = null;
            Range newRange = null;
            Range ListItem = null;
            Range ActiveCell = null;
            Hyperlinks XlHyperlinks = null;
            Hyperlink DeleteHyperlink = null;
            Hyperlink TabHyp = null;
            Hyperlink NameHyp = null;

            Range cells = null;

            try
            {
                cells = WS.Cells;

                DeleteCell = cells[row, DeleteCol];
                TabCell = cells[row, TabCol];
                NameCell = cells[row, NameCol];
                NameEndCell = NameCell.Offset[0, 4];
                numCell = NameEndCell.Offset[0, 1];
                oldRange = WS.Range[DeleteCell, NameCell];
                newRange = oldRange.Offset[1, 0];

                // Protection is lifted before any writes; Reprotect runs only on the success path.
                SheetProtect SP = new SheetProtect(this);
                SP.CheckProtection();



                XlHyperlinks = WS.Hyperlinks;
                // The delete hyperlink's display text "O" is the marker HandleHyperlinkClick
                // routes to HandleDeleteItem.
                DeleteHyperlink = XlHyperlinks.Add(DeleteCell, "", "#rc", "Delete item", "O");

                // The branch is chosen by the name of the type argument; a type other than the
                // three handled gets only the delete link.
                switch (typeof(T).Name)
                {
                    case nameof(Link):
                        var link = (Link)(object)Item;

                        // A link uses HYPERLINK formulas to an outside path and sets the number
                        // cell to 2.
                        TabCell.Formula = $"=HYPERLINK(\"{link.LinkPath}\",\"{link.LinkID}\")";
                        NameCell.Formula = $"=HYPERLINK(\"{link.LinkPath}\",\"{link.LinkName}\")";
                        numCell.Value2 = 2;

                        break;

                    case nameof(BlankWorksheet):
                        var blank = (BlankWorksheet)(object)Item;
                        // Worksheet items link to A1 of their own tab; the tab name is quoted so
                        // that names with spaces still resolve.
                        TabHyp = XlHyperlinks.Add(TabCell, "", $"'{ blank.TabName}'!A1", "", blank.TabName);
                        NameHyp = XlHyperlinks.Add(NameCell, "", $"'{ blank.TabName}'!A1", "", blank.WorkpaperTitle);
                        break;

                    case nameof(ImportedWorksheet):
                        var imported = (ImportedWorksheet)(object)Item;
                        TabHyp = XlHyperlinks.Add(TabCell, "", $"'{ imported.TabName }'!A1", "", imported.TabName);
                        NameHyp = XlHyperlinks.Add(NameCell, "", $"'{ imported.TabName }'!A1", "", imported.WorkpaperTitle);
                        break;
                }



                // Formats are copied from the row below onto the new row's B:E cells; the name
                // cells are then merged across E:I.
                newRange.Copy();
                oldRange.PasteSpecial(XlPasteType.xlPasteFormats);

                ListItem = WS.Range[NameCell, NameEndCell];
                ListItem.MergeCells = true;
                // Setting CutCopyMode to 0 ends copy mode after the paste.
                ExcelApp.CutCopyMode = 0;

                ActiveCell = cells[row, 1];

                // The sheet is activated before the cell is selected, because Excel cannot select
                // a range on an inactive sheet.
                WS.Select();
                ActiveCell.Select();

                // The sheet is protected again before the workbench refresh runs.
                SP.Reprotect();


                //refresh the client screen (only are screen)
                EWSBaseSheet wksht = new EWSBaseSheet(EnumSheetType.Workbench.ToString());
                // A fresh workbench wrapper passes the new tab cell to HandleSheetUpdate_Basic.
                wksht.HandleSheetUpdate_Basic(TabCell);
            }
            finally
            {
                // Each COM object taken above is released, whether or not an error occurred.
                if (DeleteCell != null)
                {
                    Marshal.ReleaseComObject(DeleteCell);
                }
                if (TabCell != null)
                {
                    Marshal.ReleaseComObject(TabCell);
                }
                if (NameCell != null)
                {
                    Marshal.ReleaseComObject(NameCell);
                }
                if (oldRange != null)
                {
                    Marshal.ReleaseComObject(oldRange);
                }
                if (newRange != null)
                {
                    Marshal.ReleaseComObject(newRange);
                }
                if (ListItem != null)
                {
                    Marshal.ReleaseComObject(ListItem);
                }
                if (ActiveCell != null)
                {
                    Marshal.ReleaseComObject(ActiveCell);
                }
                if (cells != null)
                {
                    Marshal.ReleaseComObject(cells);
                }
                if (TabHyp != null)
                {
                    Marshal.ReleaseComObject(TabHyp);
                }
                if (NameHyp != null)
                {
                    Marshal.ReleaseComObject(NameHyp);
                }
                if (DeleteHyperlink != null)
                {
                    Marshal.ReleaseComObject(DeleteHyperlink);
                }
                if (XlHyperlinks != null)
                {
                    Marshal.ReleaseComObject(XlHyperlinks);
                }

            }
        }

        // Handles when the user clicks the "delete item" button on an item
        private void HandleDeleteItem(Range range)
        {
            Range r_toDelete = null;
            Range rw_toDelete = null;

            try
            {
                SheetProtect SP = new SheetProtect(this);
                SP.CheckProtection();

                // The cell right of the delete marker holds the tab name or link id; ToString
                // needs it to be non-empty.
                r_toDelete = range.Offset[0, 1];
                rw_toDelete = r_toDelete.EntireRow;
                var TabName = r_toDelete.Value2.ToString();
                SheetData shtData = thisWorkbook.hiddenSheet.RetrieveSheetData(TabName);

                Functions.Events_ScreenUpdating(false);
                // Link records go to DeleteLink and all other types to DeleteCustomSheet; Cancel
                // leaves everything as it was.
                if (shtData.SheetType == EnumSheetType.Link.ToString())
                {
                    if (ConfirmDelete("link") == DialogResult.OK)
                    {
                        DeleteLink(TabName, rw_toDelete);
                    }
                }
                else
                {
                    if (ConfirmDelete("sheet") == DialogResult.OK)
                    {
                        DeleteCustomSheet(TabName, rw_toDelete, shtData);
                    }
                }

                // Runs whether or not the user confirmed.
                SP.Reprotect();
            }
            finally
            {
                // Screen updating is restored and the ranges are released even if a delete throws.
                Functions.Events_ScreenUpdating(true);

                if (r_toDelete != null)
                {
                    Marshal.ReleaseComObject(r_toDelete);
                }
                if (rw_toDelete != null)
                {
                    Marshal.ReleaseComObject(rw_toDelete);
                }
            }
        }

        /// <summary>
        /// deletes a link from sheet and from backend configurations
        /// </summary>
        /// <param name="linkID"></param>
        /// <param name="rwToDelete"></param>
        public void DeleteLink(string linkID, Range rwToDelete)
        {
            try
            {
                // Steps run in order: the B1 row, then the hidden-sheet record, then the workbench
                // row; a failure partway leaves the earlier steps done.
                thisWorkbook.b1Sheet.DeleteCustomRow(linkID);
                thisWorkbook.hiddenSheet.DeleteSheetRow(linkID);
                rwToDelete.Delete();
            }
            catch (Exception ex)
            {
                ErrorMessage errorMessage = new ErrorMessage("An error has occurred while trying to delete a link. " + ErrorMessages.ContactSupport, ex.Message);
                errorMessage.ShowDialog();

                new ErrorLog(ex, false);
            }
        }

        /// <summary>
        /// deletes a custom sheet entry, also will delete the reference if sheet is of type 'Supporting Doc'
        /// </summary>
        /// <param name="tabName"></param>
        /// <param name="rwToDelete"></param>
        public void DeleteCustomSheet(string tabName, Range rwToDelete, SheetData sheetData)
        {
            try
            {
                // The sheet itself goes first, then the B1 row, the supporting docs row for type
                // "Z", the hidden record and finally the workbench row; an exception stops the
                // remaining steps.
                thisWorkbook.DeleteSheet(tabName);
                thisWorkbook.b1Sheet.DeleteCustomRow(tabName);

                if (sheetData.SheetType == "Z")
                {
                    SupportingDocsSheet suppSheet = new SupportingDocsSheet("Supporting Docs");
                    suppSheet.DeleteCustomRow(tabName);
                }

                thisWorkbook.hiddenSheet.DeleteSheetRow(tabName);
                rwToDelete.Delete();
            }
            catch (Exception ex)
            {
                ErrorMessage errorMessage = new ErrorMessage("An error has occurred while trying to delete a custom sheet. " + ErrorMessages.ContactSupport, ex.Message);
                errorMessage.ShowDialog();

                new ErrorLog(ex, false);
            }
        }

        /// <summary>
        /// shows a confirm box about deleting a link
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public DialogResult ConfirmDelete(string type)
        {
            // Example: "link" gives "Permanently delete this link?"; the result is OK or Cancel.
            return MessageBox.Show(string.Format("Permanently delete this {0}?", type), "", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
        }


        /// <summary>
        /// given a bool, will lock or unlock the hidden, locked cells for preparer and reviewer
        /// </summary>
        /// <param name="doLock"></param>
        public void LockPreparerReviewerFields(bool doLock)
        {
            Range reviewRow = null;
            Range reviewCell = null;
            Range prepRow = null;
            Range prepCell = null;
            try
            {
                reviewRow = WS.Range[EnumRangeName.rWBReviewed.ToString()];
                // MergeArea widens each named cell to its whole merged block, so the lock applies
                // to every cell of that block.
                reviewCell = reviewRow.MergeArea;

                prepRow = WS.Range[EnumRangeName.rWBPrepared.ToString()];
                prepCell = prepRow.MergeArea;

                SheetProtect SP = new SheetProtect(this);
                SP.CheckProtection();

                // Locked only takes effect while the sheet is protected, which is why Reprotect
                // follows.
                reviewCell.Locked = doLock;
                prepCell.Locked = doLock;

                SP.Reprotect();
            }
            finally
            {
                if (reviewRow != null)
                {
                    Marshal.ReleaseComObject(reviewRow);
                }
                if (reviewCell != null)
                {
                    Marshal.ReleaseComObject(reviewCell);
                }
                if (prepRow != null)
                {
                    Marshal.ReleaseComObject(prepRow);
                }
                if (prepCell != null)
                {
                    Marshal.ReleaseComObject(prepCell);
                }
            }
        }


    }
}
