/*
 * Sets the ribbon's two journal dropdowns from the DefaultJournalSheet value on the Setup sheet.
 * Each setting maps to a journal-type item and a matching target item. A failure is shown to the
 * user in a dialog and logged rather than thrown.
 */
using AddinExpress.MSO;
using System;

namespace LorraRex
{
    public class DefaultJournalOptionSetter
    {
        public void SetDefaultJournalOption()
        {
            try
            {
                EWSBaseSheet setupSheet = new EWSBaseSheet("Setup");
                string defaultJnl = setupSheet.GetRangeValue("DefaultJournalSheet");
                // The comparisons are exact and case-sensitive. For example, "gross to D1" does
                // not match and ends in the fallback branch.
                if(defaultJnl == "Gross to D1")
                {
                    AddinModule.CurrentInstance.ddJournalType.SelectedItemId = "grossD1";
                    AddinModule.CurrentInstance.ddJournalType2.SelectedItemId = "D1";
                }
                else if(defaultJnl == "Net to D1")
                {
                    AddinModule.CurrentInstance.ddJournalType.SelectedItemId = "netD1";
                    AddinModule.CurrentInstance.ddJournalType2.SelectedItemId = "D1";
                }
                else 
                {

                    // Every other value, including an empty cell, falls back to grossD3 with D3.
                    AddinModule.CurrentInstance.ddJournalType.SelectedItemId = "grossD3";
                    AddinModule.CurrentInstance.ddJournalType2.SelectedItemId = "D3";
                }

            }
            catch(Exception ex)
            {
                ErrorMessage errormsg = new ErrorMessage($"An error has occurred while trying to set the default journal option. {ErrorMessages.ContactSupport}", ex.ToString());
                errormsg.ShowDialog();
                // The error is logged after the dialog closes, so logging waits for the user.
                ErrorLog errorLog = new ErrorLog(ex);
            }
        }
    }
}
