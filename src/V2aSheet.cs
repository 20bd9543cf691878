/*
 * Drives the V2a worksheet's row visibility from its inputs. An edit to rV2Value reads rFarmType
 * into FarmType, whose setter runs FarmTypeUpdate only when the text changes. That update resets
 * the rResetRows block, toggles the rows tied to the chosen farm type, and reruns the matching
 * question handler so its tables follow the current answer. The question handlers also run
 * directly when their own cells change. Activation applies the current journal option while the
 * sheet is temporarily unprotected.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;

namespace LorraRex
{
    /********************************************************************
    * V2a sheet class.  Contains the V2a-specific implementation for    *
    * the V2a sheet.                                                    *
    ********************************************************************/
    public class V2aSheet : EWSBaseSheet
    {
        #region "Constructors"
        public V2aSheet(Excel.Worksheet pWS)
            : base(pWS, false)
        {
        }

        public V2aSheet(string SheetName)
            : base(SheetName)
        {
        }
        #endregion

        #region "Global Variables"
        /// <summary>
        /// Null until the first assignment. Since a blank rFarmType also reads as null, a blank
        /// first read does not trigger FarmTypeUpdate.
        /// </summary>
        private string farmType;
        #endregion

        #region "Properties"
        public string FarmType
        {
            get { return farmType; }
            set
            {
                // Because of this change check, reassigning the same farm type does nothing; to
                // force the rows to be recomputed, call FarmTypeUpdate directly.
                if (farmType != value)
                {
                    this.farmType = value;
                    this.FarmTypeUpdate();
                }
            }
        }
        #endregion

        #region Handle Sheet Events

        /******************************************************************
        * Method: HandleSheetActivate                                    *
        *-----------------------------------------------------------------*
        * This function handles the sheet activate functionality.        *
        ******************************************************************/
        public override void HandleSheetActivate()
        {
            base.HandleSheetActivate();

            // Journal
            string journal = AddinModule.CurrentInstance.wsWorkpapers.thisRibbon.GetCurrentJournalOption(1);
            // Gross is true for every option except exactly "netD1", including a null or empty
            // option.
            bool gross = (journal != "netD1");
            this.UpdateJournalInfo(gross);
        }

        /******************************************************************
        * Method: HandleSheetUpdate                                      *
        *-----------------------------------------------------------------*
        * This function handles the sheet update functionality.          *
        ******************************************************************/
        public override void HandleSheetUpdate(Excel.Range range)
        {
            // The branches are else-if, so one edited range triggers at most one handler even if
            // it intersects several named ranges. Screen updating is switched back on before the
            // base update runs.
            Functions.Events_ScreenUpdating(false);

            // Farm Type
            if (CheckIntercept("rV2Value", range))
            {
                SetFarmType();
            }

            // More Than 20% Justified
            else if (CheckIntercept("qMore20Justified", range))
            {
                Question_More_20_Justified_Update();
            }

            // Expenses Apportioned
            else if (CheckIntercept("qExpApportioned", range))
            {
                Question_Expenses_Apportioned_Update();
            }

            Functions.Events_ScreenUpdating(true);
            base.HandleSheetUpdate(range);
        }
        #endregion

        #region Utility Methods

        /******************************************************************
        * Method: SetFarmType                                            *
        *-----------------------------------------------------------------*
        * This function sets the FarmType global variable.               *
        ******************************************************************/
        public void SetFarmType()
        {
            Excel.Range range = null;
            try
            {
                range = this.WS.Range["rFarmType"];
                // Value2 of the named range goes through the FarmType setter, so this assignment
                // is where a farm-type change triggers the row reset.
                this.FarmType = range.Value2;
            }
            finally
            {
                if (range != null)
                {
                    // The Range COM wrapper is released in finally, so it is freed even when the
                    // read or the setter's row updates throw.
                    Marshal.ReleaseComObject(range);
                }
            }
        }
        #endregion

        #region Input Response Functions

        /******************************************************************
        * Method: FarmTypeUpdate                                         *
        *-----------------------------------------------------------------*
        * This function handles the specific update logic when the       *
        * Farm Type changes.                                             *
        ******************************************************************/
        public void FarmTypeUpdate()
        {
            // Reset all rows.
            this.HideShowRows("rResetRows", true, false);

            // Comparisons use exact strings. For example, "Type One Farm" passes false for
            // rQMore20Justified and rTable2 after the reset, then the question handler sets
            // rTable1 from the current answer. Any other value, including blank, leaves only the
            // reset state.
            if(this.FarmType == "Type One Farm")
            {
                this.HideShowRows("rQMore20Justified", false, false);
                this.HideShowRows("rTable2", false, false);
                Question_More_20_Justified_Update();
            }
            else if (this.FarmType == "Type Two Farm")
            {
                this.HideShowRows("rTable1", false, false);
                this.HideShowRows("rQExpApportioned", false, false);
                Question_Expenses_Apportioned_Update();
            }

            return;
        }

        /******************************************************************
        * Method: Question_More_20_Justified_Update                      *
        *-----------------------------------------------------------------*
        * This function handles the specific update logic when the       *
        * "More 20 Justified" question changes.                           *
        ******************************************************************/
        public void Question_More_20_Justified_Update()
        {
            string answer = GetRangeValue("qMore20Justified");

            // Only an exact "Yes" passes false for rTable1; "No", blank or any other answer passes
            // true.
            if (answer == "Yes")
            {
                this.HideShowRows("rTable1", false, false);
            }
            else
            {
                this.HideShowRows("rTable1", true, false);
            }
        }

        /******************************************************************
        * Method: Question_Expenses_Apportioned_Update                   *
        *-----------------------------------------------------------------*
        * This function handles the specific update logic when the       *
        * "Expenses Apportioned" question changes.                        *
        ******************************************************************/
        public void Question_Expenses_Apportioned_Update()
        {
            string answer = GetRangeValue("qExpApportioned");

            // The two tables are decided separately. "Yes" gives rTable3 false and rTable4 true,
            // "No" gives the reverse, and a blank or other answer passes true for both.
            if(answer == "Yes")
            {
                this.HideShowRows("rTable3", false, false);
            }
            else
            {
                this.HideShowRows("rTable3", true, false);
            }

            if(answer == "No")
            {
                this.HideShowRows("rTable4", false, false);
            }
            else
            {
                this.HideShowRows("rTable4", true, false);
            }
        }

        public void UpdateJournalInfo(bool Gross)
        {
            Functions.Events_ScreenUpdating(false);

            try
            {
                // The same SheetProtect instance handles both unprotecting and reprotecting, so
                // the edits between those calls run on an unprotected sheet.
                SheetProtect protect = new SheetProtect(this);
                // Unprotect the worksheet
                protect.CheckProtection();

                this.HideShowRows("V2GST", Gross);

                string gross_net = (Gross) ? "Gross" : "Net";
                // The label written to rGrossNet follows the flag: true gives "Gross", false gives
                // "Net".
                this.SetRangeValue(gross_net, "rGrossNet");

                // Protect the worksheet
                protect.Reprotect(false);
            }
            catch (Exception ex)
            {
                // On failure the user sees a dialog with the exception text and the error is
                // logged; nothing is rethrown to the activation handler.
                ErrorMessage em = new ErrorMessage("An error has occurred while trying to update the journal information on this sheet. " + ErrorMessages.ContactSupport, ex.ToString());
                em.ShowDialog();
                new ErrorLog(ex);
                return;
            }
            finally
            {
                // Runs after the early return too, so screen updating is switched back on whether
                // the update succeeded or failed.
                Functions.Events_ScreenUpdating(true);
            }
        }
        #endregion
    }
}
