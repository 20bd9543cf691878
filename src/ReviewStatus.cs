// The review status of a sheet: "LOCKED", "TRACK CHANGES" or "", kept in the sheet's STATUS cell and the Hidden Review_Status column.
namespace LorraRex
{
    public class ReviewStatus
    {
        public ReviewStatus(EWSBaseSheet sheet)
        {
            Sheet = sheet;
        }

        public EWSBaseSheet Sheet { get; }

        public string Status
        {
            get
            {
                if (Sheet.CheckIfRangeExists("STATUS"))
                    return Sheet.GetRangeValue("STATUS");
                SheetData sheetData = Sheet.thisWorkbook.hiddenSheet.RetrieveSheetData(Sheet.WS.Name);
                return sheetData?.ReviewStatus ?? "";
            }
            set
            {
                Sheet.thisWorkbook.hiddenSheet.SetSheetData<string>(Sheet.WS.Name, "ReviewStatus", value);
                if (Sheet.CheckIfRangeExists("STATUS"))
                {
                    // the STATUS cell sits on the (possibly protected) sheet; Reprotect then applies the new status's protection
                    SheetProtect sp = new SheetProtect(Sheet);
                    sp.CheckProtection();
                    Sheet.SetRangeValue(value, "STATUS");
                    sp.Reprotect(false);
                }
            }
        }
    }
}
