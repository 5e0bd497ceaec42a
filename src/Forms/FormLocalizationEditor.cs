/*
 * Loads a set of .properties files into one DataTable, with a Key column and one string column per
 * file, shows it in an editable grid, and writes every file back when Save is clicked. Sources are
 * either the explicit path list (existing files only) or all *.properties files in the folder,
 * sorted by path in both cases. Keys from all files are merged in first-seen order, and a key
 * missing from a file shows as an empty cell. User edits set a dirty flag, which adds an asterisk
 * to the Save caption and triggers a save prompt on closing.
 */
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.Utils;
using DevExpress.Utils.Svg;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Base;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ECMCommander.FileTools;
using ECMCommander.Localization;

namespace ECMCommander.Forms
{
    /// <summary>
    /// Editor for application localization (*.properties) files.
    /// Shows one row per translation key and one editable column per language file.
    /// The first column contains the key. A Ribbon toolbar on top hosts the Save button.
    /// </summary>
    public class FormLocalizationEditor : RibbonForm
    {
        /// <summary>
        /// Used for the window title, and as the source folder when no explicit path list is given.
        /// </summary>
        private readonly string m_folderPath;
        /// <summary>
        /// Null means the folder is scanned; a non-null but empty list gives no language columns
        /// even if the folder holds files.
        /// </summary>
        private readonly List<string> m_explicitFilePaths;

        private BarManager m_barManager;
        private RibbonControl m_ribbon;
        private RibbonPage m_page;
        private RibbonPageGroup m_group;
        private BarButtonItem m_btnSave;

        private GridControl m_grid;
        private GridView m_view;

        private DataTable m_table;
        /// <summary>
        /// True from the first user edit until a save in which every file is written.
        /// </summary>
        private bool m_dirty;
        /// <summary>
        /// Set while the table is being built, so that grid change events then are not counted as
        /// user edits.
        /// </summary>
        private bool m_loading;

        public FormLocalizationEditor(string folderPath)
            : this(folderPath, null)
        {
        }

        public FormLocalizationEditor(string folderPath, IEnumerable<string> explicitFilePaths)
        {
            m_folderPath = folderPath ?? throw new ArgumentNullException(nameof(folderPath));
            // Copied into a list so the caller's sequence is enumerated only once.
            m_explicitFilePaths = explicitFilePaths != null ? explicitFilePaths.ToList() : null;
            // InitializeComponent must run first, because loading binds to m_grid and m_view and
            // SetDirty changes m_btnSave's caption.
            InitializeComponent();
            LoadPropertiesFiles();
        }

        /// <summary>
        /// Field initializers run before the constructor body despite this placement, so the list
        /// exists when LoadPropertiesFiles fills it; an entry's index matches the number in its
        /// ColumnName.
        /// </summary>
        private readonly List<LanguageFile> m_languageFiles = new List<LanguageFile>();

        private void InitializeComponent()
        {
            this.Text = Translator.T("Sprachdateien bearbeiten") + " - " + Path.GetFileName(m_folderPath.TrimEnd(Path.DirectorySeparatorChar));
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new System.Drawing.Size(900, 600);

            // --- Ribbon ---
            m_ribbon = new RibbonControl();
            m_barManager = m_ribbon.Manager;
            m_page = new RibbonPage(Translator.T("Start"));
            m_group = new RibbonPageGroup(Translator.T("Sprachdateien bearbeiten"));

            m_btnSave = new BarButtonItem(m_barManager, Translator.T("Speichern"));
            m_btnSave.ButtonStyle = BarButtonStyle.Default;
            m_btnSave.RibbonStyle = RibbonItemStyles.Large;
            m_btnSave.ItemClick += BtnSave_ItemClick;
            ApplySvg(m_btnSave, "ECMCommander.Resources.save-svgrepo-com.svg");

            m_group.ItemLinks.Add(m_btnSave);
            m_page.Groups.Add(m_group);
            m_ribbon.Pages.Add(m_page);
            this.Ribbon = m_ribbon;

            // --- Grid ---
            m_grid = new GridControl { Dock = DockStyle.Fill };
            m_view = new GridView(m_grid);
            m_grid.MainView = m_view;
            m_view.OptionsView.ShowGroupPanel = false;
            m_view.OptionsBehavior.Editable = true;
            m_view.CellValueChanged += View_CellValueChanged;

            // Ribbon sits on top, grid fills the rest
            m_ribbon.Dock = DockStyle.Top;
            this.Controls.Add(m_grid);
            this.Controls.Add(m_ribbon);

            this.FormClosing += FormLocalizationEditor_FormClosing;

            Translator.Translate(this);
        }

        /// <summary>
        /// Looks up the embedded resource by its manifest name; a missing resource (null stream) or
        /// any load error leaves the item without an image.
        /// </summary>
        private void ApplySvg(BarItem item, string resourceName)
        {
            try
            {
                var asm = System.Reflection.Assembly.GetExecutingAssembly();
                using (var stream = asm.GetManifestResourceStream(resourceName))
                {
                    if (stream != null)
                        item.ImageOptions.SvgImage = SvgImage.FromStream(stream);
                }
            }
            catch
            {
                // ignore - fall back to no icon
            }
        }

        #region Loading & Saving

