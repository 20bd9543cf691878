/*
 * Drives the add-in end to end against the session's local server for the Xero and Reckon One
 * services. Every test opens the workpaper through Start, which clears stored tokens and writes
 * the system and the stored organisation before the licensed add-in attaches. Each test then
 * clicks ribbon buttons or builds the upload view model, and reads the results back from the COA,
 * Hidden and Workbench sheets, the recorded dialogs and the macro log. Organisation pickers are
 * answered by Picks, which hooks the session's view callback and plays one step per picker. Token
 * state lives in the static TokenManager, so the tests read and reset it directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows.Input;
using AddinExpress.MSO;
using LorraRex;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LorraRex.Tests
{
    // The accounting services (Xero, Reckon One) against the local stand-in server: sign-in through the browser stand-in
    // to the add-in's loopback listener, Import / Refresh GL Data, Upload Journal, the organisation picker (its WPF view
    // does not run here: its view model is driven as the view would), the connection cleanup when the workpaper closes.
    public class GlServicesTests
    {
        /// <summary>
        /// Organisation ids the server knows: the first two are Xero tenants and the third is a
        /// Reckon One book. A test writes one of them to Hidden!BB60 as the stored organisation.
        /// </summary>
        private const string XeroTenant = "7c2d5e1a-4b7f-4d7e-9c1a-2f5b8e3d6a01", DemoTenant = "3e9a0b4c-1d2f-4a6b-8c7d-5e0f1a2b3c02", ReckonBook = "b1a2c3d4-0001-4e5f-8a9b-0c1d2e3f4a51";

        // qSystem is set before the sheet events are attached; tokens from an earlier session's server are dropped.
        private static ExcelStandIn.WorkbookClass Start(AddinSession session, string system, string org)
        {
            var wb = session.Open();
            TokenManager.DeleteTokens();
            // The refresh token field is nulled as well as the stored tokens, so the first service
            // call must sign in afresh against this session's server.
            TokenManager._RefreshToken = null;
            // Setup!C2 picks the accounting system and Hidden!BB60 holds the organisation id. An
            // empty id makes the first import or refresh ask through the picker.
            session.Excel.SetCell("Setup", "C2", system);
            session.Excel.SetCell("Hidden", "BB60", org);
            session.AttachAsLicensed();
            session.Dialogs.Clear();    // the licence refusal on opening
            return wb;
        }

        /// <summary>
        /// Both buttons are clicked inside WithDialogs, so any message box is recorded in
        /// session.Dialogs and takes its answer from session.Answers.
        /// </summary>
        private static void ImportGL(AddinSession session) => session.WithDialogs(() => session.Control<ADXRibbonButton>("btnImportGL").Click());

        private static void RefreshGL(AddinSession session) => session.WithDialogs(() => session.Control<ADXRibbonButton>("btnRefresh").Click());

        // Upload Journal from a journal sheet, every journal not yet posted. D1: 1000-1002 (depreciation 1000, audit accrual 230,
        // unbilled sales 575; no GST). D3: 3000-3002, the same with GST on the accrual (30) and the sales (-75), and tracking on
        // the depreciation. Returns rLastPosted.
        private static string Upload(AddinSession session, string sheet)
        {
            // The view model is built only after the journal sheet is active, and rLastPosted is
            // later read from its JSheet.
            session.WithDialogs(() => session.Excel.ActivateSheet(sheet));
            var vm = session.WithDialogs(() => new JournalUploadVM());
            // CurrentForm is set before UploadCommand runs, as the view would set it when it
            // opens.
            vm.CurrentForm = new System.Windows.Forms.Form();
            session.WithDialogs(() => vm.UploadCommand.Execute(null));
            // rLastPosted holds the number of the last journal posted, e.g. "1002" once D1's
            // journals 1000-1002 all go through.
            return Convert.ToString(vm.JSheet.Range["rLastPosted"].Value2);
        }

        /// <summary>
        /// Sheet dumps come as cell-tab-value lines. The carriage returns are stripped so the
        /// expected strings can join cells with \n alone.
        /// </summary>
        private static string Coa(AddinSession session, string range) => session.Excel.DescribeSheet("COA", range).Replace("\r", "");

        private static string StoredOrg(AddinSession session) => session.Excel.DescribeSheet("Hidden", "BB60").Replace("\r", "");

        /// <summary>Answers the next organisation pickers in order, each step as the user would through the view; returns the names each picker listed.</summary>
        private static List<string> Picks(AddinSession session, params Action<OrgSelectVM>[] steps)
        {
            // One queued step per picker, used in the order the pickers appear.
            var queue = new Queue<Action<OrgSelectVM>>(steps);
            // The same picker can come back to this callback. It is answered again without taking
            // another step.
            var answered = new HashSet<frmOrgSelect>();
            var listed = new List<string>();
            session.ViewAnswer = form =>
            {
                // Any other form is declined by returning false, and so is a new picker once every
                // step has been used.
                if (!(form is frmOrgSelect picker) || (!answered.Contains(picker) && queue.Count == 0))
                    return false;
                // HashSet.Add is true only on a picker's first visit, so its names are recorded
                // and its step runs once.
                if (answered.Add(picker))
                {
                    // Names are captured before the step runs, so a Disconnect in the step does
                    // not change what this picker is recorded as listing. Two organisations give
                    // "A, B".
                    listed.Add(string.Join(", ", picker.DataContext.Orgs.Select(o => o.Name)));
                    queue.Dequeue()(picker.DataContext);
                }
                return true;
            };
            return listed;
        }

        private static OrgSelectVM Choose(OrgSelectVM vm, string name)
        {
            // Single fails the test when no organisation has that name, or when more than one
            // does.
            vm.SelectedOrg = vm.Orgs.Single(o => o.Name == name);
            return vm;
        }

        // A button of the view: it runs its command only while the command can run.
        private static void Press(ICommand command)
        {
            Assert.True(command.CanExecute(null));
            command.Execute(null);
        }

        private static string XeroConnections(AddinSession session)
        {
            // Asks the server directly for the connections the current access token can see,
            // without going through the add-in. The Xero tests search the returned JSON for tenant
            // ids.
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.Authorization] = "Bearer " + TokenManager._AccessToken.Token;
                return client.DownloadString(session.Server.BaseAddress + "xero/api/connections");
            }
        }

        [Fact]
        public void XeroImportSignsInAndFillsTheChartOfAccounts()
        {
            using (var session = new AddinSession())
            {
                Start(session, "Xero - API", XeroTenant);
                // The tenant stored in Start is used without a picker, and insertformulasB1 is run
                // once the COA is written.
                ImportGL(session);
                Assert.Contains("Run: insertformulasB1()", session.Output.ToString());
                string rows = Coa(session, "A1:G3");
                // Row 1 holds the organisation name. Each account row gives the code and name, the
                // balance in C and a comparative in E that journals do not move. Sales, a credit,
                // shows -20000 in both columns.
                Assert.Contains("A1\tSample Client Limited\nA2\t090\nB2\tBusiness Bank Account\nC2\t52849\nE2\t26425", rows);
                Assert.Contains("A3\t200\nB3\tSales\nC3\t-20000\nE3\t-20000\nG3\t2", rows);
                Assert.Contains("Sample Client Limited", session.Excel.DescribeSheet("Workbench"));
            }
        }

        [Fact]
        public void XeroImportWithTheBalanceDateBlankSaysSoAndImportsNothing()
        {
            using (var session = new AddinSession())
            {
                Start(session, "Xero - API", XeroTenant);
                // Blanking Workbench!C5, the balance date, makes the import stop with a message.
                // The queued OK answers it, and COA!A1 stays empty.
                session.Excel.SetCell("Workbench", "C5", "");
                session.Answers.Enqueue("OK");
                ImportGL(session);
                Assert.Contains(session.Dialogs, d => d.Contains("The balance date field is blank.  Enter a balance date and try again."));
                Assert.Equal("", Coa(session, "A1"));
            }
        }

        [Fact]
        public void XeroRefreshWithAnUnreadableBalanceDateSaysSo()
        {
            using (var session = new AddinSession())
            {
                Start(session, "Xero - API", XeroTenant);
                // A balance date whose day does not exist in its month cannot be read, so the
                // refresh reports an error instead of importing.
                session.Excel.SetCell("Workbench", "C5", "31/06/2025");
                session.Answers.Enqueue("OK");
                RefreshGL(session);
                Assert.Contains(session.Dialogs, d => d.Contains("An error has occurred while trying to refresh the GL data"));
            }
        }

        [Fact]
        public void XeroUploadJournalStoresTheJournalsAndTheNextTrialBalanceCountsThem()
        {
            using (var session = new AddinSession())
            {
                Start(session, "Xero - API", XeroTenant);
                // All three D1 journals post, so rLastPosted becomes 1002.
                Assert.Equal("1002", Upload(session, "D1"));
                ImportGL(session);
                // in this year's balances only
                string coa = Coa(session, "A3:E9");
                // Sales move by the unbilled sales credit: -20000 - 575 = -20575 in C, while E
                // stays -20000.
                Assert.Contains("C3\t-20575\nE3\t-20000", coa);
                // Row 4 takes the 1000 depreciation debit: 8000 + 1000 = 9000.
                Assert.Contains("C4\t9000\nE4\t8000", coa);
                // The 230 accrual debit lands on an account whose comparative is 0.
                Assert.Contains("C6\t230\nE6\t0", coa);
                // The 1000 depreciation credit lands on a row with no comparative balance.
                Assert.Contains("C9\t-1000\nE9\t0", coa);
            }
        }

        [Fact]
        public void XeroJournalsWithGstAndTwoTrackingCategoriesShowInTheRefreshedBalances()
        {
            using (var session = new AddinSession())
            {
                Start(session, "Xero - API", XeroTenant);
                // A second tracking category (name in Q9, option in R9) is added to the
                // depreciation line beside the sheet's own, so two categories must reach Xero.
                session.Excel.SetCell("D3", "Q9", "Department");
                session.Excel.SetCell("D3", "R9", "Admin");
                Assert.Equal("3002", Upload(session, "D3"));
                RefreshGL(session);
                // With the organisation already stored, this refresh runs no insertformulasB1
                // macro.
                Assert.DoesNotContain("insertformulasB1", session.Output.ToString());
                // the stored organisation, without the picker; GST (15%, inclusive) taken out of the accrual and the sales
                string coa = Coa(session, "A1:E9");
                Assert.Contains("A1\tSample Client Limited", coa);
                // The 15% GST included in the 575 sales is 575 × 15/115 = 75, so sales move by the
                // net 500: -20000 - 500 = -20500.
                Assert.Contains("C3\t-20500\nE3\t-20000", coa);
                // Likewise the 230 accrual carries 30 GST, leaving 200 net on its expense row.
                Assert.Contains("C6\t200\nE6\t0", coa);
                Assert.Contains("C9\t-1000\nE9\t0", coa);
                Assert.Empty(session.Dialogs);
            }
        }

        [Fact]
        public void XeroRejectedJournalShowsTheChecklist()
        {
            using (var session = new AddinSession())
            {
                Start(session, "Xero - API", XeroTenant);
                session.Excel.SetCell("D1", "J9", "900");     // journal 1000 no longer balances
                session.Answers.Enqueue("OK");
                // The first journal fails, so rLastPosted is not set. The message names the
                // journal and lists Xero's rules for a valid journal.
                Assert.Null(Upload(session, "D1"));
                Assert.Contains(session.Dialogs, d => d.Contains("import journal # 1000") && d.Contains("the journal must balance"));
            }
        }

        [Fact]
        public void XeroRefreshOfADisconnectedOrganisationSignsInAgainAndAsksForTheOrganisation()
        {
            using (var session = new AddinSession())
            {
                Start(session, "Xero - API", XeroTenant);
                RefreshGL(session);
                // The first sign-in's token is kept to show later that a new sign-in replaced it.
                string firstToken = TokenManager._AccessToken.Token;
                // the organisation is disconnected within Xero
                Organisation sample = new X_OrgManager(LorraRex.Action.Refresh).GetBooks_AllConnections().Single(o => o.Id == XeroTenant);
                new X_OrgDisconnect(firstToken, sample.ConnectionID).Disconnect();
                // The picker is armed before the refresh. It appears after the new sign-in, and
                // the step chooses the same tenant through its Select button.
                List<string> listed = Picks(session, vm => Press(Choose(vm, "Sample Client Limited").SelectCommand));
                RefreshGL(session);
                Assert.Contains(session.Dialogs, d => d.Contains("has been disconnected within Xero"));
                // A new access token shows that the refresh signed in again after learning the
                // organisation was disconnected.
                Assert.NotEqual(firstToken, TokenManager._AccessToken.Token);
                Assert.Equal(new[] { "Sample Client Limited" }, listed);     // only what the new sign-in connected
                Assert.Contains("Run: insertformulasB1()", session.Output.ToString());
                // The chosen tenant is written back to Hidden!BB60.
                Assert.Contains(XeroTenant, StoredOrg(session));
                // the new sign-in's organisations limit only the picker: a workpaper of the other organisation still refreshes
                session.Excel.SetCell("Hidden", "BB60", DemoTenant);
                RefreshGL(session);
                Assert.Contains("A1\tDemo Trading Company", Coa(session, "A1"));
                Assert.Single(session.Dialogs);
            }
        }

        [Fact]
        public void XeroFirstImportShowsThePickerAndKeepsTheChosenOrganisation()
        {
            using (var session = new AddinSession())
            {
                // An empty stored organisation makes the first import open the picker.
                Start(session, "Xero - API", "");
                List<string> listed = Picks(session, vm => Press(Choose(vm, "Demo Trading Company").SelectCommand));
                ImportGL(session);
                // The first sign-in lists both tenants in one picker.
                Assert.Equal(new[] { "Demo Trading Company, Sample Client Limited" }, listed);
                Assert.Contains("A1\tDemo Trading Company", Coa(session, "A1"));
                // The chosen tenant's id is saved to Hidden!BB60, and its name reaches the
                // Workbench.
                Assert.Contains(DemoTenant, StoredOrg(session));
                Assert.Contains("Demo Trading Company", session.Excel.DescribeSheet("Workbench"));
            }
        }

        [Fact]
        public void XeroConnectNewSignsInAgainAndShowsThePickerAgain()
        {
            using (var session = new AddinSession())
            {
                Start(session, "Xero - API", "");
                string firstToken = null;
                // Step one notes the first token and presses Connect new, which signs in again and
                // opens a second picker. Step two chooses in that second picker.
                List<string> listed = Picks(session,
                    vm => { firstToken = TokenManager._AccessToken.Token; Press(vm.ConnectNewCommand); },
                    vm => Press(Choose(vm, "Sample Client Limited").SelectCommand));
                ImportGL(session);
                // Two pickers were shown, one per sign-in.
                Assert.Equal(2, listed.Count);
                Assert.NotEqual(firstToken, TokenManager._AccessToken.Token);
                Assert.Contains("A1\tSample Client Limited", Coa(session, "A1"));
            }
        }

        [Fact]
        public void XeroDisconnectDeletesTheConnectionAndCancelImportsNothing()
        {
            using (var session = new AddinSession())
            {
                Start(session, "Xero - API", "");
                List<string> listed = Picks(session,
                    vm => Press(Choose(vm, "Demo Trading Company").DisconnectCommand),
                    vm => Press(vm.CancelCommand));
                ImportGL(session);
                Assert.Equal(new[] { "Demo Trading Company, Sample Client Limited", "Sample Client Limited" }, listed);
                Assert.Contains(session.Dialogs, d => d.Contains("access to Demo Trading Company has been revoked"));
                // The server no longer lists the revoked connection.
                Assert.DoesNotContain(DemoTenant, XeroConnections(session));
                Assert.DoesNotContain("insertformulasB1", session.Output.ToString());
                // After Cancel, no organisation is stored and nothing is imported.
                Assert.Equal("", StoredOrg(session).Trim());
            }
        }

        [Fact]
        public void ClosingTheLastWorkpaperAfterAXeroSignInDeletesEveryConnection()
        {
            using (var session = new AddinSession())
            {
                var wb = Start(session, "Xero - API", XeroTenant);
                ImportGL(session);
                // The sign-in left the tenant connected on the server.
                Assert.Contains(XeroTenant, XeroConnections(session));
                // Closing the last open workpaper makes the add-in remove every connection, so the
                // server then returns an empty JSON array.
                session.WithDialogs(() => wb.Close());
                Assert.Equal("[]", XeroConnections(session));
            }
        }

        [Fact]
        public void ClosingAfterAReckonSignInAsksXeroNothing()
        {
            using (var session = new AddinSession())
            {
                // Closing after a Reckon One sign-in must ask Xero nothing. This is checked as no
                // "(401)" text in column 2 of the workbook's ErrorLog sheet after the close.
                var wb = Start(session, "Reckon One", ReckonBook);
                ImportGL(session);
                session.WithDialogs(() => wb.Close());
                Assert.DoesNotContain("(401)", string.Join("\n", wb.XL.Worksheet("ErrorLog").Column(2).CellsUsed().Select(c => c.GetString())));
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
                // The COA has the same layout as with Xero; only the bank account's name differs.
                Assert.Contains("A1\tSample Client Limited\nA2\t090\nB2\tCheque Account\nC2\t52849\nE2\t26425", Coa(session, "A1:G2"));
            }
        }

        [Fact]
        public void ReckonUploadJournalStoresTheJournalsAndTheNextTrialBalanceCountsThem()
        {
            using (var session = new AddinSession())
            {
                Start(session, "Reckon One", ReckonBook);
                Assert.Equal("1002", Upload(session, "D1"));
                ImportGL(session);
                string coa = Coa(session, "A3:E9");
                // In Reckon's trial balance the sales row has no earlier balance, so C3 is just
                // the 575 unbilled sales credit.
                Assert.Contains("C3\t-575\nE3\t0", coa);
                Assert.Contains("C4\t9000\nE4\t8000", coa);
                Assert.Contains("C6\t230\nE6\t0", coa);
                Assert.Contains("C9\t-1000\nE9\t0", coa);
            }
        }

        [Fact]
        public void ReckonJournalsWithGstShowInTheRefreshedBalances()
        {
            using (var session = new AddinSession())
            {
                Start(session, "Reckon One", ReckonBook);
                Assert.Equal("3002", Upload(session, "D3"));
                RefreshGL(session);
                string coa = Coa(session, "A1:E9");
                Assert.Contains("A1\tSample Client Limited", coa);
                // Reckon also takes the 75 GST out of the sales: -500.
                Assert.Contains("C3\t-500\nE3\t0", coa);
                // The accrual shows net of its 30 GST: 200.
                Assert.Contains("C6\t200\nE6\t0", coa);
                Assert.Contains("C9\t-1000\nE9\t0", coa);
                Assert.Empty(session.Dialogs);
            }
        }

        [Fact]
        public void ReckonRejectedJournalShowsTheValidJournalMessage()
        {
            using (var session = new AddinSession())
            {
                Start(session, "Reckon One", ReckonBook);
                // Journal 1000 is unbalanced as in the Xero test. Reckon's rejection message
                // carries its own list of journal rules.
                session.Excel.SetCell("D1", "J9", "900");
                session.Answers.Enqueue("OK");
                Assert.Null(Upload(session, "D1"));
                Assert.Contains(session.Dialogs, d => d.Contains("upload journal # 1000") && d.Contains(ErrorMessages.ValidJournalRequirements_Reckon));
            }
        }

        [Fact]
        public void ReckonConnectNewSignsInAgainThenTheChosenBookIsImported()
        {
            using (var session = new AddinSession())
            {
                Start(session, "Reckon One", "");
                string firstToken = null;
                List<string> listed = Picks(session,
                    vm => { firstToken = TokenManager._AccessToken.Token; Press(vm.ConnectNewCommand); },
                    vm => Press(Choose(vm, "Another Book Pty Ltd").SelectCommand));
                ImportGL(session);
                Assert.Equal(new[] { "Another Book Pty Ltd, Sample Client Limited", "Another Book Pty Ltd, Sample Client Limited" }, listed);
                Assert.NotEqual(firstToken, TokenManager._AccessToken.Token);
                Assert.Contains("A1\tAnother Book Pty Ltd", Coa(session, "A1"));
                // The chosen book's id is saved to Hidden!BB60.
                Assert.Contains("b1a2c3d4-0002-4e5f-8a9b-0c1d2e3f4a52", StoredOrg(session));
            }
        }

        [Fact]
        public void ReckonRefreshWhereThePickerDisconnectsSaysTheOrganisationIsDisconnected()
        {
            using (var session = new AddinSession())
            {
                Start(session, "Reckon One", "");
                // The only step disconnects the book. Any later picker is declined, since Picks
                // was given one step.
                Picks(session, vm => Press(Choose(vm, "Sample Client Limited").DisconnectCommand));
                string before = Coa(session, "A1:G20");
                RefreshGL(session);
                Assert.Contains(session.Dialogs, d => d.Contains("appears to have been disconnected"));
                // The COA equals its dump taken before the refresh, so nothing was imported.
                Assert.Equal(before, Coa(session, "A1:G20"));
                Assert.Equal("", StoredOrg(session).Trim());
            }
        }

        [Fact]
        public void OtherSystemsImportAndRefreshThroughTheWorkbookMacros()
        {
            using (var session = new AddinSession())
            {
                // A system with no service connection: both buttons run the workbook's own macros,
                // which show in the macro log.
                Start(session, "MYOB AO", "");
                ImportGL(session);
                RefreshGL(session);
                Assert.Contains("Run: openImportForm()", session.Output.ToString());
                Assert.Contains("Run: RefreshData()", session.Output.ToString());
            }
        }

        // Trial balances: an account's code is the last bracketed part of the row's name, credits are negative, and every
        // group of Reckon's report is read.
        [Fact]
        public void TrialBalanceRowsGiveCodesAndSignedBalances()
        {
            using (var session = new AddinSession())
            {
                Start(session, "Xero - API", XeroTenant);
                // X_ImportGL is built directly for the tenant with a blank name, so GetTB_Accounts
                // can be called without the ribbon.
                var xero = new X_ImportGL(LorraRex.Action.Refresh, new DateTime(2026, 3, 31)) { org = new Organisation(XeroTenant, "") };
                // Accounts are keyed by code, so a duplicate code would make ToDictionary throw.
                var xeroTb = xero.GetTB_Accounts(new DateTime(2026, 3, 31)).ToDictionary(a => a.Code, a => a.Balance);
                // Credit balances come back negative.
                Assert.Equal(-20000m, xeroTb["200"]);
                Assert.Equal(52849m, xeroTb["090"]);
                // The code is taken from the last bracketed part, so "(incl. freight)" is not read
                // as the code.
                Assert.Equal(8000m, xeroTb["310"]);     // "Cost of Goods Sold (incl. freight) (310)"
                // Tokens are cleared and the system switched, so the Reckon import signs in to
                // Reckon One instead of reusing the Xero token.
                TokenManager.DeleteTokens();
                session.Excel.SetCell("Setup", "C2", "Reckon One");
                var reckon = new R_ImportGL(LorraRex.Action.Refresh, new DateTime(2026, 3, 31)) { org = new Organisation(ReckonBook, "") };
                var reckonTb = reckon.GetTB_Accounts(new DateTime(2026, 3, 31)).ToDictionary(a => a.Code, a => a.Balance);
                Assert.Equal(52849m, reckonTb["090"]);
                // More than four accounts, some of them negative, are expected from the report's
                // groups taken together.
                Assert.True(reckonTb.Values.Any(v => v < 0) && reckonTb.Count > 4);
            }
        }

        // Journal bodies: Xero's lines carry TaxType NONE only without GST and all tracking in one array; Reckon's carry the
        // amount net of GST with the tax, its group and the side (TransType 2 debit, 1 credit).
        [Fact]
        public void JournalBodiesAsTheServicesReadThem()
        {
            using (var session = new AddinSession())
            {
                Start(session, "Xero - API", XeroTenant);
                session.Excel.SetCell("D3", "Q9", "Department");
                session.Excel.SetCell("D3", "R9", "Admin");
                // G12 and N12 get quotes and a backslash, which the JSON body must escape to parse
                // back unchanged.
                session.Excel.SetCell("D3", "G12", "ADJ2 \"audit\"");
                session.Excel.SetCell("D3", "N12", "Fee\\FY26 \"Smith\"");
                var xero = new X_Jnl_Upload("D3", 3000, 3002);
                // Parsing fails on any repeated property name, so the tracking categories cannot
                // be written as repeated keys.
                var strict = new JsonLoadSettings { DuplicatePropertyNameHandling = DuplicatePropertyNameHandling.Error };
                JObject depreciation = JObject.Parse(xero.ConvertJnl(xero.ExtractJournal(3000)), strict);
                // Xero's date is written year-month-day.
                Assert.Equal("2026-03-31", (string)depreciation["Date"]);
                Assert.Equal("ADJ1", (string)depreciation["Narration"]);
                JToken first = depreciation["JournalLines"][0];
                Assert.Equal(1000m, (decimal)first["LineAmount"]);
                Assert.Equal("NONE", (string)first["TaxType"]);
                // Both categories appear in a single Tracking array, the sheet's first and then
                // the one set at Q9/R9.
                Assert.Equal("Region=North Department=Admin", string.Join(" ", first["Tracking"].Select(t => t["Name"] + "=" + t["Option"])));
                JObject accrualJnl = JObject.Parse(xero.ConvertJnl(xero.ExtractJournal(3001)), strict);
                JToken accrual = accrualJnl["JournalLines"][0];
                Assert.Equal("ADJ2 \"audit\"|Fee\\FY26 \"Smith\"", accrualJnl["Narration"] + "|" + accrual["Description"]);
                // The accrual carries GST, so its line has no TaxType property.
                Assert.Null(accrual["TaxType"]);
                // Xero's LineAmount keeps the gross 230; the body does not take the GST out.
                Assert.Equal(230m, (decimal)accrual["LineAmount"]);

                // The system is switched to Reckon One before the Reckon upload object is built.
                session.Excel.SetCell("Setup", "C2", "Reckon One");
                session.Excel.SetCell("D3", "G15", "Client's sales");
                session.Excel.SetCell("D3", "N15", "Sales not invoiced at year's end");
                var reckon = new R_Jnl_Upload("D3", 3000, 3002)
                {
                    Accounts = new[] { "405", "810", "200", "610" }.Select(code => new COA_Account(code, "", 0, "id" + code)).ToList(),
                    GSTId = "gst"
                };
                JObject sales = JObject.Parse(reckon.ConvertJnl(reckon.ExtractJournal(3002)));
                // Reckon's date is written month/day/year.
                Assert.Equal("03/31/2026", (string)sales["JournalDate"]);
                Assert.Equal("Client's sales|Sales not invoiced at year's end", sales["Summary"] + "|" + sales["Transactions"][0]["Narration"]);
                JToken salesLine = sales["Transactions"][0];
                Assert.Equal("id200", (string)salesLine["AccountingCategoryId"]);
                // The sales credit is net: 575 inclusive of 15% GST gives 500 and a TaxAmount of
                // 75.
                Assert.Equal(500m, (decimal)salesLine["Credit"]);
                Assert.Equal(75m, (decimal)salesLine["TaxAmount"]);
                Assert.Equal("gst", (string)salesLine["TaxGroupID"]);
                // TransType 1 marks the credit side.
                Assert.Equal(1, (int)salesLine["TransType"]);
                // The balancing debit stays at the full 575 and carries no tax.
                Assert.Equal(575m, (decimal)sales["Transactions"][1]["Debit"]);
                Assert.Null(sales["Transactions"][1]["TaxAmount"]);
            }
        }
    }
}
