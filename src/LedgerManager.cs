/*
 * Manages the ledger tied to the active workbook. It shows a ledger picker over its connection and
 * saves the picked id to the iFirmLedgerId range on the hidden sheet. It also writes the chosen
 * contact's name to Workbench and COA. GetSavedLedgerId reads that range back for refreshes.
 * Constructing it opens the connection, which may prompt for sign-in.
 */
using System;

namespace LorraRex
{
    public class LedgerManager
    {
        public LedgerManager()
        {
            connect=new iFirmConnect(true);
        }

        public iFirmConnect connect { get; set; }


        public string GetSavedLedgerId()
        {
            var bs=new BaseSheet("hidden");
            return bs.GetRangeValue("iFirmLedgerId");
        }

         

        public virtual IFirmLedger GetSelectedLedger()
        {
            // The view model gets this same connection, so the picker's requests use its token.
            // The dialog is modal and is disposed before its choice is read.
            var selectLedger = new LedgerSelectVM(connect, false);
            var form = new frmLedgerSelect();
            form.SetDataContext(selectLedger);
            form.ShowDialog();
            form.Dispose();

            // The id and client name are saved only on a confirmed choice. Cancelling returns null
            // and changes neither.
            if (selectLedger.SelectedLedger != null)
            {
                var ledgerId = selectLedger.SelectedLedger.id.ToString();
                SaveLedgerId(ledgerId);
                SetClientName(selectLedger.SelectedContact.name);
                return selectLedger.SelectedLedger;
            } else
            {
                return null;
            }

        }

        public void SaveLedgerId(string ledgerId)
        {
            try
            {
                var ws = new BaseSheet("hidden");
                // A workbook without the named range gets one in column A, one row below the
                // sheet's last used row. Errors are shown and logged but not rethrown, so the
                // caller still gets the ledger.
                if (!ws.CheckIfRangeExists("iFirmLedgerId"))
                {
                    var lastRow = ws.GetLastRow_Sheet();
                    ws.AddNamedRange_R1C1($"A{lastRow + 1}", "iFirmLedgerId");
                }
                ws.SetRangeValue<string>(ledgerId, "iFirmLedgerId");
            }
            catch (Exception ex)
            {
                var errormsg = new ErrorMessage($"An error has occurred while trying to save the ledger Id.  Make sure you are using the most current Electronic workpapers file. {ErrorMessages.ContactSupport}", ex.ToString());
                errormsg.ShowDialog();
                new ErrorLog(ex, false);
            }
        }

        /// <summary>
        /// COA!A1 receives the name here, but during an import PopulateCOA clears the sheet and
        /// writes x there afterwards. Failures are only logged, so a missing range does not stop
        /// the import.
        /// </summary>
        public virtual void SetClientName(string name) {
            try
            {
                var ws_Workbench = new BaseSheet("Workbench");
                ws_Workbench.SetRangeValue<string>(name, "ClientName");

                var ws_COA = new BaseSheet("COA");
                ws_COA.SetRangeValue<string>(name, "A1");
            } catch(Exception ex) {
                new ErrorLog(ex, false);
            }
        }
    }
}
