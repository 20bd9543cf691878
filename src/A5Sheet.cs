// The A5Sheet wrapper (sheet A5); it keeps the EWSBaseSheet behaviour.
using Microsoft.Office.Interop.Excel;

namespace LorraRex
{
    public class A5Sheet : EWSBaseSheet
    {
        public A5Sheet(Worksheet pWS) : base(pWS, false) { }
        public A5Sheet(string SheetName) : base(SheetName) { }
    }
}
