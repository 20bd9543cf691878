/*
 * These tests check the sheet status workflow through the ribbon's status dropdown and reviewer
 * toggles, whose password prompts are answered from queues filled before each action. Start resets
 * the unlocked reviewer level through reflection, then opens, attaches and activates a sheet; each
 * test disposes the session it returns. Choose and Click put a password entry and its "Ok" first,
 * then any further answers, before firing a control, so prompts consume them in that order. The
 * results are read back from the hidden sheet's stored status, the sheet's STATUS range, the tab
 * colour, protection, visibility and which toggles are pressed. The theory checks the minimum
 * reviewer level for a status change without opening Excel.
 */
using System;
using System.Drawing;
using System.Linq;
using AddinExpress.MSO;
using LorraRex;
using Microsoft.Office.Interop.Excel;
using Xunit;

namespace LorraRex.Tests
{
    // Sheet status and review: the status dropdown, the reviewer toggles and their password levels,
    // Reconciled?, View Setup / View Tracked Changes, and the status controls on each sheet activation.
    public class ReviewTests
    {
        // Setup's passwords in the sample: level 1 "senior", level 2 "manager", level 3 (and sheet protection) "partner".
        private static AddinSession Start(string sheet)
        {
            // The unlocked level is kept while Excel runs; each test is a fresh Excel.
            typeof(ReviewerLock).GetProperty("LevelUnlocked").SetValue(null, 0);
            // The caller owns the returned session and disposes of it with using.
            var session = new AddinSession();
            session.Open();
            session.AttachAsLicensed();
            session.WithDialogs(() => session.Excel.ActivateSheet(sheet));
            return session;
        }

        private static void Choose(AddinSession session, string itemId, string password = null, params string[] answers)
        {
            // The password prompt takes the entry and then "Ok". Any confirmation after it, such
            // as the Workbench "OK" or "Cancel", takes the answers that follow.
            if (password != null) { session.Entries.Enqueue(password); session.Answers.Enqueue("Ok"); }
            foreach (string answer in answers) session.Answers.Enqueue(answer);
            // Selecting the item by its id raises the same change the user would trigger,
            // including any password or confirmation prompt.
            session.WithDialogs(() => session.Control<ADXRibbonDropDown>("ddStatus").Select(itemId));
        }

        private static void Click(AddinSession session, string id, string password = null)
        {
            // Same queueing as Choose, for a button press instead of a dropdown pick.
            if (password != null) { session.Entries.Enqueue(password); session.Answers.Enqueue("Ok"); }
            session.WithDialogs(() => session.Control<ADXRibbonButton>(id).Click());
        }

        /// <summary>
        /// The status is stored as an int, so tests compare it with the enum cast to int.
        /// </summary>
        private static int Stored(AddinSession s, string tab) => s.Module.wsWorkpapers.hiddenSheet.RetrieveSheetData(tab).SheetStatus;
        /// <summary>
        /// The STATUS range holds the review lock text: "LOCKED", "TRACK CHANGES" or an empty
        /// string.
        /// </summary>
        private static string Lock(string tab) => new EWSBaseSheet(tab).GetRangeValue("STATUS");
        private static Worksheet Sheet(AddinSession s, string tab) => (Worksheet)s.Module.wsWorkpapers.WB.Sheets[tab];
        private static object TabColour(AddinSession s, string tab) => Sheet(s, tab).Tab.Color;
        /// <summary>
        /// ToOle packs the colour as blue × 65536 + green × 256 + red, which is the number form
        /// Tab.Color holds. For example, (0, 152, 129) gives 129 × 65536 + 152 × 256 = 8493056.
        /// </summary>
        private static object Ole(int r, int g, int b) => ColorTranslator.ToOle(Color.FromArgb(r, g, b));
        /// <summary>
        /// Returns the pressed toggles' ids joined by commas, and "" when none is pressed. A single
        /// id shows that the toggles are exclusive.
        /// </summary>
        private static string Pressed(AddinSession s) =>
            string.Join(",", new[] { "btnReworkRequired", "btnLevel1Review", "btnLevel2Review", "btnComplete" }.Where(id => s.Control<ADXRibbonButton>(id).Pressed));

