/*
 * These tests open the sample workbook in an AddinSession, attach the add-in as licensed, and then
 * drive ribbon controls, hyperlinks and view models directly. The notes tests add notes through
 * the notes view model's save command and check several results: the btnNotes caption showing this
 * sheet's count over the total, the count stored in Hidden, the unresolved count, the unresolved
 * filter and the jump to a note's cell. The validation tests answer RFSection questions, save
 * them, and read the flags back from F and the Custom Validation Points sheet, including after
 * saving and reopening the file. The custom-sheet tests assign, sort, add and delete rows through
 * CustomValidationSheet and the sheet's own links. Every test calls Open and then AttachAsLicensed
 * before it touches the module, and it wraps actions in WithDialogs so that any messages raised
 * can be asserted from session.Dialogs.
 */
using System;
using System.IO;
using System.Linq;
using AddinExpress.MSO;
using LorraRex;
using Xunit;

namespace LorraRex.Tests
{
    // Notes pane, Unresolved Queries, the Validation Points pane and the Custom Validation Points sheet,
    // behind the licence check; the WPF views do not run here, so the view models are driven as the views would.
    public class NotesFlagsTests
    {
        /// <summary>
        /// Fills the type, author and text of the pane's view model, as the form would. The query
        /// sheet is taken from the start of the type, so "A3 Client query" files the note on A3.
        /// The CanExecute assertion makes a refused input fail here, instead of letting Execute do
        /// nothing.
        /// </summary>
        private static void AddNote(AddinSession session, string type, string text)
        {
            NotesVM vm = session.Module.notesVM;
            vm.NewQueryType = type;
            vm.NewAuthor = "Auditor";
            vm.NewNote = text;
            Assert.True(vm.SaveNoteCommand.CanExecute(null));
            session.WithDialogs(() => vm.SaveNoteCommand.Execute(null));
        }

        /// <summary>
        /// Reads Value2 as a string so that sheet numbers compare as text: a stored 1.0 reads back
        /// as "1", and an empty cell reads back as "".
        /// </summary>
        private static string Value(AddinSession session, string sheet, string address)
        {
            return Convert.ToString((object)session.Excel.ActiveWorkbook.Worksheets[sheet].Range[address].Value2);
        }

