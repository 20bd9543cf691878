' Stand-in for Excel's application object (over ClosedXML): workbooks, the active sheet and selection, events, Run, worksheet functions.
Imports System.IO
Imports System.Text
Imports ClosedXML.Excel
Imports Excel = Microsoft.Office.Interop.Excel

Namespace ExcelStandIn

    Public Class ApplicationClass
        Implements Excel.Application

        Private ReadOnly books As New List(Of WorkbookClass)
        Private activeBook As WorkbookClass
        Private ReadOnly workbooksObj As WorkbooksClass
        Private ReadOnly functions As WorksheetFunctionClass
        Private bookCounter As Integer

        ''' <summary>The range copied with Range.Copy() and not yet pasted (Excel's marching ants).</summary>
        Friend Clipboard As RangeClass

        ''' <summary>The cells of the last change typed in (SetCell) and what they held before, for Undo.</summary>
        Private lastChange As Tuple(Of RangeClass, Object)

        ''' <summary>Where the stand-in writes what Excel would show or do outside the workbook (Run, FollowHyperlink, PrintOut, mails).</summary>
        Public Property Output As TextWriter = Console.Out

        Public Sub New()
            workbooksObj = New WorkbooksClass(Me)
            functions = New WorksheetFunctionClass(Me)
            ' UserName starts as the operating system's login name, whereas Excel's UserName is
            ' the name set in Office's options, which can differ from the login.
            UserName = Environment.UserName
        End Sub

#Region "Events"
        Public Event WorkbookActivate As Excel.AppEvents_WorkbookActivateEventHandler Implements Excel.AppEvents_Event.WorkbookActivate
        Public Event WindowActivate As Excel.AppEvents_WindowActivateEventHandler Implements Excel.AppEvents_Event.WindowActivate
        Public Event WindowDeactivate As Excel.AppEvents_WindowDeactivateEventHandler Implements Excel.AppEvents_Event.WindowDeactivate
        Public Event SheetActivate As Excel.AppEvents_SheetActivateEventHandler Implements Excel.AppEvents_Event.SheetActivate
        Public Event SheetDeactivate As Excel.AppEvents_SheetDeactivateEventHandler Implements Excel.AppEvents_Event.SheetDeactivate
        Public Event SheetSelectionChange As Excel.AppEvents_SheetSelectionChangeEventHandler Implements Excel.AppEvents_Event.SheetSelectionChange
        Public Event SheetChange As Excel.AppEvents_SheetChangeEventHandler Implements Excel.AppEvents_Event.SheetChange
        Public Event SheetFollowHyperlink As Excel.AppEvents_SheetFollowHyperlinkEventHandler Implements Excel.AppEvents_Event.SheetFollowHyperlink
        Public Event WorkbookBeforeClose As Excel.AppEvents_WorkbookBeforeCloseEventHandler Implements Excel.AppEvents_Event.WorkbookBeforeClose

        Friend Sub OnSheetChange(sheet As WorksheetClass, target As RangeClass)
            If EnableEvents Then RaiseEvent SheetChange(sheet, target)
        End Sub

        Friend Sub OnSheetSelectionChange(sheet As WorksheetClass, target As RangeClass)
            If EnableEvents Then RaiseEvent SheetSelectionChange(sheet, target)
        End Sub

        Friend Sub OnSheetActivate(sheet As WorksheetClass)
            If EnableEvents Then RaiseEvent SheetActivate(sheet)
        End Sub

        Friend Sub OnSheetDeactivate(sheet As WorksheetClass)
            If EnableEvents Then RaiseEvent SheetDeactivate(sheet)
        End Sub

        Friend Sub OnSheetFollowHyperlink(sheet As WorksheetClass, target As HyperlinkClass)
            If EnableEvents Then RaiseEvent SheetFollowHyperlink(sheet, target)
        End Sub

        Friend Function OnWorkbookBeforeClose(wb As WorkbookClass) As Boolean
            Dim cancel = False
            If EnableEvents Then RaiseEvent WorkbookBeforeClose(wb, cancel)
            Return cancel
        End Function
#End Region

#Region "Workbooks and activation"
        Public ReadOnly Property OpenWorkbooks As IList(Of WorkbookClass)
            Get
                Return books.AsReadOnly()
            End Get
        End Property

        Friend Function NextBookName() As String
            bookCounter += 1
            Return "Book" & bookCounter
        End Function

        Friend Sub AddBook(wb As WorkbookClass)
            books.Add(wb)
            ActivateWorkbook(wb)
        End Sub

        ''' <summary>Makes the workbook the active one: WindowDeactivate of the old, WorkbookActivate and WindowActivate of the new.</summary>
        Friend Sub ActivateWorkbook(wb As WorkbookClass)
            If activeBook Is wb Then Return
            Dim previous = activeBook
            If previous IsNot Nothing AndAlso EnableEvents Then RaiseEvent WindowDeactivate(previous, previous.WindowObj)
            activeBook = wb
            ' most recently active last, so closing goes back to the previous one
            books.Remove(wb)
            books.Add(wb)
            If EnableEvents Then
                RaiseEvent WorkbookActivate(wb)
                RaiseEvent WindowActivate(wb, wb.WindowObj)
            End If
        End Sub

        Friend Sub RemoveBook(wb As WorkbookClass)
            Dim wasActive = activeBook Is wb
            If wasActive AndAlso EnableEvents Then RaiseEvent WindowDeactivate(wb, wb.WindowObj)
            books.Remove(wb)
            If Clipboard IsNot Nothing AndAlso Clipboard.Sheet.Book Is wb Then Clipboard = Nothing
            If wasActive Then
                activeBook = Nothing
                If books.Count > 0 Then ActivateWorkbook(books(books.Count - 1))
            End If
        End Sub

        Public ReadOnly Property ActiveWorkbook As Excel.Workbook Implements Excel._Application.ActiveWorkbook
            Get
                Return activeBook
            End Get
        End Property

        Public ReadOnly Property ActiveSheet As Object Implements Excel._Application.ActiveSheet
            Get
                If activeBook Is Nothing Then Return Nothing
                Return activeBook.ActiveSheetObj
            End Get
        End Property

        Public ReadOnly Property ActiveCell As Excel.Range Implements Excel._Application.ActiveCell
            Get
                If activeBook Is Nothing OrElse activeBook.ActiveSheetObj Is Nothing Then Return Nothing
                Return activeBook.ActiveSheetObj.ActiveCellRange
            End Get
        End Property

        ''' <summary>The selected range of the active sheet.</summary>
        Public ReadOnly Property Selection As Object
            Get
                If activeBook Is Nothing OrElse activeBook.ActiveSheetObj Is Nothing Then Return Nothing
                Return activeBook.ActiveSheetObj.SelectionRange
            End Get
        End Property

        Public ReadOnly Property ActiveWindow As Excel.Window Implements Excel._Application.ActiveWindow
            Get
                If activeBook Is Nothing Then Return Nothing
                Return activeBook.WindowObj
            End Get
        End Property

        Public ReadOnly Property Workbooks As Excel.Workbooks Implements Excel._Application.Workbooks
            Get
                Return workbooksObj
            End Get
        End Property

        Public ReadOnly Property WorksheetFunction As Excel.WorksheetFunction Implements Excel._Application.WorksheetFunction
            Get
                Return functions
            End Get
        End Property
#End Region

#Region "Settings"
        Public Property CutCopyMode As Excel.XlCutCopyMode Implements Excel._Application.CutCopyMode
            Get
                ' Only 0 or xlCopy is ever reported here, because no range is ever cut; Excel also
                ' reports xlCut while a cut is pending.
                Return If(Clipboard Is Nothing, CType(0, Excel.XlCutCopyMode), Excel.XlCutCopyMode.xlCopy)
            End Get
            Set(value As Excel.XlCutCopyMode)
                If value = 0 Then Clipboard = Nothing
            End Set
        End Property

        Public Property DisplayAlerts As Boolean = True Implements Excel._Application.DisplayAlerts
        Public Property EnableEvents As Boolean = True Implements Excel._Application.EnableEvents
        Public Property ScreenUpdating As Boolean = True Implements Excel._Application.ScreenUpdating
        Public Property Cursor As Excel.XlMousePointer = Excel.XlMousePointer.xlDefault Implements Excel._Application.Cursor
        Public Property Calculation As Excel.XlCalculation = Excel.XlCalculation.xlCalculationAutomatic Implements Excel._Application.Calculation
        Public Property UserControl As Boolean = True Implements Excel._Application.UserControl
        Public Property UserName As String Implements Excel._Application.UserName
#End Region

#Region "Methods"
        Public Function Intersect(Arg1 As Excel.Range, Arg2 As Excel.Range, Optional Arg3 As Object = Nothing, Optional Arg4 As Object = Nothing, Optional Arg5 As Object = Nothing, Optional Arg6 As Object = Nothing, Optional Arg7 As Object = Nothing, Optional Arg8 As Object = Nothing, Optional Arg9 As Object = Nothing, Optional Arg10 As Object = Nothing, Optional Arg11 As Object = Nothing, Optional Arg12 As Object = Nothing, Optional Arg13 As Object = Nothing, Optional Arg14 As Object = Nothing, Optional Arg15 As Object = Nothing, Optional Arg16 As Object = Nothing, Optional Arg17 As Object = Nothing, Optional Arg18 As Object = Nothing, Optional Arg19 As Object = Nothing, Optional Arg20 As Object = Nothing, Optional Arg21 As Object = Nothing, Optional Arg22 As Object = Nothing, Optional Arg23 As Object = Nothing, Optional Arg24 As Object = Nothing, Optional Arg25 As Object = Nothing, Optional Arg26 As Object = Nothing, Optional Arg27 As Object = Nothing, Optional Arg28 As Object = Nothing, Optional Arg29 As Object = Nothing, Optional Arg30 As Object = Nothing) As Excel.Range Implements Excel._Application.Intersect
            ' Only the first area of each argument is used, since MoreAreas is never read; Excel
            ' intersects every area of a multi-area range and can return a multi-area result.
            Dim result = CType(Arg1, RangeClass)
            For Each other In New Object() {Arg2, Arg3, Arg4, Arg5, Arg6, Arg7, Arg8, Arg9, Arg10, Arg11, Arg12, Arg13, Arg14, Arg15, Arg16, Arg17, Arg18, Arg19, Arg20, Arg21, Arg22, Arg23, Arg24, Arg25, Arg26, Arg27, Arg28, Arg29, Arg30}
                If Not Given(other) Then Continue For
                Dim r = CType(other, RangeClass)
                If r.Sheet IsNot result.Sheet Then Throw Fail("Intersect method of Application class failed")
                Dim r1 = Math.Max(result.R1, r.R1), r2 = Math.Min(result.R2, r.R2)
                Dim c1 = Math.Max(result.C1, r.C1), c2 = Math.Min(result.C2, r.C2)
                If r1 > r2 OrElse c1 > c2 Then Return Nothing
                result = result.Sheet.Area(r1, c1, r2, c2)
            Next
            Return result
        End Function

        ''' <summary>Cannot run VBA: writes the call and answers with the value of a defined name called like the macro.</summary>
        Public Function Run(Optional Macro As Object = Nothing, Optional Arg1 As Object = Nothing, Optional Arg2 As Object = Nothing, Optional Arg3 As Object = Nothing, Optional Arg4 As Object = Nothing, Optional Arg5 As Object = Nothing, Optional Arg6 As Object = Nothing, Optional Arg7 As Object = Nothing, Optional Arg8 As Object = Nothing, Optional Arg9 As Object = Nothing, Optional Arg10 As Object = Nothing, Optional Arg11 As Object = Nothing, Optional Arg12 As Object = Nothing, Optional Arg13 As Object = Nothing, Optional Arg14 As Object = Nothing, Optional Arg15 As Object = Nothing, Optional Arg16 As Object = Nothing, Optional Arg17 As Object = Nothing, Optional Arg18 As Object = Nothing, Optional Arg19 As Object = Nothing, Optional Arg20 As Object = Nothing, Optional Arg21 As Object = Nothing, Optional Arg22 As Object = Nothing, Optional Arg23 As Object = Nothing, Optional Arg24 As Object = Nothing, Optional Arg25 As Object = Nothing, Optional Arg26 As Object = Nothing, Optional Arg27 As Object = Nothing, Optional Arg28 As Object = Nothing, Optional Arg29 As Object = Nothing, Optional Arg30 As Object = Nothing) As Object Implements Excel._Application.Run
            Dim args = New Object() {Arg1, Arg2, Arg3, Arg4, Arg5, Arg6, Arg7, Arg8, Arg9, Arg10, Arg11, Arg12, Arg13, Arg14, Arg15, Arg16, Arg17, Arg18, Arg19, Arg20, Arg21, Arg22, Arg23, Arg24, Arg25, Arg26, Arg27, Arg28, Arg29, Arg30}
            Dim shown As New List(Of String)
            For Each a In args
                If Given(a) Then shown.Add(Describe(a))
            Next
            Dim macroText = CStr(Macro)
            Output.WriteLine("Run: " & macroText & "(" & String.Join(", ", shown) & ")")

            Dim bookName As String = Nothing
            Dim name = SplitSheet(macroText, bookName)
            Dim book As WorkbookClass = Nothing
            If TypeOf Arg1 Is WorkbookClass Then
                book = CType(Arg1, WorkbookClass)
            ElseIf bookName IsNot Nothing Then
                book = workbooksObj.Find(bookName)
            End If
            If book Is Nothing Then book = activeBook
            If book Is Nothing Then Return Nothing
            ' A whole number answers as a VBA Integer/Long function's result would (an Int32), not as a cell's Double.
            Dim value = book.NameValue(name)
            If TypeOf value Is Double AndAlso CDbl(value) = Math.Truncate(CDbl(value)) AndAlso Math.Abs(CDbl(value)) <= Integer.MaxValue Then Return CInt(value)
            Return value
        End Function

        Private Shared Function Describe(a As Object) As String
            If TypeOf a Is RangeClass Then Return CType(a, RangeClass).ExternalAddress()
            If TypeOf a Is WorksheetClass Then Return "Sheet " & CType(a, WorksheetClass).Name
            If TypeOf a Is WorkbookClass Then Return "Workbook " & CType(a, WorkbookClass).Name
            If TypeOf a Is String Then Return """" & CStr(a) & """"
            Return Convert.ToString(a, Globalization.CultureInfo.InvariantCulture)
        End Function

        Public Sub SendKeys(Keys As Object, Optional Wait As Object = Nothing) Implements Excel._Application.SendKeys
            ' Nothing is typed into any workbook: the keys are only written to Output, whereas
            ' Excel sends them as keystrokes to the active window.
            Output.WriteLine("SendKeys: " & CStr(Keys))
        End Sub

        ''' <summary>Goes to a range (or a name / address): activates its sheet and selects it.</summary>
        Public Sub [Goto](Optional Reference As Object = Nothing, Optional Scroll As Object = Nothing) Implements Excel._Application.Goto
            Dim target As RangeClass
            If TypeOf Reference Is RangeClass Then
                target = CType(Reference, RangeClass)
            ElseIf activeBook IsNot Nothing Then
                target = activeBook.ResolveReference(CStr(Reference))
            Else
                Throw Fail("Reference is not valid.")
            End If
            target.Sheet.Activate()
            target.SelectCore()
            ' Only ScrollRow is moved; Excel's Goto with Scroll set to True also scrolls the
            ' columns so that the range sits at the window's upper-left corner.
            If Given(Scroll) AndAlso CBool(Scroll) Then target.Sheet.Book.WindowObj.ScrollRow = target.R1
        End Sub

        ''' <summary>Takes back the last change typed in: its cells get back what they held.</summary>
        Public Sub Undo() Implements Excel._Application.Undo
            Output.WriteLine("Undo")
            If lastChange IsNot Nothing Then lastChange.Item1.Formula = lastChange.Item2
            lastChange = Nothing
        End Sub

        Public Sub CalculateFull() Implements Excel._Application.CalculateFull
            For Each wb In books
                wb.XL.RecalculateAllFormulas()
            Next
        End Sub

        ''' <summary>Evaluates a formula (without or with "=") against the active sheet.</summary>
        Public Function Evaluate(Name As Object) As Object
            Dim sheet = activeBook.ActiveSheetObj
            Dim text = CStr(Name)
            If text.StartsWith("=") Then text = text.Substring(1)
            Return ToComValue(sheet.XL.Evaluate(text, Nothing), False)
        End Function
#End Region

#Region "Host side"
        ''' <summary>Opens a workbook as the user would (File > Open): it becomes the active one.</summary>
        Public Function OpenWorkbook(path As String) As WorkbookClass
            Return CType(workbooksObj.Open(path), WorkbookClass)
        End Function

        Private Function Book(Optional workbookName As String = Nothing) As WorkbookClass
            Dim wb = If(workbookName Is Nothing, activeBook, workbooksObj.Find(workbookName))
            If wb Is Nothing Then Throw New InvalidOperationException(If(workbookName Is Nothing, "No workbook is open.", "No open workbook is called '" & workbookName & "'."))
            Return wb
        End Function

        ''' <summary>Activates a workbook as the user would (its window).</summary>
        Public Sub ActivateWorkbookByName(workbookName As String)
            ActivateWorkbook(Book(workbookName))
        End Sub

        ''' <summary>Clicks a sheet tab of the active workbook.</summary>
        Public Sub ActivateSheet(sheetName As String)
            Book().SheetByName(sheetName).Activate()
        End Sub

        ''' <summary>Selects a range as the user would: the sheet is activated first.</summary>
        Public Sub SelectRange(sheetName As String, address As String)
            Dim sheet = Book().SheetByName(sheetName)
            sheet.Activate()
            sheet.RangeOf(address).SelectCore()
        End Sub

        ''' <summary>Types into a cell as the user would: a value or a formula ("=..."); refused on a locked cell of a protected sheet. Raises SheetChange.</summary>
        Public Sub SetCell(sheetName As String, address As String, text As String)
            Dim sheet = Book().SheetByName(sheetName)
            Dim target = sheet.RangeOf(address)
            If sheet.ProtectContents AndAlso CBool(target.Locked) Then
                Throw New InvalidOperationException("The cell or chart you're trying to change is on a protected sheet.")
            End If
            sheet.Activate()
            target.SelectCore()
            lastChange = Tuple.Create(target, target.Formula)
            target.SetValue(text, True)
        End Sub

        ''' <summary>Clicks the hyperlink in a cell: Excel follows it, then raises SheetFollowHyperlink.</summary>
        Public Sub ClickHyperlink(sheetName As String, address As String)
            Dim sheet = Book().SheetByName(sheetName)
            Dim cell = sheet.RangeOf(address)
            Dim link = sheet.HyperlinkAt(cell.R1, cell.C1)
            If link Is Nothing Then Throw New InvalidOperationException("No hyperlink in " & sheetName & "!" & address & ".")
            link.Follow()
            OnSheetFollowHyperlink(sheet, link)
        End Sub

        ''' <summary>The non-empty cells of a sheet (or of a range of it), one a line: address, value, formula.</summary>
        Public Function DescribeSheet(sheetName As String, Optional address As String = Nothing) As String
            Return Book().SheetByName(sheetName).Describe(address)
        End Function

        Public Sub SaveActive()
            Book().Save()
        End Sub

        Public Sub CloseActive(Optional saveChanges As Boolean = False)
            Book().Close(saveChanges)
        End Sub

        ''' <summary>Closes every workbook without saving (each raises WorkbookBeforeClose).</summary>
        Public Sub Quit()
            For Each wb In books.ToArray()
                wb.Close(False)
            Next
        End Sub
#End Region

    End Class

    Public Class WindowClass
        Implements Excel.Window

        Public Property ScrollRow As Integer = 1 Implements Excel.Window.ScrollRow
    End Class

End Namespace
