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
        private static WorkbookClass OpenAttached(AddinSession session)
        {
            var wb = session.Open();
            session.AttachAsLicensed();
            return wb;
        }

        private static Range Cell(WorkbookClass wb, string sheet, string address) => ((Worksheet)wb.Worksheets[sheet]).Range[address];

        private static string Text(WorkbookClass wb, string sheet, string address) => Convert.ToString(Cell(wb, sheet, address).Value2);

        private static bool Hidden(WorkbookClass wb, string sheet, string address) => (bool)Cell(wb, sheet, address).EntireRow.Hidden;

        [Fact]
        public void LetterLinksAndChangesRelayToTheWorkbooksMacros()
        {
            using (var session = new AddinSession())
            {
                var wb = OpenAttached(session);
                session.WithDialogs(() =>
                {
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
                Console.SetOut(mail);
                try
                {
                    session.WithDialogs(() =>
                    {
                        session.Excel.ActivateSheet("A3");
                        session.Excel.ClickHyperlink("A3", "G2");
                        session.Excel.ClickHyperlink("A3", "G3");
                    });
                }
                finally { Console.SetOut(console); }
                string text = mail.ToString();
                Assert.Contains("Subject: Sample Accountants - client queries", text);
                Assert.Contains("<br/>1. Please send the power accounts<br/>2. Explain the loan from the shareholder", text);
                Assert.DoesNotContain("dividends", text);
                Assert.Equal(new[] { "A2", "Q1", "V2" }, new[] { "A5", "A6", "A7" }.Select(a => Text(wb, "A3", a)));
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
                    session.Excel.ClickHyperlink("A4", "B2");
                    session.Excel.SetCell("A4", "F9", "300");
                });
                Assert.Equal("100", Text(wb, "A4", "F6"));
                Assert.Equal("400", Text(wb, "A4", "F17"));
                Assert.Equal("=MMA_AccountBal($F$6,True,False)", Cell(wb, "A4", "C6").Formula);
                Assert.Equal("=MMA_AccountBal($F$17,False,False)", Cell(wb, "A4", "C17").Formula);
                Assert.Equal("=MMA_AccountBal($F$9,False,False)", Cell(wb, "A4", "C9").Formula);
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
                Assert.StartsWith("No data", Text(wb, "D4", "B9"));
                var d4 = new D4Sheet("D4");
                Assert.Equal("/", d4.SuffixSeparator);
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
                    session.Module.ShowMultiSheets("F1", 2, 0);
                    session.Module.ShowMultiSheets("O1", 1, 0);
                });
                Assert.Equal(new[] { "F1.1", "F1.2" }, new[] { "B6", "B7" }.Select(a => Text(wb, "F", a)));
                Assert.Equal("=IFERROR(F1.2!nameBank,\"\")", Cell(wb, "F", "C7").Formula);
                Assert.Equal("O1.1", Text(wb, "O", "B6"));
                Assert.Equal("=IFERROR(O1.1!Lender,\"\")", Cell(wb, "O", "C6").Formula);
                Assert.Equal("=IFERROR(O1.1!amountOBalance,\"\")", Cell(wb, "O", "H6").Formula);
                Assert.StartsWith("=IFERROR(-INDEX('B1'!A1:W1000,MATCH(\"O1.1\",CLTabName,0)", Cell(wb, "O", "I6").Formula);
                Assert.DoesNotContain(session.Dialogs, d => d.Contains("error"));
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
                    session.Excel.SetCell("O1.1", "C5", "1200");
                    session.Excel.SetCell("P2.1", "C8", "3");
                });
                string output = session.Output.ToString();
                Assert.Contains("Run: O1Change(", output);
                Assert.Equal("P2.1", Text(wb, "P", "B6"));
                Assert.Equal("=IFERROR(P2.1!Lender,\"\")", Cell(wb, "P", "C6").Formula);
                Assert.False(Hidden(wb, "P2.1", "B12"));
                Assert.True(Hidden(wb, "P2.1", "B13"));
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
                    session.Excel.ClickHyperlink("IR6B", "B3");
                    session.Excel.ActivateSheet("Q1");
                    session.Excel.ClickHyperlink("Q3a", "B3");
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
        public void V2FollowsTheClaimMethodAndTheJournalType()
        {
            using (var session = new AddinSession())
            {
                var wb = OpenAttached(session);
                session.WithDialogs(() =>
                {
                    session.Excel.ActivateSheet("V2");
                    session.Excel.SetCell("V2", "C3", "Method 2 - square metre rate");
                });
                Assert.True(Hidden(wb, "V2", "A9"));
                Assert.Equal("=rExpWithGST", Cell(wb, "V2", "C10").Formula);
                Assert.True(Hidden(wb, "V2", "A5"));
                Assert.False(Hidden(wb, "V2", "A6"));
                session.WithDialogs(() => session.Control<ADXRibbonDropDown>("ddJournalType").Select("netD1"));
                Assert.False(Hidden(wb, "V2", "A9"));
                Assert.Equal("=rExpWithGST - V2GSTTotal", Cell(wb, "V2", "C10").Formula);
                Assert.Equal("=V2GSTTotal", Cell(wb, "V2", "C11").Formula);
            }
        }
    }
}
