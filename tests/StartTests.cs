/*
 * Tests how the add-in module starts against Excel, tells workpaper kinds apart, and handles the
 * refused licence. Each test opens a sample through AddinSession and checks the ribbon state, the
 * activation result and the sheet-adding calls the workbook's code makes. One test instead checks
 * the host's App.config against every URL setting of the add-in.
 */
using System.Linq;
using AddinExpress.MSO;
using LorraRex;
using Xunit;

namespace LorraRex.Tests
{
    // The start: the module connects to the stand-in Excel, recognises workpapers by wbID, and answers the workbook's VBA.
    public class StartTests
    {
        [Fact]
        public void EwsWorkpaperIsPreparedWithTheRibbonDisabledButTheAddinGroup()
        {
            using (var session = new AddinSession())
            {
                session.Open();
                Assert.IsType<EWSWorkpapers>(session.Module.wsWorkpapers);
                Assert.True(session.Module.wsWorkpapers.isActive);
                // The licence lease is refused when the workpaper opens, which is why the ribbon
                // stays disabled.
                Assert.Contains(session.Dialogs, d => d.Contains("Failed to get a lease"));
                Assert.True(session.Module.tabLorraRex.Visible);
                // Home is unavailable while Activate stays available, so an unlicensed user can
                // still try to activate.
                Assert.False(session.Module.IsRibbonControlAvailable(session.Control<ADXRibbonButton>("btnHome")));
                Assert.True(session.Module.IsRibbonControlAvailable(session.Control<ADXRibbonButton>("btnActivate")));
                Assert.False(session.Control<ADXRibbonButton>("btnDeactivate").Enabled);
            }
        }

        // The host example's configuration: every outside address the add-in reads from its settings goes to the local server.
        [Fact]
        public void TheHostPointsEveryOutsideAddressAtTheLocalServer()
        {
            var config = System.Xml.Linq.XDocument.Load(System.IO.Path.Combine(AddinSession.Root, "stubs", "ExcelHost", "App.config"));
            // Maps each setting's name attribute to its value element. Every Settings property
            // whose name ends in "URL" is then checked against the local server's address; a
            // missing entry yields a text naming the setting, so the assertion fails showing which
            // one.
            var values = config.Descendants("setting").ToDictionary(s => (string)s.Attribute("name"), s => (string)s.Element("value"));
            foreach (var url in typeof(AddinModule).Assembly.GetType("LorraRex.Properties.Settings").GetProperties().Where(p => p.Name.EndsWith("URL")))
                Assert.StartsWith("http://127.0.0.1:5087/", values.TryGetValue(url.Name, out string value) ? value : url.Name + " is not set");
        }

        [Fact]
        public void LorledorAndPlainWorkbooksAreToldApart()
        {
            using (var session = new AddinSession())
            {
                session.Open("LORLEDOR Workpaper.xlsm");
                Assert.IsType<LORLEDORWorkpapers>(session.Module.wsWorkpapers);
                session.Open("EWS Workpaper.xlsm");
                Assert.IsType<EWSWorkpapers>(session.Module.wsWorkpapers);
                var ews = session.Module.wsWorkpapers;
                session.Open("Plain workbook.xlsx");
                // A plain workbook keeps the last workpaper instance but marks it inactive.
                Assert.Same(ews, session.Module.wsWorkpapers);
                Assert.False(ews.isActive);
            }
        }

        [Fact]
        public void ActivateIsRefusedAndTheAddinStaysUnactivated()
        {
            using (var session = new AddinSession())
            {
                session.Open();
                session.Dialogs.Clear();
                // The cast picks the non-generic WithDialogs, since the click returns nothing.
                session.WithDialogs((System.Action)(() => session.Control<ADXRibbonButton>("btnActivate").Click()));
                Assert.Contains(session.Dialogs, d => d.Contains("Failed to get a lease"));
                Assert.Equal(0, session.Module.Isactivated());
                Assert.True(session.Control<ADXRibbonButton>("btnActivate").Enabled);
            }
        }

        [Fact]
        public void ShowSheetShowsAnExistingSheetAddsAMissingOneAndRefusesAnUnknownOne()
        {
            using (var session = new AddinSession())
            {
                var wb = session.Open();
                // ShowSheet returns 2 for a sheet already present, 1 when it adds the sheet (Q4
                // brings Q4b with it) and 0 for a name it does not know.
                Assert.Equal(2, session.WithDialogs(() => session.Module.ShowSheet("A4")));
                Assert.Equal(1, session.WithDialogs(() => session.Module.ShowSheet("Q4")));
                Assert.Contains("Q4b", wb.SheetList().Select(s => s.Name));
                Assert.Equal(0, session.WithDialogs(() => session.Module.ShowSheet("ZZ9")));
                Assert.Equal("2026", session.Module.GetAddinVersion());
            }
        }

        [Fact]
        public void ShowMultiSheetsAddsTheNumberedSheets()
        {
            using (var session = new AddinSession())
            {
                var wb = session.Open();
                // ShowMultiSheets("F1", 2, 0) returns 1 and leaves two sheets whose names start
                // with F1.
                Assert.Equal(1, session.WithDialogs(() => session.Module.ShowMultiSheets("F1", 2, 0)));
                var names = wb.SheetList().Select(s => s.Name).ToList();
                Assert.Equal(2, names.Count(n => n.StartsWith("F1")));
            }
        }
    }
}
