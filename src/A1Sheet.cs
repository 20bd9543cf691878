// The A1Sheet wrapper (sheet A1); it keeps the EWSBaseSheet behaviour.
using Microsoft.Office.Interop.Excel;

namespace LorraRex
{
    public class A1Sheet : EWSBaseSheet
    {
        public A1Sheet(Worksheet pWS) : base(pWS, false) { }
        public A1Sheet(string SheetName) : base(SheetName) { }
    }
}