        [Fact]
        public void NotesAreAddedCountedFilteredAndJumpedTo()
        {
            using (var session = new AddinSession())
            {
                // Both Open and AttachAsLicensed come before any pane or ribbon control is used.
                session.Open();
                session.AttachAsLicensed();
                session.WithDialogs(() => session.Excel.ActivateSheet("F"));
                // The caption and visibility of the ribbon buttons are refreshed on sheet
                // activation, so F is activated first.
                var btnNotes = session.Control<ADXRibbonButton>("btnNotes");
                session.WithDialogs(() => btnNotes.Click());
                Assert.True(session.Module.ctpNotes.Visible);
                NotesVM vm = session.Module.notesVM;
                Assert.Equal("F", vm.CurrentSheet);
                Assert.Empty(vm.Notes);
                // the caption counts this sheet's notes and all notes: A3 already holds other sheets' queries
                string[] counts = btnNotes.Caption.Replace("Notes (", "").TrimEnd(')').Split('/');
                Assert.Equal("0", counts[0]);
                // For example, "Notes (0/5)" loses its prefix to give "0/5)", then its closing
                // bracket to give "0/5", and splits into "0" and "5". The total is whatever the
                // sample already holds, so later captions are checked as total plus the notes
                // added.
                int total = int.Parse(counts[1]);
                // Hiding A3 first lets the test see that saving a note makes its sheet visible
                // again.
                session.Excel.ActiveWorkbook.Worksheets["A3"].Visible = Microsoft.Office.Interop.Excel.XlSheetVisibility.xlSheetHidden;

                // Taken before the first save so that the stamp read back can be bounded on both
                // sides.
                DateTime before = DateTime.Now;
                AddNote(session, "A3 Client query", "Send the March bank statement");
                AddNote(session, "B2b Review points (Partner)", "Check the reconciling items");
                Assert.Equal(-1, (int)session.Excel.ActiveWorkbook.Worksheets["A3"].Visible); // the hidden note sheet was shown
                // The note is written to A3 while F stays the active sheet.
                Assert.Equal("F", ((dynamic)session.Excel.ActiveSheet).Name);
                Assert.Equal(2, vm.Notes.Count);
                Assert.Equal(new[] { "A3", "B2b" }, vm.Notes.Select(n => n.QuerySheet));
                // the note's time is kept to the second, not rounded to minutes
                string row = vm.Notes[0].CellAddress.Split('$').Last();
                // An absolute address such as "$C$12" splits on '$' into "", "C" and "12", so the
                // last part is the row. Column B of that row on A3 holds the note's time as an OLE
                // date serial.
                double stamp = (double)session.Excel.ActiveWorkbook.Worksheets["A3"].Range["B" + row].Value2;
                // A window of two seconds either side allows for the time taken by the save.
                Assert.InRange(DateTime.FromOADate(stamp), before.AddSeconds(-2), DateTime.Now.AddSeconds(2));

                session.WithDialogs(() => session.Excel.ActivateSheet("Workbench"));
                Assert.Equal("Workbench", vm.CurrentSheet); // the pane follows the active sheet
                AddNote(session, "A3 Client query", "Confirm the client's name");
                // Three notes have now been added in all, and one of them belongs to Workbench.
                Assert.Equal($"Notes (1/{total + 3})", btnNotes.Caption);

                session.WithDialogs(() => session.Excel.ActivateSheet("F"));
                Assert.Equal($"Notes (2/{total + 3})", btnNotes.Caption);
                // Hidden keeps a per-sheet notes count, and M7 is F's.
                Assert.Equal("2", Value(session, "Hidden", "M7")); // F's NotesCount
                var btnOpen = session.Control<ADXRibbonButton>("btnOpenNotes");
                Assert.Equal("Unresolved Queries (2)", btnOpen.Caption);
                Assert.True(btnOpen.Enabled);

                // resolve the A3 note of F: the unresolved count and the Unresolved Queries pane drop it
                session.WithDialogs(() => session.Excel.SetCell("A3", "E" + row, "Resolved"));
                // Activating F again is what refreshes the captions being checked.
                session.WithDialogs(() => session.Excel.ActivateSheet("F"));
                Assert.Equal("Unresolved Queries (1)", btnOpen.Caption);
                // The notes caption still counts the resolved note; only the unresolved count
                // dropped.
                Assert.Equal($"Notes (2/{total + 3})", btnNotes.Caption);
                // The click switches the pane to unresolved notes only, so the resolved A3 note
                // leaves vm.Notes.
                session.WithDialogs(() => btnOpen.Click());
                Assert.Equal(new[] { "B2b" }, vm.Notes.Select(n => n.QuerySheet));
                // the filter survives a change of sheet
                session.WithDialogs(() => session.Excel.ActivateSheet("Workbench"));
                session.WithDialogs(() => session.Excel.ActivateSheet("F"));
                Assert.Equal(new[] { "B2b" }, vm.Notes.Select(n => n.QuerySheet));

                // jump to a note
                vm.SelectedItem = vm.Notes[0];
                // The address is captured before the jump so that it can be compared with Excel's
                // selection afterwards.
                string address = vm.SelectedItem.CellAddress;
                session.WithDialogs(() => vm.GoToNoteCommand.Execute(null));
                Assert.Equal("B2b", ((dynamic)session.Excel.ActiveSheet).Name);
                // get_Address gives the same absolute form as CellAddress, for example "$C$12", so
                // the strings compare directly.
                Assert.Equal(address, ((Microsoft.Office.Interop.Excel.Range)session.Excel.Selection).get_Address());
            }
        }

        [Fact]
        public void TheB1NotesGlyphOpensThePaneForItsRow()
        {
            using (var session = new AddinSession())
            {
                session.Open();
                session.AttachAsLicensed();
                session.WithDialogs(() => session.Excel.ActivateSheet("F"));
                // The pane is not opened by its button here, so F's notes are loaded into the view
                // model before a note is added.
                session.Module.notesVM.RetrieveNotes("F");
                AddNote(session, "A3 Client query", "Send the March bank statement");
                session.WithDialogs(() => session.Excel.ActivateSheet("B1"));
                // The pane starts closed while B1 is active, so only the hyperlink can have opened
                // it.
                Assert.False(session.Module.ctpNotes.Visible);
                // H20 on B1 is the notes link on the row for F; clicking it switches the pane to F
                // and shows it.
                session.WithDialogs(() => session.Excel.ClickHyperlink("B1", "H20"));
                Assert.True(session.Module.ctpNotes.Visible);
                Assert.Equal("F", session.Module.notesVM.CurrentSheet);
                Assert.Single(session.Module.notesVM.Notes);
            }
        }

