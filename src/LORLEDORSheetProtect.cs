/*
 * Wraps one worksheet so a caller can lift its contents protection, edit it, and then restore it.
 * CheckProtection records whether contents were protected and unprotects them. Reprotect later
 * reapplies protection only if it was on, or when NoCheck is true. Call CheckProtection first,
 * since WasProtected starts false.
 */
using System;
using Excel = Microsoft.Office.Interop.Excel;

namespace LorraRex
{
    public class LORLEDORSheetProtect
    {
        public LORLEDORSheetProtect(Excel.Worksheet ws)
        {
            thisSheet = ws;
        }

        public Boolean WasProtected { get; set; }

        public Excel.Worksheet thisSheet { get; set; }

        public void CheckProtection()
        {
            WasProtected = thisSheet.ProtectContents == true;
            if (WasProtected)
            {
                thisSheet.Unprotect();
            }
        }

        public void Reprotect(bool NoCheck = false)
        {
            try
            {
                if (WasProtected || NoCheck)
                {
                    thisSheet.Protect(DrawingObjects: true, Contents: true, Scenarios: true, AllowFormattingCells: true, AllowFormattingColumns: true, AllowFormattingRows: true, AllowInsertingHyperlinks: true);
                }
            }
            catch (Exception ex)
            {
                // A protection failure is logged and not rethrown, so the caller carries on with
                // the sheet left unprotected.
                ErrorLog errLog = new ErrorLog(ex, false);
            }
        }
    }
}
