// Makes the sample workpapers in samples/ and the sheet store's templates in stubs/Servers/data/sheets2026/ (ClosedXML).
// Run from the repository: dotnet run --project samples/make
using System;
using System.IO;
using ClosedXML.Excel;

namespace SamplesMake
{
    /// <summary>
    /// Program builds every sample workpaper and sheet-store template as an in-memory ClosedXML
    /// workbook, and Main saves each one. Local, Global, Link and Status put in place the defined
    /// names and self-linking action cells that the other sample classes also rely on; RollForward
    /// reaches Link through a static import.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Each Make method returns a new, unsaved workbook, so the files do not depend on each
        /// other. MakeLastYear builds its own MakeEws workbook, and MakeOldLayout builds its own
        /// MakeLastYear. Any exception ends the run before the remaining files are written; success
        /// returns 0.
        /// </summary>
        public static int Main(string[] args)
        {
            // A folder passed as the first argument takes precedence over the search, so passing
            // "." uses the current directory as the repository root.
            string root = args.Length > 0 ? args[0] : FindRoot();
            string samples = Path.Combine(root, "samples");
            string store = Path.Combine(root, "stubs", "Servers", "data", "sheets2026");
            // Only the nested store folder is created here; it is left unchanged if it already
            // exists. The Save calls into samples rely on that folder already being present.
            Directory.CreateDirectory(store);

            Save(MakeEws(), Path.Combine(samples, "EWS Workpaper.xlsm"));
            Save(MakeLorledor(), Path.Combine(samples, "LORLEDOR Workpaper.xlsm"));
            Save(MakePlain(), Path.Combine(samples, "Plain workbook.xlsx"));
            Save(RollForward.MakeLastYear(), Path.Combine(samples, "EWS Workpaper LY.xlsm"));
            Save(RollForward.MakeOldLayout(), Path.Combine(samples, "EWS Workpaper Old.xlsm"));
            Save(MakeQ4b(), Path.Combine(store, "Q4b.xlsm"));
            Save(MakeF1(), Path.Combine(store, "F1.xlsm"));
            Journals.MakeStore(store);
            Save(LetterSheets.MakeO1(), Path.Combine(store, "O1.xlsm"));
            Save(LetterSheets.MakeP2(), Path.Combine(store, "P2.xlsm"));
            MultiSheets.MakeStore(store);
            return 0;
        }

        /// <summary>
        /// FindRoot starts at the working directory and moves up one parent at a time until it
        /// finds a folder holding the solution file. GetDirectoryName returns null above a
        /// filesystem root, which ends the loop and leads to the exception.
        /// </summary>
        private static string FindRoot()
        {
            string dir = Directory.GetCurrentDirectory();
            while (dir != null && !File.Exists(Path.Combine(dir, "LorraRex.sln")))
                dir = Path.GetDirectoryName(dir);
            return dir ?? throw new InvalidOperationException("run inside the repository or pass its folder");
        }

        internal static void Save(XLWorkbook wb, string path)
        {
            // EvaluateFormulasBeforeSaving makes ClosedXML compute formulas such as Hidden's IF
            // link targets and the Workbench VLOOKUPs, so their results are stored in the file.
            // The path is printed after each save as a progress line.
            wb.SaveAs(path, new SaveOptions { EvaluateFormulasBeforeSaving = true });
            Console.WriteLine(path);
        }

        // ---- helpers ----

        // A name local to the sheet.
        private static void Local(IXLWorksheet ws, string name, string address)
        {
            // The sheet name is always quoted, so sheets with spaces such as "Supporting Docs"
            // still give a valid reference. For example, Local(f, "rFSummary", "$B$5:$B$6") refers
            // to 'F'!$B$5:$B$6 and is visible only from sheet F.
            ws.DefinedNames.Add(name, $"'{ws.Name}'!{address}");
        }

