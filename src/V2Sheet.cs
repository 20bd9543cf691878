/*
 * Keeps one worksheet in step with two inputs. The first is the ribbon's journal option, read each
 * time the sheet is activated; it switches formulas between gross and net of GST. The second is
 * the claim-method cell rClaimMethod, rechecked after edits that touch it; it sets the visibility
 * of each method's rows. Writes go through SheetProtect, so protection is lifted before them and
 * restored after.
 */
using System;
using Microsoft.Office.Interop.Excel;
using static LorraRex.AddinModule;
using static LorraRex.Functions;
using static LorraRex.Globals;
using Serilog;

namespace LorraRex
{
    public class V2Sheet : EWSBaseSheet
    {
        #region Constructors

        public V2Sheet(Worksheet pWS)
            : base(pWS, false)
        {
        }

        public V2Sheet(string SheetName)
            : base(SheetName)
        {
        }
        #endregion

        #region EventHanders

        public override void HandleSheetActivate()
        {

            base.HandleSheetActivate();
            string CurrentJournalChoice = AddinModule.CurrentInstance.wsWorkpapers.thisRibbon.GetCurrentJournalOption(1);

            // Any option other than "netD1", including an empty one, is treated as gross.
            this.UpdateJournalInfo(CurrentJournalChoice != "netD1");
        }

        public override void HandleSheetUpdate(Range range)
        {
            base.HandleSheetUpdate(range);
            // Only edits that intersect rClaimMethod rerun the row update, with screen updating
            // off while it runs.
            if (CheckIntercept("rClaimMethod", range))
            {
                Events_ScreenUpdating(false);
                this.ClaimMethodUpdate();
                Events_ScreenUpdating(true);
            }
        }

        public void ClaimMethodUpdate()
        {
            var sClaimMethod = this.GetRangeValue("rClaimMethod"); 

            // Flags come from case-sensitive substring tests: "Method 1" passes false for rMethod1
            // and true for rMethod2, and text containing neither passes false for both.
            this.HideShowRows("rMethod1", sClaimMethod.IndexOf("Method 2", 0) > -1, Toggle: false);

            this.HideShowRows("rMethod2", sClaimMethod.IndexOf("Method 1", 0) > -1, Toggle: false);
        }

        public void UpdateJournalInfo(bool Gross)
        {
            Events_ScreenUpdating(false);

          
            try
            {
                // Gross uses the GST-inclusive total for the interest amount and zeroes
                // amountV2GST; net subtracts V2GSTTotal and copies it into amountV2GST. If any
                // write throws, control jumps to the catch and Reprotect is not reached.
                SheetProtect sp = new SheetProtect(this);
                sp.CheckProtection();
                // Updates the amount and GST columns on V2 when the journal selection changes
           
                if (Gross)
                {
                    // Hide the GST totals column
                    this.ToggleExpandRange("V2GST", false, true);
                    // Set the Use of Money Interest to use range with GST
                    this.SetRangeFormula("=rExpWithGST", "amountV2UOHAO");
                    // Set gst total to zero
                    this.SetRangeValue<double>(
                        0,
                        "amountV2GST",
                        0,
                        0);
                }
                else
                {
                    // Show the GST totals column
                    this.ToggleExpandRange("V2GST", true, false);
                    // set Use of money Interest to use net of GST
                    this.SetRangeFormula("=rExpWithGST - V2GSTTotal", "amountV2UOHAO");
                    // Set gst totals to total
                    this.SetRangeFormula("=V2GSTTotal",
                        "amountV2GST");
                }
                // Uses the WasProtected value that CheckProtection recorded on this same instance.
                sp.Reprotect();
            }
            catch (Exception ex)
            {
                ErrorMessage frm = new ErrorMessage(
                    "An error has occurred while trying to update the journal information on this sheet. " + ErrorMessages.ContactSupport,
                    ex.ToString());
                frm.ShowDialog();
                new ErrorLog(ex);
            }
            finally
            {
                // Screen updating is restored even after an error has been shown.
                Events_ScreenUpdating(true);
            }
        }

        #endregion
    }
}
