using System;
using System.Collections.Generic;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid;
using ECMCommander.Configuration;
using ECMCommander.Interfaces;
using ECMCommander.Localization;
using Belveza.ECM.PaperlessNGX;

namespace ECMCommander.Controls
{
    public partial class NGXFolderViewControl
    {
        // ── UI ────────────────────────────────────────────────────────────────
        private void InitializeComponent()
        {
            Dock = System.Windows.Forms.DockStyle.Fill;

            // ── Filter panel (top) ────────────────────────────────────────────
            var pnlFilter = new System.Windows.Forms.Panel { Dock = System.Windows.Forms.DockStyle.Top, Height = 36 };

            m_txtSearch = new TextEdit { Left = 8, Top = 6, Width = 200 };
            m_txtSearch.KeyDown += async (s, e) =>
            {
                if (e.KeyCode == System.Windows.Forms.Keys.Return)
                {
                    e.SuppressKeyPress = true;
                    await ApplyFiltersAsync();
                }
            };

            m_btnSearch = new SimpleButton { Text = Translator.T("Suchen"), Left = 214, Top = 4, Width = 70, Height = 24 };
            m_btnSearch.Click += async (s, e) => await ApplyFiltersAsync();

            var lblTag = new System.Windows.Forms.Label { Text = Translator.T("Tag") + ":", Left = 292, Top = 10, AutoSize = true };
            m_cmbTag = new ComboBoxEdit { Left = 318, Top = 4, Width = 120 };
            m_cmbTag.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            m_cmbTag.SelectedIndexChanged += async (s, e) => { if (!m_suppressFilter) await ApplyFiltersAsync(); };

            var lblYear = new System.Windows.Forms.Label { Text = Translator.T("Jahr") + ":", Left = 446, Top = 10, AutoSize = true };
            m_cmbYear = new ComboBoxEdit { Left = 480, Top = 4, Width = 72 };
            m_cmbYear.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            m_cmbYear.SelectedIndexChanged += async (s, e) => { if (!m_suppressFilter) await ApplyFiltersAsync(); };

            var lblMonth = new System.Windows.Forms.Label { Text = Translator.T("Monat") + ":", Left = 560, Top = 10, AutoSize = true };
            m_cmbMonth = new ComboBoxEdit { Left = 606, Top = 4, Width = 96 };
            m_cmbMonth.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            m_cmbMonth.SelectedIndexChanged += async (s, e) => { if (!m_suppressFilter) await ApplyFiltersAsync(); };

            var lblType = new System.Windows.Forms.Label { Text = Translator.T("Typ") + ":", Left = 710, Top = 10, AutoSize = true };
            m_cmbDocType = new ComboBoxEdit { Left = 736, Top = 4, Width = 160 };
            m_cmbDocType.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            m_cmbDocType.SelectedIndexChanged += async (s, e) => { if (!m_suppressFilter) await ApplyFiltersAsync(); };

            m_btnColumns = new SimpleButton { Text = "...", Left = 904, Top = 4, Width = 28, Height = 24 };
            m_btnColumns.ToolTip = Translator.T("Anzuzeigende Felder auswählen");
            m_btnColumns.Click += BtnColumns_Click;

            pnlFilter.Controls.AddRange(new System.Windows.Forms.Control[]
            {
                m_txtSearch, m_btnSearch,
                lblTag, m_cmbTag,
                lblYear, m_cmbYear,
                lblMonth, m_cmbMonth,
                lblType, m_cmbDocType,
                m_btnColumns
            });

            // ── Pager panel (bottom) ──────────────────────────────────────────
            m_pagerPanel = new System.Windows.Forms.Panel { Dock = System.Windows.Forms.DockStyle.Bottom, Height = 28, Visible = false };

            m_btnPrev = new SimpleButton { Text = "< " + Translator.T("Zurück"), Left = 4, Top = 2, Width = 80, Height = 24 };
            m_btnPrev.Click += async (s, e) => await LoadPrevPageAsync();

            m_btnNext = new SimpleButton { Text = Translator.T("Weiter") + " >", Left = 88, Top = 2, Width = 80, Height = 24 };
            m_btnNext.Click += async (s, e) => await LoadNextPageAsync();

            m_lblPage = new System.Windows.Forms.Label { Left = 176, Top = 7, AutoSize = true };

            m_pagerPanel.Controls.AddRange(new System.Windows.Forms.Control[] { m_btnPrev, m_btnNext, m_lblPage });

            // ── GridControl ───────────────────────────────────────────────────
            m_grid = new DevExpress.XtraGrid.GridControl { Dock = System.Windows.Forms.DockStyle.Fill, AllowDrop = true };

            m_gridView = new GridView(m_grid);
            m_grid.MainView = m_gridView;
            m_grid.ViewCollection.Add(m_gridView);
            m_gridView.OptionsView.ShowGroupPanel = false;
            m_gridView.OptionsBehavior.Editable = false;
            m_gridView.OptionsSelection.MultiSelect = true;
            m_gridView.OptionsSelection.MultiSelectMode = DevExpress.XtraGrid.Views.Grid.GridMultiSelectMode.RowSelect;

            m_gridView.DoubleClick += GridView_DoubleClick;
            m_gridView.PopupMenuShowing += GridView_PopupMenuShowing;

            // ── Context menu ─────────────────────────────────────────────────
            m_contextMenu = new System.Windows.Forms.ContextMenuStrip();
            m_ctxKeywording = new System.Windows.Forms.ToolStripMenuItem(Translator.T("") + " ...");
            m_ctxKeywording.Click += (s, e) => OpenKeywordingForFocusedDocument();
            m_contextMenu.Items.Add(m_ctxKeywording);

            m_ctxExport = new System.Windows.Forms.ToolStripMenuItem(Translator.T("Export") + " ...");
            m_ctxExport.Click += async (s, e) => await ShowExportDialogAsync();
            m_contextMenu.Items.Add(m_ctxExport);

            // ── Assemble ──────────────────────────────────────────────────────
            Controls.Add(m_grid);
            Controls.Add(m_pagerPanel);
            Controls.Add(pnlFilter);

            m_grid.DragEnter += Grid_DragEnter;
            m_grid.DragDrop += Grid_DragDrop;

            Translator.Translate(this);
        }
    }
}
