' Stand-in for Excel's WorksheetFunction: Match (throws when nothing matches, as Excel does), CountA, Sum, Max, CountIf, CountIfs.
Imports System.Globalization
Imports Excel = Microsoft.Office.Interop.Excel

Namespace ExcelStandIn

    ''' <summary>
    ''' Evaluates a few worksheet functions over RangeClass cells, arrays and plain values. ValuesOf
    ''' flattens each argument, cutting ranges at the sheet's last used row and column but always
    ''' keeping at least their first row and column. Match, Sum and Max work on that flat sequence,
    ''' while CountA counts a range's used cells through its ClosedXML range instead. CountIfs pairs
    ''' each range with the criterion after it and walks the first range's rows and columns, reading
    ''' the same offset in every paired range. Failures surface as the COMException built by Unable.
    ''' </summary>
    Public Class WorksheetFunctionClass
        Implements Excel.WorksheetFunction

        Private ReadOnly app As ApplicationClass

        Friend Sub New(app As ApplicationClass)
            Me.app = app
        End Sub

        Private Shared Function Unable(name As String) As Runtime.InteropServices.COMException
            Return New Runtime.InteropServices.COMException("Unable to get the " & name & " property of the WorksheetFunction class", &H800A03EC)
        End Function

        ''' <summary>The values of an argument: a range's cells (whole columns stop at the last used row), an array, or a value.</summary>
        Private Shared Iterator Function ValuesOf(arg As Object) As IEnumerable(Of Object)
            If TypeOf arg Is RangeClass Then
                Dim r = CType(arg, RangeClass)
                Dim lastRow = Math.Min(r.R2, Math.Max(r.R1, r.Sheet.LastUsedRow()))
                Dim lastCol = Math.Min(r.C2, Math.Max(r.C1, r.Sheet.LastUsedColumn()))
                For row = r.R1 To lastRow
                    For col = r.C1 To lastCol
                        Yield r.Sheet.Area(row, col, row, col).Value2
                    Next
                Next
            ElseIf TypeOf arg Is Array AndAlso Not TypeOf arg Is String Then
                For Each v In CType(arg, Array)
                    Yield v
                Next
            ElseIf Given(arg) Then
                Yield arg
            End If
        End Function

        Private Shared Function SingleValue(arg As Object) As Object
            If TypeOf arg Is RangeClass Then Return CType(arg, RangeClass).Value2
            Return arg
        End Function

        Private Shared Function Args(ParamArray a As Object()) As IEnumerable(Of Object)
            Return a.Where(Function(x) Given(x))
        End Function

        ''' <summary>Position of the value in a row or column: exact (0), largest not above (1, default), smallest not below (-1).</summary>
        Public Function Match(Arg1 As Object, Arg2 As Object, Optional Arg3 As Object = Nothing) As Double Implements Excel.WorksheetFunction.Match
            Dim lookup = SingleValue(Arg1)
            Dim kind = If(Given(Arg3), Convert.ToInt32(Arg3, CultureInfo.InvariantCulture), 1)
            Dim values = ValuesOf(Arg2).ToList()
            If TypeOf Arg2 Is RangeClass Then
                Dim r = CType(Arg2, RangeClass)
                If r.R1 <> r.R2 AndAlso r.C1 <> r.C2 Then Throw Unable("Match")
            End If
            Dim best = -1
            For i = 0 To values.Count - 1
                Dim v = values(i)
                If kind = 0 Then
                    If v IsNot Nothing AndAlso SameValue(lookup, v) Then Return i + 1
                Else
                    Dim cmp = CompareValues(v, lookup)
                    If Not cmp.HasValue Then Continue For
                    If cmp.Value = 0 Then best = i : If kind = -1 Then Exit For
                    If kind = 1 Then
                        If cmp.Value < 0 Then best = i Else If cmp.Value > 0 Then Exit For
                    Else
                        If cmp.Value > 0 Then best = i Else Exit For
                    End If
                End If
            Next
            If best < 0 Then Throw Unable("Match")
            Return best + 1
        End Function

        Public Function CountA(Arg1 As Object, Optional Arg2 As Object = Nothing, Optional Arg3 As Object = Nothing, Optional Arg4 As Object = Nothing, Optional Arg5 As Object = Nothing, Optional Arg6 As Object = Nothing, Optional Arg7 As Object = Nothing, Optional Arg8 As Object = Nothing, Optional Arg9 As Object = Nothing, Optional Arg10 As Object = Nothing, Optional Arg11 As Object = Nothing, Optional Arg12 As Object = Nothing, Optional Arg13 As Object = Nothing, Optional Arg14 As Object = Nothing, Optional Arg15 As Object = Nothing, Optional Arg16 As Object = Nothing, Optional Arg17 As Object = Nothing, Optional Arg18 As Object = Nothing, Optional Arg19 As Object = Nothing, Optional Arg20 As Object = Nothing, Optional Arg21 As Object = Nothing, Optional Arg22 As Object = Nothing, Optional Arg23 As Object = Nothing, Optional Arg24 As Object = Nothing, Optional Arg25 As Object = Nothing, Optional Arg26 As Object = Nothing, Optional Arg27 As Object = Nothing, Optional Arg28 As Object = Nothing, Optional Arg29 As Object = Nothing, Optional Arg30 As Object = Nothing) As Double Implements Excel.WorksheetFunction.CountA
            Dim n = 0
            For Each a In Args(Arg1, Arg2, Arg3, Arg4, Arg5, Arg6, Arg7, Arg8, Arg9, Arg10, Arg11, Arg12, Arg13, Arg14, Arg15, Arg16, Arg17, Arg18, Arg19, Arg20, Arg21, Arg22, Arg23, Arg24, Arg25, Arg26, Arg27, Arg28, Arg29, Arg30)
                If TypeOf a Is RangeClass Then
                    Dim r = CType(a, RangeClass)
                    n += r.XLRange.CellsUsed(ClosedXML.Excel.XLCellsUsedOptions.Contents).Count()
                Else
                    n += ValuesOf(a).Count(Function(v) v IsNot Nothing)
                End If
            Next
            Return n
        End Function

        Private Shared Function Numbers(all As IEnumerable(Of Object)) As IEnumerable(Of Double)
            Dim list As New List(Of Double)
            For Each a In all
                For Each v In ValuesOf(a)
                    If IsNumericValue(v) Then list.Add(Convert.ToDouble(v))
                Next
            Next
            Return list
        End Function

        Public Function Max(Arg1 As Object, Optional Arg2 As Object = Nothing, Optional Arg3 As Object = Nothing, Optional Arg4 As Object = Nothing, Optional Arg5 As Object = Nothing, Optional Arg6 As Object = Nothing, Optional Arg7 As Object = Nothing, Optional Arg8 As Object = Nothing, Optional Arg9 As Object = Nothing, Optional Arg10 As Object = Nothing, Optional Arg11 As Object = Nothing, Optional Arg12 As Object = Nothing, Optional Arg13 As Object = Nothing, Optional Arg14 As Object = Nothing, Optional Arg15 As Object = Nothing, Optional Arg16 As Object = Nothing, Optional Arg17 As Object = Nothing, Optional Arg18 As Object = Nothing, Optional Arg19 As Object = Nothing, Optional Arg20 As Object = Nothing, Optional Arg21 As Object = Nothing, Optional Arg22 As Object = Nothing, Optional Arg23 As Object = Nothing, Optional Arg24 As Object = Nothing, Optional Arg25 As Object = Nothing, Optional Arg26 As Object = Nothing, Optional Arg27 As Object = Nothing, Optional Arg28 As Object = Nothing, Optional Arg29 As Object = Nothing, Optional Arg30 As Object = Nothing) As Double Implements Excel.WorksheetFunction.Max
            Dim all = Numbers(Args(Arg1, Arg2, Arg3, Arg4, Arg5, Arg6, Arg7, Arg8, Arg9, Arg10, Arg11, Arg12, Arg13, Arg14, Arg15, Arg16, Arg17, Arg18, Arg19, Arg20, Arg21, Arg22, Arg23, Arg24, Arg25, Arg26, Arg27, Arg28, Arg29, Arg30))
            Return If(all.Any(), all.Max(), 0)
        End Function

        Public Function Sum(Arg1 As Object, Optional Arg2 As Object = Nothing, Optional Arg3 As Object = Nothing, Optional Arg4 As Object = Nothing, Optional Arg5 As Object = Nothing, Optional Arg6 As Object = Nothing, Optional Arg7 As Object = Nothing, Optional Arg8 As Object = Nothing, Optional Arg9 As Object = Nothing, Optional Arg10 As Object = Nothing, Optional Arg11 As Object = Nothing, Optional Arg12 As Object = Nothing, Optional Arg13 As Object = Nothing, Optional Arg14 As Object = Nothing, Optional Arg15 As Object = Nothing, Optional Arg16 As Object = Nothing, Optional Arg17 As Object = Nothing, Optional Arg18 As Object = Nothing, Optional Arg19 As Object = Nothing, Optional Arg20 As Object = Nothing, Optional Arg21 As Object = Nothing, Optional Arg22 As Object = Nothing, Optional Arg23 As Object = Nothing, Optional Arg24 As Object = Nothing, Optional Arg25 As Object = Nothing, Optional Arg26 As Object = Nothing, Optional Arg27 As Object = Nothing, Optional Arg28 As Object = Nothing, Optional Arg29 As Object = Nothing, Optional Arg30 As Object = Nothing) As Double Implements Excel.WorksheetFunction.Sum
            Return Numbers(Args(Arg1, Arg2, Arg3, Arg4, Arg5, Arg6, Arg7, Arg8, Arg9, Arg10, Arg11, Arg12, Arg13, Arg14, Arg15, Arg16, Arg17, Arg18, Arg19, Arg20, Arg21, Arg22, Arg23, Arg24, Arg25, Arg26, Arg27, Arg28, Arg29, Arg30)).Sum()
        End Function

        Public Function CountIf(Arg1 As Excel.Range, Arg2 As Object) As Double Implements Excel.WorksheetFunction.CountIf
            Return CountIfs(Arg1, Arg2)
        End Function

        ''' <summary>Rows (cells) meeting every (range, criterion) pair; the ranges have the same shape.</summary>
        Public Function CountIfs(Arg1 As Excel.Range, Arg2 As Object, Optional Arg3 As Object = Nothing, Optional Arg4 As Object = Nothing, Optional Arg5 As Object = Nothing, Optional Arg6 As Object = Nothing, Optional Arg7 As Object = Nothing, Optional Arg8 As Object = Nothing, Optional Arg9 As Object = Nothing, Optional Arg10 As Object = Nothing, Optional Arg11 As Object = Nothing, Optional Arg12 As Object = Nothing, Optional Arg13 As Object = Nothing, Optional Arg14 As Object = Nothing, Optional Arg15 As Object = Nothing, Optional Arg16 As Object = Nothing, Optional Arg17 As Object = Nothing, Optional Arg18 As Object = Nothing, Optional Arg19 As Object = Nothing, Optional Arg20 As Object = Nothing, Optional Arg21 As Object = Nothing, Optional Arg22 As Object = Nothing, Optional Arg23 As Object = Nothing, Optional Arg24 As Object = Nothing, Optional Arg25 As Object = Nothing, Optional Arg26 As Object = Nothing, Optional Arg27 As Object = Nothing, Optional Arg28 As Object = Nothing, Optional Arg29 As Object = Nothing, Optional Arg30 As Object = Nothing) As Double Implements Excel.WorksheetFunction.CountIfs
            Dim flat = New Object() {Arg1, Arg2, Arg3, Arg4, Arg5, Arg6, Arg7, Arg8, Arg9, Arg10, Arg11, Arg12, Arg13, Arg14, Arg15, Arg16, Arg17, Arg18, Arg19, Arg20, Arg21, Arg22, Arg23, Arg24, Arg25, Arg26, Arg27, Arg28, Arg29, Arg30}
            Dim pairs As New List(Of Tuple(Of RangeClass, Object))
            For i = 0 To flat.Length - 2 Step 2
                If Not Given(flat(i)) Then Exit For
                pairs.Add(Tuple.Create(CType(flat(i), RangeClass), flat(i + 1)))
            Next
            Dim first = pairs(0).Item1
            ' only the used rows can meet a criterion other than "blank"
            Dim lastRow = first.R2
            Dim lastUsed = pairs.Max(Function(p) p.Item1.Sheet.LastUsedRow())
            Dim blanksCount = pairs.Any(Function(p) MeetsCriterion(Nothing, p.Item2))
            If Not blanksCount Then lastRow = Math.Min(first.R2, Math.Max(first.R1, lastUsed))
            Dim n = 0
            ' Excel's COUNTIFS fails with a #VALUE! error when the paired ranges differ in size.
            ' This stub never compares the shapes itself: it takes the row and column count from
            ' the first range alone and reads the same offsets in every other range.
            For dr = 0 To lastRow - first.R1
                For dc = 0 To first.C2 - first.C1
                    Dim ok = True
                    For Each p In pairs
                        Dim cell = p.Item1.Sheet.Area(p.Item1.R1 + dr, p.Item1.C1 + dc, p.Item1.R1 + dr, p.Item1.C1 + dc)
                        If Not MeetsCriterion(cell.Value2, p.Item2) Then ok = False : Exit For
                    Next
                    If ok Then n += 1
                Next
            Next
            Return n
        End Function
    End Class

End Namespace
