using ClosedXML.Excel;

namespace SamplesMake
{
    // Supporting Docs sheet additions: the remembered location (rSupportLink), the hidden template column
    // that "+ column" copies (rNewCol, just left of the owner column H), the sheet's action cells,
    // and Setup's link and FYI settings.
    public static class SupportingDocs
    {
        public static void Extend(XLWorkbook wb)
        {
            IXLWorksheet sd = wb.Worksheet("Supporting Docs");
            sd.Cell("I1").Value = "Last location";
            sd.DefinedNames.Add("rSupportLink", "'Supporting Docs'!$J$1");
            sd.DefinedNames.Add("rNewCol", "'Supporting Docs'!$G$3");
            sd.Column(7).Hide();
            foreach (var action in new[] { ("B2", "browse"), ("C2", "show all"), ("D2", "hide unused rows"), ("F2", "+ column") })
            {
                IXLCell cell = sd.Cell(action.Item1);
                cell.Value = action.Item2;
                cell.SetHyperlink(new XLHyperlink($"'Supporting Docs'!{action.Item1}"));
            }

            // The link option in the rHyperlinkOption row: "Absolute" keeps chosen paths, "Relative" makes them relative to the workpaper's folder.
            IXLWorksheet setup = wb.Worksheet("Setup");
            setup.Cell(13, 3).Value = "Absolute";
            setup.DefinedNames.Add("rRelativeAbsoluteLink", "'Setup'!$C$13");

            // FYI: the practice's API access key and secret (the FYI stand-in's sample credentials) and the link kind.
            foreach (var setting in new[] { (40, "FYI access key", "rFYIID", "sample-fyi-id"), (41, "FYI access secret", "rFYISecret", "sample-fyi-secret"), (42, "FYI link type", "FYILinkType", "Download URL") })
            {
                setup.Cell(setting.Item1, 2).Value = setting.Item2;
                setup.Cell(setting.Item1, 3).Value = setting.Item4;
                setup.DefinedNames.Add(setting.Item3, $"'Setup'!$C${setting.Item1}");
            }
        }
    }
}
