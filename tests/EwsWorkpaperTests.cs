using System.Linq;
using AddinExpress.MSO;
using ClosedXML.Excel;
using ExcelStandIn;
using LorraRex;
using Xunit;

namespace LorraRex.Tests
{
    // EWS workpapers: navigation, the General group, and the sheet events of Workbench, B1 and Setup (behind the licence check).
    public class EwsWorkpaperTests
    {
        private static AddinSession Start(out WorkbookClass wb)
        {
            var session = new AddinSession();
            wb = session.Open();
            session.AttachAsLicensed();
            session.Output.GetStringBuilder().Clear();
            return session;
        }

        private static IXLCell Cell(WorkbookClass wb, string sheet, string address) => wb.XL.Worksheet(sheet).Cell(address);

        private static string ActiveSheet(AddinSession session) => ((Microsoft.Office.Interop.Excel.Worksheet)session.Excel.ActiveSheet).Name;

        [Fact]
        public void HomeB1AndBackToTopNavigate()
        {
            using (var session = Start(out var wb))
            {
                session.Excel.SelectRange("F", "C5");
                session.WithDialogs(() => session.Control<ADXRibbonButton>("btnTop").Click());
                Assert.Equal("$A$1", session.Excel.ActiveCell.Address[true, true]);
                session.WithDialogs(() => session.Control<ADXRibbonButton>("btnB1").Click());
                Assert.Equal("B1", ActiveSheet(session));
                session.WithDialogs(() => session.Control<ADXRibbonButton>("btnHome").Click());
                Assert.Equal("Workbench", ActiveSheet(session));
            }
        }

        [Fact]
        public void AddRowFollowsTheSelectionAndInsertsATemplateRow()
        {
            using (var session = Start(out var wb))
            {
                session.WithDialogs(() => session.Excel.SelectRange("F", "C11"));
                Assert.True(session.Control<ADXRibbonButton>("btnAddRow").Enabled);
                session.WithDialogs(() => session.Control<ADXRibbonButton>("btnAddRow").Click());
                Assert.Equal("$B$11:$E$13", ((Microsoft.Office.Interop.Excel.Worksheet)wb.Worksheets["F"]).Range["rExpand1"].Address[true, true]);
                session.WithDialogs(() => session.Excel.SelectRange("F", "C2"));
                Assert.False(session.Control<ADXRibbonButton>("btnAddRow").Enabled);
            }
        }

        [Fact]
        public void HelpOpensTheSheetsHelpPage()
        {
            using (var session = Start(out var wb))
            {
                session.WithDialogs(() => session.Excel.ActivateSheet("F"));
                string seen = System.IO.Path.Combine(session.Folder, "browser.txt");
                string browser = System.IO.Path.Combine(session.Folder, "browser");
                System.IO.File.WriteAllText(browser, "#!/bin/sh\nprintf '%s' \"$1\" > '" + seen + "'\n");
                System.Diagnostics.Process.Start("chmod", "+x '" + browser + "'").WaitForExit();
                string old = System.Environment.GetEnvironmentVariable("BROWSER");
                System.Environment.SetEnvironmentVariable("BROWSER", browser);
                try
                {
                    session.WithDialogs(() => session.Control<ADXRibbonButton>("btnHelp").Click());
                    for (int i = 0; i < 50 && !System.IO.File.Exists(seen); i++) System.Threading.Thread.Sleep(100);
                    Assert.Equal("http://help.example/helpfiles/help.html?helpfile=Content/F.htm", System.IO.File.ReadAllText(seen));
                }
                finally { System.Environment.SetEnvironmentVariable("BROWSER", old); }
            }
        }

        [Fact]
        public void UpdateAvailableOffersNothingWhenNoUpdateIsReported()
        {
            using (var session = Start(out var wb))
            {
                session.WithDialogs(() => session.Module.btnUpdateAddin.Click());
                Assert.DoesNotContain(session.Dialogs, d => d.StartsWith("Update Available"));
            }
        }

        [Fact]
        public void PrintAllPrintsTheVisibleSheets()
        {
            using (var session = Start(out var wb))
            {
                session.Answers.Enqueue("Print");
                session.WithDialogs(() => session.Control<ADXRibbonButton>("btnPrintAll").Click());
                string output = session.Output.ToString();
                Assert.Contains("PrintOut: Workbench", output);
                Assert.Contains("PrintOut: F", output);
                Assert.DoesNotContain("PrintOut: Hidden", output);
            }
        }

        [Fact]
        public void SheetActivateRunsB1ActivateAndSetsTheRibbon()
        {
            using (var session = Start(out var wb))
            {
                session.WithDialogs(() => session.Excel.ActivateSheet("B1"));
                Assert.Contains("Run: B1Activate", session.Output.ToString());
                Assert.True(session.Control<ADXRibbonButton>("btnHome").Enabled);
                Assert.False(session.Control<ADXRibbonButton>("btnAddRow").Enabled);
            }
        }

