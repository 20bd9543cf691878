/*
 * Exercises the add-in's journal features on the sample workbook: the ribbon's journal-type
 * drop-downs, Create Journal, Refresh Codes, the journal sheet's relayed events, Delete Journal,
 * and the CSV that the upload view model writes for each accounting system named in Setup C2. Each
 * test opens an AddinSession, attaches the add-in as licensed, and runs anything that can raise a
 * message box inside WithDialogs, with replies queued in Answers before the call. Results are read
 * back from the session's output log of macro runs, its recorded dialogs, sheet cells, and the
 * exported CSV files. Prepare and Upload hold the set-up and export steps the CSV tests share, and
 * LastPosted reads the journal number that an export records.
 */
using System;
using System.IO;
using System.Linq;
using AddinExpress.MSO;
using LorraRex;
using Xunit;
using Form = System.Windows.Forms.Form;

namespace LorraRex.Tests
{
    // Journals: the journal-type choice, Create Journal, Refresh Codes, Delete Journal, and Upload Journal's CSV export
    // (the sample's D1 holds journals 1000-1002, D3 journals 3000-3002, as the workbook's CreateJournal macro leaves them).
    public class JournalsTests
    {
        // qSystem and the CSV folders are set before the sheet events are attached; then the journal sheet is activated.
        private static JournalUploadVM Prepare(AddinSession session, string system, string sheet, string cell = null, string value = null)
        {
            // Open has to come first, because the SetCell calls that follow write to the workbook
            // it loads.
            session.Open();
            session.Excel.SetCell("Setup", "C2", system);
            session.Excel.SetCell("Setup", "C30", session.Folder);
            // Reversal files go to a subfolder, and GetFiles in Upload searches only the top level
            // of the session folder, so they never count as a second main CSV.
            session.Excel.SetCell("Setup", "C31", Directory.CreateDirectory(Path.Combine(session.Folder, "reversals")).FullName);
            // The optional cell lets a test seed the last-posted number or an unbalancing amount
            // while events are still detached.
            if (cell != null)
                session.Excel.SetCell(sheet, cell, value);
            session.AttachAsLicensed();
            session.WithDialogs(() => session.Excel.ActivateSheet(sheet));
            // The view model is built inside WithDialogs because its constructor can already end
            // in a cancelled state with a message, as the nothing-to-post cases show.
            return session.WithDialogs(() => new JournalUploadVM());
        }

        // The upload dialog's Upload button: writes the CSV file(s); returns the lines of the one in the CSV folder.
        private static string[] Upload(AddinSession session, JournalUploadVM vm)
        {
            // Upload gives CurrentForm a fresh Form before executing the command, the same as the
            // direct Execute call in the unbalanced-journal test.
            vm.CurrentForm = new Form();
            session.WithDialogs(() => vm.UploadCommand.Execute(null));
            // Single throws when there are zero or several CSV files, so every caller also checks
            // that exactly one main file was written.
            return File.ReadAllLines(Directory.GetFiles(session.Folder, "*.csv").Single());
        }

        /// <summary>
        /// Value2 comes back as an object, so a posted number reads as a double such as 1001.0 and
        /// an empty cell reads as null.
        /// </summary>
        private static object LastPosted(JournalUploadVM vm) => vm.JSheet.Range["rLastPosted"].Value2;

        [Fact]
        public void JournalTypeFollowsSetupsDefaultAndTheDropDown()
        {
            using (var session = new AddinSession())
            {
                session.Open();
                // Before attaching, the drop-down already shows the gross-to-D3 default.
                Assert.Equal("grossD3", session.Control<ADXRibbonDropDown>("ddJournalType").SelectedItemId);
                session.AttachAsLicensed();
                // Once events are attached, a change to Setup C4 sets both drop-downs: the type
                // becomes netD1 and the second drop-down becomes the D1 sheet.
                session.WithDialogs(() => session.Excel.SetCell("Setup", "C4", "Net to D1"));
                Assert.Equal("netD1", session.Control<ADXRibbonDropDown>("ddJournalType").SelectedItemId);
                Assert.Equal("D1", session.Control<ADXRibbonDropDown>("ddJournalType2").SelectedItemId);
            }
        }

