// The reviewer toggle set: keeps the four reviewer toggle buttons mutually exclusive and in step with a sheet status.
using AddinExpress.MSO;

namespace LorraRex
{
    public static class ReviewerControlSet
    {
        private static readonly string[] ButtonNames = { "btnReworkRequired", "btnLevel1Review", "btnLevel2Review", "btnComplete" };

        public static bool GetButtonState(string buttonName)
        {
            ADXRibbonButton button = ButtonRetrieval.GetButtonFromRibbon(AddinModule.CurrentInstance.tabLorraRex, buttonName);
            return button != null && button.Pressed;
        }

        /// <summary>
        /// Presses the button of a review status and releases the others; a status without a reviewer button releases all four.
        /// </summary>
        public static void ToggleReviewerButtons_StatusId(EnumSheetStatus status)
        {
            ToggleReviewerButtons_ButtonName(GetButtonName(status));
        }

        /// <summary>
        /// Presses the named button and releases the others.
        /// </summary>
        public static void ToggleReviewerButtons_ButtonName(string buttonName)
        {
            foreach (string name in ButtonNames)
                RibbonControlSetter.SetButtonState(name, name == buttonName);
        }

        public static string GetButtonName(EnumSheetStatus status)
        {
            switch (status)
            {
                case EnumSheetStatus.rework_required:
                    return "btnReworkRequired";
                case EnumSheetStatus.level1_review:
                    return "btnLevel1Review";
                case EnumSheetStatus.level2_review:
                    return "btnLevel2Review";
                case EnumSheetStatus.complete:
                    return "btnComplete";
                default:
                    return "";
            }
        }
    }
}
