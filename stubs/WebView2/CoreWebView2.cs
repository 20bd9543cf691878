// Stands in for WebView2's core types (Microsoft.Web.WebView2.Core): the environment and the event arguments the WinForms control raises.
using System;
using System.Threading.Tasks;

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2EnvironmentOptions
    {
    }

    public class CoreWebView2Environment
    {
        private CoreWebView2Environment(string browserExecutableFolder, string userDataFolder)
        {
            BrowserExecutableFolder = browserExecutableFolder;
            UserDataFolder = userDataFolder;
        }

        public string BrowserExecutableFolder { get; private set; }
        public string UserDataFolder { get; private set; }

        /// <summary>Nothing to start here: the environment only records its folders.</summary>
        public static Task<CoreWebView2Environment> CreateAsync(string browserExecutableFolder = null, string userDataFolder = null, CoreWebView2EnvironmentOptions options = null)
        {
            // Resolves at once, recording the two folders and ignoring the options; the real
            // CreateAsync looks for an installed WebView2 runtime and fails when none is found.
            return Task.FromResult(new CoreWebView2Environment(browserExecutableFolder, userDataFolder));
        }
    }

    public class CoreWebView2InitializationCompletedEventArgs : EventArgs
    {
        public CoreWebView2InitializationCompletedEventArgs(Exception initializationException)
        {
            InitializationException = initializationException;
        }

        public bool IsSuccess { get { return InitializationException == null; } }
        public Exception InitializationException { get; private set; }
    }

    public class CoreWebView2NavigationStartingEventArgs : EventArgs
    {
        public CoreWebView2NavigationStartingEventArgs(string uri, bool isRedirected)
        {
            Uri = uri;
            IsRedirected = isRedirected;
        }

        public string Uri { get; private set; }
        public bool IsRedirected { get; private set; }
        public bool Cancel { get; set; }
    }

    public class CoreWebView2NavigationCompletedEventArgs : EventArgs
    {
        public CoreWebView2NavigationCompletedEventArgs(bool isSuccess, int httpStatusCode)
        {
            IsSuccess = isSuccess;
            HttpStatusCode = httpStatusCode;
        }

        public bool IsSuccess { get; private set; }
        public int HttpStatusCode { get; private set; }
    }
}
