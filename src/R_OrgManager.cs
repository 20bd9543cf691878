/*
 * The Reckon One organisation manager. It lists cashbooks from the Reckon API, lets the user pick
 * one in a modal form, and writes the chosen book's name and id into the workbook. R_ClientConfig
 * holds an ID, a Secret and a RedirectURI as plain properties.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static LorraRex.ClientMethods;
using static LorraRex.Functions;

namespace LorraRex
{
    public class R_ClientConfig
    {
        public string ID { get; set; }
        public string Secret { get; set; }
        public string RedirectURI { get; set; }
    }

    public class R_OrgManager : OrgManager
    {
        public R_OrgManager(Action action) : base(action)
        {
        }

        public override void SetOrgIDName(Organisation org)
        {
            // The name goes to the Workbench ClientName range and the id to hidden rR_ClientGuid.
            // The base GetSelectedBookGuid reads that id later to skip the selection form.
            EWSBaseSheet wbSheet = new EWSBaseSheet("Workbench");

            wbSheet.SetRangeValue(org.Name, "ClientName");
            hidden.SetRangeValue(org.Id, "rR_ClientGuid");
        }

        protected override Organisation GetBookFromUserSelection(bool keepToken = true)
        {
            //package up the books to bind the button enabled property in the form to the books count property in viewmodel
            OrgSelectVM orgSelect = new OrgSelectVM(GetBooks(), "Connect to Reckon One");

            // The form is modal, so the viewmodel's flags are read only after the user closes it.
            ShowBookSelectionForm(orgSelect);

            //see if user wants to add new connection
            while (orgSelect.AddNewConnection)
            {
                //delete previous tokens so the system makes a new connection
                TokenManager.DeleteTokens();

                // Each pass starts again with freshly fetched books after the tokens are deleted.
                // The loop ends once the user closes the form without asking for a new connection.
                orgSelect = new OrgSelectVM(GetBooks(), "Connect to Reckon One");
                ShowBookSelectionForm(orgSelect);
            }

            // Choosing disconnect returns null, and the base class then treats the result as an
            // empty guid with no selected book.
            return orgSelect.DisconnectClient ? null : orgSelect.SelectedOrg;
        }

        private void ShowBookSelectionForm(OrgSelectVM orgSelectVM)
        {
            frmOrgSelect frmOrgSelect = new frmOrgSelect();
            frmOrgSelect.SetDataContext(orgSelectVM);
            frmOrgSelect.ShowDialog();
        }

        protected override List<Organisation> GetBooks()
        {
            List<Organisation> organisations = new List<Organisation>();

            R_DataRequest dataRequest = new R_DataRequest();
            // Sends a GET to the configured ReckonApiURL plus "R1/cashbooks", authorised with the
            // current access token.
            string bookResult = dataRequest.RequestDataGET(Properties.Settings.Default.ReckonApiURL + "R1/cashbooks", TokenManager._AccessToken.Token);

            return DeserialiseBooks(bookResult);
        }

        private List<Organisation> DeserialiseBooks(string bookInfo)
        {
            List<Organisation> books = new List<Organisation>();

            // The response must be a JSON array of objects, and each element becomes one
            // Organisation. A missing BookId or BookName gives a null string. A non-object element
            // throws InvalidCastException.
            dynamic orgInfo = JsonConvert.DeserializeObject(bookInfo);
            foreach (JObject orgObj in orgInfo)
            {
                string bookId = (string)orgObj["BookId"];

                string bookName = (string)orgObj["BookName"];

                Organisation organisation = new Organisation(bookId, bookName, "");

                books.Add(organisation);
            }

            return books;
        }
    }


}
