/*
 * Wraps a worksheet's Columns range so callers can copy, insert, delete and format whole columns
 * through Excel interop. Each method takes the column Range it needs, acts on it, and releases
 * that Range in a finally block, so the COM reference is freed even when Excel throws. The shared
 * Cols range is released only by the finalizer, so when that happens depends on garbage
 * collection. Only SetColumnFormat catches errors; the other methods let exceptions reach the
 * caller.
 */
using System;

namespace LorraRex
{
    public class CSVColumns
    {
        public CSVColumns(Microsoft.Office.Interop.Excel.Worksheet ws)
        {
            Cols = ws.Columns;
        }

        ~CSVColumns()
        {
            if (Cols != null)
                System.Runtime.InteropServices.Marshal.ReleaseComObject(Cols);
        }

        private Microsoft.Office.Interop.Excel.Range Cols { get; set; }

        public void CopyColumns(int fromCol, int toCol)
        {
            Microsoft.Office.Interop.Excel.Range fromColumn = null;
            Microsoft.Office.Interop.Excel.Range toColumn = null;

            try
            {
                // Column indexes are 1-based, so Cols[3] is column C.
                fromColumn = Cols[fromCol];
                toColumn = Cols[toCol];
                // Copy with a destination overwrites the target column's contents and formats with
                // the source column's.
                fromColumn.Copy(toColumn);
            }
            finally
            {
                if (fromColumn != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(fromColumn);
                if (toColumn != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(toColumn);
            }
        }

        public void InsertColumns(int ColBefore, int NoOfCols)
        {
            Microsoft.Office.Interop.Excel.Range Column = null;

            try
            {
                Column = Cols[ColBefore];
                // Each pass inserts one blank column at the referenced column and shifts cells to
                // the right, so NoOfCols of 2 adds two columns; zero or a negative count inserts
                // nothing.
                for (int i = 1; i <= NoOfCols; i++)
                {
                    Column.Insert(Microsoft.Office.Interop.Excel.XlInsertShiftDirection.xlShiftToRight);
                }
            }
            finally
            {
                if (!(Column == null))
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(Column);
            }
        }

        /// <summary>
        /// The generic parameter lets callers pass a column number or a column letter such as "C"
        /// to the Columns indexer.
        /// </summary>
        public void DeleteColumns<T>(T ColRef)
        {
            Microsoft.Office.Interop.Excel.Range Column = null;

            try
            {
                Column = Cols[ColRef];
                Column.Delete();
            }
            finally
            {
                if (!(Column == null))
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(Column);
            }
        }

        public void SetColumnFormat(int colRef, string format)
        {
            Microsoft.Office.Interop.Excel.Range Column = null;

            try
            {
                Column = Cols[colRef];
                Column.NumberFormat = format;
            }
            catch (Exception e)
            {
                // The error is logged and swallowed, so the column keeps its previous number
                // format and the caller is not told.
                ErrorLog elog = new ErrorLog(e);
            }
            finally
            {
                if (Column != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(Column);
            }
        }
    }
}
