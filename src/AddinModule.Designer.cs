using System.Drawing;
using System.Windows.Forms;
using AddinExpress.MSO;

namespace LorraRex
{
    partial class AddinModule : AddinExpress.MSO.ADXAddinModule
    {
        public AddinExpress.MSO.ADXExcelAppEvents LorraRexEvents;
        public AddinExpress.MSO.ADXRibbonTab tabLorraRex;
        public AddinExpress.MSO.ADXRibbonButton btnActivate;
        public AddinExpress.MSO.ADXRibbonButton btnDeactivate;
        public AddinExpress.MSO.ADXRibbonButton btnImportGL;
        public AddinExpress.MSO.ADXRibbonButton btnRefresh;
        public AddinExpress.MSO.ADXRibbonButton btnRollover;
        public AddinExpress.MSO.ADXRibbonButton btnCreateJournal;
        public AddinExpress.MSO.ADXRibbonButton btnUploadJournal;
        public AddinExpress.MSO.ADXRibbonButton btnPrintAll;
        public AddinExpress.MSO.ADXRibbonButton btnHelp;
        public AddinExpress.MSO.ADXRibbonButton btnRedFlags;
        public AddinExpress.MSO.ADXRibbonButton btnHome;
        public AddinExpress.MSO.ADXRibbonButton btnB1;
        public AddinExpress.MSO.ADXRibbonButton btnDeleteJournal;
        public AddinExpress.MSO.ADXRibbonButton btnUpdateAddin;
        public AddinExpress.MSO.ADXRibbonButton btnViewAll;
        public AddinExpress.MSO.ADXRibbonButton btnAddRow;