        [Fact]
        public void ValidationPointsAreAnsweredSavedAndSeenAgainAfterReloading()
        {
            using (var session = new AddinSession())
            {
                var wb = session.Open();
                // The full path is kept so that the same file can be reopened after it is closed.
                string path = wb.FullName;
                session.AttachAsLicensed();
                session.WithDialogs(() => session.Excel.ActivateSheet("F"));
                var btn = session.Control<ADXRibbonButton>("btnRedFlags");
                Assert.True(btn.Enabled);
                // The caption shows answered over total points for F: none of the three is
                // answered yet.
                Assert.Equal("Validation points (0/3)", btn.Caption);
                session.WithDialogs(() => btn.Click());
                Assert.True(session.Module.ctpRedFlags.Visible);
                var sections = session.Module.redFlagVM.Sections;
                // The firm's custom points come first as their own section, ahead of the built-in
                // Bank section.
                Assert.Equal(new[] { "Firm validation points", "Bank" }, sections.Select(s => s.Heading));
                Assert.True(sections[0].IsCustom);

                RFSection bank = sections[1];
                // Save stays disabled until at least one answer has been given in the section.
                Assert.False(bank.SaveSection.CanExecute(null));
                bank.SelectedQuestion = bank.Questions[0];
                bank.Questions[0].NoResponse = true;
                // After a No answer, the question's advice is shown as a message, which the test
                // catches in Dialogs.
                session.WithDialogs(() => bank.ReceiveResponseNo.Execute(null));
                Assert.Contains(session.Dialogs, d => d.Contains("Request a bank confirmation."));
                bank.SelectedQuestion = bank.Questions[1];
                bank.Questions[1].YesResponse = true;
                // Clearing Dialogs here means the next check can only match the message raised by
                // the Yes answer.
                session.Dialogs.Clear();
                session.WithDialogs(() => bank.ReceiveResponseYes.Execute(null));
                Assert.Contains(session.Dialogs, d => d.Contains("Consider writing them back."));
                session.WithDialogs(() => bank.SaveSection.Execute(null));
                // F keeps one row per question from row 3: a yes flag in AJ and a no flag in AK.
                // Question 1 answered No therefore leaves AJ3 empty and sets AK3, and question 2
                // answered Yes sets AJ4.
                Assert.Equal("", Value(session, "F", "AJ3"));
                Assert.Equal("1", Value(session, "F", "AK3"));
                Assert.Equal("1", Value(session, "F", "AJ4"));
                Assert.Equal("Validation points (2/3)", btn.Caption);

                // custom section: answered for F, saved into its assignment row
                RFSection custom = sections[0];
                custom.SelectedQuestion = custom.Questions[0];
                custom.Questions[0].YesResponse = true;
                session.WithDialogs(() => custom.ReceiveResponseYes.Execute(null));
                session.WithDialogs(() => custom.SaveSection.Execute(null));
                Assert.Equal("1", Value(session, "Custom Validation Points", "D13"));
                Assert.Equal("0", Value(session, "Custom Validation Points", "E13"));
                Assert.Equal("", Value(session, "Custom Validation Points", "A14"));

                // Saving, closing and reopening shows that the answers are read back from the
                // workbook, not from memory.
                session.WithDialogs(() => { session.Excel.SaveActive(); session.Excel.CloseActive(); });
                session.WithDialogs(() => session.Excel.OpenWorkbook(path));
                // The add-in has to be attached again to the reopened workbook before its controls
                // reflect it.
                session.AttachAsLicensed();
                session.WithDialogs(() => session.Excel.ActivateSheet("F"));
                // The custom answer now counts too, giving three of three.
                Assert.Equal("Validation points (3/3)", btn.Caption);
                // The sections are rebuilt from the sheet so that each saved flag can be checked
                // on a fresh view model.
                session.Module.redFlagVM.LoadSections("F");
                var again = session.Module.redFlagVM.Sections;
                Assert.True(again[0].Questions[0].YesResponse);
                Assert.True(again[1].Questions[0].NoResponse);
                Assert.True(again[1].Questions[1].YesResponse);
            }
        }

