// The Validation Points button setter: enabled when the sheet has validation points, caption with the answered/total count.
using AddinExpress.MSO;
using System;

namespace LorraRex
{
    public class RedFlagButtonSetter
    {
        public void SetRedFlagButton(string sheetName, ADXRibbonButton btnRedFlags)
        {
            // Set defaults
            btnRedFlags.Caption = "Validation Points";
            btnRedFlags.Enabled = false;
            try
            {
                EWSBaseSheet sheet = new EWSBaseSheet(sheetName);
                if (sheet.HasRedFlags() > 0 || sheet.HasRedFlags_Custom() > 0)
                {
                    btnRedFlags.Enabled = true;
                    btnRedFlags.Caption = sheet.GetRedFlagCountText_Ribbon();
                }
            }
            catch (Exception ex)
            {
                new ErrorLog(ex, false);
            }
        }
    }
}
