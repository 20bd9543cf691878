/*
 * Wraps the Cells range of one Excel worksheet reached through COM interop and reads or writes
 * single cells by 1-based row and column. Each method takes a short-lived Range from the stored
 * Cells collection and releases it with Marshal.ReleaseComObject in a finally block, so no
 * per-cell COM reference outlives the call. The stored Cells reference is released only by the
 * finalizer. The read methods turn failures into defaults. Most write helpers pass exceptions to
 * ErrorLog instead of throwing, but SetCellValue and the single-cell SetCellFormat let them reach
 * the caller.
 */
using Microsoft.Office.Interop.Excel;
using System;

namespace LorraRex
{
    public class CSVCells
    {
        /// <summary>
        /// Only the worksheet's Cells range is kept; the worksheet reference itself is not stored
        /// here.
        /// </summary>
        public CSVCells(Worksheet ws)
        {
            Clls = ws.Cells;
        }

        /// <summary>
        /// Runs on the garbage collector's finalizer thread at an unpredictable time, so the Cells
        /// COM reference stays alive until the object is collected.
        /// </summary>
        ~CSVCells()
        {
            if (Clls != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(Clls);
            }
        }

        Range Clls { get; set; }
        Worksheet WS { get; set; }
        /// <summary>
        /// An empty cell has a null Value2, so ToString throws and the catch returns an empty
        /// string; a bad row or column index gives the same result.
        /// </summary>
        public string GetCellValueString(int rowRef, int colRef)
        {
            Range R = null;
            try
            {
                R = Clls[rowRef, colRef];
                return R.Value2.ToString();
            }
            catch
            {
                return string.Empty;
            }
            finally
            {
                if (R != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(R);
                }
            }
        }

        public double GetCellValueDouble(int rowRef, int colRef)
        {
            Range R = null;
            try
            {
                R = Clls[rowRef, colRef];
                return Convert.ToDouble(R.Value2);
            }
            catch
            {
                return 0;
            }
            finally
            {
                if (R != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(R);
                }
            }
        }

        /// <summary>
        /// Excel numbers arrive as doubles, and Convert.ToInt32 rounds half to even: 2.5 becomes 2
        /// and 3.5 becomes 4. Values outside the int range overflow and are caught as 0.
        /// </summary>
        public int GetCellValueInt(int rowRef, int colRef)
        {
            Range R = null;
            try
            {
                R = Clls[rowRef, colRef];
                return Convert.ToInt32(R.Value2);
            }
            catch
            {
                return 0;
            }
            finally
            {
                if (R != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(R);
                }
            }
        }

        /// <summary>
        /// There is no catch here, so a COM failure reaches the caller, although R is still
        /// released.
        /// </summary>
        public void SetCellValue<T>(int rowRef, int colRef, T val)
        {
            Range R = null;
            try
            {
                R = Clls[rowRef, colRef];
                R.Value2 = val;
            }
            finally
            {
                if (R != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(R);
                }
            }
            
        }

        public void SetCellFormat(int rowRef, int colRef, string format)
        {
            Range R = null;
            try
            {
                R = Clls[rowRef, colRef];
                R.NumberFormat = format;
            }
            finally
            {
                if (R != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(R);
                }
            }
        }

        /// <summary>
        /// The offset is relative to the target cell: rowRef 5, colRef 2 with offset -1, 0 copies
        /// from B4 into B5 when B5 is blank. Blank means a null value or text that is empty.
        /// </summary>
        public void GetValueFromOtherCellIfBlank(int rowRef, int colRef, int rowOffset, int colOffset)
        {
            Range R = null; Range refR = null;
            try
            {
                R = Clls[rowRef, colRef];
                refR = R.Offset[rowOffset, colOffset];

                if (R.Value2 == null || R.Value2.ToString() == string.Empty)
                    R.Value2 = refR.Value2;
            }
            catch(Exception e)
            {
                new ErrorLog(e);
            }
            finally
            {
                if (R != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(R);
                }
                if (refR != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(refR);
                }
            }
        }

        public void GetValueFromOtherCell(int rowRef, int colRef, int rowOffset, int colOffset, bool reverseVal = false)
        {
            Range R = null; Range refR = null;
            try
            {
                R = Clls[rowRef, colRef];
                refR = R.Offset[rowOffset, colOffset];

                // With reverseVal set, text in the source cell makes the multiplication fail at
                // run time; the error is logged and the target cell is left unchanged.
                R.Value2 = reverseVal ? refR.Value2 * -1 : refR.Value2;
            }
            catch (Exception e)
            {
                new ErrorLog(e);
            }
            finally
            {
                if (R != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(R);
                }
                if (refR != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(refR);
                }
            }
        }

        /// <summary>
        /// This overload applies the format to every cell of the sheet, not to one cell.
        /// </summary>
        public void SetCellFormat(string format)
        {
            try
            {
                Clls.NumberFormat = format;
            }
            catch (Exception e)
            {
                new ErrorLog(e);
            }
        }

        public void DeleteRow(int row)
        {
            Range R = null, A = null;
            try
            {
                // Both the Rows collection and the single row taken from it are COM objects, so
                // both are released in the finally block.
                A = Clls.Rows;
                R = A[row];
                // Deleting shifts the rows below up by one, so a caller deleting several rows in a
                // loop should work from the bottom up.
                R.Delete();
            }
            catch (Exception e)
            {
                new ErrorLog(e);
            }
            finally
            {
                if(R != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(R);
                }
                if (A != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(A);
                }
            }
        }

        public void ClearCells(int rowRef, int colRef)
        {
            Range R = null;
            try
            {
                R = Clls[rowRef, colRef];
                // ClearContents removes values and formulas but keeps the cell's formatting.
                R.ClearContents();
            }
            catch (Exception e)
            {
                new ErrorLog(e);
            }
            finally
            {
                if (R != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(R);
                }
            }
        }
    }
}
