/*
 * Rolls the V1 expense analysis from last year's workbook into this year's, one section at a time.
 * RollForwardSheetData loads both V1 sheets into shared properties. For each section whose tick
 * cell in last year's sheet holds "R", it sets the same tick in this year's sheet, shows the
 * section's rows and calls RollForwardSection. RollForwardSection finds each pair of ranges either
 * by name or by offsetting from an rExpand anchor through the two CreateRangeFromSection methods.
 * It then makes both ranges the same height and copies the values.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;
using Excel = Microsoft.Office.Interop.Excel;


namespace LorraRex
{
    class RollForwardV1 : RollForwardSheet
    {
        public RollForwardV1(Microsoft.Office.Interop.Excel.Workbook ty, Microsoft.Office.Interop.Excel.Workbook ly, int ly_Version, string sheetName)
            : base(ty, ly, ly_Version, sheetName)
        {}

        /// <summary>
        /// Releases only sheets that are still set.
        /// </summary>
        ~RollForwardV1()
        { 
            if (lyV1 != null)
            { Marshal.ReleaseComObject(lyV1); }

            if (tyV1 != null)
            { Marshal.ReleaseComObject(tyV1); }
        }

        /// <summary>
        /// These sheet properties are shared with RollForwardSection and the CreateRangeFromSection
        /// methods, which read them directly, so they must be set before those methods run.
        /// </summary>
        public Microsoft.Office.Interop.Excel.Worksheet lyV1 { get; set; }
        public Microsoft.Office.Interop.Excel.Worksheet tyV1 { get; set; }
        public EWSBaseSheet bsLYV1 { get; set; }
        public EWSBaseSheet bsTYV1 { get; set; }
      
        public override void RollForwardSheetData()
        {            SheetProtect tySheetProt = null;
            // tySheetProt is declared outside the try so the catch block can reprotect this year's
            // sheet after an error.
            try
            {
                if (CheckSheetExists(WB_LY, "V1"))            {
                    // Continues only when AddSheet returns 1 or 2.
                    int rc = AddinModule.CurrentInstance.wsWorkpapers.AddSheet("V1", "");
             if (rc == 1 || rc == 2) {                lyV1 = WB_LY.Sheets["V1"];
                    tyV1 = WB_TY.Sheets["V1"];

                    bsLYV1 = new EWSBaseSheet(lyV1, false);             bsTYV1 = new EWSBaseSheet(tyV1, false);

                    string strStatus = bsTYV1.reviewStatus.Status;
                    if (strStatus != "LOCKED" && strStatus != "TRACK CHANGES")
                    {
                        // Protection on this year's V1 is checked before any write. It is restored
                        // at the end of the block, or in the catch block on error.
                        tySheetProt = new SheetProtect("V1");
                        tySheetProt.CheckProtection();

                        // Each section follows the same pattern: a tick value of "R" in last
                        // year's sheet copies the tick, shows the section's rows in this year's
                        // sheet and rolls its data. Sections without the tick are left unchanged.
                        if (bsLYV1.GetRangeValue("rT2ChkACC") == "R")
                        {
                            bsTYV1.SetRangeValue<string>("R", "rT2ChkACC");                 bsTYV1.HideShowRows("rV1ACC", false, false);

                            // Section 1 uses offset 14, so the fallback reads 14 columns right of
                            // rExpand1 in last year's sheet and 15 in this year's.
                            RollForwardSection("rACCLY", "rACCTY", 1,14);
                        }


                        if (bsLYV1.GetRangeValue("rV1ChkEnt") == "R")                        {
                            bsTYV1.SetRangeValue<string>("R", "rV1ChkEnt");
                            bsTYV1.HideShowRows("rV1Ent", false, false);
                            // Each code range has the same name in both sheets. If a name is
                            // missing, the fallback looks up rExpand0, and a failed lookup gives
                            // an empty address, so nothing is copied.
                            RollForwardSection("codeV1EntDeduct", "codeV1EntDeduct", 0, 0);
                            RollForwardSection("codeV1EntNonDeduct", "codeV1EntNonDeduct", 0, 0);
                            RollForwardSection("codeV1EntGst", "codeV1EntGst", 0, 0);

                            // The amounts sit 12 columns right of each code range in last year's
                            // sheet and 13 in this year's. This is the same one-column shift that
                            // the section fallback applies.
                            string rnLYDed = bsLYV1.GetRangeOffsetAddress("codeV1EntDeduct", 0, 12);
                            string rnTYDed = bsTYV1.GetRangeOffsetAddress("codeV1EntDeduct", 0, 13);
                            string rnLYNonDed = bsLYV1.GetRangeOffsetAddress("codeV1EntNonDeduct", 0, 12);
                            string rnTYNonDed = bsTYV1.GetRangeOffsetAddress("codeV1EntNonDeduct", 0, 13);

                            RollForwardSection(rnTYDed, rnLYDed, 0, 0);
                            RollForwardSection(rnTYNonDed, rnLYNonDed, 0, 0);        }


                        if (bsLYV1.GetRangeValue("rV1ChkIns") == "R")
                        {                            bsTYV1.SetRangeValue<string>("R", "rV1ChkIns");
                            bsTYV1.HideShowRows("rV1Ins", false, false);

                            RollForwardSection("rInsLY", "rInsTY", 2, 14);
                        }


                        if (bsLYV1.GetRangeValue("rV1ChkInt") == "R")
                        {                            bsTYV1.SetRangeValue<string>("R", "rV1ChkInt");                     bsTYV1.HideShowRows("rV1Int", false, false);

                            // Interest has five sub-ranges, each with its own rExpand section,
                            // numbered 3 to 7.
                            RollForwardSection("rIntBOLY", "rIntBOTY", 3, 13);
                            RollForwardSection("rIntHPLY", "rIntHPTY", 4, 13);
                            RollForwardSection("rIntBLLY", "rIntBLTY", 5, 13);
                            RollForwardSection("rIntOLY", "rIntOTY", 6, 13);
                            RollForwardSection("rUOMILY", "rUOMITY", 7, 13);                        }


                        if (bsLYV1.GetRangeValue("rV1ChkLea") == "R")                        {
                            bsTYV1.SetRangeValue<string>("R", "rV1ChkLea");                         bsTYV1.HideShowRows("rV1Lea", false, false);

                            RollForwardSection("rLPLY", "rLPTY", 8, 13);
                        }


                        if (bsLYV1.GetRangeValue("rV1ChkLeg") == "R")                        {
                            bsTYV1.SetRangeValue<string>("R", "rV1ChkLeg");                         bsTYV1.HideShowRows("rV1Leg", false, false);
                            RollForwardSection("rLegalLY", "rLegalTY", 9, 13);
                        }


                        if (bsLYV1.GetRangeValue("rV1ChkRat") == "R")
                        {                            bsTYV1.SetRangeValue<string>("R", "rV1ChkRat");
                            bsTYV1.HideShowRows("rV1Rat", false, false);

                            RollForwardSection("rRatesLY", "rRatesTY", 10, 13);
                        }


                        if (bsLYV1.GetRangeValue("rV1ChkRen") == "R")                        {                            bsTYV1.SetRangeValue<string>("R", "rV1ChkRen");                         bsTYV1.HideShowRows("rV1Ren", false, false);                            RollForwardSection("rRentLY", "rRentTY", 11, 13);
                        }


                        if (bsLYV1.GetRangeValue("rV1ChkRep") == "R")
                        {
                            bsTYV1.SetRangeValue<string>("R", "rV1ChkRep");
                            bsTYV1.HideShowRows("rV1Rep", false, false);

                            RollForwardSection("rRMLY", "rRMTY", 12, 13);                        }


                        if (bsLYV1.GetRangeValue("rV1ChkVeh") == "R")
                        {
                            bsTYV1.SetRangeValue<string>("R", "rV1ChkVeh");                         bsTYV1.HideShowRows("rV1Veh", false, false);
                            RollForwardSection("rVELY", "rVETY", 13, 13);
                        }


                        if (bsLYV1.GetRangeValue("rV1ChkNon") == "R")                        {
                            bsTYV1.SetRangeValue<string>("R", "rV1ChkNon");                         bsTYV1.HideShowRows("rV1Non", false, false);

                            // Non-deductible uses section 17, out of sequence with the analysis
                            // sections 14 to 16 that follow.
                            RollForwardSection("rNonDeductLY", "rNonDeductTY", 17, 13);
                        }


                        if (bsLYV1.GetRangeValue("rV1ChkAna") == "R")                        {
                            bsTYV1.SetRangeValue<string>("R", "rV1ChkAna");
                            bsTYV1.HideShowRows("rV1Ana", false, false);

                            RollForwardSection("rARELY", "rARETY", 14, 13);
                            RollForwardSection("rARGPLY", "rARGPTY", 15, 13);
                            RollForwardSection("rAROLY", "rAROTY", 16, 13);
                        }
                        // Reached only when no exception occurred; otherwise the catch block calls
                        // Reprotect.
                        tySheetProt.Reprotect(false);
                    }
                }
             }
            }
            catch (Exception ex)
            { ErrorMessage = "V1: " + ex.Message; tySheetProt?.Reprotect(false); }
            finally
            {
                // Each sheet is released and then set to null, so the finalizer does not release
                // the same sheet again.
                if (lyV1 != null)
                { Marshal.ReleaseComObject(lyV1); lyV1 = null; }

                if (tyV1 != null)
                { Marshal.ReleaseComObject(tyV1); tyV1 = null; }
            }
        }

        #region RollForwardSection

        /// <summary>
        /// Copies one section's values from last year's V1 to this year's. The fallback uses
        /// rExpand{section}, offset by tYCol columns in last year's sheet and by tYCol + 1 in this
        /// year's. Example: with section 3, tYCol 13 and rExpand3 at B20, it reads O20 and writes
        /// P20.
        /// </summary>
        public void RollForwardSection(string lyRange, string tyRange, int section,int tYCol)
        {
            Microsoft.Office.Interop.Excel.Range rLY = null;
            Microsoft.Office.Interop.Excel.Range rTY = null;
            Microsoft.Office.Interop.Excel.Range lyRows = null;            Microsoft.Office.Interop.Excel.Range tyRows = null;

            try
            {
                // When the name exists in last year's sheet, both ranges are taken by name.
                // Otherwise the rExpand anchor is used.
                if (bsLYV1.CheckIfRangeExists(lyRange))             {

                    rLY = lyV1.get_Range(tyRange);                    rTY = tyV1.get_Range(lyRange);
                }
                else
                {
                    // An empty address means the anchor lookup failed, so the section is skipped
                    // and nothing is copied.
                    string lyAddressFrom = CreateRangeFromSectionLY(section, tYCol);                    if (lyAddressFrom == "") { return; }

                    rLY = lyV1.get_Range(lyAddressFrom);

                    string tyAddressFrom = CreateRangeFromSectionTY(section, tYCol + 1);
                    if (tyAddressFrom == "")
                    { return; }
                    rTY = tyV1.get_Range(tyAddressFrom);
                }

                lyRows = rLY.Rows;               
                tyRows = rTY.Rows;

                // Row counts are equalised before copying by adding rows to the shorter side one
                // at a time. With 5 last-year rows and 3 this-year rows, two rows are added to
                // this year's range.
                if (lyRows.Count > tyRows.Count)                {
                    for (double x = tyRows.Count; x < lyRows.Count; x += 1)                     {
                        bsTYV1.CheckForExpandableRange_AddRow(rTY);
                    }
                }
                else if (tyRows.Count > lyRows.Count)                {
                    for (double x = lyRows.Count; x < tyRows.Count; x += 1)                     {
                        bsLYV1.CheckForExpandableRange_AddRow(rLY);                    }
                }
                // Value transfers a two-dimensional value array, so formulas in the source arrive
                // as their results.
                rTY.Value = rLY.Value;
            }
            finally
            {
                if (rLY != null)
                { Marshal.ReleaseComObject(rLY); }
                if (rTY != null)
                { Marshal.ReleaseComObject(rTY); }

                if (lyRows != null)
                { Marshal.ReleaseComObject(lyRows); }

                if (tyRows != null)
                { Marshal.ReleaseComObject(tyRows); }
            }
        }

        /// <summary>
        /// Returns the relative A1 address of the range offset lYCol columns right of
        /// rExpand{Section} in last year's sheet. Any failure, such as a missing name, returns an
        /// empty string. Both COM objects are released in finally.
        /// </summary>
        public string CreateRangeFromSectionLY(int Section, int lYCol)
        {
            Microsoft.Office.Interop.Excel.Range rangeToFind = null;
            Microsoft.Office.Interop.Excel.Range offsetRange = null;

            try
            {
                rangeToFind = lyV1.get_Range("rExpand" + Section.ToString());
                offsetRange = rangeToFind.get_Offset(0, lYCol);
                return (offsetRange.get_Address(false, false, Excel.XlReferenceStyle.xlA1, System.Type.Missing, System.Type.Missing).ToString());
            }
            catch
            {
                return "";
            }
            finally
            {
                if (rangeToFind != null)
                { Marshal.ReleaseComObject(rangeToFind); }

                if (offsetRange != null)
                { Marshal.ReleaseComObject(offsetRange); }
            }
        }

        /// <summary>
        /// Performs the same lookup against this year's sheet. RollForwardSection passes a column
        /// offset that is already one higher than last year's.
        /// </summary>
        public string CreateRangeFromSectionTY(int Section, int tYCol)
        {
            Microsoft.Office.Interop.Excel.Range rangeToFind = null;
            Microsoft.Office.Interop.Excel.Range offsetRange = null;

            try
            {
                rangeToFind = tyV1.get_Range("rExpand" + Section.ToString());
                offsetRange = rangeToFind.get_Offset(0, tYCol);
                return (offsetRange.get_Address(false, false, Excel.XlReferenceStyle.xlA1, System.Type.Missing, System.Type.Missing).ToString());
            }
            catch
            {
                return "";
            }
            finally
            {
                if (rangeToFind != null)
                { Marshal.ReleaseComObject(rangeToFind); }

                if (offsetRange != null)
                { Marshal.ReleaseComObject(offsetRange); }
            }
        }
        #endregion
    }
}
