/*
 * Sets up a journal upload for a sheet and a range of journal numbers, using LORLEDORLedgerManager
 * to look up the ledger id. If the lookup fails, an error dialog is shown and the error is logged,
 * instead of being thrown to the caller.
 */
using System;

namespace LorraRex
{
    public class LWSIFirm_Jnl_Upload : IFirm_Jnl_Upload
    {
        public LWSIFirm_Jnl_Upload(string sheetName, int jnlFrom, int jnlTo) : base(sheetName, jnlFrom, jnlTo)
        {
            try
            {
                ledgerManager = new LORLEDORLedgerManager();
                LedgerId = GetLedgerId();
            }
            catch (Exception e)
            {
                ErrorMessage err = new ErrorMessage("An error has occurred while trying to connect to iFirm.  " + ErrorMessages.ContactSupport, e.ToString());
                err.ShowDialog();
                ErrorLog errLog = new ErrorLog(e, false);
            }
        }
    }
}
