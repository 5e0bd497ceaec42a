/*
 * A dialog that lists the document masks known to the index server wrapper in a combo box and
 * builds one label and text field for each visible, non-system line of the selected mask. On Load
 * it fills the combo box with search, folder or document masks depending on the mode and
 * DataSource, then preselects the mask of DataSource. Each selection change rebuilds the fields
 * through buildLines. In keywording mode OK checks the short name and minimum lengths, then writes
 * the inputs into DataSource; in search mode OK only closes, and the caller then reads
 * GetFindOptions. Load reads both SearchMode and DataSource, so both must be set before the form
 * is shown.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using DevExpress.XtraEditors;
using ECMCommander.Interfaces;
using ECMCommander.UI;

namespace ECMCommander.Forms
{
    /// <summary>
    /// The mask of a document type: short name and the index lines of the mask. For
    /// keywording, OK writes the values into the node (DataSource); in search mode
    /// (SearchMode) the inputs become the search options (GetFindOptions).
    /// </summary>
    public class FormMask : XtraForm, IKeywordingForm
    {
        /// <summary>
        /// Entry of the mask combo box, which displays it through ToString. A null Mask marks the
        /// "(Alle Masken)" entry of search mode.
        /// </summary>
        private class MaskItem
        {
            public ELODocMaskName Mask;
            public string Caption;
            public override string ToString() { return Caption; }
        }

        private ComboBoxEdit m_cmbMask;
        private TextEdit m_txtShortName;
        private TableLayoutPanel m_lines;
        private SimpleButton m_btnOk;
        private SimpleButton m_btnCancel;
        /// <summary>
        /// Pairs each shown mask line with its text field in display order; buildLines refills it,
        /// and validation, writing and the search options all read it.
        /// </summary>
        private readonly List<KeyValuePair<ELODocMaskLine, TextEdit>> m_lineEdits = new List<KeyValuePair<ELODocMaskLine, TextEdit>>();
        private ELORepositoryNode m_dataSource;
        private bool m_searchMode;

        public FormMask()
        {
            InitializeComponent();
        }

        /// <summary>A new mask for extensions that need a keywording mask.</summary>
        public static IKeywordingForm GetInstance()
        {
            return new FormMask();
        }

        private void InitializeComponent()
        {
            Text = "Verschlagwortung";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(520, 520);
            MinimizeBox = false;
            ShowInTaskbar = false;

            TableLayoutPanel top = new TableLayoutPanel { Dock = DockStyle.Top, ColumnCount = 2, Height = 70, Padding = new Padding(10, 10, 10, 0) };
            top.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 150));
            top.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            m_cmbMask = new ComboBoxEdit { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList };
            m_cmbMask.SelectedIndexChanged += (s, e) => buildLines();
            m_txtShortName = new TextEdit { Dock = DockStyle.Fill };
            top.Controls.Add(new LabelControl { Text = "Maske", Anchor = AnchorStyles.Left }, 0, 0);
            top.Controls.Add(m_cmbMask, 1, 0);
            top.Controls.Add(new LabelControl { Text = "Kurzbezeichnung", Anchor = AnchorStyles.Left }, 0, 1);
            top.Controls.Add(m_txtShortName, 1, 1);

            m_lines = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoScroll = true, Padding = new Padding(10, 6, 10, 6) };
            m_lines.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 150));
            m_lines.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));

            Panel bottom = new Panel { Dock = DockStyle.Bottom, Height = 46, Width = ClientSize.Width };
            m_btnCancel = new SimpleButton { Text = "Abbrechen", DialogResult = DialogResult.Cancel, Size = new Size(100, 28), Anchor = AnchorStyles.Right | AnchorStyles.Top };
            m_btnOk = new SimpleButton { Text = "OK", Size = new Size(100, 28), Anchor = AnchorStyles.Right | AnchorStyles.Top };
            m_btnCancel.Location = new Point(ClientSize.Width - 110, 9);
            m_btnOk.Location = new Point(ClientSize.Width - 216, 9);
            m_btnOk.Click += btnOk_Click;
            bottom.Controls.Add(m_btnOk);
            bottom.Controls.Add(m_btnCancel);

            Controls.Add(m_lines);
            Controls.Add(top);
            Controls.Add(bottom);
            AcceptButton = m_btnOk;
            CancelButton = m_btnCancel;
            Load += FormMask_Load;
        }

        /// <summary>Search mask instead of keywording: search masks, empty fields are allowed.</summary>
        public bool SearchMode
        {
            get { return m_searchMode; }
            set
            {
                m_searchMode = value;
                // Only the title and button text follow the mode here; the mask list is filtered
                // in Load, so the mode should be set before the form loads.
                Text = value ? "Suche" : "Verschlagwortung";
                m_btnOk.Text = value ? "Suchen" : "OK";
            }
        }

        /// <summary>The node whose mask, short name and index values the mask shows and writes on OK.</summary>
        public ELORepositoryNode DataSource
        {
            get { return m_dataSource; }
            set { m_dataSource = value; }
        }

        private void FormMask_Load(object sender, EventArgs e)
        {
            IELOIXWrapper wrapper = AppEngine.IXWrapperInterface;
            m_cmbMask.Properties.Items.Clear();
            // This entry has no mask, so selecting it makes selectedMask null and GetFindOptions
            // sets no MaskID.
            if (m_searchMode)
                m_cmbMask.Properties.Items.Add(new MaskItem { Caption = "(Alle Masken)" });
            // Search mode takes search masks; otherwise a folder node takes folder masks, and a
            // document node or no node takes document masks. The list is sorted by localized name,
            // ignoring case.
            foreach (ELODocMaskName mask in wrapper.GetKeywordingFormNames2()
                .Where(m => m_searchMode ? m.SearchMask : (m_dataSource != null && m_dataSource.IsFolder ? m.FolderMask : m.DocumentMask))
                .OrderBy(m => MaskLocalizationHelper.GetLocalizedMaskName(m), StringComparer.CurrentCultureIgnoreCase))
                m_cmbMask.Properties.Items.Add(new MaskItem { Mask = mask, Caption = MaskLocalizationHelper.GetLocalizedMaskName(mask) });

            if (m_dataSource != null)
                m_txtShortName.Text = m_dataSource.ShortName ?? string.Empty;
            // Stays 0 (the first entry) when nothing matches. A mask matches by ID only when the
            // node's MaskID is above 0, or by name ignoring case; if several match, the last one
            // wins.
            int index = 0;
            for (int i = 0; i < m_cmbMask.Properties.Items.Count; i++)
            {
                MaskItem item = (MaskItem)m_cmbMask.Properties.Items[i];
                if (item.Mask != null && m_dataSource != null && (item.Mask.ID == m_dataSource.MaskID && m_dataSource.MaskID > 0 || string.Equals(item.Mask.Name, m_dataSource.MaskName, StringComparison.OrdinalIgnoreCase)))
                    index = i;
            }
            // Setting SelectedIndex raises SelectedIndexChanged, which builds the fields; with an
            // empty list no fields are built.
            if (m_cmbMask.Properties.Items.Count > 0)
                m_cmbMask.SelectedIndex = index;
        }

        private ELODocMaskName selectedMask
        {
            get
            {
                MaskItem item = m_cmbMask.SelectedItem as MaskItem;
                return item != null ? item.Mask : null;
            }
        }

        /// <summary>One input field per visible index line of the selected mask.</summary>
        private void buildLines()
        {
            // Inputs are kept for lines of the same name when the mask changes.
            Dictionary<string, string> values = m_lineEdits.ToDictionary(p => p.Key.Name ?? string.Empty, p => p.Value.Text, StringComparer.OrdinalIgnoreCase);
            // Only on the first build, when no fields exist yet, do the node's stored key values
            // supply the start values. Later rebuilds carry over typed text by line name, ignoring
            // case. Keys with empty names are skipped.
            if (m_lineEdits.Count == 0 && m_dataSource != null && m_dataSource.Keys != null)
                foreach (ELOObjectKey key in m_dataSource.Keys)
                    if (!string.IsNullOrEmpty(key.Name))
                        values[key.Name] = key.Value;

            m_lines.SuspendLayout();
            m_lines.Controls.Clear();
            m_lines.RowStyles.Clear();
            m_lineEdits.Clear();
            ELODocMaskName maskName = selectedMask;
            // Masks are looked up in the wrapper's MaskCache by ID as a string.
            ELODocMask mask = maskName != null ? AppEngine.IXWrapperInterface.MaskCache[maskName.ID.ToString()] : null;
            int row = 0;
            if (mask != null)
            {
                foreach (ELODocMaskLine line in mask.Lines.Where(l => l.Visible && !l.SystemLine))
                {
                    // Read-only lines stay editable in search mode. MaxLength uses the line's Max,
                    // or 32767 when Max is 0 or less.
                    TextEdit edit = new TextEdit { Dock = DockStyle.Fill, ReadOnly = line.ReadOnly && !m_searchMode, MaxLength = line.Max > 0 ? line.Max : 32767 };
                    string value;
                    if (values.TryGetValue(line.Name ?? string.Empty, out value))
                        edit.Text = value;
                    // The caption is used, or the name when the caption is null; important lines
                    // are shown bold.
                    LabelControl label = new LabelControl { Text = AppEngine.TranslateText(line.Caption ?? line.Name, line.Caption ?? line.Name), Anchor = AnchorStyles.Left };
                    if (line.Important)
                        label.Font = new Font(label.Font, FontStyle.Bold);
                    m_lines.RowStyles.Add(new RowStyle(SizeType.Absolute, 30));
                    m_lines.Controls.Add(label, 0, row);
                    m_lines.Controls.Add(edit, 1, row);
                    m_lineEdits.Add(new KeyValuePair<ELODocMaskLine, TextEdit>(line, edit));
                    row++;
                }
            }
            // Sets one row more than there are field rows.
            m_lines.RowCount = row + 1;
            m_lines.ResumeLayout();
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // Validation runs only in keywording mode, so a search may leave every field empty.
            if (!m_searchMode)
            {
                if (string.IsNullOrWhiteSpace(m_txtShortName.Text))
                {
                    XtraMessageBox.Show("Bitte geben Sie eine Kurzbezeichnung ein.", "Verschlagwortung", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                foreach (KeyValuePair<ELODocMaskLine, TextEdit> p in m_lineEdits)
                {
                    // The length is not trimmed. For example, with Min 3 the text "ab" (length 2)
                    // shows the warning, focuses that field and keeps the dialog open.
                    if (p.Key.Min > 0 && p.Value.Text.Length < p.Key.Min)
                    {
                        XtraMessageBox.Show("Das Feld \"" + p.Key.Caption + "\" braucht mindestens " + p.Key.Min + " Zeichen.", "Verschlagwortung", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        p.Value.Focus();
                        return;
                    }
                }
                writeDataSource();
            }
            // The OK button has no DialogResult of its own, so the result is set only after
            // validation passes; the early returns keep the dialog open.
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>Writes mask, short name and index values into the node.</summary>
        private void writeDataSource()
        {
            // Without a node nothing is written. Mask ID and name are overwritten only when a real
            // mask is selected. Every field, including empty ones, is written through
            // Keys.SetValue.
            if (m_dataSource == null)
                return;
            m_dataSource.ShortName = m_txtShortName.Text.Trim();
            ELODocMaskName mask = selectedMask;
            if (mask != null)
            {
                m_dataSource.MaskID = mask.ID;
                m_dataSource.MaskName = mask.Name;
            }
            foreach (KeyValuePair<ELODocMaskLine, TextEdit> p in m_lineEdits)
                m_dataSource.Keys.SetValue(p.Key.Name, p.Value.Text);
        }

        /// <summary>The search options from the inputs: short name (with * at the end), mask and the filled index lines.</summary>
        public ELOFindOptions GetFindOptions()
        {
            ELOFindOptions options = new ELOFindOptions();
            string shortName = m_txtShortName.Text.Trim();
            // A trailing * is added unless present: "Akte" becomes "Akte*", and "Akte*" stays as
            // it is. An empty short name sets no criterion.
            if (shortName.Length > 0)
                options.ShortName = shortName.EndsWith("*") ? shortName : shortName + "*";
            ELODocMaskName mask = selectedMask;
            if (mask != null)
                options.MaskID = mask.ID.ToString();
            foreach (KeyValuePair<ELODocMaskLine, TextEdit> p in m_lineEdits)
                options.SetKeyCriteria(p.Key.Name, p.Value.Text.Trim());
            return options;
        }
    }
}
