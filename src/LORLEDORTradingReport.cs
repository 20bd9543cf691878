/*
 * Builds an HTML trading statement from named ranges on a worksheet and puts it on the clipboard
 * in the Windows HTML clipboard format, so it can be pasted into Excel. BuildHtmlString writes the
 * title block and year headers. If the sheet has an rSales range, it then reads six column numbers
 * into the col* properties and appends section, total and reconciliation rows in a fixed order.
 * The Add* helpers read those column properties, so they give correct output only after that
 * lookup has run. Each helper returns an empty string when its range has no visible rows.
 * ClipboardFormats adds a header of byte offsets before the text is placed on the clipboard.
 */
using System;
using System.Linq;
using Excel = Microsoft.Office.Interop.Excel;

namespace LorraRex
{
    /// <summary>
    /// Holds the target sheet, a BaseSheet wrapper over it, and the values used in the report
    /// heading. The col* properties are sheet column numbers that BuildHtmlString fills in.
    /// </summary>
    class LORLEDORTradingReport
    {
        public LORLEDORTradingReport(Excel.Worksheet ws, DateTime balanceDate, string clientName)
        {
            WS = ws;
            bsWS = new BaseSheet(ws, false);
            // The title is the sheet name with " Statement" added, so a sheet named "Trading"
            // gives "Trading Statement".
            ReportTitle = WS.Name + " Statement";
            BalanceDate = balanceDate;
            ClientName = clientName;
        }

        public DateTime BalanceDate { get; set; }

        public string ReportTitle { get; set; }

        public string ClientName { get; set; }

        public Excel.Worksheet WS { get; set; }

        public BaseSheet bsWS { get; set; }

        /// <summary>
        /// The six col* properties are column numbers taken from the cTY* and cLY* named ranges.
        /// They stay 0 until BuildHtmlString looks them up, and every row the helpers write reads
        /// its cells from these columns.
        /// </summary>
        public double colTYQty { get; set; }

        public double colTYAvg { get; set; }

        public double colTYVal { get; set; }

        public double colLYQty { get; set; }

        public double colLYAvg { get; set; }

        public double colLYVal { get; set; }

