/*
 * Holds plain data for one worksheet entry, declares two empty Link subclasses, and provides a
 * helper that copies one named-range value from a source sheet to a target sheet. The copy is made
 * only when the target cell is empty, holds one of the two toggle marks, or CheckCellProtection
 * returns false for it.
 */
using System;

namespace LorraRex
{
    /// <summary>
    /// Each property reads and writes its field directly with no checks; the nullable ints can hold
    /// no value at all, separate from zero.
    /// </summary>
    public class SheetData
    {
        #region Members

        private string sheetType;

        private string tabName;

        private string sheetTitle;

        private int   onOff;

        private double  index;

        private string section;

        private int multiSheet;

        private int? sheetCount;

        private string fileName;

        private string hyperlink;

        private int? journal;

        private string b1Section;

        private string wPBalRange;

        private int? notesCount;

        private int? redFlagNew;

        private int? redFlagSaved;

        private string reviewStatus;

        private int sheetStatus;

        #endregion

        #region Properties

        public int SheetStatus
        {
            get { return sheetStatus; }
            set { sheetStatus = value; }
        }
        public string ReviewStatus
        {
            get { return reviewStatus; }
            set { reviewStatus = value; }
        }
        public string SheetType
        {
            get {return sheetType;}
            set {sheetType = value;}
        }
        public string TabName
        {
            get {return tabName;}
            set {tabName = value;}
        }
        public string SheetTitle
        {
            get {return sheetTitle;}
            set {sheetTitle = value;}
        }
        public int OnOff
        {
            get {return onOff;}
            set {onOff = value;}
        }
        public double Index
        {
            get {return index;}
            set {index = value;}
        }
        public string Section
        {
            get {return section;}
            set {section = value;}
        }
        public string Hyperlink
        {
            get { return hyperlink; }
            set { hyperlink = value; }
        }
        public int MultiSheet
        {
            get {return multiSheet;}
            set {multiSheet = value;}
        }
        public int? SheetCount
        {
            get { return sheetCount; }
            set { sheetCount = value; }
        }
        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }
        public int? Journal
        {
            get { return journal; }
            set { journal = value; }
        }
        public string B1Section
        {
            get { return b1Section; }
            set { b1Section = value; }
        }
        public string WPBalRange
        {
            get { return wPBalRange; }
            set { wPBalRange = value; }
        }
        public int? NotesCount
        {
            get { return notesCount; }
            set { notesCount = value; }
        }
        public int? RedFlagNew
        {
            get { return redFlagNew; }
            set { redFlagNew = value; }
        }
        public int? RedFlagSaved
        {
            get { return redFlagSaved; }
            set { redFlagSaved = value; }
        }

        #endregion
    }

    /// <summary>
    /// Adds nothing to Link; it exists only as a distinct type.
    /// </summary>
    public class SheetLink : Link
    {

    }
    public class WebLink :Link
    {
    }


    /// <summary>
    /// Both Target and Source must be set before ImportSetting is called.
    /// </summary>
    public class SingleSettingImport
    {
        public EWSBaseSheet Target { get; set; }
        public EWSBaseSheet Source { get; set; }

        /// <summary>
        /// Reads the named value from Source and writes it to Target only when the existing target
        /// value is blank, "£" or "R", or when CheckCellProtection on the target returns false.
        /// </summary>
        public void ImportSetting(string RangeName)
        {
            // Any exception, including a null Source or Target or a missing range name, is caught
            // and dropped, so a failed copy leaves the target unchanged with no message.
            try
            {
                string inputValue = Source.GetRangeValue(RangeName);
                string currentVal = Target.GetRangeValue(RangeName);
                if ((currentVal == "" || currentVal == "£" || currentVal == "R") || (!Target.CheckCellProtection(RangeName)))
                    Target.SetRangeValue<string>(inputValue, RangeName);
            }
            catch
            {
                
            }
        }
    }
}
