/*
 * Rewrites a journal export sheet in place into one of three import layouts, each a BaseCSVJnl
 * subclass whose ArrangeCSV runs similar stages. Source columns are copied by index into a fixed
 * order, with extra tracking columns when the Source sheet is named "D3". A per-row pass fills
 * blanks from another cell and folds the credit figure into the amount column; in two layouts it
 * also takes GST out of the amount. The credit column is then deleted, formats are set, and rows
 * outside JnlFrom..JnlTo or missing a key cell are removed. LastRow must stay in step with every
 * row insert or delete.
 */
using System;
using Microsoft.Office.Interop.Excel;

namespace LorraRex
{
    /// <summary>
    /// Produces the ten-column layout named by the headers written at the end of ArrangeCSV.
    /// </summary>
    public class xeroCSVJnl : BaseCSVJnl
    {
        public xeroCSVJnl(Worksheet ws) : base(ws)
        {
            this.AmtCol = "F";
        }
        public override void ArrangeCSV()
        {
            CSVColumns CSVSet = new CSVColumns(CSVSheet);
            int i;
            // Ten blank columns are opened at the left so the copies below can land in columns 1
            // to 12 beside the export's own data, which M:AB later clears.
            CSVSet.InsertColumns(1, 10);
            CSVSet.CopyColumns(17, 1);
            CSVSet.CopyColumns(12, 2);
            if (Source.Name == "D3")
            {
                CSVSet.CopyColumns(24, 3);
                CSVSet.CopyColumns(23, 5);
                CSVSet.CopyColumns(25, 8);
                CSVSet.CopyColumns(26, 9);
                CSVSet.CopyColumns(27, 10);
                CSVSet.CopyColumns(28, 11);
            }
            else
            {
                CSVSet.CopyColumns(22, 3);
                CSVSet.CopyColumns(8, 11);  // blank: no tracking option 2
            }
            CSVSet.CopyColumns(18, 4);
            CSVSet.CopyColumns(20, 6);
            CSVSet.CopyColumns(21, 7);
            CSVSet.CopyColumns(16, 12);
            CSVSet.DeleteColumns("M:AB");
            CSVCells CSVCell = new CSVCells(CSVSheet);
            for (i = 2; i <= LastRow; i++)
            {                
                // Fills blanks in columns 12, 1 and 2 from another cell (offsets -1, 0), so every
                // line of a journal carries its number, narration and date.
                CSVCell.GetValueFromOtherCellIfBlank(i, 12, -1, 0);
                CSVCell.GetValueFromOtherCellIfBlank(i, 1, -1, 0);
                CSVCell.GetValueFromOtherCellIfBlank(i, 2, -1, 0);
                double Debits = CSVCell.GetCellValueDouble(i, 6);
                double Credits = CSVCell.GetCellValueDouble(i, 7);
                double GST = CSVCell.GetCellValueDouble(i, 5);
                // A zero debit means the line is a credit, so column 6 is filled from the credit
                // cell beside it (offset 0, 1), leaving one amount column before column 7 is
                // dropped.
                if (Debits == 0)
                {
                    CSVCell.GetValueFromOtherCell(i, 6, 0, 1, true);
                }
                // Column 6 is read again after the credit copy above and made GST-exclusive, e.g.
                // amount 115 with GST 15 becomes 100.
                if (GST != 0)
                {
                    double Amt = CSVCell.GetCellValueDouble(i, 6);
                    Amt = Amt - GST;
                    CSVCell.SetCellValue(i, 6, Amt);
                }
                // The tax rate text depends only on the sign of the GST figure; zero gives No GST.
                if (GST > 0)
                {
                    CSVCell.SetCellValue(i, 5, "15% GST on Expenses");
                }
                else if (GST < 0)
                {
                    CSVCell.SetCellValue(i, 5, "15% GST on Income");
                }
                else
                {
                    CSVCell.SetCellValue(i, 5, "No GST");
                }
            }
            // Removing the credit column shifts columns 8 to 12 left by one, so the journal number
            // filled at column 12 is read from column 11 below.
            CSVSet.DeleteColumns(7);
            CSVCell.SetCellFormat("General");
            CSVSet.SetColumnFormat(6, "0.00");
            CSVSet.SetColumnFormat(2, "dd/mm/yyyy");
            // Deletes rows with a blank account code or a journal number outside JnlFrom..JnlTo; i
            // and LastRow both step back after a delete so the row that moved up is checked, e.g.
            // deleting row 3 of rows 2 to 5 rechecks the former row 4 at 3.
            for (i = 2; i <= LastRow; i++)
            {
                int JNo = CSVCell.GetCellValueInt(i, 11);
                if (CSVCell.GetCellValueString(i, 4) == "" || JNo > JnlTo || JNo < JnlFrom)
                {
                    CSVCell.DeleteRow(i);
                    i = i - 1;
                    LastRow = LastRow - 1;
                }
            }
            // Keeps only A:J, matching the ten headers written next.
            CSVSet.DeleteColumns("K:IV");
            string[] Headers = { "Narration", "Date", "Description", "AccountCode", "TaxRate", "Amount", "TrackingName1", "TrackingOption1", "TrackingName2", "TrackingOption2" };
            SetHeaders("A1:J1", Headers);
        }

    }
    /// <summary>
    /// Produces a layout whose first row carries the client ID read when the object is built.
    /// </summary>
    public class myobaeCSVJnl : BaseCSVJnl
    {
        public myobaeCSVJnl(Worksheet ws) : base(ws)
        {
            this.AmtCol = "F";
            this.GSTCol = "L";
            GetClientID();
        }
        public string ClientID { get; set; }

