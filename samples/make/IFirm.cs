// Additions for iFirm. EWS workpaper: the firm's iFirm site in Setup!iFirmSiteURL (the host's local stand-in server)
// and the hidden workpaperCardId (blank: not a workpaper of the firm's document system until a card id is set).
// LORLEDOR workpaper: Setup!iFirmSiteURL, a Hidden sheet (rR_ClientGuid for Xero), COA, and the journal sheet
// "Journals" with the links "Import from GL" and "Upload Journal" and two journals (1000-1001).
using System;
using ClosedXML.Excel;
using static SamplesMake.Program;

namespace SamplesMake
{
    public static class IFirm
    {
        private const string Site = "http://127.0.0.1:5087/";

        public static void Extend(XLWorkbook wb)
        {
            if (wb.CustomProperty("wbID").GetValue<string>() == "LORLEDOR")
            {
                ExtendLorledor(wb);
                return;
            }
            wb.Worksheet("Setup").Cell("C6").Value = Site;
            IXLWorksheet hidden = wb.Worksheet("Hidden");
            hidden.Cell("BA61").Value = "workpaperCardId";
            hidden.DefinedNames.Add("workpaperCardId", "'Hidden'!$BB$61");
        }

        private static void ExtendLorledor(XLWorkbook wb)
        {
            IXLWorksheet setup = wb.Worksheet("Setup");
            setup.Cell("B6").Value = "iFirm site";
            setup.Cell("C6").Value = Site;
            setup.DefinedNames.Add("iFirmSiteURL", "'Setup'!$C$6");

            IXLWorksheet coa = wb.AddWorksheet("COA");
            coa.Cell("B2").Value = "Chart of accounts";

            IXLWorksheet hidden = wb.AddWorksheet("Hidden");
            hidden.Cell("A1").Value = "Hidden";
            hidden.Cell("BA60").Value = "rR_ClientGuid";
            hidden.DefinedNames.Add("rR_ClientGuid", "'Hidden'!$BB$60");
            hidden.Visibility = XLWorksheetVisibility.Hidden;

            // Columns as on the EWS D1 sheet: B Date, C Description, F No, G Ref, H Code, I Qty, J Debit, K Credit, L Narration.
            IXLWorksheet ws = wb.AddWorksheet("Journals");
            ws.Cell("A1").Value = "Journals";
            Link(ws.Cell("A3")).Value = "Import from GL";
            Link(ws.Cell("A4")).Value = "Upload Journal";
            ws.Cell("B2").Value = "Last journal posted";
            ws.DefinedNames.Add("rLastPosted", "'Journals'!$C$2");
            string[] heads = { "", "Date", "Description", "", "", "No", "Ref", "Code", "Qty", "Debit", "Credit", "Narration" };
            for (int c = 0; c < heads.Length; c++)
                ws.Cell(8, c + 1).Value = heads[c];
            ws.DefinedNames.Add("rJournalNos", "'Journals'!$F$9:$F$29");
            DateTime date = new DateTime(2026, 3, 31);
            Line(ws, 9, 1000, date, "LJ1", "Weaner calves bought", "310", 10, 4000, 0, "Calves from neighbour");
            Line(ws, 10, null, null, null, "Bank", "090", 0, 0, 4000, "Calves from neighbour");
            Line(ws, 12, 1001, date, "LJ2", "Livestock on hand", "610", 0, 1200, 0, "Stock valuation");
            Line(ws, 13, null, null, null, "Livestock sales", "200", 0, 0, 1200, "Stock valuation");
        }

        private static void Line(IXLWorksheet ws, int row, int? no, DateTime? date, string reference, string description, string code,
            double qty, double debit, double credit, string narration)
        {
            if (date.HasValue) ws.Cell(row, 2).Value = date.Value;
            ws.Cell(row, 3).Value = description;
            if (no.HasValue) ws.Cell(row, 6).Value = no.Value;
            if (reference != null) ws.Cell(row, 7).Value = reference;
            ws.Cell(row, 8).Value = code;
            if (qty != 0) ws.Cell(row, 9).Value = qty;
            if (debit != 0) ws.Cell(row, 10).Value = debit;
            if (credit != 0) ws.Cell(row, 11).Value = credit;
            ws.Cell(row, 12).Value = narration;
        }
    }
}
