/*
 * Keeps each worksheet's review stage in step across the hidden data sheet, the tab colour, the
 * sheet's lock or track-changes setting, the Workbench job status and the ribbon. A SheetStatus is
 * built for one named sheet or for the active sheet, and it reads the stored stage at once.
 * Assigning Status runs SetSheetStatus. That loads the Setup exclusion lists, applies the stage
 * through SetSheetStatus_Single to one sheet (or, for Workbench, to every sheet), then refreshes
 * the Workbench job status. Screen updating is off for the whole change and is restored in a
 * finally block.
 */
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
namespace LorraRex
{
    /// <summary>
    /// Holds the review stage for one sheet name. The private status field changes only in
    /// GetSheetStatus or after SetSheetStatus has applied a stage, so a cancelled Workbench prompt
    /// leaves it as it was.
    /// </summary>
    public class SheetStatus
    {
        private EnumSheetStatus status;

        /// <summary>
        /// Reads the stored stage immediately, so the add-in's workpapers object must already exist
        /// when this runs.
        /// </summary>
        public SheetStatus(string tabName, bool maxStatus = false)
        {
            this.TabName = tabName;
            this.ewsWorkpapers = (EWSWorkpapers)AddinModule.CurrentInstance.wsWorkpapers;
            this.GetSheetStatus(maxStatus);
        }

        /// <summary>
        /// Takes the name from the active sheet and releases the COM worksheet in finally, even if
        /// reading the status throws.
        /// </summary>
        public SheetStatus(bool maxStatus = false)
        {
            Worksheet tab = null;
            try
            {
                tab = (Worksheet)AddinModule.CurrentInstance.ExcelApp.ActiveSheet;
                this.TabName = tab.Name;
                this.ewsWorkpapers = (EWSWorkpapers)AddinModule.CurrentInstance.wsWorkpapers;
                this.GetSheetStatus(maxStatus);
            }
            finally
            {
                if (tab != null)
                    Marshal.ReleaseComObject(tab);
            }
        }

        public HiddenSheet Hidden { get; set; }

        /// <summary>
        /// TabName is a public property that allows you to get or set the current Tab Name (sheet name)
        /// </summary>
        public string TabName { get; set; }
        public EWSWorkpapers ewsWorkpapers { get; set; }

        /// <summary>
        /// Assigning writes to the workbook, may show a confirmation box, and updates the tab and
        /// ribbon; it is not a plain field set.
        /// </summary>
        public EnumSheetStatus Status
        {
            get => this.status;
            set => this.SetSheetStatus(value);
        }

        /// <summary>
        /// Sheet names exempt from the lock or track-changes setting for each stage. These lists
        /// are null until SetExcludedSheets runs.
        /// </summary>
        public List<string> l3_Exclude { get; set; }
        public List<string> l2_Exclude { get; set; }
        public List<string> l1_Exclude { get; set; }
        public List<string> l_Rework_Exclude { get; set; }

        public void GetSheetStatus(
          bool max = false)
        {
            // Defaults to not_applicable, which is what a sheet with no stored data, or with a
            // section of n/a, reports.
            this.status = EnumSheetStatus.not_applicable;
            SheetData sheetData = this.ewsWorkpapers.hiddenSheet.RetrieveSheetData(this.TabName);
            if (sheetData != null)
            {
                // A stored 0 is read as 1, so a tracked sheet whose SheetStatus was never set
                // reports the enum value 1.
                if (sheetData.Section != "n/a")
                    this.status = (EnumSheetStatus)(sheetData.SheetStatus == 0 ? 1 : sheetData.SheetStatus);
                // For Workbench with a nonzero stored stage, this overrides the line above. When
                // max is true it uses the largest number in the hidden sheet's Sheet_Status range
                // instead of its own stored value.
                if (this.TabName == "Workbench" && sheetData.SheetStatus != 0)
                    this.status = (EnumSheetStatus)(max ? (int)this.ewsWorkpapers.hiddenSheet.GetMaxNumberInRange("Sheet_Status") : sheetData.SheetStatus);
            }
        }

        public void SetExcludedSheets()
        {
            // The lists are reset to empty before the existence check, so
            // ExcludeSheetFromReviewStatus never meets null after this call, even when Setup lacks
            // the ranges.
            this.l3_Exclude = new List<string>();
            this.l2_Exclude = new List<string>();
            this.l1_Exclude = new List<string>();
            this.l_Rework_Exclude = new List<string>();
            EWSBaseSheet setupSheet = new EWSBaseSheet("Setup");
            // Only rExcludeReviewOption is checked; the other three ranges are read without a
            // check once it exists.
            if (!setupSheet.CheckIfRangeExists("rExcludeReviewOption"))
                return;
            // A value such as "B1, Workbench" splits on commas and trims to ["B1", "Workbench"];
            // Contains then matches sheet names exactly and case-sensitively.
            this.l3_Exclude = setupSheet.GetRangeValue("rExcludeReviewOption").Split(',').Select<string, string>(p => p.Trim()).ToList<string>();
            this.l2_Exclude = setupSheet.GetRangeValue("rExcludeL2").Split(',').Select<string, string>(p => p.Trim()).ToList<string>();
            this.l1_Exclude = setupSheet.GetRangeValue("rExcludeL1").Split(',').Select<string, string>(p => p.Trim()).ToList<string>();
            this.l_Rework_Exclude = setupSheet.GetRangeValue("rExcludeRework").Split(',').Select<string, string>(p => p.Trim()).ToList<string>();
        }

