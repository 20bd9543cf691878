/*
 * Tests rolling last year's workpaper forward into this year's, and importing Setup settings from
 * another workpaper. Most tests open a fresh copy of this year's sample, attach its events and
 * ribbon through AttachAsLicensed, and build a RollForwardVM with every box cleared against a
 * fresh copy of last year's sample. They then tick only the schedules they check and run
 * ImportCommand inside WithDialogs, so each modal dialog is answered and an unanswered error box
 * fails the test. Afterwards they read cells, visibility and the hidden sheet register of this
 * year's workbook. The Setup tests instead put a path in Setup!C71 and click the D70 hyperlink.
 */
using System.IO;
using System.Linq;
using AddinExpress.MSO;
using ExcelStandIn;
using LorraRex;
using Microsoft.Office.Interop.Excel;
using Xunit;

namespace LorraRex.Tests
{
    // Roll forward from last year's workpaper (samples/EWS Workpaper LY.xlsm) into this year's, and importing Setup settings.
    public class RollForwardTests
    {
        /// <summary>
        /// Reads Value2 through Convert.ToString, so numbers and dates are compared as text: 1500
        /// becomes "1500" and 0.5 becomes "0.5".
        /// </summary>
        private static string Cell(Workbook wb, string sheet, string address) => System.Convert.ToString(((Worksheet)wb.Worksheets[sheet]).Range[address].Value2);

        /// <summary>
        /// Copies the sample into the session's temporary folder, overwriting any earlier copy.
        /// Each test therefore works on its own file, and a test may change that file on disk
        /// without touching the sample.
        /// </summary>
        private static string LastYear(AddinSession session)
        {
            string path = Path.Combine(session.Folder, "EWS Workpaper LY.xlsm");
            File.Copy(Path.Combine(AddinSession.Root, "samples", "EWS Workpaper LY.xlsm"), path, true);
            return path;
        }

        // The view model as the view binds it, with every schedule unticked.
        private static RollForwardVM Untick(RollForwardVM vm, string path)
        {
            // The roll reads from the path the view would bind to its browse box.
            vm.BrowsePath = path;
            // Gives the view model a form of its own, as the view would otherwise set one.
            vm.CurrentForm = new System.Windows.Forms.Form();
            // All the schedule flags are cleared, so each test ticks only the ones it asserts on
            // and no other schedule's import can change the cells it reads. ImportValidationPoints
            // is not among them.
            vm.ImportA1 = vm.ImportA4 = vm.ImportCF = vm.ImportF1 = vm.ImportH1 = vm.ImportI1 = vm.ImportI2 = vm.ImportN1 = vm.ImportN2 = false;
            vm.ImportO1 = vm.ImportP1 = vm.ImportP2 = vm.ImportQ2 = vm.ImportQ3 = vm.ImportQ4 = vm.ImportR = vm.ImportV1 = vm.ImportV2 = vm.ImportV2a = false;
            vm.ImportCustom = vm.ImportSD = vm.ImportSettings = false;
            return vm;
        }

