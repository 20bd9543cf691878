using System;
using System.Linq;
using LorraRex;
using System.ComponentModel;
using System.Windows.Input;
using System.Runtime.InteropServices;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;

namespace LorraRex
{
    public class JournalUploadVM : INotifyPropertyChanged
    {
        private string sysType = "";
        public Microsoft.Office.Interop.Excel._Application ExcelApp;

        EWSBaseSheet Setup;

        private Microsoft.Office.Interop.Excel.Worksheet jSheet;

        /// <summary>
        /// Worksheet object for Journals sheet
        /// jsheet, is not done as a property, to allow it to be disposed correctly without triggering 
        /// the setter when a new sheet is retrieved
        /// </summary>
        public Microsoft.Office.Interop.Excel.Worksheet JSheet
        {
            get
            {
                return jSheet;
            }
            set
            {
                if (jSheet != null)
                {
                    Marshal.ReleaseComObject(jSheet);
                }
                jSheet = value;
            }
        }

        /// <summary>
        /// The current form that this viewmodel will close
        /// a Form will be used to house the view containing this UserControl.XAML file.
        /// </summary>
        public Form CurrentForm { get; set; }

        public bool Cancelled { get; private set; }

        string headingImage;
        public string HeadingImage
        {
            get
            {
                return headingImage;
            }
            set
            {
                if (value != headingImage)
                {
                    headingImage = value;
                    NotifyPropertyChanged("HeadingImage");
                }
            }
        }

        string formHeading;
        public string FormHeading
        {
            get
            {
                return formHeading;
            }
            set
            {
                if (value != formHeading)
                {
                    formHeading = value;
                    NotifyPropertyChanged("FormHeading");
                }
            }
        }

        string selectedJournalFrom;
        public string SelectedJournalFrom
        {
            get
            {
                return selectedJournalFrom;
            }
            set
            {
                if (value != selectedJournalFrom)
                {
                    selectedJournalFrom = value;
                    NotifyPropertyChanged("SelectedJournalFrom");

                }
            }
        }

        ObservableCollection<string> journalNosFrom;
        public ObservableCollection<string> JournalNosFrom
        {
            get
            {
                return journalNosFrom;
            }
            set
            {
                if (value != journalNosFrom)
                {
                    journalNosFrom = value;
                    NotifyPropertyChanged("JournalNosFrom");
                }
            }
        }

        string selectedJournalTo;
        public string SelectedJournalTo
        {
            get
            {
                return selectedJournalTo;
            }
            set
            {
                if (value != selectedJournalTo)
                {
                    selectedJournalTo = value;
                    NotifyPropertyChanged("SelectedJournalTo");

                }
            }
        }

        ObservableCollection<string> journalNosTo;
        public ObservableCollection<string> JournalNosTo
        {
            get
            {
                return journalNosTo;
            }
            set
            {
                if (value != journalNosTo)
                {
                    journalNosTo = value;
                    NotifyPropertyChanged("JournalNosTo");
                }
            }
        }

        string cSVFilePath;
        public string CSVFilePath
        {
            get
            {
                return cSVFilePath;
            }
            set
            {
                if (value != cSVFilePath)
                {
                    cSVFilePath = value;
                    NotifyPropertyChanged("CSVFilePath");

                }
            }
        }

        string reversingFilePath;
        public string ReversingFilePath
        {
            get
            {
                return reversingFilePath;
            }
            set
            {
                if (value != reversingFilePath)
                {
                    reversingFilePath = value;
                    NotifyPropertyChanged("ReversingFilePath");

                }
            }
        }

        bool cSVExport;
        public bool CSVExport
        {
            get
            {
                return cSVExport;
            }
            set
            {
                if (value != cSVExport)
                {
                    cSVExport = value;
                    NotifyPropertyChanged("CSVExport");
                }
            }
        }

        bool canReverse;
        public bool CanReverse
        {
            get
            {
                return canReverse;
            }
            set
            {
                if (value != canReverse)
                {
                    canReverse = value;
                    NotifyPropertyChanged("CanReverse");
                }
            }
        }

        bool createReversing;
        public bool CreateReversing
        {
            get
            {
                return createReversing;
            }
            set
            {
                if (value != createReversing)
                {
                    createReversing = value;
                    NotifyPropertyChanged("CreateReversing");
                }
            }
        }

        bool isCCHiFIrm;
        public bool IsCCHiFIrm
        {
            get
            {
                return isCCHiFIrm;
            }
            set
            {
                if (value != isCCHiFIrm)
                {
                    isCCHiFIrm = value;
                    NotifyPropertyChanged("IsCCHiFIrm");
                }
            }
        }

