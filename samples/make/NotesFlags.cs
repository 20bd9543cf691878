// Notes, validation points and custom validation points in the EWS sample: note sheets A3 (hidden) and
// B2b, their Hidden rows, a B1 row for F with the notes glyph "(", validation points on F, and the
// Custom Validation Points tables (validation points on top, assignments below; "delete" removes a whole row).
using System;
using ClosedXML.Excel;
using static SamplesMake.Program;

namespace SamplesMake
{
    public static class NotesFlags
    {
        /// <summary>
        /// Builds on the Hidden, B1, F and Custom Validation Points sheets already in the workbook,
        /// and adds the two note sheets. Names on F and on the note sheets are scoped to their
        /// sheet, while those on Custom Validation Points are workbook-scoped.
        /// </summary>
        public static void Extend(XLWorkbook wb)
        {
            IXLWorksheet hidden = wb.Worksheet("Hidden");
            // Each call appends one row below the last used cell in Hidden's column A; the last
            // argument becomes that row's index in column E.
            AddHiddenRow(hidden, "A3", "Client queries", 3);
            AddHiddenRow(hidden, "B2b", "Review points (Partner)", 4);

            // NoteSheet returns the sheet it fills, so A3 can be hidden in the same statement; B2b
            // stays visible.
            NoteSheet(wb.AddWorksheet("A3"), "A3 Client queries").Visibility = XLWorksheetVisibility.Hidden;
            NoteSheet(wb.AddWorksheet("B2b"), "B2b Review points (Partner)");

            // B1: a row for F; "(" opens its notes, the count to its right follows Hidden's NotesCount.
            IXLWorksheet b1 = wb.Worksheet("B1");
            b1.Cell("B20").Value = "F";
            b1.Cell("C20").Value = "Bank reconciliation lead sheet";
            IXLCell glyph = b1.Cell("H20");
            glyph.Value = "(";
            glyph.SetHyperlink(new XLHyperlink("'B1'!H20"));
            // Finds the row holding F in Hidden's column B with an exact match (FALSE) and returns
            // the 12th column of B:M, which is column M.
            b1.Cell("I20").FormulaA1 = "VLOOKUP(\"F\",Hidden!$B:$M,12,FALSE)";

            // F: validation points, sections and questions from row 3 of their ranges.
            IXLWorksheet f = wb.Worksheet("F");
            f.Cell("AA1").Value = "Validation sections";
            f.Cell("AA2").Value = "Id";
            f.Cell("AB2").Value = "Heading";
            f.Cell("AC2").Value = "Description";
            f.Cell("AA3").Value = 1;
            f.Cell("AB3").Value = "Bank";
            f.Cell("AC3").Value = "Bank balances and confirmations";
            // The range is two heading rows, then section rows from row 3; rows 4 and 5 are empty
            // room inside the name.
            f.DefinedNames.Add("rRedFlagSections", "'F'!$AA$1:$AC$5");
            f.Cell("AE1").Value = "Validation questions";
            string[] heads = { "Section", "Question", "URL", "Yes message", "No message", "Yes", "No", "Shown" };
            for (int c = 0; c < heads.Length; c++)
                f.Cell(2, 31 + c).Value = heads[c];
            // Both questions belong to section 1 in AA3. Question fills AE to AI only, leaving the
            // Yes, No and Shown columns (AJ to AL) empty.
            Question(f, 3, "Have all bank accounts been confirmed?", "http://127.0.0.1:9/help/bank-confirmations", "N/A", "Request a bank confirmation.");
            Question(f, 4, "Are there unpresented cheques older than six months?", "", "Consider writing them back.", "N/A");
            // Covers the eight heading columns written at 369 and rows 3 to 8 for questions, of
            // which only rows 3 and 4 are filled.
            f.DefinedNames.Add("rRedFlagQuestions", "'F'!$AE$1:$AL$8");

            // Custom Validation Points.
            IXLWorksheet cv = wb.Worksheet("Custom Validation Points");
            cv.Cell("A2").Value = "Heading";
            cv.Cell("B2").Value = "Firm validation points";
            wb.DefinedNames.Add("rCVHeading", "'Custom Validation Points'!$B$2");
            cv.Cell("A3").Value = "Description";
            cv.Cell("B3").Value = "Points the firm checks on these sheets";
            wb.DefinedNames.Add("rCVDescription", "'Custom Validation Points'!$B$3");
            cv.Cell("A5").Value = "No";
            cv.Cell("B5").Value = "Validation point";
            cv.Cell("C5").Value = "URL";
            ValidationPoint(cv, 6, 1, "Has the client signed the bank authority?", "http://127.0.0.1:9/help/bank-authority");
            ValidationPoint(cv, 7, 2, "Has the partner reviewed the cash position?", "");
            Link(cv.Cell("B9")).Value = "Ì add row"; // the tables keep a blank last row that new rows are inserted above; in B: every link reads the cell to its left
            // Each column name runs down to row 8, the blank last row, so a row inserted above it
            // falls inside every name.
            wb.DefinedNames.Add("colValNo", "'Custom Validation Points'!$A$6:$A$8");
            wb.DefinedNames.Add("colValQ", "'Custom Validation Points'!$B$6:$B$8");
            wb.DefinedNames.Add("colValUrl", "'Custom Validation Points'!$C$6:$C$8");
            wb.DefinedNames.Add("CVValidationTableData", "'Custom Validation Points'!$A$6:$C$8");

            cv.Cell("A11").Value = "Sort by";
            cv.Cell("B11").Value = "Sheet";
            wb.DefinedNames.Add("rAssignmentSortSelection", "'Custom Validation Points'!$B$11");
            string[] assHeads = { "Sheet", "No", "Validation point", "Yes", "No" };
            for (int c = 0; c < assHeads.Length; c++)
                cv.Cell(12, 1 + c).Value = assHeads[c];
            cv.Cell("A13").Value = "F";
            cv.Cell("B13").Value = 1;
            cv.Cell("C13").Value = "Has the client signed the bank authority?";
            // Each of rows 13 to 20 gets a link that shows "delete" only while column A names a
            // sheet, so empty rows show nothing.
            for (int r = 13; r <= 20; r++)
                Link(cv.Cell(r, 6)).FormulaA1 = $"IF(A{r}<>\"\",\"delete\",\"\")";
            // Any CVSheets name already in the workbook is removed first, so the new one replaces
            // it on A13:A20.
            wb.DefinedNames.TryGetValue("CVSheets", out IXLDefinedName old);
            if (old != null) wb.DefinedNames.Delete("CVSheets");
            wb.DefinedNames.Add("CVSheets", "'Custom Validation Points'!$A$13:$A$20");
            // All assignment names cover rows 13 to 20; only row 13 holds an assignment, of point
            // 1 to sheet F.
            wb.DefinedNames.Add("colAssSheet", "'Custom Validation Points'!$A$13:$A$20");
            wb.DefinedNames.Add("colAssValNo", "'Custom Validation Points'!$B$13:$B$20");
            wb.DefinedNames.Add("colAssValQ", "'Custom Validation Points'!$C$13:$C$20");
            wb.DefinedNames.Add("colAssYes", "'Custom Validation Points'!$D$13:$D$20");
            wb.DefinedNames.Add("colAssNo", "'Custom Validation Points'!$E$13:$E$20");
            wb.DefinedNames.Add("CVAssignmentTableData", "'Custom Validation Points'!$A$13:$E$20");
        }

