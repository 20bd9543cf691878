/*
 * Reads and writes red-flag checklist data kept in named ranges on one worksheet of the add-in's
 * workpaper workbook. The constructor finds the worksheet by name and holds it in WS, and every
 * method works through that reference. GetRedFlagCurrentSections builds the list for the sheet. It
 * may start with a custom section, then adds sections read from rRedFlagSections, each filled by
 * GetQuestionsForSectionCurrent scanning rRedFlagQuestions. SaveRedFlagSection goes the other way,
 * writing yes/no flags from an RFSection back into those question rows. Excel Range objects are
 * released with Marshal.ReleaseComObject inside the loops and again in finally blocks.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.ObjectModel;
using System.Web;
using LorraRex.DocumentProperties;
using System.Windows.Forms;
using static LorraRex.AddinModule;

namespace LorraRex
{
    /// <summary>
    /// Every scan starts at row 3, so the first two rows of each named range are never read or
    /// written. In rRedFlagQuestions the range columns are: 1 section ID, 2 question text, 3 URL, 4
    /// yes message, 5 no message, 6 yes flag, 7 no flag, 8 the ISA240 filter. In rRedFlagSections
    /// they are: 1 ID, 2 heading, 3 description.
    /// </summary>
    public class RedFlagData
    {
        #region [ CONSTRUCTORS ]
        /// <summary>
        /// sheetName must name a sheet in the workbook held by
        /// AddinModule.CurrentInstance.wsWorkpapers. The Sheets collection is needed only for the
        /// lookup, so it is released in finally while the worksheet itself is kept in WS.
        /// </summary>
        public RedFlagData(String sheetName)
            : base()
        {
            var sheets = default(Sheets);
            try
            {
                sheets = AddinModule.CurrentInstance.wsWorkpapers.WB.Sheets;
                WS = sheets[sheetName];
            }
            finally
            {
                if (sheets != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(sheets);
                }
            }
        }
        #endregion

        #region [ DESTRUCTORS ]
        /// <summary>
        /// Releases the worksheet reference taken in the constructor. This runs only when the
        /// garbage collector finalizes the object, not at a point the caller chooses.
        /// </summary>
        ~RedFlagData()
        {
            if (this.WS != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.WS);
            }
        }

        #endregion

        #region [ PROPERTIES ]
        /// <summary>
        /// Set once in the constructor; every method reaches its named ranges through it.
        /// </summary>
        private Worksheet WS { get; set; }
        #endregion

        #region [ METHODS ]
        /// <summary>
        /// A row is matched first by section ID in column 1, then by exact question text in column
        /// 2. A question whose text differs from the sheet is therefore not written.
        /// </summary>
        public void SaveRedFlagSection(RFSection section)
        {
            var rRedFlagQuestions = default(Range);
            var rows = default(Range);
            var cells = default(Range);
            var cell = default(Range);
            var question = default(Range);
            var answer = default(Range);
            var noAnswer = default(Range);

            try
            {

                rRedFlagQuestions = WS.Range["rRedFlagQuestions"];
                cells = rRedFlagQuestions.Cells;
                rows = rRedFlagQuestions.Rows;
                // Column 1 of the range holds the section ID that rows are matched on.
                int column = 1;
                for (int i = 3; i <= rows.Count; i++)
                {
                    cell = cells[i, column];
                    // Value2 is dynamic and Excel returns numbers as double, so a cell holding 4
                    // compares equal to SectionID 4. An empty cell yields null and never matches.
                    if (cell.Value2 == section.SectionID)
                    {
                         question = cell.Offset[0, 1];
                        foreach (RFQuestion rfQuestion in section.Questions)
                        {
                            if (question.Value2 == rfQuestion.Question)
                            {
                                // The question sits in range column 2, so an offset of 4 lands on
                                // column 6. That is the same yes-flag cell
                                // GetQuestionsForSectionCurrent reads as cell.Offset[0, 5];
                                // noAnswer is column 7.
                                answer = question.Offset[0, 4];
                                noAnswer = answer.Offset[0, 1];
                                // YesResponse is checked first, so it wins if both flags are true.
                                // Writing 1 to one cell and null to the other keeps the pair
                                // exclusive. If neither flag is true, both cells keep their
                                // current values.
                                if (rfQuestion.YesResponse == true)
                                {
                                    answer.Value2 = 1;
                                    noAnswer.Value2 = null;
                                }
                                else if (rfQuestion.NoResponse == true)
                                {
                                    noAnswer.Value2 = 1;
                                    answer.Value2 = null;
                                }
                                // Released and nulled on each match, so the finally block only
                                // meets objects left live when an exception breaks out of the
                                // loop.
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(answer);
                                answer = null;
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(noAnswer);
                                noAnswer = null;
                            }
                        }
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(question);
                        question = null;

                    }
                           
                    // Each row's cell is released before the next index reuses the variable.
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cell);
                    cell = null;


                }

            }
            finally
            {
                // Reached on success and on exceptions alike. Any variable still non-null holds a
                // reference the loop did not get to release.
                if (rRedFlagQuestions != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rRedFlagQuestions);
                }

                if (rows != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rows);
                }

                if (cells != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cells);
                }

                if (question != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(question);
                }

                if (cell != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cell);
                }

                if (answer != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(answer);
                }

                if (noAnswer != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(noAnswer);
                }

            }
        }

        /// <summary>
        /// Builds the sections shown for this sheet, with any custom section placed first. The
        /// custom section is loaded only when the hidden sheet returns data for this sheet's name
        /// and HasRedFlags_Custom reports more than zero. It is fetched from the "Custom Validation
        /// Points" sheet by this sheet's type and name.
        /// </summary>
        public ObservableCollection<RFSection> GetRedFlagCurrentSections()
        {
            var redFlagSections = new ObservableCollection<RFSection>();
            EWSBaseSheet eWSBaseSheet = new EWSBaseSheet(WS, false);

            var sheetdata = new SheetData();

            if (AddinModule.CurrentInstance.wsWorkpapers.hiddenSheet.RetrieveSheetData(WS.Name)!= null && eWSBaseSheet.HasRedFlags_Custom() > 0)
            {
                CustomValidationSheet customValidationSheet = new CustomValidationSheet("Custom Validation Points");
                string sheetType = eWSBaseSheet.GetSheetType();
                RFSection customTbSection = customValidationSheet.GetCustomSection(sheetType, WS.Name);
            
                // Marks the section as custom and tags each of its questions with this sheet's
                // name. A custom section with no questions is left out.
                customTbSection.IsCustom = true;
                if (customTbSection.Questions.Count > 0)
                {
                    foreach (var item in customTbSection.Questions)
                    {
                        item.TabName = WS.Name;
                    }
                    redFlagSections.Add(customTbSection);
                }
            }
            
            // Standard sections are added only when HasRedFlags reports more than zero. The result
            // can therefore hold custom sections only, standard sections only, both, or nothing.
            if (eWSBaseSheet.HasRedFlags() > 0)
            {

                foreach (RFSection section in GetSections())
                {
                    redFlagSections.Add(section);
                }
            }


            return redFlagSections;
        }


        /// <summary>
        /// Reads rRedFlagSections from row 3 on and skips rows whose ID cell is empty. Each
        /// section's questions come from a separate full scan of rRedFlagQuestions, so work grows
        /// with sections times question rows. A section with no included questions is not returned.
        /// </summary>
        public ObservableCollection<RFSection> GetSections()
        {
            var rRedFlagSections = default(Range);
            var cell = default(Range);
            var heading = default(Range);
            var description = default(Range);
            var rows = default(Range);
            var cells = default(Range);
            try
            {
                ObservableCollection<RFSection> sections = new ObservableCollection<RFSection>();

                rRedFlagSections = WS.Range["rRedFlagSections"];
                rows = rRedFlagSections.Rows;
                cells = rRedFlagSections.Cells;
                for (int i = 3; i <= rows.Count; i++)
                {
                    cell = cells[i, 1];
                    if (cell.Value2 != null)
                    {
                        var section = new RFSection();
                        // Excel hands back the ID as a double, and Convert.ToInt32 turns 3.0 into
                        // 3. That int is the value GetQuestionsForSectionCurrent compares against.
                        section.SectionID = Convert.ToInt32(cell.Value2);
                        // The heading sits in range column 2, and the description one column
                        // further, in column 3.
                        heading = cell.Offset[0, 1];
                        section.Heading = heading.Value2;
                        description = heading.Offset[0, 1];
                        section.Description = description.Value2;
                        section.Questions = GetQuestionsForSectionCurrent(section.SectionID);
                        if (section.Questions.Count > 0)
                        {
                            sections.Add(section);

                        }
                        // Released per row so the next section's ranges do not pile up live
                        // references.
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(heading);
                        heading = null;
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(description);
                        description = null;

                    }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cell);
                    cell = null;
                }
                return sections;
            }
            finally
            {
                if (rRedFlagSections != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rRedFlagSections);
                }
                if (cell != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cell);
                }
                if (heading != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(heading);
                }
                if (description != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(description);
                }
                if (rows != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rows);
                }
                if (cells != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cells);
                }
            }

        }

        /// <summary>
        /// Returns, in sheet order, the questions whose column 1 equals SectionID, reading each
        /// row's text, URL, messages and answer flags.
        /// </summary>
        public ObservableCollection<RFQuestion> GetQuestionsForSectionCurrent(int SectionID)
        {
           
            var rRedFlagQuestions = default(Range);
            var cell = default(Range);
            var question = default(Range);
            var urlValue = default(Range);
            var messageYes = default(Range);
            var messageNo = default(Range);
            var answer = default(Range);
            var noAnswer = default(Range);
            var ISA240Disabled = default(Range);
            var rows = default(Range);
            var cells = default(Range);
            try
            {
                ObservableCollection<RFQuestion> questions = new ObservableCollection<RFQuestion>();
                rRedFlagQuestions = WS.Range["rRedFlagQuestions"];
                rows = rRedFlagQuestions.Rows;
                cells = rRedFlagQuestions.Cells;
                for (int i = 3; i <= rows.Count; i++)
                {
                    cell = cells[i, 1];
                    if (cell.Value2 == SectionID)
                    {
                        // Column 8 acts as a filter: a row is kept when it is empty or holds 1. A
                        // value such as 0 or 2 leaves the question out.
                        ISA240Disabled = cell.Offset[0, 7];
                        if (ISA240Disabled.Value2 == null || ISA240Disabled.Value2 == 1)
                        {
                            // Offsets 1 through 6 from the ID cell map to range columns 2 through
                            // 7, matching the layout SaveRedFlagSection writes to.
                            question = cell.Offset[0, 1];
                            urlValue = cell.Offset[0, 2];
                            messageYes = cell.Offset[0, 3];
                            messageNo = cell.Offset[0, 4];
                            answer = cell.Offset[0, 5];
                            noAnswer = cell.Offset[0, 6];
                            var questionData = new RFQuestion();
                            questionData.SectionID = Convert.ToInt32(cell.Value2);
                            questionData.Question = question.Value2;
                            questionData.URL = urlValue.Value2;
                            questionData.YesMessage = messageYes.Value2;
                            questionData.NoMessage = messageNo.Value2;
                            // A flag is set only when its cell is non-empty. It is true only when
                            // Functions.CellValueToInt gives 1; an empty cell leaves the
                            // RFQuestion default in place.
                            if (answer.Value2 != null)
                            {
                                questionData.YesResponse = ((Functions.CellValueToInt(answer.Value2) == 1) ? true : false);
                            }
                            if (noAnswer.Value2 != null)
                            {
                                questionData.NoResponse = ((Functions.CellValueToInt(noAnswer.Value2) == 1) ? true : false);
                            }
                            questions.Add(questionData);
                            // Each kept row's ranges are released and nulled so the finally block
                            // only handles what an exception left behind.
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(question);
                            question = null;
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(urlValue);
                            urlValue = null;
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(messageYes);
                            messageYes = null;
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(messageNo);
                            messageNo = null;
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(answer);
                            answer = null;
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(noAnswer);
                            noAnswer = null;

                        }

                    }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cell);
                    cell = null;

                }
                return questions;
            }
            finally
            {
                // Reached on both return and exception, releasing whatever references the loop
                // still held.
                if (rRedFlagQuestions != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rRedFlagQuestions);
                }
                if (cell != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cell);
                }
                if (question != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(question);
                }
                if (urlValue != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(urlValue);
                }
                if (messageYes != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(messageYes);
                }
                if (messageNo != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(messageNo);
                }
                if (answer != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(answer);
                }
                if (noAnswer != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(noAnswer);
                }
                if (ISA240Disabled != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(ISA240Disabled);
                }
                if (rows != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rows);
                }
                if (cells != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cells);
                }
            }
        }
        #endregion

    }
}
