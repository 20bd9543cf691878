' Stand-in for Excel's workbooks, sheets collections, defined names and custom document properties (over ClosedXML).
Imports System.Globalization
Imports System.IO
Imports System.Net
Imports System.Text
Imports ClosedXML.Excel
Imports Excel = Microsoft.Office.Interop.Excel
Imports Core = Microsoft.Office.Core

Namespace ExcelStandIn

    Public Class WorkbooksClass
        Implements Excel.Workbooks

        Private ReadOnly app As ApplicationClass

        Friend Sub New(app As ApplicationClass)
            Me.app = app
        End Sub

        Friend Function Find(name As String) As WorkbookClass
            For Each wb In app.OpenWorkbooks
                If String.Equals(wb.Name, name, StringComparison.OrdinalIgnoreCase) OrElse
                   String.Equals(Path.GetFileNameWithoutExtension(wb.Name), name, StringComparison.OrdinalIgnoreCase) OrElse
                   String.Equals(wb.FullName, name, StringComparison.OrdinalIgnoreCase) Then Return wb
            Next
            Return Nothing
        End Function

        ''' <summary>By 1-based index (in opening order) or by name.</summary>
        Default Public ReadOnly Property Item(Index As Object) As Excel.Workbook Implements Excel.Workbooks._Default
            Get
                If TypeOf Index Is String Then
                    Dim wb = Find(CStr(Index))
                    If wb Is Nothing Then Throw New Runtime.InteropServices.COMException("Subscript out of range", &H8002000B)
                    Return wb
                End If
                Dim ordered = OpenOrder()
                Dim i = Convert.ToInt32(Index, CultureInfo.InvariantCulture)
                If i < 1 OrElse i > ordered.Count Then Throw New Runtime.InteropServices.COMException("Subscript out of range", &H8002000B)
                Return ordered(i - 1)
            End Get
        End Property

        Private Function OpenOrder() As List(Of WorkbookClass)
            Dim ordered = app.OpenWorkbooks.ToList()
            ordered.Sort(Function(a, b) a.OpenNumber.CompareTo(b.OpenNumber))
            Return ordered
        End Function

        Public ReadOnly Property Count As Integer Implements Excel.Workbooks.Count
            Get
                Return app.OpenWorkbooks.Count
            End Get
        End Property

        Public Function GetEnumerator() As IEnumerator
            Return OpenOrder().GetEnumerator()
        End Function

        Public Function Add(Optional Template As Object = Nothing) As Excel.Workbook Implements Excel.Workbooks.Add
            Dim xl As XLWorkbook
            If Given(Template) AndAlso TypeOf Template Is String Then
                xl = New XLWorkbook(New MemoryStream(File.ReadAllBytes(LocalPath(CStr(Template)))))
            Else
                ' Any Template that is not a path string is ignored, and the new workbook always
                ' gets exactly one sheet, named Sheet1. Excel instead honours an xlWBATemplate
                ' constant and takes the sheet count from the application's SheetsInNewWorkbook
                ' setting.
                xl = New XLWorkbook()
                xl.AddWorksheet("Sheet1")
            End If
            Dim wb = New WorkbookClass(app, xl, Nothing, app.NextBookName())
            app.AddBook(wb)
            Return wb
        End Function

        ''' <summary>Opens a .xlsx/.xlsm path, a file:// URL or an http(s) address (downloaded first); an open one is only activated.</summary>
        Public Function Open(Filename As String, Optional UpdateLinks As Object = Nothing, Optional [ReadOnly] As Object = Nothing, Optional Format As Object = Nothing, Optional Password As Object = Nothing, Optional WriteResPassword As Object = Nothing, Optional IgnoreReadOnlyRecommended As Object = Nothing, Optional Origin As Object = Nothing, Optional Delimiter As Object = Nothing, Optional Editable As Object = Nothing, Optional Notify As Object = Nothing, Optional Converter As Object = Nothing, Optional AddToMru As Object = Nothing, Optional Local As Object = Nothing, Optional CorruptLoad As Object = Nothing) As Excel.Workbook Implements Excel.Workbooks.Open
            ' Only Filename is used. ReadOnly, Password, UpdateLinks, Format, Delimiter and the
            ' other arguments are ignored, so a book Excel would open read-only or ask a password
            ' for is opened for writing here. The file is always parsed as an Open XML package, so
            ' this stub cannot read the text and legacy binary files that Excel opens.
            Dim file = LocalPath(Filename)
            Dim full = Path.GetFullPath(file)
            For Each open In app.OpenWorkbooks
                ' Only the full path is compared, so a book with the same file name from another
                ' folder opens alongside the first one. Excel refuses that, because it cannot hold
                ' two open documents with the same name.
                If String.Equals(open.FullName, full, StringComparison.OrdinalIgnoreCase) Then
                    app.ActivateWorkbook(open)
                    Return open
                End If
            Next
            If Not IO.File.Exists(full) Then Throw New Runtime.InteropServices.COMException("Sorry, we couldn't find " & Filename & ". Is it possible it was moved, renamed or deleted?", &H800A03EC)
            ' read into memory: the file stays free and ClosedXML keeps the stream for SaveAs
            Dim xl = New XLWorkbook(New MemoryStream(IO.File.ReadAllBytes(full)))
            Dim wb = New WorkbookClass(app, xl, full, Path.GetFileName(full))
            app.AddBook(wb)
            Return wb
        End Function

        Private Shared Function LocalPath(name As String) As String
            If name.StartsWith("file:", StringComparison.OrdinalIgnoreCase) Then Return New Uri(name).LocalPath
            If name.StartsWith("http://", StringComparison.OrdinalIgnoreCase) OrElse name.StartsWith("https://", StringComparison.OrdinalIgnoreCase) Then
                Dim folder = Path.Combine(Path.GetTempPath(), "excel-standin-" & Guid.NewGuid().ToString("N"))
                Directory.CreateDirectory(folder)
                Dim target = Path.Combine(folder, Path.GetFileName(New Uri(name).LocalPath))
                Using client As New WebClient()
                    client.DownloadFile(name, target)
                End Using
                Return target
            End If
            Return name
        End Function
    End Class

    Public Class WorkbookClass
        Implements Excel.Workbook

        Friend ReadOnly App As ApplicationClass
        Private ReadOnly sheetObjs As New Dictionary(Of IXLWorksheet, WorksheetClass)
        Private fullPath As String
        Private bookName As String
        Private ReadOnly sheetsObj As SheetsClass
        Private ReadOnly namesObj As NamesClass
        Friend ReadOnly WindowObj As New WindowClass()
        Friend ActiveSheetObj As WorksheetClass
        Friend ReadOnly OpenNumber As Long
        Private Shared openCounter As Long

        ''' <summary>The ClosedXML workbook underneath.</summary>
        Public ReadOnly Property XL As XLWorkbook

        Friend Sub New(app As ApplicationClass, xl As XLWorkbook, fullPath As String, name As String)
            Me.App = app
            Me.XL = xl
            Me.fullPath = fullPath
            bookName = name
            openCounter += 1
            OpenNumber = openCounter
            sheetsObj = New SheetsClass(Me)
            namesObj = New NamesClass(Me, Nothing)
            For Each ws In SheetList()
                If ws.XL.TabActive AndAlso ws.XL.Visibility = XLWorksheetVisibility.Visible Then ActiveSheetObj = ws
            Next
            If ActiveSheetObj Is Nothing Then ActiveSheetObj = SheetList().FirstOrDefault(Function(s) s.XL.Visibility = XLWorksheetVisibility.Visible)
        End Sub

        Friend Function SheetOf(ws As IXLWorksheet) As WorksheetClass
            Dim found As WorksheetClass = Nothing
            If Not sheetObjs.TryGetValue(ws, found) Then
                found = New WorksheetClass(Me, ws)
                sheetObjs(ws) = found
            End If
            Return found
        End Function

        Friend Sub Forget(ws As WorksheetClass)
            sheetObjs.Remove(ws.XL)
        End Sub

        ''' <summary>The sheets in tab order.</summary>
        Public Function SheetList() As List(Of WorksheetClass)
            Return XL.Worksheets.OrderBy(Function(w) w.Position).Select(Function(w) SheetOf(w)).ToList()
        End Function

        ''' <summary>Every defined name of the workbook: the workbook's own, then each sheet's.</summary>
        Friend Function AllDefinedNames() As List(Of IXLDefinedName)
            Return XL.DefinedNames.Concat(XL.Worksheets.SelectMany(Function(ws) ws.DefinedNames)).ToList()
        End Function

        Public Function SheetByName(name As String) As WorksheetClass
            Dim found = SheetList().FirstOrDefault(Function(s) String.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase))
            If found Is Nothing Then Throw New Runtime.InteropServices.COMException("Subscript out of range", &H8002000B)
            Return found
        End Function

        Public ReadOnly Property Sheets As Excel.Sheets Implements Excel._Workbook.Sheets
            Get
                Return sheetsObj
            End Get
        End Property

        Public ReadOnly Property Worksheets As Excel.Sheets Implements Excel._Workbook.Worksheets
            Get
                Return sheetsObj
            End Get
        End Property

        Public ReadOnly Property Names As Excel.Names Implements Excel._Workbook.Names
            Get
                Return namesObj
            End Get
        End Property

        Public ReadOnly Property Name As String Implements Excel._Workbook.Name
            Get
                Return bookName
            End Get
        End Property

        Public ReadOnly Property FullName As String Implements Excel._Workbook.FullName
            Get
                Return If(fullPath, bookName)
            End Get
        End Property

        Public ReadOnly Property Path As String Implements Excel._Workbook.Path
            Get
                If fullPath Is Nothing Then Return ""
                Return IO.Path.GetDirectoryName(fullPath)
            End Get
        End Property

        Public ReadOnly Property CustomDocumentProperties As Object Implements Excel._Workbook.CustomDocumentProperties
            Get
                Return New DocumentPropertiesClass(Me)
            End Get
        End Property

        Public ReadOnly Property ActiveSheet As Object
            Get
                Return ActiveSheetObj
            End Get
        End Property

        Public ReadOnly Property Application As ApplicationClass
            Get
                Return App
            End Get
        End Property

        Public Sub Activate() Implements Excel._Workbook.Activate
            App.ActivateWorkbook(Me)
        End Sub

        ''' <summary>WorkbookBeforeClose (may cancel), then saves when asked, and closes.</summary>
        Public Sub Close(Optional SaveChanges As Object = Nothing, Optional Filename As Object = Nothing, Optional RouteWorkbook As Object = Nothing) Implements Excel._Workbook.Close
            If App.OnWorkbookBeforeClose(Me) Then Return
            ' When SaveChanges is omitted, changes are dropped without a prompt, whereas Excel
            ' asks the user unless alerts are turned off. RouteWorkbook is ignored.
            If Given(SaveChanges) AndAlso CBool(SaveChanges) Then
                If Given(Filename) Then SaveAs(Filename) Else Save()
            End If
            App.RemoveBook(Me)
        End Sub

        Public Sub Save()
            If fullPath Is Nothing Then Throw Fail("The workbook has never been saved: use SaveAs.")
            XL.SaveAs(fullPath)
        End Sub

        ''' <summary>Saves as .xlsx/.xlsm, or as CSV (FileFormat xlCSV or a .csv name): the active sheet's values.</summary>
        Public Sub SaveAs(Optional Filename As Object = Nothing, Optional FileFormat As Object = Nothing, Optional Password As Object = Nothing, Optional WriteResPassword As Object = Nothing, Optional ReadOnlyRecommended As Object = Nothing, Optional CreateBackup As Object = Nothing, Optional AccessMode As Excel.XlSaveAsAccessMode = Excel.XlSaveAsAccessMode.xlNoChange, Optional ConflictResolution As Object = Nothing, Optional AddToMru As Object = Nothing, Optional TextCodepage As Object = Nothing, Optional TextVisualLayout As Object = Nothing, Optional Local As Object = Nothing) Implements Excel._Workbook.SaveAs
            ' Password, WriteResPassword, ReadOnlyRecommended, CreateBackup, AccessMode and
            ' ConflictResolution are ignored. An existing file is overwritten without the prompt
            ' Excel shows. Any FileFormat other than xlCSV is ignored, so the written format
            ' follows the file name instead of the FileFormat Excel would honour.
            Dim target = IO.Path.GetFullPath(If(Given(Filename), CStr(Filename), FullName))
            Dim csv = (Given(FileFormat) AndAlso Convert.ToInt32(FileFormat) = Excel.XlFileFormat.xlCSV) OrElse
                      target.EndsWith(".csv", StringComparison.OrdinalIgnoreCase)
            If csv Then
                ' Encoding.UTF8 writes a byte-order mark before the text. Excel writes xlCSV in
                ' the system's ANSI code page and keeps UTF-8 for its separate xlCSVUTF8 format.
                File.WriteAllText(target, ActiveSheetObj.ToCsv(), Encoding.UTF8)
            Else
                XL.SaveAs(target)
            End If
            fullPath = target
            bookName = IO.Path.GetFileName(target)
        End Sub

        Public Sub FollowHyperlink(Address As String, Optional SubAddress As Object = Nothing, Optional NewWindow As Object = Nothing, Optional AddHistory As Object = Nothing, Optional ExtraInfo As Object = Nothing, Optional Method As Object = Nothing, Optional HeaderInfo As Object = Nothing) Implements Excel._Workbook.FollowHyperlink
            ' Nothing is opened here: the address is only written to the application's output,
            ' whereas Excel opens it or jumps to it. NewWindow, AddHistory, ExtraInfo, Method and
            ' HeaderInfo are ignored.
            App.Output.WriteLine("FollowHyperlink: " & Address & If(Given(SubAddress), "#" & CStr(SubAddress), ""))
        End Sub

        ''' <summary>A name's range: sheet-local names of the active sheet first, then workbook names, then an address ("Sheet!A1").</summary>
        Friend Function ResolveReference(text As String) As RangeClass
            Dim sheetName As String = Nothing
            Dim rest = SplitSheet(text, sheetName)
            Dim sheet = If(sheetName Is Nothing, ActiveSheetObj, SheetByName(sheetName))
            Return sheet.RangeOf(rest, allowOtherSheets:=True)
        End Function

        ''' <summary>The defined name's text as it is kept: "Sheet!$A$1", "=5", ... (sheet-local names of the active sheet first).</summary>
        Friend Function FindDefinedName(name As String) As IXLDefinedName
            Dim found As IXLDefinedName = Nothing
            If ActiveSheetObj IsNot Nothing AndAlso ActiveSheetObj.XL.DefinedNames.TryGetValue(name, found) Then Return found
            If XL.DefinedNames.TryGetValue(name, found) Then Return found
            Return Nothing
        End Function

        ''' <summary>What a defined name holds: the value of the cell it refers to, or its constant; Nothing when there is no such name.</summary>
        Friend Function NameValue(name As String) As Object
            Dim dn = FindDefinedName(name)
            If dn Is Nothing Then Return Nothing
            Dim target = RangeOfRefersTo(dn.RefersTo)
            If target IsNot Nothing Then Return target.Value2
            Dim text = dn.RefersTo.TrimStart("="c).Trim()
            If text.StartsWith("""") AndAlso text.EndsWith("""") AndAlso text.Length >= 2 Then Return text.Substring(1, text.Length - 2).Replace("""""", """")
            Dim d As Double
            If Double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, d) Then Return d
            If String.Equals(text, "TRUE", StringComparison.OrdinalIgnoreCase) Then Return True
            If String.Equals(text, "FALSE", StringComparison.OrdinalIgnoreCase) Then Return False
            Try
                Return ToComValue(SheetList()(0).XL.Evaluate(text, Nothing), False)
            Catch
                Return text
            End Try
        End Function

        ''' <summary>The range a name's RefersTo text points at ("Sheet!$A$1:$B$2"; the first area), or Nothing for constants and formulas.</summary>
        Friend Function RangeOfRefersTo(refersTo As String) As RangeClass
            If refersTo Is Nothing Then Return Nothing
            Dim text = refersTo.Trim().TrimStart("="c)
            Dim comma = text.IndexOf(","c)
            If comma > 0 AndAlso Not text.Contains("'") Then text = text.Substring(0, comma)
            Dim sheetName As String = Nothing
            Dim rest = SplitSheet(text, sheetName)
            If sheetName Is Nothing Then Return Nothing
            Dim sheet = SheetList().FirstOrDefault(Function(s) String.Equals(s.Name, sheetName, StringComparison.OrdinalIgnoreCase))
            If sheet Is Nothing Then Return Nothing
            Dim r1, c1, r2, c2 As Integer
            If Not TryParseArea(rest, r1, c1, r2, c2) Then Return Nothing
            Return sheet.Area(r1, c1, r2, c2)
        End Function

        ''' <summary>A sheet name not yet used in this workbook: "Name", else "Name (2)", "Name (3)", ...</summary>
        Friend Function UniqueSheetName(name As String) As String
            Dim existing = New HashSet(Of String)(SheetList().Select(Function(s) s.Name), StringComparer.OrdinalIgnoreCase)
            If Not existing.Contains(name) Then Return name
            Dim baseName = Text.RegularExpressions.Regex.Replace(name, " \([0-9]+\)$", "")
            Dim n = 2
            While existing.Contains(baseName & " (" & n & ")")
                n += 1
            End While
            Return baseName & " (" & n & ")"
        End Function

        ''' <summary>Copies sheets before/after a sheet (of this or another workbook) as Excel does: the copies keep their sheet-local names, and workbook names that refer to a copied sheet come along; the last copy becomes active.</summary>
        Friend Shared Sub CopySheets(sources As IList(Of WorksheetClass), Before As Object, After As Object)
            Dim anchor As WorksheetClass = If(Given(Before), CType(Before, WorksheetClass), If(Given(After), CType(After, WorksheetClass), Nothing))
            Dim target As WorkbookClass
            Dim position As Integer
            If anchor Is Nothing Then
                Dim app = sources(0).Book.App
                Dim xl = New XLWorkbook()
                target = New WorkbookClass(app, xl, Nothing, app.NextBookName())
                position = 1
            Else
                target = anchor.Book
                position = If(Given(Before), anchor.XL.Position, anchor.XL.Position + 1)
            End If
            Dim copies As New List(Of WorksheetClass)
            For Each src In sources
                Dim newName = target.UniqueSheetName(src.Name)
                Dim copiedXl = src.XL.CopyTo(target.XL, newName, position)
                Dim copy = target.SheetOf(copiedXl)
                copy.XL.Visibility = src.XL.Visibility
                copy.XL.TabActive = False
                copy.XL.TabSelected = False
                CopyNames(src, copy)
                copies.Add(copy)
                position += 1
            Next
            If anchor Is Nothing Then
                target.ActiveSheetObj = copies(copies.Count - 1)
                target.App.AddBook(target)
            Else
                target.App.ActivateWorkbook(target)
                copies(copies.Count - 1).Activate()
            End If
        End Sub

        Private Shared Sub CopyNames(src As WorksheetClass, copy As WorksheetClass)
            Dim sameBook = src.Book Is copy.Book
            ' sheet-local names
            For Each dn In src.XL.DefinedNames.ToList()
                Dim refersTo = RetargetRefersTo(dn.RefersTo, src.Name, copy.Name)
                If copy.XL.DefinedNames.Contains(dn.Name) Then copy.XL.DefinedNames.Delete(dn.Name)
                copy.XL.DefinedNames.Add(dn.Name, refersTo)
            Next
            ' workbook names that refer to the copied sheet
            For Each dn In src.Book.XL.DefinedNames.ToList()
                If Not RefersToSheet(dn.RefersTo, src.Name) Then Continue For
                Dim refersTo = RetargetRefersTo(dn.RefersTo, src.Name, copy.Name)
                If Not sameBook AndAlso Not copy.Book.XL.DefinedNames.Contains(dn.Name) Then
                    copy.Book.XL.DefinedNames.Add(dn.Name, refersTo)
                ElseIf Not copy.XL.DefinedNames.Contains(dn.Name) Then
                    copy.XL.DefinedNames.Add(dn.Name, refersTo)
                End If
            Next
        End Sub

        Friend Shared Function RefersToSheet(refersTo As String, sheetName As String) As Boolean
            If refersTo Is Nothing Then Return False
            Dim t = refersTo.TrimStart("="c)
            Return t.StartsWith(sheetName & "!", StringComparison.OrdinalIgnoreCase) OrElse
                   t.StartsWith("'" & sheetName.Replace("'", "''") & "'!", StringComparison.OrdinalIgnoreCase)
        End Function

        Friend Shared Function RetargetRefersTo(refersTo As String, oldSheet As String, newSheet As String) As String
            Dim t = refersTo.TrimStart("="c)
            Dim quotedOld = "'" & oldSheet.Replace("'", "''") & "'!"
            t = Text.RegularExpressions.Regex.Replace(t, Text.RegularExpressions.Regex.Escape(quotedOld), QuoteSheet(newSheet).Replace("$", "$$") & "!", Text.RegularExpressions.RegexOptions.IgnoreCase)
            t = Text.RegularExpressions.Regex.Replace(t, "(?<![A-Za-z0-9_.'])" & Text.RegularExpressions.Regex.Escape(oldSheet & "!"), QuoteSheet(newSheet).Replace("$", "$$") & "!", Text.RegularExpressions.RegexOptions.IgnoreCase)
            Return t
        End Function
    End Class

    Public Class SheetsClass
        Implements Excel.Sheets

        Private ReadOnly book As WorkbookClass

        Friend Sub New(book As WorkbookClass)
            Me.book = book
        End Sub

        ''' <summary>By 1-based tab position or by name.</summary>
        Default Public ReadOnly Property Item(Index As Object) As Object Implements Excel.Sheets._Default
            Get
                If TypeOf Index Is String Then Return book.SheetByName(CStr(Index))
                Dim list = book.SheetList()
                Dim i = Convert.ToInt32(Index, CultureInfo.InvariantCulture)
                If i < 1 OrElse i > list.Count Then Throw New Runtime.InteropServices.COMException("Subscript out of range", &H8002000B)
                Return list(i - 1)
            End Get
        End Property

        Public ReadOnly Property Count As Integer Implements Excel.Sheets.Count
            Get
                Return book.XL.Worksheets.Count
            End Get
        End Property

        Public Function GetEnumerator() As IEnumerator
            Return book.SheetList().GetEnumerator()
        End Function

        ''' <summary>Copies every sheet of the workbook before or after the given sheet.</summary>
        Public Sub Copy(Optional Before As Object = Nothing, Optional After As Object = Nothing) Implements Excel.Sheets.Copy
            WorkbookClass.CopySheets(book.SheetList(), Before, After)
        End Sub

        ''' <summary>Adds a blank worksheet before/after a sheet (default: before the active one) and activates it.</summary>
        Public Function Add(Optional Before As Object = Nothing, Optional After As Object = Nothing, Optional Count As Object = Nothing, Optional Type As Object = Nothing) As Object Implements Excel.Sheets.Add
            ' Count and Type are ignored, so each call adds exactly one blank worksheet. Excel
            ' adds Count sheets and can add the sheet type that Type asks for.
            Dim position As Integer
            If Given(Before) Then
                position = CType(Before, WorksheetClass).XL.Position
            ElseIf Given(After) Then
                position = CType(After, WorksheetClass).XL.Position + 1
            Else
                position = If(book.ActiveSheetObj Is Nothing, 1, book.ActiveSheetObj.XL.Position)
            End If
            Dim n = 1
            While book.SheetList().Any(Function(s) String.Equals(s.Name, "Sheet" & n, StringComparison.OrdinalIgnoreCase))
                n += 1
            End While
            Dim sheet = book.SheetOf(book.XL.Worksheets.Add("Sheet" & n, position))
            sheet.Activate()
            Return sheet
        End Function
    End Class

    Public Class NamesClass
        Implements Excel.Names

        Private ReadOnly book As WorkbookClass
        Private ReadOnly sheet As WorksheetClass

        ''' <summary>Workbook names when sheet is Nothing, else the sheet's local names.</summary>
        Friend Sub New(book As WorkbookClass, sheet As WorksheetClass)
            Me.book = book
            Me.sheet = sheet
        End Sub

        Private ReadOnly Property Store As IXLDefinedNames
            Get
                Return If(sheet Is Nothing, book.XL.DefinedNames, sheet.XL.DefinedNames)
            End Get
        End Property

        Private Function AllNames() As List(Of NameClass)
            Dim list As New List(Of NameClass)
            For Each dn In Store.ToList()
                list.Add(New NameClass(book, sheet, dn))
            Next
            If sheet Is Nothing Then
                For Each ws In book.SheetList()
                    For Each dn In ws.XL.DefinedNames.ToList()
                        list.Add(New NameClass(book, ws, dn))
                    Next
                Next
            End If
            Return list
        End Function

        Public ReadOnly Property Count As Integer
            Get
                Return AllNames().Count
            End Get
        End Property

        ''' <summary>Adds (or replaces) a name. RefersTo is a Range or "=Sheet!$A$1"; RefersToR1C1 "=Sheet!C17" is taken too. "Sheet!Name" on the workbook's Names makes a sheet-local name.</summary>
        Public Function Add(Optional Name As Object = Nothing, Optional RefersTo As Object = Nothing, Optional Visible As Object = Nothing, Optional MacroType As Object = Nothing, Optional ShortcutKey As Object = Nothing, Optional Category As Object = Nothing, Optional NameLocal As Object = Nothing, Optional RefersToLocal As Object = Nothing, Optional CategoryLocal As Object = Nothing, Optional RefersToR1C1 As Object = Nothing, Optional RefersToR1C1Local As Object = Nothing) As Excel.Name Implements Excel.Names.Add
            Dim nameText = CStr(If(Given(Name), Name, NameLocal))
            Dim scopeSheet = sheet
            Dim sheetPart As String = Nothing
            Dim bare = SplitSheet(nameText, sheetPart)
            If sheetPart IsNot Nothing Then
                scopeSheet = book.SheetByName(sheetPart)
                nameText = bare
            End If
            Dim refers = If(Given(RefersTo), RefersTo, RefersToLocal)
            Dim formula As String
            If TypeOf refers Is RangeClass Then
                formula = CType(refers, RangeClass).ExternalAddress()
            ElseIf Given(refers) Then
                formula = CStr(refers).TrimStart("="c)
            Else
                Dim r1c1 = CStr(If(Given(RefersToR1C1), RefersToR1C1, RefersToR1C1Local))
                Dim sheetName As String = Nothing
                Dim area = SplitSheet(r1c1, sheetName)
                Dim r1, c1, r2, c2 As Integer
                If sheetName Is Nothing OrElse Not TryParseR1C1(area, r1, c1, r2, c2) Then Throw Fail("The formula you typed contains an error.")
                formula = QuoteSheet(sheetName) & "!" & AreaAddress(r1, c1, r2, c2)
            End If
            Dim store = If(scopeSheet Is Nothing, book.XL.DefinedNames, scopeSheet.XL.DefinedNames)
            If store.Contains(nameText) Then store.Delete(nameText)
            Dim dn = store.Add(nameText, formula)
            If Given(Visible) Then dn.Visible = CBool(Visible)
            Return New NameClass(book, scopeSheet, dn)
        End Function

        ''' <summary>By name or by 1-based index.</summary>
        Public Function Item(Optional Index As Object = Nothing, Optional IndexLocal As Object = Nothing, Optional RefersTo As Object = Nothing) As Excel.Name Implements Excel.Names.Item
            Dim key = If(Given(Index), Index, IndexLocal)
            Dim all = AllNames()
            If TypeOf key Is String Then
                ' a sheet's own Names also find a local name by its bare name
                If sheet IsNot Nothing AndAlso Not CStr(key).Contains("!") Then key = QuoteSheet(sheet.Name) & "!" & CStr(key)
                Dim found = all.FirstOrDefault(Function(n) String.Equals(n.Name, CStr(key), StringComparison.OrdinalIgnoreCase))
                If found Is Nothing Then Throw Fail("Invalid name: " & CStr(key))
                Return found
            End If
            Dim i = Convert.ToInt32(key)
            If i < 1 OrElse i > all.Count Then Throw New Runtime.InteropServices.COMException("Subscript out of range", &H8002000B)
            Return all(i - 1)
        End Function

        Public Function GetEnumerator() As IEnumerator Implements IEnumerable.GetEnumerator
            Return AllNames().GetEnumerator()
        End Function
    End Class

    Public Class NameClass
        Implements Excel.Name

        Private ReadOnly book As WorkbookClass
        Private ReadOnly sheet As WorksheetClass
        Private ReadOnly dn As IXLDefinedName

        Friend Sub New(book As WorkbookClass, sheet As WorksheetClass, dn As IXLDefinedName)
            Me.book = book
            Me.sheet = sheet
            Me.dn = dn
        End Sub

        ''' <summary>"Name", or "Sheet!Name" for a sheet-local name, as Excel shows it.</summary>
        Public ReadOnly Property Name As String
            Get
                If sheet Is Nothing Then Return dn.Name
                Return QuoteSheet(sheet.Name) & "!" & dn.Name
            End Get
        End Property

        Public Property RefersTo As Object Implements Excel.Name.RefersTo
            Get
                Return "=" & dn.RefersTo
            End Get
            Set(value As Object)
                If TypeOf value Is RangeClass Then
                    dn.SetRefersTo(CType(value, RangeClass).ExternalAddress())
                Else
                    dn.SetRefersTo(CStr(value).TrimStart("="c))
                End If
            End Set
        End Property

        Public Property RefersToLocal As Object Implements Excel.Name.RefersToLocal
            Get
                ' This gives the same non-local text as RefersTo, and the setter takes its value
                ' as non-local text too. Excel's RefersToLocal uses the user's language, function
                ' names and list separators.
                Return RefersTo
            End Get
            Set(value As Object)
                RefersTo = value
            End Set
        End Property

        Public ReadOnly Property RefersToRange As Excel.Range
            Get
                Dim r = book.RangeOfRefersTo(dn.RefersTo)
                If r Is Nothing Then Throw Fail("Application-defined or object-defined error")
                Return r
            End Get
        End Property

        Public Sub Delete() Implements Excel.Name.Delete
            If sheet Is Nothing Then
                book.XL.DefinedNames.Delete(dn.Name)
            Else
                sheet.XL.DefinedNames.Delete(dn.Name)
            End If
        End Sub

        Public Overrides Function ToString() As String
            Return CStr(RefersTo)
        End Function
    End Class

    Public Class DocumentPropertiesClass
        Implements Core.DocumentProperties

        Private ReadOnly book As WorkbookClass

        Friend Sub New(book As WorkbookClass)
            Me.book = book
        End Sub

        ''' <summary>By 1-based index or by name.</summary>
        Default Public ReadOnly Property Item(Index As Object) As Core.DocumentProperty Implements Core.DocumentProperties.Item
            Get
                Dim props = book.XL.CustomProperties.ToList()
                If TypeOf Index Is String Then
                    Dim found = props.FirstOrDefault(Function(p) String.Equals(p.Name, CStr(Index), StringComparison.OrdinalIgnoreCase))
                    If found Is Nothing Then Throw New ArgumentException("Invalid procedure call or argument")
                    Return New DocumentPropertyClass(book, found.Name)
                End If
                Dim i = Convert.ToInt32(Index)
                If i < 1 OrElse i > props.Count Then Throw New ArgumentException("Invalid procedure call or argument")
                Return New DocumentPropertyClass(book, props(i - 1).Name)
            End Get
        End Property

        Public ReadOnly Property Count As Integer Implements Core.DocumentProperties.Count
            Get
                Return book.XL.CustomProperties.Count()
            End Get
        End Property

        Public Function Add(Name As String, LinkToContent As Boolean, Optional Type As Object = Nothing, Optional Value As Object = Nothing, Optional LinkSource As Object = Nothing) As Core.DocumentProperty
            ' LinkToContent, Type and LinkSource are ignored, and Store picks the stored type from
            ' the runtime type of Value. Excel stores the property with the given msoPropertyType
            ' and can link it to content in the workbook.
            DocumentPropertyClass.Store(book, Name, Value)
            Return New DocumentPropertyClass(book, Name)
        End Function

        Public Function GetEnumerator() As IEnumerator
            Return book.XL.CustomProperties.Select(Function(p) New DocumentPropertyClass(book, p.Name)).ToList().GetEnumerator()
        End Function
    End Class

    Public Class DocumentPropertyClass
        Implements Core.DocumentProperty

        Private ReadOnly book As WorkbookClass
        Private propName As String

        Friend Sub New(book As WorkbookClass, name As String)
            Me.book = book
            propName = name
        End Sub

        Public Property Name As String Implements Core.DocumentProperty.Name
            Get
                Return propName
            End Get
            Set(value As String)
                Dim v = Me.Value
                book.XL.CustomProperties.Delete(propName)
                propName = value
                Store(book, propName, v)
            End Set
        End Property

        Public Property Value As Object Implements Core.DocumentProperty.Value
            Get
                Return book.XL.CustomProperty(propName).Value
            End Get
            Set(value As Object)
                book.XL.CustomProperties.Delete(propName)
                Store(book, propName, value)
            End Set
        End Property

        Friend Shared Sub Store(book As WorkbookClass, name As String, value As Object)
            If TypeOf value Is Boolean Then
                book.XL.CustomProperties.Add(name, CBool(value))
            ElseIf TypeOf value Is DateTime Then
                book.XL.CustomProperties.Add(name, CDate(value))
            ElseIf IsNumericValue(value) Then
                book.XL.CustomProperties.Add(name, Convert.ToDouble(value))
            Else
                book.XL.CustomProperties.Add(name, Convert.ToString(value))
            End If
        End Sub

        Public Sub Delete()
            book.XL.CustomProperties.Delete(propName)
        End Sub
    End Class

End Namespace
