/*
 * Revokes a Xero OAuth2 refresh token by posting it to Xero's revocation endpoint. The token is
 * given to the constructor, and each call to RevokeRefreshToken sends it once. The request is
 * built by hand with HttpWebRequest: a Basic Authorization header made from the client id, and a
 * form-encoded body of the form token=<refresh token>. Any failure is shown in an error dialog and
 * logged rather than passed to the caller.
 */
using DotNetOpenAuth.OAuth2;
using Excel = Microsoft.Office.Interop.Excel;
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Net;
using System.IO;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;

namespace LorraRex
{
    public class X_OrgRevoke
    {
        public string RefreshToken { get; set; }
        private string clientID = "YOUR_XERO_CLIENT_ID";

        public X_OrgRevoke(string refreshToken)
        {
            RefreshToken = refreshToken;
        }

        /// <summary>
        /// This routine is called to revoke the refresh token.
        /// This will either be deliberatly disconnecting clients from the the client list within Ledger Nav or overwriting an existing connection for a client.
        /// </summary>
        public async void RevokeRefreshToken()
        {
            try
            {
                // Ensure that right protocol is used
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create("https://api.xero.com/connect/revocation");
                request.Method = "POST";
                // Basic credentials take the form id:secret encoded as Base64; here the client id
                // is followed by a colon.
                request.Headers["Authorization"] = string.Format("Basic {0}", Base64Encode(clientID + ":"));
                string formData = string.Format("token={0}", RefreshToken);
                Byte[] binaryData = Encoding.UTF8.GetBytes(formData);
                request.ContentType = "application/x-www-form-urlencoded";
                // ContentLength must be set before GetRequestStream, because HttpWebRequest sends
                // it with the headers when the stream is opened.
                request.ContentLength = binaryData.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(binaryData, 0, binaryData.Length);
                }
                // The response body is ignored; a non-success status makes GetResponse throw a
                // WebException, which falls into the catch below.
                using (WebResponse response = request.GetResponse())
                {
                }
            }
            catch (Exception ex)
            {
                ErrorMessage errFrm = new ErrorMessage("An error has occurred while trying to revoke the Xero connection. " + ErrorMessages.ContactSupport, ex.Message);
                errFrm.ShowDialog();
                new ErrorLog(ex, false);
            }
        }
        public static string Base64Encode(string plainText)
        {
            // The text is turned into UTF-8 bytes first, so characters outside ASCII are encoded
            // as multi-byte sequences before Base64.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(plainText));
        }
        // httpclient object
        private static readonly HttpClient client = new HttpClient();
    }
}
