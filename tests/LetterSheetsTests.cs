/*
 * Drives the letter and workpaper sheets' own handlers through the add-in: hyperlink clicks, cell
 * changes and sheet activation, plus direct calls on sheet classes and on the module's multi-sheet
 * code. Results are checked through the output log of relayed macro runs, the dialogs shown, cell
 * text and formulas, and the hidden state of rows, columns and sheets. The four static helpers
 * open and attach a workbook and read a cell, its text or its row's hidden flag. When a test needs
 * state without setting off handlers, it writes cells with EnableEvents off and turns events back
 * on before the action under test.
 */
using System;
using System.IO;
using System.Linq;
using AddinExpress.MSO;
using ExcelStandIn;
using LorraRex;
using Microsoft.Office.Interop.Excel;
using Range = Microsoft.Office.Interop.Excel.Range;
using Xunit;

namespace LorraRex.Tests
{
    // The letter sheets: their own handlers reached through EWSEvents (activate, change, hyperlink),
    // the lead-sheet rows written when multi-sheets are added, and the rules the handlers rest on.
    public class LetterSheetsTests
    {
        /// <summary>
        /// Attaching after Open is the order every test here relies on, and the workbook is
        /// returned so cells can be read without going through the session.
        /// </summary>
        internal static WorkbookClass OpenAttached(AddinSession session)
        {
            var wb = session.Open();
            session.AttachAsLicensed();
            return wb;
        }

        /// <summary>
        /// The sheet is looked up by name and cast to Worksheet, so a missing sheet fails at this
        /// point.
        /// </summary>
        internal static Range Cell(WorkbookClass wb, string sheet, string address) => ((Worksheet)wb.Worksheets[sheet]).Range[address];

        /// <summary>
        /// Convert.ToString turns an empty cell's null Value2 into an empty string, so text
        /// comparisons never meet null.
        /// </summary>
        internal static string Text(WorkbookClass wb, string sheet, string address) => Convert.ToString(Cell(wb, sheet, address).Value2);

        /// <summary>
        /// The bool cast works because the lookup is always a single cell, whose EntireRow is one
        /// row.
        /// </summary>
        internal static bool Hidden(WorkbookClass wb, string sheet, string address) => (bool)Cell(wb, sheet, address).EntireRow.Hidden;

        [Fact]
        public void LetterLinksAndChangesRelayToTheWorkbooksMacros()
        {
            using (var session = new AddinSession())
            {
                var wb = OpenAttached(session);
                session.WithDialogs(() =>
                {
                    // An A2 link and change, a V3 link and an A2t link are each relayed to their
                    // workbook macro, and the A2t link also unhides IR6B.
                    session.Excel.ClickHyperlink("A2", "B3");
                    session.Excel.SetCell("A2", "C5", "The Directors");
                    session.Excel.ClickHyperlink("V3", "B3");
                    session.Excel.ClickHyperlink("A2t", "B3");
                });
                string output = session.Output.ToString();
                Assert.Contains("Run: A2Export(", output);
                Assert.Contains("Run: A2Change(", output);
                Assert.Contains("Run: NilTaxableIncome(", output);
                Assert.Equal(XlSheetVisibility.xlSheetVisible, ((Worksheet)wb.Worksheets["IR6B"]).Visible);
            }
        }

        [Fact]
        public void ClientQueriesAreSortedAndTheUnresolvedOnesMailedThroughOutlook()
        {
            using (var session = new AddinSession())
            {
                var wb = OpenAttached(session);
                var console = Console.Out;
                var mail = new StringWriter();
                // Console output is captured because the mail text is written there, and the
                // finally block restores the original writer even when an action throws.
                Console.SetOut(mail);
                try
                {
                    session.WithDialogs(() =>
                    {
                        session.Excel.ActivateSheet("A3");
                        // G2 builds the mail from the unresolved queries only, numbered and joined
                        // with <br/>, so the dividends query is left out.
                        session.Excel.ClickHyperlink("A3", "G2");
                        session.Excel.ClickHyperlink("A3", "G3");
                    });
                }
                finally { Console.SetOut(console); }
                string text = mail.ToString();
                Assert.Contains("Subject: Sample Accountants - client queries", text);
                Assert.Contains("<br/>1. Please send the power accounts<br/>2. Explain the loan from the shareholder", text);
                Assert.DoesNotContain("dividends", text);
                // After G2 the references in A5:A7 are in ascending order, and H3 then re-sorts
                // them by another key, giving Q1, A2, V2.
                Assert.Equal(new[] { "A2", "Q1", "V2" }, new[] { "A5", "A6", "A7" }.Select(a => Text(wb, "A3", a)));
                session.WithDialogs(() => session.Excel.ClickHyperlink("A3", "H3"));
                Assert.Equal(new[] { "Q1", "A2", "V2" }, new[] { "A5", "A6", "A7" }.Select(a => Text(wb, "A3", a)));
            }
        }

