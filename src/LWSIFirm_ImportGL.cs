namespace LorraRex
{
    /// <summary>
    /// This class contains all the specific processes required to get GL data from the iFirm API
    /// and insert it as journals onto the workpapers. 
    /// </summary>
    public class LWSIFirm_ImportGL : IFirm_ImportGL
    {
        public LWSIFirm_ImportGL()
        {
            ledgerManager = new LORLEDORLedgerManager();
            ExcelApp = AddinModule.CurrentInstance.ExcelApp;
        }

        public override void InsertFormulas()
        {
        }
    }
}
