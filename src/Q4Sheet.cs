using Microsoft.Office.Interop.Excel;
using System;
using System.Windows;

namespace LorraRex
{
    /// <summary>
    /// This class represents the sheet that holds the data for the queries Q
    /// </summary>
    public class Q4Sheet : EWSBaseSheet
    {
        public Q4Sheet(Worksheet pWS) : base(pWS, false)
        {
        }

        public Q4Sheet(string SheetName) : base(SheetName)
        {
        }


        #region Sheet prep

        /// <summary>
        /// This populates or updates a single sheet in a plugin to ensure all workpapers work properly
        /// </summary>
        public override void PrepareWorksheet_Single(SheetData sheetData)
        {
            //Update General tabs
            PrepareWorksheet_General();
            //Update the b1
            thisWorkbook.b1Sheet.UpdateB1Single(WS.Name);

            //Ensure everything is visible on the show/hide for this sheet
            thisWorkbook.hiddenSheet.UpdateHiddenOnOff(WS.Name, true, false);

            //Update sheet protection
            PrepareSheetStatus();
        }

        #endregion

        #region Events
        /// <summary>
        /// Handles a user clicking a cell on a sheet
        /// </summary>
        /// <param name="range"></param>
        public void HandleHyperlinkClick(Range range)
        {
            base.HandleHyperlinkClick(range);

            Range cells = null;
            Range cellClicked = null;
            try
            {
                cells = range.Cells;
                cellClicked = cells[1, 1];

                if (cellClicked.Value2.ToString() == "+ change")
                {
                    CopyChangeColumn();
                }
            }
            finally
            {
                Functions.ReleaseCOMObject(cellClicked);
                Functions.ReleaseCOMObject(cells);
            }
        }
        #endregion

        #region + change event

        /// <summary>
        /// Copies and inserts a column automatically next to the named range "colShareChanges"
        /// If there isn't a named range, the column is just copied without any named ranges
        /// </summary>
        public void CopyChangeColumn()
        {
            Range currentDataRange = null;
            try
            {
                Functions.Events_ScreenUpdating(false);
                SheetProtect sheetProt = new SheetProtect(this);
                sheetProt.CheckProtection();

                CopyAndInsertColumn_NamedRange("colShareChanges", "colsToInsertBefore");

                sheetProt.Reprotect(false);


                //Copy and insert another column on Q4b for the same client
                //Work out where to insert the column
                double changeColCount = GetColumnCountForRange("colShareChanges") ;
                double insertionRefCol = GetColumnOfRange("colsToInsertBefore") - changeColCount;

                double changeDateRow = GetRowNumberForRange("change_date");

                //Now open Q4b and set up that sheet
                EWSBaseSheet wsQ4b = new EWSBaseSheet("Q4b");
                sheetProt = new SheetProtect(wsQ4b);
                sheetProt.CheckProtection();

                string insertionSheetAddress = wsQ4b.GetRangeOffsetAddress("start_ty_changes", 0, 1);  //Offset the new column to the right of Q1.2/4's change column
                currentDataRange = wsQ4b.WS.Range[insertionSheetAddress];

                wsQ4b.CopyAndInsertColumn_NamedRange("change_cols", insertionSheetAddress);


                double changeColRef = wsQ4b.GetColumnOfRange(currentDataRange.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1]) - 2;

                double changeDateRowQ4b = wsQ4b.GetRowNumberForRange("change_date");

                string tyChangeRangeFormula = this.GetAddressOfRange_R1C1_Single(changeDateRow, insertionRefCol);   //We need to find the range so we can set the formula

                wsQ4b.SetRangeFormula_R1C1("=Q4!" + tyChangeRangeFormula, changeDateRowQ4b, changeColRef);


                sheetProt.Reprotect(false);
            }
            catch (Exception ex)
            {
                ErrorMessage message = new ErrorMessage("An error has occurred while trying to add a change column. " + ErrorMessages.ContactSupport, ex.ToString());
                message.ShowDialog();
            }
            finally
            {
                Functions.Events_ScreenUpdating(true);
                Functions.ReleaseCOMObject(currentDataRange);
            }
        }

        public override void CheckForExpandableRange_AddRow(Range range)
        {
            base.CheckForExpandableRange_AddRow(range);
            Range cell = null;
            Range firstCellOfRange = null;
            try
            {
                //Before 2025, expandable ranges were placed on the Q4 tab
                decimal version = Functions.CellValueToDecimal(this.GetRangeValue("version"));
                if (version > 2025)
                {
                    string rangeName = this.GetSelectedExpandableRangeName(range);
                    
                    if (rangeName != "")
                    {
                        EWSBaseSheet wsQ4b = new EWSBaseSheet("Q4b");
                        SheetProtect sheetProt = new SheetProtect(wsQ4b);
                        sheetProt.CheckProtection();

                        //Link ranges are easier to find
                        cell = wsQ4b.WS.Range[rangeName + "Link"];

                        wsQ4b.CopyAndInsertRow(cell.Row);

                        sheetProt.Reprotect(false);
                    }
                }
            }
            finally
            {
                Functions.ReleaseCOMObject(cell);
                Functions.ReleaseCOMObject(firstCellOfRange);
            }
        }

        #endregion + change event
    }
}
