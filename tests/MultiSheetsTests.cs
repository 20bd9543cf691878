/*
 * xUnit tests for the multi-sheet and lead-sheet code. They reuse OpenAttached, Cell, Text and
 * Hidden from LetterSheetsTests through a static import. Each test opens an attached workpaper and
 * calls ShowMultiSheets, ShowSheet, NSheet, FSheet or hyperlink and ribbon clicks inside
 * WithDialogs. It then pins exact formula texts, defined-name addresses and hidden rows. Most
 * tests also require that no collected dialog text contains "error".
 */
using System;
using System.Linq;
using AddinExpress.MSO;
using ExcelStandIn;
using LorraRex;
using Microsoft.Office.Interop.Excel;
using Range = Microsoft.Office.Interop.Excel.Range;
using Xunit;
using static LorraRex.Tests.LetterSheetsTests;

namespace LorraRex.Tests
{
    // The shareholdings (Q4/Q4b) and the multi-sheets with their lead sheets (N1/N2 → N, P1 → P, R1 → R and
    // Land Rich Entities, F1 → Hidden): added through ShowMultiSheets / ShowSheet as the Workbench adds them, then
    // changed and linked through EWSEvents and the ribbon's Add Row.
    public class MultiSheetsTests
    {
        // OpenAttached, Cell, Text and Hidden are the letter sheets' tests' own.
        private static Worksheet Sheet(WorkbookClass wb, string sheet) => (Worksheet)wb.Worksheets[sheet];

        /// <summary>
        /// Cell is given a defined name here rather than an address. The result is the absolute
        /// address, such as "$B$6:$F$8", so the expected strings carry $ signs.
        /// </summary>
        private static string Address(WorkbookClass wb, string sheet, string name) => Cell(wb, sheet, name).Address[true, true];

        /// <summary>
        /// The asserts describe the state after the whole sequence. Q4 gains Change and Closing
        /// shares headings with column D hidden, and Q4b gains Prior years with F4 linked to
        /// Q4!$E$4. Add Row grows rExpand1 to three rows, and rExpand1Link moves to $B$8.
        /// </summary>
        [Fact]
        public void ShareholdingChangesPriorYearsAndAddedRowsReachTheRegister()
        {
            using (var session = new AddinSession())
            {
                var wb = OpenAttached(session);
                session.WithDialogs(() =>
                {
                    session.Module.ShowSheet("Q4");
                    session.AttachAsLicensed(); // the workpaper was prepared again when the store's workbook closed
                    session.Excel.ClickHyperlink("Q4", "D3");
                    session.Excel.ClickHyperlink("Q4b", "B3");
                    // C6 lies inside the rows that rExpand1 covers after Add Row ($B$6:$F$8).
                    session.Excel.SelectRange("Q4", "C6");
                    session.Control<ADXRibbonButton>("btnAddRow").Click();
                });
                Assert.Equal("Change", Text(wb, "Q4", "E5"));
                Assert.Equal("Closing shares", Text(wb, "Q4", "F5"));
                Assert.True((bool)Cell(wb, "Q4", "D1").EntireColumn.Hidden);
                Assert.Equal("Prior years", Text(wb, "Q4b", "D5"));
                Assert.Equal("=Q4!$E$4", Cell(wb, "Q4b", "F4").Formula);
                Assert.Equal("$B$6:$F$8", Address(wb, "Q4", "rExpand1"));
                Assert.Equal("$B$8", Address(wb, "Q4b", "rExpand1Link"));
                // Dialogs are recorded as strings, so any message mentioning "error" fails the
                // test.
                Assert.DoesNotContain(session.Dialogs, d => d.Contains("error"));
            }
        }

        /// <summary>
        /// Each sheet gets one row on N, with N1's rows at 5–6 and N2's at 10–11. The formulas are
        /// pinned verbatim, including which sheet names appear quoted.
        /// </summary>
        [Fact]
        public void CurrentAccountsGetOneRowEachOnTheLeadSheetN()
        {
            using (var session = new AddinSession())
            {
                var wb = OpenAttached(session);
                session.WithDialogs(() =>
                {
                    session.Module.ShowMultiSheets("N1", 2, 1);
                    session.Module.ShowMultiSheets("N2", 2, 1);
                });
                Assert.Equal(new[] { "N1.1", "N1.2" }, new[] { "B5", "B6" }.Select(a => Text(wb, "N", a)));
                Assert.Equal("=IFERROR(N1.2!rAccountName,\"\")", Cell(wb, "N", "C6").Formula);
                Assert.Equal("=IFERROR(N1.2!rClosingBal,\"\")", Cell(wb, "N", "D6").Formula);
                Assert.Equal(new[] { "N2.1", "N2.2" }, new[] { "B10", "B11" }.Select(a => Text(wb, "N", a)));
                Assert.Equal("=IFERROR('N2.2'!rClosingBal,\"\")", Cell(wb, "N", "D11").Formula);
                // a sheet already on the lead sheet keeps its one row
                session.WithDialogs(() => new NSheet("N").AddNewRowForSheetN("N1.2", "N1"));
                // rN1Summary stays $B$4:$B$7, four rows, as after the two ShowMultiSheets calls,
                // so the repeated AddNewRowForSheetN inserted no third row.
                Assert.Equal("$B$4:$B$7", Address(wb, "N", "rN1Summary"));
                Assert.DoesNotContain(session.Dialogs, d => d.Contains("error"));
            }
        }

