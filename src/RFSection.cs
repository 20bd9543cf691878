/*
 * Models one section of validation questions answered yes or no. The Yes and No commands show the
 * selected question's message, if any, unless it is null or "N/A", and both set HasSelectedYesNo, which
 * enables SaveSection. Saving writes the section to the "Custom Validation Points" sheet when
 * IsCustom is set, otherwise through RedFlagData for the active sheet. It then rechecks the ribbon
 * and clears the flag. OpenLink launches the selected question's URL through the shell.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using Microsoft.Office.Interop.Excel;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;

namespace LorraRex
{
    public class RFSection : INotifyPropertyChanged
    {
        private RFQuestion selectedQuestion;

        private ObservableCollection<RFQuestion> questions;
        private ICommand receiveResponseYes;
        private ICommand receiveResponseNo;
        private ICommand saveSection;
        private ICommand openLink;
        /// <summary>
        /// Taken from the shared add-in instance in the constructor, so sections must be created
        /// after the add-in's workpapers object is set.
        /// </summary>
        private EWSWorkpapers ewsWorkpapers;

        public RFSection()
        {
            Questions = new ObservableCollection<RFQuestion>();
            ewsWorkpapers = (EWSWorkpapers)AddinModule.CurrentInstance.wsWorkpapers;
        }

        public String SheetType { get; set; }
        public Int32 SectionID { get; set; }
        public String Heading { get; set; }
        public String Description { get; set; }
        public Boolean IsCustom { get; set; }
        /// <summary>
        /// A plain property with no change notification. It gates SaveSection, is set by either
        /// answer command and is cleared after a successful save.
        /// </summary>
        public Boolean HasSelectedYesNo { get; set; }

        public ICommand SaveSection
        {
            get
            {
                // Built once; it can run only after a yes or no has been chosen since the last
                // save.
                if (saveSection == null)                    
                    saveSection = new RelayCommand(param => this.SaveCurrentSection(), param => this.HasSelectedYesNo);
                
                return saveSection;
            }
        }
        
        public RFQuestion SelectedQuestion
        {
            get
            {
                return selectedQuestion;
            }
            set
            {
                if (value != selectedQuestion)
                {
                    selectedQuestion = value;
                    NotifyPropertyChanged("SelectedQuestion");                    
                }
            }
        }

        public ObservableCollection<RFQuestion> Questions
        {
            get
            {
                return questions;
            }
            set
            {
                if (value != questions)
                {
                    questions = value;
                }
            }
        }

        public ICommand ReceiveResponseYes
        {
            get
            {
                if (receiveResponseYes == null)
                    receiveResponseYes = new RelayCommand(param => this.SetResponseYes(), param => true);

                return receiveResponseYes;
            }
        }

        public ICommand ReceiveResponseNo
        {
            get
            {
                if (receiveResponseNo == null)
                    receiveResponseNo = new RelayCommand(param => this.SetResponseNo(), param => true);

                return receiveResponseNo;
            }
        }

        public ICommand OpenLink
        {
            get
            {
                if (openLink == null)
                    openLink = new RelayCommand(param => this.OpenWebLink(), param => SelectedQuestion != null);

                return openLink;
            }
        }

        /// <summary>
        /// The message box appears only when a question is selected and its YesMessage is non-null
        /// and not "N/A"; the answer is flagged in every case.
        /// </summary>
        public void SetResponseYes()
        {
            if (SelectedQuestion?.YesMessage != null)
            {
                if (SelectedQuestion.YesMessage != "N/A")
                    System.Windows.MessageBox.Show(SelectedQuestion.YesMessage, "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            HasSelectedYesNo = true;
        }

        /// <summary>
        /// Mirrors SetResponseYes, using NoMessage.
        /// </summary>
        public void SetResponseNo()
        {
            if (SelectedQuestion?.NoMessage != null)
            {
                if (SelectedQuestion.NoMessage != "N/A")
                    System.Windows.MessageBox.Show(SelectedQuestion.NoMessage, "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            HasSelectedYesNo = true;
        }

        /// <summary>
        /// Screen updating is switched off before the try block and restored in finally. Custom
        /// sections always go to the custom validation sheet whatever sheet is active, while other
        /// sections go through RedFlagData for the active sheet's name.
        /// </summary>
        public void SaveCurrentSection()
        {
            Microsoft.Office.Interop.Excel._Application excel = AddinModule.CurrentInstance.ExcelApp;
            Functions.Events_ScreenUpdating(false);
            Worksheet xlWorksheet = null;
            try
            {
                xlWorksheet = (Worksheet)excel.ActiveSheet;
                string sheetName = xlWorksheet.Name;

                if (IsCustom)
                {
                    CustomValidationSheet cvsheet = new CustomValidationSheet("Custom Validation Points");
                    cvsheet.SaveSection(this);
                }
                else
                {
                    RedFlagData rfData = new RedFlagData(sheetName);
                    rfData.SaveRedFlagSection(this);
                }

                // The ribbon is rechecked for the active sheet after the write.
                ewsWorkpapers.thisRibbon.CheckRibbon(sheetName);
                // Reset so that Save stays disabled until another answer is given.
                HasSelectedYesNo = false;

             }
             catch (Exception ex)
            {
                // On failure HasSelectedYesNo stays set, so the user can try saving again.
                ErrorMessage errEmail = new ErrorMessage("An error has occurred while trying to save this response. If this problem persists contact support on 0800 000 000 or support@workpapers.example.", ex.Message);
                errEmail.ShowDialog();
                new ErrorLog(ex);
            }
            finally
            {
                Functions.Events_ScreenUpdating(true);
                if (xlWorksheet != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(xlWorksheet);
            }
        }
        
        /// <summary>
        /// Process.Start hands the URL to the system's default handler. Any failure shows a dialog
        /// that names the URL and is then logged.
        /// </summary>
        public void OpenWebLink()
        {
            try
            {
                System.Diagnostics.Process.Start(selectedQuestion.URL);
            }
            catch(Exception ex)
            {
                ErrorMessage errEmail = new ErrorMessage($"An error has occurred while trying to follow this hyperlink ({selectedQuestion.URL}).  Contact the administrator for workpapers in your firm and check that the URL has been entered correctly in the Custom Validation Points sheet.  { ErrorMessages.ContactSupport }", ex.Message);
                errEmail.ShowDialog();
                new ErrorLog(ex);
            }                       
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
