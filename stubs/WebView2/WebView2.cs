// Stands in for WebView2's WinForms control (Microsoft.Web.WebView2.WinForms.WebView2): it "navigates" by HTTP GET, follows redirects itself and raises NavigationStarting for every address and NavigationCompleted at the last one.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;

namespace Microsoft.Web.WebView2.WinForms
{
    public class CoreWebView2CreationProperties
    {
    }

    public class WebView2 : Control, ISupportInitialize
    {
        private const int MaxRedirects = 20;
        private readonly CookieContainer cookies = new CookieContainer();
        private CoreWebView2Environment environment;
        private Uri source;
        private int navigationId;

        public bool AllowExternalDrop { get; set; }
        public CoreWebView2CreationProperties CreationProperties { get; set; }
        public Color DefaultBackgroundColor { get; set; } = Color.White;
        public double ZoomFactor { get; set; } = 1.0;

        /// <summary>The current address; setting it navigates once the control is initialized.</summary>
        public Uri Source
        {
            get { return source; }
            set
            {
                source = value;
                if (environment != null && value != null)
                    Navigate(value);
            }
        }

        public event EventHandler<CoreWebView2InitializationCompletedEventArgs> CoreWebView2InitializationCompleted;
        public event EventHandler<CoreWebView2NavigationStartingEventArgs> NavigationStarting;
        public event EventHandler<CoreWebView2NavigationCompletedEventArgs> NavigationCompleted;

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        /// <summary>Completes on the caller's thread after it has yielded, then raises CoreWebView2InitializationCompleted.</summary>
        public async Task EnsureCoreWebView2Async(CoreWebView2Environment environment = null)
        {
            await Task.Yield();
            this.environment = environment ?? await CoreWebView2Environment.CreateAsync();
            CoreWebView2InitializationCompleted?.Invoke(this, new CoreWebView2InitializationCompletedEventArgs(null));
        }

        /// <summary>Reloads the current address.</summary>
        public override void Refresh()
        {
            base.Refresh();
            if (environment != null && source != null)
                Navigate(source);
        }

        /// <summary>
        /// GETs the address on the UI thread's context, following each redirect itself: every address
        /// raises NavigationStarting first (a handler may cancel), the last one NavigationCompleted.
        /// A newer navigation, or disposing the control, ends an older one.
        /// </summary>
        private async void Navigate(Uri address)
        {
            int id = ++navigationId;
            bool redirected = false;
            int status = 0;
            bool success = false;
            using (HttpClientHandler handler = new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = cookies })
            using (HttpClient client = new HttpClient(handler))
            {
                for (int hop = 0; hop <= MaxRedirects; hop++)
                {
                    CoreWebView2NavigationStartingEventArgs starting = new CoreWebView2NavigationStartingEventArgs(address.AbsoluteUri, redirected);
                    NavigationStarting?.Invoke(this, starting);
                    if (starting.Cancel || id != navigationId || IsDisposed)
                        return;
                    source = address;

                    try
                    {
                        using (HttpResponseMessage response = await client.GetAsync(address))
                        {
                            status = (int)response.StatusCode;
                            Uri location = response.Headers.Location;
                            if (status >= 300 && status < 400 && location != null)
                            {
                                address = location.IsAbsoluteUri ? location : new Uri(address, location);
                                redirected = true;
                                continue;
                            }
                            Text = await response.Content.ReadAsStringAsync();
                            success = response.IsSuccessStatusCode;
                        }
                    }
                    catch (Exception)
                    {
                        // The address could not be loaded (no server, refused, timed out): a failed navigation.
                        success = false;
                    }
                    break;
                }
            }
            if (id != navigationId || IsDisposed)
                return;
            NavigationCompleted?.Invoke(this, new CoreWebView2NavigationCompletedEventArgs(success, status));
        }
    }
}
