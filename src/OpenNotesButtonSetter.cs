/*
 * Shows the number of unresolved notes on the given sheet on a ribbon button; exceptions are not
 * caught here and reach the caller.
 */
using AddinExpress.MSO;

namespace LorraRex
{
    public class OpenNotesButtonSetter
    {
        public void SetOpenNotesButton(string sheetName, ADXRibbonButton btnOpenNotes)
        {
            NotesCount count = new NotesCount();
            count.CountNotes(sheetName, inclResolved: false);
            double total = count.TotalForSheet_Count;

            // A count of zero disables the button but it keeps the caption "Unresolved Queries
            // (0)".
            btnOpenNotes.Enabled = total > 0;
            btnOpenNotes.Caption = string.Format("Unresolved Queries ({0})", total);
        }
    }
}
