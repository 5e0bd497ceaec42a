/*
 * Builds the main ribbon form's working state once it has been constructed. The constructor runs
 * the designer setup and then PostInitSafe, which wraps PostInit so that any startup failure is
 * logged and shown instead of thrown. PostInit wires ribbon items, publishes the wrapper to
 * Program, fills the skin menu and hands off to PostInitFullUI. PostInitFullUI adapts the UI to a
 * connected or disconnected session and to scan-client mode, restores saved layout, and hooks
 * explorer and tree events. It then sets m_isInitialized, m_layoutDone and the COM server's
 * IsReady flag. The remaining helpers manage public downloads, full-text jobs, check-in and
 * unloading preview controls.
 */
namespace ECMCommander.Forms {
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Windows.Forms;
	using DevExpress.LookAndFeel;
	using DevExpress.Skins;
	using DevExpress.XtraBars;
	using DevExpress.XtraBars.Alerter;
	using DevExpress.XtraBars.Helpers;
	using DevExpress.XtraEditors;
	using DevExpress.XtraLayout.Utils;
	using ECMCommander.Configuration;
	using ECMCommander.Interfaces;
	using ECMCommander.UI.Preview;
	using Belveza.Runtime.Wrappers.ELOIndexServerBS;
	using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;

	public partial class FormCommander : DevExpress.XtraBars.Ribbon.RibbonForm, IActivator, IViewerSite, IExplorerSite, ECMCommander.ComServer.IMainForm, System.ComponentModel.ISynchronizeInvoke
	{
		/// <summary>
		/// Single reused overview window; its FormClosed handler resets this to null so that
		/// showExternalLinksOverview creates a fresh one next time.
		/// </summary>
		private ExternalLinksOverviewForm m_externalLinksOverviewForm = null;
		private string m_activeFileName = string.Empty;
		private IPreviewControl m_activePreviewControl = null;
		private bool m_previewEventsHooked = false;
		/// <summary>
		/// Only assigned when a wrapper was supplied at startup; it stays null in a disconnected
		/// session.
		/// </summary>
		private ELOColorList m_colorList = null;
		private DevExpress.XtraNavBar.NavBarGroup m_dragStartGroup = null;
		/// <summary>
		/// Becomes true in PostInitFullUI once the tree, clipboard and navigation-bar handlers are
		/// attached, before the saved window size and state are applied.
		/// </summary>
		private bool m_isInitialized = false;
		private ELORepositoryNode m_currentObject = null;
		/// <summary>
		/// Every tree in this list receives Program.TreeViewImages during PostInitFullUI.
		/// </summary>
		private List<ECMCommander.UI.ArchiveTree> m_arcTreeControls = new List<ECMCommander.UI.ArchiveTree>();
		private ViewerToolbarHandler m_viewerToolbarHandler = null;
		private bool m_hasForm = false;
		/// <summary>
		/// Set near the end of PostInitFullUI, just before the COM server is marked ready.
		/// </summary>
		private bool m_layoutDone = false;
		private string m_layoutCode = null;
		/// <summary>
		/// Lock object held in setFulltextFlag while the alert is shown and the job is registered.
		/// </summary>
		private object m_syncObject = new object();
		private ECMCommander.Commands.CommonCommands m_commonCommands = null;
		private DevExpress.XtraBars.BarButtonItem m_removeLockButton = null;
		private DevExpress.XtraBars.BarButtonItem m_registerComServerButton = null;
		private DevExpress.XtraBars.BarButtonItem m_workflowTemplatesButton = null;
		private DevExpress.XtraBars.BarButtonItem m_moveDocumentsButton = null;
		private DevExpress.XtraBars.BarButtonItem m_userManagerButton = null;
		private DevExpress.XtraBars.SkinDropDownButtonItem m_skinDropDownButton = null;
		private DevExpress.XtraBars.SkinPaletteDropDownButtonItem m_skinPaletteDropDownButton = null;
		private DevExpress.XtraBars.BarButtonItem m_checkPermissionsButton = null;
		private DevExpress.XtraBars.BarButtonItem m_flowsReportButton = null;
		private DevExpress.XtraBars.BarButtonItem m_gitExportImportButton = null;
		private DevExpress.XtraBars.BarButtonItem m_helpButton = null;
		private DevExpress.XtraBars.BarButtonItem m_viewDocumentButton = null;
		private DevExpress.XtraBars.BarButtonItem m_viewFormButton = null;
		private DevExpress.XtraBars.BarButtonItem m_viewDocButton = null;
		private DevExpress.XtraBars.BarButtonItem m_btnFolderViewToggle = null;
		private DevExpress.XtraBars.BarButtonItem m_btnMarkdownHtml = null;
		private DevExpress.XtraBars.BarButtonItem m_btnEditLanguageProperties = null;
		private DevExpress.XtraBars.BarButtonItem m_externalOpenButton = null;
		private DevExpress.XtraBars.BarButtonItem m_splitDocumentButton = null;
		private DevExpress.XtraBars.BarButtonItem m_objectEditorButton = null;
		private DevExpress.XtraBars.BarButtonItem m_exportBusinessSolutionsButton = null;
		private DevExpress.XtraBars.BarButtonItem m_editLocalizationButton = null;
		private ELORepositoryNode m_lastSelectedEloFolderNode = null;
		private DevExpress.XtraBars.PopupMenu m_externalOpenMenu = null;
		private DevExpress.XtraBars.Ribbon.RibbonPage m_developmentPage = null;
		private DevExpress.XtraBars.Ribbon.RibbonPageGroup m_developmentToolsGroup = null;
		private DevExpress.XtraBars.Ribbon.RibbonPageGroup m_developmentSchemaGroup = null;
		private DevExpress.XtraBars.Ribbon.RibbonPageGroup m_developmentBusinessSolutionsGroup = null;
		private DevExpress.XtraBars.Ribbon.RibbonPageGroup m_developmentLocalizationGroup = null;
		private WebView2CompatBrowser m_formView = null;
		private DevExpress.XtraNavBar.NavBarGroup m_keywordingSummaryGroup = null;
		private DevExpress.XtraNavBar.NavBarGroupControlContainer m_keywordingSummaryContainer = null;
		private bool m_formViewActive = false;
		private DevExpress.XtraBars.BarEditItem m_primaryProfileSelector = null;
		private DevExpress.XtraEditors.Repository.RepositoryItemComboBox m_primaryProfileRepository = null;
		private bool m_updatingPrimaryProfileSelector = false;
		private ECMCommander.Configuration.CommanderUiSettings m_commanderSettings = null;
		private ECMCommander.Controls.FolderViewControl m_folderView = null;
		private ECMCommander.Controls.NGXFolderViewControl m_ngxFolderView = null;
		private ECMCommander.UI.ArchiveTreeNew.NgxGroupSelectedEventArgs m_currentNgxFolderArgs = null;
		private ELORepositoryNode m_lastEloFolderNode = null;
		private ECMCommander.UI.ArchiveTreeNew.NgxGroupSelectedEventArgs m_lastNgxFolderArgs = null;
		private DevExpress.XtraBars.BarButtonItem m_saveSearchButton = null;
		private DevExpress.XtraBars.BarSubItem m_savedSearchesMenu = null;
		private DevExpress.XtraBars.BarStaticItem m_licenseStatusItem = null;
		private DevExpress.XtraBars.BarStaticItem m_scriptStatusItem = null;
		private ECMCommander.Scripting.RepositoryScriptRuntimeManager m_scriptRuntimeManager = null;
		private DevExpress.XtraEditors.ListBoxControl m_savedSearchList = null;
		private DevExpress.XtraEditors.PanelControl m_savedSearchPanel = null;
		private bool m_folderViewEnabled = true;
		private bool m_savingAppearance = false;
		private IELOIXWrapper m_ixWrapper = null;
		private PreviewAcrobatControl m_previewAcrobat = null;
		private PreviewPDFControl m_previewPdf = null;
		private PreviewMapControl m_previewMap = null;
		private PreviewAnyControl m_previewAny = null;
		private PreviewEditWordControl m_previewWord = null;
		private PreviewCodeControl m_previewCode = null;
		private PreviewEditExcelControl m_previewExcel = null;
		private IELOIXWrapper m_lastConnectedProfileWrapper = null;
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// InitializeComponent has to run first because PostInit and PostInitFullUI work directly
		/// on designer-created controls such as notifyIcon1, arcTree and barManager1.
		/// </summary>
		public FormCommander(IELOIXWrapper ixWrapper) {
			InitializeComponent();
			PostInitSafe(ixWrapper);
		}

