// The I2Sheet wrapper (sheet I2, shareholding investments).
using Microsoft.Office.Interop.Excel;

namespace LorraRex
{
    public class I2Sheet : EWSBaseSheet
    {
        public I2Sheet(Worksheet pWS) : base(pWS, false) { }
        public I2Sheet(string SheetName) : base(SheetName) { }

        public override void HandleSheetUpdate(Range range)
        {
            base.HandleSheetUpdate(range);
            if (CheckIntercept("qI2InvestNo", range))
                ShowShares();
        }

        /// <summary>
        /// Shows the blocks rShare1..rShareN for the number of investments in qI2InvestNo and hides the rest.
        /// </summary>
        public void ShowShares()
        {
            int.TryParse(GetRangeValue("qI2InvestNo"), out int number);
            SheetProtect sp = new SheetProtect(this);
            sp.CheckProtection();
            for (int share = 1; CheckIfRangeExists("rShare" + share.ToString()); share++)
                HideShowRows("rShare" + share.ToString(), share > number, false);
            sp.Reprotect(false);
        }
    }
}
