' Stand-in for Excel's Range (over ClosedXML): values and formulas, navigation, insert/delete/copy, find, formats.
Imports System.Globalization
Imports ClosedXML.Excel
Imports Excel = Microsoft.Office.Interop.Excel

Namespace ExcelStandIn

    ''' <summary>How a range indexes, counts and enumerates: by cell, by row (Rows) or by column (Columns).</summary>
    Public Enum RangeMode
        Cells
        Rows
        Columns
    End Enum

    Public Class RangeClass
        Implements Excel.Range

        Friend ReadOnly Sheet As WorksheetClass
        Friend R1 As Integer, C1 As Integer, R2 As Integer, C2 As Integer
        Friend ReadOnly Mode As RangeMode
        ''' <summary>The further areas of a multi-area range (SpecialCells(xlCellTypeVisible) over hidden rows), below the first; Nothing for one area.</summary>
        Friend MoreAreas As List(Of RangeClass)

        Friend Sub New(sheet As WorksheetClass, r1 As Integer, c1 As Integer, r2 As Integer, c2 As Integer, mode As RangeMode)
            If r1 < 1 OrElse c1 < 1 OrElse r2 > MaxRows OrElse c2 > MaxCols OrElse r1 > r2 OrElse c1 > c2 Then
                Throw Fail("Application-defined or object-defined error")
            End If
            Me.Sheet = sheet
            Me.R1 = r1 : Me.C1 = c1 : Me.R2 = r2 : Me.C2 = c2
            Me.Mode = mode
        End Sub

        Private ReadOnly Property App As ApplicationClass
            Get
                Return Sheet.Book.App
            End Get
        End Property

        ''' <summary>The ClosedXML range underneath.</summary>
        Public ReadOnly Property XLRange As IXLRange
            Get
                Return Sheet.XL.Range(R1, C1, R2, C2)
            End Get
        End Property

        Private ReadOnly Property RowCount As Integer
            Get
                Return R2 - R1 + 1
            End Get
        End Property

        Private ReadOnly Property ColCount As Integer
            Get
                Return C2 - C1 + 1
            End Get
        End Property

        Private ReadOnly Property IsEntireRows As Boolean
            Get
                Return C1 = 1 AndAlso C2 = MaxCols
            End Get
        End Property

        Private ReadOnly Property IsEntireColumns As Boolean
            Get
                Return R1 = 1 AndAlso R2 = MaxRows AndAlso Not IsEntireRows
            End Get
        End Property

        Private ReadOnly Property FirstCell As IXLCell
            Get
                Return Sheet.XL.Cell(R1, C1)
            End Get
        End Property

        Private Function Cell(r As Integer, c As Integer) As IXLCell
            Return Sheet.XL.Cell(r, c)
        End Function

        ''' <summary>The rows of the range that hold something (whole columns stop at the last used row).</summary>
        Private ReadOnly Property LastRowInUse As Integer
            Get
                Return Math.Min(R2, Math.Max(R1, Sheet.LastUsedRow()))
            End Get
        End Property

        Private ReadOnly Property LastColInUse As Integer
            Get
                Return Math.Min(C2, Math.Max(C1, Sheet.LastUsedColumn()))
            End Get
        End Property

        Private Shared Function ToIndex(o As Object) As Integer
            Return CInt(Math.Truncate(Convert.ToDouble(o, CultureInfo.InvariantCulture)))
        End Function