        /// <summary>
        /// Only H1 is ticked, yet the Workbench values are checked too: Workbench C2 and F5 come
        /// over alongside the single ticked schedule.
        /// </summary>
        [Fact]
        public void RollForwardCarriesWorkbenchAndH1AndClosesLastYear()
        {
            using (var session = new AddinSession())
            {
                var ty = session.Open();
                session.AttachAsLicensed();
                var vm = Untick(new RollForwardVM(false), LastYear(session));
                vm.ImportH1 = true;
                // With H1 ticked the command must be runnable; the settings test checks the
                // opposite once every flag is cleared.
                Assert.True(vm.ImportCommand.CanExecute(null));
                session.WithDialogs(() => vm.ImportCommand.Execute(null));

                // The Excel object's Output records the calls made on it, which shows that the
                // version was read from last year's workbook.
                Assert.Contains("GetWorkbookVersion(Workbook EWS Workpaper LY.xlsm)", session.Output.ToString());
                Assert.Equal("Last Year Client Limited", Cell(ty, "Workbench", "C2"));
                Assert.Equal("123-456-789", Cell(ty, "Workbench", "F5"));
                Assert.Equal("1500", Cell(ty, "H1", "G10"));
                Assert.Equal(XlSheetVisibility.xlSheetVisible, ((Worksheet)ty.Worksheets["H1"]).Visible);
                // A count of one means last year's workbook, opened for the roll, was closed again
                // and only this year's is left.
                Assert.Equal(1, session.Excel.Workbooks.Count);
                Assert.Equal("Workbench", ((Worksheet)session.Excel.ActiveSheet).Name);
                // "rror" matches both "Error" and "error", so one check covers either
                // capitalisation in a dialog's text.
                Assert.DoesNotContain(session.Dialogs, d => d.Contains("rror"));
            }
        }

        /// <summary>
        /// Casts a worksheet looked up by name, for reading Visible, row Hidden flags and named
        /// ranges.
        /// </summary>
        private static Worksheet Sheet(Workbook wb, string name) => (Worksheet)wb.Worksheets[name];

        [Fact]
        public void RollForwardCarriesA1CFI2Q2AndV1ThroughTheirClasses()
        {
            using (var session = new AddinSession())
            {
                var ty = session.Open();
                session.AttachAsLicensed();
                var vm = Untick(new RollForwardVM(false), LastYear(session));
                // Five schedules are rolled in one run; each follows its own rules, checked block
                // by block below.
                vm.ImportA1 = vm.ImportCF = vm.ImportI2 = vm.ImportQ2 = vm.ImportV1 = true;
                session.WithDialogs(() => vm.ImportCommand.Execute(null));

                // A1: last year's current column becomes last year's, last year's becomes the year before.
                Assert.Equal(new[] { "100", "200", "300", "90", "180", "270", "A1-LY", "Yes" },
                    new[] { "D15", "D16", "D17", "E15", "E16", "E17", "B3", "C3" }.Select(a => Cell(ty, "A1", a)));
                // A1 is shown on this year's workbook once it has been rolled.
                Assert.Equal(XlSheetVisibility.xlSheetVisible, Sheet(ty, "A1").Visible);
                // CF: the notes block.
                Assert.Equal("Debtor circularised", Cell(ty, "CF", "B11"));
                Assert.Equal("500", Cell(ty, "CF", "C11"));
                Assert.Equal("Follow up the bond", Cell(ty, "CF", "B12"));
                // I2 (last year's version 2026.1 reads the named cells): closing values open this year, the block shown.
                Assert.Equal("Acme Shares", Cell(ty, "I2", "C7"));
                Assert.Equal("1/04/2025", Cell(ty, "I2", "I7"));
                Assert.Equal("2500.5", Cell(ty, "I2", "I9"));
                Assert.Equal("1000", Cell(ty, "I2", "H9"));
                // Row 7 holds the rolled I2 block; its row must not stay hidden.
                Assert.False((bool)Sheet(ty, "I2").Range["A7"].EntireRow.Hidden);
                // Q2: last year's column C and J go to C and F.
                Assert.Equal("Loss 2024", Cell(ty, "Q2", "C5"));
                Assert.Equal("1234", Cell(ty, "Q2", "F5"));
                // V1: the ticked insurance section, this year's amounts become last year's.
                Assert.Equal("R", Cell(ty, "V1", "B7"));
                Assert.Equal("340", Cell(ty, "V1", "E8"));
                Assert.Equal("60", Cell(ty, "V1", "E9"));
                // Row 8 holds the insurance amounts moved across; the section's rows are unhidden.
                Assert.False((bool)Sheet(ty, "V1").Range["A8"].EntireRow.Hidden);
                // V1's ACC section (check cell rT2ChkACC) likewise.
                Assert.Equal("R", Cell(ty, "V1", "B3"));
                Assert.Equal("275", Cell(ty, "V1", "E4"));
                // The ACC section's amount row at 4 is shown as well, like the insurance section's
                // row at 8.
                Assert.False((bool)Sheet(ty, "V1").Range["A4"].EntireRow.Hidden);
                Assert.DoesNotContain(session.Dialogs, d => d.Contains("rror"));
            }
        }

