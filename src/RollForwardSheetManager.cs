/*
 * Chooses a roll-forward class by sheet name, runs it against the WB_TY and WB_LY workbooks, and
 * can then roll that sheet's supporting documents. The two workbooks and LY_version are set once
 * in the constructor and passed to every roller created. Errors are not thrown to the caller.
 * Instead, each call appends its messages to ErrorMessage, so one manager can process many sheets
 * and report all their failures together.
 */
using LorraRex;
using LorraRex;
using Microsoft.Office.Interop.Excel;
using System;

namespace LorraRex
{

    /// <summary>
    /// ErrorMessage is never cleared inside this class, so it keeps growing across every
    /// RollSheetForward call on the same instance.
    /// </summary>
    class RollForwardSheetManager
    {
        public Workbook WB_TY { get; set; }
        public Workbook WB_LY { get; set; }
        public int LY_version { get; set; }
        /// <summary>
        /// Starts as null; string += treats null as empty, so the first appended message becomes
        /// the whole value.
        /// </summary>
        public string ErrorMessage { get; set; }
        public bool PrintSupportingDocs { get; set; }
        public RollForwardSheetManager(Workbook ty, Workbook ly, int ly_Version, bool printSupportingDocs)
        {
            this.WB_TY = ty;
            this.WB_LY = ly;
            this.LY_version = ly_Version;
            this.PrintSupportingDocs = printSupportingDocs;
        }

        /// <summary>
        /// Dispatches on an exact, case-sensitive sheet name. For example, "V2a" gets
        /// RollForwardV2a, while "v2a" or "Q1" fall through to the generic RollForwardSheet. Each
        /// roller receives the same WB_TY, WB_LY and LY_version plus the sheet name.
        /// </summary>
        public void RollSheetForward(string sheetName, bool rollSD)
        {
            RollForwardSheet rollForwardSheet = null;
            
            try
            {
                switch (sheetName)
                {
                    case "A1":
                        {
                            rollForwardSheet = new RollForwardA1(WB_TY, WB_LY, LY_version, sheetName);
                            rollForwardSheet.RollForwardSheetData();
                            break;
                        }

                    case "Custom Validation Points":
                        {
                            rollForwardSheet = new RollForwardValidationPoints(WB_TY, WB_LY, LY_version, sheetName);
                            rollForwardSheet.RollForwardSheetData();
                            break;
                        }
                    case "CF":
                        {
                            rollForwardSheet = new RollForwardCF(WB_TY, WB_LY, LY_version, sheetName);
                            rollForwardSheet.RollForwardSheetData();
                            break;
                        }
                    case "I2":
                        {
                            rollForwardSheet = new RollForwardI2(WB_TY, WB_LY, LY_version, sheetName);
                            rollForwardSheet.RollForwardSheetData();
                            break;
                        }
                    case "H1":
                        {
                            rollForwardSheet = new RollForwardH1(WB_TY, WB_LY, LY_version, sheetName);
                            rollForwardSheet.RollForwardSheetData();
                            break;
                        }
                    case "N1":
                        {
                            rollForwardSheet = new RollForwardN1(WB_TY, WB_LY, LY_version, sheetName);
                            rollForwardSheet.RollForwardSheetData();
                            break;
                        }
                    case "N2":
                        {
                            rollForwardSheet = new RollForwardN2(WB_TY, WB_LY, LY_version, sheetName);
                            rollForwardSheet.RollForwardSheetData();
                            break;
                        }
                    case "Workbench":
                        {
                            rollForwardSheet = new RollForwardWorkbench(WB_TY, WB_LY, LY_version, sheetName);
                            rollForwardSheet.RollForwardSheetData();
                            break;
                        }
                    case "Q2":
                        {
                            rollForwardSheet = new RollForwardQ2(WB_TY, WB_LY, LY_version, sheetName);
                            rollForwardSheet.RollForwardSheetData();
                            break;
                        }
                    case "Q4":
                        {
                            rollForwardSheet = new RollForwardQ4(WB_TY, WB_LY, LY_version, sheetName);
                            rollForwardSheet.RollForwardSheetData();
                            break;
                        }
                    case "R":
                        {
                            rollForwardSheet = new RollForwardR(WB_TY, WB_LY, LY_version, sheetName);
                            rollForwardSheet.RollForwardSheetData();
                            break;
                        }
                    case "Land Rich Entities":
                        {
                            rollForwardSheet = new RollForwardLandRich(WB_TY, WB_LY, LY_version, sheetName);
                            rollForwardSheet.RollForwardSheetData();
                            break;
                        }
                    case "V1":
                        {
                            rollForwardSheet = new RollForwardV1(WB_TY, WB_LY, LY_version, sheetName);
                            rollForwardSheet.RollForwardSheetData();
                            break;
                        }
                    case "V2":
                        {
                            rollForwardSheet = new RollForwardV2(WB_TY, WB_LY, LY_version, sheetName);
                            rollForwardSheet.RollForwardSheetData();
                            break;
                        }
                    case "V2a":
                        {
                            rollForwardSheet = new RollForwardV2a(WB_TY, WB_LY, LY_version, sheetName);
                            rollForwardSheet.RollForwardSheetData();
                            break;
                        }            
                    // Any name without its own case, such as "Q1", is rolled by the generic
                    // RollForwardSheet, so giving a sheet a dedicated roller needs a new case
                    // here.
                    default:
                        {
                            rollForwardSheet = new RollForwardSheet(WB_TY, WB_LY, LY_version, sheetName);
                            rollForwardSheet.RollForwardSheetData();
                            break;
                        }
                }

                // Supporting documents are rolled only after the sheet data step returns; if the
                // sheet roller throws, control jumps to the catch and this step is skipped.
                if(rollSD)
                {
                    RollForwardSD rollForwardSD = new RollForwardSD(WB_TY, WB_LY);
                    rollForwardSD.RollForward(sheetName);
                    // The supporting-document message is appended with no newline of its own and
                    // before the sheet roller's message. ErrorMessage therefore lists supporting
                    // documents first, then the sheet.
                    ErrorMessage += rollForwardSD.ErrorMessage;
                }
                // A sheet roller that completes but records problems still contributes its
                // message, followed by a newline.
                if(rollForwardSheet.ErrorMessage != null)
                {
                    ErrorMessage += rollForwardSheet.ErrorMessage + "\n";
                }
            }
            catch (Exception ex)
            {
                // Builds one entry from any message the roller had already recorded, plus the
                // sheet name and the exception text. For example, a failing "CF" roll adds "CF: "
                // followed by the exception message on its own line. The null-conditional covers a
                // constructor that threw before rollForwardSheet was assigned.
                ErrorMessage += (rollForwardSheet?.ErrorMessage != null ? rollForwardSheet.ErrorMessage + "\n" : "") + sheetName + ": " + ex.Message + "\n";
            }
        }
    }
}
