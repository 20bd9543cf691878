// The H1Sheet wrapper (sheet H1); it keeps the EWSBaseSheet behaviour.
using Microsoft.Office.Interop.Excel;

namespace LorraRex
{
    public class H1Sheet : EWSBaseSheet
    {
        public H1Sheet(Worksheet pWS) : base(pWS, false) { }
        public H1Sheet(string SheetName) : base(SheetName) { }
    }
}
