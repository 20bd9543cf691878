' Stand-in for Excel itself: shared helpers (addresses, cell values, arguments that were not given).
Imports System.Globalization
Imports System.Reflection
Imports System.Runtime.InteropServices
Imports System.Text.RegularExpressions
Imports ClosedXML.Excel

Namespace ExcelStandIn

    Friend Module XlUtil
        Public Const MaxRows As Integer = 1048576
        Public Const MaxCols As Integer = 16384

        ''' <summary>True when the caller passed something (not Nothing, not Type.Missing).</summary>
        Public Function Given(o As Object) As Boolean
            Return o IsNot Nothing AndAlso Not TypeOf o Is Missing
        End Function

        Public Function Fail(message As String) As COMException
            Return New COMException(message, &H800A03EC)
        End Function

        Public Function ColumnLetters(c As Integer) As String
            Dim s = ""
            While c > 0
                Dim m = (c - 1) Mod 26
                s = ChrW(65 + m) & s
                c = (c - m - 1) \ 26
            End While
            Return s
        End Function

        Public Function ColumnNumber(letters As String) As Integer
            Dim n = 0
            For Each ch In letters.ToUpperInvariant()
                n = n * 26 + (AscW(ch) - 64)
            Next
            Return n
        End Function

        Private ReadOnly PartPattern As New Regex("^\$?([A-Za-z]{1,3})?\$?([0-9]{1,7})?$")

        ''' <summary>Parses an A1 area without sheet part: "A1", "$A$1:$B$2", "A:C", "3:5".</summary>
        Public Function TryParseArea(text As String, ByRef r1 As Integer, ByRef c1 As Integer, ByRef r2 As Integer, ByRef c2 As Integer) As Boolean
            If String.IsNullOrWhiteSpace(text) Then Return False
            Dim parts = text.Trim().Split(":"c)
            If parts.Length > 2 Then Return False
            Dim cols(1) As Integer, rows(1) As Integer
            For i = 0 To parts.Length - 1
                Dim m = PartPattern.Match(parts(i).Trim())
                If Not m.Success OrElse (Not m.Groups(1).Success AndAlso Not m.Groups(2).Success) Then Return False
                cols(i) = If(m.Groups(1).Success, ColumnNumber(m.Groups(1).Value), 0)
                rows(i) = If(m.Groups(2).Success, Integer.Parse(m.Groups(2).Value, CultureInfo.InvariantCulture), 0)
                If cols(i) > MaxCols OrElse rows(i) > MaxRows Then Return False
            Next
            If parts.Length = 1 Then
                If cols(0) = 0 OrElse rows(0) = 0 Then Return False
                cols(1) = cols(0) : rows(1) = rows(0)
            End If
            If cols(0) = 0 AndAlso cols(1) = 0 Then
                If rows(0) = 0 OrElse rows(1) = 0 Then Return False
                c1 = 1 : c2 = MaxCols
                r1 = Math.Min(rows(0), rows(1)) : r2 = Math.Max(rows(0), rows(1))
            ElseIf rows(0) = 0 AndAlso rows(1) = 0 Then
                If cols(0) = 0 OrElse cols(1) = 0 Then Return False
                r1 = 1 : r2 = MaxRows
                c1 = Math.Min(cols(0), cols(1)) : c2 = Math.Max(cols(0), cols(1))
            Else
                If cols(0) = 0 OrElse cols(1) = 0 OrElse rows(0) = 0 OrElse rows(1) = 0 Then Return False
                r1 = Math.Min(rows(0), rows(1)) : r2 = Math.Max(rows(0), rows(1))
                c1 = Math.Min(cols(0), cols(1)) : c2 = Math.Max(cols(0), cols(1))
            End If
            Return True
        End Function

        Private ReadOnly R1C1Pattern As New Regex("^(?:R([0-9]+))?(?:C([0-9]+))?$", RegexOptions.IgnoreCase)

        ''' <summary>Parses an absolute R1C1 area: "C17", "R5", "R5C3", "R5C3:R6C4".</summary>
        Public Function TryParseR1C1(text As String, ByRef r1 As Integer, ByRef c1 As Integer, ByRef r2 As Integer, ByRef c2 As Integer) As Boolean
            ' Only absolute forms parse here: a bracketed relative reference such as R[1]C[-1]
            ' fails the pattern and returns False, whereas Excel also accepts relative R1C1
            ' references.
            Dim parts = text.Trim().Split(":"c)
            If parts.Length > 2 Then Return False
            Dim rs(1) As Integer, cs(1) As Integer
            For i = 0 To parts.Length - 1
                Dim m = R1C1Pattern.Match(parts(i))
                If Not m.Success OrElse parts(i) = "" Then Return False
                rs(i) = If(m.Groups(1).Success, Integer.Parse(m.Groups(1).Value), 0)
                cs(i) = If(m.Groups(2).Success, Integer.Parse(m.Groups(2).Value), 0)
            Next
            If parts.Length = 1 Then rs(1) = rs(0) : cs(1) = cs(0)
            r1 = If(rs(0) = 0, 1, rs(0)) : r2 = If(rs(1) = 0, MaxRows, rs(1))
            c1 = If(cs(0) = 0, 1, cs(0)) : c2 = If(cs(1) = 0, MaxCols, cs(1))
            Return True
        End Function

        ''' <summary>Splits "Sheet1!A1" or "'My Sheet'!A1" into the sheet name (or Nothing) and the rest.</summary>
        Public Function SplitSheet(text As String, ByRef sheet As String) As String
            sheet = Nothing
            Dim t = text.Trim()
            If t.StartsWith("=") Then t = t.Substring(1)
            Dim bang = t.LastIndexOf("!"c)
            If bang < 0 Then Return t
            Dim s = t.Substring(0, bang)
            If s.StartsWith("'") AndAlso s.EndsWith("'") AndAlso s.Length >= 2 Then s = s.Substring(1, s.Length - 2).Replace("''", "'")
            ' "[Book.xlsx]Sheet" -> "Sheet"
            Dim close = s.LastIndexOf("]"c)
            ' The workbook prefix is dropped and only the sheet name is kept, so a reference into
            ' another workbook names a sheet by that name alone, where Excel would look for it in
            ' that other workbook.
            If s.StartsWith("[") AndAlso close > 0 Then s = s.Substring(close + 1)
            sheet = s
            Return t.Substring(bang + 1)
        End Function

        Public Function QuoteSheet(name As String) As String
            If Regex.IsMatch(name, "^[A-Za-z_][A-Za-z0-9_.]*$") AndAlso Not Regex.IsMatch(name, "^[A-Za-z]{1,3}[0-9]+$") Then Return name
            Return "'" & name.Replace("'", "''") & "'"
        End Function

        Public Function AreaAddress(r1 As Integer, c1 As Integer, r2 As Integer, c2 As Integer, Optional rowAbs As Boolean = True, Optional colAbs As Boolean = True) As String
            Dim rp = If(rowAbs, "$", ""), cp = If(colAbs, "$", "")
            If r1 = 1 AndAlso r2 = MaxRows AndAlso Not (c1 = 1 AndAlso c2 = MaxCols) Then
                Return cp & ColumnLetters(c1) & ":" & cp & ColumnLetters(c2)
            End If
            If c1 = 1 AndAlso c2 = MaxCols Then
                Return rp & r1 & ":" & rp & r2
            End If
            Dim first = cp & ColumnLetters(c1) & rp & r1
            If r1 = r2 AndAlso c1 = c2 Then Return first
            Return first & ":" & cp & ColumnLetters(c2) & rp & r2
        End Function

        ''' <summary>Excel's COM value of a cell: Value2 gives dates as serial numbers, Value as DateTime.</summary>
        Public Function ToComValue(v As XLCellValue, asDate As Boolean) As Object
            Select Case v.Type
                Case XLDataType.Blank : Return Nothing
                Case XLDataType.Boolean : Return v.GetBoolean()
                ' Numbers come back as Double even when asDate is set; Excel's Range.Value gives
                ' Currency (Decimal in .NET) for currency-formatted cells, and only Value2 reports
                ' them as Double.
                Case XLDataType.Number : Return v.GetNumber()
                Case XLDataType.Text : Return v.GetText()
                Case XLDataType.Error : Return ComError(v.GetError())
                Case XLDataType.DateTime
                    If asDate Then Return v.GetDateTime()
                    Return v.GetUnifiedNumber()
                Case XLDataType.TimeSpan : Return v.GetUnifiedNumber()
            End Select
            Return Nothing
        End Function

        ''' <summary>Excel hands cell errors to COM callers as Int32 codes (CVErr).</summary>
        Public Function ComError(e As XLError) As Integer
            Dim code As Integer
            Select Case e
                Case XLError.NullValue : code = 2000
                Case XLError.DivisionByZero : code = 2007
                Case XLError.IncompatibleValue : code = 2015
                Case XLError.CellReference : code = 2023
                Case XLError.NameNotRecognized : code = 2029
                Case XLError.NumberInvalid : code = 2036
                Case Else : code = 2042
            End Select
            Return -2146826288 + (code - 2000)
        End Function

        ''' <summary>What Excel stores when a value is written through COM (or typed): "=..." is a formula, "'x" is text, numeric text becomes a number.</summary>
        Public Sub StoreValue(cell As IXLCell, v As Object)
            If Not Given(v) OrElse TypeOf v Is DBNull Then
                cell.Clear(XLClearOptions.Contents)
                Return
            End If
            If TypeOf v Is String Then
                Dim s = CStr(v)
                If s.Length > 1 AndAlso s.StartsWith("=") Then
                    ' Formula is read with implicit intersection, as Excel's Range.Formula: a "@" before a function or name is the default, and ClosedXML cannot parse it.
                    cell.FormulaA1 = Text.RegularExpressions.Regex.Replace(s.Substring(1), "(?<![A-Za-z0-9_.""'])@(?=[A-Za-z_])", "")
                ElseIf s.StartsWith("'") Then
                    cell.Value = s.Substring(1)
                ElseIf s = "" Then
                    cell.Clear(XLClearOptions.Contents)
                ElseIf cell.Style.NumberFormat.Format = "@" OrElse cell.Style.NumberFormat.NumberFormatId = 49 Then
                    ' A cell formatted as Text keeps what is typed into it as text, as in Excel.
                    cell.Value = s
                Else
                    Dim d As Double
                    ' Only plain numbers, with or without thousands separators, convert here; text
                    ' such as 5% or 1/2/2020 stays text, whereas Excel turns it into 0.05 or a
                    ' date when it is written through Range.Value.
                    If Double.TryParse(s, NumberStyles.Float Or NumberStyles.AllowThousands, CultureInfo.CurrentCulture, d) Then
                        cell.Value = d
                    ElseIf String.Equals(s, "TRUE", StringComparison.OrdinalIgnoreCase) Then
                        cell.Value = True
                    ElseIf String.Equals(s, "FALSE", StringComparison.OrdinalIgnoreCase) Then
                        cell.Value = False
                    Else
                        cell.Value = s
                    End If
                End If
            ElseIf TypeOf v Is Boolean Then
                cell.Value = CBool(v)
            ElseIf TypeOf v Is DateTime Then
                cell.Value = CDate(v)
            ElseIf TypeOf v Is Integer Then
                cell.Value = CDbl(CInt(v))
            ElseIf TypeOf v Is [Enum] Then
                ' COM passes an enum as its integer value
                cell.Value = Convert.ToDouble(v, CultureInfo.InvariantCulture)
            ElseIf IsNumericValue(v) Then
                cell.Value = Convert.ToDouble(v, CultureInfo.InvariantCulture)
            Else
                cell.Value = v.ToString()
            End If
        End Sub

        Public Function IsNumericValue(v As Object) As Boolean
            Return TypeOf v Is Double OrElse TypeOf v Is Integer OrElse TypeOf v Is Long OrElse TypeOf v Is Single OrElse
                TypeOf v Is Decimal OrElse TypeOf v Is Short OrElse TypeOf v Is Byte OrElse TypeOf v Is UInteger OrElse
                TypeOf v Is ULong OrElse TypeOf v Is UShort OrElse TypeOf v Is SByte
        End Function

        ''' <summary>OLE colour (BGR) from a ClosedXML colour; 0 when it has none.</summary>
        Public Function OleColor(c As XLColor) As Integer
            Try
                ' Theme and indexed colours give 0 here, while Excel's Color properties report the
                ' RGB value those colours resolve to.
                If c Is Nothing OrElse Not c.HasValue OrElse c.ColorType <> XLColorType.Color Then Return 0
                Dim col = c.Color
                Return col.R + col.G * 256 + col.B * 65536
            Catch
                Return 0
            End Try
        End Function

        Public Function FromOle(v As Object) As XLColor
            Dim n = Convert.ToInt64(v, CultureInfo.InvariantCulture)
            Return XLColor.FromArgb(CInt(n And &HFF), CInt((n >> 8) And &HFF), CInt((n >> 16) And &HFF))
        End Function

        ''' <summary>Comparison Excel's lookup functions use: numbers by value, text without case, no mixing.</summary>
        Public Function SameValue(a As Object, b As Object) As Boolean
            If Not Given(a) Then a = Nothing
            If Not Given(b) Then b = Nothing
            If a Is Nothing OrElse b Is Nothing Then
                Return (a Is Nothing OrElse (TypeOf a Is String AndAlso CStr(a) = "")) AndAlso (b Is Nothing OrElse (TypeOf b Is String AndAlso CStr(b) = ""))
            End If
            If IsNumericValue(a) AndAlso IsNumericValue(b) Then Return Convert.ToDouble(a) = Convert.ToDouble(b)
            If TypeOf a Is DateTime Then a = CDate(a).ToOADate()
            If TypeOf b Is DateTime Then b = CDate(b).ToOADate()
            If IsNumericValue(a) AndAlso IsNumericValue(b) Then Return Convert.ToDouble(a) = Convert.ToDouble(b)
            If TypeOf a Is String AndAlso TypeOf b Is String Then
                Dim sa = CStr(a), sb = CStr(b)
                If sa.IndexOfAny({"*"c, "?"c}) >= 0 Then Return WildcardMatch(sa, sb)
                Return String.Equals(sa, sb, StringComparison.OrdinalIgnoreCase)
            End If
            If TypeOf a Is Boolean AndAlso TypeOf b Is Boolean Then Return CBool(a) = CBool(b)
            Return False
        End Function

        Public Function WildcardMatch(pattern As String, text As String) As Boolean
            Dim rx = "^" & Regex.Escape(pattern).Replace("\*", ".*").Replace("\?", ".").Replace("~\.\*", "\*").Replace("~\.", "\?") & "$"
            Return Regex.IsMatch(text, rx, RegexOptions.IgnoreCase Or RegexOptions.Singleline)
        End Function

        ''' <summary>Orders values as Excel's approximate Match does: -1, 0 or 1, or Nothing when they cannot be compared.</summary>
        Public Function CompareValues(a As Object, b As Object) As Integer?
            If TypeOf a Is DateTime Then a = CDate(a).ToOADate()
            If TypeOf b Is DateTime Then b = CDate(b).ToOADate()
            If IsNumericValue(a) AndAlso IsNumericValue(b) Then Return Convert.ToDouble(a).CompareTo(Convert.ToDouble(b))
            If TypeOf a Is String AndAlso TypeOf b Is String Then Return String.Compare(CStr(a), CStr(b), StringComparison.OrdinalIgnoreCase)
            Return Nothing
        End Function

        ''' <summary>COUNTIF-style criterion: "x", "=x", "<>x", ">5", "<=5", wildcards.</summary>
        Public Function MeetsCriterion(value As Object, criterion As Object) As Boolean
            If Not TypeOf criterion Is String Then Return SameValue(criterion, value)
            Dim c = CStr(criterion)
            Dim op = ""
            For Each candidate In {"<>", ">=", "<=", "=", ">", "<"}
                If c.StartsWith(candidate) Then op = candidate : Exit For
            Next
            Dim operand As Object = c.Substring(op.Length)
            Dim d As Double
            ' Only numeric operands are converted, so a date in a criterion such as >1/1/2020
            ' stays text; CompareValues then gives Nothing against a number and the criterion
            ' matches nothing, whereas Excel's COUNTIF compares it as a date.
            If Double.TryParse(CStr(operand), NumberStyles.Float, CultureInfo.CurrentCulture, d) Then operand = d
            Select Case op
                Case "", "="
                    If op = "=" AndAlso CStr(c) = "=" Then Return value Is Nothing OrElse (TypeOf value Is String AndAlso CStr(value) = "")
                    Return SameValue(operand, value)
                Case "<>"
                    If CStr(c) = "<>" Then Return Not (value Is Nothing OrElse (TypeOf value Is String AndAlso CStr(value) = ""))
                    Return Not SameValue(operand, value)
                Case Else
                    Dim cmp = CompareValues(value, operand)
                    If Not cmp.HasValue Then Return False
                    Select Case op
                        Case ">" : Return cmp.Value > 0
                        Case ">=" : Return cmp.Value >= 0
                        Case "<" : Return cmp.Value < 0
                        Case "<=" : Return cmp.Value <= 0
                    End Select
            End Select
            Return False
        End Function

    End Module

End Namespace
