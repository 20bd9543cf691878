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
    public enum EnumSheetStatus
    {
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

    public enum Action { Import, Refresh, JournalUpload };

    public delegate void ChangedEventHandler(object sender, EventArgs e);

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

namespace Microsoft.Office.Interop.Excel
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual), Guid("0002084D-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface Font
    {
        [DispId(0x60)]
        object Bold { [DispId(0x60), MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)] [return: MarshalAs(UnmanagedType.Struct)] get; [param: MarshalAs(UnmanagedType.Struct), In] [DispId(0x60), MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)] set; }
        [DispId(0x63)]
        object Color { [DispId(0x63), MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)] [return: MarshalAs(UnmanagedType.Struct)] get; [param: MarshalAs(UnmanagedType.Struct), In] [DispId(0x63), MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)] set; }
        [DispId(110)]
        object Name { [DispId(110), MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)] [return: MarshalAs(UnmanagedType.Struct)] get; [param: MarshalAs(UnmanagedType.Struct), In] [DispId(110), MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)] set; }
        [DispId(0x68)]
        object Size { [DispId(0x68), MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)] [return: MarshalAs(UnmanagedType.Struct)] get; [param: MarshalAs(UnmanagedType.Struct), In] [DispId(0x68), MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)] set; }
        [DispId(0x69)]
        object Strikethrough { [DispId(0x69), MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)] [return: MarshalAs(UnmanagedType.Struct)] get; [param: MarshalAs(UnmanagedType.Struct), In] [DispId(0x69), MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)] set; }
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual), Guid("00024425-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface FormatCondition
    {
        [DispId(0x92)]
        Font Font { [DispId(0x92), MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual), Guid("00024424-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface FormatConditions : System.Collections.IEnumerable
    {
        [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig), DispId(0xb5)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object Add([In] XlFormatConditionType Type, [MarshalAs(UnmanagedType.Struct), In, Optional] object Operator, [MarshalAs(UnmanagedType.Struct), In, Optional] object Formula1, [MarshalAs(UnmanagedType.Struct), In, Optional] object Formula2, [MarshalAs(UnmanagedType.Struct), In, Optional] object String, [MarshalAs(UnmanagedType.Struct), In, Optional] object TextOperator, [MarshalAs(UnmanagedType.Struct), In, Optional] object DateOperator, [MarshalAs(UnmanagedType.Struct), In, Optional] object ScopeType);
        [IndexerName("_Default"), DispId(0)]
        object this[[MarshalAs(UnmanagedType.Struct), In] object Index] { [DispId(0), MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)] [return: MarshalAs(UnmanagedType.IDispatch)] get; }
        [DispId(0x76)]
        int Count { [DispId(0x76), MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)] get; }
        [DispId(0x75), MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        void Delete();
    }
}

namespace Microsoft.Office.Core
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual), DefaultMember("Value"), TypeIdentifier, Guid("2DF8D04E-5BFA-101B-BDE5-00AA0044DE52")]
    public interface DocumentProperty
    {
        [DispId(3)]
        string Name { [MethodImpl(MethodImplOptions.InternalCall), LCIDConversion(0)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), LCIDConversion(0)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(0)]
        object Value { [MethodImpl(MethodImplOptions.InternalCall), LCIDConversion(0)] [return: MarshalAs(UnmanagedType.Struct)] get; [MethodImpl(MethodImplOptions.InternalCall), LCIDConversion(0)] [param: In, MarshalAs(UnmanagedType.Struct)] set; }
    }
}
