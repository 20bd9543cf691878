/*
 * Backs the roll-forward dialog: the user picks last year's workbook with Browse, ticks which
 * schedules to bring across, and runs Import to copy them into the active workbook. Import opens
 * the chosen file alongside the active one and asks a macro in the active workbook for the old
 * file's version. It then hands each ticked sheet name to one RollForwardSheetManager, while
 * custom sheets and settings are handled by their own classes. The bound check-box flags and
 * BrowsePath are the shared state, and ImportCommand's can-execute test reads them to decide
 * whether Import is available. CurrentForm must be assigned by the hosting form before Cancel or
 * Import runs, because both close it.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;
using System.Windows.Forms;
using System.Data;
using System.Linq;
using System.Dynamic;

namespace LorraRex
{
    /// <summary>
    /// View-model bound by the dialog; every property setter raises PropertyChanged only when the
    /// value actually changes, so a redundant set causes no refresh.
    /// </summary>
    public class RollForwardVM : INotifyPropertyChanged
    {
        #region Declarations

        /// <summary>
        /// Captured once in the constructor and used for the cursor and DisplayAlerts; the workbook
        /// lookups in Import go through AddinModule.CurrentInstance.ExcelApp again.
        /// </summary>
        Microsoft.Office.Interop.Excel._Application ExcelApp;

        /// <summary>
        /// Full path of the source workbook; it stays null until Browse gets an OK from the file
        /// dialog, and while it is null ImportCommand stays disabled.
        /// </summary>
        private string browsePath;
        /// <summary>
        /// Command instances are built lazily by their property getters the first time they are
        /// read, then reused.
        /// </summary>
        private ICommand browse;
        private ICommand import;
        private ICommand cancel;

        private string formHeading;
        private string headingImage;

        /// <summary>
        /// One flag per schedule sheet; each true flag makes Import roll that sheet forward by
        /// name.
        /// </summary>
        private bool importA1;
        private bool importA4;
        private bool importCF;
        private bool importF1;
        private bool importH1;
        private bool importI1;
        private bool importI2;
        private bool importN1;
        private bool importN2;
        private bool importO1;
        private bool importP1;
        private bool importP2;
        private bool importQ2;
        private bool importQ3;
        private bool importQ4;
        private bool importR;
        private bool importV1;
        private bool importV2;
        private bool importV2a;
        private bool importCustom;
        /// <summary>
        /// Passed to the manager's constructor and to almost every sheet copy as the
        /// supporting-documents flag.
        /// </summary>
        private bool importSD;
        /// <summary>
        /// Comes from the constructor argument, while importValidationPoints is never set in the
        /// constructor and so starts false.
        /// </summary>
        private bool importSettings;
        private bool importValidationPoints;

        #endregion

        #region Constructors

        /// <summary>
        /// Every schedule flag starts ticked, so the default run takes everything; only the
        /// settings choice is left to the caller.
        /// </summary>
        public RollForwardVM(bool _importSettings)
        {
            FormHeading = "Roll Forward Workpapers";
            HeadingImage = "/MELRILIX Workpapers;component/Images/rollover_icon.png";
            // Taken from the running add-in so the dialog works in the same Excel session as the
            // workbook the user has open.
            ExcelApp = AddinModule.CurrentInstance.ExcelApp;

            ImportA1 = true;
            ImportA4 = true;
            ImportCF = true;
            ImportF1 = true;
            ImportH1 = true;
            ImportI1 = true;
            ImportI2 = true;
            ImportN1 = true;
            ImportN2 = true;
            ImportO1 = true;
            ImportP1 = true;
            ImportP2 = true;
            ImportQ2 = true;
            ImportQ3 = true;
            ImportQ4 = true;
            ImportR = true;
            ImportV1 = true;
            ImportV2 = true;
            ImportV2a = true;
            ImportCustom = true;
            ImportSD = true;

            ImportSettings = _importSettings;
        } 

        #endregion

        #region Properties

        /// <summary>
        /// Host window for this view-model; Cancel and the end of a successful Import both call
        /// Close on it, so it must be set before either runs.
        /// </summary>
        public System.Windows.Forms.Form CurrentForm { get; set; }

        /// <summary>
        /// The same pattern repeats for every flag below: store the value, then notify with the
        /// property's exact name, which is what WPF bindings match against.
        /// </summary>
        public bool ImportA1
        {
            get { return importA1; }
            set
            {
                if (value != importA1)
                {
                    importA1 = value;
                    this.NotifyPropertyChanged("ImportA1");
                }
            }
        }

        public bool ImportA4
        {
            get { return importA4; }
            set
            {
                if (value != importA4)
                {
                    importA4 = value;
                    this.NotifyPropertyChanged("ImportA4");
                }
            }
        }

        public bool ImportCF
        {
            get { return importCF; }
            set
            {
                if (value != importCF)
                {
                    importCF = value;
                    this.NotifyPropertyChanged("ImportCF");
                }
            }
        }

        public bool ImportF1
        {
            get { return importF1; }
            set
            {
                if (value != importF1)
                {
                    importF1 = value;
                    this.NotifyPropertyChanged("ImportF1");
                }
            }
        }

        public bool ImportH1
        {
            get { return importH1; }
            set
            {
                if (value != importH1)
                {
                    importH1 = value;
                    this.NotifyPropertyChanged("ImportH1");
                }
            }
        }

        public bool ImportI1
        {
            get { return importI1; }
            set
            {
                if (value != importI1)
                {
                    importI1 = value;
                    this.NotifyPropertyChanged("ImportI1");
                }
            }
        }

        public bool ImportI2
        {
            get { return importI2; }
            set
            {
                if (value != importI2)
                {
                    importI2 = value;
                    this.NotifyPropertyChanged("ImportI2");
                }
            }
        }

        public bool ImportN1
        {
            get { return importN1; }
            set
            {
                if (value != importN1)
                {
                    importN1 = value;
                    this.NotifyPropertyChanged("ImportN1");
                }
            }
        }

        public bool ImportN2
        {
            get { return importN2; }
            set
            {
                if (value != importN2)
                {
                    importN2 = value;
                    this.NotifyPropertyChanged("ImportN2");
                }
            }
        }

        public bool ImportO1
        {
            get { return importO1; }
            set
            {
                if (value != importO1)
                {
                    importO1 = value;
                    this.NotifyPropertyChanged("ImportO1");
                }
            }
        }

        public bool ImportP1
        {
            get { return importP1; }
            set
            {
                if (value != importP1)
                {
                    importP1 = value;
                    this.NotifyPropertyChanged("ImportP1");
                }
            }
        }

        public bool ImportP2
        {
            get { return importP2; }
            set
            {
                if (value != importP2)
                {
                    importP2 = value;
                    this.NotifyPropertyChanged("ImportP2");
                }
            }
        }

        public bool ImportQ2
        {
            get { return importQ2; }
            set
            {
                if (value != importQ2)
                {
                    importQ2 = value;
                    this.NotifyPropertyChanged("ImportQ2");
                }
            }
        }

        public bool ImportQ3
        {
            get { return importQ3; }
            set
            {
                if (value != importQ3)
                {
                    importQ3 = value;
                    this.NotifyPropertyChanged("ImportQ3");
                }
            }
        }

        public bool ImportQ4
        {
            get { return importQ4; }
            set
            {
                if (value != importQ4)
                {
                    importQ4 = value;
                    this.NotifyPropertyChanged("ImportQ4");
                }
            }
        }

        public bool ImportR
        {
            get { return importR; }
            set
            {
                if (value != importR)
                {
                    importR = value;
                    this.NotifyPropertyChanged("ImportR");
                }
            }
        }

        public bool ImportV1
        {
            get { return importV1; }
            set
            {
                if (value != importV1)
                {
                    importV1 = value;
                    this.NotifyPropertyChanged("ImportV1");
                }
            }
        }

        public bool ImportV2
        {
            get { return importV2; }
            set
            {
                if (value != importV2)
                {
                    importV2 = value;
                    this.NotifyPropertyChanged("ImportV2");
                }
            }
        }

        public bool ImportV2a
        {
            get { return importV2a; }
            set
            {
                if (value != importV2a)
                {
                    importV2a = value;
                    this.NotifyPropertyChanged("ImportV2a");
                }
            }
        }

        public bool ImportCustom
        {
            get { return importCustom; }
            set
            {
                if (value != importCustom)
                {
                    importCustom = value;
                    this.NotifyPropertyChanged("ImportCustom");
                }
            }
        }

        public bool ImportSD
        {
            get { return importSD; }
            set
            {
                if (value != importSD)
                {
                    importSD = value;
                    this.NotifyPropertyChanged("ImportSD");
                }
            }
        }

        public bool ImportSettings
        {
            get { return importSettings; }
            set
            {
                if (value != importSettings)
                {
                    importSettings = value;
                    this.NotifyPropertyChanged("ImportSettings");
                }
            }
        }

        /// <summary>
        /// Not part of ImportCommand's can-execute test, so it only changes what Import does once
        /// the path and another flag have enabled the command.
        /// </summary>
        public bool ImportValidationPoints
        {
            get { return importValidationPoints; }
            set
            {
                if (value != importValidationPoints)
                {
                    importValidationPoints = value;
                    this.NotifyPropertyChanged("ImportValidationPoints");
                }
            }
        }

        /// <summary>
        /// Image source for the dialog header, written in WPF's assembly component-path form.
        /// </summary>
        public string HeadingImage
        {
            get { return this.headingImage; }
            set
            {
                if (value != this.headingImage)
                {
                    this.headingImage = value;
                    this.NotifyPropertyChanged("HeadingImage");
                }
            }
        }

        public string FormHeading
        {
            get { return this.formHeading; }
            set
            {
                if (value != this.formHeading)
                {
                    this.formHeading = value;
                    this.NotifyPropertyChanged("FormHeading");
                }
            }
        }

        /// <summary>
        /// Browse is always available, because its predicate returns true unconditionally.
        /// </summary>
        public ICommand BrowseCommand
        {
            get
            {
                if (this.browse == null)
                {
                    this.browse = new RelayCommand(param => this.Browse(), param => true);
                }
                return this.browse;
            }
        }

        public ICommand ImportCommand
        {
            get
            {
                if (this.import == null)
                {
                    // Enabled only when a source path has been chosen and at least one schedule or
                    // custom-sheet flag is ticked; ImportSD, ImportSettings and
                    // ImportValidationPoints don't count toward this, so ticking only those leaves
                    // Import disabled.
                    this.import = new RelayCommand(param => this.Import(), param => (BrowsePath != null && (
                                                                                     ImportA1 || ImportA4 || ImportCF 
                                                                                     || ImportCF || ImportF1 || ImportH1 
                                                                                     || ImportI1 || ImportI2 || ImportN1 
                                                                                     || ImportN2 || ImportO1 || ImportP1 
                                                                                     || ImportP2 || ImportQ2 || ImportQ3 
                                                                                     || ImportQ4 || ImportR || ImportV1 
                                                                                     || ImportV2 || ImportV2a || ImportCustom)));
                }
                return this.import;
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                if (this.cancel == null)
                {
                    this.cancel = new RelayCommand(param => this.Cancel(), param => true);
                }
                return this.cancel;
            }
        }

        /// <summary>
        /// Closes the host form without opening or changing any workbook.
        /// </summary>
        public void Cancel()
        {
            CurrentForm.Close();
        }

        /// <summary>
        /// Set by Browse or by a binding; any non-null value satisfies ImportCommand's path check,
        /// and the file is only opened when Import runs.
        /// </summary>
        public string BrowsePath
        {
            get { return this.browsePath; }
            set
            {
                if (value != this.browsePath)
                {
                    this.browsePath = value;
                    this.NotifyPropertyChanged("BrowsePath");
                }
            }
        }

        /// <summary>
        /// Shows a file picker filtered to four Excel workbook extensions; only an OK result
        /// overwrites BrowsePath, so cancelling keeps the earlier choice.
        /// </summary>
        public void Browse()
        {
            try
            {
                OpenFileDialog dlgOpenFile = new OpenFileDialog();
                dlgOpenFile.Filter = "Excel files |*.xls;*.xlsb;*.xlsx;*.xlsm";

                if (dlgOpenFile.ShowDialog() == DialogResult.OK)
                {
                    string filePath = dlgOpenFile.FileName;
                    this.BrowsePath = filePath;
                }
            }
            catch (Exception ex)
            {
                // Any failure is shown to the user with the full exception text and then logged,
                // without being rethrown.
                var w = new ErrorMessage("An error has occurred while trying to browse. " + ErrorMessages.ContactSupport, ex.ToString());
                w.ShowDialog();
                new ErrorLog(ex, false);
            }
        }

        /// <summary>
        /// Runs the whole roll-forward in one pass with screen updating off and a wait cursor, in a
        /// fixed order: version check, Workbench, ticked schedules, custom sheets, settings, error
        /// report, then closing and cleanup.
        /// </summary>
        public void Import()
        {
            // Declared outside the try so the finally block can release whichever COM objects were
            // obtained before a failure.
            Microsoft.Office.Interop.Excel.Workbook oldWB = null;
            Microsoft.Office.Interop.Excel.Workbook newWB = null;
            Microsoft.Office.Interop.Excel.Worksheet wsWorkbench = null;

            try
            {
                // Switched off first; the finally block always switches it back on, including
                // after the early return below.
                Functions.Events_ScreenUpdating(false);
                ExcelApp.Cursor = XlMousePointer.xlWait;

                // The active workbook must be captured before the source file is opened, because
                // opening a workbook in Excel makes that workbook the active one.
                newWB = AddinModule.CurrentInstance.ExcelApp.ActiveWorkbook;
                oldWB = AddinModule.CurrentInstance.ExcelApp.Workbooks.Open(BrowsePath);

                // First, check what version the workbook you're getting information from
                var versionMacro = string.Format("'{0}'!GetWorkbookVersion", newWB.Name);
                // Runs the GetWorkbookVersion macro stored in the current workbook, passing the
                // source workbook as its argument; the workbook name is quoted so names containing
                // spaces still resolve.
                int version = AddinModule.CurrentInstance.ExcelApp.Run(versionMacro, oldWB);

                // A result of -1 stops the run before any sheet is touched and closes the source
                // workbook; the return still passes through finally, so screen updating,
                // calculation mode and the cursor are restored and the COM references are released.
                if (version == -1)
                {
                    oldWB.Close(false, Type.Missing, Type.Missing);
                    MessageBox.Show("Import failed.  Check that the file you are importing from is closed and has a different name to this workbook.  Otherwise, check that the file you are importing from is a valid MELRILIX workpaper file.", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }

                // One manager serves every sheet below, and its ErrorMessage is read only once,
                // after all selected steps have run.
                var rsmWb = new RollForwardSheetManager(newWB, oldWB, version, ImportSD);
                // Workbench is always rolled forward, whatever is ticked, and before any schedule.
                rsmWb.RollSheetForward("Workbench", ImportSD);

                if (ImportValidationPoints)
                {
                    // Validation points are always copied without supporting documents, regardless
                    // of ImportSD.
                    rsmWb.RollSheetForward("Custom Validation Points", false);
                }

                if (ImportA1)
                {
                    rsmWb.RollSheetForward("A1", ImportSD);
                }
                if (ImportA4)
                {
                    rsmWb.RollSheetForward("A4", ImportSD);
                }
                if (ImportCF)
                {
                    rsmWb.RollSheetForward("CF", ImportSD);
                }
                if (ImportF1)
                {
                    rsmWb.RollSheetForward("F1", ImportSD);
                }
                if (ImportH1)
                {
                    rsmWb.RollSheetForward("H1", ImportSD);
                }
                if (ImportI1)
                {
                    rsmWb.RollSheetForward("I1", ImportSD);
                }
                if (ImportI2)
                {
                    rsmWb.RollSheetForward("I2", ImportSD);
                }
                if (ImportN1)
                {
                    rsmWb.RollSheetForward("N1", ImportSD);
                }
                if (ImportN2)
                {
                    rsmWb.RollSheetForward("N2", ImportSD);
                }
                if (ImportO1)
                {
                    rsmWb.RollSheetForward("O1", ImportSD);
                }
                if (ImportP1)
                {
                    rsmWb.RollSheetForward("P1", ImportSD);
                }
                if (ImportP2)
                {
                    rsmWb.RollSheetForward("P2", ImportSD);
                }
                if (ImportQ2)
                {
                    rsmWb.RollSheetForward("Q2", ImportSD);
                }
                if (ImportQ3)
                {
                    rsmWb.RollSheetForward("Q3", ImportSD);
                }
                if (ImportQ4)
                {
                    rsmWb.RollSheetForward("Q4", ImportSD);
                }
                if (ImportR)
                {
                    rsmWb.RollSheetForward("R", ImportSD);
                    // Ticking R also brings across the Land Rich Entities sheet, again without
                    // supporting documents.
                    rsmWb.RollSheetForward("Land Rich Entities", false);
                }
                if (ImportV1)
                {
                    rsmWb.RollSheetForward("V1", ImportSD);
                }
                if (ImportV2)
                {
                    rsmWb.RollSheetForward("V2", ImportSD);
                }
                if (ImportV2a)
                {
                    rsmWb.RollSheetForward("V2a", ImportSD);
                }
                if (ImportCustom)
                {
                    // Custom sheets are copied by RollForwardCustom working on the same two
                    // workbooks, not by name through the sheet manager.
                    var rfcWB = new RollForwardCustom(newWB, oldWB);
                    rfcWB.RollForward(ImportSD);
                }

                if (ImportSettings)
                {
                    // Excel prompts are suppressed while settings are pulled from the old workbook
                    // and switched back on straight after (and in finally when the import throws).
                    ExcelApp.DisplayAlerts = false;
                    var importSettings = new ImportSettings(false);
                    importSettings.OldWorkbook = oldWB;
                    importSettings.ImportSettingsNewVersion();
                    ExcelApp.DisplayAlerts = true;
                }

                // Error message

                if (rsmWb.ErrorMessage != "" && rsmWb.ErrorMessage != null)
                {
                    // Sheet failures recorded by the manager are reported together in one message;
                    // nothing already copied is undone, and the dialog still closes afterward.
                    MessageBox.Show(string.Format("An Error occurred during the import for the following sheet(s): \r\n\r\n{0}\r\n" + ErrorMessages.ContactSupport, rsmWb.ErrorMessage), "",
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }

                // The order matters: the dialog closes, the source workbook closes without saving,
                // and only then is the current workbook activated so Workbench can be selected in
                // it.
                CurrentForm.Close();
                oldWB.Close(false, Type.Missing, Type.Missing);
                newWB.Activate();

                wsWorkbench = (Microsoft.Office.Interop.Excel.Worksheet)newWB.Sheets["Workbench"];
                wsWorkbench.Select();
            }
            catch (Exception ex)
            {
                // The source workbook is closed unsaved first. When events are reported off, the
                // failure is put down to disabled macros and shown without exception detail or
                // logging; otherwise the full exception is shown and logged.
                try { oldWB?.Close(false, Type.Missing, Type.Missing); } catch { }
                if (!Functions.AreEventsEnabled())
                {
                    var w = new ErrorMessage(ErrorMessages.MacrosDisabled + ErrorMessages.ContactSupport, "");
                    w.ShowDialog();
                }
                else
                {
                    var w = new ErrorMessage("An error has occurred while trying to roll forward data into this workbook. " + ErrorMessages.ContactSupport, ex.ToString());
                    w.ShowDialog();
                    new ErrorLog(ex, false);
                }
            }
            finally
            {
                // Turn screen updating back on
                Functions.Events_ScreenUpdating(true);
                ExcelApp.DisplayAlerts = true;

                // Process calculation values in case any changes were made
                AddinModule.CurrentInstance.ExcelApp.Calculation = XlCalculation.xlCalculationAutomatic;

                // Turn mouse pointer back to normal
                ExcelApp.Cursor = XlMousePointer.xlDefault;

                // Release objects from memory
                if (wsWorkbench != null)
                {
                    // ReleaseComObject drops this code's runtime-callable-wrapper references so
                    // Excel isn't held by lingering proxies; the null checks cover a failure
                    // partway through.
                    Marshal.ReleaseComObject(wsWorkbench);
                }
                if (newWB != null)
                {
                    Marshal.ReleaseComObject(newWB);
                }
                if (oldWB != null)
                {
                    Marshal.ReleaseComObject(oldWB);
                }
            }
        }

        #endregion

        #region INotifyPropertyChanged (Properties) Members
        /// <summary>
        /// Raised when a property on this object has a new value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises this object's PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">The property that has a new value.</param>
        private void NotifyPropertyChanged(String propertyName)
        {
            if (this.PropertyChanged != null)
            {
                // Checks for subscribers first, because invoking an event that has no handlers
                // attached would throw.
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