        // A workbook-level name.
        private static void Global(XLWorkbook wb, string name, string sheet, string address)
        {
            // Workbook scope lets a formula on any sheet resolve the name, as the Workbench and
            // Supporting Docs formulas do with rHiddenLinkData.
            wb.DefinedNames.Add(name, $"'{sheet}'!{address}");
        }

        // An action cell: the code reacts to SheetFollowHyperlink and reads the cell's text; the link points at the cell itself.
        internal static IXLCell Link(IXLCell cell)
        {
            // The hyperlink target is the cell's own address, so following the link stays on that
            // cell. Returning the cell allows chaining, as in Link(q4.Cell("D3")).Value = "+
            // change".
            cell.SetHyperlink(new XLHyperlink($"'{cell.Worksheet.Name}'!{cell.Address}"));
            return cell;
        }

        // The sheet's review mode (blank = not locked, not tracked).
        private static void Status(IXLWorksheet ws)
        {
            // Because the name is local, every sheet that calls Status gets its own STATUS at Z1
            // without a clash. Z1 itself is left blank.
            Local(ws, "STATUS", "$Z$1");
        }

        // ---- EWS workpaper ----

        private static readonly string[] HiddenColumns =
        {
            "SheetTypeCol", "TabNameCol", "SheetTitleCol", "OnOffCol", "IndexCol", "SectionCol", "HyperlinkCol",
            "MultiSheetCol", "SheetCountCol", "FileNameCol", "JournalCol", "B1SectionCol", "NotesCountCol",
            "F1ODGSTCol", "F1UCGSTCol",
        };

        // SheetType, TabName, SheetTitle, OnOff, Index, Section, MultiSheet, SheetCount, FileName
        private static readonly object[][] HiddenRows =
        {
            new object[] { "Workbench", "Workbench", "Workbench", 1, 1, "n/a", 0, null, "n/a" },
            new object[] { "B1", "B1", "Review summary", 1, 2, "n/a", 0, null, "n/a" },
            new object[] { "A4", "A4", "Financial statements summary", 0, 10, "Compilation and Review", 0, null, "A4.xlsm" },
            new object[] { "Q4", "Q4", "Shareholdings", 0, 11, "Compilation and Review", 0, null, "Q4.xlsm" },
            new object[] { "Q4b", "Q4b", "Shareholdings register", 0, 11.1, "Compilation and Review", 0, null, "Q4.xlsm" },
            new object[] { "F", "F", "Bank reconciliation lead sheet", 1, 20, "Current Assets", 0, null, "F.xlsm" },
            new object[] { "F1", "F1", "Bank reconciliation", 0, 21, "Current Assets", 1, 0, "F1.xlsm" },
            new object[] { "Supporting Docs", "Supporting Docs", "Supporting documents", 1, 90, "n/a", 0, null, "n/a" },
            new object[] { "COA", "COA", "Chart of accounts", 1, 91, "n/a", 0, null, "n/a" },
            new object[] { "Setup", "Setup", "Setup", 1, 92, "n/a", 0, null, "n/a" },
            new object[] { "Custom Validation Points", "Custom Validation Points", "Custom validation points", 0, 93, "n/a", 0, null, "n/a" },
        };

