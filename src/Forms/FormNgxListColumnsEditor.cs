/*
 * Modal dialog for editing a list definition's columns. It copies the field names and their types
 * into a bound row list, and the user can add, remove, reorder and retype those rows in a grid.
 * The grid's data source is that BindingList, so each add, remove or move on the list shows up in
 * the grid directly. The definition is written back only when OK is pressed; Cancel closes without
 * touching it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using ECMCommander.Configuration;
using ECMCommander.Localization;

namespace ECMCommander.Forms
{
    /// <summary>
    /// Editor für die Spaltendefinition einer NGX-Liste: zeigt die Feldnamen in
    /// Spaltenreihenfolge, erlaubt Entfernen und Umordnen.
    /// </summary>
    public class FormNgxListColumnsEditor : XtraForm
    {
        /// <summary>Bekannte Spalten-Datentypen.</summary>
        public static readonly string[] KnownColumnTypes = { "String", "Number", "Date", "Boolean", "Decimal" };

        /// <summary>
        /// This object is changed in place by BtnOk_Click, so the caller sees the edits on the same
        /// instance.
        /// </summary>
        private readonly NgxListDefinition m_definition;
        private GridControl m_grid;
        private GridView m_view;
        private SimpleButton m_btnAdd;
        private SimpleButton m_btnRemove;
        private SimpleButton m_btnUp;
        private SimpleButton m_btnDown;
        private SimpleButton m_btnOk;
        private SimpleButton m_btnCancel;
        private TextEdit m_txtNewField;
        private BindingList<ColumnRow> m_rows;

        public FormNgxListColumnsEditor(NgxListDefinition definition)
        {
            // The null check has to come before InitializeComponent, because the window title
            // reads the definition's Name.
            m_definition = definition ?? throw new ArgumentNullException("definition");
            InitializeComponent();
            LoadRows();
        }

        private void InitializeComponent()
        {
            Text = string.Format(Translator.T("Spalten bearbeiten") + " - {0}", m_definition.Name);
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(560, 480);
            MinimizeBox = false;
            MaximizeBox = false;
            FormBorderStyle = FormBorderStyle.FixedDialog;

            var topPanel = new PanelControl { Dock = DockStyle.Top, Height = 36, BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder };
            m_txtNewField = new TextEdit { Location = new Point(8, 6), Width = 320 };
            m_btnAdd = new SimpleButton { Text = Translator.T("Hinzufügen"), Location = new Point(336, 5), Width = 100 };
            m_btnAdd.Click += BtnAdd_Click;
            topPanel.Controls.Add(m_txtNewField);
            topPanel.Controls.Add(m_btnAdd);

            m_grid = new GridControl { Dock = DockStyle.Fill };
            m_view = new GridView(m_grid);
            m_grid.MainView = m_view;
            m_view.OptionsView.ShowGroupPanel = false;
            m_view.OptionsBehavior.Editable = true;
            m_view.OptionsSelection.MultiSelect = false;

            GridColumn colName = m_view.Columns.AddVisible("FieldName");
            colName.Caption = Translator.T("Feldname");
            colName.OptionsColumn.AllowEdit = false;
            colName.Width = 260;

            // Editierbarer Datentyp: Combobox mit den bekannten Spalten-Typen.
            GridColumn colType = m_view.Columns.AddVisible("ColumnType");
            colType.Caption = Translator.T("Typ");
            colType.Width = 140;
            var repoType = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            repoType.Items.AddRange(KnownColumnTypes);
            repoType.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            m_grid.RepositoryItems.Add(repoType);
            colType.ColumnEdit = repoType;

            var bottomPanel = new PanelControl { Dock = DockStyle.Bottom, Height = 44, BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder };
            m_btnRemove = new SimpleButton { Text = Translator.T("Entfernen"), Location = new Point(8, 7), Width = 100 };
            m_btnRemove.Click += BtnRemove_Click;
            m_btnUp = new SimpleButton { Text = "▲", Location = new Point(114, 7), Width = 36 };
            m_btnUp.Click += (s, e) => MoveSelected(-1);
            m_btnDown = new SimpleButton { Text = "▼", Location = new Point(154, 7), Width = 36 };
            m_btnDown.Click += (s, e) => MoveSelected(1);
            m_btnOk = new SimpleButton { Text = Translator.T("OK"), Location = new Point(370, 7), Width = 85 };
            m_btnOk.Click += BtnOk_Click;
            m_btnCancel = new SimpleButton { Text = Translator.T("Abbrechen"), Location = new Point(465, 7), Width = 85 };
            m_btnCancel.Click += (s, e) => { DialogResult = DialogResult.Cancel; Close(); };

            bottomPanel.Controls.Add(m_btnRemove);
            bottomPanel.Controls.Add(m_btnUp);
            bottomPanel.Controls.Add(m_btnDown);
            bottomPanel.Controls.Add(m_btnOk);
            bottomPanel.Controls.Add(m_btnCancel);

            Controls.Add(m_grid);
            Controls.Add(bottomPanel);
            Controls.Add(topPanel);

            AcceptButton = null;
            CancelButton = m_btnCancel;
        }

        private void LoadRows()
        {
            m_rows = new BindingList<ColumnRow>();
            // A null ColumnFieldNames gives an empty grid instead of an exception.
            List<string> names = m_definition.ColumnFieldNames ?? new List<string>();
            foreach (string name in names)
            {
                m_rows.Add(new ColumnRow { FieldName = name, ColumnType = m_definition.GetColumnType(name) });
            }
            m_grid.DataSource = m_rows;
        }

        private void BtnAdd_Click(object sender, EventArgs e)
        {
            string name = m_txtNewField.Text?.Trim();
            if (string.IsNullOrEmpty(name))
                return;
            // Duplicates are compared ignoring case, so "name" is dropped when "Name" already
            // exists, and the text box keeps its text in that case.
            if (m_rows.Any(r => string.Equals(r.FieldName, name, StringComparison.OrdinalIgnoreCase)))
                return;
            m_rows.Add(new ColumnRow { FieldName = name, ColumnType = "String" });
            m_txtNewField.Text = string.Empty;
        }

        private void BtnRemove_Click(object sender, EventArgs e)
        {
            int handle = m_view.FocusedRowHandle;
            // A negative handle means no data row is focused, for example when the grid is empty.
            if (handle < 0)
                return;
            if (m_view.GetRow(handle) is ColumnRow row)
                m_rows.Remove(row);
        }

        private void MoveSelected(int direction)
        {
            int handle = m_view.FocusedRowHandle;
            if (handle < 0)
                return;
            var row = m_view.GetRow(handle) as ColumnRow;
            if (row == null)
                return;
            int oldIndex = m_rows.IndexOf(row);
            // Direction is -1 for up and +1 for down, so pressing up on index 0 gives -1 and
            // nothing happens.
            int newIndex = oldIndex + direction;
            if (newIndex < 0 || newIndex >= m_rows.Count)
                return;
            m_rows.RemoveAt(oldIndex);
            m_rows.Insert(newIndex, row);
            // The handle is looked up again from the new list index so that focus follows the
            // moved row.
            m_view.FocusedRowHandle = m_view.GetRowHandle(newIndex);
        }

        private void BtnOk_Click(object sender, EventArgs e)
        {
            // This commits a combo box edit still in progress, so a type changed without leaving
            // the cell is included.
            m_view.CloseEditor();
            m_view.UpdateCurrentRow();
            // Both lists come from the same rows in the same order, so the field names and the
            // column definitions stay parallel; an empty type falls back to "String".
            m_definition.ColumnFieldNames = m_rows.Select(r => r.FieldName).ToList();
            m_definition.Columns = m_rows
                .Select(r => new NgxListColumnDefinition
                {
                    FieldName = r.FieldName,
                    ColumnType = string.IsNullOrEmpty(r.ColumnType) ? "String" : r.ColumnType
                })
                .ToList();
            DialogResult = DialogResult.OK;
            Close();
        }

        private class ColumnRow
        {
            public string FieldName { get; set; }
            public string ColumnType { get; set; } = "String";
        }
    }
}
