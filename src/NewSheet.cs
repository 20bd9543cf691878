/*
 * Adds sheets to the open workpapers workbook by fetching a template workbook, copying its sheets
 * in, then preparing and locking each one. The data path runs in a fixed order: DownloadFile opens
 * the template into newWB, CopySheetsToCurWorkbook copies every sheet of it into ewsWorkpapers.WB,
 * and IntegrateSheets picks a wrapper per tab name to prepare and lock it. AddSheetsToWorkbook
 * runs that order, shows a dialog and logs any failure, then rethrows. NewSheetMulti replaces the
 * last step: it clones one copied template sheet into numbered tabs named "<type>.<n>" and shows
 * or hides existing numbered tabs to match a requested count.
 */
using AddinExpress.MSO;
using LorraRex.Properties;
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Excel = Microsoft.Office.Interop.Excel;

namespace LorraRex
{
    public class NewSheet
    {
        public NewSheet(SheetData sheetData)
        {
            // The workpapers and the Excel application both come from the running add-in module
            // instance, so the object must be built while that instance exists.
            ewsWorkpapers = (EWSWorkpapers)AddinModule.CurrentInstance.wsWorkpapers;
            ExcelApp = AddinModule.CurrentInstance.ExcelApp;
            this.sheetData = sheetData;
        }

        /// <summary>
        /// Releases the COM reference to the downloaded workbook if one was opened;
        /// AddSheetsToWorkbook has already closed it by then.
        /// </summary>
        ~NewSheet()
        {
            if (newWB != null)
                System.Runtime.InteropServices.Marshal.ReleaseComObject(newWB);
        }

        public SheetData sheetData { get; set; }

        public EWSWorkpapers ewsWorkpapers { get; set; }

        public Microsoft.Office.Interop.Excel._Application ExcelApp { get; set; }

        public Excel.Workbook newWB { get; set; }

        public virtual void AddSheetsToWorkbook()
        {
            try
            {
                // Order matters: the copy step reads newWB, which DownloadFile sets, and
                // IntegrateSheets looks up sheets by the names they carry after the copy.
                DownloadFile();
                CopySheetsToCurWorkbook();
                IntegrateSheets();
            }
            catch (AggregateException error)
            {
                // Task.Wait in DownloadFile wraps download failures in an AggregateException, so
                // each inner exception is matched here by message text; returning true for every
                // inner one means Handle itself does not throw, and the throw below rethrows the
                // original aggregate.
                error.Handle(x =>
                {
                    string errorMessageText = "";

                    if (x.Message.IndexOf("Workbook is protected") > -1) //aka sheet level protection
                    {
                        errorMessageText = "Your workbook is protected at workbook level rather than sheet level.  This means that sheets are unable to be added.  To remove the workbook protection, go to the Excel Ribbon and select the Review tab and then click on the Protect Workbook button to turn it off.";
                    }
                    else if (x.Message.IndexOf("cannot access the file") > -1 || x.Message.IndexOf("could not be resolved") > -1)
                    {
                        errorMessageText = string.Format("A MELRILIX Workpapers sheet has failed to download. \r\n\r\n* Check your internet connection and / or \r\n* Ask your IT professional to whitelist the site:  http://sheetstore.example/sheets/ in your proxy server and firewall");
                    }
                    else
                    {
                        errorMessageText = "An error has occurred while trying to add a sheet to this workbook. " + Properties.ErrorMessages.ContactSupport; ;
                    }

                    var ewMessage = new ErrorMessage
                        (errorMessageText
                            , x.Message
                        );
                    ewMessage.ShowDialog();
                    new ErrorLog(x, false);

                    return true;
                });
                throw;
            }
            catch (System.Net.WebException error_web)
            {
                // Covers a WebException that reaches here unwrapped rather than inside an
                // AggregateException.
                var ewMessage = new ErrorMessage
                        (string.Format("A MELRILIX Workpapers sheet has failed to download. \r\n\r\n* Check your internet connection and / or \r\n* Ask your IT professional to whitelist the site:  http://sheetstore.example/ in your proxy server and firewall")
                            , error_web.Message
                         );
                ewMessage.ShowDialog();
                new ErrorLog(error_web, false);

                throw;
            }
            catch (Exception error)
            {
                // Starts from a generic message and swaps in the protection explanation only when
                // the message mentions workbook protection.
                string errorMessageText = "An error has occurred while trying to add a worksheet. " + Properties.ErrorMessages.ContactSupport; ;

                if (error.Message.IndexOf("Workbook is protected") > -1) //aka sheet level protection
                {
                    errorMessageText = "Your workbook is protected at workbook level rather than sheet level.  This means that sheets are unable to be added.  To remove the workbook protection, go to the Excel Ribbon and select the Review tab and then click on the Protect Workbook button to turn it off.";
                }

                var ewMessage = new ErrorMessage
                        (errorMessageText
                            , error.Message
                        );
                ewMessage.ShowDialog();
                new ErrorLog(error, false);
                throw;
            }
            finally
            {
                // Runs on success and on every rethrow: the template workbook is closed without
                // saving, so only the copied sheets remain.
                if (newWB != null)
                    newWB.Close(false, Type.Missing, Type.Missing);
                ExcelApp.DisplayAlerts = true;
            }
        }

