/*
 * Keeps a worksheet's owner and property sections sized to an owner-count cell and linked to the
 * owner list. Sheet activation and count edits both run with screen updating off, and the finally
 * blocks turn it back on even when a step throws. A count change resizes the owner list, the owner
 * block, the property template and each numbered property block by copying or deleting rows, then
 * reapplies row visibility and rewrites the owner formulas. Numbered ranges such as rLR_Property1
 * and rLR_NewOwner1 are found by counting up from 1 until a number has no range, and AddProperty
 * creates the next pair.
 */
using System;
using System.Runtime.InteropServices;
using Excel = Microsoft.Office.Interop.Excel;

namespace LorraRex
{
    public class LandRichEntitiesSheet : EWSBaseSheet
    {
        public LandRichEntitiesSheet(Excel.Worksheet pWS) : base(pWS)
        {
        }
        public LandRichEntitiesSheet(string SheetName) : base(SheetName)
        {
        }
        public void HandleSheetActivate()
        {
            base.HandleSheetActivate();
            try
            {
                Functions.Events_ScreenUpdating(false);
                // Template rows are hidden after the calc-type pass, so showing a section cannot
                // leave them visible.
                ShowRowsForCalcType();
                HideAllTemplateRows();
            }
            finally
            {
                Functions.Events_ScreenUpdating(true);
            }
        }
        public void ShowRowsForCalcType()
        {
            // A value other than "Portfolio" or "By property" hides neither section.
            var calcType = GetRangeValue("rLR_CalcType");
            // Portfolio must be hidden if we are doing By property calcs
            HideShowRows("rLR_Portfolio", (calcType == "By property"), false);
            // By property must be hidden if we are doing Portfolio calcs
            HideShowRows("rLR_ByProperty", (calcType == "Portfolio"), false);
        }
        public void HideAllTemplateRows()
        {
            HideShowRows("rOwnerListEnd", true, false);
            HideShowRows("rLR_OwnerEnd", true, false);
            HideShowRows("rLR_Property", true, false);
            int pcnt = 1;
            // The walk stops at the first missing number, so rows named after a gap stay as they
            // are.
            while (CheckIfRangeExists($"rLR_NewOwner{pcnt}")) 
            {
                HideShowRows($"rLR_NewOwner{pcnt}", true, false);
                pcnt++;
            }
        }
        public void HandleSheetUpdate(Excel.Range range)
        {
            try
            {
                base.HandleSheetUpdate(range);
                // Only edits that touch the owner-count cell trigger the resize.
                if (CheckIntercept("rOwnerCount", range))
                {
                    double ownerCount = Functions.CellValueToInt(GetRangeValue("rOwnerCount"));
                    Functions.Events_ScreenUpdating(false);
                    var sp = new SheetProtect(this);
                    sp.CheckProtection();

                    UpdateOwnerCount(ownerCount);

                    sp.Reprotect();
                }
            }
            finally
            {
                Functions.Events_ScreenUpdating(true);
            }
        }
        public void UpdateOwnerCount(double newCount)
        {
            // A count of zero or less leaves every section unchanged.
            if (newCount > 0)
            {
                UpdateOwnerCount_Section(newCount, "rLR_OwnerList", "rOwnerListEnd");
                UpdateOwnerCount_Section(newCount, "rLR_Owner", "rLR_OwnerEnd");
                // The template block is resized too, so blocks copied later by AddProperty start
                // with the current owner count.
                UpdateOwnerCount_Section(newCount, "rLR_Property", "rLR_NewOwner");
                int pcnt = 1;
                while (CheckIfRangeExists($"rLR_Property{pcnt}"))
                {
                    UpdateOwnerCount_Section(newCount, $"rLR_Property{pcnt}", $"rLR_NewOwner{pcnt}");
                    pcnt += 1;
                }
                ShowRowsForCalcType();
                InsertFormulasForOwners();
                HideAllTemplateRows();
            }
        }
        public void UpdateOwnerCount_Section(double newCount, string sectionRgName, string sectionLastRowRgName)
        {
            // Two rows of each section are not owner rows: a 7-row section holds 5 owners, and a
            // new count of 8 inserts 3 copies of the end row.
            double secionRowCount = GetRowCountForRange(sectionRgName) - 2;
            if (newCount > secionRowCount) // CopyAndInsert
            {
                for (double r = secionRowCount; r < newCount; r++)
                {
                    CopyAndInsertRow(sectionLastRowRgName);
                }
            }
            else // Delete rows
            {
                // Deletion starts at the row just above the end row and works upward; going from 5
                // owners to 3 deletes that row and then the one above it.
                double rowNumber_SectionLastRow = GetRowNumberForRange(sectionLastRowRgName) - 1;
                for (double r = secionRowCount; r > newCount; r--)
                {
                    DeleteRow(rowNumber_SectionLastRow);
                    rowNumber_SectionLastRow -= 1;
                }
            }
        }
        public void AddProperty(double calcColumn, int propertyNo)
        {
            Excel.Range cell = null;
            Excel.Range rowsToProcess = null;
            Excel.Range propertyRange = null;
            Excel.Range propertyRows = null;
            Excel.Range newOwnerRow = null;

            try
            {
                var sp = new SheetProtect(this);
                sp.CheckProtection();

                // Set calc column
                SetRangeValue(calcColumn, "rLR_Calc_Column", 0, 0);

                // Add a new owner group at the end of the template
                CopyAndInsertRow("rLR_Property");

                // Name the first row of a new 'rLR_Property' range
                propertyRange = WS.Range["rLR_Property"];
                // Offsetting the template up by its own row count selects a block of the same
                // height directly above it, e.g. a 6-row template at rows 40 to 45 gives rows 34
                // to 39.
                propertyRows = propertyRange.Rows;
                cell = propertyRange.Offset[-propertyRows.Count];
                AddNamedRange(cell, $"rLR_Property{propertyNo}");

                // Name New owner<n> range
                newOwnerRow = propertyRange.Offset[-1];
                // The row just above the template is the last row of the new block, and it is
                // named as that property's new-owner row.
                rowsToProcess = newOwnerRow.Resize[1];
                AddNamedRange(rowsToProcess, $"rLR_NewOwner{propertyNo}");

                // Insert formulas for new row
                InsertFormulasForOwners();

                sp.Reprotect();

            }
            finally
            {
                // Each release is null-checked because an early failure leaves the later ranges
                // unassigned.
                if (cell != null) Marshal.ReleaseComObject(cell);
                if (rowsToProcess != null) Marshal.ReleaseComObject(rowsToProcess);
                if (propertyRange != null) Marshal.ReleaseComObject(propertyRange);
                if (propertyRows != null) Marshal.ReleaseComObject(propertyRows);
                if (newOwnerRow != null) Marshal.ReleaseComObject(newOwnerRow);
            }
        }
        public void InsertFormulasForOwners()
        {
            // The row count minus 1 makes the loop below run once per owner, e.g. 5 times for a
            // 7-row owner block.
            var lastOwnerRow = GetRowCountForRange("rLR_Owner") - 1;
            var firstOwnerRow = GetFirstRowInRange("rLR_Owner") + 1;

            // Prop N for Owners
            var propNo = 1;
            while (CheckIfRangeExists($"rLR_Property{propNo}"))
            {
                var propertyRowCount = GetRowCountForRange($"rLR_Property{propNo}");
                var firstPropertyRow = GetFirstRowInRange($"rLR_Property{propNo}") + 1;
                var propertyRow = firstOwnerRow;
                for (int row = 2; row <= lastOwnerRow; row++)
                {
                    // Columns 2 and 3 of each property row point at columns B and C of the
                    // matching owner row, e.g. owners starting at row 11 give =B11, =B12 and so
                    // on.
                    SetRangeFormula_R1C1(string.Format("=B{0}", propertyRow), firstPropertyRow, 2);
                    SetRangeFormula_R1C1(string.Format("=C{0}", propertyRow), firstPropertyRow, 3);
                    propertyRow++;
                    firstPropertyRow++;
                }
                propNo++;
            }
        }
    }
}