        public string BuildHtmlString()
        {
            // The table has seven columns: a label, then quantity, average price and value for
            // each of two years. The first header row puts the balance date's year above the
            // fourth cell and the year before above the seventh, so a balance date in year Y shows
            // Y and Y-1. The title and client name are HTML-encoded. The date is formatted as day,
            // full month name and four-digit year.
            string htmlString = string.Format("<html>\r\n" +
                "<body><!--StartFragment-->\r\n" +
                "   <h1 class=\"xero-external-report\">{0}</h1>\r\n" +
                "   <h2 class=\"xero-external-report\">{1}</h2>\r\n" +
                "   <h2 class=\"xero-external-report\">For the year ended {2}</h2>\r\n" +
                "   <table class=\"xero-external-report\">\r\n" +
                "       <thead>\r\n" +
                "           <tr class=\"xero-tall\">\r\n" +
                "               <th />\r\n" +
                "               <th />\r\n" +
                "               <th />\r\n" +
                "               <th class=\"xero-right\">{3}</th>\r\n" +
                "               <th />\r\n" +
                "               <th />\r\n" +
                "               <th class=\"xero-right\">{4}</th>\r\n" +
                "           </tr>\r\n" +
                "           <tr>\r\n" +
                "               <th />\r\n" +
                "               <th class=\"xero-right\">Qty</th>\r\n" +
                "               <th class=\"xero-right\">Avg Price</th>\r\n" +
                "               <th class=\"xero-right\">$</th>\r\n" +
                "               <th class=\"xero-right\">Qty</th>\r\n" +
                "               <th class=\"xero-right\">Avg Price</th>\r\n" +
                "               <th class=\"xero-right\">$</th>\r\n" +
                "           </tr>\r\n" +
                "       </thead>\r\n" +
                "       <tbody>", System.Net.WebUtility.HtmlEncode(ReportTitle), System.Net.WebUtility.HtmlEncode(ClientName), BalanceDate.ToString("dd MMMM yyyy"), BalanceDate.Year, BalanceDate.Year - 1);

            // The whole body depends on rSales. Without it the column lookups are skipped and the
            // result is just the headers followed by the closing tags.
            if (bsWS.CheckIfRangeExists("rSales"))
            {
                colTYQty = bsWS.GetColumnOfRange("cTYQty");
                colTYAvg = bsWS.GetColumnOfRange("cTYAvg");
                colTYVal = bsWS.GetColumnOfRange("cTYVal");
                colLYQty = bsWS.GetColumnOfRange("cLYQty");
                colLYAvg = bsWS.GetColumnOfRange("cLYAvg");
                colLYVal = bsWS.GetColumnOfRange("cLYVal");

                // Rows are appended in the order they appear on the printed statement. Any section
                // or total whose range is fully hidden on the sheet adds nothing, so hiding rows
                // in Excel removes them from the report.
                htmlString += AddSectionToHtml("rSales", "Sales");
                htmlString += AddTotalToHtml("rSalesTotals", "Sales total", "xero-bold xero-border-bottom-black");

                htmlString += AddSectionToHtml("rPurchases", "Purchases");
                htmlString += AddTotalToHtml("rPurchasesTotals", "Purchases Total", "xero-bold xero-border-bottom-black");

                htmlString += AddValTotalToHtml("rTradingSurplus", "Trading Surplus", "xero-tall xero-bold xero-border-bottom-black");

                htmlString += AddTotalToHtml("rOpeningStock", "Opening Stock on Hand", "");

                // The closing stock heading is written whenever rSales exists, even when both
                // closing stock sections below it turn out to be hidden.
                htmlString += "                    \r\n" +
                    "\r\n" +
                    "                    <tr class=\"xero-bold xero-border-bottom-black\">\r\n" +
                    "                        <th>Plus: Closing Stock on Hand</th>\r\n" +
                    "                            <th />\r\n" +
                    "                            <th />\r\n" +
                    "                            <th />\r\n" +
                    "                            <th />\r\n" +
                    "                            <th />\r\n" +
                    "                            <th />\r\n" +
                    "                    </tr>";

                htmlString += AddSectionToHtml("rClosingStockNSC", "National Standard Cost");
                htmlString += AddSectionToHtml("rClosingStockHerd", "Herd Scheme");
                htmlString += AddTotalToHtml("rClosingStockTotals", "Total Closing Stock on Hand", "xero-padding-top xero-bold xero-border-bottom-black");

                htmlString += AddTotalToHtml("rChangeInStock", "Change in Stock", "xero-tall xero-bold xero-border-bottom-black");

                htmlString += AddValTotalToHtml("rHerdAdjustment", "Non-taxable Herd Adjustment", "xero-tall xero-bold xero-border-bottom-black");

                htmlString += AddValTotalToHtml("rGrossSurplus", "Gross Surplus (Deficit) - Trading", "xero-tall xero-bold xero-border-bottom-black");

                // The reconciliation heading puts the two years above the quantity columns (the
                // second and fifth cells), because the rows that follow show only quantities.
                htmlString += string.Format("\r\n" +
                    "\r\n" +
                    "                    <tr class=\"xero-tall xero-padding-top xero-bold xero-border-bottom-black\">\r\n" +
                    "                        <th class=\"xero-large\">Reconciliation of Quantities</th>\r\n" +
                    "                        <th class=\"xero-right xero-small\">{0}</th>\r\n" +
                    "                        <th />\r\n" +
                    "                        <th />\r\n" +
                    "                        <th class=\"xero-right xero-small\">{1}</th>\r\n" +
                    "                        <th />\r\n" +
                    "                        <th />\r\n" +
                    "                    </tr>", BalanceDate.Year, BalanceDate.Year - 1);

                htmlString += AddQtyTotalToHtml("rRecOpening", "Opening Stock on Hand", "");
                htmlString += AddQtyTotalToHtml("rRecSales", "Sales", "");
                htmlString += AddQtyTotalToHtml("rRecDeaths", "Deaths", "");
                htmlString += AddQtyTotalToHtml("rRecPurchases", "Purchases", "");
                htmlString += AddQtyTotalToHtml("rRecNI", "Natural Increase", "");
                htmlString += AddQtyTotalToHtml("rRecClosing", "Closing Stock on Hand", "xero-tall xero-bold");
            }
            // The footer is always appended, so the caller gets a complete HTML document whether
            // or not the sheet has rSales.
            htmlString += " </tbody>\r\n" +
                "   </table>\r\n" +
                "<!--EndFragment--></body>\r\n" +
                "</html>";
            return htmlString;
        }

