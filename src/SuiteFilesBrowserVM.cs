/*
 * Drives a file-picking dialog over the SuiteFiles document store: commands bound to the form call
 * public methods, and they all funnel into LoadFolderFromPath, which signs in if no access token
 * is held and fetches a folder context. The fetched context then replaces CurrentItems (folders
 * before files) and appends one entry to NavigationList, the breadcrumb trail. Selection state
 * lives on the shared MELRILIX_DriveItem objects, so Select and Cancel differ mainly in whether
 * those IsSelected flags survive. Both close CurrentForm and then raise FormClosing, so
 * CurrentForm must be set before either runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace LorraRex
{
    public class SuiteFilesBrowserVM : INotifyPropertyChanged
    {
        private ICommand expandFolder;
        private ICommand navigateBack;
        private ICommand viewMyFiles;
        private ICommand cancel;
        private ICommand select;
        private ICommand goHome;
        private ICommand search;
        private ICommand disconnect;
        private bool isSuiteFiles;
        private string startPath;
        private string headingImage;
        private string formHeading;
        /// <summary>
        /// Breadcrumb trail: one entry per folder loaded, in order, each holding the folder's
        /// CurrentPath as its Url.
        /// </summary>
        private List<MELRILIX_DriveItem> navigationList;
        private MELRILIX_DriveItem selectedLink;
        /// <summary>
        /// Items of the folder last loaded; IsSelected on these objects is what the Select command
        /// checks.
        /// </summary>
        private List<MELRILIX_DriveItem> currentItems;
        private MELRILIX_DriveItem selectedItem;
        private bool isWorking;

        /// <summary>
        /// Placeholder text shown in the path box; SearchCommand compares StartPath against it by
        /// value to decide whether a real path was typed.
        /// </summary>
        public string PathInstruction = "SuiteFiles folder path after '#/folder/'";

        public SuiteFilesBrowserVM()
        {
            CurrentItems = new List<MELRILIX_DriveItem>();
            NavigationList = new List<MELRILIX_DriveItem>();
            FormHeading = "Select file(s) from SuiteFiles";
            HeadingImage = "/MELRILIX Workpapers;component/Images/sharepoint.png";
            // Starting with the placeholder keeps SearchCommand disabled until the user replaces
            // it.
            StartPath = PathInstruction;
            IsSuiteFiles = true;
        }

        public SF_ContextAtPath CurrentFolder { get; set; }

        public frmDriveBrowser CurrentForm { get; set; }

        public event EventHandler FormClosing;

        protected virtual void OnFormClosing(EventArgs e)
        {
            this.FormClosing?.Invoke(this, e);
        }
        #region properties

        public bool IsSuiteFiles
        {
            get { return isSuiteFiles; }
            set { if (value != isSuiteFiles) { isSuiteFiles = value; NotifyPropertyChanged("IsSuiteFiles"); } }
        }

        public string StartPath
        {
            get { return startPath; }
            set { if (value != startPath) { startPath = value; NotifyPropertyChanged("StartPath"); } }
        }

        public string HeadingImage
        {
            get { return headingImage; }
            set { if (value != headingImage) { headingImage = value; NotifyPropertyChanged("HeadingImage"); } }
        }

        public string FormHeading
        {
            get { return formHeading; }
            set { if (value != formHeading) { formHeading = value; NotifyPropertyChanged("FormHeading"); } }
        }

        /// <summary>
        /// Setters compare references, so only assigning a different list raises PropertyChanged;
        /// adding to or clearing the existing list in place notifies nothing.
        /// </summary>
        public List<MELRILIX_DriveItem> NavigationList
        {
            get { return navigationList; }
            set { if (value != navigationList) { navigationList = value; NotifyPropertyChanged("NavigationList"); } }
        }

        public MELRILIX_DriveItem SelectedLink
        {
            get { return selectedLink; }
            set { if (value != selectedLink) { selectedLink = value; NotifyPropertyChanged("SelectedLink"); } }
        }

        public List<MELRILIX_DriveItem> CurrentItems
        {
            get { return currentItems; }
            set { if (value != currentItems) { currentItems = value; NotifyPropertyChanged("CurrentItems"); } }
        }

        public MELRILIX_DriveItem SelectedItem
        {
            get { return selectedItem; }
            set { if (value != selectedItem) { selectedItem = value; NotifyPropertyChanged("SelectedItem"); } }
        }

        public bool IsWorking
        {
            get { return isWorking; }
            set { if (value != isWorking) { isWorking = value; NotifyPropertyChanged("IsWorking"); } }
        }

        #endregion properties


        #region commands
        /// <summary>
        /// Each command is created on first read and cached in its field, so bindings always get
        /// the same instance.
        /// </summary>
        public ICommand ExpandFolderCommand
        {
            get
            {
                if (expandFolder == null)
                {
                    expandFolder = new RelayCommand(param => this.ExpandFolder(), param => true);
                }
                return expandFolder;
            }
        }

        public ICommand DisconnectCommand
        {
            get
            {
                if (disconnect == null)
                {
                    disconnect = new RelayCommand(param => this.Disconnect(), param => true);
                }
                return disconnect;
            }
        }

        public ICommand SearchCommand
        {
            get
            {
                if (search == null)
                {
                    // Search is enabled only when StartPath holds something other than the
                    // placeholder or an empty string.
                    search = new RelayCommand(param => this.Search(), param => StartPath != PathInstruction && StartPath != "");
                }
                return search;
            }
        }

        public ICommand NavigateBackCommand
        {
            get
            {

                if (navigateBack == null)
                {
                    navigateBack = new RelayCommand(param => this.NavigateBack(), param => true);
                }
                return navigateBack;
            }
        }

        public ICommand ViewMyFilesCommand
        {
            get
            {
                {
                    if (viewMyFiles == null)
                    {
                        viewMyFiles = new RelayCommand(param => this.ViewMyFiles(), param => true);
                    }
                    return viewMyFiles;
                }
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                if (cancel == null)
                {
                    cancel = new RelayCommand(param => this.Cancel(), param => true);
                }
                return cancel;
            }
        }

        public ICommand SelectCommand
        {
            get
            {
                if (select == null)
                {
                    // Select is enabled only while at least one current item has IsSelected set.
                    select = new RelayCommand(param => this.Select(), param => CurrentItems.Any(i => i.IsSelected));
                }
                return select;
            }
        }

        public ICommand GoHomeCommand
        {
            get
            {
                if (goHome == null)
                {
                    goHome = new RelayCommand(param => this.GoHome(), param => true);
                }
                return goHome;
            }
        }

        #endregion commands


        #region methods

        public void Disconnect()
        {
            // Ends the connection and then closes the dialog via Cancel, so selections are cleared
            // as well.
            SuiteFilesConnection.Disconnect();
            Cancel();
        }

        public void ClearSelection()
        {
            // The copy holds the same item objects, so flags are cleared on the shared items,
            // while assigning a new list reference makes the CurrentItems setter raise
            // PropertyChanged.
            var currentList = new List<MELRILIX_DriveItem>(CurrentItems);
            foreach (MELRILIX_DriveItem item in currentList){item.IsSelected = false;}
            CurrentItems = currentList;
        }

        public void Cancel()
        {
            // Trail and selections are cleared before closing, so FormClosing handlers see no
            // selected items.
            NavigationList.Clear();
            ClearSelection();
            CurrentForm.Close();
            OnFormClosing(EventArgs.Empty);
        }

        public void Select()
        {
            // Unlike Cancel, this leaves IsSelected flags on CurrentItems intact when FormClosing
            // is raised.
            CurrentForm.Close();
            OnFormClosing(EventArgs.Empty);
        }

        public void GoHome()
        {
            // Clearing first means the root load leaves a single entry, "Home", in the trail.
            NavigationList.Clear();
            ViewMyFiles();
        }

        public async void ViewMyFiles()
        {
            try
            {
                await LoadFolderFromPath("/");
            }
            catch (Exception Ex)
            {
                var ErrMsg = new ErrorMessage("An error has occurred while loading files from SuiteFiles. " + ErrorMessages.ContactSupport, Ex.ToString());
                ErrMsg.ShowDialog();
                var log = new ErrorLog(Ex, false);
            }
        }

        public void Search()
        {
            // The null and empty guard repeats the command's check for direct callers; a
            // placeholder StartPath is not rejected here.
            if (StartPath != "" && StartPath != null)
            {
                ViewFilesFromPath(StartPath);
            }
        }

        public async void ViewFilesFromPath(string path)
        {
            try
            {
                // A typed path starts a fresh trail, so after loading it holds only that folder.
                NavigationList.Clear();
                await LoadFolderFromPath(path);
            }
            catch
            {
                ViewMyFiles();
            }
        }

        public async Task SignIn()
        {
            try
            {
                await SuiteFilesConnection.Connect();
            }
            catch (Exception Ex)
            {
                var ErrMsg = new ErrorMessage("An error has occurred while connecting to SuiteFiles. " + ErrorMessages.ContactSupport, Ex.ToString());
                ErrMsg.ShowDialog();
                var log = new ErrorLog(Ex, false);
            }
        }

        public async void ExpandFolder()
        {
            // Loads the highlighted item's Url; on success the folder is appended to the end of
            // the trail.
            try
            {
                await LoadFolderFromPath(this.SelectedItem.Url);
            }
            catch (Exception Ex)
            {
                var ErrMsg = new ErrorMessage("An error has occurred while loading files from SuiteFiles. " + ErrorMessages.ContactSupport, Ex.ToString());
                ErrMsg.ShowDialog();
                var log = new ErrorLog(Ex, false);
            }
        }

        public async void NavigateBack()
        {
            // Url is captured before NavigationList is replaced, since the replacement list may no
            // longer contain SelectedLink.
            string urlFrom = SelectedLink.Url;
            List<MELRILIX_DriveItem> list;

            var index = NavigationList.FindIndex(l => l.Url == SelectedLink.Url);

            // Entries before the clicked one are kept and the reload re-adds it. Example: trail
            // Home, Clients, Acme; clicking Clients (index 1) keeps Home, then the load appends
            // Clients. Index 0 or a miss (-1) empties the trail.
            if (index > 0)
            {
                list = NavigationList.Take(index).ToList();
            }
            else
            {
                list = new List<MELRILIX_DriveItem>();
            }
            NavigationList = list;
            try
            {
                await LoadFolderFromPath(urlFrom);
            }
            catch (Exception Ex)
            {
                var ErrMsg = new ErrorMessage("An error has occurred while loading files from SuiteFiles. " + ErrorMessages.ContactSupport, Ex.ToString());
                ErrMsg.ShowDialog();
                var log = new ErrorLog(Ex, false);
            }
        }

        public void ShowWork(bool working)
        {
            // Keeps the cursor and IsWorking in step so both show the same busy state.
            Functions.UpdateCursor(working);
            IsWorking = working;
        }

        #endregion methods


        #region processing
        
        private async Task LoadFolderFromPath(string path)
        {
            // Sign-in is attempted only when no access token is held.
            if (SuiteFilesConnection.AccessToken == null || "" == SuiteFilesConnection.AccessToken)
            {
                await SignIn();
            }

            // If sign-in still left no token, the listing and trail stay unchanged.
            if (SuiteFilesConnection.AccessToken == null || "" == SuiteFilesConnection.AccessToken)
            {
                return;
            }

            try
            {
                ShowWork(true);
                var context = SuiteFilesConnection.GetContextAtPath(path);
                ProcessFolder(context);
            }
            finally
            {
                // Runs even when GetContextAtPath throws, so the busy cursor and IsWorking are
                // always reset.
                ShowWork(false);
            }
            

        }

        private void ProcessFolder(SF_ContextAtPath context)
        {
            // A null context leaves CurrentFolder, the listing and the trail untouched.
            if (context != null)
            {
                CurrentFolder = context;
                ProcessPage(context);
                // The trail is appended only after the listing is rebuilt for the same context.
                AddItemToBreadCrumbList(context);
            }
        }

        private void ProcessPage(SF_ContextAtPath context)
        {
            if (context != null)
            {
                // Empties the list currently bound before the new one is assigned below.
                CurrentItems.Clear();
                var listItems = new List<MELRILIX_DriveItem>();
                var parentPath = context.CurrentPath;

                foreach (var folder in context.Folders)
                {
                    var melrilixDriveItem = new MELRILIX_DriveItem();
                    melrilixDriveItem.Name = folder.Name;
                    melrilixDriveItem.Id = folder.ID.ToString();
                    melrilixDriveItem.IsFolder = true;
                    melrilixDriveItem.IsFile = false;
                    melrilixDriveItem.ParentPath = parentPath;
                    melrilixDriveItem.Url = folder.FullUrl;
                    listItems.Add(melrilixDriveItem);
                }

                foreach (var file in context.Files)
                {
                    var melrilixDriveItem = new MELRILIX_DriveItem();
                    melrilixDriveItem.Name = file.Name;
                    melrilixDriveItem.Id = file.ID.ToString();
                    melrilixDriveItem.IsFolder = false;
                    melrilixDriveItem.IsFile = true;
                    melrilixDriveItem.ParentPath = parentPath;
                    melrilixDriveItem.Url = file.FullUrl;
                    listItems.Add(melrilixDriveItem);
                }

                // OrderBy is stable, so folders (key 0) come before files (key 1) and each group
                // keeps the order the context returned.
                listItems = listItems.OrderBy(i => (!i.IsFolder ? 1 : 0))
                        .ToList();

                CurrentItems = listItems;
            }
        }

        private void AddItemToBreadCrumbList(SF_ContextAtPath folder)
        {
            // A new list is built instead of adding to the existing one so the NavigationList
            // setter sees a new reference and notifies.
            var tempList = new List<MELRILIX_DriveItem>();
            tempList.AddRange(NavigationList);
            var newItem = new MELRILIX_DriveItem();
            newItem.Name = GetFolderNameFromCurentPath(folder.CurrentPath);
            newItem.Url = folder.CurrentPath;
            tempList.Add(newItem);
            NavigationList = tempList;
        }

        private string GetFolderNameFromCurentPath(string currentPath)
        {
            // Example: "/Clients/Acme" has its last slash at 7 and yields "Acme"; "/" has it at 0
            // and yields "Home"; a path with no slash is returned as is.
            var index = currentPath.LastIndexOf("/");
            if (index != -1)
            {
                if (index == 0)
                {
                    return "Home";
                }
            }
            else
            {
                return currentPath;
            }
            
            return currentPath.Substring(index + 1);
        }


        #endregion processing


        #region events

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String propertyName)
        {
            // With no subscribers attached, the change is not reported to anyone.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion events
    }
}