        /// <summary>
        /// Reads the named range rAEID on the Source sheet; if the name is absent or its value
        /// cannot be turned into text, the catch leaves ClientID empty. The range is released in
        /// finally either way.
        /// </summary>
        private void GetClientID()
        {
            Microsoft.Office.Interop.Excel.Range rng = null;

            try
            {
                rng = Source.Range["rAEID"];

                this.ClientID = rng.Value2.ToString();
            }
            catch
            {
                this.ClientID = "";
            }

            finally
            {
                if (rng != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rng);
            }

        }
        public override void ArrangeCSV()
        {
            Microsoft.Office.Interop.Excel.Range rng = null;
            Microsoft.Office.Interop.Excel.WorksheetFunction wsf = null;
            Microsoft.Office.Interop.Excel.Range Pre2Rows = null;
            Microsoft.Office.Interop.Excel.Range AllRows = null;
            try
            {
                // A new first row is inserted to hold the client ID, so LastRow rises by one to
                // keep the row loops reaching the last data row.
                AllRows = CSVSheet.Rows;
                Pre2Rows = AllRows["1:1"];
                Pre2Rows.Insert();
                LastRow = LastRow + 1;
                CSVColumns CSVSet = new CSVColumns(CSVSheet);


                CSVSet.InsertColumns(1, 19);

                CSVSet.CopyColumns(21, 1);
                CSVSet.CopyColumns(25, 4);
                CSVSet.CopyColumns(27, 5);
                CSVSet.CopyColumns(29, 6);
                CSVSet.CopyColumns(30, 7);
                CSVSet.CopyColumns(28, 8);
                if (Source.Name == "D3")
                {
                    CSVSet.CopyColumns(33, 9);
                    CSVSet.CopyColumns(31, 12);
                    CSVSet.CopyColumns(32, 13);
                }
                else
                {
                    CSVSet.CopyColumns(31, 9);
                }
                CSVSet.DeleteColumns("T:IV");
                int i;
                CSVCells CSVCell = new CSVCells(CSVSheet);
                for (i = 2; i <= LastRow; i++)
                {
                    // For a reversing journal every line is dated the day after BalanceDate.
                    if (Reversing)
                    {
                        CSVCell.SetCellValue<DateTime>(i, 1, BalanceDate.AddDays(1));
                    }
                    CSVCell.GetValueFromOtherCellIfBlank(i, 1, -1, 0);
                    CSVCell.GetValueFromOtherCellIfBlank(i, 4, -1, 0);
                    double Debits = CSVCell.GetCellValueDouble(i, 6);
                    double Credits = CSVCell.GetCellValueDouble(i, 7);
                    double Income = CSVCell.GetCellValueDouble(i, 8);
                    double GST = CSVCell.GetCellValueDouble(i, 13);
                    CSVCell.SetCellValue(i, 8, Income);
                    // Normal lines move a credit into column 6; reversing lines rewrite the debit
                    // and a positive income figure in place and take the credit with the opposite
                    // final flag.
                    if (!Reversing)
                    {
                        if (Debits == 0)
                        {
                            CSVCell.GetValueFromOtherCell(i, 6, 0, 1, true);
                        }
                    }
                    else
                    {
                        if (Debits > 0)
                        {
                            CSVCell.GetValueFromOtherCell(i, 6, 0, 0, true);
                        }
                        if (Debits == 0)
                        {
                            CSVCell.GetValueFromOtherCell(i, 6, 0, 1, false);
                        }
                        if (Income > 0)
                        {
                            CSVCell.GetValueFromOtherCell(i, 8, 0, 0, true);

                        }
                    }
                    if (GST != 0)
                    {
                        // When reversing, the GST cell is rewritten like the debit and the local
                        // GST is negated so the subtraction below uses the reversed sign.
                        if (Reversing)
                        {
                            CSVCell.GetValueFromOtherCell(i, 13, 0, 0, true);
                            GST = GST * -1;

                        }


                        double Amt = CSVCell.GetCellValueDouble(i, 6);
                        CSVCell.SetCellValue(i, 6, Amt - GST);
                    }

                    if (NonCash)
                    {
                        CSVCell.SetCellValue(i, 11, "N");
                    }
                    CSVCell.SetCellValue(i, 2, "Jnl");
                }
                // Dropping credit column 7 moves GST from 13 to 12, which is why column 12 gets
                // the money format; columns 4 and 5 used by the filter are unaffected.
                CSVSet.DeleteColumns(7);
                CSVCell.SetCellFormat("General");
                CSVSet.SetColumnFormat(1, "dd/mm/yyyy");
                CSVSet.SetColumnFormat(6, "0.00");
                CSVSet.SetColumnFormat(12, "0.00");
                // Same row filter as the Xero layout, keyed on a blank column 5 or the journal
                // number in column 4.
                for (i = 2; i <= LastRow; i++)
                {
                    int JNo = CSVCell.GetCellValueInt(i, 4);
                    if (CSVCell.GetCellValueString(i, 5) == "" || JNo > JnlTo || JNo < JnlFrom)
                    {
                        CSVCell.DeleteRow(i);
                        i = i - 1;
                        LastRow = LastRow - 1;
                    }
                }
                // A1 is set to General so the client ID is not shown with the date format just
                // applied to column 1.
                CSVCell.SetCellFormat(1, 1, "General");
                CSVCell.SetCellValue(1, 1, ClientID);
            }
            finally
            {
                if (rng != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rng);
                if (wsf != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(wsf);
                if (AllRows != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(AllRows);
                if (Pre2Rows != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(Pre2Rows);
            }
        }
    }
    public class iFirmCSVJnl : BaseCSVJnl
    {
        public iFirmCSVJnl(Worksheet ws) : base(ws)
        {
            this.AmtCol = "E";
            this.GSTCol = "H";
        }
        public override void ArrangeCSV()
        {
            Microsoft.Office.Interop.Excel.Range rng = null;
            Microsoft.Office.Interop.Excel.WorksheetFunction wsf = null;

            try
            {

                CSVColumns CSVSet = new CSVColumns(CSVSheet);


                // Copies run within the same columns, so each source is read before it is
                // overwritten: column 8 goes to 2 before column 8 is replaced, and column 9 goes
                // to 7 before the D3 branch writes column 9.
                CSVSet.CopyColumns(2, 1);
                CSVSet.CopyColumns(8, 2);
                CSVSet.CopyColumns(6, 4);
                CSVSet.CopyColumns(10, 5);
                CSVSet.CopyColumns(11, 6);
                CSVSet.CopyColumns(9, 7);
                if (Source.Name == "D3")
                {
                    CSVSet.CopyColumns(14, 8);
                    CSVSet.CopyColumns(13, 9);
                    CSVSet.CopyColumns(12, 10);
                    CSVSet.DeleteColumns("K:IV");

                }
                else
                {
                    // Without tracking the layout ends at column 8, so I:IV is cleared; the D3
                    // branch keeps A:J.
                    CSVSet.CopyColumns(12, 8);
                    CSVSet.DeleteColumns("I:IV");
                }
                int i;
                CSVCells CSVCell = new CSVCells(CSVSheet);
                for (i = 2; i <= LastRow; i++)
                {
                    if (Reversing)
                    {
                        CSVCell.SetCellValue<DateTime>(i, 1, BalanceDate.AddDays(1));
                    }
                    CSVCell.GetValueFromOtherCellIfBlank(i, 1, -1, 0);
                    CSVCell.GetValueFromOtherCellIfBlank(i, 4, -1, 0);
                    double Debits = CSVCell.GetCellValueDouble(i, 5);
                    double Credits = CSVCell.GetCellValueDouble(i, 6);
                    double GST = CSVCell.GetCellValueDouble(i, 7);
                    // A zero GST is written back explicitly as 0 so column 7 holds a number on
                    // every line.
                    if (GST == 0)
                    {
                        CSVCell.SetCellValue(i, 7, 0);
                    }
                    // Unlike the other two layouts, the amount is not reduced by GST here;
                    // reversing lines rewrite the debit and a positive GST in place and take
                    // credits with the other flag value.
                    if (!Reversing)
                    {
                        if (Debits == 0)
                        {
                            CSVCell.GetValueFromOtherCell(i, 5, 0, 1, true);
                        }
                    }
                    else
                    {
                        if (Debits > 0)
                        {
                            CSVCell.GetValueFromOtherCell(i, 5, 0, 0, true);
                        }
                        if (Debits == 0)
                        {
                            CSVCell.GetValueFromOtherCell(i, 5, 0, 1, false);
                        }
                        if (GST > 0)
                        {
                            CSVCell.GetValueFromOtherCell(i, 7, 0, 0, true);

                        }
                    }


                }
                // Dropping credit column 6 shifts GST to 6 and, for D3, the column copied from 13
                // to 8, which then gets the money format.
                CSVSet.DeleteColumns(6);
                CSVCell.SetCellFormat("General");
                CSVSet.SetColumnFormat(5, "0.00");
                CSVSet.SetColumnFormat(1, "dd/mm/yyyy");
                if (Source.Name == "D3")
                {
                    CSVSet.SetColumnFormat(8, "0.00");
                }
                // Removes rows with a blank code in column 2 or a journal number in column 4
                // outside JnlFrom..JnlTo, stepping i and LastRow back after each delete.
                for (i = 2; i <= LastRow; i++)
                {
                    int JNo = CSVCell.GetCellValueInt(i, 4);
                    if (CSVCell.GetCellValueString(i, 2) == "" || JNo > JnlTo || JNo < JnlFrom)
                    {
                        CSVCell.DeleteRow(i);
                        i = i - 1;
                        LastRow = LastRow - 1;
                    }
                }
                // Nine headers are written to A1:I1 whichever branch ran.
                string[] Headers = { "Date", "Code", "CodeDescription", "Reference", "Amount", "TransactionQuantity", "Comment", "Tax", "TaxType" };
                SetHeaders("A1:I1", Headers);
            }
            finally
            {
                if (rng != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rng);
                if (wsf != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(wsf);
            }
        }
    }

}
