// Stand-in for DevExpress.XtraGrid: GridControl on DataGridView and its views
// (Views.Base.BaseView/ColumnView, Views.Grid.GridView) with their options, events and hit info.
// The control shows the DataSource rows (lists and DataTables) in the columns the view sets up;
// row handles are the indexes of the shown rows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    public class GridControl : DataGridView
    {
        internal const int InvalidRowHandle = int.MinValue;
        internal const int NewItemRowHandle = int.MinValue + 1;

        object m_source;
        BaseView m_mainView;

        public GridControl()
        {
            AutoGenerateColumns = false;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            AllowUserToResizeRows = false;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            MultiSelect = false;
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            BackgroundColor = SystemColors.Window;
            RowHeadersWidth = 24;
            DataError += (s, e) => e.ThrowException = false;
        }

        /// <summary>The rows: a list, a DataTable or DataView, or any IListSource.</summary>
        public new object DataSource
        {
            get => m_source;
            set { m_source = value; (m_mainView as ColumnView)?.Bind(); }
        }

        public BaseView MainView
        {
            get => m_mainView;
            set
            {
                m_mainView = value;
                if (value != null)
                {
                    if (!ViewCollection.Contains(value)) ViewCollection.Add(value);
                    value.GridControl = this;
                    (value as ColumnView)?.Bind();
                }
            }
        }

        public ViewCollection ViewCollection { get; } = new ViewCollection();
        public List<RepositoryItem> RepositoryItems { get; } = new List<RepositoryItem>();

        internal void SetBoundSource(object source) => base.DataSource = source;
    }

    public class ViewCollection : List<BaseView>
    {
        public void AddRange(BaseView[] views) => base.AddRange(views);
    }

    /// <summary>A text cell whose editor follows the repository item of its column or of CustomRowCellEdit.</summary>
    internal class GridCell : DataGridViewTextBoxCell
    {
        RepositoryItem Repository => DataGridView is GridControl g && g.MainView is GridView v ? v.EditRepository(RowIndex >= 0 ? RowIndex : g.CurrentCellAddress.Y, OwningColumn ?? g.CurrentCell?.OwningColumn) : null;

        public override Type EditType
        {
            get
            {
                var r = Repository;
                // Only combo and date items get their own cell editor; any other repository item
                // in a text column, such as a spin or button edit, edits as a text box here,
                // whereas DevExpress puts the item's own editor in the cell.
                return r is RepositoryItemComboBox ? typeof(ComboEditingControl) : r is RepositoryItemDateEdit ? typeof(DateEditingControl) : base.EditType;
            }
        }

        // Mono's text cell puts its own text box in place of the editing control, so for the
        // combo and date editors the text cell's initialisation is left out there.
        static readonly bool s_mono = Type.GetType("Mono.Runtime") != null;

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle style)
        {
            if (!s_mono || EditType == base.EditType) base.InitializeEditingControl(rowIndex, initialFormattedValue, style);
            if (DataGridView.EditingControl is ComboEditingControl combo && Repository is RepositoryItemComboBox rc)
            {
                combo.Items.Clear();
                foreach (var i in rc.Items) combo.Items.Add(i);
                combo.DropDownStyle = rc.TextEditStyle == DevExpress.XtraEditors.Controls.TextEditStyles.Standard ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
                string text = Convert.ToString(initialFormattedValue);
                int idx = combo.FindStringExact(text);
                if (idx >= 0) combo.SelectedIndex = idx; else if (combo.DropDownStyle == ComboBoxStyle.DropDown) combo.Text = text;
            }
            else if (DataGridView.EditingControl is DateEditingControl date)
                date.Value = DateTime.TryParse(Convert.ToString(initialFormattedValue), out var d) ? d : DateTime.Today;
        }

        public override object Clone() => base.Clone();
    }

    internal class ComboEditingControl : ComboBox, IDataGridViewEditingControl
    {
        public DataGridView EditingControlDataGridView { get; set; }
        public object EditingControlFormattedValue { get => Text; set => Text = Convert.ToString(value); }
        public int EditingControlRowIndex { get; set; }
        public bool EditingControlValueChanged { get; set; }
        public Cursor EditingPanelCursor => Cursors.Default;
        public bool RepositionEditingControlOnValueChange => false;
        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle style) => Font = style.Font;
        public bool EditingControlWantsInputKey(Keys key, bool dataGridViewWantsInputKey) => key == Keys.Up || key == Keys.Down || key == Keys.F4 || !dataGridViewWantsInputKey;
        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context) => Text;
        public void PrepareEditingControlForEdit(bool selectAll) { }
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            EditingControlValueChanged = true;
            EditingControlDataGridView?.NotifyCurrentCellDirty(true);
        }
    }

    internal class DateEditingControl : DateTimePicker, IDataGridViewEditingControl
    {
        public DateEditingControl() { Format = DateTimePickerFormat.Short; }
        public DataGridView EditingControlDataGridView { get; set; }
        public object EditingControlFormattedValue { get => Value.ToString("yyyy-MM-dd"); set { if (DateTime.TryParse(Convert.ToString(value), out var d)) Value = d; } }
        public int EditingControlRowIndex { get; set; }
        public bool EditingControlValueChanged { get; set; }
        public Cursor EditingPanelCursor => Cursors.Default;
        public bool RepositionEditingControlOnValueChange => false;
        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle style) => Font = style.Font;
        public bool EditingControlWantsInputKey(Keys key, bool dataGridViewWantsInputKey) => key == Keys.Left || key == Keys.Right || key == Keys.Up || key == Keys.Down || !dataGridViewWantsInputKey;
        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context) => EditingControlFormattedValue;
        public void PrepareEditingControlForEdit(bool selectAll) { }
        protected override void OnValueChanged(EventArgs e)
        {
            base.OnValueChanged(e);
            EditingControlValueChanged = true;
            EditingControlDataGridView?.NotifyCurrentCellDirty(true);
        }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    /// <summary>
    /// No fields here; the DevExpress arguments carry the previous and new focused row handles,
    /// which a handler of this stub must read from the view instead.
    /// </summary>
    public class FocusedRowChangedEventArgs : EventArgs { }
    public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);

    /// <summary>
    /// No fields here; DevExpress gives the row handle, column and new value, while a handler of
    /// this stub has to look them up itself.
    /// </summary>
    public class CellValueChangedEventArgs : EventArgs { }
    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    public class ColumnViewOptionsBehavior
    {
        internal Action Changed;
        bool m_editable = true;
        DefaultBoolean m_add = DefaultBoolean.Default, m_delete = DefaultBoolean.Default;
        public bool Editable { get => m_editable; set { m_editable = value; Changed?.Invoke(); } }
        public DefaultBoolean AllowAddRows { get => m_add; set { m_add = value; Changed?.Invoke(); } }
        public DefaultBoolean AllowDeleteRows { get => m_delete; set { m_delete = value; Changed?.Invoke(); } }
    }

    public class ColumnViewOptionsSelection
    {
        internal Action Changed;
        bool m_multi;
        public bool MultiSelect { get => m_multi; set { m_multi = value; Changed?.Invoke(); } }
        /// <summary>
        /// Stored only: the focused cell gets no separate highlight, unlike DevExpress, which draws
        /// it with its own appearance when this is true.
        /// </summary>
        public bool EnableAppearanceFocusedCell { get; set; } = true;
    }

    public class ColumnViewOptionsCustomization
    {
        /// <summary>
        /// Both settings are kept only and no grouping or filtering interface appears, whereas
        /// DevExpress lets the user group and filter when they are set.
        /// </summary>
        public bool AllowGroup { get; set; } = true;
        public bool AllowFilter { get; set; } = true;
    }

    public abstract class BaseView : Component, ISupportInitialize
    {
        GridControl m_grid;
        public string Name { get; set; }

        public GridControl GridControl
        {
            get => m_grid;
            set
            {
                if (m_grid == value) return;
                if (m_grid != null) Detach(m_grid);
                m_grid = value;
                if (value != null) Attach(value);
            }
        }

        public event EventHandler DoubleClick;
        internal void RaiseDoubleClick(EventArgs e) => DoubleClick?.Invoke(this, e);

        protected abstract void Attach(GridControl grid);
        protected abstract void Detach(GridControl grid);

        public void BeginInit() => m_grid?.SuspendLayout();
        public void EndInit() => m_grid?.ResumeLayout();
    }

    public class ColumnView : BaseView
    {
        readonly Dictionary<GridColumn, DataGridViewColumn> m_shown = new Dictionary<GridColumn, DataGridViewColumn>();
        int m_lastFocused = GridControl.InvalidRowHandle;
        bool m_binding;

        public ColumnView()
        {
            Columns = new GridColumnCollection(this);
            OptionsSelection = CreateOptionsSelection();
            OptionsBehavior.Changed = ApplyOptions;
            OptionsSelection.Changed = ApplyOptions;
        }

        public GridColumnCollection Columns { get; }
        public ColumnViewOptionsBehavior OptionsBehavior { get; } = new ColumnViewOptionsBehavior();
        public ColumnViewOptionsSelection OptionsSelection { get; }
        protected virtual ColumnViewOptionsSelection CreateOptionsSelection() => new ColumnViewOptionsSelection();
        public ColumnViewOptionsCustomization OptionsCustomization { get; } = new ColumnViewOptionsCustomization();

        public event FocusedRowChangedEventHandler FocusedRowChanged;
        public event CellValueChangedEventHandler CellValueChanged;
        public event EventHandler SelectionChanged;
        /// <summary>
        /// Raised as a plain EventHandler carrying the DataGridViewColumnEventArgs; DevExpress
        /// raises it with arguments that name the GridColumn.
        /// </summary>
        public event EventHandler ColumnWidthChanged;
        public event EventHandler EndSorting;

        DataGridView Grid => GridControl;

        protected override void Attach(GridControl g)
        {
            g.CurrentCellChanged += OnCurrentCellChanged;
            g.CellValueChanged += OnCellValueChanged;
            g.SelectionChanged += OnSelectionChanged;
            g.ColumnWidthChanged += OnColumnWidthChanged;
            g.Sorted += OnSorted;
            g.DoubleClick += OnDoubleClick;
            g.CellFormatting += OnCellFormatting;
            g.MouseUp += OnMouseUp;
            ApplyOptions();
            Bind();
        }

        protected override void Detach(GridControl g)
        {
            g.CurrentCellChanged -= OnCurrentCellChanged;
            g.CellValueChanged -= OnCellValueChanged;
            g.SelectionChanged -= OnSelectionChanged;
            g.ColumnWidthChanged -= OnColumnWidthChanged;
            g.Sorted -= OnSorted;
            g.DoubleClick -= OnDoubleClick;
            g.CellFormatting -= OnCellFormatting;
            g.MouseUp -= OnMouseUp;
        }

        void OnDoubleClick(object s, EventArgs e) => RaiseDoubleClick(e);
        void OnSelectionChanged(object s, EventArgs e) { if (!m_binding) SelectionChanged?.Invoke(this, e); }
        void OnSorted(object s, EventArgs e)
        {
            m_binding = true;
            foreach (var kv in m_shown)
                kv.Key.SortOrder = Grid.SortedColumn == kv.Value
                    ? (Grid.SortOrder == System.Windows.Forms.SortOrder.Descending ? DevExpress.Data.ColumnSortOrder.Descending : DevExpress.Data.ColumnSortOrder.Ascending)
                    : DevExpress.Data.ColumnSortOrder.None;
            m_binding = false;
            EndSorting?.Invoke(this, e);
        }
        void OnColumnWidthChanged(object s, DataGridViewColumnEventArgs e) { if (!m_binding) ColumnWidthChanged?.Invoke(this, e); }

        void OnCurrentCellChanged(object s, EventArgs e)
        {
            int now = FocusedRowHandle;
            if (now == m_lastFocused) return;
            m_lastFocused = now;
            FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs());
        }

        void OnCellValueChanged(object s, DataGridViewCellEventArgs e)
        {
            if (m_binding || e.RowIndex < 0 || e.ColumnIndex < 0) return;
            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs());
        }

        void OnCellFormatting(object s, DataGridViewCellFormattingEventArgs e)
        {
            if (e.ColumnIndex < 0 || !(Grid.Columns[e.ColumnIndex].Tag is GridColumn col)) return;
            if (!string.IsNullOrEmpty(col.DisplayFormat.FormatString) && e.Value is IFormattable)
            {
                e.Value = col.DisplayFormat.Format(e.Value);
                e.FormattingApplied = true;
            }
        }

        protected virtual void OnMouseUp(object s, MouseEventArgs e) { }

        /// <summary>The property descriptors of the rows of the data source.</summary>
        PropertyDescriptorCollection SourceProperties()
        {
            object src = GridControl?.DataSource;
            if (src == null) return new PropertyDescriptorCollection(null);
            return ListBindingHelper.GetListItemProperties(src);
        }

        /// <summary>Binds the grid to the data source; a view without columns gets one per field first.</summary>
        internal void Bind()
        {
            if (GridControl == null || GridControl.MainView != this) return;
            m_binding = true;
            try
            {
                // columns made from an earlier source follow a source of other fields
                if (GridControl.DataSource != null && (Columns.Count == 0 || Columns.All(c => c.AutoCreated)
                    && !SourceProperties().Cast<PropertyDescriptor>().Where(p => p.IsBrowsable).Select(p => p.Name).SequenceEqual(Columns.Select(c => c.FieldName))))
                    PopulateColumns();
                GridControl.SetBoundSource(null);
                SyncColumns();
                GridControl.SetBoundSource(GridControl.DataSource);
                ApplySort();
            }
            finally { m_binding = false; }
            OnCurrentCellChanged(this, EventArgs.Empty);
        }

        /// <summary>One visible column per browsable field of the data source.</summary>
        public void PopulateColumns()
        {
            var props = SourceProperties().Cast<PropertyDescriptor>().Where(p => p.IsBrowsable).ToList();
            Columns.Clear();
            int i = 0;
            var cols = props.Select(p => new GridColumn { FieldName = p.Name, Caption = p.DisplayName != p.Name ? p.DisplayName : null, VisibleIndex = i++, AutoCreated = true }).ToArray();
            Columns.AddRange(cols);
        }

        internal void OnColumnsChanged() { if (GridControl != null && !m_binding) { m_binding = true; try { SyncColumns(); } finally { m_binding = false; } } }

        internal void OnColumnChanged(GridColumn c)
        {
            if (GridControl == null || m_binding) return;
            if (!m_shown.TryGetValue(c, out var dc)) { OnColumnsChanged(); return; }
            m_binding = true;
            try { ApplyColumn(c, dc); OrderColumns(); }
            finally { m_binding = false; }
        }

        internal int? ShownWidth(GridColumn c) => m_shown.TryGetValue(c, out var dc) && Grid.IsHandleCreated && dc.Visible ? dc.Width : (int?)null;

        /// <summary>Makes one DataGridView column per view column, of the kind the field's type needs.</summary>
        void SyncColumns()
        {
            var props = SourceProperties();
            m_shown.Clear();
            Grid.Columns.Clear();
            foreach (var c in Columns)
            {
                var type = props.Find(c.FieldName, true)?.PropertyType;
                DataGridViewColumn dc = type != null && typeof(Image).IsAssignableFrom(type) ? new DataGridViewImageColumn { ImageLayout = DataGridViewImageCellLayout.Normal }
                    : type == typeof(bool) ? new DataGridViewCheckBoxColumn()
                    : (DataGridViewColumn)new DataGridViewColumn(new GridCell());
                dc.DataPropertyName = c.FieldName;
                dc.Name = c.FieldName;
                dc.Tag = c;
                m_shown[c] = dc;
                Grid.Columns.Add(dc);
                ApplyColumn(c, dc);
            }
            OrderColumns();
        }

        void ApplyColumn(GridColumn c, DataGridViewColumn dc)
        {
            dc.HeaderText = c.Caption;
            dc.Visible = c.Visible;
            dc.ReadOnly = !c.OptionsColumn.AllowEdit;
            dc.SortMode = c.OptionsColumn.AllowSort != DefaultBoolean.False ? DataGridViewColumnSortMode.Automatic : DataGridViewColumnSortMode.NotSortable;
            dc.Frozen = c.Fixed == FixedStyle.Left;
            dc.MinimumWidth = Math.Max(2, c.MinWidth);
            if (Grid.AutoSizeColumnsMode == DataGridViewAutoSizeColumnsMode.Fill) dc.FillWeight = Math.Max(1, c.DesignWidth);
            else dc.Width = Math.Max(10, c.DesignWidth);
        }

        void OrderColumns()
        {
            int n = 0;
            foreach (var c in Columns.Where(c => c.Visible && m_shown.ContainsKey(c)).OrderBy(c => c.VisibleIndex)) m_shown[c].DisplayIndex = n++;
            foreach (var c in Columns.Where(c => !c.Visible && m_shown.ContainsKey(c))) m_shown[c].DisplayIndex = n++;
        }

        internal void OnSortChanged() { if (GridControl != null && !m_binding) ApplySort(); }

        /// <summary>Sorts by the first sorted column, where the data source can sort.</summary>
        void ApplySort()
        {
            var c = Columns.Where(x => x.SortOrder != DevExpress.Data.ColumnSortOrder.None).OrderBy(x => x.SortIndex).FirstOrDefault();
            // Unlike this stub, DevExpress sorts any list source, not only a sortable
            // IBindingList, and uses every sorted column in SortIndex order.
            if (c == null || !m_shown.TryGetValue(c, out var dc) || !(Grid.DataSource is IBindingList bl) || !bl.SupportsSorting) return;
            Grid.Sort(dc, c.SortOrder == DevExpress.Data.ColumnSortOrder.Descending ? ListSortDirection.Descending : ListSortDirection.Ascending);
        }

        protected virtual void ApplyOptions()
        {
            if (Grid == null) return;
            Grid.ReadOnly = !OptionsBehavior.Editable;
            Grid.MultiSelect = OptionsSelection.MultiSelect;
            Grid.SelectionMode = OptionsBehavior.Editable ? DataGridViewSelectionMode.CellSelect : DataGridViewSelectionMode.FullRowSelect;
            Grid.EditMode = DataGridViewEditMode.EditOnKeystrokeOrF2;
            Grid.AllowUserToDeleteRows = OptionsBehavior.Editable && OptionsBehavior.AllowDeleteRows == DefaultBoolean.True;
        }

        // ---- rows ----

        int NewRowIndex => Grid != null && Grid.AllowUserToAddRows ? Grid.NewRowIndex : -1;

        /// <summary>The number of data rows shown (the new item row not counted).</summary>
        public int RowCount => Grid == null ? 0 : Grid.Rows.Count - (NewRowIndex >= 0 ? 1 : 0);

        internal bool IsValidRowHandle(int rowHandle) => rowHandle >= 0 && rowHandle < RowCount;

        public int FocusedRowHandle
        {
            get
            {
                if (Grid?.CurrentCell == null) return GridControl.InvalidRowHandle;
                int r = Grid.CurrentCell.RowIndex;
                return r == NewRowIndex ? GridControl.NewItemRowHandle : r;
            }
            set
            {
                if (Grid == null) return;
                int r = value == GridControl.NewItemRowHandle ? NewRowIndex : value;
                // Focusing the focused row again changes nothing (DataGridView would reset the selection).
                if (r < 0 || r >= Grid.Rows.Count || Grid.CurrentCell?.RowIndex == r) return;
                var col = Grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).OrderBy(c => c.DisplayIndex).FirstOrDefault();
                if (col == null) return;
                Grid.CurrentCell = Grid.Rows[r].Cells[col.Index];
                OnCurrentCellChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>The row object (a DataRowView for tables).</summary>
        public object GetRow(int rowHandle) => IsValidRowHandle(rowHandle) ? Grid.Rows[rowHandle].DataBoundItem : null;
        public object GetFocusedRow() => GetRow(FocusedRowHandle);

        /// <summary>The handle of the row that shows the list source's item at the given index.</summary>
        public int GetRowHandle(int dataSourceIndex)
        {
            var list = GridControl?.DataSource as IList;
            if (list == null || dataSourceIndex < 0 || dataSourceIndex >= list.Count) return GridControl.InvalidRowHandle;
            for (int r = 0; r < RowCount; r++)
                if (Equals(GetRow(r), list[dataSourceIndex])) return r;
            return GridControl.InvalidRowHandle;
        }

        public object GetRowCellValue(int rowHandle, GridColumn column) => GetRowCellValue(rowHandle, column?.FieldName);
        public object GetRowCellValue(int rowHandle, string fieldName)
        {
            var row = GetRow(rowHandle);
            if (row == null || string.IsNullOrEmpty(fieldName)) return null;
            return TypeDescriptor.GetProperties(row).Find(fieldName, true)?.GetValue(row);
        }

        /// <summary>Writes a field of a row, as an edit in the cell would.</summary>
        public void SetRowCellValue(int rowHandle, string fieldName, object value)
        {
            var row = GetRow(rowHandle);
            var pd = row == null ? null : TypeDescriptor.GetProperties(row).Find(fieldName, true);
            if (pd == null) return;
            pd.SetValue(row, value);
            Grid.InvalidateRow(rowHandle);
            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs());
        }

        public void SelectRow(int rowHandle)
        {
            if (!IsValidRowHandle(rowHandle)) return;
            if (Grid.SelectionMode == DataGridViewSelectionMode.FullRowSelect) Grid.Rows[rowHandle].Selected = true;
            else foreach (DataGridViewCell c in Grid.Rows[rowHandle].Cells) c.Selected = true;
        }
        public void ClearSelection() => Grid?.ClearSelection();
        public bool IsRowSelected(int rowHandle) => IsValidRowHandle(rowHandle) && (Grid.Rows[rowHandle].Selected || Grid.Rows[rowHandle].Cells.Cast<DataGridViewCell>().Any(c => c.Selected));

        /// <summary>The selected rows in shown order; without a selection, the focused row.</summary>
        public int[] GetSelectedRows()
        {
            if (Grid == null) return new int[0];
            var rows = Enumerable.Range(0, RowCount).Where(IsRowSelected).ToArray();
            if (rows.Length == 0 && IsValidRowHandle(FocusedRowHandle)) rows = new[] { FocusedRowHandle };
            return rows;
        }

        /// <summary>Ends the cell edit and writes the value to the row.</summary>
        public bool PostEditor()
        {
            if (Grid == null || !Grid.IsCurrentCellInEditMode) return true;
            return Grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }
        public void CloseEditor() => Grid?.EndEdit();

        /// <summary>Ends the edit of the current row, so that a DataTable gets the row's changes.</summary>
        public bool UpdateCurrentRow()
        {
            if (Grid == null) return true;
            bool ok = Grid.EndEdit();
            var src = Grid.DataSource;
            if (src != null && Grid.BindingContext != null) Grid.BindingContext[src].EndCurrentEdit();
            return ok;
        }

        /// <summary>Reads the rows again and redraws them.</summary>
        public void RefreshData()
        {
            if (Grid?.DataSource != null && Grid.BindingContext?[Grid.DataSource] is CurrencyManager cm) cm.Refresh();
            Grid?.Invalidate();
        }

        /// <summary>Widths that fit the shown contents.</summary>
        public void BestFitColumns()
        {
            foreach (var c in m_shown.Keys.Where(c => c.Visible).ToList()) BestFit(c);
        }

        internal void BestFit(GridColumn c)
        {
            if (Grid == null || !m_shown.TryGetValue(c, out var dc) || !dc.Visible) return;
            int w = Math.Max(c.MinWidth, dc.GetPreferredWidth(DataGridViewAutoSizeColumnMode.AllCells, true));
            c.DesignWidth = w;
            if (Grid.AutoSizeColumnsMode == DataGridViewAutoSizeColumnsMode.Fill) dc.FillWeight = w;
            else dc.Width = w;
        }
    }
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    public class GridHitInfo
    {
        internal GridHitInfo(int rowHandle, bool inColumnHeader) { RowHandle = rowHandle; InColumn = inColumnHeader; }
        public int RowHandle { get; }
        public bool InRow => RowHandle >= 0;
        /// <summary>
        /// Internal here; in DevExpress InColumn is public, and the hit info also names the column
        /// that was hit.
        /// </summary>
        internal bool InColumn { get; }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    using DevExpress.XtraGrid.Views.Grid.ViewInfo;

    public enum NewItemRowPosition { None, Bottom }
    /// <summary>
    /// Only RowSelect exists; DevExpress also has cell selection and check-box row selection modes.
    /// </summary>
    public enum GridMultiSelectMode { RowSelect }
    public enum GridMenuType { Column, User, Row }

    public class GridOptionsView
    {
        internal Action Changed;
        bool m_indicator = true, m_autoWidth = true;
        NewItemRowPosition m_newRow;
        /// <summary>
        /// ShowGroupPanel and ShowAutoFilterRow are stored only and change nothing on screen;
        /// DevExpress shows a group panel above the headers and a filter row beneath them.
        /// </summary>
        public bool ShowGroupPanel { get; set; } = true;
        public bool ShowAutoFilterRow { get; set; }
        public bool ShowIndicator { get => m_indicator; set { m_indicator = value; Changed?.Invoke(); } }
        public bool ColumnAutoWidth { get => m_autoWidth; set { m_autoWidth = value; Changed?.Invoke(); } }
        public NewItemRowPosition NewItemRowPosition { get => m_newRow; set { m_newRow = value; Changed?.Invoke(); } }
    }

    public class GridOptionsSelection : ColumnViewOptionsSelection
    {
        public GridMultiSelectMode MultiSelectMode { get; set; }
    }

    public class CustomRowCellEditEventArgs : EventArgs
    {
        internal CustomRowCellEditEventArgs(int rowHandle, GridColumn column, RepositoryItem item) { RowHandle = rowHandle; Column = column; RepositoryItem = item; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public RepositoryItem RepositoryItem { get; set; }
    }
    public delegate void CustomRowCellEditEventHandler(object sender, CustomRowCellEditEventArgs e);

    public class PopupMenuShowingEventArgs : EventArgs
    {
        internal PopupMenuShowingEventArgs(GridMenuType menuType, GridHitInfo hitInfo, Point point) { MenuType = menuType; HitInfo = hitInfo; Point = point; }
        public GridMenuType MenuType { get; }
        public GridHitInfo HitInfo { get; }
        public Point Point { get; }
    }
    public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);

    public class GridView : ColumnView
    {
        public GridView() { OptionsView.Changed = ApplyOptions; }
        public GridView(GridControl grid) : this() { GridControl = grid; }

        public GridOptionsView OptionsView { get; } = new GridOptionsView();
        public new GridOptionsSelection OptionsSelection => (GridOptionsSelection)base.OptionsSelection;
        protected override ColumnViewOptionsSelection CreateOptionsSelection() => new GridOptionsSelection();

        public event CustomRowCellEditEventHandler CustomRowCellEdit;
        public event PopupMenuShowingEventHandler PopupMenuShowing;

        protected override void ApplyOptions()
        {
            base.ApplyOptions();
            var g = GridControl;
            if (g == null || OptionsView == null) return;
            g.RowHeadersVisible = OptionsView.ShowIndicator;
            g.AutoSizeColumnsMode = OptionsView.ColumnAutoWidth ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
            g.AllowUserToAddRows = OptionsBehavior.Editable && OptionsView.NewItemRowPosition != NewItemRowPosition.None && OptionsBehavior.AllowAddRows != DefaultBoolean.False;
        }

        /// <summary>The repository item that edits a cell: the column's, unless CustomRowCellEdit names another.</summary>
        internal RepositoryItem EditRepository(int rowIndex, DataGridViewColumn dc)
        {
            var col = dc?.Tag as GridColumn;
            if (col == null) return null;
            var e = new CustomRowCellEditEventArgs(rowIndex, col, col.ColumnEdit);
            CustomRowCellEdit?.Invoke(this, e);
            return e.RepositoryItem;
        }

        GridHitInfo CalcHitInfo(Point clientPoint)
        {
            var h = GridControl.HitTest(clientPoint.X, clientPoint.Y);
            int row = h.RowIndex >= 0 && h.RowIndex < RowCount ? h.RowIndex : GridControl.InvalidRowHandle;
            return new GridHitInfo(row, h.Type == DataGridViewHitTestType.ColumnHeader);
        }

        /// <summary>A right click raises PopupMenuShowing with the row under the mouse.</summary>
        protected override void OnMouseUp(object s, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right) return;
            var hit = CalcHitInfo(e.Location);
            var type = hit.InRow ? GridMenuType.Row : hit.InColumn ? GridMenuType.Column : GridMenuType.User;
            PopupMenuShowing?.Invoke(this, new PopupMenuShowingEventArgs(type, hit, e.Location));
        }
    }
}
