/*
 * Extends the base sheet's hyperlink handling: after the base handler runs, the clicked range's
 * top-left cell text is compared with a fixed label, and a match reveals the IR6B sheet when the
 * workbook has one.
 */
using System;
using System.Xml.Xsl;
using System.Xml.XPath;
using Excel = Microsoft.Office.Interop.Excel;
using System.Windows.Forms;


namespace LorraRex
{
    public class A2tSheet : EWSBaseSheet
    {

        //======================================
        // constructor declarations
        //======================================
        public A2tSheet(Excel.Worksheet pWS) : base(pWS) { }

        public A2tSheet(string SheetName) : base(SheetName) { }


        //======================================
        // client event handlers
        //======================================

        public void HandleHyperlinkClick(Excel.Range range)
        {
            base.HandleHyperlinkClick(range);

            // Both COM references start as null so the finally block releases only the ones
            // actually obtained, even if reading the cell throws.
            Excel.Range cells = null;
            Excel.Range cell = null;

            try
            {
                cells = range.Cells;
                cell = cells[1, 1];

                if (cell.Value2.ToString() == "View IR6B Information")
                    this.ShowIR6BSheet();
            }
            finally
            {
                if (cell != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(cell);
                if (cells != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(cells);
            }
        }


        //======================================
        // Client supplied methods
        //======================================

        public void ShowIR6BSheet()
        {
            // The existence check keeps HideShowSheet from being called for a workbook that has no
            // IR6B sheet.
            if (this.thisWorkbook.CheckIfSheetExists("IR6B"))
                this.thisWorkbook.HideShowSheet("IR6B", true, true);
        }
    }
}