        [Fact]
        public void AnAnswerGivenBeforeAnyQuestionIsSelectedEnablesSaveAndTheLinkWaitsForAQuestion()
        {
            using (var session = new AddinSession())
            {
                session.Open();
                session.AttachAsLicensed();
                session.Module.redFlagVM.LoadSections("F");
                RFSection bank = session.Module.redFlagVM.Sections[1];
                // No question is selected, so the answer goes straight onto the first question's
                // flag.
                Assert.Null(bank.SelectedQuestion);
                bank.Questions[0].YesResponse = true;
                session.WithDialogs(() => bank.ReceiveResponseYes.Execute(null));
                Assert.True(bank.SaveSection.CanExecute(null));
                // The link acts on the selected question, so it stays disabled even though Save is
                // now enabled.
                Assert.False(bank.OpenLink.CanExecute(null));
            }
        }

        [Fact]
        public void ValidationPointsButtonIsOffForASheetWithoutPointsAndAQuestionsLinkGoesToTheBrowser()
        {
            using (var session = new AddinSession())
            {
                session.Open();
                session.AttachAsLicensed();
                session.WithDialogs(() => session.Excel.ActivateSheet("Workbench"));
                var btn = session.Control<ADXRibbonButton>("btnRedFlags");
                // Workbench has no validation points, so the button is disabled and its caption
                // carries no counts.
                Assert.False(btn.Enabled);
                Assert.Equal("Validation Points", btn.Caption);

                string seen = Path.Combine(session.Folder, "browser.txt");
                string browser = Path.Combine(session.Folder, "browser");
                // A small shell script stands in for the browser and writes its first argument,
                // the URL it is handed, into browser.txt.
                File.WriteAllText(browser, "#!/bin/sh\nprintf '%s' \"$1\" > '" + seen + "'\n");
                // The script must be executable to be launched. WaitForExit keeps chmod from
                // racing the click below.
                System.Diagnostics.Process.Start("chmod", "+x '" + browser + "'").WaitForExit();
                // The previous BROWSER value is kept so that the finally block can restore it for
                // later tests.
                string old = Environment.GetEnvironmentVariable("BROWSER");
                Environment.SetEnvironmentVariable("BROWSER", browser);
                try
                {
                    session.Module.redFlagVM.LoadSections("F");
                    RFSection bank = session.Module.redFlagVM.Sections[1];
                    // Selecting the first Bank question enables the link; without a selection it
                    // stays off, as the test above shows.
                    bank.SelectedQuestion = bank.Questions[0];
                    session.WithDialogs(() => bank.OpenLink.Execute(null));
                    // The browser is launched without waiting for it, so the file is polled for up
                    // to 50 × 100 ms, that is five seconds.
                    for (int i = 0; i < 50 && !File.Exists(seen); i++) System.Threading.Thread.Sleep(100);
                    Assert.Equal("http://127.0.0.1:9/help/bank-confirmations", File.ReadAllText(seen));
                }
                finally { Environment.SetEnvironmentVariable("BROWSER", old); }
            }
        }

