/*
 * Shows the children of one repository folder in a paged grid that can be filtered by keywording
 * mask and by name. LoadFolder is the entry point. It fills the mask list once, restores the
 * choices saved for the folder's GUID and fetches the children into m_allNodes. RefreshGrid then
 * filters that list, cuts out one page and binds a newly built DataTable to the grid. The shared
 * m_loading flag stops handlers from saving settings or raising NodeActivated while the code
 * itself changes the editors or columns. Focusing or double-clicking a row raises an event
 * carrying the node stored in the hidden Node column.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using ECMCommander.Configuration;
using ECMCommander.Interfaces;
using ECMCommander.UI;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;

namespace ECMCommander.Controls
{
    public class FolderViewControl : XtraUserControl
    {
        private readonly SearchControl m_search;
        private readonly ComboBoxEdit m_mask;
        private readonly SpinEdit m_endLevel;
        private readonly SimpleButton m_prev;
        private readonly SimpleButton m_next;
        private readonly LabelControl m_page;
        private readonly DevExpress.XtraGrid.GridControl m_grid;
        private readonly DevExpress.XtraGrid.Views.Grid.GridView m_view;
        /// <summary>
        /// Full, unfiltered child list of the current folder; filtering and paging in RefreshGrid
        /// work only on this list, so they never refetch from the server.
        /// </summary>
        private readonly List<ELORepositoryNode> m_allNodes = new List<ELORepositoryNode>();
        /// <summary>
        /// Case-insensitive caption-to-id map; if two masks share a caption, the later id
        /// overwrites the earlier one, so both combo entries resolve to it.
        /// </summary>
        private readonly Dictionary<string, string> m_maskIdsByCaption = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private CommanderUiSettings m_settings;
        private ELORepositoryNode m_folder;
        /// <summary>
        /// Zero-based; RefreshGrid clamps it to the last page.
        /// </summary>
        private int m_pageIndex;
        /// <summary>
        /// True during LoadFolder and while RefreshGrid sets up columns.
        /// </summary>
        private bool m_loading;

        public event EventHandler<ELORepositoryNode> NodeActivated;
        public event EventHandler<ELORepositoryNode> NodeDoubleClick;

        public FolderViewControl()
        {
            m_search = new SearchControl();
            m_mask = new ComboBoxEdit();
            m_endLevel = new SpinEdit();
            m_prev = new SimpleButton();
            m_next = new SimpleButton();
            m_page = new LabelControl();
            m_grid = new DevExpress.XtraGrid.GridControl();
            m_view = new DevExpress.XtraGrid.Views.Grid.GridView(m_grid);
            InitializeComponent();
        }

        public CommanderUiSettings Settings
        {
            get { return m_settings; }
            set { m_settings = value; }
        }

        /// <summary>
        /// The order matters: m_folder must be set before the settings lookup uses its GUID, and
        /// masks must exist before a saved one can be selected. A null folder is ignored and the
        /// previous view stays.
        /// </summary>
        public void LoadFolder(ELORepositoryNode folder)
        {
            if (folder == null) return;
            m_loading = true;
            m_folder = folder;
            m_pageIndex = 0;
            EnsureMasks();
            RestoreFolderSettings();
            LoadChildren();
            RefreshGrid();
            m_loading = false;
        }

        /// <summary>
        /// The spinner's range is 0..0, so End Level can only be 0. A search text change rebuilds
        /// the grid without checking m_loading. The next button always increments m_pageIndex and
        /// relies on RefreshGrid to clamp it. The fill controls are added before the edge-docked
        /// panels because WinForms docks the last-added control first; this way the panels claim
        /// their edges before the grid fills the rest.
        /// </summary>
        private void InitializeComponent()
        {
            Dock = DockStyle.Fill;

            var top = new PanelControl { Dock = DockStyle.Top, Height = 38, BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder, Padding = new Padding(6) };
            var bottom = new PanelControl { Dock = DockStyle.Bottom, Height = 34, BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder, Padding = new Padding(6, 4, 6, 4) };

            m_mask.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            m_mask.Width = 220;
            m_mask.Dock = DockStyle.Right;
            m_mask.SelectedIndexChanged += (a, b) => { if (!m_loading) { SaveFolderSettings(); RefreshGrid(); } };

            var endLabel = new LabelControl { Text = "End Level", AutoSizeMode = LabelAutoSizeMode.None, Width = 58, Dock = DockStyle.Right };
            endLabel.Appearance.TextOptions.VAlignment = VertAlignment.Center;
            m_endLevel.Properties.IsFloatValue = false;
            m_endLevel.Properties.MinValue = 0;
            m_endLevel.Properties.MaxValue = 0;
            m_endLevel.EditValue = 0;
            m_endLevel.Width = 58;
            m_endLevel.Dock = DockStyle.Right;
            m_endLevel.EditValueChanged += (a, b) => { if (!m_loading) SaveFolderSettings(); };

            m_search.Dock = DockStyle.Fill;
            m_search.Properties.NullValuePrompt = "Ordner filtern";
            m_search.TextChanged += (a, b) => RefreshGrid();

            top.Controls.Add(m_search);
            top.Controls.Add(m_mask);
            top.Controls.Add(m_endLevel);
            top.Controls.Add(endLabel);

            m_grid.Dock = DockStyle.Fill;
            m_grid.MainView = m_view;
            m_grid.ViewCollection.Add(m_view);
            m_view.OptionsBehavior.Editable = false;
            m_view.OptionsView.ShowGroupPanel = false;
            m_view.OptionsView.ColumnAutoWidth = false;
            m_view.FocusedRowChanged += (a, b) =>
            {
                if (m_loading) return;
                var row = m_view.GetFocusedRow() as DataRowView;
                var node = row == null ? null : row.Row["Node"] as ELORepositoryNode;
                if (node != null && NodeActivated != null) NodeActivated(this, node);
            };
            m_view.DoubleClick += (a, b) =>
            {
                var row = m_view.GetFocusedRow() as DataRowView;
                var node = row == null ? null : row.Row["Node"] as ELORepositoryNode;
                if (node != null && NodeDoubleClick != null) NodeDoubleClick(this, node);
            };
            m_view.ColumnWidthChanged += (a, b) => { if (!m_loading) SaveFolderSettings(); };
            m_view.EndSorting += (a, b) => { if (!m_loading) SaveFolderSettings(); };

            m_prev.Text = "<";
            m_prev.Width = 42;
            m_prev.Dock = DockStyle.Left;
            m_prev.Click += (a, b) => { if (m_pageIndex > 0) { m_pageIndex--; RefreshGrid(); } };
            m_next.Text = ">";
            m_next.Width = 42;
            m_next.Dock = DockStyle.Right;
            m_next.Click += (a, b) => { m_pageIndex++; RefreshGrid(); };
            m_page.Dock = DockStyle.Fill;
            m_page.Appearance.TextOptions.HAlignment = HorzAlignment.Center;
            m_page.Appearance.TextOptions.VAlignment = VertAlignment.Center;
            bottom.Controls.Add(m_page);
            bottom.Controls.Add(m_prev);
            bottom.Controls.Add(m_next);

            Controls.Add(m_grid);
            Controls.Add(bottom);
            Controls.Add(top);
        }

        /// <summary>
        /// Runs only once per control, because the guard checks whether the list is already filled.
        /// "(Alle)" maps to an empty id, which RefreshGrid treats as no mask filter. If the sorted,
        /// localized query throws, the older name table is used instead, with its keys taken as
        /// ids.
        /// </summary>
        private void EnsureMasks()
        {
            if (m_mask.Properties.Items.Count > 0) return;
            m_mask.Properties.Items.Add("(Alle)");
            m_maskIdsByCaption["(Alle)"] = String.Empty;
            try
            {
                foreach (var item in AppEngine.IXWrapperInterface.GetKeywordingFormNames2().Where(i => i.DocumentMask || i.SearchMask || i.FolderMask).OrderBy(i => MaskLocalizationHelper.GetLocalizedMaskName(i), StringComparer.CurrentCultureIgnoreCase))
                {
                    string caption = MaskLocalizationHelper.GetLocalizedMaskName(item);
                    m_mask.Properties.Items.Add(caption);
                    m_maskIdsByCaption[caption] = item.ID.ToString();
                }
            }
            catch
            {
                var names = AppEngine.IXWrapperInterface.GetKeywordingFormNames(true, true, true);
                foreach (DictionaryEntry pair in names)
                {
                    string caption = Convert.ToString(pair.Value);
                    m_mask.Properties.Items.Add(caption);
                    m_maskIdsByCaption[caption] = Convert.ToString(pair.Key);
                }
            }
            // This raises SelectedIndexChanged; during LoadFolder, m_loading stops that from
            // saving settings.
            m_mask.SelectedIndex = 0;
        }

        /// <summary>
        /// Missing settings or an empty saved mask id select "(Alle)". Otherwise the first caption
        /// whose id matches is selected, and if none matches the current selection stays. End Level
        /// is reset to 0 in every case.
        /// </summary>
        private void RestoreFolderSettings()
        {
            var settings = GetFolderSettings(create: false);
            if (settings == null || String.IsNullOrEmpty(settings.MaskId))
            {
                m_mask.SelectedIndex = 0;
                m_endLevel.EditValue = 0;
                return;
            }

            foreach (string item in m_mask.Properties.Items)
            {
                if (m_maskIdsByCaption.ContainsKey(item) && String.Equals(m_maskIdsByCaption[item], settings.MaskId, StringComparison.OrdinalIgnoreCase))
                {
                    m_mask.SelectedItem = item;
                    break;
                }
            }
            m_endLevel.EditValue = 0;
        }

        private void LoadChildren()
        {
            // Cleared first so that a failed fetch leaves an empty or partial list, never the
            // previous folder's children.
            m_allNodes.Clear();
            try
            {
                var childs = AppEngine.IXWrapperInterface.CollectChildList(m_folder.GUID, null, true, true);
                foreach (var node in childs) m_allNodes.Add(node);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Filters by mask id and by a case-insensitive substring of ShortName, then shows one
        /// page. Page size is SearchLimit, or 100 without settings, and is never below 1.
        /// </summary>
        private void RefreshGrid()
        {
            if (m_folder == null) return;
            string selectedMaskId = GetSelectedMaskId();
            string filter = m_search.Text == null ? String.Empty : m_search.Text.Trim();
            int pageSize = Math.Max(1, m_settings == null ? 100 : m_settings.SearchLimit);
            var query = m_allNodes.AsEnumerable();
            if (!String.IsNullOrEmpty(selectedMaskId)) query = query.Where(i => String.Equals(i.MaskID.ToString(), selectedMaskId, StringComparison.OrdinalIgnoreCase));
            if (!String.IsNullOrEmpty(filter)) query = query.Where(i => (i.ShortName ?? String.Empty).IndexOf(filter, StringComparison.CurrentCultureIgnoreCase) >= 0);

            var all = query.ToList();
            // Example: 250 matches with a page size of 100 give ceil(2.5) = 3 pages. Zero matches
            // still give 1 page, shown as "Seite 1/1".
            int pageCount = Math.Max(1, (int)Math.Ceiling(all.Count / (double)pageSize));
            // If the index was 5, it becomes 2, and rows 200 to 249 are shown.
            if (m_pageIndex >= pageCount) m_pageIndex = pageCount - 1;
            var table = BuildTable(selectedMaskId);
            foreach (var node in all.Skip(m_pageIndex * pageSize).Take(pageSize)) AddRow(table, node);
            m_grid.DataSource = table;
            // Setting up columns fires width and sort events. The flag suppresses saving during
            // setup, and the previous value is restored afterwards because this method runs both
            // inside LoadFolder and from user handlers.
            bool wasLoading = m_loading;
            m_loading = true;
            try
            {
                // The saved layout is applied between the two passes, so the second pass re-pins
                // Icon at position 0, keeps Name visible and at least 220 wide, and hides ObjId
                // and Node even if the saved layout showed them.
                ConfigureColumns();
                RestoreColumns();
                ConfigureSystemColumns();
            }
            finally
            {
                m_loading = wasLoading;
            }
            m_prev.Enabled = m_pageIndex > 0;
            m_next.Enabled = m_pageIndex + 1 < pageCount;
            m_page.Text = String.Format("{0:n0} Einträge - Seite {1:n0}/{2:n0}", all.Count, m_pageIndex + 1, pageCount);
        }

        /// <summary>
        /// Adds the fixed columns, then one text column per mask line, named by its caption or by
        /// its name when the caption is empty. Empty names and names already present are skipped,
        /// so a mask line captioned "Name" adds nothing.
        /// </summary>
        private DataTable BuildTable(string selectedMaskId)
        {
            var table = new DataTable();
            table.Columns.Add("Icon", typeof(Image));
            table.Columns.Add("Name");
            table.Columns.Add("Mask");
            table.Columns.Add("ObjId", typeof(int));
            table.Columns.Add("Node", typeof(ELORepositoryNode));
            var mask = GetMask(selectedMaskId);
            if (mask != null)
            {
                foreach (ELODocMaskLine line in mask.Lines)
                {
                    string caption = String.IsNullOrEmpty(line.Caption) ? line.Name : line.Caption;
                    if (!String.IsNullOrEmpty(caption) && !table.Columns.Contains(caption)) table.Columns.Add(caption);
                }
            }
            return table;
        }

        private void AddRow(DataTable table, ELORepositoryNode node)
        {
            var row = table.NewRow();
            row["Icon"] = GetNodeIcon(node);
            row["Name"] = node.ShortName;
            row["Mask"] = node.MaskName;
            row["ObjId"] = node.ID;
            // The node object itself rides in the row; the focus and double-click handlers read it
            // back from here.
            row["Node"] = node;
            if (node.Keys != null)
            {
                foreach (ELOObjectKey key in node.Keys)
                {
                    // Only keys whose caption (or name, when the caption is empty) matches a column
                    // added from the mask are filled; other keys are dropped.
                    string column = String.IsNullOrEmpty(key.Caption) ? key.Name : key.Caption;
                    if (table.Columns.Contains(column)) row[column] = key.Value;
                }
            }
            table.Rows.Add(row);
        }

        /// <summary>
        /// BestFit is followed by a floor of 220, so Name never ends up narrower than 220 pixels.
        /// </summary>
        private void ConfigureColumns()
        {
            GridColumn icon = m_view.Columns["Icon"];
            if (icon != null)
            {
                icon.Caption = String.Empty;
                icon.Visible = true;
                icon.VisibleIndex = 0;
                icon.Width = 28;
                icon.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
                icon.OptionsColumn.FixedWidth = true;
            }
            GridColumn name = m_view.Columns["Name"];
            if (name != null)
            {
                name.Visible = true;
                name.VisibleIndex = 1;
                name.MinWidth = 180;
                name.BestFit();
                if (name.Width < 220) name.Width = 220;
            }
            ConfigureSystemColumns();
        }

        private void ConfigureSystemColumns()
        {
            GridColumn icon = m_view.Columns["Icon"];
            if (icon != null)
            {
                icon.Caption = String.Empty;
                icon.Visible = true;
                icon.VisibleIndex = 0;
                icon.Width = 28;
            }
            GridColumn name = m_view.Columns["Name"];
            if (name != null)
            {
                name.Visible = true;
                if (name.VisibleIndex < 1) name.VisibleIndex = 1;
                name.BestFit();
                if (name.Width < 220) name.Width = 220;
            }
            GridColumn id = m_view.Columns["ObjId"];
            // Hidden but kept in the table, since the row handlers still read Node.
            if (id != null) id.Visible = false;
            GridColumn node = m_view.Columns["Node"];
            if (node != null) node.Visible = false;
        }

        /// <summary>
        /// Looks up an image key built as "Type{Type}_0"; a folder with no children uses the "_1"
        /// variant instead. Example: Type 1 with ChildCount 0 gives "Type1_1". If the key is
        /// missing, a generic key is used depending on IsDocument. Any exception or missing image
        /// list returns null.
        /// </summary>
        private Image GetNodeIcon(ELORepositoryNode node)
        {
            try
            {
                var images = AppEngine.TreeViewImages;
                if (images == null || node == null) return null;
                string key = "Type" + node.Type + "_0";
                // This type always uses the "_0" key, even when it has no children.
                if (node.Type == 9999) key = "Type9999_0";
                else if (node.IsFolder && node.ChildCount == 0) key = "Type" + node.Type + "_1";
                if (images.Images.ContainsKey(key)) return images.Images[key];
                key = node.IsDocument ? "Type254_0" : "Type1_0";
                if (images.Images.ContainsKey(key)) return images.Images[key];
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Returns null for an empty id or any cache lookup failure; BuildTable then adds only the
        /// fixed columns.
        /// </summary>
        private ELODocMask GetMask(string maskId)
        {
            if (String.IsNullOrEmpty(maskId)) return null;
            try
            {
                return AppEngine.IXWrapperInterface.MaskCache[maskId];
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Unknown or empty selections yield an empty id, which means no mask filter.
        /// </summary>
        private string GetSelectedMaskId()
        {
            string selected = Convert.ToString(m_mask.SelectedItem);
            return !String.IsNullOrEmpty(selected) && m_maskIdsByCaption.ContainsKey(selected) ? m_maskIdsByCaption[selected] : String.Empty;
        }

        /// <summary>
        /// Settings are keyed by folder GUID. With create, a missing entry is added to FolderViews;
        /// without it, null is returned. Null is also returned when there are no settings or no
        /// folder GUID.
        /// </summary>
        private FolderViewSettings GetFolderSettings(bool create)
        {
            if (m_settings == null || m_folder == null || String.IsNullOrEmpty(m_folder.GUID)) return null;
            FolderViewSettings settings;
            if (!m_settings.FolderViews.TryGetValue(m_folder.GUID, out settings) && create)
            {
                settings = new FolderViewSettings { Guid = m_folder.GUID };
                m_settings.FolderViews[m_folder.GUID] = settings;
            }
            return settings;
        }

        /// <summary>
        /// Replaces the saved column list with a snapshot of every grid column, hidden ones
        /// included. EndLevel is always written as 0. Save runs on each call, so every width or
        /// sort change is persisted.
        /// </summary>
        private void SaveFolderSettings()
        {
            var settings = GetFolderSettings(create: true);
            if (settings == null) return;
            settings.MaskId = GetSelectedMaskId();
            settings.EndLevel = 0;
            settings.Columns.Clear();
            foreach (GridColumn column in m_view.Columns)
            {
                settings.Columns.Add(new FolderViewColumnSettings { FieldName = column.FieldName, Visible = column.Visible, VisibleIndex = column.VisibleIndex, Width = column.Width, SortIndex = column.SortIndex, SortOrder = column.SortOrder.ToString() });
            }
            if (m_settings != null) m_settings.Save();
        }

        /// <summary>
        /// Saved columns absent from the current table are skipped. A width of 0 or less keeps the
        /// current width. Sorting is applied only when the stored order text parses as a
        /// ColumnSortOrder value.
        /// </summary>
        private void RestoreColumns()
        {
            var settings = GetFolderSettings(create: false);
            if (settings == null || settings.Columns == null) return;
            foreach (FolderViewColumnSettings saved in settings.Columns)
            {
                GridColumn column = m_view.Columns[saved.FieldName];
                if (column == null) continue;
                column.Visible = saved.Visible;
                column.VisibleIndex = saved.VisibleIndex;
                if (saved.Width > 0) column.Width = saved.Width;
                DevExpress.Data.ColumnSortOrder order;
                if (Enum.TryParse(saved.SortOrder, out order))
                {
                    column.SortOrder = order;
                    column.SortIndex = saved.SortIndex;
                }
            }
        }
    }
}