        [Fact]
        public void TrackedChangesAreHighlightedWhenTheSheetIsTracked()
        {
            using (var session = Start(out var wb))
            {
                session.WithDialogs(() => session.Excel.SetCell("F", "C11", "Savings"));
                Assert.DoesNotContain("HighlightChangedCells", session.Output.ToString());
                Cell(wb, "F", "Z1").Value = "TRACK CHANGES";
                session.WithDialogs(() => session.Excel.SetCell("F", "C11", "Savings account"));
                string output = session.Output.ToString();
                Assert.Contains("Run: HighlightChangedCells", output);
                Assert.Contains("Run: UpdateTrackedChangesSheet", output);
            }
        }

        [Fact]
        public void CommonGlyphsOpenTheListAndFlipTheCheckBox()
        {
            using (var session = Start(out var wb))
            {
                session.WithDialogs(() => session.Excel.ClickHyperlink("F", "F3"));
                Assert.Contains("SendKeys: %{down}", session.Output.ToString());
                Assert.Equal("$E$3", session.Excel.ActiveCell.Address[true, true]);
                session.WithDialogs(() => session.Excel.ClickHyperlink("F", "G3"));
                Assert.Equal("R", Cell(wb, "F", "G3").GetString());
                session.WithDialogs(() => session.Excel.ClickHyperlink("F", "I3"));
                Assert.False(wb.XL.Worksheet("F").Row(20).IsHidden);
            }
        }

        [Fact]
        public void WorkbenchSwitchesASheetAndSetsTheOptions()
        {
            using (var session = Start(out var wb))
            {
                session.WithDialogs(() => session.Excel.ClickHyperlink("Workbench", "B7"));
                Assert.Equal(XLWorksheetVisibility.Visible, wb.XL.Worksheet("A4").Visibility);
                Assert.Equal("R", Cell(wb, "Workbench", "B7").GetString());
                session.WithDialogs(() => session.Excel.ClickHyperlink("Workbench", "B15"));
                Assert.Equal("N/A", Cell(wb, "Hidden", "BB4").GetString());
                session.WithDialogs(() => session.Excel.ClickHyperlink("Workbench", "B17"));
                Assert.Equal("0", Cell(wb, "Hidden", "BB5").GetValue<string>());
                session.WithDialogs(() => session.Excel.ClickHyperlink("Workbench", "B19"));
                Assert.True(wb.XL.Worksheet("Workbench").Row(8).IsHidden);
                Assert.False(wb.XL.Worksheet("Workbench").Row(7).IsHidden);
                session.WithDialogs(() => session.Excel.ClickHyperlink("Workbench", "C19"));
                Assert.False(wb.XL.Worksheet("Workbench").Row(8).IsHidden);
            }
        }

        [Fact]
        public void WorkbenchAddsABlankCustomWorkpaperAndDeletesIt()
        {
            using (var session = Start(out var wb))
            {
                session.Entries.Enqueue("X1");
                session.Answers.Enqueue("Add");
                session.WithDialogs(() => session.Excel.ClickHyperlink("Workbench", "B13"));
                Assert.True(wb.XL.Worksheets.Contains("X1"));
                var row = wb.XL.Worksheet("Workbench").Column("C").CellsUsed().First(c => c.GetString() == "X1").WorksheetRow();
                Assert.Equal("O", row.Cell("B").GetString());
                session.Answers.Enqueue("OK");
                session.WithDialogs(() => session.Excel.ClickHyperlink("Workbench", "B" + row.RowNumber()));
                Assert.False(wb.XL.Worksheets.Contains("X1"));
                Assert.DoesNotContain(wb.XL.Worksheet("Workbench").Column("C").CellsUsed(), c => c.GetString() == "X1");
            }
        }

        [Fact]
        public void B1AddsARowHidesUnusedRowsAndUndoesACancelledStatus()
        {
            using (var session = Start(out var wb))
            {
                session.WithDialogs(() => session.Excel.ClickHyperlink("B1", "B9"));
                Assert.Equal("Ì add row", Cell(wb, "B1", "B10").GetString());
                session.WithDialogs(() => session.Excel.ClickHyperlink("B1", "B2"));
                Assert.True(wb.XL.Worksheet("B1").Row(6).IsHidden);
                Assert.False(wb.XL.Worksheet("B1").Row(7).IsHidden);
                session.Answers.Enqueue("Cancel");
                session.WithDialogs(() => session.Excel.SetCell("B1", "H7", "Reviewed"));
                Assert.Contains("Undo", session.Output.ToString());
            }
        }

        [Fact]
        public void SetupShowsTheRowsOfTheChosenOptions()
        {
            using (var session = Start(out var wb))
            {
                session.WithDialogs(() => session.Excel.SetCell("Setup", "C8", "FYI"));
                Assert.True(wb.XL.Worksheet("Setup").Row(9).IsHidden);
                Assert.False(wb.XL.Worksheet("Setup").Row(11).IsHidden);
                session.WithDialogs(() => session.Excel.SetCell("Setup", "C12", "Embed"));
                Assert.True(wb.XL.Worksheet("Setup").Row(13).IsHidden);
            }
        }

        [Fact]
        public void ErrorsAreAppendedToTheErrorLogSheet()
        {
            using (var session = Start(out var wb))
            {
                session.WithDialogs(() => new ErrorLog(new System.InvalidOperationException("sample failure")));
                Assert.Equal("sample failure", wb.XL.Worksheet("ErrorLog").Column(2).LastCellUsed().GetString());
            }
        }
    }
}
