using LorraRex;
using Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;
using System.Security.Policy;
using System.Web.UI;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;

namespace LorraRex
{
    /// <summary>
    /// Sheet_Item is the combination of a display name and a reporting section.
    /// </summary>
    public class Sheet_Item
    {
        public string DisplayName { get; set; }
        public string SheetType { get; set; }
        public bool IsChecked { get; set; }

        public Sheet_Item() { }
    }
}
