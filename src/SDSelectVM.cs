/*
 * Drives the dialog that attaches supporting-document links to one section of a target worksheet,
 * first picking a source from a fixed option list and then opening the matching picker. Setting
 * SelectedItem runs AddLinks, which sends control to the local file dialog, a Microsoft Graph
 * drive browser or the document-management browser, while AddWebLinkCommand handles a typed
 * address. Every source writes links through the shared SupportingDocsSheet. Each also stores its
 * last-used location in the one named range rSupportLink, in its own text format, so the next open
 * can start there. Browser view models live on AddinModule.CurrentInstance and outlast this
 * dialog. The hosting form must set CurrentForm before any add runs, because each path closes it.
 */
using AddinExpress.MSO;
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Office.Core;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows;
using System.Windows.Input;
using System.Linq.Expressions;
using DotNetOpenAuth.OAuth2;
using Application = Microsoft.Office.Interop.Excel.Application;
using Range = Microsoft.Office.Interop.Excel.Range;
using Style = Microsoft.Office.Interop.Excel.Style;
using Button = System.Windows.Controls.Button;
using CheckBox = System.Windows.Controls.CheckBox;

namespace LorraRex
{
    /// <summary>
    /// Raises PropertyChanged for each bindable property so the hosted WPF view refreshes, and
    /// every setter skips the event when the new value equals the old one.
    /// </summary>
    public class SDSelectVM : INotifyPropertyChanged
    {
        //Viewmodel to be used for the form to select whether the supporting doc is coming from SharePoint or a local directory.
        private string formHeading;
        private string headingImage;
        private List<string> options;
        private string selectedItem;
        private string webLink;
        private string webID;
        private ICommand addWebLink;
        /// <summary>
        /// Placeholder texts shown in the empty boxes; AddWebLinkCommand and AddWebLink compare
        /// against them to tell a real entry from an untouched box.
        /// </summary>
        public string StdWebIDText = "Enter name for link [optional]";
        public string StdWebLinkText = "Paste file link here...";

        public SDSelectVM(string section, string targetSheet)
        {
            // ServicePointManager is process-wide, so this forces TLS 1.2 for every later
            // connection in the host process, not only this dialog's Graph and web calls.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
            FormHeading = section;
            HeadingImage = "/MELRILIX Workpapers;component/Images/paper-clip.png";
            WebLink = StdWebLinkText;
            WebID = StdWebIDText;
            // The link list and the remembered rSupportLink value are both read and written
            // through this sheet wrapper.
            SDSheet = new SupportingDocsSheet("Supporting Docs");
            TargetSheet = targetSheet;
            // Options is filled last and selectedItem stays null, so no picker opens until the
            // user makes a choice.
            LoadOptions();
        }

        public SupportingDocsSheet SDSheet { get; set; }
        public string TargetSheet { get; set; }
        public frmSDSelect CurrentForm { get; set; }

        /// <summary>
        /// Setting a new value at once starts the matching add flow. AddLinks runs before the
        /// change is announced, so for the local option the view is notified only after the file
        /// dialog closes. The async drive flows give control back at their first await, not when
        /// links are saved. Picking the same option again does nothing because of the equality
        /// check.
        /// </summary>
        public string SelectedItem
        {
            get { return selectedItem; }
            set
            {
                if (value != selectedItem)
                {
                    selectedItem = value;
                    AddLinks(value);
                    NotifyPropertyChanged("SelectedItem");
                }
            }
        }

        public string WebLink
        {
            get { return webLink; }
            set
            {
                if (value != webLink)
                {
                    webLink = value;
                    NotifyPropertyChanged("WebLink");
                }
            }
        }

        public string WebID
        {
            get { return webID; }
            set
            {
                if (value != webID)
                {
                    webID = value;
                    NotifyPropertyChanged("WebID");
                }
            }
        }

        public List<string> Options
        {
            get { return options; }
            set
            {
                if (value != options)
                {
                    options = value;
                    NotifyPropertyChanged("Options");
                }
            }
        }

