/*
 * After the base multi-sheet preparation, lists the new tab's name and formulas in the rN2Summary
 * table on sheet N.
 */
using Microsoft.Office.Interop.Excel;

namespace LorraRex {
    public class N2Sheet : EWSBaseSheet
    {
        public N2Sheet(Worksheet pWS) : base(pWS, false)
        {
        }
        public N2Sheet(string SheetName) : base(SheetName)
        {
        }

        public override void PrepareWorksheet_Multi(SheetData sheetData)
        {
            base.PrepareWorksheet_Multi(sheetData);

            NSheet wsN = new NSheet("N");
            wsN.AddNewRowForSheetN(WS.Name, "N2");
        }

    }
}
