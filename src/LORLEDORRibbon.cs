/*
 * A ribbon variant that hides every group on the LorraRex tab except the one whose Id is
 * "Activation". It does this whether the ribbon is enabled or disabled. Setting RibbonEnabled
 * stores the flag and then calls DisableRibbon or CheckRibbon, and both end in UpdateRibbon.
 */
using AddinExpress.MSO;
using System;

namespace LorraRex
{
    public class LORLEDORRibbon : BaseRibbon
    {
        public LORLEDORRibbon()
        {
            wsWorkpapers = (LORLEDORWorkpapers)AddinModule.CurrentInstance.wsWorkpapers;
        }

        public override bool RibbonEnabled
        {
            get
            {
                return ribbonEnabled;
            }

            set
            {
                // The field is stored first because the condition below reads it back through the
                // getter.
                ribbonEnabled = value;

                if (!RibbonEnabled)
                {
                    DisableRibbon();
                }
                else
                {
                    CheckRibbon();
                }
            }
        }

        public override void CheckRibbon(string sheetName = "")
        {
            try
            {
                UpdateRibbon();
            }
            catch (Exception ex)
            {
                ErrorLog errorLog = new ErrorLog(ex);
                // Logs the error, then rethrows so that the caller of CheckRibbon, including the
                // RibbonEnabled setter, still sees the failure.
                throw;
            }
        }

        public override void UpdateRibbon()
        {
            foreach (ADXRibbonGroup group in AddinModule.CurrentInstance.tabLorraRex.Controls)
            {
                // The group Id match is exact. Groups are only ever hidden here, never shown
                // again.
                if (group.Id != "Activation")
                {
                    group.Visible = false;
                }
            }
        }

        public override void DisableRibbon()
        {
            UpdateRibbon();
        }
    }
}
