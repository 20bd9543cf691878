// Stands in for Add-in Express's (AddinExpress.MSO) delegates, event arguments and enums used by the add-in.
using System;

namespace AddinExpress.MSO
{
    public delegate void ADXEvents_EventHandler(object sender, EventArgs e);
    public delegate void ADXError_EventHandler(ADXErrorEventArgs e);
    public delegate void ADXRibbonOnAction_EventHandler(object sender, IRibbonControl control, bool pressed);
    public delegate void ADXRibbonOnActionSelected_EventHandler(object sender, IRibbonControl control, string selectedId, int selectedIndex);
    public delegate void ADXHostActiveObject_EventHandler(object sender, object hostObj);
    public delegate void ADXHostWindow_EventHandler(object sender, object hostObj, object window);
    public delegate void ADXHostBeforeAction_EventHandler(object sender, ADXHostBeforeActionEventArgs e);
    public delegate void ADXExcelSheet_EventHandler(object sender, object sheet, object range);
    public delegate void ADXExcelSheetFollowHyperlink_EventHandler(object sender, object sheet, object hyperlink);
    public delegate void ADXTaskPaneVisibleStateChange_EventHandler(object sender, object taskPaneInst);

    public class ADXErrorEventArgs : EventArgs
    {
        public ADXErrorEventArgs(Exception error)
        {
            ADXError = error;
        }

        public Exception ADXError { get; private set; }
        public bool Handled { get; set; }
    }

    public class ADXHostBeforeActionEventArgs : EventArgs
    {
        public ADXHostBeforeActionEventArgs(object hostObject, bool cancel)
        {
            HostObject = hostObject;
            Cancel = cancel;
        }

        public object HostObject { get; private set; }
        public bool Cancel { get; set; }
    }

    /// <summary>The control a ribbon callback is raised for.</summary>
    public interface IRibbonControl
    {
        string Id { get; }
        object Context { get; }
        string Tag { get; }
    }

    [Flags]
    public enum ADXOfficeHostApp
    {
        ohaNone = 0,
        ohaExcel = 1,
        ohaWord = 2,
        ohaOutlook = 4,
        ohaPowerPoint = 8,
        ohaAccess = 16,
        ohaProject = 32,
        ohaVisio = 64,
        ohaPublisher = 128,
        ohaInfoPath = 256
    }

    [Flags]
    public enum ADXRibbons : long
    {
        /// <summary>
        /// In this stub only the Excel workbook ribbon is defined. Add-in Express's ADXRibbons also
        /// names the ribbons of the other Office hosts.
        /// </summary>
        msrNone = 0,
        msrExcelWorkbook = 1
    }

    public enum ADXRibbonXControlSize
    {
        Regular = 0,
        Large = 1
    }

    public enum ADXRibbonXBoxStyle
    {
        Horizontal = 0,
        Vertical = 1
    }

    public enum ADXParseMsoXmlTypeAs
    {
        pxtDefault = 0,
        pxtControl = 1
    }
}
