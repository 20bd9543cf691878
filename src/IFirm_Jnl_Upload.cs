/*
 * Sends a range of journals, pulled out by the base class, to an iFirm ledger as JSON built by
 * hand. The constructor creates the ledger manager and then looks up the ledger id. UploadJournals
 * walks JnlFrom to JnlTo, turns each journal into JSON with ConvertJnl and sends it with
 * PostJournal. Errors are shown in a dialog and logged rather than rethrown.
 */
using System;
using System.Globalization;
using System.IO;
using LorraRex.Properties;
using Newtonsoft.Json;

namespace LorraRex
{
    public class IFirm_Jnl_Upload : Base_Jnl_Upload
    {
        public IFirm_Jnl_Upload(string sheetName, int jnlFrom, int jnlTo) : base(sheetName, jnlFrom, jnlTo)
        {
            try
            {
                // The manager must exist before GetLedgerId runs, because GetLedgerId reads it; if
                // either step throws, LedgerId stays unset and UploadJournals posts nothing.
                ledgerManager = new LedgerManager();
                LedgerId = GetLedgerId();
            }
            catch (Exception ex)
            {
                ErrorMessage errorMessage = new ErrorMessage("An error has occurred while trying to connect to iFirm.  " + ErrorMessages.ContactSupport, ex.ToString());
                errorMessage.ShowDialog();
                new ErrorLog(ex);
            }
        }

        public LedgerManager ledgerManager { get; set; }
        public string LedgerId { get; set; }

        /// <summary>
        /// Returns the number of the last journal reached without error, or 0. Journals posted
        /// before a failure stay posted. For example, with JnlFrom 3 and JnlTo 5, if posting
        /// journal 5 throws, the result is 4.
        /// </summary>
        public override int UploadJournals(bool postToLedger, bool keepToken = true)
        {
            int lastPostedJournal = 0;
            if (string.IsNullOrEmpty(LedgerId))
                return lastPostedJournal; // no ledger chosen: nothing to post

            try
            {

                for (int i = JnlFrom; i <= JnlTo; i++)
                {
                    Journal jnl = ExtractJournal(i);
                    if (jnl != null)
                    {
                        jnl.PostJnl = postToLedger;
                        string jnlJson = ConvertJnl(jnl, postToLedger);
                        if (jnlJson != null)
                        {
                            PostJournal(jnlJson);
                        }
                        // Set even when the number yields no journal text, so it tracks progress
                        // through the range rather than a count.
                        lastPostedJournal = i;
                    }
                }               

                return lastPostedJournal;
            }
            catch (System.Net.WebException e)
            {
                // When the server answered, its response body replaces the exception message, and
                // its HTTP status code is shown alongside it.
                string msg = e.Response == null ? e.Message : new StreamReader(e.Response.GetResponseStream()).ReadToEnd();
                string statusCode = e.Response == null ? "" : String.Format("Results = {0}", (int)(e.Response as System.Net.HttpWebResponse).StatusCode); ;
                ErrorMessage errorMessage = new ErrorMessage(String.Format("An error has occurred while trying to post a journal to iFirm.  Status code: {0}, error: {1}. \r\n \r\n" + ErrorMessages.ContactSupport, statusCode, msg), e.ToString());
                errorMessage.ShowDialog();
                new ErrorLog(e);
                return lastPostedJournal;
            }
            catch (Exception ex)
            {
                ErrorMessage errorMessage = new ErrorMessage("An error has occurred while trying to post a journal to iFirm.  " + ErrorMessages.ContactSupport, ex.ToString());
                errorMessage.ShowDialog();
                new ErrorLog(ex);
                return lastPostedJournal;
            }
        }

        public string GetLedgerId()
        {
            string LedgerId = ledgerManager.GetSavedLedgerId();
            // Only an exact empty string falls back to the selected ledger; if none is selected,
            // the empty id is returned.
            if (LedgerId == "")
            {
                IFirmLedger iFirmLedger = ledgerManager.GetSelectedLedger();

                if (iFirmLedger != null)
                    LedgerId = iFirmLedger.id.ToString();
            }
            return LedgerId;
        }

        public string ConvertJnl(Journal jnl, bool post)
        {
            var firstrow = true;

            // LedgerId is inserted without quotes, so it goes into the JSON as a bare token, while
            // Post becomes a lowercase literal.
            string jnlJSON = String.Format("{{\"LedgerId\":{0},\"Post\":{1},\"TrialBalanceData\":[", LedgerId, post == true ? "true" : "false");
            foreach (JournalLine l in jnl.JournalLines)
            {
                string taxCode = "null";
                // A tax code of "NONE" is sent as JSON null; any other code is escaped and quoted.
                if (l.TaxCode != "NONE")
                {
                    taxCode = JsonConvert.ToString(l.TaxCode);
                }
                if (!firstrow)
                {
                    jnlJSON += ",";
                }
                else
                {
                    firstrow = false;
                }
                // The invariant culture keeps a decimal point in the numbers, so 1234.5 never
                // becomes 1234,5. Every line carries the journal's date and reference.
                jnlJSON += String.Format(CultureInfo.InvariantCulture, "{{\"Date\": \"{0}\",\"AccountCode\": {1},\"Description\":{2},\"Amount\":{3},\"TaxAmount\":{4},\"Quantity\":{5},\"Comment\":{6},\"Reference\":{7},\"AccountCodeId\":1,\"gstType\":{8}", jnl.JnlDate.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture), JsonConvert.ToString(l.Code), JsonConvert.ToString(l.Description), l.Amount, l.TaxAmount, l.Quantity, JsonConvert.ToString(l.Narration), JsonConvert.ToString(jnl.JnlRef), taxCode);
                jnlJSON += "}";
            }
            // A journal with no lines still gives valid JSON, ending in "TrialBalanceData":[]}.
            jnlJSON += "]}";
            return jnlJSON;

        }

        public void PostJournal(string journal)
        {
            string endpoint = "ledgers/api/WorkPaperIntegration/Transaction";
            // The path is relative and is sent through the manager's shared connection.
            ledgerManager.connect.PostData(endpoint, journal);
        }
    }
}
