/*
 * Holds one note as plain settable properties with no validation, all text except the resolved
 * flag.
 */
namespace LorraRex
{
    public class Note
    {
        public string NoteDate { get; set; }
        public string RefSheet { get; set; }
        public string NoteText { get; set; }
        public string Status { get; set; }
        public string Author { get; set; }
        public string QuerySheet { get; set; }
        public string QueryType { get; set; }
        /// <summary>
        /// Nothing ties this flag to the Status text.
        /// </summary>
        public bool isResolved { get; set; }
        public string CellAddress { get; set; }
    }
}
