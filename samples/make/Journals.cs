// Additions for the journals: the journal sheets D1 and D3 (with journals as the workbook's CreateJournal macro leaves them),
// their index rows, the CSV settings and the balance date; and the sheet store's D1.xlsm and D3.xlsm (empty journal sheets).
using System;
using System.IO;
using ClosedXML.Excel;

namespace SamplesMake
{
    public static class Journals
    {
        public static void Extend(XLWorkbook wb)
        {
            IXLWorksheet workbench = wb.Worksheet("Workbench");
            IXLWorksheet setup = wb.Worksheet("Setup");
            IXLWorksheet hidden = wb.Worksheet("Hidden");

            // D1 (no GST) and D3 (gross, GST on the line), before the Supporting Docs sheet.
            IXLWorksheet d1 = wb.AddWorksheet("D1", wb.Worksheet("Supporting Docs").Position);
            JournalSheet(d1, true);
            IXLWorksheet d3 = wb.AddWorksheet("D3", wb.Worksheet("Supporting Docs").Position);
            JournalSheet(d3, true);

            // Hidden: index rows for D1 and D3; F is a sheet journals are made from (Journal = 1).
            int row = hidden.Column(2).LastCellUsed().Address.RowNumber + 1;
            IndexRow(hidden, row, "D1", "Journals", 80);
            IndexRow(hidden, row + 1, "D3", "Journals (GST)", 81);
            foreach (IXLCell c in hidden.Column(2).CellsUsed())
                if (c.GetString() == "F")
                    hidden.Cell(c.Address.RowNumber, 11).Value = 1;

            // Setup: where the CSV files go.
            setup.Cell(30, 2).Value = "CSV journal folder";
            setup.DefinedNames.Add("CSVPath", "'Setup'!$C$30");
            setup.Cell(31, 2).Value = "Reversing journal folder";
            setup.DefinedNames.Add("ReverseCSVPath", "'Setup'!$C$31");

            MyobAONewLayout(hidden);

            // Workbench: the balance date (reversing journals are dated the day after).
            if (!workbench.DefinedNames.Contains("BalanceDate") && !wb.DefinedNames.Contains("BalanceDate"))
            {
                workbench.Cell("B5").Value = "Balance date";
                workbench.Cell("C5").Value = new DateTime(2026, 3, 31);
                workbench.DefinedNames.Add("BalanceDate", "'Workbench'!$C$5");
            }
        }

        public static void MakeStore(string store)
        {
            foreach (string tab in new[] { "D1", "D3" })
            {
                XLWorkbook wb = new XLWorkbook();
                JournalSheet(wb.AddWorksheet(tab), false);
                wb.SaveAs(Path.Combine(store, tab + ".xlsm"));
                Console.WriteLine(Path.Combine(store, tab + ".xlsm"));
            }
        }

