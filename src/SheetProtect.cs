/*
 * Lifts worksheet protection before code writes to a sheet and restores it afterwards.
 * CheckProtection records whether the sheet was protected and tries to leave it unprotected.
 * Reprotect protects the sheet again based on that record and the sheet's review status, taking
 * any password from the Setup sheet's fPassword range. WasProtected is set only by
 * CheckProtection, so Reprotect relies on it having run on the same instance unless NoCheck or the
 * review status forces protection.
 */
using System;
using System.Linq;
using Microsoft.Office.Interop.Excel;
namespace LorraRex
{
    public class SheetProtect
    {
        
        #region Properties
        public SheetProtect(EWSBaseSheet ws)
        {
            thisSheet = ws;
            ewsWorkpapers = (EWSWorkpapers)AddinModule.CurrentInstance.wsWorkpapers;
        }

        public SheetProtect(string wsName)
        {
            EWSBaseSheet bs = new EWSBaseSheet(wsName);
            thisSheet = bs;
            ewsWorkpapers = (EWSWorkpapers)AddinModule.CurrentInstance.wsWorkpapers;
        }

        public bool WasProtected { get; set; }

        public EWSBaseSheet thisSheet { get; set; }

        public EWSWorkpapers ewsWorkpapers { get; set; }

        #endregion

        #region Methods

        public void CheckProtection()
        {
            string sRViewStatus = thisSheet.reviewStatus.Status;
            WasProtected = thisSheet.WS.ProtectContents;
            if (WasProtected && WasPasswordProtected())
            {
                thisSheet.WS.Unprotect(GetPassword());
            }
        }

        /// <summary>
        /// Probes by unprotecting with an empty password: success means no password was set and
        /// leaves the sheet unprotected as a side effect, while any failure is taken to mean a
        /// password is set.
        /// </summary>
        private bool WasPasswordProtected()
        {
            try
            {
                thisSheet.WS.Unprotect("");
                return false;
            }
            catch
            {
                return true;
            }
        }

        public void Reprotect(bool NoCheck = false)
        {
            try
            {
            string sActiveSheetName = LorraRex.AddinModule.CurrentInstance.ExcelApp.ActiveSheet.Name;
            string sPrevStatus = thisSheet.reviewStatus.Status;

            string password = "";            
                // Statuses "" and "N/A" protect without a password; any other status uses the
                // Setup password.
                if (sPrevStatus == "" || sPrevStatus == "N/A")
                {
                    password = "";
                }                    
                else
                {
                    password = GetPassword();
                }
                      
            thisSheet.WS.EnableSelection = XlEnableSelection.xlNoRestrictions;
            
            // Example: status "LOCKED" protects the sheet even if it was not protected before,
            // while status "" with WasProtected and NoCheck both false leaves it unprotected.
            if (this.WasProtected || NoCheck || (sPrevStatus != "" && sPrevStatus != "N/A"))
            {
               // A locked sheet moves the selection to A1 first, then forbids selecting any cell
               // once protection applies.
               if (sPrevStatus == "LOCKED") {
                     SelectA1();
                     thisSheet.WS.EnableSelection = XlEnableSelection.xlNoSelection; }  
                    // Both branches pass the same positional Protect options: contents and
                    // scenarios are protected and drawing objects are not, while formatting cells,
                    // columns and rows and inserting hyperlinks stay allowed.
                    if (password.Trim() == "")
                    {
                        thisSheet.WS.Protect(Type.Missing, false, true, true,
                            Type.Missing, true, true, true, Type.Missing, Type.Missing,
                            true, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                            Type.Missing);
                    }
                    else
                    {
                        thisSheet.WS.Protect(password, false, true, true,
                            Type.Missing, true, true, true, Type.Missing, Type.Missing,
                            true, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                            Type.Missing);
                    }
                }
             }
            
            
            catch (Exception ex)
            {
                new ErrorLog(ex);
            }
        }

        public void SelectA1()
        {
            Range cell = null;
            try
            {
                cell = thisSheet.WS.Range["A1"];
                cell.Select();
            }
            catch
            {
            }
            finally
            {
                if (cell != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(cell);
            }
        }
        private string GetPassword()
        {
            EWSBaseSheet setup = new EWSBaseSheet("Setup");
            return setup.GetRangeValue("fPassword");
        }

        #endregion

    }
}
