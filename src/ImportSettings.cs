/*
 * Copies settings from a previously saved workbook into the current workpapers workbook in Excel.
 * A caller opens the old file with OpenOldWorkBook, which reads the old file's hidden sheet to
 * classify its layout and record its year. The caller then runs ImportSettingsNewVersion or
 * ImportSettingsOldVersion to match that layout. Both paths first copy shared named settings from
 * the old Setup sheet to the current one through SingleSettingImport, then move unlocked B1 review
 * codes with GetB1Codes and SetB1Codes. The older layout also rebuilds GST, D3 and taxation code
 * lists from cell positions. COM objects taken from Excel are released with
 * Marshal.ReleaseComObject as the code goes, and the import paths close the old workbook in their
 * finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
namespace LorraRex
{
    public class ImportSettings
    {
        /// <summary>
        /// Backing field for OldWorkbook; it is read by GetB1Codes, the import methods and the
        /// finalizer, so it must be open before any import runs.
        /// </summary>
        private Workbook oldWorkbook;

        /// <summary>
        /// Takes the Excel application and the workpapers wrapper from the add-in's current
        /// instance. Any failure is only logged, so ExcelApp or ewsWorkpapers may stay null and
        /// fail later on first use.
        /// </summary>
        public ImportSettings(bool cleanUpLYWB = true)
        {
            try
            {
                CleanUpOldWorkbook = cleanUpLYWB;
                ExcelApp = AddinModule.CurrentInstance.ExcelApp;
                ewsWorkpapers = (EWSWorkpapers)AddinModule.CurrentInstance.wsWorkpapers;
            }
            catch (Exception ex) { new ErrorLog(ex); }
        }

        /// <summary>
        /// Releases the old workbook's COM reference when the object is collected, but only when
        /// CleanUpOldWorkbook is set, so a caller that turns it off keeps ownership of the
        /// workbook.
        /// </summary>
        ~ImportSettings()
        {
            if (oldWorkbook != null && CleanUpOldWorkbook)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(oldWorkbook);
            }
        }

        #region Properties
        public Microsoft.Office.Interop.Excel._Application ExcelApp { get; set; }
        public EWSBaseSheet Source { get; set; }
        public EWSBaseSheet Target { get; set; }
        /// <summary>
        /// Created by ImportSettingsCommon and reused by ImportSettingsNewVersion, so it is only
        /// usable after ImportSettingsCommon has run.
        /// </summary>
        private SingleSettingImport ssImport { get; set; }
        private EWSWorkpapers ewsWorkpapers { get; set; }
        /// <summary>
        /// When true, the finalizer releases the old workbook and ImportSettingsNewVersion closes
        /// it. ImportSettingsOldVersion closes it whatever this holds.
        /// </summary>
        public bool CleanUpOldWorkbook { get; set; }
        /// <summary>
        /// Column letter that GetB1Codes reads tab names from; the import methods set it to "E" or
        /// "A" before calling GetB1Codes.
        /// </summary>
        public string tabNameCol { get; set; }

        public bool isNewVersion { get; set; }

        /// <summary>
        /// Year read from the old workbook's WBYear range; stays 0 until IsNewVersionWB succeeds in
        /// reading it, and SetB1Codes uses it to pick a tab mapping.
        /// </summary>
        public int oldWorkbookVersion { get; set; }

        public Microsoft.Office.Interop.Excel.Workbook OldWorkbook
        {
            get
            {
                return oldWorkbook;
            }
            // Releases the previous workbook's COM reference before keeping the new one, so
            // swapping workbooks through this property doesn't leave the old reference held.
            set
            {
                if (oldWorkbook != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oldWorkbook);
                }
                oldWorkbook = value;
            }
        }
        #endregion

        /// <summary>
        /// Opens the file in the running Excel instance and returns the layout code from
        /// IsNewVersionWB: 1 for the newer layout, 2 for the older one, 0 when the hidden sheet
        /// couldn't be read. isNewVersion is true only for 1. On failure the user sees a dialog,
        /// the error is logged and the exception is rethrown to the caller.
        /// </summary>
        public int OpenOldWorkBook(string FilePath)
        {
            try
            {
                this.oldWorkbook = this.ExcelApp.Workbooks.Open(FilePath);
                int isNewVersion = IsNewVersionWB(oldWorkbook);
                this.isNewVersion = isNewVersion == 1 ? true : false;
                return isNewVersion;
            }
            catch(Exception ex)
            {
                ErrorMessage em = new ErrorMessage("An error has occurred while trying to open the workbook containing settings. " + ErrorMessages.ContactSupport, ex.Message);
                em.ShowDialog();
                new ErrorLog(ex);
                throw;
            }

        }

        /// <summary>
        /// Classifies a workbook by its hidden sheet: the TabNameCol range exists only in the newer
        /// layout, giving 1, otherwise 2. Any exception, such as a missing "hidden" sheet, returns
        /// 0. As a side effect it stores the WBYear value in oldWorkbookVersion, which SetB1Codes
        /// depends on.
        /// </summary>
        private int IsNewVersionWB(Workbook wb)
        {
            Worksheet ws = null;
            Sheets sheets = null;
            try
            {
                sheets = wb.Sheets;
                ws = sheets["hidden"];
                EWSBaseSheet shtHidden = new EWSBaseSheet(ws, false);

                string wbYear = shtHidden.GetRangeValue("WBYear");            
                oldWorkbookVersion = Functions.CellValueToInt(wbYear);


                if (shtHidden.CheckIfRangeExists("TabNameCol"))
                {
                    return 1;
                }
                else { return 2; }
            }
            catch { return 0; }
            finally
            {
                if (ws != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(ws);
                }
                if (sheets != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(sheets);
                }
            }
        }

        /// <summary>
        /// Copies the settings both layouts share from the old Setup sheet to the current Setup
        /// sheet, then leaves Source, Target and ssImport set for the caller. Errors are logged and
        /// swallowed, so callers check Source and Target for null before going on.
        /// </summary>
        private void ImportSettingsCommon()
        {
            Sheets sheets = null;
            // Not released in finally, because Source keeps wrapping this worksheet for the later
            // imports.
            Worksheet sheet = null;
            try
            {
                sheets = oldWorkbook.Sheets;
                sheet = sheets["Setup"];
                Source = new EWSBaseSheet(sheet, false);
                Target = new EWSBaseSheet("Setup");
                ssImport = new SingleSettingImport();
                ssImport.Source = Source;
                ssImport.Target = Target;
                // Events are on only while qSystem is written, so Excel event handlers react to
                // that one change and not to the settings copied after it. Events are left off
                // when this method ends.
                ExcelApp.EnableEvents = true;
                ssImport.ImportSetting("qSystem");
                ExcelApp.EnableEvents = false;
                ssImport.ImportSetting("dbPath");
                ssImport.ImportSetting("fPassword");
                ssImport.ImportSetting("CSVPath");
                ssImport.ImportSetting("ReverseCSVPath");
                ssImport.ImportSetting("codeAP");
                ssImport.ImportSetting("codeAR");
                ssImport.ImportSetting("codeGST");
                ssImport.ImportSetting("codeGSTInput");
                ssImport.ImportSetting("codeGSTOutput");
                ssImport.ImportSetting("taxCode1");
                ssImport.ImportSetting("taxCode2");
                ssImport.ImportSetting("taxCode3");
                ssImport.ImportSetting("taxCode4");
                ssImport.ImportSetting("codePL");
             
            }
            catch (Exception ex)
            {
                new ErrorLog(ex);
            }
            finally
            {
                if (sheets != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(sheets);
                }
            }
        }


        /// <summary>
        /// Import path for workbooks classified as the newer layout (code 1). It unprotects the
        /// target through SheetProtect before writing the review, lock and link settings, then
        /// copies B1 codes whose tab names are in column E and codes in column C. There is no
        /// catch, so exceptions reach the caller, but the finally block still restores protection,
        /// closes the old workbook when CleanUpOldWorkbook is set, and resets the cursor.
        /// </summary>
        public void ImportSettingsNewVersion()
        {
            SheetProtect shProt = null;
            try
            {
                this.ExcelApp.Cursor = XlMousePointer.xlWait;
                // Must be set before GetB1Codes runs, since it builds tab name addresses from this
                // column.
                tabNameCol = "E";
                ImportSettingsCommon();
                if (Target != null && Source != null)
                {
                    shProt = new SheetProtect(Target);
                    shProt.CheckProtection();
                    ssImport.ImportSetting("rPasswordL2");
                    ssImport.ImportSetting("rPasswordL1");
                    ssImport.ImportSetting("rTrackChangesL3");
                    ssImport.ImportSetting("rTrackChangesL2");
                    ssImport.ImportSetting("rTrackChangesL1");
                    ssImport.ImportSetting("rTrackChangesOption");
                    ssImport.ImportSetting("rLockReviewOption");
                    ssImport.ImportSetting("rLockL2");
                    ssImport.ImportSetting("rLockL1");
                    ssImport.ImportSetting("rLockRework");
                    ssImport.ImportSetting("rVariance");
                    ssImport.ImportSetting("rD3GSTInput");
                    ssImport.ImportSetting("rD3GSTOutput");
                    ssImport.ImportSetting("Separator");
                    ssImport.ImportSetting("RangeIndicator");
                    ssImport.ImportSetting("rB1RangeOpt");
                    ssImport.ImportSetting("rShowValidationSheet");
                    ssImport.ImportSetting("DefaultJournalSheet");
                    ssImport.ImportSetting("rollforward_settings");
                    ssImport.ImportSetting("iFirmSiteURL");
                    ssImport.ImportSetting("rExcludeReviewOption");
                    ssImport.ImportSetting("rExcludeL2");
                    ssImport.ImportSetting("rExcludeL1");
                    ssImport.ImportSetting("rExcludeRework");
                    ssImport.ImportSetting("rSDLocation");
                    ssImport.ImportSetting("rSharepointSite");
                    ssImport.ImportSetting("rSharepointDrive");
                    ssImport.ImportSetting("rRelativeAbsoluteLink");
                    ssImport.ImportSetting("rEmbedLink");
                    ssImport.ImportSetting("rFYIID");
                    ssImport.ImportSetting("rFYISecret");
                    // Imports rD3GSTOther1 through rD3GSTOther4.
                    for (int i = 1; i <= 4; i++)
                    {
                        ssImport.ImportSetting($"rD3GSTOther{i.ToString()}");
                    }
                    ssImport.ImportSetting("GSTCodes");
                    ssImport.ImportSetting("taxationCodes");
                    //Import B1 codes
                    List<B1Code> codes = this.GetB1Codes("B1", "CAReview", "C");
                    if (codes.Count > 0)
                    {
                        this.SetB1Codes(codes, "CAReview");
                    }
                    codes = this.GetB1Codes("B1", "CLReview", "C");
                    if (codes.Count > 0)
                    {
                        this.SetB1Codes(codes, "CLReview");
                    }
                    codes = this.GetB1Codes("B1", "NCAReview", "C");
                    if (codes.Count > 0)
                    {
                        this.SetB1Codes(codes, "NCAReview");
                    }
                    codes = this.GetB1Codes("B1", "NCLReview", "C");
                    if (codes.Count > 0)
                    {
                        this.SetB1Codes(codes, "NCLReview");
                    }
                    codes = this.GetB1Codes("B1", "PLReview", "C");
                    if (codes.Count > 0)
                    {
                        this.SetB1Codes(codes, "PLReview");
                    }
                    codes = this.GetB1Codes("B1", "CAAReview", "C");
                    if (codes.Count > 0)
                    {
                        this.SetB1Codes(codes, "CAAReview");
                    }
                }

            }
            finally
            {
                if (shProt != null)
                {
                    // Runs even after an exception, so the target sheet is not left unprotected.
                    shProt.Reprotect(false);
                }
                if (CleanUpOldWorkbook)
                {
                    oldWorkbook.Close(false);
                }
                this.ExcelApp.Cursor = XlMousePointer.xlDefault;
                
            }

        }

        /// <summary>
        /// Import path for the older layout, where tab names sit in column A and codes in column B.
        /// The settings that the newer layout keeps as named ranges are instead rebuilt from cell
        /// positions by GetGSTD3CodesOld and GetGSTTaxationCodesOld. The old workbook is always
        /// closed in finally, whether or not CleanUpOldWorkbook is set.
        /// </summary>
        public void ImportSettingsOldVersion()
        {
            try
            {
                tabNameCol = "A";
                ImportSettingsCommon();
                if (Target != null && Source != null)
                {
                    

                    GetGSTD3CodesOld();
                    // GST codes are taken from the fourth cell of the range onward and taxation
                    // codes from the fifth, so the leading cells are skipped.
                    GetGSTTaxationCodesOld("GSTCodes", startFrom: 4);
                    GetGSTTaxationCodesOld("TaxationCodes", startFrom: 5);
                    List<B1Code> codes = this.GetB1Codes("B1", "CAReview", "B");
                    if(codes.Count > 0)
                    {
                        this.SetB1Codes(codes, "CAReview");
                    }
                    codes = this.GetB1Codes("B1", "CLReview", "B");
                    if (codes.Count > 0)
                    {
                        this.SetB1Codes(codes, "CLReview");
                    }
                    codes = this.GetB1Codes("B1", "NCAReview", "B");
                    if (codes.Count > 0)
                    {
                        this.SetB1Codes(codes, "NCAReview");
                    }
                    codes = this.GetB1Codes("B1", "NCLReview", "B");
                    if (codes.Count > 0)
                    {
                        this.SetB1Codes(codes, "NCLReview");
                    }
                    codes = this.GetB1Codes("B1", "PLReview", "B");
                    if (codes.Count > 0)
                    {
                        this.SetB1Codes(codes, "PLReview");
                    }
                    codes = this.GetB1Codes("B1", "CAAReview", "B");
                    if (codes.Count > 0)
                    {
                        this.SetB1Codes(codes, "CAAReview");
                    }
                }
            }
            finally
            {
                oldWorkbook.Close(false);
            }
        }

        /// <summary>
        /// Reads the six cells from 8 rows above codePL down to 3 rows above it, in the same
        /// column, and writes them in that order to rD3GSTInput, rD3GSTOutput and rD3GSTOther1 to
        /// rD3GSTOther4. An empty cell becomes an empty string, so the list always has six entries
        /// and the index lookups below stay in range. For example, the cell 8 rows above codePL
        /// goes to rD3GSTInput and the cell 3 rows above goes to rD3GSTOther4.
        /// </summary>
        public void GetGSTD3CodesOld()
        {
            Microsoft.Office.Interop.Excel.Range codePL = null;
            Microsoft.Office.Interop.Excel.Range rg = null;
            try
            {
                //find the range containing the GST & D3 codes
                codePL = ((_Worksheet)Source.WS)["codePL"];
                //set an array to store all values from range
                List<string> codes = new List<string>();
                //loop through the range 1 by 1 to set the value of the named ranges
                for (int i = -8; i <= -3; i++)
                {

                    rg = codePL.get_Offset(i, 0);
                    if (rg.Value2 != null)
                    {
                        codes.Add(rg.Value2.ToString());
                    }
                    else
                    {
                        codes.Add(string.Empty);
                    }
                    Marshal.ReleaseComObject(rg);
                }
                //set named ranges to the values
                Target.SetRangeValue<string>(codes[0], "rD3GSTInput");
                Target.SetRangeValue<string>(codes[1], "rD3GSTOutput");
                Target.SetRangeValue<string>(codes[2], "rD3GSTOther1");
                Target.SetRangeValue<string>(codes[3], "rD3GSTOther2");
                Target.SetRangeValue<string>(codes[4], "rD3GSTOther3");
                Target.SetRangeValue<string>(codes[5], "rD3GSTOther4");

            }
            finally
            {
                //cleanup interops
                if (codePL != null)
                {
                    Marshal.ReleaseComObject(codePL);
                }
                if (rg != null)
                {
                    Marshal.ReleaseComObject(rg);
                }
            }
        }

        /// <summary>
        /// Appends each non-empty cell of the old range, from cell number startFrom to the last
        /// cell, to the same-named range on the target sheet as a comma-separated list. Appending
        /// starts from whatever the target already holds. For example, with an empty target and
        /// cells 4 to 6 holding "A", empty and "C", the target ends up as "A,C".
        /// </summary>
        public void GetGSTTaxationCodesOld(string rangeName, int startFrom)
        {
            Microsoft.Office.Interop.Excel.Range rgGTCodes = null,
                                                 rg = null,
                                                 cells = null;
            try
            {
                rgGTCodes = ((_Worksheet)Source.WS)[rangeName];
                cells = rgGTCodes.Cells;
                // Cells is indexed from 1, so startFrom counts from the first cell of the range; a
                // startFrom larger than the cell count reads nothing.
                for (int i = startFrom; i <= cells.Count; i++)
                {
                    rg = cells[i];
                    if (rg.Value2 != null)
                    {
                        // The target is re-read on each hit so each value is added to the text
                        // built so far.
                        string val = Target.GetRangeValue(rangeName);
                        if (val != string.Empty)
                        {
                            Target.SetRangeValue<string>(val + "," + rg.Value2.ToString(), rangeName);
                        }
                        else
                        {
                            Target.SetRangeValue<string>(rg.Value2.ToString(), rangeName);
                        }
                    }
                    Marshal.ReleaseComObject(rg);
                }

            }
            finally
            {
                //cleanup interops
                if (rgGTCodes != null)
                {
                    Marshal.ReleaseComObject(rgGTCodes);
                }
                if (rg != null)
                {
                    Marshal.ReleaseComObject(rg);
                }
                if (cells != null)
                {
                    Marshal.ReleaseComObject(cells);
                }
            }
        }

        /// <summary>
        /// Collects code and tab name pairs from one named section on a sheet of the old workbook,
        /// keeping only rows whose code cell is unlocked. Row addresses are built from the column
        /// letter and tabNameCol, so tabNameCol must be set first. Any exception discards the rows
        /// gathered so far and returns an empty list, which callers treat as nothing to copy.
        /// </summary>
        public List<B1Code> GetB1Codes(string tabName, string section, string column)
        {
            Worksheet ws = null;
            Sheets sheets = null;
            Microsoft.Office.Interop.Excel.Range rgSection = null,
                                                 rgRows = null,
                                                 rgFirstRow = null,
                                                 rgLockValue = null,
                                                 rgTabName = null;
            List<B1Code> codes = new List<B1Code>();
            try
            {
                sheets = this.OldWorkbook.Sheets;
                ws = sheets[tabName];
                rgSection = ((_Worksheet)ws)[section];
                rgRows = rgSection.Rows;
                rgFirstRow = rgRows[1];
                int rg1Row = rgFirstRow.Row;
                int count = rgRows.Count;
                // Runs from the section's first row through first row plus row count. For example,
                // a 10-row section starting at row 20 reads rows 20 to 30.
                for (int i = rg1Row; i <= rg1Row+count; i++)
                {
                    rgLockValue = ((_Worksheet)ws)[column + i.ToString()];
                    rgTabName = ((_Worksheet)ws)[tabNameCol + i.ToString()];
                    // Locked cells are skipped, so only rows a user could edit in the old workbook
                    // are carried over.
                    if (rgLockValue.Locked == false)
                    {
                        codes.Add(new B1Code
                        {
                            code = rgLockValue.Value2 != null ? rgLockValue.Value2.ToString() : string.Empty,
                            tabname = rgTabName.Value2 != null ? rgTabName.Value2.ToString() : string.Empty
                        });
                    }
                    Marshal.ReleaseComObject(rgLockValue);
                    Marshal.ReleaseComObject(rgTabName);
                }
                return codes;
            }
            catch
            {
                return new List<B1Code>();
            }
            finally
            {
                if (ws != null)
                {
                    Marshal.ReleaseComObject(ws);
                }
                if (sheets != null)
                {
                    Marshal.ReleaseComObject(sheets);
                }
                if (rgSection != null)
                {
                    Marshal.ReleaseComObject(rgSection);
                }
                if (rgRows != null)
                {
                    Marshal.ReleaseComObject(rgRows);
                }
                if (rgFirstRow != null)
                {
                    Marshal.ReleaseComObject(rgFirstRow);
                }
                if (rgLockValue != null)
                {
                    Marshal.ReleaseComObject(rgLockValue);
                }
                if (rgTabName != null)
                {
                    Marshal.ReleaseComObject(rgTabName);
                }
            }

        }

        /// <summary>
        /// Writes codes into one named section of the current workpapers' B1 sheet. Each row's code
        /// cell is in the section's first column, and its tab name is two columns to the right. A
        /// row is filled only when its tab name is non-empty, its code cell is unlocked and a
        /// matching code is found. Rows with no match keep their current value. Errors are logged
        /// and swallowed.
        /// </summary>
        public void SetB1Codes(List<B1Code> codes, string section)
        {
            Microsoft.Office.Interop.Excel.Range rgSection = null,
                                                 rgRows = null,
                                                 rgFirstRow = null;
            Worksheet ws = null;
            Sheets sheets = null;
            try
            {
                sheets = this.ewsWorkpapers.WB.Worksheets;
                ws = sheets["B1"];
                rgSection = ((_Worksheet)ws)[section];
                rgRows = rgSection.Rows;
                rgFirstRow = rgRows[1];
                int firstRow = rgFirstRow.Row;
                // Covers the section's rows except the last. For example, a 10-row section
                // starting at row 20 gives rows 20 to 28.
                int lastRow = firstRow + rgRows.Count - 2;
                int column = rgSection.Column;
                for (int i = firstRow;i<=lastRow; i++)
                {
                    Microsoft.Office.Interop.Excel.Range rgCode = ws.Cells[i, column];
                    Microsoft.Office.Interop.Excel.Range rgTabName = rgCode.get_Offset(0, 2);

                    if (rgTabName.get_Value(Type.Missing) != null && rgCode.Locked == false)
                    {
                        string tabName = rgTabName.Value2;
                        B1Code codeSelected = null;
                        // A zero year means it was never read or read as zero, so the hidden sheet
                        // of the still-open old workbook is read again. If the year stays 0, the
                        // older mapping below is used, since 0 is below 2025.
                        if (oldWorkbookVersion == 0)
                        {
                            IsNewVersionWB(oldWorkbook);
                        }

                        //if initial version is 2024 0r earlier, use the previous version mapping.
                        // find the correct code for tab name 
                        if (oldWorkbookVersion < 2025)
                        {
                            // Tab names in the current workbook are mapped to the names they had
                            // in older workbooks. V1 (4) to V1 (12) take the code of the tab
                            // numbered one lower. V1 (14) to V1 (18) take the code of the tab
                            // numbered two lower. V1 (3), V1 (13) and V1 (19) get nothing, and any
                            // other name matches itself. For example, a row for V1 (14) takes the
                            // code saved against V1 (12).
                            switch (tabName)
                            {
                                case "V1 (3)":
                                    break;
                                case "V1 (13)"://duplicated
                                    break;
                                case "V1 (19)"://duplicated
                                    break;
                                case "V1 (4)":
                                    codeSelected = codes.Find(x => x.tabname == "V1 (3)");//old is V1 (3)
                                    break;
                                case "V1 (5)":
                                    codeSelected = codes.Find(x => x.tabname == "V1 (4)");//old is V1 (4)
                                    break;
                                case "V1 (6)":
                                    codeSelected = codes.Find(x => x.tabname == "V1 (5)");//old is V1 (5)
                                    break;
                                case "V1 (7)":
                                    codeSelected = codes.Find(x => x.tabname == "V1 (6)");//old is V1 (6)
                                    break;
                                case "V1 (8)":
                                    codeSelected = codes.Find(x => x.tabname == "V1 (7)");//old is V1 (7)
                                    break;
                                case "V1 (9)":
                                    codeSelected = codes.Find(x => x.tabname == "V1 (8)");//old is V1 (8)
                                    break;
                                case "V1 (10)":
                                    codeSelected = codes.Find(x => x.tabname == "V1 (9)");//old is V1 (9)
                                    break;
                                case "V1 (11)":
                                    codeSelected = codes.Find(x => x.tabname == "V1 (10)");//old is V1 (10)
                                    break;
                                case "V1 (12)":
                                    codeSelected = codes.Find(x => x.tabname == "V1 (11)");//old is V1 (11)
                                    break;
                                case "V1 (14)":
                                    codeSelected = codes.Find(x => x.tabname == "V1 (12)");//old is V1 (12)
                                    break;
                                case "V1 (15)":
                                    codeSelected = codes.Find(x => x.tabname == "V1 (13)");//old is V1 (13)
                                    break;
                                case "V1 (16)":
                                    codeSelected = codes.Find(x => x.tabname == "V1 (14)");//old is V1 (14)
                                    break;
                                case "V1 (17)":
                                    codeSelected = codes.Find(x => x.tabname == "V1 (15)");//old is V1 (15)
                                    break;
                                case "V1 (18)":
                                    codeSelected = codes.Find(x => x.tabname == "V1 (16)");//old is V1 (16)
                                    break;
                                default:
                                    codeSelected = codes.Find(x => x.tabname == tabName);
                                    break;
                            }
                        }
                        else
                        {
                           codeSelected = codes.Find(x => x.tabname == tabName);
                        }
                        // When a tab name is found more than once, List.Find takes its first entry
                        // from the old workbook.
                        if (codeSelected != null)
                        {
                            rgCode.Value2 = codeSelected.code;
                        }
                    }
                    Marshal.ReleaseComObject(rgCode);
                    Marshal.ReleaseComObject(rgTabName);
                }
            }
            catch (Exception ex) { new ErrorLog(ex); }
            finally
            {
                if (rgSection != null)
                {
                    Marshal.ReleaseComObject(rgSection);
                }
                if (rgRows != null)
                {
                    Marshal.ReleaseComObject(rgRows);
                }
                if (rgFirstRow != null)
                {
                    Marshal.ReleaseComObject(rgFirstRow);
                }
                if (ws != null)
                {
                    Marshal.ReleaseComObject(ws);
                }
                if (sheets != null)
                {
                    Marshal.ReleaseComObject(sheets);
                }
            }
        }
    }
}