        bool enableJnlNoCombos;
        public bool EnableJnlNoCombos
        {
            get
            {
                return enableJnlNoCombos;
            }
            set
            {
                if (value != enableJnlNoCombos)
                {
                    enableJnlNoCombos = value;
                    NotifyPropertyChanged("EnableJnlNoCombos");
                }
            }
        }
        public JournalUploadVM()
        {
            FormHeading = "Journal upload";
            HeadingImage = "/MELRILIX Workpapers;component/Images/cloud-computing.png";

            ExcelApp = AddinModule.CurrentInstance.ExcelApp;

            JSheet = ExcelApp.ActiveSheet;
            // get excel setup sheet
            Setup = new EWSBaseSheet("Setup");

            // Get system type for setup
            sysType = Setup.GetRangeValue("qSystem");

            EnableJnlNoCombos = false;

            SetSystemOptions();
            SetJournalNumbers();
        }

        /// <summary> 
        /// Finalizer to release resources. 
        /// Since we are not objects from classes implementing IDisposable, 
        /// we therefore use the Finalizer to release objects from memory.  
        /// All object created by Excel Auto Everything are destroyed.  
        /// </summary> 
        ~JournalUploadVM()
        {
            if (jSheet != null)
            {
                Marshal.ReleaseComObject(jSheet);
            }
        }

        ICommand upload;
        public ICommand UploadCommand
        {
            get
            {
                if (upload == null)
                {
                    upload = new RelayCommand(param => this.Upload(), (param) => true);
                }
                return upload;
            }
        }

        JournalOption uploadSelection;
        public JournalOption UploadSelection
        {
            get
            {
                return uploadSelection;
            }
            set
            {
                if (value != uploadSelection)
                {
                    uploadSelection = value;
                    EnableJnlNoCombos = value == JournalOption.Select;
                    NotifyPropertyChanged("UploadSelection");
                }
            }
        }

        public enum JournalOption
        {
            All,
            Select
        }

        ICommand journalSelectChange;
        public ICommand JournalSelectChangeCommand
        {
            get
            {
                if (journalSelectChange == null)
                {
                    journalSelectChange = new RelayCommand(param => this.ChangeJournalOptionSelection(param), (param) => param != null);
                }
                return journalSelectChange;
            }
        }

        private void SetSystemOptions()
        {
            switch (sysType)
            {
                case ("Xero - API"):
                case ("Reckon One"):
                    CSVExport = false;
                    IsCCHiFIrm = false;
                    break;
                case ("MELRILIX iFirm"):
                    CSVExport = false;
                    IsCCHiFIrm = true;
                    break;
                case ("MYOB AO"):
                case ("APS"):
                    CSVExport = true;
                    CanReverse = true;
                    IsCCHiFIrm = false;
                    CSVFilePath = Setup.GetRangeValue("CSVPath");
                    ReversingFilePath = Setup.GetRangeValue("ReverseCSVPath");
                    if (CSVFilePath == "")
                    {
                        MessageBox.Show("Select a path for CSV export on the Setup sheet");
                        Cancel();
                        break;
                    }
                    break;
                default:
                    CSVExport = true;
                    CanReverse = false;
                    IsCCHiFIrm = false;
                    CSVFilePath = Setup.GetRangeValue("CSVPath");
                    if (CSVFilePath == "")
                    {
                        MessageBox.Show("Select a path for CSV export on the Setup sheet");
                        Cancel();
                    }
                    break;
            }
        }

