/*
 * Lets the user collect a set of .properties files either from a file system folder or from the
 * documents below a given ELO folder node, shown in one checked list where every found entry
 * starts checked. The radio group swaps the two panels and refills the list; the ELO option is
 * disabled when the node passed in is null. On OK at least one entry must be checked, after which
 * IsEloMode is set and either SelectedFolderPath with SelectedFolderPaths or SelectedEloNodes is
 * filled, leaving the other mode's result at its initial value, and the dialog closes with
 * DialogResult.OK.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ECMCommander.Localization;

namespace ECMCommander.Forms
{
    /// <summary>
    /// A dialog that lets the user choose the source for localization files:
    /// either from the file system or from the current ELO folder.
    /// Files are listed and can be individually checked for selection.
    /// </summary>
    public class FormLocalizationSourceDialog : XtraForm
    {
        /// <summary>
        /// May be null; the ELO radio item is then disabled and the ELO panel shows a placeholder
        /// label.
        /// </summary>
        private readonly Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELORepositoryNode m_eloFolderNode;

        private RadioGroup m_rgSource;
        private Panel m_panelFs;
        private TextEdit m_txtFolder;
        private SimpleButton m_btnBrowse;
        private Panel m_panelElo;
        private LabelControl m_lblEloFolder;
        private CheckedListBoxControl m_clbFiles;
        private LabelControl m_lblCount;
        private SimpleButton m_btnOk;
        private SimpleButton m_btnCancel;

        /// <summary>Pre-fills the file system folder path (e.g. from the previously edited folder).</summary>
        public void PrefillFolderPath(string folder)
        {
            m_txtFolder.Text = folder ?? string.Empty;
            // In ELO mode the path is stored but the current list is kept.
            if (!IsEloSelected)
                PopulateFileSystemList();
        }

        /// <summary>
        /// Only assigned when OK succeeds.
        /// </summary>
        public bool IsEloMode { get; private set; }

        /// <summary>
        /// Only assigned when OK succeeds in file system mode.
        /// </summary>
        public string SelectedFolderPath { get; private set; }

        /// <summary>
        /// File system mode result: full paths of the selected .properties files.
        /// </summary>
        public List<string> SelectedFolderPaths { get; private set; } = new List<string>();

        /// <summary>
        /// ELO mode result: the selected .properties document nodes.
        /// </summary>
        public List<Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELORepositoryNode> SelectedEloNodes { get; private set; } = new List<Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELORepositoryNode>();

        public FormLocalizationSourceDialog(Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELORepositoryNode eloFolderNode)
        {
            // Must be set before InitializeComponent, which reads it for the radio item text and
            // the ELO label.
            m_eloFolderNode = eloFolderNode;
            InitializeComponent();
            Translator.Translate(this);
            // The folder text is still empty here, so this gives an empty list and a blank count
            // unless PrefillFolderPath follows.
            PopulateFileSystemList();
        }

        /// <summary>
        /// Both source panels share the same position and only one is visible at a time; Esc maps
        /// to Cancel, and AcceptButton is null so Enter does not press OK.
        /// </summary>
        private void InitializeComponent()
        {
            this.Text = Translator.T("Sprachdateien bearbeiten");
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new System.Drawing.Size(540, 430);
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;

            // Source group
            m_rgSource = new RadioGroup { Left = 12, Top = 12, Width = 516, Height = 50 };
            m_rgSource.Properties.Items.Add(new RadioGroupItem(0, Translator.T("Aus dem Dateisystem")));

            string eloSuffix = Translator.T("Aus aktuellem ELO-Ordner");
            if (m_eloFolderNode != null)
                eloSuffix += "  [" + m_eloFolderNode.ShortName + "]";
            m_rgSource.Properties.Items.Add(new RadioGroupItem(1, eloSuffix));

            m_rgSource.SelectedIndex = 0;
            m_rgSource.Properties.Items[1].Enabled = m_eloFolderNode != null;
            m_rgSource.SelectedIndexChanged += RgSource_SelectedIndexChanged;

            // File system panel
            m_panelFs = new Panel { Left = 12, Top = 66, Width = 516, Height = 28, Visible = true };
            var lblFolder = new LabelControl { Text = Translator.T("Ordner") + ":", Left = 0, Top = 4, Width = 60 };
            m_txtFolder = new TextEdit { Left = 64, Top = 0, Width = 380, ReadOnly = true };
            m_btnBrowse = new SimpleButton { Text = "...", Left = 450, Top = 0, Width = 36, Height = 22 };
            m_btnBrowse.Click += BtnBrowse_Click;
            m_panelFs.Controls.Add(lblFolder);
            m_panelFs.Controls.Add(m_txtFolder);
            m_panelFs.Controls.Add(m_btnBrowse);

            // ELO panel
            m_panelElo = new Panel { Left = 12, Top = 66, Width = 516, Height = 28, Visible = false };
            string eloLabel = m_eloFolderNode != null
                ? m_eloFolderNode.ShortName + " (GUID: " + m_eloFolderNode.GUID + ")"
                : Translator.T("Kein ELO-Ordner ausgewählt");
            m_lblEloFolder = new LabelControl { Text = eloLabel, Left = 0, Top = 4, Width = 516, AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal };
            m_panelElo.Controls.Add(m_lblEloFolder);

            // Count label
            var lblCountLabel = new LabelControl { Text = Translator.T("Sprachdateien") + ":", Left = 12, Top = 102, Width = 300 };
            m_lblCount = new LabelControl { Left = 316, Top = 102, Width = 212, AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal };

            // File list (checkboxed)
            m_clbFiles = new CheckedListBoxControl { Left = 12, Top = 122, Width = 516, Height = 250 };
            m_clbFiles.CheckOnClick = true;

            // Buttons
            var pnlButtons = new Panel { Dock = DockStyle.Bottom, Height = 44 };
            m_btnOk = new SimpleButton { Text = Translator.T("OK"), Left = this.ClientSize.Width - 216, Top = 9, Width = 90, Height = 26 };
            m_btnOk.Click += BtnOk_Click;
            m_btnCancel = new SimpleButton { Text = Translator.T("Abbrechen"), Left = this.ClientSize.Width - 112, Top = 9, Width = 100, Height = 26 };
            m_btnCancel.Click += (s, e) => { this.DialogResult = DialogResult.Cancel; this.Close(); };
            pnlButtons.Controls.Add(m_btnOk);
            pnlButtons.Controls.Add(m_btnCancel);

            this.Controls.Add(m_clbFiles);
            this.Controls.Add(m_lblCount);
            this.Controls.Add(lblCountLabel);
            this.Controls.Add(m_panelElo);
            this.Controls.Add(m_panelFs);
            this.Controls.Add(m_rgSource);
            this.Controls.Add(pnlButtons);
            this.AcceptButton = null;
            this.CancelButton = m_btnCancel;
        }

        private bool IsEloSelected
        {
            // EditValue is the value given to the RadioGroupItem, 0 for the file system and 1 for
            // ELO.
            get { return Convert.ToInt32(m_rgSource.EditValue) == 1; }
        }

        private void RgSource_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool eloMode = IsEloSelected;
            m_panelFs.Visible = !eloMode;
            m_panelElo.Visible = eloMode;

            // Refilling clears the list, so checks made before switching are lost.
            if (eloMode)
                PopulateEloList();
            else
                PopulateFileSystemList();
        }

        private void BtnBrowse_Click(object sender, EventArgs e)
        {
            using (var fbd = new FolderBrowserDialog())
            {
                fbd.Description = Translator.T("Ordner mit .properties Dateien wählen");
                // The browser only starts at the current folder if it still exists.
                if (!string.IsNullOrEmpty(m_txtFolder.Text) && Directory.Exists(m_txtFolder.Text))
                    fbd.SelectedPath = m_txtFolder.Text;

                if (fbd.ShowDialog(this) == DialogResult.OK)
                {
                    m_txtFolder.Text = fbd.SelectedPath;
                    PopulateFileSystemList();
                }
            }
        }

        private void PopulateFileSystemList()
        {
            m_clbFiles.Items.Clear();
            string folder = m_txtFolder.Text;
            // An empty or missing folder gives an empty list and a blank count label.
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                UpdateCount(0);
                return;
            }

            var files = Directory.GetFiles(folder, "*.properties").OrderBy(f => f).ToArray();
            foreach (var file in files)
            {
                // Each entry is added already checked; FsFileEntry.ToString supplies the displayed
                // file name.
                m_clbFiles.Items.Add(new FsFileEntry { FullPath = file }, true);
            }
            UpdateCount(files.Length);
        }

        /// <summary>Checks whether a document is accepted as a .properties file; documents without that extension are accepted as well.</summary>
        private static bool IsPropertiesFile(string shortName)
        {
            // Documents with an empty name are excluded.
            if (string.IsNullOrEmpty(shortName)) return false;
            if (shortName.EndsWith(".properties", StringComparison.OrdinalIgnoreCase)) return true;
            return true;
        }

        /// <summary>
        /// Lists .properties documents of the current ELO folder.
        /// Subfolders are searched when the folder itself holds no documents.
        /// </summary>
        private void PopulateEloList()
        {
            m_clbFiles.Items.Clear();
            // Clearing first means a failure below still leaves a consistent, though possibly
            // partial, list.
            UpdateCount(0);

            if (m_eloFolderNode == null) return;

            try
            {
                // The GUID is preferred; the numeric ID as a string is the fallback when it is
                // empty.
                string objId = !string.IsNullOrEmpty(m_eloFolderNode.GUID) ? m_eloFolderNode.GUID : m_eloFolderNode.ID.ToString();

                // Start with the folder itself
                CollectEloDocuments(objId, 0);

                UpdateCount(m_clbFiles.Items.Count);
            }
            catch (Exception ex)
            {
                // On an error, entries added before it stay in the list, but the count label
                // remains blank because it was reset above.
                XtraMessageBox.Show(this,
                    Translator.T("Fehler beim Laden des ELO-Ordners") + ": " + ex.Message,
                    Translator.T("Fehler"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Collects .properties documents from the given object.
        /// Searches the folder itself first; only when it holds no documents are its direct subfolders searched.
        /// All listed documents are checked by default.
        /// </summary>
        private void CollectEloDocuments(string objectId, int depth)
        {
            // Recursion only starts from depth 0, so in practice the search reaches only the
            // folder itself and its direct subfolders.
            if (depth > 2) return;

            var children = ECMCommander.Interfaces.AppEngine.IXWrapperInterface.CollectChildList(objectId, null, true, true);

            // Documents in this folder
            var docs = new List<Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELORepositoryNode>();
            var subfolders = new List<Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELORepositoryNode>();

            foreach (var child in children)
            {
                // Null children, and children that are neither document nor folder, are ignored.
                if (child == null) continue;
                if (child.IsDocument)
                    docs.Add(child);
                else if (child.IsFolder)
                    subfolders.Add(child);
            }

            foreach (var doc in docs)
            {
                // Entries are compared by GUID against every entry already listed, so a document
                // reached twice is added once.
                if (!IsPropertiesFile(doc.ShortName)) continue;

                // Avoid duplicates (when deeper folders contain the same)
                if (!m_clbFiles.Items.OfType<EloFileEntry>().Any(e => e.Node.GUID == doc.GUID))
                    m_clbFiles.Items.Add(new EloFileEntry { Node = doc }, true);
            }

            // If no documents in this folder, search subfolders
            if (docs.Count == 0 && depth == 0)
            {
                // Subfolders are searched only when the top folder holds no documents at all; docs
                // counts every document before the name filter. Subfolders are addressed by GUID
                // only, without the ID fallback.
                foreach (var sub in subfolders)
                    CollectEloDocuments(sub.GUID, depth + 1);
            }
        }

        private void UpdateCount(int count)
        {
            // A count of 0 clears the label rather than showing a zero.
            m_lblCount.Text = count == 0 ? string.Empty : count.ToString() + " " + Translator.T("Dateien gefunden");
        }

        private void BtnOk_Click(object sender, EventArgs e)
        {
            IsEloMode = IsEloSelected;

            var checkedItems = new List<object>();
            // GetItemValue returns the FsFileEntry or EloFileEntry object that was added to the
            // list.
            for (int i = 0; i < m_clbFiles.ItemCount; i++)
            {
                if (m_clbFiles.GetItemChecked(i))
                    checkedItems.Add(m_clbFiles.GetItemValue(i));
            }

            if (checkedItems.Count == 0)
            {
                XtraMessageBox.Show(this, Translator.T("Bitte mindestens eine Sprachdatei auswählen."),
                    Translator.T("Hinweis"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // Returning here keeps the dialog open with its current checks.
                return;
            }

            if (IsEloMode)
            {
                // In ELO mode only ELO entries are taken; list entries of the other kind are
                // filtered out by type.
                SelectedEloNodes = checkedItems.OfType<EloFileEntry>().Select(x => x.Node).ToList();
            }
            else
            {
                SelectedFolderPath = m_txtFolder.Text;
                SelectedFolderPaths = checkedItems.OfType<FsFileEntry>().Select(x => x.FullPath).ToList();
            }

            // Setting DialogResult before Close makes ShowDialog return OK to the caller.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        #region Nested types

        /// <summary>
        /// Holds a full path but displays only the file name.
        /// </summary>
        private class FsFileEntry
        {
            public string FullPath;
            public override string ToString()
            {
                return Path.GetFileName(FullPath);
            }
        }

        /// <summary>
        /// Displays the node's short name, or an empty string when the node is null.
        /// </summary>
        private class EloFileEntry
        {
            public Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELORepositoryNode Node;
            public override string ToString()
            {
                return Node?.ShortName ?? string.Empty;
            }
        }

        #endregion
    }
}
