// Stand-in for DevExpress.XtraGrid.Columns (GridColumn, the column collection, column options)
// and DevExpress.Data.ColumnSortOrder. A column names a field of the grid's rows; the view shows
// each visible column as a DataGridView column.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.Data
{
    public enum ColumnSortOrder { None, Ascending, Descending }
}

namespace DevExpress.XtraGrid.Columns
{
    using DevExpress.Data;

    /// <summary>
    /// Only None and Left exist here; DevExpress also offers Right, for columns fixed at the right
    /// edge.
    /// </summary>
    public enum FixedStyle { None, Left }

    public class OptionsColumn
    {
        internal Action Changed;
        bool m_allowEdit = true;
        DefaultBoolean m_allowSort = DefaultBoolean.Default;
        public bool AllowEdit { get => m_allowEdit; set { m_allowEdit = value; Changed?.Invoke(); } }
        public DefaultBoolean AllowSort { get => m_allowSort; set { m_allowSort = value; Changed?.Invoke(); } }
        /// <summary>
        /// ApplyColumn never reads FixedWidth, so in fill mode this column stretches with the rest;
        /// in DevExpress a fixed-width column keeps its width when the columns are auto-sized.
        /// </summary>
        public bool FixedWidth { get; set; }
    }

    public class GridColumn
    {
        string m_fieldName = "", m_caption;
        int m_visibleIndex = -1, m_width = 75, m_sortIndex = -1;
        ColumnSortOrder m_sortOrder;
        FixedStyle m_fixed;
        RepositoryItem m_edit;

        public GridColumn()
        {
            OptionsColumn.Changed = () => View?.OnColumnChanged(this);
        }

        public string Name { get; set; }
        internal ColumnView View { get; set; }
        /// <summary>Made by PopulateColumns from the fields of the data source.</summary>
        internal bool AutoCreated { get; set; }
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();

        public string FieldName { get => m_fieldName; set { m_fieldName = value ?? ""; View?.OnColumnsChanged(); } }

        /// <summary>The header text; without one, the field name split into words.</summary>
        public string Caption { get => m_caption ?? SplitWords(m_fieldName); set { m_caption = value; View?.OnColumnChanged(this); } }

        /// <summary>Position among the visible columns; -1 hides the column.</summary>
        public int VisibleIndex
        {
            get => m_visibleIndex;
            set { m_visibleIndex = value; View?.OnColumnChanged(this); }
        }

        public bool Visible
        {
            get => m_visibleIndex >= 0;
            set
            {
                if (value == Visible) return;
                VisibleIndex = value ? (View == null ? 0 : View.Columns.Count(c => c.Visible)) : -1;
            }
        }

        /// <summary>The width: as shown when the column is on screen, else as set.</summary>
        public int Width
        {
            get => View?.ShownWidth(this) ?? m_width;
            set { m_width = value; View?.OnColumnChanged(this); }
        }
        internal int DesignWidth { get => m_width; set => m_width = value; }

        /// <summary>The narrowest width the user can drag the column to.</summary>
        public int MinWidth { get => m_minWidth; set { m_minWidth = value; View?.OnColumnChanged(this); } }
        int m_minWidth = 20;

        /// <summary>Gives the column the width its shown contents need.</summary>
        public void BestFit() => View?.BestFit(this);

        public RepositoryItem ColumnEdit { get => m_edit; set { m_edit = value; View?.OnColumnChanged(this); } }
        public ColumnSortOrder SortOrder { get => m_sortOrder; set { m_sortOrder = value; if (m_sortIndex < 0 && value != ColumnSortOrder.None) m_sortIndex = 0; View?.OnSortChanged(); } }
        public int SortIndex { get => m_sortOrder == ColumnSortOrder.None ? -1 : m_sortIndex; set { m_sortIndex = value; View?.OnSortChanged(); } }
        public FixedStyle Fixed { get => m_fixed; set { m_fixed = value; View?.OnColumnChanged(this); } }

        static string SplitWords(string name)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                if (i > 0 && char.IsUpper(name[i]) && char.IsLower(name[i - 1])) sb.Append(' ');
                sb.Append(name[i] == '_' ? ' ' : name[i]);
            }
            return sb.ToString().Trim();
        }
    }

    public class GridColumnCollection : IEnumerable<GridColumn>
    {
        readonly ColumnView m_view;
        readonly List<GridColumn> m_columns = new List<GridColumn>();
        internal GridColumnCollection(ColumnView view) { m_view = view; }

        public int Count => m_columns.Count;
        public GridColumn this[int index] => m_columns[index];
        /// <summary>The column of the field, or null.</summary>
        public GridColumn this[string fieldName] => m_columns.FirstOrDefault(c => c.FieldName == fieldName) ?? m_columns.FirstOrDefault(c => c.Name == fieldName);

        public void Add(GridColumn column)
        {
            column.View = m_view;
            m_columns.Add(column);
            m_view.OnColumnsChanged();
        }
        public GridColumn Add()
        {
            var c = new GridColumn();
            Add(c);
            return c;
        }
        public void AddRange(GridColumn[] columns) { foreach (var c in columns) { c.View = m_view; m_columns.Add(c); } m_view.OnColumnsChanged(); }
        public GridColumn AddVisible(string fieldName) => AddVisible(fieldName, null);
        public GridColumn AddVisible(string fieldName, string caption)
        {
            var c = new GridColumn { FieldName = fieldName, Caption = caption, VisibleIndex = m_columns.Count(x => x.Visible) };
            Add(c);
            return c;
        }
        public void Clear() { foreach (var c in m_columns) c.View = null; m_columns.Clear(); m_view.OnColumnsChanged(); }
        public IEnumerator<GridColumn> GetEnumerator() => m_columns.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
