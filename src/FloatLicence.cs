/*
 * Obtains and tracks a floating licence lease from a TurboFloat server, and exposes the result as
 * IsActivated, whose every assignment raises StatusChanged. GetLicence requests the lease and, on
 * some failures, first asks a remote HTTP endpoint whether an override applies before falling back
 * to dialogs that configure the server or report the error. The TurboFloat client in tf is shared
 * by every method and handed to each dialog, and its LeaseChange event reopens a lease dialog.
 * DropLicence releases the lease, and the finalizer calls it before TurboFloat.Cleanup.
 */
using System;
using System.Linq;
using System.Web;
using Microsoft.Office.Interop.Excel;
using AddinExpress;
using SBS = System.Reflection;
using System.Windows.Forms;
using Office = Microsoft.Office.Core;
using _Excel = Microsoft.Office.Interop.Excel;
using DotNetOpenAuth.OAuth2;
using System.Net.Http;
using System.Threading.Tasks;
using wyDay.TF;
using wyDay.TF.ClientProviders;
using wyDay.TF.ClientProviders.AESendDataLite;
using System.Security;
using Serilog;
using System.Net;
using System.Runtime.CompilerServices;
using Microsoft.Graph;
using Microsoft.Graph.Models;
using Microsoft.Graph.Models.ODataErrors;
using Microsoft.Kiota.Abstractions.Authentication;
using System.Reflection.Emit;
using Microsoft.Identity.Client;
using Microsoft.Graph.Drives.Item.Items.Item.Analytics;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.TrackBar;
using System.Security.Policy;

namespace LorraRex
{
    public class FloatLicence
    {
        /// <summary>
        /// Created once in the constructor; the server-config, internet-error and lease-expired
        /// dialogs all receive this same instance.
        /// </summary>
        TurboFloat tf;

        public event ChangedEventHandler StatusChanged;

        public int TrialDaysRemaining;
        private bool isActivated;

        public bool IsActivated
        {
            get { return this.isActivated; }
            // Raises StatusChanged on every assignment, even when the value is unchanged, so
            // subscribers can be told the same state twice.
            set
            {
                this.isActivated = value;
                this.OnStatusChanged(EventArgs.Empty);
            }
        }

        public FloatLicence()
        {
            this.tf = new TurboFloat("YOUR-TURBOFLOAT-VERSION-GUID", null);
            this.tf.LeaseChange += this.TurboFloat_LeaseChange;
        }

        /// <summary>
        /// Reqeust a lease.  If a lease can't be obtained, raise dialogs.
        /// </summary>
        public void GetLicence()
        {
            // C# tries the catch clauses in order, so the TurboFloatException clause sees only
            // errors that the ServerException and LeaseExistsException clauses did not match.
            try
            {
                this.tf.RequestLease();
            }
            catch (ServerException)
            {
                // An override from the remote check activates the add-in without a lease and skips
                // the server dialog.
                if (this.CheckOverRideFunction() == true)
                {
                    this.IsActivated = true;
                }
                else
                {
                    // the server location is not set.  So ask for it
                    ServerConfig config = new ServerConfig(this.tf);
                    // Any result other than OK returns with the flag false.
                    if (config.ShowDialog() != DialogResult.OK)
                    {
                        MessageBox.Show("You must specify the location of the floating license server to run MELRILIX Workpapers.");
                        this.IsActivated = false;
                        return;
                    }
                }
            }
            catch (LeaseExistsException)
            {
                // this means we already have an activation
                this.IsActivated = true;
                return;
            }
            catch (TurboFloatException tfex)
            {
                if (this.CheckOverRideFunction() == true)
                {
                    this.IsActivated = true;
                    return;
                }

                // Only these two failure types offer the user a dialog; every other TurboFloat
                // error is shown and leaves the add-in inactive.
                if (tfex is InternetException || tfex is WrongServerProductException)
                {
                    // the server is unavailable.  Ask the user if they want to skip this
                    // and run MELRILIX Workpapers not activated
                    frmInternetErr frm = new frmInternetErr(this.tf);
                    if (frm.ShowDialog() != DialogResult.OK)
                    {
                        // They don't want to skip it, so bail
                        this.IsActivated = false;
                        return;
                    }
                }
                else
                {
                    MessageBox.Show("Failed to get a lease from the floating license server: " + tfex.Message);
                    this.IsActivated = false;
                    return;
                }
            }

            // Everything must be golden.  Let's set the IsActivated to true
            this.IsActivated = true;
        }

        /// <summary>
        /// Sends a GET request and parses the body as a boolean, so a body of "true" returns true;
        /// a non-success status or network error raises HttpRequestException, which is logged, and
        /// the method returns false.
        /// </summary>
        public Boolean CheckOverRideFunction()
        {
            string apiUrl = "https://licensedate.example/api/licenseCheck?code=YOUR_FUNCTION_KEY";

            HttpClient client = new HttpClient();
            try
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                // GetAsync runs on a thread-pool thread, so the blocking wait does not need to
                // resume on the calling UI thread's synchronization context.
                var response = Task.Run(() => client.GetAsync(apiUrl)).GetAwaiter().GetResult();
                response.EnsureSuccessStatusCode();

                return bool.Parse(response.Content.ReadAsStringAsync().Result);
            }
            catch (HttpRequestException err)
            {
                new ErrorLog(err);
            }
            return false;
        }

        /// <summary>
        /// Closes the connection on destruction
        /// </summary>
        ~FloatLicence()
        {
            // Exceptions are swallowed here because an exception escaping a finalizer ends the
            // process.
            try
            {
                this.DropLicence(); // do the necessary cleanup 

                TurboFloat.Cleanup();
            }
            catch (Exception)
            {
            }
        }

        public string GetLicenseInfo(string FieldName)
        {
            try
            {
                return this.tf.GetFeatureValue(FieldName, "");
            }
            catch
            {
            }
            return "";
        }

        protected virtual void OnStatusChanged(EventArgs e)
        {
            if (this.StatusChanged != null)
            {
                this.StatusChanged(this, e);
            }
        }

        /// <summary>
        /// Marks the add-in inactive before the dialog opens, so subscribers see that state while
        /// it is shown; Cancel leaves it inactive and any other result reactivates it.
        /// </summary>
        private void TurboFloat_LeaseChange(object sender, StatusArgs e)
        {
            this.IsActivated = false;

            LeaseExpired frm = new LeaseExpired(this.tf);
            if (frm.ShowDialog() == DialogResult.Cancel)
            {
                return;
            }

            this.IsActivated = true;
        }

        public void DropLicence()
        {
            try
            {
                // The flag is cleared only after DropLease returns; if DropLease throws, the
                // exception is swallowed and StatusChanged is not raised.
                this.tf.DropLease();
                this.IsActivated = false;
            }
            catch (Exception)
            {
            }
        }
    }
}
