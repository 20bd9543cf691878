/*
 * Handles the add-in's ribbon buttons and dropdowns and runs each action against the active Excel
 * workbook. AttachEvents subscribes every handler on the shared AddinModule instance, DetachEvents
 * removes them, and isAttached records which of the two ran last. Most handlers read the active
 * sheet or a named range, build a sheet wrapper, form or view model, and hand the real work to it.
 * They then release the COM objects they took in a finally block. Status changes pass through
 * ReviewerLock when the old or new status is above 3, and the ribbon control is set back if the
 * lock stays closed. Most handlers catch failures, write them to ErrorLog and show an ErrorMessage
 * dialog.
 */
using AddinExpress.MSO;
using LorraRex.Properties;
using Microsoft.Office.Interop.Excel;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace LorraRex
{
    /// <summary>
    /// Holds one subscription per ribbon control, so only one instance should be attached at a
    /// time. Otherwise a click would run its handler once for each attached instance.
    /// </summary>
    public class EWSRibbonEvents
    {
        /// <summary>
        /// Workbook wrapper taken from the add-in module at construction. Navigation, sheet
        /// creation, journal creation and ribbon refreshes go through it.
        /// </summary>
        private EWSWorkpapers ewsWorkpapers;

        /// <summary>
        /// Excel application captured once in the constructor. Handlers read ActiveSheet,
        /// ActiveCell and ActiveWorkbook from it at click time, so they always act on whatever is
        /// active when the click happens.
        /// </summary>
        private Microsoft.Office.Interop.Excel._Application ExcelApp;

        /// <summary>
        /// True after AttachEvents completes and false after DetachEvents completes. Callers can
        /// check it to avoid attaching twice.
        /// </summary>
        public bool isAttached { get; set; }


        /// <summary>
        /// Requires AddinModule.CurrentInstance to be set up before construction, because both
        /// fields are copied from it here. The cast to EWSWorkpapers throws if wsWorkpapers holds a
        /// different type.
        /// </summary>
        public EWSRibbonEvents()
        {
            ewsWorkpapers = (EWSWorkpapers)AddinModule.CurrentInstance.wsWorkpapers;
            ExcelApp = AddinModule.CurrentInstance.ExcelApp;
        }

        /// <summary>
        /// Detaches first so that calling this twice leaves each handler subscribed once, not
        /// twice. Removing a handler that was never added is a no-op for C# events, so the first
        /// call is also harmless. Delegates compare equal by target and method, so the new delegate
        /// instances in DetachEvents match the ones added here.
        /// </summary>
        public void AttachEvents()
        {
            DetachEvents();

            #region Journals
            AddinModule.CurrentInstance.ddJournalType.OnAction += new ADXRibbonOnActionSelected_EventHandler(ddJournalType_OnAction);
            AddinModule.CurrentInstance.ddJournalType2.OnAction += new ADXRibbonOnActionSelected_EventHandler(ddJournalType2_OnAction);
            AddinModule.CurrentInstance.btnActivate.OnClick += new ADXRibbonOnAction_EventHandler(btnActivate_OnClick);
            AddinModule.CurrentInstance.btnDeactivate.OnClick += new ADXRibbonOnAction_EventHandler(btnDeactivate_OnClick);
            AddinModule.CurrentInstance.btnPrintAll.OnClick += new ADXRibbonOnAction_EventHandler(btnPrintAll_OnClick);
            AddinModule.CurrentInstance.btnHome.OnClick += new ADXRibbonOnAction_EventHandler(btnHome_OnClick);
            AddinModule.CurrentInstance.btnB1.OnClick += new ADXRibbonOnAction_EventHandler(btnB1_OnClick);
            AddinModule.CurrentInstance.btnRollover.OnClick += new ADXRibbonOnAction_EventHandler(btnRollover_OnClick);
            AddinModule.CurrentInstance.btnCreateJournal.OnClick += new ADXRibbonOnAction_EventHandler(btnCreateJournal_OnClick);
            AddinModule.CurrentInstance.btnUploadJournal.OnClick += new ADXRibbonOnAction_EventHandler(btnUploadJournal_OnClick);
            AddinModule.CurrentInstance.btnImportGL.OnClick += new ADXRibbonOnAction_EventHandler(btnImportGL_OnClick);
            AddinModule.CurrentInstance.btnRefresh.OnClick += new ADXRibbonOnAction_EventHandler(btnRefresh_OnClick);
            AddinModule.CurrentInstance.btnNotes.OnClick += new ADXRibbonOnAction_EventHandler(btnNotes_OnClick);
            AddinModule.CurrentInstance.btnHelp.OnClick += new ADXRibbonOnAction_EventHandler(btnHelp_OnClick);
            AddinModule.CurrentInstance.btnRedFlags.OnClick += new ADXRibbonOnAction_EventHandler(btnRedFlags_OnClick);
            AddinModule.CurrentInstance.btnDeleteJournal.OnClick += new ADXRibbonOnAction_EventHandler(btnDeleteJournal_OnClick);
            AddinModule.CurrentInstance.btnUpdateAddin.OnClick += new ADXRibbonOnAction_EventHandler(btnUpdateAddin_OnClick);
            AddinModule.CurrentInstance.btnViewAll.OnClick += new ADXRibbonOnAction_EventHandler(btnViewAll_OnClick);
            AddinModule.CurrentInstance.btnAddRow.OnClick += new ADXRibbonOnAction_EventHandler(btnAddRow_OnClick);
            AddinModule.CurrentInstance.btnTop.OnClick += new ADXRibbonOnAction_EventHandler(btnTop_OnClick);
            AddinModule.CurrentInstance.btnRefreshCodes.OnClick += new ADXRibbonOnAction_EventHandler(BtnRefreshCodes_OnClick);
            AddinModule.CurrentInstance.btnManageDocs.OnClick += new ADXRibbonOnAction_EventHandler(btnManageDocs_OnClick);
            AddinModule.CurrentInstance.btnAttachFiles.OnClick += new ADXRibbonOnAction_EventHandler(btnAttachFiles_OnClick);
            AddinModule.CurrentInstance.btnOpenNotes.OnClick += new ADXRibbonOnAction_EventHandler(btnOpenNotes_OnClick);
            AddinModule.CurrentInstance.btnReconciled.OnClick += new ADXRibbonOnAction_EventHandler(btnReconciled_OnClick);
            #endregion Journals

            #region Reviewer Controls
            AddinModule.CurrentInstance.ddStatus.OnAction += new ADXRibbonOnActionSelected_EventHandler(ddStatus_OnAction);
            AddinModule.CurrentInstance.btnLevel1Review.OnClick += new ADXRibbonOnAction_EventHandler(btnLevel1Review_OnClick);
            AddinModule.CurrentInstance.btnLevel2Review.OnClick += new ADXRibbonOnAction_EventHandler(btnLevel2Review_OnClick);
            AddinModule.CurrentInstance.btnComplete.OnClick += new ADXRibbonOnAction_EventHandler(btnComplete_OnClick);
            AddinModule.CurrentInstance.btnReworkRequired.OnClick += new ADXRibbonOnAction_EventHandler(btnReworkRequired_OnClick);
            AddinModule.CurrentInstance.btnSetup.OnClick += new ADXRibbonOnAction_EventHandler(btnSetup_OnClick);
            AddinModule.CurrentInstance.btnTrackedChanges.OnClick += new ADXRibbonOnAction_EventHandler(btnTrackedChanges_OnClick);
            AddinModule.CurrentInstance.btnRevokeiFirm.OnClick += new ADXRibbonOnAction_EventHandler(btnRevokeiFirm_OnClick);
            AddinModule.CurrentInstance.btnSynciFirm.OnClick += new ADXRibbonOnAction_EventHandler(btnSynciFirm_OnClick);
            AddinModule.CurrentInstance.ddiFirmSync.OnAction += new ADXRibbonOnActionSelected_EventHandler(ddiFirmSync_OnAction);
            #endregion Reviewer Controls

            // Set only after every subscription succeeds. If one subscription throws, the flag
            // keeps the false value that DetachEvents gave it.
            isAttached = true;
        }

        /// <summary>
        /// Mirrors AttachEvents control for control. Any control added there must also be removed
        /// here, or it keeps a live subscription after detaching.
        /// </summary>
        public void DetachEvents()
        {
            #region Journals
            AddinModule.CurrentInstance.ddJournalType.OnAction -= new ADXRibbonOnActionSelected_EventHandler(ddJournalType_OnAction);
            AddinModule.CurrentInstance.ddJournalType2.OnAction -= new ADXRibbonOnActionSelected_EventHandler(ddJournalType2_OnAction);
            AddinModule.CurrentInstance.btnActivate.OnClick -= new ADXRibbonOnAction_EventHandler(btnActivate_OnClick);
            AddinModule.CurrentInstance.btnDeactivate.OnClick -= new ADXRibbonOnAction_EventHandler(btnDeactivate_OnClick);
            AddinModule.CurrentInstance.btnPrintAll.OnClick -= new ADXRibbonOnAction_EventHandler(btnPrintAll_OnClick);
            AddinModule.CurrentInstance.btnHome.OnClick -= new ADXRibbonOnAction_EventHandler(btnHome_OnClick);
            AddinModule.CurrentInstance.btnB1.OnClick -= new ADXRibbonOnAction_EventHandler(btnB1_OnClick);
            AddinModule.CurrentInstance.btnRollover.OnClick -= new ADXRibbonOnAction_EventHandler(btnRollover_OnClick);
            AddinModule.CurrentInstance.btnCreateJournal.OnClick -= new ADXRibbonOnAction_EventHandler(btnCreateJournal_OnClick);
            AddinModule.CurrentInstance.btnUploadJournal.OnClick -= new ADXRibbonOnAction_EventHandler(btnUploadJournal_OnClick);
            AddinModule.CurrentInstance.btnImportGL.OnClick -= new ADXRibbonOnAction_EventHandler(btnImportGL_OnClick);
            AddinModule.CurrentInstance.btnRefresh.OnClick -= new ADXRibbonOnAction_EventHandler(btnRefresh_OnClick);
            AddinModule.CurrentInstance.btnNotes.OnClick -= new ADXRibbonOnAction_EventHandler(btnNotes_OnClick);
            AddinModule.CurrentInstance.btnHelp.OnClick -= new ADXRibbonOnAction_EventHandler(btnHelp_OnClick);
            AddinModule.CurrentInstance.btnRedFlags.OnClick -= new ADXRibbonOnAction_EventHandler(btnRedFlags_OnClick);
            AddinModule.CurrentInstance.btnDeleteJournal.OnClick -= new ADXRibbonOnAction_EventHandler(btnDeleteJournal_OnClick);
            AddinModule.CurrentInstance.btnUpdateAddin.OnClick -= new ADXRibbonOnAction_EventHandler(btnUpdateAddin_OnClick);
            AddinModule.CurrentInstance.btnViewAll.OnClick -= new ADXRibbonOnAction_EventHandler(btnViewAll_OnClick);
            AddinModule.CurrentInstance.btnAddRow.OnClick -= new ADXRibbonOnAction_EventHandler(btnAddRow_OnClick);
            AddinModule.CurrentInstance.btnTop.OnClick -= new ADXRibbonOnAction_EventHandler(btnTop_OnClick);
            AddinModule.CurrentInstance.btnRefreshCodes.OnClick -= new ADXRibbonOnAction_EventHandler(BtnRefreshCodes_OnClick);
            AddinModule.CurrentInstance.btnManageDocs.OnClick -= new ADXRibbonOnAction_EventHandler(btnManageDocs_OnClick);
            AddinModule.CurrentInstance.btnAttachFiles.OnClick -= new ADXRibbonOnAction_EventHandler(btnAttachFiles_OnClick);
            AddinModule.CurrentInstance.btnOpenNotes.OnClick -= new ADXRibbonOnAction_EventHandler(btnOpenNotes_OnClick);
            AddinModule.CurrentInstance.btnReconciled.OnClick -= new ADXRibbonOnAction_EventHandler(btnReconciled_OnClick);
            #endregion Journals

            #region Reviewer Controls
            AddinModule.CurrentInstance.ddStatus.OnAction -= new ADXRibbonOnActionSelected_EventHandler(ddStatus_OnAction);
            AddinModule.CurrentInstance.btnLevel1Review.OnClick -= new ADXRibbonOnAction_EventHandler(btnLevel1Review_OnClick);
            AddinModule.CurrentInstance.btnLevel2Review.OnClick -= new ADXRibbonOnAction_EventHandler(btnLevel2Review_OnClick);
            AddinModule.CurrentInstance.btnReworkRequired.OnClick -= new ADXRibbonOnAction_EventHandler(btnReworkRequired_OnClick);
            AddinModule.CurrentInstance.btnComplete.OnClick -= new ADXRibbonOnAction_EventHandler(btnComplete_OnClick);
            AddinModule.CurrentInstance.btnSetup.OnClick -= new ADXRibbonOnAction_EventHandler(btnSetup_OnClick);
            AddinModule.CurrentInstance.btnTrackedChanges.OnClick -= new ADXRibbonOnAction_EventHandler(btnTrackedChanges_OnClick);
            AddinModule.CurrentInstance.btnRevokeiFirm.OnClick -= new ADXRibbonOnAction_EventHandler(btnRevokeiFirm_OnClick);
            AddinModule.CurrentInstance.btnSynciFirm.OnClick -= new ADXRibbonOnAction_EventHandler(btnSynciFirm_OnClick);
            AddinModule.CurrentInstance.ddiFirmSync.OnAction -= new ADXRibbonOnActionSelected_EventHandler(ddiFirmSync_OnAction);
            #endregion Reviewer Controls
            // Cleared only after all removals, so a throw part-way leaves the flag at its previous
            // value.
            isAttached = false;
        }

        #region Main Ribbon
        /// <summary>
        /// Shows the notes task pane for the active sheet, first loading its notes with the final
        /// RetrieveNotes flag set to true. The pane is always made visible, whatever the button
        /// state.
        /// </summary>
        private void btnOpenNotes_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            try
            {
                // ActiveSheet is typed dynamic through interop, so a missing or non-worksheet
                // active sheet only fails here at run time and is reported by the catch below.
                var sheetName = ExcelApp.ActiveSheet.Name;
                AddinModule.CurrentInstance.notesVM.RetrieveNotes(sheetName, false, "", true);
                AddinModule.CurrentInstance.ctpNotes.Visible = true;
            }
            catch (Exception ex)
            {
                ErrorMessage emsg = new ErrorMessage("An error has occurred while trying to display the unresolved notes. " + ErrorMessages.ContactSupport, ex.ToString());
                emsg.ShowDialog();
                new ErrorLog(ex);
            }
        }

        /// <summary>
        /// Builds a ReconcilationCheck for the active sheet name and lets it move the selection to
        /// the matching B1 row. The row lookup itself happens inside ReconcilationCheck.
        /// </summary>
        private void btnReconciled_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            try
            {
                var sheetName = ExcelApp.ActiveSheet.Name;
                ReconcilationCheck rcheck = new ReconcilationCheck(sheetName);
                rcheck.NavigateToB1Row();
            }
            catch (Exception ex)
            {
                ErrorMessage emsg = new ErrorMessage("An error has occurred while trying to navigate to the relevant line on B1. " + ErrorMessages.ContactSupport, ex.ToString());
                emsg.ShowDialog();
                new ErrorLog(ex);
            }
        }
        #endregion Main Ribbon
        #region Reviewer Controls

        /// <summary>
        /// Applies the status chosen in the ddStatus dropdown to the sheet(s) SheetStatus covers. A
        /// reviewer unlock is needed whenever the current or the chosen status, cast to int, is
        /// above 3.
        /// </summary>
        private void ddStatus_OnAction(object sender, IRibbonControl Control, string selectedId, int selectedIndex)
        {
            try
            {
                // Reads the current status before anything changes. The old value is needed both
                // to work out the required reviewer level and to restore the dropdown if the
                // unlock fails.
                SheetStatus wss = new SheetStatus(true);
                // The dropdown item id must match an EnumSheetStatus member name, because it is
                // parsed straight into the enum.
                EnumSheetStatus ess = Functions.ParseEnum<EnumSheetStatus>(selectedId);

                // For example, a move from status 2 to status 5 takes the lock path because 5 is
                // above 3, and so does a move from 5 back to 2. Only a change where both values
                // are 3 or less skips the lock.
                if ((int)wss.Status > 3 || (int)ess > 3)
                {
                    //lock needed
                    int ReqLevel = ReviewerLock.GetMinimumReviewerLevelRequired(wss.Status, ess);

                    // TryToUnlock is called only when the level already unlocked is too low. A
                    // level unlocked earlier in the session is reused without asking again.
                    if (ReviewerLock.LevelUnlocked < ReqLevel)
                    { ReviewerLock.TryToUnlock(ReqLevel); }

                    // The level is checked again after the unlock attempt, so a cancelled or
                    // failed unlock falls through to the else branch. For example, with
                    // LevelUnlocked 1 and ReqLevel 2, a cancelled prompt leaves 1 and the status
                    // stays as it was.
                    if (ReviewerLock.LevelUnlocked >= ReqLevel)
                    {
                        // Status is written before the reviewer buttons are toggled, so the button
                        // state matches what was saved.
                        wss.SetSheetStatus(ess);
                        // Failing to unlock leaves the sheet untouched but the dropdown already
                        // shows the new choice. The else branch puts the dropdown back to
                        // wss.Status so the ribbon does not show a status the sheet does not have.
                        ReviewerControlSet.ToggleReviewerButtons_StatusId(wss.Status);
                    }
                    else
                    { RibbonControlSetter.SetDropdownSelectedId("ddStatus", wss.Status); }
                }
                else
                {
                    //regular user
                    wss.SetSheetStatus(ess);
                    // Below the lock threshold any user may change status. The reviewer buttons
                    // are still updated so the toggles match the dropdown.
                    ReviewerControlSet.ToggleReviewerButtons_StatusId(wss.Status);
                }

            }
            catch (Exception ex)
            {
                ErrorMessage emsg = new ErrorMessage("An error has occurred while trying to set the status for this sheet(s). " + ErrorMessages.ContactSupport, ex.ToString());
                emsg.ShowDialog();
                new ErrorLog(ex);
            }
        }

        /// <summary>
        /// Each reviewer toggle hands its button name and target status to ClickReviewerButton.
        /// Failures that escape it are shown and logged here.
        /// </summary>
        private void btnLevel1Review_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            try
            {
                ClickReviewerButton(pressed, "btnLevel1Review", EnumSheetStatus.level1_review);
            }
            catch (Exception ex)
            {
                ErrorMessage emsg = new ErrorMessage("An error has occurred while trying to set the Level 1 review status. " + ErrorMessages.ContactSupport, ex.ToString());
                emsg.ShowDialog();
                new ErrorLog(ex);
            }
        }
        private void btnLevel2Review_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            try
            {
                ClickReviewerButton(pressed, "btnLevel2Review", EnumSheetStatus.level2_review);
            }
            catch (Exception ex)
            {
                ErrorMessage emsg = new ErrorMessage("An error has occurred while trying to set the Level 2 review status. " + ErrorMessages.ContactSupport, ex.ToString());
                emsg.ShowDialog();
                new ErrorLog(ex);
            }
        }
        private void btnComplete_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            try
            {
                ClickReviewerButton(pressed, "btnComplete", EnumSheetStatus.complete);
            }
            catch (Exception ex)
            {
                ErrorMessage emsg = new ErrorMessage("An error has occurred while trying to set the Complete status. " + ErrorMessages.ContactSupport, ex.ToString());
                emsg.ShowDialog();
                new ErrorLog(ex);
            }
        }
        private void btnReworkRequired_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            try
            {
                ClickReviewerButton(pressed, "btnReworkRequired", EnumSheetStatus.rework_required);
            }
            catch (Exception ex)
            {
                ErrorMessage emsg = new ErrorMessage("An error has occurred while trying to set the rework required status. " + ErrorMessages.ContactSupport, ex.ToString());
                emsg.ShowDialog();
                new ErrorLog(ex);
            }
        }

        /// <summary>
        /// Shared by the four reviewer toggle buttons. It reads the button's state back from
        /// ReviewerControlSet rather than trusting the pressed argument, and acts only when that
        /// state is pressed. On success it applies newStatus, toggles the reviewer buttons by name
        /// and syncs ddStatus. When the unlock fails it flips the button back so the ribbon matches
        /// the unchanged sheet.
        /// </summary>
        private void ClickReviewerButton(bool pressed, string buttonName, EnumSheetStatus newStatus)
        {
            try
            {
                bool IsPressed = ReviewerControlSet.GetButtonState(buttonName);
                if (IsPressed)
                {
                    // Current status is needed to compute ReqLevel through the same
                    // GetMinimumReviewerLevelRequired rule that ddStatus_OnAction uses, so both
                    // paths enforce identical levels.
                    SheetStatus wss = new SheetStatus(true);
                    //lock needed
                    if ((int)wss.Status > 3 || (int)newStatus > 3)
                    {
                        // The cast-to-int comparison with 3 mirrors the check in
                        // ddStatus_OnAction. Changing the threshold in one place without the other
                        // would let the toggle and the dropdown disagree about when a lock is
                        // needed.
                        int ReqLevel = ReviewerLock.GetMinimumReviewerLevelRequired(wss.Status, newStatus);

                        if (ReviewerLock.LevelUnlocked < ReqLevel)
                        { ReviewerLock.TryToUnlock(ReqLevel); }

                        if (ReviewerLock.LevelUnlocked >= ReqLevel)
                        {
                            //allowed
                            ReviewerControlSet.ToggleReviewerButtons_ButtonName(buttonName);
                            // Screen updating is switched off only after the status is saved. The
                            // finally block always switches it back on, whether this branch ran,
                            // failed or was skipped.
                            wss.SetSheetStatus(newStatus);
                            Functions.Events_ScreenUpdating(false);
                            // Keeps the ddStatus dropdown in step with the toggle just pressed, so
                            // both controls show the status the sheet now has.
                            RibbonControlSetter.SetDropdownSelectedId("ddStatus", wss.Status);

                        }
                        else
                        { RibbonControlSetter.SetButtonState(buttonName, !IsPressed); }

                    }
                }
                return;
            }
            catch (Exception ex)
            {   //get stack trace for error log but do not show error message
                // Errors here are logged without a dialog. The calling handler therefore shows a
                // message only for exceptions raised outside this method.
                new ErrorLog(ex);
                return;
            }
            finally
            {
                Functions.Events_ScreenUpdating(true);
            }
        }

        /// <summary>
        /// Shows or very-hides the Setup sheet, depending on the toggle state, once level 3 is
        /// unlocked. A failed unlock flips the toggle back. Very-hidden sheets cannot be unhidden
        /// from Excel's own menus, so this button is the way to reach Setup.
        /// </summary>
        private void btnSetup_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            Worksheet ws = null;
            try
            {
                // The unlock is attempted only below level 3, but the sheet is changed only when
                // the level equals exactly 3 afterwards.
                if (ReviewerLock.LevelUnlocked < 3)
                { ReviewerLock.TryToUnlock(3); }

                if (ReviewerLock.LevelUnlocked == 3)
                {
                    // Sheets[] with a name throws if the workbook has no Setup sheet. The catch
                    // then reports it and the finally block has nothing to release.
                    ws = ewsWorkpapers.WB.Sheets["Setup"];
                    ws.Visible = pressed ? XlSheetVisibility.xlSheetVisible : XlSheetVisibility.xlSheetVeryHidden;

                    // Navigation happens only when showing the sheet. Hiding it leaves the user
                    // where Excel puts them.
                    if (pressed) { ewsWorkpapers.NavigateToSheet("Setup"); }
                }
                else { RibbonControlSetter.SetButtonState("btnSetup", !pressed); }

                return;

            }
            catch (Exception ex)
            {
                ErrorMessage emsg = new ErrorMessage("An error has occurred while trying to view / hide the Setup sheet. " + ErrorMessages.ContactSupport, ex.ToString());
                emsg.ShowDialog();
                new ErrorLog(ex);
                return;
            }
            finally
            {
                // The worksheet RCW is released so Excel does not keep a COM reference alive after
                // the handler returns.
                if (ws != null)
                { Marshal.ReleaseComObject(ws); }
            }

        }

        /// <summary>
        /// Works the same way as btnSetup_OnClick, with the same level 3 gate, but for the Tracked
        /// Changes sheet. The toggle is reverted on a failed unlock.
        /// </summary>
        private void btnTrackedChanges_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            Worksheet ws = null;
            try
            {
                if (ReviewerLock.LevelUnlocked < 3)
                { ReviewerLock.TryToUnlock(3); }

                if (ReviewerLock.LevelUnlocked == 3)
                {
                    ws = ewsWorkpapers.WB.Sheets["Tracked Changes"];
                    ws.Visible = pressed ? XlSheetVisibility.xlSheetVisible : XlSheetVisibility.xlSheetVeryHidden;
                    if (pressed) { ewsWorkpapers.NavigateToSheet("Tracked changes"); }
                }
                else { RibbonControlSetter.SetButtonState("btnTrackedChanges", !pressed); }

                return;

            }
            catch (Exception ex)
            {
                ErrorMessage emsg = new ErrorMessage("An error has occurred while trying to view / hide the Tracked Changes sheet. " + ErrorMessages.ContactSupport, ex.ToString());
                emsg.ShowDialog();
                new ErrorLog(ex);
                return;
            }
            finally
            {
                if (ws != null)
                { Marshal.ReleaseComObject(ws); }
            }

        }

        #endregion Reviewer Controls

        #region Journals

        /// <summary>
        /// Refreshes the ribbon for the active sheet after the journal type changes. On V2 and V2a
        /// it also tells the sheet wrapper to update its journal info. UpdateJournalInfo receives
        /// false only when the selected id is exactly "netD1", and true for every other id.
        /// </summary>
        private void ddJournalType_OnAction(object sender, IRibbonControl Control, string selectedId, int selectedIndex)
        {
            Worksheet ws = null;
            try
            {
                ws = ExcelApp.ActiveSheet;

                var sheetName = ws.Name;
                ewsWorkpapers.thisRibbon.CheckRibbon(sheetName);
                // Sheet names are matched case-sensitively and exactly, so only sheets named
                // exactly V2 or V2a get the journal info update.
                if (sheetName == "V2")
                {
                    V2Sheet v2s = new V2Sheet("V2");
                    v2s.UpdateJournalInfo(selectedId != "netD1");
                }
                else if (sheetName == "V2a")
                {
                    V2aSheet v2s = new V2aSheet("V2a");
                    v2s.UpdateJournalInfo(selectedId != "netD1");
                }
            }
            catch
            {
                // Any failure is swallowed without a log or message. The finally block still
                // releases the worksheet.
                return;
            }
            finally
            {
                if (ws != null)
                { Marshal.ReleaseComObject(ws); }
            }
        }
        /// <summary>
        /// The second journal type dropdown only triggers a ribbon refresh for the active sheet.
        /// The value chosen is read later by btnCreateJournal_OnClick.
        /// </summary>
        private void ddJournalType2_OnAction(object sender, IRibbonControl Control, string selectedId, int selectedIndex)
        {
            Worksheet ws = null;
            try
            {
                ws = ExcelApp.ActiveSheet;

                var sheetName = ws.Name;
                ewsWorkpapers.thisRibbon.CheckRibbon(sheetName);
            }
            catch
            {
                return;
            }
            finally
            {
                if (ws != null)
                { Marshal.ReleaseComObject(ws); }
            }
        }

        /// <summary>
        /// Passes through to the licence wrapper. Failures are only logged, with no dialog.
        /// </summary>
        private void btnDeactivate_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            try
            {
                AddinModule.CurrentInstance.licenceWrapper.Deactivate();
            }
            catch (Exception ex) { new ErrorLog(ex); }
        }

        /// <summary>
        /// Requests a licence through GetLicense_NoCheck. As with deactivation, errors are only
        /// logged.
        /// </summary>
        private void btnActivate_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            try
            {
                AddinModule.CurrentInstance.licenceWrapper.GetLicense_NoCheck();

            }
            catch (Exception ex) { new ErrorLog(ex); }
        }

        /// <summary>
        /// Opens the print form modally. All print choices and printing are handled inside
        /// frmPrint.
        /// </summary>
        private void btnPrintAll_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            try
            {
                frmPrint fmPrint = new frmPrint();
                fmPrint.ShowDialog();
            }
            catch (Exception ex)
            {
                ErrorMessage emsg = new ErrorMessage("An error has occurred while trying to print all sheets. " + ErrorMessages.ContactSupport, ex.ToString());
                emsg.ShowDialog();
                new ErrorLog(ex);
            }
        }

        private void btnHome_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            try
            {
                ewsWorkpapers.NavigateToSheet("Workbench");
            }
            catch (Exception ex)
            {
                ErrorMessage emsg = new ErrorMessage("An error has occurred while trying to navigate to the Workbench sheet. " + ErrorMessages.ContactSupport, ex.ToString());
                emsg.ShowDialog();
                new ErrorLog(ex);
            }
        }

        /// <summary>
        /// AddSheet runs before navigation so the B1 sheet exists to be navigated to. The empty
        /// second argument is passed through as given.
        /// </summary>
        private void btnB1_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            try
            {
                ewsWorkpapers.AddSheet("B1", "");
                ewsWorkpapers.NavigateToSheet("B1");
            }
            catch (Exception ex)
            {
                ErrorMessage emsg = new ErrorMessage("An error has occurred while trying to navigate to the B1 sheet. " + ErrorMessages.ContactSupport, ex.ToString());
                emsg.ShowDialog();
                new ErrorLog(ex);
            }
        }

        /// <summary>
        /// Chooses between the roll-forward dialog and a workbook macro depending on whether the
        /// Hidden sheet's WBYear value is empty.
        /// </summary>
        private void btnRollover_OnClick(object sender, IRibbonControl control, bool pressed)
        {

            try
            {
                //check if workpapers is blank.
                EWSBaseSheet hw = new EWSBaseSheet("Hidden");
                // An empty WBYear marks the workbook as blank. Any non-empty value means earlier
                // data is present and the full roll-forward form is shown.
                if (hw.GetRangeValue("WBYear") != "")
                {
                    BaseSheet ewss = new BaseSheet("Setup");
                    // The view model flag is true only when the Setup sheet's rollforward_settings
                    // value is exactly "R". Any other value, including an empty one, gives false.
                    RollForwardVM vm = new RollForwardVM(ewss.GetRangeValue("rollforward_settings") == "R");
                    // The form is made in a method of its own, so this handler still runs where its WPF view cannot load.
                    void ShowForm() { frmRollForward frm = new frmRollForward(); frm.SetDataContext(vm); frm.ShowDialog(); }
                    ShowForm();
                }
                else
                {   //workbook is blank so open the rollforward option straight away.
                    // Runs the openImportLY macro stored in the workbook. It fails if that macro
                    // is not present or macros cannot run, and the catch then reports it.
                    ExcelApp.Run("openImportLY");

                }

            }
            catch (Exception ex)
            {
                ErrorMessage emsg = new ErrorMessage("An error has occurred while trying to roll forward data into this workbook. " + ErrorMessages.ContactSupport, ex.ToString());
                emsg.ShowDialog();
                new ErrorLog(ex);
            }
        }

        /// <summary>
        /// Creates journals on the active sheet using the type selected on the ribbon.
        /// ddJournalType2 takes priority whenever it is enabled, and ddJournalType is used only as
        /// the fallback.
        /// </summary>
        private void btnCreateJournal_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            Worksheet ws = null;
            try
            {

                string journaltype = string.Empty;
                // The dropdown object is fetched from the ribbon tab so that its Enabled flag and
                // SelectedItemId can be read directly, instead of relying on earlier OnAction
                // callbacks.
                var dd = ButtonRetrieval.GetDropDownFromRibbon(AddinModule.CurrentInstance.tabLorraRex, "ddJournalType2");
                if (dd.Enabled)
                {
                    journaltype = dd.SelectedItemId;
                }
                else
                {
                    dd = ButtonRetrieval.GetDropDownFromRibbon(AddinModule.CurrentInstance.tabLorraRex, "ddJournalType");
                    journaltype = dd.SelectedItemId;
                }
                ws = ExcelApp.ActiveSheet;
                // The journal type id and the active sheet name go together to the workpapers
                // wrapper, which does the creation.
                ewsWorkpapers.CreateJournal(journaltype, ws.Name);
                return;
            }
            catch (Exception ex)
            {
                ErrorMessage emsg = new ErrorMessage("An error has occurred while trying to create journals for this sheet. " + ErrorMessages.ContactSupport, ex.ToString());
                emsg.ShowDialog();
                new ErrorLog(ex);
                return;
            }
            finally
            {
                if (ws != null)
                { Marshal.ReleaseComObject(ws); }
            }
        }

        /// <summary>
        /// Opens the journal upload form modally with a fresh view model. Failures are logged but
        /// no message is shown.
        /// </summary>
        private void btnUploadJournal_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            try
            {
                JournalUploadVM vm = new JournalUploadVM();
                // The form is made in a method of its own, so this handler still runs where its WPF view cannot load.
                void ShowForm() { frmJournalUpload frm = new frmJournalUpload(); frm.SetDataContext(vm); if (!vm.Cancelled) frm.ShowDialog(); }
                ShowForm();
            }
            catch (Exception ex)
            {
                new ErrorLog(ex);
            }
        }

        /// <summary>
        /// Imports general ledger data using the system named in Setup's qSystem range, with
        /// whitespace trimmed. Three named systems each have their own importer class, and any
        /// other value clears Workbench's ClientName and opens the macro-based import form. After
        /// the import, A4 formulas are rebuilt and the ribbon is refreshed when the COA sheet has
        /// content.
        /// </summary>
        private void btnImportGL_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            try
            {
                EWSBaseSheet ews = new EWSBaseSheet("Setup");
                // Trim allows leading or trailing spaces in the setting, but the case labels are
                // still compared case-sensitively.
                var importSystem = ews.GetRangeValue("qSystem").Trim();
                switch (importSystem)
                {
                    case "Xero - API":
                        // Both API importers get Action.Import and the balance date read
                        // from the workbook. The true argument passed to ImportGLData is passed
                        // through as given.
                        X_ImportGL xgl = new X_ImportGL(Action.Import, BalanceDateRetriever.GetBalanceDate_EWS());
                        xgl.ImportGLData(true);
                        break;
                    case "Reckon One":
                        R_ImportGL rgl = new R_ImportGL(Action.Import, BalanceDateRetriever.GetBalanceDate_EWS());
                        rgl.ImportGLData(true);
                        break;
                    case "MELRILIX iFirm":
                        IFirm_ImportGL iFirmGL = new IFirm_ImportGL();
                        iFirmGL.ImportGLData();
                        break;
                    default:
                        EWSBaseSheet wbSheet = new EWSBaseSheet("Workbench");
                        // ClientName is blanked before the import macro runs, so the macro starts
                        // with an empty ClientName.
                        wbSheet.SetRangeValue("", "ClientName");
                        ExcelApp.Run("openImportForm");
                        break;
                }
                // Formulas are inserted only when an A4 sheet exists and the workbook already
                // holds data. This avoids writing formulas into an empty workbook. Screen updating
                // is turned off for the bulk insert and back on in finally.
                if (ewsWorkpapers.CheckIfSheetExists("A4") && ewsWorkpapers.WorkbookHasData())
                {
                    Functions.Events_ScreenUpdating(false);
                    A4Sheet a4s = new A4Sheet("A4");
                    a4s.InsertGLFormulasAll();
                }
                //check if there are links in trial balance
                EWSBaseSheet tb = new EWSBaseSheet("COA");
                // An empty COA A1 means no trial balance is present, and the ribbon refresh is
                // skipped.
                if (tb.GetRangeValue("A1") != "")
                {
                    ewsWorkpapers.CheckRibbonCurrentSheet();
                }
            }
            catch (Exception ex)
            {
                //see if this is caused by events being disabled via VBA
                if (!Functions.AreEventsEnabled())
                {
                    ErrorMessage emsg = new ErrorMessage(ErrorMessages.MacrosDisabled + ErrorMessages.ContactSupport, "");
                    emsg.ShowDialog();
                }
                new ErrorLog(ex);
            }
            finally
            { Functions.Events_ScreenUpdating(true); }

        }

        /// <summary>
        /// Refreshes previously imported ledger data for the system named in qSystem. The three
        /// named systems use their importers with Action.Refresh, and any other value runs
        /// the workbook's RefreshData macro.
        /// </summary>
        private void btnRefresh_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            try
            {
                EWSBaseSheet ews = new EWSBaseSheet("Setup");
                var importSystem = ews.GetRangeValue("qSystem").Trim();
                switch (importSystem)
                {
                    case "Xero - API":
                        X_ImportGL xgl = new X_ImportGL(Action.Refresh, BalanceDateRetriever.GetBalanceDate_EWS());
                        xgl.RefreshGLData();
                        break;
                    case "Reckon One":
                        R_ImportGL rgl = new R_ImportGL(Action.Refresh, BalanceDateRetriever.GetBalanceDate_EWS());
                        rgl.RefreshGLData();
                        break;
                    case "MELRILIX iFirm":
                        IFirm_ImportGL iFirmGL = new IFirm_ImportGL();
                        iFirmGL.RefreshGLData();
                        break;
                    default:
                        ExcelApp.Run("RefreshData");
                        break;
                }

            }
            catch (Exception ex)
            {
                // The macros-disabled dialog is shown when events are disabled, otherwise the
                // error itself; either way it is logged.
                if (!Functions.AreEventsEnabled())
                {
                    //see if this is caused by events being disabled via VBA
                    ErrorMessage emsg = new ErrorMessage(ErrorMessages.MacrosDisabled + ErrorMessages.ContactSupport, "");
                    emsg.ShowDialog();
                }
                else
                {
                    ErrorMessage emsg = new ErrorMessage("An error has occurred while trying to refresh the GL data. " + ErrorMessages.ContactSupport, ex.ToString());
                    emsg.ShowDialog();
                }
                new ErrorLog(ex);
            }
        }

        /// <summary>
        /// Loads the active sheet's notes, with the final RetrieveNotes flag false, and sets the
        /// notes pane visible to match the toggle. There is no catch, so exceptions pass to the
        /// caller after the worksheet is released.
        /// </summary>
        private void btnNotes_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            Worksheet ws = null;
            try
            {
                ws = ExcelApp.ActiveSheet;
                AddinModule.CurrentInstance.notesVM.RetrieveNotes(ws.Name, false, "", false);
                AddinModule.CurrentInstance.ctpNotes.Visible = pressed;
            }
            finally
            {
                if (ws != null)
                { Marshal.ReleaseComObject(ws); }
            }
        }

        /// <summary>
        /// Builds a help page address from the active sheet's HelpURL range and opens it with the
        /// system's default handler for that address.
        /// </summary>
        private void btnHelp_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            Worksheet ws = null;
            try
            {
                ws = ExcelApp.ActiveSheet;
                EWSBaseSheet bs = new EWSBaseSheet(ws.Name);
                var helpurl = bs.GetRangeValue("HelpURL");
                string helpfilepath = "http://help.example/helpfiles/help.html";
                string helpfile = "";
                // The search is done on a lower-cased copy, but the substring is taken from the
                // original string, so the original capitalisation is kept. For example, a HelpURL
                // ending in "Content/A4.htm" gives helpfile "Content/A4.htm". A value without
                // "content" falls back to Content/Home.htm.
                int index = helpurl.ToLower().IndexOf("content");
                if (index > -1)
                { helpfile = helpurl.Substring(index); }
                else { helpfile = @"Content/Home.htm"; }
                string args = $"{helpfilepath}?helpfile={helpfile}";
                // Process.Start with an address opens it in the default browser. The helpfile
                // value is appended as given, with no URL encoding.
                Process.Start(args);

                return;
            }
            catch (Exception ex)
            {
                ErrorMessage emsg = new ErrorMessage("An error has occurred whilst trying to open the default browser. " + ErrorMessages.ContactSupport, ex.ToString());
                emsg.ShowDialog();
                new ErrorLog(ex);
                return;
            }
            finally
            {
                if (ws != null)
                { Marshal.ReleaseComObject(ws); }
            }

        }

        /// <summary>
        /// Loads the validation sections for the active sheet only when the toggle is turned on.
        /// The panel's visibility always follows the toggle, so turning it off just hides the panel
        /// without reloading.
        /// </summary>
        private void btnRedFlags_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            Worksheet ws = null;
            try
            {
                ws = ExcelApp.ActiveSheet;
                if (pressed) { AddinModule.CurrentInstance.redFlagVM.LoadSections(ws.Name); }
                AddinModule.CurrentInstance.ctpRedFlags.Visible = pressed;

                return;
            }
            catch (Exception ex)
            {

                ErrorMessage emsg = new ErrorMessage("An error has occurred whilst trying to display the Validation Points panel. " + ErrorMessages.ContactSupport, ex.ToString());
                emsg.ShowDialog();
                new ErrorLog(ex);
                return;
            }
            finally
            {
                if (ws != null)
                { Marshal.ReleaseComObject(ws); }
            }
        }

        /// <summary>
        /// Wraps the active worksheet in JournalSheet and hands the selected journal to
        /// DeleteSelectedJournal. What counts as the selection is decided inside JournalSheet.
        /// </summary>
        private void btnDeleteJournal_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            Worksheet ws = null;
            try
            {
                ws = ExcelApp.ActiveSheet;
                JournalSheet js = new JournalSheet(ws);
                js.DeleteSelectedJournal();
            }
            catch (Exception ex)
            {
                ErrorMessage emsg = new ErrorMessage("An error has occurred whilst trying to format a journal as deleted. " + ErrorMessages.ContactSupport, ex.ToString());
                emsg.ShowDialog();
                new ErrorLog(ex);
                return;
            }
            finally
            {
                if (ws != null)
                { Marshal.ReleaseComObject(ws); }
            }
        }

        /// <summary>
        /// Reapplies journal codes across the active journal sheet through
        /// JournalSheet.RefreshCodesAll.
        /// </summary>
        private void BtnRefreshCodes_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            Worksheet ws = null;
            try
            {
                ws = ExcelApp.ActiveSheet;
                JournalSheet js = new JournalSheet(ws);
                js.RefreshCodesAll();
            }
            catch (Exception ex)
            {
                ErrorMessage emsg = new ErrorMessage("An error has occurred whilst trying to refresh journal codes. " + ErrorMessages.ContactSupport, ex.ToString());
                emsg.ShowDialog();
                new ErrorLog(ex);
                return;
            }
            finally
            {
                if (ws != null)
                { Marshal.ReleaseComObject(ws); }
            }
        }

        /// <summary>
        /// Offers an installer update when CheckForMSIUpdates returns a non-empty path. The
        /// Messagebox confirmation is shown only in that case, because &amp;&amp; short-circuits.
        /// </summary>
        private void btnUpdateAddin_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            try
            {
                var msipath = AddinModule.CurrentInstance.CheckForMSIUpdates();
                if (!string.IsNullOrEmpty(msipath) && new Messagebox().ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The browser executable is located under the Program Files folder. The
                    // process is then launched with the installer path as its argument.
                    var ie11path = System.IO.Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
                        @"Internet Explorer\iexplore.exe");
                    // Both paths are wrapped in double quotes so that spaces, as in Program Files,
                    // do not split the command line into extra arguments.
                    AddinExpress.MSO.ADXAddinModule.CurrentInstance.CreateProcess("\"" + ie11path + "\" \"" + msipath + "\"");
                }
            }

            catch
            { return; }
        }

        /// <summary>
        /// Opens every supporting document hyperlink recorded for the active sheet on the
        /// Supporting Docs sheet.
        /// </summary>
        private void btnViewAll_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            Worksheet ws = null;
            try
            {
                ws = ExcelApp.ActiveSheet;
                SupportingDocsSheet sds = new SupportingDocsSheet("Supporting Docs");
                sds.OpenAllHyperlinksForSheet(ws.Name);
                // Setting CutCopyMode to 0 clears any cut or copy mode left active once the links
                // are opened.
                ExcelApp.CutCopyMode = 0;
                return;

            }
            catch (Exception ex)
            {
                ErrorMessage emsg = new ErrorMessage("An error has occurred while trying to open a supporting document. " + ErrorMessages.ContactSupport, ex.ToString());
                emsg.ShowDialog();
                new ErrorLog(ex);
                return;
            }
            finally
            {
                if (ws != null)
                { Marshal.ReleaseComObject(ws); }
            }
        }

        /// <summary>
        /// Panel mode: the supporting docs pane is shown or hidden according to the toggle state.
        /// </summary>
        private void btnManageDocs_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            ManageDocs(false, pressed);
        }

        /// <summary>
        /// Attach-only mode: pressed is forced to true so the sheet's sections load. The pane then
        /// stays hidden and a new document is added straight away.
        /// </summary>
        private void btnAttachFiles_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            ManageDocs(true, true);
        }

        /// <summary>
        /// Public so other code can open supporting docs for a sheet other than the active one by
        /// passing wsName. An empty wsName means the active sheet. When the Supporting Docs sheet
        /// is not visible, the work goes through the task pane view model. When it is visible, the
        /// window jumps to that sheet's row instead.
        /// </summary>
        public void ManageDocs(bool AttachOnly, bool pressed = true, string wsName = "")
        {
            Worksheet ws = null;
            try
            {
                ws = ExcelApp.ActiveSheet;
                var sheetName = wsName == "" ? ws.Name : wsName;
                var ewsb = new EWSBaseSheet("Supporting Docs");
                // The pane path runs only while the Supporting Docs sheet is not visible. When the
                // sheet itself is visible, the user is sent to it.
                if (!ewsb.CheckVisibility())
                {
                    var sdvm = AddinModule.CurrentInstance.supportingDocsVM;

                    if (pressed) { sdvm.LoadSections(sheetName); }

                    // The pane is shown or hidden only for a non-attach call. Attach-only calls
                    // load sections and add a document and leave the pane as it is.
                    if (!AttachOnly) { AddinModule.CurrentInstance.ctpSupportingDocs.Visible = pressed; }
                    if (AttachOnly) { sdvm.AddNewDocument(); };
                }
                else
                {
                    Functions.Events_ScreenUpdating(false);
                    // Finds the row where the sheet name appears in rSDTabNames. A zero result is
                    // treated as not found and sends the user to row 1. For example, "B1" found at
                    // row 12 gives "#'Supporting Docs'!A12" and scrolls to row 12.
                    var row = ewsb.GetRowNumberForValue<string>("rSDTabNames", sheetName);
                    if (row == 0) { row = 1; }
                    string cellRef = $"#'Supporting Docs'!A{row}";
                    // The leading # makes FollowHyperlink treat the address as a location inside
                    // the workbook, so no external file is opened.
                    ExcelApp.ActiveWorkbook.FollowHyperlink(cellRef);
                    ExcelApp.ActiveWindow.ScrollRow = Convert.ToInt32(row);
                    // The Manage Docs toggle is un-pressed because no pane was opened in this
                    // branch. This stops the ribbon from showing a pane as open.
                    var btn = ButtonRetrieval.GetButtonFromRibbon(AddinModule.CurrentInstance.tabLorraRex, "btnManageDocs");
                    if (btn != null) { btn.Pressed = false; }

                }
                return;
            }
            catch (Exception ex)
            {

                ErrorMessage emsg = new ErrorMessage("An error has occurred while trying to manage supporting docs for this worksheet. " + ErrorMessages.ContactSupport, ex.ToString());
                emsg.ShowDialog();
                new ErrorLog(ex);
                return;
            }
            finally
            {
                if (ws != null)
                { Marshal.ReleaseComObject(ws); }
                // Screen updating is restored on every path, including the pane path, which never
                // switched it off.
                Functions.Events_ScreenUpdating(true);
            }
        }

        /// <summary>
        /// Adds a row to the expandable section under the active cell. L1 and Q4 are built as their
        /// own sheet types, and every other sheet uses EWSBaseSheet, before
        /// CheckForExpandableRange_AddRow runs.
        /// </summary>
        private void btnAddRow_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            Worksheet ws = null;
            Range xlRange = null;
            try
            {
                // Screen updating is off while the row is inserted, and the finally block turns it
                // back on even after a failure.
                Functions.Events_ScreenUpdating(false);
                ws = ExcelApp.ActiveSheet;
                xlRange = ExcelApp.ActiveCell;
                EWSBaseSheet ewsb;
                switch (ws.Name)
                {
                    case "L1":
                        ewsb = new L1Sheet(ws.Name);
                        break;
                    case "Q4":
                        ewsb = new Q4Sheet(ws.Name);
                        break;
                    default:
                        ewsb = new EWSBaseSheet(ws.Name);
                        break;
                }

                ewsb.CheckForExpandableRange_AddRow(xlRange);
                return;


            }
            catch (Exception ex)
            {
                ErrorMessage emsg = new ErrorMessage("An error has occurred while trying to add a row to this section. " + ErrorMessages.ContactSupport, ex.ToString());
                emsg.ShowDialog();
                new ErrorLog(ex);
                return;
            }
            finally
            {
                // Both the worksheet and the active-cell range are released, because each was
                // obtained as a separate COM reference.
                if (ws != null)
                { Marshal.ReleaseComObject(ws); }
                if (xlRange != null)
                { Marshal.ReleaseComObject(xlRange); }
                Functions.Events_ScreenUpdating(true);
            }
        }

        /// <summary>
        /// Selects cell A1 of the active sheet with Application.Goto, which also scrolls the window
        /// to it.
        /// </summary>
        private void btnTop_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            Worksheet ws = null;
            Range c = null;
            try
            {
                ws = ExcelApp.ActiveSheet;
                c = ws.Range["A1"];
                ExcelApp.Goto(c);
                return;
            }
            catch (Exception ex)
            {
                ErrorMessage emsg = new ErrorMessage("An error has occurred while trying to go to cell A1 on this sheet. " + ErrorMessages.ContactSupport, ex.ToString());
                emsg.ShowDialog();
                return;
            }
            finally
            {
                if (ws != null)
                { Marshal.ReleaseComObject(ws); }
                if (c != null)
                { Marshal.ReleaseComObject(c); }
            }
        }
        #endregion Journals

        /// <summary>
        /// Stores the chosen auto-sync option in the hidden sheet's riFirmAutoSync named range,
        /// creating the name the first time it is needed.
        /// </summary>
        private void ddiFirmSync_OnAction(object sender, IRibbonControl Control, string selectedId, int selectedIndex)
        {
            try
            {
                // The sheet is named "hidden" here in lower case while btnRollover uses "Hidden".
                // Excel sheet lookup by name ignores case, so both refer to the same sheet.
                var hws = new EWSBaseSheet("hidden");
                var range = "riFirmAutoSync";
                if (!hws.CheckIfRangeExists(range))
                {
                    // The named range goes in column A on the first row after the last used row.
                    // For example, a last used row of 20 places it at A21.
                    double newRow = hws.GetLastRow_Sheet() + 1;
                    hws.AddNamedRange_R1C1($"A{newRow}", range);
                }

                // The selected dropdown item id is stored as a string, with no translation.
                hws.SetRangeValue<string>(selectedId, range);
            }
            catch (Exception ex)
            {
                ErrorMessage emsg = new ErrorMessage("An error has occurred while trying to set the autosync status for this sheet. " + ErrorMessages.ContactSupport, ex.ToString());
                emsg.ShowDialog();
                new ErrorLog(ex);
            }
        }

        /// <summary>
        /// Disconnects the workbook from the service through iFirmConnect. It then calls
        /// CheckRibbon with an empty sheet name so the ribbon controls reflect the disconnected
        /// state.
        /// </summary>
        private void btnRevokeiFirm_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            try
            {
                var ifc = new iFirmConnect(false);
                ifc.Disconnect();
                ewsWorkpapers.thisRibbon.CheckRibbon("");
            }
            catch (Exception ex)
            {
                ErrorMessage emsg = new ErrorMessage("An error has occurred while trying to revoke access to iFirm from workpapers. " + ErrorMessages.ContactSupport, ex.ToString());
                emsg.ShowDialog();
                new ErrorLog(ex);
            }
        }

        /// <summary>
        /// Sends the workpaper status to the review board through the Workbench sheet wrapper's
        /// SyncStatus.
        /// </summary>
        private void btnSynciFirm_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            try
            {
                var workbenchSheet = new WorkBenchSheet("Workbench");
                workbenchSheet.SyncStatus();
            }
            catch (Exception ex)
            {
                ErrorMessage emsg = new ErrorMessage("An error has occurred while trying to sync status to iFirm workpapers review board. " + ErrorMessages.ContactSupport, ex.ToString());
                emsg.ShowDialog();
                new ErrorLog(ex);
            }
        }
    }
}
