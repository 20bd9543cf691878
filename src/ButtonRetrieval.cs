/*
 * Looks up a ribbon control by its Id by walking the groups of the add-in's tabLorraRex tab,
 * reached through AddinModule.CurrentInstance. Each method returns the first control, in group and
 * control order, whose Id equals the requested name, or null when none does. They differ only in
 * which control type they accept and how deep into boxes and split buttons they search.
 */
namespace LorraRex
{
    public static class ButtonRetrieval
    {
        /// <summary>
        /// Finds buttons at three places: directly in a group, one level inside a box, and inside
        /// the menu of a split button.
        /// </summary>
        public static AddinExpress.MSO.ADXRibbonButton GetButtonFromRibbon(AddinExpress.MSO.ADXRibbonTab tab, string btnName)
        {
            // The search runs over tabLorraRex, so results come from that tab's current control
            // tree.
            foreach (AddinExpress.MSO.ADXRibbonGroup group in AddinModule.CurrentInstance.tabLorraRex.Controls)
            {
                foreach (AddinExpress.MSO.ADXRibbonCustomControl ctrl in group.Controls)
                {
                    if (ctrl is AddinExpress.MSO.ADXRibbonButton)
                    {
                        AddinExpress.MSO.ADXRibbonButton rButton = ctrl as AddinExpress.MSO.ADXRibbonButton;
                        // String equality here is ordinal and case-sensitive, so an Id of "Save"
                        // does not match "save".
                        if (rButton.Id == btnName)
                            return rButton;
                    }
                    else if (ctrl is AddinExpress.MSO.ADXRibbonBox)
                    {
                        // Only the box's direct children are checked; a box nested in a box is not
                        // entered.
                        foreach (AddinExpress.MSO.ADXRibbonCustomControl btnCtrl in ctrl.AsRibbonBox.Controls)
                        {
                            if (btnCtrl is AddinExpress.MSO.ADXRibbonButton)
                            {
                                AddinExpress.MSO.ADXRibbonButton rButton = btnCtrl as AddinExpress.MSO.ADXRibbonButton;
                                if (rButton.Id == btnName)
                                    return rButton;
                            }
                        }
                    }
                    else if (ctrl is AddinExpress.MSO.ADXRibbonSplitButton)
                    {
                        foreach (AddinExpress.MSO.ADXRibbonCustomControl splitBtns in ctrl.AsRibbonSplitButton.Controls)
                        {
                            // Each child of the split button is treated as a menu, and that menu's
                            // controls are treated as buttons.
                            foreach (AddinExpress.MSO.ADXRibbonButton rBtn in (splitBtns as AddinExpress.MSO.ADXRibbonMenu).AsRibbonMenu.Controls)
                            {
                                if (rBtn.Id == btnName)
                                    return rBtn;
                            }
                        }
                    }
                }
            }

            // Reached when no button anywhere matched, so callers must handle null.
            return null;
        }

        /// <summary>
        /// Only split buttons placed directly in a group are matched; ones held inside a box are
        /// not searched.
        /// </summary>
        public static AddinExpress.MSO.ADXRibbonSplitButton GetSplitButtonFromRibbon(AddinExpress.MSO.ADXRibbonTab tab, string btnName)
        {
            foreach (AddinExpress.MSO.ADXRibbonGroup group in AddinModule.CurrentInstance.tabLorraRex.Controls)
            {
                foreach (AddinExpress.MSO.ADXRibbonCustomControl ctrl in group.Controls)
                {
                    if (ctrl is AddinExpress.MSO.ADXRibbonSplitButton)
                    {
                        AddinExpress.MSO.ADXRibbonSplitButton rButton = ctrl as AddinExpress.MSO.ADXRibbonSplitButton;
                        if (rButton.Id == btnName)
                            return rButton;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Drop-downs are matched both inside boxes and directly in a group, whichever comes first
        /// in control order.
        /// </summary>
        public static AddinExpress.MSO.ADXRibbonDropDown GetDropDownFromRibbon(AddinExpress.MSO.ADXRibbonTab tab, string ddName)
        {
            foreach (AddinExpress.MSO.ADXRibbonGroup group in AddinModule.CurrentInstance.tabLorraRex.Controls)
            {
                foreach (AddinExpress.MSO.ADXRibbonCustomControl ctrl in group.Controls)
                {
                    if (ctrl is AddinExpress.MSO.ADXRibbonBox)
                    {
                        // As with buttons, only one box level is searched.
                        foreach (AddinExpress.MSO.ADXRibbonCustomControl btnCtrl in ctrl.AsRibbonBox.Controls)
                        {
                            if (btnCtrl is AddinExpress.MSO.ADXRibbonDropDown)
                            {
                                AddinExpress.MSO.ADXRibbonDropDown rDD = btnCtrl as AddinExpress.MSO.ADXRibbonDropDown;
                                if (rDD.Id == ddName)
                                    return rDD;
                            }
                        }
                    }
                    else if (ctrl is AddinExpress.MSO.ADXRibbonDropDown)
                    {
                        AddinExpress.MSO.ADXRibbonDropDown rDD = ctrl as AddinExpress.MSO.ADXRibbonDropDown;
                        if (rDD.Id == ddName)
                            return rDD;
                    }
                }
            }

            // Null means no drop-down with that Id was found.
            return null;
        }
    }
}
