// FileBrowserVM: the base of the cloud file-picker view models
// (heading, listing, breadcrumb, selection, the commands the DriveBrowser view binds to, and the
// Select/Cancel that close CurrentForm and raise FormClosing). Shaped like SuiteFilesBrowserVM.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace LorraRex
{
    /// <summary>
    /// Setters raise PropertyChanged only when the new value differs; lists compare by reference,
    /// so changing a list in place (as Clear does) raises nothing.
    /// </summary>
    public class FileBrowserVM : INotifyPropertyChanged
    {
        private ICommand expandFolder;
        private ICommand navigateBack;
        private ICommand viewMyFiles;
        private ICommand cancel;
        private ICommand select;
        private ICommand goHome;
        private ICommand search;
        private string searchText;
        private string headingImage;
        private string formHeading;
        private List<MELRILIX_DriveItem> navigationList;
        private MELRILIX_DriveItem selectedLink;
        private List<MELRILIX_DriveItem> currentItems;
        private MELRILIX_DriveItem selectedItem;
        private bool isWorking;

        /// <summary>
        /// Starting with empty lists keeps SelectCommand's Any and the Clear calls in GoHome and
        /// Cancel from meeting null.
        /// </summary>
        public FileBrowserVM()
        {
            CurrentItems = new List<MELRILIX_DriveItem>();
            NavigationList = new List<MELRILIX_DriveItem>();
        }

        /// <summary>
        /// A plain auto-property that raises no change notification.
        /// </summary>
        public bool IsConnected { get; set; }

        /// <summary>
        /// Cancel and Select call Close on it, so it must be set before either command runs.
        /// </summary>
        public frmDriveBrowser CurrentForm { get; set; }

        /// <summary>
        /// Raised by Cancel and Select after the form has closed; after Cancel no item is selected,
        /// while after Select the chosen items are still marked IsSelected in CurrentItems.
        /// </summary>
        public event EventHandler FormClosing;

        protected virtual void OnFormClosing(EventArgs e)
        {
            this.FormClosing?.Invoke(this, e);
        }

        #region properties

        public string SearchText
        {
            get { return searchText; }
            set { if (value != searchText) { searchText = value; NotifyPropertyChanged("SearchText"); } }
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
        /// Each command is created on first read and cached, so the view gets the same instance
        /// every time.
        /// </summary>
        public ICommand ExpandFolderCommand
        {
            get
            {
                if (expandFolder == null)
                    expandFolder = new RelayCommand(param => this.ExpandFolder(), param => true);
                return expandFolder;
            }
        }

        public ICommand SearchCommand
        {
            get
            {
                if (search == null)
                    search = new RelayCommand(param => this.Search(), param => !string.IsNullOrEmpty(SearchText));
                return search;
            }
        }

        public ICommand NavigateBackCommand
        {
            get
            {
                if (navigateBack == null)
                    navigateBack = new RelayCommand(param => this.NavigateBack(), param => true);
                return navigateBack;
            }
        }

        public ICommand ViewMyFilesCommand
        {
            get
            {
                if (viewMyFiles == null)
                    viewMyFiles = new RelayCommand(param => this.ViewMyFiles(), param => true);
                return viewMyFiles;
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                if (cancel == null)
                    cancel = new RelayCommand(param => this.Cancel(), param => true);
                return cancel;
            }
        }

        public ICommand SelectCommand
        {
            get
            {
                // Enabled once at least one item in the current listing is marked IsSelected,
                // checked against whatever list CurrentItems holds at that moment.
                if (select == null)
                    select = new RelayCommand(param => this.Select(), param => CurrentItems.Any(i => i.IsSelected));
                return select;
            }
        }

        public ICommand GoHomeCommand
        {
            get
            {
                if (goHome == null)
                    goHome = new RelayCommand(param => this.GoHome(), param => true);
                return goHome;
            }
        }

        #endregion commands

        #region methods

        /// <summary>
        /// Clear empties the breadcrumb in place, so no NavigationList change is raised; what is
        /// listed next depends on the subclass's ViewMyFiles.
        /// </summary>
        public virtual void GoHome()
        {
            NavigationList.Clear();
            ViewMyFiles();
        }

        /// <summary>
        /// Empty hooks here; each subclass overrides the ones it supports, and any left alone do
        /// nothing when their command runs.
        /// </summary>
        public virtual void ViewMyFiles()
        {
        }

        public virtual void Search()
        {
        }

        public virtual void ExpandFolder()
        {
        }

        public virtual void NavigateBack()
        {
        }

        /// <summary>
        /// Unsets IsSelected on each item, then assigns a new list holding the same items: the new
        /// reference makes the setter notify, so the bound listing redraws.
        /// </summary>
        public void ClearSelection()
        {
            var currentList = new List<MELRILIX_DriveItem>(CurrentItems);
            foreach (MELRILIX_DriveItem item in currentList) { item.IsSelected = false; }
            CurrentItems = currentList;
        }

        /// <summary>
        /// The breadcrumb and selection are cleared before closing, so FormClosing listeners find
        /// nothing selected.
        /// </summary>
        public void Cancel()
        {
            NavigationList.Clear();
            ClearSelection();
            CurrentForm.Close();
            OnFormClosing(EventArgs.Empty);
        }

        /// <summary>
        /// Leaves the selection in place for FormClosing listeners to read.
        /// </summary>
        public void Select()
        {
            CurrentForm.Close();
            OnFormClosing(EventArgs.Empty);
        }

        /// <summary>
        /// Passes the flag to Functions.UpdateCursor and mirrors it in IsWorking for the view;
        /// callers pair true with false, as FYIBrowserVM.Search does in its finally.
        /// </summary>
        public void ShowWork(bool working)
        {
            Functions.UpdateCursor(working);
            IsWorking = working;
        }

        #endregion methods

        #region events

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            // The null-conditional makes this a no-op when nothing has subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion events
    }
}
