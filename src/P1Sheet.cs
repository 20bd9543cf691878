/*
 * After the base multi-sheet setup, adds a row for this sheet on the sheet named P.
 */
using Microsoft.Office.Interop.Excel;

namespace LorraRex
{
    public class P1Sheet : EWSBaseSheet
    {
        #region Constructors
        public P1Sheet(Worksheet pWS)
            : base(pWS, false)
        {
        }
        public P1Sheet(string SheetName)
            : base(SheetName)
        {
        }
        #endregion

        public override void PrepareWorksheet_Multi(SheetData sheetData)
        {
            base.PrepareWorksheet_Multi(sheetData);

            // The P sheet is opened by name each time, so each prepared sheet gets its own row.
            PSheet pSht = new PSheet("P");
            pSht.AddNewRowForSheet(WS.Name);
        }
    }
}