        [Fact]
        public void StatusDropdownMovesTheSheetAndAsksForTheReviewLevelAboveNeedsReview()
        {
            using (var s = Start("F"))
            {
                // Moving to in progress asks for no password at all.
                Choose(s, "in_progress");
                Assert.Equal((int)EnumSheetStatus.in_progress, Stored(s, "F"));
                Assert.Empty(s.Dialogs.Where(d => d.StartsWith("Password required")));

                // A level 1 password does not open level 2: the sheet and the dropdown stay where they were.
                Choose(s, "level2_review", "senior");
                Assert.Contains(s.Dialogs, d => d.StartsWith("Incorrect password"));
                Assert.Equal((int)EnumSheetStatus.in_progress, Stored(s, "F"));
                Assert.Equal("in_progress", s.Control<ADXRibbonDropDown>("ddStatus").SelectedItemId);

                // The level 2 password unlocks the move; it is stored, and the tab, lock,
                // protection, job status and ribbon all follow.
                Choose(s, "level2_review", "manager");
                Assert.Equal((int)EnumSheetStatus.level2_review, Stored(s, "F"));
                Assert.Equal(Ole(0, 152, 129), TabColour(s, "F"));
                Assert.Equal("LOCKED", Lock("F"));
                Assert.Equal("LOCKED", s.Module.wsWorkpapers.hiddenSheet.RetrieveSheetData("F").ReviewStatus);
                Assert.True(Sheet(s, "F").ProtectContents);
                // Protection carries a password, so unprotecting with an empty one fails.
                Assert.Throws<System.Runtime.InteropServices.COMException>(() => Sheet(s, "F").Unprotect(""));
                Assert.Equal("Level 2 review", new EWSBaseSheet("Workbench").GetRangeValue("qJobStatus"));
                Assert.Equal("btnLevel2Review", Pressed(s));
                Assert.Equal("level2_review", s.Control<ADXRibbonDropDown>("ddStatus").SelectedItemId);
            }
        }

        [Fact]
        public void OnTheWorkbenchTheStatusGoesToEverySheetOnlyOnceConfirmed()
        {
            using (var s = Start("Workbench"))
            {
                // Cancelling the confirmation leaves every sheet, the dropdown and the toggles
                // unchanged.
                Choose(s, "needs_review", null, "Cancel");
                Assert.Contains(s.Dialogs, d => d.Contains("Are you sure you want to update all sheets to Needs review"));
                Assert.Equal((int)EnumSheetStatus.not_started, Stored(s, "F"));
                Assert.Equal("not_started", s.Control<ADXRibbonDropDown>("ddStatus").SelectedItemId);
                Assert.Equal("", Pressed(s));

                // After OK, both F and the Workbench itself take the new status.
                Choose(s, "needs_review", null, "OK");
                Assert.Equal((int)EnumSheetStatus.needs_review, Stored(s, "F"));
                Assert.Equal((int)EnumSheetStatus.needs_review, Stored(s, "Workbench"));
                Assert.Equal(Ole(229, 32, 46), TabColour(s, "F"));
                Assert.Equal((int)EnumSheetStatus.not_started, Stored(s, "B1")); // n/a sheets keep theirs
                Assert.Equal("Needs review", new EWSBaseSheet("Workbench").GetRangeValue("qJobStatus"));
                Assert.Equal("needs_review", s.Control<ADXRibbonDropDown>("ddStatus").SelectedItemId);
            }
        }

