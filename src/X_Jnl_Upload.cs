/*
 * Uploads a chosen range of workpaper journals to the selected Xero organisation as draft manual
 * journals. The constructor creates the organisation manager. UploadJournals then fetches the
 * selected organisation into org, extracts each journal by number, converts it to a JSON body with
 * ConvertJnl and sends it with PostJournal. PostJournal reads org.Id, so org must be set first.
 * Failures are shown in dialogs rather than rethrown. A disconnected organisation clears the
 * stored client id and restarts the upload without keeping the token.
 */
using System;
using System.Globalization;
using System.Net;
using Newtonsoft.Json;
using System.Windows;

namespace LorraRex
{
    public class X_Jnl_Upload : Base_Jnl_Upload
    {
        public Organisation org { get; set; }
        public X_OrgManager orgManager { get; set; } 

        /// <summary>
        /// A WebException while the manager is being built is shown to the user and then swallowed,
        /// so orgManager stays null.
        /// </summary>
        public X_Jnl_Upload(string sheetName, int jnlFrom, int jnlTo)
            : base(sheetName, jnlFrom, jnlTo)
        {
            try
            {
                SetOrgManager();
            }
            catch (WebException ex)
            {
                ErrorMessages.HandleWebException_Xero(ex);
            }
        }

        /// <summary>
        /// The base constructor calls this, so an override runs before any derived constructor
        /// body.
        /// </summary>
        public virtual void SetOrgManager()
        {
            orgManager = new X_OrgManager(Action.JournalUpload);
        }
        
        /// <summary>
        /// Returns the number of the last journal that was extracted, or 0 if there was none. For a
        /// range of 3 to 5 where journal 5 is missing, it returns 4. If an error stops the loop
        /// partway, the value reached so far is returned.
        /// </summary>
        public override int UploadJournals(bool postingOption = false, bool keepToken = true)
        {
            int retVal = 0;
            // Tracks the journal being handled so that the rejection message can name it.
            int currJnl = this.JnlFrom;

            
            try
            {
                org = orgManager.GetSelectedBook(keepToken);

                if (org != null)
                {

                    for (int i = JnlFrom; i <= JnlTo; i++)
                    {
                        currJnl = i;
                        Journal jnl = ExtractJournal(i);

                        // Numbers for which ExtractJournal returns null are skipped and leave
                        // retVal unchanged.
                        if (jnl != null)
                        {
                            string postData = ConvertJnl(jnl);
                            
                            if (postData != null)
                                PostJournal(postData);

                            retVal = i;
                        }

                    }
                }
                else
                {
                    MessageBox.Show("Organisation not found. Try again by clicking the Import GL Data button then either select a connected organisation or click the link to connect a new organisation.","Error",MessageBoxButton.OK,MessageBoxImage.Warning);
                }
                
                return retVal;
            }
            catch( WebException ex)
            {
                // Only a 400 response gets the journal-specific checklist; other web errors go to
                // the shared handler.
                if(ex.Status == WebExceptionStatus.ProtocolError && ((HttpWebResponse)ex.Response).StatusDescription == "Bad Request")
                {
                    // Batches can fail for a number of reasons - with this err it's usually because account codes don't match the list in Xero

                    ErrorMessage error = new ErrorMessage(string.Format("Xero has returned an error while trying to import journal # {0}. Please check that this journal is valid - i.e.\r\n \r\n * the journal must balance and \r\n * the journal must have a journal heading and \r\n * the journal must have a journal narration and \r\n * account codes must exist in xero \r\n \r\n then try again.",
                        currJnl), ex.Message);


                    error.ShowDialog();
                    return retVal;
                }
                else
                {
                    ErrorMessages.HandleWebException_Xero(ex);
                    return retVal;
                }
            }
            catch (Exception ex)
            {
                switch (ex.Message)
                {
                    // Blanking the client guid in the hidden sheet makes the retry, run with
                    // keepToken false, ask for the organisation again. The retry's result becomes
                    // the return value.
                    case "Organisation not connected":

                        EWSBaseSheet hiddenSheet = new EWSBaseSheet("hidden");
                        hiddenSheet.SetRangeValue<string>("", "rR_ClientGuid");

                        MessageBox.Show("The organisation previously connected to this workbook has been disconnected within Xero. Please reselect client.", "Organisation not connected", MessageBoxButton.OK, MessageBoxImage.Information);
                        
                        retVal = UploadJournals(false, false);
                        break;
                    
                    // A user cancellation ends quietly and returns the progress so far.
                    case "Connection cancelled":
                        break;
                    default:
                        ErrorMessage error = new ErrorMessage(
                            string.Format("An error has occurred while trying to upload journal(s) to Xero.{0}", ErrorMessages.ContactSupport), ex.ToString());
                        error.ShowDialog();
                        break;

                }

               
                    
                return retVal;
            }
        }
                
        /// <summary>
        /// Builds the request body by string concatenation and inserts text values as escaped JSON strings.
        /// The date is written as yyyy-MM-dd, the status as DRAFT and line amounts as tax
        /// inclusive. A comma goes before every line except the first, so two lines give
        /// [{...},{...}].
        /// </summary>
        public string ConvertJnl(Journal jnl)
        {
            bool firstRow = true;
            
            string jsonString = string.Format("{{\"Date\": \"{0}\",\"Status\": \"DRAFT\", \"Narration\": {1}, \"LineAmountTypes\": \"Inclusive\",\"JournalLines\": [",
                   jnl.JnlDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), JsonConvert.ToString(jnl.JnlRef));


            foreach (JournalLine line in jnl.JournalLines)
            {
                if (!firstRow)
                    jsonString = jsonString + ",";
                else
                    firstRow = false;

                jsonString = jsonString + string.Format(CultureInfo.InvariantCulture, "{{\"Description\": {0},\"LineAmount\": {1},\"AccountCode\": {2}"
                       , JsonConvert.ToString(line.Narration), line.Amount, JsonConvert.ToString(line.Code));

                // TaxType is sent only when the code is NONE; for any other code the field is
                // omitted.
                if (line.TaxCode == "NONE")
                    jsonString = jsonString + ",\"TaxType\": \"NONE\"";
                
                // The tracking entries go in one Tracking array on the current line.
                if (line.Trackings != null && line.Trackings.Count > 0)
                {
                    jsonString = jsonString + ", \"Tracking\": [" + string.Join(",", line.Trackings.ConvertAll(track => string.Format("{{\"Name\": {0},\"Option\":{1}}}", JsonConvert.ToString(track.Name), JsonConvert.ToString(track.Option)))) + "]";
                }
                jsonString = jsonString + "}";

            }

            jsonString = jsonString + "]}"; 

            return jsonString;
        }

        /// <summary>
        /// Posts the JSON to the manual journals endpoint with the current access token and org.Id,
        /// so UploadJournals must have set org beforehand.
        /// </summary>
        public void PostJournal(string journal)
        {
            string url = Properties.Settings.Default.XeroApiURL + "api.xro/2.0/ManualJournals";
            string postData = journal;
            X_DataRequest requestWrapper = new X_DataRequest();
            requestWrapper.RequestDataPUT(url, TokenManager._AccessToken.Token, postData, org.Id);
        }
    }

    
    }
