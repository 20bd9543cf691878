/*
 * Reshapes the exported journal sheet in place into the import layout. CSVColumns first moves,
 * inserts and deletes whole columns. CSVCells then walks data rows 2 to LastRow to fill blanks
 * from the row above, write the period, and adjust amounts and tax for reversing journals. After
 * formatting, rows with no account or with a column C value outside JnlFrom..JnlTo are deleted,
 * and the header row is written. Each stage uses column numbers left by the stage before, so the
 * steps must stay in this order.
 */
using System;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using Excel = Microsoft.Office.Interop.Excel;

namespace LorraRex
{
    public class myobaoCSVJnl : BaseCSVJnl
    {
       
        public myobaoCSVJnl(Worksheet ws) : base(ws)
        {
            AmtCol = "E"; GSTCol = "G";
        }
  
        public override void ArrangeCSV()
        {
            CSVColumns cols = new CSVColumns(CSVSheet);

            // insert the account codes into column A
            cols.CopyColumns(8, 1); 

            // insert description in column C
            cols.InsertColumns(3, 1);
            cols.CopyColumns(7, 3);

            // remove column D and E
            cols.DeleteColumns("D:E");

            // this is for out-of-balance field
            cols.InsertColumns(4, 3);

            // Entered by
            cols.CopyColumns(11, 7);

            // Qty
            cols.CopyColumns(12, 5);

            // Gst
            cols.CopyColumns(13, 6);

            // This is for D3 as the D3 template is quite different
            if (Source.Name != "D3")
            {
                // Bank acc
                cols.CopyColumns(14, 4);

                // IV is the last column of the 256-column grid, so this clears everything to the
                // right of G.
                cols.DeleteColumns("H:IV");
            }
            else
            {
                // status
                cols.CopyColumns(16, 4);

                // Bank acc
                cols.CopyColumns(15, 8);

                cols.CopyColumns(14, 9);

                // The D3 layout keeps two more columns, H and I, so clearing starts at J.
                cols.DeleteColumns("J:IV");
            }

            CSVCells cells = new CSVCells(CSVSheet);

            // Row 1 holds headers, so data starts at row 2.
            for (int i = 2; i <= LastRow; i++)
            {
                // add 1 day to re-reserved transactions - the software automatically creates the reversal journal
                if (Reversing)
                    cells.SetCellValue(i, 2, BalanceDate.AddDays(1));

                // out-of-balance if both account and amount are missing - get the value from the previous line
                cells.GetValueFromOtherCellIfBlank(i, 2, -1, 0);
                // Offsets -1 row and 0 columns: a blank date or reference is taken from the same
                // column on the line above.
                cells.GetValueFromOtherCellIfBlank(i, 3, -1, 0);

                // Period - get from date
                DateTime dtdate = DateConverter.GetDateFromExcelString(cells.GetCellValueString(i, 2));

                // A zero DateTime means the text did not parse, so the period column is left
                // alone; otherwise it gets four year digits followed by two month digits.
                if (dtdate != new DateTime(0))
                    cells.SetCellValue(i, 11, string.Format("{0:yyyyMM}", dtdate));

                double debit = cells.GetCellValueDouble(i, 5);
                cells.GetCellValueDouble(i, 6);
                double GSTamt = cells.GetCellValueDouble(i, 7);
                double GSTrate = cells.GetCellValueDouble(i, 8);

                cells.SetCellValue(i, 7, GSTamt);

                // debit: take the value from the next column if the debit is zero

                if (!Reversing)
                {
                    // A zero in E takes the value from F, one column right, with the true flag
                    // that the reversing branch uses to negate values in place.
                    if (debit == 0)
                        cells.GetValueFromOtherCell(i, 5, 0, 1, true);
                }
                else
                {
                    // if debit is positive number and reversing, change the amount to negatuve
                    if (debit > 0)
                        cells.GetValueFromOtherCell(i, 5, 0, 0, true);

                    // change column e to the amount in column f where it is zero for debits

                    if (debit == 0)
                        cells.GetValueFromOtherCell(i, 5, 0, 1, false);

                    // change the GST amount to negative if it is positive
                    if (GSTamt > 0)
                        cells.GetValueFromOtherCell(i, 7, 0, 0, true);
                }

                // GST carry-over

                if (GSTrate != 0)
                {
                    // adjust from and change to negative if reversing
                    if (Reversing)
                    {
                        // The sheet value and the local GSTrate are both negated, so the
                        // subtraction below stays consistent.
                        cells.GetValueFromOtherCell(i, 8, 0, 0, true);
                        GSTrate *= -1;
                    }

                    double amt = cells.GetCellValueDouble(i, 5);
                    // Example: amount 115 with 15 in column 8 gives 100; reversing, -115 minus -15
                    // gives -100.
                    cells.SetCellValue(i, 5, amt - GSTrate);
                }

                if (NonCash)
                    cells.SetCellValue(i, 19, "T");
            }

            // Later columns shift one left, so the formats below use the new positions.
            cols.DeleteColumns(6);  // remove entered by

            // change amounts to general
            cells.SetCellFormat("General");

            // set column formats

            cols.SetColumnFormat(5, "0.00");
            cols.SetColumnFormat(2, "dd/mm/yyyy");

            if (Source.Name == "D3")
                cols.SetColumnFormat(7, "0.00");

            // remove lines without an account or outside the journal range

            int i2 = 2;

            while (i2 <= LastRow)
            {
                int jnlNo = cells.GetCellValueInt(i2, 3);

                if (cells.GetCellValueString(i2, 1) == "" || jnlNo > JnlTo || jnlNo < JnlFrom)
                {
                    // The next row moves up into i2, so the decrement makes the loop recheck the
                    // same index; for example, old row 4 is tested next as row 3.
                    cells.DeleteRow(i2);
                    i2--;
                    LastRow--;
                }
                i2++;
            }

            // set the last GST value to zero otherwise it adds up to that GST for all lines

            cells.SetCellValue(i2, 7, "");

            // There are eighteen headers, one for each column A to R.
            string[] arHeaders = { "ext_accno", "ext_date", "ext_ref", "ext_desc", "ext_amt", "ext_qty", "ext_gstamt", "ext_gstacc", "ext_updt", "ext_perd", "ext_open", "ext_etype", "ext_spcd", "ext_bank", "ext_stat", "ext_trtype", "ext_gstind", "ext_ncash" };

            SetHeaders("A1:R1", arHeaders);
        }
    }
}
