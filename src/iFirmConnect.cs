/*
 * Handles OAuth 2 sign-in and authenticated HTTP calls to the site whose base URL is on the Setup
 * sheet. Token state is cached in an XML file in the user's temp folder: the constructor loads it,
 * OAuthForm asks for sign-in when no access token is saved, and the State setter writes it back.
 * GetData and PostData build requests through GetWebRequest, where the DotNetOpenAuth client
 * attaches the token and may refresh it, and a changed refresh token is saved. A 401 reply deletes
 * the cached file, so the next connection asks to sign in again.
 */
using DotNetOpenAuth.OAuth2;

using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Reflection;

namespace LorraRex
{
    public class iFirmConnect
    {
        /// <summary>
        /// Token state for this instance, written directly by the constructor and Disconnect and
        /// through State elsewhere.
        /// </summary>
        private IAuthorizationState state;

        public IAuthorizationState State
        {
            get
            {
                if (state==null)
                {
                    state=LoadState();
                }
                // Every read enables btnRevokeiFirm only while an access token is held, so the
                // button follows the sign-in state.
                var ribbonButton = ButtonRetrieval.GetButtonFromRibbon(AddinModule.CurrentInstance.tabLorraRex, "btnRevokeiFirm");
                if (ribbonButton != null)
                {
                    ribbonButton.Enabled = state.AccessToken != null;
                }
                return state;
            }
            set
            {
                // Assigning writes the settings file at once.
                state = value;
                SaveState();
            }
        }

        public string SiteURL { get; set; }

        /// <summary>
        /// With connect false, only the saved tokens are loaded and SiteURL stays unset, so GetData
        /// and PostData need an instance built with connect true.
        /// </summary>
        public iFirmConnect(bool connect=true)
        {
            // Sets TLS 1.2 for the whole process, replacing the protocols ServicePointManager
            // allowed before.
            ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
            
            state = LoadState();
            if (connect)
            {
                SiteURL=GetiFirmURL();
                // Sign-in is prompted only when no access token is cached. An expired one is left
                // for the client in GetWebRequest to refresh.
                if (state.AccessToken == null)
                {
                    ConnectToiFirm();
                }
            }
        }

        private string GetiFirmURL()
        {
            var ws = new BaseSheet("Setup");
            var url = ws.GetRangeValue("iFirmSiteURL");

            // A blank URL shows a message and then throws, which aborts the constructor.
            if (url=="")
            {
                var errorMsg = new ErrorMessage($"Enter your MELRILIX iFirm site URL on the Setup sheet and try again.", "");
                errorMsg.ShowDialog();
                throw new Exception("MELRILIX iFIrm site URL is blank on the Setup sheet");
            }

            // A trailing slash is added when missing, so SiteURL + endPoint joins into a valid
            // path. The blank check above keeps Last from meeting an empty string.
            if (url.Last() != '/')
            {
                url = url + "/";
            }

            return url;
        }

