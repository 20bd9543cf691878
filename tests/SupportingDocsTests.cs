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
        private static string TempFile(AddinSession session, string name)
        {
            string path = Path.Combine(session.Folder, name);
            File.WriteAllText(path, "supporting document " + name);
            return path;
        }

        private static string Cell(AddinSession session, string address)
        {
            return Convert.ToString((object)session.Excel.ActiveWorkbook.Worksheets["Supporting Docs"].Range[address].Formula);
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
                var sds = new SupportingDocsSheet("Supporting Docs");
                sds.AddLinkToSection("F", "F", HyperlinkHelper.GetPath_TypeDependingOnSetup(a), "bank.pdf");
                sds.AddLinkToSection("F", "F", HyperlinkHelper.GetPath_TypeDependingOnSetup(b), "loan.txt");
                var select = new SDSelectVM("F", "F") { WebLink = "example.org", WebID = "Registry" };
                Assert.True(select.AddWebLinkCommand.CanExecute(null));
                session.WithDialogs(() => select.AddWebLink());
                Assert.Equal("=HYPERLINK(\"" + a + "\",\"bank.pdf\")", Cell(session, "B6"));
                Assert.Equal("=HYPERLINK(\"http://example.org\",\"Registry\")", Cell(session, "D6"));

                SupportingDocsVM vm = session.Module.supportingDocsVM;
                session.WithDialogs(() => vm.LoadSections("F"));
                SDSection section = Assert.Single(vm.Sections);
                Assert.Equal(new[] { "bank.pdf", "loan.txt", "Registry" }, section.Documents.Select(d => d.Name));
                Assert.Equal(new[] { a, b, "http://example.org" }, section.Documents.Select(d => d.Path));

                vm.SelectedDocument = section.Documents[0];
                session.WithDialogs(() => vm.OpenDocument());
                Assert.Contains("FollowHyperlink: " + a, session.Output.ToString());

                section.Documents[0].IsChecked = true;
                session.Answers.Enqueue("OK");
                session.WithDialogs(() => vm.DeleteSelected());
                Assert.Equal(new[] { "loan.txt", "Registry" }, vm.Sections[0].Documents.Select(d => d.Name));

                var viewAll = session.Control<ADXRibbonButton>("btnViewAll");
                Assert.Equal("View All (2)", viewAll.Caption);
                Assert.True(viewAll.Enabled);
                session.WithDialogs(() => viewAll.Click());
                string output = session.Output.ToString();
                Assert.Contains("FollowHyperlink: " + b, output);
                Assert.Contains("FollowHyperlink: http://example.org", output);
            }
        }

        [Fact]
        public void EmbeddedDocIsSavedAsObjectTextAndOpensFromThePane()
        {
            using (var session = new AddinSession())
            {
                session.Open();
                session.AttachAsLicensed();
                session.Excel.ActivateSheet("F");
                string a = TempFile(session, "invoice.pdf");
                var sds = new SupportingDocsSheet("Supporting Docs");
                session.WithDialogs(() => sds.AddLinkToSection("F", "F", a, "invoice.pdf", embed: true));
                Assert.Equal("_Object1:invoice.pdf", Cell(session, "B6"));

                // The three kinds of link a row holds: the HYPERLINK formula, an Excel hyperlink (long addresses) and "_Object" text.
                string longUrl = "http://127.0.0.1/docs/" + new string('x', 260);
                sds.AddLink(session.Excel.ActiveWorkbook.Worksheets["Supporting Docs"].Range["C6"], longUrl, "long.pdf");
                sds.AddLink(session.Excel.ActiveWorkbook.Worksheets["Supporting Docs"].Range["D6"], "http://127.0.0.1/a.pdf", "a.pdf");
                Assert.Equal("$B$6:$F$6", sds.GetHyperlinkRangeAddressForSection("F"));
                Assert.Equal("", sds.GetHyperlinkRangeAddressForSection("Q9"));
                var docs = sds.GetHyperlinkSectionsForSheet("F").Single().Documents;
                Assert.Equal(new[] { "_Object1:invoice.pdf", longUrl, "http://127.0.0.1/a.pdf" }, docs.Select(d => d.Path));

                SupportingDocsVM vm = session.Module.supportingDocsVM;
                session.WithDialogs(() => vm.LoadSections("F"));
                vm.SelectedDocument = vm.Sections[0].Documents[0];
                session.WithDialogs(() => vm.OpenDocument());
                Assert.Contains("OpenEmbedded: F!_Object1 (invoice.pdf", session.Output.ToString());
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
                Assert.Contains("FollowHyperlink: #'Supporting Docs'!A6", session.Output.ToString());

                // With the sheet hidden, the pane path runs; the dialog itself (WPF) cannot open here.
                ((Worksheet)session.Excel.ActiveWorkbook.Worksheets["Supporting Docs"]).Visible = XlSheetVisibility.xlSheetHidden;
                session.Module.ctpSupportingDocs.Visible = true;
                SupportingDocsVM vm = session.Module.supportingDocsVM;
                session.WithDialogs(() => vm.LoadSections("F"));
                Assert.Equal("F", vm.SelectedSection.Name);
                session.WithDialogs(() => vm.LoadSections("A4"));
                Assert.Equal("A4", vm.SelectedSection.Name);

                Assert.True(session.Module.ctpSupportingDocs.Visible);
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
                Assert.Equal("$B$6:$G$6", sds.GetHyperlinkRangeAddressForSection("F"));
                Assert.False((bool)((Microsoft.Office.Interop.Excel.Range)session.Excel.ActiveWorkbook.Worksheets["Supporting Docs"].Columns[7]).Hidden);
            }
        }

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
        public void FyiPickerSearchesTheStandInAndStoresADownloadLink()
        {
            using (var session = new AddinSession())
            {
                session.Open();
                session.AttachAsLicensed();
                var fyi = new FYIBrowserVM();
                Task lists = fyi.PopulateLists();
                Pump(() => lists.IsCompleted);
                Assert.Null(lists.Exception);
                Assert.Equal(new[] { "Accounts", "Correspondence", "Tax" }, fyi.Cabinets.Select(c => c.name));

                var remembered = new FYI_SearchDataConverter("FYIclienttext:trading,FYIcabinet:1,FYIclientids:,FYIsearchtext:bank");
                fyi.SetRememberedCabinet(remembered.CabinetID);
                fyi.ClientSearchText = remembered.ClientSearchText;
                fyi.ClientIds = remembered.ClientIDList;
                fyi.SearchText = remembered.SearchText;
                session.WithDialogs(() => { fyi.Search(1); Pump(() => !fyi.IsWorking); });
                Assert.Equal(new[] { 11 }, fyi.ClientIds);
                MELRILIX_DriveItem item = Assert.Single(fyi.CurrentItems);
                Assert.Equal("Bank statement March.pdf", item.Name);

                Task<string> link = fyi.GetDownloadLink(item.VersionId);
                Pump(() => link.IsCompleted);
                Assert.Contains("Sample stored document", new WebClient().DownloadString(link.Result));
                new SupportingDocsSheet("Supporting Docs").AddLinkToSection("F", "F", link.Result, item.Name);
                Assert.Equal("=HYPERLINK(\"" + link.Result + "\",\"Bank statement March.pdf\")", Cell(session, "B6"));
            }
        }
    }
}
