/*
 * Each test drives the add-in through an AddinSession and checks the outcome on the workbook's
 * cells, sheet visibility and row visibility, on the session's Output log and on the dialogs it
 * recorded. Start opens the sample workbook, attaches the add-in as licensed and clears Output, so
 * every test begins from the same point. Actions are ribbon clicks, sheet selection, cell edits
 * and hyperlink clicks, each wrapped in WithDialogs. Replies to prompts are queued in Answers
 * (buttons) and Entries (typed text) before the action that shows them. Each test disposes its own
 * session, so no state carries between tests.
 */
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
        /// <summary>
        /// Output is cleared after attaching because several tests assert on what Output does or
        /// does not contain; lines written while opening and attaching would otherwise count. The
        /// workbook comes back through out so a test can read it through its ClosedXML view.
        /// </summary>
        private static AddinSession Start(out WorkbookClass wb)
        {
            var session = new AddinSession();
            wb = session.Open();
            session.AttachAsLicensed();
            session.Output.GetStringBuilder().Clear();
            return session;
        }

        /// <summary>
        /// This reads through wb.XL, the ClosedXML workbook, so assertions see the stored cell
        /// values directly.
        /// </summary>
        private static IXLCell Cell(WorkbookClass wb, string sheet, string address) => wb.XL.Worksheet(sheet).Cell(address);

        private static string ActiveSheet(AddinSession session) => ((Microsoft.Office.Interop.Excel.Worksheet)session.Excel.ActiveSheet).Name;

        [Fact]
        public void HomeB1AndBackToTopNavigate()
        {
            using (var session = Start(out var wb))
            {
                // Selecting C5 first moves the active cell away from A1, so the check after btnTop
                // shows a real move; Address[true, true] gives the absolute form "$A$1".
                session.Excel.SelectRange("F", "C5");
                session.WithDialogs(() => session.Control<ADXRibbonButton>("btnTop").Click());
                Assert.Equal("$A$1", session.Excel.ActiveCell.Address[true, true]);
                // B1 is visited before Home, so Home is shown to return to Workbench from another
                // sheet.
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
                // The selection change is what sets btnAddRow's Enabled state, so it runs inside
                // WithDialogs like any other add-in event. After the insert, rExpand1 spans
                // $B$11:$E$13. Selecting C2 afterwards must disable the button.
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
                // A one-line shell script stands in as the browser and writes its first argument
                // to browser.txt. It must be marked executable and is found through the BROWSER
                // variable, which the finally block restores for later tests.
                string seen = System.IO.Path.Combine(session.Folder, "browser.txt");
                string browser = System.IO.Path.Combine(session.Folder, "browser");
                System.IO.File.WriteAllText(browser, "#!/bin/sh\nprintf '%s' \"$1\" > '" + seen + "'\n");
                System.Diagnostics.Process.Start("chmod", "+x '" + browser + "'").WaitForExit();
                string old = System.Environment.GetEnvironmentVariable("BROWSER");
                System.Environment.SetEnvironmentVariable("BROWSER", browser);
                try
                {
                    session.WithDialogs(() => session.Control<ADXRibbonButton>("btnHelp").Click());
                    // The browser runs as a separate process, so the check polls up to 50 times at
                    // 100 ms each (about 5 s) for the file before reading it. The expected page
                    // ends in F.htm, the name of the sheet activated above.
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
                // The button is reached through the module field rather than the ribbon lookup.
                // With no update reported, no dialog whose text starts with "Update Available" may
                // appear.
                session.WithDialogs(() => session.Module.btnUpdateAddin.Click());
                Assert.DoesNotContain(session.Dialogs, d => d.StartsWith("Update Available"));
            }
        }

        [Fact]
        public void PrintAllPrintsTheVisibleSheets()
        {
            using (var session = Start(out var wb))
            {
                // "Print" answers the prompt that btnPrintAll shows. Only visible sheets get a
                // PrintOut line: Workbench and F do, while the sheet named Hidden does not.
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
                // Activating B1 must both run the workbook macro B1Activate and set the ribbon
                // state: btnHome enabled and btnAddRow disabled.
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
                // The first edit is made while F is not tracked and must run no highlighting. The
                // test then writes "TRACK CHANGES" to Z1, and after that the same kind of edit
                // runs both tracking macros.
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
                // Each hyperlink in row 3 of F triggers one action. F3 sends Alt+Down (% is Alt in
                // SendKeys syntax) and leaves E3 active. G3 ends up holding "R". I3 unhides row
                // 20.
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
                // The Workbench links are checked in order. B7 makes sheet A4 visible and sets its
                // own glyph to "R". B15 and B17 set Hidden!BB4 to "N/A" and BB5 to 0;
                // GetValue<string> is used because BB5 may hold a number. B19 hides row 8 and
                // leaves row 7 shown, and C19 shows row 8 again.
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
        public void WorkbenchSheetGlyphBesideAnEmptyCellDoesNothing()
        {
            using (var session = Start(out var wb))
            {
                // LastRowUsed is null on an empty sheet, so ?? 0 counts that case as row 0. Both
                // glyphs are placed in B21 with a link to the cell itself and clicked. The
                // ErrorLog row count must not change, so neither click may log an error.
                int logged = wb.XL.Worksheet("ErrorLog").LastRowUsed()?.RowNumber() ?? 0;
                foreach (string glyph in new[] { "R", "£" })
                {
                    Cell(wb, "Workbench", "B21").Value = glyph;
                    Cell(wb, "Workbench", "B21").SetHyperlink(new XLHyperlink("'Workbench'!B21"));
                    session.WithDialogs(() => session.Excel.ClickHyperlink("Workbench", "B21"));
                }
                Assert.Equal(logged, wb.XL.Worksheet("ErrorLog").LastRowUsed()?.RowNumber() ?? 0);
            }
        }

        [Fact]
        public void WorkbenchAddsABlankCustomWorkpaperAndDeletesIt()
        {
            using (var session = Start(out var wb))
            {
                // "X1" is typed as the new tab name and "Add" confirms the dialog. The new
                // Workbench row has C = X1 and glyph "O" in B.
                session.Entries.Enqueue("X1");
                session.Answers.Enqueue("Add");
                session.WithDialogs(() => session.Excel.ClickHyperlink("Workbench", "B13"));
                Assert.True(wb.XL.Worksheets.Contains("X1"));
                var row = wb.XL.Worksheet("Workbench").Column("C").CellsUsed().First(c => c.GetString() == "X1").WorksheetRow();
                Assert.Equal("O", row.Cell("B").GetString());
                // The text of the row below is kept here to prove that, after the delete, the rows
                // below move up by one.
                var below = row.RowBelow().Cell("C").GetString();
                // "OK" confirms the deletion started by the "O" glyph. After it, the sheet and its
                // row are gone and no error dialog appeared. The next row now sits in the freed
                // row, and its B cell still carries a hyperlink, so links move with their rows.
                session.Answers.Enqueue("OK");
                session.WithDialogs(() => session.Excel.ClickHyperlink("Workbench", "B" + row.RowNumber()));
                Assert.False(wb.XL.Worksheets.Contains("X1"));
                Assert.DoesNotContain(wb.XL.Worksheet("Workbench").Column("C").CellsUsed(), c => c.GetString() == "X1");
                Assert.DoesNotContain(session.Dialogs, d => d.Contains("error"));
                Assert.Equal(below, Cell(wb, "Workbench", "C" + row.RowNumber()).GetString());
                Assert.True(Cell(wb, "Workbench", "B" + row.RowNumber()).HasHyperlink);
            }
        }

        [Fact]
        public void B1AddsARowHidesUnusedRowsAndUndoesACancelledStatus()
        {
            using (var session = Start(out var wb))
            {
                // Clicking B9 inserts a row, which pushes the "add row" entry down to B10.
                // Clicking B2 then hides the unused row 6 and keeps row 7 shown.
                session.WithDialogs(() => session.Excel.ClickHyperlink("B1", "B9"));
                Assert.Equal("Ì add row", Cell(wb, "B1", "B10").GetString());
                session.WithDialogs(() => session.Excel.ClickHyperlink("B1", "B2"));
                Assert.True(wb.XL.Worksheet("B1").Row(6).IsHidden);
                Assert.False(wb.XL.Worksheet("B1").Row(7).IsHidden);
                string status = Cell(wb, "B1", "H7").GetString();
                // "Cancel" answers the prompt raised by setting H7 to "Reviewed", and the cell
                // must go back to the status saved just before.
                session.Answers.Enqueue("Cancel");
                session.WithDialogs(() => session.Excel.SetCell("B1", "H7", "Reviewed"));
                Assert.Equal(status, Cell(wb, "B1", "H7").GetString()); // the user's entry is taken back
            }
        }

        [Fact]
        public void SetupShowsTheRowsOfTheChosenOptions()
        {
            using (var session = Start(out var wb))
            {
                // Choosing "FYI" in C8 hides row 9 and shows row 11. Choosing "Embed" in C12 hides
                // row 13.
                session.WithDialogs(() => session.Excel.SetCell("Setup", "C8", "FYI"));
                Assert.True(wb.XL.Worksheet("Setup").Row(9).IsHidden);
                Assert.False(wb.XL.Worksheet("Setup").Row(11).IsHidden);
                session.WithDialogs(() => session.Excel.SetCell("Setup", "C12", "Embed"));
                Assert.True(wb.XL.Worksheet("Setup").Row(13).IsHidden);
            }
        }

        [Fact]
        public void EntityTypeSwitchesTheEntitySheetsOfTheSets()
        {
            using (var session = Start(out var wb))
            {
                // Setting the entity type to "Trust" repoints the Hidden index records. B3 now
                // maps to tab B3t, and A2 maps to tab A2t with its own title and file name. Sheet
                // A2 is hidden and A2t is shown.
                session.WithDialogs(() => session.Excel.SetCell("Workbench", "C3", "Trust"));
                var hidden = session.Module.wsWorkpapers.hiddenSheet;
                Assert.Equal("B3t", hidden.RetrieveSheetData("B3").TabName);
                var a2 = hidden.RetrieveSheetData("A2");
                Assert.Equal(new[] { "A2t", "Trust Distribution", "A2t.xlsm" }, new[] { a2.TabName, a2.SheetTitle, a2.FileName });
                Assert.Equal(XLWorksheetVisibility.Hidden, wb.XL.Worksheet("A2").Visibility);
                Assert.Equal(XLWorksheetVisibility.Visible, wb.XL.Worksheet("A2t").Visibility);
            }
        }

        [Fact]
        public void MultiSheetQuantityAddsAndHidesTheNumberedSheets()
        {
            using (var session = Start(out var wb))
            {
                // A quantity of 2 in G12 creates F1.1 and F1.2 and records SheetCount 2 for F1.
                // Lowering it to 1 hides F1.2; the sheet stays in the workbook.
                session.WithDialogs(() => session.Excel.SetCell("Workbench", "G12", "2"));
                Assert.True(wb.XL.Worksheets.Contains("F1.1") && wb.XL.Worksheets.Contains("F1.2"));
                Assert.Equal(2, session.Module.wsWorkpapers.hiddenSheet.RetrieveSheetData("F1").SheetCount);
                session.WithDialogs(() => session.Excel.SetCell("Workbench", "G12", "1"));
                Assert.Equal(XLWorksheetVisibility.Hidden, wb.XL.Worksheet("F1.2").Visibility);
                Assert.Equal(XLWorksheetVisibility.Visible, wb.XL.Worksheet("F1.1").Visibility);
            }
        }

        [Fact]
        public void JobStatusChangeStampsTheUpdateTime()
        {
            using (var session = Start(out var wb))
            {
                // The stamp in D4 must fall between one second before the edit and one second
                // after the check; the margin keeps small clock differences from failing the test.
                var before = System.DateTime.Now.AddSeconds(-1);
                session.WithDialogs(() => session.Excel.SetCell("Workbench", "C4", "In progress"));
                var stamped = Cell(wb, "Workbench", "D4").GetDateTime();
                Assert.InRange(stamped, before, System.DateTime.Now.AddSeconds(1));
            }
        }

        [Fact]
        public void CustomWorkpaperDialogAddsALink()
        {
            using (var session = Start(out var wb))
            {
                var vm = new CustomVM("Current Assets") { ItemType = "Link", TabName = "Portal", Title = "Client portal", Source = "portal.example/client" };
                Assert.Equal(1, session.WithDialogs(() => vm.Add()));
                Assert.Equal("http://portal.example/client", session.Module.wsWorkpapers.hiddenSheet.RetrieveSheetData("Portal").Hyperlink);
                var row = wb.XL.Worksheet("Workbench").Column("C").CellsUsed().First(c => c.GetString() == "Portal").WorksheetRow();
                Assert.Equal("Client portal", row.Cell("E").GetString());
                Assert.Contains(wb.XL.Worksheet("B1").Column("B").CellsUsed(), c => c.GetString() == "Portal");
                // its glyph O deletes it: the rows below move up with their links
                var below = row.RowBelow().Cell("C").GetString();
                // Deleting through the Workbench glyph also removes the link's B1 entry.
                session.Answers.Enqueue("OK");
                session.WithDialogs(() => session.Excel.ClickHyperlink("Workbench", "B" + row.RowNumber()));
                Assert.DoesNotContain(session.Dialogs, d => d.Contains("error"));
                Assert.Equal(below, Cell(wb, "Workbench", "C" + row.RowNumber()).GetString());
                Assert.True(Cell(wb, "Workbench", "B" + row.RowNumber()).HasHyperlink);
                Assert.DoesNotContain(wb.XL.Worksheet("B1").Column("B").CellsUsed(), c => c.GetString() == "Portal");
            }
        }

        [Fact]
        public void CustomWorkpaperDialogImportsASheetOfAnOpenWorkbook()
        {
            // Start is not used here, so the plain workbook can be opened before the add-in
            // workbook and the attach; it must be open when the import reads it. The source takes
            // the form "workbook!sheet".
            using (var session = new AddinSession())
            {
                session.Open("Plain workbook.xlsx");
                var wb = session.Open();
                session.AttachAsLicensed();
                var vm = new CustomVM("Current Assets") { ItemType = "Import", TabName = "X2", Title = "Imported schedule", Source = "Plain workbook.xlsx!Sheet1" };
                Assert.Equal(1, session.WithDialogs(() => vm.Add()));
                // The imported sheet keeps the plain workbook's cell content. Its record has type
                // "Custom" and OnOff 1, and it gets a Workbench row.
                Assert.Equal("Not a workpaper", Cell(wb, "X2", "A1").GetString());
                var data = session.Module.wsWorkpapers.hiddenSheet.RetrieveSheetData("X2");
                Assert.Equal(new object[] { "Custom", 1 }, new object[] { data.SheetType, data.OnOff });
                Assert.Contains(wb.XL.Worksheet("Workbench").Column("C").CellsUsed(), c => c.GetString() == "X2");
            }
        }

        [Fact]
        public void DeletingASheetOfASetWarnsAboutTheOthers()
        {
            using (var session = Start(out var wb))
            {
                // A4 is made visible first so it can be activated and deleted. The warning arrives
                // after the delete returns, so the loop pumps messages with DoEvents up to 30
                // times at 100 ms each (about 3 s) until a dialog mentioning "part of a set"
                // appears. That dialog must name A4 and "IRD benchmarks".
                var a4 = (Microsoft.Office.Interop.Excel.Worksheet)wb.Worksheets["A4"];
                a4.Visible = Microsoft.Office.Interop.Excel.XlSheetVisibility.xlSheetVisible;
                session.WithDialogs(() =>
                {
                    session.Excel.ActivateSheet("A4");
                    a4.Delete();
                    for (int i = 0; i < 30 && !session.Dialogs.Any(d => d.Contains("part of a set")); i++)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        System.Threading.Thread.Sleep(100);
                    }
                });
                Assert.Contains(session.Dialogs, d => d.StartsWith("Sheet Deletion") && d.Contains("deleted sheet A4") && d.Contains("IRD benchmarks"));
            }
        }

        [Fact]
        public void GlyphsChangePreparerViewAndTest()
        {
            using (var session = Start(out var wb))
            {
                // J3 runs ShowFormPrepRev. A supporting-document link for F is added before K3 is
                // clicked, so K3 has a URL to follow. H3 sets the print scale to 70 and adds row
                // breaks.
                session.WithDialogs(() => session.Excel.ClickHyperlink("F", "J3"));
                Assert.Contains("Run: ShowFormPrepRev", session.Output.ToString());
                session.WithDialogs(() => new SupportingDocsSheet("Supporting Docs").AddLinkToSection("F", "F", "http://docs.example/statement.pdf", "statement.pdf"));
                session.WithDialogs(() => session.Excel.ClickHyperlink("F", "K3"));
                Assert.Contains("FollowHyperlink: http://docs.example/statement.pdf", session.Output.ToString());
                session.WithDialogs(() => session.Excel.ClickHyperlink("F", "H3"));
                Assert.Equal(70, wb.XL.Worksheet("F").PageSetup.Scale);
                Assert.NotEmpty(wb.XL.Worksheet("F").PageSetup.RowBreaks);
            }
        }

        [Fact]
        public void SetupSystemTypeShowsItsRowsAndGstCodes()
        {
            using (var session = Start(out var wb))
            {
                // C53 is cleared first, so the "1" found there later can only come from choosing
                // "APS". That choice shows rows 50, 51 and 53, hides row 52 and B1's row 3, and
                // must raise no error dialog.
                Cell(wb, "Setup", "C53").Value = "";
                session.WithDialogs(() => session.Excel.SetCell("Setup", "C2", "APS"));
                var setup = wb.XL.Worksheet("Setup");
                Assert.False(setup.Row(50).IsHidden || setup.Row(51).IsHidden || setup.Row(53).IsHidden);
                Assert.True(setup.Row(52).IsHidden);
                Assert.True(wb.XL.Worksheet("B1").Row(3).IsHidden);
                Assert.Equal("1", Cell(wb, "Setup", "C53").GetValue<string>());
                Assert.DoesNotContain(session.Dialogs, d => d.Contains("error"));
            }
        }

        [Fact]
        public void SetupBrowseLinksRunTheWorkbookMacros()
        {
            using (var session = Start(out var wb))
            {
                // Each of D50, D51 and D52 must run its own browse macro in the workbook.
                foreach (string cell in new[] { "D50", "D51", "D52" })
                    session.WithDialogs(() => session.Excel.ClickHyperlink("Setup", cell));
                string output = session.Output.ToString();
                Assert.Contains("Run: btnBrowseGL_Click", output);
                Assert.Contains("Run: btnBrowseCSV_Click", output);
                Assert.Contains("Run: btnBrowseRCSV_Click", output);

                // The settings-import "browse" answers Mono's file dialog (it opens on the Desktop, as on a user's machine).
                string ly = System.IO.Path.Combine(session.Folder, "EWS Workpaper LY.xlsm");
                // A copy of the sample is made in the session folder. The Desktop folder is
                // created so the dialog has a folder to open in. The path is queued as the typed
                // entry and "Open" as the button, and C71 must then hold that path.
                System.IO.File.Copy(System.IO.Path.Combine(AddinSession.Root, "samples", "EWS Workpaper LY.xlsm"), ly, true);
                System.IO.Directory.CreateDirectory(System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory));
                session.Entries.Enqueue(ly);
                session.Answers.Enqueue("Open");
                session.WithDialogs(() => session.Excel.ClickHyperlink("Setup", "C70"));
                Assert.Equal(ly, Cell(wb, "Setup", "C71").GetValue<string>());
            }
        }

        // Rules the jobs rest on, on the sample's Hidden index and F's expandable ranges.
        [Fact]
        public void HiddenIndexRules()
        {
            using (var session = Start(out var wb))
            {
                // RetrieveSheetData finds a record by either key. "B3c" gives type B3, and "B3"
                // gives tab B3c. An unknown name gives null. GetInsertBeforeSheet("A4", 10) gives
                // "F". The next section index, 21.01, is a double and is compared to six decimal
                // places.
                var hidden = session.Module.wsWorkpapers.hiddenSheet;
                Assert.Equal("B3", hidden.RetrieveSheetData("B3c").SheetType);
                Assert.Equal("B3c", hidden.RetrieveSheetData("B3").TabName);
                Assert.Null(hidden.RetrieveSheetData("ZZ9"));
                Assert.Equal("F", hidden.GetInsertBeforeSheet("A4", 10));
                Assert.Equal(21.01, hidden.GetNextIndexInSection("Current Assets"), 6);
            }
        }

        [Fact]
        public void ExpandableRangeIsFoundAmongTheNumberedRanges()
        {
            using (var session = Start(out var wb))
            {
                // C12 lies in rExpand1 and C16 in rExpand2. C14 lies in neither, and the method
                // gives an empty string for it, not null.
                var f = new EWSBaseSheet("F");
                var sheet = (Microsoft.Office.Interop.Excel.Worksheet)wb.Worksheets["F"];
                Assert.Equal("rExpand1", f.GetSelectedExpandableRangeName(sheet.Range["C12"]));
                Assert.Equal("", f.GetSelectedExpandableRangeName(sheet.Range["C14"]));
                Assert.Equal("rExpand2", f.GetSelectedExpandableRangeName(sheet.Range["C16"]));
            }
        }

        [Fact]
        public void ErrorsAreAppendedToTheErrorLogSheet()
        {
            using (var session = Start(out var wb))
            {
                // Constructing the ErrorLog is enough to append the exception message, which lands
                // as the last used cell of the log sheet's column 2.
                session.WithDialogs(() => new ErrorLog(new System.InvalidOperationException("sample failure")));
                Assert.Equal("sample failure", wb.XL.Worksheet("ErrorLog").Column(2).LastCellUsed().GetString());
            }
        }
    }
}