        /// <summary>
        /// The visible-row count only decides whether anything is written at all. Once it is
        /// positive, count is replaced by the full row count, and the loop walks every row of the
        /// range, checking each one for hidden. For example, a range starting at row 10 with 5 rows
        /// and row 12 hidden writes the heading plus rows 10, 11, 13 and 14.
        /// </summary>
        public string AddSectionToHtml(string sectionRg, string sectionName)
        {
            double count = bsWS.GetRowCountVisibleForRange(sectionRg);
            if (count > 0)
            {
                double firstCol = bsWS.GetColumnOfRange(sectionRg);
                count = bsWS.GetRowCountForRange(sectionRg);
                double startRow = bsWS.GetRowNumberForRange(sectionRg);
                string retString = string.Format("\r\n" +
                    "           <tr class=\"xero-padding-top xero-bold xero-border-bottom-black\">\r\n" +
                    "               <th>{0}</th>\r\n" +
                    "                   <th />\r\n" +
                    "                   <th />\r\n" +
                    "                   <th />\r\n" +
                    "                   <th />\r\n" +
                    "                   <th />\r\n" +
                    "                   <th />\r\n" +
                    "           </tr>", sectionName);

                for (double row = startRow; row < startRow + count; row++)
                {
                    if (!bsWS.CheckRowHidden(row))
                    {
                        // The label comes from the range's own first column. The numbers come from
                        // the shared col* columns. Quantities use default number formatting,
                        // averages use two decimals with thousands separators, and values are
                        // rounded to whole numbers with separators; in a comma-separator culture,
                        // 12345.67 shows as "12,345.67" for an average and "12,346" for a value.
                        string category = bsWS.GetRangeValue_R1C1(row, firstCol);
                        string tyQty = Functions.CellValueToDouble(bsWS.GetRangeValue_R1C1(row, colTYQty)).ToString();
                        string tyAvg = Functions.CellValueToDecimal(bsWS.GetRangeValue_R1C1(row, colTYAvg)).ToString("#,##0.00");
                        string tyVal = Functions.CellValueToDecimal(bsWS.GetRangeValue_R1C1(row, colTYVal)).ToString("#,##0");
                        string lyQty = Functions.CellValueToDouble(bsWS.GetRangeValue_R1C1(row, colLYQty)).ToString();
                        string lyAvg = Functions.CellValueToDecimal(bsWS.GetRangeValue_R1C1(row, colLYAvg)).ToString("#,##0.00");
                        string lyVal = Functions.CellValueToDecimal(bsWS.GetRangeValue_R1C1(row, colLYVal)).ToString("#,##0");
                        // Only the category text is HTML-encoded, because it is free text from the
                        // sheet.
                        retString += string.Format(" <tr class=\"xero-indent\">\r\n" +
                            "                <td>{0}</td>\r\n" +
                            "               <td class=\"xero-right\">{1}</td>\r\n" +
                            "               <td class=\"xero-right\">{2}</td>\r\n" +
                            "               <td class=\"xero-right\">{3}</td>\r\n" +
                            "               <td class=\"xero-right\">{4}</td>\r\n" +
                            "               <td class=\"xero-right\">{5}</td>\r\n" +
                            "               <td class=\"xero-right\">{6}</td>\r\n" +
                            "           </tr>", System.Net.WebUtility.HtmlEncode(category), tyQty, tyAvg, tyVal, lyQty, lyAvg, lyVal);
                    }
                }
                return retString;
            }
            return "";
        }