        [Fact]
        public void CreateJournalAddsTheMissingSheetFromTheStoreAndRunsTheMacro()
        {
            using (var session = new AddinSession())
            {
                var wb = session.Open();
                session.AttachAsLicensed();
                // Alerts are turned off so deleting a sheet does not stop on a confirmation
                // prompt.
                session.Excel.DisplayAlerts = false;
                // With D3 removed, Create Journal has to add the sheet before its macro can run.
                session.WithDialogs(() => wb.SheetList().Single(s => s.Name == "D3").Delete());
                // Workbench is activated so the button is clicked from a sheet that is not a
                // journal.
                session.WithDialogs(() => session.Excel.ActivateSheet("Workbench"));
                session.WithDialogs(() => session.Control<ADXRibbonDropDown>("ddJournalType").Select("grossD3"));
                session.WithDialogs(() => session.Control<ADXRibbonButton>("btnCreateJournal").Click());
                Assert.Contains("D3", wb.SheetList().Select(s => s.Name));
                // The macro receives the selected item id as its argument.
                Assert.Contains("Run: CreateJournal(\"grossD3\")", session.Output.ToString());
            }
        }

        [Fact]
        public void RefreshCodesReentersEveryCodeSoTheSheetsChangeMacroRuns()
        {
            using (var session = new AddinSession())
            {
                session.Open();
                session.AttachAsLicensed();
                session.WithDialogs(() => session.Excel.ActivateSheet("D1"));
                session.WithDialogs(() => session.Control<ADXRibbonButton>("btnRefreshCodes").Click());
                // The output log is split into lines, and only the JSChange runs are counted.
                var runs = session.Output.ToString().Split('\n').Where(l => l.StartsWith("Run: JSChange(")).ToList();
                // The sample D1 gives six runs, and the last of them is for cell H16.
                Assert.Equal(6, runs.Count);
                Assert.Contains("$H$16", runs.Last());
            }
        }

        [Fact]
        public void JournalSheetEventsRelayToTheWorkbookAndAddRowsNearTheBottom()
        {
            using (var session = new AddinSession())
            {
                session.Open();
                session.AttachAsLicensed();
                session.WithDialogs(() => session.Excel.ActivateSheet("D1"));
                Assert.Contains("Run: JSActivate(\"D1\")", session.Output.ToString());

                // A selection in row 10 enables Delete Journal, while row 11 disables it.
                session.WithDialogs(() => session.Excel.SelectRange("D1", "K10"));
                Assert.True(session.Control<ADXRibbonButton>("btnDeleteJournal").Enabled);
                session.WithDialogs(() => session.Excel.SelectRange("D1", "K11"));
                Assert.False(session.Control<ADXRibbonButton>("btnDeleteJournal").Enabled);

                // An entry in C25 is relayed with a sheet-qualified address, and it also makes the
                // sheet add rows, which moves rJournalUnder down.
                session.WithDialogs(() => session.Excel.SetCell("D1", "C25", "Opening balance"));
                Assert.Contains("Run: JSChange(\"D1\", 'D1'!$C$25)", session.Output.ToString());
                var d1 = (Microsoft.Office.Interop.Excel.Worksheet)session.Excel.ActiveSheet;
                Assert.Equal(51, d1.Range["rJournalUnder"].Row);    // 21 rows added above the table's last row
            }
        }

