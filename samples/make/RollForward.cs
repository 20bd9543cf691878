// The roll forward's part of the samples: this year's EWS workpaper gains the rolled sheet H1 (switched off, hidden),
// and "EWS Workpaper LY.xlsm" is last year's workpaper: the same workbook with last year's values on the sheets that
// roll, a custom sheet, a Z sheet and a link, Setup settings, and the GetWorkbookVersion answer as a defined name
// (the stand-in Excel's Run answers a macro from the name called like it, in the workbook passed to it).
using System;
using System.Linq;
using ClosedXML.Excel;
using static SamplesMake.Program;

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
            // The D3 GST "other" codes the settings import writes.
            for (int i = 1; i <= 4; i++)
            {
                setup.Cell(54 + i, 2).Value = $"D3 GST other code {i}";
                setup.DefinedNames.Add($"rD3GSTOther{i}", $"'Setup'!$C${54 + i}");
            }
            // The GST and taxation code lists the settings import writes, each in one cell, codes joined with commas.
            setup.Cell("B59").Value = "GST codes";
            setup.DefinedNames.Add("GSTCodes", "'Setup'!$C$59");
            setup.Cell("B60").Value = "Taxation codes";
            setup.DefinedNames.Add("TaxationCodes", "'Setup'!$C$60");

            IXLWorksheet workbench = wb.Worksheet("Workbench");
            workbench.Cell("E5").Value = "IRD number";
            workbench.DefinedNames.Add("IRDNo", "'Workbench'!$F$5");

            RolledSheets(wb);
        }

        // The sheets each roll-forward class reads, with only the names it reads; hidden and switched off in this
        // year's workpaper (added here when no other part of the samples made them).
        private static void RolledSheets(XLWorkbook wb)
        {
            IXLWorksheet hidden = wb.Worksheet("Hidden");
            foreach (string[] h in new[] {
                new[] { "A1", "A1", "Accounts and tax summary", "5", "A1.xlsm" }, new[] { "CF", "CF", "Carry forward notes", "6", "CF.xlsm" },
                new[] { "I2", "I2", "Shares", "26", "I2.xlsm" }, new[] { "I1", "I1", "Investments", "25.5", "I1.xlsm" },
                new[] { "N", "N", "Fixed assets lead sheet", "34", "N.xlsm" }, new[] { "N1", "N1", "Fixed assets", "35", "N1.xlsm" },
                new[] { "N1", "N1.1", "Fixed assets", "35.1", "N1.xlsm" }, new[] { "N2", "N2", "Low value assets", "36", "N2.xlsm" },
                new[] { "N2", "N2.1", "Low value assets", "36.1", "N2.xlsm" }, new[] { "P1", "P1", "Finance leases", "32.5", "P1.xlsm" },
                new[] { "Q2", "Q2", "Tax losses", "40.5", "Q2.xlsm" }, new[] { "R", "R", "Rental properties", "54", "R.xlsm" },
                new[] { "R1", "R1", "Rental property", "55", "R1.xlsm" }, new[] { "R1", "R1.1", "Rental property", "55.1", "R1.xlsm" },
                new[] { "Land Rich Entities", "Land Rich Entities", "Land rich entities", "56", "n/a" },
                new[] { "V2a", "V2a", "Farm home office", "52.1", "V2a.xlsm" } })
            {
                if (hidden.Column(2).CellsUsed().Any(c => c.GetString() == h[1])) continue;
                int row = HiddenRow(hidden, h[0], h[1], h[2], 0, double.Parse(h[3], System.Globalization.CultureInfo.InvariantCulture), "Tax", h[4]);
                if (h[1] == "N1" || h[1] == "N2" || h[1] == "R1") { hidden.Cell(row, 8).Value = 1; hidden.Cell(row, 9).Value = 0; }
            }
            IXLWorksheet workbench = wb.Worksheet("Workbench");
            Name(workbench, "N1Qty", "$AA$40"); Name(workbench, "N2Qty", "$AA$41"); Name(workbench, "_R1Qty", "$AA$42");

            // A1: last year's current and prior columns, codes, rows 15-17 (ExternalFormulas below them).
            IXLWorksheet a1 = Sheet(wb, "A1", "A1 Accounts and tax summary");
            a1.Cell("C2").Value = 2026;
            Name(a1, "version", "$C$2"); Name(a1, "rA1Code", "$B$3"); Name(a1, "rAutoValues", "$C$3");
            Name(a1, "rA1Codes", "$B$15:$B$17"); Name(a1, "colCurrent", "$C$15:$C$17"); Name(a1, "colYr1", "$D$15:$D$17"); Name(a1, "colYr2", "$E$15:$E$17");
            Name(a1, "ExternalFormulas", "$A$18");
            // CF: notes in B:H below the CommentCol header.
            IXLWorksheet cf = Sheet(wb, "CF", "CF Carry forward notes");
            cf.Cell("B10").Value = "Comment";
            Name(cf, "CommentCol", "$B$10:$B$14"); Name(cf, "TabNameCol", "$A$10:$A$14"); Name(cf, "StatusCol", "$H$10:$H$14"); // the notes count reads these
            // I2: one share block (rows 5-16): name and date on its third row, named closing values on its eleventh (the
            // positional reading of versions before 2026 takes its twelfth row, so only the named path finds them).
            IXLWorksheet i2 = Sheet(wb, "I2", "I2 Shares");
            i2.Cell("C2").Value = 2026;
            Name(i2, "version", "$C$2"); Name(i2, "qI2InvestNo", "$C$3"); Name(i2, "rShare1", "$A$5:$J$16");
            Name(i2, "s1Name", "$C$7"); Name(i2, "s1Date", "$I$7"); Name(i2, "s1OpenNum", "$H$9"); Name(i2, "s1OpenVal", "$I$9");
            Name(i2, "s1ClosingNum", "$H$15"); Name(i2, "s1ClosingVal", "$I$15");
            i2.Rows(5, 16).Hide();
            // Q2: one loss block; last year's column C and J carry to C and F.
            IXLWorksheet q2 = Sheet(wb, "Q2", "Q2 Tax losses");
            Name(q2, "rExpand1", "$A$5:$J$6"); Name(q2, "rExpand1End", "$A$6:$J$6");
            // N, N1.1, N2.1: fixed-asset lead sheet and one register of each kind.
            Sheet(wb, "N", "N Fixed assets lead sheet");
            Name(Sheet(wb, "N1.1", "N1 Fixed assets"), "rOpeningBal", "$J$11");
            Name(Sheet(wb, "N2.1", "N2 Low value assets"), "rN2Opening", "$E$9");
            // R and R1.1: one rental property column (D) between the label (C) and total (E) columns.
            IXLWorksheet r = Sheet(wb, "R", "R Rental properties");
            Name(r, "rCalcMethod", "$C$3"); Name(r, "rCarryForward", "$C$4"); Name(r, "rPriorLossesPortfolio", "$A$6:$E$6");
            Name(r, "rPriorLossesByProperty", "$C$7:$E$7"); Name(r, "rIncludePropertyAll", "$C$10:$E$10"); Name(r, "rSaleDateAll", "$C$12:$E$12");
            Name(r, "rElectedAll", "$C$14:$E$14"); Name(r, "rElected", "$C$14"); Name(r, "rCarryForwardProperty", "$C$16:$E$16");
            IXLWorksheet r11 = Sheet(wb, "R1.1", "R1 Rental property");
            Name(r11, "rPropertyName", "$C$3"); Name(r11, "rPriorDisallowedInterest", "$C$8"); Name(r11, "rTotalDisallowedInterest", "$C$20");
            // Land Rich Entities: one owner; each section is header, owner row, template end row.
            IXLWorksheet lr = Sheet(wb, "Land Rich Entities", "Land rich entities");
            Name(lr, "rOwnerCount", "$C$3"); Name(lr, "rLR_OwnerList", "$B$6:$B$8"); Name(lr, "rOwnerListEnd", "$B$8");
            Name(lr, "rLR_Owner", "$B$12:$B$14"); Name(lr, "rLR_OwnerEnd", "$B$14"); Name(lr, "rLR_Property", "$B$16:$B$18");
            Name(lr, "rLR_NewOwner", "$B$18"); Name(lr, "rLR_Property1", "$B$20:$B$22"); Name(lr, "rLR_NewOwner1", "$B$22");
            // V1: the insurance section, its check cell and last/this year's columns.
            IXLWorksheet v1 = Sheet(wb, "V1", "V1 Expenses");
            v1.Cell("B7").Value = "£";
            v1.Cell("C7").Value = "Insurance";
            Name(v1, "rV1ChkIns", "$B$7"); Name(v1, "rV1Ins", "$A$8:$F$9"); Name(v1, "rInsTY", "$D$8:$D$9"); Name(v1, "rInsLY", "$E$8:$E$9");
            v1.Rows(8, 9).Hide();
            // V1's ACC section (its check cell and rows come from the letter sheets): last/this year's columns.
            Name(v1, "rACCTY", "$D$4:$D$5"); Name(v1, "rACCLY", "$E$4:$E$5");
            // V2a: farm type and the rows each type shows.
            IXLWorksheet v2a = Sheet(wb, "V2a", "V2a Farm home office");
            v2a.Cell("C3").Value = "Type One Farm";
            Name(v2a, "rFarmType", "$C$3"); Name(v2a, "rResetRows", "$A$5:$A$8"); Name(v2a, "rQMore20Justified", "$A$5");
            Name(v2a, "qMore20Justified", "$C$5"); Name(v2a, "rTable1", "$A$6"); Name(v2a, "rTable2", "$A$7"); Name(v2a, "rQExpApportioned", "$A$8");
        }

        private static IXLWorksheet Sheet(XLWorkbook wb, string name, string title)
        {
            if (wb.TryGetWorksheet(name, out IXLWorksheet ws)) return ws;
            ws = wb.AddWorksheet(name);
            ws.Cell("A1").Value = title;
            ws.DefinedNames.Add("STATUS", $"'{name}'!$Z$1");
            ws.Visibility = XLWorksheetVisibility.Hidden;
            return ws;
        }

        private static void Name(IXLWorksheet ws, string name, string address)
        {
            if (!ws.DefinedNames.Contains(name)) ws.DefinedNames.Add(name, $"'{ws.Name}'!{address}");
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
            workbench.Cell("F5").Value = "123-456-789";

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
            setup.Cell("C59").Value = "GST-ZR,GST-EX";
            setup.Cell("C60").Value = "TAX-NR";

            LastYearsRolledSheets(wb);
            return wb;
        }

        // "EWS Workpaper Old.xlsm": last year's workpaper in the old layout for importing settings: no TabNameCol name
        // on Hidden (the new layout's marker), the D3/GST codes in the six cells 8 to 3 rows above codePL, and the
        // GSTCodes and TaxationCodes lists the old import reads (GST codes from the fourth cell on, taxation codes from
        // the fifth) in place of the new layout's single cells.
        public static XLWorkbook MakeOldLayout()
        {
            XLWorkbook wb = MakeLastYear();
            wb.Worksheet("Hidden").DefinedNames.Delete("TabNameCol");
            IXLWorksheet setup = wb.Worksheet("Setup");
            for (int i = 0; i < 6; i++)
                setup.Cell(13 + i, 3).Value = (811 + i).ToString();
            setup.DefinedNames.Delete("GSTCodes");
            setup.DefinedNames.Delete("TaxationCodes");
            setup.DefinedNames.Add("GSTCodes", "'Setup'!$F$13:$F$18");
            setup.DefinedNames.Add("TaxationCodes", "'Setup'!$G$13:$G$18");
            setup.Cell("F16").Value = "GST-ZR";
            setup.Cell("F17").Value = "GST-EX";
            setup.Cell("G17").Value = "TAX-NR";
            return wb;
        }

        // Last year's values on the sheets that roll, each sheet visible.
        private static void LastYearsRolledSheets(XLWorkbook wb)
        {
            foreach (string name in new[] { "A1", "CF", "I2", "Q2", "N", "N1.1", "N2.1", "R", "R1.1", "Land Rich Entities", "V2a" })
                wb.Worksheet(name).Visibility = XLWorksheetVisibility.Visible;
            IXLWorksheet workbench = wb.Worksheet("Workbench");
            workbench.Cell("AA40").Value = 1;
            workbench.Cell("AA41").Value = 1;

            IXLWorksheet a1 = wb.Worksheet("A1");
            a1.Cell("C2").Value = 2025.2;
            a1.Cell("B3").Value = "A1-LY";
            a1.Cell("C3").Value = "Yes";
            for (int i = 0; i < 3; i++)
            {
                a1.Cell(15 + i, 3).Value = 100 * (i + 1);
                a1.Cell(15 + i, 4).Value = 90 * (i + 1);
            }
            IXLWorksheet v1 = wb.Worksheet("V1");
            v1.Cell("B7").Value = "R";
            v1.Cell("D8").Value = 340;
            v1.Cell("D9").Value = 60;
            v1.Cell("B3").Value = "R";
            v1.Cell("D4").Value = 275;
            IXLWorksheet cf = wb.Worksheet("CF");
            cf.Cell("B11").Value = "Debtor circularised";
            cf.Cell("C11").Value = 500;
            cf.Cell("B12").Value = "Follow up the bond";
            IXLWorksheet i2 = wb.Worksheet("I2");
            i2.Cell("C2").Value = 2026.1;
            i2.Cell("C3").Value = 1;
            i2.Cell("C7").Value = "Acme Shares";
            i2.Cell("I7").Value = "1/04/2025";
            i2.Cell("H15").Value = 1000;
            i2.Cell("I15").Value = 2500.5;
            IXLWorksheet q2 = wb.Worksheet("Q2");
            q2.Cell("C5").Value = "Loss 2024";
            q2.Cell("J5").Value = 1234;
            wb.Worksheet("N1.1").Cell("J59").Value = 8000;
            wb.Worksheet("N2.1").Cell("E45").Value = 650;

            IXLWorksheet r = wb.Worksheet("R");
            r.Cell("C3").Value = "Portfolio";
            r.Cell("C4").Value = 4200;
            r.Cell("D10").Value = "Yes";
            r.Cell("D11").Value = "100%";
            r.Cell("D12").Value = "n/a";
            r.Cell("D14").Value = "Not elected";
            r.Cell("D16").Value = 300;
            IXLWorksheet r11 = wb.Worksheet("R1.1");
            r11.Cell("C3").Value = "12 Rental Road";
            r11.Cell("C20").Value = 900;
            IXLWorksheet lr = wb.Worksheet("Land Rich Entities");
            lr.Cell("C3").Value = 1;
            lr.Cell("B7").Value = "Owner One Ltd";
            lr.Cell("C7").Value = 0.5;
            lr.Cell("K7").Value = 1200;
            lr.Cell("B13").Value = "Owner One Ltd";
            lr.Cell("K21").Value = 300;

            // Q4 and its register Q4b (this year's come from the sheet store): one shareholder, 20 shares bought last year.
            IXLWorksheet q4 = wb.AddWorksheet("Q4");
            q4.Cell("A1").Value = "Q4 Shareholdings";
            Name(q4, "STATUS", "$Z$1");
            q4.Cell("C2").Value = 2025.1;
            Name(q4, "version", "$C$2");
            q4.Cell("B6").Value = "Jane Smith";
            q4.Cell("C6").Value = 100;
            q4.Cell("D6").Value = 20;
            q4.Cell("E6").FormulaA1 = "C6+D6";
            Name(q4, "rHeader", "$B$5"); Name(q4, "rExpand1End", "$B$7:$E$7"); Name(q4, "colsToInsertBefore", "$E$3:$E$7");
            IXLWorksheet q4b = wb.AddWorksheet("Q4b");
            q4b.Cell("A1").Value = "Q4b Shareholdings register";
            Name(q4b, "STATUS", "$Z$1");
            q4b.Cell("D4").Value = "30/06/2025";
            q4b.Cell("B6").Value = "Jane Smith";
            q4b.Cell("C6").Value = 100;
            q4b.Cell("D6").Value = 20;
            q4b.Cell("E6").FormulaA1 = "C6+D6";
            Name(q4b, "change_date", "$D$4"); Name(q4b, "start_ty_changes", "$D$4"); Name(q4b, "end_ty", "$E$4"); Name(q4b, "rExpand1Link", "$B$7");

            // Supporting docs: a link on A4's row.
            wb.Worksheet("Supporting Docs").Cell("B4").FormulaA1 = "HYPERLINK(\"http://docs.example/a4-workings.pdf\",\"A4 workings\")";
            // Custom validation points: last year's heading and a second assignment.
            IXLWorksheet cv = wb.Worksheet("Custom Validation Points");
            cv.Cell("B2").Value = "Last year's firm checks";
            cv.Cell("A14").Value = "H1";
            cv.Cell("B14").Value = 2;
            cv.Cell("C14").Value = "Has the partner reviewed the cash position?";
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
