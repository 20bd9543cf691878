// CustomVM: the view model of the Workbench "add custom workpaper" dialog for one section.
// Add() hands the choice to BlankWorksheet.AddNow, ImportedWorksheet.AddNow (a sheet of an open workbook) or Link.AddNow.
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;

namespace LorraRex
{
    public class CustomVM
    {
        public string Section { get; set; }
        public Form CurrentForm { get; set; }

        /// <summary>"Blank", "Import" or "Link".</summary>
        public string ItemType { get; set; } = "Blank";
        /// <summary>The tab name of a sheet, or the id of a link.</summary>
        public string TabName { get; set; }
        /// <summary>The workpaper title, or the name of a link.</summary>
        public string Title { get; set; }
        /// <summary>Import: "Workbook!Sheet" of an open workbook; Link: the address or file path.</summary>
        public string Source { get; set; }
        /// <summary>Link: "Web" or "File".</summary>
        public string LinkType { get; set; } = "Web";

        public CustomVM(string section)
        {
            Section = section;
        }

        public int Add()
        {
            switch (ItemType)
            {
                case "Link":
                    return new Link { LinkID = TabName, LinkName = Title, LinkPath = Source, LinkType = LinkType }.AddNow(Section);
                case "Import":
                    int bang = Source.LastIndexOf('!');
                    Workbook source = AddinModule.CurrentInstance.ExcelApp.Workbooks[Source.Substring(0, bang)];
                    return new ImportedWorksheet { SourceWB = source, OldSheetName = Source.Substring(bang + 1), TabName = TabName, WorkpaperTitle = Title }.AddNow(Section);
                default:
                    return new BlankWorksheet { TabName = TabName, WorkpaperTitle = Title }.AddNow(Section);
            }
        }
    }
}
