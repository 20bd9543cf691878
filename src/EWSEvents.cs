/*
 * Routes Excel workbook and custom task pane events, received through the add-in module, to
 * per-sheet handler classes chosen by worksheet name. AttachEvents first calls DetachEvents and
 * then subscribes every handler, so calling it again still leaves one subscription per event;
 * isAttached records which of the two was applied last. Sheet activation updates the ribbon,
 * refreshes whichever task panes are visible, then runs the sheet's handler. Selection, change and
 * hyperlink events cut the sheet name at its first dot before choosing a handler, so a name like
 * "A1.2" is routed as "A1". Closing the only open matching workbook while a refresh token is held
 * asks a configured web endpoint to delete connections, and on success disconnects each listed
 * organisation.
 */
using System;
using Microsoft.Office.Interop.Excel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;
using AddinExpress.MSO;
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorraRex
{
    /// <summary>
    /// The constructor reads AddinModule.CurrentInstance once, so the add-in module must already
    /// have its workpapers object and Excel application set when this class is created.
    /// </summary>
    public class EWSEvents
    {
        /// <summary>
        /// Shared workpapers object. It supplies the ribbon, the single B1 handler reused by
        /// several events, and the sheet-existence check and warning used after a deactivation.
        /// </summary>
        private EWSWorkpapers ewsWorkpapers;
        /// <summary>
        /// Excel application captured at construction. It is read for the active sheet and for the
        /// open workbook list.
        /// </summary>
        private _Application ExcelApp;
        /// <summary>
        /// True after AttachEvents and false after DetachEvents; nothing in this class reads it.
        /// </summary>
        public bool isAttached { get; set; }

        public EWSEvents()
        {
            // This cast throws InvalidCastException if wsWorkpapers holds a different type, and
            // the object is then not constructed.
            ewsWorkpapers = (EWSWorkpapers)AddinModule.CurrentInstance.wsWorkpapers;
           ExcelApp = AddinModule.CurrentInstance.ExcelApp;
        }

        /// <summary>
        /// Attaches the CTP events and workbook events.
        /// </summary>
        public void AttachEvents()
        {
            // Removing a C# event handler that was never added does nothing. Detaching first
            // therefore makes repeated calls safe; without it, each call would add another
            // subscription and every event would run its handler once per call.
            DetachEvents();
            AddinModule.CurrentInstance.ctpNotes.VisibleStateChange += ctpNotes_VisibleStateChange;
            AddinModule.CurrentInstance.ctpSupportingDocs.VisibleStateChange += ctpSupportingDocs_VisibleStateChange;
            AddinModule.CurrentInstance.ctpRedFlags.VisibleStateChange += ctpRedFlags_VisibleStateChange;

            AddinModule.CurrentInstance.LorraRexEvents.SheetActivate += LorraRexEvents_SheetActivate;
            AddinModule.CurrentInstance.LorraRexEvents.SheetSelectionChange += LorraRexEvents_SheetSelectionChange;
            AddinModule.CurrentInstance.LorraRexEvents.SheetChange += LorraRexEvents_SheetChange;
            AddinModule.CurrentInstance.LorraRexEvents.SheetFollowHyperlink += LorraRexEvents_SheetFollowHyperlink;
            AddinModule.CurrentInstance.LorraRexEvents.WindowActivate += LorraRexEvents_WindowActivate;
            AddinModule.CurrentInstance.LorraRexEvents.SheetDeactivate += LorraRexEvents_SheetDeactivate;
            AddinModule.CurrentInstance.LorraRexEvents.WorkbookBeforeClose += LorraRexEvents_WorkbookBeforeClose;

            isAttached = true;
        }

        /// <summary>
        /// Detaches the CTP events & workbook events.
        /// </summary>
        public void DetachEvents()
        {
            // This must mirror AttachEvents handler for handler. A handler added there but not
            // removed here would keep firing after detach.
            AddinModule.CurrentInstance.ctpNotes.VisibleStateChange -= ctpNotes_VisibleStateChange;
            AddinModule.CurrentInstance.ctpSupportingDocs.VisibleStateChange -= ctpSupportingDocs_VisibleStateChange;
            AddinModule.CurrentInstance.ctpRedFlags.VisibleStateChange -= ctpRedFlags_VisibleStateChange;
            AddinModule.CurrentInstance.LorraRexEvents.SheetActivate -= LorraRexEvents_SheetActivate;
            AddinModule.CurrentInstance.LorraRexEvents.SheetSelectionChange -= LorraRexEvents_SheetSelectionChange;
            AddinModule.CurrentInstance.LorraRexEvents.SheetChange -= LorraRexEvents_SheetChange;
            AddinModule.CurrentInstance.LorraRexEvents.SheetFollowHyperlink -= LorraRexEvents_SheetFollowHyperlink;
            AddinModule.CurrentInstance.LorraRexEvents.WindowActivate -= LorraRexEvents_WindowActivate;
            AddinModule.CurrentInstance.LorraRexEvents.SheetDeactivate -= LorraRexEvents_SheetDeactivate;
            AddinModule.CurrentInstance.LorraRexEvents.WorkbookBeforeClose -= LorraRexEvents_WorkbookBeforeClose;

            isAttached = false;
        }

        /// <summary>
        /// Notes CTP event opens or closees the notes pane.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="taskPaneInst"></param>
        private void ctpNotes_VisibleStateChange(object sender, object taskPaneInst)
        {
            CustomTaskPane pane = null;
            // The pane arrives as object and is cast directly. The ribbon toggle's pressed state
            // is then copied from the pane's visibility, so the button matches the pane however
            // the pane was shown or closed.
            pane = (CustomTaskPane)taskPaneInst;
            var noteButton = ButtonRetrieval.GetButtonFromRibbon(AddinModule.CurrentInstance.tabLorraRex, "btnNotes");
            // The button lookup by id can return null, and the pressed state is then left alone.
            if (noteButton != null)
            {
                noteButton.Pressed = pane.Visible;
            }
        }

        /// <summary>
        /// Red Flag CTP event opens or closees the red flag pane.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="taskPaneInst"></param>
        private void ctpRedFlags_VisibleStateChange(object sender, object taskPaneInst)
        {
            CustomTaskPane pane = null;
            pane = (CustomTaskPane)taskPaneInst;
            // Same sync as the notes pane, applied to the red flag button.
            var redFlagButton = ButtonRetrieval.GetButtonFromRibbon(AddinModule.CurrentInstance.tabLorraRex, "btnRedFlags");
            if (redFlagButton != null)
            {
                redFlagButton.Pressed = pane.Visible;
            }
        }

        /// <summary>
        /// Doc CTP event opens or closes management of  supporting documents pane.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="taskPaneInst"></param>
        private void ctpSupportingDocs_VisibleStateChange(object sender, object taskPaneInst)
        {
            CustomTaskPane pane = null;
            pane = (CustomTaskPane)taskPaneInst;
            // Same sync as the notes pane, applied to the supporting documents button.
            var supportingDocsButton = ButtonRetrieval.GetButtonFromRibbon(AddinModule.CurrentInstance.tabLorraRex, "btnManageDocs");
            if (supportingDocsButton != null)
            {
                supportingDocsButton.Pressed = pane.Visible;
            }
        }

        /// <summary>
        /// Determines the excel sheet object that is active and calls the relevant clas sheet class
        /// for processing. This class contains any business logic that needs to occur.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="hostObj"></param>
        void LorraRexEvents_SheetActivate(object sender, object hostObj)
        {
            Worksheet workSheet = null;
            try
            {
                // The sheet is read from ExcelApp.ActiveSheet, not from hostObj. If the active
                // sheet is not a Worksheet the cast throws, and the catch logs the error and turns
                // screen updating back on.
                workSheet = (Worksheet)ExcelApp.ActiveSheet;
                string sheetName = workSheet.Name;
                // The ribbon is updated with the full, uncut sheet name before any pane refresh or
                // sheet handler runs.
                ewsWorkpapers.thisRibbon.CheckRibbon(sheetName);

                // Each pane is refreshed only while it is visible, so hidden panes do no work.
                // Each refresh method catches and logs its own errors, so one failing pane stops
                // neither the other panes nor the switch below.
                if(AddinModule.CurrentInstance.ctpNotes.Visible)
                    RefreshNotes(sheetName);
                if (AddinModule.CurrentInstance.ctpRedFlags.Visible)
                    RefreshRedFlags(sheetName);
                if (AddinModule.CurrentInstance.ctpSupportingDocs.Visible)
                    RefreshSupportingDocs(sheetName);

                //Check to see if there is a sheet available within the workpapers.
                switch (sheetName)
                {
                    case "H1":
                        var sheetH1 = new H1Sheet(sheetName);
                        sheetH1.HandleSheetActivate();
                        break;
                    case "L1":
                        var sheetL1 = new L1Sheet(sheetName);
                        sheetL1.HandleSheetActivate();
                        break;
                    case "V2":
                        var sheetV2 = new V2Sheet(sheetName);
                        sheetV2.HandleSheetActivate();
                        break;
                    case "B1":
                        // B1 reuses the one handler held by the workpapers object instead of
                        // building a new one, so any state it keeps lasts across events.
                        ewsWorkpapers.b1Sheet.HandleSheetActivate();
                        break;
                    case "A1":
                        var sheetA1 = new A1Sheet(sheetName);
                        sheetA1.HandleSheetActivate();
                        break;
                    case "Supporting Docs":
                        var sheetSuppDocs = new SupportingDocsSheet(sheetName);
                        sheetSuppDocs.HandleSheetActivate();
                        break;
                    case "A4":
                        var sheetA4 = new A4Sheet(sheetName);
                        sheetA4.HandleSheetActivate();
                        break;
                    case "V2a":
                        var sheetV2a = new V2aSheet(sheetName);
                        sheetV2a.HandleSheetActivate();
                        break;
                    case "Q1":
                        var sheetQ1 = new Q1Sheet(sheetName);
                        sheetQ1.HandleSheetActivate();
                        break;
                    case "Land Rich Entities":
                        var lRESheet = new LandRichEntitiesSheet(workSheet.Name);
                        lRESheet.HandleSheetActivate();
                        break;
                    case "D1":
                    case "D2":
                    case "D3":
                        // Journal sheets run their own activation handler and then jump to
                        // default, so the base handler also runs for D1, D2 and D3. C# does not
                        // allow implicit fall-through between cases, which is why goto default is
                        // used.
                        new JournalSheet(sheetName).HandleSheetActivate();
                        goto default;
                    default:
                        var workSheetBase = new EWSBaseSheet(sheetName);
                        workSheetBase.HandleSheetActivate();
                        break;
                }
                // Screen updating is switched on both here and in the catch, so it is re-enabled
                // whether the dispatch finishes or throws.
                Functions.Events_ScreenUpdating(true);
            }
            catch (Exception ex)
            {
                ErrorLog error = new ErrorLog(ex);
                Functions.Events_ScreenUpdating(true);
            }
            finally
            {
                // Releases the COM wrapper obtained from ActiveSheet. The null check covers a
                // failure while reading ActiveSheet, before anything was assigned.
                if(workSheet != null)
                { 
                    Marshal.ReleaseComObject(workSheet);
                }
            }
        }

        void LorraRexEvents_SheetDeactivate(object sender, object hostObj)
        {
            // Unlike activation, this handler takes the sheet from the event argument.
            var oSheet = (Worksheet)hostObj;
            var sheetName = oSheet.Name;
            // The thread captures only the name string, so the later check does not touch this
            // sheet's COM object.
            Thread checkDeleted = new Thread(() => CheckForSheetDelete(sheetName));
            // The thread is not joined, so deactivation returns at once and the existence check
            // runs on the new thread about a second later.
            checkDeleted.Start();
        }

        private void LorraRexEvents_WorkbookBeforeClose(object sender, object hostObj)
        {
            Workbook wb = null;
            try
            {
                // Counts open workbooks whose identifier is "EWS" or "LORLEDOR". The Excel
                // Workbooks collection is 1-based, which is why i runs from 1 to Count inclusive.
                int wbCount = 0;
                // Without a refresh token, closing a workbook deletes and disconnects nothing.
                if (TokenManager._RefreshToken != null)
                {
                    for (int i = 1; i <= ExcelApp.Workbooks.Count; i++)
                    {
                        wb = ExcelApp.Workbooks[i];
                        WorkbookIdentifier wbIdentifier = new WorkbookIdentifier() { WB = wb };
                        if (wbIdentifier.WbID == "EWS" || wbIdentifier.WbID == "LORLEDOR")
                        {
                            wbCount++;
                        }
                        if (wb != null)
                        {
                            // Each wrapper is released and set to null inside the loop. The
                            // finally block then releases only a workbook left over when an
                            // exception stops an iteration part way.
                            Marshal.ReleaseComObject(wb);
                            wb = null;
                        }
                    }

                    // Cleanup runs only when exactly one matching workbook is open. With two EWS
                    // workbooks open wbCount is 2 and nothing happens; with none it is 0 and
                    // nothing happens either.
                    if (wbCount == 1)
                    {
                        // The server-side deletion runs first. The per-organisation disconnects
                        // below run only if it returned true.
                        var status = DeleteConnections();
                        // the tokens are the last sign-in's, Xero's or Reckon One's: only a Xero token carries an authentication event
                        if (status && TokenManager._AccessToken.Event_ID != null)
                        {
                            // The access token is read once and reused for every disconnect in the
                            // loop.
                            var accessToken = TokenManager._AccessToken.Token;

                            X_OrgManager x_OrgManager = new X_OrgManager(Action.Import);
                            // Lists organisations across all connections and disconnects each one
                            // in turn. An empty list disconnects nothing, and an exception stops
                            // the remaining disconnects and is logged.
                            var orgs = x_OrgManager.GetBooks_AllConnections();
                            foreach(var org in orgs)
                            {
                                X_OrgDisconnect x_OrgDisconnect = new X_OrgDisconnect(accessToken, org.ConnectionID);
                                x_OrgDisconnect.Disconnect();
                            }
                            
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog error = new ErrorLog(ex);
            }
            finally
            {
                if (wb != null)
                {
                    Marshal.ReleaseComObject(wb);
                }
            }
        }

        public bool DeleteConnections()
        {
            // The client is disposed in finally, so it is released on the success path, on the
            // false path and when an exception propagates.
            var client = new HttpClient();
            string apiUrl;

            try
            {
                // Sets the process-wide ServicePointManager protocol to TLS 1.2 before the request
                // is made.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                apiUrl = Properties.Settings.Default.DeleteConnectionsURL;

                // GetAsync is started on a thread-pool thread through Task.Run and waited on
                // synchronously. The caller, such as the workbook close event, is blocked until
                // the response arrives, and the request's continuations do not need the calling
                // thread.
                using (var response = Task.Run(() => client.GetAsync(apiUrl)).GetAwaiter().GetResult())
                {
                    // A non-success status code throws HttpRequestException, which the catch turns
                    // into a false result.
                    response.EnsureSuccessStatusCode();

                    // The response body is parsed as a boolean literal, "true" or "false" in any
                    // letter case with surrounding whitespace ignored. That value becomes the
                    // method's result.
                    return Boolean.Parse(response.Content.ReadAsStringAsync().Result);
                }
            }
            catch (HttpRequestException ex)
            {
                // Only HTTP request failures are logged here and reported as false. Any other
                // exception from the request or the parse goes to the caller.
                ErrorLog errorLog = new ErrorLog(ex);
                return false; // Return false on error
            }
            finally
            {
                client.Dispose();
            }
        }

        public void CheckForSheetDelete(string name)
        {
            // Waits one second, then checks whether a sheet with this name still exists. The
            // warning is shown only when it does not; if the user merely switched to another
            // sheet, nothing happens.
            System.Threading.Thread.Sleep(1000);
            if (ewsWorkpapers.CheckIfSheetExists(name) == false)
            {
                ewsWorkpapers.SheetDeletedDisplayWarning(name);
            }
        }

        /// <summary>
        /// Determines the active worksheet and calls the class associated with it.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="sheet"></param>
        /// <param name="range"></param>
        void LorraRexEvents_SheetSelectionChange(object sender, object sheet, object range)
        {
            Range rng = (Range)range;
            Worksheet currentWs = (Worksheet)sheet;
            var sheetName = currentWs.Name;
            // Cuts the name at its first dot. For "D2.1", IndexOf returns 2 and the switch sees
            // "D2". With no dot (-1), or a dot at index 0, the name is left whole.
            int endIndex = currentWs.Name.IndexOf(".");
            if (endIndex > 0)
                sheetName = sheetName.Substring(0, endIndex);
            
            // Any exception from a selection handler is discarded without logging, unlike the
            // other event handlers in this class.
            try
            {
                // Only Supporting Docs and the journal sheets have their own selection handler;
                // every other sheet goes to the base handler.
                switch (sheetName)
                {
                    //If there are sheets available within the workpaper main these can be found below
                    case "Supporting Docs":
                        var sheetSuppDoc = new SupportingDocsSheet(sheetName);
                        sheetSuppDoc.HandleSelectionChange(rng);
                        break;
                    case "D1":
                    case "D2":
                    case "D3":
                        // The journal and base handlers receive the full sheet name including any
                        // dot suffix, while Supporting Docs receives the cut name.
                        var sheetJ1 = new JournalSheet(currentWs.Name);
                        sheetJ1.HandleSelectionChange(rng);
                        break;
                    default:
                        var workSheetBase = new EWSBaseSheet(currentWs.Name);
                        workSheetBase.HandleSelectionChange(rng);
                        break;
                }
            }
            catch
            { }
        }
        
        //========= CTP Refreshes ==========
        /// <summary>
        /// Refreshes the Notes Pane when active sheet changes.
        /// </summary>
        /// <param name="sheetName"></param>
        public void RefreshNotes(string sheetName)
        {
            try
            {
                // Passes the view model's own UnresolvedOnly value back in, so the pane's
                // unresolved-only filter stays the same when the sheet changes.
                AddinModule.CurrentInstance.notesVM.RetrieveNotes(sheetName, false, "", AddinModule.CurrentInstance.notesVM.UnresolvedOnly);
            }
            catch (Exception ex)
            {
                ErrorLog error = new ErrorLog(ex);
            }
        }

        /// <summary>
        /// Refreshes the Red Flag Pane when the active sheet changes.
        /// </summary>
        /// <param name="sheetName"></param>
        public void RefreshRedFlags(string sheetName)
        {
            try
            {
                // Reloads the red flag sections for the newly active sheet. A failure is logged
                // and sheet activation carries on.
                AddinModule.CurrentInstance.redFlagVM.LoadSections(sheetName);
            }
            catch (Exception ex)
            {
                ErrorLog error = new ErrorLog(ex);
            }
        }

        /// <summary>
        /// Refreshes the Supporting Doc pane when the active sheet changes.
        /// </summary>
        /// <param name="sheetName"></param>
        public void RefreshSupportingDocs(string sheetName)
        {
            try
            {
                // Asks the Supporting Docs sheet for this sheet's hyperlink range and reloads the
                // pane only when the answer is non-empty. Otherwise the pane is not touched and
                // keeps what it showed before.
                if (new SupportingDocsSheet("Supporting Docs").GetHyperlinkRangeForSheet(sheetName) != "")
                    AddinModule.CurrentInstance.supportingDocsVM.LoadSections(sheetName);
            }
            catch (Exception ex)
            {
                ErrorLog error = new ErrorLog(ex);
            }
        }

        /// <summary>
        /// Determines the sheet that has been modified and calls the class associated with it.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="sheet"></param>
        /// <param name="range"></param>
        void LorraRexEvents_SheetChange(object sender, object sheet, object range)
        {
            Range rng = (Range)range;
            Worksheet currentWs = (Worksheet)sheet;
            var sheetName = currentWs.Name;
            // Same dot cut as for selection changes. "V2a.1" has its dot at index 3, so it routes
            // to "V2a".
            int endIndex = currentWs.Name.IndexOf(".");
            if (endIndex > 0)
                sheetName = sheetName.Substring(0, endIndex);
            try
            {
                // Handlers are built in different ways: some from the Worksheet object, some from
                // the full name, some from the cut name or a fixed literal, and B1 reuses the
                // shared handler. A change to an unlisted sheet goes to the base handler.
                switch (sheetName)
                {
                    case "Workbench":
                        WorkBenchSheet workbenchSheet = new WorkBenchSheet(currentWs, false);
                        workbenchSheet.HandleSheetUpdate(rng);
                        break;
                    case "Setup":
                        SetupSheet setupSheet = new SetupSheet(currentWs, false);
                        setupSheet.HandleSheetUpdate(rng);
                        break;
                    case "A1":
                        var sheetA1 = new A1Sheet(currentWs);
                        sheetA1.HandleSheetUpdate(rng);
                        break;
                    case "A2":
                        var sheetA2 = new A2Sheet(currentWs);
                        sheetA2.HandleSheetUpdate(rng);
                        break;
                    case "IR6B":
                        var sheetIR6B = new IR6BSheet(sheetName);
                        sheetIR6B.HandleSheetUpdate(rng);
                        break;
                    case "B1":
                        var b1 = ewsWorkpapers.b1Sheet;
                        b1.HandleSheetUpdate(rng);
                        break;
                    case "H1":
                        var sheetH1 = new H1Sheet(currentWs);
                        sheetH1.HandleSheetUpdate(rng);
                        break;
                    case "I1":
                        var sheetI1 = new I1Sheet(currentWs);
                        sheetI1.HandleSheetUpdate(rng);
                        // Keeps sheetI1 reachable until HandleSheetUpdate has returned, so the
                        // garbage collector cannot collect or finalize it during that call.
                        GC.KeepAlive(sheetI1);
                        break;
                    case "I2":
                        var sheetI2 = new I2Sheet(currentWs);
                        sheetI2.HandleSheetUpdate(rng);
                        break;
                    case "L1":
                        var sheetL1 = new L1Sheet("L1");
                        sheetL1.HandleSheetUpdate(rng);
                        break;
                    case "O1":
                        var sheetO1 = new O1Sheet(currentWs.Name);
                        sheetO1.HandleSheetUpdate(rng);
                        break;
                    case "U1":
                        var sheetU1 = new U1Sheet(currentWs.Name);
                        sheetU1.HandleSheetUpdate(rng);
                        break;
                    case "Supporting Docs":
                        var sheetSuppDoc = new SupportingDocsSheet(currentWs.Name);
                        sheetSuppDoc.HandleSheetUpdate(rng);
                        break;
                    case "D1":
                    case "D2":
                    case "D3":
                        var sheetJ1 = new JournalSheet(currentWs.Name);
                        sheetJ1.HandleSheetUpdate(rng);
                        break;
                    case "A4":
                        var sheetA4 = new A4Sheet(currentWs.Name);
                        sheetA4.HandleSheetUpdate(rng);
                        break;
                    case "V2":
                        var sheetV2 = new V2Sheet(currentWs.Name);
                        sheetV2.HandleSheetUpdate(rng);
                        break;
                    case "V2a":
                        var sheetV2a = new V2aSheet(currentWs.Name);
                        sheetV2a.HandleSheetUpdate(rng);
                        break;
                    case "Custom Validation Points":
                        var sheetCus = new CustomValidationSheet(currentWs.Name);
                        sheetCus.HandleSheetUpdate(rng);
                        break;
                    case "R":
                        var sheetR = new RSheet(currentWs.Name);
                        sheetR.HandleSheetUpdate(rng);
                        break;
                    case "P2":
                        var sheetP2 = new P2Sheet(currentWs.Name);
                        sheetP2.HandleSheetUpdate(rng);
                        break;
                    case "Land Rich Entities":
                        var sheetLRE = new LandRichEntitiesSheet(currentWs.Name);
                        sheetLRE.HandleSheetUpdate(rng);
                        break;
                    default:
                        var Default = new EWSBaseSheet(currentWs.Name);
                        Default.HandleSheetUpdate(rng);
                        break;
                }
            }
            catch (Exception ex)
            {
                // The error is logged and screen updating is switched back on. The cell change
                // that raised the event stays in place.
                ErrorLog error = new ErrorLog(ex);
                Functions.Events_ScreenUpdating(true);
            }
        }
        
        /// <summary>
        /// Determines the sheet on which the hyperlink click took place and calls the class of the sheet.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="sheet"></param>
        /// <param name="hyperlink"></param>
        void LorraRexEvents_SheetFollowHyperlink(object sender, object sheet, object hyperlink)
        {
            // Handlers receive the first cell of the hyperlink's range. Indexing Cells with a
            // single position gives that cell, so a link on B3:D3 yields B3.
            Range hyperRange = ((Hyperlink)hyperlink).Range;
            Range tmpRange = hyperRange.Cells;
            Range ws1Cell = tmpRange[1, System.Type.Missing];
            // The sheet is read from ActiveSheet; the sheet argument of the event is not used.
            var currentWs = (Worksheet)AddinModule.CurrentInstance.ExcelApp.ActiveSheet;
            
            var sheetName = currentWs.Name;
            int endIndex = currentWs.Name.IndexOf(".");
            if(endIndex > 0)
                sheetName = sheetName.Substring(0, endIndex);
           
            try
            {
                // Handlers run only when the sheet's EnableSelection is xlNoRestrictions. On a
                // sheet that limits selection to locked or unlocked cells, the click is ignored.
                if (currentWs.EnableSelection == XlEnableSelection.xlNoRestrictions)
                {
                    switch (sheetName)
                    {
                        case "Workbench":
                            WorkBenchSheet workbenchSheet = new WorkBenchSheet(currentWs, false);
                            workbenchSheet.HandleHyperlinkClick(ws1Cell);
                            break;
                        case "Setup":
                            SetupSheet setupSheet = new SetupSheet(currentWs, false);
                            setupSheet.HandleHyperlinkClick(ws1Cell);
                            break;
                        case "A2":
                            // Several cases pass a fixed literal name instead of the actual sheet
                            // name, so for these the dot suffix is dropped.
                            var sheetA2 = new A2Sheet("A2");
                            sheetA2.HandleHyperlinkClick(ws1Cell);
                            break;
                        case "A2t":
                            var sheetA2t = new A2tSheet("A2t");
                            sheetA2t.HandleHyperlinkClick(ws1Cell);
                            break;
                        case "B2a":
                        case "B2b":
                        case "B2c":
                            var sheetB2 = new B2Sheet(sheetName);
                            sheetB2.HandleHyperlinkClick(ws1Cell);
                            break;
                        case "IR6B":
                            var sheetIR6B = new IR6BSheet("IR6B");
                            sheetIR6B.HandleHyperlinkClick(ws1Cell);
                            break;
                        case "A3":
                            var sheetA3 = new A3Sheet("A3");
                            sheetA3.HandleHyperlinkClick(ws1Cell);
                            break;
                        case "B1":
                            var b1 = ewsWorkpapers.b1Sheet;
                            b1.HandleHyperlinkClick(ws1Cell);
                            break;
                        case "G2":
                            var sheetG2 = new G2Sheet("G2");
                            sheetG2.HandleHyperlinkClick(ws1Cell);
                            break;
                        case "H1":
                            var sheetH1 = new H1Sheet("H1");
                            sheetH1.HandleHyperlinkClick(ws1Cell);
                            break;
                        case "Supporting Docs":
                            var sheetSuppDoc = new SupportingDocsSheet(currentWs, false);
                            sheetSuppDoc.HandleHyperlinkClick(ws1Cell);
                            break;
                        case "adj sheet":
                        // Three sheet names share the L1Sheet handler, and each receives its full
                        // sheet name.
                        case "L1":
                        case "adj letter":
                            var sheetL1 = new L1Sheet(currentWs.Name);
                            sheetL1.HandleHyperlinkClick(ws1Cell);
                            break;
                        case "P2":
                            var sheetP2 = new P2Sheet(currentWs.Name);
                            sheetP2.HandleHyperlinkClick(ws1Cell);
                            break;
                        case "O1":
                            var sheetO1 = new O1Sheet(currentWs.Name);
                            sheetO1.HandleHyperlinkClick(ws1Cell);
                            break;
                        case "Q4":
                            var sheetQ4 = new Q4Sheet(currentWs.Name);
                            sheetQ4.HandleHyperlinkClick(ws1Cell);
                            break;
                        case "Q4b":
                            var sheetQ4b = new Q4bSheet(currentWs.Name);
                            sheetQ4b.HandleHyperlinkClick(ws1Cell);
                            break;
                        case "T1":
                            var sheetT1 = new T1Sheet(currentWs.Name);
                            sheetT1.HandleHyperlinkClick(ws1Cell);
                            break;
                        case "T2":
                            var sheetT2 = new T2Sheet(currentWs.Name);
                            sheetT2.HandleHyperlinkClick(ws1Cell);
                            break;
                        case "V3":
                            var sheetV3 = new V3Sheet(currentWs.Name);
                            sheetV3.HandleHyperlinkClick(ws1Cell);
                            break;
                        case "U1":
                            var sheetU1 = new U1Sheet(currentWs.Name);
                            sheetU1.HandleHyperlinkClick(ws1Cell);
                            break;
                        case "V1":
                            var sheetV1 = new V1Sheet(currentWs.Name);
                            sheetV1.HandleHyperlinkClick(ws1Cell);
                            break;
                        case "Q3a":
                        case "Q3b":
                            var sheetQ3 = new Q3Sheet(currentWs.Name);
                            sheetQ3.HandleHyperlinkClick(ws1Cell);
                            break;
                        case "A4":
                            var sheetA4 = new A4Sheet(currentWs.Name);
                            sheetA4.HandleHyperlinkClick(ws1Cell);
                            break;
                        case "A5":
                            var sheetA5 = new A5Sheet(currentWs.Name);
                            sheetA5.HandleHyperlinkClick(ws1Cell);
                            break;
                        case "D4":
                            var sheetD4 = new D4Sheet(currentWs.Name);
                            sheetD4.HandleHyperlinkClick(ws1Cell);
                            break;
                        case "Custom Validation Points":
                            var sheetCus = new CustomValidationSheet(currentWs.Name);
                            sheetCus.HandleHyperlinkClick(ws1Cell);
                            break;
                        case "R":
                            var sheetR = new RSheet(currentWs.Name);
                            sheetR.HandleHyperlinkClick(ws1Cell);
                            break;
                        default:
                            // Unlisted sheets, including D1 to D3, go to the base handler, which
                            // is built from the Worksheet object.
                            var workSheetBase = new EWSBaseSheet(currentWs, false);
                            workSheetBase.HandleHyperlinkClick(ws1Cell);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog error = new ErrorLog(ex);
            }
            finally
            {
                // Releases all four COM wrappers obtained above, whether a handler ran, was
                // skipped or threw.
                if (hyperRange != null)
                {
                    Marshal.ReleaseComObject(hyperRange);
                }
                if (ws1Cell != null)
                {
                    Marshal.ReleaseComObject(ws1Cell);
                }
                if (currentWs != null)
                {
                    Marshal.ReleaseComObject(currentWs);
                }
                if (tmpRange != null)
                {
                    Marshal.ReleaseComObject(tmpRange);
                }
            }
        }

        void LorraRexEvents_WindowActivate(object sender, object hostObj, object window)
        {
            try
            {
                // Every window activation makes the ribbon tab visible, and any exception while
                // doing so is discarded.
                ewsWorkpapers.thisRibbon.TabVisible = true;
            }
            catch
            { }
        }
    }
}
