' Stands in for the Excel interop assembly (Microsoft.Office.Interop.Excel): the application, its events and workbooks.
Imports System.Runtime.CompilerServices
Imports System.Runtime.InteropServices

Namespace Microsoft.Office.Interop.Excel

    ''' <summary>
    ''' This interface declares a small subset of Excel's _Application members, in a different
    ''' order, so the positions of its members do not match the slots of Excel's real dual
    ''' interface.
    ''' </summary>
    <ComImport, Guid("000208D5-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsDual)>
    Public Interface _Application
        <Dynamic> ReadOnly Property ActiveSheet As <Dynamic> Object
        ReadOnly Property ActiveWorkbook As Workbook
        ReadOnly Property ActiveCell As Range
        ReadOnly Property ActiveWindow As Window
        ReadOnly Property Workbooks As Workbooks
        ReadOnly Property WorksheetFunction As WorksheetFunction
        Property CutCopyMode As XlCutCopyMode
        Property DisplayAlerts As Boolean
        Property EnableEvents As Boolean
        Property ScreenUpdating As Boolean
        Property Cursor As XlMousePointer
        Property Calculation As XlCalculation
        Property UserControl As Boolean
        Property UserName As String
        ''' <summary>
        ''' An omitted optional argument arrives as Nothing in this stub, whereas through the Excel
        ''' interop assembly it reaches Excel as Type.Missing; XlUtil.Given treats both the same.
        ''' </summary>
        Function Intersect(Arg1 As Range, Arg2 As Range, Optional Arg3 As Object = Nothing, Optional Arg4 As Object = Nothing, Optional Arg5 As Object = Nothing, Optional Arg6 As Object = Nothing, Optional Arg7 As Object = Nothing, Optional Arg8 As Object = Nothing, Optional Arg9 As Object = Nothing, Optional Arg10 As Object = Nothing, Optional Arg11 As Object = Nothing, Optional Arg12 As Object = Nothing, Optional Arg13 As Object = Nothing, Optional Arg14 As Object = Nothing, Optional Arg15 As Object = Nothing, Optional Arg16 As Object = Nothing, Optional Arg17 As Object = Nothing, Optional Arg18 As Object = Nothing, Optional Arg19 As Object = Nothing, Optional Arg20 As Object = Nothing, Optional Arg21 As Object = Nothing, Optional Arg22 As Object = Nothing, Optional Arg23 As Object = Nothing, Optional Arg24 As Object = Nothing, Optional Arg25 As Object = Nothing, Optional Arg26 As Object = Nothing, Optional Arg27 As Object = Nothing, Optional Arg28 As Object = Nothing, Optional Arg29 As Object = Nothing, Optional Arg30 As Object = Nothing) As Range
        Function Run(Optional Macro As Object = Nothing, Optional Arg1 As Object = Nothing, Optional Arg2 As Object = Nothing, Optional Arg3 As Object = Nothing, Optional Arg4 As Object = Nothing, Optional Arg5 As Object = Nothing, Optional Arg6 As Object = Nothing, Optional Arg7 As Object = Nothing, Optional Arg8 As Object = Nothing, Optional Arg9 As Object = Nothing, Optional Arg10 As Object = Nothing, Optional Arg11 As Object = Nothing, Optional Arg12 As Object = Nothing, Optional Arg13 As Object = Nothing, Optional Arg14 As Object = Nothing, Optional Arg15 As Object = Nothing, Optional Arg16 As Object = Nothing, Optional Arg17 As Object = Nothing, Optional Arg18 As Object = Nothing, Optional Arg19 As Object = Nothing, Optional Arg20 As Object = Nothing, Optional Arg21 As Object = Nothing, Optional Arg22 As Object = Nothing, Optional Arg23 As Object = Nothing, Optional Arg24 As Object = Nothing, Optional Arg25 As Object = Nothing, Optional Arg26 As Object = Nothing, Optional Arg27 As Object = Nothing, Optional Arg28 As Object = Nothing, Optional Arg29 As Object = Nothing, Optional Arg30 As Object = Nothing) As <Dynamic> Object
        Sub SendKeys(Keys As Object, Optional Wait As Object = Nothing)
        Sub [Goto](Optional Reference As Object = Nothing, Optional Scroll As Object = Nothing)
        Sub Undo()
        Sub CalculateFull()
    End Interface

    Public Delegate Sub AppEvents_WorkbookActivateEventHandler(Wb As Workbook)
    Public Delegate Sub AppEvents_WindowActivateEventHandler(Wb As Workbook, Wn As Window)
    Public Delegate Sub AppEvents_WindowDeactivateEventHandler(Wb As Workbook, Wn As Window)
    Public Delegate Sub AppEvents_SheetActivateEventHandler(Sh As Object)
    Public Delegate Sub AppEvents_SheetDeactivateEventHandler(Sh As Object)
    Public Delegate Sub AppEvents_SheetSelectionChangeEventHandler(Sh As Object, Target As Range)
    Public Delegate Sub AppEvents_SheetChangeEventHandler(Sh As Object, Target As Range)
    Public Delegate Sub AppEvents_SheetFollowHyperlinkEventHandler(Sh As Object, Target As Hyperlink)
    Public Delegate Sub AppEvents_WorkbookBeforeCloseEventHandler(Wb As Workbook, ByRef Cancel As Boolean)

    ''' <summary>
    ''' The interop assembly marks this interface with ComEventInterface, which wires handlers to
    ''' Excel's event source; that attribute is absent here, so handlers are not connected to a real
    ''' Excel object.
    ''' </summary>
    <ComImport, Guid("00024413-0000-0000-C000-000000000046")>
    Public Interface AppEvents_Event
        Event WorkbookActivate As AppEvents_WorkbookActivateEventHandler
        Event WindowActivate As AppEvents_WindowActivateEventHandler
        Event WindowDeactivate As AppEvents_WindowDeactivateEventHandler
        Event SheetActivate As AppEvents_SheetActivateEventHandler
        Event SheetDeactivate As AppEvents_SheetDeactivateEventHandler
        Event SheetSelectionChange As AppEvents_SheetSelectionChangeEventHandler
        Event SheetChange As AppEvents_SheetChangeEventHandler
        Event SheetFollowHyperlink As AppEvents_SheetFollowHyperlinkEventHandler
        Event WorkbookBeforeClose As AppEvents_WorkbookBeforeCloseEventHandler
    End Interface

    ''' <summary>
    ''' There is no CoClass attribute here, so New Application() cannot create an instance, unlike
    ''' the interop assembly's Application, which maps to ApplicationClass.
    ''' </summary>
    <ComImport, Guid("000208D5-0000-0000-C000-000000000046")>
    Public Interface Application
        Inherits _Application, AppEvents_Event
    End Interface

    <ComImport, Guid("00020893-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsDual)>
    Public Interface Window
        Property ScrollRow As Integer
    End Interface

    <ComImport, Guid("000208DB-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsDual)>
    Public Interface Workbooks
        Default ReadOnly Property _Default(Index As Object) As Workbook
        ReadOnly Property Count As Integer
        Function Add(Optional Template As Object = Nothing) As Workbook
        Function Open(Filename As String, Optional UpdateLinks As Object = Nothing, Optional [ReadOnly] As Object = Nothing, Optional Format As Object = Nothing, Optional Password As Object = Nothing, Optional WriteResPassword As Object = Nothing, Optional IgnoreReadOnlyRecommended As Object = Nothing, Optional Origin As Object = Nothing, Optional Delimiter As Object = Nothing, Optional Editable As Object = Nothing, Optional Notify As Object = Nothing, Optional Converter As Object = Nothing, Optional AddToMru As Object = Nothing, Optional Local As Object = Nothing, Optional CorruptLoad As Object = Nothing) As Workbook
    End Interface

    <ComImport, Guid("00020845-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsDual)>
    Public Interface WorksheetFunction
        Function Match(Arg1 As Object, Arg2 As Object, Optional Arg3 As Object = Nothing) As Double
        Function CountA(Arg1 As Object, Optional Arg2 As Object = Nothing, Optional Arg3 As Object = Nothing, Optional Arg4 As Object = Nothing, Optional Arg5 As Object = Nothing, Optional Arg6 As Object = Nothing, Optional Arg7 As Object = Nothing, Optional Arg8 As Object = Nothing, Optional Arg9 As Object = Nothing, Optional Arg10 As Object = Nothing, Optional Arg11 As Object = Nothing, Optional Arg12 As Object = Nothing, Optional Arg13 As Object = Nothing, Optional Arg14 As Object = Nothing, Optional Arg15 As Object = Nothing, Optional Arg16 As Object = Nothing, Optional Arg17 As Object = Nothing, Optional Arg18 As Object = Nothing, Optional Arg19 As Object = Nothing, Optional Arg20 As Object = Nothing, Optional Arg21 As Object = Nothing, Optional Arg22 As Object = Nothing, Optional Arg23 As Object = Nothing, Optional Arg24 As Object = Nothing, Optional Arg25 As Object = Nothing, Optional Arg26 As Object = Nothing, Optional Arg27 As Object = Nothing, Optional Arg28 As Object = Nothing, Optional Arg29 As Object = Nothing, Optional Arg30 As Object = Nothing) As Double
        Function Max(Arg1 As Object, Optional Arg2 As Object = Nothing, Optional Arg3 As Object = Nothing, Optional Arg4 As Object = Nothing, Optional Arg5 As Object = Nothing, Optional Arg6 As Object = Nothing, Optional Arg7 As Object = Nothing, Optional Arg8 As Object = Nothing, Optional Arg9 As Object = Nothing, Optional Arg10 As Object = Nothing, Optional Arg11 As Object = Nothing, Optional Arg12 As Object = Nothing, Optional Arg13 As Object = Nothing, Optional Arg14 As Object = Nothing, Optional Arg15 As Object = Nothing, Optional Arg16 As Object = Nothing, Optional Arg17 As Object = Nothing, Optional Arg18 As Object = Nothing, Optional Arg19 As Object = Nothing, Optional Arg20 As Object = Nothing, Optional Arg21 As Object = Nothing, Optional Arg22 As Object = Nothing, Optional Arg23 As Object = Nothing, Optional Arg24 As Object = Nothing, Optional Arg25 As Object = Nothing, Optional Arg26 As Object = Nothing, Optional Arg27 As Object = Nothing, Optional Arg28 As Object = Nothing, Optional Arg29 As Object = Nothing, Optional Arg30 As Object = Nothing) As Double
        Function Sum(Arg1 As Object, Optional Arg2 As Object = Nothing, Optional Arg3 As Object = Nothing, Optional Arg4 As Object = Nothing, Optional Arg5 As Object = Nothing, Optional Arg6 As Object = Nothing, Optional Arg7 As Object = Nothing, Optional Arg8 As Object = Nothing, Optional Arg9 As Object = Nothing, Optional Arg10 As Object = Nothing, Optional Arg11 As Object = Nothing, Optional Arg12 As Object = Nothing, Optional Arg13 As Object = Nothing, Optional Arg14 As Object = Nothing, Optional Arg15 As Object = Nothing, Optional Arg16 As Object = Nothing, Optional Arg17 As Object = Nothing, Optional Arg18 As Object = Nothing, Optional Arg19 As Object = Nothing, Optional Arg20 As Object = Nothing, Optional Arg21 As Object = Nothing, Optional Arg22 As Object = Nothing, Optional Arg23 As Object = Nothing, Optional Arg24 As Object = Nothing, Optional Arg25 As Object = Nothing, Optional Arg26 As Object = Nothing, Optional Arg27 As Object = Nothing, Optional Arg28 As Object = Nothing, Optional Arg29 As Object = Nothing, Optional Arg30 As Object = Nothing) As Double
        Function CountIf(Arg1 As Range, Arg2 As Object) As Double
        Function CountIfs(Arg1 As Range, Arg2 As Object, Optional Arg3 As Object = Nothing, Optional Arg4 As Object = Nothing, Optional Arg5 As Object = Nothing, Optional Arg6 As Object = Nothing, Optional Arg7 As Object = Nothing, Optional Arg8 As Object = Nothing, Optional Arg9 As Object = Nothing, Optional Arg10 As Object = Nothing, Optional Arg11 As Object = Nothing, Optional Arg12 As Object = Nothing, Optional Arg13 As Object = Nothing, Optional Arg14 As Object = Nothing, Optional Arg15 As Object = Nothing, Optional Arg16 As Object = Nothing, Optional Arg17 As Object = Nothing, Optional Arg18 As Object = Nothing, Optional Arg19 As Object = Nothing, Optional Arg20 As Object = Nothing, Optional Arg21 As Object = Nothing, Optional Arg22 As Object = Nothing, Optional Arg23 As Object = Nothing, Optional Arg24 As Object = Nothing, Optional Arg25 As Object = Nothing, Optional Arg26 As Object = Nothing, Optional Arg27 As Object = Nothing, Optional Arg28 As Object = Nothing, Optional Arg29 As Object = Nothing, Optional Arg30 As Object = Nothing) As Double
    End Interface

End Namespace