        [Fact]
        public void ReviewPointsSortByTheirSheetAndDateHeaders()
        {
            using (var session = new AddinSession())
            {
                var wb = OpenAttached(session);
                session.WithDialogs(() =>
                {
                    // Both sheets get the same unsorted pair, V2 with the earlier date and A2 with
                    // the later one.
                    foreach (string b2 in new[] { "B2a", "B2c" })
                    {
                        session.Excel.SetCell(b2, "A5", "V2");
                        session.Excel.SetCell(b2, "B5", "2026-05-03");
                        session.Excel.SetCell(b2, "A6", "A2");
                        session.Excel.SetCell(b2, "B6", "2026-05-10");
                    }
                    // G3 sorts by sheet name, putting A2 before V2, and H3 sorts by date, putting
                    // V2 first, so each header gives a different order.
                    session.Excel.ClickHyperlink("B2a", "G3");
                });
                Assert.Equal(new[] { "A2", "V2" }, new[] { "A5", "A6" }.Select(a => Text(wb, "B2a", a)));
                session.WithDialogs(() =>
                {
                    session.Excel.ClickHyperlink("B2a", "H3");
                    session.Excel.ClickHyperlink("B2c", "G3");
                });
                Assert.Equal(new[] { "V2", "A2" }, new[] { "A5", "A6" }.Select(a => Text(wb, "B2a", a)));
                Assert.Equal(new[] { "A2", "V2" }, new[] { "A5", "A6" }.Select(a => Text(wb, "B2c", a)));
                // Sorting B2c as well must raise no error dialog.
                Assert.DoesNotContain(session.Dialogs, d => d.Contains("error"));
            }
        }

        [Fact]
        public void A4CopiesTheGLCodesFromB1WithTheDepreciationCodeAndWritesTheirFormulas()
        {
            using (var session = new AddinSession())
            {
                var wb = OpenAttached(session);
                session.WithDialogs(() =>
                {
                    session.Excel.ActivateSheet("A4");
                    // The B2 link copies the codes from B1 into F6 and F17.
                    session.Excel.ClickHyperlink("A4", "B2");
                    // A code typed into F9 by hand also gets its formula, through the change
                    // handler.
                    session.Excel.SetCell("A4", "F9", "300");
                });
                Assert.Equal("100", Text(wb, "A4", "F6"));
                Assert.Equal("400", Text(wb, "A4", "F17"));
                // The formula's second argument is True for the depreciation code in F6 and False
                // for the other codes.
                Assert.Equal("=MMA_AccountBal($F$6,True,False)", Cell(wb, "A4", "C6").Formula);
                Assert.Equal("=MMA_AccountBal($F$17,False,False)", Cell(wb, "A4", "C17").Formula);
                Assert.Equal("=MMA_AccountBal($F$9,False,False)", Cell(wb, "A4", "C9").Formula);
            }
        }

        [Fact]
        public void A4CopyingTheGLCodesTurnsScreenUpdatingBackOn()
        {
            using (var session = new AddinSession())
            {
                var wb = OpenAttached(session);
                session.Excel.EnableEvents = false; // no codes to copy or to write formulas for
                // The cells cleared are the A4 and B1 code cells and the Setup source cell, so the
                // copy has nothing to work on.
                foreach (var (sheet, cell) in new[] { ("A4", "F7"), ("B1", "F40"), ("Setup", "A1Source6") })
                    Cell(wb, sheet, cell).Value2 = null;
                session.Excel.EnableEvents = true;
                session.WithDialogs(() => session.Excel.ClickHyperlink("A4", "B2"));
                // Screen updating must be back on after the copy, even though it found no codes.
                Assert.True(session.Excel.ScreenUpdating);
            }
        }