        public void DownloadFile()
        {
            // Sets the protocol for the whole process, not just this download.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

            // Changes sheetData itself, so later steps that read FileName see the substituted
            // name.
            if (this.sheetData.FileName == "Q4.xlsm")
                this.sheetData.FileName = "Q4b.xlsm";

            string URL = Settings.Default.SheetStoreURL + this.sheetData.FileName;

            EWSBaseSheet setup = new EWSBaseSheet("Setup");
            string qDownloadAsString = setup.GetRangeValue("qDownload");
            // An empty qDownload cell on the Setup sheet counts as "1", the download-to-temp path.
            string qDownload = (qDownloadAsString == "") ? "1" : qDownloadAsString;

            if (qDownload == "1")
            {
                string tempPath = System.IO.Path.GetTempPath();

                // GetTempPath ends with a separator, so a temp path of C:\Temp\ gives
                // C:\Temp\sheet.xlsm; the fixed name means each download overwrites the previous
                // one.
                string fullPath = string.Format(@"{0}sheet.xlsm", tempPath);

                // Removes the previous download first; File.Delete does not throw when the file is
                // absent.
                System.IO.File.Delete(fullPath);
                // The download runs on a thread-pool task and Wait blocks until it finishes, which
                // is why its exceptions arrive wrapped in AggregateException.
                System.Threading.Tasks.Task.Run(() =>
                {
                    using (System.Net.WebClient wc = new System.Net.WebClient())
                    {
                        wc.DownloadFile(URL, fullPath);
                    }
                }).Wait();

                newWB = ExcelApp.Workbooks.Open(fullPath);
            }
            else
            {
                // Any other qDownload value lets Excel open the workbook straight from the URL,
                // with no temp file.
                newWB = ExcelApp.Workbooks.Open(URL);
            }
        }