        /// <summary>
        /// The sheets are added first in a fixed tab order. Hidden's index and each sheet's own
        /// names follow, then the Extend calls, which look sheets up by name and so need them all
        /// to exist already.
        /// </summary>
        public static XLWorkbook MakeEws()
        {
            XLWorkbook wb = new XLWorkbook();
            // The wbID custom property marks the kind of workbook: "EWS" here, "LORLEDOR" in
            // MakeLorledor, and none in MakePlain.
            wb.CustomProperties.Add("wbID", "EWS");

            IXLWorksheet workbench = wb.AddWorksheet("Workbench");
            IXLWorksheet b1 = wb.AddWorksheet("B1");
            IXLWorksheet a4 = wb.AddWorksheet("A4");
            IXLWorksheet f = wb.AddWorksheet("F");
            IXLWorksheet sd = wb.AddWorksheet("Supporting Docs");
            IXLWorksheet coa = wb.AddWorksheet("COA");
            IXLWorksheet setup = wb.AddWorksheet("Setup");
            IXLWorksheet cv = wb.AddWorksheet("Custom Validation Points");
            IXLWorksheet hidden = wb.AddWorksheet("Hidden");
            IXLWorksheet errorLog = wb.AddWorksheet("ErrorLog");

            // Hidden: the sheet index, columns A-Q, headers in row 1, whole-column names.
            string[] headers = { "SheetType", "TabName", "SheetTitle", "OnOff", "Index", "Section", "Hyperlink", "MultiSheet",
                "SheetCount", "FileName", "Journal", "B1Section", "NotesCount", "F1ODGST", "F1UCGST", "Sheet_Status", "Review_Status" };
            // The 17 headers fill A1:Q1.
            for (int c = 0; c < headers.Length; c++)
                hidden.Cell(1, c + 1).Value = headers[c];
            // HiddenColumns has 15 entries, so the whole-column names cover A to O only. Columns P
            // and Q get workbook-level names on the next lines instead.
            for (int c = 0; c < HiddenColumns.Length; c++)
            {
                // The number is 1-based: c = 0 gives "A" and the name refers to $A:$A; c = 14
                // gives "O".
                string col = XLHelper.GetColumnLetterFromNumber(c + 1);
                Local(hidden, HiddenColumns[c], $"${col}:${col}");
            }
            Global(wb, "Sheet_Status", "Hidden", "$P:$P");
            Global(wb, "Review_Status", "Hidden", "$Q:$Q");
            // The range starts at column B (TabName), so a VLOOKUP keyed on a tab name returns D
            // (OnOff) as column 3 and G (Hyperlink) as column 6. WorkbenchItem and SdTab depend on
            // these offsets.
            Global(wb, "rHiddenLinkData", "Hidden", "$B$1:$G$500");
            Local(hidden, "SheetInfo", "$A$1:$Q$500");
            // HiddenRows holds its nine values in a different order from the sheet columns.
            // MultiSheet r[6] goes to column 8 (H), SheetCount r[7] to column 9 (I), and FileName
            // r[8] to column 10 (J); column 7 gets a formula instead.
            for (int i = 0; i < HiddenRows.Length; i++)
            {
                object[] r = HiddenRows[i];
                // Row 1 holds the headers, so the 11 entries fill rows 2 to 12.
                int row = i + 2;
                hidden.Cell(row, 1).Value = (string)r[0];
                hidden.Cell(row, 2).Value = (string)r[1];
                hidden.Cell(row, 3).Value = (string)r[2];
                hidden.Cell(row, 4).Value = Convert.ToDouble(r[3]);
                hidden.Cell(row, 5).Value = Convert.ToDouble(r[4]);
                hidden.Cell(row, 6).Value = (string)r[5];
                // For row 2 (Workbench) this gives IF($D2=1,"#'Workbench'!A1","#rc"): a link to
                // the tab when OnOff is 1, and the literal "#rc" otherwise.
                hidden.Cell(row, 7).FormulaA1 = $"IF($D{row}=1,\"#'{r[1]}'!A1\",\"#rc\")";
                hidden.Cell(row, 8).Value = Convert.ToDouble(r[6]);
                if (r[7] != null)
                    hidden.Cell(row, 9).Value = Convert.ToDouble(r[7]);
                hidden.Cell(row, 10).Value = (string)r[8];
                hidden.Cell(row, 11).Value = 0;
                // Review.Extend later replaces this "n/a" with "CAReview" on F's row.
                hidden.Cell(row, 12).Value = "n/a";
                hidden.Cell(row, 13).Value = 0;
                hidden.Cell(row, 16).Value = 1; // EnumSheetStatus.not_started
            }
            // Single cells, kept right of column AX (DeleteSheetRow clears A..AX of a row).
            hidden.Cell("BA1").Value = "FirmName";
            // Column BA holds labels and BB holds values. FirmName's value cell is left blank.
            Local(hidden, "FirmName", "$BB$1");
            hidden.Cell("BA2").Value = "IsStatic";
            // IsStatic is stored as the text "0", not the number 0.
            hidden.Cell("BB2").Value = "0";
            Local(hidden, "IsStatic", "$BB$2");
            hidden.Cell("BA3").Value = "WBYear";
            // MakeLastYear overwrites this year with 2025.
            hidden.Cell("BB3").Value = 2026;
            Local(hidden, "WBYear", "$BB$3");

            // Workbench: client, job status and one item row per sheet; the glyph cell has the key to its right.
            workbench.Cell("A1").Value = "Workbench";
            Status(workbench);
            workbench.Cell("B2").Value = "Client";
            workbench.Cell("C2").Value = "Sample Client Limited";
            Local(workbench, "ClientName", "$C$2");
            workbench.Cell("B3").Value = "Entity type";
            workbench.Cell("C3").Value = "Company";
            Local(workbench, "qEntityType", "$C$3");
            workbench.Cell("B4").Value = "Job status";
            workbench.Cell("C4").Value = "Not started";
            Local(workbench, "qJobStatus", "$C$4");
            // rStatusUpdate names D4, the blank cell next to the job status.
            Local(workbench, "rStatusUpdate", "$D$4");
            workbench.Cell("B6").Value = "Compilation and Review";
            // The items sit in rows 7–8 under the heading in B6 and in rows 11–12 under B10, with
            // row 9 left empty between the sections.
            WorkbenchItem(workbench, 7, "A4", "Financial statements summary");
            WorkbenchItem(workbench, 8, "Q4", "Shareholdings");
            workbench.Cell("B10").Value = "Current Assets";
            WorkbenchItem(workbench, 11, "F", "Bank reconciliation lead sheet");
            WorkbenchItem(workbench, 12, "F1", "Bank reconciliation");
            // F1Qty starts at 0, the same as F1's SheetCount on Hidden.
            workbench.Cell("G12").Value = 0;
            Local(workbench, "F1Qty", "$G$12");

            // B1: the column names B1Sheet.SetColumns reads (local to B1).
            b1.Cell("A1").Value = "B1 Review summary";
            Status(b1);
            // Header cells run from column B to G (c + 2), so ReconciledCol names $G$4.
            // Review.Extend writes "P" into G7, under that header.
            string[] b1Cols = { "TabNameCol", "DescriptionCol", "WPBalCol", "GLBalCol", "CodeCol", "ReconciledCol" };
            string[] b1Heads = { "Tab", "Description", "W/P balance", "GL balance", "Code", "Reconciled" };
            for (int c = 0; c < b1Cols.Length; c++)
            {
                b1.Cell(4, c + 2).Value = b1Heads[c];
                Local(b1, b1Cols[c], "$" + XLHelper.GetColumnLetterFromNumber(c + 2) + "$4");
            }

            // A4: present, switched off and hidden.
            a4.Cell("A1").Value = "A4 Financial statements summary";
            Status(a4);
            // A4's OnOff is 0 on Hidden, so its sheet is hidden too. Q4 and F1, also switched off,
            // get no sheet here at all.
            a4.Visibility = XLWorksheetVisibility.Hidden;

            // F: the bank reconciliation lead sheet; rFSummary is the W/P ref column with a blank last row.
            f.Cell("A1").Value = "F Bank reconciliation lead sheet";
            Status(f);
            f.Cell("B5").Value = "W/P ref";
            f.Cell("C5").Value = "Bank account";
            f.Cell("D5").Value = "Statement balance";
            f.Cell("E5").Value = "General ledger";
            // rFSummary covers the header in B5 plus one blank row, B6.
            Local(f, "rFSummary", "$B$5:$B$6");
            Local(f, "colBank_accounts", "$C$5");
            Local(f, "colBank_statement_balance", "$D$5");
            Local(f, "colGeneral_ledger", "$E$5");

            // Supporting Docs: one row pair per tab; RowToCopy (with its blank follower) is the template pair.
            sd.Cell("A1").Value = "Supporting Docs";
            Status(sd);
            sd.Cell("A3").Value = "Tab";
            sd.Cell("B3").Value = "Documents";
            // Tabs go in rows 4 and 6, leaving rows 5 and 7 as the second row of each pair.
            // rSupportingDocsLastRow names F's row, A6:G6.
            SdTab(sd, 4, "A4");
            SdTab(sd, 6, "F");
            Local(sd, "rSDTabNames", "$A$4:$A$12");
            Local(sd, "rSupportingDocsLastRow", "$A$6:$G$6");
            Local(sd, "rSupportingDocsFirstRow", "$H$4");
            // RowToCopy names A14, and both rows 14 and 15 are hidden so the template pair does
            // not show.
            Local(sd, "RowToCopy", "$A$14");
            sd.Rows(14, 15).Hide();

            // COA: A1 blank = no GL data yet.
            coa.Cell("B2").Value = "Chart of accounts";

            // Setup
            setup.Cell("A1").Value = "Setup";
            // Each value goes in column C under the given name. qDownload is stored as the text
            // "1".
            SetupValue(setup, 2, "Accounting system", "qSystem", "Xero - API");
            SetupValue(setup, 3, "Download sheets before adding", "qDownload", "1");
            SetupValue(setup, 4, "Default journal sheet", "DefaultJournalSheet", "Gross to D3");
            // A null value leaves C5 blank but still names it. Review.Extend later writes
            // "partner" there.
            SetupValue(setup, 5, "Sheet protection password", "fPassword", null);
            SetupValue(setup, 6, "iFirm site", "iFirmSiteURL", null);
            // riFIrmSite spans A6:D6 of the row holding iFirmSiteURL, and that row is then hidden.
            Local(setup, "riFIrmSite", "$A$6:$D$6");
            setup.Row(6).Hide();

            // Custom Validation Points: CVSheets lists the sheet types that have custom points.
            cv.Cell("A1").Value = "Custom Validation Points";
            cv.Cell("A2").Value = "Sheet";
            // CVSheets is workbook-level and starts empty, from A3 down to A50.
            Global(wb, "CVSheets", "Custom Validation Points", "$A$3:$A$50");
            cv.Visibility = XLWorksheetVisibility.Hidden;

            hidden.Visibility = XLWorksheetVisibility.Hidden;

            // ErrorLog: time, message, stack.
            errorLog.Cell("A1").Value = "Time";
            errorLog.Cell("B1").Value = "Message";
            errorLog.Cell("C1").Value = "Stack trace";
            errorLog.Visibility = XLWorksheetVisibility.Hidden;

            // These calls look up Setup, Hidden, B1, Workbench and other sheets by name.
            // RollForward.Extend adds its Hidden rows after the last used cell in column A, so it
            // must run after HiddenRows has been written.
            NotesFlags.Extend(wb);
            EwsNavigation.Extend(wb);
            Journals.Extend(wb);
            LetterSheets.Extend(wb);
            MultiSheets.Extend(wb);
            Review.Extend(wb);
            SupportingDocs.Extend(wb);
            GlServices.Extend(wb);
            IFirm.Extend(wb);
            RollForward.Extend(wb);
            // Workbench is made the tab that is active when the file opens.
            workbench.SetTabActive();
            return wb;
        }

