/*
 * This part of the main ribbon window, along with its designer-created fields for the ribbon,
 * navigation bars, preview controls and status bar, carries three commands. One creates a new
 * archive document from a template in the folder selected in the active repository explorer: it
 * downloads the template file, copies the template's metadata onto a new node, writes that node
 * and stores the file as its version. Another turns each selected source of an
 * auto-storage-capable explorer into an action and runs them all in a modal status dialog. The
 * third files the selected postbox entries into Paperless NGX when the active connection profile
 * is of type NGX, deleting each local entry once it is stored and reporting successes and failures
 * together.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Belveza.ECM.PaperlessNGX;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using Belveza.Forms;
using Belveza.Forms.IDE;
using DevExpress.XtraNavBar;
using Belveza.Runtime.Scripting;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using Belveza.Runtime.InteropServices.MAPI;

using ECMCommander.UI;
using ECMCommander.Interfaces;
using ECMCommander.UI.Preview;
using ECMCommander.Configuration;
using ECMCommander.ComServer;
using ECMCommander.Commands;
using ECMCommander.Actions;
using ECMCommander.Controls;
using ECMCommander.Forms;
using ECMCommander.Scripting;

using log4net;
using log4net.Appender;
using log4net.Layout;
using log4net.Repository;

using DevExpress.XtraBars.Alerter;

using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using Belveza.Runtime.Wrappers.ELO;
using Belveza.Runtime.Wrappers.ELO.Xpo;
using Newtonsoft.Json;
using Grapevine;
using Belveza.GrapevineWrapper;
using System.Collections.Concurrent;
using Belveza.Imaging;
using Belveza.Imaging.Barcode;
using Belveza.Imaging.Barcode.UI;
using System.CodeDom.Compiler;
using System.CodeDom;
using System.Text.Encodings.Web;
using System.Reflection.Emit;
using Belveza.Imaging.PdfIum;
using Belveza.Imaging.DX;

namespace ECMCommander.Forms
{
  /// <summary>
  /// Zusammenfassung für FormCommander.
  /// </summary>
  public partial class FormCommander : DevExpress.XtraBars.Ribbon.RibbonForm, ECMCommander.Interfaces.IActivator, ECMCommander.UI.Preview.IViewerSite, ECMCommander.Interfaces.IExplorerSite, ECMCommander.ComServer.IMainForm
  {
    private const string SKIN_MASK = "Skin: ";

    bool m_useAcrobatPreview;

    /// <summary>
    /// Platform call to the GDI function that frees a GDI object handle such as a bitmap handle; it
    /// returns nonzero on success.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("gdi32.dll")]
    static internal extern int DeleteObject(System.IntPtr image);
    private PreviewHandlerControl pvControl;
    private System.Windows.Forms.Panel panelLeft;
    private System.Windows.Forms.Timer timer1;
    private DevExpress.XtraEditors.PanelControl panelMain;
    private System.Windows.Forms.ImageList ilTreeView;
    private ECMCommander.UI.Preview.PreviewEmailControl pvcEmail;
    private ECMCommander.Controls.NoteControl noteControl1;
    private PreviewTextControl pvcText;
    private System.Windows.Forms.Panel panelTop;
    private DevExpress.XtraEditors.SplitterControl splitHtmlPreview;
    private ECMCommander.Controls.KeywordingSummaryControl kwSummary;
    private DevExpress.XtraNavBar.NavBarControl nbMain;
    private DevExpress.XtraNavBar.NavBarGroup grpArchive;
    private DevExpress.XtraNavBar.NavBarGroupControlContainer navBarGroupControlContainer1;
    private DevExpress.XtraNavBar.NavBarGroup grpClipboard;
    private DevExpress.XtraNavBar.NavBarGroup grpPostbox;
    private System.Windows.Forms.Panel panelArchive;
    private DevExpress.XtraBars.BarManager barManager1;
    private DevExpress.XtraBars.BarDockControl barDockControlTop;
    private DevExpress.XtraBars.BarDockControl barDockControlBottom;
    private DevExpress.XtraBars.BarDockControl barDockControlLeft;
    private DevExpress.XtraBars.BarDockControl barDockControlRight;
    private DevExpress.XtraBars.BarSubItem miFile;
    private DevExpress.XtraBars.BarButtonItem miFileExport;
    private DevExpress.XtraBars.BarButtonItem miFileExit;
    private DevExpress.XtraBars.BarSubItem miExtras;
    private DevExpress.XtraBars.BarSubItem miExtrasSkins;
    private DevExpress.XtraBars.BarSubItem miHelp;
    private DevExpress.XtraBars.BarButtonItem miHelpAbout;
    private System.Windows.Forms.ImageList ilToolbar;
    private DevExpress.XtraEditors.PanelControl panelContainer;
    private System.Windows.Forms.ImageList ilNavBar;
    private DevExpress.XtraNavBar.NavBarGroup grpSearch;
    private DevExpress.XtraNavBar.NavBarGroupControlContainer navBarGroupControlContainer2;
    private DevExpress.XtraNavBar.NavBarGroupControlContainer navBarGroupControlContainer3;
    private ECMCommander.Controls.PostboxControl postboxControl1;
    private ECMCommander.UI.ArchiveTreeNew arcTree;
    private DevExpress.XtraNavBar.NavBarGroupControlContainer navBarGroupControlContainer4;
    private PreviewImageControl pvcImage;
    private PreviewVideoControl pvcVideo;

    private DevExpress.XtraBars.Bar barViewer;
    private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit repositoryItemSpinEdit1;
    private DevExpress.XtraBars.StandaloneBarDockControl viewerBarDockCtl;
    private DevExpress.XtraBars.BarStaticItem barPH1;
    private DevExpress.XtraBars.BarLargeButtonItem barLargeButtonItem1;
    private DevExpress.XtraBars.BarStaticItem barStaticItem2;
    private DevExpress.XtraBars.BarStaticItem barPH2;
    private DevExpress.XtraBars.BarButtonItem barButtonItem5;
    private DevExpress.XtraBars.BarStaticItem barStaticItem3;
    private DevExpress.XtraBars.BarStaticItem barStaticItem4;

    /// <summary>
    /// Read-only access for other code to the designer-created postbox control, the same instance
    /// the NGX filing method reads its selection from.
    /// </summary>
    public ECMCommander.Controls.PostboxControl PostboxControl
    {
      get
      {
        return this.postboxControl1;
      }
    }

    private DevExpress.XtraBars.BarStaticItem barStaticItem5;
    private System.Windows.Forms.Panel panelClipboard;
    private ECMCommander.UI.ArchiveTree clipboard;
    private DevExpress.XtraBars.BarSubItem miAdministration;
    private DevExpress.XtraBars.BarButtonItem miAdministrationManager;
    private DevExpress.XtraEditors.Repository.RepositoryItemProgressBar repositoryItemProgressBar1;
    private NavBarGroup grpTasks;
    private NavBarGroup grpCheckout;
    private NavBarGroupControlContainer navBarGroupControlContainer5;
    private NavBarGroupControlContainer navBarGroupControlContainer6;
    private BarSubItem miVersions;
    private StandaloneBarDockControl standaloneBarDockControl1;
    private Bar bar1;
    private BarStaticItem lblVersionInfo;
    private BarButtonItem barButtonItem1;
    private BarStaticItem barStaticItem6;
    private BarStaticItem lblSize;
    private BarStaticItem lblVersionComment;
    private BarStaticItem barStaticItem1;
    private PanelControl panelList;
    private WebView2CompatBrowser webBrowser1;
    private PreviewWebControl pvcWeb;
    private TaskListControl taskListControl1;
    /// <summary>
    /// Backing field of the IXWrapper property; it stays null until something assigns the property.
    /// </summary>
    private Belveza.Runtime.Wrappers.ELOIndexServerBS.IELOIXWrapper m_IXWrapper;
    private RibbonControl ribbon;
    private RibbonPage tabStart;
    private RibbonPageGroup grpStartNew;
    private RibbonStatusBar ribbonStatusBar;
    private BarButtonItem rbtnAddDocument;
    private BarButtonItem rbtnAddFolder;
    private RibbonPage tabView;
    private RibbonGalleryBarItem skinGalleryBarItem;
    private BarButtonItem rbtnEmailLink;
    private BarButtonItem rbtnEmail;
    private BarButtonItem rbtnEmailPDF;
    private BarButtonItem rbtnDelete;
    private RibbonPageGroup grpStartSend;
    private RibbonPageGroup grpStartDelete;
    private RibbonPageGroup grpViewSkins;
    private BarButtonItem rbtnScriptEditor;
    private RibbonPage tabAdministration;
    private RibbonPageGroup ribbonPageGroup5;
    private DevExpress.XtraRichEdit.Design.RepositoryItemRichEditFontSizeEdit repositoryItemRichEditFontSizeEdit1;
    private BarSubItem rmiArcPaths;
    private BarStaticItem lblStatus;
    private RibbonPage tabPostbox;
    private RibbonPageGroup grpPostboxScan;
    private BarButtonItem rbtnScanMultiple;
    private BarButtonItem rbtnScanSingle;
    private BarButtonItem rbtnSelectScanSource;
    private BarCheckItem rbtnCloseScanUI;
    private BarButtonItem rbtnDeleteAcquire;
    private RibbonPageGroup grpPostboxDelete;
    private BarEditItem miFontColors;
    private DevExpress.XtraEditors.Repository.RepositoryItemComboBox cmbFontColors;
    private RibbonPage tabArchive;
    private RibbonPageGroup grpArchiveView;
    private BarEditItem miSortMode;
    private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox2;
    private BarButtonItem mnuBarcodeRecognition;
    private BarEditItem barEditItem1;
    private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox3;
    private BarCheckItem barCheckItem1;
    private RibbonPageGroup grpPostboxBarcode;
    private BarEditItem barEditItem2;
    private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox4;
    private BarEditItem barEditItem3;
    private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox5;
    private BarButtonItem barButtonItem3;
    private BarButtonItem barButtonItem4;
    private RibbonPageGroup ribbonPageGroup10;
    private BarButtonGroup barButtonGroup1;
    private BarEditItem barEditItem4;
    private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox6;
    private DevExpress.XtraBars.Ribbon.ApplicationMenu applicationMenu1;
    private BarButtonItem barButtonItem6;
    private BarButtonItem miExit;
    private BarButtonItem miExitApp;
    private BarButtonItem miAboutApp;
    private RibbonPageGroup grpPostboxSend;
    private BarSubItem mnuPostboxTransfer;
    private BarButtonItem miPostboxMove;
    private BarButtonItem miPostboxCopy;
    private BarButtonGroup barButtonGroup2;
    private BarButtonItem barButtonItem7;
    private BarButtonItem barButtonItem8;
    private BarButtonItem rbtnTasksForward;
    private BarButtonItem rbtnTasksTakeover;
    private RibbonPage tabTasks;
    private RibbonPageGroup grpTasksEdit;
    private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit1;
    private RibbonPageGroup grpTasksDisplay;
    private BarCheckItem rchkTasksGroups;
    private BarCheckItem rchkTasksSubs;
    private BarCheckItem rchkTasksEscalation;
    private DownloadProgressControl downloadProgressControl1;
    private BarButtonItem barButtonItem9;
    private BarButtonItem barButtonItem10;
    private BarButtonItem barButtonItem11;
    private BarButtonItem rbtnPrint;
    private RibbonPageGroup grpPrint;
    private BarButtonGroup barButtonGroup3;
    private BarButtonGroup barButtonGroup4;
    private BarButtonGroup barButtonGroup5;
    private BarButtonItem barButtonItem12;
    private BarButtonItem barButtonItem13;
    private BarButtonGroup barButtonGroup6;
    private NavBarGroup grpTiles;
    private NavBarGroupControlContainer nbgContainerTiles;
    private BarButtonItem rbtnFilterMask;
    private BarButtonItem rbtnFilterDate;
    private BarButtonItem rbtnFilterIndex;
    private RibbonPage tabSearch;
    private RibbonPageGroup grpSearchFilters;
    private SearchResultsControl searchResultsControl1;
    private BarButtonItem rbtnFilterType;
    private BarButtonItem rbtnFilterCreatedBy;
    private BarButtonItem rbtnReport;
    private RibbonPageGroup grpArchiveInformation;
    private RibbonPageGroup ribbonPageGroup1;
    private BarButtonItem rbtnClip;
    private BarButtonItem rbtnUnclip;
    private BarButtonItem rbtnRefresh;
    private BarButtonItem rbtnShowSubPostbox;
    private BarButtonItem rbtnDoSearch;
    private BarButtonGroup barButtonGroup7;
    private BarButtonGroup barButtonGroup8;
    private RibbonPageGroup grpSearchMain;
    private BarButtonItem barButtonItem14;
    private BarButtonItem barButtonItem15;
    private BarButtonItem rbtnExport;
    private BarButtonItem rbtnImport;
    private RibbonPageGroup grpImportExport;
    private NavBarControl nbRight;
    private BarButtonItem barButtonItem16;
    private BarButtonItem barButtonItem17;
    private BarButtonItem rbtnTasksPostpone;
    private BarButtonItem rbtnTasksHandoff;
    private BarButtonItem rbtnWorkflowDelegate;
    private RibbonPageGroup grpTasksOrganize;
    private BarButtonItem rbtnWorkflowShow;
    private RibbonPageGroup grpTasksOverview;
    private BarButtonItem rbtnWorkflowOverview;
    private CheckoutListControl checkoutListControl1;
    private BarButtonItem rbtnDiscardChanges;
    private DevExpress.XtraLayout.LayoutControl layoutControl1;
    private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
    private DevExpress.XtraLayout.LayoutControlItem itemNavBar;
    private DevExpress.XtraLayout.LayoutControlItem itemList;
    private DevExpress.XtraLayout.SplitterItem splitter1;
    private DevExpress.XtraLayout.LayoutControlItem itemBrowser;
    private DevExpress.XtraLayout.SplitterItem splitter2;
    private DevExpress.XtraLayout.LayoutControlItem itemViewer;
    private DevExpress.XtraLayout.SplitterItem splitter3;
    private DevExpress.XtraLayout.LayoutControlItem itemRightNavBar;
    private DevExpress.XtraLayout.SplitterItem splitter4;
    private NavBarGroup grpFeeds;
    private NavBarGroupControlContainer navBarGroupControlContainer7;
    private WebView2CompatBrowser wbFeeds;
    private BarCheckItem rbtnShowDeletedEntries;
    private RibbonPageGroup grpRecycleBin;
    private BarButtonItem rbtnDeletePermanently;
    private BarButtonItem barButtonItem18;
    private BarButtonItem rbtnShowFulltext;
    private RibbonPage tabDocument;
    private RibbonPageGroup grpAdministration;
    private BarButtonItem rbtnAddFulltext;
    private BarButtonItem rbtnRemoveFulltext;
    private BarStaticItem lblJobDisplay;
    private BarStaticItem barStaticItem7;
    private System.Windows.Forms.Timer tmrJobRefresh;
    private AlertControl alertControl1;
    private BarButtonItem rbtnCountEntries;
    private BarButtonItem rbtnShowExternalLinks;
    private RibbonPageGroup grpExternalLinks;
    private RibbonPageGroup grpLinks;
    private BarButtonItem rbtnLinks;
    private BarButtonItem rbtnCreateExternalLinks;
    private BarButtonItem rbtnFilingAuto;
    private RibbonPageGroup grpPostboxFiling;
    private BarButtonItem rbtnGotoItem;
    private RibbonPageGroup grpAttachments;
    private BarSubItem miAttachments;
    private BarButtonItem miAddAttachment;
    private BarButtonItem miAttachmentOpen;
    private BarButtonItem miAttachmentVersionHistory;
    private BarButtonItem miAttachmentSave;
    private BarButtonItem miAttachmentDelete;
    private BarButtonItem rbtnLoadNewVersion;
    private RibbonPageGroup grpDocumentExpand;
    private DevExpress.XtraBars.Navigation.OfficeNavigationBar officeNavigationBar1;
    private DevExpress.XtraBars.Navigation.NavigationBarItem nbiArchive;
    private DevExpress.XtraBars.Navigation.NavigationBarItem nbiClipboard;
    private DevExpress.XtraBars.Navigation.NavigationBarItem nbiSearch;
    private DevExpress.XtraBars.Navigation.NavigationBarItem nbiPostbox;
    private DevExpress.XtraBars.Navigation.NavigationBarItem nbiCheckout;
    private DevExpress.XtraBars.Navigation.NavigationBarItem nbiTasks;
    private BarButtonItem rbtnExportSearchExcel;
    private RibbonPageGroup grpSearchExport;
    private BarButtonItem rbtnExportSearchHtml;
    private RibbonPageGroup grpDocView;
    private BarButtonItem rbtnFeed;
    private System.Windows.Forms.NotifyIcon notifyIcon1;
    private System.Windows.Forms.ContextMenuStrip cmNotifyIcon;
    private System.Windows.Forms.ToolStripMenuItem miNILogFile;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.ToolStripMenuItem miNIExit;
    private System.Windows.Forms.ToolStripMenuItem miMenuAbout;
    private BarButtonItem rbtnStartWorkflow;
    private RibbonPageGroup grpTasksStart;
    private BarButtonItem rbtnWorkflowDesigner;
    private RibbonPageGroup ribbonPageGroup2;
    private BarButtonItem rbtnCheckout;
    private BarButtonItem rbtnCheckin;
    private RibbonPageGroup grpCheckoutCheckin;
    private BarButtonItem btnAIChat;
    private RibbonPageGroup grpAi;
    private DevExpress.XtraBars.Navigation.NavigationBarItem nbiTiles;

    /// <summary>
    /// Der von der ELOIXWrapper-Klasse bereitgestellte Wert.
    /// </summary>
    [BrowsableAttribute(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public Belveza.Runtime.Wrappers.ELOIndexServerBS.IELOIXWrapper IXWrapper
	{
		// The attributes above hide this property from the designer's property grid and keep it
		// out of designer serialization, so it is only ever set at runtime.
		get { return m_IXWrapper; }
		set { m_IXWrapper = value; }
	}

    /// <summary>
    /// Erzeugt ein neues Dokument im Archiv anhand einer Vorlage
    /// </summary>
    private void addDocument()
    {
      // Only a repository explorer has a selected node that can serve as the target folder; with
      // any other explorer active the command does nothing and shows no message.
      if (!(this.ActiveExplorer is IRepositoryExplorer))
      {
        return;
      }

      IRepositoryExplorer repExpl = (IRepositoryExplorer)this.ActiveExplorer;
      ELORepositoryNode target = repExpl.SelectedNode;
      // The target must exist and have a Type below 254 or exactly 9999. For example, Type 254 is
      // rejected and Type 9999 is accepted. A rejected target only produces the warning, and the
      // template dialog is never opened.
      if (target == null || (target.Type >= 254 && target.Type != 9999))
      {
        XtraMessageBox.Show("Bitte wählen Sie einen Zielordner aus.", "PROBLEM", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return;
      }

      // The dialog is disposed when the block ends, which is why everything that needs its
      // selected template or new short name happens inside it.
      using (TemplateDocumentSelectionDialog tdsd = new TemplateDocumentSelectionDialog())
      {
        // Cancelling the dialog, or confirming it without a template, ends the command quietly.
        if (tdsd.ShowDialog(this) != DialogResult.OK || tdsd.SelectedTemplateNode == null)
        {
          return;
        }

        // Any exception from reading, downloading, creating or storing is turned into the warning
        // below. Steps already completed are not undone, so a node that WriteNode has written
        // remains even if storing its version then fails.
        try
        {
          // Read the selected template document
          string templateRef = !string.IsNullOrEmpty(tdsd.SelectedTemplateNode.GUID) ? tdsd.SelectedTemplateNode.GUID : tdsd.SelectedTemplateNode.ID.ToString();
          ELORepositoryNode template = AppEngine.IXWrapperInterface.ReadNode(templateRef, ReadNodeFlags.RepositoryNode);
          // The same GUID-or-ID fallback is applied to the re-read node; this value is what the
          // download uses.
          string templateGuid = !string.IsNullOrEmpty(template.GUID) ? template.GUID : template.ID.ToString();

          // Download the main file
          string tempFile = null;
          string filePath = null;
          string extension = template.GetExtension();
          // GetTempFileName creates an empty file under a unique name. Deleting it right away
          // leaves only the unique path, which the download then writes to.
          tempFile = Path.GetTempFileName();
          if (File.Exists(tempFile)) File.Delete(tempFile);

          if (string.IsNullOrEmpty(filePath))
            filePath = AppEngine.IXWrapper.CachePath;
          filePath = Path.Combine(filePath, template.GUID + extension);

          // The temp path is passed by reference, so the wrapper may change it. The value after
          // the call is the one that is checked and stored.
          AppEngine.IXWrapperInterface.DownloadDocument(templateGuid, ref tempFile);
          filePath = tempFile;

          // A missing path or a missing file after the download counts as a failed template load
          // and goes to the catch block below.
          if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
          {
            throw new InvalidOperationException("Die Vorlagen-Datei konnte nicht geladen werden.");
          }

          // Create a new document      
          ELORepositoryNode newDoc = AppEngine.IXWrapperInterface.CreateNode(target.ID.ToString());
          newDoc.ShortName = tdsd.NewDocumentShortName;
          newDoc.ParentID = target.ID;
          newDoc.Type = template.Type;
          newDoc.MaskID = template.MaskID;
          newDoc.MaskName = template.MaskName;
          newDoc.Memo = template.Memo;
          // Both the insert date and the external date are set to the current local time, not
          // copied from the template.
          newDoc.InsertDate = System.DateTime.Now;
          newDoc.ExternalDate = System.DateTime.Now;

          // The target folder's ACL replaces the new node's ACL only when the folder has a
          // non-empty one; otherwise the ACL from CreateNode is kept.
          if (!string.IsNullOrEmpty(target.ACL))
          {
            newDoc.ACL = target.ACL;
          }

          if (template.Keys != null)
          {
            // Template keys are copied by name. A non-empty Values array wins over the single
            // Value. Example: a key with Values of length 0 and Value "A" is set to "A". Null
            // keys, keys without a name, and keys with neither kind of value are skipped.
            foreach (ELOObjectKey key in template.Keys)
            {
              if (key != null && !string.IsNullOrEmpty(key.Name) && key.Values != null && key.Values.Length > 0)
              {
                newDoc.Keys.SetValue(key.Name, key.Values);
              }
              else if (key != null && !string.IsNullOrEmpty(key.Name) && key.Value != null)
              {
                newDoc.Keys.SetValue(key.Name, key.Value);
              }
            }
          }

          // The metadata is written first. The downloaded file is then stored as a version of the
          // node under newDoc.GUID, with an empty third argument.
          AppEngine.IXWrapperInterface.WriteNode(newDoc);
          AppEngine.IXWrapperInterface.StoreDocumentVersion(newDoc.GUID, tempFile, string.Empty);

          // The archive tree is expanded and the target folder is reported as the changed item of
          // the active explorer, so the folder that received the new document is shown again.
          arcTree.Expand();
          this.ExplorerItemChanged(this.ActiveExplorer, target);
        }
        catch (Exception ex)
        {
          // Only the exception message is shown, prefixed with a German description of the failed
          // action.
          XtraMessageBox.Show(string.Concat("Fehler beim Erzeugen des Dokuments aus Vorlage: ", ex.Message), "PROBLEM", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
      }
    }

    /// <summary>
    /// Startet die automatische Ablage für die Auswahl im Active Explorer.
    /// </summary>
    /// <param name="plugin">Plugin für Auto Storage</param>
    private void doAutoStorage(ECMCommander.Interfaces.IAutoStoragePlugin plugin = null)
    {
      // Only an active explorer that implements IAutoStorageSite can supply sources; otherwise the
      // command does nothing.
      if (this.ActiveExplorer is IAutoStorageSite)
      {
        IAutoStorageSite storageSite = (IAutoStorageSite)this.ActiveExplorer;
        IAutoStorageSource[] sources = storageSite.GetSourceList();

        System.Collections.Generic.List<ActionBase> actions = new System.Collections.Generic.List<ActionBase>();
        foreach (IAutoStorageSource source in sources)
        {
          if (!source.Selected)
            // Einträge ohne explizite Selektion überspringen
            continue;

          // Each selected source becomes one AutoStorageAction, and every action shares the same
          // plugin argument, which is null when the caller passes none. Example: five sources with
          // two selected give two actions.
          AutoStorageAction a = new AutoStorageAction(source, plugin);
          actions.Add(a);
        }

        // Dialog mit allen aktiven ActionBases starten
        using (StatusDialog dlg = new StatusDialog())
        {
          // The dialog is shown even when no source is selected, in which case it receives an
          // empty action array.
          dlg.Actions = actions.ToArray();
          dlg.ShowDialog();
        }
      }
    }

    /// <summary>
    /// Files the selected postbox entries into Paperless NGX. It returns false only when the active
    /// profile is missing or not of type NGX, without doing anything. Once the profile is NGX it
    /// returns true, even when nothing was selected or every entry failed.
    /// </summary>
    private async System.Threading.Tasks.Task<bool> doNgxPostboxAutoStorage()
    {
      // The registry's active profile takes precedence, and the program-wide profile is the
      // fallback when the registry or its active profile is null.
      ConnectionProfile profile = Program.ConnectionRegistry?.ActiveProfile ?? Program.ConnectionProfile;
      // The profile type is compared with "NGX" ignoring case, so "ngx" also matches.
      if (profile == null || !string.Equals(profile.Type, "NGX", StringComparison.OrdinalIgnoreCase))
        return false;

      IPostboxEntry[] selectedEntries = postboxControl1.SelectedEntries;
      // An empty or null selection still counts as handled: the user gets a hint and the method
      // returns true.
      if (selectedEntries == null || selectedEntries.Length == 0)
      {
        XtraMessageBox.Show("Bitte wählen Sie mindestens einen Eintrag in der Postbox aus.", "Automatische Ablage", MessageBoxButtons.OK, MessageBoxIcon.Information);
        return true;
      }

      // A non-empty token is preferred for authentication. Without one, the client is built from
      // the user name and the decrypted password.
      PaperlessClient client = !string.IsNullOrEmpty(profile.Token) ? new PaperlessClient(profile.IndexServerURL, profile.Token) : new PaperlessClient(profile.IndexServerURL, profile.UserName, profile.PasswordDecrypted);
      List<string> errors = new List<string>();
      int storedCount = 0;

      // The wait cursor and the disabled filing button last for the whole run, including the
      // awaits, so the command cannot be started again while it runs. The finally block restores
      // both, even on an exception.
      Cursor oldCursor = Cursor.Current;
      Cursor.Current = Cursors.WaitCursor;
      rbtnFilingAuto.Enabled = false;
      try
      {
        // This is awaited once before any entry is processed. If it throws, the exception leaves
        // the method after the finally block, so no entry is stored, the postbox is not refreshed
        // and no summary appears.
        await client.EnsureLoadedAsync();

        foreach (IPostboxEntry entry in selectedEntries)
        {
          // Null entries, entries without a file name and entries whose file no longer exists are
          // skipped silently. They are counted neither as stored nor as errors.
          if (entry == null || string.IsNullOrEmpty(entry.FileName) || !File.Exists(entry.FileName))
            continue;

          try
          {
            KeywordingPropertyBag bag = entry.GetKeywordingPropertyBag();
            // The title comes from the "__title__" property, then the bag's ShortName, then the
            // file name without extension. Example: for C:\scan\inv.pdf with neither of the first
            // two set, the title is "inv".
            string title = GetNgxKeywordingValue(bag, "__title__");
            if (string.IsNullOrWhiteSpace(title))
              title = !string.IsNullOrWhiteSpace(bag?.ShortName) ? bag.ShortName : Path.GetFileNameWithoutExtension(entry.FileName);

            string docTypeId = GetNgxKeywordingValue(bag, "__doctype__");
            string tagsText = GetNgxKeywordingValue(bag, "__tags__");
            // Tags are split on commas, trimmed, and empty pieces are dropped. Example: " a, ,b,"
            // gives ["a", "b"].
            string[] tags = (tagsText ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(i => i.Trim()).Where(i => !string.IsNullOrEmpty(i)).ToArray();
            Dictionary<string, object> customFields = BuildNgxCustomFields(bag, client);

            // The local entry is deleted only after this call completes without an exception, so a
            // failed upload leaves the entry in the postbox.
            await client.StoreDocument(entry.FileName, null, title, docTypeId, tags, customFields);
            // Entries that are postbox wrappers are deleted together with their metadata; any
            // other entry type uses its plain Delete.
            PostboxControl.PostboxEntryWrapper postboxEntry = entry as PostboxControl.PostboxEntryWrapper;
            if (postboxEntry != null)
              postboxEntry.DeleteWithMetadata();
            else
              entry.Delete();
            // storedCount only grows after both the store and the delete have succeeded.
            storedCount++;
          }
          catch (Exception ex)
          {
            // A failing entry is recorded by file name and message, and the loop carries on with
            // the next one. If the store succeeded but the delete threw, the entry ends up here
            // and is not counted as stored.
            errors.Add(Path.GetFileName(entry.FileName) + ": " + ex.Message);
          }
        }
      }
      finally
      {
        rbtnFilingAuto.Enabled = true;
        Cursor.Current = oldCursor;
      }

      // The refresh runs after the loop, so entries deleted during filing disappear from the list
      // in one step.
      postboxControl1.Refresh();
      // The count of stored entries is always reported. When there were failures, each one follows
      // on its own line and the message shows a warning icon instead of an information icon.
      if (errors.Count > 0)
        XtraMessageBox.Show(storedCount.ToString() + " Eintrag(e) in Paperless NGX abgelegt.\r\n\r\nFehler:\r\n" + string.Join("\r\n", errors.ToArray()), "Automatische Ablage", MessageBoxButtons.OK, MessageBoxIcon.Warning);
      else
        XtraMessageBox.Show(storedCount.ToString() + " Eintrag(e) in Paperless NGX abgelegt.", "Automatische Ablage", MessageBoxButtons.OK, MessageBoxIcon.Information);

      return true;
    }

    /// <summary>
    /// Reads one keywording property as text. A null bag, or a missing property with the empty
    /// default, yields an empty string, so callers never receive null.
    /// </summary>
    private static string GetNgxKeywordingValue(KeywordingPropertyBag bag, string name)
    {
      if (bag == null) return string.Empty;
      object value = bag.Properties.GetPropertyValue(name, string.Empty);
      return Convert.ToString(value) ?? string.Empty;
    }
  }
}