		/// <summary>
		/// A failure leaves the form constructed but only partly wired; the exception is logged
		/// through CrashHelper and shown in full rather than propagated to the caller.
		/// </summary>
		protected void PostInitSafe(IELOIXWrapper ixWrapper) {
			try {
				PostInit(ixWrapper);
			}
			catch(Exception ex) {
				CrashHelper.LogMainInitializationException(ex);
				XtraMessageBox.Show("Fehler bei der Initialisierung der Hauptanwendung: " + ex.ToString(), "FEHLER", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		protected void PostInit(IELOIXWrapper ixWrapper) {
			// In hidden mode the tray icon is shown and the window is made fully transparent, so
			// the form runs without being seen.
			notifyIcon1.Visible = Program.HiddenMode;
			if(Program.HiddenMode) {
				Opacity = 0d;
				notifyIcon1.Icon = Icon;
			}

			m_commonCommands = new ECMCommander.Commands.CommonCommands(this);
			ApplyApplicationSvgIcon();
			rbtnAddDocument.ItemClick += rbtnAddDocument_ItemClick;
			rbtnImport.ItemClick += rbtnImport_ItemClick;
			miAttachmentVersionHistory.ItemClick += miAttachmentVersionHistory_ItemClick;
			InitializeRemoveLockButton();
			InitializeHelpButton();
			InitializeRibbonSearchAndAppearance();
			InitializeSplitDocumentButton();
			InitializeBarcodeProfileSelector();
			InitializeNgxProfiles();
			InitializeSharePointProfiles();
			InitializeAdministrationButtons();
			InitializeFeedKeywordingSummary();
			InitializeViewerModeSwitch();
			InitializeExternalOpenButton();
			InitializeDevelopmentRibbonPage();
			ELOJobManager.JobList.ListChanged += JobList_ListChanged;
			// The wrapper is published to Program before the bar manager is forced to initialize
			// and before the repository script and multi-profile setup run.
			Program.ELOIXWrapper = ixWrapper;
			barManager1.ForceInitialize();
			InitializeRepositoryScripts();
			InitializeMultiProfileUi();

			// Adds one menu item per registered skin, captioned with SKIN_MASK followed by the
			// skin name; all of them share the OnSkinClick handler.
			foreach(SkinContainer skin in SkinManager.Default.Skins) {
				BarButtonItem item = new BarButtonItem(barManager1, SKIN_MASK + skin.SkinName);
				miExtrasSkins.AddItem(item);
				item.ItemClick += OnSkinClick;
			}

			if(!string.IsNullOrEmpty(Program.SkinName)) {
				SetSkin(Program.SkinName);
			}

			// A null wrapper is passed on unchanged, and PostInitFullUI treats it as a
			// disconnected session.
			IXWrapper = ixWrapper;
			PostInitFullUI(ixWrapper);
		}

		protected void PostInitFullUI(IELOIXWrapper ixWrapper) {
			// Connection state depends only on whether a wrapper was supplied. Without one, the
			// tiles and task areas are hidden and repository scripts, colors, navigation-bar and
			// ribbon adjustments and search mask buttons are skipped.
			bool isConnected = ixWrapper != null;
			if(!isConnected) {
				grpTiles.Visible = false;
				grpTasks.Visible = false;
				tabTasks.Visible = false;
			}

			if(isConnected) {
				StartRepositoryScriptsFor(Program.ConnectionProfile, ixWrapper);
			}

			if(!Program.ScanClientMode) {
				arcTree.ImageList = Program.TreeViewImages;
			}
			else {
				officeNavigationBar1.Visible = false;
				mnuPostboxTransfer.Visibility = BarItemVisibility.Never;
				tabDocument.Visible = false;
				nbRight.Visible = false;
				bar1.Visible = false;
				splitHtmlPreview.Visible = false;
				kwSummary.Visible = false;
				panelTop.Visible = false;
				noteControl1.Visible = false;
				itemRightNavBar.Visibility = LayoutVisibility.Never;
				rbtnFilingAuto.Visibility = BarItemVisibility.Never;
				// A null or empty target list adds no buttons.
				if(Program.ScanClientConfig.Targets != null && Program.ScanClientConfig.Targets.Length != 0) {
					foreach(StorageTarget target in Program.ScanClientConfig.Targets) {
						BarButtonItem item = new BarButtonItem();
						item.Caption = target.Caption;
						// The target travels in Tag and is cast back in
						// BbiStorageTransfer_ItemClick.
						item.Tag = target;
						if(!string.IsNullOrEmpty(target.Icon)) {
							try {
								// Icon paths are resolved relative to the folder of the scan
								// client configuration file. For example, a config at
								// C:\cfg\scan.xml with Icon "a.png" gives C:\cfg\a.png.
								string iconPath = Path.Combine(Path.GetDirectoryName(Program.ScanClientConfig.FileName), target.Icon);
								if(File.Exists(iconPath)) {
									// The file is loaded twice, giving the large and small image
									// slots separate Image instances.
									item.ImageOptions.LargeImage = System.Drawing.Image.FromFile(iconPath);
									item.ImageOptions.Image = System.Drawing.Image.FromFile(iconPath);
								}
							}
							catch(Exception) {
							}
						}

						item.ItemClick += BbiStorageTransfer_ItemClick;
						ribbon.Items.Add(item);
						grpPostboxFiling.ItemLinks.Add(item);
					}
				}
			}

			foreach(ECMCommander.UI.ArchiveTree tree in m_arcTreeControls) {
				tree.ImageList = Program.TreeViewImages;
			}

			clipboard.ImageList = Program.TreeViewImages;
			postboxControl1.ImageList = Program.TreeViewImages;
			miFileExit.ItemClick += miFileExit_ItemClick;
			miHelpAbout.ItemClick += miHelpAbout_ItemClick;
			// The viewer bar's links are cleared before the toolbar handler is attached.
			barViewer.ItemLinks.Clear();
			// The handler is created only when none exists, which avoids a second ButtonClicked
			// subscription.
			if(m_viewerToolbarHandler == null) {
				m_viewerToolbarHandler = new ViewerToolbarHandler(barViewer, this, true);
				m_viewerToolbarHandler.ButtonClicked += M_viewerToolbarHandler_ButtonClicked;
			}

			m_ixWrapper = ixWrapper;
			// Tries to reopen the last repository path. If navigation throws, the stored path is
			// cleared so the failing path is not kept in the settings.
			if(Program.ConnectionProfile != null && Program.ConnectionProfile.Settings.LastArcPath != string.Empty) {
				try {
					GotoPath(Program.ConnectionProfile.Settings.LastArcPath);
				}
				catch(Exception) {
					Program.ConnectionProfile.Settings.LastArcPath = string.Empty;
				}
			}

			arcTree.NodeSelected += arcTree_NodeSelected;
			clipboard.NodeSelected += clipboard_NodeSelected;
			arcTree.NodeDoubleClick += arcTree_NodeDoubleClick;
			arcTree.RepositoryActivationRequested += ArcTree_RepositoryActivationRequested;
			arcTree.NgxDocumentPreviewRequested += ArcTree_NgxDocumentPreviewRequested;
			arcTree.NgxGroupSelected += ArcTree_NgxGroupSelected;
			nbMain.DragEnter += nbMain_DragEnter;
			nbMain.DragOver += nbMain_DragOver;
			nbMain.DragDrop += nbMain_DragDrop;
			m_isInitialized = true;

			// -1 means no splitter position was saved, and Size.Empty means no window size was
			// saved; in both cases the designer values remain.
			if(Program.Config.MainSplitterPosition != -1) {
				panelLeft.Width = Program.Config.MainSplitterPosition;
			}

			if(Program.Config.MainWindowSize != System.Drawing.Size.Empty) {
				Size = Program.Config.MainWindowSize;
			}

			// The window state is only assigned when it differs from the current one.
			if(Program.Config.MainWindowState != WindowState) {
				WindowState = Program.Config.MainWindowState;
			}

			postboxControl1.Path = Program.PostboxPath;
			postboxControl1.SelectedItemChanged += ExplorerItemChanged;
			postboxControl1.QueryUnloadItem += ExplorerItemUnload;
			taskListControl1.SelectedItemChanged += ExplorerItemChanged;
			taskListControl1.QueryUnloadItem += ExplorerItemUnload;
			searchResultsControl1.SelectedItemChanged += ExplorerItemChanged;
			searchResultsControl1.QueryUnloadItem += ExplorerItemUnload;
			// UI extensions are initialized after the postbox, task list and search results are
			// hooked, and before the checkout list.
			initializeCommanderUiExtensions();
			checkoutListControl1.SelectedItemChanged += ExplorerItemChanged;
			checkoutListControl1.QueryUnloadItem += ExplorerItemUnload;
			pvcImage.Init();
			// The form is registered with the COM server here, but IsReady is only set further
			// down, after layout has finished.
			ECMCommander.ComServer.ELOComServerStack.MainForm = this;
			UserLookAndFeel.Default.StyleChanged += Default_StyleChanged;
			SkinHelper.InitSkinGallery(skinGalleryBarItem, true);
			arcTree.EnableDragDrop = true;
			arcTree.AllowDrop = true;

			if(isConnected) {
				// The server color list is translated before it is stored and shared with the
				// archive tree and the font color combo, which receives one owner-drawn item per
				// color.
				ELOColorList colorList = AppEngine.IXWrapperInterface.GetColorList();
				translateColorList(colorList);
				m_colorList = colorList;
				arcTree.ColorList = m_colorList;
				object[] colors = colorList.ToArray();
				cmbFontColors.Items.AddRange(colors);
				cmbFontColors.DrawItem += cmbFontColors_DrawItem;
				miFontColors.EditValueChanged += miFontColors_EditValueChanged;
			}
			else {
				miFontColors.Visibility = BarItemVisibility.Never;
			}

			Belveza.Runtime.Scripting.ScriptErrorManager.GetInstance().ScriptErrorOccured += FormCommander_ScriptErrorOccured;
			if(isConnected) {
				adjustNavBarControl();
				adjustNavBarRight(null);
				adjustRibbon();
			}

			nbMain.GroupCollapsed += nbMain_GroupCollapsed;
			HideBrowser();
			if(isConnected) {
				ELOServerInfo serverInfo = AppEngine.IXWrapperInterface.ServerInfo;
				// The external links group is shown only when the server reports major version 9
				// or higher.
				grpExternalLinks.Visible = serverInfo.IsMajorGreaterOrEqual(9);
			}
			else {
				grpExternalLinks.Visible = false;
			}

			if(isConnected) {
				RefreshSearchMaskButtons();
			}

			if(Program.HiddenMode && Program.ELOIXWrapper != null) {
				// The tray balloon is displayed for 3000 ms and names the archive that was logged
				// into.
				notifyIcon1.ShowBalloonTip(3000, "ECMCommander Login", ECMCommander.Localization.Translator.T("Anmeldung an Archiv ") + Program.ELOIXWrapper.GetArcName() + ECMCommander.Localization.Translator.T(" erfolgreich"), ToolTipIcon.Info);
			}

			m_layoutDone = true;
			ECMCommander.ComServer.ELOComServerStack.IsReady = true;
			nbgContainerTiles.Controls.Add(new ECMCommander.UI.RenderTileControl { Dock = DockStyle.Fill });
			// Language selection and translation errors are swallowed so startup still completes.
			// Translating last also covers controls added above, such as the tile control.
			try {
				if(Program.Config != null && !string.IsNullOrEmpty(Program.Config.Language)) {
					ECMCommander.Localization.Translator.CurrentLanguage = Program.Config.Language;
				}

				ECMCommander.Localization.Translator.Translate(this);
			}
			catch {
			}
		}

		private void BbiStorageTransfer_ItemClick(object sender, ItemClickEventArgs e) {
			// The button's Tag holds the StorageTarget set during scan-client setup; its location
			// configures the copy/move plugin passed to doAutoStorage.
			StorageTarget target = (StorageTarget)e.Item.Tag;
			ECMCommander.Actions.CopyMovePlugin plugin = new ECMCommander.Actions.CopyMovePlugin(target.Location);
			doAutoStorage(plugin);
		}

		private void showExternalLinksOverview() {
			// An existing window is reused unless it is null or disposed.
			if(m_externalLinksOverviewForm == null || m_externalLinksOverviewForm.IsDisposed) {
				m_externalLinksOverviewForm = new ExternalLinksOverviewForm(this);
				m_externalLinksOverviewForm.FormClosed += delegate(object sender, FormClosedEventArgs args) {
					m_externalLinksOverviewForm = null;
				};
			}

			// Downloads are reloaded on every call, so a reused window still shows current data;
			// Show(this) makes the form owned by the main window.
			m_externalLinksOverviewForm.LoadDownloads();
			m_externalLinksOverviewForm.Show(this);
			m_externalLinksOverviewForm.BringToFront();
			m_externalLinksOverviewForm.Focus();
		}

		/// <summary>
		/// Returns an empty list instead of null when there is no wrapper or the wrapper returns
		/// null.
		/// </summary>
		private List<ELOPublicDownload> getPublicDownloads() {
			IELOIXWrapper wrapper = AppEngine.IXWrapperInterface;
			if(wrapper == null) {
				return new List<ELOPublicDownload>();
			}

			List<ELOPublicDownload> downloads = wrapper.GetPublicDownloads();
			return downloads ?? new List<ELOPublicDownload>();
		}

		private void deletePublicDownloads(IEnumerable<ELOPublicDownload> downloads) {
			// Null entries are dropped; if nothing is left, the method returns before touching the
			// wrapper.
			ELOPublicDownload[] items = downloads.Where(i => i != null).ToArray();
			if(items.Length == 0) {
				return;
			}

			object wrapper = AppEngine.IXWrapperInterface;
			if(wrapper == null) {
				return;
			}

			// Uses reflection because the method is looked up on the wrapper's runtime type. It
			// prefers an overload taking ELOPublicDownload[] and falls back to one taking string
			// IDs; exceptions from the invoked method arrive wrapped in TargetInvocationException.
			MethodInfo method = wrapper.GetType().GetMethod("DeletePublicDownloads", new Type[] { typeof(ELOPublicDownload[]) });
			if(method != null) {
				method.Invoke(wrapper, new object[] { items });
				return;
			}

			// Each item contributes its GUID, or its Id when the GUID is empty. An item with GUID
			// "" and Id "5" yields "5"; items with both values empty are left out.
			string[] ids = items
				.Select(i => !string.IsNullOrEmpty(i.GUID) ? i.GUID : i.Id)
				.Where(i => !string.IsNullOrEmpty(i))
				.ToArray();
			method = wrapper.GetType().GetMethod("DeletePublicDownloads", new Type[] { typeof(string[]) });
			if(method == null) {
				// Raised when the wrapper offers neither overload.
				throw new MissingMethodException("DeletePublicDownloads wird von diesem IX-Wrapper nicht unterstützt.");
			}

			method.Invoke(wrapper, new object[] { ids });
		}

		/// <summary>
		/// Marks or unmarks the selected node's tree for full text through the Index Server's
		/// processTrees call, registering the returned job state. It requires a wrapper that
		/// exposes IELOHasIxInterface.
		/// </summary>
		private void setFulltextFlag(bool flag) {
			IRepositoryExplorer explorer = ActiveExplorer as IRepositoryExplorer;
			if(explorer == null || explorer.SelectedNode == null) {
				return;
			}

			IELOHasIxInterface ixHolder = Program.ELOIXWrapper as IELOHasIxInterface;
			if(ixHolder == null) {
				XtraMessageBox.Show("Volltextmarkierung mit diesem ELO-Client nicht möglich", "PROBLEM", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}

			EloixClient.IndexServer.ProcessFulltext fulltext = new EloixClient.IndexServer.ProcessFulltext();
			EloixClient.IndexServer.NavigationInfo navigation = new EloixClient.IndexServer.NavigationInfo();
			EloixClient.IndexServer.ProcessInfo processInfo = new EloixClient.IndexServer.ProcessInfo { procFulltext = fulltext };
			// Documents are included in the traversal, which starts from the single selected GUID.
			navigation.ignoreDocuments = false;
			navigation.startIDs = new string[] { explorer.SelectedNode.GUID };
			fulltext.addToFulltext = flag;
			EloixClient.IndexServer.JobState jobState = ((EloixClient.IndexServer.IXServicePortIFAuth)ixHolder.IndexServer).processTrees(navigation, processInfo);

			// Under the lock the alert is shown and DoEvents lets it paint before the job is added
			// to ELOJobManager, whose list changes PostInit listens to.
			lock(m_syncObject) {
				AlertInfo info;
				if(flag) {
					info = new AlertInfo("Volltextmarkierung gestartet", "Die gewählten Einträge werden in den Volltext aufgenommen", rbtnAddFulltext.LargeGlyph);
				}
				else {
					info = new AlertInfo("Volltextmarkierung gestartet", "Die gewählten Einträge werden aus dem Volltext entfernt", rbtnRemoveFulltext.LargeGlyph);
				}

				alertControl1.Show(this, info);
				Application.DoEvents();
				ELOJobManager.AddJob(new ELOJobStateHolder { State = jobState });
			}
		}

		private void checkinDocument() {
			IRepositoryExplorer explorer = ActiveExplorer as IRepositoryExplorer;
			if(explorer == null || explorer.SelectedNode == null) {
				return;
			}

			ELORepositoryNode node = explorer.SelectedNode;
			string checkoutDir = AppEngine.Environment.CheckoutDir;
			// Rebuilds the checkout file name as ShortName_ID plus extension in the checkout
			// folder; for example, ShortName "Invoice", ID 1234 and ".pdf" give Invoice_1234.pdf.
			string checkoutFile = Path.Combine(checkoutDir, node.ShortName + "_" + node.ID.ToString() + node.GetExtension());
			if(File.Exists(checkoutFile)) {
				// All previews are unloaded first so none still has the file loaded when it is
				// stored as a new version and then deleted; the count only goes to debug output.
				int unloaded = unloadAllViewers();
				System.Diagnostics.Debug.Print(unloaded.ToString());
				AppEngine.IXWrapperInterface.StoreDocumentVersion(node.GUID, checkoutFile, null);
				File.Delete(checkoutFile);
			}
			else {
				Belveza.Forms.DialogTools.ShowAlertBox("Ausgecheckte Datei nicht mehr vorhanden.", null, false);
			}
		}

		/// <summary>
		/// Counts every preview control holding a non-empty file name; it is counted even if its
		/// Unload throws, since those errors are swallowed.
		/// </summary>
		private int unloadAllViewers() {
			Control[] controls = getPreviewControls();
			int count = 0;
			foreach(Control ctl in controls) {
				IPreviewControl pc = ctl as IPreviewControl;
				if(pc == null || string.IsNullOrEmpty(pc.FileName)) {
					continue;
				}

				count++;
				try {
					pc.Unload();
				}
				catch(Exception) {
				}
			}

			return count;
		}

		/// <summary>
		/// With useEqual true, previews whose file name matches case-insensitively are unloaded;
		/// with false, all other loaded previews are. For example, with a.pdf and B.PDF open and
		/// fileName "b.pdf", true unloads B.PDF and false unloads a.pdf.
		/// </summary>
		private bool unloadFilesFromViewers(string fileName, bool useEqual = true) {
			Control[] controls = getPreviewControls();
			bool unloaded = false;
			foreach(Control ctl in controls) {
				IPreviewControl pc = ctl as IPreviewControl;
				if(pc == null || string.IsNullOrEmpty(pc.FileName)) {
					continue;
				}

				bool matches = string.Compare(pc.FileName, fileName, true) == 0;
				if(!useEqual) {
					matches = !matches;
				}

				if(matches) {
					// Unlike in unloadAllViewers, an exception from Unload is not caught here and
					// leaves the method.
					pc.Unload();
					unloaded = true;
				}
			}

			// The viewer toolbar is hidden only if at least one preview was unloaded.
			if(unloaded) {
				viewerBarDockCtl.Visible = false;
			}

			return unloaded;
		}
	}
}