        [Fact]
        public void A4ExportsTheIR10BoxesToANewWorkbook()
        {
            using (var session = new AddinSession())
            {
                OpenAttached(session);
                session.WithDialogs(() =>
                {
                    // C5 gets a value first so the export has a figure to carry.
                    session.Excel.SetCell("A4", "C5", "1500");
                    session.Excel.ClickHyperlink("A4", "D2");
                });
                // The export is the most recently opened workbook.
                var export = (Worksheet)session.Excel.OpenWorkbooks.Last().Worksheets[1];
                Assert.Equal("KP1", Convert.ToString(export.Range["A1"].Value2));
                // Box labels KP1 to KP60 fill row 1 across 60 columns, A to BH, and the values go
                // in row 2 below them.
                Assert.Equal("KP60", Convert.ToString(export.Range["BH1"].Value2));
                Assert.Equal("1500", Convert.ToString(export.Range["A2"].Value2));
            }
        }

        [Fact]
        public void A4CodeFillAppendsEachCodeOnce()
        {
            using (var session = new AddinSession())
            {
                var wb = OpenAttached(session);
                session.Excel.EnableEvents = false;
                // F6 starts with 090, so the copied 100 has to be appended after it.
                Cell(wb, "A4", "F6").Value2 = "090";
                session.Excel.EnableEvents = true;
                session.WithDialogs(() =>
                {
                    new A4Sheet("A4").GetCodesFromB1();
                    // The second call must not add 100 again, which leaves 090,100.
                    new A4Sheet("A4").GetCodesFromB1();
                });
                Assert.Equal("090,100", Text(wb, "A4", "F6"));
                Assert.Equal("400", Text(wb, "A4", "F17"));
            }
        }

        [Fact]
        public void ImportGLDataWritesTheA4FormulasForItsCodes()
        {
            using (var session = new AddinSession())
            {
                var wb = session.Open();
                // Clearing the stored tokens forces Import GL to use the value seeded in
                // Hidden!BB60.
                TokenManager.DeleteTokens();
                TokenManager._RefreshToken = null;
                session.Excel.SetCell("Hidden", "BB60", "7c2d5e1a-4b7f-4d7e-9c1a-2f5b8e3d6a01");
                session.AttachAsLicensed();
                // C7 has no formula before the import, so the formula found afterwards came from
                // the import.
                Assert.Null(Cell(wb, "A4", "C7").Value2);
                session.WithDialogs(() => session.Control<ADXRibbonButton>("btnImportGL").Click());
                Assert.Equal("Sample Client Limited", Text(wb, "COA", "A1"));
                Assert.Equal("=MMA_AccountBal($F$7,True,False)", Cell(wb, "A4", "C7").Formula);
            }
        }

        [Fact]
        public void D4WithoutGLDataSaysSoAndSplitsCodesOnTheDefaultSeparator()
        {
            using (var session = new AddinSession())
            {
                var wb = OpenAttached(session);
                session.WithDialogs(() =>
                {
                    session.Excel.ActivateSheet("D4");
                    session.Excel.ClickHyperlink("D4", "B3");
                });
                // Without GL data, the B3 link writes a message starting with No data into B9.
                Assert.StartsWith("No data", Text(wb, "D4", "B9"));
                var d4 = new D4Sheet("D4");
                Assert.Equal("/", d4.SuffixSeparator);
                // Codes are split on /, so 200/01 gives 200 and 1, and a code without the
                // separator gives 0 for its right part.
                Assert.Equal(200, d4.GetLeftPartOfCode_ToLong("200/01"));
                Assert.Equal(1, d4.GetRightPartOfCode_ToLong("200/01"));
                Assert.Equal(0, d4.GetRightPartOfCode_ToLong("200"));
            }
        }

