' Stand-in for Excel's worksheet and its parts (tab, page setup, page breaks, sort, hyperlinks) over ClosedXML.
Imports System.Globalization
Imports System.Text
Imports ClosedXML.Excel
Imports Excel = Microsoft.Office.Interop.Excel

Namespace ExcelStandIn

    Public Class WorksheetClass
        Implements Excel.Worksheet

        Friend ReadOnly Book As WorkbookClass
        Private selectionObj As RangeClass
        Private enableSel As Excel.XlEnableSelection = Excel.XlEnableSelection.xlNoRestrictions
        Private ReadOnly liveRanges As New List(Of WeakReference(Of RangeClass))
        Private sortObj As SortClass
        Friend ReadOnly StyleNames As New Dictionary(Of String, String)

        ''' <summary>The ClosedXML worksheet underneath.</summary>
        Public ReadOnly Property XL As IXLWorksheet

        Friend Sub New(book As WorkbookClass, ws As IXLWorksheet)
            Me.Book = book
            XL = ws
        End Sub

        Public ReadOnly Property Application As ApplicationClass
            Get
                Return Book.App
            End Get
        End Property

        Public ReadOnly Property Parent As Object
            Get
                Return Book
            End Get
        End Property

#Region "Ranges"
        ''' <summary>A range of this sheet; it follows the cells when rows or columns are inserted or deleted, as Excel's does.</summary>
        Friend Function Area(r1 As Integer, c1 As Integer, r2 As Integer, c2 As Integer, Optional mode As RangeMode = RangeMode.Cells) As RangeClass
            Dim r = New RangeClass(Me, r1, c1, r2, c2, mode)
            liveRanges.Add(New WeakReference(Of RangeClass)(r))
            If liveRanges.Count Mod 4096 = 0 Then liveRanges.RemoveAll(Function(w) Not w.TryGetTarget(Nothing))
            Return r
        End Function

        Private Function LiveList() As List(Of RangeClass)
            Dim list As New List(Of RangeClass)
            liveRanges.RemoveAll(Function(w) Not w.TryGetTarget(Nothing))
            For Each w In liveRanges
                Dim r As RangeClass = Nothing
                If w.TryGetTarget(r) Then list.Add(r)
            Next
            Return list
        End Function

        Friend Sub ShiftForInsertedRows(atRow As Integer, count As Integer, c1 As Integer, c2 As Integer)
            For Each r In LiveList()
                If r.C1 < c1 OrElse r.C2 > c2 Then Continue For
                If r.R1 = 1 AndAlso r.R2 = MaxRows Then Continue For ' whole columns stay whole
                If r.R1 >= atRow Then
                    r.R1 = Math.Min(MaxRows, r.R1 + count) : r.R2 = Math.Min(MaxRows, r.R2 + count)
                ElseIf r.R2 >= atRow Then
                    r.R2 = Math.Min(MaxRows, r.R2 + count)
                End If
            Next
        End Sub

        Friend Sub ShiftForInsertedColumns(atCol As Integer, count As Integer, r1 As Integer, r2 As Integer)
            For Each r In LiveList()
                If r.R1 < r1 OrElse r.R2 > r2 Then Continue For
                If r.C1 = 1 AndAlso r.C2 = MaxCols Then Continue For ' whole rows stay whole
                If r.C1 >= atCol Then
                    r.C1 = Math.Min(MaxCols, r.C1 + count) : r.C2 = Math.Min(MaxCols, r.C2 + count)
                ElseIf r.C2 >= atCol Then
                    r.C2 = Math.Min(MaxCols, r.C2 + count)
                End If
            Next
        End Sub

        Friend Sub ShiftForDeletedRows(first As Integer, last As Integer, c1 As Integer, c2 As Integer)
            Dim n = last - first + 1
            For Each r In LiveList()
                If r.C1 < c1 OrElse r.C2 > c2 Then Continue For
                If r.R1 > last Then
                    r.R1 -= n : r.R2 = If(r.R2 = MaxRows, MaxRows, r.R2 - n)
                ElseIf r.R2 >= first AndAlso Not (r.R1 >= first AndAlso r.R2 <= last) Then
                    If r.R2 = MaxRows Then Continue For
                    Dim overlap = Math.Min(r.R2, last) - Math.Max(r.R1, first) + 1
                    If r.R1 > first Then r.R1 = first
                    r.R2 -= overlap
                End If
            Next
        End Sub

        Friend Sub ShiftForDeletedColumns(first As Integer, last As Integer, r1 As Integer, r2 As Integer)
            Dim n = last - first + 1
            For Each r In LiveList()
                If r.R1 < r1 OrElse r.R2 > r2 Then Continue For
                If r.C1 > last Then
                    r.C1 -= n : r.C2 = If(r.C2 = MaxCols, MaxCols, r.C2 - n)
                ElseIf r.C2 >= first AndAlso Not (r.C1 >= first AndAlso r.C2 <= last) Then
                    If r.C2 = MaxCols Then Continue For
                    Dim overlap = Math.Min(r.C2, last) - Math.Max(r.C1, first) + 1
                    If r.C1 > first Then r.C1 = first
                    r.C2 -= overlap
                End If
            Next
        End Sub

        ''' <summary>Range("A1"), Range("A1:B2"), Range("Name") (sheet-local names first, then workbook names on this sheet), Range(cell1, cell2).</summary>
        Public Function RangeOf(Cell1 As Object, Optional Cell2 As Object = Nothing, Optional allowOtherSheets As Boolean = False) As RangeClass
            Dim a = ToRange(Cell1, allowOtherSheets)
            If Not Given(Cell2) Then Return a
            Dim b = ToRange(Cell2, allowOtherSheets)
            Return a.Sheet.Area(Math.Min(a.R1, b.R1), Math.Min(a.C1, b.C1), Math.Max(a.R2, b.R2), Math.Max(a.C2, b.C2))
        End Function

        Private Function ToRange(x As Object, allowOtherSheets As Boolean) As RangeClass
            If TypeOf x Is RangeClass Then Return CType(x, RangeClass)
            Dim text = CStr(x).Trim()
            ' A comma-separated address throws here, unlike Excel, whose Range accepts several
            ' areas and returns one multi-area range.
            If text.Contains(",") Then Throw New NotImplementedException("Ranges of several areas are not available in the Excel stand-in: " & text)
            Dim sheetName As String = Nothing
            Dim rest = SplitSheet(text, sheetName)
            If sheetName IsNot Nothing Then
                Dim other = Book.SheetByName(sheetName)
                If other IsNot Me AndAlso Not allowOtherSheets Then Throw Fail("Method 'Range' of object '_Worksheet' failed")
                Return other.ToRange(rest, allowOtherSheets)
            End If
            Dim r1, c1, r2, c2 As Integer
            If TryParseArea(rest, r1, c1, r2, c2) Then Return Area(r1, c1, r2, c2)
            Dim dn As IXLDefinedName = Nothing
            If Not XL.DefinedNames.TryGetValue(rest, dn) AndAlso Not Book.XL.DefinedNames.TryGetValue(rest, dn) Then
                Throw Fail("Method 'Range' of object '_Worksheet' failed")
            End If
            Dim found = Book.RangeOfRefersTo(dn.RefersTo)
            If found Is Nothing OrElse (found.Sheet IsNot Me AndAlso Not allowOtherSheets) Then Throw Fail("Method 'Range' of object '_Worksheet' failed")
            Return found
        End Function

        Default Public ReadOnly Property Item(Cell1 As Object, Optional Cell2 As Object = Nothing) As Excel.Range Implements Excel._Worksheet._Default
            Get
                Return RangeOf(Cell1, Cell2)
            End Get
        End Property

        ''' <summary>Range[...] for callers bound at run time (C# dynamic cannot call an indexed property).</summary>
        Public ReadOnly Property Range As RangeIndexer
            Get
                Return New RangeIndexer(Function(a, b) RangeOf(a, b))
            End Get
        End Property

        Public ReadOnly Property RangeIdx(Cell1 As Object, Optional Cell2 As Object = Nothing) As Excel.Range Implements Excel._Worksheet.Range
            Get
                Return RangeOf(Cell1, Cell2)
            End Get
        End Property

        Public ReadOnly Property Rows As Excel.Range Implements Excel._Worksheet.Rows
            Get
                Return Area(1, 1, MaxRows, MaxCols, RangeMode.Rows)
            End Get
        End Property

        Public ReadOnly Property Columns As Excel.Range Implements Excel._Worksheet.Columns
            Get
                Return Area(1, 1, MaxRows, MaxCols, RangeMode.Columns)
            End Get
        End Property

        Public ReadOnly Property Cells As Excel.Range Implements Excel._Worksheet.Cells
            Get
                Return Area(1, 1, MaxRows, MaxCols)
            End Get
        End Property

        Public ReadOnly Property UsedRange As Excel.Range Implements Excel._Worksheet.UsedRange
            Get
                Dim used = XL.RangeUsed(XLCellsUsedOptions.All)
                If used Is Nothing Then Return Area(1, 1, 1, 1)
                Return Area(used.RangeAddress.FirstAddress.RowNumber, used.RangeAddress.FirstAddress.ColumnNumber, used.RangeAddress.LastAddress.RowNumber, used.RangeAddress.LastAddress.ColumnNumber)
            End Get
        End Property

        Friend Function LastUsedRow() As Integer
            Dim r = XL.LastRowUsed(XLCellsUsedOptions.Contents)
            Return If(r Is Nothing, 0, r.RowNumber())
        End Function

        Friend Function LastUsedColumn() As Integer
            Dim c = XL.LastColumnUsed(XLCellsUsedOptions.Contents)
            Return If(c Is Nothing, 0, c.ColumnNumber())
        End Function

        Friend Function HasContent(r As Integer, c As Integer) As Boolean
            Dim cell = XL.Cell(r, c)
            Return cell.HasFormula OrElse Not cell.Value.IsBlank
        End Function
#End Region

#Region "Selection and activation"
        Friend Property SelectionRange As RangeClass
            Get
                If selectionObj Is Nothing Then selectionObj = Area(1, 1, 1, 1)
                Return selectionObj
            End Get
            Set(value As RangeClass)
                selectionObj = value
            End Set
        End Property

        Friend ReadOnly Property ActiveCellRange As RangeClass
            Get
                Dim s = SelectionRange
                Return Area(s.R1, s.C1, s.R1, s.C1)
            End Get
        End Property

        Friend ReadOnly Property IsActive As Boolean
            Get
                Return Book.ActiveSheetObj Is Me AndAlso Book.App.ActiveWorkbook Is Book
            End Get
        End Property

        ''' <summary>Activates the sheet (and its workbook): SheetDeactivate of the old sheet, SheetActivate of this one.</summary>
        Public Sub Activate() Implements Excel._Worksheet.Activate
            Book.App.ActivateWorkbook(Book)
            If Book.ActiveSheetObj Is Me Then Return
            Dim previous = Book.ActiveSheetObj
            If previous IsNot Nothing Then Book.App.OnSheetDeactivate(previous)
            SetActiveFlag()
            Book.App.OnSheetActivate(Me)
        End Sub

        Private Sub SetActiveFlag()
            For Each ws In Book.SheetList()
                ws.XL.TabActive = (ws Is Me)
                ws.XL.TabSelected = (ws Is Me)
            Next
            Book.ActiveSheetObj = Me
        End Sub

        Public Sub [Select](Optional Replace As Object = Nothing) Implements Excel._Worksheet.Select
            ' Replace is ignored, so the sheet always becomes the only selected and active sheet;
            ' in Excel, passing False adds the sheet to the current group of selected sheets.
            If XL.Visibility <> XLWorksheetVisibility.Visible Then Throw Fail("Select method of Worksheet class failed")
            Activate()
        End Sub
#End Region

#Region "Properties"
        Public Property Name As String Implements Excel._Worksheet.Name
            Get
                Return XL.Name
            End Get
            Set(value As String)
                Dim old = XL.Name
                If old = value Then Return
                If Book.SheetList().Any(Function(s) s IsNot Me AndAlso String.Equals(s.Name, value, StringComparison.OrdinalIgnoreCase)) Then
                    Throw Fail("That name is already taken. Try a different one.")
                End If
                XL.Name = value
                ' names that refer to the sheet follow it, as in Excel
                For Each dn In Book.AllDefinedNames()
                    Dim updated = WorkbookClass.RetargetRefersTo(dn.RefersTo, old, value)
                    If updated <> dn.RefersTo.TrimStart("="c) Then dn.SetRefersTo(updated)
                Next
            End Set
        End Property

        Public Property Visible As Excel.XlSheetVisibility Implements Excel._Worksheet.Visible
            Get
                Select Case XL.Visibility
                    Case XLWorksheetVisibility.Hidden : Return Excel.XlSheetVisibility.xlSheetHidden
                    Case XLWorksheetVisibility.VeryHidden : Return Excel.XlSheetVisibility.xlSheetVeryHidden
                End Select
                Return Excel.XlSheetVisibility.xlSheetVisible
            End Get
            Set(value As Excel.XlSheetVisibility)
                Dim target As XLWorksheetVisibility
                Select Case value
                    Case Excel.XlSheetVisibility.xlSheetHidden : target = XLWorksheetVisibility.Hidden
                    Case Excel.XlSheetVisibility.xlSheetVeryHidden : target = XLWorksheetVisibility.VeryHidden
                    Case Else : target = XLWorksheetVisibility.Visible
                End Select
                If target = XL.Visibility Then Return
                If target <> XLWorksheetVisibility.Visible Then
                    Dim others = Book.SheetList().Where(Function(s) s IsNot Me AndAlso s.XL.Visibility = XLWorksheetVisibility.Visible).ToList()
                    If others.Count = 0 Then Throw Fail("Unable to set the Visible property of the Worksheet class")
                    XL.Visibility = target
                    If Book.ActiveSheetObj Is Me Then
                        Dim nextSheet = others.FirstOrDefault(Function(s) s.XL.Position > XL.Position)
                        If nextSheet Is Nothing Then nextSheet = others(others.Count - 1)
                        Book.App.OnSheetDeactivate(Me)
                        nextSheet.SetActiveFlag()
                        Book.App.OnSheetActivate(nextSheet)
                    End If
                Else
                    XL.Visibility = target
                End If
            End Set
        End Property

        Public ReadOnly Property Names As Excel.Names Implements Excel._Worksheet.Names
            Get
                Return New NamesClass(Book, Me)
            End Get
        End Property

        Public ReadOnly Property Sort As Excel.Sort Implements Excel._Worksheet.Sort
            Get
                If sortObj Is Nothing Then sortObj = New SortClass(Me)
                Return sortObj
            End Get
        End Property

        Public ReadOnly Property Hyperlinks As Excel.Hyperlinks Implements Excel._Worksheet.Hyperlinks
            Get
                Return New HyperlinksClass(Me, Nothing)
            End Get
        End Property

        Friend Function HyperlinkAt(r As Integer, c As Integer) As HyperlinkClass
            If Not XL.Cell(r, c).HasHyperlink Then Return Nothing
            Return New HyperlinkClass(Me, r, c)
        End Function

        Public ReadOnly Property Tab As Excel.Tab Implements Excel._Worksheet.Tab
            Get
                Return New TabClass(Me)
            End Get
        End Property

        Public ReadOnly Property PageSetup As Excel.PageSetup Implements Excel._Worksheet.PageSetup
            Get
                Return New PageSetupClass(Me)
            End Get
        End Property

        Public ReadOnly Property HPageBreaks As Excel.HPageBreaks Implements Excel._Worksheet.HPageBreaks
            Get
                Return New HPageBreaksClass(Me)
            End Get
        End Property

        Public ReadOnly Property ProtectContents As Boolean Implements Excel._Worksheet.ProtectContents
            Get
                Return XL.Protection.IsProtected
            End Get
        End Property

        ''' <summary>
        ''' Only stored and returned; setting it to False does not stop this sheet's formulas from
        ''' recalculating, unlike Excel, where the sheet is then not recalculated.
        ''' </summary>
        Public Property EnableCalculation As Boolean = True Implements Excel._Worksheet.EnableCalculation

        ''' <summary>
        ''' The value is kept but nothing else reads it, so it never limits which cells can be
        ''' selected; in Excel it takes effect while the sheet is protected.
        ''' </summary>
        Public Property EnableSelection As Excel.XlEnableSelection Implements Excel._Worksheet.EnableSelection
            Get
                Return enableSel
            End Get
            Set(value As Excel.XlEnableSelection)
                enableSel = value
            End Set
        End Property

        Public Property AutoFilterMode As Boolean Implements Excel._Worksheet.AutoFilterMode
            Get
                Return XL.AutoFilter.IsEnabled
            End Get
            Set(value As Boolean)
                If Not value AndAlso XL.AutoFilter.IsEnabled Then
                    ' Excel shows the rows the filter hid
                    Dim area = XL.AutoFilter.Range
                    XL.AutoFilter.IsEnabled = False
                    If area IsNot Nothing Then XL.Rows(area.FirstRow().RowNumber(), area.LastRow().RowNumber()).Unhide()
                End If
            End Set
        End Property
#End Region

#Region "Methods"
        ''' <summary>Deletes the sheet; when it was active the next visible sheet becomes active.</summary>
        Public Sub Delete() Implements Excel._Worksheet.Delete
            Dim visibleOthers = Book.SheetList().Where(Function(s) s IsNot Me AndAlso s.XL.Visibility = XLWorksheetVisibility.Visible).ToList()
            If visibleOthers.Count = 0 Then Throw Fail("Delete method of Worksheet class failed")
            Dim wasActive = Book.ActiveSheetObj Is Me
            Dim nextSheet = visibleOthers.FirstOrDefault(Function(s) s.XL.Position > XL.Position)
            If nextSheet Is Nothing Then nextSheet = visibleOthers(visibleOthers.Count - 1)
            If wasActive Then Book.App.OnSheetDeactivate(Me)
            If Book.App.Clipboard IsNot Nothing AndAlso Book.App.Clipboard.Sheet Is Me Then Book.App.Clipboard = Nothing
            XL.Delete()
            Book.Forget(Me)
            If wasActive Then
                nextSheet.SetActiveFlag()
                Book.App.OnSheetActivate(nextSheet)
            End If
        End Sub

        ''' <summary>Copies the sheet (with its sheet-local names) before or after a sheet of this or another workbook.</summary>
        Public Sub Copy(Optional Before As Object = Nothing, Optional After As Object = Nothing) Implements Excel._Worksheet.Copy
            WorkbookClass.CopySheets({Me}, Before, After)
        End Sub

        Public Sub Unprotect(Optional Password As Object = Nothing) Implements Excel._Worksheet.Unprotect
            If Not XL.Protection.IsProtected Then Return
            Try
                XL.Unprotect(If(Given(Password), CStr(Password), ""))
            Catch ex As Exception
                Throw Fail("The password you supplied is not correct. Verify that the CAPS LOCK key is off and be sure to use the correct capitalization.")
            End Try
        End Sub

        Public Sub Protect(Optional Password As Object = Nothing, Optional DrawingObjects As Object = Nothing, Optional Contents As Object = Nothing, Optional Scenarios As Object = Nothing, Optional UserInterfaceOnly As Object = Nothing, Optional AllowFormattingCells As Object = Nothing, Optional AllowFormattingColumns As Object = Nothing, Optional AllowFormattingRows As Object = Nothing, Optional AllowInsertingColumns As Object = Nothing, Optional AllowInsertingRows As Object = Nothing, Optional AllowInsertingHyperlinks As Object = Nothing, Optional AllowDeletingColumns As Object = Nothing, Optional AllowDeletingRows As Object = Nothing, Optional AllowSorting As Object = Nothing, Optional AllowFiltering As Object = Nothing, Optional AllowUsingPivotTables As Object = Nothing) Implements Excel._Worksheet.Protect
            ' UserInterfaceOnly is ignored, so code is blocked by the protection the same as the
            ' user is; in Excel, True lets macros change a protected sheet.
            If Given(Contents) AndAlso Not CBool(Contents) Then Return
            Dim pwd = If(Given(Password), CStr(Password), "")
            If XL.Protection.IsProtected Then
                Try
                    XL.Unprotect(pwd)
                Catch
                    Throw Fail("Protect method of Worksheet class failed")
                End Try
            End If
            Dim p = XL.Protect(pwd)
            Dim allow = Sub(flag As Object, element As XLSheetProtectionElements)
                            If Given(flag) AndAlso CBool(flag) Then p.AllowElement(element)
                        End Sub
            allow(AllowFormattingCells, XLSheetProtectionElements.FormatCells)
            allow(AllowFormattingColumns, XLSheetProtectionElements.FormatColumns)
            allow(AllowFormattingRows, XLSheetProtectionElements.FormatRows)
            allow(AllowInsertingColumns, XLSheetProtectionElements.InsertColumns)
            allow(AllowInsertingRows, XLSheetProtectionElements.InsertRows)
            allow(AllowInsertingHyperlinks, XLSheetProtectionElements.InsertHyperlinks)
            allow(AllowDeletingColumns, XLSheetProtectionElements.DeleteColumns)
            allow(AllowDeletingRows, XLSheetProtectionElements.DeleteRows)
            allow(AllowSorting, XLSheetProtectionElements.Sort)
            allow(AllowFiltering, XLSheetProtectionElements.AutoFilter)
            allow(AllowUsingPivotTables, XLSheetProtectionElements.PivotTables)
            ' A missing DrawingObjects or Scenarios argument leaves objects and scenarios editable
            ' here, unlike Excel, where both default to True and are protected.
            If Not Given(DrawingObjects) OrElse Not CBool(DrawingObjects) Then p.AllowElement(XLSheetProtectionElements.EditObjects)
            If Not Given(Scenarios) OrElse Not CBool(Scenarios) Then p.AllowElement(XLSheetProtectionElements.EditScenarios)
        End Sub

        Public Sub ResetAllPageBreaks() Implements Excel._Worksheet.ResetAllPageBreaks
            XL.PageSetup.RowBreaks.Clear()
            XL.PageSetup.ColumnBreaks.Clear()
        End Sub

        Private oleObjs As OLEObjectsClass

        ''' <summary>The sheet's embedded objects (kept plainly: name, file name and the file's bytes; not saved into the file), or one of them by name or number.</summary>
        Public Function OLEObjects(Optional Index As Object = Nothing) As Object Implements Excel._Worksheet.OLEObjects
            If oleObjs Is Nothing Then oleObjs = New OLEObjectsClass(Me)
            If Not Given(Index) Then Return oleObjs
            Return oleObjs.Item(Index)
        End Function

        ''' <summary>Writes what would be printed (the sheet's cells) to the host's output.</summary>
        Public Sub PrintOut(Optional From As Object = Nothing, Optional [To] As Object = Nothing, Optional Copies As Object = Nothing, Optional Preview As Object = Nothing) Implements Excel._Worksheet.PrintOut
            ' From, To, Copies and Preview are ignored; the whole used sheet is written once.
            Book.App.Output.WriteLine("PrintOut: " & Name)
            Book.App.Output.Write(Describe(Nothing))
        End Sub
#End Region

#Region "Host side"
        ''' <summary>The non-empty cells (of the whole sheet or of an address / name), one a line: "A1  value  [=formula]".</summary>
        Public Function Describe(Optional address As String = Nothing) As String
            Dim sb As New StringBuilder()
            Dim area As RangeClass = If(String.IsNullOrEmpty(address), Nothing, RangeOf(address))
            Dim cells As IEnumerable(Of IXLCell)
            If area Is Nothing Then
                cells = XL.CellsUsed(XLCellsUsedOptions.Contents)
            Else
                cells = area.XLRange.CellsUsed(XLCellsUsedOptions.Contents)
            End If
            For Each cell In cells.OrderBy(Function(c) c.Address.RowNumber).ThenBy(Function(c) c.Address.ColumnNumber)
                Dim text As String
                Try
                    text = cell.GetFormattedString()
                Catch ex As Exception
                    text = "#ERR " & ex.Message
                End Try
                sb.Append(cell.Address.ToStringRelative()).Append(vbTab).Append(text)
                If cell.HasFormula Then sb.Append(vbTab).Append("=").Append(cell.FormulaA1)
                If XL.Row(cell.Address.RowNumber).IsHidden Then sb.Append(vbTab).Append("(hidden row)")
                sb.AppendLine()
            Next
            Return sb.ToString()
        End Function

        ''' <summary>The used part of the sheet as CSV (the values as shown), as Excel's SaveAs CSV writes it.</summary>
        Friend Function ToCsv() As String
            Dim sb As New StringBuilder()
            Dim lastRow = LastUsedRow(), lastCol = LastUsedColumn()
            For r = 1 To lastRow
                Dim fields As New List(Of String)
                For c = 1 To lastCol
                    Dim s = XL.Cell(r, c).GetFormattedString()
                    If s.IndexOfAny({","c, """"c, ControlChars.Cr, ControlChars.Lf}) >= 0 Then s = """" & s.Replace("""", """""") & """"
                    fields.Add(s)
                Next
                sb.Append(String.Join(",", fields)).Append(vbCrLf)
            Next
            Return sb.ToString()
        End Function
#End Region

        Public Overrides Function ToString() As String
            Return Name
        End Function
    End Class

    ''' <summary>The object behind Range[...] (and Offset[...], Resize[...]) for callers bound at run time.</summary>
    Public Class RangeIndexer
        Private ReadOnly getter As Func(Of Object, Object, RangeClass)

        Friend Sub New(getter As Func(Of Object, Object, RangeClass))
            Me.getter = getter
        End Sub

        Default Public ReadOnly Property Item(Arg1 As Object, Optional Arg2 As Object = Nothing) As RangeClass
            Get
                Return getter(Arg1, Arg2)
            End Get
        End Property
    End Class

    Public Class TabClass
        Implements Excel.Tab

        Private ReadOnly sheet As WorksheetClass

        Friend Sub New(sheet As WorksheetClass)
            Me.sheet = sheet
        End Sub

        Public Property Color As Object Implements Excel.Tab.Color
            Get
                If sheet.XL.TabColor Is Nothing OrElse Not sheet.XL.TabColor.HasValue Then Return False
                Return OleColor(sheet.XL.TabColor)
            End Get
            Set(value As Object)
                If Not Given(value) OrElse TypeOf value Is Boolean Then
                    sheet.XL.TabColor = XLColor.NoColor
                Else
                    sheet.XL.SetTabColor(FromOle(value))
                End If
            End Set
        End Property

        Public Property ColorIndex As Excel.XlColorIndex Implements Excel.Tab.ColorIndex
            Get
                If sheet.XL.TabColor Is Nothing OrElse Not sheet.XL.TabColor.HasValue Then Return Excel.XlColorIndex.xlColorIndexNone
                ' Any tab colour reads back as xlColorIndexAutomatic, unlike Excel, which returns
                ' the colour's palette index.
                Return Excel.XlColorIndex.xlColorIndexAutomatic
            End Get
            Set(value As Excel.XlColorIndex)
                ' Only none and automatic clear the tab colour; any other palette index is
                ' ignored, unlike Excel, where it sets the tab to that palette colour.
                If value = Excel.XlColorIndex.xlColorIndexNone OrElse value = Excel.XlColorIndex.xlColorIndexAutomatic Then sheet.XL.TabColor = XLColor.NoColor
            End Set
        End Property
    End Class

    Public Class PageSetupClass
        Implements Excel.PageSetup

        Private ReadOnly sheet As WorksheetClass

        Friend Sub New(sheet As WorksheetClass)
            Me.sheet = sheet
        End Sub

        Public Property Zoom As Object Implements Excel.PageSetup.Zoom
            Get
                ' Always returns the scale number, unlike Excel, which returns False when the page
                ' is set to fit to a number of pages.
                Return sheet.XL.PageSetup.Scale
            End Get
            Set(value As Object)
                ' Zoom = False is ignored and the old scale stays, unlike Excel, where False makes
                ' the fit-to-pages settings apply.
                If TypeOf value Is Boolean Then Return
                sheet.XL.PageSetup.Scale = Convert.ToInt32(value)
            End Set
        End Property
    End Class

    Public Class HPageBreaksClass
        Implements Excel.HPageBreaks

        Private ReadOnly sheet As WorksheetClass

        Friend Sub New(sheet As WorksheetClass)
            Me.sheet = sheet
        End Sub

        Public ReadOnly Property Count As Integer
            Get
                ' Counts only the manual row breaks kept in the page setup; Excel's HPageBreaks
                ' also holds the automatic breaks it works out from the page size.
                Return sheet.XL.PageSetup.RowBreaks.Count
            End Get
        End Property

        ''' <summary>A manual page break above the given cell's row.</summary>
        Public Function Add(Before As Object) As Excel.HPageBreak Implements Excel.HPageBreaks.Add
            Dim r = CType(Before, RangeClass)
            sheet.XL.PageSetup.AddHorizontalPageBreak(r.R1 - 1)
            Return New HPageBreakClass(r.R1)
        End Function

        Public Function GetEnumerator() As IEnumerator Implements IEnumerable.GetEnumerator
            Return sheet.XL.PageSetup.RowBreaks.Select(Function(b) New HPageBreakClass(b + 1)).ToList().GetEnumerator()
        End Function
    End Class

    Public Class HPageBreakClass
        Implements Excel.HPageBreak

        ''' <summary>The first row of the page that starts at this break.</summary>
        Public ReadOnly Property Row As Integer

        Friend Sub New(row As Integer)
            Me.Row = row
        End Sub
    End Class

    Public Class SortClass
        Implements Excel.Sort

        Private ReadOnly sheet As WorksheetClass
        Private ReadOnly fields As New SortFieldsClass()
        Private sortRange As RangeClass

        Friend Sub New(sheet As WorksheetClass)
            Me.sheet = sheet
        End Sub

        Public ReadOnly Property SortFields As Excel.SortFields Implements Excel.Sort.SortFields
            Get
                Return fields
            End Get
        End Property

        Public Property Header As Excel.XlYesNoGuess = Excel.XlYesNoGuess.xlNo Implements Excel.Sort.Header
        Public Property MatchCase As Boolean Implements Excel.Sort.MatchCase
        Public Property Orientation As Excel.XlSortOrientation = Excel.XlSortOrientation.xlSortColumns Implements Excel.Sort.Orientation
        Public Property SortMethod As Excel.XlSortMethod = Excel.XlSortMethod.xlPinYin Implements Excel.Sort.SortMethod

        Public Sub SetRange(Rng As Excel.Range) Implements Excel.Sort.SetRange
            sortRange = CType(Rng, RangeClass)
        End Sub

        ''' <summary>Sorts the rows of the set range by the sort fields (the header row stays when Header is xlYes).</summary>
        Public Sub Apply() Implements Excel.Sort.Apply
            If sortRange Is Nothing Then Throw Fail("Apply method of Sort class failed")
            If Orientation = Excel.XlSortOrientation.xlSortRows Then
                SortLeftToRight()
                Return
            End If
            ' Any Header other than xlYes, xlGuess included, is taken as no header row; in Excel,
            ' xlGuess has Excel decide whether the first row is a header.
            Dim r1 = sortRange.R1 + If(Header = Excel.XlYesNoGuess.xlYes, 1, 0)
            Dim r2 = Math.Min(sortRange.R2, Math.Max(r1, sheet.LastUsedRow()))
            Dim c2 = If(sortRange.C2 = MaxCols, Math.Max(sortRange.C1, sheet.LastUsedColumn()), sortRange.C2)
            ' Excel sorts blank rows last: leave the range's trailing blank rows where they are.
            While r2 > r1 AndAlso sheet.XL.Range(r2, sortRange.C1, r2, c2).IsEmpty()
                r2 -= 1
            End While
            If r1 > r2 Then Return
            Dim xr = sheet.XL.Range(r1, sortRange.C1, r2, c2)
            xr.SortColumns.Clear()
            For Each f In fields.Items
                ' SortMethod is not read, and each field sorts plain values; in Excel, SortOn,
                ' CustomOrder and DataOption also shape the order.
                xr.SortColumns.Add(f.Key.C1 - sortRange.C1 + 1, If(f.Order = Excel.XlSortOrder.xlDescending, XLSortOrder.Descending, XLSortOrder.Ascending), MatchCase)
            Next
            xr.Sort()
            sheet.Book.App.OnSheetChange(sheet, sheet.Area(r1, sortRange.C1, r2, c2))
        End Sub

        ''' <summary>xlSortRows: the columns change places by the first key's row (numbers, numeric text included, before text;
        ''' blanks last); the first column stays when Header is xlYes. Moved through scratch columns right of the used area.</summary>
        Private Sub SortLeftToRight()
            Dim c1 = sortRange.C1 + If(Header = Excel.XlYesNoGuess.xlYes, 1, 0)
            Dim c2 = Math.Min(sortRange.C2, Math.Max(c1, sheet.LastUsedColumn()))
            Dim r1 = sortRange.R1, r2 = Math.Min(sortRange.R2, Math.Max(r1, sheet.LastUsedRow()))
            If c1 >= c2 OrElse fields.Items.Count = 0 Then Return
            ' Only the first sort field is used; in Excel, the other fields break ties.
            Dim keyRow = fields.Items(0).Key.R1, down = fields.Items(0).Order = Excel.XlSortOrder.xlDescending
            Dim rank = Function(c As Integer) As Tuple(Of Integer, Double, String)
                           Dim v = sheet.XL.Cell(keyRow, c).Value
                           Dim d As Double
                           If v.IsBlank Then Return Tuple.Create(3, 0.0, "")
                           If v.IsNumber Then Return Tuple.Create(0, v.GetNumber(), "")
                           If v.IsText AndAlso Double.TryParse(v.GetText(), NumberStyles.Float, CultureInfo.InvariantCulture, d) Then Return Tuple.Create(0, d, "")
                           Return Tuple.Create(If(v.IsBoolean, 2, 1), 0.0, v.ToString().ToUpperInvariant())
                       End Function
            Dim cols = Enumerable.Range(c1, c2 - c1 + 1).Select(Function(c) New With {.Col = c, .Rank = rank(c)}).ToList()
            Dim sorted = cols.Where(Function(x) x.Rank.Item1 < 3).OrderBy(Function(x) x.Rank.Item1).ThenBy(Function(x) x.Rank.Item2).
                ThenBy(Function(x) x.Rank.Item3, StringComparer.Ordinal).Select(Function(x) x.Col).ToList()
            If down Then sorted.Reverse()
            sorted.AddRange(cols.Where(Function(x) x.Rank.Item1 = 3).Select(Function(x) x.Col))
            Dim scratch = Math.Max(sheet.LastUsedColumn(), c2) + 1
            For i = 0 To sorted.Count - 1
                sheet.XL.Range(r1, sorted(i), r2, sorted(i)).CopyTo(sheet.XL.Cell(r1, scratch + i))
            Next
            Dim moved = sheet.XL.Range(r1, scratch, r2, scratch + sorted.Count - 1)
            moved.CopyTo(sheet.XL.Cell(r1, c1))
            moved.Clear()
            sheet.Book.App.OnSheetChange(sheet, sheet.Area(r1, c1, r2, c2))
        End Sub
    End Class

    Public Class SortFieldsClass
        Implements Excel.SortFields

        Friend ReadOnly Items As New List(Of SortFieldClass)

        Public Function Add(Key As Excel.Range, Optional SortOn As Object = Nothing, Optional Order As Object = Nothing, Optional CustomOrder As Object = Nothing, Optional DataOption As Object = Nothing) As Excel.SortField Implements Excel.SortFields.Add
            ' SortOn, CustomOrder and DataOption are dropped, so a field cannot sort by cell or
            ' font colour or by a custom list, and numeric text is not treated as numbers as in
            ' Excel.
            Dim f = New SortFieldClass(CType(Key, RangeClass), If(Given(Order), CType(Convert.ToInt32(Order), Excel.XlSortOrder), Excel.XlSortOrder.xlAscending))
            Items.Add(f)
            Return f
        End Function

        Public Sub Clear() Implements Excel.SortFields.Clear
            Items.Clear()
        End Sub
    End Class

    Public Class SortFieldClass
        Implements Excel.SortField

        Friend ReadOnly Key As RangeClass
        Friend ReadOnly Order As Excel.XlSortOrder

        Friend Sub New(key As RangeClass, order As Excel.XlSortOrder)
            Me.Key = key
            Me.Order = order
        End Sub
    End Class

    ''' <summary>Excel's OLEObjects collection: files embedded in a sheet, shown as icons.</summary>
    Public Class OLEObjectsClass
        Implements IEnumerable

        Private ReadOnly sheet As WorksheetClass
        Friend ReadOnly List As New List(Of OLEObjectClass)

        Friend Sub New(sheet As WorksheetClass)
            Me.sheet = sheet
        End Sub

        ''' <summary>Embeds a copy of the file; Excel names it "Object n" until the caller renames it.</summary>
        Public Function Add(Optional ClassType As Object = Nothing, Optional Filename As Object = Nothing, Optional Link As Object = Nothing, Optional DisplayAsIcon As Object = Nothing, Optional IconFileName As Object = Nothing, Optional IconIndex As Object = Nothing, Optional IconLabel As Object = Nothing, Optional Left As Object = Nothing, Optional Top As Object = Nothing, Optional Width As Object = Nothing, Optional Height As Object = Nothing) As OLEObjectClass
            ' Filename is required, and ClassType, Link, DisplayAsIcon, the icon arguments and the
            ' position and size are ignored; Excel's Add can also create a new object from
            ' ClassType alone, link to the file, or place it at the given spot.
            Dim file As String = CStr(Filename)
            Dim obj As New OLEObjectClass(sheet, Me) With {.Name = "Object " & (List.Count + 1), .SourceFile = file, .Data = IO.File.ReadAllBytes(file), .IconLabel = If(Given(IconLabel), CStr(IconLabel), IO.Path.GetFileName(file))}
            List.Add(obj)
            Return obj
        End Function

        Public ReadOnly Property Count As Integer
            Get
                Return List.Count
            End Get
        End Property

        Public Function Item(Index As Object) As OLEObjectClass
            Dim found As OLEObjectClass = If(TypeOf Index Is String, List.FirstOrDefault(Function(o) String.Equals(o.Name, CStr(Index), StringComparison.OrdinalIgnoreCase)), List.ElementAtOrDefault(CInt(Index) - 1))
            If found Is Nothing Then Throw New Runtime.InteropServices.COMException("Unable to get the OLEObjects property of the Worksheet class")
            Return found
        End Function

        Public Function GetEnumerator() As IEnumerator Implements IEnumerable.GetEnumerator
            Return List.ToList().GetEnumerator()
        End Function
    End Class

    ''' <summary>One embedded object: opening it (Verb) writes to the host's output what Excel would open.</summary>
    Public Class OLEObjectClass
        Private ReadOnly sheet As WorksheetClass
        Private ReadOnly owner As OLEObjectsClass

        Friend Sub New(sheet As WorksheetClass, owner As OLEObjectsClass)
            Me.sheet = sheet
            Me.owner = owner
        End Sub

        Public Property Name As String
        Public Property SourceFile As String
        Public Property IconLabel As String
        Public Property Data As Byte()

        Public Sub Verb(Optional Verb As Object = Nothing)
            sheet.Book.App.Output.WriteLine("OpenEmbedded: " & sheet.Name & "!" & Name & " (" & IconLabel & ", " & Data.Length & " bytes)")
        End Sub

        Public Sub Delete()
            owner.List.Remove(Me)
        End Sub
    End Class

    Public Class HyperlinksClass
        Implements Excel.Hyperlinks

        Private ReadOnly sheet As WorksheetClass
        Private ReadOnly area As RangeClass

        ''' <summary>The sheet's hyperlinks, or those in a range.</summary>
        Friend Sub New(sheet As WorksheetClass, area As RangeClass)
            Me.sheet = sheet
            Me.area = area
        End Sub

        Private Function Links() As List(Of HyperlinkClass)
            Dim list As New List(Of HyperlinkClass)
            For Each h In sheet.XL.Hyperlinks
                Dim r = h.Cell.Address.RowNumber, c = h.Cell.Address.ColumnNumber
                If area Is Nothing OrElse (r >= area.R1 AndAlso r <= area.R2 AndAlso c >= area.C1 AndAlso c <= area.C2) Then list.Add(New HyperlinkClass(sheet, r, c))
            Next
            list.Sort(Function(a, b) If(a.Row <> b.Row, a.Row.CompareTo(b.Row), a.Column.CompareTo(b.Column)))
            Return list
        End Function

        Default Public ReadOnly Property Item(Index As Object) As Excel.Hyperlink Implements Excel.Hyperlinks._Default
            Get
                Dim list = Links()
                Dim i = Convert.ToInt32(Index)
                If i < 1 OrElse i > list.Count Then Throw New Runtime.InteropServices.COMException("Subscript out of range", &H8002000B)
                Return list(i - 1)
            End Get
        End Property

        Public ReadOnly Property Count As Integer Implements Excel.Hyperlinks.Count
            Get
                Return Links().Count
            End Get
        End Property

        Public Function GetEnumerator() As IEnumerator
            Return Links().GetEnumerator()
        End Function

        ''' <summary>Adds a hyperlink to the anchor cell: an address (file or web) and/or a place in the workbook (SubAddress); the cell shows TextToDisplay.</summary>
        Public Function Add(Anchor As Object, Address As String, Optional SubAddress As Object = Nothing, Optional ScreenTip As Object = Nothing, Optional TextToDisplay As Object = Nothing) As Object Implements Excel.Hyperlinks.Add
            Dim target = CType(Anchor, RangeClass)
            Dim cell = target.Sheet.XL.Cell(target.R1, target.C1)
            Dim link As XLHyperlink
            Dim subText = If(Given(SubAddress), CStr(SubAddress), "")
            If Not String.IsNullOrEmpty(Address) Then
                link = New XLHyperlink(New Uri(Address & If(subText <> "", "#" & subText, ""), UriKind.RelativeOrAbsolute))
            Else
                link = New XLHyperlink(subText)
            End If
            If Given(ScreenTip) Then link.Tooltip = CStr(ScreenTip)
            cell.SetHyperlink(link)
            If Given(TextToDisplay) Then
                cell.Value = CStr(TextToDisplay)
            ElseIf cell.Value.IsBlank Then
                cell.Value = If(String.IsNullOrEmpty(Address), subText, Address)
            End If
            Return New HyperlinkClass(target.Sheet, target.R1, target.C1)
        End Function
    End Class

    Public Class HyperlinkClass
        Implements Excel.Hyperlink

        Private ReadOnly sheet As WorksheetClass
        Friend ReadOnly Row As Integer
        Friend ReadOnly Column As Integer

        Friend Sub New(sheet As WorksheetClass, row As Integer, column As Integer)
            Me.sheet = sheet
            Me.Row = row
            Me.Column = column
        End Sub

        Private ReadOnly Property Link As XLHyperlink
            Get
                Return sheet.XL.Cell(Row, Column).GetHyperlink()
            End Get
        End Property

        ''' <summary>The text the cell shows, as Excel names a hyperlink.</summary>
        Public ReadOnly Property Name As String Implements Excel.Hyperlink.Name
            Get
                Return sheet.XL.Cell(Row, Column).GetFormattedString()
            End Get
        End Property

        Public ReadOnly Property TextToDisplay As String
            Get
                Return Name
            End Get
        End Property

        ''' <summary>The file or web address ("" for a place in the workbook).</summary>
        Public ReadOnly Property Address As String Implements Excel.Hyperlink.Address
            Get
                Dim h = Link
                If h Is Nothing OrElse Not h.IsExternal OrElse h.ExternalAddress Is Nothing Then Return ""
                Dim s = h.ExternalAddress.OriginalString
                Dim hash = s.IndexOf("#"c)
                Return If(hash >= 0, s.Substring(0, hash), s)
            End Get
        End Property

        ''' <summary>The place in the workbook ("Sheet!A1" or a name), or what follows "#" in the address.</summary>
        Public ReadOnly Property SubAddress As String
            Get
                Dim h = Link
                If h Is Nothing Then Return ""
                If Not h.IsExternal Then Return If(h.InternalAddress, "")
                Dim s = h.ExternalAddress.OriginalString
                Dim hash = s.IndexOf("#"c)
                Return If(hash >= 0, s.Substring(hash + 1), "")
            End Get
        End Property

        Public ReadOnly Property Range As Excel.Range Implements Excel.Hyperlink.Range
            Get
                Return sheet.Area(Row, Column, Row, Column)
            End Get
        End Property

        ''' <summary>Follows the link as Excel does: a place in the workbook is activated and selected; an address goes to the host's output.</summary>
        Public Sub Follow(Optional NewWindow As Object = Nothing, Optional AddHistory As Object = Nothing, Optional ExtraInfo As Object = Nothing, Optional Method As Object = Nothing, Optional HeaderInfo As Object = Nothing)
            Dim external = Address
            If external <> "" Then
                sheet.Book.FollowHyperlink(external, If(SubAddress = "", Nothing, CObj(SubAddress)))
                Return
            End If
            Dim place = SubAddress
            If place = "" Then Return
            Try
                sheet.Book.App.Goto(sheet.Book.ResolveReference(place))
            Catch ex As Exception
                sheet.Book.App.Output.WriteLine("Reference isn't valid: " & place)
            End Try
        End Sub
    End Class

End Namespace
