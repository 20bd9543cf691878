/*
 * Responds to clicks and edits on the setup worksheet by working out which named range the changed
 * or clicked cell belongs to and running the matching action. Those actions include browsing for
 * files, importing settings from another workbook, toggling a validation sheet and running
 * workbook macros. Choosing a system type rebuilds the sheet layout: every optional section is
 * hidden first, then the rows for the chosen system are shown again and a few defaults are
 * written. Screen updating and events are switched off during bulk work and switched back on in
 * finally blocks by the entry handlers.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Linq;
using System.Windows.Forms;

namespace LorraRex
{
    /// <summary>
    /// Class: SetupSheet
    /// 
    /// This sheet's event handling implemented here
    /// </summary>
    public class SetupSheet : EWSBaseSheet
    {


        #region Constructors
        /// <summary>
        /// Both constructors only forward to EWSBaseSheet, one wrapping an existing worksheet
        /// object and one finding the sheet by name; this class adds no state of its own.
        /// </summary>
        public SetupSheet(Microsoft.Office.Interop.Excel.Worksheet pWS, bool releaseWS = false)
            : base(pWS, releaseWS)
        {
            
        }
        public SetupSheet(string SheetName) : base(SheetName)
        {
           
        }

        #endregion

        #region Event Handlers
        /// <summary>
        /// The base handler runs first; then the clicked cell's own text chooses the action, and
        /// CheckIntercept decides which named range the cell sits in, since the same text appears
        /// in several places.
        /// </summary>
        public void HandleHyperlinkClick(Microsoft.Office.Interop.Excel.Range range)
        {
            base.HandleHyperlinkClick(range);
            // Both start as null so the finally block releases only the COM objects that were
            // actually obtained.
            Range rangeCell = null;
            Range targetCell = null;
            try
            {
                rangeCell = range.Cells;               
                targetCell = rangeCell[1, 1];
                string hyperlinkCellParameter = targetCell.Value2.ToString();
                switch (hyperlinkCellParameter)
                {
                    case "browse": //open file browser
                        // Only the first matching named range in this chain runs, so a cell inside
                        // two of these ranges would act as the earlier one.
                        if (CheckIntercept("rImportSettings", targetCell))
                        {
                            System.Windows.Forms.OpenFileDialog openFileDlg = new System.Windows.Forms.OpenFileDialog();
                            // Limits the dialog to .xls and .xlsm workbooks.
                            openFileDlg.Filter = "Excel files |*.xls;*.xlsm";
                            DialogResult result = openFileDlg.ShowDialog();
                            if (result == DialogResult.OK)
                            {
                                // The chosen path goes into rImportSettingsPath, which is the cell
                                // ImportSettings reads when the "import" link is clicked.
                                WS.Range["rImportSettingsPath"].Value2 = openFileDlg.FileName;
                            }
                        }
                        else if (CheckIntercept("rBrowseDataSource", targetCell))
                        {
                            BrowseGLPath();
                        }
                        else if (CheckIntercept("rBrowseCSV", targetCell))
                        {
                            BrowseCSV();
                        }
                        else if (CheckIntercept("rBrowseCSVRev", targetCell))
                        {
                            BrowseCSVRev();
                        }
                        break;

                    case "import": //import setting from another double sided workbook
                        ImportSettings();
                        break;

                    // Both text values share one branch, and the cell's location tells the two
                    // toggles apart.
                    case "R"://Toggle the hidden validation sheet
                    case "\u00A3":
  
                        if (CheckIntercept("rShowValidationSheet", targetCell))
                        {
                            // Passes true (show) only when the clicked text is "R"; "£" hides the
                            // sheet.
                            ShowHide_CustomValidationSheet(hyperlinkCellParameter == "R");
                        }
                        else if (CheckIntercept("rMYOBDSNOption", targetCell))
                        {
                            // Passes true, the same flag HideAllSections uses to hide rows, when
                            // the clicked text is "£".
                            HideShowRows("rMYOBSQLDSNFields", hyperlinkCellParameter == "\u00A3", false);
                        }

                        break;
                    default: break;
                }
                

            }
            finally
            {
                // Released in reverse order of acquisition.
                if (targetCell != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(targetCell);
                if (rangeCell != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rangeCell);

                //Called in all cases to ensure that excel graphics and events are back on (in case something fails in import and they remain off!)
                ExcelApp.DisplayAlerts = true;
                Functions.Events_ScreenUpdating(true);
            }
        }
        /// <summary>
        /// Reads the path stored by the browse link, opens that workbook through ImportSettings and
        /// copies settings using the routine matched to the version that OpenOldWorkbook reports.
        /// </summary>
        public void ImportSettings()
        {
            string targetFile = GetRangeValue("rImportSettingsPath");
            // An empty path skips all the work and only prompts the user to browse first.
            if (targetFile != String.Empty)
            {
                // Alerts and screen updating stay off while the other workbook is opened and read.
                ExcelApp.DisplayAlerts = false;
                Functions.Events_ScreenUpdating(false);

                ImportSettings import = new ImportSettings(true);

                // Result 1 selects the current-version import, 2 the legacy one, and any other
                // value counts as a failure.
                int result = import.OpenOldWorkBook(targetFile);
                switch (result)
                {
                    case 1: //import succeeded - matches current version
                        import.ImportSettingsNewVersion();
                        break;
                    case 2: //import succeeded - matches legacy/old version
                        import.ImportSettingsOldVersion();
                        break;
                    default: //import failed
                        import.OldWorkbook.Close(false);
                        MessageBox.Show("Check the workbook you are trying to import from - it may not be a valid Electronic Workpapers file." , "Incorrect file format",MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        break;
                }


                // The completion message appears only for the two success codes; a failure has
                // already shown its own message.
                if (result == 1 || result == 2)
                    MessageBox.Show("Import settings complete.  Check your settings on the Setup sheet and the B1 review summary sheet.", "Import settings", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                // This restores the state turned off above, but only when nothing throws in
                // between; HandleHyperlinkClick's finally covers a thrown exception.
                ExcelApp.DisplayAlerts = true;
                Functions.Events_ScreenUpdating(true);
            }
            else
                MessageBox.Show("Browse to a file to import settings from.");

        }
        /// <summary>
        /// Looks up the sheet named "Custom Validation Points" and passes show and its negation to
        /// HideShowSheet.
        /// </summary>
        public void ShowHide_CustomValidationSheet(bool show)
        {
            try
            {
                EWSBaseSheet sheet = new EWSBaseSheet("Custom Validation Points");
                sheet.HideShowSheet(show, !show);
            }
            catch (Exception ex)
            {
                // The verb in the message follows the requested action; the error is then shown to
                // the user and logged.
                ErrorMessage errMsg = new ErrorMessage(String.Format("An error has occurred while trying to {0} the custom validation sheet. " + ErrorMessages.ContactSupport, show ? "show" : "hide"), ex.Message);
                errMsg.ShowDialog();
                new ErrorLog(ex, false);
            }
        }
        /// <summary>
        /// Runs a workbook macro by name. If the call throws, a message appears only when
        /// Functions.AreEventsEnabled returns false; otherwise the exception is dropped without
        /// notice.
        /// </summary>
        public void BrowseGLPath()
        {
            try
            {
                ExcelApp.Run("btnBrowseGL_Click");
            }
            catch
            {
                if (!Functions.AreEventsEnabled())
                {
                    ErrorMessage errMsg = new ErrorMessage(String.Format("{0}{1}", ErrorMessages.MacrosDisabled, ErrorMessages.ContactSupport), "");
                    errMsg.ShowDialog();
                }
            }
        }
        /// <summary>
        /// Same pattern as BrowseGLPath, for the macro btnBrowseCSV_Click.
        /// </summary>
        public void BrowseCSV()
        {
            try
            {
                ExcelApp.Run("btnBrowseCSV_Click");
            }
            catch
            {
                if (!Functions.AreEventsEnabled())
                {
                    ErrorMessage errMsg = new ErrorMessage(String.Format("{0}{1}", ErrorMessages.MacrosDisabled, ErrorMessages.ContactSupport), "");
                    errMsg.ShowDialog();
                }
            }
        }
        /// <summary>
        /// Same pattern as BrowseGLPath, for the macro btnBrowseRCSV_Click.
        /// </summary>
        public void BrowseCSVRev()
        {
            try
            {
                ExcelApp.Run("btnBrowseRCSV_Click");
            }
            catch
            {
                if (!Functions.AreEventsEnabled())
                {
                    ErrorMessage errMsg = new ErrorMessage(String.Format("{0}{1}", ErrorMessages.MacrosDisabled, ErrorMessages.ContactSupport), "");
                    errMsg.ShowDialog();
                }
            }
        }
        /// <summary>
        /// After the base handler runs, the edited range is matched against the named ranges in
        /// order, and only the first match acts.
        /// </summary>
        public void HandleSheetUpdate(Microsoft.Office.Interop.Excel.Range range)
        {
            try
            {
                base.HandleSheetUpdate(range);

                // Changing qSystem rebuilds the whole layout through UpdateForSystemType.
                if (CheckIntercept("qSystem", range)) //if they change system we need to update the workbook for new system type
                {
                    UpdateForSystemType();
                }
                else if (CheckIntercept("DefaultJournalSheet", range))
                {
                    // Any change to DefaultJournalSheet hands the work to
                    // DefaultJournalOptionSetter; nothing is passed to it from this sheet.
                    DefaultJournalOptionSetter jeSetter = new DefaultJournalOptionSetter();
                    jeSetter.SetDefaultJournalOption();                 
                }
                else if (CheckIntercept("rEmbedLink", range))
                {
                    //rHyperlinkOption is a workaround due to hide rows by name not supporting array ranges
                    HideShowRows("rHyperlinkOption", GetRangeValue("rEmbedLink") == "Embed", false);
                    // The note is shown every time the value is set to "Embed", including when it
                    // is set again to the same value.
                    if (GetRangeValue("rEmbedLink") == "Embed")
                        MessageBox.Show("Note: printing supporting docs with workpapers is not currently available with the Embed option.", "MELRILIX Workpapers", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else if (CheckIntercept("rSDLocation", range))
                {
                    // Each group is hidden unless rSDLocation equals its exact option text, so at
                    // most one group shows and any other value hides all three.
                    HideShowRows("rSDLocal",  GetRangeValue("rSDLocation") != "Local computer / network", false);
                    HideShowRows("rSDSharepoint", GetRangeValue("rSDLocation") != "Sharepoint / SuiteFiles", false);
                    HideShowRows("rSDFYI", GetRangeValue("rSDLocation") != "FYI", false);
                }
            }

            finally
            {
                // Switches events and screen updating back on, which also undoes the switch-off at
                // the start of UpdateForSystemType when it is reached from here.
                Functions.Events_ScreenUpdating(true);
            }
        }

        /// <summary>
        /// Go through the setup worksheet and rearrange / add / remove rows as appropriate for selected system type
        /// </summary>
        public void UpdateForSystemType()
        {
            try
            {
                // Turned off here but not turned back on in this method; the caller is expected to
                // restore it.
                Functions.Events_ScreenUpdating(false);
                // The B1 refresh rows and all sections are hidden before the switch, so each case
                // only needs to show what its system uses.
                EWSBaseSheet sheet = new EWSBaseSheet("B1");
                sheet.HideShowRows("rB1RefreshRows", true, false);
                HideAllSections();
                // A system value that matches no case leaves every section and the B1 refresh rows
                // hidden.
                switch (GetRangeValue("qSystem"))
                {


                    case "APS":
                        //Unhide rows for APS
                        HideShowRows("rDataSource", false, false);
                        HideShowRows("rCSVNormal", false, false);
                        HideShowRows("rD3GSTOther", false, false);

                        // These two cells get fixed text values for this system; the iFirm cases
                        // write "Input tax" and "Output tax" to the same cells instead.
                        SetRangeValue("1", "rD3GSTInput");
                        SetRangeValue("2", "rD3GSTOutput");
                        break;
                    case "MYOB AO":
                        HideShowRows("rDataSource", false, false);
                        HideShowRows("rCSVNormal", false, false);
                        HideShowRows("rReversing", false, false);
                        break;
                    case "MYOB AE (MAS)":                       
                    // Falls through from "MYOB AE (MAS)", so both values get identical handling.
                    case "Xero":
                        //only the amounts fields show
                        SetRangeValue("1", "rD3GSTInput");
                        SetRangeValue("2", "rD3GSTOutput");

                        HideShowRows("rDataSource", false, false);
                        HideShowRows("rCSVNormal", false, false);

                        // Shows again the B1 rows that were hidden at the start.
                        sheet.HideShowRows("rB1RefreshRows", false, false);
                        break;
                    // These two systems only set the GST values and show no sections.
                    case "Xero - API":
                    case "Reckon One":
                        SetRangeValue("1", "rD3GSTInput");
                        SetRangeValue("2", "rD3GSTOutput");
                        break;

                    // Shows only the site row; this row is not among those reset by
                    // HideAllSections.
                    case "MELRILIX iFirm":
                        HideShowRows("riFIrmSite", false, false);
                        break;

                    case "MELRILIX iFirm - CSV":
                    case "iFirm":
                        SetRangeValue("Input tax", "rD3GSTInput");
                        SetRangeValue("Output tax", "rD3GSTOutput");
                        HideShowRows("rCSVNormal", false, false);

                        sheet.HideShowRows("rB1RefreshRows", false, false);
                        break;
                    case "MYOB AO (new)":
                    case "MYOB AO (Common Ledger)":
                        HideShowRows("rMYOBSQLSource", false, false);
                        // The DSN field rows follow the saved rMYOBDSNOption value, hidden when it
                        // is "£", in the same way as the click toggle in HandleHyperlinkClick.
                        HideShowRows("rMYOBSQLDSNFields", GetRangeValue("rMYOBDSNOption") == "\u00A3", false);

                        HideShowRows("rCustomCSV", false, false);
                        HideShowRows("rCSVNormal", false, false);
                        break;
                    case "MYOB AE (Common Ledger)":
                        //only the amounts fields show
                        SetRangeValue("1", "rD3GSTInput");
                        SetRangeValue("2", "rD3GSTOutput");
                        HideShowRows("rDataSource", false, false);
                        HideShowRows("rCSVNormal", false, false);
                        
                        sheet.HideShowRows("rB1RefreshRows", false, false);
                        HideShowRows("rCustomCSV", false, false);
                        break;
                }

                // A non-empty site URL shows the iFirm site row whatever system is chosen.
                if (GetRangeValue("iFirmSiteURL") != "")//local anywhere override
                    HideShowRows("riFIrmSite", false, false);

                // Refreshes the ribbon for the Setup sheet after the layout change.
                AddinModule.CurrentInstance.wsWorkpapers.thisRibbon.CheckRibbon("Setup");

            }
            catch (Exception ex)
            {
                // Any failure while rearranging is shown to the user and logged rather than
                // thrown, so earlier steps stay applied.
                ErrorMessage errMsg = new ErrorMessage("An error has occurred while trying to update the workbook for the chosen system type. " + ErrorMessages.ContactSupport, ex.Message);
                errMsg.ShowDialog();
                new ErrorLog(ex, false);
            }
        }
        /// <summary>
        /// Hide all those blank headers - may be unhidden by function later
        /// </summary>
        private void HideAllSections()
        {
            //we don't use range update because this isn't actually an update - we're working on the sheet copy in memory
            HideShowRows("rDataSource", true, false);
            // Only these six groups are reset; rows such as riFIrmSite, rMYOBSQLDSNFields and the
            // supporting-document groups keep whatever state they already had.
            HideShowRows("rCSVNormal", true, false);
            HideShowRows("rReversing", true, false);
            HideShowRows("rD3GSTOther", true, false);
            HideShowRows("rMYOBSQLSource", true, false);
            HideShowRows("rCustomCSV", true, false);
        }
        #endregion
    }
}
