// The letter sheets' part of the samples: the EWS workpaper gains the sheets and names the letter-sheet
// handlers read (A2, A2t, IR6B, A3, B2a/B2c, Q1, Q3a/Q3b, T1, T2, U1, V1, V2, V2a, V3, I2, L1, O, D4, and A4's IR10
// table), and the sheet store gains the term-loan sheet O1 and the hire-purchase sheet P2.
using System;
using System.Linq;
using ClosedXML.Excel;
using static SamplesMake.Program;

namespace SamplesMake
{
    public static class LetterSheets
    {
        // SheetType/TabName, SheetTitle, OnOff, Index, Section, MultiSheet, FileName
        private static readonly object[][] HiddenRows =
        {
            new object[] { "A2", "Compilation letter", 1, 12, "Compilation and Review", 0, "A2.xlsm" },
            new object[] { "A2t", "Compilation letter (trust)", 1, 12.1, "Compilation and Review", 0, "A2t.xlsm" },
            new object[] { "A3", "Client queries", 1, 13, "Compilation and Review", 0, "A3.xlsm" },
            new object[] { "IR6B", "IR6B information", 0, 14, "Compilation and Review", 0, "IR6B.xlsm" },
            new object[] { "D4", "P&L trial balance", 1, 15, "Compilation and Review", 0, "D4.xlsm" },
            new object[] { "O", "Term loans lead sheet", 1, 30, "Liabilities", 0, "O.xlsm" },
            new object[] { "O1", "Term loans", 0, 31, "Liabilities", 1, "O1.xlsm" },
            new object[] { "P", "Hire purchase lead sheet", 1, 32, "Liabilities", 0, "P.xlsm" },
            new object[] { "P2", "Hire purchase", 0, 33, "Liabilities", 1, "P2.xlsm" },
            new object[] { "Q1", "Imputation credits", 1, 40, "Tax", 0, "Q1.xlsm" },
            new object[] { "Q3a", "Capital gains", 1, 41, "Tax", 0, "Q3a.xlsm" },
            new object[] { "U1", "Income", 1, 50, "Tax", 0, "U1.xlsm" },
            new object[] { "V1", "Expenses", 1, 51, "Tax", 0, "V1.xlsm" },
            new object[] { "V2", "Home office", 1, 52, "Tax", 0, "V2.xlsm" },
            new object[] { "V3", "Nil taxable income", 1, 53, "Tax", 0, "V3.xlsm" },
            new object[] { "B2a", "Review points (Senior)", 1, 3.9, "n/a", 0, "B2a.xlsm" },
            new object[] { "B2c", "Review points (Manager)", 1, 4.1, "n/a", 0, "B2c.xlsm" },
            new object[] { "Q3b", "Capital gains pre 1990", 1, 41.1, "Tax", 0, "Q3b.xlsm" },
            new object[] { "T1", "Interest and other income", 1, 45, "Tax", 0, "T1.xlsm" },
            new object[] { "T2", "Investment income", 1, 46, "Tax", 0, "T2.xlsm" },
            new object[] { "L1", "Adjustments", 1, 16, "Compilation and Review", 0, "L1.xlsm" },
        };

        // A Hidden row per sheet { tab, title, on/off, index, section, multi, file }, unless the tab has one already.
        internal static void AddHiddenRows(IXLWorksheet hidden, object[][] rows)
        {
            int row = hidden.LastRowUsed().RowNumber() + 1;
            foreach (object[] r in rows)
            {
                if (hidden.Column(1).CellsUsed().Any(c => c.GetString() == (string)r[0])) continue;
                hidden.Cell(row, 1).Value = (string)r[0];
                hidden.Cell(row, 2).Value = (string)r[0];
                hidden.Cell(row, 3).Value = (string)r[1];
                hidden.Cell(row, 4).Value = Convert.ToDouble(r[2]);
                hidden.Cell(row, 5).Value = Convert.ToDouble(r[3]);
                hidden.Cell(row, 6).Value = (string)r[4];
                hidden.Cell(row, 7).FormulaA1 = $"IF($D{row}=1,\"#'{r[0]}'!A1\",\"#rc\")";
                hidden.Cell(row, 8).Value = Convert.ToDouble(r[5]);
                if ((int)r[5] == 1) hidden.Cell(row, 9).Value = 0;
                hidden.Cell(row, 10).Value = (string)r[6];
                hidden.Cell(row, 11).Value = 0;
                hidden.Cell(row, 12).Value = "n/a";
                hidden.Cell(row, 13).Value = 0;
                hidden.Cell(row, 16).Value = 1;
                row++;
            }
        }

