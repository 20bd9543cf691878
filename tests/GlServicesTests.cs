using AddinExpress.MSO;
using LorraRex;
using Xunit;

namespace LorraRex.Tests
{
    // The accounting services (Xero, Reckon One) against the local stand-in server: sign-in through the browser stand-in
    // to the add-in's loopback listener, Import GL Data, Upload Journal. The stored organisation (Hidden!rR_ClientGuid)
    // is set so the picker (a WPF view that does not open here) is not needed.
    public class GlServicesTests
    {
        private const string XeroTenant = "7c2d5e1a-4b7f-4d7e-9c1a-2f5b8e3d6a01", ReckonBook = "b1a2c3d4-0001-4e5f-8a9b-0c1d2e3f4a51";

        // qSystem is set before the sheet events are attached; tokens from an earlier session's server are dropped.
        private static void Start(AddinSession session, string system, string org)
        {
            session.Open();
            TokenManager.DeleteTokens();
            TokenManager._RefreshToken = null;
            session.Excel.SetCell("Setup", "C2", system);
            session.Excel.SetCell("Hidden", "BB60", org);
            session.AttachAsLicensed();
        }

        private static void ImportGL(AddinSession session) => session.WithDialogs(() => session.Control<ADXRibbonButton>("btnImportGL").Click());

        // Upload Journal from D1 (journals 1000-1002: depreciation 1000, audit accrual 230, unbilled sales 575; no GST amounts); returns rLastPosted.
        private static string UploadD1(AddinSession session)
        {
            session.WithDialogs(() => session.Excel.ActivateSheet("D1"));
            var vm = session.WithDialogs(() => new JournalUploadVM());
            vm.CurrentForm = new System.Windows.Forms.Form();
            session.WithDialogs(() => vm.UploadCommand.Execute(null));
            return System.Convert.ToString(vm.JSheet.Range["rLastPosted"].Value2);
        }

        private static string Coa(AddinSession session, string range) => session.Excel.DescribeSheet("COA", range).Replace("\r", "");

        [Fact]
        public void XeroImportSignsInAndFillsTheChartOfAccounts()
        {
            using (var session = new AddinSession())
            {
                Start(session, "Xero - API", XeroTenant);
                ImportGL(session);
                Assert.Contains("Run: insertformulasB1()", session.Output.ToString());
                string rows = Coa(session, "A1:G3");
                Assert.Contains("A1\tSample Client Limited\nA2\t090\nB2\tBusiness Bank Account\nC2\t52849\nE2\t26425", rows);
                Assert.Contains("A3\t200\nB3\tSales\nC3\t-20000\nE3\t-20000\nG3\t2", rows);
                Assert.Contains("Sample Client Limited", session.Excel.DescribeSheet("Workbench"));
            }
        }

        [Fact]
        public void XeroUploadJournalStoresTheJournalsAndTheNextTrialBalanceCountsThem()
        {
            using (var session = new AddinSession())
            {
                Start(session, "Xero - API", XeroTenant);
                Assert.Equal("1002", UploadD1(session));
                ImportGL(session);
                // in this year's balances only
                string coa = Coa(session, "A3:E9");
                Assert.Contains("C3\t-20575\nE3\t-20000", coa);
                Assert.Contains("C4\t9000\nE4\t8000", coa);
                Assert.Contains("C6\t230\nE6\t0", coa);
                Assert.Contains("C9\t-1000\nE9\t0", coa);
            }
        }

        [Fact]
        public void ReckonImportSignsInAndFillsTheChartOfAccounts()
        {
            using (var session = new AddinSession())
            {
                Start(session, "Reckon One", ReckonBook);
                ImportGL(session);
                Assert.Contains("Run: insertformulasB1()", session.Output.ToString());
                Assert.Contains("A1\tSample Client Limited\nA2\t090\nB2\tCheque Account\nC2\t52849\nE2\t26425", Coa(session, "A1:G2"));
            }
        }

        [Fact]
        public void ReckonUploadJournalStoresTheJournalsAndTheNextTrialBalanceCountsThem()
        {
            using (var session = new AddinSession())
            {
                Start(session, "Reckon One", ReckonBook);
                Assert.Equal("1002", UploadD1(session));
                ImportGL(session);
                string coa = Coa(session, "A3:E9");
                Assert.Contains("C3\t-575\nE3\t0", coa);
                Assert.Contains("C4\t9000\nE4\t8000", coa);
                Assert.Contains("C6\t230\nE6\t0", coa);
                Assert.Contains("C9\t-1000\nE9\t0", coa);
            }
        }
    }
}