        // A note sheet: Tab | Date | Author | Comment | Status from row 5.
        private static IXLWorksheet NoteSheet(IXLWorksheet ws, string title)
        {
            ws.Cell("A1").Value = title;
            // STATUS is scoped to the sheet, so every note sheet can carry its own name with the
            // same text.
            ws.DefinedNames.Add("STATUS", $"'{ws.Name}'!$Z$1");
            string[] heads = { "Tab", "Date", "Author", "Comment", "Status" };
            string[] names = { "TabNameCol", "DateCol", "AuthorCol", "CommentCol", "StatusCol" };
            // Each heading in row 4 gets a column name over rows 5 to 30. For example, c = 3 gives
            // column D and CommentCol = $D$5:$D$30.
            for (int c = 0; c < heads.Length; c++)
            {
                ws.Cell(4, c + 1).Value = heads[c];
                string col = XLHelper.GetColumnLetterFromNumber(c + 1);
                ws.DefinedNames.Add(names[c], $"'{ws.Name}'!${col}$5:${col}$30");
            }
            // Column B, the Date column, shows both date and time.
            ws.Column(2).Style.NumberFormat.Format = "dd/mm/yyyy hh:mm";
            return ws;
        }

        private static void AddHiddenRow(IXLWorksheet hidden, string tab, string title, double index)
        {
            // The new row goes one below the last used cell in column A, so calls made in order
            // stack their rows, with A3's row above B2b's.
            int row = hidden.Column(1).LastCellUsed().Address.RowNumber + 1;
            hidden.Cell(row, 1).Value = tab;
            hidden.Cell(row, 2).Value = tab;
            hidden.Cell(row, 3).Value = title;
            hidden.Cell(row, 4).Value = 1;
            hidden.Cell(row, 5).Value = index;
            hidden.Cell(row, 6).Value = "n/a";
            // Column G gives a link address while column D holds 1, as set just above: for tab B2b
            // the result is "#'B2b'!A1", otherwise "#rc".
            hidden.Cell(row, 7).FormulaA1 = $"IF($D{row}=1,\"#'{tab}'!A1\",\"#rc\")";
            hidden.Cell(row, 8).Value = 0;
            // The file name is the tab name plus .xlsm, e.g. A3.xlsm.
            hidden.Cell(row, 10).Value = tab + ".xlsm";
            hidden.Cell(row, 11).Value = 0;
            hidden.Cell(row, 12).Value = "n/a";
            hidden.Cell(row, 13).Value = 0;
            hidden.Cell(row, 16).Value = 1;
        }

        private static void Question(IXLWorksheet f, int row, string question, string url, string yesMsg, string noMsg)
        {
            f.Cell(row, 31).Value = 1;
            f.Cell(row, 32).Value = question;
            f.Cell(row, 33).Value = url;
            f.Cell(row, 34).Value = yesMsg;
            f.Cell(row, 35).Value = noMsg;
        }

        private static void ValidationPoint(IXLWorksheet cv, int row, int no, string question, string url)
        {
            cv.Cell(row, 1).Value = no;
            cv.Cell(row, 2).Value = question;
            cv.Cell(row, 3).Value = url;
            // Each point's row ends with an assign link in column D, beside its URL.
            Link(cv.Cell(row, 4)).Value = "assign";
        }
    }
}
