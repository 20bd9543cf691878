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
        private static string Cell(Workbook wb, string sheet, string address) => System.Convert.ToString(((Worksheet)wb.Worksheets[sheet]).Range[address].Value2);

        private static string LastYear(AddinSession session)
        {
            string path = Path.Combine(session.Folder, "EWS Workpaper LY.xlsm");
            File.Copy(Path.Combine(AddinSession.Root, "samples", "EWS Workpaper LY.xlsm"), path, true);
            return path;
        }

        // The view model as the view binds it, with every schedule unticked.
        private static RollForwardVM Untick(RollForwardVM vm, string path)
        {
            vm.BrowsePath = path;
            vm.CurrentForm = new System.Windows.Forms.Form();
            vm.ImportA1 = vm.ImportA4 = vm.ImportCF = vm.ImportF1 = vm.ImportH1 = vm.ImportI1 = vm.ImportI2 = vm.ImportN1 = vm.ImportN2 = false;
            vm.ImportO1 = vm.ImportP1 = vm.ImportP2 = vm.ImportQ2 = vm.ImportQ3 = vm.ImportQ4 = vm.ImportR = vm.ImportV1 = vm.ImportV2 = vm.ImportV2a = false;
            vm.ImportCustom = vm.ImportSD = vm.ImportSettings = false;
            return vm;
        }

        [Fact]
        public void RollForwardCarriesWorkbenchAndH1AndClosesLastYear()
        {
            using (var session = new AddinSession())
            {
                var ty = session.Open();
                session.AttachAsLicensed();
                var vm = Untick(new RollForwardVM(false), LastYear(session));
                vm.ImportH1 = true;
                Assert.True(vm.ImportCommand.CanExecute(null));
                session.WithDialogs(() => vm.ImportCommand.Execute(null));

                Assert.Contains("GetWorkbookVersion(Workbook EWS Workpaper LY.xlsm)", session.Output.ToString());
                Assert.Equal("Last Year Client Limited", Cell(ty, "Workbench", "C2"));
                Assert.Equal("123-456-789", Cell(ty, "Workbench", "C5"));
                Assert.Equal("1500", Cell(ty, "H1", "G10"));
                Assert.Equal(XlSheetVisibility.xlSheetVisible, ((Worksheet)ty.Worksheets["H1"]).Visible);
                Assert.Equal(1, session.Excel.Workbooks.Count);
                Assert.Equal("Workbench", ((Worksheet)session.Excel.ActiveSheet).Name);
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
                var vm = new RollForwardVM(true);
                Assert.True(vm.ImportSettings);
                Untick(vm, LastYear(session));
                Assert.False(vm.ImportCommand.CanExecute(null));
                vm.ImportCustom = vm.ImportSettings = true;
                session.WithDialogs(() => vm.ImportCommand.Execute(null));

                HiddenSheet hidden = session.Module.wsWorkpapers.hiddenSheet;
                Assert.Equal("777", Cell(ty, "X1", "C5"));
                Assert.Equal("Custom", hidden.RetrieveSheetData("X1").SheetType);
                Assert.Equal("Z", hidden.RetrieveSheetData("Z9").SheetType);
                Assert.Equal("Link", hidden.RetrieveSheetData("Portal").SheetType);
                Assert.Equal("http://portal.example/client", hidden.RetrieveSheetData("Portal").Hyperlink);
                // Settings: an unlocked or empty setting takes last year's value, a locked one keeps this year's.
                Assert.Equal("Net to D3", Cell(ty, "Setup", "C4"));
                Assert.Equal("https://ly.ifirm.example", Cell(ty, "Setup", "C6"));
                Assert.Equal("Local computer / network", Cell(ty, "Setup", "C8"));
                Assert.Equal(1, session.Excel.Workbooks.Count);
                Assert.DoesNotContain(session.Dialogs, d => d.Contains("rror"));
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
                session.WithDialogs(() =>
                {
                    session.Excel.OpenWorkbook(path);
                    session.Excel.SetCell("Hidden", "BB70", "-1");
                    session.Excel.SaveActive();
                    session.Excel.CloseActive();
                });
                var vm = Untick(new RollForwardVM(false), path);
                vm.ImportH1 = true;
                session.Dialogs.Clear();
                session.WithDialogs(() => vm.ImportCommand.Execute(null));

                Assert.Contains(session.Dialogs, d => d.Contains("Import failed"));
                Assert.Equal("Sample Client Limited", Cell(ty, "Workbench", "C2"));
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
                session.Excel.SetCell("Setup", "C71", LastYear(session));
                session.Dialogs.Clear();
                session.WithDialogs(() => session.Excel.ClickHyperlink("Setup", "D70"));

                Assert.Contains(session.Dialogs, d => d.Contains("Import settings complete"));
                Assert.Equal("Net to D3", Cell(ty, "Setup", "C4"));
                Assert.Equal("https://ly.ifirm.example", Cell(ty, "Setup", "C6"));
                Assert.Equal("Local computer / network", Cell(ty, "Setup", "C8"));
            }
        }
    }
}