        public virtual void CopySheetsToCurWorkbook()
        {
            Sheets sourceSheets = null;
            Sheets destinationSheets = null;
            Excel.Worksheet referenceWorksheet = null;
            Excel.Worksheet newSheet = null;
            Excel.Worksheet insertBeforeSheet = null;

            try
            {
                sourceSheets = this.newWB.Sheets;
                destinationSheets = ewsWorkpapers.WB.Sheets;

                // insert new sheet at appropriate spot
                string insertBeforeSheetName = ewsWorkpapers.hiddenSheet.GetInsertBeforeSheet(sheetData.TabName, sheetData.Index);
                // An empty name from the hidden sheet means no recorded position: the sheets go
                // before "Supporting Docs" if it exists, otherwise before the last sheet (Sheets
                // is 1-based, so Count is the last one).
                if (insertBeforeSheetName == "")
                {
                    if (ewsWorkpapers.CheckIfSheetExists("Supporting Docs"))
                        insertBeforeSheet = destinationSheets["Supporting Docs"];
                    else
                        insertBeforeSheet = destinationSheets[destinationSheets.Count];
                }
                else
                    insertBeforeSheet = destinationSheets[insertBeforeSheetName];

                EWSBaseSheet iInsertbeforeSheet = new EWSBaseSheet(insertBeforeSheet);

                // The anchor sheet is made visible for the copy and then set back using
                // wasVisible, so its visibility ends as it was.
                iInsertbeforeSheet.HideShowSheet(true);
                // Copies every sheet of the template in one call, placed before the anchor.
                sourceSheets.Copy(insertBeforeSheet, Type.Missing);
                iInsertbeforeSheet.HideShowSheet(iInsertbeforeSheet.wasVisible);
            }
            finally
            {
                if (sourceSheets != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(sourceSheets);

                if (destinationSheets != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(destinationSheets);

                if (newSheet != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(newSheet);

                if (referenceWorksheet != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(referenceWorksheet);

                if (insertBeforeSheet != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(insertBeforeSheet);
            }
        }

        /// <summary>
        /// Walks the template workbook's sheets (1-based) only to read their names; each name is
        /// then handed to IntegrateSheet, which works on the sheet of that name via
        /// GetEWSBaseSheet.
        /// </summary>
        public virtual void IntegrateSheets()
        {
            Sheets sheets = null;
            Excel.Worksheet sheet = null;

            try
            {
                sheets = this.newWB.Sheets;

                for (int counter = 1; counter <= sheets.Count; counter++)
                {
                    sheet = sheets[counter];
                    string sheetTabName = sheet.Name;

                    IntegrateSheet(sheetTabName);

                    // Each sheet reference is released inside the loop so that a COM reference
                    // does not build up per iteration.
                    if (sheet != null)
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(sheet);
                }
            }
            finally
            {
                if (sheet != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(sheet);

                if (sheets != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(sheets);
            }

        }

        /// <summary>
        /// Preparation runs before locking, so PrepareWorksheet_Single can still change the sheet.
        /// </summary>
        public virtual void IntegrateSheet(string tabName)
        {
            var currentItem = GetEWSBaseSheet(tabName);

            currentItem.PrepareWorksheet_Single(sheetData);
            currentItem.LockWorksheet();
        }


        /// <summary>
        /// Chooses the wrapper class from the tab name up to its first dot: "N1.3" and "N1" both
        /// give N1Sheet, "A1.2.1" gives A1Sheet, and a name with no dot is matched whole. Both "Q4"
        /// and "Q4b" map to Q4Sheet, and unmatched names get the plain EWSBaseSheet.
        /// </summary>
        public EWSBaseSheet GetEWSBaseSheet(string tabName)
        {
            EWSBaseSheet currentItem = null;
            string tabLessNumbers = tabName;

            int indexOfDot = tabName.IndexOf(".");
            if (indexOfDot > -1)
                tabLessNumbers = tabName.Substring(0, indexOfDot);

            switch (tabLessNumbers)
            {
                case "A1": currentItem = new A1Sheet(tabName); break;
                case "A4": currentItem = new A4Sheet(tabName); break;
                case "C1": currentItem = new C1Sheet(tabName); break;
                case "F1": currentItem = new F1Sheet(tabName); break;
                case "L1": currentItem = new L1Sheet(tabName); break;
                case "N1": currentItem = new N1Sheet(tabName); break;
                case "N2": currentItem = new N2Sheet(tabName); break;
                case "O1": currentItem = new O1Sheet(tabName); break;
                case "P1": currentItem = new P1Sheet(tabName); break;
                case "P2": currentItem = new P2Sheet(tabName); break;
                case "R1": currentItem = new R1Sheet(tabName); break;
                case "Z": currentItem = new ZSheet(tabName); break;
                case "Q4":
                case "Q4b":
                    currentItem = new Q4Sheet(tabName); break;
                default: currentItem = new EWSBaseSheet(tabName); break;
            }

            return currentItem;
        }
    }

    /// <summary>
    /// Used for numbered sheet types: the copied template sheet becomes one or more tabs named
    /// "&lt;type&gt;.1", "&lt;type&gt;.2" and so on, prepared with PrepareWorksheet_Multi.
    /// </summary>
    public class NewSheetMulti : NewSheet
    {
        public NewSheetMulti(SheetData sheetData, string sheetType, int newQty, int currentQty) : base(sheetData)
        {
            SheetType = sheetType;
            NewQty = newQty;
            CurrentQty = currentQty;
        }

        /// <summary>
        /// Filled by GetSheetsToAddFromWeb; IntegrateSheets reads it, so that method must run
        /// first.
        /// </summary>
        public List<string> SheetsToAdd { get; set; }
        public string SheetType { get; set; }
        public int NewQty { get; set; }
        public int CurrentQty { get; set; }

        /// <summary>
        /// Makes tabs 1..NewQty visible and collects the missing ones, then hides tabs
        /// NewQty+1..CurrentQty. Example: type "N2", NewQty 3, CurrentQty 5, with N2.1 present:
        /// N2.1 is shown, SheetsToAdd becomes [N2.2, N2.3], and N2.4 and N2.5 are hidden. If NewQty
        /// is not above zero, the list is empty.
        /// </summary>
        public void GetSheetsToAddFromWeb()
        {
            List<string> response = new List<string>();

            //New Value > Current Value = insert new ones  (gets rid of ones past new value)
            for (int i = 1; i <= NewQty; i++)
            {
                string sheetName = SheetType + string.Format(".{0}", i);

                bool sheetExists = ewsWorkpapers.CheckIfSheetExists(sheetName);

                if (!sheetExists)
                    response.Add(sheetName);
                else
                    ewsWorkpapers.ShowSheet(sheetName, true);
            }

            //New Value < Current Value = hide the bulk / unused ones
            for (int i = NewQty + 1; i <= CurrentQty; i++)
            {
                string sheetName = SheetType + string.Format(".{0}", i);

                ewsWorkpapers.ShowSheet(sheetName, false);
            }

            SheetsToAdd = response;
        }

        /// <summary>
        /// Works in the current workbook, not the template: it finds the copied template sheet by
        /// sheetData.SheetType. It makes one copy per name except the last, then renames the
        /// template itself to the last name. Example: [N2.2, N2.3] gives one copy named N2.2 and
        /// the template renamed N2.3. SheetsToAdd must hold at least one name, because the last
        /// index is Count - 1.
        /// </summary>
        public override void IntegrateSheets()
        {
            Sheets sheets = null;
            Excel.Worksheet sheet = null;
            Excel.Worksheet sourceSheet = null;

            try
            {
                int sheetsToAddCount = SheetsToAdd.Count;
                sheets = ewsWorkpapers.WB.Sheets;
                sheet = sheets[sheetData.SheetType];

                //SheetsToAdd
                for (int counter = 0; counter <= sheetsToAddCount - 2; counter++)
                {
                    string newName = SheetsToAdd[counter];

                    // Copy with the sheet itself as the "before" argument places the clone ahead
                    // of it, and Excel gives the clone the template name with " (2)", which the
                    // next line uses to look it up.
                    sheet.Copy(sheet);

                    sourceSheet = sheets[string.Format("{0} (2)", sheetData.SheetType)];
                    sourceSheet.Name = newName;
                    // Each new tab is recorded on the hidden sheet under SheetType before it is
                    // prepared.
                    ewsWorkpapers.hiddenSheet.AddMultiSheetRow(SheetType, newName);

                    IntegrateSheet(newName);

                    if (sourceSheet != null)
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(sourceSheet);
                }
                string lastSheet = SheetsToAdd[sheetsToAddCount - 1];
                // The template is renamed last, so every earlier copy is taken from it while it
                // still has its original name.
                sheet.Name = SheetsToAdd[sheetsToAddCount - 1];
                ewsWorkpapers.hiddenSheet.AddMultiSheetRow(SheetType, lastSheet);
                IntegrateSheet(lastSheet);


            }
            finally
            {
                if (sheets != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(sheets);

                if (sheet != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(sheet);

                if (sourceSheet != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(sourceSheet);
            }

        }

        /// <summary>
        /// Same prepare-then-lock order as the base class, but using PrepareWorksheet_Multi.
        /// </summary>
        public override void IntegrateSheet(string tabName)
        {
            var currentItem = GetEWSBaseSheet(tabName);

            currentItem.PrepareWorksheet_Multi(sheetData);
            currentItem.LockWorksheet();
        }

    }
}