        private void ConnectToiFirm()
        {
            var client = GetOAuthClient(SiteURL);
            var auth = new OAuthForm(client);

            // Only a Yes result stores the dialog's state. Any other result keeps the empty state,
            // so later requests go out without a token.
            if (auth.ShowDialog() == System.Windows.Forms.DialogResult.Yes)
            {
                State = auth.State;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1054:UriParametersShouldNotBeStrings", Justification = "This is an application intentionally issuing web requests.")]
        private UserAgentClient GetOAuthClient(string siteUrl)
        {

            // Both endpoints reuse the site's scheme and host with the query cleared. Setting Path
            // replaces any path in the site URL with oauth2/api/Token/ and then
            // oauth2/api/Authorise/.
            var urlBuilder = new UriBuilder(siteUrl) { Query = string.Empty, Path = "oauth2/api/Token/" };
            var tokenEndpoint = urlBuilder.Uri;

            urlBuilder.Path = "oauth2/api/Authorise/";
            var authorizationEndpoint = urlBuilder.Uri;

            var server = new AuthorizationServerDescription { TokenEndpoint = tokenEndpoint, AuthorizationEndpoint = authorizationEndpoint };
            return new UserAgentClient(server, "YOUR_CLIENT_ID", "YOUR_CLIENT_SECRET");
        }
       
        private IAuthorizationState LoadState()
        {
            IAuthorizationState state = new AuthorizationState();


            var tempFolder = System.IO.Path.GetTempPath();
            // The same temp-folder path is used by SaveState and Disconnect, so every instance
            // shares one cached token file.
            var filePath = $@"{tempFolder}MELRILIXWorkpaperSettings.xml";
            if (System.IO.File.Exists(filePath))
            {
                try
                {
                    var doc = new System.Xml.XPath.XPathDocument(filePath);
                    var nav = doc.CreateNavigator();

                    // A file without an Oauth element yields an empty state. If Settings or a
                    // token element is absent, the chained calls throw, the catch shows and logs
                    // the error, and the partly filled state is returned.
                    var hasSettings = nav.SelectSingleNode("Settings").SelectSingleNode("Oauth");
                    if (hasSettings != null && hasSettings!=null)
                    {
                        state.RefreshToken = nav.SelectSingleNode("Settings").SelectSingleNode("Oauth").SelectSingleNode("RefreshToken").Value;
                        state.AccessToken = nav.SelectSingleNode("Settings").SelectSingleNode("Oauth").SelectSingleNode("AccessToken").Value;

                        // An empty element, which SaveState writes for a null date, comes back as
                        // null.
                        state.AccessTokenExpirationUtc = GetNullableDateTime(nav.SelectSingleNode("Settings").SelectSingleNode("Oauth").SelectSingleNode("AccessTokenExpirationUtc"));
                        state.AccessTokenIssueDateUtc = GetNullableDateTime(nav.SelectSingleNode("Settings").SelectSingleNode("Oauth").SelectSingleNode("AccessTokenIssueDateUtc"));
                    }
                }
                catch (Exception ex)
                {
                    var errormsg = new ErrorMessage(
                        $"An error has occurred while trying to load the authentication settings for iFirm. {ErrorMessages.ContactSupport}",
                        ex.ToString());
                    errormsg.ShowDialog();
                    new ErrorLog(ex, false);
                }
            }
        
            return state;
        }

        /// <summary>
        /// Parses only the round-trip o format that SaveState writes, with RoundtripKind keeping
        /// the UTC kind. Any other text returns null instead of throwing.
        /// </summary>
        private DateTime? GetNullableDateTime(System.Xml.XPath.XPathNavigator nav)
        {
            if (nav == null || nav.Value == string.Empty)
            {
                return null;
            }
            DateTime result;
            if (DateTime.TryParseExact(nav.Value, "o", null, System.Globalization.DateTimeStyles.RoundtripKind, out result))
            {
                return result;
            }
            return null;
        }

        /// <summary>
        /// Rewrites the whole file each time. A null state writes only an empty Settings element,
        /// which LoadState reads as no tokens.
        /// </summary>
        private void SaveState()
        {
            var tempFolder = System.IO.Path.GetTempPath();
            var filePath = $@"{tempFolder}MELRILIXWorkpaperSettings.xml";
         
            var settings = new System.Xml.XmlWriterSettings();
            settings.Indent = true;
            using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(filePath, settings))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("Settings");

                if (state != null)
                {
                    writer.WriteStartElement("Oauth");
                    writer.WriteElementString("RefreshToken", state.RefreshToken);
                    writer.WriteElementString("AccessToken", state.AccessToken);
                    // A null nullable date formats as an empty string here.
                    writer.WriteElementString("AccessTokenExpirationUtc", $"{state.AccessTokenExpirationUtc:o}");
                    writer.WriteElementString("AccessTokenIssueDateUtc", $"{state.AccessTokenIssueDateUtc:o}");
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
                writer.WriteEndDocument();
                writer.Flush();
            }
        }

        private HttpWebRequest GetWebRequest(Uri address)
        {
            var request = WebRequest.Create(address) as HttpWebRequest;
            // Keep-alive is off, and gzip responses are decompressed automatically.
            request.KeepAlive = false;
            request.AutomaticDecompression = DecompressionMethods.GZip;
            try
            {

                // The request is signed only when an access token is held. AuthorizeRequest may
                // refresh an expired token and update State in place, so a changed refresh token
                // is saved to disk at once.
                if (!string.IsNullOrEmpty(State.AccessToken))
                {
                    var client = GetOAuthClient(SiteURL);
                    
                    var tokenNow = State.RefreshToken;
                    client.AuthorizeRequest(request, State);
                    var tokenAfterRefresh = State.RefreshToken;

                    var differentToken = tokenNow != tokenAfterRefresh;
                    if (differentToken)
                    {
                        SaveState();
                    }
                }

                string productName = "MELRILIX iFirm Workpapers";
                // The user agent carries the product version read from the executing assembly's
                // file.
                var productVersion = FileVersionInfo
                    .GetVersionInfo(Assembly.GetExecutingAssembly().Location)
                    .ProductVersion;
                request.UserAgent = productName + " v" + productVersion;
                
                return request;
            }
            catch (Exception ex)
            {
                // Any failure while authorizing or building the user agent deletes the saved
                // tokens. It is rethrown as a plain Exception holding the original's text, so a
                // catch for WebException won't match it.
                Disconnect();
                throw new Exception(ex.ToString());
            }
           
        }

        /// <summary>
        /// Deletes the settings file and resets the field without going through State, so nothing
        /// is written back. The ribbon button updates on the next State read.
        /// </summary>
        public void Disconnect()
        {
            var tempFolder = System.IO.Path.GetTempPath();
            var filePath = $@"{tempFolder}MELRILIXWorkpaperSettings.xml";
            if (System.IO.File.Exists(filePath))
            {
                System.IO.File.Delete(filePath);
            }

            state = new AuthorizationState();
        }

        public string PostData(string endPoint, string requestBody)
        {
            try
            {
                string results = string.Empty;

                // SiteURL ends with a slash, so endPoint is passed without a leading one, as in
                // inside/api/WorkpaperIntegration/UpdateWorkpaper.
                var url = new Uri(SiteURL + endPoint);
                var req = GetWebRequest(url);

                req.Method = "POST";
                req.ContentType = "application/json";
                // ContentLength is the UTF-8 byte count, which matches StreamWriter's default
                // UTF-8 encoding.
                req.ContentLength = System.Text.Encoding.UTF8.GetByteCount(requestBody);
                using (System.IO.StreamWriter streamWriter = new System.IO.StreamWriter(req.GetRequestStream()))
                {
                    streamWriter.Write(requestBody);
                }

                using (WebResponse response = req.GetResponse())
                {
                    using (System.IO.StreamReader reader = new System.IO.StreamReader(response.GetResponseStream()))
                    {
                        results = reader.ReadToEnd();
                    }
                    req.Abort();
                }
                return results;
            }
            catch(WebException ex)
            {
                // Only a 401 status clears the saved tokens. The exception is rethrown unchanged,
                // with its response, for the caller's handler.
                var msg = ex.Response != null ? $"{(int)((HttpWebResponse)ex.Response).StatusCode}" : "";
                if (msg=="401") {
                    Disconnect();
                }
                throw;
            }
        }

        /// <summary>
        /// Follows PostData as a GET with no body, and a 401 here also clears the saved tokens.
        /// </summary>
        public string GetData(string endPoint)
        {
            try
            {
                string results;

                var url = new Uri(SiteURL + endPoint);
                var req = GetWebRequest(url);

                using (var response = req.GetResponse())
                {
                    using (var reader = new System.IO.StreamReader(response.GetResponseStream()))
                    {
                        results = reader.ReadToEnd();
                    }
                    req.Abort();
                }
                return results;
            }
            catch (WebException ex)
            {
                // The status is compared as text, so a WebException without a response never
                // matches 401.
                var msg = ex.Response != null ? $"{(int)((HttpWebResponse)ex.Response).StatusCode}" : "";
                if (msg=="401") {
                    Disconnect();
                }
                throw;
            }
        }
    }
}