        [Fact]
        public void MultiSheetsGetTheirLeadSheetRowsAndFormulas()
        {
            using (var session = new AddinSession())
            {
                var wb = OpenAttached(session);
                session.WithDialogs(() =>
                {
                    // F1 is given two sheets and O1 one, and each added sheet gets a row on its
                    // lead sheet starting at row 6.
                    session.Module.ShowMultiSheets("F1", 2, 0);
                    session.Module.ShowMultiSheets("O1", 1, 0);
                });
                Assert.Equal(new[] { "F1.1", "F1.2" }, new[] { "B6", "B7" }.Select(a => Text(wb, "F", a)));
                // The expected formulas quote O1.1 but not F1.2, and each IFERROR falls back to an
                // empty string.
                Assert.Equal("=IFERROR(F1.2!nameBank,\"\")", Cell(wb, "F", "C7").Formula);
                Assert.Equal("O1.1", Text(wb, "O", "B6"));
                Assert.Equal("=IFERROR('O1.1'!Lender,\"\")", Cell(wb, "O", "C6").Formula);
                Assert.Equal("=IFERROR('O1.1'!amountOBalance,\"\")", Cell(wb, "O", "H6").Formula);
                Assert.StartsWith("=IFERROR(-INDEX('B1'!A1:W1000,MATCH(\"O1.1\",CLTabName,0)", Cell(wb, "O", "I6").Formula);
                Assert.DoesNotContain(session.Dialogs, d => d.Contains("error"));
            }
        }

        [Fact]
        public void MultiSheetNumbersGoOnFromTheLastAndFewerHideTheRest()
        {
            using (var session = new AddinSession())
            {
                var wb = OpenAttached(session);
                session.WithDialogs(() => session.Module.ShowMultiSheets("F1", 2, 0));
                // The sheet data is read back from the hidden sheet after two F1 sheets exist.
                SheetData data = session.Module.wsWorkpapers.hiddenSheet.RetrieveSheetData("F1");
                // With 4 and 2 as the last arguments, numbering goes on from the existing sheets
                // and gives F1.3 and F1.4.
                var more = new NewSheetMulti(data, "F1", 4, 2);
                more.GetSheetsToAddFromWeb();
                Assert.Equal(new[] { "F1.3", "F1.4" }, more.SheetsToAdd);
                // With 1 and 2 as the last arguments, nothing is added and the second sheet is
                // hidden instead.
                var fewer = new NewSheetMulti(data, "F1", 1, 2);
                session.WithDialogs(() => fewer.GetSheetsToAddFromWeb());
                Assert.Empty(fewer.SheetsToAdd);
                Assert.Equal(XlSheetVisibility.xlSheetVisible, ((Worksheet)wb.Worksheets["F1.1"]).Visible);
                Assert.Equal(XlSheetVisibility.xlSheetHidden, ((Worksheet)wb.Worksheets["F1.2"]).Visible);
            }
        }

        [Fact]
        public void TermLoanChangesRelayAndHirePurchasePeriodsShow()
        {
            using (var session = new AddinSession())
            {
                var wb = OpenAttached(session);
                session.WithDialogs(() =>
                {
                    session.Module.ShowMultiSheets("O1", 1, 0);
                    session.Module.ShowMultiSheets("P2", 1, 0);
                    session.AttachAsLicensed(); // the workpaper was prepared again when the store's workbooks closed
                    // A change on O1.1 is relayed to the O1Change macro, and a count of 3 in P2.1
                    // C8 shows the period rows up to row 12.
                    session.Excel.SetCell("O1.1", "C5", "1200");
                    session.Excel.SetCell("P2.1", "C8", "3");
                });
                string output = session.Output.ToString();
                Assert.Contains("Run: O1Change(", output);
                Assert.Equal("P2.1", Text(wb, "P", "B6"));
                Assert.Equal("=IFERROR('P2.1'!Lender,\"\")", Cell(wb, "P", "C6").Formula);
                Assert.False(Hidden(wb, "P2.1", "B12"));
                Assert.True(Hidden(wb, "P2.1", "B13"));
                // More periods than the cap: the row-limit box, then the 312 period rows (10-321) show.
                session.Dialogs.Clear();
                session.WithDialogs(() => session.Excel.SetCell("P2.1", "C8", "400"));
                // Row limit reached is expected, while no dialog may contain rror, which catches
                // both Error and error.
                Assert.Contains(session.Dialogs, d => d.Contains("Row limit reached"));
                Assert.DoesNotContain(session.Dialogs, d => d.Contains("rror"));
                Assert.DoesNotContain(Enumerable.Range(10, 312), r => Hidden(wb, "P2.1", $"B{r}"));
            }
        }

