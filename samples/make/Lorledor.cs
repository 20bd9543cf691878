// The LORLEDOR workpaper's statement sheet: a livestock trading statement with the named ranges the add-in's
// "Copy Report" link reads (sections, totals, quantity reconciliation, and the six value columns).
using ClosedXML.Excel;

namespace SamplesMake
{
    public static class Lorledor
    {
        /// <summary>
        /// Adds the Livestock sheet and names each block through Name. Totals and surpluses are
        /// formulas over the rows Line writes, so moving a row means updating its SUM bounds, the
        /// references in rows 14 and 22 to 32, and the name that covers it.
        /// </summary>
        public static void Extend(XLWorkbook wb)
        {
            IXLWorksheet ws = wb.AddWorksheet("Livestock");
            ws.Cell("A1").Value = "Livestock trading";
            ws.Cell("A2").Value = "Copy Report";
            ws.Cell("A2").SetHyperlink(new XLHyperlink("'Livestock'!A2"));
            // A2 is the only cell here left unlocked when Protect runs at the end.
            ws.Cell("A2").Style.Protection.Locked = false;

            // Column headings; the c* names give the columns of the values.
            string[] heads = { "", "2026 Qty", "2026 Avg Price", "2026 $", "2025 Qty", "2025 Avg Price", "2025 $" };
            for (int c = 0; c < heads.Length; c++)
                ws.Cell(4, c + 1).Value = heads[c];
            // Each column name covers one heading cell in row 4. For example, cTYVal is D4, column
            // 4 of every row range below.
            Name(ws, "cTYQty", "$B$4");
            Name(ws, "cTYAvg", "$C$4");
            Name(ws, "cTYVal", "$D$4");
            Name(ws, "cLYQty", "$E$4");
            Name(ws, "cLYAvg", "$F$4");
            Name(ws, "cLYVal", "$G$4");

            ws.Cell("A5").Value = "Sales";
            Line(ws, 6, "Mixed age cows", 40, 48000, 35, 38500);
            Line(ws, 7, "Rising 2 year heifers", 25, 30000, 20, 22000);
            Line(ws, 8, "Rising 1 year heifers", 0, 0, 0, 0);
            // Row 8 holds only zeros and is hidden, but it stays inside rSales and inside the row
            // 9 SUMs.
            ws.Row(8).Hide();
            Name(ws, "rSales", "$A$6:$G$8");
            // B9 = 40 + 25 + 0 = 65 and D9 = 48000 + 30000 = 78000.
            Total(ws, 9, "Sales total", 6, 8);
            Name(ws, "rSalesTotals", "$A$9:$G$9");

            ws.Cell("A10").Value = "Purchases";
            Line(ws, 11, "Rising 1 year bulls", 3, 4500, 2, 2800);
            Line(ws, 12, "Weaner calves", 10, 4000, 0, 0);
            Name(ws, "rPurchases", "$A$11:$G$12");
            Total(ws, 13, "Purchases total", 11, 12);
            Name(ws, "rPurchasesTotals", "$A$13:$G$13");

            ws.Cell("A14").Value = "Trading surplus";
            // Only the value columns get a surplus: D14 = 78000 - 8500 = 69500 and G14 = 60500 -
            // 2800 = 57700.
            ws.Cell("D14").FormulaA1 = "D9-D13";
            ws.Cell("G14").FormulaA1 = "G9-G13";
            Name(ws, "rTradingSurplus", "$A$14:$G$14");

            // The opening figures (120, 149550) equal last year's total closing stock in E22 and
            // G22 (90+27+3, 112500+28350+8700).
            Line(ws, 16, "Opening stock on hand", 120, 149550, 115, 140000);
            Name(ws, "rOpeningStock", "$A$16:$G$16");

            ws.Cell("A17").Value = "Closing stock on hand";
            Line(ws, 18, "Mixed age cows", 80, 104000, 90, 112500);
            Line(ws, 19, "Rising 2 year heifers", 25, 27500, 27, 28350);
            Name(ws, "rClosingStockNSC", "$A$18:$G$19");
            // Row 20 stays blank, so row 22 adds rows 18, 19 and 21 one by one instead of using a
            // SUM range: B22 = 80 + 25 + 4 = 109 and D22 = 143500.
            Line(ws, 21, "Breeding bulls", 4, 12000, 3, 8700);
            Name(ws, "rClosingStockHerd", "$A$21:$G$21");
            ws.Cell("A22").Value = "Total closing stock";
            foreach (string col in new[] { "B", "D", "E", "G" })
                ws.Cell(col + "22").FormulaA1 = $"{col}18+{col}19+{col}21";
            Name(ws, "rClosingStockTotals", "$A$22:$G$22");
            ws.Cell("A23").Value = "Change in stock";
            // This is closing less opening: B23 = 109 - 120 = -11 and D23 = 143500 - 149550 =
            // -6050.
            foreach (string col in new[] { "B", "D", "E", "G" })
                ws.Cell(col + "23").FormulaA1 = $"{col}22-{col}16";
            Name(ws, "rChangeInStock", "$A$23:$G$23");
            ws.Cell("A24").Value = "Herd adjustment";
            ws.Cell("D24").Value = -1500;
            ws.Cell("G24").Value = -800;
            Name(ws, "rHerdAdjustment", "$A$24:$G$24");
            ws.Cell("A25").Value = "Gross surplus";
            // The herd adjustment is entered as a negative, so it is added here: D25 = 69500 -
            // 6050 - 1500 = 61950.
            ws.Cell("D25").FormulaA1 = "D14+D23+D24";
            ws.Cell("G25").FormulaA1 = "G14+G23+G24";
            Name(ws, "rGrossSurplus", "$A$25:$G$25");

            // Reconciliation of quantities: closing = opening - sales - deaths + purchases + natural increase.
            ws.Cell("A27").Value = "Opening";
            ws.Cell("B27").FormulaA1 = "B16";
            ws.Cell("E27").FormulaA1 = "E16";
            ws.Cell("A28").Value = "Sales";
            ws.Cell("B28").FormulaA1 = "B9";
            ws.Cell("E28").FormulaA1 = "E9";
            ws.Cell("A29").Value = "Deaths";
            ws.Cell("B29").Value = 2;
            ws.Cell("E29").Value = 3;
            ws.Cell("A30").Value = "Purchases";
            ws.Cell("B30").FormulaA1 = "B13";
            ws.Cell("E30").FormulaA1 = "E13";
            ws.Cell("A31").Value = "Natural increase";
            // Natural increase is the balancing figure: B31 = 109 - 120 + 65 + 2 - 13 = 43, and
            // 120 - 65 - 2 + 13 + 43 gives back the closing 109.
            ws.Cell("B31").FormulaA1 = "B32-B27+B28+B29-B30";
            ws.Cell("E31").FormulaA1 = "E32-E27+E28+E29-E30";
            ws.Cell("A32").Value = "Closing";
            ws.Cell("B32").FormulaA1 = "B22";
            ws.Cell("E32").FormulaA1 = "E22";
            // The array order must match rows 27 to 32. For example, i = 4 gives rRecNI on
            // $A$31:$G$31.
            string[] rec = { "rRecOpening", "rRecSales", "rRecDeaths", "rRecPurchases", "rRecNI", "rRecClosing" };
            for (int i = 0; i < rec.Length; i++)
                Name(ws, rec[i], $"$A${27 + i}:$G${27 + i}");

            ws.Protect();
        }

