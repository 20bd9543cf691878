/*
 * Reads and writes note rows on an Excel worksheet whose named range "TabNameCol" holds the sheet
 * name each note refers to. The constructors resolve the named column ranges once. RetrieveNotes
 * then scans TabNameCol for rows matching RefSheet and builds a Note from each one through
 * GetNote, while AddNote writes a new row after the last used one. When a Date, Author, Comment or
 * Status named range is absent, its cell is taken one to four columns right of the tab cell. Range
 * objects are released with Marshal.ReleaseComObject once each method is done with them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;

namespace LorraRex
{
    public class NotesSheet : EWSBaseSheet
    {

        #region Constructors

        public NotesSheet(Worksheet pWS, string refSheet)
            : base(pWS, false)
        {
            SetRanges();
            this.RefSheet = refSheet;
        }

        public NotesSheet(string SheetName, string refSheet)
            : base(SheetName)
        {
            SetRanges();
            this.RefSheet = refSheet;
        }

        /// <summary>
        /// Releases the column ranges kept for the object's lifetime; it runs on the finalizer
        /// thread when the garbage collector collects the instance.
        /// </summary>
        ~NotesSheet()
        {
            if (TabNameCol != null) { Marshal.ReleaseComObject(TabNameCol); }
            if (DateCol != null) { Marshal.ReleaseComObject(DateCol); }
            if (AuthorCol != null) { Marshal.ReleaseComObject(AuthorCol); }
            if (CommentCol != null) { Marshal.ReleaseComObject(CommentCol); }
            if (StatusCol != null) { Marshal.ReleaseComObject(StatusCol); }
        }

        #endregion

        #region Properties

        public Microsoft.Office.Interop.Excel.Range TabNameCol { get; set; }
        public Microsoft.Office.Interop.Excel.Range DateCol { get; set; }
        public Microsoft.Office.Interop.Excel.Range AuthorCol { get; set; }
        public Microsoft.Office.Interop.Excel.Range CommentCol { get; set; }
        public Microsoft.Office.Interop.Excel.Range StatusCol { get; set; }

        public string RefSheet { get; set; }

        #endregion
        #region Methods
        /// <summary>
        /// A missing "TabNameCol" throws, and the empty catch then leaves every column property
        /// null. A null optional column makes GetNote and AddNote use the fixed offset instead.
        /// </summary>
        private void SetRanges()
        {
            try
            {
                this.TabNameCol = this.WS.Range["TabNameCol"];

                this.DateCol = RangeExists("DateCol") ? this.WS.Range["DateCol"] : null;
                this.AuthorCol = RangeExists("AuthorCol") ? this.WS.Range["AuthorCol"] : null;
                this.CommentCol = RangeExists("CommentCol") ? this.WS.Range["CommentCol"] : null;
                this.StatusCol = RangeExists("StatusCol") ? this.WS.Range["StatusCol"] : null;
            }
            catch { }
        }

        public List<Note> RetrieveNotes()
        {
            List<Note> noteList = new List<Note>();

            // Excel range indexing is 1-based and Count is the number of cells in the named range,
            // so each cell is visited once.
            for (int row = 1; row <= this.TabNameCol.Count; row++)
            {
                Range rgTab = this.TabNameCol[row];
                // The match is exact, case-sensitive string equality on the cell's value text, and
                // empty cells are skipped.
                if (rgTab.Value2 != null && rgTab.Value2.ToString() == RefSheet)
                {
                    Note note = GetNote(rgTab);
                    // GetNote returns null on any failure, so such rows are dropped without
                    // notice.
                    if (note != null) { noteList.Add(note); }
                }
                if (rgTab != null) { Marshal.ReleaseComObject(rgTab); }
            }

            return noteList;
        }

        /// <summary>
        /// Looking up an unknown name throws, so a throw is read as "not defined". The probe range
        /// is released either way, and the caller looks the name up again.
        /// </summary>
        private bool RangeExists(string rgName)
        {
            Range rg = null;
            try
            {
                rg = this.WS.Range[rgName];
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                if (rg != null) { Marshal.ReleaseComObject(rg); }
            }
        }

        private Note GetNote(Range rgTab)
        {
            Range rgDate = null, rgAuthor = null, rgComment = null, rgStatus = null;
            try
            {
                // For a tab cell at B7 with no DateCol name, the date cell is C7; with DateCol
                // defined, it is that column on row 7.
                rgDate = this.DateCol == null ? rgTab.Offset[0, 1] : this.WS.Cells[rgTab.Row, this.DateCol.Column];
                rgAuthor = this.AuthorCol == null ? rgTab.Offset[0, 2] : this.WS.Cells[rgTab.Row, this.AuthorCol.Column];
                rgComment = this.CommentCol == null ? rgTab.Offset[0, 3] : this.WS.Cells[rgTab.Row, this.CommentCol.Column];
                rgStatus = this.StatusCol == null ? rgTab.Offset[0, 4] : this.WS.Cells[rgTab.Row, this.StatusCol.Column];

                Note note = new Note();

                note.QuerySheet = this.WS.Name;
                // The type comes from this worksheet's own name, not from RefSheet.
                note.QueryType = GetQueryType(this.WS.Name);
                // With no arguments the address is absolute A1 style, for example "$B$7".
                note.CellAddress = rgTab.get_Address();
                note.NoteDate = rgDate.Value2 != null ? DateConverter.GetDateStringFromExcelString(rgDate.Value2.ToString()) : string.Empty;
                note.Author = rgAuthor.Value2 != null ? rgAuthor.Value2.ToString() : string.Empty;
                note.NoteText = rgComment.Value2 != null ? rgComment.Value2.ToString() : string.Empty;
                note.Status = rgStatus.Value2 != null ? rgStatus.Value2.ToString() : string.Empty;
                // Only the exact text "Resolved" counts; "resolved" does not.
                note.isResolved = (note.Status == "Resolved" ? true : false);

                return note;
            }
            catch
            {
                return null;
            }
            finally
            {
                if (rgDate != null) { Marshal.ReleaseComObject(rgDate); }
                if (rgAuthor != null) { Marshal.ReleaseComObject(rgAuthor); }
                if (rgComment != null) { Marshal.ReleaseComObject(rgComment); }
                if (rgStatus != null) { Marshal.ReleaseComObject(rgStatus); }
            }
        }

        public string GetQueryType(string tabname)
        {
            switch (tabname)
            {
                case "A3":
                    return "Client Query";
                case "CF":
                    return "Carry Forward";

                default:
                    return "Review Note";
            }
        }

        public void AddNote(Note note)
        {
            Range rg = null;
            Range rgTab = null;
            Range newCellTab = null, newCellDate = null, newCellAuthor = null, newCellComment = null, newCellStatus = null;
            Range rngCells = null;

            try
            {
                rgTab = this.WS.Range["TabNameCol"];
                // Type.Missing keeps the row count and widens the range to five columns, covering
                // the tab cell plus the four default offset columns.
                rg = rgTab.Resize[Type.Missing, 5];
                double lastUsedRow = GetLastUsedRowInRange(rg.get_Address(), 0, 0);

                // Zero means no used row was found, so the note goes on the first row of
                // TabNameCol; if that row is 5, lastUsedRow becomes 4 and newRow 5.
                if (lastUsedRow == 0)
                { lastUsedRow = GetFirstRowInRange("TabNameCol") - 1; }

                double newRow = lastUsedRow + 1;
                double lastRow = GetLastRowInRange("TabNameCol");

                // With lastRow 20, a newRow of 19 or more lifts protection, calls CopyAndInsertRow
                // on row 20 and reprotects before writing.
                if (newRow >= lastRow - 1)
                {
                    SheetProtect sp = new SheetProtect(this);
                    sp.CheckProtection();
                    CopyAndInsertRow(lastRow, lastRow);
                    sp.Reprotect(false);
                }

                rngCells = this.WS.Cells;
                newCellTab = rngCells[newRow, this.TabNameCol.Column];
                newCellDate = this.DateCol == null ? newCellTab.Offset[0, 1] : this.WS.Cells[newCellTab.Row, this.DateCol.Column];
                newCellAuthor = this.AuthorCol == null ? newCellTab.Offset[0, 2] : this.WS.Cells[newCellTab.Row, this.AuthorCol.Column];
                newCellComment = this.CommentCol == null ? newCellTab.Offset[0, 3] : this.WS.Cells[newCellTab.Row, this.CommentCol.Column];
                newCellStatus = this.StatusCol == null ? newCellTab.Offset[0, 4] : this.WS.Cells[newCellTab.Row, this.StatusCol.Column];

                // Builds a link to A1 of the referenced sheet. Single quotes are doubled only in
                // the sheet reference, so "Bob's" gives #'Bob''s'!A1 while the shown text stays
                // Bob's.
                newCellTab.Formula = string.Format("=HYPERLINK(\"#'{1}'!A1\",\"{0}\")", note.RefSheet, note.RefSheet.Replace("'", "''"));
                // The current local time is stored as an Excel serial number.
                newCellDate.Value2 = DateTime.Now.ToOADate();
                newCellAuthor.Value2 = note.Author;
                newCellComment.Value2 = note.NoteText;
                newCellStatus.Value2 = note.Status;
            }
            finally
            {
                // AddNote has no catch, so any failure reaches the caller after these releases.
                if (rg != null) { Marshal.ReleaseComObject(rg); }
                if (rgTab != null) { Marshal.ReleaseComObject(rgTab); }
                if (newCellTab != null) { Marshal.ReleaseComObject(newCellTab); }
                if (newCellDate != null) { Marshal.ReleaseComObject(newCellDate); }
                if (newCellAuthor != null) { Marshal.ReleaseComObject(newCellAuthor); }
                if (newCellComment != null) { Marshal.ReleaseComObject(newCellComment); }
                if (newCellStatus != null) { Marshal.ReleaseComObject(newCellStatus); }
                if (rngCells != null) { Marshal.ReleaseComObject(rngCells); }
            }

        }

        #endregion
    }
}
