' Stands in for the Excel interop assembly (Microsoft.Office.Interop.Excel): worksheets and their parts.
Imports System.Runtime.CompilerServices
Imports System.Runtime.InteropServices

Namespace Microsoft.Office.Interop.Excel

    <ComImport, Guid("000208D8-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsDual)>
    Public Interface _Worksheet
        ' Not an Excel member: the add-in indexes sheets by a cell or name as it does Range[...].
        Default ReadOnly Property _Default(Cell1 As Object, Optional Cell2 As Object = Nothing) As Range
        Property Name As String
        Property Visible As XlSheetVisibility
        ReadOnly Property Range(Cell1 As Object, Optional Cell2 As Object = Nothing) As Range
        ReadOnly Property Rows As Range
        ReadOnly Property Columns As Range
        ReadOnly Property Cells As Range
        ReadOnly Property UsedRange As Range
        ReadOnly Property Names As Names
        ReadOnly Property Sort As Sort
        ReadOnly Property Hyperlinks As Hyperlinks
        ReadOnly Property Tab As Tab
        ReadOnly Property PageSetup As PageSetup
        ReadOnly Property HPageBreaks As HPageBreaks
        ReadOnly Property ProtectContents As Boolean
        Property EnableCalculation As Boolean
        Property EnableSelection As XlEnableSelection
        Property AutoFilterMode As Boolean
        Sub [Select](Optional Replace As Object = Nothing)
        Sub Activate()
        Sub Delete()
        Sub Copy(Optional Before As Object = Nothing, Optional After As Object = Nothing)
        Sub Unprotect(Optional Password As Object = Nothing)
        Sub Protect(Optional Password As Object = Nothing, Optional DrawingObjects As Object = Nothing, Optional Contents As Object = Nothing, Optional Scenarios As Object = Nothing, Optional UserInterfaceOnly As Object = Nothing, Optional AllowFormattingCells As Object = Nothing, Optional AllowFormattingColumns As Object = Nothing, Optional AllowFormattingRows As Object = Nothing, Optional AllowInsertingColumns As Object = Nothing, Optional AllowInsertingRows As Object = Nothing, Optional AllowInsertingHyperlinks As Object = Nothing, Optional AllowDeletingColumns As Object = Nothing, Optional AllowDeletingRows As Object = Nothing, Optional AllowSorting As Object = Nothing, Optional AllowFiltering As Object = Nothing, Optional AllowUsingPivotTables As Object = Nothing)
        Sub ResetAllPageBreaks()
        Sub PrintOut(Optional From As Object = Nothing, Optional [To] As Object = Nothing, Optional Copies As Object = Nothing, Optional Preview As Object = Nothing)
        Function OLEObjects(Optional Index As Object = Nothing) As <Dynamic> Object
    End Interface

    <ComImport, Guid("000208D8-0000-0000-C000-000000000046")>
    Public Interface Worksheet
        Inherits _Worksheet
    End Interface

    <ComImport, Guid("00024469-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsDual)>
    Public Interface Tab
        Property Color As Object
        Property ColorIndex As XlColorIndex
    End Interface

    ''' <summary>
    ''' Only Zoom is declared; Excel's PageSetup has many more print settings, such as orientation
    ''' and margins.
    ''' </summary>
    <ComImport, Guid("000208B4-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsDual)>
    Public Interface PageSetup
        Property Zoom As Object
    End Interface

    <ComImport, Guid("00024404-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsDual)>
    Public Interface HPageBreaks
        Inherits IEnumerable
        Function Add(Before As Object) As HPageBreak
    End Interface

    ''' <summary>
    ''' This is empty, whereas Excel's HPageBreak has members such as Location and Delete, so the
    ''' result of HPageBreaks.Add can only be kept, not used.
    ''' </summary>
    <ComImport, Guid("00024401-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsDual)>
    Public Interface HPageBreak
    End Interface

    <ComImport, Guid("000244A8-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsDual)>
    Public Interface Sort
        ReadOnly Property SortFields As SortFields
        Property Header As XlYesNoGuess
        Property MatchCase As Boolean
        Property Orientation As XlSortOrientation
        Property SortMethod As XlSortMethod
        Sub SetRange(Rng As Range)
        Sub Apply()
    End Interface

    <ComImport, Guid("000244AA-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsDual)>
    Public Interface SortFields
        Function Add(Key As Range, Optional SortOn As Object = Nothing, Optional Order As Object = Nothing, Optional CustomOrder As Object = Nothing, Optional DataOption As Object = Nothing) As SortField
        Sub Clear()
    End Interface

    <ComImport, Guid("000244A9-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsDual)>
    Public Interface SortField
    End Interface

    ''' <summary>
    ''' Unlike Excel's Hyperlinks, which is enumerable, this does not inherit IEnumerable, so links
    ''' are reached through the default property and Count rather than through For Each.
    ''' </summary>
    <ComImport, Guid("00024430-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsDual)>
    Public Interface Hyperlinks
        Default ReadOnly Property _Default(Index As Object) As Hyperlink
        ReadOnly Property Count As Integer
        Function Add(Anchor As Object, Address As String, Optional SubAddress As Object = Nothing, Optional ScreenTip As Object = Nothing, Optional TextToDisplay As Object = Nothing) As <Dynamic> Object
    End Interface

    <ComImport, Guid("00024431-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsDual)>
    Public Interface Hyperlink
        ReadOnly Property Name As String
        ReadOnly Property Address As String
        ReadOnly Property Range As Range
    End Interface

End Namespace
