/*
 * Declares the sheet-status, reconciliation and action enums, a ChangedEventHandler delegate at
 * global scope and again inside LorraRex, and a COM interface for an OLE message filter; nothing
 * here has a method body.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.Cryptography;
using Microsoft.Office.Core;
using Office = Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using System.Windows;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;

using AddinExpress.MSO;

using System.Runtime.InteropServices;

public delegate void ChangedEventHandler(object sender, EventArgs e);

namespace LorraRex
{
    /// <summary>
    /// Values 1 to 8 equal the same-named members of EnumSectionStatus, so a status carries across
    /// as an int; prep_at_preparer (0) has neither a Description nor a counterpart there.
    /// </summary>
    public enum EnumSheetStatus
    {
        prep_at_preparer = 0,
        [Description("Not started")]
        not_started = 1,
        [Description("In progress")]
        in_progress = 2,
        [Description("Needs review")]
        needs_review = 3,
        [Description("Rework required")]
        rework_required = 4,
        [Description("Level 1 review")]
        level1_review = 5,
        [Description("Level 2 review")]
        level2_review = 6,
        [Description("Complete")]
        complete = 7,
        [Description("Not applicable")]
        not_applicable = 8
    }

    public enum isReconciled { Not_applicable, Reconciled, Not_reconciled};

    public enum Action { Import, Refresh, JournalUpload, Select };

    /// <summary>
    /// Same signature as the global delegate; inside LorraRex the simple name resolves to this one.
    /// </summary>
    public delegate void ChangedEventHandler(object sender, EventArgs e);

    /// <summary>
    /// ComImport with this Guid binds the declaration to the existing COM interface of that IID, so
    /// the methods must keep their order.
    /// </summary>
    [ComImport, Guid("00000016-0000-0000-C000-000000000046"),
       InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IOleMessageFilter
    {
        [PreserveSig]
        int HandleInComingCall(
            int dwCallType, IntPtr hTaskCaller, int dwTickCount, IntPtr
            lpInterfaceInfo);

        [PreserveSig]
        int RetryRejectedCall(
            IntPtr hTaskCallee, int dwTickCount, int dwRejectType);

        [PreserveSig]
        int MessagePending(
            IntPtr hTaskCallee, int dwTickCount, int dwPendingType);
    }
}
