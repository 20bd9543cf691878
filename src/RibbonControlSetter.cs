// The ribbon control setter: sets a dropdown's selected item or a toggle button's state by control id.
using AddinExpress.MSO;

namespace LorraRex
{
    public static class RibbonControlSetter
    {
        /// <summary>
        /// The dropdown's item ids are the enum member names (e.g. "level1_review").
        /// </summary>
        public static void SetDropdownSelectedId(string dropDownId, EnumSheetStatus status)
        {
            ADXRibbonDropDown dropDown = ButtonRetrieval.GetDropDownFromRibbon(AddinModule.CurrentInstance.tabLorraRex, dropDownId);
            if (dropDown != null)
                dropDown.SelectedItemId = status.ToString();
        }

        public static void SetButtonState(string buttonId, bool pressed)
        {
            ADXRibbonButton button = ButtonRetrieval.GetButtonFromRibbon(AddinModule.CurrentInstance.tabLorraRex, buttonId);
            if (button != null)
                button.Pressed = pressed;
        }
    }
}