        private static void Name(IXLWorksheet ws, string name, string address)
        {
            // The name is scoped to the sheet, and the sheet name is quoted in the reference, e.g.
            // 'Livestock'!$B$4.
            ws.DefinedNames.Add(name, $"'{ws.Name}'!{address}");
        }

        // A line: label, this year's and last year's quantity and value; the average price is value / quantity.
        private static void Line(IXLWorksheet ws, int row, string label, int tyQty, int tyVal, int lyQty, int lyVal)
        {
            ws.Cell(row, 1).Value = label;
            ws.Cell(row, 2).Value = tyQty;
            // The IF gives 0 instead of a division error on a zero quantity, as on row 8; row 6
            // gives 48000 / 40 = 1200.
            ws.Cell(row, 3).FormulaA1 = $"IF(B{row}=0,0,D{row}/B{row})";
            ws.Cell(row, 4).Value = tyVal;
            ws.Cell(row, 5).Value = lyQty;
            ws.Cell(row, 6).FormulaA1 = $"IF(E{row}=0,0,G{row}/E{row})";
            ws.Cell(row, 7).Value = lyVal;
        }

        private static void Total(IXLWorksheet ws, int row, string label, int from, int to)
        {
            ws.Cell(row, 1).Value = label;
            // Only the quantity and value columns are summed, over rows from to to inclusive; the
            // average columns stay blank on total rows.
            foreach (string col in new[] { "B", "D", "E", "G" })
                ws.Cell($"{col}{row}").FormulaA1 = $"SUM({col}{from}:{col}{to})";
        }
    }
}
