using Microsoft.Office.Interop.Excel;
using System.Linq;
using System.Windows;

namespace LorraRex
{
    /// <summary>
    /// This represents the R1.1 Rental worksheets
    /// </summary>
    public class R1Sheet : EWSBaseSheet
    {
        #region Constructor

        public R1Sheet(Worksheet pWS) : base(pWS, false)
        {
            
        }

        public R1Sheet(string SheetName) : base(SheetName)
        {
            
        }

        /// <summary>
        /// This populates or updates an R1.1 worksheet in the plugin to ensure all workpapers work properly
        /// </summary>
        public override void PrepareWorksheet_Multi(SheetData sheetData)
        {
            //Update general sheets
            base.PrepareWorksheet_Multi(sheetData);

            //Check for new R sheet. If doesnt exist, show a message
            RSheet wsR = new RSheet("R");

            if (wsR.CheckIfRangeExists("rCalcMethod"))   //If it exists, we're using the new R, so do the calcs
            {
                wsR.AddNewColumnForSheet(WS.Name);  //Add a new column on the R sheet
            }
            //Else no calculations for ringfencing will be automatically added
            else
            {
                MessageBox.Show("To use the new rental ringfencing calculations, unhide (if required) and delete the existing old R workpaper (other liabilities) from your workbook before adding the R1 rental worksheets. The R worksheet is now the new rental lead sheet with ringfencing calculations.", "Rental ringfencing", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
        #endregion
    }
}