        public string HeadingImage
        {
            get { return headingImage; }
            set
            {
                if (value != headingImage)
                {
                    headingImage = value;
                    NotifyPropertyChanged("HeadingImage");
                }
            }
        }

        public string FormHeading
        {
            get { return formHeading; }
            set
            {
                if (value != formHeading)
                {
                    formHeading = value;
                    NotifyPropertyChanged("FormHeading");
                }
            }
        }

        public ICommand AddWebLinkCommand
        {
            get
            {
                if (addWebLink == null)
                {
                    // Built once and cached; it can run only when WebLink is neither empty nor the
                    // placeholder, e.g. disabled for "" and enabled for "example.com".
                    addWebLink = new RelayCommand(param => AddWebLink(), param => WebLink != StdWebLinkText && WebLink != "");
                }
                return addWebLink;
            }
        }

        //Loads options for form
        public void LoadOptions()
        {
            // These strings must match the case labels in AddLinks exactly; an option with no
            // matching case does nothing when chosen.
            List<string> availOptions = new List<string>();
            availOptions.Add("Computer");
            availOptions.Add("FYI");
            availOptions.Add("OneDrive");
            availOptions.Add("Sharepoint");
            availOptions.Add("SuiteFiles");
            Options = availOptions;
        }

        //Adds links to the resource file, depending on the type of connection chosen.
        public void AddLinks(string Type)
        {
            // Only exceptions thrown before a branch's first await reach this catch. The async
            // drive methods catch their own later failures, since an async void method cannot pass
            // them back to its caller.
            try
            {
                // A null or unknown value matches no case and returns without any action.
                switch (Type)
                {
                    case "Computer":
                        //add from computer
                        AddLinksFromComputer();
                        break;
                    case "OneDrive":
                        //add from onedrive
                        AddLinksFromSharepoint(ConnectionType.OneDrive);
                        break;
                    case "Sharepoint":
                        //add from sharepoint
                        AddLinksFromSharepoint(ConnectionType.Sharepoint);
                        break;
                    case "SuiteFiles":
                        //add from sharepoint
                        AddLinksFromSharepoint(ConnectionType.SuiteFiles);
                        break;
                    case "FYI":
                        //add from FYI
                        AddLinksFromFYI();
                        break;
                }

            }
            catch (Exception ex)
            {
                ErrorMessage errorMessage = new ErrorMessage("An error has occurred while trying to save a supporting document link. " + ErrorMessages.ContactSupport,
                                                             ex.ToString());
                errorMessage.ShowDialog();
                new ErrorLog(ex, false);
            }
        }

        /// <summary>
        /// Errors here are not caught locally and propagate to AddLinks, while the finally block
        /// still restores screen updating.
        /// </summary>
        public void AddLinksFromComputer()
        {
            try
            {
                // Every source shares this range, so it may hold a local folder or a location
                // string saved by another source.
                string linkBase = SDSheet.GetRangeValue("rSupportLink");
                List<string> chosenFilePath = GetFilePathsForNewLinks(linkBase);

                if (chosenFilePath != null)
                {
                    // The remembered folder comes from the last path in the list, e.g.
                    // C:\Docs\a.pdf and C:\Docs\b.pdf store C:\Docs.
                    string directoryLink = Path.GetDirectoryName(chosenFilePath[chosenFilePath.Count() - 1]);
                    SDSheet.SetRangeValue(directoryLink, "rSupportLink");
                    foreach (string fullPath in chosenFilePath)
                    {
                        if (fullPath != "")
                        {
                            // The display text is the part after the last backslash, e.g.
                            // C:\Docs\inv.pdf gives inv.pdf; a path with no backslash is used
                            // whole because LastIndexOf returns -1.
                            string linkDescription = fullPath.Substring(fullPath.LastIndexOf('\\') + 1);
                            // The stored target comes from HyperlinkHelper and may differ from
                            // fullPath, while the description above is always taken from the
                            // original path.
                            string linkPath = HyperlinkHelper.GetPath_TypeDependingOnSetup(fullPath);
                            Functions.Events_ScreenUpdating(false);
                            EWSBaseSheet baseSheet = new EWSBaseSheet("Setup");
                            // The last argument embeds the file only when the Setup range
                            // rEmbedLink reads exactly "Embed"; Setup is read again for every
                            // file.
                            SDSheet.AddLinkToSection(FormHeading, TargetSheet, linkPath, linkDescription, baseSheet.GetRangeValue("rEmbedLink") == "Embed");

                        }
                    }
                }

                // This also runs when the picker was cancelled and returned null, so cancelling
                // closes the selection form as well.
                CurrentForm.Close();
            }
            finally
            {
                Functions.Events_ScreenUpdating(true);
            }
        }

