' Stands in for the Excel interop assembly (Microsoft.Office.Interop.Excel): ranges and their formats.
Imports System.Runtime.CompilerServices
Imports System.Runtime.InteropServices

Namespace Microsoft.Office.Interop.Excel

    ''' <summary>
    ''' This declares far fewer members than Excel's Range, in a different order; a dual ComImport
    ''' interface is called through vtable slots in declaration order, so it does not match a real
    ''' Excel range object.
    ''' </summary>
    <ComImport, Guid("00020846-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsDual)>
    Public Interface Range
        Inherits IEnumerable
        Default ReadOnly Property _Default(RowIndex As Object, Optional ColumnIndex As Object = Nothing) As Range
        <Dynamic> Property Value2 As <Dynamic> Object
        <Dynamic> Property Value(Optional RangeValueDataType As Object = Nothing) As <Dynamic> Object
        <Dynamic> Property Formula As <Dynamic> Object
        <Dynamic> Property Hidden As <Dynamic> Object
        <Dynamic> Property RowHeight As <Dynamic> Object
        <Dynamic> Property MergeCells As <Dynamic> Object
        <Dynamic> Property NumberFormat As <Dynamic> Object
        <Dynamic> Property Locked As <Dynamic> Object
        <Dynamic> Property Style As <Dynamic> Object
        <Dynamic> Property HorizontalAlignment As <Dynamic> Object
        ReadOnly Property MergeArea As Range
        ReadOnly Property Row As Integer
        ReadOnly Property Column As Integer
        ReadOnly Property Count As Integer
        ReadOnly Property Cells As Range
        ReadOnly Property Rows As Range
        ReadOnly Property Columns As Range
        ReadOnly Property EntireRow As Range
        ReadOnly Property EntireColumn As Range
        ReadOnly Property Worksheet As Worksheet
        ReadOnly Property Font As Font
        ReadOnly Property FormatConditions As FormatConditions
        ReadOnly Property Validation As Validation
        ReadOnly Property Hyperlinks As Hyperlinks
        ReadOnly Property Address(Optional RowAbsolute As Object = Nothing, Optional ColumnAbsolute As Object = Nothing, Optional ReferenceStyle As XlReferenceStyle = XlReferenceStyle.xlA1, Optional External As Object = Nothing, Optional RelativeTo As Object = Nothing) As String
        ReadOnly Property Offset(Optional RowOffset As Object = Nothing, Optional ColumnOffset As Object = Nothing) As Range
        ReadOnly Property Resize(Optional RowSize As Object = Nothing, Optional ColumnSize As Object = Nothing) As Range
        ReadOnly Property [End](Direction As XlDirection) As Range
        Function Clear() As Object
        Function ClearContents() As Object
        Function Copy(Optional Destination As Object = Nothing) As Object
        Function Insert(Optional Shift As Object = Nothing, Optional CopyOrigin As Object = Nothing) As Object
        Function Delete(Optional Shift As Object = Nothing) As Object
        Function PasteSpecial(Optional Paste As XlPasteType = XlPasteType.xlPasteAll, Optional Operation As XlPasteSpecialOperation = XlPasteSpecialOperation.xlPasteSpecialOperationNone, Optional SkipBlanks As Object = Nothing, Optional Transpose As Object = Nothing) As Object
        Function Find(What As Object, Optional After As Object = Nothing, Optional LookIn As Object = Nothing, Optional LookAt As Object = Nothing, Optional SearchOrder As Object = Nothing, Optional SearchDirection As XlSearchDirection = XlSearchDirection.xlNext, Optional MatchCase As Object = Nothing, Optional MatchByte As Object = Nothing, Optional SearchFormat As Object = Nothing) As Range
        Function SpecialCells(Type As XlCellType, Optional Value As Object = Nothing) As Range
        Function [Select]() As Object
        Function AutoFilter(Optional Field As Object = Nothing, Optional Criteria1 As Object = Nothing, Optional [Operator] As XlAutoFilterOperator = XlAutoFilterOperator.xlAnd, Optional Criteria2 As Object = Nothing, Optional VisibleDropDown As Object = Nothing) As Object
        Function AutoFill(Destination As Range, Optional Type As XlAutoFillType = XlAutoFillType.xlFillDefault) As Object
        Function Replace(What As Object, Replacement As Object, Optional LookAt As Object = Nothing, Optional SearchOrder As Object = Nothing, Optional MatchCase As Object = Nothing, Optional MatchByte As Object = Nothing, Optional SearchFormat As Object = Nothing, Optional ReplaceFormat As Object = Nothing) As Boolean
    End Interface

    <ComImport, Guid("0002084D-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsDual)>
    Public Interface Font
        Property Bold As Object
        Property Color As Object
        Property Name As Object
        Property Size As Object
        Property Strikethrough As Object
    End Interface

    ''' <summary>
    ''' Only Font is declared, whereas Excel's FormatCondition also exposes its interior, borders
    ''' and formulas.
    ''' </summary>
    <ComImport, Guid("00024425-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsDual)>
    Public Interface FormatCondition
        ReadOnly Property Font As Font
    End Interface

    <ComImport, Guid("00024424-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsDual)>
    Public Interface FormatConditions
        Inherits IEnumerable
        <Dynamic> Default ReadOnly Property _Default(Index As Object) As <Dynamic> Object
        ReadOnly Property Count As Integer
        Function Add(Type As XlFormatConditionType, Optional [Operator] As Object = Nothing, Optional Formula1 As Object = Nothing, Optional Formula2 As Object = Nothing, Optional [String] As Object = Nothing, Optional TextOperator As Object = Nothing, Optional DateOperator As Object = Nothing, Optional ScopeType As Object = Nothing) As <Dynamic> Object
        Sub Delete()
    End Interface

    <ComImport, Guid("0002442F-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsDual)>
    Public Interface Validation
        Property IgnoreBlank As Boolean
        Property InCellDropdown As Boolean
        Property ErrorTitle As String
        Property ErrorMessage As String
        Sub Add(Type As XlDVType, Optional AlertStyle As Object = Nothing, Optional [Operator] As Object = Nothing, Optional Formula1 As Object = Nothing, Optional Formula2 As Object = Nothing)
        Sub Delete()
    End Interface

    ''' <summary>
    ''' This interface is empty, unlike Excel's Style, so nothing can be read from a style through
    ''' this type.
    ''' </summary>
    <ComImport, Guid("00020852-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsDual)>
    Public Interface Style
    End Interface

End Namespace
