/*
 * Handles the workpaper ribbon's button clicks. Activate and Deactivate pass straight to the
 * add-in's licence wrapper, and their failures are only logged. GL import and refresh pick an API
 * importer from the Setup sheet's qSystem value, or fall back to running a workbook macro through
 * Excel by name. The update handler asks for confirmation and then opens the update link in
 * Internet Explorer.
 */
using AddinExpress.MSO;
using System;
using static LorraRex.Functions;
using System.Windows.Forms;
using System.IO;
using Microsoft.Office.Interop.Excel;

namespace LorraRex
{
    public class LORLEDORRibbonEvents
    {
        LORLEDORWorkpapers lorledorWorkpapers;
        /// <summary>
        /// Captured when the object is built and used to run workbook macros by name.
        /// </summary>
        Microsoft.Office.Interop.Excel._Application ExcelApp;

        public bool isAttached { get; set; }

        public LORLEDORRibbonEvents()
        {
            lorledorWorkpapers = (LORLEDORWorkpapers)AddinModule.CurrentInstance.wsWorkpapers;
            ExcelApp = AddinModule.CurrentInstance.ExcelApp;
        }

        public void AttachEvents()
        {
            // Detaching first keeps a single subscription per button if AttachEvents runs again.
            DetachEvents();
            AddinModule.CurrentInstance.btnActivate.OnClick += btnActivate_OnClick;
            AddinModule.CurrentInstance.btnDeactivate.OnClick += btnDeactivate_OnClick;
            isAttached = true;
        }

        public void DetachEvents()
        {
            AddinModule.CurrentInstance.btnActivate.OnClick -= btnActivate_OnClick;
            AddinModule.CurrentInstance.btnDeactivate.OnClick -= btnDeactivate_OnClick;
            isAttached = false;
        }

        private void btnDeactivate_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            try
            {
                AddinModule.CurrentInstance.licenceWrapper.Deactivate();
            }
            catch (Exception ex)
            {
                ErrorLog errorLog = new ErrorLog(ex);
            }
        }

        private void btnActivate_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            try
            {
                AddinModule.CurrentInstance.licenceWrapper.GetLicense_NoCheck();
            }
            catch (Exception ex)
            {
                ErrorLog errorLog = new ErrorLog(ex);
            }
        }

        private void btnUploadJournal_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            try
            {
                frmJnlUpload frmUploadJnls = new frmJnlUpload();

                frmUploadJnls.ShowDialog();
            }
            catch (Exception ex)
            {
                ErrorLog errorLog = new ErrorLog(ex);
            }
        }

        private void btnImportGL_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            try
            {
                EWSBaseSheet setupSheet = new EWSBaseSheet("Setup");
                // The value is trimmed before matching, so "Reckon One " with a trailing space
                // still matches. Any other value, including empty, takes the macro path.
                switch (setupSheet.GetRangeValue("qSystem").Trim())
                {
                    case "Xero - API":
                        // The balance date comes from the Workbench PeriodEndDate range, or from
                        // BalanceDate when that is empty.
                        X_ImportGL importe = new X_ImportGL(Action.Import, BalanceDateRetriever.GetBalanceDate_EWS());
                        importe.ImportGLData(true);
                        break;

                    case "Reckon One":
                        R_ImportGL importr = new R_ImportGL(Action.Import, BalanceDateRetriever.GetBalanceDate_EWS());
                        importr.ImportGLData(true);
                        break;

                    default:
                        EWSBaseSheet wbSheet = new EWSBaseSheet("Workbench");
                        wbSheet.SetRangeValue("", "ClientName");//need to reset this before Xero upload so that ClientID stuff is reset
                        // Application.Run takes the macro name followed by optional arguments.
                        // Every argument here is Missing, so openImportForm is called with no
                        // arguments.
                        ExcelApp.Run("openImportForm", System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value,
                                    System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value,
                                    System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value,
                                    System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value,
                                    System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value,
                                    System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
                        break;
                }

                EWSBaseSheet coabs = new EWSBaseSheet("COA");
                // A non-empty A1 on the COA sheet is taken as the sign that the import produced
                // data. Only then is the ribbon refreshed for the current sheet.
                if (coabs.GetRangeValue("A1") != "") //pop up the ribbon dropdown if the GL import is successful
                {
                    lorledorWorkpapers.CheckRibbonCurrentSheet();
                }
            }
            catch (Exception ex)
            {
                // When Excel events are off, the failure is reported to the user as disabled
                // macros. Every failure is logged whatever the event state.
                if (!Functions.AreEventsEnabled())
                {
                    ErrorMessage errorMsg = new ErrorMessage(ErrorMessages.MacrosDisabled + ErrorMessages.ContactSupport);
                    errorMsg.ShowDialog();
                }
                ErrorLog errorLog = new ErrorLog(ex);
            }
            finally
            {
                // Events and screen updating are switched back on after both success and failure.
                Functions.Events_ScreenUpdating(true);
            }
        }

        private void btnRefresh_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            try
            {
                EWSBaseSheet setupSheet = new EWSBaseSheet("Setup");
                // Uses the same dispatch as the import, but calls the refresh entry points and the
                // RefreshData macro instead.
                switch (setupSheet.GetRangeValue("qSystem").Trim())
                {
                    case "Xero - API":
                        X_ImportGL importe = new X_ImportGL(Action.Refresh, BalanceDateRetriever.GetBalanceDate_EWS());
                        importe.RefreshGLData();
                        break;

                    case "Reckon One":
                        R_ImportGL importr = new R_ImportGL(Action.Refresh, BalanceDateRetriever.GetBalanceDate_EWS());
                        importr.RefreshGLData();
                        break;

                    default:
                        ExcelApp.Run("RefreshData", Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                             Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                             Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                             Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                        break;
                }
            }
            catch
            {
                // Failures here are not logged. The user sees a message only when events are
                // disabled.
                if (!Functions.AreEventsEnabled())
                {
                    ErrorMessage errorMsg = new ErrorMessage(ErrorMessages.MacrosDisabled + ErrorMessages.ContactSupport);
                    errorMsg.ShowDialog();
                }
            }
        }

        private void btnUpdateAddin_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            try
            {
                string uri = AddinModule.CurrentInstance.CheckForMSIUpdates();

                // A null or empty uri means no update, and nothing is shown. Otherwise the browser
                // is launched only if the confirmation dialog returns OK.
                if (!String.IsNullOrEmpty(uri))
                {
                    Messagebox messageBox = new Messagebox();
                    if (messageBox.ShowDialog() == DialogResult.OK)
                    {
                        string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Internet Explorer\\iexplore.exe");
                        // The browser path and the uri are each wrapped in quotes, so spaces in
                        // either stay inside a single argument.
                        AddinModule.CurrentInstance.CreateProcess("\"" + path + "\" \"" + uri + "\"");
                    }
                }
            }
            catch { }
        }
    }
}
