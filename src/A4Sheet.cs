/*
 * Fills a worksheet's GLCodes column with GL account codes for numbered IR10 boxes, writes a
 * balance formula next to each code, and exports the box values to a new workbook. GetCodesFromB1
 * walks a fixed table that maps each box to B1 tab ids, asks the B1 sheet for the code behind each
 * id, and appends it to that box's row. It then adds the Setup depreciation code to box 13 and
 * rebuilds the formula for every non-empty GLCodes cell. Each formula goes three columns left of
 * its code cell and calls MMA_AccountBal with that cell's address and two flags taken from the
 * LastYearBal and CRAccounts ranges. Single-cell edits and hyperlink clicks reuse these paths, and
 * every COM reference taken is released in a finally block.
 */
using System;

using System.Collections.Generic;

using System.Data;


using System.Linq;


using System.Windows.Forms;

using Excel = Microsoft.Office.Interop.Excel;

namespace LorraRex {
   public class A4Sheet : EWSBaseSheet {

        #region Constructors
        public A4Sheet(Excel.Worksheet pWS) : base(pWS, false) {
        }



        public A4Sheet(string SheetName)
            : base(SheetName) {

        }
        #endregion Constructors

        #region Event Handling
        public void HandleSheetActivate() {
            base.HandleSheetActivate();
            ForceCalculation();
        }

        /// <summary>
        /// Non-static workbooks switch to the Workbench sheet and then pull codes from B1. Static
        /// workbooks only hide the integrated columns and show the integrated rows, so their code
        /// cells are not touched.
        /// </summary>
        public override void PrepareWorksheet_Single(SheetData sheetData) {
            base.PrepareWorksheet_Single(sheetData);
            if(!thisWorkbook.isStatic) {
                thisWorkbook.NavigateToSheet("Workbench");
                GetCodesFromB1();
            }
            else {
                FormatForStatic();
            }
        }

        public void HandleSheetUpdate(Excel.Range range) {
            base.HandleSheetUpdate(range);
            try {

                // Only an edit to a single GLCodes cell that leaves a value rebuilds a formula.
                // Multi-cell pastes and cleared cells leave the formulas beside them unchanged.
                if (CheckIntercept("GLCodes", range) && range.Value2 != null) {
                    if(range.Count == 1) {
                        Functions.Events_ScreenUpdating(false);
                        InsertGLValueFormula(range);
                    }
                } 
            }
            finally {
                // Screen updating is switched back on whether or not it was switched off above.
                Functions.Events_ScreenUpdating(true);
            }
        }

        public void HandleHyperlinkClick(Excel.Range range) {
            base.HandleHyperlinkClick(range);
            Excel.Range rangeCells = null;
            Excel.Range rCell = null;
            try {
                rangeCells = range.Cells;
                rCell = rangeCells[1, 1];

                string hyLink = rCell.Value2.ToString();
                // The text of the clicked cell picks the action, and any text that is not listed
                // does nothing. Both export captions run the same export.
                switch (hyLink) {
                    case "copy GL codes from B1": {
                        this.GetCodesFromB1();
                        break;
                    }
                    case "Export to CSV":
                    case "Export IR10 data": {
                        this.ExportIR10ToCSV();
                        break;
                    }
                }
            } finally {
                if (rCell != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rCell);
                if (rangeCells != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rangeCells);


            }

        }
        #endregion Event Handling

