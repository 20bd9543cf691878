// The roll forward's part of the samples: this year's EWS workpaper gains the rolled sheet H1 (switched off, hidden),
// and "EWS Workpaper LY.xlsm" is last year's workpaper: the same workbook with last year's values on the sheets that
// roll, a custom sheet, a Z sheet and a link, Setup settings, and the GetWorkbookVersion answer as a defined name
// (the stand-in Excel's Run answers a macro from the name called like it, in the workbook passed to it).
using System;
using System.Linq;
using ClosedXML.Excel;

namespace SamplesMake
{
    public static class RollForward
    {
        public static void Extend(XLWorkbook wb)
        {
            IXLWorksheet hidden = wb.Worksheet("Hidden");
            HiddenRow(hidden, "H1", "H1", "Holding account", 0, 22, "Current Assets", "H1.xlsm");
            // The entity-specific balance sheet the Workbench's entity type switches (B3c for a company), switched off.
            if (!hidden.Column(1).CellsUsed().Any(c => c.GetString() == "B3"))
                HiddenRow(hidden, "B3", "B3c", "Balance sheet", 0, 3, "Compilation and Review", "B3c.xlsm");

            IXLWorksheet h1 = wb.AddWorksheet("H1");
            h1.Cell("A1").Value = "H1 Holding account";
            h1.DefinedNames.Add("STATUS", "'H1'!$Z$1");
            h1.Cell("B10").Value = "Opening difference";
            h1.DefinedNames.Add("rH1Opening", "'H1'!$G$10");
            h1.Cell("B22").Value = "Closing difference";
            h1.DefinedNames.Add("rH1Closing", "'H1'!$G$22");
            h1.Visibility = XLWorksheetVisibility.Hidden;

            // Setup: importing settings from another workpaper ("browse" stores the file in rImportSettingsPath);
            // the default journal sheet is an entry cell (unlocked), the other settings are locked.
            IXLWorksheet setup = wb.Worksheet("Setup");
            setup.Cell("B70").Value = "Import settings from";
            Link(setup.Cell("C70")).Value = "browse";
            Link(setup.Cell("D70")).Value = "import";
            setup.DefinedNames.Add("rImportSettings", "'Setup'!$C$70:$D$70");
            setup.DefinedNames.Add("rImportSettingsPath", "'Setup'!$C$71");
            setup.Cell("C4").Style.Protection.Locked = false;

            IXLWorksheet workbench = wb.Worksheet("Workbench");
            workbench.Cell("B5").Value = "IRD number";
            workbench.DefinedNames.Add("IRDNo", "'Workbench'!$C$5");
        }

        public static XLWorkbook MakeLastYear()
        {
            XLWorkbook wb = Program.MakeEws();
            IXLWorksheet hidden = wb.Worksheet("Hidden");
            hidden.Cell("BB3").Value = 2025;
            hidden.Cell("BA70").Value = "GetWorkbookVersion";
            hidden.Cell("BB70").Value = 2025;
            wb.DefinedNames.Add("GetWorkbookVersion", "'Hidden'!$BB$70");

            IXLWorksheet workbench = wb.Worksheet("Workbench");
            workbench.Cell("C2").Value = "Last Year Client Limited";
            workbench.Cell("C5").Value = "123-456-789";

            IXLWorksheet h1 = wb.Worksheet("H1");
            h1.Visibility = XLWorksheetVisibility.Visible;
            h1.Cell("G22").Value = 1500;

            // A custom sheet, a Z sheet and a link, each with its Hidden row.
            HiddenRow(hidden, "Custom", "X1", "Custom schedule", 1, 23, "Current Assets", "n/a");
            IXLWorksheet x1 = wb.AddWorksheet("X1");
            x1.Cell("A1").Value = "X1 Custom schedule";
            x1.Cell("C5").Value = 777;
            x1.DefinedNames.Add("STATUS", "'X1'!$Z$1");
            HiddenRow(hidden, "Z", "Z9", "Year-end notes", 1, 24, "Current Assets", "n/a");
            IXLWorksheet z9 = wb.AddWorksheet("Z9");
            z9.Cell("A1").Value = "Z9 Year-end notes";
            z9.DefinedNames.Add("STATUS", "'Z9'!$Z$1");
            int link = HiddenRow(hidden, "Link", "Portal", "Client portal", 1, 25, "Current Assets", "n/a");
            hidden.Cell(link, 7).Value = "http://portal.example/client";

            // Setup: last year's choices.
            IXLWorksheet setup = wb.Worksheet("Setup");
            setup.Cell("C4").Value = "Net to D3";
            setup.Cell("C6").Value = "https://ly.ifirm.example";
            setup.Cell("C8").Value = "Sharepoint";
            return wb;
        }

        private static IXLCell Link(IXLCell cell)
        {
            cell.SetHyperlink(new XLHyperlink($"'{cell.Worksheet.Name}'!{cell.Address}"));
            return cell;
        }

        private static int HiddenRow(IXLWorksheet hidden, string type, string tab, string title, int onOff, double index, string section, string file)
        {
            int row = hidden.Column(1).LastCellUsed().Address.RowNumber + 1;
            hidden.Cell(row, 1).Value = type;
            hidden.Cell(row, 2).Value = tab;
            hidden.Cell(row, 3).Value = title;
            hidden.Cell(row, 4).Value = onOff;
            hidden.Cell(row, 5).Value = index;
            hidden.Cell(row, 6).Value = section;
            hidden.Cell(row, 7).FormulaA1 = $"IF($D{row}=1,\"#'{tab}'!A1\",\"#rc\")";
            hidden.Cell(row, 8).Value = 0;
            hidden.Cell(row, 10).Value = file;
            hidden.Cell(row, 11).Value = 0;
            hidden.Cell(row, 12).Value = "n/a";
            hidden.Cell(row, 13).Value = 0;
            hidden.Cell(row, 16).Value = 1;
            return row;
        }
    }
}
