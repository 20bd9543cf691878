using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using AddinExpress.MSO;
using ExcelStandIn;
using Microsoft.Office.Interop.Excel;
using Xunit;

namespace LorraRex.Tests
{
    // LORLEDOR workpapers: the trading report from the statement sheet's "Copy Report" link, the workbook's ribbon and window events,
    // and switching between an EWS and a LORLEDOR workbook.
    public class LorledorTests
    {
        /// <summary>
        /// Looks the sheet up in whichever workbook is active, so it is only meaningful while the
        /// LORLEDOR workpaper is the active workbook.
        /// </summary>
        private static Worksheet Sheet(AddinSession session, string name) => (Worksheet)session.Excel.ActiveWorkbook.Worksheets[name];

        // Clicks "Copy Report" on the statement sheet and returns the HTML fragment the clipboard holds (CF_HTML offsets are UTF-8 bytes).
        private static string CopyReport(AddinSession session)
        {
            // Clearing first means any HTML read below can only come from this click, not from an
            // earlier copy left on the clipboard.
            System.Windows.Forms.Clipboard.Clear();
            session.Excel.ActivateSheet("Livestock");
            session.WithDialogs(() => session.Excel.ClickHyperlink("Livestock", "A2"));
            string data = System.Windows.Forms.Clipboard.GetData("HTML Format") as string;
            Assert.NotNull(data);
            // CF_HTML StartFragment/EndFragment count UTF-8 bytes, so the text is sliced as bytes.
            // Slicing the .NET string by char index would shift the cut by one for every
            // multi-byte character before the fragment.
            byte[] bytes = Encoding.UTF8.GetBytes(data);
            // Reads the decimal after "key:" in the CF_HTML header. If the key is absent, the
            // group is empty and int.Parse throws, which fails the test.
            int Offset(string key) => int.Parse(Regex.Match(data, key + @":(\d+)").Groups[1].Value);
            // The fragment length is End minus Start. For example, StartFragment 150 and
            // EndFragment 900 give 750 bytes decoded from byte 150.
            return Encoding.UTF8.GetString(bytes, Offset("StartFragment"), Offset("EndFragment") - Offset("StartFragment"));
        }

        // The rows of the report's table, each as its cells' texts.
        private static List<string[]> Rows(string html) =>
            XDocument.Parse(html).Descendants("tr").Select(tr => tr.Elements().Select(c => c.Value).ToArray()).ToList();

        /// <summary>
        /// XDocument.Parse throwing would mean the fragment is not well-formed XML. The other
        /// checks cover the title lines, the two year columns and the sheet's protection after the
        /// copy.
        /// </summary>
        [Fact]
        public void CopyReportPutsAWellFormedStatementOnTheClipboardAndLeavesTheSheetProtected()
        {
            using (var session = new AddinSession())
            {
                session.Open("LORLEDOR Workpaper.xlsm");
                session.AttachLorledorAsLicensed();
                // Dialogs raised while opening and attaching are dropped, so the empty check below
                // covers only the copy.
                session.Dialogs.Clear();
                XDocument report = XDocument.Parse(CopyReport(session));
                Assert.Empty(session.Dialogs);
                Assert.Equal(new[] { "Livestock Statement", "Sample Farm Limited", "For the year ended 31 March 2026" },
                    report.Descendants().Where(e => e.Name == "h1" || e.Name == "h2").Select(e => e.Value));
                // Header cells over the label columns are blank, so empty texts are filtered out
                // and only the year headings remain.
                Assert.Equal(new[] { "2026", "2025" }, report.Descendants("thead").Elements("tr").First().Elements("th").Select(e => e.Value).Where(v => v != ""));
                Assert.True(Sheet(session, "Livestock").ProtectContents);
            }
        }

        /// <summary>
        /// The expected rows are internally consistent. For 2026, Sales 48,000 + 30,000 = 78,000,
        /// and less Purchases 8,500 gives a Trading Surplus of 69,500. Adding the stock change
        /// 143,500 − 149,550 = −6,050 and the herd adjustment −1,500 gives 61,950. Quantities
        /// reconcile as 120 − 65 − 2 + 13 + 43 = 109.
        /// </summary>
        [Fact]
        public void TheReportListsTheVisibleLinesOfEachSectionAndTheTotals()
        {
            using (var session = new AddinSession())
            {
                session.Open("LORLEDOR Workpaper.xlsm");
                session.AttachLorledorAsLicensed();
                // Skip(2) drops the two header rows, which are all a report without sections
                // contains. Joining cells with "|" shows blank cells as adjacent bars:
                // "Sales||||||" is a label followed by six empty cells.
                var rows = Rows(CopyReport(session)).Skip(2).Select(r => string.Join("|", r)).ToList();
                Assert.Equal(new[]
                {
                    "Sales||||||",
                    "Mixed age cows|40|1,200.00|48,000|35|1,100.00|38,500",
                    "Rising 2 year heifers|25|1,200.00|30,000|20|1,100.00|22,000",
                    "Sales total|65||78,000|55||60,500",
                    "Purchases||||||",
                    "Rising 1 year bulls|3|1,500.00|4,500|2|1,400.00|2,800",
                    "Weaner calves|10|400.00|4,000|0|0.00|0",
                    "Purchases Total|13||8,500|2||2,800",
                    "Trading Surplus|||69,500|||57,700",
                    "Opening Stock on Hand|120||149,550|115||140,000",
                    "Plus: Closing Stock on Hand||||||",
                    "National Standard Cost||||||",
                    "Mixed age cows|80|1,300.00|104,000|90|1,250.00|112,500",
                    "Rising 2 year heifers|25|1,100.00|27,500|27|1,050.00|28,350",
                    "Herd Scheme||||||",
                    "Breeding bulls|4|3,000.00|12,000|3|2,900.00|8,700",
                    "Total Closing Stock on Hand|109||143,500|120||149,550",
                    "Change in Stock|-11||-6,050|5||9,550",
                    "Non-taxable Herd Adjustment|||-1,500|||-800",
                    "Gross Surplus (Deficit) - Trading|||61,950|||66,450",
                    "Reconciliation of Quantities|2026|||2025||",
                    "Opening Stock on Hand|120|||115||",
                    "Sales|65|||55||",
                    "Deaths|2|||3||",
                    "Purchases|13|||2||",
                    "Natural Increase|43|||61||",
                    "Closing Stock on Hand|109|||120||",
                }, rows);
            }
        }