        /// <summary>
        /// Builds a two-row table in the first sheet of a new workbook. The workbook stays open for
        /// the user, and only the COM references to it are released.
        /// </summary>
        public void ExportIR10ToCSV() {
            Excel.Workbooks wbs = null;
            Excel.Workbook newWb = null;

            Excel.Sheets newWS_s = null;
            Excel.Worksheet ir10WS = null;
            Excel.Range ir10Cells = null, ir10Cell = null, irValueCell = null;


            try {
                Functions.Events_ScreenUpdating(false);
                wbs = ExcelApp.Workbooks;
                newWb = wbs.Add();
                newWS_s = newWb.Worksheets;
                ir10WS = newWS_s[1];

                ir10Cells = ir10WS.Cells;


                // Column i gets the header "KP" + i in row 1 and, when a named range rIR10Box{i}
                // exists, that range's value in row 2. For example, i = 7 puts KP7 in G1 and the
                // value of rIR10Box7 in G2. Boxes with no named range get a header but no value.
                for (int i = 1; i <= 60; i++) {
                    ir10Cell = ir10Cells[1, i];
                    ir10Cell.Value2 = $"KP{i.ToString()}";

                    if (this.CheckIfRangeExists($"rIR10Box{i.ToString()}")) {
                        irValueCell = ir10Cells[2, i];
                        irValueCell.Value2 = this.GetRangeValue($"rIR10Box{i.ToString()}");
                    }

                    // Each cell is released inside the loop so that up to 120 cell wrappers do not
                    // pile up until the end.
                    if (ir10Cell != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(ir10Cell);
                    if (irValueCell != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(irValueCell);


                }
            } finally {
                Functions.Events_ScreenUpdating(true);
                if (ir10Cell != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(ir10Cell);
                if (irValueCell != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(irValueCell);
                if (wbs != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(wbs);
                if (newWb != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(newWb);
                if (newWS_s != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(newWS_s);
                if (ir10WS != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(ir10WS);
                if (ir10Cells != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(ir10Cells);
                
                
            }
        }

        /// <summary>
        /// Codes only accumulate here, because AddGLCodeToIR10 appends and never clears. Running
        /// this again keeps earlier codes and skips any code that is already listed.
        /// </summary>
        public void GetCodesFromB1() {
            var boxGL = this.MatchIR10BoxesToB1Rows();
            foreach(IR10GLCode ir10gl in boxGL) {
                foreach(string tabID in ir10gl.B1TabID) {
                    // A "+" suffix marks a repeated row group. The "+" is stripped, the first
                    // instance is read, and then ".{i-1}" is replaced by ".{i}" up to the max
                    // multiple. For example, "R1.1 (1)+" with a max of 3 reads "R1.1 (1)", then
                    // "R1.2 (1)", then "R1.3 (1)". A max below 2 reads only the first instance.
                    if(tabID.IndexOf("+") > -1) {
                        // iterative rows
                        string repTabID = tabID.Replace("+","");
                        int maxMultiple = thisWorkbook.b1Sheet.GetMaxMultiple(repTabID, ir10gl.B1Range);
                        string newCode = thisWorkbook.b1Sheet.GetGLCodeFromTabID(repTabID, ir10gl.B1Range);
                        if(newCode != string.Empty) {
                            this.AddGLCodeToIR10(newCode, ir10gl.IR10Box);
                        }
                        for(int i=2; i<= maxMultiple; i++) {
                            repTabID = repTabID.Replace($".{i - 1}", $".{i}");
                            newCode = thisWorkbook.b1Sheet.GetGLCodeFromTabID(repTabID, ir10gl.B1Range);
                            if (newCode != string.Empty) {
                                this.AddGLCodeToIR10(newCode, ir10gl.IR10Box);
                            }
                        }
                        
                    }
                    else {
                        string newCode = thisWorkbook.b1Sheet.GetGLCodeFromTabID(tabID, ir10gl.B1Range);
                        // Unlike the repeated branch, this branch also ignores a code made of a
                        // single space.
                        if(newCode != string.Empty && newCode != " ") {
                            this.AddGLCodeToIR10(newCode, ir10gl.IR10Box);
                        }
                    }
                    
                }
                
            }

            

            // These run after every box code is written, so the rebuilt formulas also cover the
            // depreciation code's row.
            this.GetDepreciationCodeFromSetup();
            this.InsertGLFormulasAll();
        }

        /// <summary>
        /// Protection is checked before any write and restored in the finally block, and screen
        /// updating is switched back on there even if a write throws.
        /// </summary>
        public void InsertGLFormulasAll() {
            ExcelApp.ScreenUpdating = false;
            Excel.Range glCodes = null, rows = null;
            var protect = new SheetProtect(this);
            try {
                protect.CheckProtection();
                glCodes = WS.Range["GLCodes"];
                rows = glCodes.Cells;
                // Each cell of GLCodes is visited in turn, and empty cells are skipped, so any
                // formula already beside them stays as it is.
                foreach (Excel.Range row in rows) {
                    if(row.Value2 != null) {
                        this.InsertGLValueFormula(row);
                    }
                    if (row != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(row);
                }

            }
            finally {
                if (glCodes != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(glCodes);
                if (rows != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rows);
                protect.Reprotect(false);
                ExcelApp.ScreenUpdating = true;
            }
        }

        /// <summary>
        /// Any failure, such as a missing named range, is logged and not rethrown. A failure on the
        /// first range also skips the second.
        /// </summary>
        public void FormatForStatic() {
            Excel.Range IntgCol = null, irRows = null;
            try {
                IntgCol = WS.Range["IntegratedColumns"];
                IntgCol.EntireColumn.Hidden = true;

                irRows = WS.Range["integratedRows"];
                irRows.EntireRow.Hidden = false;
            }
            catch(Exception ex) {
                ErrorLog errLog = new ErrorLog(ex, false);
            }
            finally {
                if (IntgCol != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(IntgCol);
                if (irRows != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(irRows);
            }
        }

        /// <summary>
        /// Reads the code in Setup's A1Source6 range into box 13. Every exception is swallowed, so
        /// a missing Setup sheet or range does not stop GetCodesFromB1 from rebuilding the
        /// formulas.
        /// </summary>
        private void GetDepreciationCodeFromSetup() {
            try {
                EWSBaseSheet setup = new EWSBaseSheet("Setup");
                string newCode = setup.GetRangeValue("A1Source6");
                
                if(newCode != string.Empty) this.AddGLCodeToIR10(newCode, 13);
            }
            catch {

            }
            
        }

        private void AddGLCodeToIR10(string code, int boxNum) {

            Excel.Range cells = null, oldCell = null;
            Excel.Range glCodes = null;


            try {
                // A row index of 0 or less means the box number was not found in BoxNos, and
                // nothing is written.
                double boxNumRowIndex = GetRowNumberForValue<int>("BoxNos", boxNum);
                if(boxNumRowIndex > 0) {
                    cells = WS.Cells;
                    glCodes = WS.Range["GLCodes"];
                    var ColIndex = glCodes.Column;
                    // The row comes from the BoxNos match and the column from GLCodes, so the code
                    // lands in GLCodes on the box's own row.
                    oldCell = cells[boxNumRowIndex, ColIndex];
                    if(oldCell.Value2 == null) {
                        oldCell.Value2 = code;
                    }
                    else {
                        string oldVal = oldCell.Value2.ToString();
                        
                        if(oldVal == string.Empty) {
                            oldCell.Value2 = code;
                        }
                        else {
                            // The code is appended with a comma only when it is not already
                            // listed. For example, "4100,4200" with 4200 stays unchanged, while
                            // with 4300 it becomes "4100,4200,4300".
                            if (!this.CheckForValueinCommaSeparatedString(oldVal, code)) {
                                oldCell.Value2 = $"{oldVal},{code}";
                            }
                        }
                    }

                }

                
            }
            finally {
                if (cells != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(cells);
                if (oldCell != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oldCell);
                if (glCodes != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(glCodes);
            }

        }

        /// <summary>
        /// Matching is exact, with no trimming. In "4100, 4200" the second entry is " 4200", so
        /// adding "4200" would still append it.
        /// </summary>
        private bool CheckForValueinCommaSeparatedString(string val, string newCode) {
            try {
                var vals = val.Split(',').ToList();
                return vals.Exists(x => x == newCode);
            }
            catch {
                return false;
            }
        }

        /// <summary>
        /// Only entries with a B1Range pass a range name on to the B1 sheet, and the others pass
        /// null. Boxes 3 and 5 list the same tab ids, and boxes 9 and 18 share "R1.1 (1)+", so the
        /// same code can land in more than one box. In box 10, Enumerable.Range(3, 6) gives "T2
        /// (3)" to "T2 (8)", followed by "T1".
        /// </summary>
        private List<IR10GLCode> MatchIR10BoxesToB1Rows() {
            // (IR10 Box, B1 tab ids)
            // + = iterative rows
            return new List<IR10GLCode>() {
                new IR10GLCode() {
                    IR10Box = 2,
                    B1TabID = new List<string>() {"S1 (1)"}
                },
                new IR10GLCode() {
                    IR10Box = 3,
                    B1Range = "CATabName",
                    B1TabID = new List<string>() {"G2 (1)","G2 (2)"}
                },
                new IR10GLCode() {
                    IR10Box = 4,
                    B1TabID = new List<string>() {"S1 (2)"}
                },
                new IR10GLCode() {
                    IR10Box = 5,
                    B1Range = "CATabName",
                    B1TabID = new List<string>() {"G2 (1)","G2 (2)"}
                },
                new IR10GLCode() {
                    IR10Box = 7,
                    B1TabID = new List<string>() {"T2 (1)"}
                },
                new IR10GLCode() {
                    IR10Box = 8,
                    B1TabID = new List<string>() {"T2 (2)"}
                },
                new IR10GLCode() {
                    IR10Box = 9,
                    B1TabID = new List<string>() {"R1.1 (1)+"}
                },
                new IR10GLCode() {
                    IR10Box = 10,
                    B1TabID = Enumerable.Range(3, 6).Select(n => $"T2 ({n})").Concat(new List<string>() {"T1"}).ToList()
                },
                new IR10GLCode() {
                    IR10Box = 14,
                    B1TabID = new List<string>() {"V1 (4)"}
                },
                new IR10GLCode() {
                    IR10Box = 15,
                    B1TabID = new List<string>() {"V1 (5)","V1 (6)","V1 (7)"}
                },
                new IR10GLCode() {
                    IR10Box = 16,
                    B1TabID = new List<string>() {"U1 (4)"}
                },
                new IR10GLCode() {
                    IR10Box = 17,
                    B1TabID = new List<string>() {"V1 (9)"}
                },
                new IR10GLCode() {
                    IR10Box = 18,
                    B1TabID = new List<string>() {"R1.1 (1)+","R1.1 (2)+"}
                },
                new IR10GLCode() {
                    IR10Box = 19,
                    B1TabID = new List<string>() {"V1 (11)"}
                },
                new IR10GLCode() {
                    IR10Box = 22,
                    B1TabID = new List<string>() {"U1 (1)"}
                },
                new IR10GLCode() {
                    IR10Box = 23,
                    B1TabID = new List<string>() {"U1 (2)"}
                },
                new IR10GLCode() {
                    IR10Box = 24,
                    B1TabID = new List<string>() {"V1 (1)","V1 (2)","V1 (3)","V1 (8)","V1 (10)","V1 (12)"}
                },
                new IR10GLCode() {
                    IR10Box = 30,
                    B1Range = "CATabName",
                    B1TabID = new List<string>() {"G1","G1f"}
                },
                new IR10GLCode() {
                    IR10Box = 31,
                    B1Range = "CATabName",
                    B1TabID = new List<string>() {"F1.1+","G2 (3)"}
                },
                new IR10GLCode() {
                    IR10Box = 45,
                    B1Range = "CLTabName",
                    B1TabID = new List<string>() {"M1"}
                },
                new IR10GLCode() {
                    IR10Box = 46,
                    B1Range = "CLTabName",
                    B1TabID = new List<string>() {"O1.1+","P1.1+","P2.1+"}
                }
            };
        }

        private void InsertGLValueFormula(Excel.Range range) {
            Excel.Range nonCurrentCell = null;
            try {

                bool actionLX = false;
                bool actionCR = false;

                // The formula cell sits three columns left of the code cell on the same row.
                nonCurrentCell = range.get_Offset(0, -3);

                // Each flag is true only when the code cell lies inside that named range.
                if (this.CheckIntercept("LastYearBal", range)) {

                    
                    actionLX = true;
                }
                if (this.CheckIntercept("CRAccounts", range)) {

                    
                    actionCR = true;
                }

                // Address uses the default absolute A1 form, and the booleans are written as True
                // or False, with the CR flag before the LX flag. For example, a code in F12 that
                // lies in CRAccounts but not in LastYearBal gives
                // "=MMA_AccountBal($F$12,True,False)", which is written to C12.
                string formula = $"=MMA_AccountBal({range.get_Address(Type.Missing, Type.Missing, Excel.XlReferenceStyle.xlA1)},{actionCR.ToString()},{actionLX.ToString()})";
                nonCurrentCell.Formula = formula;
            }
            finally {
                if (nonCurrentCell != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(nonCurrentCell);
            }
        }
    }
}
