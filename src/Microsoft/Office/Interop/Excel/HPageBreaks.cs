using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual), Guid("00024404-0000-0000-C000-000000000046"), DefaultMember("_Default"), TypeIdentifier]
    public interface HPageBreaks : System.Collections.IEnumerable
    {
        [DispId(0xb5), MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.Interface)]
        HPageBreak Add([MarshalAs(UnmanagedType.IDispatch), In] object Before);
    }
}
