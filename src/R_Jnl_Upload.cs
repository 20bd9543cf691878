/*
 * Uploads a numbered range of journals from a worksheet to an online accounting API.
 * UploadJournals sets org from the selected book, extracts each journal from JnlFrom to JnlTo,
 * turns it into JSON-style text with ConvertJnl and POSTs it to that organisation's journals
 * endpoint. Account codes are mapped to category IDs through a chart of accounts fetched once
 * through R_ImportGL and cached in Accounts. The GST tax group ID is also fetched once and cached
 * behind GSTId. Any error ends the run with a dialog and returns the number of the last journal
 * posted.
 */
using Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Windows.Forms;

namespace LorraRex
{
    public class R_Jnl_Upload : Base_Jnl_Upload
    {
        public Organisation org { get; set; }
        public R_OrgManager orgManager { get; set; }
        public List<COA_Account> Accounts { get; set; }
        public List<R_TaxGroup> TaxGroups { get; set; }
        public R_ImportGL r_ImportGL { get; set; }

        /// <summary>
        /// Loaded lazily: the first read calls GetTaxGroupID, which needs org to be set. Assigning
        /// null makes the next read fetch it again.
        /// </summary>
        public string GSTId
        {
            get
            {
                if (gSTId == null)
                {
                    gSTId = GetTaxGroupID();
                }
                return gSTId;
            }
            set
            {
                gSTId = value;
            }
        }

        private string gSTId;


        /// <summary>
        /// A WebException raised while creating the org manager or R_ImportGL is reported and
        /// swallowed, which leaves that property null. Any other exception propagates to the
        /// caller.
        /// </summary>
        public R_Jnl_Upload(string sheetName, int jnlFrom, int jnlTo) : base(sheetName, jnlFrom, jnlTo) 
        {
            try
            {
                orgManager = new R_OrgManager(Action.JournalUpload);
                r_ImportGL = new R_ImportGL(Action.JournalUpload, BalanceDateRetriever.GetBalanceDate_EWS());
            }
            catch (WebException ex)
            {

                ErrorMessages.HandleWebException_Reckon(ex);
            }
        }

        public override int  UploadJournals( bool postLedger = false, bool keepToken = true)
        {
            int LastJnlUploaded = 0;
            // Tracks the journal being processed so that error messages can name it.
            int jnl = JnlFrom;
            try
            {
                // If no book is returned, nothing is uploaded and the method returns 0.
                org = orgManager.GetSelectedBook(true);
                if (org != null)
                {
                    for (int i = JnlFrom; i <= JnlTo; i++)
                    {
                        jnl = i;
                        Journal journal = ExtractJournal(i);
                        // Missing journals are skipped and do not change LastJnlUploaded.
                        if (journal == null)
                        {
                            continue;
                        }
                        string convertedJournal = ConvertJnl(journal);
                        // Each journal is posted on its own, so journals posted before a failure
                        // remain posted.
                        PostJournal(convertedJournal);
                        LastJnlUploaded = i;
                    }
                }
                return LastJnlUploaded;
            }
            catch (WebException ex)
            {
                // ProtocolError means the server answered with an error status. The journal number
                // and the journal requirements text are shown; other failures go to the general
                // web-exception handler.
                if (ex.Status.ToString() == "ProtocolError")
                {
                    ErrorMessage errorMessage = new ErrorMessage(string.Format("An error has occurred while trying to upload journal # {0}. {1}",jnl,ErrorMessages.ValidJournalRequirements_Reckon), ex.Message);
                    errorMessage.ShowDialog();
                }
                else
                {
                    ErrorMessages.HandleWebException_Reckon(ex);
                }
                return LastJnlUploaded;
            }
            catch (Exception ex)
            {
                ErrorMessage errorMessage = new ErrorMessage(string.Format("An error has occurred while trying to upload journal # {0}. {1}",jnl,ErrorMessages.ValidJournalRequirements_Reckon), ex.Message);
                errorMessage.ShowDialog();
                return LastJnlUploaded;
            }
        }

        /// <summary>
        /// Builds the request body by string formatting. AmountTaxStatus and JournalStatus are
        /// fixed at 2, Summary is the JSON-escaped JnlRef and the date uses invariant MM/dd/yyyy.
        /// The keys are unquoted, as in the expected format above.
        /// </summary>
        public string  ConvertJnl(Journal jnl)
        /// Converts the journal to JSON.
        /// Expected format:
        /// 
        /// {Transactions:
        ///     [
        ///         {
        ///             AccountingCategoryId:'0b700ce4-c519-4efc-b013-d56f1d31c2f1',
        ///             Credit:"200",
        ///             TaxGroupID:'b96f3642-3023-44b7-834e-4dd1b70b2f96'
        ///         },
        ///         {
        ///             AccountingCategoryId:'406e2a3f-6db2-445a-8f14-ce65305cd79c',
        ///             Debit:"200"
        ///         }
        ///     ]
        /// } 
        {

            string convertedJournal = string.Format("{{AmountTaxStatus: 2,JournalStatus: 2,Summary: {0},JournalDate: '{1}',Transactions: [", JsonConvert.ToString(jnl.JnlRef), jnl.JnlDate.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture));
            bool isFirstJournalLine = true;

