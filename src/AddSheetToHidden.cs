/*
 * Adds a row describing sheet N to the hidden sheet list, taking its section and position from the
 * existing N1 row.
 */
using System;
using System.Xml.Xsl;
using System.Xml.XPath;

using Outlook = Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Core;
using Excel = Microsoft.Office.Interop.Excel;
using AddinExpress.MSO;

using System.Windows.Forms;


namespace LorraRex
{
    public static class AddSheetToHidden
    {
        public static void AddNSheetToHidden()
        {
            HiddenSheet h = new HiddenSheet();
            SheetData n1SheetData = new SheetData();
            n1SheetData = h.RetrieveSheetData("N1");
            // Index is N1's index minus 0.1, so N orders before N1 in the same section; for
            // example N1 at 7 gives N at 6.9.
            var nSheetData = new SheetData {
                SheetType = "N",
                TabName = "N",
                SheetTitle = "Current account lead sheet",
                OnOff = WorkbookSheet.OnOffEnum.On,
                Index = n1SheetData.Index - 0.1,
                Section = n1SheetData.Section,
                MultiSheet = WorkbookSheet.MultiSheetEnum.Single,
                FileName = "N.xlsm",
                B1Section = "n/a"
            };
            h.AddSheetRow(nSheetData);
        }
    }
}
