/*
 * Backs the notes pane by collecting the notes for one worksheet from whichever of the A3, B2a,
 * B2b, B2c and CF note sheets exist, and by exposing commands to add a note and to jump to one.
 * RetrieveNotes records CurrentSheet, sets PanelTitle and rebuilds Notes, and SaveNote then relies
 * on CurrentSheet to file the new note and to update its count. Each note sheet is read or written
 * through a NotesSheet built from the note sheet name and the source sheet name. Workbook helpers
 * are reached through the shared add-in instance. Every property setter raises PropertyChanged
 * only when the value actually differs, so bound views refresh once per real change.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Microsoft.Office.Interop.Excel;
using System.Windows.Input;
using System.Windows.Forms;
using System.Windows.Threading;
using System.Deployment.Application;
using System.Collections.Generic;
using System.Linq;

namespace LorraRex
{
    public class NotesVM : INotifyPropertyChanged
    {
        private ObservableCollection<Note> notes;
        private Note selectedItem;
        private ICommand goToNote;
        private string panelTitle = "";
        /// <summary>
        /// Starts empty, so the save command stays disabled until the user picks a query type.
        /// </summary>
        string newQueryType = "";
        List<string> queryTypes;
        string newNote = "";
        string newAuthor;
        ICommand saveNote;

        public NotesVM()
        {
            SetQueryTypes();
            // The author defaults to the Excel user name, so only a query type and some note text
            // are needed before saving.
            newAuthor = AddinModule.CurrentInstance.ExcelApp.UserName;
        }
        /// <summary>
        /// Set by RetrieveNotes; SaveNote and GetNotesCountFormula use it as the sheet the note
        /// refers to.
        /// </summary>
        public string CurrentSheet { get; set; }
        public bool UnresolvedOnly { get; set; }
        public string QuerySheet { get; set; }

        /// <summary>
        /// The text before the first space in each entry is the note sheet name, and SaveNote cuts
        /// it out. For example, "B2b Review points (Partner)" yields "B2b".
        /// </summary>
        public void SetQueryTypes()
        {
            QueryTypes = new List<string>
            {
                "A3 Client query",
                "B2a Review points",
                "B2b Review points (Partner)",
                "B2c Review points (Director)",
                "CF Items to carry forward"
            };
        }

        public ICommand SaveNoteCommand
        {
            get
            {
                // Built once and cached. It can run only when the author, query type and note text
                // all differ from the empty string.
                if (saveNote == null)
                    saveNote = new RelayCommand(param => this.SaveNote(), param => (newAuthor != string.Empty && newQueryType != string.Empty && newNote != string.Empty));

                return saveNote;
            }
        }

        public string NewNote
        {
            get
            {
                return newNote;
            }
            set
            {
                if (value != newNote)
                {
                    newNote = value;
                    NotifyPropertyChanged("NewNote");
                }
            }
        }

        public string NewAuthor
        {
            get
            {
                return newAuthor;
            }
            set
            {
                if (value != newAuthor)
                {
                    newAuthor = value;
                    NotifyPropertyChanged("NewAuthor");
                }
            }
        }

        public List<string> QueryTypes
        {
            get
            {
                return queryTypes;
            }
            set
            {
                if (value != queryTypes)
                {
                    queryTypes = value;
                    NotifyPropertyChanged("QueryTypes");
                }
            }
        }
        
        public string NewQueryType
        {
            get
            {
                return newQueryType;
            }
            set
            {
                if (value != newQueryType)
                {
                    newQueryType = value;
                    NotifyPropertyChanged("NewQueryType");
                }
            }
        }

        public string PanelTitle
        {
            get 
            { 
                return panelTitle; 
            }
            set 
            {
                if (value != panelTitle)
                {
                    panelTitle = value;
                    NotifyPropertyChanged("PanelTitle");
                }
            }
        }

        public ICommand GoToNoteCommand
        {
            get
            {
                // Always enabled; GoToNote itself does nothing when no note is selected.
                if (goToNote == null)
                    goToNote = new RelayCommand(param => this.GoToNote(), param => true);

                return goToNote;
            }
        }

        public ObservableCollection<Note> Notes
        {
            get
            {
                return notes;
            }
            set
            {
                if (value != notes)
                {
                    notes = value;
                    NotifyPropertyChanged("Notes");
                }
            }
        }

        public Note SelectedItem
        {
            get
            {
                return selectedItem;
            }
            set
            {
                if (value != selectedItem)
                {
                    selectedItem = value;
                    NotifyPropertyChanged("SelectedItem");
                }
            }
        }

        /// <summary>
        /// noteType filters which note sheets are read. "" reads all five, "Query" reads only A3,
        /// and "Review" reads only B2a, B2b and B2c. When unresolvedOnly is true, resolved notes
        /// are dropped. The startup path shows a placeholder instead, leaving CurrentSheet and the
        /// title unchanged.
        /// </summary>
        public void RetrieveNotes(string sheetName, bool startup = false, string noteType = "", bool unresolvedOnly = false)
        {
            EWSWorkpapers ewsWorkpapers = (EWSWorkpapers)AddinModule.CurrentInstance.wsWorkpapers;
            if (startup)
            {
                AddStartupNote();
                return;
            }
            try
            {
                // Recorded before any sheet is read, so SaveNote targets this sheet even if
                // reading later fails.
                CurrentSheet = sheetName;
                UnresolvedOnly = unresolvedOnly;
                SetPanelTitle(sheetName);
                List<Note> notesCollection = new List<Note>();

                //is the notes sheet open?
                if (noteType == "" || noteType == "Query")
                {
                    if (ewsWorkpapers.CheckIfSheetExists("A3"))
                    {
                        List<Note> notes = GetNotesForSheet("A3", sheetName);
                        // GetNotesForSheet returns null after logging a failure, so one unreadable
                        // note sheet is skipped while the others still load.
                        if (notes != null)
                            notesCollection.AddRange(notes);
                    }
                }
                if (noteType == "" || noteType == "Review")
                {
                    if (ewsWorkpapers.CheckIfSheetExists("B2a"))
                    {
                        List<Note> notes = GetNotesForSheet("B2a", sheetName);
                        if (notes != null)
                            notesCollection.AddRange(notes);
                    }
                    if (ewsWorkpapers.CheckIfSheetExists("B2b"))
                    {
                        List<Note> notes = GetNotesForSheet("B2b", sheetName);
                        if (notes != null)
                            notesCollection.AddRange(notes);
                    }
                    if (ewsWorkpapers.CheckIfSheetExists("B2c"))
                    {
                        List<Note> notes = GetNotesForSheet("B2c", sheetName);
                        if (notes != null)
                            notesCollection.AddRange(notes);
                    }
                }
                // CF is read only when no filter is given. For example, noteType "Review" yields
                // notes from B2a, B2b and B2c only.
                if (ewsWorkpapers.CheckIfSheetExists("CF") && noteType == "")
                {
                    List<Note> notes = GetNotesForSheet("CF", sheetName);
                    if (notes != null)
                        notesCollection.AddRange(notes);
                }
                // A fresh collection is assigned rather than the old one cleared, so the setter
                // raises a Notes change and the view rebinds to the whole list.
                Notes = new ObservableCollection<Note>();
                foreach (Note note in notesCollection)
                {
                    // With unresolvedOnly false, every note passes; with it true, only notes whose
                    // isResolved is false are kept.
                    if (!note.isResolved || !unresolvedOnly)
                        Notes.Add(note);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown; if the failure comes before Notes is
                // replaced, the previous list stays on screen.
                new ErrorLog(ex);
            }
           
        }
    
        /// <summary>
        /// Shows a single placeholder row with blank-space fields and the current time, so the list
        /// is not empty before any sheet has been loaded.
        /// </summary>
        public void AddStartupNote()
        {
            Notes = new ObservableCollection<Note>();
            Note note = new Note();
            note.Author = " ";
            note.isResolved = false;
            note.NoteDate = System.DateTime.Now.ToString();
            note.NoteText = " ";
            note.QuerySheet = " ";
            note.QueryType = " ";
            note.RefSheet = " ";
            note.Status = " ";
            Notes.Add(note);
        }

        /// <summary>
        /// Returns null instead of throwing, so callers must check the result before using it.
        /// </summary>
        public List<Note> GetNotesForSheet(string NotesSheet, string SourceSheet)
        {
            try
            {
                LorraRex.NotesSheet ns = new LorraRex.NotesSheet(NotesSheet, SourceSheet);

                return ns.RetrieveNotes();
            }
            catch (Exception ex)
            {
                new ErrorLog(ex);
                return null;
            }
        }

        /// <summary>
        /// Opens the note sheet named in the selected note, adding it through AddSheet when
        /// CheckIfSheetVisible returns 0 or -1. It then selects that sheet and the note's cell. The
        /// sheet is selected first because Excel can only select a range on the active sheet.
        /// </summary>
        public void GoToNote()
        {
            EWSWorkpapers ewsWorkpapers = (EWSWorkpapers)AddinModule.CurrentInstance.wsWorkpapers;
            Sheets sheets = null;
            Worksheet refSheet = null;
            Range refRange = null;
            try
            {
                if (SelectedItem != null)
                {
                    sheets = ewsWorkpapers.WB.Sheets;
                    String sheetToGoTo = SelectedItem.QuerySheet;
                    String cell = SelectedItem.CellAddress;

                    // Values 0 and -1 both lead to AddSheet; any other value means the sheet is
                    // selected as it is.
                    int visible = ewsWorkpapers.CheckIfSheetVisible(sheetToGoTo);
                    if ((visible == 0) || (visible == -1))
                        ewsWorkpapers.AddSheet(sheetToGoTo, "");
                    refSheet = (Worksheet)sheets[sheetToGoTo];
                    refSheet.Select(Type.Missing);
                    refRange = refSheet.Range[cell];
                    refRange.Select();
                }
            }
            catch (Exception ex)
            {
                ErrorMessage errEmail = new ErrorMessage($"An error has occurred while trying to go to this note. { ErrorMessages.ContactSupport }", ex.Message);
                errEmail.ShowDialog();
                new ErrorLog(ex);
            }
            finally
            {
                // The COM references are released in finally, so they are freed whether the jump
                // succeeded or failed.
                if (sheets != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(sheets);
                if (refSheet != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(refSheet);
                if (refRange != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(refRange);
            }
        }

        /// <summary>
        /// The title is built as "SheetTitle (SheetName)". For example, stored title "Bank" for
        /// sheet "C1" gives "Bank (C1)". The title is empty when no data is stored for the sheet.
        /// </summary>
        public void SetPanelTitle(string SheetName)
        {
            EWSWorkpapers ewsWorkpapers = (EWSWorkpapers)AddinModule.CurrentInstance.wsWorkpapers;
            try
            {
                SheetData data = ewsWorkpapers.hiddenSheet.RetrieveSheetData(SheetName);
                if (data == null)
                    PanelTitle = "";
                else
                    PanelTitle = string.Format("{0} ({1})", data.SheetTitle, SheetName);
            }
            catch (Exception ex)
            {
                new ErrorLog(ex);
            }
        }

        /// <summary>
        /// Screen updating is switched off while the note is built and appended through NotesSheet.
        /// The view then returns to the starting sheet, and the stored NotesCount formula and the
        /// notes list and ribbon are refreshed. Screen updating is always turned back on in
        /// finally.
        /// </summary>
        public void SaveNote()
        {
            Microsoft.Office.Interop.Excel._Application excel = AddinModule.CurrentInstance.ExcelApp;
            EWSWorkpapers ewsWorkpapers = (EWSWorkpapers)AddinModule.CurrentInstance.wsWorkpapers;
            Worksheet xlWorksheet = null;
            try
            {
                Functions.Events_ScreenUpdating(false);
                xlWorksheet = (Worksheet)excel.ActiveSheet;
                // Captured before the note sheet is added or written, because those steps can
                // change the active sheet; it decides where the user is returned to.
                bool gotoB1 = xlWorksheet.Name == "B1";
                Note note = new Note();
                note.Author = NewAuthor;
                note.NoteText = NewNote;
                note.Status = "Open";
                // For example, "A3 Client query" gives note sheet "A3".
                note.QuerySheet = NewQueryType.Substring(0, NewQueryType.IndexOf(" "));
                note.RefSheet = CurrentSheet;
                int visible = ewsWorkpapers.CheckIfSheetVisible(note.QuerySheet);
                // Ensures the note sheet is present and visible before NotesSheet writes to it.
                if ((visible == 0) || (visible == -1))
                    ewsWorkpapers.AddSheet(note.QuerySheet, "");
                NotesSheet ns = new NotesSheet(note.QuerySheet, CurrentSheet);
                ns.AddNote(note);
                // Only the note text is cleared; the author and query type are kept for the next
                // note.
                ClearNoteFields();
                if (gotoB1)
                    ewsWorkpapers.NavigateToSheet("B1");
                else
                    ewsWorkpapers.NavigateToSheet(CurrentSheet);
                SheetData sheetData = new SheetData();
                //update notes count
                string notesCountFormula = GetNotesCountFormula(CurrentSheet);
                // The formula is empty when no note sheets exist, and the stored count is then
                // left as it was.
                if (notesCountFormula != string.Empty)
                    ewsWorkpapers.hiddenSheet.SetSheetData<string>(CurrentSheet, "NotesCount", notesCountFormula, true);
                sheetData = ewsWorkpapers.hiddenSheet.RetrieveSheetData(CurrentSheet);
                ewsWorkpapers.ewsEvents.RefreshNotes(CurrentSheet);
                ewsWorkpapers.thisRibbon.CheckRibbon(CurrentSheet);
            }
            catch (Exception ex)
            {
                ErrorMessage errEmail = new ErrorMessage("An error has occurred while trying to save this note. " + ErrorMessages.ContactSupport, ex.Message);
                errEmail.ShowDialog();
                new ErrorLog(ex);
            }
            finally
            {
                // Runs even after a failure, so Excel never stays with screen updating off.
                Functions.Events_ScreenUpdating(true);
                if (xlWorksheet != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(xlWorksheet);
            }
        }

        /// <summary>
        /// Builds one Excel formula that adds a COUNTIF over each existing note sheet's TabNameCol
        /// for this sheet name. Each term is wrapped in IFERROR so an error counts as 0. For
        /// example, with A3 and B2a present and sheet "C1", the result is
        /// =IFERROR(COUNTIF(A3!TabNameCol,"=C1"),0) + IFERROR(COUNTIF(B2a!TabNameCol,"=C1"),0). The
        /// result is "" when no note sheet exists.
        /// </summary>
        public string GetNotesCountFormula(string sheetName)
        {
            EWSWorkpapers ewsWorkpapers = (EWSWorkpapers)AddinModule.CurrentInstance.wsWorkpapers;
            String formula = "";
            if (ewsWorkpapers.CheckIfSheetExists("A3"))
                formula = string.Format("=IFERROR(COUNTIF(A3!TabNameCol,\"={0}\"),0)", sheetName);
            if (ewsWorkpapers.CheckIfSheetExists("B2a"))
            {
                // The first term present gets the leading "=", and every later term is joined with
                // " + ".
                formula = formula == "" ? "=" : formula + " + ";
                formula = formula + string.Format("IFERROR(COUNTIF(B2a!TabNameCol,\"={0}\"),0)", sheetName);
            }
            if (ewsWorkpapers.CheckIfSheetExists("B2b"))
            {
                formula = formula == "" ? "=" : formula + " + ";
                formula = formula + string.Format("IFERROR(COUNTIF(B2b!TabNameCol,\"={0}\"),0)", sheetName);
            }
            if (ewsWorkpapers.CheckIfSheetExists("B2c"))
            {
                formula = formula == "" ? "=" : formula + " + ";
                formula = formula + string.Format("IFERROR(COUNTIF(B2c!TabNameCol,\"={0}\"),0)", sheetName);
            }
            if (ewsWorkpapers.CheckIfSheetExists("CF"))
            {
                formula = formula == "" ? "=" : formula + " + ";
                formula = formula + string.Format("IFERROR(COUNTIF(CF!TabNameCol,\"={0}\"),0)", sheetName);
            }
            return formula;
        }

        public void ClearNoteFields()
        {
            // The field is reset through the property, so the bound text box clears too.
            NewNote = "";
        }

        public event PropertyChangedEventHandler PropertyChanged;
        // This method is called by the Set accessor of each property.
        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
