/*
 * Runs one workbook type inside the Excel add-in. PrepareWorkbook sets up the sheet helpers, the
 * ribbon and both event handler sets, and DisposeWorkbook detaches them, with isActive following
 * whether either set is attached. Workbook events and the ribbon depend on the licence being
 * activated or having trial days left, and license_StatusChanged applies that rule again when the
 * licence changes. Sheets are added from data kept on the hidden sheet: AddSheet and
 * ShowMultiSheets look up SheetData by tab name or sheet type, add missing sheets, and write
 * visibility and counts back to the hidden sheet. Journal creation adds a supporting sheet and
 * then runs a workbook macro, and deleting a sheet that belongs to a set shows a warning listing
 * the rest of the set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using System.Windows;

namespace LorraRex
{
    public class EWSWorkpapers : BaseWorkbook
    {
        public EWSWorkpapers() : base() { }

        /// <summary>
        /// Sets the shared fields first, because the ribbon, event and licence steps below read
        /// them. The Trial parameter is not read here.
        /// </summary>
        public override void PrepareWorkbook(Workbook wBook, bool Trial = false)
        {
            WB = wBook;
            isDVWorkbook = DV_Workbook.isDVWorkbook(WB);
            hiddenSheet = new HiddenSheet();
            b1Sheet = new B1Sheet("B1");
            thisRibbon = new MELRILIXRibbon();
            SetupSheet setupSheet = new SetupSheet("Setup");
            setupSheet.HideShowRows("riFIrmSite", false, false);
            thisRibbon.TabVisible = true;
            // isStatic is true only when the IsStatic value reads exactly "1"; any other value,
            // including empty, gives false.
            isStatic = hiddenSheet.GetRangeValue("IsStatic") == "1";

            // Each button is looked up only while its field is null, so later calls keep the first
            // result.
            if (btnAddRow == null)
                btnAddRow = ButtonRetrieval.GetButtonFromRibbon(addinModule.tabLorraRex, "btnAddRow");
            if (btnDeleteJournal == null)
                btnDeleteJournal = ButtonRetrieval.GetButtonFromRibbon(addinModule.tabLorraRex, "btnDeleteJournal");

            // The ribbon is enabled when the licence is activated or TrialDaysRemaining is any
            // non-zero value.
            thisRibbon.RibbonEnabled = addinModule.licenceWrapper.licence.IsActivated || addinModule.licenceWrapper.licence.TrialDaysRemaining != 0;  // reset ribbon

            DefaultJournalOptionSetter setter = new DefaultJournalOptionSetter();
            setter.SetDefaultJournalOption();

            if (ewsEvents == null)
                ewsEvents = new EWSEvents();
            // Workbook events need activation or a positive trial count, while the ribbon handler
            // below is attached either way.
            if (addinModule.licenceWrapper.licence.IsActivated || addinModule.licenceWrapper.licence.TrialDaysRemaining > 0)
                ewsEvents.AttachEvents();

            // Need to attach for this plugin type regardless of activation state, so 'Get Online Help' etc is possible.
            if (ewsRibbonEvents == null) 
                ewsRibbonEvents = new EWSRibbonEvents();

            ewsRibbonEvents.AttachEvents();

            addinModule.redFlagVM.LoadSections("Hidden");
            addinModule.notesVM.SetQueryTypes();
            addinModule.notesVM.NewQueryType = "A3 Client query";
            addinModule.licenceWrapper.GetLicense_Check();
            SetFirmName();

            // The first-sheet ribbon check runs only if the ribbon was enabled above.
            if (thisRibbon.RibbonEnabled)
                FirstSheetActivation();

            // isActive is only ever set to true here, so an earlier true value is kept even if
            // neither handler attached.
            if (ewsRibbonEvents.isAttached || ewsEvents.isAttached)
                isActive = true;
        }

        /// <summary>
        /// Needs PrepareWorkbook to have created both event objects first, because their isAttached
        /// flags are read without a null check.
        /// </summary>
        public override void DisposeWorkbook()
        {           
            if (ewsEvents.isAttached)
                ewsEvents.DetachEvents();

            if (ewsRibbonEvents.isAttached)
                ewsRibbonEvents.DetachEvents();

            thisRibbon.TabVisible = false;

            // isActive is cleared only when both detaches have taken effect.
            if (!ewsRibbonEvents.isAttached && !ewsEvents.isAttached)
                isActive = false;
        }

        /// <summary>
        /// Passes the active tab's name to the ribbon check, and the finally block releases the COM
        /// sheet reference even if reading the name or the check throws.
        /// </summary>
        public override void FirstSheetActivation()
        {
            dynamic wSheet = null;
            try
            {
                wSheet = ExcelApp.ActiveSheet;
                string tabName = wSheet.Name;
                thisRibbon.CheckRibbon(tabName);
            }
            finally
            {
                if (wSheet != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(wSheet); 
            }
        }

        /// <summary>
        /// Screen updating is turned back on in finally even if the licence lookup throws. An empty
        /// firm name leaves the hidden sheet as it is.
        /// </summary>
        public override void SetFirmName()
        {
            try
            {
                Functions.Events_ScreenUpdating(false);
                string name = addinModule.licenceWrapper.licence.GetLicenseInfo("FirmName");
                if (name != string.Empty)
                    hiddenSheet.SetFirmName(name);
            }
            finally
            {
                Functions.Events_ScreenUpdating(true);
            }              
        }       

        public override void license_StatusChanged(object sender, EventArgs e)
        {
            // Acts only when the current workpapers object is exactly this type; a derived type
            // would not match.
            if(addinModule.wsWorkpapers.GetType().Equals(typeof(EWSWorkpapers)))
            {
                if(addinModule.licenceWrapper.licence.IsActivated || addinModule.licenceWrapper.licence.TrialDaysRemaining > 0)
                {
                    ewsEvents.AttachEvents();
                    thisRibbon.RibbonEnabled = true;
                }
                else
                {
                    ewsEvents.DetachEvents();
                    thisRibbon.RibbonEnabled = false;
                }
            }            
        }
        
        /// <summary>
        /// Shows or hides the tab by name, then records the state on the hidden sheet. When
        /// sheetType is given, the state is recorded under that type with the extra true argument,
        /// rather than under the tab name.
        /// </summary>
        public override void ShowSheet(string tabName, bool show, string sheetType = "")
        {
            HiddenSheet hSheet = addinModule.wsWorkpapers.hiddenSheet;
            HideShowSheet(tabName, show);            
            if (sheetType != "")
            {
                tabName = sheetType;
                hSheet.UpdateHiddenOnOff(tabName, show,true);
            }
            else
                hSheet.UpdateHiddenOnOff(tabName, show);
        }

        public override void ShowMultiSheets(string sheetType, int newQty, int oldQty)
        {
            // Makes sure the lead sheet for a multi-sheet type exists first: F for F1, O for O1, R
            // for R1, N for N1 or N2, and P for P1 or P2. Each is added only when newQty is above
            // zero.
            if (sheetType == "F1" && !CheckIfSheetExists("F") && (newQty > 0)) 
                AddSheet("F");
            if (sheetType == "O1" && !CheckIfSheetExists("O") && (newQty > 0))
                AddSheet("O");
            if (sheetType == "R1" && !CheckIfSheetExists("R") && (newQty > 0))
                AddSheet("R");
            if (sheetType == "N1" || sheetType == "N2")
            {
                if (!CheckIfSheetExists("N") && (newQty > 0))
                {
                    // N is registered on the hidden sheet before it is added.
                    AddSheetToHidden.AddNSheetToHidden();
                    AddSheet("N");
                }
            }
            if (sheetType == "P1" || sheetType == "P2")
            {
                if (!CheckIfSheetExists("P") && (newQty > 0))
                    AddSheet("P");
            }

            SheetData sData = new SheetData();
            // Gets the stored data for the type together with the old and new counts, then adds
            // sheets only if fetching returned at least one to add.
            NewSheetMulti newSheetMulti = new NewSheetMulti(hiddenSheet.RetrieveSheetData(sheetType), sheetType, newQty, oldQty);

            newSheetMulti.GetSheetsToAddFromWeb();
            if (newSheetMulti.SheetsToAdd.Count > 0)
            {
                newSheetMulti.AddSheetsToWorkbook();
            }
            // A count of zero marks the type hidden and any other count marks it shown. For
            // example, newQty 0 with oldQty 3 gives show false and stores SheetCount 0.
            bool show = (newQty == 0) ? false : true;
            hiddenSheet.UpdateHiddenOnOff(sheetType, show);
            hiddenSheet.SetSheetData(sheetType, "SheetCount", newQty);
            // The Workbench sheet is activated at the end whatever was added.
            WSheets["Workbench"].Activate();  
        }

        /// <summary>
        /// Returns 2 if the tab already existed, in which case it is only made visible. Returns 1
        /// if the tab was built from hidden-sheet data, and 0 if there is no data for that name.
        /// </summary>
        public override int AddSheet(string tabName, string curSheet = "")
        {
            HiddenSheet hSheet = addinModule.wsWorkpapers.hiddenSheet;
            if (CheckIfSheetExists(tabName))            
            {
                ShowSheet(tabName, true);
                return 2;
            }
            else
            {
                SheetData sData = new SheetData();
                sData = hSheet.RetrieveSheetData(tabName);
                if (sData != null)
                {
                    NewSheet newSheet = new NewSheet(sData);
                    newSheet.AddSheetsToWorkbook();
                    // Navigation to curSheet happens only after a new sheet is added, not when the
                    // sheet already existed.
                    if (curSheet != "")
                        NavigateToSheet(curSheet);
                    return 1;
                }                
            }
            return 0;
        }

        public override void CreateJournal(string journalType, string curSheet)
        {
            try
            {
                Functions.Events_ScreenUpdating(false);
                // D1 is checked before D3, so a type containing both adds only D1, and a type
                // containing neither adds no sheet.
                if (journalType.IndexOf("D1") >= 0)
                    AddSheet("D1", curSheet);
                else if (journalType.IndexOf("D3") >= 0)
                    AddSheet("D3", curSheet);

                // Screen updating is restored before the macro runs; the catch also restores it
                // before rethrowing.
                Functions.Events_ScreenUpdating(true);
                RunCreateJournalMacro(journalType);
            }
            catch
            {
                Functions.Events_ScreenUpdating(true);
                throw;
            }
        }

        /// <summary>
        /// A failure running the CreateJournal macro is reported as macros disabled only when
        /// events are off; any other failure is rethrown.
        /// </summary>
        public override void RunCreateJournalMacro(string journalType)
        {
            try
            {
                ExcelApp.Run("CreateJournal", journalType);
            }
            catch
            {
                if (!Functions.AreEventsEnabled())
                {
                    ErrorMessage errMsg = new ErrorMessage(
                        ErrorMessages.MacrosDisabled +
                        ErrorMessages.ContactSupport);
                    errMsg.ShowDialog();
                }
                else throw;
            }
        }

        /// <summary>
        /// Counts the workbook as having data only when cell A1 on the COA sheet is not empty.
        /// </summary>
        public override bool WorkbookHasData()
        {
            EWSBaseSheet COA = new EWSBaseSheet("COA");
            if (COA.GetRangeValue("A1") == "")
                return false;          
            return true;
        }

        public override string GetSystemType()
        {
            SetupSheet ss = new SetupSheet("Setup");
            return ss.GetRangeValue("qSystem");
        }

        public override void SheetDeletedDisplayWarning(string sName)
        {
            string sNameAlt = "";

            // Maps each sheet in a set to its partner names as a comma-separated string. A name
            // not in the switch leaves sNameAlt empty, so no warning is shown.
            switch (sName)
            {
                case "A1":
                    sNameAlt = "A2";
                    break;
                case "A2":
                    sNameAlt = "A1";
                    break;
                case "A4":
                    sNameAlt = "A5, IRD benchmarks";
                    break;
                case "A5":
                    sNameAlt = "A4, IRD benchmarks";
                    break;
                case "IRD benchmarks":
                    sNameAlt = "A4, A5";
                    break;
                case "B3c":
                    sNameAlt = "B3t, B3o";
                    break;
                case "B3t":
                    sNameAlt = "B3c, B3o";
                    break;
                case "B3o":
                    sNameAlt = "B3c, B3t";
                    break;
                case "L1":
                    sNameAlt = "L2, adj sheet";
                    break;
                case "L2":
                    sNameAlt = "L1, adj sheet";
                    break;
                case "adj sheet":
                    sNameAlt = "L1, L2";
                    break;
                case "Q3a":
                    sNameAlt = "Q3b";
                    break;
                case "Q3b":
                    sNameAlt = "Q3a";
                    break;
                case "R":
                    sNameAlt = "Land Rich Entities";
                    break;
                case "Land Rich Entities":
                    sNameAlt = "R";
                    break;
                case "T1":
                    sNameAlt = "T2";
                    break;
                case "T2":
                    sNameAlt = "T1";
                    break;
                case "U1":
                    sNameAlt = "U2";
                    break;
                case "U2":
                    sNameAlt = "U1";
                    break;
            }

            if (sNameAlt != "")
            {
                List<string> sNamesAlt = sNameAlt.Split(',').ToList();
                string sNameString = "";

                foreach (string sn in sNamesAlt)
                {
                    // Names are trimmed before the check, so "A5, IRD benchmarks" becomes A5 and
                    // IRD benchmarks. Only partners that still exist are listed, one per line.
                    if (CheckIfSheetExists((sn.Trim())))
                        sNameString += (sn.Trim()) + "\r\n";
                }

                // If every partner is already gone, no message is shown. For example, deleting A4
                // while only IRD benchmarks remains lists just that sheet.
                if (sNameString != "")
                {
                    string msg = string.Format("You have deleted sheet {0} which is part of a set.  Before you can re-add this sheet from the Workbench, you need to delete the other sheet(s) in the set:\r\n \r\n{1} \r\n Note: these sheets may be hidden and need to be unhidden first by right clicking on any tab name at the bottom of your spreadsheet and selecting Unhide...", sName, sNameString);
                    MessageBox.Show(msg, "Sheet Deletion", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        /// <summary>
        /// Unlike FirstSheetActivation, the ribbon is updated only when the hidden sheet has data
        /// for the active tab's name; the COM reference is released in either case.
        /// </summary>
        public override void CheckRibbonCurrentSheet()
        {
            dynamic wSheet = null;
            try
            {
                wSheet = ExcelApp.ActiveSheet;
                string tabName = wSheet.Name;
                if (hiddenSheet.RetrieveSheetData(tabName) != null)
                    thisRibbon.CheckRibbon(tabName);
            }
            finally
            {
                if (wSheet != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(wSheet);
            }
        }
    }
}