        public void SetSheetStatus(EnumSheetStatus _status)
        {
            Worksheet worksheet = null;
            Sheets sheets = null;
            Workbook wb = this.ewsWorkpapers.WB;
            try
            {
                // Screen updating goes off before the confirmation box and comes back on in
                // finally, including when the user cancels.
                Functions.Events_ScreenUpdating(false);
                // The lists are loaded here because SetSheetStatus_Single relies on them through
                // ExcludeSheetFromReviewStatus.
                this.SetExcludedSheets();
                // Setting Workbench applies the stage to every worksheet in the workbook. Sheets
                // without stored data, or with section n/a, are skipped inside
                // SetSheetStatus_Single.
                if (this.TabName == "Workbench")
                {
                    if (MessageBox.Show(string.Format("Are you sure you want to update all sheets to {0}", Functions.GetEnumDescription(_status)), "Update status - all sheets", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) != DialogResult.OK)
                    { this.ewsWorkpapers.thisRibbon.CheckRibbon(this.TabName); return; }
                    sheets = wb.Worksheets;
                    // Excel interop collections are 1-based, so index runs from 1 to Count.
                    for (int index = 1; index <= sheets.Count; ++index)
                    {
                        worksheet = (Worksheet)sheets[index];
                        this.SetSheetStatus_Single(worksheet.Name, _status);
                        if (worksheet != null)
                        { Marshal.ReleaseComObject(worksheet); worksheet = null; }
                    }
                    // The Workbench job status is refreshed once after all sheets, not once per
                    // sheet.
                    this.UpDateWorkbenchJobStatus();
                    this.status = _status;
                }
                else
                {
                    this.SetSheetStatus_Single(this.TabName, _status);
                    this.UpDateWorkbenchJobStatus();
                    this.status = _status;
                }
                // The ribbon is rechecked for this tab after the change so its controls match the
                // new stage.
                this.ewsWorkpapers.thisRibbon.CheckRibbon(this.TabName);
            }
            finally
            {
                if (worksheet != null)
                    Marshal.ReleaseComObject(worksheet);
                if (sheets != null)
                    Marshal.ReleaseComObject(sheets);
                Functions.Events_ScreenUpdating(true);
            }
        }

        public void SetSheetStatus_Single(string sheetName, EnumSheetStatus _status)
        {
            // Workbench passes even when its section is n/a, so its stage is stored whenever it
            // has data; other n/a sheets are left untouched.
            SheetData sheetData = this.ewsWorkpapers.hiddenSheet.RetrieveSheetData(sheetName);
            if (sheetData != null && (sheetData.Section != "n/a" || sheetName == "Workbench"))
            {
                this.ewsWorkpapers.hiddenSheet.SetSheetData<EnumSheetStatus>(sheetName, "SheetStatus", _status);
                this.SetTabColour(_status, sheetName);
                // An excluded sheet still gets the new stored stage and tab colour. Its lock
                // setting is applied as not_started, which clears it.
                if(!ExcludeSheetFromReviewStatus(sheetName, _status))
                    this.SetReviewStatus(sheetName, _status);
                else
                    this.SetReviewStatus(sheetName, EnumSheetStatus.not_started);
            }
        }

