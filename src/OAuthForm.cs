/*
 * Runs an OAuth 2 user-agent sign-in inside an embedded WebView2 browser and ends the form once an
 * access token is obtained. The constructor builds the authorization state with a callback
 * address, gets the sign-in URL from the client, and starts creating a WebView2 environment in the
 * background. When that environment is ready, a continuation on the UI thread builds the browser
 * control and starts its initialization. Once initialization succeeds, the browser navigates to
 * the sign-in URL. From then on, every navigation start, every navigation completion and the
 * manual button pass the current URL to CheckState, which turns it into State and sets the dialog
 * result.
 */
using DotNetOpenAuth.OAuth2;
using Microsoft.Web.WebView2.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;

namespace LorraRex
{
  public class OAuthForm : Form
  {
    private UserAgentClient client;
    private Uri uri;
    private CoreWebView2Environment environment;
    private IContainer components;
    private WebBrowser webBrowser;
    private Button button1;
    private Panel panel1;
    private Microsoft.Web.WebView2.WinForms.WebView2 webView2;
    private Label label1;

    public OAuthForm(UserAgentClient client)
    {
      try
      {
        this.InitializeComponent();
        this.client = client;
        // Folder under the user's local application data that WebView2 uses for this browser's
        // profile data.
        string userDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "IFirmWindowsFormsWebView2");
        CoreWebView2EnvironmentOptions options = new CoreWebView2EnvironmentOptions();
        Task<CoreWebView2Environment> t = CoreWebView2Environment.CreateAsync(null, userDataFolder, options);
        // Captured on the constructor's UI thread so that the continuation below builds and adds
        // controls on that thread, as WinForms requires.
        TaskScheduler synchronizationContext = TaskScheduler.FromCurrentSynchronizationContext();
        UriBuilder uriBuilder = new UriBuilder(this.client.AuthorizationServer.AuthorizationEndpoint);
        uriBuilder.Path = "oauth2/api/Index/";
        // callbackBuilder is the same object as uriBuilder, so the callback keeps the
        // authorization endpoint's scheme, host and port, replaces its path with the fixed path,
        // and has an empty query.
        UriBuilder callbackBuilder = uriBuilder;
        callbackBuilder.Query = string.Empty;
        this.State = new AuthorizationState(null)
        {
          Callback = callbackBuilder.Uri
        };
        // The URL the browser is sent to in WebView2_NavigationStarting's sibling handler once
        // initialization succeeds; the state object is kept so CheckState can match the response
        // to it.
        this.uri = client.RequestUserAuthorization(this.State);
        t.ContinueWith(completedTask =>
        {
          if (completedTask.IsFaulted)
          {
            new ErrorMessage("An error has occurred while trying to load the authentication form for iFirm. " + ErrorMessages.ContactSupport, completedTask.Exception.ToString()).ShowDialog();
            new ErrorLog(completedTask.Exception.InnerException, false);
            return;
          }
          this.environment = t.Result;
          // Replaces the control built in InitializeComponent, which is never added to Controls;
          // only this instance is shown and wired to events.
          this.webView2 = new Microsoft.Web.WebView2.WinForms.WebView2();
          this.webView2.AllowExternalDrop = true;
          this.webView2.CreationProperties = null;
          this.webView2.DefaultBackgroundColor = Color.White;
          this.webView2.Dock = DockStyle.Fill;
          this.webView2.Location = new Point(0, 0);
          this.webView2.Margin = new Padding(2);
          this.webView2.Name = "webView2";
          this.webView2.Size = new Size(1039, 400);
          this.webView2.TabIndex = 3;
          this.webView2.ZoomFactor = 1.0;
          this.webView2.CoreWebView2InitializationCompleted += new EventHandler<CoreWebView2InitializationCompletedEventArgs>(this.WebBrowser_CoreWebView2InitializationCompleted);
          this.webView2.NavigationStarting += new EventHandler<CoreWebView2NavigationStartingEventArgs>(this.WebView2_NavigationStarting);
          this.webView2.NavigationCompleted += new EventHandler<CoreWebView2NavigationCompletedEventArgs>(this.WebView2_NavigationCompleted);
          this.webView2.SendToBack();
          this.Controls.Add(this.webView2);
          // Not awaited; success or failure arrives through CoreWebView2InitializationCompleted,
          // which sets Source.
          this.webView2.EnsureCoreWebView2Async(this.environment);
          this.panel1.BringToFront();
        }, synchronizationContext);
      }
      catch (Exception ex)
      {
        new ErrorMessage("An error has occurred while trying to load the authentication form for iFirm. " + ErrorMessages.ContactSupport, ex.ToString()).ShowDialog();
        new ErrorLog(ex, false);
      }
    }

    /// <summary>
    /// Starts with no scopes and no token; CheckState replaces it with whatever the client returns
    /// from processing a response.
    /// </summary>
    public IAuthorizationState State { get; set; }

