/*
 * Hosts a script editor window: a repository tree on the left lists folders and scripts, and
 * selecting a script node loads its content into a syntax-highlighted tab on the right. Each tab's
 * Tag holds its ELOScript, and a trailing asterisk in the tab caption marks unsaved edits.
 * refreshButtonStates reads those asterisks to enable Save and Save All, and saveItems strips them
 * after uploading a new document version. The tab control, the tree root, the Git Sync button and
 * the script error subscription are all set up in the Load handler, so most handlers assume Load
 * has already run. A static field exposes the open editor to other code until the window closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using ECMCommander.UI;

using ECMCommander.Interfaces;
using DevExpress.XtraEditors;
using DevExpress.XtraBars;

using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Scripting;
using Belveza.Forms.IDE;

namespace ECMCommander.Forms
{
	public class FormScriptEditor : DevExpress.XtraEditors.XtraForm
	{
		/// <summary>
		/// Set by the constructor and cleared in OnClosed, then returned by GetOpenEditor. Only the
		/// most recently constructed editor is reachable, because a second editor replaces the
		/// reference to the first.
		/// </summary>
		private static FormScriptEditor m_currentInstance;

		private DevExpress.XtraEditors.PanelControl panelMain;
		private DevExpress.XtraEditors.PanelControl panelEditor;
		private DevExpress.XtraEditors.PanelControl panelTV;
		private DevExpress.XtraEditors.SplitterControl splitter1;
		/// <summary>
		/// Created in Form1_Load rather than InitializeComponent, so it is null until the form has
		/// loaded. Every page added to it carries an ELOScript in its Tag and a
		/// SyntaxHighlightingTextBox as its first control.
		/// </summary>
		private DevExpress.XtraTab.XtraTabControl m_scriptTabs = null;
		private ECMCommander.UI.ArchiveTreeNew tvScripts;
		private DevExpress.XtraBars.BarManager barManager1;
		private DevExpress.XtraBars.Bar bar2;
		private DevExpress.XtraBars.Bar bar3;
		private DevExpress.XtraBars.BarStaticItem lblLine;
		private DevExpress.XtraBars.BarDockControl barDockControlTop;
		private DevExpress.XtraBars.BarDockControl barDockControlBottom;
		private DevExpress.XtraBars.BarDockControl barDockControlLeft;
		private DevExpress.XtraBars.BarDockControl barDockControlRight;
		private DevExpress.XtraBars.BarButtonItem btnRunScript;
		private DevExpress.XtraBars.BarButtonItem btnClose;
		private System.Windows.Forms.ImageList ilToolbar;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Script of the shown tab, updated by tab selection and by addScriptWindow.
		/// btnRunScript_ItemClick runs it after copying the tab's editor text into it.
		/// </summary>
		private ELOScript m_currentScript = null;
		private DevExpress.XtraBars.BarButtonItem barButtonItem1;
		private DevExpress.XtraBars.BarSubItem miTools;
		private DevExpress.XtraBars.BarButtonItem miExportScripts;
		private DevExpress.XtraBars.BarButtonItem miImportScripts;
		private DevExpress.XtraBars.BarButtonItem btnSave;
		private DevExpress.XtraBars.BarButtonItem btnSaveAll;
		private DevExpress.XtraBars.BarButtonItem barButtonItem2;
		private DevExpress.XtraBars.BarButtonItem btnGitSync;
		/// <summary>
		/// Folder object ID chosen by SetInitialFolder: the node's GUID when it has one, else its
		/// numeric ID, and for a non-folder node its ParentID. Form1_Load uses it as the tree root,
		/// and Git Sync falls back to it when nothing is selected.
		/// </summary>
		private string m_initialFolderObjectId;
		/// <summary>
		/// Can be set before the form is shown to preset the tree root to a deeper folder.
		/// For a document node, its parent folder is used.
		/// </summary>
		public void SetInitialFolder(Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELORepositoryNode node)
		{
			// A null node leaves any earlier choice in place.
			if (node == null) return;
			m_initialFolderObjectId = node.IsFolder
				? (!string.IsNullOrEmpty(node.GUID) ? node.GUID : node.ID.ToString())
				: node.ParentID.ToString();
			// Before the handle exists, Form1_Load applies the stored ID later; once the handle
			// exists, the tree is moved right away.
			if (IsHandleCreated && tvScripts != null)
				tvScripts.NavigateToRoot(m_initialFolderObjectId);
		}

		private void btnGitSync_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			// Resolves the folder the same way as SetInitialFolder, but starting from the tree
			// selection. For example, a selected script with ParentID 42 opens the dialog on "42".
			// With no selection and no preset folder, null is passed.
			Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELORepositoryNode ctxNode =
				tvScripts.SelectedNode;
			string folderObjectId = ctxNode == null ? m_initialFolderObjectId
				: (ctxNode.IsFolder
					? (!string.IsNullOrEmpty(ctxNode.GUID) ? ctxNode.GUID : ctxNode.ID.ToString())
					: ctxNode.ParentID.ToString());
			var dlg = new FormGitExportImport(ECMCommander.Interfaces.AppEngine.IXWrapperInterface,
											  folderObjectId);
			// Shown modeless with this form as owner, so the editor stays usable while the dialog
			// is open.
			dlg.Show(this);
		}

		public FormScriptEditor()
		{
			InitializeComponent();
			ECMCommander.Localization.Translator.Translate(this);
            this.ApplySavedWindowSize();
			// Registered in the constructor, before Load, so GetOpenEditor can return an editor
			// that has not finished loading.
			m_currentInstance = this;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			// The size is written before base processing raises Closing, so it is saved even if a
			// Closing handler then cancels the close.
			this.SaveWindowSize();
			base.OnClosing(e);
		}

		private void ApplySavedWindowSize()
		{
			// Only a stored width above 300 together with a height above 200 is applied; anything
			// else keeps the designer size. Any failure while loading settings is swallowed so the
			// window still opens.
			try
			{
				var settings = ECMCommander.Configuration.CommanderUiSettings.Load();
				if (settings.ScriptEditorWidth > 300 && settings.ScriptEditorHeight > 200)
				{
					this.Size = new System.Drawing.Size(settings.ScriptEditorWidth, settings.ScriptEditorHeight);
				}
			}
			catch { }
		}

		private void SaveWindowSize()
		{
			try
			{
				// Loads the full settings first and changes only the two size fields before
				// saving. Errors are swallowed so closing never fails here.
				var settings = ECMCommander.Configuration.CommanderUiSettings.Load();
				settings.ScriptEditorWidth  = this.Width;
				settings.ScriptEditorHeight = this.Height;
				settings.Save();
			}
			catch { }
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);

			// Clears the static reference so GetOpenEditor returns null after the window closes.
			if (m_currentInstance != null)
			{
				lock (m_currentInstance)
				{
					m_currentInstance = null;
				}
			}

			// Removes the handler added in Form1_Load; otherwise the error manager would keep
			// referencing this closed form and keep invoking its handler.
			Belveza.Runtime.Scripting.ScriptErrorManager.GetInstance().ScriptErrorOccured -= new Belveza.Runtime.Scripting.ScriptErrorOccuredEventHandler(this.FormScriptEditor_ScriptErrorOccured);

		}

		/// <summary>
		/// Returns null when no editor is registered.
		/// </summary>
		public static FormScriptEditor GetOpenEditor()
		{
			FormScriptEditor editor = null;
			if (m_currentInstance != null)
			{
				lock (m_currentInstance)
				{
					editor = m_currentInstance;
				}
			}
			return editor;
		}

		/// <summary>
		/// Builds the static layout: a left-docked panel for the tree, a splitter, and a fill panel
		/// that stays empty until Form1_Load adds the tab control. Save, Save All and Run start
		/// disabled and are switched on by tab state.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormScriptEditor));
			this.panelMain = new DevExpress.XtraEditors.PanelControl();
			this.panelEditor = new DevExpress.XtraEditors.PanelControl();
			this.splitter1 = new DevExpress.XtraEditors.SplitterControl();
			this.panelTV = new DevExpress.XtraEditors.PanelControl();
			this.tvScripts = new ECMCommander.UI.ArchiveTreeNew();
			this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
			this.bar2 = new DevExpress.XtraBars.Bar();
			this.btnSave = new DevExpress.XtraBars.BarButtonItem();
			this.btnSaveAll = new DevExpress.XtraBars.BarButtonItem();
			this.btnRunScript = new DevExpress.XtraBars.BarButtonItem();
			this.miTools = new DevExpress.XtraBars.BarSubItem();
			this.miExportScripts = new DevExpress.XtraBars.BarButtonItem();
			this.miImportScripts = new DevExpress.XtraBars.BarButtonItem();
			this.btnClose = new DevExpress.XtraBars.BarButtonItem();
			this.bar3 = new DevExpress.XtraBars.Bar();
			this.lblLine = new DevExpress.XtraBars.BarStaticItem();
			this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
			this.ilToolbar = new System.Windows.Forms.ImageList(this.components);
			this.barButtonItem1 = new DevExpress.XtraBars.BarButtonItem();
			this.barButtonItem2 = new DevExpress.XtraBars.BarButtonItem();
			((System.ComponentModel.ISupportInitialize)(this.panelMain)).BeginInit();
			this.panelMain.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.panelEditor)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.panelTV)).BeginInit();
			this.panelTV.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
			this.SuspendLayout();
			// 
			// panelMain
			// 
			this.panelMain.Controls.Add(this.panelEditor);
			this.panelMain.Controls.Add(this.splitter1);
			this.panelMain.Controls.Add(this.panelTV);
			this.panelMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelMain.Location = new System.Drawing.Point(0, 30);
			this.panelMain.Name = "panelMain";
			this.panelMain.Size = new System.Drawing.Size(729, 460);
			this.panelMain.TabIndex = 2;
			// 
			// panelEditor
			// 
			this.panelEditor.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelEditor.Location = new System.Drawing.Point(270, 2);
			this.panelEditor.Name = "panelEditor";
			this.panelEditor.Size = new System.Drawing.Size(457, 456);
			this.panelEditor.TabIndex = 1;
			// 
			// splitter1
			// 
			this.splitter1.Location = new System.Drawing.Point(264, 2);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(6, 456);
			this.splitter1.TabIndex = 2;
			this.splitter1.TabStop = false;
			// 
			// panelTV
			// 
			this.panelTV.Controls.Add(this.tvScripts);
			this.panelTV.Dock = System.Windows.Forms.DockStyle.Left;
			this.panelTV.Location = new System.Drawing.Point(2, 2);
			this.panelTV.Name = "panelTV";
			this.panelTV.Size = new System.Drawing.Size(262, 456);
			this.panelTV.TabIndex = 0;
			// 
			// tvScripts
			// 
			this.tvScripts.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.tvScripts.Appearance.Options.UseBackColor = true;
			this.tvScripts.CheckBoxes = false;
			this.tvScripts.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tvScripts.ImageList = null;
			this.tvScripts.Location = new System.Drawing.Point(2, 2);
			this.tvScripts.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.tvScripts.Name = "tvScripts";
			this.tvScripts.RootObjectID = "1";
			this.tvScripts.Size = new System.Drawing.Size(258, 452);
			this.tvScripts.TabIndex = 2;
			// 
			// barManager1
			// 
			this.barManager1.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.bar2,
            this.bar3});
			this.barManager1.DockControls.Add(this.barDockControlTop);
			this.barManager1.DockControls.Add(this.barDockControlBottom);
			this.barManager1.DockControls.Add(this.barDockControlLeft);
			this.barManager1.DockControls.Add(this.barDockControlRight);
			this.barManager1.Form = this;
			this.barManager1.Images = this.ilToolbar;
			this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.lblLine,
            this.btnRunScript,
            this.btnClose,
            this.barButtonItem1,
            this.miTools,
            this.miExportScripts,
            this.miImportScripts,
            this.btnSave,
            this.barButtonItem2,
            this.btnSaveAll});
			this.barManager1.MainMenu = this.bar2;
			this.barManager1.MaxItemId = 10;
			this.barManager1.StatusBar = this.bar3;
			// 
			// bar2
			// 
			this.bar2.BarName = "Main menu";
			this.bar2.DockCol = 0;
			this.bar2.DockRow = 0;
			this.bar2.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
			this.bar2.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.btnSave),            
            new DevExpress.XtraBars.LinkPersistInfo(this.btnSaveAll),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.btnRunScript, "", true, true, true, 0, null, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph),
            new DevExpress.XtraBars.LinkPersistInfo(this.miTools, true),            
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.btnClose, "", true, true, true, 0, null, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph)});
			this.bar2.OptionsBar.MultiLine = true;
			this.bar2.OptionsBar.UseWholeRow = true;
			this.bar2.Text = "Main menu";
			// 
			// btnSave
			// 
			this.btnSave.Caption = "Speichern";
			this.btnSave.Enabled = false;
			this.btnSave.Glyph = ((System.Drawing.Image)(resources.GetObject("btnSave.Glyph")));
			this.btnSave.Id = 7;
			this.btnSave.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("btnSave.LargeGlyph")));
			this.btnSave.Name = "btnSave";
			this.btnSave.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
			this.btnSave.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnSave_ItemClick);
			// 
			// btnSaveAll
			// 
			this.btnSaveAll.Caption = "Alle speichern";
			this.btnSaveAll.Enabled = false;
			this.btnSaveAll.Glyph = ((System.Drawing.Image)(resources.GetObject("btnSaveAll.Glyph")));
			this.btnSaveAll.Id = 9;
			this.btnSaveAll.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("btnSaveAll.LargeGlyph")));
			this.btnSaveAll.Name = "btnSaveAll";
			this.btnSaveAll.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
			this.btnSaveAll.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnSaveAll_ItemClick);
			// 
			// btnRunScript
			// 
			this.btnRunScript.Caption = "Ausführen";
			this.btnRunScript.Enabled = false;
			this.btnRunScript.Id = 1;
			this.btnRunScript.ImageIndex = 1;
			this.btnRunScript.Name = "btnRunScript";
			this.btnRunScript.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnRunScript_ItemClick);
			// 
			// miTools
			// 
			this.miTools.Caption = "Tools";
			this.miTools.Id = 4;
			this.miTools.ImageIndex = 5;
			this.miTools.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.miExportScripts),
            new DevExpress.XtraBars.LinkPersistInfo(this.miImportScripts)});
			this.miTools.Name = "miTools";
			this.miTools.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
			// 
			// miExportScripts
			// 
			this.miExportScripts.Caption = "Scripts exportieren...";
			this.miExportScripts.Id = 5;
			this.miExportScripts.ImageIndex = 2;
			this.miExportScripts.Name = "miExportScripts";
			this.miExportScripts.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.miExportScripts_ItemClick);
			// 
			// miImportScripts
			// 
			this.miImportScripts.Caption = "Scripts importieren ...";
			this.miImportScripts.Id = 6;
			this.miImportScripts.ImageIndex = 3;
			this.miImportScripts.Name = "miImportScripts";
			// 
			// btnClose
			// 
			this.btnClose.Caption = "Schließen";
			this.btnClose.Id = 2;
			this.btnClose.ImageIndex = 0;
			this.btnClose.Name = "btnClose";
			this.btnClose.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnClose_ItemClick);
			// 
			// bar3
			// 
			this.bar3.BarName = "Status bar";
			this.bar3.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Bottom;
			this.bar3.DockCol = 0;
			this.bar3.DockRow = 0;
			this.bar3.DockStyle = DevExpress.XtraBars.BarDockStyle.Bottom;
			this.bar3.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.lblLine)});
			this.bar3.OptionsBar.AllowQuickCustomization = false;
			this.bar3.OptionsBar.DrawDragBorder = false;
			this.bar3.OptionsBar.UseWholeRow = true;
			this.bar3.Text = "Status bar";
			// 
			// lblLine
			// 
			this.lblLine.Border = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.lblLine.Caption = "#line";
			this.lblLine.Id = 0;
			this.lblLine.Name = "lblLine";
			this.lblLine.TextAlignment = System.Drawing.StringAlignment.Near;
			// 
			// barDockControlTop
			// 
			this.barDockControlTop.CausesValidation = false;
			this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
			this.barDockControlTop.Size = new System.Drawing.Size(729, 30);
			// 
			// barDockControlBottom
			// 
			this.barDockControlBottom.CausesValidation = false;
			this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.barDockControlBottom.Location = new System.Drawing.Point(0, 490);
			this.barDockControlBottom.Size = new System.Drawing.Size(729, 34);
			// 
			// barDockControlLeft
			// 
			this.barDockControlLeft.CausesValidation = false;
			this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
			this.barDockControlLeft.Location = new System.Drawing.Point(0, 30);
			this.barDockControlLeft.Size = new System.Drawing.Size(0, 460);
			// 
			// barDockControlRight
			// 
			this.barDockControlRight.CausesValidation = false;
			this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
			this.barDockControlRight.Location = new System.Drawing.Point(729, 30);
			this.barDockControlRight.Size = new System.Drawing.Size(0, 460);
			// 
			// ilToolbar
			// 
			this.ilToolbar.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilToolbar.ImageStream")));
			this.ilToolbar.TransparentColor = System.Drawing.Color.Transparent;
			this.ilToolbar.Images.SetKeyName(0, "exit");
			this.ilToolbar.Images.SetKeyName(1, "run");
			this.ilToolbar.Images.SetKeyName(2, "compress");
			this.ilToolbar.Images.SetKeyName(3, "transmit");
			this.ilToolbar.Images.SetKeyName(4, "anchor.png");
			this.ilToolbar.Images.SetKeyName(5, "tools");
			// 
			// barButtonItem1
			// 
			this.barButtonItem1.Caption = "barButtonItem1";
			this.barButtonItem1.Id = 3;
			this.barButtonItem1.Name = "barButtonItem1";
			// 
			// barButtonItem2
			// 
			this.barButtonItem2.Caption = "Alle speichern";
			this.barButtonItem2.Id = 8;
			this.barButtonItem2.Name = "barButtonItem2";
			// 
			// FormScriptEditor
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 16);
			this.ClientSize = new System.Drawing.Size(729, 524);
			this.Controls.Add(this.panelMain);
			this.Controls.Add(this.barDockControlLeft);
			this.Controls.Add(this.barDockControlRight);
			this.Controls.Add(this.barDockControlBottom);
			this.Controls.Add(this.barDockControlTop);
			this.Name = "FormScriptEditor";
			this.ShowIcon = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Script Pad";
			this.Load += new System.EventHandler(this.Form1_Load);
			((System.ComponentModel.ISupportInitialize)(this.panelMain)).EndInit();
			this.panelMain.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.panelEditor)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.panelTV)).EndInit();
			this.panelTV.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		private void Form1_Load(object sender, System.EventArgs e)
		{
			this.panelEditor.Controls.Add(this.m_scriptTabs = new DevExpress.XtraTab.XtraTabControl());
			this.m_scriptTabs.Visible = true;
			this.m_scriptTabs.ClosePageButtonShowMode = DevExpress.XtraTab.ClosePageButtonShowMode.InAllTabPageHeaders;
			this.m_scriptTabs.CloseButtonClick += new EventHandler(m_scriptTabs_CloseButtonClick);
			this.m_scriptTabs.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_scriptTabs.SelectedPageChanged += new DevExpress.XtraTab.TabPageChangedEventHandler(m_scriptTabs_SelectedPageChanged);
			// Uses the folder preset through SetInitialFolder when one was given, otherwise a
			// fixed default ID.
			this.tvScripts.RootObjectID = string.IsNullOrEmpty(m_initialFolderObjectId) ? "(E10E1000-E100-E100-E100-E10E10E10E00)" : m_initialFolderObjectId;

			this.tvScripts.ColorList = Program.ELOIXWrapper.GetColorList();

			this.tvScripts.ImageList = Program.TreeViewImages;

			this.tvScripts.NodeSelected += new ArchiveTreeNodeEventHandler(this.tvScripts_NodeSelected);

			this.tvScripts.Expand();

			// Git sync item — created programmatically
			this.btnGitSync = new DevExpress.XtraBars.BarButtonItem(this.barManager1, "Git Sync");
			this.btnGitSync.Name = "btnGitSync";
			this.btnGitSync.ImageIndex = 2; // compress icon — closest match
			this.btnGitSync.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
			this.btnGitSync.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnGitSync_ItemClick);
			this.barManager1.Items.Add(this.btnGitSync);
			// AddItem links the button at the end of the main menu, after Close, and BeginGroup
			// draws a separator before it.
			this.bar2.AddItem(this.btnGitSync).BeginGroup = true;

			// Subscribed once per load and removed again in OnClosed.
			Belveza.Runtime.Scripting.ScriptErrorManager.GetInstance().ScriptErrorOccured += new Belveza.Runtime.Scripting.ScriptErrorOccuredEventHandler(this.FormScriptEditor_ScriptErrorOccured);
		}

		private void m_scriptTabs_SelectedPageChanged(object sender, DevExpress.XtraTab.TabPageChangedEventArgs e)
		{
			// A null page, such as after the last tab is closed, clears the current script.
			if (e.Page != null)
				this.m_currentScript = (ELOScript)e.Page.Tag;
			else
				this.m_currentScript = null;

			this.refreshButtonStates();
		}

		private void m_scriptTabs_CloseButtonClick(object sender, EventArgs e)
		{
			DevExpress.XtraTab.ViewInfo.ClosePageButtonEventArgs closeArgs = e as DevExpress.XtraTab.ViewInfo.ClosePageButtonEventArgs;
			// Takes the page from the close-button arguments and falls back to the selected page
			// when the arguments carry none. The page is removed without checking its asterisk, so
			// its unsaved edits are dropped.
			DevExpress.XtraTab.XtraTabPage closedPage = (closeArgs != null ? closeArgs.Page as DevExpress.XtraTab.XtraTabPage : null) ?? m_scriptTabs.SelectedTabPage;
			m_scriptTabs.TabPages.Remove(closedPage);
		}

		/// <summary>
		/// Opens a script node in a new tab, or switches to the existing tab whose script ObjectID
		/// equals the node's GUID.
		/// </summary>
		private void addScriptWindow(Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELORepositoryNode repNode)
		{
			DevExpress.XtraTab.XtraTabPage page = null;
			ELOScript scriptFile = null;

			// Check if the script is being edited already
			foreach (DevExpress.XtraTab.XtraTabPage p in m_scriptTabs.TabPages)
			{
				scriptFile = (ELOScript)p.Tag;
				if (scriptFile.ObjectID.CompareTo(repNode.GUID) == 0)
				{
					page = p;
					break;
				}
				// Reset on each miss, so scriptFile is non-null after the loop only when a tab
				// matched; this keeps Run enabled when an open tab is reselected.
				scriptFile = null;
			}

			if (page == null)
			{
				page = new DevExpress.XtraTab.XtraTabPage();

				// first check if node was passed by name instead of guid and update the node if neccessary
				try
				{
					// Re-reading by GUID replaces the passed node, so ShortName, GUID and
					// DocVersion below come from the server copy. If the read fails or returns
					// null, the passed node is kept.
					Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELORepositoryNode updNode = Program.ELOIXWrapper.ReadNode(repNode.GUID);
					if (updNode != null)
						repNode = updNode;
				}
				catch (Exception) { }

				// now download the script and create the editor object
				string scriptCacheFile = Program.GenerateCacheFileName();
				try
				{
					// Downloads into a fresh cache file and wraps that file in a new ELOScript. If
					// the download throws, RefreshScript supplies the script instead, and a null
					// result leaves without adding the tab.
					Program.ELOIXWrapper.DownloadDocument(repNode.GUID, ref scriptCacheFile);
					scriptFile = new Belveza.Runtime.Wrappers.ELOIndexServerBS.Scripting.ELOScript(Program.ELOIXWrapper.ScriptManager) { Name = repNode.ShortName, ObjectID = repNode.GUID, Path = scriptCacheFile };
				}
				catch (Exception)
				{
					scriptFile = Program.ELOIXWrapper.ScriptManager.RefreshScript(repNode);
				}

				if (scriptFile == null) return;

				SyntaxHighlightingTextBox shtb = new SyntaxHighlightingTextBox();
				shtb.AcceptsTab = true;
				shtb.Font = new System.Drawing.Font("Courier New", 10);
				shtb.Location = new System.Drawing.Point(0, 0);
				shtb.Dock = DockStyle.Fill;
				page.Controls.Add(shtb);
				shtb.WordWrap = false;
				shtb.ScrollBars = RichTextBoxScrollBars.ForcedBoth;
				shtb.FilterAutoComplete = false;
				shtb.BorderStyle = System.Windows.Forms.BorderStyle.None;

				// Defaults to VBScript highlighting; only a doc version extension equal to ".js",
				// ignoring case, switches to JScript.
				string syntax = "vbscript";
				if (repNode.DocVersion != null)
					if (string.Compare(repNode.DocVersion.Extension, ".js", true) == 0)
						syntax = "jscript";

				shtb.HighlightSchema = HighlightSchema.FromResource(syntax);
				this.m_sbht_SelectionChanged(shtb, new EventArgs());

				shtb.SelectionChanged += new System.EventHandler(this.m_sbht_SelectionChanged);
				shtb.TextChanged += new EventHandler(this.shtb_TextChanged);
				shtb.KeyDown += new KeyEventHandler(this.m_sbht_KeyDown);

				shtb.Text = scriptFile.SourceCode;
				// The caption is assigned after the text. Any asterisk that shtb_TextChanged adds
				// while the text loads lands on the still empty caption and is replaced here, so
				// the new tab starts clean.
				page.Text = scriptFile.Name;
				page.Tag = scriptFile;
				m_scriptTabs.TabPages.Add(page);
				m_scriptTabs.SelectedTabPage = page;
			}
			else
			{
				m_scriptTabs.SelectedTabPage = page;
			}

			// Run is enabled only when a script object exists for the tab now shown.
			if (scriptFile != null)
			{
				btnRunScript.Enabled = true;
			}
			else
			{
				btnRunScript.Enabled = false;
			}

			m_currentScript = scriptFile;
		}

		private void shtb_TextChanged(object sender, EventArgs e)
		{
			Control shtb = (Control)sender;
			// Relies on the editor sitting directly on its tab page, as addScriptWindow places it.
			// A caption "Name" becomes "Name*" on the first edit and stays unchanged on later
			// edits.
			DevExpress.XtraTab.XtraTabPage page = (DevExpress.XtraTab.XtraTabPage)shtb.Parent;
			if (!page.Text.EndsWith("*"))
			{
				page.Text = page.Text + "*";
			}

			this.refreshButtonStates();
		}

		private void FormScriptEditor_ScriptErrorOccured(object sender, Belveza.Runtime.Scripting.ScriptError scriptError)
		{
			// A message box is shown only while ELOComServerStack.ShowScriptErrors is false. It
			// lists the error message, a divider, and the line and column as reported by the
			// error.
			if (!ECMCommander.ComServer.ELOComServerStack.ShowScriptErrors)
			{
				string err = "{0}\r\n\r\n------------------------------\r\nZeile: {1}\r\nSpalte: {2}";
				err = string.Format(err, scriptError.Message, scriptError.LineIndex, scriptError.ColumnIndex);
				DevExpress.XtraEditors.XtraMessageBox.Show(err, "FEHLER", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
			}
		}

		private void tvScripts_NodeSelected(object sender, Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELORepositoryNode repNode)
		{
			// Selections with a Type below 254 do nothing here; any other type is passed to
			// addScriptWindow.
			if (!(repNode.Type < 254))
			{
				// Not a folder -> scriptfile
				this.addScriptWindow(repNode);
			}

		}

		private void m_sbht_KeyDown(object sender, KeyEventArgs e)
		{
			SyntaxHighlightingTextBox sbht = (SyntaxHighlightingTextBox)sender;
			Point topLeft = new Point(0, 0);
			Point bottomLeft = new Point(0, sbht.ClientSize.Height);

			if (e.KeyCode == Keys.Up || e.KeyCode == Keys.PageUp)
			{
				//get index of char on top 
				int idx = sbht.GetCharIndexFromPosition(topLeft);
				int currentLineIndex = sbht.GetLineFromCharIndex(sbht.SelectionStart);
				if (currentLineIndex == 0) e.Handled = true;
			}
			else if (e.KeyCode == Keys.Down || e.KeyCode == Keys.PageDown)
			{
				//get index of char on bottom left
				int idx = sbht.GetCharIndexFromPosition(bottomLeft);
				int bottomLineIndex = sbht.GetLineFromCharIndex(idx);
				int currentLineIndex = sbht.GetLineFromCharIndex(sbht.SelectionStart);
				if (bottomLineIndex == currentLineIndex) e.Handled = true;
			}
		}

		private void m_sbht_SelectionChanged(object sender, EventArgs e)
		{
			SyntaxHighlightingTextBox sbht = (SyntaxHighlightingTextBox)sender;
			int line = sbht.GetLineFromCharIndex(sbht.SelectionStart);
			int column = sbht.SelectionStart - sbht.GetFirstCharIndexFromLine(sbht.GetLineFromCharIndex(sbht.SelectionStart));

			line++;
			column++;

			this.lblLine.Caption = string.Format("Zeile {0}, Spalte {1}", line, column);
		}

		private void btnClose_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			this.Close();
		}

		private void btnRunScript_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			if (m_currentScript != null)
			{
				// Copies the selected tab's current text into the script first, so unsaved edits
				// are what runs. Nothing is stored, and the tab keeps its asterisk.
				m_currentScript.SourceCode = m_scriptTabs.SelectedTabPage.Controls[0].Text;
				// Runs the script with the COM server stack's selected window handle and a new
				// ELOComServer instance.
				Program.ELOIXWrapper.ScriptManager.RunScript(m_currentScript, ECMCommander.ComServer.ELOComServerStack.SelectedWindowHandle, new ECMCommander.ComServer.ELOComServer());
			}
		}

		private void miExportScripts_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			using (SaveFileDialog sfd = new SaveFileDialog())
			{
				// Suggests ELOScripts.zip in the user's temp folder. The script manager writes the
				// zip, and either outcome is reported in a box.
				string defaultZipPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ELOScripts.zip");

				sfd.OverwritePrompt = true;
				sfd.Filter = "ZIP Files (*.zip)|*.zip";
				sfd.InitialDirectory = System.IO.Path.GetDirectoryName(defaultZipPath);
				sfd.FileName = System.IO.Path.GetFileName(defaultZipPath);

				if(sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					try
					{
						Program.ELOIXWrapper.ScriptManager.CompressToZip(sfd.FileName);
						Belveza.Forms.DialogTools.ShowInfoBox("Scripte erfolgreich exportiert!", null, false);
					}
					catch(Exception exc)
					{
						string msg = string.Format("Fehler beim Export der Scripte: {0}", exc.Message);
						Belveza.Forms.DialogTools.ShowAlertBox(msg, null, false);
					}
				}
			}	
		}

		private void btnSave_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			this.saveItems(false);
		}

		private void btnSaveAll_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			this.saveItems(true);
		}

		/// <summary>
		/// Scans every tab. Save follows whether the selected tab's caption ends with an asterisk,
		/// and Save All follows whether any caption does.
		/// </summary>
		private void refreshButtonStates()
		{
			bool currentTabIsDirty = false;
			bool hasDirtyTabs = false;

			foreach (DevExpress.XtraTab.XtraTabPage p in m_scriptTabs.TabPages)
			{
				if (p.Text.EndsWith("*"))
				{
					hasDirtyTabs = true;
					if (m_scriptTabs.SelectedTabPage != null && m_scriptTabs.SelectedTabPage.Equals(p))
					{
						currentTabIsDirty = true;
					}
				}
			}

			this.btnSave.Enabled = currentTabIsDirty;
			this.btnSaveAll.Enabled = hasDirtyTabs;
		}

		/// <summary>
		/// Handles each dirty tab, or only the selected one when saveAll is false. It writes the
		/// editor text into the script and uploads it as a new document version. Tabs whose script
		/// has an empty ObjectID are skipped and keep their asterisk.
		/// </summary>
		private void saveItems(bool saveAll)
		{
			foreach (DevExpress.XtraTab.XtraTabPage p in m_scriptTabs.TabPages)
			{
				if (p.Text.EndsWith("*") && (saveAll || p == m_scriptTabs.SelectedTabPage))
				{
					SyntaxHighlightingTextBox shtb = (SyntaxHighlightingTextBox)p.Controls[0];
					ELOScript script = (ELOScript)p.Tag;

					if (script != null)
					{
						if (!string.IsNullOrEmpty(script.ObjectID))
						{
							script.SourceCode = shtb.Text;

							using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
							{
								// The text is encoded with Encoding.Default, and the stream is
								// rewound so the upload reads from the start.
								byte[] buf = System.Text.Encoding.Default.GetBytes(script.SourceCode);
								ms.Write(buf, 0, buf.Length);
								ms.Seek(0, System.IO.SeekOrigin.Begin);

								Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELODocVersion workVersion = Program.ELOIXWrapper.GetDocumentWorkVersion(script.ObjectID);
								// Only the extension comes from the work version: "js" or ".js"
								// both yield "Script.js", and an empty extension yields "Script".
								string fileName = workVersion.Extension;

								if (!string.IsNullOrEmpty(fileName) && !fileName.StartsWith("."))
								{
									fileName = "." + fileName;
								}

								fileName = "Script" + fileName;


								Belveza.Runtime.Wrappers.ELOIndexServerBS.ELOStoreDocumentOptions storeOpts = new Belveza.Runtime.Wrappers.ELOIndexServerBS.ELOStoreDocumentOptions();
								storeOpts.FileStream = ms;
								storeOpts.FileName = fileName;
								storeOpts.ObjectID = script.ObjectID;

								// The trailing asterisk is removed only after this call returns.
								// If it throws, the loop stops, and that tab and any later dirty
								// tabs stay marked.
								Program.ELOIXWrapper.StoreDocumentVersion(storeOpts, new Belveza.Runtime.Wrappers.ELOIndexServerBS.ELOTransferStatus());

								// remove asterisk
								p.Text = p.Text.Substring(0, p.Text.Length - 1);
							}
						}
					}
				}
			}

			// Recomputes Save and Save All once the captions have changed.
			this.refreshButtonStates();
		}
	}
}