        /// <summary>
        /// With the section name gone, the report must still close its table and leave the sheet
        /// protected.
        /// </summary>
        [Fact]
        public void WithoutSectionsTheReportIsItsHeaderAsAClosedTable()
        {
            using (var session = new AddinSession())
            {
                session.Open("LORLEDOR Workpaper.xlsm");
                session.AttachLorledorAsLicensed();
                // The name is sheet-scoped, so it is looked up with its "Livestock!" prefix.
                Sheet(session, "Livestock").Names.Item("Livestock!rSales").Delete();
                var rows = Rows(CopyReport(session));
                Assert.Equal(2, rows.Count);
                Assert.True(Sheet(session, "Livestock").ProtectContents);
            }
        }

        [Fact]
        public void TheLorledorRibbonShowsOnlyTheAddinGroupAndTheTabComesBackWithItsWindow()
        {
            using (var session = new AddinSession())
            {
                // The plain workbook is opened first so that the test has a non-workpaper workbook
                // to switch to later.
                session.Open("Plain workbook.xlsx");
                session.Open("LORLEDOR Workpaper.xlsm");
                // unlicensed (the lease refused on opening) it shows no more than licensed
                Assert.Equal(new[] { "Activation" },
                    session.Module.tabLorraRex.Controls.Cast<ADXRibbonGroup>().Where(g => g.Visible).Select(g => g.Id));
                // The handler is captured before attaching so that this same object can be checked
                // after it is disposed below.
                var lorledor = session.Module.wsWorkpapers;
                var events = session.AttachLorledorAsLicensed();
                Assert.IsType<LORLEDORWorkpapers>(lorledor);
                Assert.True(lorledor.isActive);
                Assert.True(session.Module.tabLorraRex.Visible);
                Assert.Equal(new[] { "Activation" },
                    session.Module.tabLorraRex.Controls.Cast<ADXRibbonGroup>().Where(g => g.Visible).Select(g => g.Id));

                // Windows switched by automation (no WorkbookActivate handling): the tab hidden with the window comes back with it.
                session.Excel.UserControl = false;
                // The switch away and back happens with UserControl off. Only the tab's visibility
                // is asserted afterwards.
                session.Excel.ActivateWorkbookByName("Plain workbook.xlsx");
                session.Excel.ActivateWorkbookByName("LORLEDOR Workpaper.xlsm");
                Assert.True(session.Module.tabLorraRex.Visible);

                // A workbook that is no workpaper disposes the LORLEDOR handler: events detached, tab hidden.
                session.Excel.UserControl = true;
                session.Excel.ActivateWorkbookByName("Plain workbook.xlsx");
                // These checks use the objects captured earlier, so they show the original handler
                // and its event objects were detached, not merely replaced.
                Assert.False(lorledor.isActive);
                Assert.False(events.isAttached);
                Assert.False(lorledor.lorledorRibbonEvents.isAttached);
                Assert.False(session.Module.tabLorraRex.Visible);
            }
        }

        /// <summary>
        /// Opening an EWS workbook over a licensed LORLEDOR one must detach the LORLEDOR events,
        /// attach the EWS ribbon events and show every ribbon group.
        /// </summary>
        [Fact]
        public void SwitchingBetweenEwsAndLorledorKeepsEachWorkbooksTabAndHandlers()
        {
            using (var session = new AddinSession())
            {
                session.Open("LORLEDOR Workpaper.xlsm");
                var lorledorEvents = session.AttachLorledorAsLicensed();
                session.Open("EWS Workpaper.xlsm");
                var ews = session.Module.wsWorkpapers;
                Assert.IsType<EWSWorkpapers>(ews);
                Assert.False(lorledorEvents.isAttached);
                Assert.True(ews.ewsRibbonEvents.isAttached);
                Assert.All(session.Module.tabLorraRex.Controls.Cast<ADXRibbonGroup>(), g => Assert.True(g.Visible, g.Id));
                // btnActivate must stay usable in the EWS workbook as well as in LORLEDOR.
                Assert.True(session.Module.IsRibbonControlAvailable(session.Control<ADXRibbonButton>("btnActivate")));

                // Returning to the LORLEDOR workbook swaps the handler type back and leaves the
                // EWS handler inactive with its ribbon events detached.
                session.WithDialogs(() => session.Excel.ActivateWorkbookByName("LORLEDOR Workpaper.xlsm"));
                Assert.IsType<LORLEDORWorkpapers>(session.Module.wsWorkpapers);
                Assert.False(ews.isActive);
                Assert.False(ews.ewsRibbonEvents.isAttached);
                // After attaching as licensed again, the ribbon shows only Activation and the
                // report still copies, so the LORLEDOR workbook works after the round trip.
                session.AttachLorledorAsLicensed();
                Assert.Equal(new[] { "Activation" },
                    session.Module.tabLorraRex.Controls.Cast<ADXRibbonGroup>().Where(g => g.Visible).Select(g => g.Id));
                Assert.Contains("Sample Farm Limited", CopyReport(session));
            }
        }
    }
}