        /// <summary>
        /// Virtual method for using Moq and MSTest
        /// </summary>
        public virtual void SetJournalNumbers()
        {
            Microsoft.Office.Interop.Excel.Range jnlRange = null;
            Microsoft.Office.Interop.Excel.Range lastPostedRange = null;
            Microsoft.Office.Interop.Excel.WorksheetFunction fxApp = null;

            try
            {
                // Get last journal no. from the journalnos range
                jnlRange = jSheet.Range["rJournalNos"];
                fxApp = ExcelApp.WorksheetFunction;
                double maxNo = fxApp.Max(jnlRange);
                // Get last journal no. closed from the lastPosted range
                lastPostedRange = jSheet.Range["rLastPosted"];
                double closedNo = (lastPostedRange.Value2 == null) ? 0 : lastPostedRange.Value2;
                switch (jSheet.Name)
                {
                    case "D1":
                        if (closedNo < 1000)
                            closedNo = 999;
                        break;
                    case "D2":
                        if (closedNo < 2000)
                            closedNo = 1999;
                        break;
                    case "D3":
                        if (closedNo < 3000)
                            closedNo = 2999;
                        break;
                }
                // Check if last closed is the same as (or past) last journal number
                if ((closedNo >= maxNo) || (maxNo == 0))
                {
                    Cancel();
                    return;
                }
                // Populate from journals from the difference between last journal number and last closed no.
                // include an open journal from no
                ObservableCollection<string> fromList = new ObservableCollection<string>();
                ObservableCollection<string> toList = new ObservableCollection<string>();

                fromList.Add((closedNo + 1).ToString());
                // Populate from journals from one after closed no.
                for (int i = (int)(closedNo + 1); i <= (int)maxNo; i++)
                {
                    toList.Add(i.ToString());
                }

                JournalNosFrom = fromList;
                JournalNosTo = toList;
                // Set default from num to first open journal to ensure that session starts uploading from the first open journal
                SelectedJournalFrom = JournalNosFrom[0];
                SelectedJournalTo = JournalNosTo[JournalNosTo.Count - 1];
            }
            finally
            {
                // check for null value of the range before using
                if (jnlRange != null)
                {
                    Marshal.ReleaseComObject(jnlRange);
                }
                if (lastPostedRange != null)
                {
                    Marshal.ReleaseComObject(lastPostedRange);
                }
                if (fxApp != null)
                {
                    Marshal.ReleaseComObject(fxApp);
                }
            }
        }

        private void ChangeJournalOptionSelection(object parameter)
        {
            UploadSelection = ((string)parameter == "All") ? JournalOption.All : JournalOption.Select;
        }

        PostOption ledgerPostingOption;
        public PostOption LedgerPostingOption
        {
            get
            {
                return ledgerPostingOption;
            }
            set
            {
                if (value != ledgerPostingOption)
                {
                    ledgerPostingOption = value;
                    NotifyPropertyChanged("LedgerPostingOption");
                }
            }
        }

        public enum PostOption
        {
            Ledger,
            Draft
        }

        ICommand ledgerPostingOptionChange;
        public ICommand LedgerPostingOptionChangeCommand
        {
            get
            {
                if (ledgerPostingOptionChange == null)
                {
                    ledgerPostingOptionChange = new RelayCommand(param => this.ChangeLedgerPostingOptionSelection(param), (param) => param != null);
                }
                return ledgerPostingOptionChange;
            }
        }

        private void ChangeLedgerPostingOptionSelection(object parameter)
        {
            LedgerPostingOption = ((string)parameter == "Ledger") ? PostOption.Ledger : PostOption.Draft;
        }

        /// <summary>
        /// Abstraction of user control UI events and processes, used to safeguard failure from UI events
        /// </summary>
        /// <param name="jnlFrom"></param>
        /// <param name="jnlTo"></param>
        public void UploadJournalsToWeb(int jnlFrom, int jnlTo)
        {
            try
            {
                Base_Jnl_Upload webJnlUpload;
                switch (sysType)
                {
                    case "Reckon One":
                        webJnlUpload = new R_Jnl_Upload(JSheet.Name, jnlFrom, jnlTo);
                        break;
                    case "MELRILIX iFirm":
                        webJnlUpload = new IFirm_Jnl_Upload(JSheet.Name, jnlFrom, jnlTo);
                        break;
                    default:
                        webJnlUpload = new X_Jnl_Upload(JSheet.Name, jnlFrom, jnlTo);
                        break;
                }
                int lastJnlPosted = webJnlUpload.UploadJournals((LedgerPostingOption == PostOption.Ledger), true);
                if (lastJnlPosted > 0)
                {
                    SetLastJournalPosted(lastJnlPosted);
                }
                Cancel();
            }
            catch (Exception ex)
            {
                new ErrorLog(ex, false);
            }
        }