        private void LoadPropertiesFiles()
        {
            m_loading = true;

            string[] files;
            if (m_explicitFilePaths != null)
            {
                // Explicit paths that do not exist are dropped without notice.
                files = m_explicitFilePaths.Where(File.Exists).OrderBy(f => f).ToArray();
            }
            else
            {
                files = Directory.Exists(m_folderPath)
                    ? Directory.GetFiles(m_folderPath, "*.properties").OrderBy(f => f).ToArray()
                    : new string[0];
            }

            m_table = new DataTable();
            m_table.Columns.Add("Key", typeof(string));

            var allKeys = new List<string>();
            var allKeysSet = new HashSet<string>(StringComparer.Ordinal);
            var perFileValues = new List<Dictionary<string, string>>();

            foreach (string file in files)
            {
                string lang = PropertiesFileHelper.DetectLanguage(file);
                // Columns are named by index, not by language, so two files that detect the same
                // language still get distinct columns such as Lang_0 and Lang_1.
                string columnName = "Lang_" + m_languageFiles.Count;
                m_languageFiles.Add(new LanguageFile { FilePath = file, Language = lang, ColumnName = columnName });

                var pairs = PropertiesFileHelper.Load(file);
                var dict = new Dictionary<string, string>(StringComparer.Ordinal);
                foreach (var p in pairs)
                {
                    // A key repeated within one file keeps its last value; across files a key is
                    // listed once, at its first occurrence, e.g. file A with x,y and file B with
                    // y,z give rows x, y, z.
                    dict[p.Key] = p.Value;
                    if (allKeysSet.Add(p.Key))
                        allKeys.Add(p.Key);
                }
                perFileValues.Add(dict);

                m_table.Columns.Add(columnName, typeof(string));
            }

            // Build rows
            foreach (string key in allKeys)
            {
                DataRow row = m_table.NewRow();
                row["Key"] = key;
                for (int i = 0; i < m_languageFiles.Count; i++)
                {
                    string value;
                    perFileValues[i].TryGetValue(key, out value);
                    // A key the file lacks becomes an empty string, so saving writes it into that
                    // file with an empty value.
                    row[m_languageFiles[i].ColumnName] = value ?? string.Empty;
                }
                m_table.Rows.Add(row);
            }

            m_grid.DataSource = m_table;

            // Configure grid columns
            m_view.Columns.Clear();
            var keyCol = m_view.Columns.AddVisible("Key");
            keyCol.Caption = Translator.T("Schlüssel");
            keyCol.OptionsColumn.AllowEdit = false;
            keyCol.Width = 220;

            foreach (var lf in m_languageFiles)
            {
                var col = m_view.Columns.AddVisible(lf.ColumnName);
                // The caption combines the file name without extension with the detected language.
                col.Caption = Path.GetFileNameWithoutExtension(lf.FilePath) + " (" + lf.Language + ")";
                col.Width = 220;
            }

            m_loading = false;
            // Resets the caption as well, since building the table is not an edit.
            SetDirty(false);
        }

        private void View_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            if (m_loading) return;
            SetDirty(true);
        }

        private void SetDirty(bool dirty)
        {
            m_dirty = dirty;
            m_btnSave.Caption = dirty ? Translator.T("Speichern") + " *" : Translator.T("Speichern");
        }

        #endregion

        #region Save

        private void BtnSave_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveAll();
        }

        private void SaveAll()
        {
            // Force pending editor changes to the table
            m_view.CloseEditor();
            m_view.UpdateCurrentRow();

            foreach (var lf in m_languageFiles)
            {
                var pairs = new List<KeyValuePair<string, string>>();
                foreach (DataRow row in m_table.Rows)
                {
                    string key = row["Key"] as string;
                    // Rows without a key are skipped.
                    if (string.IsNullOrEmpty(key)) continue;
                    // A DBNull or null cell is written as an empty value.
                    string value = row[lf.ColumnName] as string ?? string.Empty;
                    pairs.Add(new KeyValuePair<string, string>(key, value));
                }
                try
                {
                    // Every file receives the full key list in grid row order.
                    PropertiesFileHelper.Save(lf.FilePath, pairs);
                }
                catch (Exception ex)
                {
                    XtraMessageBox.Show(this, string.Format(Translator.T("Fehler beim Speichern von") + " {0}: {1}", lf.FilePath, ex.Message),
                        Translator.T("Fehler"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Stops at the first failing file: files earlier in the loop are already
                    // written, later ones are not, and the dirty flag stays set.
                    return;
                }
            }

            SetDirty(false);
        }

        private void FormLocalizationEditor_FormClosing(object sender, FormClosingEventArgs e)
        {
            // With no edits, closing proceeds without a prompt.
            if (!m_dirty) return;

            DialogResult answer = XtraMessageBox.Show(this,
                Translator.T("Es gibt ungespeicherte Änderungen. Vor dem Schließen speichern?"),
                Translator.T("Sprachdateien bearbeiten"),
                MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

            if (answer == DialogResult.Cancel)
            {
                // Cancel keeps the form open; No falls through and closes without saving.
                e.Cancel = true;
                return;
            }

            if (answer == DialogResult.Yes)
            {
                SaveAll();
            }
        }

        #endregion

        #region Nested types

        /// <summary>
        /// Links one language file to the grid column that holds its values.
        /// </summary>
        private class LanguageFile
        {
            public string FilePath;
            public string Language;
            public string ColumnName;
        }

        #endregion
    }
}