        [Fact]
        public void CustomPointsAreAssignedDeletedAddedAndSorted()
        {
            using (var session = new AddinSession())
            {
                var wb = session.Open();
                session.AttachAsLicensed();
                // Works on the sheet by its name, independently of the add-in's panes.
                var cv = new CustomValidationSheet("Custom Validation Points");
                var ws = session.Excel.ActiveWorkbook.Worksheets["Custom Validation Points"];

                // assign point 2 as the "assign" link does: the dialog's view model lists the sheet types to tick
                RFQuestion point = cv.GetValidationPoint(ws.Range["D7"]);
                // Row 7 of the points table holds validation point 2, which is what later appears
                // in B14.
                Assert.Equal("Has the partner reviewed the cash position?", point.Question);
                var vm = new Validation_CustomVM(point) { CurrentForm = new System.Windows.Forms.Form() };
                Assert.Contains(vm.Sheets, s => s.SheetType == "F");
                // OK stays disabled until at least one sheet type is ticked.
                Assert.False(vm.OKCommand.CanExecute(null));
                vm.Sheets.First(s => s.SheetType == "F").IsChecked = true;
                vm.Sheets.First(s => s.SheetType == "A3").IsChecked = true;
                vm.OKCommand.Execute(null);
                // The view model only collects the ticks, so the test makes the assignment call
                // itself with the ticked items. Each pair is appended below the existing F row 13,
                // in the order the types appear in Sheets.
                session.WithDialogs(() => cv.AddAssignment(vm.Sheets.Where(s => s.IsChecked).ToList(), point));
                Assert.Equal("F", Value(session, "Custom Validation Points", "A14"));
                Assert.Equal("2", Value(session, "Custom Validation Points", "B14"));
                Assert.Equal("A3", Value(session, "Custom Validation Points", "A15"));
                // Cancel clears the ticks, so nothing is assigned
                var cancelled = new Validation_CustomVM(point) { CurrentForm = new System.Windows.Forms.Form() };
                cancelled.Sheets[0].IsChecked = true;
                cancelled.CancelCommand.Execute(null);
                // After Cancel the dialog's sheet list is null, so a caller has nothing to assign.
                Assert.Null(cancelled.Sheets);
                // an existing pair is not added twice
                session.WithDialogs(() => cv.AddAssignment(new System.Collections.Generic.List<Sheet_Item> { new Sheet_Item { SheetType = "F" } }, point));
                Assert.Contains(session.Dialogs, d => d.Contains("already exist"));
                // The duplicate F/2 pair raises a message and adds no row at 16.
                Assert.Equal("", Value(session, "Custom Validation Points", "A16"));

                // sort by sheet: A3, F(1), F(2) -> by validation point: F(1), A3(2), F(2)
                session.WithDialogs(() => session.Excel.SetCell("Custom Validation Points", "B11", "Validation point"));
                Assert.Equal("1", Value(session, "Custom Validation Points", "B13"));
                Assert.Equal("F", Value(session, "Custom Validation Points", "A13"));
                session.WithDialogs(() => session.Excel.SetCell("Custom Validation Points", "B11", "Sheet"));
                // Sorting back by sheet puts A3 first again.
                Assert.Equal("A3", Value(session, "Custom Validation Points", "A13"));

                // add a validation point row above the table's blank last row: numbered max + 1 (the "Ì add row" link)
                session.WithDialogs(() => session.Excel.ClickHyperlink("Custom Validation Points", "B9"));
                // Points 1 and 2 exist, so the new row gets 2 + 1 = 3. It is inserted at row 8,
                // and the blank last row moves to 9.
                Assert.Equal("3", Value(session, "Custom Validation Points", "A8"));
                Assert.Equal("", Value(session, "Custom Validation Points", "A9"));
                // The inserted row pushes the assignment table down by one, so A3 moves from row
                // 13 to row 14.
                Assert.Equal("A3", Value(session, "Custom Validation Points", "A14")); // the assignments moved down a row

                // delete the A3 row through its "delete" link
                session.WithDialogs(() => session.Excel.ClickHyperlink("Custom Validation Points", "F14"));
                // Deleting row 14 lifts both F rows up from 15 and 16 to 14 and 15.
                Assert.Equal("F", Value(session, "Custom Validation Points", "A14"));
                Assert.Equal("F", Value(session, "Custom Validation Points", "A15"));
                Assert.DoesNotContain(session.Dialogs, d => d.Contains("error"));
                // F15 is the moved F row's delete cell, and it still carries its link after the
                // row above was removed.
                Assert.True(wb.XL.Worksheet("Custom Validation Points").Cell("F15").HasHyperlink); // the rows below kept their "delete" links
                // the sheet is left open to later links: "Ì add row" (now in B10) still adds point 4
                session.WithDialogs(() => session.Excel.ClickHyperlink("Custom Validation Points", "B10"));
                // The highest point is now 3, so the next one is numbered 4 and lands above the
                // blank last row, which is now at 10.
                Assert.Equal("4", Value(session, "Custom Validation Points", "A9"));
            }
        }

        [Fact]
        public void SavingACustomAnswerForAMultiSheetTabUpdatesItsSheetTypeAssignment()
        {
            using (var session = new AddinSession())
            {
                session.Open();
                session.AttachAsLicensed();
                var cv = new CustomValidationSheet("Custom Validation Points");
                // Tab F.2 has type F, so it picks up the single custom point assigned to F.
                var section = cv.GetCustomSection("F", "F.2");
                Assert.Single(section.Questions);
                section.Questions[0].NoResponse = true;
                session.WithDialogs(() => cv.SaveSection(section));
                // The answer for F.2 updates the F type's assignment row 13, with no flag in D and
                // the no flag in E, and adds no row at 14.
                Assert.Equal("0", Value(session, "Custom Validation Points", "D13"));
                Assert.Equal("1", Value(session, "Custom Validation Points", "E13"));
                Assert.Equal("", Value(session, "Custom Validation Points", "A14"));
                // a tab with no assignment of its own or of its type gets a new row
                var other = cv.GetCustomSection("A3", "A3");
                // A3 has no custom point assigned in this sample, so its section comes back with
                // no questions.
                Assert.Empty(other.Questions);
            }
        }
    }
}
