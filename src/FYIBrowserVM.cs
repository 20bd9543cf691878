// Stands in for the missing FYIBrowserVM: the FYI document picker behind the DriveBrowser view.
// Declared members only: the FYI service calls (cabinets, clients, search, download links) are
// not written yet and throw NotImplementedException.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LorraRex
{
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
            set { if (value != clientSearchText) { clientSearchText = value; NotifyPropertyChanged("ClientSearchText"); } }
        }

        public List<int> ClientIds
        {
            get { return clientIds; }
            set { if (value != clientIds) { clientIds = value; NotifyPropertyChanged("ClientIds"); } }
        }

        public void SetRememberedCabinet(int? cabinetId)
        {
            SelectedCabinet = cabinetId == null ? null : Cabinets.Find(c => c.id == cabinetId);
        }

        public Task PopulateLists()
        {
            throw new NotImplementedException("FYI cabinet and client lists are not written yet.");
        }

        public override void Search()
        {
            Search(1);
        }

        public void Search(int page)
        {
            throw new NotImplementedException("FYI search is not written yet.");
        }

        public Task<string> GetDownloadLink(string versionId)
        {
            throw new NotImplementedException("FYI download links are not written yet.");
        }
    }
}
