/*
 * Lets the user pick an organisation reachable with the current token and writes the chosen one to
 * the workbook. GetBookFromUserSelection shows a selector over the list from GetBooks and
 * disconnects an organisation when the user asks to revoke access. It keeps looping while the user
 * asks for a new connection or a revocation. On the first call after a new token, GetBooks asks
 * only for connections from that token's authentication event, and falls back to all connections
 * when that list is empty. Both queries go through X_DataRequest and DeserialiseBooks.
 */
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Runtime.Versioning;

namespace LorraRex
{
    public class X_OrgManager : OrgManager
    {
        public X_OrgManager(Action action) : base(action) { }

        #region SetSheetValues
        public override void SetOrgIDName(Organisation org)
        {
            EWSBaseSheet ws = new EWSBaseSheet("Workbench");
            ws.SetRangeValue<string>(org.Name, "ClientName");
            // The name goes to the Workbench sheet's ClientName range, and the id goes to the
            // rR_ClientGuid range of hidden, which the base class provides.
            hidden.SetRangeValue<string>(org.Id, "rR_ClientGuid");
        }
        #endregion

        #region GetOrganisation
        protected override Organisation GetBookFromUserSelection(bool keepToken = true)
        {
            bool getNew = true;
            bool revokeAccess = false;

            Organisation selectedOrg = null;
            // Both flags start so that the selector is shown at least once.
            while (getNew || revokeAccess)
            {
                // Clearing both tokens makes the next TokenManager read run a fresh authorisation,
                // so the user can connect further organisations.
                if (keepToken == false)
                    TokenManager.DeleteTokens();

                X_OrgSelector selector = new X_OrgSelector();
                List<Organisation> orgs = GetBooks();
                selectedOrg = selector.GetSelectedOrg(orgs);
                getNew = selector.AddNewConnection;
                revokeAccess = selector.DisconnectClient;

                if (revokeAccess)
                    DisconnectOrganisation(selectedOrg);
                // After a revocation the token is kept for the next pass. After an add-new choice,
                // getNew is true, revokeAccess is false and keepToken becomes false, so the next
                // pass deletes the tokens and re-authorises.
                keepToken = revokeAccess;
            }

            return selectedOrg;
        }

        public void DisconnectOrganisation(Organisation organisation)
        {
            try
            {
                // ConnectionID, not Id, identifies the connection to remove; any failure is shown
                // in an error dialog rather than thrown, and the selection loop carries on.
                X_OrgDisconnect orgDisconnect = new X_OrgDisconnect(TokenManager._AccessToken.Token, organisation.ConnectionID);
                orgDisconnect.Disconnect();
                System.Windows.MessageBox.Show($"MELRILIX Workpapers' access to {organisation.Name} has been revoked", "Revoke access", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
            }
            catch (Exception ex)
            {
                ErrorMessage error = new ErrorMessage($"An error has occurred while revoking access to a client. {ErrorMessages.ContactSupport}", $"{ex}");
                error.ShowDialog();
            }
        }

        protected override List<Organisation> GetBooks()
        {
            // The flag is cleared before the request, so even if the filtered list is empty or the
            // call throws, later calls with the same token list all connections.
            if (TokenManager._AccessToken.IsFirstGetConnections == true)
            {
                TokenManager._AccessToken.IsFirstGetConnections = false;
                List<Organisation> countConn_EventConn = GetBooks_EventConnection();
                if (countConn_EventConn.Count > 0)
                    return countConn_EventConn;
            }
            return GetBooks_AllConnections();

        }
        #region Get Books
        public List<Organisation> GetBooks_AllConnections()
        {
            X_DataRequest dr = new X_DataRequest();
            // The setting and "connections" are joined with no separator, so the setting's value
            // supplies the trailing slash.
            string bookInfo = dr.RequestDataGET(Properties.Settings.Default.XeroApiURL + "connections", TokenManager._AccessToken.Token);

            return DeserialiseBooks(bookInfo);

        }

        private List<Organisation> GetBooks_EventConnection()
        {
            X_DataRequest dr = new X_DataRequest();
            // Event_ID was decoded from the access token's authentication_event_id claim when the
            // token was received.
            string bookInfo = dr.RequestDataGET($"{Properties.Settings.Default.XeroApiURL}connections?authEventId={TokenManager._AccessToken.Event_ID}", TokenManager._AccessToken.Token);

            return DeserialiseBooks(bookInfo);
        }

        private List<Organisation> DeserialiseBooks(string bookInfo)
        {
            List<Organisation> books = new List<Organisation>();
            dynamic json = JsonConvert.DeserializeObject(bookInfo);
            // Iterates the top-level JSON array, taking tenantId, tenantName and the connection's
            // own id from each object; an empty array yields an empty list.
            foreach (JObject rec in json)
            {
                string id = (string)rec["tenantId"];
                string name = (string)rec["tenantName"];
                string connectionID = (string)rec["id"];

                Organisation book = new Organisation(id, name, connectionID);
                books.Add(book);
            }

            return books;
        }
        #endregion
        #endregion
    }
}
