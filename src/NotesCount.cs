/*
 * Counts, for one tab, the note rows on each of the five notes sheets (A3, B2a, B2b, B2c and CF)
 * and derives a review-notes subtotal and a per-tab total. The constructor takes the add-in's
 * workpapers object, which the private helper uses to check that each sheet exists. CountNotes
 * resets Total_Count and then calls the helper once per sheet. Each helper call returns the count
 * filtered by tab and adds an unfiltered count to Total_Count.
 */
namespace LorraRex
{
    public class NotesCount
    {
        public double A3_Count { get; set; }
        public double B2a_Count { get; set; }
        public double B2b_Count { get; set; }
        public double B2c_Count { get; set; }
        public double CF_Count { get; set; }
        public double ReviewNotes_Count { get; set; }
        public double TotalForSheet_Count { get; set; }
        public double Total_Count { get; set; }

        public EWSWorkpapers eWSWorkpapers { get; set; }
        public NotesCount()
        {
            eWSWorkpapers = (EWSWorkpapers)AddinModule.CurrentInstance.wsWorkpapers;
        }

        public void CountNotes(string tabName, bool inclResolved = false)
        {
            // The reset is needed because each CountNotesOnNotesSheet call adds to Total_Count;
            // without it, a second CountNotes call would add to the previous run's figure.
            Total_Count = 0;

            A3_Count = CountNotesOnNotesSheet("A3", tabName, inclResolved);
            B2a_Count = CountNotesOnNotesSheet("B2a", tabName, inclResolved);
            B2b_Count = CountNotesOnNotesSheet("B2b", tabName, inclResolved);
            B2c_Count = CountNotesOnNotesSheet("B2c", tabName, inclResolved);
            CF_Count = CountNotesOnNotesSheet("CF", tabName, inclResolved);
            ReviewNotes_Count = B2a_Count + B2b_Count + B2c_Count;
            TotalForSheet_Count = A3_Count + B2a_Count + B2b_Count + B2c_Count + CF_Count;
        }
        private double CountNotesOnNotesSheet(string notesSheet, string tabName, bool inclResolved)
        {
            if (eWSWorkpapers.CheckIfSheetExists(notesSheet))
            {
                EWSBaseSheet sheet = new EWSBaseSheet(notesSheet);
                // CountAll is given no tab or status criterion, so Total_Count grows across every
                // tab on every existing notes sheet.
                Total_Count = Total_Count + sheet.CountAll("TabNameCol");
                if (inclResolved)
                {
                    // With inclResolved the status criterion is left empty, so only the tab
                    // criterion "=tabName" filters the rows.
                    return sheet.CountIf_Column("TabNameCol", string.Format("={0}", tabName), "", "");
                }
                else
                {                    
                    // Rows whose StatusCol is "Resolved" are left out; for example, a tab with 5
                    // notes, 2 of them resolved, returns 3.
                    return sheet.CountIf_Column("TabNameCol", string.Format("={0}", tabName), "StatusCol", "<>Resolved");
                }
            }
            else
            {
                // A missing notes sheet adds nothing to Total_Count and counts as 0 in both
                // totals.
                return 0;
            }
        }
    }
}
