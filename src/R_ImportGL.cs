using Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System;
using System.Collections.Generic;

namespace LorraRex
{
    public class R_ImportGL : Base_ImportGL
    {
        public R_ImportGL(Action action, DateTime balanceDate) : base(balanceDate)
        {
            try
            {
                orgManager = new R_OrgManager(action);
            }
            catch (System.Net.WebException ex)
            {
                ErrorMessages.HandleWebException_Reckon(ex);
            }
        }

        public override void ImportGLData(bool keepToken = true)
        {
            Functions.Events_ScreenUpdating(false);

            try
            {
                org = orgManager.GetSelectedBook(true);

                if (org != null)
                {
                    PopulateCOA();
                    SetOrgName_COA();
                    InsertFormulas();

                    ExcelApp.CalculateFull();
                }
            }
            catch (System.Net.WebException ex)
            {
                ErrorMessages.HandleWebException_Reckon(ex);
            }
            catch (Exception ex)
            {
                ErrorMessage errorMessage = new ErrorMessage(string.Format("An error has occurred while importing GL data. {0}", ErrorMessages.ContactSupport),
                    ex.ToString());

                errorMessage.ShowDialog();
            }
            finally
            {
                Functions.Events_ScreenUpdating(true);
            }
        }

        public override void RefreshGLData()
        {
            Functions.Events_ScreenUpdating(false);

            try
            {
                org = orgManager.GetSelectedBook(true);

                if (org != null)
                {
                    PopulateCOA();
                    SetOrgName_COA();

                    ExcelApp.CalculateFull();
                }
                else
                {
                    System.Windows.MessageBox.Show(
                    "The organisation previously connected to this workbook appears to have been disconnected. Try again by clicking the Import GL Data button then either select a connected organisation or click the link to connect a new organisation.",
                    "Error",
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Warning);
                }
            }
            catch (System.Net.WebException ex)
            {
                ErrorMessages.HandleWebException_Reckon(ex);
            }
            catch (Exception ex)
            {
                ErrorMessage errorMessage = new ErrorMessage(string.Format("An error has occurred while refreshing GL data. {0}", ErrorMessages.ContactSupport),
                    ex.ToString());

                errorMessage.ShowDialog();
            }
            finally
            {
                Functions.Events_ScreenUpdating(true);
            }
        }

        public override List<COA_Account> GetCOA_Accounts(string organisationID = "")
        {
            List<COA_Account> COA_Accounts = new List<COA_Account>();

            var request_url = $"{Properties.Settings.Default.ReckonApiURL}R1/{(organisationID == "" ? org.Id : organisationID)}/accounts";

            R_DataRequest dataRequest = new R_DataRequest();
            var response = dataRequest.RequestDataGET(request_url, TokenManager._AccessToken.Token);
            dynamic jsonResponse = JsonConvert.DeserializeObject(response);

            foreach (var item in jsonResponse)
            {
                var accountsJObj = (JObject)item;

                string id = (string)accountsJObj["Id"];
                string name = (string)accountsJObj["Name"];
                string description = (string)accountsJObj["Description"];
                int accountType = (int)accountsJObj["AccountType"];
                int accountStatus = (int)accountsJObj["AccountStatus"];
                string accountCode = (string)accountsJObj["AccountCode"];
                bool isGSTAccount = (string)accountsJObj["DefaultTaxCode"] == "GST" ? true : false;
                string reportGroup = (string)accountsJObj["ParentAccountingCategoryId"];

                COA_Account coa_Account = new COA_Account(accountCode, name, isGSTAccount ? 1 : 0, id, accountType,
                    accountStatus, reportGroup);
                COA_Accounts.Add(coa_Account);
            }
            return COA_Accounts;
        }

        public override List<TB_Account> GetTB_Accounts(DateTime asAtDate)
        {
            List<TB_Account> TB_Accounts = new List<TB_Account>();
            var request_url = $"{Properties.Settings.Default.ReckonApiURL}R1/{org.Id}/reports/trialbalance/false";

            string requestParameter =
                $"{{ 'Orientation':'Landscape','ReportingBasis':'AccrualsBasis','PeriodFilter':{{ 'PeriodType':'Custom','StartDay':'1900-01-01','EndDay':'{asAtDate.ToString("yyyy-MM-dd")}'}} }}";

            R_DataRequest dataRequest = new R_DataRequest();
            var response = dataRequest.RequestDataPOST(request_url, TokenManager._AccessToken.Token, requestParameter);

            if (response != "null")
            {
                dynamic jsonResponse = JsonConvert.DeserializeObject(response);

                foreach (JProperty item in jsonResponse.ReportData)
                {
                    foreach (JToken token in item)
                    {
                        foreach (var jObject in (JArray)token)
                        {
                            var tb_accountsobj = (JObject)jObject;

                            string accountCode = (string)tb_accountsobj["Code"];
                            decimal debit = (decimal)tb_accountsobj["Debit"];
                            decimal credit = (decimal)tb_accountsobj["Credit"];

                            decimal balance = credit == 0 ? debit : credit * -1;

                            TB_Account tb_account = new TB_Account(accountCode, balance);
                            TB_Accounts.Add(tb_account);
                        }
                    }
                }
            }
            return TB_Accounts;
        }
    }
}