        public AddinExpress.MSO.ADXRibbonButton btnTop;
        public AddinExpress.MSO.ADXRibbonButton btnRefreshCodes;
        public AddinExpress.MSO.ADXTaskPane ctpNotes;
        public AddinExpress.MSO.ADXTaskPane ctpRedFlags;
        public AddinExpress.MSO.ADXRibbonBox rbCreateJnl;
        public AddinExpress.MSO.ADXTaskPane ctpSupportingDocs;
        public AddinExpress.MSO.ADXRibbonButton btnManageDocs;
        public AddinExpress.MSO.ADXRibbonButton btnAttachFiles;
        public AddinExpress.MSO.ADXRibbonItem not_started;
        public AddinExpress.MSO.ADXRibbonItem in_progress;
        public AddinExpress.MSO.ADXRibbonItem needs_review;
        public AddinExpress.MSO.ADXRibbonItem rework_required;
        public AddinExpress.MSO.ADXRibbonItem level1_review;
        public AddinExpress.MSO.ADXRibbonItem level2_review;
        public AddinExpress.MSO.ADXRibbonButton btnReconciled;
        public AddinExpress.MSO.ADXRibbonButton btnOpenNotes;
        public AddinExpress.MSO.ADXRibbonDropDown ddStatus;
        public AddinExpress.MSO.ADXRibbonButton btnLevel1Review;
        public AddinExpress.MSO.ADXRibbonButton btnLevel2Review;
        public AddinExpress.MSO.ADXRibbonButton btnReworkRequired;
        public AddinExpress.MSO.ADXRibbonItem not_applicable;
        public AddinExpress.MSO.ADXRibbonSplitButton btnSetupOptions;
        public AddinExpress.MSO.ADXRibbonButton btnTrackedChanges;
        public AddinExpress.MSO.ADXRibbonMenu mnuSetup;
        public AddinExpress.MSO.ADXRibbonButton btnSetup;
        private ImageList RibbonImages;
        public AddinExpress.MSO.ADXRibbonDropDown ddJournalType;
        public AddinExpress.MSO.ADXRibbonDropDown ddJournalType2;
        public AddinExpress.MSO.ADXRibbonButton btnNotes;
        private AddinExpress.MSO.ADXRibbonButtonGroup adxRibbonButtonGroup1;
        private AddinExpress.MSO.ADXRibbonItem complete;
        public AddinExpress.MSO.ADXRibbonButton btnComplete;
        public AddinExpress.MSO.ADXRibbonGroup grpSupportingDocs;
        public AddinExpress.MSO.ADXRibbonGroup grpiFirm;
        public AddinExpress.MSO.ADXRibbonButton btnRevokeiFirm;
        public AddinExpress.MSO.ADXRibbonButton btnSynciFirm;
        public AddinExpress.MSO.ADXRibbonDropDown ddiFirmSync;
        public AddinExpress.MSO.ADXRibbonItem autosyncon;
        public AddinExpress.MSO.ADXRibbonItem autosyncoff;
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Add-in Express Automatic Code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddinModule));
            this.LorraRexEvents = new AddinExpress.MSO.ADXExcelAppEvents(this.components);
            this.tabLorraRex = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.grpNavigation = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.btnHome = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.btnB1 = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.btnTop = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRibbonGroup1 = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.btnRollover = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.btnImportGL = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.RibbonImages = new System.Windows.Forms.ImageList(this.components);
            this.btnRefresh = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRibbonButtonGroup1 = new AddinExpress.MSO.ADXRibbonButtonGroup(this.components);
            this.grpiFirm = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.btnRevokeiFirm = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.btnSynciFirm = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.ddiFirmSync = new AddinExpress.MSO.ADXRibbonDropDown(this.components);
            this.autosyncon = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.autosyncoff = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.adxRibbonGroup4 = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.btnHelp = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.btnRedFlags = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.btnNotes = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRibbonSeparator1 = new AddinExpress.MSO.ADXRibbonSeparator(this.components);
            this.adxRibbonGroup2 = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.rbCreateJnl = new AddinExpress.MSO.ADXRibbonBox(this.components);
            this.ddJournalType = new AddinExpress.MSO.ADXRibbonDropDown(this.components);
            this.grossD3 = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.grossD1 = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.netD1 = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.ddJournalType2 = new AddinExpress.MSO.ADXRibbonDropDown(this.components);
            this.D3 = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.D1 = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.btnCreateJournal = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.btnRefreshCodes = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.btnDeleteJournal = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.btnUploadJournal = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.grpSupportingDocs = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.btnAttachFiles = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.btnManageDocs = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.btnViewAll = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.grpSheetStatus = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.ddStatus = new AddinExpress.MSO.ADXRibbonDropDown(this.components);
            this.not_started = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.in_progress = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.needs_review = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.rework_required = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.level1_review = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.level2_review = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.complete = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.not_applicable = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.btnReconciled = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.btnOpenNotes = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.grpReviewer = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.btnReworkRequired = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.btnLevel1Review = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.btnLevel2Review = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.btnComplete = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRibbonGroup3 = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.btnPrintAll = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.btnAddRow = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.btnSetupOptions = new AddinExpress.MSO.ADXRibbonSplitButton(this.components);
            this.mnuSetup = new AddinExpress.MSO.ADXRibbonMenu(this.components);
            this.btnSetup = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.btnTrackedChanges = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.grpLicence = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.btnActivate = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.btnDeactivate = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.btnUpdateAddin = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRibbonButton1 = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.ctpNotes = new AddinExpress.MSO.ADXTaskPane(this.components);
            this.ctpRedFlags = new AddinExpress.MSO.ADXTaskPane(this.components);
            this.ctpSupportingDocs = new AddinExpress.MSO.ADXTaskPane(this.components);
            this.adxRibbonGroup6 = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            // 
            // LorraRexEvents
            // 
            this.LorraRexEvents.WorkbookActivate += new AddinExpress.MSO.ADXHostActiveObject_EventHandler(this.LorraRexEvents_WorkbookActivate);
            this.LorraRexEvents.WindowDeactivate += new AddinExpress.MSO.ADXHostWindow_EventHandler(this.LorraRexEvents_WindowDeactivate);
            // 
            // tabLorraRex
            // 
            this.tabLorraRex.Caption = "MELRILIX Workpapers";
            this.tabLorraRex.Controls.Add(this.grpNavigation);
            this.tabLorraRex.Controls.Add(this.adxRibbonGroup1);
            this.tabLorraRex.Controls.Add(this.grpiFirm);
            this.tabLorraRex.Controls.Add(this.adxRibbonGroup4);
            this.tabLorraRex.Controls.Add(this.adxRibbonGroup2);
            this.tabLorraRex.Controls.Add(this.grpSupportingDocs);
            this.tabLorraRex.Controls.Add(this.grpSheetStatus);
            this.tabLorraRex.Controls.Add(this.grpReviewer);
            this.tabLorraRex.Controls.Add(this.adxRibbonGroup3);
            this.tabLorraRex.Controls.Add(this.grpLicence);
            this.tabLorraRex.Id = "adxRibbonTab_61416ffb7c814aa9bd24a8cfd5e29c41";
            this.tabLorraRex.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.tabLorraRex.Visible = false;
            // 
            // grpNavigation
            // 
            this.grpNavigation.AutoScale = true;
            this.grpNavigation.Caption = "Navigate";
            this.grpNavigation.Controls.Add(this.btnHome);
            this.grpNavigation.Controls.Add(this.btnB1);
            this.grpNavigation.Controls.Add(this.btnTop);
            this.grpNavigation.Glyph = ((object)(resources.GetObject("grpNavigation.Glyph")));
            this.grpNavigation.Id = "adxRibbonGroup_ddc8b393caaf499fb214c01cfd736959";
            this.grpNavigation.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.grpNavigation.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            // 
            // btnHome
            // 
            this.btnHome.Caption = "Home";
            this.btnHome.Enabled = false;
            this.btnHome.Id = "btnHome";
            this.btnHome.ImageMso = "BlogHomePage";
            this.btnHome.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnHome.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.btnHome.ScreenTip = "Go to Workbench";
            this.btnHome.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            // 
            // btnB1
            // 
            this.btnB1.Caption = "B1";
            this.btnB1.Enabled = false;
            this.btnB1.Id = "btnB1";
            this.btnB1.ImageMso = "CreateFormSplitForm";
            this.btnB1.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnB1.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.btnB1.ScreenTip = "Go to B1";
            this.btnB1.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            // 
            // btnTop
            // 
            this.btnTop.Caption = "Back to Top";
            this.btnTop.Enabled = false;
            this.btnTop.Id = "btnTop";
            this.btnTop.ImageMso = "FileCheckIn";
            this.btnTop.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnTop.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.btnTop.ScreenTip = "Go back to cell A1";
            this.btnTop.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            // 
            // adxRibbonGroup1
            // 
            this.adxRibbonGroup1.AutoScale = true;
            this.adxRibbonGroup1.Caption = "Import Client Data";
            this.adxRibbonGroup1.Controls.Add(this.btnRollover);
            this.adxRibbonGroup1.Controls.Add(this.btnImportGL);
            this.adxRibbonGroup1.Controls.Add(this.btnRefresh);
            this.adxRibbonGroup1.Controls.Add(this.adxRibbonButtonGroup1);
            this.adxRibbonGroup1.Glyph = ((object)(resources.GetObject("adxRibbonGroup1.Glyph")));
            this.adxRibbonGroup1.Id = "adxRibbonGroup_b40978a6f0ec4841a1a07a6b04866ad5";
            this.adxRibbonGroup1.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonGroup1.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            // 
            // btnRollover
            // 
            this.btnRollover.Caption = "Roll Forward";
            this.btnRollover.Enabled = false;
            this.btnRollover.Id = "btnRollover";
            this.btnRollover.ImageMso = "RecoverInviteToMeeting";
            this.btnRollover.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnRollover.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.btnRollover.ScreenTip = "Import opening values and header information from last year’s workpapers into thi" +
    "s year’s worksheets";
            this.btnRollover.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            // 
            // btnImportGL
            // 
            this.btnImportGL.Caption = "Import GL Data";
            this.btnImportGL.Enabled = false;
            this.btnImportGL.Id = "btnImportGL";
            this.btnImportGL.Image = 14;
            this.btnImportGL.ImageList = this.RibbonImages;
            this.btnImportGL.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnImportGL.ParseMsoXmlTypeAs = AddinExpress.MSO.ADXParseMsoXmlTypeAs.pxtControl;
            this.btnImportGL.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.btnImportGL.ScreenTip = "Import chart of accounts and GL balances";
            this.btnImportGL.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            // 
            // RibbonImages
            // 
            this.RibbonImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("RibbonImages.ImageStream")));
            this.RibbonImages.TransparentColor = System.Drawing.Color.Transparent;
            this.RibbonImages.Images.SetKeyName(0, "UpdateArrowlrg.png");
            this.RibbonImages.Images.SetKeyName(1, "UpdateArrow2lrg.png");
            this.RibbonImages.Images.SetKeyName(2, "eye_big.png");
            this.RibbonImages.Images.SetKeyName(3, "paper-clip_big.png");
            this.RibbonImages.Images.SetKeyName(4, "tick.png");
            this.RibbonImages.Images.SetKeyName(5, "cross.png");
            this.RibbonImages.Images.SetKeyName(6, "PartnerTick.png");
            this.RibbonImages.Images.SetKeyName(7, "rewind.png");
            this.RibbonImages.Images.SetKeyName(8, "ManagerTick.png");
            this.RibbonImages.Images.SetKeyName(9, "question.png");
            this.RibbonImages.Images.SetKeyName(10, "settings.png");
            this.RibbonImages.Images.SetKeyName(11, "loupe.png");
            this.RibbonImages.Images.SetKeyName(12, "circlewithdiagonallineinside.png");
            this.RibbonImages.Images.SetKeyName(13, "RedCircleCross.png");
            this.RibbonImages.Images.SetKeyName(14, "import.png");
            this.RibbonImages.Images.SetKeyName(15, "upload.png");
            this.RibbonImages.Images.SetKeyName(16, "ManagerTick.png");
            this.RibbonImages.Images.SetKeyName(17, "PartnerTick.png");
            this.RibbonImages.Images.SetKeyName(18, "CompleteTick.png");
            // 
            // btnRefresh
            // 
            this.btnRefresh.Caption = "Refresh GL Data";
            this.btnRefresh.Enabled = false;
            this.btnRefresh.Id = "btnRefresh";
            this.btnRefresh.ImageMso = "RecurrenceEdit";
            this.btnRefresh.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnRefresh.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.btnRefresh.ScreenTip = "Refresh client GL data";
            this.btnRefresh.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            // 
            // adxRibbonButtonGroup1
            // 
            this.adxRibbonButtonGroup1.Id = "adxRibbonButtonGroup_6108ecd6e34643d89ef1548f8a0a09f2";
            this.adxRibbonButtonGroup1.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            // 
            // grpiFirm
            //
            this.grpiFirm.Caption = "iFirm";
            this.grpiFirm.Controls.Add(this.btnRevokeiFirm);
            this.grpiFirm.Controls.Add(this.btnSynciFirm);
            this.grpiFirm.Controls.Add(this.ddiFirmSync);
            this.grpiFirm.Id = "iFirm";
            this.grpiFirm.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.grpiFirm.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            // 
            // btnRevokeiFirm
            // 
            this.btnRevokeiFirm.Caption = "Revoke access";
            this.btnRevokeiFirm.Id = "btnRevokeiFirm";
            this.btnRevokeiFirm.ImageMso = "CancelRequest";
            this.btnRevokeiFirm.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnRevokeiFirm.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.btnRevokeiFirm.ScreenTip = "Revoke access to iFirm for this client";
            // 
            // btnSynciFirm
            // 
            this.btnSynciFirm.Caption = "Sync";
            this.btnSynciFirm.Id = "btnSynciFirm";
            this.btnSynciFirm.ImageMso = "SynchronizeHtml";
            this.btnSynciFirm.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnSynciFirm.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.btnSynciFirm.ScreenTip = "Sync document status with iFirm workpapers review board";
            // 
            // ddiFirmSync
            // 
            this.ddiFirmSync.Caption = " ";
            this.ddiFirmSync.Id = "ddiFirmSync";
            this.ddiFirmSync.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.ddiFirmSync.Items.Add(this.autosyncon);
            this.ddiFirmSync.Items.Add(this.autosyncoff);
            this.ddiFirmSync.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.ddiFirmSync.SelectedItemId = "autosyncon";
            this.ddiFirmSync.ShowCaption = false;
            // 
            // autosyncon
            // 
            this.autosyncon.Caption = "Autosync on";
            this.autosyncon.Id = "autosyncon";
            this.autosyncon.ImageTransparentColor = System.Drawing.Color.Transparent;
            // 
            // autosyncoff
            // 
            this.autosyncoff.Caption = "Autosync off";
            this.autosyncoff.Id = "autosyncoff";
            this.autosyncoff.ImageTransparentColor = System.Drawing.Color.Transparent;
            // 
            // adxRibbonGroup4
            // 
            this.adxRibbonGroup4.AutoScale = true;
            this.adxRibbonGroup4.Caption = "Resources";
            this.adxRibbonGroup4.Controls.Add(this.btnHelp);
            this.adxRibbonGroup4.Controls.Add(this.btnRedFlags);
            this.adxRibbonGroup4.Controls.Add(this.btnNotes);
            this.adxRibbonGroup4.Controls.Add(this.adxRibbonSeparator1);
            this.adxRibbonGroup4.Glyph = ((object)(resources.GetObject("adxRibbonGroup4.Glyph")));
            this.adxRibbonGroup4.Id = "adxRibbonGroup_d4dbb8cf763648aabbcac368f347275d";
            this.adxRibbonGroup4.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonGroup4.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            // 
            // btnHelp
            // 
            this.btnHelp.Caption = "Help";
            this.btnHelp.Id = "btnHelp";
            this.btnHelp.ImageMso = "TentativeAcceptInvitation";
            this.btnHelp.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnHelp.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.btnHelp.ScreenTip = "Get help using MELRILIX Workpapers";
            this.btnHelp.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            // 
            // btnRedFlags
            // 
            this.btnRedFlags.Caption = "Validation Points";
            this.btnRedFlags.Enabled = false;
            this.btnRedFlags.Id = "btnRedFlags";
            this.btnRedFlags.ImageMso = "HighImportance";
            this.btnRedFlags.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnRedFlags.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.btnRedFlags.ScreenTip = "Have you considered these important points when preparing this workpaper?";
            this.btnRedFlags.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.btnRedFlags.ToggleButton = true;
            // 
            // btnNotes
            // 
            this.btnNotes.Caption = "Notes";
            this.btnNotes.Enabled = false;
            this.btnNotes.Id = "btnNotes";
            this.btnNotes.ImageMso = "ExchangeFolder";
            this.btnNotes.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnNotes.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.btnNotes.ScreenTip = "Add a note about this workpaper";
            this.btnNotes.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.btnNotes.ToggleButton = true;
            // 
            // adxRibbonSeparator1
            // 
            this.adxRibbonSeparator1.Id = "adxRibbonSeparator_54a59e7905484a34a52bd5cf37587586";
            this.adxRibbonSeparator1.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            // 
            // adxRibbonGroup2
            // 
            this.adxRibbonGroup2.AutoScale = true;
            this.adxRibbonGroup2.Caption = "Journals";
            this.adxRibbonGroup2.Controls.Add(this.rbCreateJnl);
            this.adxRibbonGroup2.Controls.Add(this.btnRefreshCodes);
            this.adxRibbonGroup2.Controls.Add(this.btnDeleteJournal);
            this.adxRibbonGroup2.Controls.Add(this.btnUploadJournal);
            this.adxRibbonGroup2.Glyph = ((object)(resources.GetObject("adxRibbonGroup2.Glyph")));
            this.adxRibbonGroup2.Id = "Journals";
            this.adxRibbonGroup2.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonGroup2.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            // 
            // rbCreateJnl
            // 
            this.rbCreateJnl.BoxStyle = AddinExpress.MSO.ADXRibbonXBoxStyle.Horizontal;
            this.rbCreateJnl.Controls.Add(this.ddJournalType);
            this.rbCreateJnl.Controls.Add(this.ddJournalType2);
            this.rbCreateJnl.Controls.Add(this.btnCreateJournal);
            this.rbCreateJnl.Id = "rbCreateJnl";
            this.rbCreateJnl.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            // 
            // ddJournalType
            // 
            this.ddJournalType.Enabled = false;
            this.ddJournalType.Id = "ddJournalType";
            this.ddJournalType.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.ddJournalType.Items.Add(this.grossD3);
            this.ddJournalType.Items.Add(this.grossD1);
            this.ddJournalType.Items.Add(this.netD1);
            this.ddJournalType.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.ddJournalType.SelectedItemId = "grossD3";
            this.ddJournalType.ShowCaption = false;
            // 
            // grossD3
            // 
            this.grossD3.Caption = "Gross to D3";
            this.grossD3.Id = "grossD3";
            this.grossD3.ImageTransparentColor = System.Drawing.Color.Transparent;
            // 
            // grossD1
            // 
            this.grossD1.Caption = "Gross to D1";
            this.grossD1.Id = "grossD1";
            this.grossD1.ImageTransparentColor = System.Drawing.Color.Transparent;
            // 
            // netD1
            // 
            this.netD1.Caption = "Net to D1";
            this.netD1.Id = "netD1";
            this.netD1.ImageTransparentColor = System.Drawing.Color.Transparent;
            // 
            // ddJournalType2
            // 
            this.ddJournalType2.Caption = " ";
            this.ddJournalType2.Enabled = false;
            this.ddJournalType2.Id = "ddJournalType2";
            this.ddJournalType2.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.ddJournalType2.Items.Add(this.D3);
            this.ddJournalType2.Items.Add(this.D1);
            this.ddJournalType2.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.ddJournalType2.SelectedItemId = "D3";
            this.ddJournalType2.ShowCaption = false;
            this.ddJournalType2.Visible = false;
            // 
            // D3
            // 
            this.D3.Caption = "D3";
            this.D3.Id = "D3";
            this.D3.ImageTransparentColor = System.Drawing.Color.Transparent;
            // 
            // D1
            // 
            this.D1.Caption = "D1";
            this.D1.Id = "D1";
            this.D1.ImageTransparentColor = System.Drawing.Color.Transparent;
            // 
            // btnCreateJournal
            // 
            this.btnCreateJournal.Caption = "Create Journal";
            this.btnCreateJournal.Enabled = false;
            this.btnCreateJournal.Id = "btnCreateJournal";
            this.btnCreateJournal.ImageMso = "ExportSharePointList";
            this.btnCreateJournal.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnCreateJournal.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.btnCreateJournal.ScreenTip = "Automatically create journal using codes referenced from this worksheet and the S" +
    "etup sheet";
            // 
            // btnRefreshCodes
            // 
            this.btnRefreshCodes.Caption = "Refresh Codes";
            this.btnRefreshCodes.Enabled = false;
            this.btnRefreshCodes.Id = "btnRefreshCodes";
            this.btnRefreshCodes.ImageMso = "TableSharePointListsRefreshList";
            this.btnRefreshCodes.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnRefreshCodes.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.btnRefreshCodes.ScreenTip = "Automatically re-enter each code in code column.  Useful for after pasting in jour" +
    "nals where formulas aren't generated for all journals normally.";
            // 
            // btnDeleteJournal
            // 
            this.btnDeleteJournal.Caption = "Delete Journal";
            this.btnDeleteJournal.Enabled = false;
            this.btnDeleteJournal.Id = "btnDeleteJournal";
            this.btnDeleteJournal.ImageMso = "RecordsDeleteRecord";
            this.btnDeleteJournal.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnDeleteJournal.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.btnDeleteJournal.ScreenTip = "Conditionally delete journal rows OR format selected journal as deleted";

            // 
            // btnUploadJournal
            // 
            this.btnUploadJournal.Caption = "Upload Journal";
            this.btnUploadJournal.Enabled = false;
            this.btnUploadJournal.Id = "btnUploadJournal";
            this.btnUploadJournal.Image = 15;
            this.btnUploadJournal.ImageList = this.RibbonImages;
            this.btnUploadJournal.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnUploadJournal.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.btnUploadJournal.ScreenTip = "Upload journals to a CSV file";
            // 
            // grpSupportingDocs
            // 
            this.grpSupportingDocs.AutoScale = true;
            this.grpSupportingDocs.Caption = "Supporting Docs";
            this.grpSupportingDocs.Controls.Add(this.btnAttachFiles);
            this.grpSupportingDocs.Controls.Add(this.btnManageDocs);
            this.grpSupportingDocs.Controls.Add(this.btnViewAll);
            this.grpSupportingDocs.Glyph = ((object)(resources.GetObject("grpSupportingDocs.Glyph")));
            this.grpSupportingDocs.Id = "adxRibbonGroup_950711c3c8144c56a0f7152507d95e11";
            this.grpSupportingDocs.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.grpSupportingDocs.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            // 
            // btnAttachFiles
            // 
            this.btnAttachFiles.Caption = "Attach File(s)";
            this.btnAttachFiles.Enabled = false;
            this.btnAttachFiles.Id = "btnAttachFiles";
            this.btnAttachFiles.Image = 3;
            this.btnAttachFiles.ImageList = this.RibbonImages;
            this.btnAttachFiles.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnAttachFiles.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.btnAttachFiles.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            // 
            // btnManageDocs
            // 
            this.btnManageDocs.Caption = "Manage Docs";
            this.btnManageDocs.Enabled = false;
            this.btnManageDocs.Id = "btnManageDocs";
            this.btnManageDocs.ImageMso = "MenuOpenAppointment";
            this.btnManageDocs.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnManageDocs.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.btnManageDocs.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.btnManageDocs.ToggleButton = true;
            // 
            // btnViewAll
            // 
            this.btnViewAll.Caption = "Quick View";
            this.btnViewAll.Enabled = false;
            this.btnViewAll.Id = "btnViewAll";
            this.btnViewAll.Image = 2;
            this.btnViewAll.ImageList = this.RibbonImages;
            this.btnViewAll.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnViewAll.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.btnViewAll.ScreenTip = "Open all supporting docs for this worksheet";
            this.btnViewAll.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            // 
            // grpSheetStatus
            // 
            this.grpSheetStatus.Caption = "Sheet Status";
            this.grpSheetStatus.Controls.Add(this.ddStatus);
            this.grpSheetStatus.Controls.Add(this.btnReconciled);
            this.grpSheetStatus.Controls.Add(this.btnOpenNotes);
            this.grpSheetStatus.Id = "adxRibbonGroup_37e91f5cf83049bb88b0fc460b50dee0";
            this.grpSheetStatus.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.grpSheetStatus.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            // 
            // ddStatus
            // 
            this.ddStatus.Caption = "Status";
            this.ddStatus.Enabled = false;
            this.ddStatus.Id = "ddStatus";
            this.ddStatus.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.ddStatus.Items.Add(this.not_started);
            this.ddStatus.Items.Add(this.in_progress);
            this.ddStatus.Items.Add(this.needs_review);
            this.ddStatus.Items.Add(this.rework_required);
            this.ddStatus.Items.Add(this.level1_review);
            this.ddStatus.Items.Add(this.level2_review);
            this.ddStatus.Items.Add(this.complete);
            this.ddStatus.Items.Add(this.not_applicable);
            this.ddStatus.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.ddStatus.SelectedItemId = "not_started";
            // 
            // not_started
            // 
            this.not_started.Caption = "Not started";
            this.not_started.Id = "not_started";
            this.not_started.ImageList = this.RibbonImages;
            this.not_started.ImageTransparentColor = System.Drawing.Color.Transparent;
            // 
            // in_progress
            // 
            this.in_progress.Caption = "In progress";
            this.in_progress.Id = "in_progress";
            this.in_progress.ImageList = this.RibbonImages;
            this.in_progress.ImageTransparentColor = System.Drawing.Color.Transparent;
            // 
            // needs_review
            // 
            this.needs_review.Caption = "Needs review";
            this.needs_review.Id = "needs_review";
            this.needs_review.ImageList = this.RibbonImages;
            this.needs_review.ImageTransparentColor = System.Drawing.Color.Transparent;
            // 
            // rework_required
            // 
            this.rework_required.Caption = "Rework required";
            this.rework_required.Id = "rework_required";
            this.rework_required.ImageTransparentColor = System.Drawing.Color.Transparent;
            // 
            // level1_review
            // 
            this.level1_review.Caption = "Level 1 review";
            this.level1_review.Id = "level1_review";
            this.level1_review.ImageTransparentColor = System.Drawing.Color.Transparent;
            // 
            // level2_review
            // 
            this.level2_review.Caption = "Level 2 review";
            this.level2_review.Id = "level2_review";
            this.level2_review.ImageTransparentColor = System.Drawing.Color.Transparent;
            // 
            // complete
            // 
            this.complete.Caption = "Complete";
            this.complete.Id = "complete";
            this.complete.ImageTransparentColor = System.Drawing.Color.Transparent;
            // 
            // not_applicable
            // 
            this.not_applicable.Caption = " ";
            this.not_applicable.Id = "not_applicable";
            this.not_applicable.ImageTransparentColor = System.Drawing.Color.Transparent;
            // 
            // btnReconciled
            // 
            this.btnReconciled.Caption = "Reconciled?";
            this.btnReconciled.Enabled = false;
            this.btnReconciled.Id = "btnReconciled";
            this.btnReconciled.Image = 5;
            this.btnReconciled.ImageList = this.RibbonImages;
            this.btnReconciled.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnReconciled.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            // 
            // btnOpenNotes
            // 
            this.btnOpenNotes.Caption = "Unresolved Queries";
            this.btnOpenNotes.Enabled = false;
            this.btnOpenNotes.Id = "btnOpenNotes";
            this.btnOpenNotes.Image = 9;
            this.btnOpenNotes.ImageList = this.RibbonImages;
            this.btnOpenNotes.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnOpenNotes.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            // 
            // grpReviewer
            // 
            this.grpReviewer.AutoScale = true;
            this.grpReviewer.Caption = "Reviewer";
            this.grpReviewer.Controls.Add(this.btnReworkRequired);
            this.grpReviewer.Controls.Add(this.btnLevel1Review);
            this.grpReviewer.Controls.Add(this.btnLevel2Review);
            this.grpReviewer.Controls.Add(this.btnComplete);
            this.grpReviewer.Glyph = ((object)(resources.GetObject("grpReviewer.Glyph")));
            this.grpReviewer.Id = "adxRibbonGroup_cd6cc92f5d6545cf9caac820e3fc0f94";
            this.grpReviewer.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.grpReviewer.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            // 
            // btnReworkRequired
            // 
            this.btnReworkRequired.Caption = "Rework";
            this.btnReworkRequired.Enabled = false;
            this.btnReworkRequired.Id = "btnReworkRequired";
            this.btnReworkRequired.Image = 7;
            this.btnReworkRequired.ImageList = this.RibbonImages;
            this.btnReworkRequired.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnReworkRequired.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.btnReworkRequired.ScreenTip = "Rework required";
            this.btnReworkRequired.ToggleButton = true;
            // 
            // btnLevel1Review
            // 
            this.btnLevel1Review.Caption = "Level 1";
            this.btnLevel1Review.Enabled = false;
            this.btnLevel1Review.Id = "btnLevel1Review";
            this.btnLevel1Review.Image = 16;
            this.btnLevel1Review.ImageList = this.RibbonImages;
            this.btnLevel1Review.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnLevel1Review.Pressed = true;
            this.btnLevel1Review.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.btnLevel1Review.ScreenTip = "Level 1 review";
            this.btnLevel1Review.ToggleButton = true;
            // 
            // btnLevel2Review
            // 
            this.btnLevel2Review.Caption = "Level 2";
            this.btnLevel2Review.Enabled = false;
            this.btnLevel2Review.Id = "btnLevel2Review";
            this.btnLevel2Review.Image = 17;
            this.btnLevel2Review.ImageList = this.RibbonImages;
            this.btnLevel2Review.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnLevel2Review.ParseMsoXmlTypeAs = AddinExpress.MSO.ADXParseMsoXmlTypeAs.pxtControl;
            this.btnLevel2Review.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.btnLevel2Review.ScreenTip = "Level 2 review";
            this.btnLevel2Review.ToggleButton = true;
            // 
            // btnComplete
            // 
            this.btnComplete.Caption = "Complete";
            this.btnComplete.Enabled = false;
            this.btnComplete.Id = "btnComplete";
            this.btnComplete.Image = 18;
            this.btnComplete.ImageList = this.RibbonImages;
            this.btnComplete.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnComplete.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.btnComplete.ScreenTip = "Complete";
            this.btnComplete.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.btnComplete.ToggleButton = true;
            // 
            // adxRibbonGroup3
            // 
            this.adxRibbonGroup3.AutoScale = true;
            this.adxRibbonGroup3.Caption = "General *";
            this.adxRibbonGroup3.Controls.Add(this.btnPrintAll);
            this.adxRibbonGroup3.Controls.Add(this.btnAddRow);
            this.adxRibbonGroup3.Controls.Add(this.btnSetupOptions);
            this.adxRibbonGroup3.Glyph = ((object)(resources.GetObject("adxRibbonGroup3.Glyph")));
            this.adxRibbonGroup3.Id = "adxRibbonGroup_645e3d78b4e741988014b693f91addc4";
            this.adxRibbonGroup3.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonGroup3.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            // 
            // btnPrintAll
            // 
            this.btnPrintAll.Caption = "Print All Sheets";
            this.btnPrintAll.Enabled = false;
            this.btnPrintAll.Id = "btnPrintAll";
            this.btnPrintAll.ImageMso = "FilePrintQuick";
            this.btnPrintAll.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnPrintAll.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.btnPrintAll.ScreenTip = "Print all visible worksheets";
            this.btnPrintAll.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            // 
            // btnAddRow
            // 
            this.btnAddRow.Caption = "Add Row";
            this.btnAddRow.Enabled = false;
            this.btnAddRow.Id = "btnAddRow";
            this.btnAddRow.ImageMso = "TableRowsInsertBelowWord";
            this.btnAddRow.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnAddRow.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.btnAddRow.ScreenTip = "Add new row to the bottom of this section";
            this.btnAddRow.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            // 
            // btnSetupOptions
            // 
            this.btnSetupOptions.Caption = "Setup";
            this.btnSetupOptions.Controls.Add(this.mnuSetup);
            this.btnSetupOptions.Id = "btnSetupOptions";
            this.btnSetupOptions.Image = 10;
            this.btnSetupOptions.ImageList = this.RibbonImages;
            this.btnSetupOptions.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnSetupOptions.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.btnSetupOptions.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            // 
            // mnuSetup
            // 
            this.mnuSetup.Caption = "Options";
            this.mnuSetup.Controls.Add(this.btnSetup);
            this.mnuSetup.Controls.Add(this.btnTrackedChanges);
            this.mnuSetup.Id = "mnuSetup";
            this.mnuSetup.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.mnuSetup.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.mnuSetup.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            // btnSetup
            // 
            this.btnSetup.Caption = "View Setup";
            this.btnSetup.Id = "btnSetup";
            this.btnSetup.Image = 10;
            this.btnSetup.ImageList = this.RibbonImages;
            this.btnSetup.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnSetup.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.btnSetup.ScreenTip = "Show / hide Setup sheet";
            this.btnSetup.ToggleButton = true;
            this.btnSetup.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.btnSetup_OnClick);
            // 
            // btnTrackedChanges
            // 
            this.btnTrackedChanges.Caption = "View Tracked Changes";
            this.btnTrackedChanges.Id = "btnTrackedChanges";
            this.btnTrackedChanges.Image = 11;
            this.btnTrackedChanges.ImageList = this.RibbonImages;
            this.btnTrackedChanges.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnTrackedChanges.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.btnTrackedChanges.ScreenTip = "Show / hide Tracked Changes sheet";
            this.btnTrackedChanges.ToggleButton = true;
            // 
            // grpLicence
            // 
            this.grpLicence.AutoScale = true;
            this.grpLicence.Caption = "Add-in";
            this.grpLicence.Controls.Add(this.btnActivate);
            this.grpLicence.Controls.Add(this.btnDeactivate);
            this.grpLicence.Controls.Add(this.btnUpdateAddin);
            this.grpLicence.Glyph = ((object)(resources.GetObject("grpLicence.Glyph")));
            this.grpLicence.Id = "Activation";
            this.grpLicence.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.grpLicence.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            // 
            // btnActivate
            // 
            this.btnActivate.Caption = "Activate";
            this.btnActivate.Id = "btnActivate";
            this.btnActivate.ImageMso = "DistributionListAddNewMember";
            this.btnActivate.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnActivate.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.btnActivate.ScreenTip = "Activate MELRILIX Workpapers for this user";
            this.btnActivate.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            // 
            // btnDeactivate
            // 
            this.btnDeactivate.Caption = "Deactivate";
            this.btnDeactivate.Enabled = false;
            this.btnDeactivate.Id = "btnDeactivate";
            this.btnDeactivate.ImageMso = "DistributionListRemoveMember";
            this.btnDeactivate.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnDeactivate.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.btnDeactivate.ScreenTip = "Deactivate MELRILIX Workpapers for this user";
            this.btnDeactivate.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            // 
            // btnUpdateAddin
            // 
            this.btnUpdateAddin.Caption = "Update Available";
            this.btnUpdateAddin.Enabled = false;
            this.btnUpdateAddin.Id = "adxRibbonButton_0b7c6867afd547adb0c3aab00f22e6ac";
            this.btnUpdateAddin.Image = 0;
            this.btnUpdateAddin.ImageList = this.RibbonImages;
            this.btnUpdateAddin.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnUpdateAddin.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.btnUpdateAddin.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            // 
            // adxRibbonButton1
            // 
            this.adxRibbonButton1.Id = "adxRibbonButton_ac653ed7d9a44c42b4cb45d1ee9fb769";
            this.adxRibbonButton1.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonButton1.Ribbons = ((AddinExpress.MSO.ADXRibbons)(63895502851L));
            // 
            // ctpNotes
            // 
            this.ctpNotes.ControlProgID = "LorraRex.ucNotes";
            this.ctpNotes.Title = " ";
            this.ctpNotes.Visible = false;
            this.ctpNotes.Width = 500;
            // 
            // ctpRedFlags
            // 
            this.ctpRedFlags.ControlProgID = "LorraRex.ucRedFlags";
            this.ctpRedFlags.Title = " ";
            this.ctpRedFlags.Visible = false;
            this.ctpRedFlags.Width = 500;
            // 
            // ctpSupportingDocs
            // 
            this.ctpSupportingDocs.ControlProgID = "LorraRex.ucSupportingDocs";
            this.ctpSupportingDocs.Title = " ";
            this.ctpSupportingDocs.Visible = false;
            this.ctpSupportingDocs.Width = 500;
            // 
            // adxRibbonGroup6
            // 
            this.adxRibbonGroup6.Caption = "Reviewer Status";
            this.adxRibbonGroup6.Id = "adxRibbonGroup_942161630d4d4aa6a41576edf5b4c93e";
            this.adxRibbonGroup6.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonGroup6.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            // 
            // AddinModule
            // 
            this.AddinName = "LorraRex";
            this.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaExcel;
            this.TaskPanes.Add(this.ctpNotes);
            this.TaskPanes.Add(this.ctpRedFlags);
            this.TaskPanes.Add(this.ctpSupportingDocs);
            this.AddinInitialize += new AddinExpress.MSO.ADXEvents_EventHandler(this.AddinModule_AddinInitialize);
            this.AddinFinalize += new AddinExpress.MSO.ADXEvents_EventHandler(this.AddinModule_AddinFinalize);
            this.OnError += new AddinExpress.MSO.ADXError_EventHandler(this.AddinModule_OnError);

        }

        #endregion

        private ADXRibbonGroup grpLicence;
        private ADXRibbonGroup adxRibbonGroup1;
        private ADXRibbonGroup adxRibbonGroup2;
        private ADXRibbonButton adxRibbonButton1;
        private ADXRibbonGroup adxRibbonGroup3;
        private ADXRibbonGroup grpSheetStatus;
        private ADXRibbonGroup grpReviewer;
        private ADXRibbonGroup adxRibbonGroup4;
        private ADXRibbonGroup grpNavigation;
        private ADXRibbonItem grossD3;
        private ADXRibbonItem grossD1;
        private ADXRibbonItem netD1;
        private ADXRibbonItem D3;
        private ADXRibbonItem D1;
        private ADXRibbonSeparator adxRibbonSeparator1;
        private ADXRibbonGroup adxRibbonGroup6;
    }
}
