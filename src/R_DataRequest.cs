/*
 * Sends authenticated HTTP requests and returns the response body as a string. Both methods add a
 * bearer token and a subscription-key header, bypass any proxy, and show a wait cursor that the
 * finally block restores even when the request throws. Nothing is caught, so network failures and
 * error statuses reach the caller as exceptions.
 */
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;

namespace LorraRex
{
    class R_DataRequest
    {
        /// <summary>
        /// Sent as the Ocp-Apim-Subscription-Key header on every request.
        /// </summary>
        private const string SubscriptionKey = "YOUR_SUBSCRIPTION_KEY";

        public string RequestDataPOST(string uRI, string access_token, string requestBody)
        {

            try
            {
                Cursor.Current = Cursors.WaitCursor;
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uRI);
                // A null proxy makes the request connect directly, skipping system proxy
                // detection.
                request.Proxy = null;
                request.Method = "POST";
                request.Headers.Add(string.Format("Authorization: Bearer {0}", access_token));
                request.Headers.Add(string.Format("Ocp-Apim-Subscription-Key: {0}", SubscriptionKey));
                request.ContentType = "application/json";
                request.Accept = "Accept=text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";

                string poststring = requestBody;

                // ContentLength must match the bytes written; StreamWriter writes UTF-8 without a
                // byte-order mark by default, so the UTF-8 byte count matches.
                request.ContentLength = Encoding.UTF8.GetByteCount(poststring);
                StreamWriter stOut = new StreamWriter(request.GetRequestStream());
                stOut.Write(poststring);
                // Closing the writer flushes the body and closes the request stream, which has to
                // happen before GetResponse.
                stOut.Close();

                // Blocks the calling thread, and throws WebException on error status codes.
                WebResponse response = request.GetResponse();

                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    string responseText = reader.ReadToEnd();
                    response.Close();
                    return responseText;
                }
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        public string RequestDataGET(string uRI, string access_token)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uRI);
                request.Proxy = null;
                request.Method = "GET";
                request.Headers.Add(string.Format("Authorization: Bearer {0}", access_token));
                request.Headers.Add(string.Format("Ocp-Apim-Subscription-Key: {0}", SubscriptionKey));
                request.ContentType = "application/json";
                request.Accept = "Accept=text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";

                WebResponse response = request.GetResponse();

                // The using block disposes the reader even if reading fails.
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    string responseText = reader.ReadToEnd();
                    response.Close();
                    return (responseText == null ? string.Empty : responseText);
                }
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }
    }
}