        [Fact]
        public void RollForwardCarriesN1N2RAndLandRichEntities()
        {
            using (var session = new AddinSession())
            {
                var ty = session.Open();
                session.AttachAsLicensed();
                var vm = Untick(new RollForwardVM(false), LastYear(session));
                vm.ImportN1 = vm.ImportN2 = vm.ImportR = true;
                session.WithDialogs(() => vm.ImportCommand.Execute(null));

                // The hidden sheet register held by the module's workpapers records each added
                // sheet's count, type and on/off state.
                HiddenSheet hidden = session.Module.wsWorkpapers.hiddenSheet;
                // N1 / N2: one register each, closing balance to opening, the count on the Workbench.
                Assert.Equal("8000", Cell(ty, "N1.1", "J11"));
                Assert.Equal("650", Cell(ty, "N2.1", "E9"));
                Assert.Equal("1", Cell(ty, "Workbench", "AA40"));
                Assert.Equal("1", Cell(ty, "Workbench", "AA41"));
                Assert.Equal(XlSheetVisibility.xlSheetVisible, Sheet(ty, "N1.1").Visible);
                // The register's count for N1 matches the count of 1 written to Workbench AA40.
                Assert.Equal(1, hidden.RetrieveSheetData("N1").SheetCount);
                // R: calculation method, portfolio losses, the property column and its R1.1 sheet.
                Assert.Equal("Portfolio", Cell(ty, "R", "C3"));
                Assert.Equal("4200", Cell(ty, "R", "A6"));
                // Row 7 stays hidden while row 6 carries the loss amount.
                Assert.True((bool)Sheet(ty, "R").Range["A7"].EntireRow.Hidden);
                // Each expected value lines up with the address at the same position: D10 is
                // "Yes", D11 "100%", D12 "n/a", D14 "Not elected", and D7 "300".
                Assert.Equal(new[] { "Yes", "100%", "n/a", "Not elected", "300" }, new[] { "D10", "D11", "D12", "D14", "D7" }.Select(a => Cell(ty, "R", a)));
                Assert.Equal("12 Rental Road", Cell(ty, "R1.1", "C3"));
                Assert.Equal("900", Cell(ty, "R1.1", "C8"));
                // AA42 counts the R1.1 property sheets, as AA40 and AA41 count the N1 and N2
                // registers.
                Assert.Equal("1", Cell(ty, "Workbench", "AA42"));
                // Land Rich Entities: shown and switched on, owners and last year's carried-forward interest.
                Assert.Equal(XlSheetVisibility.xlSheetVisible, Sheet(ty, "Land Rich Entities").Visible);
                // OnOff of 1 records that the sheet was switched on in the register, beyond its
                // being visible.
                Assert.Equal(1, hidden.RetrieveSheetData("Land Rich Entities").OnOff);
                Assert.Equal("Owner One Ltd", Cell(ty, "Land Rich Entities", "B7"));
                Assert.Equal("0.5", Cell(ty, "Land Rich Entities", "C7"));
                Assert.Equal("1200", Cell(ty, "Land Rich Entities", "I7"));
                Assert.Equal("Owner One Ltd", Cell(ty, "Land Rich Entities", "B13"));
                // Row 13 repeats the owner from row 7, and I21 holds last year's carried-forward
                // interest.
                Assert.Equal("300", Cell(ty, "Land Rich Entities", "I21"));
                Assert.DoesNotContain(session.Dialogs, d => d.Contains("rror"));
            }
        }

