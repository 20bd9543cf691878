/*
 * Sets a ribbon button caption to the sheet's note count over the overall total, with resolved
 * notes included, and passes any exception to ErrorLog without rethrowing it.
 */
using AddinExpress.MSO;
using System;

namespace LorraRex
{
    public class NotesButtonCountRefresher
    {
        public void RefreshNoteCount(string sheetName, ADXRibbonButton btnNotes)
        {
            try
            {
                NotesCount count = new NotesCount();
                count.CountNotes(sheetName, inclResolved: true);
                btnNotes.Caption = string.Format("Notes ({0}/{1})", count.TotalForSheet_Count, count.Total_Count);
            }
            catch (Exception ex)
            {
                new ErrorLog(ex, false);
            }
        }
    }
}