#Region "Indexing and shape"
        ''' <summary>Cells: [i] counts across then down, [r, c] is relative; Rows: [n] is the n-th row ([0] the one above); Columns: [n] or ["B"].</summary>
        Default Public ReadOnly Property Item(RowIndex As Object, Optional ColumnIndex As Object = Nothing) As Excel.Range Implements Excel.Range._Default
            Get
                If Given(ColumnIndex) Then
                    Dim c = If(TypeOf ColumnIndex Is String, ColumnNumber(CStr(ColumnIndex)), ToIndex(ColumnIndex))
                    Dim r = ToIndex(RowIndex)
                    Return Sheet.Area(R1 + r - 1, C1 + c - 1, R1 + r - 1, C1 + c - 1)
                End If
                Select Case Mode
                    Case RangeMode.Rows
                        If TypeOf RowIndex Is String Then
                            Dim a, b, x, y As Integer
                            If Not TryParseArea(CStr(RowIndex), a, x, b, y) Then Throw Fail("Type mismatch")
                            Return Sheet.Area(R1 + a - 1, C1, R1 + b - 1, C2, RangeMode.Rows)
                        End If
                        Dim n = ToIndex(RowIndex)
                        Return Sheet.Area(R1 + n - 1, C1, R1 + n - 1, C2, RangeMode.Rows)
                    Case RangeMode.Columns
                        If TypeOf RowIndex Is String Then
                            Dim text = CStr(RowIndex)
                            Dim parts = text.Split(":"c)
                            Dim a = ColumnNumber(parts(0).Trim("$"c)), b = ColumnNumber(parts(parts.Length - 1).Trim("$"c))
                            Return Sheet.Area(R1, C1 + a - 1, R2, C1 + b - 1, RangeMode.Columns)
                        End If
                        Dim n = ToIndex(RowIndex)
                        Return Sheet.Area(R1, C1 + n - 1, R2, C1 + n - 1, RangeMode.Columns)
                    Case Else
                        If TypeOf RowIndex Is String Then
                            Dim a, b, x, y As Integer
                            If Not TryParseArea(CStr(RowIndex), a, x, b, y) Then Throw Fail("Type mismatch")
                            Return Sheet.Area(R1 + a - 1, C1 + x - 1, R1 + b - 1, C1 + y - 1)
                        End If
                        Dim i = ToIndex(RowIndex) - 1
                        Dim width = ColCount
                        Dim rowOff = CInt(Math.Floor(i / width))
                        Dim colOff = i - rowOff * width
                        Return Sheet.Area(R1 + rowOff, C1 + colOff, R1 + rowOff, C1 + colOff)
                End Select
            End Get
        End Property

        Public ReadOnly Property Row As Integer Implements Excel.Range.Row
            Get
                Return R1
            End Get
        End Property

        Public ReadOnly Property Column As Integer Implements Excel.Range.Column
            Get
                Return C1
            End Get
        End Property

        ''' <summary>Cells counted (Rows: rows, Columns: columns); an EntireRow counts 16,384 cells a row.</summary>
        Public ReadOnly Property Count As Integer Implements Excel.Range.Count
            Get
                Select Case Mode
                    Case RangeMode.Rows : Return RowCount
                    Case RangeMode.Columns : Return ColCount
                End Select
                ' A count past Integer.MaxValue is capped here, whereas Excel raises an overflow
                ' error, for example for Cells.Count on a whole sheet; CountLarge still gives the
                ' full number.
                Dim n = CLng(RowCount) * ColCount
                Return CInt(Math.Min(n, Integer.MaxValue))
            End Get
        End Property

        Public ReadOnly Property CountLarge As Long
            Get
                Return CLng(RowCount) * ColCount
            End Get
        End Property

        Public ReadOnly Property Cells As Excel.Range Implements Excel.Range.Cells
            Get
                Return Sheet.Area(R1, C1, R2, C2)
            End Get
        End Property

        Public ReadOnly Property Rows As Excel.Range Implements Excel.Range.Rows
            Get
                Return Sheet.Area(R1, C1, R2, C2, RangeMode.Rows)
            End Get
        End Property

        Public ReadOnly Property Columns As Excel.Range Implements Excel.Range.Columns
            Get
                Return Sheet.Area(R1, C1, R2, C2, RangeMode.Columns)
            End Get
        End Property

        Public ReadOnly Property EntireRow As Excel.Range Implements Excel.Range.EntireRow
            Get
                Dim rows = Sheet.Area(R1, 1, R2, MaxCols)
                If MoreAreas IsNot Nothing Then rows.MoreAreas = MoreAreas.Select(Function(a) CType(a.EntireRow, RangeClass)).ToList()
                Return rows
            End Get
        End Property

        Public ReadOnly Property EntireColumn As Excel.Range Implements Excel.Range.EntireColumn
            Get
                ' Unlike EntireRow, this drops any further areas; in Excel, EntireColumn of a
                ' multi-area range keeps every area.
                Return Sheet.Area(1, C1, MaxRows, C2)
            End Get
        End Property

        Public ReadOnly Property Worksheet As Excel.Worksheet Implements Excel.Range.Worksheet
            Get
                Return Sheet
            End Get
        End Property

        Public ReadOnly Property Parent As Object
            Get
                Return Sheet
            End Get
        End Property

        Public ReadOnly Property Application As ApplicationClass
            Get
                Return App
            End Get
        End Property

        Public ReadOnly Property Address(Optional RowAbsolute As Object = Nothing, Optional ColumnAbsolute As Object = Nothing, Optional ReferenceStyle As Excel.XlReferenceStyle = Excel.XlReferenceStyle.xlA1, Optional External As Object = Nothing, Optional RelativeTo As Object = Nothing) As String Implements Excel.Range.Address
            Get
                Dim rowAbs = Not Given(RowAbsolute) OrElse CBool(RowAbsolute)
                Dim colAbs = Not Given(ColumnAbsolute) OrElse CBool(ColumnAbsolute)
                Dim text As String
                ' R1C1 addresses are always absolute here, because RowAbsolute, ColumnAbsolute and
                ' RelativeTo are ignored; Excel gives relative forms such as R[1]C[-2]. Only the
                ' first area is addressed, whereas Excel joins all areas with commas.
                If ReferenceStyle = Excel.XlReferenceStyle.xlR1C1 Then
                    text = "R" & R1 & "C" & C1
                    If R1 <> R2 OrElse C1 <> C2 Then text &= ":R" & R2 & "C" & C2
                Else
                    text = AreaAddress(R1, C1, R2, C2, rowAbs, colAbs)
                End If
                If Given(External) AndAlso CBool(External) Then text = "[" & Sheet.Book.Name & "]" & QuoteSheet(Sheet.Name) & "!" & text
                Return text
            End Get
        End Property

        ''' <summary>"Sheet!$A$1" (as a name refers to it).</summary>
        Friend Function ExternalAddress() As String
            Return QuoteSheet(Sheet.Name) & "!" & AreaAddress(R1, C1, R2, C2)
        End Function

        Public ReadOnly Property OffsetIdx(Optional RowOffset As Object = Nothing, Optional ColumnOffset As Object = Nothing) As Excel.Range Implements Excel.Range.Offset
            Get
                Return OffsetOf(RowOffset, ColumnOffset)
            End Get
        End Property

        Private Function OffsetOf(RowOffset As Object, ColumnOffset As Object) As RangeClass
            Dim dr = If(Given(RowOffset), ToIndex(RowOffset), 0)
            Dim dc = If(Given(ColumnOffset), ToIndex(ColumnOffset), 0)
            Return Sheet.Area(R1 + dr, C1 + dc, R2 + dr, C2 + dc)
        End Function

        ''' <summary>Offset[...] for callers bound at run time.</summary>
        Public ReadOnly Property Offset As RangeIndexer
            Get
                Return New RangeIndexer(Function(a, b) OffsetOf(a, b))
            End Get
        End Property

        Public ReadOnly Property ResizeIdx(Optional RowSize As Object = Nothing, Optional ColumnSize As Object = Nothing) As Excel.Range Implements Excel.Range.Resize
            Get
                Return ResizeOf(RowSize, ColumnSize)
            End Get
        End Property

        Private Function ResizeOf(RowSize As Object, ColumnSize As Object) As RangeClass
            Dim rows = If(Given(RowSize), ToIndex(RowSize), RowCount)
            Dim cols = If(Given(ColumnSize), ToIndex(ColumnSize), ColCount)
            Return Sheet.Area(R1, C1, R1 + rows - 1, C1 + cols - 1)
        End Function

        ''' <summary>Resize[...] for callers bound at run time.</summary>
        Public ReadOnly Property Resize As RangeIndexer
            Get
                Return New RangeIndexer(Function(a, b) ResizeOf(a, b))
            End Get
        End Property

        Public ReadOnly Property EndIdx(Direction As Excel.XlDirection) As Excel.Range Implements Excel.Range.End
            Get
                Return EndOf(Direction)
            End Get
        End Property

        ''' <summary>End[...] for callers bound at run time.</summary>
        Public ReadOnly Property [End] As RangeIndexer
            Get
                Return New RangeIndexer(Function(a, b) EndOf(CType(Convert.ToInt32(a), Excel.XlDirection)))
            End Get
        End Property

        ''' <summary>Ctrl+arrow from the first cell: to the edge of the block, or to the next filled cell, or to the sheet's edge.</summary>
        Private Function EndOf(direction As Excel.XlDirection) As RangeClass
            Dim r = R1, c = C1
            Dim dr = 0, dc = 0, limit As Integer
            Select Case direction
                Case Excel.XlDirection.xlDown : dr = 1 : limit = MaxRows
                Case Excel.XlDirection.xlUp : dr = -1 : limit = 1
                Case Excel.XlDirection.xlToRight : dc = 1 : limit = MaxCols
                Case Else : dc = -1 : limit = 1
            End Select
            Dim lastUsed = If(dr <> 0, Sheet.LastUsedRow(), Sheet.LastUsedColumn())
            Dim pos = If(dr <> 0, r, c)
            Dim has = Function(p As Integer) If(dr <> 0, Sheet.HasContent(p, c), Sheet.HasContent(r, p))
            Dim stepDir = dr + dc
            If pos = limit Then Return Sheet.Area(r, c, r, c)
            If has(pos) AndAlso has(pos + stepDir) Then
                While pos <> limit AndAlso has(pos + stepDir)
                    pos += stepDir
                End While
            Else
                pos += stepDir
                While pos <> limit AndAlso Not has(pos)
                    If stepDir > 0 AndAlso pos > lastUsed Then pos = limit : Exit While
                    pos += stepDir
                End While
            End If
            If dr <> 0 Then Return Sheet.Area(pos, c, pos, c)
            Return Sheet.Area(r, pos, r, pos)
        End Function

        Public Function GetEnumerator() As IEnumerator Implements IEnumerable.GetEnumerator
            Return Enumerate().GetEnumerator()
        End Function

        Private Iterator Function Enumerate() As IEnumerable(Of RangeClass)
            ' Only the first area is walked; in Excel, For Each over a multi-area range visits the
            ' cells of every area.
            Select Case Mode
                Case RangeMode.Rows
                    For r = R1 To R2
                        Yield Sheet.Area(r, C1, r, C2, RangeMode.Rows)
                    Next
                Case RangeMode.Columns
                    For c = C1 To C2
                        Yield Sheet.Area(R1, c, R2, c, RangeMode.Columns)
                    Next
                Case Else
                    For r = R1 To R2
                        For c = C1 To C2
                            Yield Sheet.Area(r, c, r, c)
                        Next
                    Next
            End Select
        End Function
#End Region

#Region "Values and formulas"
        Private Function CellValue(r As Integer, c As Integer, asDate As Boolean) As Object
            Dim x = Cell(r, c)
            Try
                Return ToComValue(x.Value, asDate)
            Catch
                Return ToComValue(x.CachedValue, asDate)
            End Try
        End Function

        Private Function ValueArray(asDate As Boolean) As Object
            If RowCount = 1 AndAlso ColCount = 1 Then Return CellValue(R1, C1, asDate)
            If CLng(RowCount) * ColCount > 20000000L Then Throw Fail("Not enough memory.")
            Dim arr = Array.CreateInstance(GetType(Object), {RowCount, ColCount}, {1, 1})
            Dim lastRow = LastRowInUse, lastCol = LastColInUse
            For r = R1 To Math.Min(R2, lastRow)
                For c = C1 To Math.Min(C2, lastCol)
                    arr.SetValue(CellValue(r, c, asDate), r - R1 + 1, c - C1 + 1)
                Next
            Next
            Return arr
        End Function

        ''' <summary>Writes a value (or a 2-D array, or a formula "=...") into the range, then raises SheetChange.</summary>
        Friend Sub SetValue(v As Object, Optional typed As Boolean = False)
            If Not Given(v) OrElse TypeOf v Is DBNull OrElse (TypeOf v Is String AndAlso CStr(v) = "") Then
                XLRange.Clear(XLClearOptions.Contents)
            ElseIf TypeOf v Is Array AndAlso CType(v, Array).Rank = 2 Then
                Dim a = CType(v, Array)
                Dim lb0 = a.GetLowerBound(0), lb1 = a.GetLowerBound(1)
                For r = R1 To R2
                    For c = C1 To C2
                        Dim i = r - R1 + lb0, j = c - C1 + lb1
                        If i <= a.GetUpperBound(0) AndAlso j <= a.GetUpperBound(1) Then
                            StoreValue(Cell(r, c), a.GetValue(i, j))
                        Else
                            Cell(r, c).Value = XLError.NoValueAvailable
                        End If
                    Next
                Next
            ElseIf TypeOf v Is Array AndAlso Not TypeOf v Is String Then
                Dim a = CType(v, Array)
                For r = R1 To R2
                    For c = C1 To C2
                        Dim j = c - C1 + a.GetLowerBound(0)
                        If j <= a.GetUpperBound(0) Then StoreValue(Cell(r, c), a.GetValue(j)) Else Cell(r, c).Value = XLError.NoValueAvailable
                    Next
                Next
            Else
                Dim first = FirstCell
                StoreValue(first, v)
                If RowCount > 1 OrElse ColCount > 1 Then
                    Dim isFormula = first.HasFormula
                    Dim r1c1 = If(isFormula, first.FormulaR1C1, Nothing)
                    For r = R1 To R2
                        For c = C1 To C2
                            If r = R1 AndAlso c = C1 Then Continue For
                            If isFormula Then Cell(r, c).FormulaR1C1 = r1c1 Else StoreValue(Cell(r, c), v)
                        Next
                    Next
                End If
            End If
            App.OnSheetChange(Sheet, Me)
        End Sub

        Public Property Value2 As Object Implements Excel.Range.Value2
            Get
                Return ValueArray(False)
            End Get
            Set(value As Object)
                SetValue(value)
            End Set
        End Property

        Public Property ValueIdx(Optional RangeValueDataType As Object = Nothing) As Object Implements Excel.Range.Value
            Get
                ' RangeValueDataType is ignored; in Excel, the non-default types such as
                ' xlRangeValueXMLSpreadsheet return the range as XML text rather than as values.
                Return ValueArray(True)
            End Get
            Set(value As Object)
                SetValue(value)
            End Set
        End Property

        ''' <summary>Value for callers bound at run time (dates come back as DateTime).</summary>
        Public Property Value As Object
            Get
                Return ValueArray(True)
            End Get
            Set(value As Object)
                SetValue(value)
            End Set
        End Property

        Private Function CellFormula(r As Integer, c As Integer) As String
            Dim x = Cell(r, c)
            If x.HasFormula Then Return "=" & x.FormulaA1
            Dim v = x.CachedValue
            Select Case v.Type
                Case XLDataType.Blank : Return ""
                Case XLDataType.Boolean : Return If(v.GetBoolean(), "TRUE", "FALSE")
                Case XLDataType.Number : Return v.GetNumber().ToString(CultureInfo.InvariantCulture)
                Case XLDataType.Text : Return v.GetText()
                Case XLDataType.DateTime, XLDataType.TimeSpan : Return x.GetFormattedString()
            End Select
            Return v.ToString()
        End Function

        Public Property Formula As Object Implements Excel.Range.Formula
            Get
                If RowCount = 1 AndAlso ColCount = 1 Then Return CellFormula(R1, C1)
                Dim arr = Array.CreateInstance(GetType(Object), {RowCount, ColCount}, {1, 1})
                ' Cells past the last used row or column stay Nothing in the array, whereas
                ' Excel's Formula array holds "" for every empty cell.
                For r = R1 To LastRowInUse
                    For c = C1 To LastColInUse
                        arr.SetValue(CellFormula(r, c), r - R1 + 1, c - C1 + 1)
                    Next
                Next
                Return arr
            End Get
            Set(value As Object)
                SetValue(value)
            End Set
        End Property

        Public Property Formula2 As Object
            Get
                ' This behaves the same as Formula here; in Excel, Formula2 reads and writes
                ' formulas with dynamic-array evaluation, while Formula applies implicit
                ' intersection.
                Return Formula
            End Get
            Set(value As Object)
                SetValue(value)
            End Set
        End Property

        Public ReadOnly Property HasFormula As Object
            Get
                ' Only the first cell is read; Excel returns Null when only some cells of the
                ' range hold formulas.
                Return FirstCell.HasFormula
            End Get
        End Property

        ''' <summary>The first cell as shown.</summary>
        Public ReadOnly Property Text As Object
            Get
                Try
                    ' Column width plays no part here: Excel's Text gives "####" when a number
                    ' does not fit its column, and it gives Null for a multi-cell range whose
                    ' cells show different text.
                    Return FirstCell.GetFormattedString()
                Catch
                    Return FirstCell.CachedValue.ToString()
                End Try
            End Get
        End Property