        [Fact]
        public void RollForwardAddsQ4FromTheStoreAndCarriesShareholdings()
        {
            using (var session = new AddinSession())
            {
                var ty = session.Open();
                session.AttachAsLicensed();
                var vm = Untick(new RollForwardVM(false), LastYear(session));
                // Q4 is not on this year's workbook beforehand; the roll adds it, and the checks
                // below find it together with Q4b.
                vm.ImportQ4 = true;
                session.WithDialogs(() => vm.ImportCommand.Execute(null));

                // Q4: the shareholder and last year's closing shares as this year's opening shares.
                Assert.Equal("Jane Smith", Cell(ty, "Q4", "B6"));
                Assert.Equal("120", Cell(ty, "Q4", "C6"));
                // Q4b: last year's change column (as values) inserted just before this year's column.
                Range endTy = Sheet(ty, "Q4b").Range["end_ty"];
                Assert.Equal("30/06/2025", Cell(ty, "Q4b", endTy.Offset[0, -1].Address[false, false]));
                Assert.Equal("20", Cell(ty, "Q4b", endTy.Offset[2, -1].Address[false, false]));
                Assert.DoesNotContain(session.Dialogs, d => d.Contains("rror"));
            }
        }

        [Fact]
        public void RollForwardQ4LeavesThisYearsSurplusExpansionRowsBlank()
        {
            using (var session = new AddinSession())
            {
                var ty = session.Open();
                session.AttachAsLicensed();
                // This year's Q4 is already in, with one expansion row more than last year's.
                session.WithDialogs(() => session.Module.wsWorkpapers.AddSheet("Q4"));
                Sheet(ty, "Q4").Range["A7"].EntireRow.Insert();
                var vm = Untick(new RollForwardVM(false), LastYear(session));
                vm.ImportQ4 = true;
                session.WithDialogs(() => vm.ImportCommand.Execute(null));

                // Row 6 receives last year's data, while the surplus row 7 must come out empty
                // rather than repeat or shift the data.
                Assert.Equal(new[] { "Jane Smith", "120", null, null }, new[] { "B6", "C6", "B7", "C7" }.Select(a => Cell(ty, "Q4", a)));
                Assert.DoesNotContain(session.Dialogs, d => d.Contains("rror"));
            }
        }

        [Fact]
        public void RollForwardRunsTheWorkbookMacroForItsSheetsAndCarriesSupportingDocLinks()
        {
            using (var session = new AddinSession())
            {
                var ty = session.Open();
                session.AttachAsLicensed();
                var vm = Untick(new RollForwardVM(false), LastYear(session));
                // Seven schedules, plus the supporting docs, are handled by the workbook's own
                // macro rather than by add-in code.
                vm.ImportA4 = vm.ImportF1 = vm.ImportI1 = vm.ImportO1 = vm.ImportP1 = vm.ImportP2 = vm.ImportQ3 = vm.ImportSD = true;
                session.WithDialogs(() => vm.ImportCommand.Execute(null));

                // The macro is run once per sheet, with the sheet name, last year's workbook, this
                // year's workbook and the year 2025. The recorded call text must match exactly.
                foreach (string sheet in new[] { "A4", "F1", "I1", "O1", "P1", "P2", "Q3" })
                    Assert.Contains($"Run: 'EWS Workpaper.xlsm'!RollForwardSheets(\"{sheet}\", Workbook EWS Workpaper LY.xlsm, Workbook EWS Workpaper.xlsm, 2025)", session.Output.ToString());
                // Supporting docs: last year's link on A4's row arrives on this year's.
                Assert.Equal("=HYPERLINK(\"http://docs.example/a4-workings.pdf\",\"A4 workings\")", (string)Sheet(ty, "Supporting Docs").Range["B4"].Formula);
                Assert.Equal("A4 workings", Cell(ty, "Supporting Docs", "B4"));
                // Last year's workbook is closed again here too, after the macro runs.
                Assert.Equal(1, session.Excel.Workbooks.Count);
                Assert.DoesNotContain(session.Dialogs, d => d.Contains("rror"));
            }
        }

