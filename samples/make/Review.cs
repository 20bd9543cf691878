// Sheet status and review (issue 6): reviewer passwords and review-lock options on Setup, the Workbench job
// status and reconciliation flags on Hidden, F's reconciliation row on B1, and the very hidden Tracked Changes sheet.
using ClosedXML.Excel;

namespace SamplesMake
{
    public static class Review
    {
        public static void Extend(XLWorkbook wb)
        {
            IXLWorksheet setup = wb.Worksheet("Setup");
            IXLWorksheet hidden = wb.Worksheet("Hidden");
            IXLWorksheet b1 = wb.Worksheet("B1");

            // Setup: level 3 (also the sheet protection password), level 2 and level 1 reviewer passwords;
            // per review stage the lock ("R" = locked) and track-changes ("R" = tracked) options; sheets excluded per stage.
            setup.Cell("C5").Value = "partner";
            string[,] values =
            {
                { "Level 2 reviewer password", "rPasswordL2", "manager" },
                { "Level 1 reviewer password", "rPasswordL1", "senior" },
                { "Rework: lock sheets", "rLockRework", "" },
                { "Rework: track changes", "rTrackChangesOption", "R" },
                { "Level 1: lock sheets", "rLockL1", "" },
                { "Level 1: track changes", "rTrackChangesL1", "R" },
                { "Level 2: lock sheets", "rLockL2", "R" },
                { "Level 2: track changes", "rTrackChangesL2", "" },
                { "Complete: lock sheets", "rLockReviewOption", "R" },
                { "Complete: track changes", "rTrackChangesL3", "" },
                { "Complete: sheets not locked", "rExcludeReviewOption", "" },
                { "Level 2: sheets not locked", "rExcludeL2", "" },
                { "Level 1: sheets not tracked", "rExcludeL1", "" },
                { "Rework: sheets not tracked", "rExcludeRework", "" },
            };
            for (int i = 0; i < values.GetLength(0); i++)
            {
                int row = 100 + i;
                setup.Cell(row, 2).Value = values[i, 0];
                if (values[i, 2] != "")
                    setup.Cell(row, 3).Value = values[i, 2];
                setup.DefinedNames.Add(values[i, 1], $"'Setup'!$C${row}");
            }

            // Hidden: the Workbench job status follows the highest sheet status; the reconciliation flags of the
            // active sheet are pointed at its B1 rows by the add-in.
            hidden.Cell("BA40").Value = "rWBStatus";
            string[] descriptions = { "Not started", "In progress", "Needs review", "Rework required", "Level 1 review", "Level 2 review", "Complete", "Not applicable" };
            for (int i = 0; i < descriptions.Length; i++)
                hidden.Cell(40 + i, 56).Value = descriptions[i];
            hidden.Cell("BB40").FormulaA1 = "INDEX($BD$40:$BD$47,MAX($P$2:$P$500))";
            hidden.DefinedNames.Add("rWBStatus", "'Hidden'!$BB$40");
            hidden.Cell("BA41").Value = "rIsReconciled1";
            hidden.Cell("BB41").Value = "-1";
            hidden.DefinedNames.Add("rIsReconciled1", "'Hidden'!$BB$41");
            hidden.Cell("BA42").Value = "rIsReconciled2";
            hidden.Cell("BB42").Value = "-1";
            hidden.DefinedNames.Add("rIsReconciled2", "'Hidden'!$BB$42");
            foreach (IXLRow row in hidden.RowsUsed())
            {
                if (row.Cell(2).GetString() == "F")
                    row.Cell(12).Value = "CAReview";
            }

            // B1: F's row in the current assets section (EwsNavigation) reconciled ("P"; "O" = not reconciled).
            b1.Cell("G7").Value = "P";

            // Tracked Changes: very hidden until View Tracked Changes shows it.
            IXLWorksheet tracked = wb.AddWorksheet("Tracked Changes");
            tracked.Cell("A1").Value = "Tracked Changes";
            tracked.Cell("A2").Value = "Sheet";
            tracked.Cell("B2").Value = "Cell";
            tracked.Cell("C2").Value = "Old value";
            tracked.Cell("D2").Value = "New value";
            tracked.Visibility = XLWorksheetVisibility.VeryHidden;
        }
    }
}