        // MYOB AO (new): the CSV layout on Hidden CA1:CW6. Column CA+k lines up with CSV-sheet column B+k (the export pastes
        // CSVLayout at B1 and CSVFormula at B4), so CA..CM sit over the copied journal columns B..N and CN..CW over the output
        // columns O..X. CSVLayout rows: header, output order, format. CSVSetup_Formula (row 6) holds each output's formula as
        // text with placeholders; the *Val names point at the journal columns in CSVFormula's row (4), which the export
        // turns into relative references and fills down.
        private static void MyobAONewLayout(IXLWorksheet hidden)
        {
            string[] vals = { "DateVal:CA", "CodeDescVal:CB", "NoVal:CE", "RefVal:CF", "CodeVal:CG", "QtyVal:CH", "AmountVal:CI", "GSTCodeVal:CK", "GSTVal:CL", "NarrationVal:CM" };
            foreach (string v in vals)
                hidden.DefinedNames.Add(v.Split(':')[0], $"Hidden!${v.Split(':')[1]}$4");
            // column, header, order, format, formula (CJ4 = the credit column K)
            object[][] outputs =
            {
                new object[] { "CN", "Date", 1, "dd/mm/yyyy", "=IF(DateVal=\"\",CN3,DateVal)" },
                new object[] { "CO", "JournalNo", 2, "0", "=IF(NoVal=\"\",CO3,NoVal)" },
                new object[] { "CP", "Reference", 3, "general", "=IF(RefVal=\"\",CP3,RefVal)" },
                new object[] { "CQ", "AccountCode", 4, "", "=CodeVal&\"\"" },
                new object[] { "CR", "AccountName", 5, "", "=CodeDescVal&\"\"" },
                new object[] { "CS", "Memo", 8, "", "=NarrationVal&\"\"" },
                new object[] { "CT", "Amount", 6, "currency", "=AmountVal-CJ4-GSTVal" },
                new object[] { "CU", "TaxCode", 9, "", "=GSTCodeVal&\"\"" },
                new object[] { "CV", "TaxAmount", 7, "currency", "=GSTVal+0" },
                new object[] { "CW", "Quantity", 10, "0", "=QtyVal+0" },
            };
            foreach (object[] o in outputs)
            {
                string col = (string)o[0];
                hidden.Cell(col + "1").Value = (string)o[1];
                hidden.Cell(col + "2").Value = (int)o[2];
                hidden.Cell(col + "3").Value = (string)o[3];
                hidden.Cell(col + "6").Value = (string)o[4];
            }
            hidden.DefinedNames.Add("CSVLayout", "Hidden!$CA$1:$CW$3");
            hidden.DefinedNames.Add("CSVFormula", "Hidden!$CA$4:$CW$4");
            hidden.DefinedNames.Add("CSVSetup_Formula", "Hidden!$CA$6:$CW$6");
        }

        private static void IndexRow(IXLWorksheet hidden, int row, string tab, string title, double index)
        {
            hidden.Cell(row, 1).Value = tab;
            hidden.Cell(row, 2).Value = tab;
            hidden.Cell(row, 3).Value = title;
            hidden.Cell(row, 4).Value = 1;
            hidden.Cell(row, 5).Value = index;
            hidden.Cell(row, 6).Value = "Journals";
            hidden.Cell(row, 7).FormulaA1 = $"IF($D{row}=1,\"#'{tab}'!A1\",\"#rc\")";
            hidden.Cell(row, 8).Value = 0;
            hidden.Cell(row, 10).Value = tab + ".xlsm";
            hidden.Cell(row, 11).Value = 0;
            hidden.Cell(row, 12).Value = "n/a";
            hidden.Cell(row, 13).Value = 0;
            hidden.Cell(row, 16).Value = 1;
        }

