/*
 * Starts an HttpListener on the first address from a list that can be bound, cycling through the
 * list for up to 25 seconds. When PossibleURIs is unset it defaults to three localhost ports. On
 * success, Listener holds the started listener and SelectedURI holds the chosen address without
 * the trailing slash.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows.Forms;

namespace LorraRex
{
    public class HttpListenerStarter
    {
        public string SelectedURI { get; set; }
        public List<string> PossibleURIs { get; set; }

        public HttpListener Listener { get; set; }

        /// <summary>
        /// Attempt to start the HttpListener on a number of different URIs.
        /// </summary>
        public void StartListener()
        {
            if (PossibleURIs == null)
                PossibleURIs = new List<string>() { "http://localhost:57395", "http://localhost:51092", "http://localhost:54832" };
            DateTime StartTime = DateTime.UtcNow;
            TimeSpan waitDuration = TimeSpan.FromSeconds(25);
            var uriIndex = 0;
            // Each failed Start moves to the next URI and wraps from the last back to the first,
            // so with three URIs the order is 0, 1, 2, 0, 1 and so on until one starts or 25
            // seconds pass.
            while (DateTime.UtcNow - StartTime < waitDuration)
            {
                try
                {
                    Listener = new HttpListener();
                    // HttpListener prefixes must end in a slash, hence the appended "/".
                    Listener.Prefixes.Add($"{PossibleURIs[uriIndex]}/");
                    Listener.Start();
                    SelectedURI = PossibleURIs[uriIndex];
                    return;
                }
                catch
                {
                    if (uriIndex == PossibleURIs.Count - 1)
                        uriIndex = 0;
                    else
                        uriIndex++;
                    continue;
                }
            }

            // After the timeout, one last attempt is made outside any try block, so a failure here
            // reaches the caller as an exception.
            Listener = new HttpListener();
            Listener.Prefixes.Add($"{PossibleURIs[uriIndex]}/");
            Listener.Start();
            SelectedURI = PossibleURIs[uriIndex];
        }
    }
}
