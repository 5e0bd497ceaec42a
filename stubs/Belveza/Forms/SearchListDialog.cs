// Stand-in for the maker's Belveza.Forms.SearchListDialog: a list (a DevExpress grid view whose
// columns the caller sets up) with a search box above it; the user picks a row with OK.
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;

namespace Belveza.Forms
{
    public class SearchListDialog : Form
    {
        private readonly GroupBox m_group;
        private readonly TextBox m_search;
        private readonly GridControl m_grid;
        private object m_dataSource;

        public SearchListDialog()
        {
            m_group = new GroupBox { Dock = DockStyle.Fill, Padding = new Padding(6) };
            m_search = new TextBox { Dock = DockStyle.Top };
            m_search.TextChanged += (s, e) => ApplySearch();
            m_grid = new GridControl { Dock = DockStyle.Fill };
            View = new GridView();
            View.OptionsBehavior.Editable = false;
            m_grid.MainView = View;
            View.DoubleClick += (s, e) => { if (FocusedRow != null) DialogResult = DialogResult.OK; };
            m_group.Controls.Add(m_grid);
            m_group.Controls.Add(m_search);
            Controls.Add(m_group);
            DialogLayout.Setup(this, 520, 460, "OK", DialogResult.OK);
        }

        /// <summary>The grid view of the list; the caller adds its columns.</summary>
        public GridView View { get; private set; }

        public string TextGroupControl
        {
            get { return m_group.Text; }
            set { m_group.Text = value; }
        }

        /// <summary>The rows to pick from (a list of objects).</summary>
        public object DataSource
        {
            get { return m_dataSource; }
            set
            {
                m_dataSource = value;
                ApplySearch();
            }
        }

        /// <summary>The item of the focused row; null when no row is focused.</summary>
        public object FocusedRow
        {
            get { return View.GetFocusedRow(); }
        }

        /// <summary>Shows the rows in which a column's value contains the search text (any case).</summary>
        private void ApplySearch()
        {
            string text = m_search.Text.Trim();
            var items = m_dataSource as IEnumerable;
            if (string.IsNullOrEmpty(text) || items == null)
            {
                m_grid.DataSource = m_dataSource;
                return;
            }

            var all = items.Cast<object>().ToList();
            IList shown = (IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(
                all.Count > 0 ? all[0].GetType() : typeof(object)));
            foreach (object item in all.Where(i => View.Columns.Any(c => Convert.ToString(TypeDescriptor.GetProperties(i)[c.FieldName]?.GetValue(i))
                .IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)))
                shown.Add(item);
            m_grid.DataSource = shown;
        }
    }
}
