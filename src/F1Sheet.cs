/*
 * After the base multi-sheet setup, records this sheet's ODGST and UCGST values on the hidden
 * sheet as formulas and, if an F sheet exists, adds a row for this sheet there.
 */
using Microsoft.Office.Interop.Excel;

namespace LorraRex
{
    public class F1Sheet : EWSBaseSheet
    {
        #region Constructors
        public F1Sheet(Worksheet pWS)
            : base(pWS, false)
        {
        }
        public F1Sheet(string SheetName)
            : base(SheetName)
        {
        }
        #endregion

        public override void PrepareWorksheet_Multi(SheetData sheetData)
        {
            base.PrepareWorksheet_Multi(sheetData);

            // Apostrophes are doubled so the quoted sheet reference stays valid; iferror yields 0
            // if the name cannot be resolved.
            string refFormula1 = string.Format("=iferror('{0}'!ODGST,0)", WS.Name.Replace("'", "''"));
            string refFormula2 = string.Format("=iferror('{0}'!UCGST,0)", WS.Name.Replace("'", "''"));

            thisWorkbook.hiddenSheet.SetSheetData<string>(WS.Name, "F1ODGST", refFormula1, isFunction: true);
            thisWorkbook.hiddenSheet.SetSheetData<string>(WS.Name, "F1UCGST", refFormula2, isFunction: true);


            if (thisWorkbook.CheckIfSheetExists("F"))
            {
                FSheet fSht = new FSheet("F");
                fSht.AddNewRowForSheet(WS.Name);
            }
        }
    }
}