    /// <summary>
    /// Asks the client to process the URL only while there is no token, and keeps the current state
    /// when the client returns null. If a token is present, the form ends with Yes. If the query
    /// has a non-empty "error" value, the result is set to No; for a form shown with ShowDialog,
    /// setting DialogResult also ends the dialog.
    /// </summary>
    private void CheckState(Uri url)
    {
      if (string.IsNullOrWhiteSpace(this.State.AccessToken))
        this.State = this.client.ProcessUserAuthorization(url, this.State) ?? this.State;
      if (!string.IsNullOrWhiteSpace(this.State.AccessToken))
      {
        this.DialogResult = DialogResult.Yes;
        this.Close();
      }
      if (string.IsNullOrWhiteSpace(HttpUtility.ParseQueryString(url.Query)["error"]))
        return;
      this.DialogResult = DialogResult.No;
    }

    private void WebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
    {
      this.CheckState(this.webBrowser.Url);
    }

    /// <summary>
    /// Fallback for when the service shows a page asking the user to authorise. It reloads the page
    /// and checks the browser's current address.
    /// </summary>
    private void Button1_Click(object sender, EventArgs e)
    {
      this.webView2.Refresh();
      this.CheckState(this.webView2.Source);
    }

    /// <summary>
    /// Checks the target address before it loads, so a redirect to the callback is processed even
    /// if the callback page itself never loads.
    /// </summary>
    private void WebView2_NavigationStarting(
      object sender,
      CoreWebView2NavigationStartingEventArgs e)
    {
      this.CheckState(new Uri(e.Uri));
    }

    private void WebView2_NavigationCompleted(
      object sender,
      CoreWebView2NavigationCompletedEventArgs e)
    {
      this.CheckState(this.webView2.Source);
    }

    /// <summary>
    /// Sign-in can only start here, because Source is set only after the core browser exists.
    /// </summary>
    private void WebBrowser_CoreWebView2InitializationCompleted(
      object sender,
      CoreWebView2InitializationCompletedEventArgs e)
    {
      if (!e.IsSuccess)
      {
        MessageBox.Show(string.Format("WebView2 Inittialization Failed! exception = {0}", e.InitializationException.ToString()));
      }
      else
        this.webView2.Source = this.uri;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
        this.components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.webBrowser = new WebBrowser();
      this.button1 = new Button();
      this.panel1 = new Panel();
      this.label1 = new Label();
      this.webView2 = new Microsoft.Web.WebView2.WinForms.WebView2();
      this.panel1.SuspendLayout();
      this.webView2.BeginInit();
      this.SuspendLayout();
      this.webBrowser.Location = new Point(0, 0);
      this.webBrowser.Margin = new Padding(4, 5, 4, 5);
      this.webBrowser.Name = "webBrowser";
      this.webBrowser.Size = new Size(2, 2);
      this.webBrowser.TabIndex = 3;
      this.button1.Location = new Point(22, 102);
      this.button1.Margin = new Padding(4, 5, 4, 5);
      this.button1.Name = "button1";
      this.button1.Size = new Size(186, 35);
      this.button1.TabIndex = 1;
      this.button1.Text = "Grab Manually";
      this.button1.UseVisualStyleBackColor = true;
      this.button1.Click += new EventHandler(this.Button1_Click);
      this.panel1.BorderStyle = BorderStyle.FixedSingle;
      this.panel1.Controls.Add(this.label1);
      this.panel1.Controls.Add(this.button1);
      this.panel1.ForeColor = SystemColors.ControlText;
      this.panel1.Location = new Point(21, 650);
      this.panel1.Name = "panel1";
      this.panel1.Size = new Size(10, 10);
      this.panel1.TabIndex = 2;
      this.panel1.Visible = false;
      this.label1.AutoSize = true;
      this.label1.Location = new Point(12, 11);
      this.label1.Name = "label1";
      this.label1.Size = new Size(252, 80);
      this.label1.TabIndex = 2;
      this.label1.Text = "If you see a screen saying:\r\nPlease use your client to Authorise\r\n\r\nClick this button";
      this.webView2.AllowExternalDrop = true;
      this.webView2.CreationProperties = null;
      this.webView2.DefaultBackgroundColor = Color.White;
      this.webView2.Location = new Point(0, 0);
      this.webView2.Name = "webView2";
      this.webView2.Size = new Size(0, 0);
      this.webView2.TabIndex = 0;
      this.webView2.ZoomFactor = 1.0;
      this.AutoScaleDimensions = new SizeF(9f, 20f);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.ClientSize = new Size(1637, 804);
      this.Controls.Add(this.panel1);
      this.Controls.Add(this.webBrowser);
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = nameof (OAuthForm);
      this.StartPosition = FormStartPosition.CenterScreen;
      this.Text = "Complete OAuth Process";
      this.panel1.ResumeLayout(false);
      this.panel1.PerformLayout();
      this.webView2.EndInit();
      this.ResumeLayout(false);
    }
  }
}