        [Fact]
        public void SectionsShowAndHideFromTheirQuestionsAndLinks()
        {
            using (var session = new AddinSession())
            {
                var wb = OpenAttached(session);
                session.WithDialogs(() =>
                {
                    session.Excel.ActivateSheet("IR6B");
                    // The IR6B and Q3a links hide their sections, and activating Q1 hides A5
                    // because the client is not a trust.
                    session.Excel.ClickHyperlink("IR6B", "B3");
                    session.Excel.ActivateSheet("Q1");
                    session.Excel.ClickHyperlink("Q3a", "B3");
                    // Yes in U1 C3 shows A4, and the V1 link marks B3 with R and shows its
                    // section.
                    session.Excel.SetCell("U1", "C3", "Yes");
                    session.Excel.ClickHyperlink("V1", "B3");
                });
                Assert.True(Hidden(wb, "IR6B", "A4"));
                Assert.True(Hidden(wb, "Q1", "A5"));
                Assert.True(Hidden(wb, "Q3a", "A5"));
                Assert.False(Hidden(wb, "U1", "A4"));
                Assert.Equal("R", Text(wb, "V1", "B3"));
                Assert.False(Hidden(wb, "V1", "A4"));
            }
        }

        [Fact]
        public void Q1ShowsTheTrustRowsForATrust()
        {
            using (var session = new AddinSession())
            {
                var wb = OpenAttached(session);
                session.Excel.EnableEvents = false;
                // The entity type is written with events off, so the only handler that reacts to
                // it is Q1's activation.
                Cell(wb, "Workbench", "C3").Value2 = "Trust";
                session.Excel.EnableEvents = true;
                session.WithDialogs(() => session.Excel.ActivateSheet("Q1"));
                Assert.False(Hidden(wb, "Q1", "A5"));
            }
        }

        [Fact]
        public void Q3bShowsItsPre1990Columns()
        {
            using (var session = new AddinSession())
            {
                var wb = OpenAttached(session);
                // The link unhides columns E and F, not rows.
                session.WithDialogs(() => session.Excel.ClickHyperlink("Q3b", "B3"));
                Assert.False((bool)Cell(wb, "Q3b", "E4").EntireColumn.Hidden);
                Assert.False((bool)Cell(wb, "Q3b", "F4").EntireColumn.Hidden);
            }
        }

        [Fact]
        public void T1AndT2SectionsFollowTheirChecksAndTheExtraRowsLink()
        {
            using (var session = new AddinSession())
            {
                var wb = OpenAttached(session);
                session.WithDialogs(() =>
                {
                    // The first T1 click marks B3 with R and shows A4, while A6 stays hidden until
                    // the C5 extra-rows link is clicked.
                    session.Excel.ClickHyperlink("T1", "B3");
                    session.Excel.ClickHyperlink("T2", "B3");
                });
                Assert.Equal("R", Text(wb, "T1", "B3"));
                Assert.False(Hidden(wb, "T1", "A4"));
                Assert.True(Hidden(wb, "T1", "A6"));
                Assert.False(Hidden(wb, "T2", "A5"));
                Assert.True(Hidden(wb, "T2", "A6"));
                session.WithDialogs(() => session.Excel.ClickHyperlink("T1", "C5"));
                Assert.False(Hidden(wb, "T1", "A6"));
                // A second click on B3 clears the mark and hides both A4 and the extra rows.
                session.WithDialogs(() => session.Excel.ClickHyperlink("T1", "B3"));
                Assert.True(Hidden(wb, "T1", "A4"));
                Assert.True(Hidden(wb, "T1", "A6"));
            }
        }