#End Region

#Region "Rows, columns and formats"
        Private ReadOnly Property ActsOnColumns As Boolean
            Get
                Return Mode = RangeMode.Columns OrElse IsEntireColumns
            End Get
        End Property

        Public Property Hidden As Object Implements Excel.Range.Hidden
            Get
                If ActsOnColumns Then Return Sheet.XL.Column(C1).IsHidden
                Return Sheet.XL.Row(R1).IsHidden
            End Get
            Set(value As Object)
                ' Any range hides or shows its rows here; in Excel, setting Hidden on a range that
                ' is not made of entire rows or columns raises an error.
                Dim hide = CBool(value)
                If ActsOnColumns Then
                    For c = C1 To C2
                        If hide Then Sheet.XL.Column(c).Hide() Else Sheet.XL.Column(c).Unhide()
                    Next
                Else
                    For r = R1 To R2
                        If hide Then Sheet.XL.Row(r).Hide() Else Sheet.XL.Row(r).Unhide()
                    Next
                End If
            End Set
        End Property

        ''' <summary>Points; 0 for a hidden row, as Excel reports it.</summary>
        Public Property RowHeight As Object Implements Excel.Range.RowHeight
            Get
                Dim row = Sheet.XL.Row(R1)
                If row.IsHidden Then Return 0.0
                Return row.Height
            End Get
            Set(value As Object)
                Dim h = Convert.ToDouble(value)
                For r = R1 To R2
                    If h <= 0 Then Sheet.XL.Row(r).Hide() Else Sheet.XL.Row(r).Height = h
                Next
            End Set
        End Property

        Public Property ColumnWidth As Object
            Get
                Return Sheet.XL.Column(C1).Width
            End Get
            Set(value As Object)
                For c = C1 To C2
                    Sheet.XL.Column(c).Width = Convert.ToDouble(value)
                Next
            End Set
        End Property

        Public Property MergeCells As Object Implements Excel.Range.MergeCells
            Get
                Return FirstCell.IsMerged()
            End Get
            Set(value As Object)
                If CBool(value) Then XLRange.Merge() Else XLRange.Unmerge()
            End Set
        End Property

        Public ReadOnly Property MergeArea As Excel.Range Implements Excel.Range.MergeArea
            Get
                Dim merged = FirstCell.MergedRange()
                If merged Is Nothing Then Return Sheet.Area(R1, C1, R1, C1)
                Dim a = merged.RangeAddress
                Return Sheet.Area(a.FirstAddress.RowNumber, a.FirstAddress.ColumnNumber, a.LastAddress.RowNumber, a.LastAddress.ColumnNumber)
            End Get
        End Property

        Public Property NumberFormat As Object Implements Excel.Range.NumberFormat
            Get
                Dim f = FirstCell.Style.NumberFormat.Format
                If String.IsNullOrEmpty(f) Then
                    If FirstCell.Style.NumberFormat.NumberFormatId = 0 Then Return "General"
                    ' When a cell has only a built-in format, its format number is returned as
                    ' text; Excel instead returns the format code itself, such as "0.00".
                    Return FirstCell.Style.NumberFormat.NumberFormatId.ToString(CultureInfo.InvariantCulture)
                End If
                Return f
            End Get
            Set(value As Object)
                ' whole sheets/columns/rows through their own styles: a range that size would be walked cell by cell
                If IsEntireRows AndAlso R1 = 1 AndAlso R2 = MaxRows Then
                    Sheet.XL.Style.NumberFormat.Format = CStr(value)
                ElseIf IsEntireColumns Then
                    Sheet.XL.Columns(C1, C2).Style.NumberFormat.Format = CStr(value)
                ElseIf IsEntireRows Then
                    Sheet.XL.Rows(R1, R2).Style.NumberFormat.Format = CStr(value)
                Else
                    XLRange.Style.NumberFormat.Format = CStr(value)
                End If
            End Set
        End Property

        Public Property Locked As Object Implements Excel.Range.Locked
            Get
                Return FirstCell.Style.Protection.Locked
            End Get
            Set(value As Object)
                XLRange.Style.Protection.Locked = CBool(value)
            End Set
        End Property

        ''' <summary>Named cell styles are not kept by ClosedXML: the name is remembered for this session only.</summary>
        Public Property Style As Object Implements Excel.Range.Style
            Get
                Dim name As String = Nothing
                If Sheet.StyleNames.TryGetValue(R1 & "," & C1, name) Then Return name
                Return "Normal"
            End Get
            Set(value As Object)
                ' Only the first 1,001 rows and 101 columns of the range record the style name,
                ' whereas Excel applies a style to every cell of the range.
                For r = R1 To Math.Min(R2, R1 + 1000)
                    For c = C1 To Math.Min(C2, C1 + 100)
                        Sheet.StyleNames(r & "," & c) = CStr(value)
                    Next
                Next
            End Set
        End Property

        Public Property HorizontalAlignment As Object Implements Excel.Range.HorizontalAlignment
            Get
                Select Case FirstCell.Style.Alignment.Horizontal
                    Case XLAlignmentHorizontalValues.Center : Return Excel.XlHAlign.xlHAlignCenter
                    Case XLAlignmentHorizontalValues.CenterContinuous : Return Excel.XlHAlign.xlHAlignCenterAcrossSelection
                    Case XLAlignmentHorizontalValues.Distributed : Return Excel.XlHAlign.xlHAlignDistributed
                    Case XLAlignmentHorizontalValues.Fill : Return Excel.XlHAlign.xlHAlignFill
                    Case XLAlignmentHorizontalValues.Justify : Return Excel.XlHAlign.xlHAlignJustify
                    Case XLAlignmentHorizontalValues.Left : Return Excel.XlHAlign.xlHAlignLeft
                    Case XLAlignmentHorizontalValues.Right : Return Excel.XlHAlign.xlHAlignRight
                End Select
                Return Excel.XlHAlign.xlHAlignGeneral
            End Get
            Set(value As Object)
                Dim a As XLAlignmentHorizontalValues
                Select Case CType(Convert.ToInt32(value), Excel.XlHAlign)
                    Case Excel.XlHAlign.xlHAlignCenter : a = XLAlignmentHorizontalValues.Center
                    Case Excel.XlHAlign.xlHAlignCenterAcrossSelection : a = XLAlignmentHorizontalValues.CenterContinuous
                    Case Excel.XlHAlign.xlHAlignDistributed : a = XLAlignmentHorizontalValues.Distributed
                    Case Excel.XlHAlign.xlHAlignFill : a = XLAlignmentHorizontalValues.Fill
                    Case Excel.XlHAlign.xlHAlignJustify : a = XLAlignmentHorizontalValues.Justify
                    Case Excel.XlHAlign.xlHAlignLeft : a = XLAlignmentHorizontalValues.Left
                    Case Excel.XlHAlign.xlHAlignRight : a = XLAlignmentHorizontalValues.Right
                    Case Else : a = XLAlignmentHorizontalValues.General
                End Select
                XLRange.Style.Alignment.Horizontal = a
            End Set
        End Property

        Public ReadOnly Property Font As Excel.Font Implements Excel.Range.Font
            Get
                Return New FontClass(Me)
            End Get
        End Property

        Public ReadOnly Property FormatConditions As Excel.FormatConditions Implements Excel.Range.FormatConditions
            Get
                Return New FormatConditionsClass(Me)
            End Get
        End Property

        Public ReadOnly Property Validation As Excel.Validation Implements Excel.Range.Validation
            Get
                Return New ValidationClass(Me)
            End Get
        End Property

        Public ReadOnly Property Hyperlinks As Excel.Hyperlinks Implements Excel.Range.Hyperlinks
            Get
                Return New HyperlinksClass(Sheet, Me)
            End Get
        End Property
