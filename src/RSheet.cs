using AddinExpress.MSO;
using Microsoft.Office.Interop.Excel;
using System;
using System.Linq;
using System.Windows;

namespace LorraRex
{
    /// <summary>
    /// This represents the R sheet (the 'lead sheet' for rental properties and ringfenced results)
    /// </summary>
    public class RSheet : EWSBaseSheet
    {
        #region Setup

        public RSheet(Worksheet pWS) : base(pWS, false)
        {

        }

        public RSheet(string SheetName) : base(SheetName)
        {

        }

        /// <summary>
        /// Adds a new rental property column to the R sheet
        /// </summary>
        /// <param name="tabName"></param>
        public void AddNewColumnForSheet(string tabName)
        {
            //Add a new rental property to the R sheet
            SheetProtect sheetProt = null;
            try
            {
                string quotedTabName = tabName.Replace("'", "''"); // a sheet name in a formula, quoted as Excel does
                sheetProt = new SheetProtect(this);
                sheetProt.CheckProtection();

                //Ensure the R sheet references to the R1.X sheet are updated
                string propertyID = tabName.Substring(tabName.IndexOf(".") + 1);

                //Update names to reference the new worksheet

                SetRangeFormula(string.Format(@"=IFERROR(IF('{0}'!rPropertyName="""",""Property {1}"",'{0}'!rPropertyName),"""")", quotedTabName, propertyID), "rPropertyName");
                string rIncludePropertyAddress = this.GetAddressOfNamedRange("rIncludeProperty").Replace("$", ""); //replace $ to be able to get it from within the string
                SetRangeFormula(string.Format(@"=IFERROR(IF({0}=""R"",'{1}'!rNetIncome,""""),"""")", rIncludePropertyAddress, quotedTabName), "rNetIncome");

                //Check for rental income, if rental income exists then rental exepenses and rental income exist
                if (CheckIfRangeExists("rRentalIncome"))
                {
                    HideShowRows("rRentalIncome", false, false);
                    HideShowRows("rRentalExpenses", false, false);

                    SetRangeFormula(string.Format(@"=IFERROR(IF({0}=""R"",'{1}'!rRentalIncome,""""),"""")", rIncludePropertyAddress, quotedTabName), "rRentalIncome");
                    SetRangeFormula(string.Format(@"=IFERROR(IF({0}=""R"",'{1}'!rRentalExpenses,""""),"""")", rIncludePropertyAddress, quotedTabName), "rRentalExpenses");                
                }

                //Check for disallowed interested and update if exists
                if (CheckIfRangeExists("rInterestDenied"))
                {
                    string rTaxable = this.GetAddressOfNamedRange("rTaxable").Replace("$", "");
                    SetRangeFormula(string.Format(@"=IFERROR(IF(AND({0}<>""No"",{0}<>""""),'{1}'!rTotalDisallowedInterest,0),0)", rTaxable, quotedTabName), "rInterestDenied");
                }

                //Income other
                if (CheckIfRangeExists("rIncomeOther"))
                {
                    SetRangeFormula(string.Format(@"=IFERROR(IF({0}=""R"",'{1}'!rOtherIncome,""""),"""")", rIncludePropertyAddress, quotedTabName), "rIncomeOther");
                    SetRangeFormula(string.Format(@"=IFERROR(IF({0}=""R"",'{1}'!rTotalInterest-'{1}'!rOtherInterest,""""),"""")", rIncludePropertyAddress, quotedTabName), "rTotalInterest");
                    SetRangeFormula(string.Format(@"=IFERROR(IF({0}=""R"",'{1}'!rOtherInterest,""""),"""")", rIncludePropertyAddress, quotedTabName), "rOtherInterest");
                    SetRangeFormula(string.Format(@"=IFERROR(IF({0}<>""R"",'{1}'!rOtherIncome,""""),"""")", rIncludePropertyAddress, quotedTabName), "rIncomeOtherNI");
                    SetRangeFormula(string.Format(@"=IFERROR(IF({0}<>""R"",'{1}'!rRentalIncome,""""),"""")", rIncludePropertyAddress, quotedTabName), "rRentalIncomeNI");
                    SetRangeFormula(string.Format(@"=IFERROR(IF({0}<>""R"",'{1}'!rRentalExpenses,""""),"""")", rIncludePropertyAddress, quotedTabName), "rRentalExpensesNI");
                }

                
                //Move total
                double rAmountTotalColumn = GetColumnOfRange("rPropertyName");
                        
                CopyAndInsertColumn(rAmountTotalColumn);
                
                //Add Land Rich entity 
                LandRichEntitiesSheet wsLandRich = new LandRichEntitiesSheet("Land Rich Entities");
                wsLandRich.AddProperty(rAmountTotalColumn, int.Parse(propertyID));

                //Clear cells for pasting in for next run
                //Clear named ranges
                SetRangeFormula("", "rPropertyName");
                SetRangeFormula("", "rNetIncome");

                if (CheckIfRangeExists("rRentalIncome"))
                {
                    SetRangeFormula("", "rRentalIncome");
                    SetRangeFormula("", "rRentalExpenses");
                }

                if (CheckIfRangeExists("rInterestDenied"))
                {
                    SetRangeFormula("", "rInterestDenied");
                }
                               
                if (CheckIfRangeExists("rIncomeOther"))
                {
                    SetRangeFormula("", "rIncomeOther");
                    SetRangeFormula("", "rTotalInterest");
                    SetRangeFormula("", "rOtherInterest");
                    SetRangeFormula("", "rIncomeOtherNI");
                    SetRangeFormula("", "rRentalIncomeNI");
                    SetRangeFormula("", "rRentalExpensesNI");
                }

                //Delete spare cells
                int sparecols = this.GetColumnOfRange("rSpareCols");   //Find first spare empty cell col

                if (sparecols > 0)
                {
                    //Delete range if spare exists
                    this.DeleteCols(sparecols);
                }

                sheetProt.Reprotect(false);
            }
            catch (Exception ex)
            {
                sheetProt?.Reprotect(false);
                ErrorMessage message = new ErrorMessage("An error has occurred while trying to add a property to the rental header sheet (R). " + ErrorMessages.ContactSupport, ex.Message);
                message.ShowDialog();
                new ErrorLog(ex, false);
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Handles a user clicking a cell on a sheet
        /// </summary>
        /// <param name="range"></param>
        public void HandleHyperlinkClick(Range range)
        {
            base.HandleHyperlinkClick(range);

            Range cells = null;
            Range cellClicked = null;
            try
            {
                cells = range.Cells;
                cellClicked = cells[1, 1];

                switch (cellClicked.Value2.ToString())
                {
                    case "Cost of sale":

                        HideShowRows("rCostOfSale", false, true);

                        break;
                    case "Main home exclusion apportionment?":

                        HideShowRows("rMainHomeExclusion", false, true);

                        break;
                    case "View Land Rich Entites sheet":

                        GoToLandRichSheet();

                        break;
                    case "View tax form information":

                        GoTaxFormInformationSheet();

                        break;
                    default: break;
                }
            }
            finally
            {
                Functions.ReleaseCOMObject(cellClicked);
                Functions.ReleaseCOMObject(cells);
            }
        }

        public void HandleSheetUpdate(Range range)
        {
            try
            {
                base.HandleSheetUpdate(range);

                //When the calculation method changes, update the calculations
                if (CheckIntercept("rCalcMethod", range))
                {
                    Functions.Events_ScreenUpdating(false);

                    UpdateForCalcType();
                }
            }
            finally
            {
                Functions.Events_ScreenUpdating(true);
            }
        }

        /// <summary>
        /// When the user clicks on the link to view the Land Rich sheet
        /// </summary>
        public void GoToLandRichSheet()
        {
            try
            {
                thisWorkbook.NavigateToSheet("Land Rich Entities");
            }
            catch (Exception ex)
            {
                ErrorMessage message = new ErrorMessage("An error has occurred while trying to show the Land Rich Entities sheet.  Check that the sheet has not been deleted by mistake and if so, delete all rental workpapers (R1.1) and the rental header sheet (R) and re-add all from the Workbench sheet.  " + ErrorMessages.ContactSupport, ex.Message);
                message.ShowDialog();
                new ErrorLog(ex, false);
            }
        }


        /// <summary>
        /// Takes the user to the tax form informatino sheet
        /// </summary>
        public void GoTaxFormInformationSheet()
        {
            try
            {
                thisWorkbook.NavigateToSheet("R2");
            }
            catch (Exception ex)
            {
                ErrorMessage message = new ErrorMessage("An error has occurred while trying to show the tax form residential information sheet.  Check that the sheet has not been deleted by mistake and if so, delete all rental workpapers (R1.1) and the rental header sheet (R) and re-add all from the Workbench sheet.  " + ErrorMessages.ContactSupport, ex.Message);
                message.ShowDialog();
                new ErrorLog(ex, false);
            }
        }
        
        /// <summary>
        /// Updates the calculations based on the user's selected Entity total by property or Portfolio?
        /// </summary>
        public void UpdateForCalcType()
        {
            string currentCalcType = this.GetRangeValue("rCalcMethod");

            //prior losees
            HideShowRows("rPriorLossesPortfolio", currentCalcType != "Portfolio", false);
            HideShowRows("rPriorLossesByProperty", currentCalcType == "Portfolio", false);
            HideShowRows("rLossesUtilisedPortfolio", currentCalcType != "Portfolio", false);
            HideShowRows("rLossesUtilisedByProperty", currentCalcType == "Portfolio", false);
        }
        #endregion
    }
}