        [Fact]
        public void ReviewerTogglesAreExclusiveAndARefusedPasswordPutsTheToggleBack()
        {
            using (var s = Start("F"))
            {
                // The wrong password is refused, so the toggle is released again and F keeps its
                // status.
                Click(s, "btnLevel1Review", "wrong");
                Assert.False(s.Control<ADXRibbonButton>("btnLevel1Review").Pressed);
                Assert.Equal((int)EnumSheetStatus.not_started, Stored(s, "F"));

                // The level 1 toggle also sets the dropdown, a tracked-changes lock and a tab
                // colour.
                Click(s, "btnLevel1Review", "senior");
                Assert.Equal("btnLevel1Review", Pressed(s));
                Assert.Equal((int)EnumSheetStatus.level1_review, Stored(s, "F"));
                Assert.Equal("level1_review", s.Control<ADXRibbonDropDown>("ddStatus").SelectedItemId);
                Assert.Equal("TRACK CHANGES", Lock("F"));
                Assert.Equal(Ole(133, 188, 32), TabColour(s, "F"));

                // Complete needs level 3: level 1 is not enough, so the partner password is asked for.
                Click(s, "btnComplete", "partner");
                Assert.Equal("btnComplete", Pressed(s));
                Assert.Equal((int)EnumSheetStatus.complete, Stored(s, "F"));
                Assert.Equal("complete", s.Control<ADXRibbonDropDown>("ddStatus").SelectedItemId);
                Assert.Equal("LOCKED", Lock("F"));
            }
        }

        [Fact]
        public void ReconciledShowsTheSheetsB1StateAndGoesToItsRow()
        {
            using (var s = Start("F"))
            {
                // Enabled on F, whose row in B1 decides the image.
                var button = s.Control<ADXRibbonButton>("btnReconciled");
                Assert.True(button.Enabled);
                Assert.Equal(4, button.Image);

                // The click goes to B1 at row 7, which is F's row there.
                s.WithDialogs(() => button.Click());
                Assert.Equal("B1", ((Worksheet)s.Module.ExcelApp.ActiveSheet).Name);
                Assert.Equal(7, s.Module.ExcelApp.ActiveCell.Row);

                // The image is refreshed when F is next activated, after G7 on F's B1 row is
                // changed.
                s.WithDialogs(() => s.Excel.SetCell("B1", "G7", "O"));
                s.WithDialogs(() => s.Excel.ActivateSheet("F"));
                Assert.True(button.Enabled);
                Assert.Equal(5, button.Image);

                s.WithDialogs(() => s.Excel.ActivateSheet("Workbench"));
                Assert.False(button.Enabled);
            }
        }

        [Fact]
        public void ViewSetupAndTrackedChangesNeedLevelThree()
        {
            using (var s = Start("F"))
            {
                var tracked = s.Control<ADXRibbonButton>("btnTrackedChanges");
                // The level 2 password is not enough, so the toggle stays off and the sheet stays
                // very hidden.
                Click(s, "btnTrackedChanges", "manager");
                Assert.False(tracked.Pressed);
                Assert.Equal(XlSheetVisibility.xlSheetVeryHidden, Sheet(s, "Tracked Changes").Visible);

                Click(s, "btnTrackedChanges", "partner");
                Assert.True(tracked.Pressed);
                Assert.Equal(XlSheetVisibility.xlSheetVisible, Sheet(s, "Tracked Changes").Visible);
                Assert.Equal("Tracked Changes", ((Worksheet)s.Module.ExcelApp.ActiveSheet).Name);

                // Level 3 is kept: Setup is hidden and shown again without a password.
                int asked = s.Dialogs.Count;
                Click(s, "btnSetup");
                Assert.Equal(XlSheetVisibility.xlSheetVeryHidden, Sheet(s, "Setup").Visible);
                Click(s, "btnSetup");
                Assert.Equal(XlSheetVisibility.xlSheetVisible, Sheet(s, "Setup").Visible);
                Assert.Equal("Setup", ((Worksheet)s.Module.ExcelApp.ActiveSheet).Name);
                // The dialog count has not changed, so neither Setup toggle asked for a password.
                Assert.Equal(asked, s.Dialogs.Count);
            }
        }

