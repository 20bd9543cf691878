// Stands in for Add-in Express's ADXExcelAppEvents (AddinExpress.MSO): passes the Excel application's events (the interop AppEvents_Event events) on to the add-in while the module is connected.
using System;
using System.ComponentModel;
using Excel = Microsoft.Office.Interop.Excel;

namespace AddinExpress.MSO
{
    public class ADXExcelAppEvents : Component
    {
        private Excel.AppEvents_Event application;
        private Excel.AppEvents_WorkbookActivateEventHandler onWorkbookActivate;
        private Excel.AppEvents_WindowActivateEventHandler onWindowActivate;
        private Excel.AppEvents_WindowDeactivateEventHandler onWindowDeactivate;
        private Excel.AppEvents_SheetActivateEventHandler onSheetActivate;
        private Excel.AppEvents_SheetDeactivateEventHandler onSheetDeactivate;
        private Excel.AppEvents_SheetSelectionChangeEventHandler onSheetSelectionChange;
        private Excel.AppEvents_SheetChangeEventHandler onSheetChange;
        private Excel.AppEvents_SheetFollowHyperlinkEventHandler onSheetFollowHyperlink;
        private Excel.AppEvents_WorkbookBeforeCloseEventHandler onWorkbookBeforeClose;

        public ADXExcelAppEvents()
        {
        }

        public ADXExcelAppEvents(IContainer container)
        {
            if (container != null)
                container.Add(this);
        }

        public event ADXHostActiveObject_EventHandler WorkbookActivate;
        public event ADXHostWindow_EventHandler WindowActivate;
        public event ADXHostWindow_EventHandler WindowDeactivate;
        public event ADXHostActiveObject_EventHandler SheetActivate;
        public event ADXHostActiveObject_EventHandler SheetDeactivate;
        public event ADXExcelSheet_EventHandler SheetSelectionChange;
        public event ADXExcelSheet_EventHandler SheetChange;
        public event ADXExcelSheetFollowHyperlink_EventHandler SheetFollowHyperlink;
        public event ADXHostBeforeAction_EventHandler WorkbookBeforeClose;

        /// <summary>Subscribes to the host application's events (when it raises Excel's application events).</summary>
        internal void Attach(object hostApplication)
        {
            Detach();
            application = hostApplication as Excel.AppEvents_Event;
            if (application == null)
                return;
            // In this stub only these nine Excel application events are passed on. Add-in
            // Express's ADXExcelAppEvents also exposes others, such as WorkbookOpen and
            // NewWorkbook. Handlers here only hear them after the stub module's Connect calls
            // Attach, and stop hearing them after Disconnect.
            onWorkbookActivate = wb => Raise(() => WorkbookActivate?.Invoke(this, wb));
            onWindowActivate = (wb, wn) => Raise(() => WindowActivate?.Invoke(this, wb, wn));
            onWindowDeactivate = (wb, wn) => Raise(() => WindowDeactivate?.Invoke(this, wb, wn));
            onSheetActivate = sh => Raise(() => SheetActivate?.Invoke(this, sh));
            onSheetDeactivate = sh => Raise(() => SheetDeactivate?.Invoke(this, sh));
            onSheetSelectionChange = (sh, target) => Raise(() => SheetSelectionChange?.Invoke(this, sh, target));
            onSheetChange = (sh, target) => Raise(() => SheetChange?.Invoke(this, sh, target));
            onSheetFollowHyperlink = (sh, target) => Raise(() => SheetFollowHyperlink?.Invoke(this, sh, target));
            onWorkbookBeforeClose = OnWorkbookBeforeClose;
            application.WorkbookActivate += onWorkbookActivate;
            application.WindowActivate += onWindowActivate;
            application.WindowDeactivate += onWindowDeactivate;
            application.SheetActivate += onSheetActivate;
            application.SheetDeactivate += onSheetDeactivate;
            application.SheetSelectionChange += onSheetSelectionChange;
            application.SheetChange += onSheetChange;
            application.SheetFollowHyperlink += onSheetFollowHyperlink;
            application.WorkbookBeforeClose += onWorkbookBeforeClose;
        }

        internal void Detach()
        {
            if (application == null)
                return;
            application.WorkbookActivate -= onWorkbookActivate;
            application.WindowActivate -= onWindowActivate;
            application.WindowDeactivate -= onWindowDeactivate;
            application.SheetActivate -= onSheetActivate;
            application.SheetDeactivate -= onSheetDeactivate;
            application.SheetSelectionChange -= onSheetSelectionChange;
            application.SheetChange -= onSheetChange;
            application.SheetFollowHyperlink -= onSheetFollowHyperlink;
            application.WorkbookBeforeClose -= onWorkbookBeforeClose;
            application = null;
        }

        private void OnWorkbookBeforeClose(Excel.Workbook wb, ref bool cancel)
        {
            ADXHostBeforeActionEventArgs e = new ADXHostBeforeActionEventArgs(wb, cancel);
            Raise(() => WorkbookBeforeClose?.Invoke(this, e));
            cancel = e.Cancel;
        }

        private void Raise(Action raise)
        {
            try
            {
                raise();
            }
            catch (Exception ex)
            {
                if (ADXAddinModule.CurrentInstance == null || !ADXAddinModule.CurrentInstance.RaiseError(ex))
                    throw;
            }
        }
    }
}
