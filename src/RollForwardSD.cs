/*
 * Copies supporting-document hyperlink cells for a named sheet from the LY workbook's "Supporting
 * Docs" worksheet into the TY one, and re-runs V2a sheet setup after that sheet's data is rolled
 * forward. RollForwardSD loads both Supporting Docs sheets when constructed. RollForward then
 * turns a sheet name into the names actually stored: Q3 becomes Q3a and Q3b, and a sheet with
 * copies becomes numbered names. RollForwardSDData copies each cell's formula and font, adding TY
 * columns when the TY row is shorter. Errors from each sheet are appended to ErrorMessage, so
 * later sheets still run.
 */
using Microsoft.Office.Interop.Excel;
using System;

namespace LorraRex
{
    internal class RollForwardSD
    {
        public SupportingDocsSheet SD_TY { get; set; }
        public SupportingDocsSheet SD_LY { get; set; }
        public Workbook WB_TY { get; set; }
        public Workbook WB_LY { get; set; }
        public string ErrorMessage { get; set; }
        public RollForwardSD(Workbook ty, Workbook ly)
        {
            WB_TY = ty;
            WB_LY = ly;
            // The sheets are loaded here. If either lookup fails, the error is logged and SD_LY
            // and SD_TY stay null, which RollForward checks before doing any work.
            SetSupportingDocs();

        }
        public void SetSupportingDocs()
        {
            try
            {
                // Both worksheets are fetched before either wrapper is built. A failed lookup
                // therefore leaves both properties unset rather than setting only one.
                Worksheet wsSD_LY = WB_LY.Worksheets["Supporting Docs"];
                Worksheet wsSD_TY = WB_TY.Worksheets["Supporting Docs"];
                SD_LY = new SupportingDocsSheet(wsSD_LY, true);
                SD_TY = new SupportingDocsSheet(wsSD_TY, true);
            }
            catch (Exception ex)
            {
                new ErrorLog(ex, false);    
            }
        }

        public void RollForward(string sheetName)
        {
            // If loading failed in the constructor, the call does nothing and records no error.
            if (SD_LY != null && SD_TY != null)
            {
                // Q3 has no row of its own: its rows are stored as Q3a and Q3b, so each is rolled
                // forward and the hidden-sheet lookup is skipped.
                if (sheetName == "Q3")
                {
                    RollForwardSDData("Q3a");
                    RollForwardSDData("Q3b");
                    return;
                }
                SheetData sheetData = new SheetData();
                HiddenSheet hiddenSheet = AddinModule.CurrentInstance.wsWorkpapers.hiddenSheet;
                // Calculation is switched to automatic before the hidden sheet is read, and it is
                // not restored in this method.
                AddinModule.CurrentInstance.ExcelApp.Calculation = XlCalculation.xlCalculationAutomatic;
                sheetData = hiddenSheet.RetrieveSheetData(sheetName);
                // For example, a SheetCount of 3 for "F1" rolls forward "F1.1", "F1.2" and "F1.3".
                // A count of zero uses the plain name.
                if (sheetData.SheetCount > 0)
                {
                    for (int i = 1; i <= sheetData.SheetCount; i++)
                    {
                        string sequentialSheetName = $"{sheetName}.{i}";
                        RollForwardSDData(sequentialSheetName);
                    }
                }
                else
                    RollForwardSDData(sheetName);
            }
        }