        /// <summary>
        /// The glyph in column B is a self-linking action cell. It shows "R" when the key's OnOff
        /// (column 3 of rHiddenLinkData) is 1 and "£" otherwise, in Wingdings 2. Column C holds a
        /// HYPERLINK to the key's Hidden column G target, with the key as its text; column E holds
        /// the title.
        /// </summary>
        private static void WorkbenchItem(IXLWorksheet ws, int row, string key, string title)
        {
            IXLCell glyph = Link(ws.Cell(row, 2));
            glyph.FormulaA1 = $"IF(VLOOKUP(\"{key}\",rHiddenLinkData,3,FALSE)=1,\"R\",\"£\")";
            glyph.Style.Font.FontName = "Wingdings 2";
            ws.Cell(row, 3).FormulaA1 = $"HYPERLINK(VLOOKUP(\"{key}\",rHiddenLinkData,6,FALSE),\"{key}\")";
            ws.Cell(row, 5).Value = title;
        }

        private static void SdTab(IXLWorksheet ws, int row, string tab)
        {
            // IFERROR makes a tab with no Hidden row link to "#rc" instead of showing #N/A.
            ws.Cell(row, 1).FormulaA1 = $"HYPERLINK(IFERROR(VLOOKUP(\"{tab}\",rHiddenLinkData,6,FALSE),\"#rc\"),\"{tab}\")";
        }

