' Stands in for the Excel interop assembly (Microsoft.Office.Interop.Excel): workbooks, sheets and names.
Imports System.Runtime.CompilerServices
Imports System.Runtime.InteropServices

Namespace Microsoft.Office.Interop.Excel

    <ComImport, Guid("000208DA-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsDual)>
    Public Interface _Workbook
        ReadOnly Property Sheets As Sheets
        ReadOnly Property Worksheets As Sheets
        ReadOnly Property Names As Names
        ReadOnly Property Name As String
        ReadOnly Property FullName As String
        ReadOnly Property Path As String
        ReadOnly Property CustomDocumentProperties As Object
        Sub Activate()
        Sub Close(Optional SaveChanges As Object = Nothing, Optional Filename As Object = Nothing, Optional RouteWorkbook As Object = Nothing)
        Sub SaveAs(Optional Filename As Object = Nothing, Optional FileFormat As Object = Nothing, Optional Password As Object = Nothing, Optional WriteResPassword As Object = Nothing, Optional ReadOnlyRecommended As Object = Nothing, Optional CreateBackup As Object = Nothing, Optional AccessMode As XlSaveAsAccessMode = XlSaveAsAccessMode.xlNoChange, Optional ConflictResolution As Object = Nothing, Optional AddToMru As Object = Nothing, Optional TextCodepage As Object = Nothing, Optional TextVisualLayout As Object = Nothing, Optional Local As Object = Nothing)
        Sub FollowHyperlink(Address As String, Optional SubAddress As Object = Nothing, Optional NewWindow As Object = Nothing, Optional AddHistory As Object = Nothing, Optional ExtraInfo As Object = Nothing, Optional Method As Object = Nothing, Optional HeaderInfo As Object = Nothing)
    End Interface

    <ComImport, Guid("000208DA-0000-0000-C000-000000000046")>
    Public Interface Workbook
        Inherits _Workbook
    End Interface

    ''' <summary>
    ''' Unlike Excel's Sheets, which is enumerable, this does not inherit IEnumerable, so it cannot
    ''' be walked with For Each through this type; sheets are reached by index up to Count.
    ''' </summary>
    <ComImport, Guid("000208D7-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsDual)>
    Public Interface Sheets
        <Dynamic> Default ReadOnly Property _Default(Index As Object) As <Dynamic> Object
        ReadOnly Property Count As Integer
        Sub Copy(Optional Before As Object = Nothing, Optional After As Object = Nothing)
        Function Add(Optional Before As Object = Nothing, Optional After As Object = Nothing, Optional Count As Object = Nothing, Optional Type As Object = Nothing) As <Dynamic> Object
    End Interface

    <ComImport, Guid("000208B8-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsDual)>
    Public Interface Names
        Inherits IEnumerable
        Function Add(Optional Name As Object = Nothing, Optional RefersTo As Object = Nothing, Optional Visible As Object = Nothing, Optional MacroType As Object = Nothing, Optional ShortcutKey As Object = Nothing, Optional Category As Object = Nothing, Optional NameLocal As Object = Nothing, Optional RefersToLocal As Object = Nothing, Optional CategoryLocal As Object = Nothing, Optional RefersToR1C1 As Object = Nothing, Optional RefersToR1C1Local As Object = Nothing) As Name
        Function Item(Optional Index As Object = Nothing, Optional IndexLocal As Object = Nothing, Optional RefersTo As Object = Nothing) As Name
    End Interface

    <ComImport, Guid("000208B9-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsDual)>
    Public Interface Name
        <Dynamic> Property RefersTo As <Dynamic> Object
        <Dynamic> Property RefersToLocal As <Dynamic> Object
        Sub Delete()
    End Interface

End Namespace
