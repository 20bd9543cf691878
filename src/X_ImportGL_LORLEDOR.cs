/*
 * Imports general-ledger data into the workbook through the X_ImportGL base, using an
 * X_OrgManager_LORLEDOR as its organisation manager. The constructor installs that manager through
 * SetOrgManager. ImportGLData then fetches the selected book, fills the chart of accounts, writes
 * the organisation name and recalculates the workbook. Screen updating stays off for the whole
 * run. Errors are sorted by type and then by message text.
 */
using System;
using System.Windows;

namespace LorraRex
{
    public class X_ImportGL_LORLEDOR : X_ImportGL
    {
        public X_ImportGL_LORLEDOR(Action action, DateTime balanceDate) : base(action, balanceDate)
        {
            try
            {
                // A WebException here goes to the Xero web-exception handler and is not thrown out
                // of the constructor.
                SetOrgManager(action);
            }
            catch (System.Net.WebException ex)
            {
                ErrorMessages.HandleWebException_Xero(ex);
            }
        }

        public override void SetOrgManager(Action action)
        {
            orgManager = new X_OrgManager_LORLEDOR(action);
        }

        public override void ImportGLData(bool keepToken = true)
        {
            Functions.Events_ScreenUpdating(false);

            try
            {
                // A null book skips every later step and shows no message.
                org = orgManager.GetSelectedBook(true);

                if (org != null)
                {
                    PopulateCOA();
                    SetOrgName_COA();

                    // Recalculates every formula so it reads the newly written data.
                    ExcelApp.CalculateFull();
                }
            }
            catch (System.Net.WebException ex)
            {
                ErrorMessages.HandleWebException_Xero(ex);

            }
            catch (Exception ex)
            {
                // The match is on the exact message text. A disconnected organisation gets an
                // explanatory box, a cancelled connection is ignored without notice, and anything
                // else opens the error dialog with the full exception.
                switch (ex.Message)
                {
                    case "Organisation not connected":

                        MessageBox.Show(
                        "The organisation previously connected to this workbook appears to have been disconnected. Try again by clicking the Import GL Data button then either select a connected organisation or click the link to connect a new organisation",
                        "Organisation not connected",
                        MessageBoxButton.OK,
                        MessageBoxImage.Asterisk);

                        break;
                    case "Connection cancelled":
                        break;
                    default:
                        ErrorMessage errorMessage = new ErrorMessage(string.Format("An error has occurred while importing GL data. {0}", ErrorMessages.ContactSupport),
                            ex.ToString());
                        errorMessage.ShowDialog();
                        break;
                }
            }
            finally
            {
                // Runs on every path, so screen updating is restored even after an error has been
                // handled.
                Functions.Events_ScreenUpdating(true);
            }
        }
    }
}