        /// <summary>
        /// The name is always added at column C of the row, even when the value is null and C stays
        /// blank.
        /// </summary>
        private static void SetupValue(IXLWorksheet ws, int row, string label, string name, string value)
        {
            ws.Cell(row, 2).Value = label;
            if (value != null)
                ws.Cell(row, 3).Value = value;
            Local(ws, name, $"$C${row}");
        }

        // ---- LORLEDOR workpaper ----

        public static XLWorkbook MakeLorledor()
        {
            // The LORLEDOR workbook has no Hidden, Workbench or B1 sheet, so only Lorledor.Extend
            // and IFirm.Extend run on it. Its names are lowercase: clientname and balancedate.
            XLWorkbook wb = new XLWorkbook();
            wb.CustomProperties.Add("wbID", "LORLEDOR");

            IXLWorksheet header = wb.AddWorksheet("Workpaper Header");
            header.Cell("A1").Value = "Workpaper Header";
            header.Cell("B3").Value = "Client";
            header.Cell("C3").Value = "Sample Farm Limited";
            Local(header, "clientname", "$C$3");
            header.Cell("B4").Value = "Balance date";
            // The balance date is stored as a date value, not as text.
            header.Cell("C4").Value = new DateTime(2026, 3, 31);
            Local(header, "balancedate", "$C$4");

            IXLWorksheet setup = wb.AddWorksheet("Setup");
            setup.Cell("A1").Value = "Setup";
            SetupValue(setup, 2, "Accounting system", "qSystem", "Xero");

            IXLWorksheet errorLog = wb.AddWorksheet("ErrorLog");
            errorLog.Cell("A1").Value = "Time";
            errorLog.Cell("B1").Value = "Message";
            errorLog.Cell("C1").Value = "Stack trace";
            errorLog.Visibility = XLWorksheetVisibility.Hidden;
            Lorledor.Extend(wb);
            IFirm.Extend(wb);

            header.SetTabActive();
            return wb;
        }

