using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraNavBar;
using ECMCommander.Forms;
using ECMCommander.UI;
using Belveza.Runtime.InteropServices.MAPI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ECMCommander.Forms
{
    public partial class FormCommander : DevExpress.XtraBars.Ribbon.RibbonForm
    {
        /// <summary>
        /// Designer-generated layout; ISupportInitialize BeginInit/EndInit and Suspend/ResumeLayout
        /// pairs must stay matched around all property setup.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormCommander));
            DevExpress.XtraBars.Ribbon.GalleryItemGroup galleryItemGroup1 = new DevExpress.XtraBars.Ribbon.GalleryItemGroup();
            this.panelMain = new DevExpress.XtraEditors.PanelControl();
            this.downloadProgressControl1 = new ECMCommander.UI.DownloadProgressControl();
            this.pvcWeb = new ECMCommander.UI.Preview.PreviewWebControl();
            this.standaloneBarDockControl1 = new DevExpress.XtraBars.StandaloneBarDockControl();
            this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
            this.barViewer = new DevExpress.XtraBars.Bar();
            this.barPH1 = new DevExpress.XtraBars.BarStaticItem();
            this.barPH2 = new DevExpress.XtraBars.BarStaticItem();
            this.viewerBarDockCtl = new DevExpress.XtraBars.StandaloneBarDockControl();
            this.bar1 = new DevExpress.XtraBars.Bar();
            this.miVersions = new DevExpress.XtraBars.BarSubItem();
            this.lblVersionComment = new DevExpress.XtraBars.BarStaticItem();
            this.lblVersionInfo = new DevExpress.XtraBars.BarStaticItem();
            this.lblSize = new DevExpress.XtraBars.BarStaticItem();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.ilToolbar = new System.Windows.Forms.ImageList(this.components);
            this.miFile = new DevExpress.XtraBars.BarSubItem();
            this.miFileExport = new DevExpress.XtraBars.BarButtonItem();
            this.miFileExit = new DevExpress.XtraBars.BarButtonItem();
            this.miExtras = new DevExpress.XtraBars.BarSubItem();
            this.miExtrasSkins = new DevExpress.XtraBars.BarSubItem();
            this.miHelp = new DevExpress.XtraBars.BarSubItem();
            this.miHelpAbout = new DevExpress.XtraBars.BarButtonItem();
            this.barLargeButtonItem1 = new DevExpress.XtraBars.BarLargeButtonItem();
            this.barButtonItem5 = new DevExpress.XtraBars.BarButtonItem();
            this.barStaticItem3 = new DevExpress.XtraBars.BarStaticItem();
            this.barStaticItem4 = new DevExpress.XtraBars.BarStaticItem();
            this.barStaticItem5 = new DevExpress.XtraBars.BarStaticItem();
            this.miAdministration = new DevExpress.XtraBars.BarSubItem();
            this.miAdministrationManager = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem1 = new DevExpress.XtraBars.BarButtonItem();
            this.barStaticItem6 = new DevExpress.XtraBars.BarStaticItem();
            this.barStaticItem1 = new DevExpress.XtraBars.BarStaticItem();
            this.repositoryItemSpinEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            this.repositoryItemProgressBar1 = new DevExpress.XtraEditors.Repository.RepositoryItemProgressBar();
            this.splitHtmlPreview = new DevExpress.XtraEditors.SplitterControl();
            this.pvcImage = new ECMCommander.UI.Preview.PreviewImageControl();
            this.pvcVideo = new ECMCommander.UI.Preview.PreviewVideoControl();
            this.panelTop = new System.Windows.Forms.Panel();
            this.kwSummary = new ECMCommander.Controls.KeywordingSummaryControl();
            this.pvcText = new ECMCommander.UI.Preview.PreviewTextControl();
            this.noteControl1 = new ECMCommander.Controls.NoteControl();
            this.pvcEmail = new ECMCommander.UI.Preview.PreviewEmailControl();
            this.pvControl = new ECMCommander.UI.Preview.PreviewHandlerControl();
            this.panelLeft = new System.Windows.Forms.Panel();
            this.nbMain = new DevExpress.XtraNavBar.NavBarControl();
            this.grpArchive = new DevExpress.XtraNavBar.NavBarGroup();
            this.navBarGroupControlContainer1 = new DevExpress.XtraNavBar.NavBarGroupControlContainer();
            this.panelArchive = new System.Windows.Forms.Panel();
            this.arcTree = new ECMCommander.UI.ArchiveTreeNew();
            this.navBarGroupControlContainer2 = new DevExpress.XtraNavBar.NavBarGroupControlContainer();
            this.panelClipboard = new System.Windows.Forms.Panel();
            this.clipboard = new ECMCommander.UI.ArchiveTree();
            this.navBarGroupControlContainer3 = new DevExpress.XtraNavBar.NavBarGroupControlContainer();
            this.postboxControl1 = new ECMCommander.Controls.PostboxControl();
            this.navBarGroupControlContainer4 = new DevExpress.XtraNavBar.NavBarGroupControlContainer();
            this.navBarGroupControlContainer5 = new DevExpress.XtraNavBar.NavBarGroupControlContainer();
            this.checkoutListControl1 = new ECMCommander.Controls.CheckoutListControl();
            this.navBarGroupControlContainer6 = new DevExpress.XtraNavBar.NavBarGroupControlContainer();
            this.grpClipboard = new DevExpress.XtraNavBar.NavBarGroup();
            this.grpPostbox = new DevExpress.XtraNavBar.NavBarGroup();
            this.grpSearch = new DevExpress.XtraNavBar.NavBarGroup();
            this.grpTasks = new DevExpress.XtraNavBar.NavBarGroup();
            this.grpCheckout = new DevExpress.XtraNavBar.NavBarGroup();
            this.ilNavBar = new System.Windows.Forms.ImageList(this.components);
            this.panelContainer = new DevExpress.XtraEditors.PanelControl();
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.webBrowser1 = new ECMCommander.Interfaces.WebView2CompatBrowser();
            this.nbRight = new DevExpress.XtraNavBar.NavBarControl();
            this.grpFeeds = new DevExpress.XtraNavBar.NavBarGroup();
            this.navBarGroupControlContainer7 = new DevExpress.XtraNavBar.NavBarGroupControlContainer();
            this.wbFeeds = new ECMCommander.Interfaces.WebView2CompatBrowser();
            this.panelList = new DevExpress.XtraEditors.PanelControl();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.itemNavBar = new DevExpress.XtraLayout.LayoutControlItem();
            this.itemList = new DevExpress.XtraLayout.LayoutControlItem();
            this.splitter1 = new DevExpress.XtraLayout.SplitterItem();
            this.itemBrowser = new DevExpress.XtraLayout.LayoutControlItem();
            this.splitter2 = new DevExpress.XtraLayout.SplitterItem();
            this.itemViewer = new DevExpress.XtraLayout.LayoutControlItem();
            this.splitter3 = new DevExpress.XtraLayout.SplitterItem();
            this.itemRightNavBar = new DevExpress.XtraLayout.LayoutControlItem();
            this.splitter4 = new DevExpress.XtraLayout.SplitterItem();
            this.searchResultsControl1 = new ECMCommander.UI.SearchResultsControl();
            this.taskListControl1 = new ECMCommander.UI.TaskListControl();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.ilTreeView = new System.Windows.Forms.ImageList(this.components);
            this.barStaticItem2 = new DevExpress.XtraBars.BarStaticItem();
            this.ribbon = new DevExpress.XtraBars.Ribbon.RibbonControl();
            this.applicationMenu1 = new DevExpress.XtraBars.Ribbon.ApplicationMenu(this.components);
            this.miAboutApp = new DevExpress.XtraBars.BarButtonItem();
            this.miExitApp = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnAddDocument = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnAddFolder = new DevExpress.XtraBars.BarButtonItem();
            this.skinGalleryBarItem = new DevExpress.XtraBars.RibbonGalleryBarItem();
            this.rbtnEmailLink = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnEmail = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnEmailPDF = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnDelete = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnScriptEditor = new DevExpress.XtraBars.BarButtonItem();
            this.rmiArcPaths = new DevExpress.XtraBars.BarSubItem();
            this.lblStatus = new DevExpress.XtraBars.BarStaticItem();
            this.rbtnScanMultiple = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnScanSingle = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnSelectScanSource = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnCloseScanUI = new DevExpress.XtraBars.BarCheckItem();
            this.rbtnDeleteAcquire = new DevExpress.XtraBars.BarButtonItem();
            this.miFontColors = new DevExpress.XtraBars.BarEditItem();
            this.cmbFontColors = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.miSortMode = new DevExpress.XtraBars.BarEditItem();
            this.repositoryItemComboBox2 = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.mnuBarcodeRecognition = new DevExpress.XtraBars.BarButtonItem();
            this.barEditItem1 = new DevExpress.XtraBars.BarEditItem();
            this.repositoryItemComboBox3 = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.barCheckItem1 = new DevExpress.XtraBars.BarCheckItem();
            this.barEditItem2 = new DevExpress.XtraBars.BarEditItem();
            this.repositoryItemComboBox4 = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.barEditItem3 = new DevExpress.XtraBars.BarEditItem();
            this.repositoryItemComboBox5 = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.barButtonItem3 = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem4 = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonGroup1 = new DevExpress.XtraBars.BarButtonGroup();
            this.barEditItem4 = new DevExpress.XtraBars.BarEditItem();
            this.repositoryItemComboBox6 = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.barButtonItem6 = new DevExpress.XtraBars.BarButtonItem();
            this.miExit = new DevExpress.XtraBars.BarButtonItem();
            this.mnuPostboxTransfer = new DevExpress.XtraBars.BarSubItem();
            this.miPostboxMove = new DevExpress.XtraBars.BarButtonItem();
            this.miPostboxCopy = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonGroup2 = new DevExpress.XtraBars.BarButtonGroup();
            this.barButtonItem7 = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem8 = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnTasksForward = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnTasksTakeover = new DevExpress.XtraBars.BarButtonItem();
            this.rchkTasksGroups = new DevExpress.XtraBars.BarCheckItem();
            this.rchkTasksSubs = new DevExpress.XtraBars.BarCheckItem();
            this.rchkTasksEscalation = new DevExpress.XtraBars.BarCheckItem();
            this.barButtonItem9 = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem10 = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem11 = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnPrint = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonGroup3 = new DevExpress.XtraBars.BarButtonGroup();
            this.barButtonGroup4 = new DevExpress.XtraBars.BarButtonGroup();
            this.barButtonGroup5 = new DevExpress.XtraBars.BarButtonGroup();
            this.barButtonItem12 = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem13 = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonGroup6 = new DevExpress.XtraBars.BarButtonGroup();
            this.rbtnFilterMask = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnFilterDate = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnFilterIndex = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnFilterType = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnFilterCreatedBy = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnReport = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnClip = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnUnclip = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnRefresh = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnShowSubPostbox = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnDoSearch = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonGroup7 = new DevExpress.XtraBars.BarButtonGroup();
            this.barButtonGroup8 = new DevExpress.XtraBars.BarButtonGroup();
            this.barButtonItem14 = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem15 = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnExport = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnImport = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem16 = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem17 = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnTasksPostpone = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnTasksHandoff = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnWorkflowDelegate = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnWorkflowShow = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnWorkflowOverview = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnDiscardChanges = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnShowDeletedEntries = new DevExpress.XtraBars.BarCheckItem();
            this.rbtnDeletePermanently = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem18 = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnShowFulltext = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnAddFulltext = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnRemoveFulltext = new DevExpress.XtraBars.BarButtonItem();
            this.barStaticItem7 = new DevExpress.XtraBars.BarStaticItem();
            this.lblJobDisplay = new DevExpress.XtraBars.BarStaticItem();
            this.rbtnCountEntries = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnShowExternalLinks = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnLinks = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnCreateExternalLinks = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnFilingAuto = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnGotoItem = new DevExpress.XtraBars.BarButtonItem();
            this.miAttachments = new DevExpress.XtraBars.BarSubItem();
            this.miAddAttachment = new DevExpress.XtraBars.BarButtonItem();
            this.miAttachmentOpen = new DevExpress.XtraBars.BarButtonItem();
            this.miAttachmentVersionHistory = new DevExpress.XtraBars.BarButtonItem();
            this.miAttachmentSave = new DevExpress.XtraBars.BarButtonItem();
            this.miAttachmentDelete = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnLoadNewVersion = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnExportSearchExcel = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnExportSearchHtml = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnFeed = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnStartWorkflow = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnWorkflowDesigner = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnCheckout = new DevExpress.XtraBars.BarButtonItem();
            this.rbtnCheckin = new DevExpress.XtraBars.BarButtonItem();
            this.btnAIChat = new DevExpress.XtraBars.BarButtonItem();
            this.tabStart = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.grpStartNew = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.grpStartSend = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.grpStartDelete = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.grpPrint = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.grpAi = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.tabDocument = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.grpDocumentExpand = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.grpExternalLinks = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.grpAttachments = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.grpCheckoutCheckin = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.tabArchive = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.grpImportExport = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.grpArchiveView = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.grpLinks = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.grpArchiveInformation = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.grpRecycleBin = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.grpAdministration = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.tabPostbox = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.grpPostboxScan = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ribbonPageGroup1 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.grpPostboxSend = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.grpPostboxBarcode = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.grpPostboxFiling = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.grpPostboxDelete = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.tabTasks = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.grpTasksEdit = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.grpTasksOrganize = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.grpTasksDisplay = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.grpTasksStart = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.grpTasksOverview = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.tabAdministration = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.ribbonPageGroup5 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ribbonPageGroup10 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ribbonPageGroup2 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.tabView = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.grpDocView = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.grpViewSkins = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.tabSearch = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.grpSearchMain = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.grpSearchFilters = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.grpSearchExport = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.repositoryItemRichEditFontSizeEdit1 = new DevExpress.XtraRichEdit.Design.RepositoryItemRichEditFontSizeEdit();
            this.repositoryItemCheckEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.ribbonStatusBar = new DevExpress.XtraBars.Ribbon.RibbonStatusBar();
            this.tmrJobRefresh = new System.Windows.Forms.Timer(this.components);
            this.alertControl1 = new DevExpress.XtraBars.Alerter.AlertControl(this.components);
            this.officeNavigationBar1 = new DevExpress.XtraBars.Navigation.OfficeNavigationBar();
            this.nbiTiles = new DevExpress.XtraBars.Navigation.NavigationBarItem();
            this.nbiArchive = new DevExpress.XtraBars.Navigation.NavigationBarItem();
            this.nbiClipboard = new DevExpress.XtraBars.Navigation.NavigationBarItem();
            this.nbiPostbox = new DevExpress.XtraBars.Navigation.NavigationBarItem();
            this.nbiSearch = new DevExpress.XtraBars.Navigation.NavigationBarItem();
            this.nbiTasks = new DevExpress.XtraBars.Navigation.NavigationBarItem();
            this.nbiCheckout = new DevExpress.XtraBars.Navigation.NavigationBarItem();
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.cmNotifyIcon = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.miNILogFile = new System.Windows.Forms.ToolStripMenuItem();
            this.miMenuAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.miNIExit = new System.Windows.Forms.ToolStripMenuItem();
            this.grpTiles = new DevExpress.XtraNavBar.NavBarGroup();
            this.nbgContainerTiles = new DevExpress.XtraNavBar.NavBarGroupControlContainer();
            ((System.ComponentModel.ISupportInitialize)(this.panelMain)).BeginInit();
            this.panelMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemProgressBar1)).BeginInit();
            this.panelTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nbMain)).BeginInit();
            this.nbMain.SuspendLayout();
            this.navBarGroupControlContainer1.SuspendLayout();
            this.panelArchive.SuspendLayout();
            this.navBarGroupControlContainer2.SuspendLayout();
            this.panelClipboard.SuspendLayout();
            this.navBarGroupControlContainer3.SuspendLayout();
            this.navBarGroupControlContainer5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelContainer)).BeginInit();
            this.panelContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.webBrowser1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nbRight)).BeginInit();
            this.nbRight.SuspendLayout();
            this.navBarGroupControlContainer7.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.wbFeeds)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemNavBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitter1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemBrowser)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitter2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemViewer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitter3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemRightNavBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitter4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ribbon)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.applicationMenu1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbFontColors)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemRichEditFontSizeEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.officeNavigationBar1)).BeginInit();
            this.cmNotifyIcon.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelMain
            // 
            this.panelMain.Appearance.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.panelMain.Appearance.Options.UseBackColor = true;
            this.panelMain.Controls.Add(this.downloadProgressControl1);
            this.panelMain.Controls.Add(this.pvcWeb);
            this.panelMain.Controls.Add(this.standaloneBarDockControl1);
            this.panelMain.Controls.Add(this.viewerBarDockCtl);
            this.panelMain.Controls.Add(this.splitHtmlPreview);
            this.panelMain.Controls.Add(this.pvcImage);
            this.panelMain.Controls.Add(this.pvcVideo);
            this.panelMain.Controls.Add(this.panelTop);
            this.panelMain.Controls.Add(this.pvcText);
            this.panelMain.Controls.Add(this.noteControl1);
            this.panelMain.Controls.Add(this.pvcEmail);
            this.panelMain.Controls.Add(this.pvControl);
            this.panelMain.Location = new System.Drawing.Point(738, 2);
            this.panelMain.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.panelMain.Name = "panelMain";
            this.panelMain.Size = new System.Drawing.Size(243, 474);
            this.panelMain.TabIndex = 3;
            // 
            // downloadProgressControl1
            // 
            this.downloadProgressControl1.Appearance.BackColor = System.Drawing.SystemColors.Window;
            this.downloadProgressControl1.Appearance.Options.UseBackColor = true;
            this.downloadProgressControl1.Cancel = false;
            this.downloadProgressControl1.Location = new System.Drawing.Point(61, 75);
            this.downloadProgressControl1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.downloadProgressControl1.Name = "downloadProgressControl1";
            this.downloadProgressControl1.Size = new System.Drawing.Size(189, 197);
            this.downloadProgressControl1.TabIndex = 108;
            this.downloadProgressControl1.Visible = false;
            // 
            // pvcWeb
            // 
            this.pvcWeb.FileName = "";
            this.pvcWeb.Location = new System.Drawing.Point(90, 54);
            this.pvcWeb.Margin = new System.Windows.Forms.Padding(4);
            this.pvcWeb.Name = "pvcWeb";
            this.pvcWeb.Size = new System.Drawing.Size(103, 62);
            this.pvcWeb.TabIndex = 105;
            this.pvcWeb.Visible = false;
            // 
            // standaloneBarDockControl1
            // 
            this.standaloneBarDockControl1.AutoSize = true;
            this.standaloneBarDockControl1.CausesValidation = false;
            this.standaloneBarDockControl1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.standaloneBarDockControl1.Location = new System.Drawing.Point(32, 315);
            this.standaloneBarDockControl1.Manager = this.barManager1;
            this.standaloneBarDockControl1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.standaloneBarDockControl1.Name = "standaloneBarDockControl1";
            this.standaloneBarDockControl1.Size = new System.Drawing.Size(209, 24);
            this.standaloneBarDockControl1.Text = "standaloneBarDockControl1";
            // 
            // barManager1
            // 
            this.barManager1.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.barViewer,
            this.bar1});
            this.barManager1.DockControls.Add(this.barDockControlTop);
            this.barManager1.DockControls.Add(this.barDockControlBottom);
            this.barManager1.DockControls.Add(this.barDockControlLeft);
            this.barManager1.DockControls.Add(this.barDockControlRight);
            this.barManager1.DockControls.Add(this.viewerBarDockCtl);
            this.barManager1.DockControls.Add(this.standaloneBarDockControl1);
            this.barManager1.Form = this;
            this.barManager1.Images = this.ilToolbar;
            this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.miFile,
            this.miFileExport,
            this.miFileExit,
            this.miExtras,
            this.miExtrasSkins,
            this.miHelp,
            this.miHelpAbout,
            this.barLargeButtonItem1,
            this.barPH1,
            this.barPH2,
            this.barButtonItem5,
            this.barStaticItem3,
            this.barStaticItem4,
            this.barStaticItem5,
            this.miAdministration,
            this.miAdministrationManager,
            this.miVersions,
            this.lblVersionInfo,
            this.barButtonItem1,
            this.barStaticItem6,
            this.lblSize,
            this.barStaticItem1,
            this.lblVersionComment});
            this.barManager1.MaxItemId = 39;
            this.barManager1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemSpinEdit1,
            this.repositoryItemProgressBar1});
            // 
            // barViewer
            // 
            this.barViewer.BarName = "Image-Viewer";
            this.barViewer.DockCol = 0;
            this.barViewer.DockRow = 0;
            this.barViewer.DockStyle = DevExpress.XtraBars.BarDockStyle.Standalone;
            this.barViewer.FloatLocation = new System.Drawing.Point(543, 652);
            this.barViewer.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barPH1),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.barPH2, DevExpress.XtraBars.BarItemPaintStyle.Standard)});
            this.barViewer.OptionsBar.UseWholeRow = true;
            this.barViewer.StandaloneBarDockControl = this.viewerBarDockCtl;
            this.barViewer.Text = "Image-Viewer";
            // 
            // barPH1
            // 
            this.barPH1.AutoSize = DevExpress.XtraBars.BarStaticItemSize.Spring;
            this.barPH1.Border = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.barPH1.Id = 17;
            this.barPH1.Name = "barPH1";
            this.barPH1.Size = new System.Drawing.Size(32, 0);
            this.barPH1.Width = 32;
            // 
            // barPH2
            // 
            this.barPH2.AutoSize = DevExpress.XtraBars.BarStaticItemSize.Spring;
            this.barPH2.Border = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.barPH2.Id = 18;
            this.barPH2.Name = "barPH2";
            this.barPH2.Size = new System.Drawing.Size(32, 0);
            this.barPH2.Width = 32;
            // 
            // viewerBarDockCtl
            // 
            this.viewerBarDockCtl.AutoSize = true;
            this.viewerBarDockCtl.CausesValidation = false;
            this.viewerBarDockCtl.Dock = System.Windows.Forms.DockStyle.Top;
            this.viewerBarDockCtl.Location = new System.Drawing.Point(32, 2);
            this.viewerBarDockCtl.Manager = this.barManager1;
            this.viewerBarDockCtl.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.viewerBarDockCtl.Name = "viewerBarDockCtl";
            this.viewerBarDockCtl.Size = new System.Drawing.Size(209, 20);
            this.viewerBarDockCtl.Text = "standaloneBarDockControl1";
            this.viewerBarDockCtl.Visible = false;
            this.viewerBarDockCtl.Resize += new System.EventHandler(this.viewerBarDockCtl_Resize);
            // 
            // bar1
            // 
            this.bar1.BarName = "Custom 5";
            this.bar1.DockCol = 0;
            this.bar1.DockRow = 0;
            this.bar1.DockStyle = DevExpress.XtraBars.BarDockStyle.Standalone;
            this.bar1.FloatLocation = new System.Drawing.Point(584, 637);
            this.bar1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.miVersions),
            new DevExpress.XtraBars.LinkPersistInfo(this.lblVersionComment, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.lblVersionInfo),
            new DevExpress.XtraBars.LinkPersistInfo(this.lblSize, true)});
            this.bar1.OptionsBar.UseWholeRow = true;
            this.bar1.StandaloneBarDockControl = this.standaloneBarDockControl1;
            this.bar1.Text = "Versionsinformation";
            // 
            // miVersions
            // 
            this.miVersions.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Left;
            this.miVersions.Caption = "#version";
            this.miVersions.Id = 32;
            this.miVersions.ImageOptions.ImageIndex = 10;
            this.miVersions.Name = "miVersions";
            this.miVersions.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.miVersions.Popup += new System.EventHandler(this.miVersions_Popup);
            // 
            // lblVersionComment
            // 
            this.lblVersionComment.Border = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.lblVersionComment.Caption = "#comment";
            this.lblVersionComment.Id = 38;
            this.lblVersionComment.Name = "lblVersionComment";
            // 
            // lblVersionInfo
            // 
            this.lblVersionInfo.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
            this.lblVersionInfo.Border = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.lblVersionInfo.Caption = "#versioninfo";
            this.lblVersionInfo.Id = 33;
            this.lblVersionInfo.Name = "lblVersionInfo";
            // 
            // lblSize
            // 
            this.lblSize.Border = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.lblSize.Caption = "#size";
            this.lblSize.Id = 36;
            this.lblSize.Name = "lblSize";
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 158);
            this.barDockControlTop.Manager = this.barManager1;
            this.barDockControlTop.Size = new System.Drawing.Size(1135, 0);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 696);
            this.barDockControlBottom.Manager = this.barManager1;
            this.barDockControlBottom.Size = new System.Drawing.Size(1135, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 158);
            this.barDockControlLeft.Manager = this.barManager1;
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 538);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(1135, 158);
            this.barDockControlRight.Manager = this.barManager1;
            this.barDockControlRight.Size = new System.Drawing.Size(0, 538);
            // 
            // ilToolbar
            // 
            this.ilToolbar.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilToolbar.ImageStream")));
            this.ilToolbar.TransparentColor = System.Drawing.Color.Transparent;
            this.ilToolbar.Images.SetKeyName(0, "folder_add");
            this.ilToolbar.Images.SetKeyName(1, "delete");
            this.ilToolbar.Images.SetKeyName(2, "email");
            this.ilToolbar.Images.SetKeyName(3, "arrow_left.png");
            this.ilToolbar.Images.SetKeyName(4, "arrow_right.png");
            this.ilToolbar.Images.SetKeyName(5, "zoom");
            this.ilToolbar.Images.SetKeyName(6, "zoom_in");
            this.ilToolbar.Images.SetKeyName(7, "zoom_out");
            this.ilToolbar.Images.SetKeyName(8, "arrow_left");
            this.ilToolbar.Images.SetKeyName(9, "arrow_right");
            this.ilToolbar.Images.SetKeyName(10, "version");
            // 
            // miFile
            // 
            this.miFile.Caption = "&Datei";
            this.miFile.Id = 1;
            this.miFile.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.miFileExport),
            new DevExpress.XtraBars.LinkPersistInfo(this.miFileExit)});
            this.miFile.Name = "miFile";
            // 
            // miFileExport
            // 
            this.miFileExport.Caption = "Export...";
            this.miFileExport.Id = 7;
            this.miFileExport.Name = "miFileExport";
            this.miFileExport.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.miFileExport_ItemClick);
            // 
            // miFileExit
            // 
            this.miFileExit.Caption = "Beenden";
            this.miFileExit.Id = 2;
            this.miFileExit.Name = "miFileExit";
            // 
            // miExtras
            // 
            this.miExtras.Caption = "&Extras";
            this.miExtras.Id = 3;
            this.miExtras.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.miExtrasSkins)});
            this.miExtras.Name = "miExtras";
            // 
            // miExtrasSkins
            // 
            this.miExtrasSkins.Caption = "Skins";
            this.miExtrasSkins.Id = 4;
            this.miExtrasSkins.Name = "miExtrasSkins";
            // 
            // miHelp
            // 
            this.miHelp.Caption = "&Hilfe";
            this.miHelp.Id = 5;
            this.miHelp.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.miHelpAbout)});
            this.miHelp.Name = "miHelp";
            // 
            // miHelpAbout
            // 
            this.miHelpAbout.Caption = "Über...";
            this.miHelpAbout.Id = 6;
            this.miHelpAbout.Name = "miHelpAbout";
            // 
            // barLargeButtonItem1
            // 
            this.barLargeButtonItem1.Caption = "barLargeButtonItem1";
            this.barLargeButtonItem1.Id = 16;
            this.barLargeButtonItem1.Name = "barLargeButtonItem1";
            // 
            // barButtonItem5
            // 
            this.barButtonItem5.Caption = "barButtonItem5";
            this.barButtonItem5.Id = 19;
            this.barButtonItem5.Name = "barButtonItem5";
            // 
            // barStaticItem3
            // 
            this.barStaticItem3.AutoSize = DevExpress.XtraBars.BarStaticItemSize.Spring;
            this.barStaticItem3.Caption = "barStaticItem3";
            this.barStaticItem3.Id = 20;
            this.barStaticItem3.Name = "barStaticItem3";
            this.barStaticItem3.Size = new System.Drawing.Size(32, 0);
            this.barStaticItem3.Width = 32;
            // 
            // barStaticItem4
            // 
            this.barStaticItem4.AutoSize = DevExpress.XtraBars.BarStaticItemSize.Spring;
            this.barStaticItem4.Border = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.barStaticItem4.Caption = "barStaticItem4";
            this.barStaticItem4.Id = 21;
            this.barStaticItem4.Name = "barStaticItem4";
            this.barStaticItem4.Size = new System.Drawing.Size(32, 0);
            this.barStaticItem4.Width = 32;
            // 
            // barStaticItem5
            // 
            this.barStaticItem5.AutoSize = DevExpress.XtraBars.BarStaticItemSize.Spring;
            this.barStaticItem5.Caption = "barStaticItem5";
            this.barStaticItem5.Id = 22;
            this.barStaticItem5.Name = "barStaticItem5";
            this.barStaticItem5.Size = new System.Drawing.Size(32, 0);
            this.barStaticItem5.Width = 32;
            // 
            // miAdministration
            // 
            this.miAdministration.Caption = "&Administration";
            this.miAdministration.Id = 25;
            this.miAdministration.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.miAdministrationManager)});
            this.miAdministration.Name = "miAdministration";
            // 
            // miAdministrationManager
            // 
            this.miAdministrationManager.Caption = "Script-Manager...";
            this.miAdministrationManager.Id = 26;
            this.miAdministrationManager.Name = "miAdministrationManager";
            this.miAdministrationManager.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.miAdministrationManager_ItemClick);
            // 
            // barButtonItem1
            // 
            this.barButtonItem1.Caption = "barButtonItem1";
            this.barButtonItem1.Id = 34;
            this.barButtonItem1.Name = "barButtonItem1";
            // 
            // barStaticItem6
            // 
            this.barStaticItem6.AutoSize = DevExpress.XtraBars.BarStaticItemSize.Spring;
            this.barStaticItem6.Border = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.barStaticItem6.Caption = "barStaticItem6";
            this.barStaticItem6.Id = 35;
            this.barStaticItem6.Name = "barStaticItem6";
            this.barStaticItem6.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.barStaticItem6.Size = new System.Drawing.Size(32, 0);
            this.barStaticItem6.Width = 32;
            // 
            // barStaticItem1
            // 
            this.barStaticItem1.Caption = "barStaticItem1";
            this.barStaticItem1.Id = 37;
            this.barStaticItem1.Name = "barStaticItem1";
            // 
            // repositoryItemSpinEdit1
            // 
            this.repositoryItemSpinEdit1.AutoHeight = false;
            this.repositoryItemSpinEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.repositoryItemSpinEdit1.IsFloatValue = false;
            this.repositoryItemSpinEdit1.Mask.EditMask = "N00";
            this.repositoryItemSpinEdit1.Name = "repositoryItemSpinEdit1";
            // 
            // repositoryItemProgressBar1
            // 
            this.repositoryItemProgressBar1.Name = "repositoryItemProgressBar1";
            // 
            // splitHtmlPreview
            // 
            this.splitHtmlPreview.Appearance.BackColor = System.Drawing.Color.LightSteelBlue;
            this.splitHtmlPreview.Appearance.Options.UseBackColor = true;
            this.splitHtmlPreview.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitHtmlPreview.Location = new System.Drawing.Point(32, 339);
            this.splitHtmlPreview.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.splitHtmlPreview.Name = "splitHtmlPreview";
            this.splitHtmlPreview.Size = new System.Drawing.Size(209, 10);
            this.splitHtmlPreview.TabIndex = 103;
            this.splitHtmlPreview.TabStop = false;
            // 
            // pvcImage
            // 
            this.pvcImage.AutoScroll = true;
            this.pvcImage.FileName = null;
            this.pvcImage.FocusedIndex = 0;
            this.pvcImage.Location = new System.Drawing.Point(51, 121);
            this.pvcImage.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.pvcImage.Name = "pvcImage";
            this.pvcImage.Size = new System.Drawing.Size(216, 123);
            this.pvcImage.TabIndex = 104;
            this.pvcImage.Visible = false;
            this.pvcImage.Zoom = 10;
            // 
            // pvcVideo
            // 
            this.pvcVideo.AutoScroll = true;
            this.pvcVideo.FileName = "";
            this.pvcVideo.Location = new System.Drawing.Point(51, 121);
            this.pvcVideo.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.pvcVideo.Name = "pvcVideo";
            this.pvcVideo.Size = new System.Drawing.Size(216, 123);
            this.pvcVideo.TabIndex = 104;
            this.pvcVideo.Visible = false;
            // 
            // panelTop
            // 
            this.panelTop.BackColor = System.Drawing.Color.LightCyan;
            this.panelTop.Controls.Add(this.kwSummary);
            this.panelTop.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelTop.Location = new System.Drawing.Point(32, 349);
            this.panelTop.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.panelTop.Name = "panelTop";
            this.panelTop.Size = new System.Drawing.Size(209, 123);
            this.panelTop.TabIndex = 102;
            // 
            // kwSummary
            // 
            this.kwSummary.Dock = System.Windows.Forms.DockStyle.Fill;
            this.kwSummary.Location = new System.Drawing.Point(0, 0);
            this.kwSummary.Margin = new System.Windows.Forms.Padding(4);
            this.kwSummary.Name = "kwSummary";
            this.kwSummary.RepNode = null;
            this.kwSummary.Size = new System.Drawing.Size(209, 123);
            this.kwSummary.TabIndex = 0;
            // 
            // pvcText
            // 
            this.pvcText.FileName = "";
            this.pvcText.Location = new System.Drawing.Point(89, 281);
            this.pvcText.Margin = new System.Windows.Forms.Padding(4);
            this.pvcText.Name = "pvcText";
            this.pvcText.Size = new System.Drawing.Size(342, 170);
            this.pvcText.TabIndex = 101;
            this.pvcText.Visible = false;
            // 
            // noteControl1
            // 
            this.noteControl1.Dock = System.Windows.Forms.DockStyle.Left;
            this.noteControl1.Location = new System.Drawing.Point(2, 2);
            this.noteControl1.Margin = new System.Windows.Forms.Padding(4);
            this.noteControl1.Name = "noteControl1";
            this.noteControl1.Size = new System.Drawing.Size(30, 470);
            this.noteControl1.TabIndex = 2;
            // 
            // pvcEmail
            // 
            this.pvcEmail.BackColor = System.Drawing.SystemColors.Window;
            this.pvcEmail.FileName = "";
            this.pvcEmail.Location = new System.Drawing.Point(99, 69);
            this.pvcEmail.MAPIMessage = null;
            this.pvcEmail.Margin = new System.Windows.Forms.Padding(4);
            this.pvcEmail.Name = "pvcEmail";
            this.pvcEmail.Size = new System.Drawing.Size(433, 296);
            this.pvcEmail.TabIndex = 1;
            this.pvcEmail.Visible = false;
            // 
            // pvControl
            // 
            this.pvControl.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.pvControl.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.pvControl.FileName = "";
            this.pvControl.Location = new System.Drawing.Point(21, -117);
            this.pvControl.Margin = new System.Windows.Forms.Padding(4);
            this.pvControl.Name = "pvControl";
            this.pvControl.Size = new System.Drawing.Size(380, 260);
            this.pvControl.TabIndex = 0;
            this.pvControl.Visible = false;
            // 
            // panelLeft
            // 
            this.panelLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelLeft.Location = new System.Drawing.Point(7, 7);
            this.panelLeft.Name = "panelLeft";
            this.panelLeft.Size = new System.Drawing.Size(240, 629);
            this.panelLeft.TabIndex = 5;
            // 
            // nbMain
            // 
            this.nbMain.ActiveGroup = this.grpTiles;
            this.nbMain.ContentButtonHint = null;
            this.nbMain.Controls.Add(this.navBarGroupControlContainer1);
            this.nbMain.Controls.Add(this.navBarGroupControlContainer2);
            this.nbMain.Controls.Add(this.navBarGroupControlContainer3);
            this.nbMain.Controls.Add(this.navBarGroupControlContainer4);
            this.nbMain.Controls.Add(this.navBarGroupControlContainer5);
            this.nbMain.Controls.Add(this.navBarGroupControlContainer6);
            this.nbMain.Controls.Add(this.nbgContainerTiles);
            this.nbMain.Groups.AddRange(new DevExpress.XtraNavBar.NavBarGroup[] {
            this.grpTiles,
            this.grpArchive,
            this.grpClipboard,
            this.grpPostbox,
            this.grpSearch,
            this.grpTasks,
            this.grpCheckout});
            this.nbMain.HideGroupCaptions = true;
            this.nbMain.Location = new System.Drawing.Point(2, 2);
            this.nbMain.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.nbMain.Name = "nbMain";
            this.nbMain.NavigationPaneMaxVisibleGroups = 0;
            this.nbMain.OptionsNavPane.ExpandedWidth = 224;
            this.nbMain.PaintStyleKind = DevExpress.XtraNavBar.NavBarViewKind.ExplorerBar;
            this.nbMain.Size = new System.Drawing.Size(224, 474);
            this.nbMain.SmallImages = this.ilNavBar;
            this.nbMain.TabIndex = 1;
            this.nbMain.Text = "navBarControl1";
            this.nbMain.ActiveGroupChanged += new DevExpress.XtraNavBar.NavBarGroupEventHandler(this.nbMain_ActiveGroupChanged);
            // 
            // grpArchive
            // 
            this.grpArchive.Caption = "Archiv";
            this.grpArchive.ControlContainer = this.navBarGroupControlContainer1;
            this.grpArchive.GroupClientHeight = 434;
            this.grpArchive.GroupStyle = DevExpress.XtraNavBar.NavBarGroupStyle.ControlContainer;
            this.grpArchive.ImageOptions.SmallImageIndex = 0;
            this.grpArchive.Name = "grpArchive";
            this.grpArchive.Tag = "archive";
            // 
            // navBarGroupControlContainer1
            // 
            this.navBarGroupControlContainer1.Controls.Add(this.panelArchive);
            this.navBarGroupControlContainer1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.navBarGroupControlContainer1.Name = "navBarGroupControlContainer1";
            this.navBarGroupControlContainer1.Size = new System.Drawing.Size(224, 389);
            this.navBarGroupControlContainer1.TabIndex = 0;
            // 
            // panelArchive
            // 
            this.panelArchive.BackColor = System.Drawing.Color.White;
            this.panelArchive.Controls.Add(this.arcTree);
            this.panelArchive.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelArchive.Location = new System.Drawing.Point(0, 0);
            this.panelArchive.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.panelArchive.Name = "panelArchive";
            this.panelArchive.Padding = new System.Windows.Forms.Padding(4);
            this.panelArchive.Size = new System.Drawing.Size(224, 389);
            this.panelArchive.TabIndex = 0;
            // 
            // arcTree
            // 
            this.arcTree.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.arcTree.Appearance.Options.UseBackColor = true;
            this.arcTree.ConvertMSGToEML = false;
            this.arcTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.arcTree.FolderMaskID = null;
            this.arcTree.ImageList = null;
            this.arcTree.Location = new System.Drawing.Point(4, 4);
            this.arcTree.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.arcTree.Name = "arcTree";
            this.arcTree.Size = new System.Drawing.Size(216, 381);
            this.arcTree.TabIndex = 0;
            // 
            // navBarGroupControlContainer2
            // 
            this.navBarGroupControlContainer2.Controls.Add(this.panelClipboard);
            this.navBarGroupControlContainer2.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.navBarGroupControlContainer2.Name = "navBarGroupControlContainer2";
            this.navBarGroupControlContainer2.Size = new System.Drawing.Size(224, 389);
            this.navBarGroupControlContainer2.TabIndex = 1;
            // 
            // panelClipboard
            // 
            this.panelClipboard.BackColor = System.Drawing.Color.White;
            this.panelClipboard.Controls.Add(this.clipboard);
            this.panelClipboard.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelClipboard.Location = new System.Drawing.Point(0, 0);
            this.panelClipboard.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.panelClipboard.Name = "panelClipboard";
            this.panelClipboard.Padding = new System.Windows.Forms.Padding(4);
            this.panelClipboard.Size = new System.Drawing.Size(224, 389);
            this.panelClipboard.TabIndex = 0;
            // 
            // clipboard
            // 
            this.clipboard.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.clipboard.Appearance.Options.UseBackColor = true;
            this.clipboard.CheckBoxes = false;
            this.clipboard.Dock = System.Windows.Forms.DockStyle.Fill;
            this.clipboard.EnableMultiSelect = true;
            this.clipboard.FilterMask = -1;
            this.clipboard.ImageList = null;
            this.clipboard.Location = new System.Drawing.Point(4, 4);
            this.clipboard.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.clipboard.Mode = ECMCommander.UI.ArchiveTreeMode.Clipboard;
            this.clipboard.Name = "clipboard";
            this.clipboard.Size = new System.Drawing.Size(216, 381);
            this.clipboard.TabIndex = 0;
            // 
            // navBarGroupControlContainer3
            // 
            this.navBarGroupControlContainer3.Controls.Add(this.postboxControl1);
            this.navBarGroupControlContainer3.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.navBarGroupControlContainer3.Name = "navBarGroupControlContainer3";
            this.navBarGroupControlContainer3.Size = new System.Drawing.Size(224, 389);
            this.navBarGroupControlContainer3.TabIndex = 2;
            // 
            // postboxControl1
            // 
            this.postboxControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.postboxControl1.Location = new System.Drawing.Point(0, 0);
            this.postboxControl1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.postboxControl1.Name = "postboxControl1";
            this.postboxControl1.Size = new System.Drawing.Size(224, 389);
            this.postboxControl1.TabIndex = 1;
            // 
            // navBarGroupControlContainer4
            // 
            this.navBarGroupControlContainer4.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.navBarGroupControlContainer4.Name = "navBarGroupControlContainer4";
            this.navBarGroupControlContainer4.Size = new System.Drawing.Size(224, 389);
            this.navBarGroupControlContainer4.TabIndex = 3;
            // 
            // navBarGroupControlContainer5
            // 
            this.navBarGroupControlContainer5.Controls.Add(this.checkoutListControl1);
            this.navBarGroupControlContainer5.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.navBarGroupControlContainer5.Name = "navBarGroupControlContainer5";
            this.navBarGroupControlContainer5.Size = new System.Drawing.Size(206, 224);
            this.navBarGroupControlContainer5.TabIndex = 4;
            // 
            // checkoutListControl1
            // 
            this.checkoutListControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.checkoutListControl1.Location = new System.Drawing.Point(0, 0);
            this.checkoutListControl1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.checkoutListControl1.Name = "checkoutListControl1";
            this.checkoutListControl1.Size = new System.Drawing.Size(206, 224);
            this.checkoutListControl1.TabIndex = 0;
            // 
            // navBarGroupControlContainer6
            // 
            this.navBarGroupControlContainer6.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.navBarGroupControlContainer6.Name = "navBarGroupControlContainer6";
            this.navBarGroupControlContainer6.Size = new System.Drawing.Size(199, 59);
            this.navBarGroupControlContainer6.TabIndex = 5;
            // 
            // grpClipboard
            // 
            this.grpClipboard.Caption = "Klemmbrett";
            this.grpClipboard.ControlContainer = this.navBarGroupControlContainer2;
            this.grpClipboard.GroupClientHeight = 59;
            this.grpClipboard.GroupStyle = DevExpress.XtraNavBar.NavBarGroupStyle.ControlContainer;
            this.grpClipboard.ImageOptions.SmallImageIndex = 3;
            this.grpClipboard.Name = "grpClipboard";
            this.grpClipboard.Tag = "clipboard";
            // 
            // grpPostbox
            // 
            this.grpPostbox.Caption = "Postbox";
            this.grpPostbox.ControlContainer = this.navBarGroupControlContainer3;
            this.grpPostbox.GroupClientHeight = 221;
            this.grpPostbox.GroupStyle = DevExpress.XtraNavBar.NavBarGroupStyle.ControlContainer;
            this.grpPostbox.ImageOptions.SmallImageIndex = 2;
            this.grpPostbox.Name = "grpPostbox";
            this.grpPostbox.Tag = "postbox";
            // 
            // grpSearch
            // 
            this.grpSearch.Caption = "Suche";
            this.grpSearch.ControlContainer = this.navBarGroupControlContainer4;
            this.grpSearch.GroupClientHeight = 408;
            this.grpSearch.GroupStyle = DevExpress.XtraNavBar.NavBarGroupStyle.ControlContainer;
            this.grpSearch.ImageOptions.SmallImageIndex = 4;
            this.grpSearch.Name = "grpSearch";
            this.grpSearch.Tag = "search";
            // 
            // grpTasks
            // 
            this.grpTasks.Caption = "Aufgaben";
            this.grpTasks.ControlContainer = this.navBarGroupControlContainer6;
            this.grpTasks.GroupClientHeight = 59;
            this.grpTasks.GroupStyle = DevExpress.XtraNavBar.NavBarGroupStyle.ControlContainer;
            this.grpTasks.ImageOptions.SmallImageIndex = 5;
            this.grpTasks.Name = "grpTasks";
            // 
            // grpCheckout
            // 
            this.grpCheckout.Caption = "Checkout";
            this.grpCheckout.ControlContainer = this.navBarGroupControlContainer5;
            this.grpCheckout.GroupClientHeight = 224;
            this.grpCheckout.GroupStyle = DevExpress.XtraNavBar.NavBarGroupStyle.ControlContainer;
            this.grpCheckout.ImageOptions.SmallImageIndex = 6;
            this.grpCheckout.Name = "grpCheckout";
            // 
            // ilNavBar
            // 
            this.ilNavBar.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilNavBar.ImageStream")));
            this.ilNavBar.TransparentColor = System.Drawing.Color.Transparent;
            this.ilNavBar.Images.SetKeyName(0, "archive");
            this.ilNavBar.Images.SetKeyName(1, "briefcase");
            this.ilNavBar.Images.SetKeyName(2, "basket");
            this.ilNavBar.Images.SetKeyName(3, "clipboard");
            this.ilNavBar.Images.SetKeyName(4, "search");
            this.ilNavBar.Images.SetKeyName(5, "tasks");
            this.ilNavBar.Images.SetKeyName(6, "checkout");
            // 
            // panelContainer
            // 
            this.panelContainer.Controls.Add(this.layoutControl1);
            this.panelContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelContainer.Location = new System.Drawing.Point(0, 158);
            this.panelContainer.Name = "panelContainer";
            this.panelContainer.Padding = new System.Windows.Forms.Padding(5);
            this.panelContainer.Size = new System.Drawing.Size(1135, 492);
            this.panelContainer.TabIndex = 2;
            // 
            // layoutControl1
            // 
            this.layoutControl1.Controls.Add(this.webBrowser1);
            this.layoutControl1.Controls.Add(this.nbRight);
            this.layoutControl1.Controls.Add(this.panelMain);
            this.layoutControl1.Controls.Add(this.panelList);
            this.layoutControl1.Controls.Add(this.nbMain);
            this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl1.Location = new System.Drawing.Point(7, 7);
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(661, 334, 250, 350);
            this.layoutControl1.Root = this.layoutControlGroup1;
            this.layoutControl1.Size = new System.Drawing.Size(1121, 478);
            this.layoutControl1.TabIndex = 110;
            this.layoutControl1.Text = "layoutControl1";
            this.layoutControl1.LayoutUpdate += new System.EventHandler(this.layoutControl1_LayoutUpdate);
            // 
            // webBrowser1
            // 
            this.webBrowser1.AllowExternalDrop = true;
            this.webBrowser1.CreationProperties = null;
            this.webBrowser1.DefaultBackgroundColor = System.Drawing.Color.White;
            this.webBrowser1.DocumentText = "";
            this.webBrowser1.Location = new System.Drawing.Point(497, 2);
            this.webBrowser1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.webBrowser1.MinimumSize = new System.Drawing.Size(17, 16);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.ScriptErrorsSuppressed = true;
            this.webBrowser1.Size = new System.Drawing.Size(227, 474);
            this.webBrowser1.TabIndex = 0;
            this.webBrowser1.Url = null;
            this.webBrowser1.ZoomFactor = 1D;
            this.webBrowser1.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.webBrowser1_DocumentCompleted);
            // 
            // nbRight
            // 
            this.nbRight.ActiveGroup = this.grpFeeds;
            this.nbRight.Controls.Add(this.navBarGroupControlContainer7);
            this.nbRight.Groups.AddRange(new DevExpress.XtraNavBar.NavBarGroup[] {
            this.grpFeeds});
            this.nbRight.Location = new System.Drawing.Point(995, 2);
            this.nbRight.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.nbRight.Name = "nbRight";
            this.nbRight.OptionsNavPane.ExpandedWidth = 124;
            this.nbRight.PaintStyleKind = DevExpress.XtraNavBar.NavBarViewKind.NavigationPane;
            this.nbRight.Size = new System.Drawing.Size(124, 474);
            this.nbRight.TabIndex = 9;
            this.nbRight.Text = "navBarControl1";
            this.nbRight.View = new DevExpress.XtraNavBar.ViewInfo.XP1ViewInfoRegistrator();
            this.nbRight.Visible = false;
            // 
            // grpFeeds
            // 
            this.grpFeeds.Caption = "Feeds";
            this.grpFeeds.ControlContainer = this.navBarGroupControlContainer7;
            this.grpFeeds.Expanded = true;
            this.grpFeeds.GroupClientHeight = 482;
            this.grpFeeds.GroupStyle = DevExpress.XtraNavBar.NavBarGroupStyle.ControlContainer;
            this.grpFeeds.Name = "grpFeeds";
            // 
            // navBarGroupControlContainer7
            // 
            this.navBarGroupControlContainer7.Controls.Add(this.wbFeeds);
            this.navBarGroupControlContainer7.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.navBarGroupControlContainer7.Name = "navBarGroupControlContainer7";
            this.navBarGroupControlContainer7.Size = new System.Drawing.Size(124, 456);
            this.navBarGroupControlContainer7.TabIndex = 0;
            // 
            // wbFeeds
            // 
            this.wbFeeds.AllowExternalDrop = true;
            this.wbFeeds.CreationProperties = null;
            this.wbFeeds.DefaultBackgroundColor = System.Drawing.Color.White;
            this.wbFeeds.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wbFeeds.DocumentText = "";
            this.wbFeeds.Location = new System.Drawing.Point(0, 0);
            this.wbFeeds.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.wbFeeds.MinimumSize = new System.Drawing.Size(17, 16);
            this.wbFeeds.Name = "wbFeeds";
            this.wbFeeds.ScriptErrorsSuppressed = true;
            this.wbFeeds.Size = new System.Drawing.Size(124, 456);
            this.wbFeeds.TabIndex = 0;
            this.wbFeeds.Url = null;
            this.wbFeeds.ZoomFactor = 1D;
            // 
            // panelList
            // 
            this.panelList.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelList.Location = new System.Drawing.Point(240, 2);
            this.panelList.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.panelList.Name = "panelList";
            this.panelList.Size = new System.Drawing.Size(243, 474);
            this.panelList.TabIndex = 105;
            this.panelList.Visible = false;
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.CustomizationFormText = "Root";
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.itemNavBar,
            this.itemList,
            this.splitter1,
            this.itemBrowser,
            this.splitter2,
            this.itemViewer,
            this.splitter3,
            this.itemRightNavBar,
            this.splitter4});
            this.layoutControlGroup1.Name = "Root";
            this.layoutControlGroup1.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.layoutControlGroup1.Size = new System.Drawing.Size(1121, 478);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // itemNavBar
            // 
            this.itemNavBar.Control = this.nbMain;
            this.itemNavBar.CustomizationFormText = "itemNavBar";
            this.itemNavBar.Location = new System.Drawing.Point(0, 0);
            this.itemNavBar.Name = "itemNavBar";
            this.itemNavBar.Size = new System.Drawing.Size(228, 478);
            this.itemNavBar.TextVisible = false;
            // 
            // itemList
            // 
            this.itemList.Control = this.panelList;
            this.itemList.CustomizationFormText = "itemList";
            this.itemList.Location = new System.Drawing.Point(238, 0);
            this.itemList.Name = "itemList";
            this.itemList.Size = new System.Drawing.Size(247, 478);
            this.itemList.TextVisible = false;
            this.itemList.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            // 
            // splitter1
            // 
            this.splitter1.CustomizationFormText = "splitter1";
            this.splitter1.Location = new System.Drawing.Point(228, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(10, 478);
            // 
            // itemBrowser
            // 
            this.itemBrowser.Control = this.webBrowser1;
            this.itemBrowser.CustomizationFormText = "itemBrowser";
            this.itemBrowser.Location = new System.Drawing.Point(495, 0);
            this.itemBrowser.Name = "itemBrowser";
            this.itemBrowser.Size = new System.Drawing.Size(231, 478);
            this.itemBrowser.TextVisible = false;
            // 
            // splitter2
            // 
            this.splitter2.CustomizationFormText = "splitter2";
            this.splitter2.Location = new System.Drawing.Point(485, 0);
            this.splitter2.Name = "splitter2";
            this.splitter2.Size = new System.Drawing.Size(10, 478);
            this.splitter2.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            // 
            // itemViewer
            // 
            this.itemViewer.Control = this.panelMain;
            this.itemViewer.CustomizationFormText = "itemViewer";
            this.itemViewer.Location = new System.Drawing.Point(736, 0);
            this.itemViewer.Name = "itemViewer";
            this.itemViewer.Size = new System.Drawing.Size(247, 478);
            this.itemViewer.TextVisible = false;
            // 
            // splitter3
            // 
            this.splitter3.CustomizationFormText = "splitter3";
            this.splitter3.Location = new System.Drawing.Point(726, 0);
            this.splitter3.Name = "splitter3";
            this.splitter3.Size = new System.Drawing.Size(10, 478);
            // 
            // itemRightNavBar
            // 
            this.itemRightNavBar.Control = this.nbRight;
            this.itemRightNavBar.CustomizationFormText = "itemRightNavBar";
            this.itemRightNavBar.Location = new System.Drawing.Point(993, 0);
            this.itemRightNavBar.Name = "itemRightNavBar";
            this.itemRightNavBar.Size = new System.Drawing.Size(128, 478);
            this.itemRightNavBar.TextVisible = false;
            this.itemRightNavBar.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            // 
            // splitter4
            // 
            this.splitter4.CustomizationFormText = "splitter4";
            this.splitter4.Location = new System.Drawing.Point(983, 0);
            this.splitter4.Name = "splitter4";
            this.splitter4.Size = new System.Drawing.Size(10, 478);
            this.splitter4.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            // 
            // searchResultsControl1
            // 
            this.searchResultsControl1.Location = new System.Drawing.Point(57, 306);
            this.searchResultsControl1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.searchResultsControl1.Name = "searchResultsControl1";
            this.searchResultsControl1.Size = new System.Drawing.Size(394, 584);
            this.searchResultsControl1.TabIndex = 1;
            // 
            // taskListControl1
            // 
            this.taskListControl1.Location = new System.Drawing.Point(57, 103);
            this.taskListControl1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.taskListControl1.Name = "taskListControl1";
            this.taskListControl1.Size = new System.Drawing.Size(178, 158);
            this.taskListControl1.TabIndex = 0;
            this.taskListControl1.Visible = false;
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // ilTreeView
            // 
            this.ilTreeView.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
            this.ilTreeView.ImageSize = new System.Drawing.Size(16, 16);
            this.ilTreeView.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // barStaticItem2
            // 
            this.barStaticItem2.AutoSize = DevExpress.XtraBars.BarStaticItemSize.None;
            this.barStaticItem2.Id = 17;
            this.barStaticItem2.Name = "barStaticItem2";
            this.barStaticItem2.Size = new System.Drawing.Size(30, 0);
            this.barStaticItem2.Width = 30;
            // 
            // ribbon
            // 
            this.ribbon.ApplicationButtonDropDownControl = this.applicationMenu1;
            this.ribbon.ExpandCollapseItem.Id = 0;
            this.ribbon.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.ribbon.ExpandCollapseItem,
            this.rbtnAddDocument,
            this.rbtnAddFolder,
            this.skinGalleryBarItem,
            this.rbtnEmailLink,
            this.rbtnEmail,
            this.rbtnEmailPDF,
            this.rbtnDelete,
            this.rbtnScriptEditor,
            this.rmiArcPaths,
            this.lblStatus,
            this.rbtnScanMultiple,
            this.rbtnScanSingle,
            this.rbtnSelectScanSource,
            this.rbtnCloseScanUI,
            this.rbtnDeleteAcquire,
            this.miFontColors,
            this.miSortMode,
            this.mnuBarcodeRecognition,
            this.barEditItem1,
            this.barCheckItem1,
            this.barEditItem2,
            this.barEditItem3,
            this.barButtonItem3,
            this.barButtonItem4,
            this.barButtonGroup1,
            this.barEditItem4,
            this.barButtonItem6,
            this.miExit,
            this.miExitApp,
            this.miAboutApp,
            this.mnuPostboxTransfer,
            this.miPostboxMove,
            this.miPostboxCopy,
            this.barButtonGroup2,
            this.barButtonItem7,
            this.barButtonItem8,
            this.rbtnTasksForward,
            this.rbtnTasksTakeover,
            this.rchkTasksGroups,
            this.rchkTasksSubs,
            this.rchkTasksEscalation,
            this.barButtonItem9,
            this.barButtonItem10,
            this.barButtonItem11,
            this.rbtnPrint,
            this.barButtonGroup3,
            this.barButtonGroup4,
            this.barButtonGroup5,
            this.barButtonItem12,
            this.barButtonItem13,
            this.barButtonGroup6,
            this.rbtnFilterMask,
            this.rbtnFilterDate,
            this.rbtnFilterIndex,
            this.rbtnFilterType,
            this.rbtnFilterCreatedBy,
            this.rbtnReport,
            this.rbtnClip,
            this.rbtnUnclip,
            this.rbtnRefresh,
            this.rbtnShowSubPostbox,
            this.rbtnDoSearch,
            this.barButtonGroup7,
            this.barButtonGroup8,
            this.barButtonItem14,
            this.barButtonItem15,
            this.rbtnExport,
            this.rbtnImport,
            this.barButtonItem16,
            this.barButtonItem17,
            this.rbtnTasksPostpone,
            this.rbtnTasksHandoff,
            this.rbtnWorkflowDelegate,
            this.rbtnWorkflowShow,
            this.rbtnWorkflowOverview,
            this.rbtnDiscardChanges,
            this.rbtnShowDeletedEntries,
            this.rbtnDeletePermanently,
            this.barButtonItem18,
            this.rbtnShowFulltext,
            this.rbtnAddFulltext,
            this.rbtnRemoveFulltext,
            this.barStaticItem7,
            this.lblJobDisplay,
            this.rbtnCountEntries,
            this.rbtnShowExternalLinks,
            this.rbtnLinks,
            this.rbtnCreateExternalLinks,
            this.rbtnFilingAuto,
            this.rbtnGotoItem,
            this.miAttachments,
            this.miAddAttachment,
            this.miAttachmentOpen,
            this.miAttachmentVersionHistory,
            this.miAttachmentSave,
            this.miAttachmentDelete,
            this.rbtnLoadNewVersion,
            this.rbtnExportSearchExcel,
            this.rbtnExportSearchHtml,
            this.rbtnFeed,
            this.rbtnStartWorkflow,
            this.rbtnWorkflowDesigner,
            this.rbtnCheckout,
            this.rbtnCheckin,
            this.btnAIChat});
            this.ribbon.Location = new System.Drawing.Point(0, 0);
            this.ribbon.MaxItemId = 11;
            this.ribbon.Name = "ribbon";
            this.ribbon.Pages.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPage[] {
            this.tabStart,
            this.tabDocument,
            this.tabArchive,
            this.tabPostbox,
            this.tabTasks,
            this.tabAdministration,
            this.tabView,
            this.tabSearch});
            this.ribbon.QuickToolbarItemLinks.Add(this.rbtnRefresh);
            this.ribbon.QuickToolbarItemLinks.Add(this.rbtnGotoItem);
            this.ribbon.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemRichEditFontSizeEdit1,
            this.cmbFontColors,
            this.repositoryItemComboBox2,
            this.repositoryItemComboBox3,
            this.repositoryItemComboBox4,
            this.repositoryItemComboBox5,
            this.repositoryItemComboBox6,
            this.repositoryItemCheckEdit1});
            this.ribbon.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonControlStyle.Office2010;
            this.ribbon.Size = new System.Drawing.Size(1135, 158);
            this.ribbon.StatusBar = this.ribbonStatusBar;
            // 
            // applicationMenu1
            // 
            this.applicationMenu1.ItemLinks.Add(this.miAboutApp);
            this.applicationMenu1.ItemLinks.Add(this.miExitApp);
            this.applicationMenu1.Name = "applicationMenu1";
            this.applicationMenu1.Ribbon = this.ribbon;
            // 
            // miAboutApp
            // 
            this.miAboutApp.Caption = "Über dieses Programm...";
            this.miAboutApp.Description = "Zeigt Informationen Über das Programm an.";
            this.miAboutApp.Id = 33;
            this.miAboutApp.ImageOptions.Image = global::ECMCommander.Properties.Resources.Help_16x16;
            this.miAboutApp.ImageOptions.LargeImage = global::ECMCommander.Properties.Resources.Help_32x32;
            this.miAboutApp.Name = "miAboutApp";
            this.miAboutApp.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.miAboutApp_ItemClick);
            // 
            // miExitApp
            // 
            this.miExitApp.Caption = "Beenden";
            this.miExitApp.Description = "Beendet die Applikation.";
            this.miExitApp.Id = 32;
            this.miExitApp.ImageOptions.Image = global::ECMCommander.Properties.Resources.Close_16x16;
            this.miExitApp.ImageOptions.LargeImage = global::ECMCommander.Properties.Resources.Close_32x32;
            this.miExitApp.Name = "miExitApp";
            this.miExitApp.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.miExitApp_ItemClick);
            // 
            // rbtnAddDocument
            // 
            this.rbtnAddDocument.Caption = "Dokument aus Vorlage";
            this.rbtnAddDocument.Enabled = false;
            this.rbtnAddDocument.Id = 1;
            this.rbtnAddDocument.ImageOptions.Image = global::ECMCommander.Properties.Resources.AddFile_16x16;
            this.rbtnAddDocument.ImageOptions.LargeImage = global::ECMCommander.Properties.Resources.AddFile_32x32;
            this.rbtnAddDocument.Name = "rbtnAddDocument";
            // 
            // rbtnAddFolder
            // 
            this.rbtnAddFolder.Caption = "Neuer Ordner";
            this.rbtnAddFolder.Enabled = false;
            this.rbtnAddFolder.Id = 2;
            this.rbtnAddFolder.ImageOptions.Image = global::ECMCommander.Properties.Resources.AddFolder_16x16;
            this.rbtnAddFolder.ImageOptions.LargeImage = global::ECMCommander.Properties.Resources.AddFolder_32x32;
            this.rbtnAddFolder.Name = "rbtnAddFolder";
            this.rbtnAddFolder.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnAddFolder_ItemClick);
            // 
            // skinGalleryBarItem
            // 
            this.skinGalleryBarItem.Caption = "skinGalleryBarItem";
            galleryItemGroup1.Caption = "Standard";
            this.skinGalleryBarItem.Gallery.Groups.AddRange(new DevExpress.XtraBars.Ribbon.GalleryItemGroup[] {
            galleryItemGroup1});
            this.skinGalleryBarItem.Id = 4;
            this.skinGalleryBarItem.Name = "skinGalleryBarItem";
            // 
            // rbtnEmailLink
            // 
            this.rbtnEmailLink.Caption = "Versenden als Link";
            this.rbtnEmailLink.Enabled = false;
            this.rbtnEmailLink.Id = 5;
            this.rbtnEmailLink.ImageOptions.Image = global::ECMCommander.Properties.Resources.EMailLink_16x16;
            this.rbtnEmailLink.ImageOptions.LargeImage = global::ECMCommander.Properties.Resources.EMailLink_32x32;
            this.rbtnEmailLink.Name = "rbtnEmailLink";
            this.rbtnEmailLink.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnEmail_ItemClick);
            // 
            // rbtnEmail
            // 
            this.rbtnEmail.Caption = "Dokument versenden";
            this.rbtnEmail.Enabled = false;
            this.rbtnEmail.Id = 6;
            this.rbtnEmail.ImageOptions.Image = global::ECMCommander.Properties.Resources.EMail_16x16;
            this.rbtnEmail.ImageOptions.LargeImage = global::ECMCommander.Properties.Resources.EMail_32x32;
            this.rbtnEmail.Name = "rbtnEmail";
            this.rbtnEmail.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnEmail_ItemClick);
            // 
            // rbtnEmailPDF
            // 
            this.rbtnEmailPDF.Caption = "Versenden als PDF";
            this.rbtnEmailPDF.Enabled = false;
            this.rbtnEmailPDF.Id = 7;
            this.rbtnEmailPDF.ImageOptions.Image = global::ECMCommander.Properties.Resources.EMailAsPDF_16x16;
            this.rbtnEmailPDF.ImageOptions.LargeImage = global::ECMCommander.Properties.Resources.EMailAsPDF_32x32;
            this.rbtnEmailPDF.Name = "rbtnEmailPDF";
            // 
            // rbtnDelete
            // 
            this.rbtnDelete.Caption = "Löschen";
            this.rbtnDelete.Enabled = false;
            this.rbtnDelete.Id = 8;
            this.rbtnDelete.ImageOptions.Image = global::ECMCommander.Properties.Resources.Remove_16x16;
            this.rbtnDelete.ImageOptions.LargeImage = global::ECMCommander.Properties.Resources.Remove_32x32;
            this.rbtnDelete.Name = "rbtnDelete";
            this.rbtnDelete.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnDelete_ItemClick);
            // 
            // rbtnScriptEditor
            // 
            this.rbtnScriptEditor.Caption = "Skripteditor";
            this.rbtnScriptEditor.Id = 9;
            this.rbtnScriptEditor.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("rbtnScriptEditor.ImageOptions.Image")));
            this.rbtnScriptEditor.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbtnScriptEditor.ImageOptions.LargeImage")));
            this.rbtnScriptEditor.Name = "rbtnScriptEditor";
            this.rbtnScriptEditor.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnScriptEditor_ItemClick);
            // 
            // rmiArcPaths
            // 
            this.rmiArcPaths.Caption = "#arcpaths";
            this.rmiArcPaths.Id = 11;
            this.rmiArcPaths.Name = "rmiArcPaths";
            this.rmiArcPaths.Popup += new System.EventHandler(this.rmiArcPaths_Popup);
            // 
            // lblStatus
            // 
            this.lblStatus.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
            this.lblStatus.Caption = "Online";
            this.lblStatus.Id = 12;
            this.lblStatus.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("lblStatus.ImageOptions.Image")));
            this.lblStatus.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("lblStatus.ImageOptions.LargeImage")));
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            // 
            // rbtnScanMultiple
            // 
            this.rbtnScanMultiple.Caption = "Seiten scannen";
            this.rbtnScanMultiple.Id = 13;
            this.rbtnScanMultiple.ImageOptions.Image = global::ECMCommander.Properties.Resources.scanner_16;
            this.rbtnScanMultiple.ImageOptions.LargeImage = global::ECMCommander.Properties.Resources.scanner_32;
            this.rbtnScanMultiple.Name = "rbtnScanMultiple";
            this.rbtnScanMultiple.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnScanMultiple_ItemClick);
            // 
            // rbtnScanSingle
            // 
            this.rbtnScanSingle.Caption = "Dokument scannen";
            this.rbtnScanSingle.Id = 14;
            this.rbtnScanSingle.ImageOptions.Image = global::ECMCommander.Properties.Resources.scanner_16;
            this.rbtnScanSingle.ImageOptions.LargeImage = global::ECMCommander.Properties.Resources.scanner_32;
            this.rbtnScanSingle.Name = "rbtnScanSingle";
            this.rbtnScanSingle.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnScanSingle_ItemClick);
            // 
            // rbtnSelectScanSource
            // 
            this.rbtnSelectScanSource.Caption = "Scanner auswählen";
            this.rbtnSelectScanSource.Id = 15;
            this.rbtnSelectScanSource.ImageOptions.Image = global::ECMCommander.Properties.Resources.wrench_16;
            this.rbtnSelectScanSource.Name = "rbtnSelectScanSource";
            this.rbtnSelectScanSource.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnSelectScanSource_ItemClick);
            // 
            // rbtnCloseScanUI
            // 
            this.rbtnCloseScanUI.BindableChecked = true;
            this.rbtnCloseScanUI.Caption = "UI nach scannen schließen";
            this.rbtnCloseScanUI.Checked = true;
            this.rbtnCloseScanUI.Id = 16;
            this.rbtnCloseScanUI.Name = "rbtnCloseScanUI";
            // 
            // rbtnDeleteAcquire
            // 
            this.rbtnDeleteAcquire.Caption = "Löschen";
            this.rbtnDeleteAcquire.Id = 17;
            this.rbtnDeleteAcquire.ImageOptions.Image = global::ECMCommander.Properties.Resources.Remove_16x16;
            this.rbtnDeleteAcquire.ImageOptions.LargeImage = global::ECMCommander.Properties.Resources.Remove_32x32;
            this.rbtnDeleteAcquire.Name = "rbtnDeleteAcquire";
            this.rbtnDeleteAcquire.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnDelete_ItemClick);
            // 
            // miFontColors
            // 
            this.miFontColors.Caption = "Schriftfarbe";
            this.miFontColors.Edit = this.cmbFontColors;
            this.miFontColors.EditWidth = 150;
            this.miFontColors.Id = 18;
            this.miFontColors.Name = "miFontColors";
            // 
            // cmbFontColors
            // 
            this.cmbFontColors.AutoHeight = false;
            this.cmbFontColors.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cmbFontColors.Name = "cmbFontColors";
            this.cmbFontColors.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // 
            // miSortMode
            // 
            this.miSortMode.CanOpenEdit = false;
            this.miSortMode.Caption = "Sortierung  ";
            this.miSortMode.Edit = this.repositoryItemComboBox2;
            this.miSortMode.EditWidth = 150;
            this.miSortMode.Id = 19;
            this.miSortMode.Name = "miSortMode";
            // 
            // repositoryItemComboBox2
            // 
            this.repositoryItemComboBox2.AutoHeight = false;
            this.repositoryItemComboBox2.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemComboBox2.Name = "repositoryItemComboBox2";
            // 
            // mnuBarcodeRecognition
            // 
            this.mnuBarcodeRecognition.Caption = "Barcodeerkennung";
            this.mnuBarcodeRecognition.Id = 20;
            this.mnuBarcodeRecognition.ImageOptions.LargeImage = global::ECMCommander.Properties.Resources.barcode_36;
            this.mnuBarcodeRecognition.Name = "mnuBarcodeRecognition";
            this.mnuBarcodeRecognition.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.mnuBarcodeRecognition_ItemClick);
            // 
            // barEditItem1
            // 
            this.barEditItem1.CanOpenEdit = false;
            this.barEditItem1.Caption = "Profil";
            this.barEditItem1.Edit = this.repositoryItemComboBox3;
            this.barEditItem1.EditWidth = 140;
            this.barEditItem1.Id = 21;
            this.barEditItem1.Name = "barEditItem1";
            // 
            // repositoryItemComboBox3
            // 
            this.repositoryItemComboBox3.AutoHeight = false;
            this.repositoryItemComboBox3.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemComboBox3.Name = "repositoryItemComboBox3";
            // 
            // barCheckItem1
            // 
            this.barCheckItem1.BindableChecked = true;
            this.barCheckItem1.Caption = "Seiten zusammenheften";
            this.barCheckItem1.Checked = true;
            this.barCheckItem1.Id = 22;
            this.barCheckItem1.Name = "barCheckItem1";
            // 
            // barEditItem2
            // 
            this.barEditItem2.Caption = "barEditItem2";
            this.barEditItem2.Edit = this.repositoryItemComboBox4;
            this.barEditItem2.Id = 23;
            this.barEditItem2.Name = "barEditItem2";
            // 
            // repositoryItemComboBox4
            // 
            this.repositoryItemComboBox4.AutoHeight = false;
            this.repositoryItemComboBox4.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemComboBox4.Name = "repositoryItemComboBox4";
            // 
            // barEditItem3
            // 
            this.barEditItem3.Caption = "Listenansicht";
            this.barEditItem3.Edit = this.repositoryItemComboBox5;
            this.barEditItem3.EditWidth = 230;
            this.barEditItem3.Id = 24;
            this.barEditItem3.Name = "barEditItem3";
            // 
            // repositoryItemComboBox5
            // 
            this.repositoryItemComboBox5.AutoHeight = false;
            this.repositoryItemComboBox5.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemComboBox5.Name = "repositoryItemComboBox5";
            // 
            // barButtonItem3
            // 
            this.barButtonItem3.Caption = "Editieren";
            this.barButtonItem3.Id = 25;
            this.barButtonItem3.ImageOptions.Image = global::ECMCommander.Properties.Resources.Edit_16x16;
            this.barButtonItem3.Name = "barButtonItem3";
            // 
            // barButtonItem4
            // 
            this.barButtonItem4.Caption = "Löschen";
            this.barButtonItem4.Id = 26;
            this.barButtonItem4.ImageOptions.Image = global::ECMCommander.Properties.Resources.Remove_16x16;
            this.barButtonItem4.Name = "barButtonItem4";
            // 
            // barButtonGroup1
            // 
            this.barButtonGroup1.Caption = "barButtonGroup1";
            this.barButtonGroup1.Id = 27;
            this.barButtonGroup1.Name = "barButtonGroup1";
            // 
            // barEditItem4
            // 
            this.barEditItem4.Caption = "Benachrichtigungen";
            this.barEditItem4.Edit = this.repositoryItemComboBox6;
            this.barEditItem4.EditWidth = 200;
            this.barEditItem4.Id = 28;
            this.barEditItem4.Name = "barEditItem4";
            // 
            // repositoryItemComboBox6
            // 
            this.repositoryItemComboBox6.AutoHeight = false;
            this.repositoryItemComboBox6.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemComboBox6.Name = "repositoryItemComboBox6";
            // 
            // barButtonItem6
            // 
            this.barButtonItem6.Caption = "Über dieses Programm";
            this.barButtonItem6.Id = 30;
            this.barButtonItem6.Name = "barButtonItem6";
            // 
            // miExit
            // 
            this.miExit.Caption = "Beenden";
            this.miExit.Id = 31;
            this.miExit.ImageOptions.Image = global::ECMCommander.Properties.Resources.Close_16x16;
            this.miExit.ImageOptions.LargeImage = global::ECMCommander.Properties.Resources.Close_32x32;
            this.miExit.Name = "miExit";
            // 
            // mnuPostboxTransfer
            // 
            this.mnuPostboxTransfer.Caption = "Versand Postbox";
            this.mnuPostboxTransfer.Id = 34;
            this.mnuPostboxTransfer.ImageOptions.Image = global::ECMCommander.Properties.Resources.SendPostbox_16x16;
            this.mnuPostboxTransfer.ImageOptions.LargeImage = global::ECMCommander.Properties.Resources.SendPostbox_32x32;
            this.mnuPostboxTransfer.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.miPostboxMove),
            new DevExpress.XtraBars.LinkPersistInfo(this.miPostboxCopy)});
            this.mnuPostboxTransfer.Name = "mnuPostboxTransfer";
            this.mnuPostboxTransfer.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.mnuPostboxTransfer_ItemClick);
            // 
            // miPostboxMove
            // 
            this.miPostboxMove.Caption = "Verschieben";
            this.miPostboxMove.Id = 35;
            this.miPostboxMove.Name = "miPostboxMove";
            this.miPostboxMove.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.mnuPostboxTransfer_ItemClick);
            // 
            // miPostboxCopy
            // 
            this.miPostboxCopy.Caption = "Kopieren";
            this.miPostboxCopy.Id = 36;
            this.miPostboxCopy.Name = "miPostboxCopy";
            this.miPostboxCopy.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.mnuPostboxTransfer_ItemClick);
            // 
            // barButtonGroup2
            // 
            this.barButtonGroup2.Caption = "barButtonGroup2";
            this.barButtonGroup2.Id = 37;
            this.barButtonGroup2.Name = "barButtonGroup2";
            // 
            // barButtonItem7
            // 
            this.barButtonItem7.Caption = "barButtonItem7";
            this.barButtonItem7.Id = 38;
            this.barButtonItem7.Name = "barButtonItem7";
            // 
            // barButtonItem8
            // 
            this.barButtonItem8.Caption = "barButtonItem8";
            this.barButtonItem8.Id = 39;
            this.barButtonItem8.Name = "barButtonItem8";
            // 
            // rbtnTasksForward
            // 
            this.rbtnTasksForward.Caption = "Weiterleiten";
            this.rbtnTasksForward.Enabled = false;
            this.rbtnTasksForward.Id = 40;
            this.rbtnTasksForward.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("rbtnTasksForward.ImageOptions.Image")));
            this.rbtnTasksForward.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbtnTasksForward.ImageOptions.LargeImage")));
            this.rbtnTasksForward.Name = "rbtnTasksForward";
            this.rbtnTasksForward.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnTasksForward_ItemClick);
            // 
            // rbtnTasksTakeover
            // 
            this.rbtnTasksTakeover.Caption = "Annehmen";
            this.rbtnTasksTakeover.Enabled = false;
            this.rbtnTasksTakeover.Id = 41;
            this.rbtnTasksTakeover.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("rbtnTasksTakeover.ImageOptions.Image")));
            this.rbtnTasksTakeover.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbtnTasksTakeover.ImageOptions.LargeImage")));
            this.rbtnTasksTakeover.Name = "rbtnTasksTakeover";
            this.rbtnTasksTakeover.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnTasksTakeover_ItemClick);
            // 
            // rchkTasksGroups
            // 
            this.rchkTasksGroups.BindableChecked = true;
            this.rchkTasksGroups.Caption = "Gruppenaufgaben";
            this.rchkTasksGroups.Checked = true;
            this.rchkTasksGroups.Id = 44;
            this.rchkTasksGroups.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("rchkTasksGroups.ImageOptions.Image")));
            this.rchkTasksGroups.Name = "rchkTasksGroups";
            this.rchkTasksGroups.CheckedChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.rchkTasksGroups_CheckedChanged);
            // 
            // rchkTasksSubs
            // 
            this.rchkTasksSubs.BindableChecked = true;
            this.rchkTasksSubs.Caption = "Vertretungsaufgaben";
            this.rchkTasksSubs.Checked = true;
            this.rchkTasksSubs.Id = 45;
            this.rchkTasksSubs.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("rchkTasksSubs.ImageOptions.Image")));
            this.rchkTasksSubs.Name = "rchkTasksSubs";
            this.rchkTasksSubs.CheckedChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.rchkTasksSubs_CheckedChanged);
            // 
            // rchkTasksEscalation
            // 
            this.rchkTasksEscalation.BindableChecked = true;
            this.rchkTasksEscalation.Caption = "Eskalationen";
            this.rchkTasksEscalation.Checked = true;
            this.rchkTasksEscalation.Id = 46;
            this.rchkTasksEscalation.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("rchkTasksEscalation.ImageOptions.Image")));
            this.rchkTasksEscalation.Name = "rchkTasksEscalation";
            this.rchkTasksEscalation.CheckedChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.rchkTasksEscalation_CheckedChanged);
            // 
            // barButtonItem9
            // 
            this.barButtonItem9.Caption = "barButtonItem9";
            this.barButtonItem9.CategoryGuid = new System.Guid("6ffddb2b-9015-4d97-a4c1-91613e0ef537");
            this.barButtonItem9.Id = 47;
            this.barButtonItem9.Name = "barButtonItem9";
            // 
            // barButtonItem10
            // 
            this.barButtonItem10.Caption = "barButtonItem10";
            this.barButtonItem10.CategoryGuid = new System.Guid("6ffddb2b-9015-4d97-a4c1-91613e0ef537");
            this.barButtonItem10.Id = 48;
            this.barButtonItem10.Name = "barButtonItem10";
            // 
            // barButtonItem11
            // 
            this.barButtonItem11.Caption = "barButtonItem11";
            this.barButtonItem11.CategoryGuid = new System.Guid("6ffddb2b-9015-4d97-a4c1-91613e0ef537");
            this.barButtonItem11.Id = 49;
            this.barButtonItem11.Name = "barButtonItem11";
            // 
            // rbtnPrint
            // 
            this.rbtnPrint.Caption = "Drucken";
            this.rbtnPrint.Enabled = false;
            this.rbtnPrint.Id = 50;
            this.rbtnPrint.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("rbtnPrint.ImageOptions.Image")));
            this.rbtnPrint.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbtnPrint.ImageOptions.LargeImage")));
            this.rbtnPrint.Name = "rbtnPrint";
            this.rbtnPrint.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnPrint_ItemClick);
            // 
            // barButtonGroup3
            // 
            this.barButtonGroup3.Caption = "barButtonGroup3";
            this.barButtonGroup3.CategoryGuid = new System.Guid("6ffddb2b-9015-4d97-a4c1-91613e0ef537");
            this.barButtonGroup3.Id = 51;
            this.barButtonGroup3.Name = "barButtonGroup3";
            // 
            // barButtonGroup4
            // 
            this.barButtonGroup4.Caption = "barButtonGroup4";
            this.barButtonGroup4.CategoryGuid = new System.Guid("6ffddb2b-9015-4d97-a4c1-91613e0ef537");
            this.barButtonGroup4.Id = 52;
            this.barButtonGroup4.Name = "barButtonGroup4";
            // 
            // barButtonGroup5
            // 
            this.barButtonGroup5.Caption = "barButtonGroup5";
            this.barButtonGroup5.CategoryGuid = new System.Guid("6ffddb2b-9015-4d97-a4c1-91613e0ef537");
            this.barButtonGroup5.Id = 53;
            this.barButtonGroup5.Name = "barButtonGroup5";
            // 
            // barButtonItem12
            // 
            this.barButtonItem12.Caption = "barButtonItem12";
            this.barButtonItem12.CategoryGuid = new System.Guid("6ffddb2b-9015-4d97-a4c1-91613e0ef537");
            this.barButtonItem12.Id = 54;
            this.barButtonItem12.Name = "barButtonItem12";
            // 
            // barButtonItem13
            // 
            this.barButtonItem13.Caption = "barButtonItem13";
            this.barButtonItem13.CategoryGuid = new System.Guid("6ffddb2b-9015-4d97-a4c1-91613e0ef537");
            this.barButtonItem13.Id = 55;
            this.barButtonItem13.Name = "barButtonItem13";
            // 
            // barButtonGroup6
            // 
            this.barButtonGroup6.Caption = "barButtonGroup6";
            this.barButtonGroup6.CategoryGuid = new System.Guid("6ffddb2b-9015-4d97-a4c1-91613e0ef537");
            this.barButtonGroup6.Id = 56;
            this.barButtonGroup6.Name = "barButtonGroup6";
            // 
            // rbtnFilterMask
            // 
            this.rbtnFilterMask.Caption = "Maske";
            this.rbtnFilterMask.Id = 57;
            this.rbtnFilterMask.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("rbtnFilterMask.ImageOptions.Image")));
            this.rbtnFilterMask.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbtnFilterMask.ImageOptions.LargeImage")));
            this.rbtnFilterMask.Name = "rbtnFilterMask";
            this.rbtnFilterMask.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnFilterMask_ItemClick);
            // 
            // rbtnFilterDate
            // 
            this.rbtnFilterDate.Caption = "Datum";
            this.rbtnFilterDate.Id = 58;
            this.rbtnFilterDate.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("rbtnFilterDate.ImageOptions.Image")));
            this.rbtnFilterDate.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbtnFilterDate.ImageOptions.LargeImage")));
            this.rbtnFilterDate.Name = "rbtnFilterDate";
            this.rbtnFilterDate.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnFilterDate_ItemClick);
            // 
            // rbtnFilterIndex
            // 
            this.rbtnFilterIndex.Caption = "Indexfeld";
            this.rbtnFilterIndex.Id = 59;
            this.rbtnFilterIndex.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("rbtnFilterIndex.ImageOptions.Image")));
            this.rbtnFilterIndex.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbtnFilterIndex.ImageOptions.LargeImage")));
            this.rbtnFilterIndex.Name = "rbtnFilterIndex";
            this.rbtnFilterIndex.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnFilterIndex_ItemClick);
            // 
            // rbtnFilterType
            // 
            this.rbtnFilterType.Caption = "Objekt-Typ";
            this.rbtnFilterType.Id = 60;
            this.rbtnFilterType.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("rbtnFilterType.ImageOptions.Image")));
            this.rbtnFilterType.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbtnFilterType.ImageOptions.LargeImage")));
            this.rbtnFilterType.Name = "rbtnFilterType";
            this.rbtnFilterType.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnFilterType_ItemClick);
            // 
            // rbtnFilterCreatedBy
            // 
            this.rbtnFilterCreatedBy.Caption = "Abgelegt von";
            this.rbtnFilterCreatedBy.Id = 62;
            this.rbtnFilterCreatedBy.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("rbtnFilterCreatedBy.ImageOptions.Image")));
            this.rbtnFilterCreatedBy.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbtnFilterCreatedBy.ImageOptions.LargeImage")));
            this.rbtnFilterCreatedBy.Name = "rbtnFilterCreatedBy";
            this.rbtnFilterCreatedBy.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnFilterCreatedBy_ItemClick);
            // 
            // rbtnReport
            // 
            this.rbtnReport.Caption = "Report";
            this.rbtnReport.Id = 63;
            this.rbtnReport.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("rbtnReport.ImageOptions.Image")));
            this.rbtnReport.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbtnReport.ImageOptions.LargeImage")));
            this.rbtnReport.Name = "rbtnReport";
            this.rbtnReport.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnReport_ItemClick);
            // 
            // rbtnClip
            // 
            this.rbtnClip.Caption = "Heften";
            this.rbtnClip.Id = 64;
            this.rbtnClip.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("rbtnClip.ImageOptions.Image")));
            this.rbtnClip.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbtnClip.ImageOptions.LargeImage")));
            this.rbtnClip.Name = "rbtnClip";
            this.rbtnClip.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnClip_ItemClick);
            // 
            // rbtnUnclip
            // 
            this.rbtnUnclip.Caption = "Trennen";
            this.rbtnUnclip.Id = 65;
            this.rbtnUnclip.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("rbtnUnclip.ImageOptions.Image")));
            this.rbtnUnclip.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbtnUnclip.ImageOptions.LargeImage")));
            this.rbtnUnclip.Name = "rbtnUnclip";
            this.rbtnUnclip.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnUnclip_ItemClick);
            // 
            // rbtnRefresh
            // 
            this.rbtnRefresh.Caption = "Aktualisieren";
            this.rbtnRefresh.Id = 66;
            this.rbtnRefresh.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("rbtnRefresh.ImageOptions.Image")));
            this.rbtnRefresh.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbtnRefresh.ImageOptions.LargeImage")));
            this.rbtnRefresh.Name = "rbtnRefresh";
            this.rbtnRefresh.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnRefresh_ItemClick);
            // 
            // rbtnShowSubPostbox
            // 
            this.rbtnShowSubPostbox.Caption = "Vertretungs-Postboxen einsehen";
            this.rbtnShowSubPostbox.Id = 67;
            this.rbtnShowSubPostbox.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("rbtnShowSubPostbox.ImageOptions.Image")));
            this.rbtnShowSubPostbox.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbtnShowSubPostbox.ImageOptions.LargeImage")));
            this.rbtnShowSubPostbox.Name = "rbtnShowSubPostbox";
            this.rbtnShowSubPostbox.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnShowSubPostbox_ItemClick);
            // 
            // rbtnDoSearch
            // 
            this.rbtnDoSearch.Caption = "Verschlagwortung durchsuchen";
            this.rbtnDoSearch.Id = 68;
            this.rbtnDoSearch.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("rbtnDoSearch.ImageOptions.Image")));
            this.rbtnDoSearch.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbtnDoSearch.ImageOptions.LargeImage")));
            this.rbtnDoSearch.Name = "rbtnDoSearch";
            this.rbtnDoSearch.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnDoSearch_ItemClick);
            // 
            // barButtonGroup7
            // 
            this.barButtonGroup7.Caption = "barButtonGroup7";
            this.barButtonGroup7.CategoryGuid = new System.Guid("6ffddb2b-9015-4d97-a4c1-91613e0ef537");
            this.barButtonGroup7.Id = 69;
            this.barButtonGroup7.Name = "barButtonGroup7";
            // 
            // barButtonGroup8
            // 
            this.barButtonGroup8.Caption = "barButtonGroup8";
            this.barButtonGroup8.CategoryGuid = new System.Guid("6ffddb2b-9015-4d97-a4c1-91613e0ef537");
            this.barButtonGroup8.Id = 70;
            this.barButtonGroup8.Name = "barButtonGroup8";
            // 
            // barButtonItem14
            // 
            this.barButtonItem14.Caption = "barButtonItem14";
            this.barButtonItem14.CategoryGuid = new System.Guid("6ffddb2b-9015-4d97-a4c1-91613e0ef537");
            this.barButtonItem14.Id = 71;
            this.barButtonItem14.Name = "barButtonItem14";
            // 
            // barButtonItem15
            // 
            this.barButtonItem15.Caption = "barButtonItem15";
            this.barButtonItem15.CategoryGuid = new System.Guid("6ffddb2b-9015-4d97-a4c1-91613e0ef537");
            this.barButtonItem15.Id = 72;
            this.barButtonItem15.Name = "barButtonItem15";
            // 
            // rbtnExport
            // 
            this.rbtnExport.Caption = "Export";
            this.rbtnExport.Id = 73;
            this.rbtnExport.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("rbtnExport.ImageOptions.Image")));
            this.rbtnExport.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbtnExport.ImageOptions.LargeImage")));
            this.rbtnExport.Name = "rbtnExport";
            this.rbtnExport.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnExport_ItemClick);
            // 
            // rbtnImport
            // 
            this.rbtnImport.Caption = "Import";
            this.rbtnImport.Id = 74;
            this.rbtnImport.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("rbtnImport.ImageOptions.Image")));
            this.rbtnImport.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbtnImport.ImageOptions.LargeImage")));
            this.rbtnImport.Name = "rbtnImport";
            // 
            // barButtonItem16
            // 
            this.barButtonItem16.Caption = "barButtonItem16";
            this.barButtonItem16.CategoryGuid = new System.Guid("6ffddb2b-9015-4d97-a4c1-91613e0ef537");
            this.barButtonItem16.Id = 75;
            this.barButtonItem16.Name = "barButtonItem16";
            // 
            // barButtonItem17
            // 
            this.barButtonItem17.Caption = "barButtonItem17";
            this.barButtonItem17.CategoryGuid = new System.Guid("6ffddb2b-9015-4d97-a4c1-91613e0ef537");
            this.barButtonItem17.Id = 76;
            this.barButtonItem17.Name = "barButtonItem17";
            // 
            // rbtnTasksPostpone
            // 
            this.rbtnTasksPostpone.Caption = "Workflow zurückstellen";
            this.rbtnTasksPostpone.Enabled = false;
            this.rbtnTasksPostpone.Id = 77;
            this.rbtnTasksPostpone.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("rbtnTasksPostpone.ImageOptions.Image")));
            this.rbtnTasksPostpone.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbtnTasksPostpone.ImageOptions.LargeImage")));
            this.rbtnTasksPostpone.Name = "rbtnTasksPostpone";
            this.rbtnTasksPostpone.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnTasksPostpone_ItemClick);
            // 
            // rbtnTasksHandoff
            // 
            this.rbtnTasksHandoff.Caption = "Workflow abgeben";
            this.rbtnTasksHandoff.Enabled = false;
            this.rbtnTasksHandoff.Id = 78;
            this.rbtnTasksHandoff.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("rbtnTasksHandoff.ImageOptions.Image")));
            this.rbtnTasksHandoff.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbtnTasksHandoff.ImageOptions.LargeImage")));
            this.rbtnTasksHandoff.Name = "rbtnTasksHandoff";
            this.rbtnTasksHandoff.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnTasksHandoff_ItemClick);
            // 
            // rbtnWorkflowDelegate
            // 
            this.rbtnWorkflowDelegate.Caption = "Workflow delegieren";
            this.rbtnWorkflowDelegate.Enabled = false;
            this.rbtnWorkflowDelegate.Id = 79;
            this.rbtnWorkflowDelegate.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("rbtnWorkflowDelegate.ImageOptions.Image")));
            this.rbtnWorkflowDelegate.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbtnWorkflowDelegate.ImageOptions.LargeImage")));
            this.rbtnWorkflowDelegate.Name = "rbtnWorkflowDelegate";
            this.rbtnWorkflowDelegate.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnWorkflowDelegate_ItemClick);
            // 
            // rbtnWorkflowShow
            // 
            this.rbtnWorkflowShow.Caption = "Workflow anzeigen";
            this.rbtnWorkflowShow.Enabled = false;
            this.rbtnWorkflowShow.Id = 80;
            this.rbtnWorkflowShow.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("rbtnWorkflowShow.ImageOptions.Image")));
            this.rbtnWorkflowShow.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbtnWorkflowShow.ImageOptions.LargeImage")));
            this.rbtnWorkflowShow.Name = "rbtnWorkflowShow";
            this.rbtnWorkflowShow.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnWorkflowShow_ItemClick);
            // 
            // rbtnWorkflowOverview
            // 
            this.rbtnWorkflowOverview.Caption = "Workflow-Übersicht";
            this.rbtnWorkflowOverview.Id = 81;
            this.rbtnWorkflowOverview.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("rbtnWorkflowOverview.ImageOptions.Image")));
            this.rbtnWorkflowOverview.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbtnWorkflowOverview.ImageOptions.LargeImage")));
            this.rbtnWorkflowOverview.Name = "rbtnWorkflowOverview";
            this.rbtnWorkflowOverview.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnWorkflowOverview_ItemClick);
            // 
            // rbtnDiscardChanges
            // 
            this.rbtnDiscardChanges.Caption = "Änderungen verwerfen";
            this.rbtnDiscardChanges.Enabled = false;
            this.rbtnDiscardChanges.Id = 82;
            this.rbtnDiscardChanges.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("rbtnDiscardChanges.ImageOptions.Image")));
            this.rbtnDiscardChanges.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbtnDiscardChanges.ImageOptions.LargeImage")));
            this.rbtnDiscardChanges.Name = "rbtnDiscardChanges";
            this.rbtnDiscardChanges.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnDiscardChanges_ItemClick);
            // 
            // rbtnShowDeletedEntries
            // 
            this.rbtnShowDeletedEntries.Caption = "Gelöschte Einträge anzeigen";
            this.rbtnShowDeletedEntries.Id = 84;
            this.rbtnShowDeletedEntries.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("rbtnShowDeletedEntries.ImageOptions.Image")));
            this.rbtnShowDeletedEntries.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbtnShowDeletedEntries.ImageOptions.LargeImage")));
            this.rbtnShowDeletedEntries.Name = "rbtnShowDeletedEntries";
            this.rbtnShowDeletedEntries.CheckedChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnShowDeletedEntries_CheckedChanged);
            // 
            // rbtnDeletePermanently
            // 
            this.rbtnDeletePermanently.Caption = "Dauerhaft entfernen";
            this.rbtnDeletePermanently.Id = 85;
            this.rbtnDeletePermanently.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("rbtnDeletePermanently.ImageOptions.Image")));
            this.rbtnDeletePermanently.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbtnDeletePermanently.ImageOptions.LargeImage")));
            this.rbtnDeletePermanently.Name = "rbtnDeletePermanently";
            this.rbtnDeletePermanently.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnDeletePermanently_ItemClick);
            // 
            // barButtonItem18
            // 
            this.barButtonItem18.Caption = "barButtonItem18";
            this.barButtonItem18.CategoryGuid = new System.Guid("6ffddb2b-9015-4d97-a4c1-91613e0ef537");
            this.barButtonItem18.Id = 1;
            this.barButtonItem18.Name = "barButtonItem18";
            // 
            // rbtnShowFulltext
            // 
            this.rbtnShowFulltext.Caption = "Volltextinhalt anzeigen";
            this.rbtnShowFulltext.Id = 2;
            this.rbtnShowFulltext.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("rbtnShowFulltext.ImageOptions.Image")));
            this.rbtnShowFulltext.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbtnShowFulltext.ImageOptions.LargeImage")));
            this.rbtnShowFulltext.Name = "rbtnShowFulltext";
            this.rbtnShowFulltext.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnShowFulltext_ItemClick);
            // 
            // rbtnAddFulltext
            // 
            this.rbtnAddFulltext.Caption = "Zum Volltext hinzufügen";
            this.rbtnAddFulltext.Id = 3;
            this.rbtnAddFulltext.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("rbtnAddFulltext.ImageOptions.Image")));
            this.rbtnAddFulltext.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbtnAddFulltext.ImageOptions.LargeImage")));
            this.rbtnAddFulltext.Name = "rbtnAddFulltext";
            this.rbtnAddFulltext.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnAddFulltext_ItemClick);
            // 
            // rbtnRemoveFulltext
            // 
            this.rbtnRemoveFulltext.Caption = "Vom Volltext entfernen";
            this.rbtnRemoveFulltext.Id = 4;
            this.rbtnRemoveFulltext.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("rbtnRemoveFulltext.ImageOptions.Image")));
            this.rbtnRemoveFulltext.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbtnRemoveFulltext.ImageOptions.LargeImage")));
            this.rbtnRemoveFulltext.Name = "rbtnRemoveFulltext";
            this.rbtnRemoveFulltext.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnRemoveFulltext_ItemClick);
            // 
            // barStaticItem7
            // 
            this.barStaticItem7.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
            this.barStaticItem7.Caption = "barStaticItem7";
            this.barStaticItem7.Id = 5;
            this.barStaticItem7.Name = "barStaticItem7";
            // 
            // lblJobDisplay
            // 
            this.lblJobDisplay.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
            this.lblJobDisplay.Caption = "{0} Jobs aktiv";
            this.lblJobDisplay.Id = 6;
            this.lblJobDisplay.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("lblJobDisplay.ImageOptions.Image")));
            this.lblJobDisplay.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("lblJobDisplay.ImageOptions.LargeImage")));
            this.lblJobDisplay.Name = "lblJobDisplay";
            this.lblJobDisplay.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.lblJobDisplay.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            // 
            // rbtnCountEntries
            // 
            this.rbtnCountEntries.Caption = "Einträge zählen";
            this.rbtnCountEntries.Id = 7;
            this.rbtnCountEntries.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("rbtnCountEntries.ImageOptions.Image")));
            this.rbtnCountEntries.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbtnCountEntries.ImageOptions.LargeImage")));
            this.rbtnCountEntries.Name = "rbtnCountEntries";
            this.rbtnCountEntries.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnCountEntries_ItemClick);
            // 
            // rbtnShowExternalLinks
            // 
            this.rbtnShowExternalLinks.Caption = "Externe Links Übersicht";
            this.rbtnShowExternalLinks.Id = 1;
            this.rbtnShowExternalLinks.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("rbtnShowExternalLinks.ImageOptions.Image")));
            this.rbtnShowExternalLinks.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbtnShowExternalLinks.ImageOptions.LargeImage")));
            this.rbtnShowExternalLinks.Name = "rbtnShowExternalLinks";
            this.rbtnShowExternalLinks.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnShowExternalLinks_ItemClick);
            // 
            // rbtnLinks
            // 
            this.rbtnLinks.Caption = "Links";
            this.rbtnLinks.Id = 2;
            this.rbtnLinks.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("rbtnLinks.ImageOptions.Image")));
            this.rbtnLinks.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbtnLinks.ImageOptions.LargeImage")));
            this.rbtnLinks.Name = "rbtnLinks";
            this.rbtnLinks.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnLinks_ItemClick);
            // 
            // rbtnCreateExternalLinks
            // 
            this.rbtnCreateExternalLinks.Caption = "Externen Link erstellen";
            this.rbtnCreateExternalLinks.Id = 3;
            this.rbtnCreateExternalLinks.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("rbtnCreateExternalLinks.ImageOptions.Image")));
            this.rbtnCreateExternalLinks.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbtnCreateExternalLinks.ImageOptions.LargeImage")));
            this.rbtnCreateExternalLinks.Name = "rbtnCreateExternalLinks";
            this.rbtnCreateExternalLinks.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnCreateExternalLinks_ItemClick);
            // 
            // rbtnFilingAuto
            // 
            this.rbtnFilingAuto.Caption = "Automatisierte Ablage";
            this.rbtnFilingAuto.Id = 4;
            this.rbtnFilingAuto.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("rbtnFilingAuto.ImageOptions.Image")));
            this.rbtnFilingAuto.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbtnFilingAuto.ImageOptions.LargeImage")));
            this.rbtnFilingAuto.Name = "rbtnFilingAuto";
            this.rbtnFilingAuto.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnFilingAuto_ItemClick);
            // 
            // rbtnGotoItem
            // 
            this.rbtnGotoItem.Caption = "Gehe Zu";
            this.rbtnGotoItem.CategoryGuid = new System.Guid("6ffddb2b-9015-4d97-a4c1-91613e0ef537");
            this.rbtnGotoItem.Id = 5;
            this.rbtnGotoItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("rbtnGotoItem.ImageOptions.Image")));
            this.rbtnGotoItem.Name = "rbtnGotoItem";
            this.rbtnGotoItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnGotoItem_ItemClick);
            // 
            // miAttachments
            // 
            this.miAttachments.Caption = "Dateianbindung";
            this.miAttachments.Enabled = false;
            this.miAttachments.Id = 7;
            this.miAttachments.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("miAttachments.ImageOptions.Image")));
            this.miAttachments.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("miAttachments.ImageOptions.LargeImage")));
            this.miAttachments.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.miAddAttachment),
            new DevExpress.XtraBars.LinkPersistInfo(this.miAttachmentOpen),
            new DevExpress.XtraBars.LinkPersistInfo(this.miAttachmentVersionHistory),
            new DevExpress.XtraBars.LinkPersistInfo(this.miAttachmentSave),
            new DevExpress.XtraBars.LinkPersistInfo(this.miAttachmentDelete)});
            this.miAttachments.Name = "miAttachments";
            // 
            // miAddAttachment
            // 
            this.miAddAttachment.Caption = "Dateianbindung hinzufügen";
            this.miAddAttachment.Id = 8;
            this.miAddAttachment.Name = "miAddAttachment";
            // 
            // miAttachmentOpen
            // 
            this.miAttachmentOpen.Caption = "Dateianbindung öffnen";
            this.miAttachmentOpen.Enabled = false;
            this.miAttachmentOpen.Id = 9;
            this.miAttachmentOpen.Name = "miAttachmentOpen";
            this.miAttachmentOpen.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.miAttachmentOpen_ItemClick);
            // 
            // miAttachmentVersionHistory
            // 
            this.miAttachmentVersionHistory.Caption = "Versionen der Dateianbindung";
            this.miAttachmentVersionHistory.Enabled = false;
            this.miAttachmentVersionHistory.Id = 10;
            this.miAttachmentVersionHistory.Name = "miAttachmentVersionHistory";
            // 
            // miAttachmentSave
            // 
            this.miAttachmentSave.Caption = "Dateianbindung speichern unter";
            this.miAttachmentSave.Enabled = false;
            this.miAttachmentSave.Id = 11;
            this.miAttachmentSave.Name = "miAttachmentSave";
            this.miAttachmentSave.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.miAttachmentSave_ItemClick);
            // 
            // miAttachmentDelete
            // 
            this.miAttachmentDelete.Caption = "Dateianbindung löschen";
            this.miAttachmentDelete.Enabled = false;
            this.miAttachmentDelete.Id = 12;
            this.miAttachmentDelete.Name = "miAttachmentDelete";
            // 
            // rbtnLoadNewVersion
            // 
            this.rbtnLoadNewVersion.Caption = "Neue Version laden";
            this.rbtnLoadNewVersion.Enabled = false;
            this.rbtnLoadNewVersion.Id = 1;
            this.rbtnLoadNewVersion.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("rbtnLoadNewVersion.ImageOptions.Image")));
            this.rbtnLoadNewVersion.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbtnLoadNewVersion.ImageOptions.LargeImage")));
            this.rbtnLoadNewVersion.Name = "rbtnLoadNewVersion";
            this.rbtnLoadNewVersion.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnLoadNewVersion_ItemClick);
            // 
            // rbtnExportSearchExcel
            // 
            this.rbtnExportSearchExcel.Caption = "Excel-Export";
            this.rbtnExportSearchExcel.Id = 2;
            this.rbtnExportSearchExcel.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("rbtnExportSearchExcel.ImageOptions.Image")));
            this.rbtnExportSearchExcel.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbtnExportSearchExcel.ImageOptions.LargeImage")));
            this.rbtnExportSearchExcel.Name = "rbtnExportSearchExcel";
            this.rbtnExportSearchExcel.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.rbtnExportSearchExcel.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnExportSearchExcel_ItemClick);
            // 
            // rbtnExportSearchHtml
            // 
            this.rbtnExportSearchHtml.Caption = "HTML-Export";
            this.rbtnExportSearchHtml.Id = 3;
            this.rbtnExportSearchHtml.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("rbtnExportSearchHtml.ImageOptions.Image")));
            this.rbtnExportSearchHtml.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbtnExportSearchHtml.ImageOptions.LargeImage")));
            this.rbtnExportSearchHtml.Name = "rbtnExportSearchHtml";
            this.rbtnExportSearchHtml.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnExportSearchHtml_ItemClick);
            // 
            // rbtnFeed
            // 
            this.rbtnFeed.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
            this.rbtnFeed.Caption = "Feed";
            this.rbtnFeed.Enabled = false;
            this.rbtnFeed.Id = 4;
            this.rbtnFeed.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("rbtnFeed.ImageOptions.Image")));
            this.rbtnFeed.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbtnFeed.ImageOptions.LargeImage")));
            this.rbtnFeed.Name = "rbtnFeed";
            this.rbtnFeed.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnFeed_ItemClick);
            // 
            // rbtnStartWorkflow
            // 
            this.rbtnStartWorkflow.Caption = "Workflow starten";
            this.rbtnStartWorkflow.Id = 6;
            this.rbtnStartWorkflow.ImageOptions.SvgImage = global::ECMCommander.Properties.Resources.workflow_svgrepo_com;
            this.rbtnStartWorkflow.Name = "rbtnStartWorkflow";
            this.rbtnStartWorkflow.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnStartWorkflow_ItemClick);
            // 
            // rbtnWorkflowDesigner
            // 
            this.rbtnWorkflowDesigner.Caption = "Workflow Designer";
            this.rbtnWorkflowDesigner.Id = 7;
            this.rbtnWorkflowDesigner.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("rbtnWorkflowDesigner.ImageOptions.Image")));
            this.rbtnWorkflowDesigner.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbtnWorkflowDesigner.ImageOptions.LargeImage")));
            this.rbtnWorkflowDesigner.Name = "rbtnWorkflowDesigner";
            this.rbtnWorkflowDesigner.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnWorkflowDesigner_ItemClick);
            // 
            // rbtnCheckout
            // 
            this.rbtnCheckout.Caption = "Check-Out";
            this.rbtnCheckout.Enabled = false;
            this.rbtnCheckout.Id = 8;
            this.rbtnCheckout.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("rbtnCheckout.ImageOptions.Image")));
            this.rbtnCheckout.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbtnCheckout.ImageOptions.LargeImage")));
            this.rbtnCheckout.Name = "rbtnCheckout";
            this.rbtnCheckout.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnCheckout_ItemClick);
            // 
            // rbtnCheckin
            // 
            this.rbtnCheckin.Caption = "Check-In";
            this.rbtnCheckin.Enabled = false;
            this.rbtnCheckin.Id = 9;
            this.rbtnCheckin.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("rbtnCheckin.ImageOptions.Image")));
            this.rbtnCheckin.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbtnCheckin.ImageOptions.LargeImage")));
            this.rbtnCheckin.Name = "rbtnCheckin";
            this.rbtnCheckin.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rbtnCheckin_ItemClick);
            // 
            // btnAIChat
            // 
            this.btnAIChat.Caption = "AI-Chat";
            this.btnAIChat.Id = 10;
            this.btnAIChat.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("btnAIChat.ImageOptions.SvgImage")));
            this.btnAIChat.Name = "btnAIChat";
            this.btnAIChat.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnAIChat_ItemClick);
            // 
            // tabStart
            // 
            this.tabStart.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.grpStartNew,
            this.grpStartSend,
            this.grpStartDelete,
            this.grpPrint,
            this.grpAi});
            this.tabStart.Name = "tabStart";
            this.tabStart.Text = "Start";
            // 
            // grpStartNew
            // 
            this.grpStartNew.ItemLinks.Add(this.rbtnAddDocument);
            this.grpStartNew.ItemLinks.Add(this.rbtnAddFolder);
            this.grpStartNew.Name = "grpStartNew";
            this.grpStartNew.Text = "Neu";
            // 
            // grpStartSend
            // 
            this.grpStartSend.ItemLinks.Add(this.rbtnEmail);
            this.grpStartSend.ItemLinks.Add(this.rbtnEmailLink);
            this.grpStartSend.ItemLinks.Add(this.rbtnEmailPDF);
            this.grpStartSend.Name = "grpStartSend";
            this.grpStartSend.Text = "Versenden";
            // 
            // grpStartDelete
            // 
            this.grpStartDelete.ItemLinks.Add(this.rbtnDelete);
            this.grpStartDelete.Name = "grpStartDelete";
            this.grpStartDelete.Text = "Löschen";
            // 
            // grpPrint
            // 
            this.grpPrint.ItemLinks.Add(this.rbtnPrint);
            this.grpPrint.Name = "grpPrint";
            this.grpPrint.Text = "Drucken";
            // 
            // grpAi
            // 
            this.grpAi.ItemLinks.Add(this.btnAIChat);
            this.grpAi.Name = "grpAi";
            this.grpAi.Text = "AI";
            // 
            // tabDocument
            // 
            this.tabDocument.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.grpDocumentExpand,
            this.grpExternalLinks,
            this.grpAttachments,
            this.grpCheckoutCheckin});
            this.tabDocument.Name = "tabDocument";
            this.tabDocument.Text = "Dokument";
            // 
            // grpDocumentExpand
            // 
            this.grpDocumentExpand.ItemLinks.Add(this.rbtnLoadNewVersion);
            this.grpDocumentExpand.Name = "grpDocumentExpand";
            this.grpDocumentExpand.Text = "Erweitern";
            // 
            // grpExternalLinks
            // 
            this.grpExternalLinks.ItemLinks.Add(this.rbtnCreateExternalLinks);
            this.grpExternalLinks.ItemLinks.Add(this.rbtnShowExternalLinks);
            this.grpExternalLinks.Name = "grpExternalLinks";
            this.grpExternalLinks.Text = "Externe Links";
            // 
            // grpAttachments
            // 
            this.grpAttachments.ItemLinks.Add(this.miAttachments);
            this.grpAttachments.Name = "grpAttachments";
            this.grpAttachments.Text = "Dateianbindung";
            // 
            // grpCheckoutCheckin
            // 
            this.grpCheckoutCheckin.ItemLinks.Add(this.rbtnCheckout);
            this.grpCheckoutCheckin.ItemLinks.Add(this.rbtnCheckin);
            this.grpCheckoutCheckin.ItemLinks.Add(this.rbtnDiscardChanges);
            this.grpCheckoutCheckin.Name = "grpCheckoutCheckin";
            this.grpCheckoutCheckin.Text = "Bearbeitung";
            // 
            // tabArchive
            // 
            this.tabArchive.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.grpImportExport,
            this.grpArchiveView,
            this.grpLinks,
            this.grpArchiveInformation,
            this.grpRecycleBin,
            this.grpAdministration});
            this.tabArchive.Name = "tabArchive";
            this.tabArchive.Text = "Archiv";
            // 
            // grpImportExport
            // 
            this.grpImportExport.ItemLinks.Add(this.rbtnExport);
            this.grpImportExport.ItemLinks.Add(this.rbtnImport);
            this.grpImportExport.Name = "grpImportExport";
            this.grpImportExport.Text = "Import/Export";
            // 
            // grpArchiveView
            // 
            this.grpArchiveView.ItemLinks.Add(this.miFontColors);
            this.grpArchiveView.ItemLinks.Add(this.miSortMode);
            this.grpArchiveView.Name = "grpArchiveView";
            this.grpArchiveView.Text = "Ansicht";
            // 
            // grpLinks
            // 
            this.grpLinks.ItemLinks.Add(this.rbtnLinks);
            this.grpLinks.Name = "grpLinks";
            this.grpLinks.Text = "Links";
            // 
            // grpArchiveInformation
            // 
            this.grpArchiveInformation.ItemLinks.Add(this.rbtnReport);
            this.grpArchiveInformation.ItemLinks.Add(this.rbtnCountEntries);
            this.grpArchiveInformation.Name = "grpArchiveInformation";
            this.grpArchiveInformation.Text = "Informationen";
            // 
            // grpRecycleBin
            // 
            this.grpRecycleBin.ItemLinks.Add(this.rbtnShowDeletedEntries);
            this.grpRecycleBin.ItemLinks.Add(this.rbtnDeletePermanently);
            this.grpRecycleBin.Name = "grpRecycleBin";
            this.grpRecycleBin.Text = "Papierkorb";
            // 
            // grpAdministration
            // 
            this.grpAdministration.ItemLinks.Add(this.rbtnShowFulltext);
            this.grpAdministration.ItemLinks.Add(this.rbtnAddFulltext);
            this.grpAdministration.ItemLinks.Add(this.rbtnRemoveFulltext);
            this.grpAdministration.Name = "grpAdministration";
            this.grpAdministration.Text = "Administration";
            // 
            // tabPostbox
            // 
            this.tabPostbox.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.grpPostboxScan,
            this.ribbonPageGroup1,
            this.grpPostboxSend,
            this.grpPostboxBarcode,
            this.grpPostboxFiling,
            this.grpPostboxDelete});
            this.tabPostbox.Name = "tabPostbox";
            this.tabPostbox.Text = "Erfassung";
            // 
            // grpPostboxScan
            // 
            this.grpPostboxScan.ItemLinks.Add(this.rbtnScanMultiple);
            this.grpPostboxScan.ItemLinks.Add(this.rbtnScanSingle);
            this.grpPostboxScan.ItemLinks.Add(this.rbtnSelectScanSource);
            this.grpPostboxScan.ItemLinks.Add(this.rbtnCloseScanUI);
            this.grpPostboxScan.Name = "grpPostboxScan";
            this.grpPostboxScan.Text = "Scannen";
            // 
            // ribbonPageGroup1
            // 
            this.ribbonPageGroup1.ItemLinks.Add(this.rbtnClip);
            this.ribbonPageGroup1.ItemLinks.Add(this.rbtnUnclip);
            this.ribbonPageGroup1.Name = "ribbonPageGroup1";
            this.ribbonPageGroup1.Text = "Bearbeitung";
            // 
            // grpPostboxSend
            // 
            this.grpPostboxSend.ItemLinks.Add(this.mnuPostboxTransfer);
            this.grpPostboxSend.ItemLinks.Add(this.rbtnShowSubPostbox);
            this.grpPostboxSend.Name = "grpPostboxSend";
            this.grpPostboxSend.Text = "Versand/Kopie";
            // 
            // grpPostboxBarcode
            // 
            this.grpPostboxBarcode.ItemLinks.Add(this.mnuBarcodeRecognition);
            this.grpPostboxBarcode.ItemLinks.Add(this.barEditItem1);
            this.grpPostboxBarcode.ItemLinks.Add(this.barCheckItem1);
            this.grpPostboxBarcode.Name = "grpPostboxBarcode";
            this.grpPostboxBarcode.Text = "Barcode";
            // 
            // grpPostboxFiling
            // 
            this.grpPostboxFiling.ItemLinks.Add(this.rbtnFilingAuto);
            this.grpPostboxFiling.Name = "grpPostboxFiling";
            this.grpPostboxFiling.Text = "Ablage";
            // 
            // grpPostboxDelete
            // 
            this.grpPostboxDelete.ItemLinks.Add(this.rbtnDeleteAcquire);
            this.grpPostboxDelete.Name = "grpPostboxDelete";
            this.grpPostboxDelete.Text = "Löschen";
            // 
            // tabTasks
            // 
            this.tabTasks.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.grpTasksEdit,
            this.grpTasksOrganize,
            this.grpTasksDisplay,
            this.grpTasksStart,
            this.grpTasksOverview});
            this.tabTasks.Name = "tabTasks";
            this.tabTasks.Text = "Aufgaben";
            // 
            // grpTasksEdit
            // 
            this.grpTasksEdit.ItemLinks.Add(this.rbtnTasksForward);
            this.grpTasksEdit.ItemLinks.Add(this.rbtnTasksTakeover);
            this.grpTasksEdit.Name = "grpTasksEdit";
            this.grpTasksEdit.Text = "Bearbeiten";
            // 
            // grpTasksOrganize
            // 
            this.grpTasksOrganize.ItemLinks.Add(this.rbtnTasksHandoff);
            this.grpTasksOrganize.ItemLinks.Add(this.rbtnWorkflowDelegate);
            this.grpTasksOrganize.ItemLinks.Add(this.rbtnTasksPostpone);
            this.grpTasksOrganize.ItemLinks.Add(this.rbtnWorkflowShow);
            this.grpTasksOrganize.Name = "grpTasksOrganize";
            this.grpTasksOrganize.Text = "Organisieren";
            // 
            // grpTasksDisplay
            // 
            this.grpTasksDisplay.ItemLinks.Add(this.rchkTasksGroups);
            this.grpTasksDisplay.ItemLinks.Add(this.rchkTasksSubs);
            this.grpTasksDisplay.ItemLinks.Add(this.rchkTasksEscalation);
            this.grpTasksDisplay.Name = "grpTasksDisplay";
            this.grpTasksDisplay.Text = "Anzeige";
            // 
            // grpTasksStart
            // 
            this.grpTasksStart.ItemLinks.Add(this.rbtnStartWorkflow);
            this.grpTasksStart.Name = "grpTasksStart";
            this.grpTasksStart.Text = "Workflow starten";
            // 
            // grpTasksOverview
            // 
            this.grpTasksOverview.ItemLinks.Add(this.rbtnWorkflowOverview);
            this.grpTasksOverview.Name = "grpTasksOverview";
            this.grpTasksOverview.Text = "Übersichten";
            // 
            // tabAdministration
            // 
            this.tabAdministration.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.ribbonPageGroup5,
            this.ribbonPageGroup10,
            this.ribbonPageGroup2});
            this.tabAdministration.Name = "tabAdministration";
            this.tabAdministration.Text = "Administration";
            // 
            // ribbonPageGroup5
            // 
            this.ribbonPageGroup5.ItemLinks.Add(this.rbtnScriptEditor);
            this.ribbonPageGroup5.Name = "ribbonPageGroup5";
            this.ribbonPageGroup5.Text = "Skripte";
            // 
            // ribbonPageGroup10
            // 
            this.ribbonPageGroup10.ItemLinks.Add(this.barEditItem3, false, "", "", true);
            this.ribbonPageGroup10.ItemLinks.Add(this.barEditItem4, false, "", "", true);
            this.ribbonPageGroup10.ItemLinks.Add(this.barButtonGroup1);
            this.ribbonPageGroup10.ItemLinks.Add(this.barButtonItem3);
            this.ribbonPageGroup10.ItemLinks.Add(this.barButtonItem4);
            this.ribbonPageGroup10.Name = "ribbonPageGroup10";
            this.ribbonPageGroup10.Text = "Listen && Benachrichtigungen";
            // 
            // ribbonPageGroup2
            // 
            this.ribbonPageGroup2.ItemLinks.Add(this.rbtnWorkflowDesigner);
            this.ribbonPageGroup2.Name = "ribbonPageGroup2";
            this.ribbonPageGroup2.Text = "Workflows";
            // 
            // tabView
            // 
            this.tabView.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.grpDocView,
            this.grpViewSkins});
            this.tabView.Name = "tabView";
            this.tabView.Text = "Ansicht";
            // 
            // grpDocView
            // 
            this.grpDocView.ItemLinks.Add(this.rbtnFeed);
            this.grpDocView.Name = "grpDocView";
            this.grpDocView.Text = "Dokumentenanzeige";
            // 
            // grpViewSkins
            // 
            this.grpViewSkins.ItemLinks.Add(this.skinGalleryBarItem);
            this.grpViewSkins.Name = "grpViewSkins";
            this.grpViewSkins.Text = "Skins";
            // 
            // tabSearch
            // 
            this.tabSearch.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.grpSearchMain,
            this.grpSearchFilters,
            this.grpSearchExport});
            this.tabSearch.Name = "tabSearch";
            this.tabSearch.Text = "Recherche";
            // 
            // grpSearchMain
            // 
            this.grpSearchMain.ItemLinks.Add(this.rbtnDoSearch);
            this.grpSearchMain.Name = "grpSearchMain";
            this.grpSearchMain.Text = "Suche";
            // 
            // grpSearchFilters
            // 
            this.grpSearchFilters.ItemLinks.Add(this.rbtnFilterMask);
            this.grpSearchFilters.ItemLinks.Add(this.rbtnFilterDate);
            this.grpSearchFilters.ItemLinks.Add(this.rbtnFilterIndex);
            this.grpSearchFilters.ItemLinks.Add(this.rbtnFilterType);
            this.grpSearchFilters.ItemLinks.Add(this.rbtnFilterCreatedBy);
            this.grpSearchFilters.Name = "grpSearchFilters";
            this.grpSearchFilters.Text = "Filter";
            // 
            // grpSearchExport
            // 
            this.grpSearchExport.ItemLinks.Add(this.rbtnExportSearchExcel);
            this.grpSearchExport.ItemLinks.Add(this.rbtnExportSearchHtml);
            this.grpSearchExport.Name = "grpSearchExport";
            this.grpSearchExport.Text = "Export";
            // 
            // repositoryItemRichEditFontSizeEdit1
            // 
            this.repositoryItemRichEditFontSizeEdit1.AutoHeight = false;
            this.repositoryItemRichEditFontSizeEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemRichEditFontSizeEdit1.Name = "repositoryItemRichEditFontSizeEdit1";
            // 
            // repositoryItemCheckEdit1
            // 
            this.repositoryItemCheckEdit1.AutoHeight = false;
            this.repositoryItemCheckEdit1.Caption = "Check";
            this.repositoryItemCheckEdit1.Name = "repositoryItemCheckEdit1";
            // 
            // ribbonStatusBar
            // 
            this.ribbonStatusBar.ItemLinks.Add(this.rmiArcPaths);
            this.ribbonStatusBar.ItemLinks.Add(this.lblJobDisplay);
            this.ribbonStatusBar.ItemLinks.Add(this.lblStatus, true);
            this.ribbonStatusBar.Location = new System.Drawing.Point(0, 696);
            this.ribbonStatusBar.Name = "ribbonStatusBar";
            this.ribbonStatusBar.Ribbon = this.ribbon;
            this.ribbonStatusBar.Size = new System.Drawing.Size(1135, 24);
            // 
            // tmrJobRefresh
            // 
            this.tmrJobRefresh.Tick += new System.EventHandler(this.tmrJobRefresh_Tick);
            // 
            // alertControl1
            // 
            this.alertControl1.AutoFormDelay = 3000;
            // 
            // officeNavigationBar1
            // 
            this.officeNavigationBar1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.officeNavigationBar1.Items.AddRange(new DevExpress.XtraBars.Navigation.NavigationBarItem[] {
            this.nbiTiles,
            this.nbiArchive,
            this.nbiClipboard,
            this.nbiPostbox,
            this.nbiSearch,
            this.nbiTasks,
            this.nbiCheckout});
            this.officeNavigationBar1.Location = new System.Drawing.Point(0, 650);
            this.officeNavigationBar1.Name = "officeNavigationBar1";
            this.officeNavigationBar1.Size = new System.Drawing.Size(1135, 46);
            this.officeNavigationBar1.TabIndex = 9;
            this.officeNavigationBar1.Text = "officeNavigationBar1";
            this.officeNavigationBar1.ItemClick += new DevExpress.XtraBars.Navigation.NavigationBarItemClickEventHandler(this.officeNavigationBar1_ItemClick);
            // 
            // nbiTiles
            // 
            this.nbiTiles.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("nbiTiles.ImageOptions.SvgImage")));
            this.nbiTiles.ImageOptions.SvgImageSize = new System.Drawing.Size(32, 32);
            this.nbiTiles.Name = "nbiTiles";
            this.nbiTiles.Text = "Kacheln";
            // 
            // nbiArchive
            // 
            this.nbiArchive.Name = "nbiArchive";
            this.nbiArchive.Text = "Archiv";
            // 
            // nbiClipboard
            // 
            this.nbiClipboard.Name = "nbiClipboard";
            this.nbiClipboard.Text = "Klemmbrett";
            // 
            // nbiPostbox
            // 
            this.nbiPostbox.Name = "nbiPostbox";
            this.nbiPostbox.Text = "Postbox";
            // 
            // nbiSearch
            // 
            this.nbiSearch.Name = "nbiSearch";
            this.nbiSearch.Text = "Suche";
            // 
            // nbiTasks
            // 
            this.nbiTasks.Name = "nbiTasks";
            this.nbiTasks.Text = "Aufgaben";
            // 
            // nbiCheckout
            // 
            this.nbiCheckout.Name = "nbiCheckout";
            this.nbiCheckout.Text = "Checkout";
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.ContextMenuStrip = this.cmNotifyIcon;
            this.notifyIcon1.Text = "ECMCommander Workspace";
            this.notifyIcon1.Visible = true;
            // 
            // cmNotifyIcon
            // 
            this.cmNotifyIcon.ImageScalingSize = new System.Drawing.Size(36, 36);
            this.cmNotifyIcon.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miNILogFile,
            this.miMenuAbout,
            this.toolStripSeparator1,
            this.miNIExit});
            this.cmNotifyIcon.Name = "cmNotifyIcon";
            this.cmNotifyIcon.Size = new System.Drawing.Size(215, 82);
            // 
            // miNILogFile
            // 
            this.miNILogFile.Name = "miNILogFile";
            this.miNILogFile.Size = new System.Drawing.Size(214, 24);
            this.miNILogFile.Text = "Log-Datei";
            this.miNILogFile.Click += new System.EventHandler(this.miNILogFile_Click);
            // 
            // miMenuAbout
            // 
            this.miMenuAbout.Name = "miMenuAbout";
            this.miMenuAbout.Size = new System.Drawing.Size(214, 24);
            this.miMenuAbout.Text = "Über das Programm...";
            this.miMenuAbout.Click += new System.EventHandler(this.miMenuAbout_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(211, 6);
            // 
            // miNIExit
            // 
            this.miNIExit.Name = "miNIExit";
            this.miNIExit.Size = new System.Drawing.Size(214, 24);
            this.miNIExit.Text = "Beenden";
            this.miNIExit.Click += new System.EventHandler(this.miNIExit_Click);
            // 
            // grpTiles
            // 
            this.grpTiles.Caption = "Kacheln";
            this.grpTiles.ControlContainer = this.nbgContainerTiles;
            this.grpTiles.Expanded = true;
            this.grpTiles.GroupClientHeight = 80;
            this.grpTiles.GroupStyle = DevExpress.XtraNavBar.NavBarGroupStyle.ControlContainer;
            this.grpTiles.Name = "grpTiles";
            // 
            // nbgContainerTiles
            // 
            this.nbgContainerTiles.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.nbgContainerTiles.Appearance.Options.UseBackColor = true;
            this.nbgContainerTiles.Name = "nbgContainerTiles";
            this.nbgContainerTiles.Size = new System.Drawing.Size(224, 389);
            this.nbgContainerTiles.TabIndex = 6;
            // 
            // FormCommander
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1135, 720);
            this.Controls.Add(this.panelContainer);
            this.Controls.Add(this.officeNavigationBar1);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Controls.Add(this.ribbon);
            this.Controls.Add(this.ribbonStatusBar);
            this.IconOptions.Icon = ((System.Drawing.Icon)(resources.GetObject("FormCommander.IconOptions.Icon")));
            this.Name = "FormCommander";
            this.Ribbon = this.ribbon;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.StatusBar = this.ribbonStatusBar;
            this.Text = "Repository Commander 1.0";
            ((System.ComponentModel.ISupportInitialize)(this.panelMain)).EndInit();
            this.panelMain.ResumeLayout(false);
            this.panelMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemProgressBar1)).EndInit();
            this.panelTop.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.nbMain)).EndInit();
            this.nbMain.ResumeLayout(false);
            this.navBarGroupControlContainer1.ResumeLayout(false);
            this.panelArchive.ResumeLayout(false);
            this.navBarGroupControlContainer2.ResumeLayout(false);
            this.panelClipboard.ResumeLayout(false);
            this.navBarGroupControlContainer3.ResumeLayout(false);
            this.navBarGroupControlContainer5.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelContainer)).EndInit();
            this.panelContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.webBrowser1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nbRight)).EndInit();
            this.nbRight.ResumeLayout(false);
            this.navBarGroupControlContainer7.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.wbFeeds)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemNavBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitter1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemBrowser)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitter2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemViewer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitter3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemRightNavBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitter4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ribbon)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.applicationMenu1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbFontColors)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemRichEditFontSizeEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.officeNavigationBar1)).EndInit();
            this.cmNotifyIcon.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
