// Stands in for the missing CustomVM: the view model of the Workbench "add custom workpaper" dialog for one section.
// Only its declared members so far; adding a blank sheet, an imported sheet or a link (BlankWorksheet, ImportedWorksheet.AddNow, Link.AddNow) is not wired yet.
using System.Windows.Forms;

namespace LorraRex
{
    public class CustomVM
    {
        public string Section { get; set; }
        public Form CurrentForm { get; set; }

        public CustomVM(string section)
        {
            Section = section;
        }
    }
}
