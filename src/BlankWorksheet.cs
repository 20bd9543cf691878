// Stands in for the missing BlankWorksheet: an empty custom workpaper listed on the Workbench.
namespace LorraRex
{
    public class BlankWorksheet
    {
        public string TabName { get; set; }
        public string WorkpaperTitle { get; set; }
    }
}
