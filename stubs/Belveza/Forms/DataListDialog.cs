// Stand-in for the maker's Belveza.Forms.DataListDialog: shows the rows of a data source in the
// columns set with SetColumnData, to pick one with OK.
using System.Windows.Forms;

namespace Belveza.Forms
{
    public class DataListDialog : Form
    {
        private readonly DataGridView m_grid;

        public DataListDialog()
        {
            Text = "Auswahl";
            m_grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                AutoGenerateColumns = false,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                MultiSelect = false,
                RowHeadersVisible = false
            };
            m_grid.CellDoubleClick += (s, e) => { if (e.RowIndex >= 0) DialogResult = DialogResult.OK; };
            Controls.Add(m_grid);
            DialogLayout.Setup(this, 520, 400, "OK", DialogResult.OK);
        }

        /// <summary>The shown columns: field names, their captions and widths, index by index.</summary>
        public void SetColumnData(string[] fieldNames, string[] captions, int[] widths)
        {
            m_grid.Columns.Clear();
            for (int i = 0; i < fieldNames.Length; i++)
                m_grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = fieldNames[i], HeaderText = captions[i], Width = widths[i] });
        }

        /// <summary>The row picked with OK (the current row of the list).</summary>
        public System.Data.DataRow SelectedRow
        {
            get { return (m_grid.CurrentRow?.DataBoundItem as System.Data.DataRowView)?.Row; }
        }

        public object DataSource
        {
            get { return m_grid.DataSource; }
            set { m_grid.DataSource = value; }
        }
    }
}
