/*
 * Reads journals from an Excel worksheet into Journal objects, each holding a list of JournalLine
 * entries. Column positions are fixed in the constructor and change when the sheet name is "D3".
 * ExtractJournal finds the first row of a journal number and reads the date and reference from it.
 * It then walks down the code column, calling ExtractJournalLine for each row until the code cell
 * is empty. Every Excel Range it obtains is released with Marshal.ReleaseComObject in finally
 * blocks. UploadJournals is virtual and returns 0 here.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Excel = Microsoft.Office.Interop.Excel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;
using DotNetOpenAuth.OAuth2;
using System.Linq.Expressions;

namespace LorraRex
{
    public class Base_Jnl_Upload
    {
        public Excel._Application ExcelApp { get; set; }

        public EWSBaseSheet JSheet { get; set; }

        public int JnlFrom { get; set; }

        public int JnlTo { get; set; }

        public int DateCol { get; set; }

        public int NarrationCol { get; set; }

        public int DescriptionCol { get; set; }

        public int QuantityCol { get; set; }

        /// <summary>
        /// A value of 0 in this or the other GST and tracking columns means the sheet has no such
        /// column; ExtractJournalLine checks GSTCol and Tracking1CatCol for a value greater than 0
        /// before reading them.
        /// </summary>
        public int GSTCodeCol { get; set; }

        public int CodeCol { get; set; }

        public int DrCol { get; set; }

        public int CrCol { get; set; }

        public int RefCol { get; set; }

        public int GSTCol { get; set; }

        public int Tracking1CatCol { get; set; }

        public int Tracking1OptCol { get; set; }

        public int Tracking2CatCol { get; set; }

        public int Tracking2OptCol { get; set; }

        public Base_Jnl_Upload(string sheetName, int jnlFrom, int jnlTo)
        {
            // This sets the protocol for the whole process, not just this object, and replaces any
            // other protocol flags that were set before.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

            this.ExcelApp = AddinModule.CurrentInstance.ExcelApp;
            this.JSheet = new EWSBaseSheet(sheetName);
            this.JnlFrom = jnlFrom;
            this.JnlTo = jnlTo;

            this.DateCol = 2;
            this.RefCol = 7;
            this.CodeCol = 8;
            this.DrCol = 10;
            this.CrCol = 11;
            this.DescriptionCol = 3;
            this.QuantityCol = 9;
            // Only "D3" has GST and tracking columns. There, GST code sits at 12, so narration
            // moves from 12 to 14; GST amount is at 13 and the two tracking category/option pairs
            // are at 15–18.
            this.NarrationCol = sheetName == "D3" ? 14 : 12;
            this.GSTCodeCol = sheetName == "D3" ? 12 : 0;
            this.GSTCol = sheetName == "D3" ? 13 : 0;

            this.Tracking1CatCol = sheetName == "D3" ? 15 : 0;
            this.Tracking1OptCol = sheetName == "D3" ? 16 : 0;

            this.Tracking2CatCol = sheetName == "D3" ? 17 : 0;
            this.Tracking2OptCol = sheetName == "D3" ? 18 : 0;
        }

        /// <summary>
        /// The base version ignores both flags and reports 0, so a derived class must override this
        /// to upload anything.
        /// </summary>
        public virtual int UploadJournals(bool postingOption = false, bool keepToken = true)
        {
           return 0;
            
        }

        public Journal ExtractJournal(int jnlNumber)
        {
            Excel.Range cells = null;
            Excel.Range dateRng = null;
            Excel.Range refRng = null;
            Excel.Range accSearchRng = null;
            try
            {
                // This gives the row where the journal number appears in the "rJournalNos" range;
                // that row supplies the date and reference and is also the first journal line.
                var prevRwIndex = this.JSheet.GetRowNumberForValue("rJournalNos", jnlNumber);

                cells = this.JSheet.WS.Cells;
                dateRng = cells[prevRwIndex, this.DateCol];
                refRng = cells[prevRwIndex, this.RefCol];
                accSearchRng = cells[prevRwIndex, this.CodeCol];
                // A null or empty date cell is passed to the converter as "".
                var jDate = DateConverter.GetDateFromExcelString(dateRng.Value2 == null || dateRng.Value2.ToString() == string.Empty ? "" : dateRng.Value2.ToString());
                var jRef = refRng.Value2 == null || refRng.Value2.ToString() == string.Empty ? "" : refRng.Value2.ToString();
                Journal journal = new Journal(jDate, jnlNumber, jRef);

                List<JournalLine> jlLines = new List<JournalLine>();

                var rwCounter = prevRwIndex;

                // Rows are taken until the code cell is null or a whitespace-only string.
                // Non-string codes, such as numbers, are kept via ToString. Example: codes in rows
                // 10–12 and a blank at row 13 give three lines.
                while (accSearchRng.Value2 != null && (!(accSearchRng.Value2 is string) || accSearchRng.Value2.Trim() != ""))
                {
                    JournalLine jLine = this.ExtractJournalLine(rwCounter, accSearchRng.Value2.ToString());
                    jlLines.Add(jLine);
                    rwCounter++;

                    // The previous row's Range is released before the variable is pointed at the
                    // next row. Only the final Range is left for the finally block.
                    Marshal.ReleaseComObject(accSearchRng);

                    accSearchRng = cells[rwCounter, this.CodeCol];
                }

                // A journal number whose first row has no code yields null rather than an empty
                // journal.
                if (jlLines.Count > 0)
                {
                    journal.JournalLines = jlLines;
                    return journal;
                }
                return null;
            }
            finally
            {
                if (cells != null)
                    Marshal.ReleaseComObject(cells);

                if (dateRng != null)
                    Marshal.ReleaseComObject(dateRng);

                if (refRng != null)
                    Marshal.ReleaseComObject(refRng);

                if (accSearchRng != null)
                    Marshal.ReleaseComObject(accSearchRng);
            }
        }

        /// <summary>
        /// rowNum is passed straight to the Cells indexer. Each Range read here is released in the
        /// finally block below.
        /// </summary>
        public JournalLine ExtractJournalLine(double rowNum, string accCode)
        {
            Excel.Range drCell = null;
            Excel.Range crCell = null;
            Excel.Range narrationCell = null;
            Excel.Range descCell = null;
            Excel.Range quantCell = null;
            Excel.Range gstTypeCell = null;
            Excel.Range gstCell = null;
            Excel.Range cells = null;
            Excel.Range trackingRefCell = null;
            Excel.Range trackingCell = null;
            Excel.Range trackingRef2Cell = null;
            Excel.Range tracking2Cell = null;

            try
            {
                cells = this.JSheet.WS.Cells;
                drCell = cells[rowNum, this.DrCol];
                crCell = cells[rowNum, this.CrCol];
                narrationCell = cells[rowNum, this.NarrationCol];
                descCell = cells[rowNum, this.DescriptionCol];
                quantCell = cells[rowNum, this.QuantityCol];

                // A non-integer value such as 2.5 fails int.TryParse and leaves quantity at 0.
                var quant = 0;
                if (quantCell.Value2 != null)
                    int.TryParse(quantCell.Value2.ToString(), out quant);

                var amount = 0.0m;

                // A numeric, non-zero debit wins. Otherwise the credit is used and negated.
                // Example: Dr empty and Cr 150.456 give -150.456, which rounds to -150.46 below.
                if (drCell.Value2 != null && !(drCell.Value2 is string) && drCell.Value2 != 0)
                    amount = (decimal)drCell.Value2;
                else if (crCell.Value2 != null)
                    amount = (decimal)crCell.Value2 * -1;

                // Decimal.Round without a mode rounds half to even, so 2.345 becomes 2.34.
                amount = Decimal.Round(amount, 2);

                // Description takes the cell's Value2 as is, while a null narration becomes an
                // empty string.
                JournalLine jLine = new JournalLine() { Code = accCode, Description = descCell.Value2, Quantity = quant, Amount = amount, Narration = narrationCell.Value2 == null ? string.Empty : narrationCell.Value2.ToString() };

                if (this.GSTCol > 0)
                {
                    gstCell = cells[rowNum, this.GSTCol];

                    // A missing or zero GST amount yields tax code "NONE" with no TaxAmount. A
                    // non-zero amount reads the tax code from GSTCodeCol and rounds the amount to
                    // 2 places.
                    var tmp = gstCell.Value2 == null ? 0 : gstCell.Value2;

                    if (tmp == 0)
                        jLine.TaxCode = "NONE";
                    else
                    {
                        gstTypeCell = cells[rowNum, this.GSTCodeCol];

                        jLine.TaxCode = gstTypeCell.Value2 == null ? string.Empty : gstTypeCell.Value2.ToString();
                        jLine.TaxAmount = decimal.Round((decimal)tmp, 2);
                    }
                }
                else
                    jLine.TaxCode = "NONE";

                // The Trackings list is created only when tracking columns exist. It then holds
                // zero, one or two entries, because the second category is read whether or not the
                // first was present.
                if (Tracking1CatCol > 0)
                {
                    trackingRefCell = cells[rowNum, Tracking1CatCol];

                    jLine.Trackings = new List<Tracking>();

                    if (trackingRefCell.Value2 != null)
                    {
                        trackingCell = cells[rowNum, Tracking1OptCol];

                        var track = new Tracking()
                        {
                            Name = trackingRefCell.Value2,
                            Option = trackingCell.Value2
                        };

                        jLine.Trackings.Add(track);
                    }

                    //============================================= Begin Tracking 2 =========================//

                    trackingRef2Cell = cells[rowNum, Tracking2CatCol];

                    if (trackingRef2Cell.Value2 != null)
                    {
                        tracking2Cell = cells[rowNum, Tracking2OptCol];

                        var track = new Tracking()
                        {
                            Name = trackingRef2Cell.Value2,
                            Option = tracking2Cell.Value2
                        };

                        jLine.Trackings.Add(track);
                    }

                    //============================================= End Tracking 2============================//
                }

                return jLine;
            }
            finally
            {
                // Null checks skip any Range that was never fetched, such as GST or tracking cells
                // on sheets without those columns.
                if (drCell != null)
                    Marshal.ReleaseComObject(drCell);

                if (crCell != null)
                    Marshal.ReleaseComObject(crCell);

                if (narrationCell != null)
                    Marshal.ReleaseComObject(narrationCell);

                if (descCell != null)
                    Marshal.ReleaseComObject(descCell);

                if (quantCell != null)
                    Marshal.ReleaseComObject(quantCell);

                if (gstTypeCell != null)
                    Marshal.ReleaseComObject(gstTypeCell);

                if (gstCell != null)
                    Marshal.ReleaseComObject(gstCell);

                if (cells != null)
                    Marshal.ReleaseComObject(cells);

                if (trackingRefCell != null)
                    Marshal.ReleaseComObject(trackingRefCell);

                if (trackingCell != null)
                    Marshal.ReleaseComObject(trackingCell);

                if (trackingRef2Cell != null)
                    Marshal.ReleaseComObject(trackingRef2Cell);

                if (tracking2Cell != null)
                    Marshal.ReleaseComObject(tracking2Cell);
            }
        }
    }
}
