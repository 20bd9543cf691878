' Stands in for the Office core interop assembly (Microsoft.Office.Core): document properties and task panes.
Imports System.Runtime.InteropServices

Namespace Microsoft.Office.Core

    <ComImport, Guid("2DF8D04D-5BFA-101B-BDE5-00AA0044DE52"), InterfaceType(ComInterfaceType.InterfaceIsDual)>
    Public Interface DocumentProperties
        Default ReadOnly Property Item(Index As Object) As DocumentProperty
        ReadOnly Property Count As Integer
    End Interface

    <ComImport, Guid("2DF8D04E-5BFA-101B-BDE5-00AA0044DE52"), InterfaceType(ComInterfaceType.InterfaceIsDual)>
    Public Interface DocumentProperty
        Property Name As String
        Property Value As Object
    End Interface

    <ComImport, Guid("000C033B-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsDual)>
    Public Interface CustomTaskPane
        Property Visible As Boolean
    End Interface

End Namespace
