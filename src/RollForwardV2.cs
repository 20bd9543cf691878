/*
 * Rolls the V2 sheet forward only when it is visible in last year's workbook. It runs the shared
 * macro and then refreshes the claim method on this year's V2 sheet.
 */
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using static LorraRex.ExcelFunctions;

namespace LorraRex
{
    internal class RollForwardV2 : RollForwardSheet
    {
        public RollForwardV2(Workbook ty, Workbook ly, int ly_Version, string sheetName)
            : base(ty, ly, ly_Version, sheetName)
        { }

        public override void RollForwardSheetData()
        {
            Worksheet wsV2 = null;

            try
            {
                // A missing or hidden V2 sheet last year skips the whole roll forward and leaves
                // ErrorMessage unset.
                if (!CheckSheetIsVisible(WB_LY, "V2"))
                    return;

                base.RollForwardSheetData();

                // ClaimMethodUpdate runs only after the macro has finished.
                wsV2 = WB_TY.Sheets["V2"];
                var v2 = new V2Sheet(wsV2);
                v2.ClaimMethodUpdate();

            }
            catch (Exception ex)
            {
                ErrorMessage = "V2: " + ex.Message;
            }
            finally
            {
                if (wsV2 != null)
                    Marshal.ReleaseComObject(wsV2);
            }

        }

    }
}