        /// <summary>
        /// Returns every chosen path, opening in linkBase only when it is non-empty; a cancel or
        /// any exception from the dialog returns null, which the caller treats as no selection.
        /// </summary>
        public List<string> GetFilePathsForNewLinks(string linkBase)
        {
            try
            {
                System.Windows.Forms.OpenFileDialog open = new System.Windows.Forms.OpenFileDialog();
                open.Multiselect = true;
                if (linkBase != "")
                {
                    open.InitialDirectory = linkBase;
                }
                System.Windows.Forms.DialogResult result = open.ShowDialog();

                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    return new List<string>(open.FileNames);
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Any failure, such as a missing folder, is swallowed, so this call never throws and may
        /// leave the working directory unchanged.
        /// </summary>
        public void ChangeDirectory(string linkBase)
        {
            try
            {
                Directory.SetCurrentDirectory(linkBase);
            }
            catch
            { }
        }

        /// <summary>
        /// Errors anywhere, including sign-in and site or drive lookups, are shown and logged here,
        /// and screen updating is restored in the finally block after the last await finishes.
        /// </summary>
        public async void AddLinksFromSharepoint(ConnectionType type)
        {   
            try
            {
                BaseSheet baseSheet;
                // The cached browser is reused only if it exists, has the same connection type and
                // is marked connected. Otherwise a new one is built from the Setup site ID, with
                // an empty ID passed as null so the site finder below runs.
                if (AddinModule.CurrentInstance.oneDriveBrowserVM == null || AddinModule.CurrentInstance.oneDriveBrowserVM.type != type || !AddinModule.CurrentInstance.oneDriveBrowserVM.IsConnected)
                {
                    baseSheet = new BaseSheet("Setup");
                    string st = baseSheet.GetRangeValue("sharepoint_site_id");
                    AddinModule.CurrentInstance.oneDriveBrowserVM = new OneDriveBrowserVM(type, st == "" ? null : st);
                    // Marking it connected right after construction means the next call with the
                    // same type reuses this instance and its graphClient.
                    AddinModule.CurrentInstance.oneDriveBrowserVM.IsConnected = true;
                }
                OneDriveBrowserVM driveBrowser = AddinModule.CurrentInstance.oneDriveBrowserVM;
                // Closing the browser also closes the selection form through
                // DriveBrowser_FormClosing.
                driveBrowser.FormClosing += DriveBrowser_FormClosing;
                frmDriveBrowser frmOneDrive = new frmDriveBrowser();
                frmOneDrive.SetDataContext(driveBrowser);

                if (type == ConnectionType.Sharepoint || type == ConnectionType.SuiteFiles)
                {
                    // The site is looked up only when no ID is known, but the drive ID is resolved
                    // again on every call.
                    if (driveBrowser.SharepointSiteID == null || driveBrowser.SharepointSiteID == "")
                    {
                        //Site Finder
                        SharepointSiteFinder siteFinder = new SharepointSiteFinder(driveBrowser.graphClient);
                        driveBrowser.SharepointSiteID = await siteFinder.GetSiteID(type == ConnectionType.SuiteFiles);
                    }

                    //Drive Finder
                    SharepointDriveFinder driveFinder = new SharepointDriveFinder(driveBrowser.graphClient, driveBrowser.SharepointSiteID);
                    driveBrowser.SharepointDriveID = await driveFinder.GetDriveID();
                }
                string linkBase = SDSheet.GetRangeValue("rSupportLink");
                // A remembered Graph location has the form DriveId:<drive>,FolderId:<folder>.
                // Substring(8) and Substring(9) drop the two prefixes, e.g. DriveId:d1,FolderId:f9
                // opens folder f9 of drive d1. Any other saved value, such as a local folder,
                // opens the user's own files instead.
                if (linkBase.IndexOf("DriveId:") > -1)
                {
                    List<string> ids = linkBase.Split(',').ToList();
                    string sharePointDriveID = ids[0].Substring(8);
                    string sharePointFolderID = ids[1].Substring(9);
                    driveBrowser.ViewFilesFromID(sharePointDriveID, sharePointFolderID);
                }
                else
                {
                    driveBrowser.ViewMyFiles();
                }
                // Blocks until the browser closes; the selection is read from CurrentItems only
                // after that.
                frmOneDrive.ShowDialog();
                driveBrowser.FormClosing -= DriveBrowser_FormClosing;
                Functions.Events_ScreenUpdating(false);
                if (driveBrowser.CurrentItems.Any(i => i.IsSelected))
                {
                    Functions.Events_ScreenUpdating(false);
                    List<MELRILIX_DriveItem> selectedFiles = driveBrowser.CurrentItems.Where(i => i.IsSelected).ToList();
                    foreach (MELRILIX_DriveItem item in selectedFiles)
                    {
                        // Each item gets a sharing link, and an empty result falls back to the
                        // item's own Url; these links are never embedded.
                        string sharingLink = await driveBrowser.GetSharingLink(item.Id);
                        SDSheet.AddLinkToSection(FormHeading, TargetSheet, sharingLink == "" ? item.Url : sharingLink, item.Name, false);
                    }
                    // The remembered folder follows the last selected item and changes only when
                    // that item has a FolderId, so a null keeps the previous value.
                    var selectedItem = selectedFiles[selectedFiles.Count - 1];
                    if (selectedItem.FolderId != null)
                    {
                        string directoryLink = string.Format("DriveId:{0},FolderId:{1}", selectedItem.DriveId, selectedItem.FolderId);
                        SDSheet.SetRangeValue(directoryLink, "rSupportLink");
                    }
                }
                // The browser instance is kept for reuse, so the selection is cleared to stop the
                // next dialog from starting with these items still selected.
                driveBrowser.ClearSelection();
                // Refreshes the supporting-docs view for the target sheet, even when nothing was
                // selected.
                AddinModule.CurrentInstance.supportingDocsVM.LoadSections(TargetSheet);
            }
            catch (Exception ex)
            {
                ErrorMessage errorMessage = new ErrorMessage(string.Format("An error has occurred while trying to save a supporting document from {0}. " + ErrorMessages.ContactSupport,
                                                                            type == ConnectionType.OneDrive ? "OneDrive" : "Sharepoint"), ex.ToString());
                errorMessage.ShowDialog();
                new ErrorLog(ex, false);
            }
            finally
            {
                Functions.Events_ScreenUpdating(true);
            }
        }

        /// <summary>
        /// A new browser view model replaces the cached one on every call, and its lists are loaded
        /// before the form is shown.
        /// </summary>
        public async void AddLinksFromFYI()
        {
            try
            {
                AddinModule.CurrentInstance.fYIBrowserVM = new FYIBrowserVM();
                FYIBrowserVM driveBrowser = AddinModule.CurrentInstance.fYIBrowserVM;
                await driveBrowser.PopulateLists();
                driveBrowser.FormClosing += DriveBrowser_FormClosing;
                frmDriveBrowser frmOneDrive = new frmDriveBrowser();
                frmOneDrive.SetDataContext(driveBrowser);

                string linkBase = SDSheet.GetRangeValue("rSupportLink");
                // Only a value that starts with FYIclient counts as a saved search; a folder path
                // or drive location is ignored and the browser opens with no search.
                if (linkBase.IndexOf("FYIclient") == 0)
                {
                    FYI_SearchDataConverter linkValues = new FYI_SearchDataConverter(linkBase);
                    driveBrowser.SetRememberedCabinet(linkValues.CabinetID);
                    driveBrowser.ClientSearchText = linkValues.ClientSearchText;
                    driveBrowser.ClientIds = linkValues.ClientIDList;
                    driveBrowser.SearchText = linkValues.SearchText;
                    driveBrowser.Search(1);
                }


                frmOneDrive.ShowDialog();
                Functions.Events_ScreenUpdating(false);
                if (driveBrowser.CurrentItems.Any(i => i.IsSelected))
                {
                    Functions.Events_ScreenUpdating(false);
                    List<MELRILIX_DriveItem> selectedFiles = driveBrowser.CurrentItems.Where(i => i.IsSelected).ToList();
                    // Check preferences setting to see if it is best to send link as hyperlink or as downloadurl
                    foreach (MELRILIX_DriveItem item in selectedFiles)
                    {
                        EWSBaseSheet baseSheet = new EWSBaseSheet("Setup");
                        // The Setup setting is read for each item. When it is "Download URL", the
                        // item's Url is overwritten with a download link for its VersionId before
                        // saving; otherwise the browser's Url is stored.
                        if (baseSheet.GetRangeValue("FYILinkType") == "Download URL")
                        {
                            item.Url = await driveBrowser.GetDownloadLink(item.VersionId);
                        }
                        SDSheet.AddLinkToSection(FormHeading, TargetSheet, item.Url, item.Name, false);
                    }
                    string cabinetID = driveBrowser.SelectedCabinet == null ? "" : driveBrowser.SelectedCabinet.id.ToString();
                    // Example: client text acme, cabinet 7, client IDs 12 and 34 and search text
                    // invoice give
                    // FYIclienttext:acme,FYIcabinet:7,FYIclientids:12.34,FYIsearchtext:invoice.
                    // With no cabinet selected, that part is left empty, and nothing is saved when
                    // no item was selected.
                    string directoryLink = string.Format("FYIclienttext:{0},FYIcabinet:{1},FYIclientids:{2},FYIsearchtext:{3}", driveBrowser.ClientSearchText, cabinetID,
                                                                                             string.Join(".", driveBrowser.ClientIds), driveBrowser.SearchText);
                    SDSheet.SetRangeValue(directoryLink, "rSupportLink");
                }
                driveBrowser.ClearSelection();
                AddinModule.CurrentInstance.supportingDocsVM.LoadSections(TargetSheet);
            }
            catch (Exception ex)
            {
                ErrorMessage errorMessage = new ErrorMessage("An error has occurred while trying to save a supporting document from FYI. " + ErrorMessages.ContactSupport,
                                                             ex.ToString());
                errorMessage.ShowDialog();
                new ErrorLog(ex, false);
            }
            finally
            {
                Functions.Events_ScreenUpdating(true);
            }
        }

        /// <summary>
        /// A shared handler for the browser dialogs that closes the selection form when a browser
        /// closes, so CurrentForm must already be set.
        /// </summary>
        void DriveBrowser_FormClosing(object sender, EventArgs e)
        {
            CurrentForm.Close();
        }

        /// <summary>
        /// The link text is the optional name, or the address itself when the name box is empty or
        /// still shows the placeholder.
        /// </summary>
        public void AddWebLink()
        {
            try
            {
                string webLinkID = WebID != StdWebIDText && WebID != "" ? WebID : WebLink;
                string fullWebLink = WebLink;
                string weblLinkLower = WebLink.ToLower();
                if (weblLinkLower.IndexOf("http") == -1)
                {
                    if (weblLinkLower.IndexOf("\\") == -1 && weblLinkLower.IndexOf(":") == -1)
                    {
                        fullWebLink = string.Format("http://{0}", WebLink);
                    }
                }
                Functions.Events_ScreenUpdating(false);
                SDSheet.AddLinkToSection(FormHeading, TargetSheet, fullWebLink, webLinkID, false);
                // The form closes only after a successful add; on error it stays open with the
                // typed text still in place.
                CurrentForm.Close();
            }
            catch (Exception ex)
            {
                ErrorMessage errorMessage = new ErrorMessage("An error has occurred while trying to save a supporting document web link. " + ErrorMessages.ContactSupport,
                                                             ex.ToString());
                errorMessage.ShowDialog();
                new ErrorLog(ex, false);
            }
            finally
            {
                Functions.Events_ScreenUpdating(true);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Signs in only when no cached browser exists, then adds one link per selected item and
        /// remembers the parent path of the last one as suitefiles:&lt;path&gt;.
        /// </summary>
        public async void AddLinksFromSuiteFiles()
        {
            try
            {
                if (AddinModule.CurrentInstance.suiteFilesBrowserVM == null)
                {
                    AddinModule.CurrentInstance.suiteFilesBrowserVM = new SuiteFilesBrowserVM();
                    await AddinModule.CurrentInstance.suiteFilesBrowserVM.SignIn();
                }
                SuiteFilesBrowserVM driveBrowser = AddinModule.CurrentInstance.suiteFilesBrowserVM;

                driveBrowser.FormClosing += DriveBrowser_FormClosing;
                frmDriveBrowser frmOneDrive = new frmDriveBrowser();
                frmOneDrive.SetDataContext(driveBrowser);

                string linkBase = SDSheet.GetRangeValue("rSupportLink");
                // The path is the text after the first colon, e.g. suitefiles:/Clients/A opens
                // /Clients/A; any other saved value opens the user's files.
                if (linkBase.IndexOf("suitefiles:") > -1)
                {
                    string linkPath = linkBase.Substring(linkBase.IndexOf(":") + 1);
                    driveBrowser.ViewFilesFromPath(linkPath);
                }
                else
                {
                    driveBrowser.ViewMyFiles();
                }
                frmOneDrive.ShowDialog();
                driveBrowser.FormClosing -= DriveBrowser_FormClosing;

                if (driveBrowser.CurrentItems.Any(i => i.IsSelected))
                {
                    Functions.Events_ScreenUpdating(false);
                    List<MELRILIX_DriveItem> selectedItems = driveBrowser.CurrentItems.Where(i => i.IsSelected).ToList();
                    foreach (MELRILIX_DriveItem item in selectedItems)
                    {
                        // The item Url is made absolute, then the fragment
                        // documents.aspx#/folder/ is shortened to documents.aspx#/.
                        string linkPath = SuiteFilesConnection.GetAbsolutePath(item.Url);
                        linkPath = linkPath.Replace("documents.aspx#/folder/", "documents.aspx#/");
                        if (item.Url.IndexOf("&") > -1)
                        {
                            //If title contains &, SuiteFiles replaces it with + in the Share link - need to get the file name, so we can replace it in URL path
                            int fileNameStart = linkPath.LastIndexOf("/");
                            string fileName = linkPath.Substring(fileNameStart + 1);
                            // String.Replace swaps every occurrence of that last segment in the
                            // path for the raw item.Url.
                            linkPath = linkPath.Replace(fileName, item.Url);
                        }
                        SDSheet.AddLinkToSection(FormHeading, TargetSheet, linkPath, item.Name, false);
                    }
                    MELRILIX_DriveItem selItem = selectedItems[selectedItems.Count - 1];
                    string folderLink = string.Format("suitefiles:{0}", selItem.ParentPath);
                    SDSheet.SetRangeValue(folderLink, "rSupportLink");
                }
                driveBrowser.ClearSelection();
            }
            catch (Exception ex)
            {
                ErrorMessage errorMessage = new ErrorMessage("An error has occurred while trying to save a supporting document from SuiteFiles. " + ErrorMessages.ContactSupport,
                                                             ex.ToString());
                errorMessage.ShowDialog();
                new ErrorLog(ex, false);
            }
            finally
            {
                Functions.Events_ScreenUpdating(true);
            }
        }
    }
}