        public static void Extend(XLWorkbook wb)
        {
            IXLWorksheet hidden = wb.Worksheet("Hidden");
            AddHiddenRows(hidden, HiddenRows);
            hidden.Cell("BB1").Value = "Sample Accountants";

            IXLWorksheet setup = wb.Worksheet("Setup");
            setup.Cell("B20").Value = "Depreciation code";
            setup.Cell("C20").Value = "400";
            Local(setup, "A1Source6", "$C$20");
            setup.Cell("B21").Value = "P&L code";
            setup.Cell("C21").Value = "200";
            Local(setup, "codePL", "$C$21");
            setup.Cell("B22").Value = "Code separator";
            Local(setup, "Separator", "$C$22");
            setup.Cell("B23").Value = "B1 range option";
            Local(setup, "rB1RangeOpt", "$C$23");

            // A2: the compilation letter; the work is the workbook's VBA (A2Export, A2Change).
            IXLWorksheet a2 = Sheet(wb, "A2", "A2 Compilation letter");
            Link(a2.Cell("B3")).Value = "Export to separate workbook";
            a2.Cell("B5").Value = "Addressee";

            // A2t: a link to the IR6B sheet.
            IXLWorksheet a2t = Sheet(wb, "A2t", "A2t Compilation letter (trust)");
            Link(a2t.Cell("B3")).Value = "View IR6B Information";

            // IR6B: block 1 with its show / hide link.
            IXLWorksheet ir6b = Sheet(wb, "IR6B", "IR6B information");
            Link(ir6b.Cell("B3")).Value = "show / hide";
            Local(ir6b, "qIR6B_b1", "$B$3");
            ir6b.Cell("B4").Value = "Beneficiary details";
            ir6b.Cell("B5").Value = "Distributions";
            Local(ir6b, "IR6B_b1", "$A$4:$F$5");
            ir6b.Visibility = XLWorksheetVisibility.Hidden;

            // A3: the client queries note sheet (Tab | Date | Author | Comment | Status from row 5): three queries and the links.
            IXLWorksheet a3 = Sheet(wb, "A3", "A3 Client queries");
            Link(a3.Cell("G2")).Value = "Create email";
            Link(a3.Cell("G3")).Value = "Sheet";
            Link(a3.Cell("H3")).Value = "Date";
            object[][] queries =
            {
                new object[] { "V2", new DateTime(2026, 5, 3), "Please send the power accounts", "Open" },
                new object[] { "Q1", new DateTime(2026, 4, 20), "Confirm the dividends received", "Resolved" },
                new object[] { "A2", new DateTime(2026, 5, 1), "Explain the loan from the shareholder", "" },
            };
            for (int i = 0; i < queries.Length; i++)
            {
                a3.Cell(5 + i, 1).Value = (string)queries[i][0];
                a3.Cell(5 + i, 2).Value = (DateTime)queries[i][1];
                a3.Cell(5 + i, 3).Value = "Preparer";
                a3.Cell(5 + i, 4).Value = (string)queries[i][2];
                a3.Cell(5 + i, 5).Value = (string)queries[i][3];
            }
            Local(a3, "rTable", "$A$5:$E$7");
            Local(a3, "sheetCol", "$A$5:$A$7");
            Local(a3, "DateCol", "$B$5:$B$30");
            Local(a3, "CommentCol", "$D$5:$D$30");
            Local(a3, "StatusCol", "$E$5:$E$30");

            // Q1: trust rows, hidden unless the entity is a trust.
            IXLWorksheet q1 = Sheet(wb, "Q1", "Q1 Imputation credits");
            q1.Cell("B5").Value = "Trust PIE imputation credits";
            Local(q1, "rTrustPIEICs", "$A$5:$F$6");

            // Q3a: the non-standard reconciliation rows.
            IXLWorksheet q3a = Sheet(wb, "Q3a", "Q3a Capital gains");
            Link(q3a.Cell("B3")).Value = "hide / show reconciliation";
            q3a.Cell("B5").Value = "Non-standard reconciliation";
            Local(q3a, "rQ3aReconcileNonStandard", "$A$5:$F$6");

            // U1: the salary and wages question and its section.
            IXLWorksheet u1 = Sheet(wb, "U1", "U1 Income");
            u1.Cell("B3").Value = "Salary and wages?";
            Local(u1, "qSalWages", "$C$3");
            u1.Cell("B4").Value = "Employer";
            Local(u1, "rSalWages", "$A$4:$F$5");
            u1.Rows(4, 5).Hide();

            // V1: the ACC section and its R/£ check cell.
            IXLWorksheet v1 = Sheet(wb, "V1", "V1 Expenses");
            Link(v1.Cell("B3")).Value = "£";
            Local(v1, "rT2ChkACC", "$B$3");
            v1.Cell("C3").Value = "ACC";
            v1.Cell("C4").Value = "ACC levies paid";
            Local(v1, "rV1ACC", "$A$4:$F$5");
            v1.Rows(4, 5).Hide();

            // V2: claim method and the gross/net GST rows.
            IXLWorksheet v2 = Sheet(wb, "V2", "V2 Home office");
            v2.Cell("B3").Value = "Claim method";
            v2.Cell("C3").Value = "Method 1 - proportion";
            Local(v2, "rClaimMethod", "$C$3");
            v2.Cell("B5").Value = "Method 1";
            Local(v2, "rMethod1", "$A$5:$F$5");
            v2.Cell("B6").Value = "Method 2";
            Local(v2, "rMethod2", "$A$6:$F$6");
            v2.Cell("B8").Value = "Expenses incl. GST";
            v2.Cell("C8").Value = 1150;
            Local(v2, "rExpWithGST", "$C$8");
            v2.Cell("B9").Value = "GST";
            v2.Cell("C9").Value = 150;
            Local(v2, "V2GSTTotal", "$C$9");
            Local(v2, "V2GST", "$A$9:$F$9");
            v2.Cell("B10").Value = "Use of home";
            Local(v2, "amountV2UOHAO", "$C$10");
            v2.Cell("B11").Value = "GST claimed";
            Local(v2, "amountV2GST", "$C$11");
            v2.Cell("C12").FormulaA1 = "C8";
            Local(v2, "V2GrossTotal", "$C$12");

            // V3: the goal seek is the workbook's VBA (NilTaxableIncome).
            IXLWorksheet v3 = Sheet(wb, "V3", "V3 Nil taxable income");
            Link(v3.Cell("B3")).Value = "Goal seek";

            // O: the term loans lead sheet, decimal version; rOSummary has a blank last row.
            IXLWorksheet o = Sheet(wb, "O", "O Term loans lead sheet");
            o.Cell("B2").Value = "Version";
            o.Cell("C2").Value = 2025.1;
            Local(o, "version", "$C$2");
            string[] oHeads = { "W/P ref", "Lender", "Business interest", "Private interest", "Current", "Term", "Accrued interest", "Current LY", "Term LY" };
            string[] oCols = { null, "colLender_name", "colBusinessInt", "colPrivateInt", "colCurrent", "colTerm", "colAccruedInt", "colCurrent_LY", "colTerm_LY" };
            for (int c = 0; c < oHeads.Length; c++)
            {
                o.Cell(5, c + 2).Value = oHeads[c];
                if (oCols[c] != null) Local(o, oCols[c], "$" + XLHelper.GetColumnLetterFromNumber(c + 2) + "$5");
            }
            Local(o, "rOSummary", "$B$5:$B$6");
            IXLWorksheet workbench = wb.Worksheet("Workbench");
            workbench.Cell("G14").Value = 0;
            Local(workbench, "O1Qty", "$G$14");

            // P: the hire purchase lead sheet; rPSummary has a blank last row.
            IXLWorksheet psheet = Sheet(wb, "P", "P Hire purchase lead sheet");
            string[] pHeads = { "W/P ref", "Lender", "Interest", "Balance", "Unexpired", "Current", "Term" };
            for (int c = 0; c < pHeads.Length; c++)
                psheet.Cell(5, c + 2).Value = pHeads[c];
            Local(psheet, "rPSummary", "$B$5:$B$6");

            // D4: the P&L trial balance; headings row 8, codes from B9. CopyFromCOA (VBA) fills it.
            IXLWorksheet d4 = Sheet(wb, "D4", "D4 P&L trial balance");
            Link(d4.Cell("B3")).Value = "Run report";

            // A4: the IR10 table (box, GL codes, formula 3 columns left of the codes).
            IXLWorksheet a4 = wb.Worksheet("A4");
            Link(a4.Cell("B2")).Value = "copy GL codes from B1";
            Link(a4.Cell("D2")).Value = "Export IR10 data";
            a4.Cell("B4").Value = "Box";
            a4.Cell("C4").Value = "Balance";
            a4.Cell("F4").Value = "GL codes";
            for (int box = 1; box <= 13; box++)
            {
                a4.Cell(4 + box, 2).Value = box;
                if (box == 2) a4.Cell(4 + box, 1).Value = "Sales";
            }
            Local(a4, "BoxNos", "$B$5:$B$17");
            Local(a4, "GLCodes", "$F$5:$F$17");
            a4.Range("F5:F17").Style.NumberFormat.Format = "@";
            Local(a4, "rIR10Box1", "$C$5");
            Local(a4, "CRAccounts", "$F$5:$F$8");
            Local(a4, "LastYearBal", "$F$30:$F$42");
            // B1: a P&L row with its tab ID and code (sales, S1 (1), IR10 box 2).
            IXLWorksheet b1 = wb.Worksheet("B1");
            b1.Cell("B40").Value = "S1 (1)";
            b1.Cell("C40").Value = "Sales";
            b1.Cell("F40").Value = "100";
            Local(b1, "PLTabName", "$B$40:$B$42");
            // A4: a current-asset code already in box 3, whose formula Import GL Data writes.
            a4.Cell("F7").Value = "090";

            // B2a / B2c: review-point note sheets (Tab | Date | Author | Comment | Status from row 5, no points yet)
            // with the "Sheet" and "Date" sort links.
            foreach (string b2 in new[] { "B2a", "B2c" })
            {
                IXLWorksheet ws = Sheet(wb, b2, b2 + " Review points");
                string[] heads = { "Tab", "Date", "Author", "Comment", "Status" };
                string[] names = { "TabNameCol", "DateCol", "AuthorCol", "CommentCol", "StatusCol" };
                for (int c = 0; c < heads.Length; c++)
                {
                    ws.Cell(4, c + 1).Value = heads[c];
                    string col = XLHelper.GetColumnLetterFromNumber(c + 1);
                    Local(ws, names[c], $"${col}$5:${col}$30");
                }
                Link(ws.Cell("G3")).Value = "Sheet";
                Link(ws.Cell("H3")).Value = "Date";
                Local(ws, "rTable", "$A$5:$E$30");
                Local(ws, "sheetCol", "$A$5:$A$30");
            }

            // Q3b: the pre-1990 columns, hidden until shown.
            IXLWorksheet q3b = Sheet(wb, "Q3b", "Q3b Capital gains pre 1990");
            Link(q3b.Cell("B3")).Value = "Show pre 1990";
            q3b.Cell("E4").Value = "Cost 1990";
            q3b.Cell("F4").Value = "Value 1990";
            Local(q3b, "rQ3bPre1990", "$E$4:$F$6");
            q3b.Columns(5, 6).Hide();

            // T1: the interest section (check cell, rows, extra rows and their +/- rows link); T2: the NZ interest section.
            IXLWorksheet t1 = Sheet(wb, "T1", "T1 Interest and other income");
            Link(t1.Cell("B3")).Value = "£";
            Local(t1, "rT1ChkIR", "$B$3");
            t1.Cell("C3").Value = "Interest receivable";
            t1.Cell("C4").Value = "Bank interest";
            Local(t1, "rT1IR", "$A$4:$F$5");
            Link(t1.Cell("C5")).Value = "+/- rows";
            Local(t1, "rHideShowIR", "$C$5");
            t1.Cell("C6").Value = "Other interest";
            Local(t1, "rT1IRExtra", "$A$6:$F$6");
            t1.Rows(4, 6).Hide();
            IXLWorksheet t2 = Sheet(wb, "T2", "T2 Investment income");
            Link(t2.Cell("B3")).Value = "£";
            Local(t2, "rT2ChkNZI", "$B$3");
            t2.Cell("C3").Value = "NZ interest received";
            t2.Cell("C4").Value = "Term deposit";
            Local(t2, "rT2NZI", "$A$4:$F$5");
            t2.Cell("C6").Value = "Other deposits";
            Local(t2, "rT2NZIExtra", "$A$6:$F$6");
            t2.Rows(4, 6).Hide();

            // V2a: the farm's value and type (Type One: question rows 5, table 2 on row 7, table 1 on row 6 when
            // more than 20% is justified), the GST row and the gross/net cell.
            IXLWorksheet v2a = Sheet(wb, "V2a", "V2a Farm home office");
            v2a.Cell("B2").Value = "Farm value";
            Local(v2a, "rV2Value", "$C$2");
            v2a.Cell("C3").Value = "Type One Farm";
            Local(v2a, "rFarmType", "$C$3");
            v2a.Cell("B5").Value = "More than 20% justified?";
            Local(v2a, "qMore20Justified", "$C$5");
            Local(v2a, "rQMore20Justified", "$A$5");
            Local(v2a, "rTable1", "$A$6");
            Local(v2a, "rTable2", "$A$7");
            Local(v2a, "rQExpApportioned", "$A$8");
            Local(v2a, "rResetRows", "$A$5:$A$8");
            v2a.Cell("B12").Value = "GST";
            Local(v2a, "V2GST", "$A$12:$F$12");
            v2a.Cell("B13").Value = "Journal";
            Local(v2a, "rGrossNet", "$C$13");
            v2a.Visibility = XLWorksheetVisibility.Hidden;

            // I2: the number of investments and three share blocks, hidden until counted.
            IXLWorksheet i2 = Sheet(wb, "I2", "I2 Shares");
            i2.Cell("C2").Value = 2026;
            Local(i2, "version", "$C$2");
            i2.Cell("B3").Value = "Number of investments";
            Local(i2, "qI2InvestNo", "$C$3");
            Local(i2, "rShare1", "$A$5:$J$16");
            Local(i2, "rShare2", "$A$17:$J$28");
            Local(i2, "rShare3", "$A$29:$J$40");
            i2.Rows(5, 40).Hide();
            i2.Visibility = XLWorksheetVisibility.Hidden;

            // L1: the adjustments sheet with one expandable range (rows 5-6, template row 6).
            IXLWorksheet l1 = Sheet(wb, "L1", "L1 Adjustments");
            l1.Cell("B4").Value = "Adjustment";
            l1.Cell("C4").Value = "Debit";
            l1.Cell("D4").Value = "Credit";
            l1.Cell("B5").Value = "Accrued expenses";
            Local(l1, "rExpand1", "$B$5:$E$6");
            Local(l1, "rExpand1End", "$B$6:$E$6");
        }

