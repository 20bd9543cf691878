// The I1Sheet wrapper (sheet I1); it keeps the EWSBaseSheet behaviour.
using Microsoft.Office.Interop.Excel;

namespace LorraRex
{
    public class I1Sheet : EWSBaseSheet
    {
        public I1Sheet(Worksheet pWS) : base(pWS, false) { }
        public I1Sheet(string SheetName) : base(SheetName) { }
    }
}
