/*
 * Handles clicks and edits on the IR6B sheet, adding to the base behaviour a show / hide toggle
 * for up to ten numbered row groups.
 */
using System;
using Excel = Microsoft.Office.Interop.Excel;

namespace LorraRex {
    public class IR6BSheet : EWSBaseSheet
    {
        public IR6BSheet(Excel.Worksheet pWS) : base(pWS, false)
        {
        }
        public IR6BSheet(string SheetName) : base(SheetName)
        {
        }

        /// <summary>
        /// The base handling runs first. Rows are toggled only when the top-left clicked cell reads
        /// exactly show / hide. Because this is declared without override, it runs only through an
        /// IR6BSheet reference.
        /// </summary>
        public void HandleHyperlinkClick(Excel.Range range)
        {
            base.HandleHyperlinkClick(range);

            Excel.Range cellRange = null;
            Excel.Range cCell = null;

            try
            {
                cellRange = range.Cells;
                cCell = cellRange[1, 1];

                if (cCell.Value2.ToString() == "show / hide")
                {
                    HandleShowHide(cCell);
                }
            }
            finally
            {
                if (cCell != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cCell);

                if (cellRange != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cellRange);
            }

        }
        public void HandleShowHide(Excel.Range rg)
        {
            // The first of qIR6B_b1 to qIR6B_b10 that CheckIntercept matches picks the group, so a
            // hit on qIR6B_b3 toggles IR6B_b3. The break stops any later group from being toggled
            // as well.
            for (int i = 1; i <= 10; i++)
            {
                if (CheckIntercept("qIR6B_b" + i.ToString(), rg))
                {
                    HideShowRows("IR6B_b" + i.ToString(), false, true);
                    break;
                }
            }
        }
        public void HandleSheetUpdate(Excel.Range range)
        {
            base.HandleSheetUpdate(range);
        }
    }
}