        [Fact]
        public void RollForwardRunsTheMacroForV2AndV2aThenUpdatesTheirRows()
        {
            using (var session = new AddinSession())
            {
                var ty = session.Open();
                session.AttachAsLicensed();
                var vm = Untick(new RollForwardVM(false), LastYear(session));
                vm.ImportV2 = vm.ImportV2a = true;
                session.WithDialogs(() => vm.ImportCommand.Execute(null));

                // V2 and V2a go through the same macro call, and the add-in then sets which rows
                // are shown.
                Assert.Contains("Run: 'EWS Workpaper.xlsm'!RollForwardSheets(\"V2\", Workbook EWS Workpaper LY.xlsm, Workbook EWS Workpaper.xlsm, 2025)", session.Output.ToString());
                Assert.Contains("Run: 'EWS Workpaper.xlsm'!RollForwardSheets(\"V2a\", Workbook EWS Workpaper LY.xlsm, Workbook EWS Workpaper.xlsm, 2025)", session.Output.ToString());
                // V2 (method 1): the method 2 row hidden. V2a (type one farm, more than 20% not answered): its question and table 2 shown, table 1 and the type-two question hidden.
                Worksheet v2 = Sheet(ty, "V2"), v2a = Sheet(ty, "V2a");
                Assert.False((bool)v2.Range["A5"].EntireRow.Hidden);
                Assert.True((bool)v2.Range["A6"].EntireRow.Hidden);
                // The flags for rows 5, 6, 7 and 8 of V2a, in order: shown, hidden, shown, hidden.
                Assert.Equal(new[] { false, true, false, true }, new[] { 5, 6, 7, 8 }.Select(r => (bool)v2a.Range["A" + r].EntireRow.Hidden));
                Assert.DoesNotContain(session.Dialogs, d => d.Contains("rror"));
            }
        }

        [Fact]
        public void RollForwardCarriesCustomValidationPoints()
        {
            using (var session = new AddinSession())
            {
                var ty = session.Open();
                session.AttachAsLicensed();
                var vm = Untick(new RollForwardVM(false), LastYear(session));
                // ImportValidationPoints is ticked here beside H1, since Untick leaves this flag
                // as constructed.
                vm.ImportH1 = vm.ImportValidationPoints = true;
                session.WithDialogs(() => vm.ImportCommand.Execute(null));

                Assert.Equal("Last year's firm checks", Cell(ty, "Custom Validation Points", "B2"));
                // Row 13 holds the entry "F" with number 1, and row 14 the entry "H1" with number
                // 2, whose question is checked next.
                Assert.Equal(new[] { "F", "1", "H1", "2" }, new[] { "A13", "B13", "A14", "B14" }.Select(a => Cell(ty, "Custom Validation Points", a)));
                Assert.Equal("Has the partner reviewed the cash position?", Cell(ty, "Custom Validation Points", "C14"));
                Assert.DoesNotContain(session.Dialogs, d => d.Contains("rror"));
            }
        }

