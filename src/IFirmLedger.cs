/*
 * Holds a ledger's numeric id and name, as returned by GetSelectedLedger.
 */
namespace LorraRex
{
    public class IFirmLedger
    {
        public int id { get; set; }
        public string name { get; set; }
    }
}