        [Fact]
        public void DeleteJournalRemovesAnOpenJournalAndStrikesOutAPostedOne()
        {
            using (var session = new AddinSession())
            {
                session.Open();
                // C2 is the rLastPosted cell, so 1000 marks journal 1000 as posted and leaves
                // later journals open.
                session.Excel.SetCell("D1", "C2", "1000");
                session.AttachAsLicensed();
                // H12 lies in an open journal, so the OK answer removes ADJ2's rows and leaves
                // ADJ3 in place.
                session.WithDialogs(() => session.Excel.SelectRange("D1", "H12"));
                session.Answers.Enqueue("OK");
                session.WithDialogs(() => session.Control<ADXRibbonButton>("btnDeleteJournal").Click());
                Assert.Contains(session.Dialogs, d => d.Contains("Permanently delete journal rows"));
                string d1 = session.Excel.DescribeSheet("D1", "F9:H20");
                Assert.DoesNotContain("ADJ2", d1);
                Assert.Contains("ADJ3", d1);

                // H9 lies in posted journal 1000, so the Yes answer keeps its number in F9 but
                // hides the row and clears its other values, including 310.
                session.WithDialogs(() => session.Excel.SelectRange("D1", "H9"));
                session.Answers.Enqueue("Yes");
                session.WithDialogs(() => session.Control<ADXRibbonButton>("btnDeleteJournal").Click());
                d1 = session.Excel.DescribeSheet("D1", "A9:L10");
                Assert.Contains("F9\t1000\t(hidden row)", d1);
                Assert.DoesNotContain("310", d1);
            }
        }

        [Fact]
        public void JournalNumbersOfferedRunFromTheLastPostedOnAndNothingToPostCancels()
        {
            using (var session = new AddinSession())
            {
                // With 1000 posted, the From list offers only the next journal, 1001, while the To
                // list runs from 1001 to the last journal, and the highest one is selected.
                var vm = Prepare(session, "Xero", "D1", "C2", "1000");    // rLastPosted
                Assert.Equal(new[] { "1001" }, vm.JournalNosFrom);
                Assert.Equal(new[] { "1001", "1002" }, vm.JournalNosTo);
                Assert.Equal("1002", vm.SelectedJournalTo);
                Assert.False(vm.Cancelled);
                vm.SelectedJournalTo = "1001";
                // Posting up to 1001 only gives a header and the two lines of ADJ2, and
                // rLastPosted then moves to 1001.
                string[] csv = Upload(session, vm);
                Assert.Equal(3, csv.Length);
                Assert.All(csv.Skip(1), l => Assert.StartsWith("ADJ2,", l));
                Assert.Equal(1001.0, LastPosted(vm));

                vm.SelectedJournalTo = "1002";
                // When C2 holds 1002, the last journal, a new view model finds nothing to post and
                // cancels.
                var again = session.WithDialogs(() => { session.Excel.SetCell("D1", "C2", "1002"); return new JournalUploadVM(); });
                Assert.True(again.Cancelled);
                // posted beyond the last journal (journals deleted after posting): nothing to post either
                Assert.True(session.WithDialogs(() => { session.Excel.SetCell("D1", "C2", "1005"); return new JournalUploadVM(); }).Cancelled);
            }
        }

        [Fact]
        public void UploadJournalWithoutACsvFolderAsksForOne()
        {
            using (var session = new AddinSession())
            {
                session.Open();
                // A system is set but the CSV folder in C30 is blank, so the Upload button has to
                // ask for a path instead of exporting.
                session.Excel.SetCell("Setup", "C2", "APS");
                session.Excel.SetCell("Setup", "C30", "");
                session.AttachAsLicensed();
                session.WithDialogs(() => session.Excel.ActivateSheet("D1"));
                session.WithDialogs(() => session.Control<ADXRibbonButton>("btnUploadJournal").Click());
                Assert.Contains(session.Dialogs, d => d.Contains("Select a path for CSV export on the Setup sheet"));
            }
        }

