/*
 * Lets a hyperlink click on a header cell sort the sheet's table: the cell text chooses the key
 * range, and sorting runs between a protection check and a reprotect so the sheet ends protected
 * whether or not the sort succeeds.
 */
using System;
using System.Xml.Xsl;
using System.Xml.XPath;
using Excel = Microsoft.Office.Interop.Excel;
using System.Windows.Forms;


namespace LorraRex
{
    public class B2Sheet : EWSBaseSheet
    {

        //======================================
        // constructor declarations
        //======================================
        public B2Sheet(Excel.Worksheet pWS) : base(pWS) { }

        public B2Sheet(string SheetName) : base(SheetName) { }


        //======================================
        // client event handlers
        //======================================

        public void HandleHyperlinkClick(Excel.Range range)
        {
            base.HandleHyperlinkClick(range);

            Excel.Range cells = null;
            Excel.Range cell = null;

            try
            {
                cells = range.Cells;
                cell = cells[1, 1];

                string cellVal = cell.Value2.ToString();

                // Only these two header labels trigger a sort; any other text leaves the table
                // unchanged. For example, clicking "Date" sorts rTable by DateCol.
                if (cellVal == "Sheet")
                    this.SortSheet("sheetCol");
                else if (cellVal == "Date")
                    this.SortSheet("DateCol");
            }
            finally
            {
                if (cell != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(cell);
                if (cells != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(cells);
            }
        }

        public void SortSheet(string rgName)
        {
            SheetProtect sh = new SheetProtect(this);

            try
            {
                string key = rgName;
                string table = "rTable";

                sh.CheckProtection();
                this.SortTable(table, key);
            }  
            catch (Exception e)
            {
                // Sort errors are shown to the user and logged here rather than rethrown to the
                // hyperlink handler.
                var box_error = new ErrorMessage("An error has occurred while trying to sort this sheet. " + ErrorMessages.ContactSupport, e.ToString());
                box_error.ShowDialog();
                ErrorLog err = new ErrorLog(e);
            }
            finally
            {
                // Reprotect sits in finally so protection is restored after both a successful and
                // a failed sort.
                sh.Reprotect();
            }
        }
    }
}