        // ---- a workbook that is not a workpaper (no wbID) ----

        public static XLWorkbook MakePlain()
        {
            // A workbook with no wbID property and no defined names.
            XLWorkbook wb = new XLWorkbook();
            wb.AddWorksheet("Sheet1").Cell("A1").Value = "Not a workpaper";
            return wb;
        }

        // ---- sheet store templates ----

        // Q4.xlsm is served as Q4b.xlsm: the shareholdings sheet Q4 and its register Q4b, added together.
        public static XLWorkbook MakeQ4b()
        {
            // The two sheets are built in one workbook, so they are added to a workpaper together.
            // Each sheet has its own local change_date.
            XLWorkbook wb = new XLWorkbook();

            IXLWorksheet q4 = wb.AddWorksheet("Q4");
            q4.Cell("A1").Value = "Q4 Shareholdings";
            Status(q4);
            q4.Cell("B2").Value = "Version";
            q4.Cell("C2").Value = 2026;
            Local(q4, "version", "$C$2");
            // D3 is a self-linking action cell, and it lies inside colShareChanges (D3:D7).
            Link(q4.Cell("D3")).Value = "+ change";
            q4.Cell("C4").Value = "Change date";
            Local(q4, "change_date", "$D$4");
            q4.Cell("B5").Value = "Shareholder";
            q4.Cell("C5").Value = "Opening shares";
            q4.Cell("D5").Value = "Change";
            q4.Cell("E5").Value = "Closing shares";
            // Rows 6 and 7 are the two template rows: closing shares = opening + change. rExpand1
            // covers both, and rExpand1End covers row 7 only.
            q4.Cell("E6").FormulaA1 = "C6+D6";
            q4.Cell("E7").FormulaA1 = "C7+D7";
            Local(q4, "colShareChanges", "$D$3:$D$7");
            Local(q4, "colsToInsertBefore", "$E$3:$E$7");
            Local(q4, "rExpand1", "$B$6:$E$7");
            Local(q4, "rExpand1End", "$B$7:$E$7");
            Local(q4, "rHeader", "$B$5");
            Local(q4, "colOpeningShares", "$C$3:$C$7");

            IXLWorksheet q4b = wb.AddWorksheet("Q4b");
            q4b.Cell("A1").Value = "Q4b Shareholdings register";
            Status(q4b);
            Link(q4b.Cell("B3")).Value = "+ prior year";
            q4b.Cell("B4").Value = "Change date";
            // Q4b's change_date is E4, while Q4's is D4. The local names do not clash because they
            // are scoped to different sheets.
            Local(q4b, "change_date", "$E$4");
            q4b.Cell("B5").Value = "Shareholder";
            q4b.Cell("C5").Value = "Prior years";
            q4b.Cell("D5").Value = "This year";
            q4b.Cell("E5").Value = "Change";
            q4b.Cell("F5").Value = "Shares";
            q4b.Cell("G5").Value = "Total";
            Local(q4b, "historical_col", "$C$4:$C$7");
            // end_ty and start_ty_changes both point at D4.
            Local(q4b, "end_ty", "$D$4");
            Local(q4b, "start_ty_changes", "$D$4");
            // a change is two columns (its date, linked to Q4's, and the shares), kept hidden as the template
            Local(q4b, "change_cols", "$E$4:$F$7");
            // Columns E and F form change_cols and stay hidden as the template for one change.
            q4b.Columns(5, 6).Hide();
            Local(q4b, "rExpand1Link", "$B$7");
            // The row total adds every column from C to F, including the hidden change columns.
            q4b.Cell("G6").FormulaA1 = "SUM(C6:F6)";
            q4b.Cell("G7").FormulaA1 = "SUM(C7:F7)";

            q4.SetTabActive();
            return wb;
        }

