/*
 * Browses SharePoint document libraries for one connection profile and uploads files to them. On
 * load it builds a client from the profile, lists the libraries on the left and selects the first;
 * through SelectedIndexChanged, that selection opens the library's root folder. LoadFolder sets
 * the current folder, path label and cached file names, and BindGrid shows those names filtered by
 * the text box. Dropping files uploads them into the current folder and reloads it. As an explorer
 * pane it exposes no file name and reports no supported actions.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using ECMCommander;
using ECMCommander.Configuration;
using ECMCommander.Localization;
using Microsoft.SharePoint.Client;
using Belveza.Sharepoint;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

#nullable disable
namespace ECMCommander.Controls
{
  public class SharePointFolderViewControl : XtraUserControl, ECMCommander.Interfaces.IExplorer
  {
    private readonly ConnectionProfile m_profile;
    /// <summary>
    /// Null until ConnectAndLoad creates the client; OpenSelectedLibrary and UploadFiles return
    /// early while it is null.
    /// </summary>
    private SharePoint m_sharePoint;
    private Microsoft.SharePoint.Client.List m_currentLibrary;
    private Microsoft.SharePoint.Client.Folder m_currentFolder;
    /// <summary>
    /// Unfiltered names of the current folder; BindGrid filters this cache locally instead of
    /// querying SharePoint again.
    /// </summary>
    private List<string> m_fileNames = new List<string>();
    private readonly Stack<string> m_folderHistory = new Stack<string>();
    private ListBox m_lstLibraries;
    private TextEdit m_txtFilter;
    private SimpleButton m_btnFilter;
    private SimpleButton m_btnUp;
    private LabelControl m_lblPath;
    private GridControl m_grid;
    private GridView m_gridView;

    public event ECMCommander.Interfaces.ItemEventHandler QueryUnloadItem;

    public event ECMCommander.Interfaces.ItemEventHandler SelectedItemChanged;

    public SharePointFolderViewControl(ConnectionProfile profile)
    {
      this.m_profile = profile;
      this.InitializeComponent();
      this.AllowDrop = true;
      this.Load += (s, e) => this.ConnectAndLoad();
    }

    /// <summary>
    /// Builds the layout in code. Controls added later dock first, so the top panel takes its
    /// strip, the library list then takes the left side and the grid fills the rest. Enter in the
    /// filter box applies the filter and suppresses the key press. Translation runs last, after all
    /// controls exist.
    /// </summary>
    private void InitializeComponent()
    {
      this.Dock = DockStyle.Fill;
      Panel panel = new Panel()
      {
        Dock = DockStyle.Top,
        Height = 40
      };
      this.m_txtFilter = new TextEdit()
      {
        Left = 8,
        Top = 8,
        Width = 220
      };
      this.m_txtFilter.KeyDown += (s, e) =>
      {
        if (e.KeyCode != Keys.Return)
          return;
        e.SuppressKeyPress = true;
        this.ApplyFilter();
      };
      SimpleButton simpleButton1 = new SimpleButton();
      simpleButton1.Text = "Filtern";
      simpleButton1.Left = 234;
      simpleButton1.Top = 6;
      simpleButton1.Width = 80;
      simpleButton1.Height = 24;
      this.m_btnFilter = simpleButton1;
      this.m_btnFilter.Click += (s, e) => this.ApplyFilter();
      SimpleButton simpleButton2 = new SimpleButton();
      simpleButton2.Text = "Eine Ebene hoch";
      simpleButton2.Left = 324;
      simpleButton2.Top = 6;
      simpleButton2.Width = 130;
      simpleButton2.Height = 24;
      this.m_btnUp = simpleButton2;
      this.m_btnUp.Click += (s, e) => this.NavigateUp();
      this.m_lblPath = new LabelControl()
      {
        Left = 466,
        Top = 11,
        AutoSizeMode = LabelAutoSizeMode.None,
        Width = 400
      };
      panel.Controls.AddRange(new Control[4]
      {
        this.m_txtFilter,
        this.m_btnFilter,
        this.m_btnUp,
        this.m_lblPath
      });
      this.m_lstLibraries = new ListBox()
      {
        Dock = DockStyle.Left,
        Width = 200,
        AllowDrop = true
      };
      this.m_lstLibraries.SelectedIndexChanged += (s, e) => this.OpenSelectedLibrary();
      this.m_lstLibraries.DragEnter += new DragEventHandler(this.LibraryList_DragEnter);
      this.m_lstLibraries.DragDrop += new DragEventHandler(this.LibraryList_DragDrop);
      this.m_grid = new GridControl()
      {
        Dock = DockStyle.Fill,
        AllowDrop = true
      };
      this.m_gridView = new GridView(this.m_grid);
      this.m_grid.MainView = this.m_gridView;
      this.m_grid.ViewCollection.Add(this.m_gridView);
      this.m_gridView.OptionsView.ShowGroupPanel = false;
      this.m_gridView.OptionsBehavior.Editable = false;
      this.m_gridView.Columns.AddVisible("Name", "Name").Width = 400;
      this.m_gridView.DoubleClick += new EventHandler(this.GridView_DoubleClick);
      this.m_grid.DragEnter += new DragEventHandler(this.Grid_DragEnter);
      this.m_grid.DragDrop += new DragEventHandler(this.Grid_DragDrop);
      this.Controls.Add(this.m_grid);
      this.Controls.Add(this.m_lstLibraries);
      this.Controls.Add(panel);
      Translator.Translate(this);
    }

    /// <summary>
    /// Always uses the smart online mode with the user name and decrypted password. The client id
    /// is passed only when a client secret or certificate file is set, and each credential only
    /// when present. For example, a profile with a certificate but no secret passes the client id,
    /// a null secret, and the certificate file and password.
    /// </summary>
    private SharePoint CreateClient()
    {
      string url = this.m_profile.IndexServerURL;
      bool hasClientSecret = !string.IsNullOrEmpty(this.m_profile.ClientSecret);
      bool hasCertificate = !string.IsNullOrEmpty(this.m_profile.CertificateFile);
      AuthMode mode = AuthMode.OnlineSharePointSmart;
      string clientId = hasClientSecret | hasCertificate ? this.m_profile.ClientId : null;
      string clientSecret = hasClientSecret ? this.m_profile.ClientSecret : null;
      string certificateFile = hasCertificate ? this.m_profile.CertificateFile : null;
      string certificatePassword = hasCertificate ? this.m_profile.CertificatePassword : null;
      return new SharePoint(mode, this.m_profile.UserName, this.m_profile.PasswordDecrypted, url, clientId, clientSecret, this.m_profile.TenantId, certificateFile, certificatePassword, null);
    }

    private void ConnectAndLoad()
    {
      try
      {
        this.m_sharePoint = this.CreateClient();
        this.m_lstLibraries.Items.Clear();
        // Items are the CSOM List objects themselves; DisplayMember makes the box show each list's
        // Title.
        this.m_lstLibraries.DisplayMember = "Title";
        foreach (Microsoft.SharePoint.Client.List docLibrary in this.m_sharePoint.GetDocLibraries())
          this.m_lstLibraries.Items.Add(docLibrary);
        if (this.m_lstLibraries.Items.Count <= 0)
          return;
        // Setting the index raises SelectedIndexChanged, which opens the first library; with no
        // libraries nothing is opened.
        this.m_lstLibraries.SelectedIndex = 0;
      }
      catch (Exception ex)
      {
        DevExpress.XtraEditors.XtraMessageBox.Show(this, "Fehler beim Verbinden mit SharePoint: " + ex.Message, "SharePoint");
      }
    }

    private void OpenSelectedLibrary()
    {
      if (this.m_sharePoint == null)
        return;
      // A selection that is not a List, or no selection at all, clears the current library and
      // returns without loading anything.
      this.m_currentLibrary = this.m_lstLibraries.SelectedItem as Microsoft.SharePoint.Client.List;
      if (this.m_currentLibrary == null)
        return;
      this.m_folderHistory.Clear();
      this.LoadFolder(this.m_sharePoint.GetFolderUrl(this.m_currentLibrary.RootFolder));
    }

    private void LoadFolder(string fullFolderUrl)
    {
      try
      {
        this.m_currentFolder = this.m_sharePoint.GetFolder(fullFolderUrl);
        this.m_lblPath.Text = fullFolderUrl;
        this.m_fileNames = this.m_sharePoint.GetFileNames(this.m_currentFolder).ToList<string>();
        this.BindGrid();
      }
      catch (Exception ex)
      {
        DevExpress.XtraEditors.XtraMessageBox.Show(this, "Fehler beim Laden des Ordners: " + ex.Message, "SharePoint");
      }
    }

    private void ApplyFilter() => this.BindGrid();

    private void BindGrid()
    {
      string filter = this.m_txtFilter.Text;
      // A whitespace-only filter shows all names; otherwise matching is a case-insensitive
      // substring test, so rep matches Report.docx and prep.txt. The filter applies on Enter or
      // the button and is reapplied whenever a folder loads.
      List<string> list = string.IsNullOrWhiteSpace(filter) ? this.m_fileNames : this.m_fileNames.Where<string>(n => n.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0).ToList<string>();
      var rows = list.Select(n => new { Name = n }).ToList();
      this.m_grid.DataSource = rows;
    }

    private void NavigateUp()
    {
      if (this.m_currentFolder == null || this.m_currentFolder.ParentFolder == null)
        return;
      try
      {
        string fullFolderUrl = this.m_sharePoint.GetFolderUrl(this.m_currentFolder.ParentFolder);
        this.LoadFolder(fullFolderUrl);
      }
      catch (Exception ex)
      {
        DevExpress.XtraEditors.XtraMessageBox.Show(this, "Fehler beim Navigieren: " + ex.Message, "SharePoint");
      }
    }

    private void GridView_DoubleClick(object sender, EventArgs e)
    {
    }

    private void Grid_DragEnter(object sender, DragEventArgs e)
    {
      e.Effect = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
    }

    private void Grid_DragDrop(object sender, DragEventArgs e)
    {
      if (!e.Data.GetDataPresent(DataFormats.FileDrop))
        return;
      string[] data = (string[]) e.Data.GetData(DataFormats.FileDrop);
      this.UploadFiles(data);
    }

    private void LibraryList_DragEnter(object sender, DragEventArgs e)
    {
      e.Effect = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
    }

    private void LibraryList_DragDrop(object sender, DragEventArgs e)
    {
      if (!e.Data.GetDataPresent(DataFormats.FileDrop))
        return;
      Point client = this.m_lstLibraries.PointToClient(new Point(e.X, e.Y));
      int index = this.m_lstLibraries.IndexFromPoint(client);
      // Dropping onto a library first switches to it and loads its root folder so the upload lands
      // there; dropping onto empty space in the list uploads into the folder already open.
      if (index >= 0 && this.m_lstLibraries.Items[index] is Microsoft.SharePoint.Client.List items)
      {
        this.m_lstLibraries.SelectedIndex = index;
        this.m_currentLibrary = items;
        this.m_folderHistory.Clear();
        this.LoadFolder(this.m_sharePoint.GetFolderUrl(items.RootFolder));
      }
      string[] data = (string[]) e.Data.GetData(DataFormats.FileDrop);
      this.UploadFiles(data);
    }

    private void UploadFiles(string[] files)
    {
      if (this.m_sharePoint == null || this.m_currentFolder == null || files == null || files.Length == 0)
        return;
      int uploaded = 0;
      int failed = 0;
      Cursor.Current = Cursors.WaitCursor;
      try
      {
        foreach (string file in files)
        {
          // Paths that are not existing files, such as dropped directories, are skipped silently
          // and counted neither as uploaded nor as failed.
          if (System.IO.File.Exists(file))
          {
            try
            {
              this.m_sharePoint.UploadFile(file, this.m_currentFolder);
              ++uploaded;
            }
            catch
            {
              // One failed upload does not stop the rest: dropping three files where one fails
              // reports 2 uploaded and 1 failed.
              ++failed;
            }
          }
        }
      }
      finally
      {
        Cursor.Current = Cursors.Default;
      }
      DevExpress.XtraEditors.XtraMessageBox.Show(this, uploaded.ToString() + " Datei(en) erfolgreich hochgeladen" + (failed > 0 ? ", " + failed.ToString() + " fehlgeschlagen." : "."), "SharePoint - Upload");
      // Reloads the current folder so the new files appear, still filtered by the current text.
      this.LoadFolder(this.m_sharePoint.GetFolderUrl(this.m_currentFolder));
    }

    public string FileName => null;

    public void Delete()
    {
    }

    public void NewFolder()
    {
    }

    public bool SupportsAction(ECMCommander.Interfaces.ExplorerActions action) => false;

    public ECMCommander.Interfaces.ExplorerActions SupportedActions
    {
      get => ECMCommander.Interfaces.ExplorerActions.None;
    }

    /// <summary>
    /// Counts every name in the current folder, not only the rows the filter leaves visible.
    /// </summary>
    public int RowCount => this.m_fileNames.Count;
  }
}