        public void RollForwardSDData(string sheetName)
        {
            Range rSD_LY = null, rHyperlinks_LY = null, rSD_TY = null, rHyperlinks_TY = null;
            Worksheet wsLY = null; Worksheet wsTY = null;
            try
            {
                string hyperlinksRangeLY = "";
                string hyperLinkRangeTY = "";

               hyperlinksRangeLY  = SD_LY.GetHyperlinkRangeForSheet(sheetName);


                // If LY has no row for the sheet, there is nothing to copy. If only TY lacks the
                // row, one is added and its range is looked up again.
                if (hyperlinksRangeLY == "")
                    return;
                else
                {
                    hyperLinkRangeTY = SD_TY.GetHyperlinkRangeForSheet(sheetName);
                    if (hyperLinkRangeTY == "")
                    {
                        SD_TY.AddRowSD(sheetName);
                        hyperLinkRangeTY = SD_TY.GetHyperlinkRangeForSheet(sheetName);
                    }
                }
                

                rSD_LY = SD_LY.WS.Range[hyperlinksRangeLY];
                rSD_TY = SD_TY.WS.Range[hyperLinkRangeTY];

                if (rSD_TY != null && rSD_LY != null)
                {
                    // The TY count is taken once. Once tyPos passes it, AddSDColumn runs before
                    // each further cell is written.
                    int hyperlinksTYCount = rSD_TY.Count;
                    int tyPos = 1;
                    for (int lyPos = 1; lyPos <= rSD_LY.Count; lyPos++)
                    {
                        if (tyPos > hyperlinksTYCount)
                            SD_TY.AddSDColumn();

                        rHyperlinks_LY = rSD_LY[lyPos];
                        rHyperlinks_TY = rSD_TY[tyPos];

                        // Blank LY cells copy nothing, but both positions still advance, so gaps
                        // stay aligned.
                        if (Convert.ToString((object)rHyperlinks_LY.Value2) != "" && rHyperlinks_LY.Value2 != null)
                        {
                            rHyperlinks_TY.Formula = rHyperlinks_LY.Formula;
                            rHyperlinks_TY.Font.Name = rHyperlinks_LY.Font.Name;
                            rHyperlinks_TY.Font.Size = rHyperlinks_LY.Font.Size;
                            rHyperlinks_TY.Font.Color = rHyperlinks_LY.Font.Color;
                            // A copied value starting with "_Object" also copies the named objects
                            // between the same-named sheets. Each worksheet is fetched once per
                            // call and then reused.
                            if (rHyperlinks_TY.Value2.ToString().IndexOf("_Object") == 0)
                            {
                                if (wsLY == null)
                                    wsLY = WB_LY.Sheets[sheetName];
                                if (wsTY == null)
                                    wsTY = WB_TY.Sheets[sheetName];

                                CopyObjects copyObjects = new CopyObjects(wsLY, wsTY);
                                copyObjects.Copy(rHyperlinks_TY.Value2);
                            }
                        }
                        // A merged LY cell over an unmerged TY cell skips one extra LY cell. For
                        // example, if LY cells 1 and 2 are merged, LY cell 3 goes to TY cell 2.
                        if(rHyperlinks_LY.MergeCells == true && rHyperlinks_TY.MergeCells != true)
                        {
                            lyPos++;
                        }
                        // The per-cell COM references are released on each pass, so they do not
                        // build up across the loop.
                        if (rHyperlinks_LY != null)
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(rHyperlinks_LY);
                        if (rHyperlinks_TY != null)
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(rHyperlinks_TY);

                        tyPos++;



                    }

                }
                return;
            }
            catch (Exception ex)
            {
                // The message is appended with the sheet name, so one failing sheet does not hide
                // the errors from earlier sheets.
                ErrorMessage += $"\r\n{sheetName}: Error importing supporting docs - technical message = {ex.Message}";
            }
            finally
            {
                if (wsLY != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(wsLY);
                if (wsTY != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(wsTY);

                if (rSD_LY != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rSD_LY);

                if (rHyperlinks_LY != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rHyperlinks_LY);

                if (rSD_TY != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rSD_TY);

                if (rHyperlinks_TY != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rHyperlinks_TY);

            }
        }
    }

    /// <summary>
    /// Adds V2a-specific updates after the base sheet roll-forward.
    /// </summary>
    internal class RollForwardV2a : RollForwardSheet
    {
        public RollForwardV2a(Workbook ty, Workbook ly, int ly_Version, string sheetName) : base(ty, ly, ly_Version, sheetName)
        {
        }

        public override void RollForwardSheetData()
        {
            Worksheet wsTY_V2a = null;
            try
            {
                // The base roll-forward and the V2a updates run only when CheckSheetIsVisible
                // returns true for "V2a" in the LY workbook.
                if (CheckSheetIsVisible(WB_LY, "V2a"))
                {
                    base.RollForwardSheetData();

                    wsTY_V2a = WB_TY.Sheets["V2a"];
                    V2aSheet v2a = new V2aSheet(wsTY_V2a);

                    AddinModule.CurrentInstance.ExcelApp.Calculation = XlCalculation.xlCalculationAutomatic;
                    v2a.SetFarmType();
                    v2a.FarmTypeUpdate();
                    v2a.Question_Expenses_Apportioned_Update();
                    v2a.Question_More_20_Justified_Update();
                }
                return;
            }
            catch (Exception ex)
            {
                // Unlike RollForwardSD, this assignment replaces any earlier ErrorMessage instead
                // of appending to it.
                ErrorMessage = "V2a: " + ex.Message;   
            }
            finally
            {
                if (wsTY_V2a != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(wsTY_V2a);
            }
        }

    }
}
