/*
 * Runs the add-in's iFirm connection against a site served by the session's server, whose address
 * is written to Setup!C6. Sign-in state lives in an XML settings file in the temp folder. Start
 * deletes that file, and the tests read or edit it through Oauth and SetOauth to check how tokens
 * are stored, refreshed and dropped. Ledger pickers are answered by AnswerPicker through the
 * session's view callback, and ribbon buttons are pressed by ClickOnSheet. What the site receives
 * is read from the lines it writes to Console, captured by swapping Console.Out around the action.
 * The LORLEDOR workpaper is opened by StartLorledor and driven through its hyperlinks.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using System.Xml.Linq;
using AddinExpress.MSO;
using LorraRex;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LorraRex.Tests
{
    // iFirm against the local stand-in site (Setup!iFirmSiteURL = the session's server): the sign-in through OAuthForm,
    // the ledger picker (its WPF view does not open here: its view model is driven), Import / Refresh GL Data, Upload
    // Journal, revoke, sync and autosync, and the LORLEDOR links.
    public class IFirmTests
    {
        /// <summary>
        /// Holds an Oauth element with the access token, the refresh token and the access token's
        /// UTC expiry. Several tests check that the file is deleted as the sign-out.
        /// </summary>
        private static readonly string SettingsFile = Path.Combine(Path.GetTempPath(), "MELRILIXWorkpaperSettings.xml");

        // qSystem "MELRILIX iFirm" and the site set before the events are attached; no token kept from an earlier session.
        private static void Start(AddinSession session)
        {
            // Deleting the settings file first means the next iFirmConnect must sign in.
            File.Delete(SettingsFile);
            session.Open();
            session.Excel.SetCell("Setup", "C2", "MELRILIX iFirm");
            // Setup!C6 points the add-in at this session's site, so iFirm calls reach the local
            // server.
            session.Excel.SetCell("Setup", "C6", session.Server.BaseAddress);
            session.AttachAsLicensed();
        }

        private static XElement Oauth() => XDocument.Load(SettingsFile).Root.Element("Oauth");

        /// <summary>
        /// Edits one value under Oauth in place, e.g. to plant a bad token or a past expiry, and
        /// saves the file for the next iFirmConnect to read.
        /// </summary>
        private static void SetOauth(string element, string value)
        {
            XDocument doc = XDocument.Load(SettingsFile);
            doc.Root.Element("Oauth").Element(element).Value = value;
            doc.Save(SettingsFile);
        }

        [Fact]
        public void SignInKeepsTheTokenAndARefusedTokenDisconnects()
        {
            using (var session = new AddinSession())
            {
                Start(session);
                // the sign-in form completes by itself (the site approves at once): no dialog is answered
                var connect = new iFirmConnect(true);
                // The token from the sign-in is saved to the settings file.
                Assert.NotEmpty(Oauth().Element("AccessToken").Value);
                Assert.Contains("\"name\": \"Sample Client Limited\"", connect.GetData("ledgers/api/WorkPaperIntegration/Contacts"));

                SetOauth("AccessToken", "no-longer-valid");
                // The new connection reads the planted token from the file.
                connect = new iFirmConnect(true);
                // The site answers 401 and the exception reaches the caller. By then the add-in
                // has deleted the settings file and cleared its token.
                var refused = Assert.Throws<WebException>(() => connect.GetData("ledgers/api/WorkPaperIntegration/Contacts"));
                Assert.Equal(HttpStatusCode.Unauthorized, ((HttpWebResponse)refused.Response).StatusCode);
                Assert.False(File.Exists(SettingsFile));
                Assert.Null(connect.State.AccessToken);
            }
        }

        [Fact]
        public void AnExpiredTokenIsRefreshedAndKept()
        {
            using (var session = new AddinSession())
            {
                Start(session);
                new iFirmConnect(true);
                string access = Oauth().Element("AccessToken").Value, refresh = Oauth().Element("RefreshToken").Value;
                // An expiry one minute in the past, written in round-trip format, makes the stored
                // token count as expired.
                SetOauth("AccessTokenExpirationUtc", DateTime.UtcNow.AddMinutes(-1).ToString("o"));

                // The next connection refreshes before its call: both tokens are replaced, and the
                // new expiry lies ahead.
                var connect = new iFirmConnect(true);
                Assert.Contains("Sample Farm Limited", connect.GetData("ledgers/api/WorkPaperIntegration/Contacts"));
                Assert.NotEqual(access, Oauth().Element("AccessToken").Value);
                Assert.NotEqual(refresh, Oauth().Element("RefreshToken").Value);
                Assert.True(DateTime.Parse(Oauth().Element("AccessTokenExpirationUtc").Value).ToUniversalTime() > DateTime.UtcNow);
            }
        }

        // The ledger picker answered as the user would: its WPF view does not run here, so its view model is driven.
        private static void AnswerPicker(AddinSession session, string contact, string ledger, bool cancel = false)
        {
            session.ViewAnswer = form =>
            {
                // Any form but the ledger picker is declined by returning false.
                LedgerSelectVM vm = (form as frmLedgerSelect)?.DataContext;
                if (vm == null)
                    return false;
                // First throws if no contact or ledger has the name, which fails the test.
                vm.SelectedContact = vm.Contacts.First(c => c.name == contact);
                vm.SelectedLedger = vm.Ledgers.First(l => l.name == ledger);
                (cancel ? vm.CancelCommand : vm.SelectCommand).Execute(null);
                return true;
            };
        }

        private static string Coa(AddinSession session, string range) => session.Excel.DescribeSheet("COA", range).Replace("\r", "");

        /// <summary>
        /// The saved ledger id is read from the named range iFirmLedgerId on the hidden sheet.
        /// </summary>
        private static string SavedLedgerId() => new BaseSheet("hidden").GetRangeValue("iFirmLedgerId");

        // A ribbon button as the user meets it: the ribbon checked on a sheet, the button enabled, then clicked.
        private static void ClickOnSheet(AddinSession session, string sheet, string button)
        {
            session.WithDialogs(() => session.Excel.ActivateSheet(sheet));
            var control = session.Control<ADXRibbonButton>(button);
            // The Enabled assert names the button in its failure message.
            Assert.True(control.Enabled, button + " is disabled");
            session.WithDialogs(() => control.Click());
        }

        [Fact]
        public void LedgerPickerListsContactsAndTheBalanceYearsLedgersAndDisconnectDropsTheChoice()
        {
            using (var session = new AddinSession())
            {
                Start(session);
                var connect = new iFirmConnect(true);
                // CurrentForm is given a plain Form, as the view would set it.
                var vm = new LedgerSelectVM(connect, false) { CurrentForm = new Form() };
                // Only ledgers for CurrentYear are listed for a contact.
                Assert.Equal("2026", vm.CurrentYear);
                Assert.Equal(new[] { "Another Client Trust", "Sample Client Limited", "Sample Farm Limited" }, vm.Contacts.Select(c => c.name));
                vm.SelectedContact = vm.Contacts[0];
                Assert.Empty(vm.Ledgers); // its only ledger is for 2025
                vm.SelectedContact = vm.Contacts[1];
                Assert.Equal(new[] { "Sample Client Limited - 2026" }, vm.Ledgers.Select(l => l.name));
                // Select stays disabled until a ledger is chosen.
                Assert.False(vm.SelectCommand.CanExecute(null));
                vm.SelectedLedger = vm.Ledgers[0];
                Assert.True(vm.SelectCommand.CanExecute(null));

                // Disconnect clears the chosen ledger and signs out by deleting the settings file.
                vm.DisconnectCommand.Execute(null);
                Assert.Null(vm.SelectedLedger);
                Assert.False(File.Exists(SettingsFile));
            }
        }

        [Fact]
        public void ImportGLFillsTheChartOfAccountsAndRefreshReadsTheSavedLedger()
        {
            using (var session = new AddinSession())
            {
                Start(session);
                // Workbench!C2 is blanked so the client name written by the import can be seen.
                session.Excel.SetCell("Workbench", "C2", "");
                new iFirmConnect(true);
                // Cancel after choosing a ledger: nothing saved, nothing imported
                AnswerPicker(session, "Sample Client Limited", "Sample Client Limited - 2026", cancel: true);
                ClickOnSheet(session, "Workbench", "btnImportGL");
                Assert.Equal("", Coa(session, "A1"));
                // After Cancel, the ledger id that the later pick saves is absent from Hidden.
                Assert.DoesNotContain("5526", session.Excel.DescribeSheet("Hidden"));

                AnswerPicker(session, "Sample Client Limited", "Sample Client Limited - 2026");
                ClickOnSheet(session, "Workbench", "btnImportGL");
                // The second pick saves ledger 5526 and fills Workbench!C2 with the contact's
                // name.
                Assert.Equal("5526", SavedLedgerId());
                Assert.Contains("C2\tSample Client Limited", session.Excel.DescribeSheet("Workbench", "C2"));
                Assert.Contains("Run: insertformulasB1()", session.Output.ToString());
                string coa = Coa(session, "A1:G3");
                // iFirm's COA rows fill D and F as well, and its G column holds a letter where
                // Xero's holds a number.
                Assert.Contains("A1\tx\nA2\t090\nB2\tBank account\nC2\t37925\nD2\t0\nE2\t27000\nF2\t0\n", coa);
                Assert.Contains("A3\t200\nB3\tSales\nC3\t-10000\nD3\t0\nE3\t-20000\nF3\t0\nG3\tG", coa);

                // COA!C2 is zeroed so the refresh can be seen to rewrite it from the saved ledger.
                session.Excel.SetCell("COA", "C2", "0");
                // Refresh is pressed from sheet F, away from the Workbench.
                ClickOnSheet(session, "F", "btnRefresh");
                Assert.Contains("A1\t-1\nA2\t090\nB2\tBank account\nC2\t37925", Coa(session, "A1:C2"));

                // a ledger the site no longer has
                session.Excel.SetCell("Hidden", "A" + new BaseSheet("hidden").GetLastRow_Sheet(), "9999");
                session.Answers.Enqueue("OK");
                ClickOnSheet(session, "F", "btnRefresh");
                // The site's refusal of the id becomes a prompt to pick the ledger again.
                Assert.Contains(session.Dialogs, d => d.Contains("The selected ledger id is not valid.  Try selecting the ledger again"));
            }
        }

        [Fact]
        public void ImportGLWithTheBalanceDateBlankSaysSo()
        {
            using (var session = new AddinSession())
            {
                Start(session);
                session.Excel.SetCell("Workbench", "C5", "");
                new iFirmConnect(true);
                session.Answers.Enqueue("OK");     // the message, then the caller's own error box
                session.Answers.Enqueue("OK");
                ClickOnSheet(session, "Workbench", "btnImportGL");
                // The iFirm message names the Workbench sheet, unlike the Xero wording.
                Assert.Contains(session.Dialogs, d => d.Contains("The balance date field on the Workbench sheet is blank.  Enter a balance date and try again."));
            }
        }

        [Fact]
        public void UploadJournalPostsEachJournalAndARefreshShowsThem()
        {
            using (var session = new AddinSession())
            {
                Start(session);
                new iFirmConnect(true);
                session.WithDialogs(() => new LedgerManager().SaveLedgerId("5526")); // as the picker leaves it
                session.Excel.SetCell("D1", "L12", "Prüfungsgebühr accrual"); // not ASCII: the body's length is counted in bytes
                session.WithDialogs(() => session.Excel.ActivateSheet("D1"));
                var vm = session.WithDialogs(() => new JournalUploadVM());
                vm.CurrentForm = new Form();
                // The upload view model recognises the iFirm system from Setup!C2.
                Assert.True(vm.IsCCHiFIrm);
                // The posting option is set to Draft, which the site logs as "draft" for each
                // transaction.
                vm.LedgerPostingOptionChangeCommand.Execute("Draft");
                var server = new StringWriter();
                TextWriter console = Console.Out;
                // The site writes one log line to Console per transaction it receives. Console.Out
                // is swapped to capture them and restored in finally, even if the upload throws.
                Console.SetOut(server);
                try { session.WithDialogs(() => vm.UploadCommand.Execute(null)); }
                finally { Console.SetOut(console); }
                Assert.Equal("1002", Convert.ToString(vm.JSheet.Range["rLastPosted"].Value2));
                // Three journals, 1000-1002, each of two lines and each posted as a draft to
                // ledger 5526.
                Assert.Equal(3, server.ToString().Split('\n').Count(l => l.StartsWith("iFirm transaction: ledger 5526, draft, 2 lines")));

                ClickOnSheet(session, "F", "btnRefresh");
                string coa = Coa(session, "A3:E10");
                // Sales: -10000 - 575 = -10575.
                Assert.Contains("A3\t200\nB3\tSales\nC3\t-10575\nD3\t0\nE3\t-20000", coa);
                // Depreciation takes the 1000 debit in C; its E holds 1500.
                Assert.Contains("A4\t310\nB4\tDepreciation\nC4\t1000\nD4\t0\nE4\t1500", coa);
                Assert.Contains("A5\t405\nB5\tAudit & accountancy fees\nC5\t730\nD5\t2\nE5\t0", coa);
                // Accruals take the 230 credit.
                Assert.Contains("A10\t810\nB10\tAccruals\nC10\t-230", coa);
            }
        }

        [Fact]
        public void TransactionJsonCarriesTheLedgerThePostingOptionAndEachLine()
        {
            using (var session = new AddinSession())
            {
                Start(session);
                new iFirmConnect(true);
                session.WithDialogs(() => new LedgerManager().SaveLedgerId("5526"));
                // A comment with quotes, an apostrophe and a backslash, which must come through
                // JSON escaping unchanged.
                session.Excel.SetCell("D3", "N13", "Fee \"FY26\" due to O'Brien\\Audit");
                // Only journal 3001, the accrual, is extracted.
                var upload = session.WithDialogs(() => new IFirm_Jnl_Upload("D3", 3001, 3001));
                Journal journal = upload.ExtractJournal(3001);
                // DateParseHandling.None keeps Date a string, so its day/month/year text is
                // compared exactly as sent.
                var read = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };
                // ConvertJnl's second argument becomes the body's Post flag, checked true here and
                // false below.
                JObject posted = JsonConvert.DeserializeObject<JObject>(upload.ConvertJnl(journal, true), read);
                Assert.Equal(5526, (int)posted["LedgerId"]);
                Assert.True((bool)posted["Post"]);
                // The expense line: 230 inclusive of 30 GST, gstType "G", and a quantity and
                // account code id alongside; the ledger id above is sent as an integer.
                Assert.Equal(JObject.Parse("{'Date':'31/03/2026','AccountCode':'405','Description':'Accrued expenses','Amount':230,'TaxAmount':30,'Quantity':2," +
                    "'Comment':'Accrual of audit fee','Reference':'ADJ2','AccountCodeId':1,'gstType':'G'}").ToString(), posted["TrialBalanceData"][0].ToString());
                // The accruals line: -230 with no tax and a null gstType.
                Assert.Equal("810|-230|0|null", string.Join("|", new[] { "AccountCode", "Amount", "TaxAmount", "gstType" }.Select(k => posted["TrialBalanceData"][1][k].ToString(Formatting.None).Trim('"'))));
                Assert.Equal("Fee \"FY26\" due to O'Brien\\Audit", (string)posted["TrialBalanceData"][1]["Comment"]);
                Assert.False((bool)JsonConvert.DeserializeObject<JObject>(upload.ConvertJnl(journal, false), read)["Post"]);

                // no ledger chosen (the picker cancelled): nothing is posted
                upload.LedgerId = "";
                // An empty LedgerId makes UploadJournals post nothing and return 0.
                Assert.Equal(0, upload.UploadJournals(true));
            }
        }

        // The site's log of workpaper status updates written while the action runs.
        private static string[] StatusUpdates(AddinSession session, System.Action action)
        {
            var server = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(server);
            try { session.WithDialogs(action); }
            finally { Console.SetOut(console); }
            // Keeps only the workpaper status lines, each cut at ", updated" so the rest of the
            // line is left out of the comparison.
            return server.ToString().Split('\n').Where(l => l.StartsWith("iFirm workpaper")).Select(l => l.Substring(0, l.IndexOf(", updated"))).ToArray();
        }

        [Fact]
        public void SyncAndAutosyncSendTheJobStatusForACardWorkpaperAndRevokeDropsTheToken()
        {
            using (var session = new AddinSession())
            {
                Start(session);
                new iFirmConnect(true);
                // a workpaper card id makes it a workpaper of the firm's document system, seen when the workbook is next prepared
                session.Excel.SetCell("Hidden", "BB61", "321");
                session.Open("Plain workbook.xlsx");
                session.WithDialogs(() => session.Excel.ActivateWorkbookByName("EWS Workpaper.xlsm"));
                session.AttachAsLicensed();
                session.WithDialogs(() => session.Excel.ActivateSheet("Workbench"));
                // With a card id, the sync button and the autosync dropdown are enabled.
                Assert.True(session.Control<ADXRibbonButton>("btnSynciFirm").Enabled);
                var autosync = session.Control<ADXRibbonDropDown>("ddiFirmSync");
                Assert.True(autosync.Enabled);

                session.WithDialogs(() => autosync.Select("autosyncon"));
                // With autosync on, a status change in Workbench!C4 sends exactly one update for
                // card 321.
                Assert.Equal(new[] { "iFirm workpaper card 321: status 6" }, StatusUpdates(session, () => session.Excel.SetCell("Workbench", "C4", "Level 2 review")));
                // rStatusUpdate is filled after that update.
                Assert.NotEqual("", new BaseSheet("Workbench").GetRangeValue("rStatusUpdate"));
                session.WithDialogs(() => autosync.Select("autosyncoff"));
                Assert.Empty(StatusUpdates(session, () => session.Excel.SetCell("Workbench", "C4", "Complete")));
                // The autosync choice is kept in riFirmAutoSync on the hidden sheet.
                Assert.Equal("autosyncoff", new BaseSheet("hidden").GetRangeValue("riFirmAutoSync"));
                // nor when a sheet's status moves the job status
                session.WithDialogs(() => session.Excel.ActivateSheet("F"));
                // The sheet-status dropdown on sheet F moves the job status to In progress without
                // sending anything.
                Assert.Empty(StatusUpdates(session, () => session.Control<ADXRibbonDropDown>("ddStatus").Select("in_progress")));
                Assert.Equal("In progress", new BaseSheet("Workbench").GetRangeValue("qJobStatus"));
                // The Sync button sends the current job status on demand.
                Assert.Equal(new[] { "iFirm workpaper card 321: status 2" }, StatusUpdates(session, () => session.Control<ADXRibbonButton>("btnSynciFirm").Click()));

                var revoke = session.Control<ADXRibbonButton>("btnRevokeiFirm");
                Assert.True(revoke.Enabled);
                // Revoke signs out: the settings file is deleted and the button becomes disabled.
                session.WithDialogs(() => revoke.Click());
                Assert.False(File.Exists(SettingsFile));
                Assert.False(revoke.Enabled);
            }
        }

        // The LORLEDOR workpaper with its links' system, the site at this session's server, and the journal sheet active.
        private static void StartLorledor(AddinSession session, string system)
        {
            File.Delete(SettingsFile);
            // The LORLEDOR workpaper attaches in its own way and uses its links in place of ribbon
            // buttons.
            session.Open("LORLEDOR Workpaper.xlsm");
            session.Excel.SetCell("Setup", "C2", system);
            session.Excel.SetCell("Setup", "C6", session.Server.BaseAddress);
            session.AttachLorledorAsLicensed();
            // The Journals sheet is made active because its hyperlinks run the actions.
            session.WithDialogs(() => session.Excel.ActivateSheet("Journals"));
        }

        // "Upload Journal": the upload form offers the journals after rLastPosted; OK uploads them all.
        private static void UploadFromLink(AddinSession session)
        {
            session.Answers.Enqueue("OK");
            // The Journals A4 link starts Upload Journal. After posting, rLastPosted is 1001 and
            // the lockjournals macro receives that number.
            session.WithDialogs(() => session.Excel.ClickHyperlink("Journals", "A4"));
            Assert.Contains(session.Dialogs, d => d.StartsWith("Upload Journals"));
            Assert.Equal("1001", Convert.ToString(new BaseSheet("Journals").GetRangeValue("rLastPosted")));
            Assert.Contains("Run: lockjournals(1001)", session.Output.ToString());
        }

        [Fact]
        public void LorledorUploadJournalPostsDraftsToIFirmAndImportFromGLShowsThem()
        {
            using (var session = new AddinSession())
            {
                StartLorledor(session, "MELRILIX iFirm");
                new iFirmConnect(true);
                session.WithDialogs(() => new LedgerManager().SaveLedgerId("6626")); // as the picker leaves it
                var server = new StringWriter();
                TextWriter console = Console.Out;
                Console.SetOut(server);
                try { UploadFromLink(session); }
                finally { Console.SetOut(console); }
                // Two journals posted, each as a two-line draft to ledger 6626.
                Assert.Equal(2, server.ToString().Split('\n').Count(l => l.StartsWith("iFirm transaction: ledger 6626, draft, 2 lines")));

                // clientname is blanked so the picked contact can be seen written back.
                session.Excel.SetCell("Workpaper Header", "C3", "");
                AnswerPicker(session, "Sample Farm Limited", "Sample Farm Limited - 2026");
                // The Journals A3 link runs Import from GL, which opens the ledger picker.
                session.WithDialogs(() => session.Excel.ClickHyperlink("Journals", "A3"));
                Assert.Equal("Sample Farm Limited", new BaseSheet("Workpaper Header").GetRangeValue("clientname"));
                string coa = Coa(session, "A1:F5");
                Assert.Contains("A1\tx\nA2\t090\nB2\tBank account\nC2\t126000", coa);
                Assert.Contains("A4\t310\nB4\tLivestock purchases\nC4\t12500\nD4\t23\nE4\t0\nF4\t0", coa);
                Assert.Contains("A5\t610\nB5\tLivestock on hand\nC5\t141200\nD5\t115\nE5\t140000\nF5\t115", coa);
                // This workpaper runs no insertformulas macro after importing.
                Assert.DoesNotContain("Run: insertformulas", session.Output.ToString());
            }
        }

        [Fact]
        public void LorledorUploadJournalWithXeroSignsInAndPostsToTheStoredOrganisation()
        {
            using (var session = new AddinSession())
            {
                StartLorledor(session, "Xero");
                // Tokens are cleared so the upload must sign in to Xero first.
                TokenManager.DeleteTokens();
                TokenManager._RefreshToken = null;
                // The stored tenant is the same one the Xero tests import.
                session.Excel.SetCell("Hidden", "BB60", "7c2d5e1a-4b7f-4d7e-9c1a-2f5b8e3d6a01");
                UploadFromLink(session);
                // signed in, and the organisation found among the connections: its name goes to the header
                Assert.Equal("Sample Client Limited", new BaseSheet("Workpaper Header").GetRangeValue("clientname"));
                Assert.DoesNotContain(session.Dialogs, d => d.Contains("error"));
            }
        }
    }
}
