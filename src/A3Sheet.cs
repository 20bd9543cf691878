/*
 * Turns hyperlink clicks on a worksheet into actions, chosen by the text of the clicked cell.
 * "Create email" gathers the open queries and puts them in an Outlook draft. "Sheet" and "Date"
 * sort the sheet's table. CreateEmail relies on GetQueries, which pairs each comment in the
 * CommentCol range with the cell on the same row of the StatusCol column. It skips rows marked
 * "Resolved". Excel Range objects taken along the way are released with Marshal.ReleaseComObject
 * once they have been used.
 */
using LorraRex;
using Microsoft.Office.Interop.Excel;
using System;
using System.Diagnostics;
using System.Linq;
using Microsoft.Office.Interop.Outlook;
using System.Runtime.InteropServices;
using System.Reflection;
using Exception = System.Exception;


namespace LorraRex
{
    public class A3Sheet : EWSBaseSheet
    {
        public A3Sheet(Worksheet pWS) : base(pWS, false) { }

        public A3Sheet(String SheetName) : base(SheetName) { }

        /// <summary>
        /// The base handler runs first, and the link text then picks the local action. Text that
        /// matches no case does nothing here.
        /// </summary>
        public void HandleHyperlinkClick(Range range)
        {

            base.HandleHyperlinkClick(range);

            Range cells = null;
            Range cell = null;
            try
            {
                cells = range.Cells;
                cell = cells[1, 1];

                // Only the top-left cell of the clicked range is read, so for a multi-cell range
                // its text alone decides the action.
                switch (cell.Value2.ToString())
                {
                    case "Create email":
                        this.CreateEmail();
                        break;
                    case "Sheet":
                        this.SortSheet("sheetCol");
                        break;
                    case "Date":
                        this.SortSheet("DateCol");
                        break;
                    default:
                        break;
                }
            }
            finally
            {
                if (cell != null)
                {
                    Marshal.ReleaseComObject(cell);
                }
                if (cells != null)
                {
                    Marshal.ReleaseComObject(cells);
                }
            }
        }
        public void CreateEmail()
        {

            // This starts empty so the catch block still has a string to show if GetQueries throws
            // before returning.
            String nString = "";
            // Query builder
            try
            {
                nString = this.GetQueries();
                _MailItem mailitem = (_MailItem)this.GetApplicationObject().CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olMailItem);
                EWSBaseSheet hidden = new EWSBaseSheet("Hidden");
                String sFirmName = hidden.GetRangeValue("FirmName");
                mailitem.Subject = String.Format("{0} - client queries", sFirmName);
                // The body opens a font tag, and the query list follows it. Each query already
                // begins with its own line break.
                mailitem.HTMLBody = "<FONT face=\"Calibri\" size=\"2\">";
                mailitem.HTMLBody += nString;
                mailitem.Display(true);

            }
            catch (Exception ex)
            {
                // The error dialog shows the collected queries with "<br/>" turned into CRLF, so
                // the user can paste them by hand.
                ErrorMessage errormessage = new ErrorMessage(String.Format("MELRILIX Workpapers is unable to access the Outlook application on this computer.  This could be due to different user access levels between the Outlook and MELRILIX workpaper applications.  \r\n \r\n As a workaround, copy the following queries into a new email:  \r\n {0}", nString.Replace("<br/>", "\r\n")), ex.Message);
                errormessage.ShowDialog();
                new ErrorLog(ex, false);

            }

        }

        Microsoft.Office.Interop.Outlook.Application GetApplicationObject()
        {
            Microsoft.Office.Interop.Outlook.Application application = null;
            // If an OUTLOOK process is already running, the code attaches to it through
            // GetActiveObject. Otherwise it starts a new instance and logs on to MAPI with empty
            // profile and password arguments.
            int count = Process.GetProcessesByName("OUTLOOK").Count();
            if (count > 0)
            {

                application = Marshal.GetActiveObject("Outlook.Application") as Microsoft.Office.Interop.Outlook.Application;
            }
            else
            {
                application = new Microsoft.Office.Interop.Outlook.Application();
                application.GetNamespace("MAPI").Logon("", "", Missing.Value, Missing.Value);
            }
            return application;
        }

        public String GetQueries()
        {
            String querystring = "";
            Range commentCol = null;
            Range statusCol = null;
            Range statusCell = null;
            Range commentCell = null;

            try
            {
                int counter = 1;

                // CommentCol and StatusCol are named ranges on this sheet. Only the column index
                // of StatusCol is used afterwards.
                commentCol = this.WS["CommentCol",Type.Missing]; 
                statusCol = this.WS["StatusCol", Type.Missing];
                int iStatusCol = statusCol.Column;

                // The loop visits every cell of the comment range in order. Count is the number of
                // cells.
                for (int i = 1; i <= commentCol.Count; i++)
                {
                    commentCell = commentCol[i, Type.Missing];

                    if (commentCell.Value2!= null)
                    {
                        // The status is read from the same row as the comment, in the status
                        // column.
                        statusCell = this.WS.Cells[commentCell.Row, iStatusCol];

                        String status = statusCell.Value2 == null ? "" : statusCell.Value2.ToString();
                        if (status != "Resolved")
                        {
                            String query = commentCell.Value2.ToString();
                            // Comments of a single character are skipped. The counter advances
                            // only when a query is added, so numbering has no gaps. For example,
                            // "Need invoice" (Open), "x", "Check VAT" (Resolved) and "Confirm
                            // bank" (blank) give "<br/>1. Need invoice<br/>2. Confirm bank".
                            if (query.Length > 1)
                            {
                                querystring += String.Format("<br/>{0} {1}", counter.ToString() + ".", query);
                                counter++;
                            }
                        }
                    }

                    // Each cell is released inside the loop, so references across a long range are
                    // not held until the end.
                    if (commentCell != null)
                    {
                        Marshal.ReleaseComObject(commentCell);
                    }

                    if (statusCell != null)
                    {
                        Marshal.ReleaseComObject(statusCell);
                    }
                }

                return querystring;
            }
            finally
            {
                if (commentCol != null)
                {
                    Marshal.ReleaseComObject(commentCol);
                }
                if (statusCell != null)
                {
                    Marshal.ReleaseComObject(statusCell);
                }
                if (commentCell != null)
                {
                    Marshal.ReleaseComObject(commentCell);
                }
                if (statusCol != null)
                {
                    Marshal.ReleaseComObject(statusCol);
                }
            }


        }


        public void SortSheet(String rgName)
        {

            // The helper wraps this sheet so protection can be checked before the sort and
            // restored afterwards.
            SheetProtect sheetProtect = new SheetProtect(this);
            try
            {
                string key = rgName;
                string table = "rTable";

                // Check protection. 
                sheetProtect.CheckProtection();
                // This sorts the "rTable" range by the named key column, either "sheetCol" or
                // "DateCol".
                SortTable(table, key, true, false);

            }
            catch (Exception ex)
            {
                ErrorMessage errormessage = new ErrorMessage("An error has occurred while trying to sort this sheet. " + ErrorMessages.ContactSupport, ex.ToString());
                errormessage.ShowDialog();
                new ErrorLog(ex, false);
            }
            finally
            {
                // Reprotect runs in finally, so the sheet is reprotected even when the sort fails.
                sheetProtect.Reprotect(false);
            }
        }


    }

}
