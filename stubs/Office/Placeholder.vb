Namespace Microsoft.Office.Interop.Excel
    Public Interface Placeholder
    End Interface
End Namespace
Namespace Microsoft.Office.Core
    Public Interface Placeholder
    End Interface
End Namespace
Namespace Microsoft.Office.Interop.Outlook
    Public Interface Placeholder
    End Interface
End Namespace
