/*
 * Places horizontal page breaks on a worksheet so pages start at section headers. Row heights are
 * summed down the ID column, and when the sum passes the page budget, the code steps back to the
 * nearest non-empty ID cell and breaks there. Each COM Range is released after use, with leftovers
 * released in finally.
 */
using System;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;

namespace LorraRex
{
    public class PageBreakSetter
    {
        public  Worksheet WS { get; set; }
        /// <summary>
        /// One-based column whose non-empty cells mark section headers; row 1 of it also holds the
        /// zoom/height settings.
        /// </summary>
        public int IDCol { get; set; }

        public PageBreakSetter(Worksheet ws, int sectionIDCol = 1)
        {
            WS = ws;
            IDCol = sectionIDCol;
        }

        public void SetPageBreaks()
        {
            Microsoft.Office.Interop.Excel.Range usedSectionIDCell = null;
            Microsoft.Office.Interop.Excel.HPageBreaks pageBreaks = null;
            Microsoft.Office.Interop.Excel.Range endSectionCell = null;
            Microsoft.Office.Interop.Excel.Range lastIDCell = null;
            Microsoft.Office.Interop.Excel.Range cells = null;

            try
            {
                cells = WS.Cells;
                // Clears existing breaks so repeated runs do not stack breaks.
                WS.ResetAllPageBreaks();

                double rowHeightSum = 0;
                int currRow = 1;
                usedSectionIDCell = cells[currRow, IDCol];
                // Expected format is zoom/height, e.g. "75/900" gives zoom 75 and a page budget of
                // 900 points; an empty or slash-less cell falls back to 80/940.
                string zoomSplit = usedSectionIDCell.Value2 == null ? "80/940" : usedSectionIDCell.Value2.ToString();
                if (zoomSplit.IndexOf("/") == -1) zoomSplit = "80/940"; //default if not found
                var zoomValues = zoomSplit.Split('/').ToList();
                // Non-numeric parts make Parse throw into the catch below.
                double zoomAmt = double.Parse(zoomValues[0]);
                double noRowsPerPage = double.Parse(zoomValues[1]);

                WS.PageSetup.Zoom = zoomAmt;

                //Loop until get to the last row and set page breaks every percentage of the height of the page
                lastIDCell = cells[1048576, IDCol];
                // Starting from row 1048576, the last worksheet row, End(xlUp) finds the last
                // non-empty cell in the ID column, which bounds the walk.
                endSectionCell = lastIDCell.End[Microsoft.Office.Interop.Excel.XlDirection.xlUp];
                var sectionEndRow = endSectionCell.Row;
                for (currRow = 2; currRow <= sectionEndRow; currRow++)
                {
                    // The held cell is for row currRow - 1, so the sum covers the rows above
                    // currRow since the last break.
                    rowHeightSum += usedSectionIDCell.RowHeight;
                    if (usedSectionIDCell != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(usedSectionIDCell);

                    if (rowHeightSum > noRowsPerPage)
                    {

                        #region See if previous row is a section header and set page break to this row
                        double tmpRowHeightSum = 0;
                        // Walks upward from the row that overflowed until a non-empty ID cell is
                        // found; if that walk alone exceeds the page budget, the method returns,
                        // keeping breaks already added.
                        for (int tmpRow = currRow; tmpRow >= 0; tmpRow--)
                        {
                            currRow--;
                            usedSectionIDCell = cells[currRow, IDCol];
                            tmpRowHeightSum += usedSectionIDCell.RowHeight;
                            if (tmpRowHeightSum > noRowsPerPage)
                            {
                                return;//something went amiss and got stuck in a loop and went to the end of the sheet - cancel setting pagebreaks
                            }
                            string sectionName = usedSectionIDCell.Value2 == null ? "" : usedSectionIDCell.Value2.ToString();
                            if (usedSectionIDCell != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(usedSectionIDCell);

                            if (sectionName != "") break;
                        }
                        #endregion

                        if (rowHeightSum > 0)
                        {
                            //at this stage current row is just before a section title - set pagebreak here
                            currRow++;
                            usedSectionIDCell = cells[currRow, IDCol];
                            pageBreaks = WS.HPageBreaks;
                            pageBreaks.Add(usedSectionIDCell);
                            rowHeightSum = 0; //reset row height sum

                            if (usedSectionIDCell != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(usedSectionIDCell);    //clean up COM object
                        }
                    }
                    // Re-fetches the cell for the current row so the next iteration adds its
                    // height.
                    usedSectionIDCell = cells[currRow, IDCol];
                }
            }
            catch (Exception ex)
            {
                // Errors are shown to the user with full details rather than rethrown.
                ErrorMessage frmErr = new ErrorMessage("An error has occurred whilst trying to set the page breaks for this sheet. " + ErrorMessages.ContactSupport, 
                                                                                        ex.ToString());
                frmErr.ShowDialog();
            }
            finally
            {
                //clean up in the finally block
                if (usedSectionIDCell != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(usedSectionIDCell);
                if (pageBreaks != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(pageBreaks);
                if (endSectionCell != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(endSectionCell);
                if (lastIDCell != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(lastIDCell);
                if (cells != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(cells);
            }
        }


    }
}
