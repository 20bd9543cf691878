// The G2Sheet wrapper (sheet G2); it keeps the EWSBaseSheet behaviour.
using Microsoft.Office.Interop.Excel;

namespace LorraRex
{
    public class G2Sheet : EWSBaseSheet
    {
        public G2Sheet(Worksheet pWS) : base(pWS, false) { }
        public G2Sheet(string SheetName) : base(SheetName) { }
    }
}
