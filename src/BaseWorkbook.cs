using System;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;

namespace LorraRex
{
    public class BaseWorkbook
    {
        // RIBBON
        public BaseRibbon thisRibbon;

        // HIDDEN SHEET
        public HiddenSheet hiddenSheet;

        public B1Sheet b1Sheet;

        // WORKBOOK EVENTS
        public AddinModule addinModule;

        public EWSEvents ewsEvents;

        // RIBBON EVENTS - This event object is used to listen to **workbook** events. FOR LORLEDOR
        public LORLEDORRibbonEvents lorledorRibbonEvents;

        // RIBBON EVENTS - FOR EASY WORKBOOK SIMPLIFIED
        public EWSRibbonEvents ewsRibbonEvents;

        // FOR EASY WORKBOOK ('EWS')
        //SIMPLIFIED RIBBON
        public AddinExpress.MSO.ADXRibbonButton btnAddRow;

        public AddinExpress.MSO.ADXRibbonButton btnDeleteJournal;

        //SIMPLIFIED WORKBOOK EVENTS
        public LORLEDOREvents lorledorEvents;

        public bool isStatic;
        public bool isActive;
        public bool isDVWorkbook;

        private Excel.Workbook wb;
        private Excel.Sheets wSheets;
        public Excel._Application ExcelApp;

        public BaseWorkbook()
        {
            addinModule = AddinModule.CurrentInstance;
            addinModule.licenceWrapper.licence.StatusChanged += new ChangedEventHandler(this.license_StatusChanged);

            ExcelApp = addinModule.ExcelApp;
        }

        ~BaseWorkbook()
        {
            // Needed to ensure that old workbook is properly closed for the newly added workbook to recognise it has been closed. 10/04/2014
            // Had to check for null as Set WB is not called on all constructors (ie WPWorkbook, WOWWorkbook)
            if (WSheets != null)
                System.Runtime.InteropServices.Marshal.ReleaseComObject(WSheets);
            if (WB != null)
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(WB);
        }

        #region Public methods

        public Excel.Workbook WB
        {
            get => wb;
            set
            {
                if (wb != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(wb);

                wb = value;
                WSheets = wb.Sheets;
            }
        }

        public Excel.Sheets WSheets
        {
            get => wSheets;
            set
            {
                if (wSheets != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(wSheets);
                wSheets = value;
            }
        }

        #endregion Public methods

        #region Begin / End

        public virtual void PrepareWorkbook(Excel.Workbook wBook, bool Trial = false)
        {
        }

        public virtual void DisposeWorkbook()
        {
        }

        public virtual void FirstSheetActivation()
        {
        }

        #endregion Begin / End

        #region Other methods

        public virtual void SetFirmName()
        {
        }

        public virtual void license_StatusChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Unhides a sheet in a workbook.
        /// </summary>
        /// <param name="tabName">The string name of the tab to show in the workbook</param>
        public virtual void ShowSheet(string tabName, bool show, string sheetType = "")
        {
        }

        public virtual void ShowMultiSheets(string sheetType, int newQty, int oldQty)
        {
            return;
        }

        public virtual int AddSheet(string tabName, string curSheet = "")
        {
            return 0;
        }

        public virtual void CreateJournal(string journalType, string curSheet)
        {
        }

        public virtual void RunCreateJournalMacro(string journalType)
        {
        }

        public virtual bool WorkbookHasData()
        {
            return false;
        }

        /// <summary>
        /// Returns the string representing the type of sheet - ie from EWSWorkbook will be 'EWS'
        /// </summary>
        /// <returns></returns>
        public virtual string GetSystemType()
        {
            return "";
        }

        public virtual void SheetDeletedDisplayWarning(string sName)
        {
        }

        public virtual void CheckRibbonCurrentSheet()
        {
        }

        public void HideShowSheet(string tabName, bool show, bool select = false)
        {
            Excel.Worksheet wsheet = null;
            try
            {
                wsheet = WSheets[tabName];
                wsheet.Visible = show ? Excel.XlSheetVisibility.xlSheetVisible : Excel.XlSheetVisibility.xlSheetHidden;
                if (select & show)
                    wsheet.Select();
            }
            catch
            { }
            finally
            {
                if (wsheet != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(wsheet);
            }
        }

        public bool CheckIfSheetExists(string tabName)
        {
            // Sheet names are actually append with the UserName and correct case.  So if user has changed the case of the sheet this will fail
            // For example, B1 will be actually be named B1_UserName
            tabName = tabName.ToLower();
            Excel.Worksheet wsheet = null;
            try
            {
                // Get only works if the name is exactly as sheet name - ie your local user profile name is appended.
                wsheet = WSheets[tabName];
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                if (wsheet != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(wsheet);
            }
        }

        public void NavigateToSheet(string tabName)
        {
            Excel.Worksheet wsheet = null;
            try
            {
                if (CheckIfSheetExists(tabName))
                {
                    wsheet = WSheets[tabName];
                    wsheet.Visible = Excel.XlSheetVisibility.xlSheetVisible;
                    wsheet.Select();
                }
                else
                {
                    throw new Exception(string.Format("The sheet {0} does not exist in this workbook.", tabName));
                }
            }
            finally
            {
                if (wsheet != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(wsheet);
            }
        }

        /// <summary>
        /// Delete a sheet in a workbook.  Assumes the sheet has unique name in this workbook
        /// </summary>
        /// <param name="tabName">The string name of the sheet to delete</param>
        public void DeleteSheet(string tabName)
        {
            Excel.Worksheet wsheet = null;
            try
            {
                wsheet = WSheets[tabName];

                AddinModule.CurrentInstance.ExcelApp.DisplayAlerts = false;  // Prevent delete warning prompts
                wsheet.Delete();
            }
            catch (Exception ex)
            {
                ErrorMessage em = new ErrorMessage("An error has occurred while trying to delete a sheet from this workbook.  Check that the sheet exists. " + ErrorMessages.ContactSupport, ex.Message);
                em.ShowDialog();
                new ErrorLog(ex, false);
            }
            finally
            {
                AddinModule.CurrentInstance.ExcelApp.DisplayAlerts = true;
                if (wsheet != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(wsheet);
            }
        }

        /// <summary>
        /// Returns if a sheet is visible.
        /// </summary>
        /// <param name="tabName">Name of sheet to check</param>
        /// <returns>-1 if sheet is not found.</returns>
        public int CheckIfSheetVisible(string tabName)
        {
            Excel.Worksheet wsheet = null;
            try
            {
                wsheet = WSheets[tabName];
                return (wsheet.Visible == Excel.XlSheetVisibility.xlSheetVisible) ? 1 : 0;
            }
            catch
            {
                return -1;
            }
            finally
            {
                AddinModule.CurrentInstance.ExcelApp.DisplayAlerts = true;
                if (wsheet != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(wsheet);
            }
        }

        #endregion Other methods
    }
}
