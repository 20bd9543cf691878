// The multi-sheets' part of the samples: the EWS workpaper gains the Hidden rows of N, N1, N2, P1, R, R1, and the lead
// sheets N (current accounts) and R (rental properties) with R2 and Land Rich Entities, each already holding the
// rolled N1.1, N2.1 and R1.1 that the roll forward's part adds; the sheet store gains N1, N2, P1 and R1. The action
// links of the numbered templates O1 and P2 are saved pointing at their own cell without a sheet name, as a link
// must that still works once ShowMultiSheets has renamed the copy (O1.1, O1.2, ...).
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using ClosedXML.Excel;
using static SamplesMake.Program;
using static SamplesMake.LetterSheets;

namespace SamplesMake
{
    public static class MultiSheets
    {
        // SheetType/TabName, SheetTitle, OnOff, Index, Section, MultiSheet, FileName
        private static readonly object[][] HiddenRows =
        {
            new object[] { "P1", "Hire purchase (finance lease)", 0, 32.5, "Liabilities", 1, "P1.xlsm" },
            new object[] { "N", "Current account lead sheet", 1, 33.9, "Liabilities", 0, "N.xlsm" },
            new object[] { "N1", "Shareholder current account", 0, 34, "Liabilities", 1, "N1.xlsm" },
            new object[] { "N2", "Other current account", 0, 35, "Liabilities", 1, "N2.xlsm" },
            new object[] { "R", "Rental lead sheet", 1, 54, "Tax", 0, "R.xlsm" },
            new object[] { "R1", "Rental property", 0, 55, "Tax", 1, "R1.xlsm" },
            new object[] { "R2", "Rental tax form information", 1, 55.5, "Tax", 0, "R.xlsm" },
            new object[] { "Land Rich Entities", "Land rich entities", 1, 56, "Tax", 0, "R.xlsm" },
        };

        // Runs before the roll forward's part, which adds the rolled N1.1, N2.1 and R1.1 and only the names still missing.
        public static void Extend(XLWorkbook wb)
        {
            IXLWorksheet hidden = wb.Worksheet("Hidden");
            AddHiddenRows(hidden, HiddenRows);

            // N: the current accounts lead sheet, a row for N1.1 and one for N2.1, each summary with a blank last row.
            IXLWorksheet n = Sheet(wb, "N", "N Current accounts lead sheet");
            n.Cell("B4").Value = "W/P ref";
            n.Cell("C4").Value = "Account";
            n.Cell("D4").Value = "Balance";
            Local(n, "colWpRef", "$B$4");
            Local(n, "colN1Name", "$C$4");
            Local(n, "colN1Balance", "$D$4");
            n.Cell("B5").Value = "N1.1";
            Local(n, "rN1Summary", "$B$4:$B$6");
            n.Cell("B8").Value = "Other current accounts";
            n.Cell("B9").Value = "N2.1";
            Local(n, "rN2Summary", "$B$8:$B$10");

            // R: labels in C, property 1 (R1.1) in D, the template property column E that R1.x copies, total F;
            // by-property losses shown.
            IXLWorksheet r = Sheet(wb, "R", "R Rental properties");
            r.Cell("B3").Value = "Calculation method";
            r.Cell("C3").Value = "By property";
            r.Cell("C3").Style.Protection.Locked = false;
            Local(r, "rCalcMethod", "$C$3");
            Link(r.Cell("B4")).Value = "View Land Rich Entites sheet";
            string[] losses = { "rPriorLossesPortfolio", "rPriorLossesByProperty", "rLossesUtilisedPortfolio", "rLossesUtilisedByProperty" };
            string[] lossCells = { "$A$6:$E$6", "$C$7:$E$7", "$A$8:$E$8", "$C$9:$E$9" };
            for (int i = 0; i < losses.Length; i++)
            {
                r.Cell(6 + i, 2).Value = losses[i].Substring(1);
                Local(r, losses[i], lossCells[i]);
            }
            r.Row(6).Hide();
            r.Row(8).Hide();
            r.Cell("C10").Value = "Include?";
            r.Cell("D10").Value = "R";
            r.Cell("E10").Value = "R";
            Local(r, "rIncludeProperty", "$E$10");
            string[] labels = { "Property", "Net income", "Rental income", "Rental expenses" };
            string[] names = { "rPropertyName", "rNetIncome", "rRentalIncome", "rRentalExpenses" };
            for (int i = 0; i < labels.Length; i++)
            {
                r.Cell(18 + i, 3).Value = labels[i];
                Local(r, names[i], $"$E${18 + i}");
            }
            r.Cell("D18").Value = "Property 1";
            r.Cell("F18").Value = "Total";
            r.Rows(20, 21).Hide();
            Sheet(wb, "R2", "R2 Rental tax form information");

            // Land Rich Entities: one owner; each block is a heading, the owner rows and a hidden last row; the template
            // property block (rLR_Property) and property 1's block.
            IXLWorksheet lr = Sheet(wb, "Land Rich Entities", "Land Rich Entities");
            lr.Cell("B3").Value = "Number of owners";
            lr.Cell("C3").Value = 1;
            lr.Cell("C3").Style.Protection.Locked = false;
            Local(lr, "rOwnerCount", "$C$3");
            lr.Cell("B4").Value = "Calculation type";
            lr.Cell("C4").Value = "By property";
            Local(lr, "rLR_CalcType", "$C$4");
            lr.Cell("B5").Value = "Calculation column";
            Local(lr, "rLR_Calc_Column", "$C$5");
            Block(lr, 6, "Owner list", "rLR_OwnerList", "rOwnerListEnd");
            lr.Cell("B7").Value = "Owner One Ltd";
            lr.Cell("C7").Value = 0.5;
            lr.Cell("B10").Value = "Portfolio";
            Local(lr, "rLR_Portfolio", "$A$10:$F$10");
            lr.Cell("B11").Value = "By property";
            Local(lr, "rLR_ByProperty", "$A$11:$F$11");
            Block(lr, 12, "Owners", "rLR_Owner", "rLR_OwnerEnd");
            lr.Cell("B13").Value = "Owner One Ltd";
            lr.Cell("C13").Value = 0.5;
            Block(lr, 16, "Property", "rLR_Property", "rLR_NewOwner");
            lr.Rows(16, 17).Hide();
            Block(lr, 20, "Property 1", "rLR_Property1", "rLR_NewOwner1");
            lr.Cell("B21").FormulaA1 = "B13";
            lr.Cell("C21").FormulaA1 = "C13";
        }

