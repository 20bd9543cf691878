// The ZSheet wrapper (custom workpaper sheets of type Z): an added Z sheet joins B1's
// custom rows and Supporting Docs; otherwise it keeps the EWSBaseSheet behaviour.
using Microsoft.Office.Interop.Excel;

namespace LorraRex
{
    public class ZSheet : EWSBaseSheet
    {
        public ZSheet(Worksheet pWS) : base(pWS, false) { }
        public ZSheet(string SheetName) : base(SheetName) { }

        public override void PrepareWorksheet_Single(SheetData sheetData)
        {
            PrepareWorksheet_General();

            thisWorkbook.b1Sheet.UpdateB1Custom(this.WS.Name);
            thisWorkbook.hiddenSheet.UpdateHiddenOnOff(WS.Name, true, false);

            SupportingDocsSheet sd = new SupportingDocsSheet("Supporting Docs");
            sd.UpdateSD(WS.Name);

            PrepareSheetStatus();
        }
    }
}