        [Fact]
        public void EachSheetActivationShowsThatSheetsStatus()
        {
            using (var s = Start("F"))
            {
                // The status is set directly, outside the ribbon, so only activation can update
                // the controls.
                new SheetStatus("F").SetSheetStatus(EnumSheetStatus.rework_required);
                s.WithDialogs(() => s.Excel.ActivateSheet("Workbench"));
                Assert.Equal("rework_required", s.Control<ADXRibbonDropDown>("ddStatus").SelectedItemId); // the highest of all sheets

                s.WithDialogs(() => s.Excel.ActivateSheet("B1"));
                Assert.False(s.Control<ADXRibbonDropDown>("ddStatus").Enabled); // n/a: no status
                Assert.False(s.Control<ADXRibbonButton>("btnReworkRequired").Enabled);

                s.WithDialogs(() => s.Excel.ActivateSheet("F"));
                // Leaving B1 for F enables the status controls again and shows F's stored status.
                Assert.True(s.Control<ADXRibbonDropDown>("ddStatus").Enabled);
                Assert.Equal("rework_required", s.Control<ADXRibbonDropDown>("ddStatus").SelectedItemId);
                Assert.Equal("btnReworkRequired", Pressed(s));
            }
        }

        /// <summary>
        /// Each case gives a starting status, a target status and the level expected. Moving from
        /// level2_review back down to level1_review still needs 2, because the higher of the two
        /// statuses decides.
        /// </summary>
        [Theory]
        [InlineData(EnumSheetStatus.in_progress, EnumSheetStatus.rework_required, 1)]
        [InlineData(EnumSheetStatus.needs_review, EnumSheetStatus.level1_review, 1)]
        [InlineData(EnumSheetStatus.level1_review, EnumSheetStatus.level2_review, 2)]
        [InlineData(EnumSheetStatus.level2_review, EnumSheetStatus.level1_review, 2)]
        [InlineData(EnumSheetStatus.level2_review, EnumSheetStatus.complete, 3)]
        [InlineData(EnumSheetStatus.complete, EnumSheetStatus.in_progress, 3)]
        [InlineData(EnumSheetStatus.rework_required, EnumSheetStatus.needs_review, 1)]
        public void TheLevelNeededIsTheHigherOfTheTwoStatuses(EnumSheetStatus from, EnumSheetStatus to, int level)
        {
            // A static call that needs no workbook or session.
            Assert.Equal(level, ReviewerLock.GetMinimumReviewerLevelRequired(from, to));
        }

        [Fact]
        public void TheReviewLockFollowsSetupsLockThenTrackOptionsAndItsExclusions()
        {
            using (var s = Start("F"))
            {
                // Setting the status directly applies the lock chosen by Setup's options for that
                // review level.
                var status = new SheetStatus("F");
                status.SetSheetStatus(EnumSheetStatus.rework_required);
                Assert.Equal("TRACK CHANGES", Lock("F"));      // rTrackChangesOption R
                status.SetSheetStatus(EnumSheetStatus.complete);
                Assert.Equal("LOCKED", Lock("F"));             // rLockReviewOption R
                // A complete, locked sheet also blocks cell selection.
                Assert.Equal(XlEnableSelection.xlNoSelection, Sheet(s, "F").EnableSelection);
                status.SetSheetStatus(EnumSheetStatus.in_progress);
                Assert.Equal("", Lock("F"));                   // no review level

                s.Excel.SetCell("Setup", "C104", "R");          // rLockL1 R beside rTrackChangesL1 R: the lock wins
                status.SetSheetStatus(EnumSheetStatus.level1_review);
                Assert.Equal("LOCKED", Lock("F"));

                s.Excel.SetCell("Setup", "C106", "");           // rLockL2 off, rTrackChangesL2 off
                status.SetSheetStatus(EnumSheetStatus.level2_review);
                Assert.Equal("", Lock("F"));

                s.Excel.SetCell("Setup", "C110", "B1, F");      // rExcludeReviewOption: F takes no lock when complete
                status.SetSheetStatus(EnumSheetStatus.complete);
                Assert.Equal("", Lock("F"));
                // The exclusion only skips the lock; the complete status is still stored.
                Assert.Equal((int)EnumSheetStatus.complete, Stored(s, "F"));
            }
        }
    }
}