        [Fact]
        public void UnbalancedJournalsAreWarnedAboutAndCancellingWritesNoFile()
        {
            using (var session = new AddinSession())
            {
                // Changing J9 to 1001 leaves D3 out of balance.
                var vm = Prepare(session, "Xero", "D3", "J9", "1001");
                session.Excel.CalculateFull();    // the stand-in does not recalculate dependent formulas on its own
                vm.CurrentForm = new Form();
                // Cancel on the imbalance warning stops the export, so no file is written and
                // rLastPosted stays empty.
                session.Answers.Enqueue("Cancel");
                session.WithDialogs(() => vm.UploadCommand.Execute(null));
                Assert.Contains(session.Dialogs, d => d.Contains("does not balance"));
                Assert.Empty(Directory.GetFiles(session.Folder, "*.csv"));
                Assert.Null(LastPosted(vm));
            }
        }

        [Fact]
        public void XeroCsvHasNetAmountsTaxRatesAndTracking()
        {
            using (var session = new AddinSession())
            {
                var vm = Prepare(session, "Xero", "D3");
                string[] csv = Upload(session, vm);
                Assert.Equal("Narration,Date,Description,AccountCode,TaxRate,Amount,TrackingName1,TrackingOption1,TrackingName2,TrackingOption2", csv[0]);
                // This export carries net amounts, a tax-rate name and tracking name/option pairs,
                // and blank tracking fields stay as empty columns.
                Assert.Equal("ADJ1,31/03/2026,Year-end depreciation,720,No GST,-1000.00,Region,North,,", csv[2]);
                Assert.Equal("ADJ2,31/03/2026,Accrual of audit fee,405,15% GST on Expenses,200.00,,,,", csv[3]);
                Assert.Equal("ADJ3,31/03/2026,Sales not invoiced,200,15% GST on Income,-500.00,,,,", csv[5]);
                // Three journals of two lines each plus the header make 7 lines, and the last
                // exported journal becomes rLastPosted.
                Assert.Equal(7, csv.Length);
                Assert.Equal(3002.0, LastPosted(vm));
            }
        }

        [Fact]
        public void ApsCsvHasGrossAmountsGstAndTheEndMarker()
        {
            using (var session = new AddinSession())
            {
                var vm = Prepare(session, "APS", "D3");
                string[] csv = Upload(session, vm);
                // This layout writes gross amounts: net 200 plus GST 30 gives 230 with code G, and
                // net -500 gives -575 with GST -75.
                Assert.Equal("A,Date,Ref 1,Ref 2,Account Code,Gross Amount,Description,GST Code,GST Amount,Quantity", csv[0]);
                Assert.Equal("J,31/03/2026,3001,ADJ2,405,230.00,Accrual of audit fee,G,30.00,2", csv[3]);
                // The balancing line of journal 3002 carries +575 with code N and no GST amount,
                // and its date field is blank.
                Assert.Equal("J,,3002,ADJ3,610,575.00,Sales not invoiced,N,,0", csv[6]);
                Assert.Equal("J,31/03/2026,3002,ADJ3,200,-575.00,Sales not invoiced,G,-75.00,0", csv[5]);
                // After the last journal line, the file ends with a line starting with X.
                Assert.StartsWith("X,", csv[7]);
            }
        }

        // APS checks its own CSV amounts (not the sheet's variance); OK on the warning still writes the file.
        [Fact]
        public void ApsBalanceCheckSumsTheCsvAmounts()
        {
            using (var session = new AddinSession())
            {
                // No CalculateFull call is made here, yet the warning still appears because this
                // system sums its own CSV amounts.
                var vm = Prepare(session, "APS", "D3", "J9", "1001");
                // OK on the warning lets the export go on, and the changed 1001 shows up on
                // account 310's line.
                session.Answers.Enqueue("OK");
                string[] csv = Upload(session, vm);
                Assert.Contains(session.Dialogs, d => d.Contains("does not balance"));
                Assert.StartsWith("J,31/03/2026,3000,ADJ1,310,1001.00,", csv[1]);
            }
        }

