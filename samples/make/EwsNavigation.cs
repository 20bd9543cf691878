// Additions to the EWS sample for navigation, the General group and the Workbench, B1 and Setup sheet events.
using ClosedXML.Excel;
using static SamplesMake.Program;

namespace SamplesMake
{
    public static class EwsNavigation
    {
        public static void Extend(XLWorkbook wb)
        {
            IXLWorksheet workbench = wb.Worksheet("Workbench");
            IXLWorksheet b1 = wb.Worksheet("B1");
            IXLWorksheet f = wb.Worksheet("F");
            IXLWorksheet setup = wb.Worksheet("Setup");
            IXLWorksheet hidden = wb.Worksheet("Hidden");

            // Hidden: option values the Workbench and B1 write.
            Value(hidden, 4, "gstStatus", "Payments");
            Value(hidden, 5, "rIRDNoImport", "0");
            Value(hidden, 6, "rManualStatusAcknowledge", "");

            // Workbench: help, custom workpaper cell, GST and IRD options, hide/show rows.
            workbench.Cell("Z2").Value = "http://help.example/Content/Workbench.htm";
            Local(workbench, "HelpURL", "$Z$2");
            Local(workbench, "rWBItemsAll", "$B$7:$B$12");
            Local(workbench, "rB2Items", "$B$30:$B$30");
            Local(workbench, "rDItems", "$B$31:$B$31");
            Local(workbench, "rHeadFoot", "$A$32:$A$32");
            Link(workbench.Cell("B13")).Value = "Ì add custom workpaper";
            Local(workbench, "rCustomCurrentAssets", "$B$13");
            Link(workbench.Cell("B15")).Value = "¡";
            workbench.Cell("C15").Value = "N/A";
            Link(workbench.Cell("B16")).Value = "¤";
            workbench.Cell("C16").Value = "Payments";
            Local(workbench, "rGSTOpt", "$B$15:$B$16");
            Link(workbench.Cell("B17")).Value = "R";
            workbench.Cell("C17").Value = "Import IRD numbers";
            Local(workbench, "rChkIRD", "$B$17");
            Link(workbench.Cell("B19")).Value = "hide unused rows";
            Link(workbench.Cell("C19")).Value = "show all";

            // F: an expandable range (template row 7), the common glyphs and a help address.
            f.Cell("Z2").Value = "http://help.example/Content/F.htm";
            Local(f, "HelpURL", "$Z$2");
            f.Cell("B10").Value = "Account";
            f.Cell("B11").Value = "Cheque account";
            f.Cell("B12").Value = "";
            Local(f, "rExpand1", "$B$11:$E$12");
            Local(f, "rExpand1End", "$B$12:$E$12");
            Link(f.Cell("F3")).Value = "q";
            f.Cell("E3").Value = "Yes";
            Link(f.Cell("G3")).Value = "£";
            Link(f.Cell("H3")).Value = "Test";
            Link(f.Cell("I3")).Value = "+/- rows";
            f.Row(20).Hide();
            Local(f, "rFExtend", "$A$20");

            // B1: the Current Assets section (rows 6-8, the last one the template), its add-row cell and the status column.
            Link(b1.Cell("B2")).Value = "hide unused rows";
            Link(b1.Cell("C2")).Value = "show all";
            b1.Cell("B6").Value = "A4";
            b1.Cell("C6").Value = "Financial statements summary";
            b1.Cell("D6").Value = 0;
            b1.Cell("E6").Value = 0;
            b1.Cell("B7").Value = "F";
            b1.Cell("C7").Value = "Bank reconciliation lead sheet";
            b1.Cell("D7").Value = 1200;
            b1.Cell("E7").Value = 1200;
            Local(b1, "CAReview", "$A$6:$H$8");
            Local(b1, "CATabName", "$B$6:$B$8");
            Link(b1.Cell("B9")).Value = "Ì add row";
            Local(b1, "CAAddRow", "$B$9");
            Local(b1, "rStatus", "$H$6:$H$8");

            // Setup: supporting-docs location and embed-link options, each with the rows it shows.
            Option(setup, 8, "Supporting docs location", "rSDLocation", "Local computer / network");
            Row(setup, 9, "Local folder", "rSDLocal");
            Row(setup, 10, "Sharepoint site", "rSDSharepoint");
            Row(setup, 11, "FYI cabinet", "rSDFYI");
            setup.Rows(10, 11).Hide();
            Option(setup, 12, "Supporting docs links", "rEmbedLink", "Link");
            Row(setup, 13, "Hyperlink option", "rHyperlinkOption");

            // F: the preparer, supporting-docs and page-break glyphs; the section column the page breaks follow
            // ("zoom/page height" in its first cell); a second expandable range (template row 16).
            Link(f.Cell("J3")).Value = "change preparer";
            Link(f.Cell("K3")).Value = "view";
            f.Cell("Y1").Value = "70/100";
            f.Cell("Y5").Value = "Summary";
            f.Cell("Y10").Value = "Accounts";
            f.Cell("Y15").Value = "Loans";
            Local(f, "SectionIDCol", "$Y$1");
            f.Cell("B15").Value = "Term loan";
            Local(f, "rExpand2", "$B$15:$E$16");
            Local(f, "rExpand2End", "$B$16:$E$16");

            // Setup: the row groups the accounting system shows (GL data source, CSV journals, reversing journals,
            // D3's GST codes), each with its browse link; B1's refresh rows.
            Row(setup, 50, "GL data source", "rDataSource");
            Link(setup.Cell("D50")).Value = "browse";
            Local(setup, "rBrowseDataSource", "$D$50");
            Row(setup, 51, "CSV journal file", "rCSVNormal");
            Link(setup.Cell("D51")).Value = "browse";
            Local(setup, "rBrowseCSV", "$D$51");
            Row(setup, 52, "Reversing journal file", "rReversing");
            Link(setup.Cell("D52")).Value = "browse";
            Local(setup, "rBrowseCSVRev", "$D$52");
            Option(setup, 53, "D3 GST input code", "rD3GSTInput", "1");
            Option(setup, 54, "D3 GST output code", "rD3GSTOutput", "2");
            Local(setup, "rD3GSTOther", "$A$53:$D$54");
            setup.Rows(50, 54).Hide();
            b1.Cell("B3").Value = "Refresh GL balances";
            Local(b1, "rB1RefreshRows", "$A$3:$H$3");

            // IRD benchmarks: the third sheet of A4's set (deleting one sheet of a set warns about the others).
            if (!wb.Worksheets.Contains("IRD benchmarks"))
                wb.AddWorksheet("IRD benchmarks").Visibility = XLWorksheetVisibility.Hidden;
        }

        private static void Local(IXLWorksheet ws, string name, string address) => ws.DefinedNames.Add(name, $"'{ws.Name}'!{address}");

        private static void Value(IXLWorksheet ws, int row, string name, string value)
        {
            ws.Cell(row, 53).Value = name;
            ws.Cell(row, 54).Value = value;
            Local(ws, name, $"$BB${row}");
        }

        private static void Option(IXLWorksheet ws, int row, string label, string name, string value)
        {
            ws.Cell(row, 2).Value = label;
            ws.Cell(row, 3).Value = value;
            Local(ws, name, $"$C${row}");
        }

        private static void Row(IXLWorksheet ws, int row, string label, string name)
        {
            ws.Cell(row, 2).Value = label;
            Local(ws, name, $"$A${row}:$D${row}");
        }
    }
}