        [Fact]
        public void RollForwardCarriesCustomSheetsZSheetsLinksAndSettings()
        {
            using (var session = new AddinSession())
            {
                var ty = session.Open();
                session.AttachAsLicensed();
                // Constructed with true, the view model starts with ImportSettings ticked, as the
                // next line asserts.
                var vm = new RollForwardVM(true);
                Assert.True(vm.ImportSettings);
                Untick(vm, LastYear(session));
                // Once every flag is cleared, the command refuses to run.
                Assert.False(vm.ImportCommand.CanExecute(null));
                vm.ImportCustom = vm.ImportSettings = true;
                session.WithDialogs(() => vm.ImportCommand.Execute(null));

                HiddenSheet hidden = session.Module.wsWorkpapers.hiddenSheet;
                // X1 is a custom sheet carried with its cell data and registered as "Custom"; Z9
                // and Portal are registered as "Z" and "Link" sheets.
                Assert.Equal("777", Cell(ty, "X1", "C5"));
                Assert.Equal("Custom", hidden.RetrieveSheetData("X1").SheetType);
                Assert.Equal("Z", hidden.RetrieveSheetData("Z9").SheetType);
                Assert.Equal("Link", hidden.RetrieveSheetData("Portal").SheetType);
                // The Link entry keeps its target in the register's Hyperlink field.
                Assert.Equal("http://portal.example/client", hidden.RetrieveSheetData("Portal").Hyperlink);
                // Settings: an unlocked setting takes last year's value, a locked one keeps this year's.
                Assert.Equal("Net to D3", Cell(ty, "Setup", "C4"));
                Assert.Equal("Local computer / network", Cell(ty, "Setup", "C8"));
                Assert.Equal(1, session.Excel.Workbooks.Count);
                Assert.DoesNotContain(session.Dialogs, d => d.Contains("rror"));
            }
        }

        [Fact]
        public void AFailedSettingsImportInTheRollLeavesExcelAlertsOn()
        {
            using (var session = new AddinSession())
            {
                var ty = session.Open();
                session.AttachAsLicensed();
                // Setup protected with a password the workpaper does not hold: the settings import cannot unprotect it.
                Sheet(ty, "Setup").Protect("own");
                var vm = Untick(new RollForwardVM(false), LastYear(session));
                vm.ImportSettings = true;
                // The queued "OK" closes the expected error box. Without it, WithDialogs would
                // count that box as unexpected and fail the test.
                session.Answers.Enqueue("OK");
                session.WithDialogs(() => vm.ImportCommand.Execute(null));

                Assert.Contains(session.Dialogs, d => d.Contains("error has occurred"));
                // Even after the failure, Excel's DisplayAlerts must be back on, so alerts are not
                // left off for the user.
                Assert.True(session.Excel.DisplayAlerts);
            }
        }

        [Fact]
        public void ARejectedVersionStopsTheRollAndClosesLastYear()
        {
            using (var session = new AddinSession())
            {
                var ty = session.Open();
                session.AttachAsLicensed();
                string path = LastYear(session);
                // Last year's copy is opened, changed at Hidden!BB70, saved and closed before the
                // roll, so the import reads the altered file.
                session.WithDialogs(() =>
                {
                    session.Excel.OpenWorkbook(path);
                    session.Excel.SetCell("Hidden", "BB70", "-1");
                    session.Excel.SaveActive();
                    session.Excel.CloseActive();
                });
                var vm = Untick(new RollForwardVM(false), path);
                vm.ImportH1 = true;
                // Dialogs from the edit above are cleared, so the check below sees only the roll's
                // dialogs.
                session.Dialogs.Clear();
                session.WithDialogs(() => vm.ImportCommand.Execute(null));

                Assert.Contains(session.Dialogs, d => d.Contains("Import failed"));
                // The Workbench keeps this year's client name, so nothing was carried before the
                // roll stopped.
                Assert.Equal("Sample Client Limited", Cell(ty, "Workbench", "C2"));
                // Last year's workbook is closed even though the roll stopped.
                Assert.Equal(1, session.Excel.Workbooks.Count);
            }
        }

        [Fact]
        public void RollForwardOnABlankWorkpaperRunsTheImportMacro()
        {
            using (var session = new AddinSession())
            {
                session.Open();
                session.AttachAsLicensed();
                // Hidden!BB3 is cleared before the ribbon click; with that value the click runs
                // the workbook's openImportLY macro.
                session.Excel.SetCell("Hidden", "BB3", "");
                session.WithDialogs(() => session.Control<ADXRibbonButton>("btnRollover").Click());
                Assert.Contains("Run: openImportLY()", session.Output.ToString());
            }
        }