            foreach (JournalLine journalLine in jnl.JournalLines)
            {
                string line;
                string accountingCategoryId = GetCategoryIDFromCode(journalLine.Code);
                string accountingCategoryIdStatement = string.Format("AccountingCategoryId:'{0}'", accountingCategoryId);
                // A negative amount is a credit; zero or positive is a debit.
                string debitCredit = journalLine.Amount < 0 ? "Credit" : "Debit";
                decimal journalLineTaxAmount = Math.Abs(journalLine.TaxAmount);
                // The amount sent is net of tax. For example, Amount -115 with TaxAmount 15 gives
                // Credit:100, TaxAmount:15 and TransType:1.
                decimal journalLineAmount = Math.Abs(journalLine.Amount) - journalLineTaxAmount;
                string debitCreditAmountStatement = string.Format(CultureInfo.InvariantCulture, ",{0}:{1}", debitCredit, journalLineAmount);

                string taxStatement = "";
                string taxTypeStatement = "";
                // Tax fields are added only for a non-zero tax amount, and only then is GSTId
                // looked up.
                if (journalLineTaxAmount > 0)
                {
                    taxStatement = string.Format(CultureInfo.InvariantCulture, ",TaxAmount:{0},TaxGroupID:'{1}'", journalLineTaxAmount, GSTId);
                    taxTypeStatement = string.Format(",TransType:{0}", debitCredit == "Debit" ? 2 : 1);
                }
                string memoStatement = "";
                // JsonConvert.ToString quotes and escapes the narration. Only an exactly empty
                // string is omitted.
                if (journalLine.Narration != "")
                {
                    memoStatement = string.Format(", Narration:{0}", JsonConvert.ToString(journalLine.Narration));
                }
                // Puts a comma before every line except the first.
                string separatorToken = "";
                if (!isFirstJournalLine)
                {
                    separatorToken = ",";
                }
                else
                {
                    isFirstJournalLine = false;
                }

                line = string.Format("{0}{{{1}{2}{3}{4}{5}}}",separatorToken,accountingCategoryIdStatement, taxTypeStatement, debitCreditAmountStatement, taxStatement,memoStatement);
                convertedJournal = string.Format("{0}{1}", convertedJournal, line);
            }
            // Closes the Transactions array and the outer object.
            convertedJournal = string.Format("{0}]}}", convertedJournal);
            return convertedJournal;
        }

        /// <summary>
        /// Posts the text to the configured base URL plus R1/{org id}/journals using the current
        /// access token. The response is not read.
        /// </summary>
        public void PostJournal(string journal)
        {
            

            string requestURI = string.Format(Properties.Settings.Default.ReckonApiURL + "R1/{0}/journals",org.Id);
            string postData = journal;

            R_DataRequest _dataRequest = new R_DataRequest();
            _dataRequest.RequestDataPOST(requestURI, TokenManager._AccessToken.Token, postData);
        }

        /// <summary>
        /// Loads the chart for org on first use and caches it for this instance. If no account has
        /// the code, Find returns null and reading Id throws, which UploadJournals catches and
        /// reports.
        /// </summary>
        public string GetCategoryIDFromCode(string code)
        {
            if (Accounts == null)
            {
                Accounts = r_ImportGL.GetCOA_Accounts(org.Id);
            }
            return Accounts.Find(a => a.Code == code).Id;
        }
        public string GetTaxGroupID()
        {
            if (TaxGroups == null)
            {
                TaxGroups = GetTaxGroups();
            }
            // Matches the name exactly "GST". If no group has that name, Find returns null and
            // reading Id throws.
            return TaxGroups.Find(g => g.Name == "GST").Id;
        }

        /// <summary>
        /// Asks for the tax groups as at today's local date in yyyy-MM-dd format. A literal "null"
        /// response gives an empty list; otherwise the ID and Name of each array element are read
        /// through dynamic JSON access.
        /// </summary>
        public List<R_TaxGroup> GetTaxGroups()
        {
            List<R_TaxGroup> taxGroups = new List<R_TaxGroup>();
            string asAtdate = DateTime.Now.ToString("yyyy-MM-dd");
            string requestURI = string.Format(Properties.Settings.Default.ReckonApiURL + "R1/{0}/taxgroups/{1}",org.Id,asAtdate);

            R_DataRequest _dataRequest = new R_DataRequest();
            string response = _dataRequest.RequestDataGET(requestURI, TokenManager._AccessToken.Token);

            if (response != "null")
            {
                dynamic taxGroupString = JsonConvert.DeserializeObject(response);
                foreach (var taxGroup in taxGroupString)
                {
                    string id = taxGroup["ID"];
                    string name = taxGroup["Name"];
                    R_TaxGroup TaxGroup = new R_TaxGroup(id, name);
                    taxGroups.Add(TaxGroup);

                }
            }
            return taxGroups;
        }



    }
}