        /// <summary>
        /// Writes one total row from the first row of the named range only. The two average-price
        /// cells are left empty, and format supplies the row's CSS classes, or an empty string for
        /// a plain row.
        /// </summary>
        public string AddTotalToHtml(string totalRg, string totalText, string format)
        {
            if (bsWS.GetRowCountVisibleForRange(totalRg) > 0)
            {
                double firstCol = bsWS.GetColumnOfRange(totalRg);
                double startRow = bsWS.GetRowNumberForRange(totalRg);
                string tyQty = Functions.CellValueToDouble(bsWS.GetRangeValue_R1C1(startRow, colTYQty)).ToString();
                string tyVal = Functions.CellValueToDecimal(bsWS.GetRangeValue_R1C1(startRow, colTYVal)).ToString("#,##0");
                string lyQty = Functions.CellValueToDouble(bsWS.GetRangeValue_R1C1(startRow, colLYQty)).ToString();
                string lyVal = Functions.CellValueToDecimal(bsWS.GetRangeValue_R1C1(startRow, colLYVal)).ToString("#,##0");
                return string.Format("\r\n" +
                    "               <tr class=\"{0}\">\r\n" +
                    "                        <td>{1}</td>\r\n" +
                    "                        <td class=\"xero-right\">{2}</td>\r\n" +
                    "                        <td />\r\n" +
                    "                        <td class=\"xero-right\">{3}</td>\r\n" +
                    "                        <td class=\"xero-right\">{4}</td>\r\n" +
                    "                        <td />\r\n" +
                    "                        <td class=\"xero-right\">{5}</td>\r\n" +
                    "                    </tr>", format, totalText, tyQty, tyVal, lyQty, lyVal);
            }
            return "";
        }

        /// <summary>
        /// Same as AddTotalToHtml, but shows only the two value cells (the fourth and seventh
        /// cells) for rows that are money amounts with no quantity.
        /// </summary>
        public string AddValTotalToHtml(string totalRg, string totalText, string format)
        {
            if (bsWS.GetRowCountVisibleForRange(totalRg) > 0)
            {
                double firstCol = bsWS.GetColumnOfRange(totalRg);
                double startRow = bsWS.GetRowNumberForRange(totalRg);
                string tyVal = Functions.CellValueToDecimal(bsWS.GetRangeValue_R1C1(startRow, colTYVal)).ToString("#,##0");
                string lyVal = Functions.CellValueToDecimal(bsWS.GetRangeValue_R1C1(startRow, colLYVal)).ToString("#,##0");
                return string.Format("\r\n" +
                    "               <tr class=\"{0}\">\r\n" +
                    "                        <td>{1}</td>\r\n" +
                    "                        <td />\r\n" +
                    "                        <td />\r\n" +
                    "                        <td class=\"xero-right\">{2}</td>\r\n" +
                    "                        <td />\r\n" +
                    "                        <td />\r\n" +
                    "                        <td class=\"xero-right\">{3}</td>\r\n" +
                    "                    </tr>", format, totalText, tyVal, lyVal);
            }
            return "";
        }

        /// <summary>
        /// Shows only the two quantity cells (the second and fifth cells), matching the
        /// reconciliation heading.
        /// </summary>
        public string AddQtyTotalToHtml(string totalRg, string totalText, string format)
        {
            if (bsWS.GetRowCountVisibleForRange(totalRg) > 0)
            {
                double firstCol = bsWS.GetColumnOfRange(totalRg);
                double startRow = bsWS.GetRowNumberForRange(totalRg);
                string tyQty = Functions.CellValueToDouble(bsWS.GetRangeValue_R1C1(startRow, colTYQty)).ToString();
                string lyQty = Functions.CellValueToDouble(bsWS.GetRangeValue_R1C1(startRow, colLYQty)).ToString();
                return string.Format("\r\n" +
                    "               <tr class=\"{0}\">\r\n" +
                    "                        <td>{1}</td>\r\n" +
                    "                        <td class=\"xero-right\">{2}</td>\r\n" +
                    "                        <td />\r\n" +
                    "                        <td />\r\n" +
                    "                        <td class=\"xero-right\">{3}</td>\r\n" +
                    "                        <td />\r\n" +
                    "                        <td />\r\n" +
                    "                        \r\n" +
                    "                    </tr>", format, totalText, tyQty, lyQty);
            }
            return "";
        }

