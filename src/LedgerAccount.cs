/*
 * Holds one account row read from the ledger JSON: accountCode, description, current and last-year
 * balance and quantity, and gstType.
 */
namespace LorraRex
{
    public class LedgerAccount
    {
        public string accountCode { get; set; }
        public string description { get; set; }
        public decimal balance { get; set; }
        public int quantity { get; set; }
        public decimal lastYearBalance { get; set; }
        public int lastYearQuantity { get; set; }
        public string gstType { get; set; }
    }
}
