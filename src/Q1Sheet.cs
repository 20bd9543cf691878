/*
 * Extends the shared sheet base for the Q1 worksheet. Both constructors pass straight to the base.
 * On activation it first runs the base handling, then toggles the rTrustPIEICs rows based on the
 * entity type held on the Workbench sheet.
 */
using Microsoft.Office.Interop.Excel;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace LorraRex
{
    public class Q1Sheet : EWSBaseSheet
    {
        #region "Constructors"
        public Q1Sheet(Excel.Worksheet pWS)
            : base(pWS, false)
        {
        }

        public Q1Sheet(string SheetName)
            : base(SheetName)
        {
        }
        #endregion

        #region Handle Sheet Events

        /******************************************************************
        * Method: HandleSheetActivate                                    *
        *-----------------------------------------------------------------*
        * This function handles the sheet activate functionality.        *
        ******************************************************************/
        public new void HandleSheetActivate()
        {
            base.HandleSheetActivate();

            EWSBaseSheet sheet = new EWSBaseSheet("Workbench");
            string type = sheet.GetRangeValue("qEntityType");
            // The flag is false only for an exact, case-sensitive match on "Trust"; a blank or any
            // other entity type gives true.
            bool com = (type != "Trust");
            HideShowRows("rTrustPIEICs", com, false);
        }
        #endregion
    }
}