        [Fact]
        public void SetupImportTakesSettingsFromAnotherWorkpaper()
        {
            using (var session = new AddinSession())
            {
                var ty = session.Open();
                session.AttachAsLicensed();
                // Setup!C71 holds the path to import from, and clicking the D70 hyperlink starts
                // the import.
                session.Excel.SetCell("Setup", "C71", LastYear(session));
                session.Dialogs.Clear();
                session.WithDialogs(() => session.Excel.ClickHyperlink("Setup", "D70"));

                Assert.Contains(session.Dialogs, d => d.Contains("Import settings complete"));
                Assert.Equal("Net to D3", Cell(ty, "Setup", "C4"));
                Assert.Equal("Local computer / network", Cell(ty, "Setup", "C8"));
                // GSTCodes and TaxationCodes are named ranges on Setup; each holds codes joined
                // with commas.
                Assert.Equal("GST-ZR,GST-EX", Cell(ty, "Setup", "GSTCodes"));
                Assert.Equal("TAX-NR", Cell(ty, "Setup", "TaxationCodes"));
            }
        }

        [Fact]
        public void SetupImportTakesTheD3GstCodesFromAnOldLayoutWorkpaperAndClosesIt()
        {
            using (var session = new AddinSession())
            {
                var ty = session.Open();
                session.AttachAsLicensed();
                // An older layout sample takes a separate route: only the GST and taxation codes
                // come over, not C4.
                string path = Path.Combine(session.Folder, "EWS Workpaper Old.xlsm");
                File.Copy(Path.Combine(AddinSession.Root, "samples", "EWS Workpaper Old.xlsm"), path, true);
                session.Excel.SetCell("Setup", "C71", path);
                session.Dialogs.Clear();
                session.WithDialogs(() => session.Excel.ClickHyperlink("Setup", "D70"));

                Assert.Contains(session.Dialogs, d => d.Contains("Import settings complete"));
                // The six cells above codePL: GST input, output and the four others.
                Assert.Equal(new[] { "811", "812", "813", "814", "815", "816" },
                    new[] { "C53", "C54", "C55", "C56", "C57", "C58" }.Select(a => Cell(ty, "Setup", a)));
                // The GST codes from the list's fourth cell on and the taxation codes from its fifth, joined with commas.
                Assert.Equal("GST-ZR,GST-EX", Cell(ty, "Setup", "GSTCodes"));
                Assert.Equal("TAX-NR", Cell(ty, "Setup", "TaxationCodes"));
                // Not the new layout's import: the default journal sheet stays this year's.
                Assert.Equal("Gross to D3", Cell(ty, "Setup", "C4"));
                Assert.Equal(1, session.Excel.Workbooks.Count);
            }
        }

        [Fact]
        public void SetupImportRefusesAWorkbookThatIsNotAWorkpaperAndClosesIt()
        {
            using (var session = new AddinSession())
            {
                var ty = session.Open();
                session.AttachAsLicensed();
                // A plain .xlsx with no workpaper data is refused with a message, not imported.
                string path = Path.Combine(session.Folder, "Plain workbook.xlsx");
                File.Copy(Path.Combine(AddinSession.Root, "samples", "Plain workbook.xlsx"), path, true);
                session.Excel.SetCell("Setup", "C71", path);
                session.Dialogs.Clear();
                session.WithDialogs(() => session.Excel.ClickHyperlink("Setup", "D70"));

                Assert.Contains(session.Dialogs, d => d.Contains("may not be a valid Electronic Workpapers file"));
                Assert.DoesNotContain(session.Dialogs, d => d.Contains("Import settings complete"));
                // The refused workbook is closed, and Setup C4 keeps this year's value.
                Assert.Equal(1, session.Excel.Workbooks.Count);
                Assert.Equal("Gross to D3", Cell(ty, "Setup", "C4"));
            }
        }
    }
}
