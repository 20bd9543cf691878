// The Xero disconnect: deletes one tenant connection (DELETE /connections/{id}).
using System.Net;

namespace LorraRex
{
    public class X_OrgDisconnect
    {
        public string AccessToken { get; set; }
        public string ConnectionID { get; set; }

        public X_OrgDisconnect(string accessToken, string connectionId)
        {
            AccessToken = accessToken;
            ConnectionID = connectionId;
        }

        public void Disconnect()
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create($"{Properties.Settings.Default.XeroApiURL}connections/{ConnectionID}");
            request.Method = "DELETE";
            request.Headers["Authorization"] = "Bearer " + AccessToken;
            using (WebResponse response = request.GetResponse())
            {
            }
        }
    }
}
