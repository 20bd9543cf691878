// The C1Sheet wrapper (sheet C1); it keeps the EWSBaseSheet behaviour.
using Microsoft.Office.Interop.Excel;

namespace LorraRex
{
    public class C1Sheet : EWSBaseSheet
    {
        public C1Sheet(Worksheet pWS) : base(pWS, false) { }
        public C1Sheet(string SheetName) : base(SheetName) { }
    }
}
