using System;

namespace LorraRex
{
    /// <summary>
    /// This class contains the specific processes taking place within the Ledger Manager to open the 
    /// select ledger form 
    /// </summary>
    public class LORLEDORLedgerManager : LedgerManager
    {
        public override IFirmLedger GetSelectedLedger()
        {
            LedgerSelectVM dataContext = new LedgerSelectVM(connect, true);
            frmLedgerSelect f = new frmLedgerSelect();
            f.SetDataContext(dataContext);
            f.ShowDialog();

            if (dataContext.SelectedLedger != null)
            {
                string ledgerId = dataContext.SelectedLedger.id.ToString();
                SaveLedgerId(ledgerId);
                // Set client name
                SetClientName(dataContext.SelectedContact.name);

                return dataContext.SelectedLedger;
            }
            return null;
        }

        /// <summary>
        /// Sets the client name in the Workpaper Header sheet and in cell A1 of the COA sheet
        /// </summary>
        public override void SetClientName(string name)
        {
            try
            {
                var ews = new BaseSheet("Workpaper Header");
                ews.SetRangeValue(name, "clientname");

                var a1 = new BaseSheet("COA");
                a1.SetRangeValue(name, "A1");
            }
            catch (Exception e)
            {
                ErrorLog err = new ErrorLog(e, false);
            }
        }
    }
}
