/*
 * Signs in to the cloud file store through the browser and then queries it over HTTP GET. Connect
 * first reuses a token saved in user settings. Only when that token is empty does it start a local
 * listener and open the browser sign-in with the listener's address as the return point. It then
 * waits for a single callback that carries the token and saves it. Disconnect clears both the
 * in-memory token and the saved one. GetContextAtPath and GetAbsolutePath put the shared
 * AccessToken and app key into a request URL, fetch it through GetWebResponse, and deserialize the
 * JSON into the SF_ classes at the end, so they rely on Connect having set AccessToken first.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using Microsoft.Win32;
using System.Windows;
using System.Threading.Tasks;
using System.Net.Http;

namespace LorraRex
{
    public static class SuiteFilesConnection
    {
        /// <summary>
        /// Sent as the appkey query parameter on every API call.
        /// </summary>
        private const string appKey = "YOUR_SUITEFILES_APP_KEY";
        /// <summary>
        /// Shared by every request URL; an empty string means not signed in, which is the value
        /// Disconnect writes.
        /// </summary>
        public static string AccessToken { get; set; }

        public async static Task Connect()
        {
            // Any non-empty saved token is used as it is, without asking the service whether it is
            // still valid.
            AccessToken = Properties.Settings.Default["SFToken"].ToString();
            if (AccessToken == "")
            {
                // The listener is started before the browser opens, so the return address is
                // already listening when the sign-in page sends the user back.
                var startListener = new HttpListenerStarter();
                startListener.StartListener();
                var listener = startListener.Listener;
                var redirect = startListener.SelectedURI;

                // Opens the default browser on the sign-in page and passes the listener's address
                // as where to return; EscapeDataString keeps that address's own characters from
                // splitting the outer query.
                System.Diagnostics.Process.Start(string.Format("https://auth.thefullsuite.com/setup.aspx?AppRedirect={0}", Uri.EscapeDataString(redirect)));

                // Get the context for the request
                HttpListenerContext context = await listener.GetContextAsync();
                // Brings the workbook back to the front once the browser callback has arrived.
                AddinModule.CurrentInstance.ExcelApp.ActiveWorkbook.Activate();
                HttpListenerResponse response = context.Response;
                // The page the browser shows after the callback, which refreshes to another site
                // after ten seconds.
                string responseString = string.Format("<html><head><meta http-equiv='refresh' content='10;url=https://google.com'></head><body><img src=\"http://assets.example/landingpage/logo.png\" alt=\"Contoso Accounting\" width = 200> <p style = \"font-family:georgia,garamond,serif;font-size:16px;margin-left: 30px;\" > Connection complete. Please return to MELRILIX Workpapers...</p></body></html>");
                byte[] buffer = Encoding.UTF8.GetBytes(responseString);
                // HttpListenerResponse needs ContentLength64 to be set before anything is written
                // to OutputStream.
                response.ContentLength64 = buffer.Length;
                Stream responseOutput = response.OutputStream;
                // The write is not awaited: the continuation closes the stream and stops the
                // listener once the write ends, while the code below reads the query string of the
                // same context.
                responseOutput.WriteAsync(buffer, 0, buffer.Length).ContinueWith((task) =>
                {
                    responseOutput.Close();
                    listener.Stop();
                });

                // These checks run after the reply, so the browser shows the completion page even
                // when sign-in failed; an error parameter takes precedence over a token.
                if (context.Request.QueryString.Get("error") != null)
                {
                    throw (new Exception(String.Format("OAuth authorization error: {0}.", context.Request.QueryString.Get("error"))));
                }

                if (context.Request.QueryString.Get("suitetoken") == null)
                {
                    // When the callback has neither an error nor a token, the whole query string
                    // goes into the message.
                    throw (new Exception("Malformed authorization response. " + context.Request.QueryString.ToString()));
                }

                AccessToken = context.Request.QueryString.Get("suitetoken");
                // Saving the token makes later Connect calls skip the browser until Disconnect
                // clears it.
                Properties.Settings.Default["SFToken"] = AccessToken;
                Properties.Settings.Default.Save();
            }
            
        }

        public static void Disconnect()
        {
            AccessToken = "";
            Properties.Settings.Default["SFToken"] = "";
            Properties.Settings.Default.Save();
        }

        public static SF_ContextAtPath GetContextAtPath(string path)
        {
            // EscapeDataString escapes every reserved character, so an ampersand, hash, plus or
            // percent sign stays part of the path parameter.
            // The bool is formatted by string.Format, so the URL carries "False".
            string json = GetWebResponse(string.Format("https://api.thefullsuite.com/partner/Files/GetContextAtPath?accessToken={0}&path={1}&forceShowArchived={2}&appkey={3}", AccessToken, Uri.EscapeDataString(path), false, appKey));
            // Newtonsoft matches JSON fields to properties by name, and fields missing from the
            // reply keep their default values.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<SF_ContextAtPath>(json);
        }

        public static string GetAbsolutePath(string path)
        {
            string json = GetWebResponse(string.Format("https://api.thefullsuite.com/partner/Files/GetAbsolutePath?accessToken={0}&path={1}&appkey={2}", AccessToken, Uri.EscapeDataString(path), appKey));
            // Only the AbsolutePath field of the reply is returned to the caller.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<SF_AbsolutePath>(json).AbsolutePath;
        }

        public static string GetWebResponse(string urlRequest)
        {
            // SecurityProtocol is process-wide, so setting it on every call also applies to other
            // connections in the add-in.
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(urlRequest);
            request.Method = "GET";
            request.ContentType = "application/json";
            request.Accept = "application/json";
            // GetResponse throws WebException on a non-success HTTP status, so error replies reach
            // callers as exceptions rather than as JSON.
            HttpWebResponse tReqResponse = (HttpWebResponse)request.GetResponse();
            using (StreamReader tReader = new StreamReader(tReqResponse.GetResponseStream()))
            {
                string readerValue = tReader.ReadToEnd();
                // The response is closed before the value returns, and disposing the reader then
                // closes its stream.
                tReqResponse.Close();
                return readerValue;
            }
        }
    }

    /// <summary>
    /// Property names must match the JSON of the GetContextAtPath reply, because renaming a
    /// property stops it being filled.
    /// </summary>
    public class SF_ContextAtPath
    {
        public float TotalTime { get; set; }
        public string CurrentPath { get; set; }
        public string Container { get; set; }
        public object ErrorMessage { get; set; }
        public object CurrentFolderPaginationKey { get; set; }
        public string CurrentRegion { get; set; }
        public string CurrentAPIVersion { get; set; }
        /// <summary>
        /// Files and Folders hold what lies directly at CurrentPath, and they stay null if the
        /// reply leaves them out.
        /// </summary>
        public SF_File[] Files { get; set; }
        public SF_Folder[] Folders { get; set; }
        public string[] Timer { get; set; }
    }

    public class SF_File
    {
        public string FullUrl { get; set; }
        public string DisplayTitle { get; set; }
        public string Name { get; set; }
        public int ID { get; set; }
        public long Size { get; set; }
        public string ETag { get; set; }
        public DateTime RelevantDate { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public DateTime CreatedDate { get; set; }
        public long SizeLong { get; set; }
        public string ModifiedBy { get; set; }
        public object UniqueID { get; set; }
    }

    public class SF_Folder
    {
        public string FullUrl { get; set; }
        public string DisplayTitle { get; set; }
        public string Name { get; set; }
        public int ID { get; set; }
        public object UniqueID { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public bool IsArchived { get; set; }
    }

    /// <summary>
    /// Reply of GetAbsolutePath.
    /// </summary>
    public class SF_AbsolutePath
    {
        public bool Success { get; set; }
        public string AbsolutePath { get; set; }
    }
}
