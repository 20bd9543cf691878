// FYIBrowserVM: the FYI document picker behind the DriveBrowser view.
// Signs in with Setup!rFYIID / rFYISecret, lists the cabinets, finds clients by name, searches documents
// (cabinet, clients, text, a page at a time) and asks for download links, at the FYIApiURL setting.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using LorraRex.Properties;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorraRex
{
    /// <summary>
    /// Overrides only Search, so ViewMyFiles, ExpandFolder and NavigateBack stay the empty base
    /// versions and GoHome only clears the breadcrumb.
    /// </summary>
    public class FYIBrowserVM : FileBrowserVM
    {
        private List<FYI_Cabinet> cabinets;
        private FYI_Cabinet selectedCabinet;
        private string clientSearchText;
        private List<int> clientIds;
        private bool isFYI;

        public FYIBrowserVM()
        {
            FormHeading = "Select file(s) from FYI";
            HeadingImage = "/MELRILIX Workpapers;component/Images/paper-clip.png";
            Cabinets = new List<FYI_Cabinet>();
            ClientIds = new List<int>();
            IsFYI = true;
        }

        public bool IsFYI
        {
            get { return isFYI; }
            set { if (value != isFYI) { isFYI = value; NotifyPropertyChanged("IsFYI"); } }
        }

        public List<FYI_Cabinet> Cabinets
        {
            get { return cabinets; }
            set { if (value != cabinets) { cabinets = value; NotifyPropertyChanged("Cabinets"); } }
        }

        public FYI_Cabinet SelectedCabinet
        {
            get { return selectedCabinet; }
            set { if (value != selectedCabinet) { selectedCabinet = value; NotifyPropertyChanged("SelectedCabinet"); } }
        }

        public string ClientSearchText
        {
            get { return clientSearchText; }
            // other client text: its clients are looked up again on the next search
            set { if (value != clientSearchText) { clientSearchText = value; ClientIds = new List<int>(); NotifyPropertyChanged("ClientSearchText"); } }
        }

        public List<int> ClientIds
        {
            get { return clientIds; }
            set { if (value != clientIds) { clientIds = value; NotifyPropertyChanged("ClientIds"); } }
        }

        /// <summary>
        /// Looks the id up in Cabinets, so PopulateLists must have loaded them; a null or unmatched
        /// id leaves no cabinet selected, and the search then runs without a cabinet filter.
        /// </summary>
        public void SetRememberedCabinet(int? cabinetId)
        {
            SelectedCabinet = cabinetId == null ? null : Cabinets.Find(c => c.id == cabinetId);
        }

        /// <summary>
        /// Set by PopulateLists and sent by every GetAsync, so PopulateLists must finish before any
        /// search or download-link request.
        /// </summary>
        private string token;

        public async Task PopulateLists()
        {
            EWSBaseSheet setup = new EWSBaseSheet("Setup");
            var credentials = new JObject { ["accessKey"] = setup.GetRangeValue("rFYIID"), ["accessSecret"] = setup.GetRangeValue("rFYISecret") };
            using (WebClient client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                // UploadStringTaskAsync posts the JSON {"accessKey":…,"accessSecret":…}, and the
                // "token" field of the response is kept.
                token = (string)JObject.Parse(await client.UploadStringTaskAsync(Settings.Default.FYIApiURL + "auth/token", credentials.ToString()))["token"];
            }
            Cabinets = JsonConvert.DeserializeObject<List<FYI_Cabinet>>(await GetAsync("cabinets"));
        }

        /// <summary>
        /// A fresh client per request; the path is appended straight to FYIApiURL, so that setting
        /// must end with "/".
        /// </summary>
        private Task<string> GetAsync(string pathAndQuery)
        {
            WebClient client = new WebClient();
            client.Headers[HttpRequestHeader.Authorization] = "Bearer " + token;
            return client.DownloadStringTaskAsync(Settings.Default.FYIApiURL + pathAndQuery);
        }

        /// <summary>
        /// The command starts at page 1; because Search(int) is async void, this returns before the
        /// results arrive.
        /// </summary>
        public override void Search()
        {
            Search(1);
        }

        public async void Search(int page)
        {
            try
            {
                ShowWork(true);
                // Clients are looked up only when there is client text and no ids yet; e.g.
                // "Smith" matching ids 12 and 40 gives [12, 40], which is reused for later pages
                // until the text changes.
                if (!string.IsNullOrEmpty(ClientSearchText) && ClientIds.Count == 0)
                    ClientIds = JArray.Parse(await GetAsync("clients?search=" + Uri.EscapeDataString(ClientSearchText))).Select(c => (int)c["id"]).ToList();
                // E.g. page 2, cabinet 5, clients [12, 40] and "tax return" give
                // "documents?page=2&cabinetId=5&clientIds=12,40&search=tax%20return"; with no
                // cabinet, "cabinetId=" is left empty.
                string query = string.Format("documents?page={0}&cabinetId={1}&clientIds={2}&search={3}", page, SelectedCabinet == null ? "" : SelectedCabinet.id.ToString(),
                                             string.Join(",", ClientIds), Uri.EscapeDataString(SearchText ?? ""));
                JObject result = JObject.Parse(await GetAsync(query));
                // Replaces the listing with a new list, so the view is notified; a missing
                // clientId fails the int cast and lands in the catch below, while cabinetId may be
                // null.
                CurrentItems = result["items"].Select(i => new MELRILIX_DriveItem
                {
                    Id = (string)i["documentId"], Name = (string)i["name"], Url = (string)i["webUrl"], IsFile = true,
                    ClientId = (int)i["clientId"], CabinetId = (int?)i["cabinetId"], VersionId = (string)i["versionId"],
                }).ToList();
            }
            catch (Exception ex)
            {
                ErrorMessage errorMessage = new ErrorMessage("An error has occurred while searching FYI. " + ErrorMessages.ContactSupport, ex.ToString());
                errorMessage.ShowDialog();
                new ErrorLog(ex, false);
            }
            finally
            {
                // Runs on success and on failure, so the busy state is reset either way.
                ShowWork(false);
            }
        }

        public async Task<string> GetDownloadLink(string versionId)
        {
            // The version id is escaped into the path, and the "url" field of the response is
            // returned.
            return (string)JObject.Parse(await GetAsync("documents/" + Uri.EscapeDataString(versionId) + "/download-link"))["url"];
        }
    }
}
