/*
 * Prepares an N1 worksheet by running the base preparation, adding a formula when the sheet is
 * named N1.1, and then adding a row for this sheet, tagged N1, to the N sheet.
 */
using Microsoft.Office.Interop.Excel;

namespace LorraRex
{
    public class N1Sheet : EWSBaseSheet
    {
        public N1Sheet(Worksheet pWS)
            : base(pWS, false)
        { }

        public N1Sheet(string SheetName)
            : base(SheetName)
        { }

        public override void PrepareWorksheet_Multi(SheetData sheetData)
        {
            base.PrepareWorksheet_Multi(sheetData);
            AddFormulasToN1();
            NSheet nWork = new NSheet("N");
            nWork.AddNewRowForSheetN(WS.Name, "N1");
        }

        public void AddFormulasToN1()
        {
            try
            {
                // Only N1.1 gets a formula; any other sheet name falls through unchanged.
                switch (WS.Name)
                {
                    case "N1.1":
                        // IFERROR makes the cell show 0 instead of an error when the V2 name
                        // cannot be resolved.
                        SetRangeFormula("=IFERROR(INDIRECT(\"V2!V2GrossTotal\"),0)", "rN1V2");
                        break;
                }
            }
            catch (System.Exception ex)
            {
                new ErrorLog(ex, false);
            }
        }
    }
}