        // F1.xlsm: one bank reconciliation, copied and renamed F1.1, F1.2, ... by ShowMultiSheets.
        public static XLWorkbook MakeF1()
        {
            // F1 has a single sheet. Review status is at Z1, and its labelled value cells run down
            // column C.
            XLWorkbook wb = new XLWorkbook();
            IXLWorksheet f1 = wb.AddWorksheet("F1");
            f1.Cell("A1").Value = "F1 Bank reconciliation";
            Status(f1);
            f1.Cell("B2").Value = "Sheet";
            Local(f1, "SheetRef", "$C$2");
            f1.Cell("B4").Value = "Bank account";
            Local(f1, "nameBank", "$C$4");
            f1.Cell("B5").Value = "Bank statement balance";
            Local(f1, "bank_statement_bal", "$C$5");
            f1.Cell("B6").Value = "General ledger balance";
            Local(f1, "GLBal", "$C$6");
            f1.Cell("B7").Value = "Reconciled balance";
            // The reconciled balance copies the GL balance. With C6 blank, it evaluates to 0 when
            // the file is saved.
            f1.Cell("C7").FormulaA1 = "C6";
            Local(f1, "WPBal1", "$C$7");
            f1.Cell("B9").Value = "GST on deposits";
            f1.Cell("C9").Value = 0;
            // ODGST (C9) and UCGST (C10) start at 0 rather than blank.
            Local(f1, "ODGST", "$C$9");
            f1.Cell("B10").Value = "GST on unpresented cheques";
            f1.Cell("C10").Value = 0;
            Local(f1, "UCGST", "$C$10");
            return wb;
        }
    }
}