        /// <summary>
        /// One P1 copy puts its row at P!6, with Lender read into column C and Term into column H
        /// through IFERROR.
        /// </summary>
        [Fact]
        public void HirePurchaseP1GetsItsRowOnTheLeadSheetP()
        {
            using (var session = new AddinSession())
            {
                var wb = OpenAttached(session);
                session.WithDialogs(() => session.Module.ShowMultiSheets("P1", 1, 0));
                Assert.Equal("P1.1", Text(wb, "P", "B6"));
                Assert.Equal("=IFERROR('P1.1'!Lender,\"\")", Cell(wb, "P", "C6").Formula);
                Assert.Equal("=IFERROR('P1.1'!Term,\"\")", Cell(wb, "P", "H6").Formula);
            }
        }

        /// <summary>
        /// After R1 gets two copies, R's property 2 column (E) reads 'R1.2''s names. Clicking R!B4
        /// with "Portfolio" in C3 ends on the Land Rich Entities sheet with a property 2 block.
        /// </summary>
        [Fact]
        public void RentalPropertyGetsItsColumnOnRAndItsOwnersOnLandRich()
        {
            using (var session = new AddinSession())
            {
                var wb = OpenAttached(session);
                session.WithDialogs(() =>
                {
                    session.Module.ShowMultiSheets("R1", 2, 1);
                    session.AttachAsLicensed();
                    session.Excel.SetCell("R", "C3", "Portfolio");
                    session.Excel.ClickHyperlink("R", "B4");
                });
                Assert.Equal("=IFERROR(IF('R1.2'!rPropertyName=\"\",\"Property 2\",'R1.2'!rPropertyName),\"\")", Cell(wb, "R", "E18").Formula);
                Assert.Equal("=IFERROR(IF(E10=\"R\",'R1.2'!rNetIncome,\"\"),\"\")", Cell(wb, "R", "E19").Formula);
                // On R itself, rPropertyName resolves to an empty cell at $F$18.
                Assert.Equal("", Cell(wb, "R", "rPropertyName").Formula);
                Assert.Equal("$F$18", Address(wb, "R", "rPropertyName"));
                Assert.False(Hidden(wb, "R", "A20"));
                Assert.False(Hidden(wb, "R", "A6"));
                Assert.True(Hidden(wb, "R", "A7"));
                Assert.Equal("Land Rich Entities", ((Worksheet)session.Excel.ActiveSheet).Name);
                // Column E, where property 2 sits on R, is column 5.
                Assert.Equal("5", Text(wb, "Land Rich Entities", "rLR_Calc_Column"));
                Assert.Equal("$A$16:$F$18", Address(wb, "Land Rich Entities", "rLR_Property2"));
                Assert.Equal("=B13", Cell(wb, "Land Rich Entities", "B17").Formula);
                Assert.True(Hidden(wb, "Land Rich Entities", "A19"));
                Assert.DoesNotContain(session.Dialogs, d => d.Contains("error"));
                // the column inserted for property 2 left R1.x's own names on their sheets: R shows property 2
                Assert.Equal(new[] { "12 Sample Street", "15000", "24000", "9000" }, new[] { "E18", "E19", "E20", "E21" }.Select(a => Text(wb, "R", a)));
                // Each copy's sheet-scoped rPropertyName keeps its own target: C3 on R1.1 and C4
                // on R1.2.
                Assert.Equal("='R1.1'!$C$3", Sheet(wb, "R1.1").Names.Item("rPropertyName").RefersTo);
                Assert.Equal("=R1.2!$C$4", Sheet(wb, "R1.2").Names.Item("rPropertyName").RefersTo);
                // The last used ErrorLog row is recorded so that setting the owner count to 3 can
                // be shown to log nothing.
                int logged = wb.XL.Worksheet("ErrorLog").LastRowUsed().RowNumber();
                session.WithDialogs(() => session.Excel.SetCell("Land Rich Entities", "C3", "3"));
                Assert.Equal(logged, wb.XL.Worksheet("ErrorLog").LastRowUsed().RowNumber());
                // Three owners make the owner list five rows (6–10), as in the owner-count test.
                Assert.Equal("$A$6:$F$10", Address(wb, "Land Rich Entities", "rLR_OwnerList"));
            }
        }

        /// <summary>
        /// The six names go to E22 onward, one row each, so i = 2 puts rOtherInterest at $E$24. The
        /// linked formula must be written there and read 'R1.2'!rOtherInterest.
        /// </summary>
        [Fact]
        public void RentalPropertyOtherInterestReadsItsOwnOtherInterest()
        {
            using (var session = new AddinSession())
            {
                var wb = OpenAttached(session);
                string[] names = { "rIncomeOther", "rTotalInterest", "rOtherInterest", "rIncomeOtherNI", "rRentalIncomeNI", "rRentalExpensesNI" };
                for (int i = 0; i < names.Length; i++)
                    Sheet(wb, "R").Names.Add(names[i], $"=R!$E${22 + i}");
                session.WithDialogs(() => session.Module.ShowMultiSheets("R1", 2, 1));
                Assert.Equal("=IFERROR(IF(E10=\"R\",'R1.2'!rOtherInterest,\"\"),\"\")", Cell(wb, "R", "E24").Formula);
            }
        }

