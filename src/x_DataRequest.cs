/*
 * Sends authorised JSON requests and returns the response body as a string. Both methods attach a
 * bearer token. PUT always adds the tenant header, while GET adds it only when one is given. The
 * wait cursor shows for the duration, and finally restores the default cursor even when the
 * request throws. Web errors, such as the WebException GetResponse raises for error status codes,
 * are not caught here.
 */
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;

namespace LorraRex
{
    class X_DataRequest
    {
        public string RequestDataPUT(string uRI, string access_token, string requestBody, string tenantID)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(uRI);
                req.Method = "PUT";
                req.Headers["Authorization"] = string.Format("Bearer {0}", access_token);
                req.Headers["xero-tenant-id"] = tenantID;

                req.ContentType = "application/json";

                string json = requestBody;
                // ContentLength counts UTF-8 bytes rather than characters because StreamWriter
                // writes UTF-8 by default; for example, "é" is one character but two bytes.
                req.ContentLength = Encoding.UTF8.GetByteCount(json);

                StreamWriter sw = new StreamWriter(req.GetRequestStream());
                sw.Write(json);
                // Closing the writer completes the request body, which must reach the declared
                // length before GetResponse is called.
                sw.Close();

                WebResponse response = req.GetResponse();
                using (StreamReader rdr = new StreamReader(response.GetResponseStream()))
                {
                    string sRet = rdr.ReadToEnd();
                    // The response is closed before returning, and the using block then disposes
                    // the reader.
                    response.Close();
                    return sRet;
                }
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        public string RequestDataGET(string uRI, string access_token, string tenantID = "")
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(uRI);
                req.Method = "GET";
                req.Headers["Authorization"] = string.Format("Bearer {0}", access_token);
                // An empty tenantID leaves the header off, as in the connection-listing calls,
                // which pass no tenant.
                if (tenantID != "")
                    req.Headers["xero-tenant-id"] = tenantID;
                req.ContentType = "application/json";
                req.Accept = "application/json";

                WebResponse response = req.GetResponse();
                using (StreamReader rdr = new StreamReader(response.GetResponseStream()))
                {
                    string sRet = rdr.ReadToEnd();
                    response.Close();
                    return sRet == null ? string.Empty : sRet;
                }
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

    }
}