        [Fact]
        public void MyobAoCsvAndItsReversalFile()
        {
            using (var session = new AddinSession())
            {
                var vm = Prepare(session, "MYOB AO", "D3");
                // With CreateReversing set, a second file is written to the reversals folder from
                // C31.
                vm.CreateReversing = true;
                string[] csv = Upload(session, vm);
                Assert.Equal("ext_accno,ext_date,ext_ref,ext_desc,ext_amt,ext_qty,ext_gstamt,ext_gstacc,ext_updt,ext_perd,ext_open,ext_etype,ext_spcd,ext_bank,ext_stat,ext_trtype,ext_gstind,ext_ncash", csv[0]);
                Assert.Equal("405,31/03/2026,3001,Accrual of audit fee,200.00,2,30.00,G,,202603,,,,,,,,", csv[3]);
                string reversal = Directory.GetFiles(Path.Combine(session.Folder, "reversals"), "*.csv").Single();
                Assert.EndsWith("reversal v1.csv", reversal);
                // In the reversal line, amount, quantity and GST are negated, and the date and
                // period move into the following period.
                Assert.Contains("405,01/04/2026,3001,Accrual of audit fee,-200.00,-2,-30.00,G,,202604,,,,,,,,", File.ReadAllLines(reversal));
            }
        }

        // The layout is the sample's Hidden!CSVLayout (header, order, format) and CSVSetup_Formula (placeholders *Val).
        [Fact]
        public void MyobAoNewCsvFollowsTheHiddenSheetsLayout()
        {
            using (var session = new AddinSession())
            {
                // journal 3000 was reversed before: its tick column holds the indicator (the export needs column A in use,
                // its first column being the layout's row labels)
                var vm = Prepare(session, "MYOB AO (new)", "D3", "A9", "=IF(F9=3000,\"R\",\"\")");
                string[] csv = Upload(session, vm);
                // The header, column order and formats all come from the workbook's hidden layout
                // rather than a fixed list.
                Assert.Equal("Date,JournalNo,Reference,AccountCode,AccountName,Amount,TaxAmount,Memo,TaxCode,Quantity", csv[0]);
                Assert.Equal("31/03/2026,3000,ADJ1,720,Accumulated depreciation,-1000.00,0.00,Year-end depreciation,N,0", csv[2]);
                Assert.Equal("31/03/2026,3001,ADJ2,405,Accrued expenses,200.00,30.00,Accrual of audit fee,G,2", csv[3]);
                Assert.Equal("31/03/2026,3002,ADJ3,200,Sales,-500.00,-75.00,Sales not invoiced,G,0", csv[5]);
                Assert.Equal(7, csv.Length);
                Assert.Equal(3002.0, LastPosted(vm));
            }
        }

        [Fact]
        public void MyobAeMasCsvStartsWithTheClientId()
        {
            using (var session = new AddinSession())
            {
                // This export uses D1, whose journals are 1000 to 1002.
                var vm = Prepare(session, "MYOB AE (MAS)", "D1");
                string[] csv = Upload(session, vm);
                // The first line is the client identifier, not a column header, and the file still
                // has 7 lines.
                Assert.StartsWith("SAMPLE01,", csv[0]);
                Assert.StartsWith("31/03/2026,Jnl,,1002,200,-575.00,0,Sales not invoiced", csv[5]);
                Assert.Equal(7, csv.Length);
            }
        }

        [Fact]
        public void IFirmCsvHasCodeDescriptionsAndReferences()
        {
            using (var session = new AddinSession())
            {
                var vm = Prepare(session, "iFirm", "D1");
                string[] csv = Upload(session, vm);
                // Each line carries the account's description next to its code, and the journal
                // number is used as the reference.
                Assert.Equal("Date,Code,CodeDescription,Reference,Amount,TransactionQuantity,Comment,Tax,TaxType", csv[0]);
                Assert.Equal("31/03/2026,720,Accumulated depreciation,1000,-1000.00,0,Year-end depreciation,,", csv[2]);
                Assert.Equal(7, csv.Length);
            }
        }
    }
}