        /// <summary>
        /// Needs SetExcludedSheets to have run first, since the lists start null. Stages other than
        /// the four review stages are never excluded.
        /// </summary>
        public bool ExcludeSheetFromReviewStatus(string sheetName, EnumSheetStatus _status)
        {
            switch(_status)
            {
                case EnumSheetStatus.complete:
                    return this.l3_Exclude.Contains(sheetName);
                case EnumSheetStatus.level2_review:
                    return this.l2_Exclude.Contains(sheetName);
                case EnumSheetStatus.level1_review:
                    return this.l1_Exclude.Contains(sheetName);
                case EnumSheetStatus.rework_required:
                    return this.l_Rework_Exclude.Contains(sheetName);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Copies the Hidden sheet's rWBStatus into Workbench qJobStatus only when the two differ,
        /// so the sync and the update-date stamp run only on a real change.
        /// </summary>
        public void UpDateWorkbenchJobStatus()
        {
            WorkBenchSheet workBenchSheet = new WorkBenchSheet("Workbench");
            string jobStatus = workBenchSheet.GetRangeValue("qJobStatus");
            EWSBaseSheet hiddenSheet = new EWSBaseSheet("Hidden");
            string wbStatus = hiddenSheet.GetRangeValue("rWBStatus");
            if (!(jobStatus != wbStatus))
                return;
            workBenchSheet.SetRangeValue<string>(wbStatus, "qJobStatus");
            if (ButtonRetrieval.GetDropDownFromRibbon(AddinModule.CurrentInstance.tabLorraRex, "ddiFirmSync").SelectedItemId == "autosyncon")
                workBenchSheet.SyncStatus();
            workBenchSheet.UpdateJobStatusUpdateDate();
        }

        /// <summary>
        /// Each review stage gets its own fixed RGB colour converted to an OLE value, and any other
        /// stage clears the tab colour. Errors such as an unknown tab name are logged, not thrown,
        /// so one bad sheet does not stop the Workbench loop.
        /// </summary>
        public void SetTabColour(EnumSheetStatus status, string tabName)
        {
            Worksheet worksheet = null;
            try
            {
                worksheet = (Worksheet)this.ewsWorkpapers.WB.Sheets[tabName];
                switch (status)
                {
                    case EnumSheetStatus.needs_review:
                        worksheet.Tab.Color = ColorTranslator.ToOle(Color.FromArgb(229, 32, 46));
                        break;
                    case EnumSheetStatus.rework_required:
                        worksheet.Tab.Color = ColorTranslator.ToOle(Color.FromArgb(234, 143, 0));
                        break;
                    case EnumSheetStatus.level1_review:
                        worksheet.Tab.Color = ColorTranslator.ToOle(Color.FromArgb(133, 188, 32));
                        break;
                    case EnumSheetStatus.level2_review:
                        worksheet.Tab.Color = ColorTranslator.ToOle(Color.FromArgb(0, 152, 129));
                        break;
                    case EnumSheetStatus.complete:
                        worksheet.Tab.Color = ColorTranslator.ToOle(Color.FromArgb(0, 122, 195));
                        break;
                    default:
                        worksheet.Tab.ColorIndex = XlColorIndex.xlColorIndexNone;
                        break;
                }
            }
            catch (Exception ex)
            {
                new ErrorLog(ex, false);
            }
            finally
            {
                if (worksheet != null)
                    Marshal.ReleaseComObject(worksheet);
            }
        }

        public void SetReviewStatus(string sheetName, EnumSheetStatus _status)
        {
            string reviewStatus = "";
            // For each review stage the Setup lock flag wins: "R" there gives LOCKED. Otherwise an
            // "R" in that stage's track-changes flag gives TRACK CHANGES, and anything else gives
            // an empty string. For example, level1_review with rLockL1 blank and rTrackChangesL1
            // "R" yields TRACK CHANGES.
            switch (_status)
            {
                case EnumSheetStatus.rework_required:
                    if (Functions.GetRangeVal("Setup", "rLockRework") == "R")
                    {
                        reviewStatus = "LOCKED";
                        break;
                    }
                    reviewStatus = Functions.GetRangeVal("Setup", "rTrackChangesOption") == "R" ? "TRACK CHANGES" : "";
                    break;
                case EnumSheetStatus.level1_review:
                    if (Functions.GetRangeVal("Setup", "rLockL1") == "R")
                    {
                        reviewStatus = "LOCKED";
                        break;
                    }
                    reviewStatus = Functions.GetRangeVal("Setup", "rTrackChangesL1") == "R" ? "TRACK CHANGES" : "";
                    break;
                case EnumSheetStatus.level2_review:
                    if (Functions.GetRangeVal("Setup", "rLockL2") == "R")
                    {
                        reviewStatus = "LOCKED";
                        break;
                    }
                    reviewStatus = Functions.GetRangeVal("Setup", "rTrackChangesL2") == "R" ? "TRACK CHANGES" : "";
                    break;
                case EnumSheetStatus.complete:
                    if (Functions.GetRangeVal("Setup", "rLockReviewOption") == "R")
                    {
                        reviewStatus = "LOCKED";
                        break;
                    }
                    reviewStatus = Functions.GetRangeVal("Setup", "rTrackChangesL3") == "R" ? "TRACK CHANGES" : "";
                    break;
                // Stages without a review level, including not_started, clear the setting.
                default:
                    reviewStatus = "";
                    break;
            }
            // B1 goes through the shared b1Sheet object on the workpapers instance; every other
            // sheet gets a fresh EWSBaseSheet for its name.
            (sheetName == "B1" ? this.ewsWorkpapers.b1Sheet : new EWSBaseSheet(sheetName)).reviewStatus.Status = reviewStatus;
        }
    }
}