        // O1.xlsm: one term loan, copied and renamed O1.1, O1.2, ... by ShowMultiSheets.
        public static XLWorkbook MakeO1()
        {
            XLWorkbook wb = new XLWorkbook();
            IXLWorksheet o1 = wb.AddWorksheet("O1");
            o1.Cell("A1").Value = "O1 Term loan";
            Local(o1, "STATUS", "$Z$1");
            Link(o1.Cell("B2")).Value = "Goal seek";
            string[] names = { "Lender", "Business", "Private", "Current", "Term", "amountOBalance" };
            for (int i = 0; i < names.Length; i++)
            {
                o1.Cell(4 + i, 2).Value = names[i];
                Local(o1, names[i], $"$C${4 + i}");
            }
            o1.Cell("C4").Value = "Sample Bank";
            o1.Range("C4:C9").Style.Protection.Locked = false;
            o1.Cell("B3").Value = "Sheet";
            Local(o1, "SheetRef", "$C$3");
            o1.Cell("E4").FormulaA1 = "C7+C8";
            Local(o1, "WPBal1", "$E$4");
            return wb;
        }

        // P2.xlsm: one hire purchase; rPeriodNo numbers the periods 1-312 (rows 10-321, up to P2Sheet's cap), all but 30 hidden.
        public static XLWorkbook MakeP2()
        {
            XLWorkbook wb = new XLWorkbook();
            IXLWorksheet p2 = wb.AddWorksheet("P2");
            p2.Cell("A1").Value = "P2 Hire purchase";
            Local(p2, "STATUS", "$Z$1");
            Link(p2.Cell("B2")).Value = "Goal seek";
            p2.Cell("B3").Value = "Sheet";
            Local(p2, "SheetRef", "$C$3");
            string[] names = { "Lender", "Interest", "Balance", "Unexpired", "Current", "Term" };
            for (int i = 0; i < names.Length; i++)
            {
                p2.Cell(4 + i, 5).Value = names[i];
                Local(p2, names[i], $"$F${4 + i}");
            }
            p2.Cell("G4").FormulaA1 = "F8+F9";
            Local(p2, "WPBal1", "$G$4");
            p2.Cell("B8").Value = "Number of periods";
            Local(p2, "rPeriodNoInput", "$C$8");
            p2.Cell("C8").Style.Protection.Locked = false;
            for (int n = 1; n <= 312; n++)
                p2.Cell(9 + n, 2).Value = n;
            Local(p2, "rPeriodNo", "$B$10:$B$321");
            p2.Rows(40, 321).Hide();
            return wb;
        }

        internal static IXLWorksheet Sheet(XLWorkbook wb, string name, string title)
        {
            if (wb.TryGetWorksheet(name, out IXLWorksheet ws)) return ws;
            ws = wb.AddWorksheet(name, wb.Worksheet("Supporting Docs").Position);
            ws.Cell("A1").Value = title;
            Local(ws, "STATUS", "$Z$1");
            return ws;
        }

        internal static void Local(IXLWorksheet ws, string name, string address)
        {
            if (!ws.DefinedNames.Contains(name)) ws.DefinedNames.Add(name, $"'{ws.Name}'!{address}");
        }
    }
}
