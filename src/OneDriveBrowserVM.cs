/*
 * View model for a file picker that browses OneDrive, SharePoint or SuiteFiles drives through
 * Microsoft Graph. The public UI entry points (ViewMyFiles, Search, ExpandFolder, NavigateBack and
 * ViewFilesFromID) are async void. Except for ViewFilesFromID, each wraps a private loader in a
 * catch that shows an error dialog, logs, and sets graphClient to null, so the next load signs in
 * again. The loaders sign in lazily, switch the busy indicator on and off, fetch a folder and
 * every page of its children, then pass them to ProcessFolder and ProcessPage. These two fill
 * CurrentItems and append a breadcrumb to NavigationList. CurrentFolder, CurrentItems and
 * NavigationList are state shared across all these steps.
 */
using Microsoft.Graph;
using Microsoft.Graph.Models;
using Microsoft.Kiota.Abstractions;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace LorraRex
{
    public class OneDriveBrowserVM : FileBrowserVM
    {
        #region "    -- properties --    "

        public GraphServiceClient graphClient { get; set; }
        public DriveItem CurrentFolder { get; set; }
        public ConnectionType type { get; set; }
        public string SharepointSiteID { get; set; }
        public string SharepointDriveID { get; set; }
        public string OneDriveDriveID { get; set; }
        private bool isOneDrive;
        public bool IsOneDrive { 
            get => isOneDrive; 
            set { if (value != isOneDrive) { isOneDrive = value; NotifyPropertyChanged("IsOneDrive"); } }
        }
        private bool isSharePoint;
        public bool IsSharePoint
        {
            get => isSharePoint;
            set { if (value != isSharePoint) { isSharePoint = value; NotifyPropertyChanged("IsSharePoint"); } }
        }
        private bool isMyFiles;
        public bool IsMyFiles
        {
            get => isMyFiles;
            set { if (value != isMyFiles) { isMyFiles = value; NotifyPropertyChanged("IsMyFiles"); } }
        }

        private ICommand viewShared;
        #endregion

        #region "     -----------   methods   ------------   "
        /// <summary>
        /// The heading text and image depend on the connection type, and SuiteFiles gets the
        /// SharePoint image. Sign-in happens at once; if it fails, graphClient stays null and the
        /// next loader call retries it.
        /// </summary>
        public OneDriveBrowserVM(ConnectionType conn_Type, string siteID = null)
        {
            type = conn_Type;
            if (conn_Type == ConnectionType.OneDrive)
            {
                FormHeading = "Select file(s) from OneDrive";
                HeadingImage = "/MELRILIX Workpapers;component/Images/onedrive.png";
            }
            else if (conn_Type == ConnectionType.SuiteFiles)
            {
                FormHeading = "Select file(s) from SuiteFiles";
                HeadingImage = "/MELRILIX Workpapers;component/Images/sharepoint.png";
            }
            else
            {
                FormHeading = "Select file(s) from Sharepoint";
                HeadingImage = "/MELRILIX Workpapers;component/Images/sharepoint.png";
            }

            this.IsOneDrive = conn_Type == ConnectionType.OneDrive;
            // SuiteFiles counts as SharePoint here; IsMyFiles is not set by the constructor.
            this.IsSharePoint = conn_Type == ConnectionType.Sharepoint || conn_Type == ConnectionType.SuiteFiles;    

            // This must be assigned before SignIn runs, because SignIn decides the authentication
            // mode from whether SharepointSiteID is null.
            SharepointSiteID = siteID;
            SignIn();
        }

        public override void GoHome()
        {
            ViewMyFiles();
        }
        public async override void ViewMyFiles()
        {
            try
            {
                await LoadRootPath();
            }
            catch (System.Exception ex)
            {
                var emess = new ErrorMessage("An error has occurred while loading items from OneDrive or Sharepoint. " + ErrorMessages.ContactSupport, ex.ToString());
                emess.ShowDialog();
                new ErrorLog(ex, false);
                // Setting the client to null makes the next LoadRootPath, LoadFromSearchResult or
                // LoadFolderFromId call run SignIn again.
                graphClient = null;
            }
        }
        public override async void Search()
        {
            try
            {
                await LoadFromSearchResult(SearchText);
            }
            catch (System.Exception ex)
            {
                var emess = new ErrorMessage("An error has occurred while loading items from Sharepoint. " + ErrorMessages.ContactSupport, ex.ToString());
                emess.ShowDialog();
                new ErrorLog(ex, false);
                graphClient = null;
            }
        }

        /// <summary>
        /// Both lists are reset so that the breadcrumb starts at the requested folder. Any failure,
        /// with no dialog, falls back to loading the drive root.
        /// </summary>
        public async void ViewFilesFromID(string driveID, string folderID)
        {
            try
            {
                CurrentItems = new List<MELRILIX_DriveItem>();
                NavigationList = new List<MELRILIX_DriveItem>();
                await LoadFolderFromId(driveID, folderID);
            }
            catch 
            {
                ViewMyFiles();
            }
        }
        public void SignIn()
        {
            try
            {
                // The helper is given true whenever a SharePoint site ID was supplied, and false
                // for plain OneDrive.
                var authentication = new AuthenticationHelper(this.SharepointSiteID != null);
                graphClient = authentication.GetAuthenticatedClient();
            }
            catch (System.Exception ex)
            {
                var emess = new ErrorMessage("An error has occurred while connecting to OneDrive. " + ErrorMessages.ContactSupport, ex.ToString());
                emess.ShowDialog();
                new ErrorLog(ex, false);
                graphClient = null;
            }
        }
        public async override void ExpandFolder()
        {
            try
            {
                // The drive and item IDs come from the selected entry. For shared items,
                // ProcessPage stored the remote drive and ID, so the source folder is opened.
                await LoadFolderFromId(SelectedItem.DriveId, SelectedItem.Id);
            }
            catch (System.Exception ex)
            {
                var emess = new ErrorMessage("An error has occurred while loading items from OneDrive or Sharepoint. " + ErrorMessages.ContactSupport, ex.ToString());
                emess.ShowDialog();
                new ErrorLog(ex, false);
                graphClient = null;
            }
        }
        /// <summary>
        /// NavigationList is cut back to the entries before the chosen link, because loading that
        /// folder appends it again. For example, with [Home, A, B] and A at index 1 chosen, Take(1)
        /// leaves [Home], and loading A makes it [Home, A].
        /// </summary>
        public async override void NavigateBack()
        {
            string selectedId = SelectedLink.Id;
            string driveId = SelectedLink.DriveId;

            List<MELRILIX_DriveItem> newrack;
            var index = NavigationList.FindIndex(l => l.Id == SelectedLink.Id);
            // Index 0 (Home) or -1 (not found) leaves an empty list, which then holds only the
            // reloaded folder.
            if (index > 0)
            {
                newrack = NavigationList.Take(index).ToList();
            }
            else
            {
                newrack = new List<MELRILIX_DriveItem>();
            }
            NavigationList = newrack;
            try
            {
                await LoadFolderFromId(driveId, selectedId);
            }
            catch (System.Exception ex)
            {
                var emess = new ErrorMessage("An error has occurred while loading items from OneDrive or Sharepoint. " + ErrorMessages.ContactSupport, ex.ToString());
                emess.ShowDialog();
                new ErrorLog(ex, false);
                graphClient = null;
            }
        }

        /// <summary>
        /// Loads the drive root and starts a fresh breadcrumb. The user's own drive is always
        /// fetched so that OneDriveDriveID is recorded, even for SharePoint connections.
        /// </summary>
        private async Task LoadRootPath()
        {
            if (graphClient == null)
                SignIn();

            // If sign-in still failed, the method returns silently and the current view is left
            // unchanged.
            if (graphClient == null)
            {
                return;
            }
           
            ShowWork(true);

            CurrentItems = new List<MELRILIX_DriveItem>();
            NavigationList = new List<MELRILIX_DriveItem>();

            try
            {
                Microsoft.Graph.Models.Drive drive = await graphClient.Me.Drive.GetAsync();

                OneDriveDriveID = drive.Id;

                // For SharePoint and SuiteFiles, the drive comes from SharepointDriveID. This
                // class does not assign that property, so it must be set before loading.
                string userDriveId = type == ConnectionType.OneDrive ? OneDriveDriveID : SharepointDriveID;

                Microsoft.Graph.Models.DriveItem folder = await graphClient.Drives[userDriveId].Items["root"].GetAsync();
                // A GetAsync on the item alone does not bring its children. They are requested
                // separately and attached to folder.Children, which is where ProcessFolder reads
                // them.
                DriveItemCollectionResponse response = await graphClient.Drives[userDriveId].Items["root"].Children.GetAsync();
                var drivePage = new List<DriveItem>();
                // The iterator follows each next-page link until all children are collected; the
                // callback returns true to keep going.
                var pageIterator = Microsoft.Graph.PageIterator<DriveItem, DriveItemCollectionResponse>
                    .CreatePageIterator(
                        graphClient,
                        response,
                        (item) =>
                        {
                            drivePage.Add(item);
                            return true;
                        }
                    );
                await pageIterator.IterateAsync();
                folder.Children = drivePage;
                // ProcessFolder runs on a thread-pool thread and sets CurrentFolder, CurrentItems
                // and NavigationList from there.
                await Task.Run(() => { ProcessFolder(folder); }); 
            }
            finally
            {
                // The finally block turns the busy indicator off even when the exception goes on
                // to the caller's catch.
                ShowWork(false);
            }
        }

        /// <summary>
        /// Search results replace CurrentItems, while CurrentFolder and NavigationList are left
        /// unchanged.
        /// </summary>
        private async Task LoadFromSearchResult(string searchString)
        {
            if (graphClient == null)
                SignIn();

            if (graphClient == null)
            {
                return;
            }
            ShowWork(true); 
            CurrentItems = new List<MELRILIX_DriveItem>();
            try
            {
                string driveId = type == ConnectionType.OneDrive ? OneDriveDriveID : SharepointDriveID;

                List<DriveItem> driveItems = null;                
                // OneDrive, or SharePoint with no folder yet, searches the whole drive; otherwise
                // the search is limited to CurrentFolder. Only the first response's Value is read;
                // no further pages are requested.
                if (type == ConnectionType.OneDrive || CurrentFolder == null)
                {
                    driveItems = (await graphClient.Drives[driveId].SearchWithQ(searchString).GetAsSearchWithQGetResponseAsync()).Value;
                }
                else
                {
                    driveItems = (await graphClient.Drives[driveId].Items[CurrentFolder.Id].SearchWithQ(searchString).GetAsSearchWithQGetResponseAsync()).Value;

                }

                if (driveItems != null)
                {
                    ProcessPage(driveItems.ToList());
                }
                else
                {
                    // A null result still goes through ProcessPage, so the list is emptied rather
                    // than left showing the previous items.
                    ProcessPage(new List<DriveItem>());

                }
            }
            finally
            {
                ShowWork(false);
            }
        }

        /// <summary>
        /// Unlike LoadRootPath, this does not reset NavigationList, so each folder opened adds one
        /// more breadcrumb.
        /// </summary>
        private async Task LoadFolderFromId(string driveID, string folderID)
        {
            if (graphClient == null)
                SignIn();

            if (graphClient == null)
            {
                return;
            }
            ShowWork(true); 


            try
            {
                DriveItemCollectionResponse response;
                DriveItem folder;
               
                folder = await graphClient.Drives[driveID].Items[folderID].GetAsync();
                response = await graphClient.Drives[driveID].Items[folderID].Children.GetAsync();

                var driveItems = new List<DriveItem>();
                var pageIterator = Microsoft.Graph.PageIterator<DriveItem, DriveItemCollectionResponse>
                    .CreatePageIterator(
                        graphClient,
                        response,
                        (item) =>
                        {
                            driveItems.Add(item);
                            return true;
                        }
                    );
                await pageIterator.IterateAsync();
                
                folder.Children = driveItems;
                await Task.Run(() => { ProcessFolder(folder); }); 
            }
            finally
            {
                ShowWork(false);
            }
        }

        private void ProcessFolder(DriveItem folder)
        {
            // A file, or a folder with no children list, is ignored, so expanding a file leaves
            // the view unchanged.
            if (folder != null && folder.Folder != null)
            {
                var page = folder.Children != null ? folder.Children.ToList() : null;
                if (page != null)
                {                   
                    // CurrentFolder is set before ProcessPage so that each item's FolderId refers
                    // to this folder.
                    CurrentFolder = folder;
                    ProcessPage(page);
                    AddItemToBreadCrumbList(folder);
                }
            }
        }

        /// <summary>
        /// Converts Graph items into picker entries. CurrentItems is replaced with a new list
        /// instance rather than filled in place.
        /// </summary>
        private void ProcessPage(IList<DriveItem> page)
        {
            if (page != null)
            {
                CurrentItems.Clear();
                var cfolders = new List<MELRILIX_DriveItem>();

                // process page, folders first then files
                var folders = page.Where(item => item.Folder != null).OrderBy(item => item.Name).ToList();
                // Folders sorted by name come first, then files sorted by name. For example,
                // [b.docx, Zeta, a.xlsx, Alpha] with Zeta and Alpha as folders becomes Alpha,
                // Zeta, a.xlsx, b.docx.
                var docs = page.Where(item => item.Folder == null).OrderBy(item => item.Name).ToList();
                folders.AddRange(docs);
                foreach (DriveItem item in folders)
                {
                    MELRILIX_DriveItem melrilix_Item = new MELRILIX_DriveItem();
                    melrilix_Item.Name = item.Name;
                    // Items shared from another drive carry a RemoteItem. Its ID and drive are
                    // stored so that later loads and links target the source drive.
                    if (item.RemoteItem != null)
                    {
                        melrilix_Item.Id = item.RemoteItem.Id;
                        melrilix_Item.DriveId = item.RemoteItem.ParentReference.DriveId;
                        melrilix_Item.IsFolder = item.RemoteItem.Folder != null;
                        melrilix_Item.IsFile = item.RemoteItem.File != null;
                    }
                    else
                    {
                        melrilix_Item.Id = item.Id;
                        melrilix_Item.DriveId = item.ParentReference.DriveId;
                        melrilix_Item.IsFolder = item.Folder != null;
                        melrilix_Item.IsFile = item.File != null;
                    }
                    // For search results, this is the last folder browsed, or nothing if no folder
                    // has been loaded yet.
                    if (CurrentFolder != null)
                        melrilix_Item.FolderId = CurrentFolder.Id;
                    melrilix_Item.Url = item.WebUrl;
                    cfolders.Add(melrilix_Item);
                }
                // add to current
                cfolders.AddRange(CurrentItems);
                CurrentItems = cfolders;
            }
        }

        /// <summary>
        /// Creates a view-type sharing link and returns its URL. The drive is chosen from the
        /// connection type, not from the item's own DriveId. Any failure returns an empty string
        /// instead of throwing.
        /// </summary>
        public async Task<string> GetSharingLink(string itemID)
        {
            try
            {
                var driveId = type == ConnectionType.OneDrive ? OneDriveDriveID : SharepointDriveID;
                var permission = await this.graphClient.Drives[driveId].Items[itemID].CreateLink.PostAsync(new Microsoft.Graph.Drives.Item.Items.Item.CreateLink.CreateLinkPostRequestBody { Type = "view" });
                return permission.Link.WebUrl;
            }
            catch
            {
                return "";
            }
        }

        private void AddItemToBreadCrumbList(DriveItem folder)
        {
            // reset this to a new list to trigger events in the ui
            var crums = new List<MELRILIX_DriveItem>();
            crums.AddRange(NavigationList);
            var crum = new MELRILIX_DriveItem();
            // Graph reports the drive root's name as "root", and the breadcrumb shows it as
            // "Home".
            crum.Name = folder.Name == "root" ? "Home" : folder.Name;
            crum.Id = folder.Id;
            crum.DriveId = folder.ParentReference.DriveId;
            crum.Url = folder.WebUrl;
            crums.Add(crum);
            NavigationList = crums;
        }
        #endregion
    }
}
