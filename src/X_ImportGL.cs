/*
 * Pulls a chart of accounts and a trial balance from the Xero accounting API into an Excel
 * workbook. The constructor builds an X_OrgManager; ImportGLData and RefreshGLData ask it for the
 * selected organisation, keep it in org, and then run base-class sheet steps, and only
 * ImportGLData inserts formulas. GetCOA_Accounts and GetTB_Accounts send GET requests with the
 * shared access token and an organisation id, then turn the JSON into account lists. Both entry
 * points call Events_ScreenUpdating(false) before the work and Events_ScreenUpdating(true) in
 * finally. A "not connected" error clears the stored client id and reruns the import with
 * keepToken false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Excel = Microsoft.Office.Interop.Excel;
using System.Windows;
using System.Net;
using Newtonsoft.Json;

namespace LorraRex
{
    public class X_ImportGL : Base_ImportGL
    {
        /// <summary>
        /// A WebException from SetOrgManager is reported and not rethrown, so construction still
        /// completes.
        /// </summary>
        public X_ImportGL(Action action, DateTime balanceDate): base(balanceDate)
        {
            try
            {
                SetOrgManager(action);
            }
            catch (WebException ex)
            {
                ErrorMessages.HandleWebException_Xero(ex);
            }
        }

        #region Functions
        /// <summary>
        /// This is virtual and called from the base-initialised constructor, so an override runs
        /// before any derived constructor body.
        /// </summary>
        public virtual void SetOrgManager(Action action)
        {
            orgManager = new X_OrgManager(action);
        }
        public override void ImportGLData(bool keepToken = true)
        {
            Functions.Events_ScreenUpdating(false);
            try
            {
                // The cast needs orgManager to be an X_OrgManager. A null result skips all sheet
                // work without a message.
                org = ((X_OrgManager)orgManager).GetSelectedBook(keepToken);
                if (org != null)
                {
                    PopulateCOA();
                    SetOrgName_COA();
                    InsertFormulas();
                    // Forces a full workbook recalculation once the data and formulas are written.
                    ExcelApp.CalculateFull();
                }
            }       
            catch (WebException ex)
            {
                ErrorMessages.HandleWebException_Xero(ex);
            }
            catch (Exception ex)
            {
                // Cases match the exception message text exactly. Any other wording falls to the
                // generic error dialog.
                switch (ex.Message)
                {
                    case "Organisation not connected":
                        EWSBaseSheet melrilixSheet = new EWSBaseSheet("hidden");
                        // Blanks the rR_ClientGuid range on the hidden sheet before the retry
                        // below.
                        melrilixSheet.SetRangeValue("", "rR_ClientGuid");
                        System.Windows.MessageBox.Show("The organisation previously connected to this workbook has been disconnected within Xero. Please reselect client.", "Organisation not connected", MessageBoxButton.OK, MessageBoxImage.Information);
                        // Retries the import with keepToken false from inside this catch. The
                        // retry's own finally runs first, then this one.
                        ImportGLData(false);
                        break;
                    case "Connection cancelled":
                        // A cancelled connection ends quietly, with no dialog.
                        break;
                    default:
                        ErrorMessage msg = new ErrorMessage($"An error has occurred while importing GL data. {ErrorMessages.ContactSupport}", ex.ToString());
                        msg.ShowDialog();
                        break;
                }

            }
            finally
            {
                Functions.Events_ScreenUpdating(true);
            }
        }
        /// <summary>
        /// Same flow as ImportGLData, but it always keeps the token and does not insert formulas.
        /// </summary>
        public override void RefreshGLData()
        {
            Functions.Events_ScreenUpdating(false);
            try
            {
                org = ((X_OrgManager)orgManager).GetSelectedBook(true);
                if (org != null)
                {
                    PopulateCOA();
                    SetOrgName_COA();
                    ExcelApp.CalculateFull();
                }
            }
            catch (WebException ex)
            {
                ErrorMessages.HandleWebException_Xero(ex);
            }
            catch (Exception ex)
            {
                switch (ex.Message)
                {
                    case "Organisation not connected":
                        EWSBaseSheet melrilixSheet = new EWSBaseSheet("hidden");
                        melrilixSheet.SetRangeValue("", "rR_ClientGuid");
                        System.Windows.MessageBox.Show("The organisation previously connected to this workbook has been disconnected within Xero. Please reselect client.", "Organisation not connected", MessageBoxButton.OK, MessageBoxImage.Information);
                        // On disconnection a refresh becomes a full import, so formulas are
                        // inserted too.
                        ImportGLData(false);
                        break;
                    case "Connection cancelled":
                        break;
                    default:
                        ErrorMessage msg = new ErrorMessage($"An error has occurred while refreshing GL data. {ErrorMessages.ContactSupport}", ex.ToString());
                        msg.ShowDialog();
                        break;
                }
            }
            finally
            {
                Functions.Events_ScreenUpdating(true);
            }
        }
        /// <summary>
        /// A blank organisationID falls back to org.Id, so org must already be set in that case.
        /// </summary>
        public override List<COA_Account> GetCOA_Accounts(string organisationID = "")
        {
            List<COA_Account> COAs = new List<COA_Account>();
            string RequestURL = Properties.Settings.Default.XeroApiURL + "api.xro/2.0/Accounts";
            X_DataRequest dataRequest = new X_DataRequest();
            //Get the accounts from Xero
            dynamic jsonResponse = JsonConvert.DeserializeObject(dataRequest.RequestDataGET(RequestURL, TokenManager._AccessToken.Token, organisationID == "" ? org.Id : organisationID));
            foreach (dynamic resp in jsonResponse.Accounts)
            {
                var Account = (Newtonsoft.Json.Linq.JObject)resp;

                string Code = (string)Account["Code"];
                string Name = (string)Account["Name"];

                string taxType = (string)Account["TaxType"];
                int GroupID = 0;
                // INPUT is tested first, so a TaxType containing both words gets 1. Otherwise
                // OUTPUT gives 2, and anything else stays 0.
                if(taxType.IndexOf("INPUT") > -1)
                {
                    GroupID = 1;
                }
                else if (taxType.IndexOf("OUTPUT") > -1)
                {
                    GroupID = 2;
                }
                COA_Account Item = new COA_Account(Code, Name, GroupID);
                COAs.Add(Item);

            }

            return COAs;
        }
        public override List<TB_Account> GetTB_Accounts(DateTime asAtDate)
        {
            List<TB_Account> values = new List<TB_Account>();
            // The as-at date is sent as yyyy-MM-dd, so 5 March 2024 becomes date=2024-03-05.
            string RequestURL = $"{Properties.Settings.Default.XeroApiURL}api.xro/2.0/Reports/TrialBalance?date={asAtDate.ToString("yyyy-MM-dd")}";
            X_DataRequest dataRequest = new X_DataRequest();
            string TBResponse = dataRequest.RequestDataGET(RequestURL, TokenManager._AccessToken.Token, org.Id);
            // A literal "null" response yields an empty list.
            if (TBResponse != "null")
            {
                dynamic trialBalance = JsonConvert.DeserializeObject(TBResponse);

                // Only rows inside Section rows are read, and of those only RowType "Row".
                foreach (var row1 in trialBalance.Reports[0].Rows)
                {
                    if (row1.RowType == "Section")
                    {
                        foreach (var row in row1.Rows)
                        {
                            if (row.RowType == "Row")
                            {
                                string val = (string)row.Cells[0].Value;
                                // For "Sales (200)", start is 7 and length is 9, so Substring(7,
                                // 3) gives "200". With no brackets, start is 0 and length is -2,
                                // so the count is -1 and Code is "".
                                int start = val.LastIndexOf("(") + 1;
                                int length = val.LastIndexOf(")") - 1;
                                string Code = length - start + 1 < 0 ? "" :  val.Substring(start, length - start + 1);//get brackets value which is the code
                                decimal DebitAmount = 0, CreditAmount = 0;
                                // Blank cells are left as 0 instead of being cast.
                                if (row.Cells[1].Value != "")
                                    DebitAmount =  (decimal)row.Cells[1].Value;
                                if (row.Cells[2].Value != "")
                                    CreditAmount = (decimal)row.Cells[2].Value;

                                decimal YearDebit = row.Cells[3].Value != "" ? (decimal)row.Cells[3].Value : 0;
                                decimal YearCredit = row.Cells[4].Value != "" ? (decimal)row.Cells[4].Value : 0;
                                // If YearDebit is 80 and YearCredit is 0, the amount is 80. If
                                // YearCredit is 150, it is -150. When both are non-zero, the
                                // credit wins.
                                decimal YearAmount = YearCredit == 0 ? YearDebit : YearCredit * -1; //credit balances take a negative sign

                                // Each account row stores only its code and the year-to-date
                                // signed amount.
                                TB_Account tbAccount = new TB_Account(Code, YearAmount);
                                values.Add(tbAccount);
                            }
                        }
                    }
                }
            }
            return values;
        }
        #endregion

    }
}
