/*
 * Reshapes an imported Excel worksheet into a ten-column journal layout and checks that it
 * balances. ArrangeCSV moves and inserts columns, then fills blanks, derives amounts and adds a
 * reversing flag row by row. It then drops unused columns, deletes zero or out-of-range rows,
 * writes headers and an end marker. CheckBalance runs after ArrangeCSV and relies on AmtCol and
 * the LastRow that ArrangeCSV has already reduced.
 */
using System;
using System.Windows.Forms;
using System.Data.Odbc;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Xml.Schema;
using Excel = Microsoft.Office.Interop.Excel;

namespace LorraRex
{
    public class apsCSVJnl : BaseCSVJnl
    {
        

        public apsCSVJnl(Excel.Worksheet ws)
            : base(ws)
        {
            // AmtCol is column F, the same column that ArrangeCSV formats as the amount and that
            // CheckBalance sums.
            AmtCol = "F";
            GSTCol = "I";
        }

        public override void ArrangeCSV()
        {
            Excel.Range csv = null;
            Excel.WorksheetFunction wf = null;

            try
            {
                CSVColumns Cols = new CSVColumns(CSVSheet);
                Cols.CopyColumns(6, 3);     // date
                csv = CSVSheet.Range["G2:G" + LastRow];
                wf = ExcelApp.WorksheetFunction;    // "CountA" returns the count of non-blank cells
                // COM interop needs every optional CountA argument passed, so Type.Missing fills
                // the unused 29. A count of 0 means G2:G{LastRow} is entirely blank.
                if (wf.CountA(csv, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing) == 0)   // if merge col is blank, copy col 6
                {
                    Cols.CopyColumns(6, 4);
                }
                else
                {
                    Cols.CopyColumns(7, 4);
                }

                Cols.CopyColumns(8, 5);
                Cols.CopyColumns(10, 6); //  gross amount  // J

                Cols.InsertColumns(7, 1);
                Cols.CopyColumns(12, 7);
                // Only source "D3" moves the dept code into column 8. Other sources copy column 13
                // there, then delete and re-insert column 9 to clear it.
                if (Source.Name != "D3")
                {
                    Cols.CopyColumns(13, 8);
                    Cols.DeleteColumns(9);
                    Cols.InsertColumns(9, 1);
                }
                else
                {
                    Cols.CopyColumns(15, 8); //dept code, needed in descr
                    Cols.CopyColumns(13, 9);
                }
                Cols.CopyColumns(10, 11); //  gross FX amount to col K
                Cols.CopyColumns(14, 10); //rev ref

                CSVCells cells = new CSVCells(CSVSheet);

                // Data starts at row 2 because row 1 holds headers. The blank fills run before the
                // amounts are read, so the amount checks see the filled values.
                for (int r = 2; r <= LastRow; r++)
                {
                    cells.SetCellValue(r, 1, "J");  // col A
                    cells.GetValueFromOtherCellIfBlank(r, 6, r, 10);    // gross
                    cells.GetValueFromOtherCellIfBlank(r, 7, r, 11);    // FX
                    cells.GetValueFromOtherCellIfBlank(r, 4, -1, 0);    // ref1 from merge
                    cells.GetValueFromOtherCellIfBlank(r, 5, -1, 0);    // ref2 from merge
                    cells.GetValueFromOtherCellIfBlank(r, 3, -1, 0);    // journal no from merge


                    double gross = cells.GetCellValueDouble(r, 6);  
                    double fx = cells.GetCellValueDouble(r, 7);
                    double ref1 = cells.GetCellValueDouble(r, 11);
                    double dc = cells.GetCellValueDouble(r, 10);
                    cells.SetCellValue(r, 11, ref1);    // re-set ref1, easier to read

                    // A zero gross with a nonzero FX value is rebuilt from the other cells. When
                    // both are zero, column 6 is written as a literal 0.
                    if (gross == 0 && fx == 0)
                    {
                        cells.SetCellValue(r, 6, 0);   // force to 0 if 0
                    }
                    else if (gross == 0)
                    {
                        cells.GetValueFromOtherCell(r, 6, 0, 1, true);  // F (gross) = D (fx) * E (rate)
                    }

                    if (Reversing)
                    {
                        cells.SetCellValue(r, 12, 1);   // for reversing journal
                        
                    }
                }
                
                
                Cols.DeleteColumns(7);  // fx

                // The reversing path keeps one more column (K, holding the flag set in the loop)
                // than the normal path. Its header cell is cleared so that only the ten named
                // headers remain.
                if (Reversing)
                {
                    Cols.DeleteColumns("L:IV");
                    cells.SetCellValue(1, 11, "");  // make sure header is blank!
                }
                else
                {
                    Cols.DeleteColumns("K:IV");
                }
                

                // General is applied first so that the column formats set next override it for the
                // amount, quantity and date columns.
                cells.SetCellFormat("General");    // cancel the AutoFormat


                Cols.SetColumnFormat(6, "0.00");    // amt is 2dec
                Cols.SetColumnFormat(9, "0.00");    // quantity is 2dec
                Cols.SetColumnFormat(2, "dd/mm/yyyy");  // date, need this

                int r2;
                // Deleting a row moves the next row up into r2, so r2 steps back to recheck it and
                // LastRow shrinks. With LastRow 10 and one deletion, LastRow ends at 9 and the
                // loop exits with r2 = 10, the first row past the data.
                for (r2 = 2; r2 <= LastRow; r2++)
                {
                    int jnl = cells.GetCellValueInt(r2, 3);
                    double amt = cells.GetCellValueDouble(r2, 6);
                    string rev = cells.GetCellValueString(r2, 10);
                
                    // A row is kept when it has a nonzero amount or a reference value other than
                    // blank or "0", and its journal number lies within JnlFrom..JnlTo inclusive.
                    if ((amt == 0 && (rev == "" || rev == "0")) || (jnl > JnlTo || jnl < JnlFrom))     // delete zero-amount rows and journals out of range
                    {
                        cells.DeleteRow(r2);
                        r2--;
                        LastRow--;
                    }
                    
                }

                // r2 now points at the first row past the data, which is where the end marker
                // goes.
                cells.SetCellValue(r2, 8, ""); // remove col H - description from 1st blank row

                // Ten headers, one for each cell of A1:J1.
                string[] headers = { "A", "Date", "Ref 1", "Ref 2", "Account Code", "Gross Amount", "Description", "GST Code", "GST Amount", "Quantity"};
                SetHeaders("A1:J1", headers);  // "A1:J1"
                cells.SetCellValue(r2, 1, "X"); // col A - marks end of file

            }
            finally
            {
                if (csv != null)
                {
                    Marshal.ReleaseComObject(csv);
                }
                if (wf != null)
                {
                    Marshal.ReleaseComObject(wf);
                }
            }

        }

        /// <summary>
        /// Returns true when the amount column sums to zero after rounding to 2 decimals, so a
        /// total of 0.004 passes. On a non-zero total the user chooses: OK keeps going and returns
        /// true, while Cancel closes the workbook without saving and returns false.
        /// </summary>
        public override bool CheckBalance()
        {
            Microsoft.Office.Interop.Excel.WorksheetFunction wf = null;
            Microsoft.Office.Interop.Excel.Range rng = null;

            try
            {
                wf = ExcelApp.WorksheetFunction;

                String amt = String.Format("{0}2:{0}{1}", AmtCol, LastRow);

                rng = CSVSheet.Range[amt];

                if (Math.Round(wf.Sum(rng),2) != 0)
                {

                    DialogResult res;
                    res = MessageBox.Show("Warning: Journal does not balance!", "Warning", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                    if (res == DialogResult.Cancel)
                    {
                        CSVWB.Close(false);
                        return false;
                    }
                }
                return true;

            }
            finally
            {
                // Both COM references are released even if the sum or dialog throws, so Excel is
                // not left holding them.
                if (wf != null) Marshal.ReleaseComObject(wf);
                if (rng != null) Marshal.ReleaseComObject(rng);
            }


        }

    }

}
