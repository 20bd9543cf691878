/*
 * Binds a workbook to the LORLEDOR ribbon and event classes. PrepareWorkbook stores the workbook,
 * builds the ribbon, creates each event class once and attaches it, and refreshes the ribbon when
 * it is enabled. DisposeWorkbook detaches both event classes and hides the tab. A licence status
 * change re-attaches or detaches the hyperlink events and toggles the ribbon to match.
 */
using AddinExpress.MSO;
using System;
using static LorraRex.Functions;
using Microsoft.Office.Interop.Excel;
using System.Windows.Forms;

namespace LorraRex
{
    public class LORLEDORWorkpapers : BaseWorkbook
    {
        public LORLEDORWorkpapers() : base()
        {
        }

        public override void PrepareWorkbook(Workbook wBook, bool Trial = false)
        {
            WB = wBook;

            thisRibbon = new LORLEDORRibbon();
            thisRibbon.TabVisible = true;
            // The ribbon check uses != 0 while the event check below uses > 0. A negative trial
            // count therefore enables the ribbon but leaves the hyperlink events detached.
            thisRibbon.RibbonEnabled = addinModule.licenceWrapper.licence.IsActivated || addinModule.licenceWrapper.licence.TrialDaysRemaining != 0;

            // The event objects are created once and reused across calls. Because AttachEvents
            // detaches first, preparing the workbook again does not add duplicate handlers.
            if (lorledorEvents == null)
            {
                lorledorEvents = new LORLEDOREvents();
            }
            if (addinModule.licenceWrapper.licence.IsActivated || addinModule.licenceWrapper.licence.TrialDaysRemaining > 0)
            {
                lorledorEvents.AttachEvents();
            }
            
            if (lorledorRibbonEvents == null)
            {
                lorledorRibbonEvents = new LORLEDORRibbonEvents();
            }
            // The ribbon button events are attached whatever the licence state, so Activate and
            // Deactivate stay usable.
            lorledorRibbonEvents.AttachEvents();

            addinModule.licenceWrapper.GetLicense_Check();

            if (thisRibbon.RibbonEnabled)
            {
                FirstSheetActivation();
            }

            // Ribbon events always attach above, so this flag is true after every PrepareWorkbook
            // that does not throw.
            if (lorledorRibbonEvents.isAttached || lorledorEvents.isAttached)
            {
                isActive = true;
            }
        }

        public override void DisposeWorkbook()
        {
            // DisposeWorkbook relies on PrepareWorkbook having run first. A null event object
            // throws NullReferenceException here.
            if (lorledorEvents.isAttached)
            {
                lorledorEvents.DetachEvents();
            }
            if (lorledorRibbonEvents.isAttached)
            {
                lorledorRibbonEvents.DetachEvents();
            }
            thisRibbon.TabVisible = false;

            if (!(lorledorRibbonEvents.isAttached || lorledorEvents.isAttached))
            {
                isActive = false;
            }

        }

        public override void FirstSheetActivation()
        {
            Worksheet ws = null;
            try
            {
                ws = ExcelApp.ActiveSheet;
                string sheetName = ws.Name;

                thisRibbon.CheckRibbon();
            }
            finally
            {
                // Releases the ActiveSheet COM wrapper even when CheckRibbon throws.
                if (ws != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(ws);
            }
        }

        public override void license_StatusChanged(object sender, EventArgs e)
        {
            // Checks the exact runtime type, so a subclass of LORLEDORWorkpapers would be ignored.
            if (addinModule.wsWorkpapers.GetType().Equals(typeof(LORLEDORWorkpapers)))
            {
                if (addinModule.licenceWrapper.licence.IsActivated || addinModule.licenceWrapper.licence.TrialDaysRemaining > 0)
                {
                    lorledorEvents.AttachEvents();
                    thisRibbon.RibbonEnabled = true;

                }
                else
                {
                    lorledorEvents.DetachEvents();
                    thisRibbon.RibbonEnabled = false;
                }

            }
        }

        public override void CheckRibbonCurrentSheet()
        {
            Worksheet ws = null;
            try
            {
                ws = ExcelApp.ActiveSheet;
                string sheetName = ws.Name;

                thisRibbon.CheckRibbon();
            }
            finally
            {
                if (ws != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(ws);
            }
        }
    }
}