        // Columns: A tick, B Date, C Description, F No, G Ref, H Code, I Qty, J Debit, K Credit,
        // D1: L Narration; D3: L GST code, M GST amount, N Narration, O-R tracking category/option 1-2.
        // The table runs from the title row 8 to rJournalUnder (row 30); a journal is a run of coded rows,
        // its number, date and reference on its first row.
        private static void JournalSheet(IXLWorksheet ws, bool withJournals)
        {
            bool d3 = ws.Name == "D3";
            ws.Cell("A1").Value = d3 ? "D3 Journals (GST)" : "D1 Journals";
            ws.DefinedNames.Add("STATUS", $"'{ws.Name}'!$Z$1");
            ws.Cell("B2").Value = "Last journal posted";
            ws.DefinedNames.Add("rLastPosted", $"'{ws.Name}'!$C$2");
            ws.Cell("B3").Value = "Non-cash";
            ws.DefinedNames.Add("rChkNonCash", $"'{ws.Name}'!$C$3");
            ws.Cell("B4").Value = "Variance";
            ws.Cell("C4").FormulaA1 = "ROUND(SUM(J9:J29)-SUM(K9:K29),2)";
            ws.DefinedNames.Add("variance", $"'{ws.Name}'!$C$4");
            ws.Cell("B5").Value = "MYOB AE client id";
            ws.Cell("C5").Value = "SAMPLE01";
            ws.DefinedNames.Add("rAEID", $"'{ws.Name}'!$C$5");

            string[] heads = d3
                ? new[] { "", "Date", "Description", "", "", "No", "Ref", "Code", "Qty", "Debit", "Credit", "GST code", "GST", "Narration", "Tracking 1", "Option 1", "Tracking 2", "Option 2" }
                : new[] { "", "Date", "Description", "", "", "No", "Ref", "Code", "Qty", "Debit", "Credit", "Narration" };
            for (int c = 0; c < heads.Length; c++)
                ws.Cell(8, c + 1).Value = heads[c];
            ws.DefinedNames.Add("rJournalTitle", $"'{ws.Name}'!$A$8:$R$8");
            ws.DefinedNames.Add("colDate", $"'{ws.Name}'!$B$8");
            ws.DefinedNames.Add("colNumber", $"'{ws.Name}'!$F$8");
            ws.DefinedNames.Add("colCode", $"'{ws.Name}'!$H$8");
            ws.DefinedNames.Add("colNarration", $"'{ws.Name}'!" + (d3 ? "$N$8" : "$L$8"));
            ws.DefinedNames.Add("rJournalNos", $"'{ws.Name}'!$F$9:$F$29");
            ws.DefinedNames.Add("rCodes", $"'{ws.Name}'!$H$9:$H$29");
            ws.DefinedNames.Add("rJournalUnder", $"'{ws.Name}'!$A$30:$R$30");

            if (!withJournals)
                return;
            int first = d3 ? 3000 : 1000;
            DateTime date = new DateTime(2026, 3, 31);
            // first journal: 9-10, second: 12-13, third: 15-16 (blank row between journals)
            Line(ws, 9, first, date, "ADJ1", "Depreciation", "310", 0, 1000, 0, d3 ? "N" : null, 0, "Year-end depreciation", "Region", "North");
            Line(ws, 10, null, null, null, "Accumulated depreciation", "720", 0, 0, 1000, d3 ? "N" : null, 0, "Year-end depreciation", "Region", "North");
            Line(ws, 12, first + 1, date, "ADJ2", "Accrued expenses", "405", 2, 230, 0, d3 ? "G" : null, 30, "Accrual of audit fee", null, null);
            Line(ws, 13, null, null, null, "Accruals", "810", 0, 0, 230, d3 ? "N" : null, 0, "Accrual of audit fee", null, null);
            Line(ws, 15, first + 2, date, "ADJ3", "Sales", "200", 0, 0, 575, d3 ? "G" : null, -75, "Sales not invoiced", null, null);
            Line(ws, 16, null, null, null, "Accounts receivable", "610", 0, 575, 0, d3 ? "N" : null, 0, "Sales not invoiced", null, null);
        }

        private static void Line(IXLWorksheet ws, int row, int? no, DateTime? date, string reference, string description, string code,
            double qty, double debit, double credit, string gstCode, double gst, string narration, string tracking, string option)
        {
            bool d3 = ws.Name == "D3";
            if (date.HasValue) ws.Cell(row, 2).Value = date.Value;
            ws.Cell(row, 3).Value = description;
            if (no.HasValue) ws.Cell(row, 6).Value = no.Value;
            if (reference != null) ws.Cell(row, 7).Value = reference;
            ws.Cell(row, 8).Value = code;
            if (qty != 0) ws.Cell(row, 9).Value = qty;
            if (debit != 0) ws.Cell(row, 10).Value = debit;
            if (credit != 0) ws.Cell(row, 11).Value = credit;
            if (!d3)
            {
                ws.Cell(row, 12).Value = narration;
                return;
            }
            ws.Cell(row, 12).Value = gstCode;
            if (gst != 0) ws.Cell(row, 13).Value = gst;
            ws.Cell(row, 14).Value = narration;
            if (tracking != null)
            {
                ws.Cell(row, 15).Value = tracking;
                ws.Cell(row, 16).Value = option;
            }
        }
    }
}