#End Region

#Region "Editing"
        Public Function Clear() As Object Implements Excel.Range.Clear
            XLRange.Clear()
            App.OnSheetChange(Sheet, Me)
            Return True
        End Function

        Public Function ClearContents() As Object Implements Excel.Range.ClearContents
            XLRange.Clear(XLClearOptions.Contents)
            App.OnSheetChange(Sheet, Me)
            Return True
        End Function

        ''' <summary>With a destination: copies there at once. Without: puts the range on the clipboard (CutCopyMode = xlCopy) for Insert/PasteSpecial.</summary>
        Public Function Copy(Optional Destination As Object = Nothing) As Object Implements Excel.Range.Copy
            If Given(Destination) Then
                Dim dest = CType(Destination, RangeClass)
                Dim target = CopyBlock(Me, dest.Sheet, dest.R1, dest.C1)
                App.OnSheetChange(dest.Sheet, target)
            Else
                ' The range is kept only in this application's Clipboard field; Excel also places
                ' it on the system clipboard.
                App.Clipboard = Sheet.Area(R1, C1, R2, C2)
            End If
            Return True
        End Function

        ''' <summary>Copies values, formulas (relative references adjusted) and formats, row heights for whole rows; returns the range written.</summary>
        Private Shared Function CopyBlock(source As RangeClass, targetSheet As WorksheetClass, r As Integer, c As Integer) As RangeClass
            Dim lastRow = source.R2, lastCol = source.C2
            If source.IsEntireColumns Then lastRow = Math.Max(source.R1, If(source.Sheet.XL.LastRowUsed(XLCellsUsedOptions.All)?.RowNumber(), 0))
            If source.IsEntireRows Then lastCol = Math.Max(source.C1, If(source.Sheet.XL.LastColumnUsed(XLCellsUsedOptions.All)?.ColumnNumber(), 0))
            Dim src = source.Sheet.XL.Range(source.R1, source.C1, lastRow, lastCol)
            src.CopyTo(targetSheet.XL.Cell(r, c))
            If source.IsEntireRows Then
                For i = 0 To source.R2 - source.R1
                    Dim sr = source.Sheet.XL.Row(source.R1 + i)
                    targetSheet.XL.Row(r + i).Height = sr.Height
                    If sr.IsHidden Then targetSheet.XL.Row(r + i).Hide() Else targetSheet.XL.Row(r + i).Unhide()
                Next
            End If
            If source.IsEntireColumns Then
                For i = 0 To source.C2 - source.C1
                    targetSheet.XL.Column(c + i).Width = source.Sheet.XL.Column(source.C1 + i).Width
                Next
            End If
            Return targetSheet.Area(r, c, r + source.R2 - source.R1, c + source.C2 - source.C1)
        End Function

        ''' <summary>Inserts cells, shifting the others down or right; while a copy is pending, inserts the copied cells (Excel's "Insert Copied Cells").</summary>
        Public Function Insert(Optional Shift As Object = Nothing, Optional CopyOrigin As Object = Nothing) As Object Implements Excel.Range.Insert
            Dim clip = App.Clipboard
            Dim down As Boolean
            If IsEntireRows Then
                down = True
            ElseIf IsEntireColumns Then
                down = False
            ElseIf Given(Shift) Then
                down = Convert.ToInt32(Shift) <> Excel.XlInsertShiftDirection.xlShiftToRight
            ElseIf clip IsNot Nothing Then
                down = Not clip.IsEntireColumns
            Else
                down = ColCount >= RowCount
            End If
            Dim rows = If(clip IsNot Nothing, clip.RowCount, RowCount)
            Dim cols = If(clip IsNot Nothing, clip.ColCount, ColCount)
            Dim atRow = R1, atCol = C1
            Dim inserted As RangeClass
            Dim setAside = SetAsideNumberedSheets()
            If down Then
                ' ClosedXML fails to move adjacent hyperlinks down (duplicate key): they are taken off and put back moved.
                Dim links = Sheet.XL.Hyperlinks.Where(Function(h) h.Cell.Address.RowNumber >= atRow).Select(Function(h) Tuple.Create(h.Cell.Address.RowNumber, h.Cell.Address.ColumnNumber, h)).ToList()
                For Each l In links : Sheet.XL.Hyperlinks.Delete(l.Item3.Cell.Address) : Next
                Dim full = IsEntireRows OrElse (clip IsNot Nothing AndAlso clip.IsEntireRows)
                If full Then
                    Sheet.XL.Row(atRow).InsertRowsAbove(rows)
                    Sheet.ShiftForInsertedRows(atRow, rows, 1, MaxCols)
                    inserted = Sheet.Area(atRow, 1, atRow + rows - 1, MaxCols)
                Else
                    Dim lastCol = C1 + cols - 1
                    Sheet.XL.Range(atRow, C1, atRow, lastCol).InsertRowsAbove(rows)
                    Sheet.ShiftForInsertedRows(atRow, rows, C1, lastCol)
                    inserted = Sheet.Area(atRow, C1, atRow + rows - 1, lastCol)
                End If
                For Each l In links
                    Dim moves = full OrElse (l.Item2 >= C1 AndAlso l.Item2 <= C1 + cols - 1)
                    Sheet.XL.Cell(l.Item1 + If(moves, rows, 0), l.Item2).SetHyperlink(l.Item3)
                Next
            Else
                If IsEntireColumns OrElse (clip IsNot Nothing AndAlso clip.IsEntireColumns) Then
                    Sheet.XL.Column(atCol).InsertColumnsBefore(cols)
                    Sheet.ShiftForInsertedColumns(atCol, cols, 1, MaxRows)
                    inserted = Sheet.Area(1, atCol, MaxRows, atCol + cols - 1)
                Else
                    Dim lastRow = R1 + rows - 1
                    Sheet.XL.Range(R1, atCol, lastRow, atCol).InsertColumnsBefore(cols)
                    Sheet.ShiftForInsertedColumns(atCol, cols, R1, lastRow)
                    inserted = Sheet.Area(R1, atCol, lastRow, atCol + cols - 1)
                End If
            End If
            If clip IsNot Nothing Then
                ' the clipboard range followed its cells if they moved
                CopyBlock(clip, Sheet, inserted.R1, inserted.C1)
            End If
            PutBackNumberedSheets(setAside)
            App.OnSheetChange(Sheet, inserted)
            Return True
        End Function

        ''' <summary>
        ''' ClosedXML reads a numbered sheet's name before "!" (R1.2!name, 'F1.1'!name) as a cell and moves it when cells are
        ''' inserted: while they are, such sheet names are set aside in every formula and defined name of the workbook.
        ''' </summary>
        Private Function SetAsideNumberedSheets() As List(Of String)
            Dim names As New List(Of String)
            Dim setAside = Function(f As String) System.Text.RegularExpressions.Regex.Replace(f, "(?<![A-Za-z0-9_.])('?)([A-Za-z]{1,3}[0-9]+(?:\.[0-9]+)+)\1!",
                        Function(m)
                            names.Add(m.Value)
                            Return "'#" & (names.Count - 1).ToString(CultureInfo.InvariantCulture) & "'!"
                        End Function)
            For Each ws In Sheet.Book.XL.Worksheets
                For Each c In ws.CellsUsed(Function(x) x.HasFormula)
                    Dim f = c.FormulaA1
                    Dim g = setAside(f)
                    If g <> f Then c.FormulaA1 = g
                Next
            Next
            For Each dn In Sheet.Book.AllDefinedNames()
                Dim g = setAside(dn.RefersTo)
                If g <> dn.RefersTo Then dn.SetRefersTo(g)
            Next
            Return names
        End Function

        Private Sub PutBackNumberedSheets(names As List(Of String))
            If names.Count = 0 Then Return
            Dim putBack = Function(f As String) System.Text.RegularExpressions.Regex.Replace(f, "'#([0-9]+)'!", Function(m) names(Integer.Parse(m.Groups(1).Value, CultureInfo.InvariantCulture)))
            For Each ws In Sheet.Book.XL.Worksheets
                For Each c In ws.CellsUsed(Function(x) x.HasFormula AndAlso x.FormulaA1.Contains("'#"))
                    c.FormulaA1 = putBack(c.FormulaA1)
                Next
            Next
            For Each dn In Sheet.Book.AllDefinedNames().Where(Function(d) d.RefersTo.Contains("'#"))
                dn.SetRefersTo(putBack(dn.RefersTo))
            Next
        End Sub

        Public Function Delete(Optional Shift As Object = Nothing) As Object Implements Excel.Range.Delete
            If MoreAreas IsNot Nothing Then
                ' a multi-area range: each area from the bottom up, so the ones above keep their rows
                For Each a In MoreAreas.AsEnumerable().Reverse().Concat({Sheet.Area(R1, C1, R2, C2)})
                    a.Delete(Shift)
                Next
                Return True
            End If
            Dim target = Sheet.Area(R1, C1, R2, C2)
            Dim up = IsEntireRows OrElse (Not IsEntireColumns AndAlso If(Given(Shift), Convert.ToInt32(Shift) <> Excel.XlDeleteShiftDirection.xlShiftToLeft, ColCount >= RowCount))
            ' ClosedXML fails to move hyperlinks up (duplicate key): those below are taken off and put back moved, those deleted are dropped.
            Dim links = Sheet.XL.Hyperlinks.Where(Function(h) up AndAlso h.Cell.Address.RowNumber >= R1 AndAlso h.Cell.Address.ColumnNumber >= C1 AndAlso h.Cell.Address.ColumnNumber <= C2).Select(Function(h) Tuple.Create(h.Cell.Address.RowNumber, h.Cell.Address.ColumnNumber, h)).ToList()
            For Each l In links : Sheet.XL.Hyperlinks.Delete(l.Item3.Cell.Address) : Next
            If IsEntireRows Then
                Sheet.XL.Rows(R1, R2).Delete()
                Sheet.ShiftForDeletedRows(target.R1, target.R2, 1, MaxCols)
            ElseIf IsEntireColumns Then
                Sheet.XL.Columns(C1, C2).Delete()
                Sheet.ShiftForDeletedColumns(target.C1, target.C2, 1, MaxRows)
            Else
                If up Then
                    XLRange.Delete(XLShiftDeletedCells.ShiftCellsUp)
                    Sheet.ShiftForDeletedRows(target.R1, target.R2, target.C1, target.C2)
                Else
                    XLRange.Delete(XLShiftDeletedCells.ShiftCellsLeft)
                    Sheet.ShiftForDeletedColumns(target.C1, target.C2, target.R1, target.R2)
                End If
            End If
            For Each l In links.Where(Function(x) x.Item1 > target.R2)
                Sheet.XL.Cell(l.Item1 - RowCount, l.Item2).SetHyperlink(l.Item3)
            Next
            App.OnSheetChange(Sheet, target)
            Return True
        End Function

        ''' <summary>Pastes the clipboard here: all, values, formulas or formats.</summary>
        Public Function PasteSpecial(Optional Paste As Excel.XlPasteType = Excel.XlPasteType.xlPasteAll, Optional Operation As Excel.XlPasteSpecialOperation = Excel.XlPasteSpecialOperation.xlPasteSpecialOperationNone, Optional SkipBlanks As Object = Nothing, Optional Transpose As Object = Nothing) As Object Implements Excel.Range.PasteSpecial
            Dim clip = App.Clipboard
            If clip Is Nothing Then Throw Fail("PasteSpecial method of Range class failed")
            ' Operation, SkipBlanks and Transpose are ignored here; in Excel they combine values
            ' arithmetically, skip empty source cells and swap rows with columns.
            If Paste = Excel.XlPasteType.xlPasteAll Then
                Dim written = CopyBlock(clip, Sheet, R1, C1)
                App.OnSheetChange(Sheet, written)
                Return True
            End If
            Dim lastRow = If(clip.IsEntireColumns, clip.LastRowInUse, clip.R2)
            Dim lastCol = If(clip.IsEntireRows, clip.LastColInUse, clip.C2)
            For r = clip.R1 To lastRow
                For c = clip.C1 To lastCol
                    Dim s = clip.Sheet.XL.Cell(r, c)
                    Dim t = Sheet.XL.Cell(R1 + r - clip.R1, C1 + c - clip.C1)
                    ' Paste types other than these three, such as xlPasteColumnWidths or
                    ' xlPasteValuesAndNumberFormats, write nothing here, although SheetChange is
                    ' still raised for them below.
                    Select Case Paste
                        Case Excel.XlPasteType.xlPasteFormats
                            t.Style = s.Style
                        Case Excel.XlPasteType.xlPasteValues
                            t.Value = s.Value
                        Case Excel.XlPasteType.xlPasteFormulas
                            If s.HasFormula Then t.FormulaR1C1 = s.FormulaR1C1 Else t.Value = s.Value
                    End Select
                Next
            Next
            If clip.IsEntireRows AndAlso Paste = Excel.XlPasteType.xlPasteFormats Then
                For i = 0 To clip.R2 - clip.R1
                    Sheet.XL.Row(R1 + i).Height = clip.Sheet.XL.Row(clip.R1 + i).Height
                Next
            End If
            If Paste <> Excel.XlPasteType.xlPasteFormats Then App.OnSheetChange(Sheet, Sheet.Area(R1, C1, R1 + lastRow - clip.R1, C1 + lastCol - clip.C1))
            Return True
        End Function

        ''' <summary>Finds the next (or previous) cell after After whose value (or formula) matches; Nothing when none does.</summary>
        Public Function Find(What As Object, Optional After As Object = Nothing, Optional LookIn As Object = Nothing, Optional LookAt As Object = Nothing, Optional SearchOrder As Object = Nothing, Optional SearchDirection As Excel.XlSearchDirection = Excel.XlSearchDirection.xlNext, Optional MatchCase As Object = Nothing, Optional MatchByte As Object = Nothing, Optional SearchFormat As Object = Nothing) As Excel.Range Implements Excel.Range.Find
            ' When LookIn, LookAt, SearchOrder or MatchCase is omitted, it falls back to a fixed
            ' default on every call; Excel instead reuses the settings from the last Find or
            ' Replace.
            Dim whole = Given(LookAt) AndAlso Convert.ToInt32(LookAt) = Excel.XlLookAt.xlWhole
            Dim formulas = Given(LookIn) AndAlso Convert.ToInt32(LookIn) = Excel.XlFindLookIn.xlFormulas
            Dim byColumns = Given(SearchOrder) AndAlso Convert.ToInt32(SearchOrder) = Excel.XlSearchOrder.xlByColumns
            Dim cmp = If(Given(MatchCase) AndAlso CBool(MatchCase), StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase)
            Dim whatText = Convert.ToString(What, CultureInfo.InvariantCulture)
            Dim hits As New List(Of IXLCell)
            For Each x In XLRange.CellsUsed(XLCellsUsedOptions.Contents)
                Dim text As String
                If formulas AndAlso x.HasFormula Then
                    text = "=" & x.FormulaA1
                Else
                    Try
                        text = x.GetFormattedString()
                    Catch
                        text = x.CachedValue.ToString()
                    End Try
                    If formulas AndAlso x.Value.IsNumber Then text = x.Value.GetNumber().ToString(CultureInfo.InvariantCulture)
                End If
                Dim match As Boolean
                If whatText.IndexOfAny({"*"c, "?"c}) >= 0 Then
                    match = WildcardMatch(If(whole, whatText, "*" & whatText & "*"), text)
                ElseIf whole Then
                    match = String.Equals(text, whatText, cmp)
                Else
                    match = text.IndexOf(whatText, cmp) >= 0
                End If
                If match Then hits.Add(x)
            Next
            If hits.Count = 0 Then Return Nothing
            Dim key = Function(x As IXLCell) If(byColumns, CLng(x.Address.ColumnNumber) * MaxRows + x.Address.RowNumber, CLng(x.Address.RowNumber) * MaxCols + x.Address.ColumnNumber)
            hits.Sort(Function(a, b) key(a).CompareTo(key(b)))
            Dim afterKey As Long
            If Given(After) Then
                Dim a = CType(After, RangeClass)
                afterKey = If(byColumns, CLng(a.C1) * MaxRows + a.R1, CLng(a.R1) * MaxCols + a.C1)
            Else
                afterKey = If(byColumns, CLng(C1) * MaxRows + R1, CLng(R1) * MaxCols + C1)
            End If
            Dim found As IXLCell
            If SearchDirection = Excel.XlSearchDirection.xlPrevious Then
                found = hits.LastOrDefault(Function(x) key(x) < afterKey)
                If found Is Nothing Then found = hits(hits.Count - 1)
            Else
                found = hits.FirstOrDefault(Function(x) key(x) > afterKey)
                If found Is Nothing Then found = hits(0)
            End If
            Return Sheet.Area(found.Address.RowNumber, found.Address.ColumnNumber, found.Address.RowNumber, found.Address.ColumnNumber)
        End Function

        ''' <summary>xlCellTypeLastCell: the last used row and column; xlCellTypeVisible: the visible rows (the range itself when they run on); throws when there is nothing.</summary>
        Public Function SpecialCells(Type As Excel.XlCellType, Optional Value As Object = Nothing) As Excel.Range Implements Excel.Range.SpecialCells
            Select Case Type
                Case Excel.XlCellType.xlCellTypeLastCell
                    Dim used = Sheet.XL.RangeUsed(XLCellsUsedOptions.All)
                    If used Is Nothing Then Return Sheet.Area(1, 1, 1, 1)
                    Dim a = used.RangeAddress.LastAddress
                    Return Sheet.Area(a.RowNumber, a.ColumnNumber, a.RowNumber, a.ColumnNumber)
                ' Only hidden rows are left out, whereas Excel's xlCellTypeVisible also leaves out
                ' hidden columns. When called on a single cell, Excel searches the sheet's used
                ' range, but here only the range itself is examined.
                Case Excel.XlCellType.xlCellTypeVisible
                    Dim last = If(IsEntireColumns OrElse RowCount > 10000, LastRowInUse, R2)
                    Dim runs As New List(Of Integer())     ' the runs of visible rows, one area each
                    For r = R1 To last
                        If Not Sheet.XL.Row(r).IsHidden Then
                            If runs.Count > 0 AndAlso runs(runs.Count - 1)(1) = r - 1 Then runs(runs.Count - 1)(1) = r Else runs.Add({r, r})
                        End If
                    Next
                    If runs.Count = 0 Then Throw Fail("No cells were found.")
                    If last < R2 AndAlso runs(runs.Count - 1)(1) = last Then runs(runs.Count - 1)(1) = R2
                    Dim visible = Sheet.Area(runs(0)(0), C1, runs(0)(1), C2)
                    If runs.Count > 1 Then visible.MoreAreas = runs.Skip(1).Select(Function(x) Sheet.Area(x(0), C1, x(1), C2)).ToList()
                    Return visible
                Case Else
                    Throw New NotImplementedException("SpecialCells(" & Type.ToString() & ") is not available in the Excel stand-in.")
            End Select
        End Function

        ''' <summary>Selects the range (its sheet must be the active one) and raises SheetSelectionChange.</summary>
        Public Function [Select]() As Object Implements Excel.Range.Select
            If Not Sheet.IsActive Then Throw Fail("Select method of Range class failed")
            SelectCore()
            Return True
        End Function

        Friend Sub SelectCore()
            Sheet.SelectionRange = Sheet.Area(R1, C1, R2, C2)
            App.OnSheetSelectionChange(Sheet, Me)
        End Sub

        Public Function Activate() As Object
            ' The range is always selected here; in Excel, Activate on a cell inside the current
            ' selection only moves the active cell and keeps the selection.
            Return [Select]()
        End Function

        ''' <summary>Turns the sheet's AutoFilter on for the range (or off when called without a field), or filters a field on a value.</summary>
        Public Function AutoFilter(Optional Field As Object = Nothing, Optional Criteria1 As Object = Nothing, Optional [Operator] As Excel.XlAutoFilterOperator = Excel.XlAutoFilterOperator.xlAnd, Optional Criteria2 As Object = Nothing, Optional VisibleDropDown As Object = Nothing) As Object Implements Excel.Range.AutoFilter
            If Not Given(Field) Then
                If Sheet.XL.AutoFilter.IsEnabled Then
                    Sheet.XL.AutoFilter.IsEnabled = False
                Else
                    XLRange.SetAutoFilter()
                End If
                Return True
            End If
            Dim filter = XLRange.SetAutoFilter()
            Dim col = filter.Column(ToIndex(Field))
            ' Only equal and not-equal tests are built, and Operator, Criteria2 and
            ' VisibleDropDown are ignored. A criterion such as ">5" is matched here as literal
            ' text, whereas Excel compares it as a number.
            Dim crit = If(Given(Criteria1), CStr(Criteria1), "")
            If crit = "=" Then
                col.EqualTo("")
            ElseIf crit = "<>" Then
                col.NotEqualTo("")
            ElseIf crit.StartsWith("<>") Then
                col.NotEqualTo(crit.Substring(2))
            ElseIf crit.StartsWith("=") Then
                col.EqualTo(crit.Substring(1))
            Else
                col.EqualTo(crit)
            End If
            filter.Reapply()
            Return True
        End Function

        ''' <summary>Fills the destination by repeating the range (formulas adjusted); series are not extended.</summary>
        Public Function AutoFill(Destination As Excel.Range, Optional Type As Excel.XlAutoFillType = Excel.XlAutoFillType.xlFillDefault) As Object Implements Excel.Range.AutoFill
            ' Type is ignored, so xlFillFormats, xlFillValues and xlFillSeries all copy the whole
            ' block with its values, formulas and formats.
            Dim dest = CType(Destination, RangeClass)
            Dim r = dest.R1
            While r <= dest.R2
                Dim c = dest.C1
                While c <= dest.C2
                    If r <> R1 OrElse c <> C1 Then CopyBlock(Me, dest.Sheet, r, c)
                    c += ColCount
                End While
                r += RowCount
            End While
            App.OnSheetChange(dest.Sheet, dest)
            Return True
        End Function

        Public Function Replace(What As Object, Replacement As Object, Optional LookAt As Object = Nothing, Optional SearchOrder As Object = Nothing, Optional MatchCase As Object = Nothing, Optional MatchByte As Object = Nothing, Optional SearchFormat As Object = Nothing, Optional ReplaceFormat As Object = Nothing) As Boolean Implements Excel.Range.Replace
            Dim whole = Given(LookAt) AndAlso Convert.ToInt32(LookAt) = Excel.XlLookAt.xlWhole
            Dim w = CStr(What), rep = CStr(Replacement)
            Dim cmp = If(Given(MatchCase) AndAlso CBool(MatchCase), StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase)
            ' Only formulas and text constants are changed here; Excel's Replace also rewrites
            ' matching digits inside numeric constants.
            For Each x In XLRange.CellsUsed(XLCellsUsedOptions.Contents).ToList()
                If x.HasFormula Then
                    Dim f = x.FormulaA1
                    If f.IndexOf(w, cmp) >= 0 Then x.FormulaA1 = Text.RegularExpressions.Regex.Replace(f, Text.RegularExpressions.Regex.Escape(w), rep.Replace("$", "$$"), If(cmp = StringComparison.Ordinal, Text.RegularExpressions.RegexOptions.None, Text.RegularExpressions.RegexOptions.IgnoreCase))
                ElseIf x.Value.IsText Then
                    Dim s = x.Value.GetText()
                    If whole Then
                        If String.Equals(s, w, cmp) Then StoreValue(x, rep)
                    ElseIf s.IndexOf(w, cmp) >= 0 Then
                        StoreValue(x, Text.RegularExpressions.Regex.Replace(s, Text.RegularExpressions.Regex.Escape(w), rep.Replace("$", "$$"), If(cmp = StringComparison.Ordinal, Text.RegularExpressions.RegexOptions.None, Text.RegularExpressions.RegexOptions.IgnoreCase)))
                    End If
                End If
            Next
            App.OnSheetChange(Sheet, Me)
            Return True
        End Function
#End Region

        Public Overrides Function ToString() As String
            Return ExternalAddress()
        End Function
    End Class

    Public Class FontClass
        Implements Excel.Font

        Private ReadOnly owner As RangeClass

        Friend Sub New(owner As RangeClass)
            Me.owner = owner
        End Sub

        ''' <summary>
        ''' Every getter reads the first cell's font, whereas Excel returns Null when the cells of
        ''' the range differ.
        ''' </summary>
        Private ReadOnly Property First As IXLFont
            Get
                Return owner.Sheet.XL.Cell(owner.R1, owner.C1).Style.Font
            End Get
        End Property

        Private ReadOnly Property All As IXLFont
            Get
                Return owner.XLRange.Style.Font
            End Get
        End Property

        Public Property Bold As Object Implements Excel.Font.Bold
            Get
                Return First.Bold
            End Get
            Set(value As Object)
                All.Bold = CBool(value)
            End Set
        End Property

        Public Property Color As Object Implements Excel.Font.Color
            Get
                Return OleColor(First.FontColor)
            End Get
            Set(value As Object)
                All.FontColor = FromOle(value)
            End Set
        End Property

        Public Property Name As Object Implements Excel.Font.Name
            Get
                Return First.FontName
            End Get
            Set(value As Object)
                All.FontName = CStr(value)
            End Set
        End Property

        Public Property Size As Object Implements Excel.Font.Size
            Get
                Return First.FontSize
            End Get
            Set(value As Object)
                All.FontSize = Convert.ToDouble(value)
            End Set
        End Property

        Public Property Strikethrough As Object Implements Excel.Font.Strikethrough
            Get
                Return First.Strikethrough
            End Get
            Set(value As Object)
                All.Strikethrough = CBool(value)
            End Set
        End Property

        Public Property Italic As Object
            Get
                Return First.Italic
            End Get
            Set(value As Object)
                All.Italic = CBool(value)
            End Set
        End Property
    End Class

    Public Class FormatConditionsClass
        Implements Excel.FormatConditions

        Private ReadOnly owner As RangeClass

        Friend Sub New(owner As RangeClass)
            Me.owner = owner
        End Sub

        Private Function Overlaps(cf As IXLConditionalFormat) As Boolean
            For Each r In cf.Ranges
                Dim a = r.RangeAddress
                If a.FirstAddress.RowNumber <= owner.R2 AndAlso a.LastAddress.RowNumber >= owner.R1 AndAlso
                   a.FirstAddress.ColumnNumber <= owner.C2 AndAlso a.LastAddress.ColumnNumber >= owner.C1 Then Return True
            Next
            Return False
        End Function

        Private Function Items() As List(Of FormatConditionClass)
            Return owner.Sheet.XL.ConditionalFormats.Where(Function(cf) Overlaps(cf)).Select(Function(cf) New FormatConditionClass(cf)).ToList()
        End Function

        Default Public ReadOnly Property Item(Index As Object) As Object Implements Excel.FormatConditions._Default
            Get
                Dim list = Items()
                Dim i = Convert.ToInt32(Index)
                If i < 1 OrElse i > list.Count Then Throw New Runtime.InteropServices.COMException("Subscript out of range", &H8002000B)
                Return list(i - 1)
            End Get
        End Property

        Public ReadOnly Property Count As Integer Implements Excel.FormatConditions.Count
            Get
                Return Items().Count
            End Get
        End Property

        ''' <summary>Adds an expression condition (xlExpression with Formula1) or a cell-value condition equal to Formula1.</summary>
        Public Function Add(Type As Excel.XlFormatConditionType, Optional [Operator] As Object = Nothing, Optional Formula1 As Object = Nothing, Optional Formula2 As Object = Nothing, Optional [String] As Object = Nothing, Optional TextOperator As Object = Nothing, Optional DateOperator As Object = Nothing, Optional ScopeType As Object = Nothing) As Object Implements Excel.FormatConditions.Add
            ' Operator and Formula2 are ignored, so every type other than xlExpression becomes an
            ' equality test; Excel's xlCellValue conditions honour xlGreater, xlBetween and the
            ' other operators.
            Dim formula = CStr(Formula1)
            If formula.StartsWith("=") Then formula = formula.Substring(1)
            Dim style As IXLStyle
            If Type = Excel.XlFormatConditionType.xlExpression Then
                style = owner.XLRange.AddConditionalFormat().WhenIsTrue(formula)
            Else
                style = owner.XLRange.AddConditionalFormat().WhenEquals(formula)
            End If
            Return Items().Last()
        End Function

        Public Sub Delete() Implements Excel.FormatConditions.Delete
            owner.Sheet.XL.ConditionalFormats.Remove(Function(cf) Overlaps(cf))
        End Sub

        Public Function GetEnumerator() As IEnumerator Implements IEnumerable.GetEnumerator
            Return Items().GetEnumerator()
        End Function
    End Class

    Public Class FormatConditionClass
        Implements Excel.FormatCondition

        Private ReadOnly cf As IXLConditionalFormat

        Friend Sub New(cf As IXLConditionalFormat)
            Me.cf = cf
        End Sub

        Public ReadOnly Property Font As Excel.Font Implements Excel.FormatCondition.Font
            Get
                Return New ConditionFontClass(cf)
            End Get
        End Property
    End Class

    ''' <summary>The font a conditional format applies.</summary>
    Public Class ConditionFontClass
        Implements Excel.Font

        Private ReadOnly cf As IXLConditionalFormat

        Friend Sub New(cf As IXLConditionalFormat)
            Me.cf = cf
        End Sub

        Public Property Bold As Object Implements Excel.Font.Bold
            Get
                Return cf.Style.Font.Bold
            End Get
            Set(value As Object)
                cf.Style.Font.Bold = CBool(value)
            End Set
        End Property

        Public Property Color As Object Implements Excel.Font.Color
            Get
                Return OleColor(cf.Style.Font.FontColor)
            End Get
            Set(value As Object)
                cf.Style.Font.FontColor = FromOle(value)
            End Set
        End Property

        Public Property Name As Object Implements Excel.Font.Name
            Get
                Return cf.Style.Font.FontName
            End Get
            Set(value As Object)
                cf.Style.Font.FontName = CStr(value)
            End Set
        End Property

        Public Property Size As Object Implements Excel.Font.Size
            Get
                Return cf.Style.Font.FontSize
            End Get
            Set(value As Object)
                cf.Style.Font.FontSize = Convert.ToDouble(value)
            End Set
        End Property

        Public Property Strikethrough As Object Implements Excel.Font.Strikethrough
            Get
                Return cf.Style.Font.Strikethrough
            End Get
            Set(value As Object)
                cf.Style.Font.Strikethrough = CBool(value)
            End Set
        End Property
    End Class

    Public Class ValidationClass
        Implements Excel.Validation

        Private ReadOnly owner As RangeClass

        Friend Sub New(owner As RangeClass)
            Me.owner = owner
        End Sub

        Private ReadOnly Property Rule As IXLDataValidation
            Get
                Dim cell = owner.Sheet.XL.Cell(owner.R1, owner.C1)
                If Not cell.HasDataValidation Then Throw Fail("Application-defined or object-defined error")
                Return cell.GetDataValidation()
            End Get
        End Property

        ''' <summary>xlValidateList (Formula1 "a,b,c" or "=range"), xlValidateCustom (a formula); others are kept as "any value".</summary>
        Public Sub Add(Type As Excel.XlDVType, Optional AlertStyle As Object = Nothing, Optional [Operator] As Object = Nothing, Optional Formula1 As Object = Nothing, Optional Formula2 As Object = Nothing) Implements Excel.Validation.Add
            ' A new rule is created even where one already exists; Excel raises an error in that
            ' case until Validation.Delete is called.
            Dim dv = owner.XLRange.CreateDataValidation()
            Dim f1 = If(Given(Formula1), CStr(Formula1), "")
            Select Case Type
                Case Excel.XlDVType.xlValidateList
                    If f1.StartsWith("=") Then dv.List(f1.Substring(1), True) Else dv.List("""" & f1 & """", True)
                Case Excel.XlDVType.xlValidateCustom
                    dv.Custom(f1.TrimStart("="c))
                Case Else
                    dv.AllowedValues = XLAllowedValues.AnyValue
            End Select
            If Given(AlertStyle) Then
                Select Case Convert.ToInt32(AlertStyle)
                    Case Excel.XlDVAlertStyle.xlValidAlertWarning : dv.ErrorStyle = XLErrorStyle.Warning
                    Case Excel.XlDVAlertStyle.xlValidAlertInformation : dv.ErrorStyle = XLErrorStyle.Information
                    Case Else : dv.ErrorStyle = XLErrorStyle.Stop
                End Select
            End If
        End Sub

        Public Sub Delete() Implements Excel.Validation.Delete
            owner.Sheet.XL.DataValidations.Delete(owner.XLRange)
        End Sub

        Public Property IgnoreBlank As Boolean Implements Excel.Validation.IgnoreBlank
            Get
                Return Rule.IgnoreBlanks
            End Get
            Set(value As Boolean)
                Rule.IgnoreBlanks = value
            End Set
        End Property

        Public Property InCellDropdown As Boolean Implements Excel.Validation.InCellDropdown
            Get
                Return Rule.InCellDropdown
            End Get
            Set(value As Boolean)
                Rule.InCellDropdown = value
            End Set
        End Property

        Public Property ErrorTitle As String Implements Excel.Validation.ErrorTitle
            Get
                Return Rule.ErrorTitle
            End Get
            Set(value As String)
                Rule.ErrorTitle = value
            End Set
        End Property

        Public Property ErrorMessage As String Implements Excel.Validation.ErrorMessage
            Get
                Return Rule.ErrorMessage
            End Get
            Set(value As String)
                Rule.ErrorMessage = value
            End Set
        End Property
    End Class

End Namespace
