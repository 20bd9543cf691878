// Stands in for the missing ZSheet wrapper (custom workpaper sheets of type Z); it keeps the EWSBaseSheet behaviour.
using Microsoft.Office.Interop.Excel;

namespace LorraRex
{
    public class ZSheet : EWSBaseSheet
    {
        public ZSheet(Worksheet pWS) : base(pWS, false) { }
        public ZSheet(string SheetName) : base(SheetName) { }
    }
}