        /// <summary>
        /// Copy the html to the clipboard so it can be pasted in excel and formatted
        /// </summary>
        /// <param name="html">String containing the html to be placed on clipboard</param>
        public void SetHTMLToCLipboard(string html)
        {
            // The text is first wrapped with the offset header by ConvertHtmlToClipboardData, then
            // stored under the HTML data format and placed on the system clipboard.
            var data = new System.Windows.DataObject();
            data.SetData(System.Windows.DataFormats.Html, ClipboardFormats.ConvertHtmlToClipboardData(html));
            System.Windows.Clipboard.SetDataObject(data);
        }

        /// <summary>
        /// Format the string to comply with clipboard html format requirements so it 
        /// can be paste properly in excel
        /// </summary>
        internal static class ClipboardFormats
        {
            /// <summary>
            /// Each offset is padded to ten digits. Because of this, the header built with
            /// placeholders 0 to 3 has the same byte length as the header built with the real
            /// offsets, and the final header can overwrite the placeholder in place.
            /// </summary>
            private static readonly string HEADER = "Version:0.9\r\n" +
                           "StartHTML:{0:0000000000}\r\n" +
                           "EndHTML:{1:0000000000}\r\n" +
                           "StartFragment:{2:0000000000}\r\n" +
                           "EndFragment:{3:0000000000}\r\n";

            /// <summary>
            /// The caller's html is placed between HTML_START and HTML_END, so the fragment offsets
            /// enclose exactly the string that was passed in.
            /// </summary>
            private static readonly string HTML_START = "<html>\r\n" +
                "<body>\r\n" +
                "<!--StartFragment-->";

            private static readonly string HTML_END = "<!--EndFragment-->\r\n" +
                "</body>\r\n" +
                "</html>";

            /// <summary>
            /// Offsets are counted in UTF-8 bytes, not characters, so the work is done on a byte
            /// array. Pass one writes a placeholder header and records the position where each part
            /// begins and ends. Pass two rewrites the header with those positions.
            /// </summary>
            public static string ConvertHtmlToClipboardData(string html)
            {
                var utf8Encoding = new System.Text.UTF8Encoding(false);
                byte[] output = Array.Empty<byte>();

                // header
                byte[] header = utf8Encoding.GetBytes(String.Format(HEADER, 0, 1, 2, 3));
                // The placeholder header is 105 bytes long: 13 for the version line, plus 22, 20,
                // 26 and 24 for the four offset lines.
                output = output.Concat(header).ToArray();

                // prefix
                int startHtml = output.Length;
                output = output.Concat(utf8Encoding.GetBytes(HTML_START)).ToArray();
                // HTML_START is 36 bytes, so StartHTML is 105 and StartFragment is 141.
                int startFragment = output.Length;

                // HTML fragment
                output = output.Concat(utf8Encoding.GetBytes(html)).ToArray();
                // EndFragment is 141 plus the byte length of html. Any non-ASCII character adds
                // more than one byte.
                int endFragment = output.Length;

                // suffix
                output = output.Concat(utf8Encoding.GetBytes(HTML_END)).ToArray();
                int endHtml = output.Length;

                // now update positions in the header
                byte[] updatedHeader = utf8Encoding.GetBytes(String.Format(HEADER, startHtml, endHtml, startFragment, endFragment));
                // This check confirms that the real header still matches the placeholder length.
                // The fixed ten-digit padding holds that length for any non-negative int offset.
                if (updatedHeader.Length != startHtml)
                {
                    throw new InvalidOperationException("ConvertHtmlToClipboardData");
                }

                // overwrite the header 
                Array.Copy(updatedHeader, output, startHtml);

                // return the result as a string so it can be put into the DataObject
                return utf8Encoding.GetString(output);
            }
        }
    }
}
