/*
 * Subscribes to the add-in's hyperlink-follow and window-activate events and acts on a hyperlink
 * according to the text in its first cell. The Setup sheet's qSystem value decides which forms a
 * link can open: "Xero" allows journal upload, and "MELRILIX iFirm" allows GL import or journal
 * upload. A "Copy Report" link works whatever the system is. AttachEvents detaches first so each
 * handler is subscribed once, and isAttached records the state that LORLEDORWorkpapers checks.
 */
using AddinExpress.MSO;
using Microsoft.Office.Interop.Excel;
using System;
using static LorraRex.Functions;

namespace LorraRex
{
    public class LORLEDOREvents
    {
        /// <summary>
        /// Taken from the add-in when the object is built. The cast throws InvalidCastException if
        /// the add-in's current workpapers object is another type.
        /// </summary>
        LORLEDORWorkpapers lorledorWorkpapers;

        /// <summary>
        /// Set to true by AttachEvents and false by DetachEvents. LORLEDORWorkpapers reads it to
        /// decide whether the workbook is active.
        /// </summary>
        public bool isAttached { get; set; }

        public LORLEDOREvents()
        {
            lorledorWorkpapers = (LORLEDORWorkpapers)AddinModule.CurrentInstance.wsWorkpapers;
        }

        public void AttachEvents()
        {
            // Removing a delegate that was never added does nothing in C#, so detaching first is
            // harmless. Repeated calls therefore leave exactly one subscription per event.
            DetachEvents();
            AddinModule.CurrentInstance.LorraRexEvents.SheetFollowHyperlink += LorraRexEvents_SheetFollowHyperlink;
            AddinModule.CurrentInstance.LorraRexEvents.WindowActivate += LorraRexEvents_WindowActivate;
            isAttached = true;
        }

        public void DetachEvents()
        {
            AddinModule.CurrentInstance.LorraRexEvents.SheetFollowHyperlink -= LorraRexEvents_SheetFollowHyperlink;
            AddinModule.CurrentInstance.LorraRexEvents.WindowActivate -= LorraRexEvents_WindowActivate;
            isAttached = false;
        }

        private void LorraRexEvents_SheetFollowHyperlink(object sender, Object sheet, Object hyperlink)
        {
            Hyperlink link = (Hyperlink)hyperlink;
            Range r1 = link.Range;

            var rng = r1.Cells;
            // The Cells indexer is 1-based, so rng[1] is the top-left cell of the link's range.
            // Its Value2 is the text the switches below match on. A non-string value becomes null
            // through "as", and then no case matches.
            Range firstCell = rng[1];

            Worksheet currSheet = AddinModule.CurrentInstance.ExcelApp.ActiveSheet;
            String sheetName = currSheet.Name;
            int dotPosition = currSheet.Name.IndexOf(".");
            if (dotPosition > 0)
            {
                sheetName = sheetName.Substring(0, dotPosition);
            }

            try
            {
                // Links act only on sheets whose selection is unrestricted. A click on a sheet
                // that restricts selection does nothing.
                if (currSheet.EnableSelection == XlEnableSelection.xlNoRestrictions)
                {
                    EWSBaseSheet setupBS = new EWSBaseSheet("Setup");
                    if (setupBS.GetRangeValue("qSystem") == "Xero")//if it's Xero/LORLEDOR, only do stuff for journal upload
                    {
                        // Only "Upload Journal" is handled for Xero here. Any other text goes on
                        // to the shared switch below.
                        switch (firstCell.Value2 as String)
                        {
                            case "Upload Journal":
                                try
                                {
                                    frmJnlUpload_LORLEDOR frmUploadJnls = new frmJnlUpload_LORLEDOR();

                                    frmUploadJnls.ShowDialog();
                                    frmUploadJnls.Dispose();
                                }
                                catch (Exception ex)
                                {
                                    ErrorMessage errorMsg = new ErrorMessage($"An error has occurred while trying to upload journals to Xero. {ErrorMessages.ContactSupport}.", ex.ToString());
                                    errorMsg.ShowDialog();
                                    ErrorLog errorLog = new ErrorLog(ex);
                                }
                                break;
                        }
                    }
                    else if(setupBS.GetRangeValue("qSystem") == "MELRILIX iFirm")//if its iFirm/LORLEDOR, do stuff for either import gl or upload journal.
                    {
                        switch (firstCell.Value2 as String)
                        {
                            case "Import from GL":
                                // This call has no try of its own. Its exceptions reach the outer
                                // catch, which logs them without showing a dialog.
                                LWSIFirm_ImportGL importGL = new LWSIFirm_ImportGL();
                                importGL.ImportGLData();
                                break;
                            case "Upload Journal":
                                try
                                {
                                    frmJnlUpload_LORLEDOR_iFirm frmUploadJnls = new frmJnlUpload_LORLEDOR_iFirm();

                                    frmUploadJnls.ShowDialog();
                                    frmUploadJnls.Dispose();
                                }
                                catch (Exception ex)
                                {
                                    ErrorMessage errorMsg = new ErrorMessage($"An error has occurred while trying to upload journals to iFIrm. {ErrorMessages.ContactSupport}.", ex.ToString());
                                    errorMsg.ShowDialog();
                                    ErrorLog errorLog = new ErrorLog(ex);
                                }
                                break;
                        }
                    }

                    // This switch runs for every system after the system-specific one. Texts that
                    // matched above match nothing here, and "Copy Report" matches only here.
                    switch (firstCell.Value2 as String)
                    {
                        case "Copy Report":
                            // The protection helper is created before the try so the finally block
                            // can always call Reprotect. This holds even when reading the header
                            // or building the report throws.
                            LORLEDORSheetProtect lorledorSheetProtect = new LORLEDORSheetProtect(currSheet);
                            try
                            {
                                BaseSheet headerSheet = new BaseSheet("Workpaper Header");
                                DateTime date = BalanceDateRetriever.GetBalanceDate_LORLEDOR();
                                string clientName = headerSheet.GetRangeValue("clientname");

                                // Called before the report reads the active sheet. The finally
                                // block re-protects whether or not the copy succeeds.
                                lorledorSheetProtect.CheckProtection();

                                LORLEDORTradingReport tradingReport = new LORLEDORTradingReport(currSheet, date, clientName);
                                string htmlString = tradingReport.BuildHtmlString();
                                // The trading report is built from the active sheet, the header's
                                // balance date and the client name, and its HTML is placed on the
                                // clipboard.
                                tradingReport.SetHTMLToCLipboard(htmlString);
                            }
                            catch (Exception ex)
                            {
                                ErrorMessage errorMsg = new ErrorMessage($"An error has occurred while trying to copy the trading report to clipboard. {ErrorMessages.ContactSupport}.", ex.ToString());
                                errorMsg.ShowDialog();
                                ErrorLog errorLog = new ErrorLog(ex);
                            }
                            finally
                            {
                                lorledorSheetProtect.Reprotect(false);
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // The outer catch only logs; the user sees no message for these failures.
                ErrorLog errorLog = new ErrorLog(ex);
            }
            finally
            {
                // Releases the COM wrappers taken before the try, whatever path the handler took.
                if (r1 != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(r1);
                if (firstCell != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(firstCell);
                if (currSheet != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(currSheet);
                if (rng != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rng);
            }
        }

        private void LorraRexEvents_WindowActivate(object sender, Object hostObj, Object window)
        {
            try
            {
                // Makes the ribbon tab visible again whenever a window is activated. Any
                // exception, such as a null ribbon, is swallowed.
                lorledorWorkpapers.thisRibbon.TabVisible = true;
            }
            catch { }
        }
    }
}