        [Fact]
        public void LeadSheetRowsReadARenamedSheetWithASpaceInItsName()
        {
            using (var session = new AddinSession())
            {
                var wb = OpenAttached(session);
                session.WithDialogs(() =>
                {
                    session.Module.ShowMultiSheets("F1", 1, 0);
                    session.Module.ShowMultiSheets("N1", 2, 1);
                });
                // The new names contain a space, so any formula reaching them must quote the sheet
                // name.
                Sheet(wb, "F1.1").Name = "F1 Main";
                Sheet(wb, "N1.2").Name = "N1 Loan";
                // The value is set through the renamed sheet's own nameBank, so F!C7 showing it
                // proves the new row reads the renamed sheet.
                Cell(wb, "F1 Main", "nameBank").Value2 = "Main account";
                session.WithDialogs(() =>
                {
                    new FSheet("F").AddNewRowForSheet("F1 Main");
                    new NSheet("N").AddNewRowForSheetN("N1 Loan", "N1");
                });
                Assert.Equal("Main account", Text(wb, "F", "C7"));
                // The expected text is already on the copied N1 sheet; the test only checks that
                // the renamed copy is reached.
                Assert.Equal("J Shareholder", Text(wb, "N", "C7"));
            }
        }

        /// <summary>
        /// With three owners, each block shown has five rows. Property 1 spans 26–30 and its B29
        /// refers to B17. Going back to one owner leaves property 1 three rows long (20–22) with
        /// B21 referring to B13.
        /// </summary>
        [Fact]
        public void LandRichOwnerCountGrowsAndShrinksEveryOwnerBlock()
        {
            using (var session = new AddinSession())
            {
                var wb = OpenAttached(session);
                session.WithDialogs(() => session.Excel.SetCell("Land Rich Entities", "C3", "3"));
                Assert.Equal("$A$6:$F$10", Address(wb, "Land Rich Entities", "rLR_OwnerList"));
                Assert.Equal("$A$14:$F$18", Address(wb, "Land Rich Entities", "rLR_Owner"));
                Assert.Equal("$A$26:$F$30", Address(wb, "Land Rich Entities", "rLR_Property1"));
                Assert.Equal("=B17", Cell(wb, "Land Rich Entities", "B29").Formula);
                session.WithDialogs(() => session.Excel.SetCell("Land Rich Entities", "C3", "1"));
                Assert.Equal("$A$20:$F$22", Address(wb, "Land Rich Entities", "rLR_Property1"));
                Assert.Equal("=B13", Cell(wb, "Land Rich Entities", "B21").Formula);
            }
        }

        /// <summary>
        /// The row for F1.1 is found by scanning Hidden!B1:B200; First throws and fails the test if
        /// no row carries the name. Writing 46 to F1.1!C9 and recalculating shows that value
        /// reaching the Hidden row's ODGST column.
        /// </summary>
        [Fact]
        public void BankReconciliationGstFormulasGoToItsHiddenRow()
        {
            using (var session = new AddinSession())
            {
                var wb = OpenAttached(session);
                session.WithDialogs(() => session.Module.ShowMultiSheets("F1", 1, 0));
                int row = Enumerable.Range(1, 200).First(r => Text(wb, "Hidden", "B" + r) == "F1.1");
                Assert.Equal("=iferror('F1.1'!ODGST,0)", Cell(wb, "Hidden", "N" + row).Formula);
                Assert.Equal("=iferror('F1.1'!UCGST,0)", Cell(wb, "Hidden", "O" + row).Formula);
                Cell(wb, "F1.1", "C9").Value2 = 46;
                session.Excel.CalculateFull();
                Assert.Equal(46.0, Convert.ToDouble(Cell(wb, "Hidden", "N" + row).Value2));
            }
        }

        /// <summary>
        /// O1 gets two copies and P2 one. Clicking each copy's B2 link must log a macro run by name
        /// and must not produce "Reference isn't valid".
        /// </summary>
        [Fact]
        public void GoalSeekLinksOnRenamedCopiesReachTheirMacros()
        {
            using (var session = new AddinSession())
            {
                var wb = OpenAttached(session);
                session.WithDialogs(() =>
                {
                    session.Module.ShowMultiSheets("O1", 2, 0);
                    session.Module.ShowMultiSheets("P2", 1, 0);
                    session.AttachAsLicensed();
                    session.Excel.ClickHyperlink("O1.2", "B2");
                    session.Excel.ClickHyperlink("P2.1", "B2");
                });
                string output = session.Output.ToString();
                Assert.Contains("Run: GoalSeekO1(", output);
                Assert.Contains("Run: GoalSeek(", output);
                Assert.DoesNotContain("Reference isn't valid", output);
            }
        }
    }
}