        // A heading row, one owner row and the template last row (hidden).
        private static void Block(IXLWorksheet ws, int first, string heading, string name, string endName)
        {
            ws.Cell(first, 2).Value = heading;
            Local(ws, name, $"$A${first}:$F${first + 2}");
            Local(ws, endName, $"$A${first + 2}:$F${first + 2}");
            ws.Row(first + 2).Hide();
        }

        public static void MakeStore(string store)
        {
            Relink(Path.Combine(store, "O1.xlsm"));
            Relink(Path.Combine(store, "P2.xlsm"));
            Save(Template("N1", "N1 Shareholder current account", n1 =>
            {
                Account(n1, "J Shareholder", 1500);
                Local(n1, "rN1V2", "$C$6");
            }), Path.Combine(store, "N1.xlsm"));
            Save(Template("N2", "N2 Other current account", n2 => Account(n2, "Related Trust", -400)), Path.Combine(store, "N2.xlsm"));
            Save(Template("P1", "P1 Hire purchase", p1 =>
            {
                string[] names = { "Lender", "Interest", "Balance", "Unexpired", "Current", "Term" };
                for (int i = 0; i < names.Length; i++)
                {
                    p1.Cell(4 + i, 2).Value = names[i];
                    Local(p1, names[i], $"$C${4 + i}");
                }
                p1.Cell("C4").Value = "Sample Finance";
            }), Path.Combine(store, "P1.xlsm"));
            Save(Template("R1", "R1 Rental property", r1 =>
            {
                string[] names = { "rPropertyName", "rNetIncome", "rRentalIncome", "rRentalExpenses" };
                for (int i = 0; i < names.Length; i++)
                {
                    r1.Cell(4 + i, 2).Value = names[i].Substring(1);
                    Local(r1, names[i], $"$C${4 + i}");
                }
                r1.Cell("C4").Value = "12 Sample Street";
                r1.Cell("C5").FormulaA1 = "C6-C7";
                r1.Cell("C6").Value = 24000;
                r1.Cell("C7").Value = 9000;
            }), Path.Combine(store, "R1.xlsm"));
        }

        private static void Account(IXLWorksheet ws, string name, double balance)
        {
            ws.Cell("B4").Value = "Account name";
            ws.Cell("C4").Value = name;
            Local(ws, "rAccountName", "$C$4");
            ws.Cell("B5").Value = "Closing balance";
            ws.Cell("C5").Value = balance;
            Local(ws, "rClosingBal", "$C$5");
        }

        /// <summary>
        /// The action links of a numbered template, saved pointing at their own cell without the template's sheet name
        /// (ClosedXML always writes one), so they still point at their cell on a renamed copy.
        /// </summary>
        private static void Relink(string path)
        {
            using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Update))
                foreach (ZipArchiveEntry entry in zip.Entries.Where(e => e.FullName.StartsWith("xl/worksheets/sheet")).ToList())
                {
                    string xml;
                    using (var reader = new StreamReader(entry.Open())) xml = reader.ReadToEnd();
                    string relinked = Regex.Replace(xml, "location=\"[^\"!]*!", "location=\"");
                    if (relinked == xml) continue;
                    string name = entry.FullName;
                    entry.Delete();
                    using (var writer = new StreamWriter(zip.CreateEntry(name).Open())) writer.Write(relinked);
                }
        }

        private static XLWorkbook Template(string name, string title, Action<IXLWorksheet> fill)
        {
            XLWorkbook wb = new XLWorkbook();
            IXLWorksheet ws = wb.AddWorksheet(name);
            ws.Cell("A1").Value = title;
            Local(ws, "STATUS", "$Z$1");
            ws.Cell("B2").Value = "Sheet";
            Local(ws, "SheetRef", "$C$2");
            fill(ws);
            return wb;
        }
    }
}