        [Fact]
        public void V2aFollowsTheJournalTypeTheFarmTypeAndItsQuestion()
        {
            using (var session = new AddinSession())
            {
                var wb = OpenAttached(session);
                // Under the default gross journal type, A12 is hidden and C13 reads Gross.
                session.WithDialogs(() => session.Excel.ActivateSheet("V2a"));
                Assert.True(Hidden(wb, "V2a", "A12"));
                Assert.Equal("Gross", Text(wb, "V2a", "C13"));
                session.WithDialogs(() =>
                {
                    session.Control<ADXRibbonDropDown>("ddJournalType").Select("netD1");
                    // With netD1 selected and 250000 entered in C2, A12 appears, C13 reads Net,
                    // and A5 to A8 alternate between shown and hidden.
                    session.Excel.SetCell("V2a", "C2", "250000");
                });
                Assert.False(Hidden(wb, "V2a", "A12"));
                Assert.Equal("Net", Text(wb, "V2a", "C13"));
                Assert.Equal(new[] { false, true, false, true }, new[] { "A5", "A6", "A7", "A8" }.Select(a => Hidden(wb, "V2a", a)));
                // Yes in C5 reveals A6, the question's follow-up row.
                session.WithDialogs(() => session.Excel.SetCell("V2a", "C5", "Yes"));
                Assert.False(Hidden(wb, "V2a", "A6"));
            }
        }

        [Fact]
        public void I2ShowsAShareBlockForEachInvestment()
        {
            using (var session = new AddinSession())
            {
                var wb = OpenAttached(session);
                // Each investment block takes 12 rows from row 5, so two blocks end at row 28 (5 +
                // 24 − 1) and one ends at row 16.
                session.WithDialogs(() => session.Excel.SetCell("I2", "C3", "2"));
                Assert.Equal(new[] { false, false, true }, new[] { "A5", "A28", "A29" }.Select(a => Hidden(wb, "I2", a)));
                session.WithDialogs(() => session.Excel.SetCell("I2", "C3", "1"));
                Assert.Equal(new[] { false, true }, new[] { "A16", "A17" }.Select(a => Hidden(wb, "I2", a)));
            }
        }

        [Fact]
        public void AddRowOnL1InsertsATemplateRowInItsSection()
        {
            using (var session = new AddinSession())
            {
                var wb = OpenAttached(session);
                session.WithDialogs(() =>
                {
                    // Add Row works on the section of the selected cell, here C5.
                    session.Excel.SelectRange("L1", "C5");
                    session.Control<ADXRibbonButton>("btnAddRow").Click();
                });
                // rExpand1 grows to B5:E7, and the template row's text appears in B5.
                Assert.Equal("$B$5:$E$7", ((Worksheet)wb.Worksheets["L1"]).Range["rExpand1"].Address[true, true]);
                Assert.Equal("Accrued expenses", Text(wb, "L1", "B5"));
                Assert.DoesNotContain(session.Dialogs, d => d.Contains("error"));
            }
        }

        [Fact]
        public void V2FollowsTheClaimMethodAndTheJournalType()
        {
            using (var session = new AddinSession())
            {
                var wb = OpenAttached(session);
                session.WithDialogs(() =>
                {
                    session.Excel.ActivateSheet("V2");
                    // Method 2 hides A5 and A9, shows A6, and sets C10 to the expense total
                    // including GST.
                    session.Excel.SetCell("V2", "C3", "Method 2 - square metre rate");
                });
                Assert.True(Hidden(wb, "V2", "A9"));
                Assert.Equal("=rExpWithGST", Cell(wb, "V2", "C10").Formula);
                Assert.True(Hidden(wb, "V2", "A5"));
                Assert.False(Hidden(wb, "V2", "A6"));
                // The net journal type shows A9, takes the GST total off C10, and puts that total
                // in C11.
                session.WithDialogs(() => session.Control<ADXRibbonDropDown>("ddJournalType").Select("netD1"));
                Assert.False(Hidden(wb, "V2", "A9"));
                Assert.Equal("=rExpWithGST - V2GSTTotal", Cell(wb, "V2", "C10").Formula);
                Assert.Equal("=V2GSTTotal", Cell(wb, "V2", "C11").Formula);
            }
        }
    }
}
