// The L1Sheet wrapper (sheets L1, adj sheet and adj letter); it keeps the EWSBaseSheet behaviour.
using Microsoft.Office.Interop.Excel;

namespace LorraRex
{
    public class L1Sheet : EWSBaseSheet
    {
        public L1Sheet(Worksheet pWS) : base(pWS, false) { }
        public L1Sheet(string SheetName) : base(SheetName) { }
    }
}
