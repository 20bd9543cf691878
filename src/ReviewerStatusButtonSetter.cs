// The reviewer status setter: shows a sheet's status in the ddStatus dropdown and the reviewer toggle buttons.
using AddinExpress.MSO;

namespace LorraRex
{
    public class ReviewerStatusButtonSetter
    {
        /// <summary>
        /// Sheets without a status (not applicable) leave the status controls disabled; Workbench shows the highest status of all sheets.
        /// </summary>
        public void Set_StatusDropDown_ReviewerToggleButtons(string sheetName)
        {
            SheetStatus sheetStatus = new SheetStatus(sheetName, true);
            bool hasStatus = sheetStatus.Status != EnumSheetStatus.not_applicable;

            ADXRibbonDropDown ddStatus = ButtonRetrieval.GetDropDownFromRibbon(AddinModule.CurrentInstance.tabLorraRex, "ddStatus");
            ddStatus.Enabled = hasStatus;
            RibbonControlSetter.SetDropdownSelectedId("ddStatus", sheetStatus.Status);

            foreach (string name in new[] { "btnReworkRequired", "btnLevel1Review", "btnLevel2Review", "btnComplete" })
                ButtonRetrieval.GetButtonFromRibbon(AddinModule.CurrentInstance.tabLorraRex, name).Enabled = hasStatus;
            ReviewerControlSet.ToggleReviewerButtons_StatusId(sheetStatus.Status);
        }
    }
}
