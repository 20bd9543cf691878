/*
 * Exercises the add-in's supporting-document features inside an AddinSession. Files and web links
 * are attached to a sheet's row on the Supporting Docs sheet and read back through
 * SupportingDocsSheet. The pane's SupportingDocsVM is then driven to list, open and delete them,
 * and ribbon buttons are clicked. Dialogs are answered in advance by queueing text on
 * session.Entries and session.Answers before the call wrapped in WithDialogs, so the queue order
 * must match the order in which the dialogs appear. Results are checked through cell formulas, the
 * session's Output log of FollowHyperlink and OpenEmbedded calls, and the list of dialogs shown.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using AddinExpress.MSO;
using LorraRex;
using Xunit;

namespace LorraRex.Tests
{
    // Supporting docs behind the licence check: links written into the sheet's row of the Supporting Docs sheet,
    // the Manage Docs pane's view model, Quick View and embedded documents. The WPF views do not run here,
    // so the view models are driven as the views would.
    public class SupportingDocsTests
    {
        /// <summary>
        /// Writes a small text file into the session folder and returns its full path, so the
        /// attach path has a real file to link to; a file of the same name is overwritten.
        /// </summary>
        private static string TempFile(AddinSession session, string name)
        {
            string path = Path.Combine(session.Folder, name);
            File.WriteAllText(path, "supporting document " + name);
            return path;
        }

        /// <summary>
        /// Reads Formula rather than the displayed value, so a test sees the whole HYPERLINK
        /// formula, or the plain text of an embedded entry, exactly as stored in the Supporting
        /// Docs cell.
        /// </summary>
        private static string Cell(AddinSession session, string address)
        {
            return Convert.ToString((object)session.Excel.ActiveWorkbook.Worksheets["Supporting Docs"].Range[address].Formula);
        }

        // Attach File(s) from the computer as the dialog's view would choose it: Mono's file dialog takes the names.
        private static void AttachFromComputer(AddinSession session, params string[] paths)
        {
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory)); // where Mono's dialog opens, as on a user's machine
            // All chosen paths go in as one entry, each wrapped in double quotes and joined by
            // spaces, so a path containing spaces stays whole; for files a and b the entry is "a"
            // "b".
            session.Entries.Enqueue(string.Join(" ", paths.Select(p => "\"" + p + "\"")));
            // Answers the file dialog's button; it must be queued before the OK for the error box
            // because the dialogs appear in that order.
            session.Answers.Enqueue("Open");
            // frmSDSelect (an ElementHost) cannot load under Mono, so no CurrentForm: closing it after the links are written shows an error box
            session.Answers.Enqueue("OK");
            // Setting SelectedItem to Computer is what starts the attach, so it runs inside
            // WithDialogs where the queued answers are consumed.
            session.WithDialogs(() => new SDSelectVM("F", "F").SelectedItem = "Computer");
            // Confirms the file dialog really appeared, so a test cannot pass merely because the
            // queued answers went unused.
            Assert.Contains(session.Dialogs, d => d.StartsWith("Open |"));
        }

        [Fact]
        public void AttachedDocsShowInThePaneOpenDeleteAndQuickViewOpensTheRest()
        {
            using (var session = new AddinSession())
            {
                session.Open();
                session.AttachAsLicensed();
                session.Excel.ActivateSheet("F");
                string a = TempFile(session, "bank.pdf"), b = TempFile(session, "loan.txt");
                AttachFromComputer(session, a, b);
                var sds = new SupportingDocsSheet("Supporting Docs");
                // After attaching, the named range rSupportLink holds the session folder, which is
                // the folder of both attached files.
                Assert.Equal(session.Folder, sds.GetRangeValue("rSupportLink"));
                var select = new SDSelectVM("F", "F") { WebLink = "example.org", WebID = "Registry" };
                // With both WebLink and WebID filled in, the add command is enabled.
                Assert.True(select.AddWebLinkCommand.CanExecute(null));
                session.Answers.Enqueue("OK");     // as above: no CurrentForm to close after the web link is written
                session.WithDialogs(() => select.AddWebLink());
                // The link text is what follows the last backslash: a path here has none, so it is the whole path.
                Assert.Equal("=HYPERLINK(\"" + a + "\",\"" + a + "\")", Cell(session, "B6"));
                Assert.Equal("=HYPERLINK(\"http://example.org\",\"Registry\")", Cell(session, "D6"));

                SupportingDocsVM vm = session.Module.supportingDocsVM;
                session.WithDialogs(() => vm.LoadSections("F"));
                SDSection section = Assert.Single(vm.Sections);
                Assert.Equal(new[] { a, b, "Registry" }, section.Documents.Select(d => d.Name));
                Assert.Equal(new[] { a, b, "http://example.org" }, section.Documents.Select(d => d.Path));

                vm.SelectedDocument = section.Documents[0];
                session.WithDialogs(() => vm.OpenDocument());
                // Opening a file link goes through FollowHyperlink, which the session records in
                // Output together with the path.
                Assert.Contains("FollowHyperlink: " + a, session.Output.ToString());

                // Deletion acts on checked documents rather than the selected one; the queued OK
                // answers the confirmation.
                section.Documents[0].IsChecked = true;
                session.Answers.Enqueue("OK");
                session.WithDialogs(() => vm.DeleteSelected());
                // The reloaded section keeps the remaining two documents in their original order.
                Assert.Equal(new[] { b, "Registry" }, vm.Sections[0].Documents.Select(d => d.Name));

                var viewAll = session.Control<ADXRibbonButton>("btnViewAll");
                // The View All caption counts the two documents left after the deletion.
                Assert.Equal("View All (2)", viewAll.Caption);
                Assert.True(viewAll.Enabled);
                session.WithDialogs(() => viewAll.Click());
                string output = session.Output.ToString();
                // Quick View follows each remaining link, both the file path and the web address.
                Assert.Contains("FollowHyperlink: " + b, output);
                Assert.Contains("FollowHyperlink: http://example.org", output);
            }
        }

        [Fact]
        public void OpenDocumentWaitsForADocumentRow()
        {
            using (var session = new AddinSession())
            {
                session.Open();
                session.AttachAsLicensed();
                SupportingDocsVM vm = session.Module.supportingDocsVM;
                session.WithDialogs(() => vm.LoadSections("F"));
                // Loading leaves no document selected, so the open command stays disabled until a
                // document row is chosen.
                Assert.Null(vm.SelectedDocument);
                Assert.False(vm.OpenDocumentCommand.CanExecute(null));
            }
        }

        [Fact]
        public void EmbedOptionEmbedsTheChosenFileAndItOpensFromThePane()
        {
            using (var session = new AddinSession())
            {
                session.Open();
                session.AttachAsLicensed();
                session.WithDialogs(() => session.Excel.SetCell("Setup", "C12", "Embed"));   // warns that printing is not available with Embed
                session.Excel.ActivateSheet("F");
                string a = TempFile(session, "invoice.pdf");
                AttachFromComputer(session, a);
                // With the Embed option the cell holds the object name, a colon and the source
                // path instead of a HYPERLINK formula.
                Assert.Equal("_Object1:" + a, Cell(session, "B6"));

                SupportingDocsVM vm = session.Module.supportingDocsVM;
                session.WithDialogs(() => vm.LoadSections("F"));
                vm.SelectedDocument = vm.Sections[0].Documents[0];
                session.WithDialogs(() => vm.OpenDocument());
                // Opening an embedded document logs the sheet-qualified object name followed by
                // the source path in parentheses.
                Assert.Contains("OpenEmbedded: F!_Object1 (" + a, session.Output.ToString());
            }
        }

        [Fact]
        public void SectionRowsAreFoundAndTheirThreeKindsOfLinkRead()
        {
            using (var session = new AddinSession())
            {
                session.Open();
                var sds = new SupportingDocsSheet("Supporting Docs");
                Worksheet ws = session.Excel.ActiveWorkbook.Worksheets["Supporting Docs"];
                // A sheet's rows: the contiguous rows holding its name in the owner column (H), else its rSDTabNames row.
                Assert.Equal("$B$6:$F$6", sds.GetHyperlinkRangeForSheet("F"));
                // A sheet with no rows on the Supporting Docs sheet gives an empty string, not
                // null.
                Assert.Equal("", sds.GetHyperlinkRangeForSheet("Q9"));
                ws.Range["H8"].Value2 = "O1";
                ws.Range["H9"].Value2 = "O1";
                // Two contiguous owner cells widen the range to rows 8 to 9, still across columns
                // B to F.
                Assert.Equal("$B$8:$F$9", sds.GetHyperlinkRangeForSheet("O1"));
                Assert.Equal("$B$6:$F$6", sds.GetHyperlinkRangeAddressForSection("F"));

                // "_Object" text, an Excel hyperlink (addresses over 255 characters) and a HYPERLINK formula.
                string longUrl = "http://127.0.0.1/docs/" + new string('x', 260);
                ws.Range["B6"].Value2 = "_Object1:invoice.pdf";
                // 260 x's plus the prefix put this address well over 255 characters.
                sds.AddLink(ws.Range["C6"], longUrl, "long.pdf");
                sds.AddLink(ws.Range["D6"], "http://127.0.0.1/a.pdf", "a.pdf");
                var docs = sds.GetHyperlinkSectionsForSheet("F").Single().Documents;
                // An _Object entry has the same Name and Path, the cell text itself.
                Assert.Equal(new[] { "_Object1:invoice.pdf", "long.pdf", "a.pdf" }, docs.Select(d => d.Name));
                Assert.Equal(new[] { "_Object1:invoice.pdf", longUrl, "http://127.0.0.1/a.pdf" }, docs.Select(d => d.Path));
                var links = sds.GetHyperlinksInRange(ws.Range["B6:F6"]);
                // GetHyperlinksInRange recovers the same three addresses, in column order, from
                // all three kinds of cell.
                Assert.Equal(new[] { "_Object1:invoice.pdf", longUrl, "http://127.0.0.1/a.pdf" }, links.Select(l => l.Address));

                // Setup's "Relative" link option: a chosen path relative to the workpaper's folder.
                session.Excel.ActiveWorkbook.Worksheets["Setup"].Range["C13"].Value2 = "Relative";
                // With Relative, a path under the session folder comes back as docs joined to
                // bank.pdf, without the folder.
                Assert.Equal(Path.Combine("docs", "bank.pdf"), HyperlinkHelper.GetPath_TypeDependingOnSetup(Path.Combine(session.Folder, "docs", "bank.pdf")));
            }
        }

        [Fact]
        public void AttachJumpsToTheRowWhenTheSheetIsVisibleAndThePaneKeepsToTheActiveSheet()
        {
            using (var session = new AddinSession())
            {
                session.Open();
                session.AttachAsLicensed();
                session.Excel.ActivateSheet("F");
                session.WithDialogs(() => session.Control<ADXRibbonButton>("btnAttachFiles").Click());
                // While the Supporting Docs sheet is visible, Attach Files follows an in-workbook
                // link to A6 of that sheet, the first cell of F's row.
                Assert.Contains("FollowHyperlink: #'Supporting Docs'!A6", session.Output.ToString());

                // With the sheet hidden, the pane path runs; the dialog itself (WPF) cannot open here.
                ((Worksheet)session.Excel.ActiveWorkbook.Worksheets["Supporting Docs"]).Visible = XlSheetVisibility.xlSheetHidden;
                // The pane is shown before loading, so LoadSections selects the section named
                // after the sheet passed in.
                session.Module.ctpSupportingDocs.Visible = true;
                SupportingDocsVM vm = session.Module.supportingDocsVM;
                session.WithDialogs(() => vm.LoadSections("F"));
                Assert.Equal("F", vm.SelectedSection.Name);
                // Loading for A4 moves the selected section to A4.
                session.WithDialogs(() => vm.LoadSections("A4"));
                Assert.Equal("A4", vm.SelectedSection.Name);

                Assert.True(session.Module.ctpSupportingDocs.Visible);
                // Activating Setup leaves the pane visible; Setup has no rows on the Supporting
                // Docs sheet, so its range is empty.
                session.WithDialogs(() => session.Excel.ActivateSheet("Setup"));
                Assert.Equal("", new SupportingDocsSheet("Supporting Docs").GetHyperlinkRangeForSheet("Setup"));
            }
        }

        [Fact]
        public void SupportingDocsSheetActionsCallItsMacrosAndAddAColumn()
        {
            using (var session = new AddinSession())
            {
                session.Open();
                session.AttachAsLicensed();
                // Activating, selecting, editing and clicking the row-2 cells each raise the
                // sheet's events; afterwards Output must name every listed macro.
                session.WithDialogs(() =>
                {
                    session.Excel.ActivateSheet("Supporting Docs");
                    session.Excel.SelectRange("Supporting Docs", "C4");
                    session.Excel.SetCell("Supporting Docs", "C4", "note");
                    foreach (string cell in new[] { "B2", "C2", "D2" })
                        session.Excel.ClickHyperlink("Supporting Docs", cell);
                });
                string output = session.Output.ToString();
                foreach (string macro in new[] { "SDActivate", "SDSelectionChange", "SDUpdate", "btnSupportLink_Click", "SD_ShowAllRows", "SD_HideUnusedRows" })
                    Assert.Contains(macro, output);

                var sds = new SupportingDocsSheet("Supporting Docs");
                session.WithDialogs(() => session.Excel.ClickHyperlink("Supporting Docs", "F2"));
                // Clicking F2 adds a column: F's range grows from B:F to B:G, and column G is left
                // unhidden.
                Assert.Equal("$B$6:$G$6", sds.GetHyperlinkRangeAddressForSection("F"));
                Assert.False((bool)((Microsoft.Office.Interop.Excel.Range)session.Excel.ActiveWorkbook.Worksheets["Supporting Docs"].Columns[7]).Hidden);
            }
        }

        /// <summary>
        /// Runs Windows Forms message processing every 10 ms until done returns true or 20 seconds
        /// pass, so async work that posts back to the UI thread can finish. It returns quietly on
        /// timeout, leaving the caller's assertion to fail.
        /// </summary>
        private static void Pump(Func<bool> done)
        {
            DateTime until = DateTime.Now.AddSeconds(20);
            while (!done() && DateTime.Now < until)
            {
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        [Fact]
        public void SuiteFilesPickerReportsAFolderItCannotFetch()
        {
            using (var session = new AddinSession())
            {
                session.Open();
                SuiteFilesConnection.AccessToken = "token";   // signed in; the request goes to a closed port on this machine
                var proxy = System.Net.WebRequest.DefaultWebProxy;
                // Port 1 on the loopback address is closed, so the request through this proxy
                // fails to connect.
                System.Net.WebRequest.DefaultWebProxy = new System.Net.WebProxy("http://127.0.0.1:1");
                try
                {
                    var browser = new SuiteFilesBrowserVM();
                    session.Answers.Enqueue("OK");
                    session.WithDialogs(() => browser.ViewMyFiles());
                    // The failure surfaces as an error dialog, answered by the queued OK, and
                    // IsWorking is cleared afterwards.
                    Assert.Contains(session.Dialogs, d => d.Contains("loading files from SuiteFiles"));
                    Assert.False(browser.IsWorking);
                }
                finally { SuiteFilesConnection.AccessToken = null; System.Net.WebRequest.DefaultWebProxy = proxy; }
            }
        }

        [Fact]
        public void FyiPickerSearchesTheStandInAndStoresADownloadLink()
        {
            using (var session = new AddinSession())
            {
                session.Open();
                session.AttachAsLicensed();
                var fyi = new FYIBrowserVM();
                Task lists = fyi.PopulateLists();
                // PopulateLists is started and then pumped until it completes; a null Exception
                // means it did not fault.
                Pump(() => lists.IsCompleted);
                Assert.Null(lists.Exception);
                Assert.Equal(new[] { "Accounts", "Correspondence", "Tax" }, fyi.Cabinets.Select(c => c.name));

                // The saved search string is parsed into cabinet 1, client text trading, no client
                // IDs and search text bank, and those values are copied onto the view model.
                var remembered = new FYI_SearchDataConverter("FYIclienttext:trading,FYIcabinet:1,FYIclientids:,FYIsearchtext:bank");
                fyi.SetRememberedCabinet(remembered.CabinetID);
                fyi.ClientSearchText = remembered.ClientSearchText;
                fyi.ClientIds = remembered.ClientIDList;
                fyi.SearchText = remembered.SearchText;
                session.WithDialogs(() => { fyi.Search(1); Pump(() => !fyi.IsWorking); });
                // Search(1) resolves the client text trading to client ID 11 and finds one
                // document.
                Assert.Equal(new[] { 11 }, fyi.ClientIds);
                MELRILIX_DriveItem item = Assert.Single(fyi.CurrentItems);
                Assert.Equal("Bank statement March.pdf", item.Name);
                // the view (Mono cannot load it) offers the cabinet list and choice and the client text that the link saves
                string view = File.ReadAllText(Path.Combine(AddinSession.Root, "src", "DriveBrowser.xaml"));
                foreach (string bound in new[] { "{Binding Cabinets}", "{Binding SelectedCabinet}", "{Binding ClientSearchText" })
                    Assert.Contains(bound, view);
                fyi.ClientSearchText = "farm";
                session.WithDialogs(() => { fyi.Search(1); Pump(() => !fyi.IsWorking); });
                // Changing the client text to farm resolves a different client, 12, which has its
                // own single document.
                Assert.Equal(new[] { 12 }, fyi.ClientIds);
                Assert.Equal("Bank statement farm.pdf", Assert.Single(fyi.CurrentItems).Name);

                Task<string> link = fyi.GetDownloadLink(item.VersionId);
                Pump(() => link.IsCompleted);
                // The download link is fetched over the network, and its content must contain the
                // sample text.
                Assert.Contains("Sample stored document", new WebClient().DownloadString(link.Result));
                new SupportingDocsSheet("Supporting Docs").AddLinkToSection("F", "F", link.Result, item.Name);
                // The link is written into F's row as a HYPERLINK formula whose text is the item's
                // name.
                Assert.Equal("=HYPERLINK(\"" + link.Result + "\",\"Bank statement March.pdf\")", Cell(session, "B6"));
            }
        }
    }
}