        /// <summary>
        /// Handles any CSV journal upload
        /// </summary>
        /// <param name="jnlFrom">From Journal number index of lkJournalNumbers</param>
        /// <param name="jnlTo">To Journal number index of lkJournalNumbers</param>
        public void UploadJournalsToCSV(int jnlFrom, int jnlTo)
        {
            try
            {
                BaseCSVJnl csvJnl = null;
                switch (sysType)
                {
                    case ("MYOB AO"):
                        csvJnl = new myobaoCSVJnl(JSheet);
                        break;
                    case ("MYOB AO (new)"):
                    case ("MYOB AO (Common Ledger)"):
                    case ("MYOB AE (Common Ledger)"):
                        csvJnl = new myobAONewCSVJnl(JSheet);
                        break;
                    case ("APS"):
                        csvJnl = new apsCSVJnl(JSheet);
                        break;
                    case ("MELRILIX iFirm - CSV"):
                    case ("iFirm"):
                        csvJnl = new iFirmCSVJnl(JSheet);
                        break;
                    case ("MYOB AE (MAS)"):
                        csvJnl = new myobaeCSVJnl(JSheet);
                        break;
                    case ("Xero"):
                        csvJnl = new xeroCSVJnl(JSheet);
                        break;
                }
                // get csv path from Setup sheet
                csvJnl.JnlFrom = jnlFrom;
                csvJnl.JnlTo = jnlTo;
                csvJnl.CSVPath = CSVFilePath;
                Functions.Events_ScreenUpdating(false);

                // call method in journal upload that hands off journal sheet to edit and save files
                if (UploadJournals(csvJnl))
                {
                    SetLastJournalPosted(jnlTo);
                }
                return;
            }
            catch (Exception ex)
            {
                ErrorMessage err = new ErrorMessage("An error has occurred while trying to upload this journal sheet. " + ErrorMessages.ContactSupport, ex.Message);
                err.ShowDialog();
                new ErrorLog(ex, false);
            }
            finally
            {
                Cancel();
                Functions.Events_ScreenUpdating(true);
            }
            return;
        }

        /// <summary>
        /// Handles the upload of a journal sheet, no Reversing sheet
        /// </summary>
        /// <param name="csvJnl">The journal sheet object being uploaded</param>
        public bool SingleUpload(BaseCSVJnl csvJnl)
        {
            //// open the journal sheet for copy to disk, use callback to return Save path of 
            //// journal file. Once journal file is ready, copy the file to excel as a work csv file
            csvJnl.CopyCSVFile();
            //// arrange the columns in the worksheet in the order that is required in the csv file
            csvJnl.ArrangeCSV();
            //// check if the debits and credits are in balance, and no accounts are missing
            if (csvJnl.CheckBalance())
            {
                //// save worksheet as .csv
                csvJnl.SaveWorkbook();
                //// set IsReversing to True
                if (csvJnl.Reversing)
                {
                    csvJnl.SetReversingIndicator();
                }
                return true;
            }
            //// not in balance, no file save
            return false;
        }

        /// <summary>
        /// Virtual for Moq and MSTest
        /// </summary>
        public virtual void SetLastJournalPosted(int jnlTo)
        {
            Microsoft.Office.Interop.Excel.Range lastPosted = null;
            try
            {
                //// set EnableEvents back to True
                Functions.Events_ScreenUpdating(true);
                ////set lastposted flag with new value for from this upload
                lastPosted = jSheet.Range["rLastPosted"];
                lastPosted.Value2 = jnlTo;
            }
            finally
            {
                ////free excel objects
                if (lastPosted != null)
                {
                    Marshal.ReleaseComObject(lastPosted);
                }
            }
        }

        /// <summary>
        /// Common method for uploading journals from any csv based accounting system
        /// </summary>
        /// <param name="csvJnl"></param>
        public bool UploadJournals(BaseCSVJnl csvJnl)
        {
            if (sysType == "MYOB AO")
            {
                ////set the AO file information
                csvJnl.IsAO = true;
                if (SingleUpload(csvJnl))
                {
                    if (CreateReversing)
                    {
                        ///Now for the reversing file
                        csvJnl.Reversing = true;
                        //// alternative save path for reversing files
                        csvJnl.CSVPath = ReversingFilePath;
                        return SingleUpload(csvJnl);
                    }
                    return true;
                }
                return false;
            }
            else
            {
                csvJnl.Reversing = CreateReversing;
                return SingleUpload(csvJnl);
            }
        }

        //// command function Process
        public void Upload()
        {
            //// variables for from and to journal numbers
            int jnlFrom = Convert.ToInt32(SelectedJournalFrom);
            int jnlTo = Convert.ToInt32(SelectedJournalTo);

            switch (sysType)
            {
                case ("Xero - API"):
                case ("Reckon One"):
                case ("MELRILIX iFirm"):
                    UploadJournalsToWeb(jnlFrom, jnlTo);
                    break;
                default:
                    UploadJournalsToCSV(jnlFrom, jnlTo);
                    break;
            }
            CurrentForm.Close();
        }

        ICommand cancel;
        public ICommand CancelCommand
        {
            get
            {
                if (cancel == null)
                {
                    cancel = new RelayCommand(param => this.Cancel(), (param) => true);
                }
                return cancel;
            }
        }

        //// Cancel control and close form
        public void Cancel()
        {
            if (CurrentForm != null)
            {
                CurrentForm.Close();
            }
            Cancelled = true;
        }


        //--------------------------------------------------------------------------------------------------------
        //Standard function for all_list to refresh
        //--------------------------------------------------------------------------------------------------------
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
