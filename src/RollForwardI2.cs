/*
 * Rolls the I2 shareholding investments from last year's workbook into this year's. It runs only
 * when last year's workbook has an I2 sheet and AddSheet("I2") returns 1 or 2. Each investment
 * block counted in last year's qI2InvestNo is shown on this year's sheet. That block's name and
 * date are copied across, and its closing value and closing number become this year's opening
 * value and opening number. A LOCKED or TRACK CHANGES sheet this year is left untouched. Any
 * exception ends the roll and is kept in ErrorMessage with an "I2: " prefix instead of being
 * thrown.
 */
using System;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;

namespace LorraRex
{
    class RollForwardI2 : RollForwardSheet
    {
        public RollForwardI2(Microsoft.Office.Interop.Excel.Workbook ty, Microsoft.Office.Interop.Excel.Workbook ly, int ly_Version, string sheetName) : base(ty, ly, ly_Version, sheetName)
        {

        }

        /// <summary>
        /// The two Worksheet references taken from the Sheets collections are released in finally,
        /// on success and after an exception alike.
        /// </summary>
        public override void RollForwardSheetData()
        {
            Worksheet LyI2Sheet = null;
            Worksheet TyI2Sheet = null;
            Range lyRange = null;
            Range tyRange = null;

            try
            {
                if (CheckSheetExists(WB_LY, "I2"))
                {
                    int sheetResult = AddinModule.CurrentInstance.wsWorkpapers.AddSheet("I2");

                    //1 if the user selected to replace the existing sheet, 2 if the sheet did not exist in the TY file in the first place
                    if (sheetResult == 1 || sheetResult == 2)
                    {
                        LyI2Sheet = WB_LY.Sheets["I2"];
                        TyI2Sheet = WB_TY.Sheets["I2"];

                        EWSBaseSheet LyI2 = new EWSBaseSheet(LyI2Sheet);
                        EWSBaseSheet TyI2 = new EWSBaseSheet(TyI2Sheet);

                        string status = TyI2.reviewStatus.Status;
                        if (status != "LOCKED" && status != "TRACK CHANGES")
                        {
                            // If qI2InvestNo does not parse, nothing is rolled; a count of 0 skips
                            // the loop. The count comes from last year, so this year's rShare
                            // blocks must exist for each index up to it.
                            if (int.TryParse(LyI2.GetRangeValue("qI2InvestNo"), out int LyNumShares))
                            {
                                for (int share = 1; share <= LyNumShares; share++)
                                {
                                    // Shows this year's block before writing to it, so a block
                                    // beyond this year's own count is still made visible.
                                    TyI2.HideShowRows("rShare" + share.ToString(), false);
                                    double LyVersion;
                                    // An unparsable or missing version leaves 0, which takes the
                                    // older, fixed-offset branch.
                                    double.TryParse(LyI2.GetRangeValue("version"), out LyVersion);
                                    string Name;
                                    string Date;
                                    decimal Value;
                                    int Number;
                                    if (LyVersion >= 2026)
                                    {
                                        Name = LyI2.GetRangeValue(string.Format("s{0}Name", share.ToString()));
                                        Date = LyI2.GetRangeValue(string.Format("s{0}Date", share.ToString()));
                                        decimal.TryParse(LyI2.GetRangeValue(string.Format("s{0}ClosingVal", share.ToString())), out Value);
                                        int.TryParse(LyI2.GetRangeValue(string.Format("s{0}ClosingNum", share.ToString())), out Number);
                                    }
                                    else
                                    {
                                        // Older layouts sit at fixed offsets from the block's
                                        // first row. With a block starting at row 40, the name is
                                        // read from R42C3, the date from R42C9, the closing value
                                        // from R51C9 and the closing number from R51C8.
                                        double LyRow = LyI2.GetFirstRowInRange("rShare" + share.ToString());
                                        Name = LyI2.GetRangeValue_R1C1(LyRow + 2, 3);
                                        Date = LyI2.GetRangeValue_R1C1(LyRow + 2, 9);
                                        // A value or number that fails to parse stays 0 and is
                                        // written as 0.
                                        decimal.TryParse(LyI2.GetRangeValue_R1C1(LyRow + 11, 9), out Value);
                                        int.TryParse(LyI2.GetRangeValue_R1C1(LyRow + 11, 8), out Number);
                                    }
                                    TyI2.SetRangeValue<string>(Name, string.Format("s{0}Name", share.ToString()));
                                    TyI2.SetRangeValue<string>(Date, string.Format("s{0}Date", share.ToString()));
                                    // Last year's closing figures become this year's opening
                                    // figures.
                                    TyI2.SetRangeValue<decimal>(Value, string.Format("s{0}OpenVal", share.ToString()));
                                    TyI2.SetRangeValue<int>(Number, string.Format("s{0}OpenNum", share.ToString()));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Later steps of the roll are skipped, and the message is left for the caller to
                // report.
                ErrorMessage = "I2: " + ex.Message;
            }
            finally
            {
                if (LyI2Sheet != null)
                    Marshal.ReleaseComObject(LyI2Sheet);

                if (TyI2Sheet != null)
                    Marshal.ReleaseComObject(TyI2Sheet);

                if (lyRange != null)
                    Marshal.ReleaseComObject(lyRange);

                if (tyRange != null)
                    Marshal.ReleaseComObject(tyRange);
            }

        }
    }
}
