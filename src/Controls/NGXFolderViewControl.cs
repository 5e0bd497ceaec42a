/*
 * Shows Paperless-NGX documents from one connection profile in a DevExpress grid, one server page
 * at a time, with full-text, tag, year/month and document-type filters, paging, export to a folder
 * or ZIP, and upload of files dropped onto the grid. On Load it connects, fills the filter combos,
 * picks the column set and runs the first query. Every search, filter change or page step ends in
 * SetResults, which stores the page in m_lastResult and m_documents and rebuilds the grid through
 * BindGrid. Each grid row carries a hidden __Id column that maps it back to its document in
 * m_documents. Column choices are stored in list definitions keyed by profile plus bound document
 * type or tag, and the control also acts as the keywording form's folder context for refreshing
 * and stepping through documents.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using ECMCommander.Configuration;
using ECMCommander.Interfaces;
using ECMCommander.Localization;
using Belveza.ECM.PaperlessNGX;

namespace ECMCommander.Controls
{
    public partial class NGXFolderViewControl : XtraUserControl, IExplorer, Forms.INGXKeywordingFolderContext
    {
        // ── Fields ────────────────────────────────────────────────────────────
        private readonly ConnectionProfile m_profile;
        /// <summary>
        /// Either passed into the constructor or created lazily in ConnectAndLoadAsync; most
        /// handlers return early while it is still null, so nothing queries before Load has run.
        /// </summary>
        private PaperlessClient            m_client;
        private TextEdit                   m_txtSearch;
        private SimpleButton               m_btnSearch;
        private ComboBoxEdit               m_cmbDocType;
        private ComboBoxEdit               m_cmbTag;
        private ComboBoxEdit               m_cmbYear;
        private ComboBoxEdit               m_cmbMonth;
        private SimpleButton               m_btnColumns;
        private GridControl                m_grid;
        private DevExpress.XtraGrid.Views.Grid.GridView m_gridView;
        /// <summary>
        /// The last page returned by the server; paging, the pager label and the export view count
        /// all read from it, and it stays null until the first query succeeds.
        /// </summary>
        private PaperlessDocumentResults         m_lastResult;
        /// <summary>
        /// Only the documents of the current page, replaced wholesale by SetResults; rows are
        /// mapped back to these entries through the hidden __Id column.
        /// </summary>
        private List<PaperlessDocument>           m_documents      = new List<PaperlessDocument>();
        private System.Windows.Forms.ContextMenuStrip m_contextMenu;
        private System.Windows.Forms.ToolStripMenuItem m_ctxKeywording;
        private System.Windows.Forms.ToolStripMenuItem m_ctxExport;
        private System.Windows.Forms.Panel        m_pagerPanel;
        private SimpleButton               m_btnPrev;
        private SimpleButton               m_btnNext;
        private System.Windows.Forms.Label        m_lblPage;
        /// <summary>
        /// While true, the combo SelectedIndexChanged handlers skip ApplyFiltersAsync, so filling
        /// or presetting the combos does not fire one query per change.
        /// </summary>
        private bool                      m_suppressFilter = false;

        /// <summary>
        /// Passed through Translator.T and inserted as the first document-type item; because it is
        /// a string rather than a PaperlessDocumentType, BuildQuery and the drop handler treat it
        /// as no type filter.
        /// </summary>
        private const string ALL_DOCUMENT_TYPES = "Alle Dokumente";

        // Built-in columns available for display (fixed columns, not custom fields)
        private static readonly string[] BuiltInColumns = new[] { "Title", "DocumentType", "Tags", "Created", "Modified" };

        public event ItemEventHandler QueryUnloadItem;
        public event ItemEventHandler SelectedItemChanged;
        /// <summary>
        /// Raised by a double-click on a row that maps to a document in the current page.
        /// </summary>
        public event EventHandler<PaperlessDocument> DocumentOpenRequested;

        /// <summary>
        /// Optionally set before LoadDocumentsAsync to pre-filter by document type id.
        /// </summary>
        public string InitialDocumentTypeId { get; set; } = null;

        /// <summary>
        /// Optionally set before LoadDocumentsAsync to pre-filter by tag name.
        /// </summary>
        public string InitialTagName { get; set; } = null;

        /// <summary>
        /// Optionally set before LoadDocumentsAsync. When a matching saved definition exists
        /// its column settings and bound folder are applied instead of the built-in defaults.
        /// </summary>
        public NgxListDefinition ActiveListDefinition { get; set; }

        /// <summary>
        /// Persisted UI settings; required if you want list definitions saved to disk.
        /// </summary>
        public CommanderUiSettings Settings { get; set; }

        /// <summary>
        /// The client is optional so a host can share an already connected client; connecting and
        /// loading wait for the Load event, which means the Initial* properties,
        /// ActiveListDefinition and Settings can still be set after construction.
        /// </summary>
        public NGXFolderViewControl(ConnectionProfile profile, PaperlessClient existingClient = null)
        {
            m_profile = profile;
            m_client  = existingClient;

            InitializeComponent();

            // Enable drag & drop
            this.AllowDrop = true;

            // The async lambda makes this a fire-and-forget handler; ConnectAndLoadAsync catches
            // its own exceptions and shows them in a message box.
            this.Load += async (s, e) => await ConnectAndLoadAsync();
        }

        /// <summary>
        /// An API token takes precedence; only when the profile has no token does it fall back to
        /// user name and decrypted password.
        /// </summary>
        private PaperlessClient CreateClient()
        {
            if (!string.IsNullOrEmpty(m_profile.Token))
                return new PaperlessClient(m_profile.IndexServerURL, m_profile.Token);
            else
                return new PaperlessClient(m_profile.IndexServerURL, m_profile.UserName, m_profile.PasswordDecrypted);
        }

        // ── Load ──────────────────────────────────────────────────────────────
        private async Task ConnectAndLoadAsync()
        {
            try
            {
                if (m_client == null)
                    m_client = CreateClient();

                // Must complete before the combos are filled, because the loop below reads
                // DocumentTypes and Tags from the client.
                await m_client.EnsureLoadedAsync();

                // Setting SelectedIndex on each combo would otherwise start a query per combo; the
                // finally block clears the flag even if filling throws.
                m_suppressFilter = true;
                try
                {
                    // Populate document type combo
                    m_cmbDocType.Properties.Items.Clear();
                    // Index 0 is the translated "all documents" entry, followed by the
                    // PaperlessDocumentType objects themselves, so SelectedItem can be type-tested
                    // later.
                    m_cmbDocType.Properties.Items.Add(Translator.T(ALL_DOCUMENT_TYPES));
                    foreach (var dt in m_client.DocumentTypes.Results)
                        m_cmbDocType.Properties.Items.Add(dt);
                    m_cmbDocType.SelectedIndex = 0;

                    // Populate tag combo
                    m_cmbTag.Properties.Items.Clear();
                    // The empty first entry means no tag filter; BuildQuery ignores an empty tag
                    // string.
                    m_cmbTag.Properties.Items.Add(string.Empty);
                    foreach (var tag in m_client.Tags.Results)
                        m_cmbTag.Properties.Items.Add(tag.Name);
                    m_cmbTag.SelectedIndex = 0;

                    // Year combo: blank + 16 years from current down to current-15
                    m_cmbYear.Properties.Items.Clear();
                    m_cmbYear.Properties.Items.Add(string.Empty);
                    int currentYear = DateTime.Now.Year;
                    // Sixteen entries, e.g. with current year 2025 the list runs 2025, 2024, ...
                    // 2010.
                    for (int y = currentYear; y >= currentYear - 15; y--)
                        m_cmbYear.Properties.Items.Add(y.ToString());
                    m_cmbYear.SelectedIndex = 0;

                    // Month combo: blank + 12 months
                    m_cmbMonth.Properties.Items.Clear();
                    m_cmbMonth.Properties.Items.Add(string.Empty);
                    // Items look like "03 - March" in the current culture; BuildQuery relies on
                    // the two-digit prefix to read the month number back.
                    for (int mo = 1; mo <= 12; mo++)
                        m_cmbMonth.Properties.Items.Add($"{mo:00} - {System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(mo)}");
                    m_cmbMonth.SelectedIndex = 0;
                }
                finally
                {
                    m_suppressFilter = false;
                }

                // Apply initial doc-type / tag filters
                ApplyInitialFilters();

                // Set up columns from active definition, or fall back to built-in defaults
                RebuildColumns(GetActiveColumnNames());

                // The filter combos, initial presets and grid columns are all in place here, so
                // this first query returns the view the user asked for.
                await ApplyFiltersAsync();
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show(this, Translator.T("Fehler beim Verbinden mit NGX: ") + ex.Message, "PaperlessNGX");
            }
        }

        // ── Column helpers ────────────────────────────────────────────────────

        /// <summary>Returns the column names to display: saved definition first, built-in defaults as fallback.</summary>
        private List<string> GetActiveColumnNames()
        {
            // Precedence: an explicitly set definition, then the saved definition matching this
            // profile and folder, then the first four built-in columns.
            if (ActiveListDefinition?.ColumnFieldNames?.Count > 0)
                return ActiveListDefinition.ColumnFieldNames;
            // Passing false only looks up an existing definition and never adds one to Settings.
            var existing = FindOrCreateListDefinition(false);
            if (existing?.ColumnFieldNames?.Count > 0)
                return existing.ColumnFieldNames;
            return new List<string>(BuiltInColumns.Take(4)); // Title, DocType, Tags, Created
        }

        /// <summary>Clears and rebuilds the GridView columns for the given field names.</summary>
        private void RebuildColumns(List<string> columnNames)
        {
            // Field names become the grid column field names, so they must match the DataTable
            // column names built in BindGrid.
            m_gridView.Columns.Clear();
            foreach (var name in columnNames)
            {
                string caption = GetColumnCaption(name);
                var col = m_gridView.Columns.AddVisible(name, caption);
                col.Width = GetDefaultColumnWidth(name);
            }
        }

        /// <summary>
        /// Built-in names get translated captions; custom field names are shown as they are.
        /// </summary>
        private string GetColumnCaption(string fieldName)
        {
            switch (fieldName)
            {
                case "Title":        return Translator.T("Titel");
                case "DocumentType": return Translator.T("Dokumenttyp");
                case "Tags":         return "Tags";
                case "Created":      return Translator.T("Erstellt");
                case "Modified":     return Translator.T("Geändert");
                default:             return fieldName;
            }
        }

        /// <summary>
        /// Widths in pixels; custom fields all get 120.
        /// </summary>
        private int GetDefaultColumnWidth(string fieldName)
        {
            switch (fieldName)
            {
                case "Title":        return 300;
                case "DocumentType": return 160;
                case "Tags":         return 180;
                case "Created":
                case "Modified":     return 130;
                default:             return 120;
            }
        }

        /// <summary>Rebuilds the columns from the active list definition and reloads the documents.</summary>
        public async Task ApplyActiveListDefinitionAsync()
        {
            // Used by a host after changing ActiveListDefinition, so the new column set takes
            // effect and the documents are fetched again.
            RebuildColumns(GetActiveColumnNames());
            await ApplyFiltersAsync();
        }

        // ── Filter / Search ───────────────────────────────────────────────────
        private async Task ApplyFiltersAsync()
        {
            // Filter handlers can fire before the client exists; they are ignored until
            // ConnectAndLoadAsync has created it.
            if (m_client == null) return;
            try
            {
                // Always starts a fresh query from the server's first page, so any filter change
                // drops the current paging position.
                var result = await m_client.Query(BuildQuery());
                SetResults(result);
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show(this, Translator.T("Fehler bei der Suche: ") + ex.Message, "PaperlessNGX");
            }
        }

        // ── Pager ─────────────────────────────────────────────────────────────
        private async Task LoadNextPageAsync()
        {
            // Guards against clicks before the first result and against stepping past the last
            // page.
            if (m_lastResult == null || !m_lastResult.HasNext || m_client == null)
                return;
            try
            {
                // The next page is derived from the previous result object, so m_lastResult must
                // be the current page.
                var result = await m_client.NextResults<PaperlessDocumentResults>(m_lastResult);
                SetResults(result);
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show(this, Translator.T("Fehler beim Laden der nächsten Seite: ") + ex.Message, "PaperlessNGX");
            }
        }

        private async Task LoadPrevPageAsync()
        {
            if (m_lastResult == null || !m_lastResult.HasPrevious || m_client == null)
                return;
            try
            {
                // Mirrors LoadNextPageAsync but steps back using HasPrevious.
                var result = await m_client.PreviousResults<PaperlessDocumentResults>(m_lastResult);
                SetResults(result);
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show(this, Translator.T("Fehler beim Laden der vorherigen Seite: ") + ex.Message, "PaperlessNGX");
            }
        }

        /// <summary>
        /// Single funnel for every result: stores the page, rebuilds the grid rows and refreshes
        /// the pager, in that order because UpdatePager reads m_documents.
        /// </summary>
        private void SetResults(PaperlessDocumentResults result)
        {
            m_lastResult  = result;
            // A null Results list is replaced by an empty one, so BindGrid and RowCount never see
            // null.
            m_documents   = result.Results ?? new List<PaperlessDocument>();
            BindGrid();
            UpdatePager();
        }

        private void UpdatePager()
        {
            if (m_lastResult == null)
            {
                m_pagerPanel.Visible = false;
                return;
            }
            // The pager is hidden when the whole result fits on one page.
            bool hasMulti = m_lastResult.HasNext || m_lastResult.HasPrevious;
            m_pagerPanel.Visible = hasMulti;
            if (!hasMulti) return;
            m_btnPrev.Enabled = m_lastResult.HasPrevious;
            m_btnNext.Enabled = m_lastResult.HasNext;
            // Count is the server's total hit count; shown is the size of the current page, e.g.
            // "25 of 130 documents".
            int count    = m_lastResult.Count;
            int shown    = m_documents.Count;
            m_lblPage.Text = string.Format(Translator.T("{0} von {1} Dokumenten"), shown, count);
        }

        /// <summary>
        /// Turns the current filter controls into a PaperlessQuery; blank entries add no condition.
        /// Year and month give a created-date range: year 2023 with "03 - March" gives start
        /// 2023-03-01 and end 2023-04-01, year 2023 with no month gives 2023-01-01 to 2024-01-01,
        /// and a month without a year is ignored.
        /// </summary>
        private PaperlessQuery BuildQuery()
        {
            var q = new PaperlessQuery();

            // Full-text search term
            if (!string.IsNullOrWhiteSpace(m_txtSearch.Text))
                q.Fulltext = m_txtSearch.Text.Trim();

            // Document type filter (the "all documents" entry is a plain string)
            if (m_cmbDocType.SelectedItem is PaperlessDocumentType dt)
                q.DocumentType.Add(dt.Id.Value.ToString());

            // Tag filter
            if (m_cmbTag.SelectedItem is string tagName && !string.IsNullOrEmpty(tagName))
                q.Tags.Add(tagName);

            // Year / Month date range filter
            string selYear = m_cmbYear.SelectedItem as string;
            string selMonth = m_cmbMonth.SelectedItem as string;
            int? year = string.IsNullOrEmpty(selYear) ? (int?)null : int.Parse(selYear);
            // Only the first two characters are parsed, e.g. "03 - March" gives 3.
            int? month = string.IsNullOrEmpty(selMonth) ? (int?)null : int.Parse(selMonth.Substring(0, 2));
            if (year.HasValue)
            {
                // Without a month the range covers January through December of the chosen year.
                int mShort = month ?? 1;
                int mEnd   = month ?? 12;
                q.CreateDateStart = new DateTime(year.Value, mShort, 1);
                // The end is the first day of the month after the last selected month.
                q.CreateDateEnd   = new DateTime(year.Value, mEnd, 1).AddMonths(1);
            }

            return q;
        }

        // ── Grid loading ──────────────────────────────────────────────────────
        private void BindGrid()
        {
            // Reference data lives on the client, so nothing can be built without it.
            if (m_client == null) return;

            // Pre-fetch reference data before building table
            var docTypes = m_client.DocumentTypes.Results;
            var tags = m_client.Tags.Results;
            // Custom field definitions may be absent on the client; an empty list makes every
            // custom column come out empty.
            var customFieldDefs = m_client.CustomFields?.Results ?? new List<PaperlessCustomFieldDefinition>();

            var colNames = GetActiveColumnNames();
            // Used only for column types; the same precedence as GetActiveColumnNames picks it.
            var activeDef = ActiveListDefinition ?? FindOrCreateListDefinition(false);

            // Build DataTable with proper types per column
            var dt = new DataTable();
            // Hidden key column holding the document id, used to map a row back to its document.
            dt.Columns.Add("__Id", typeof(int));
            foreach (var colName in colNames)
            {
                Type colType;
                // Date columns are typed DateTime so the grid sorts them by date; a column marked
                // "Decimal" in the definition gets decimal values so it sorts numerically;
                // everything else is text.
                if (colName == "Created" || colName == "Modified")
                    colType = typeof(DateTime);
                else if (string.Equals(activeDef?.GetColumnType(colName), "Decimal", StringComparison.OrdinalIgnoreCase))
                    colType = typeof(decimal);
                else
                    colType = typeof(string);
                // A repeated name in the column list would otherwise make DataTable.Columns.Add
                // throw.
                if (!dt.Columns.Contains(colName))
                    dt.Columns.Add(colName, colType);
            }

            foreach (var doc in m_documents)
            {
                // Document type and tag ids are resolved to names by linear search in the
                // reference lists; unknown ids yield an empty name.
                string docTypeName = doc.DocumentType.HasValue
                    ? (docTypes.FirstOrDefault(t => t.Id == doc.DocumentType.Value)?.Name ?? string.Empty)
                    : string.Empty;

                // Unknown tag ids are dropped, so a document tagged with ids 3 and 99 where only 3
                // is known shows just that tag's name.
                string tagNames = doc.Tags != null
                    ? string.Join(", ", doc.Tags.Select(tid => tags.FirstOrDefault(t => t.Id == tid)?.Name).Where(n => !string.IsNullOrEmpty(n)))
                    : string.Empty;

                var row = dt.NewRow();
                row["__Id"] = doc.Id;

                foreach (var col in colNames)
                {
                    switch (col)
                    {
                        case "Title":
                            row[col] = doc.Title ?? string.Empty;
                            break;
                        case "DocumentType":
                            row[col] = docTypeName;
                            break;
                        case "Tags":
                            row[col] = tagNames;
                            break;
                        case "Created":
                            // Unparseable or missing dates become DBNull so the DateTime column
                            // accepts the row.
                            row[col] = DateTime.TryParse(doc.Created, out DateTime cDt) ? (object)cDt : DBNull.Value;
                            break;
                        case "Modified":
                            row[col] = DateTime.TryParse(doc.Modified, out DateTime mDt) ? (object)mDt : DBNull.Value;
                            break;
                        default:
                            // Look up custom field value
                            string fieldVal = string.Empty;
                            // Custom columns are matched to definitions by display name; the first
                            // definition with that name wins.
                            var cfDef = customFieldDefs.FirstOrDefault(cf => cf.Name == col);
                            if (cfDef != null && doc.CustomFields != null)
                            {
                                // The document's field entry is found by the definition's id; a
                                // document without that field shows an empty value.
                                var fieldData = doc.CustomFields.FirstOrDefault(cf => cf.Field == cfDef.Id);
                                if (fieldData != null)
                                    fieldVal = fieldData.Value ?? string.Empty;
                            }
                            // Decimal columns need a decimal or DBNull, never a string, so the
                            // text goes through ParseDecimalFallback.
                            if (string.Equals(activeDef?.GetColumnType(col), "Decimal", StringComparison.OrdinalIgnoreCase))
                                row[col] = ParseDecimalFallback(fieldVal);
                            else
                            row[col] = fieldVal;
                            break;
                    }
                }
                dt.Rows.Add(row);
            }

            // Setting the data source replaces the rows; the columns created by RebuildColumns
            // stay bound to the DataTable columns by field name.
            m_grid.DataSource = dt;

            // Hide internal __Id column
            var colId = m_gridView.Columns["__Id"];
            // The key column would otherwise show up if the grid generated it from the data
            // source.
            if (colId != null) colId.Visible = false;
        }

        /// <summary>
        /// Reads the hidden id of the focused row and looks the document up in the current page;
        /// returns null for no focus, group rows (negative handles) or a row whose id is not in
        /// m_documents.
        /// </summary>
        private PaperlessDocument GetFocusedDocument()
        {
            int rowHandle = m_gridView.FocusedRowHandle;
            if (rowHandle < 0) return null;

            object idVal = m_gridView.GetRowCellValue(rowHandle, "__Id");
            if (idVal == null) return null;
            if (!int.TryParse(idVal.ToString(), out int docId)) return null;
            return m_documents.FirstOrDefault(d => d.Id == docId);
        }

        private void GridView_PopupMenuShowing(object sender, DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventArgs e)
        {
            // Only row and user menus are replaced; column header and other grid menus are left to
            // the grid.
            if (e.MenuType != DevExpress.XtraGrid.Views.Grid.GridMenuType.User &&
                e.MenuType != DevExpress.XtraGrid.Views.Grid.GridMenuType.Row)
                return;

            if (e.HitInfo != null && e.HitInfo.InRow)
            {
                // A right-click on a row focuses it; the selection is replaced only when that row
                // is not already selected, so a right-click inside a multi-selection keeps it for
                // export.
                m_gridView.FocusedRowHandle = e.HitInfo.RowHandle;
                if (!m_gridView.IsRowSelected(e.HitInfo.RowHandle))
                {
                    m_gridView.ClearSelection();
                    m_gridView.SelectRow(e.HitInfo.RowHandle);
                }
            }

            // Menu items are enabled per click because focus and the loaded page can change
            // between clicks.
            m_ctxKeywording.Enabled = GetFocusedDocument() != null;
            m_ctxExport.Enabled = m_client != null && m_documents.Count > 0;

            m_contextMenu.Show(m_grid, e.Point);
        }

        /// <summary>
        /// The keywording form is a single shared instance; this control is passed as its folder
        /// context so it can call RefreshDocument and SelectNext back.
        /// </summary>
        private void OpenKeywordingForFocusedDocument()
        {
            PaperlessDocument doc = GetFocusedDocument();
            if (doc == null || m_client == null)
                return;

            var keywordingForm = Forms.FormNGXKeywording.GetInstance();
            keywordingForm.LoadDocument(m_client, doc, this);
            keywordingForm.Show();
            keywordingForm.BringToFront();
        }

        /// <summary>
        /// Collects documents for the selected rows in row order, skipping rows whose id is not in
        /// the current page and duplicates by id; with no usable selection it falls back to the
        /// focused document, and may return an empty list.
        /// </summary>
        private List<PaperlessDocument> GetSelectedDocuments()
        {
            var docs = new List<PaperlessDocument>();
            int[] rows = m_gridView.GetSelectedRows();
            foreach (int rowHandle in rows)
            {
                object idVal = m_gridView.GetRowCellValue(rowHandle, "__Id");
                if (idVal == null) continue;
                if (!int.TryParse(idVal.ToString(), out int docId)) continue;

                PaperlessDocument doc = m_documents.FirstOrDefault(d => d.Id == docId);
                if (doc != null && !docs.Any(d => d.Id == doc.Id))
                    docs.Add(doc);
            }

            if (docs.Count == 0)
            {
                PaperlessDocument focused = GetFocusedDocument();
                if (focused != null)
                    docs.Add(focused);
            }

            return docs;
        }

        private async Task ShowExportDialogAsync()
        {
            var selected = GetSelectedDocuments();
            int selectedCount = selected.Count;
            // Prefers the server's total hit count so the dialog can offer the whole filtered
            // view, not only the visible page; falls back to the page size when the total is zero.
            int viewCount = (m_lastResult != null && m_lastResult.Count > 0)
                ? m_lastResult.Count
                : m_documents.Count;

            using (var dlg = new FormNgxExport(selectedCount, viewCount))
            {
                if (dlg.ShowDialog(this) != System.Windows.Forms.DialogResult.OK)
                    return;

                // "Whole view" re-runs the query across all pages, while a selection only covers
                // documents on the current page.
                List<PaperlessDocument> toExport = dlg.ExportSelectedItems
                    ? selected
                    : await LoadAllCurrentViewDocumentsAsync();

                // Covers both an empty selection and a query that returns nothing.
                if (toExport.Count == 0)
                {
                    XtraMessageBox.Show(this, Translator.T("Keine Dokumente für den Export vorhanden."), "PaperlessNGX");
                    return;
                }

                await ExportDocumentsAsync(toExport, dlg.ExportToZip, dlg.TargetPath);
            }
        }

        /// <summary>
        /// Re-runs the current filters from the first page and follows HasNext until the last page,
        /// keeping only documents that have an id.
        /// </summary>
        private async Task<List<PaperlessDocument>> LoadAllCurrentViewDocumentsAsync()
        {
            var ret = new List<PaperlessDocument>();
            if (m_client == null)
                return ret;

            PaperlessQuery query = BuildQuery();
            PaperlessDocumentResults result = await m_client.Query(query);
            while (result != null)
            {
                if (result.Results != null)
                    ret.AddRange(result.Results.Where(d => d != null && d.Id.HasValue));

                if (!result.HasNext)
                    break;

                result = await m_client.NextResults<PaperlessDocumentResults>(result);
            }

            return ret;
        }

        /// <summary>
        /// Downloads each document into targetPath, or with zip into a fresh temporary folder that
        /// is then packed into the file targetPath and removed afterwards.
        /// </summary>
        private async Task ExportDocumentsAsync(List<PaperlessDocument> docs, bool zip, string targetPath)
        {
            var oldCursor = System.Windows.Forms.Cursor.Current;
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            string tempDir = null;
            try
            {
                string exportDir = targetPath;
                if (zip)
                {
                    // A new GUID folder per export keeps concurrent or earlier exports from mixing
                    // files into the same archive.
                    tempDir = Path.Combine(Path.GetTempPath(), "ECMCommander", "NgxExport", Guid.NewGuid().ToString("N"));
                    exportDir = tempDir;
                }

                if (!Directory.Exists(exportDir))
                    Directory.CreateDirectory(exportDir);

                // The running index is a file-name prefix that keeps names unique and in list
                // order even when titles repeat.
                int index = 0;
                foreach (PaperlessDocument doc in docs.Where(d => d != null && d.Id.HasValue))
                {
                    index++;
                    string fileName = BuildExportFileName(doc, index);
                    await m_client.Download(doc.Id.Value.ToString(), exportDir, fileName, true);
                }

                if (zip)
                {
                    // Any existing archive at the target is deleted first, because
                    // ZipFile.CreateFromDirectory does not overwrite.
                    if (File.Exists(targetPath))
                        File.Delete(targetPath);

                    // includeBaseDirectory false puts the files at the archive root rather than
                    // inside the temporary folder's name.
                    ZipFile.CreateFromDirectory(exportDir, targetPath, CompressionLevel.Optimal, false);
                }

                XtraMessageBox.Show(this,
                    string.Format(Translator.T("{0} Dokument(e) exportiert."), docs.Count),
                    "PaperlessNGX",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show(this,
                    Translator.T("Fehler beim Export: ") + ex.Message,
                    "PaperlessNGX",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Error);
            }
            finally
            {
                // Runs on success and on failure, so the cursor is restored and the temporary
                // folder removed either way; a failed cleanup is swallowed so it cannot hide the
                // export result.
                System.Windows.Forms.Cursor.Current = oldCursor;
                if (!string.IsNullOrEmpty(tempDir) && Directory.Exists(tempDir))
                {
                    try { Directory.Delete(tempDir, true); }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Builds "index_id_title.ext" with a four-digit index. Title falls back to the original
        /// file name without extension, then to "Document"; a missing extension becomes ".bin".
        /// E.g. index 3, id 42, title "A/B", extension ".pdf" gives "0003_42_A_B.pdf".
        /// </summary>
        private static string BuildExportFileName(PaperlessDocument doc, int index)
        {
            string title = !string.IsNullOrWhiteSpace(doc.Title)
                ? doc.Title
                : (!string.IsNullOrWhiteSpace(doc.OriginalFileName) ? Path.GetFileNameWithoutExtension(doc.OriginalFileName) : "Document");
            string ext = doc.GetExtension();
            if (string.IsNullOrEmpty(ext))
                ext = ".bin";

            string safeTitle = MakeSafeFileName(title);
            return $"{index:0000}_{doc.Id.GetValueOrDefault()}_{safeTitle}{ext}";
        }

        /// <summary>
        /// Replaces every character the platform forbids in file names with an underscore, trims,
        /// and caps the length at 120 characters; an input that ends up blank becomes "Document".
        /// </summary>
        private static string MakeSafeFileName(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return "Document";

            char[] invalid = Path.GetInvalidFileNameChars();
            string clean = new string(value.Select(ch => invalid.Contains(ch) ? '_' : ch).ToArray()).Trim();
            if (clean.Length > 120)
                clean = clean.Substring(0, 120);
            return string.IsNullOrWhiteSpace(clean) ? "Document" : clean;
        }

        // ── Keywording context ────────────────────────────────────────────────
        public PaperlessClient Client { get { return m_client; } }

        /// <summary>
        /// Called by the keywording form after a document changed: the updated object replaces its
        /// entry in the page by id, then the grid is rebuilt.
        /// </summary>
        public void RefreshDocument(PaperlessDocument document)
        {
            if (document == null || !document.Id.HasValue)
                return;

            int index = m_documents.FindIndex(d => d.Id == document.Id);
            if (index >= 0)
                m_documents[index] = document;

            int docId = document.Id.Value;
            BindGrid();
            // BindGrid replaces the data source, so the document is focused and selected again by
            // id afterwards.
            FocusDocument(docId);
        }

        /// <summary>
        /// Moves focus to the row after the given document and returns its document; returns null
        /// at the last row. If the document is not in the grid, it steps from the currently focused
        /// row instead.
        /// </summary>
        public PaperlessDocument SelectNext(PaperlessDocument currentDocument)
        {
            if (currentDocument == null || !currentDocument.Id.HasValue)
                return null;

            int rowHandle = FindRowHandleByDocumentId(currentDocument.Id.Value);
            if (rowHandle < 0)
                rowHandle = m_gridView.FocusedRowHandle;

            int nextHandle = rowHandle + 1;
            if (nextHandle >= m_gridView.RowCount)
                return null;

            // SelectRow adds to the existing selection; only the focus is moved exclusively.
            m_gridView.FocusedRowHandle = nextHandle;
            m_gridView.SelectRow(nextHandle);
            return GetFocusedDocument();
        }

        /// <summary>
        /// Focuses the row with the given id and makes it the only selected row; does nothing if
        /// the id is not shown.
        /// </summary>
        private void FocusDocument(int docId)
        {
            int rowHandle = FindRowHandleByDocumentId(docId);
            if (rowHandle < 0)
                return;

            m_gridView.FocusedRowHandle = rowHandle;
            m_gridView.ClearSelection();
            m_gridView.SelectRow(rowHandle);
        }

        /// <summary>
        /// Linear scan over the grid's row handles, 0 to RowCount - 1, reading the hidden id
        /// column; returns -1 when absent.
        /// </summary>
        private int FindRowHandleByDocumentId(int docId)
        {
            for (int rowHandle = 0; rowHandle < m_gridView.RowCount; rowHandle++)
            {
                object idVal = m_gridView.GetRowCellValue(rowHandle, "__Id");
                if (idVal != null && int.TryParse(idVal.ToString(), out int id) && id == docId)
                    return rowHandle;
            }
            return -1;
        }

        /// <summary>
        /// Turns custom field text into a decimal or DBNull. Invariant parsing is tried first, e.g.
        /// "12.50" gives 12.50. Failing that, the last '.' or ',' is taken as the decimal mark and
        /// the other character is removed, e.g. "1.234,56" becomes "1234.56", i.e. 1234.56. The
        /// current culture is the last attempt.
        /// </summary>
        private static object ParseDecimalFallback(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return DBNull.Value;

            // NumberStyles.Float has no thousands separator, so a value containing ',' fails here
            // and moves on to the normalizing step.
            if (decimal.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out decimal parsed))
                return parsed;

            // Treat the last '.' or ',' as the decimal separator and drop the other one
            string trimmed = value.Trim();
            int sepIndex = Math.Max(trimmed.LastIndexOf('.'), trimmed.LastIndexOf(','));
            if (sepIndex >= 0)
            {
                char decimalSep = trimmed[sepIndex];
                char groupSep = decimalSep == '.' ? ',' : '.';
                string normalized = trimmed.Replace(groupSep.ToString(), "").Replace(decimalSep, '.');
                if (decimal.TryParse(normalized, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out parsed))
                    return parsed;
            }

            if (decimal.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CurrentCulture, out parsed))
                return parsed;
            return DBNull.Value;
        }

        // ── IExplorer stubs ───────────────────────────────────────────────────
        public string FileName { get { return null; } }

        // ── Drag & Drop ───────────────────────────────────────────────────────
        private void Grid_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
        {
            // Only file drops are accepted, and only as a copy.
            e.Effect = e.Data.GetDataPresent(System.Windows.Forms.DataFormats.FileDrop)
                ? System.Windows.Forms.DragDropEffects.Copy
                : System.Windows.Forms.DragDropEffects.None;
        }

        /// <summary>
        /// async void because it is an event handler; UploadFilesAsync shows its own result, and
        /// the drop completes before the upload finishes.
        /// </summary>
        private async void Grid_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(System.Windows.Forms.DataFormats.FileDrop)) return;

            string[] files = (string[])e.Data.GetData(System.Windows.Forms.DataFormats.FileDrop);

            object selItem = m_cmbDocType.SelectedItem;
            // The "all documents" entry is a string, so the cast gives null and the files upload
            // without a document type.
            PaperlessDocumentType pdt = selItem as PaperlessDocumentType;
            string docTypeName = pdt != null ? pdt.Name : null;

            await UploadFilesAsync(files, docTypeName);
        }

        // ── Double-click ──────────────────────────────────────────────────────
        private void GridView_DoubleClick(object sender, EventArgs e)
        {
            var doc = GetFocusedDocument();
            if (doc != null)
                DocumentOpenRequested?.Invoke(this, doc);
        }

        /// <summary>
        /// Applies the initial filters (doc-type id and tag name) to the search combos
        /// after both have been populated.
        /// </summary>
        private void ApplyInitialFilters()
        {
            // Runs after the combos are filled and before the first query; each preset selection
            // is wrapped in m_suppressFilter so it does not start a query of its own.
            if (!string.IsNullOrEmpty(InitialDocumentTypeId))
            {
                // InitialDocumentTypeId is a numeric id string; find the matching PaperlessDocumentType item
                if (int.TryParse(InitialDocumentTypeId, out int dtId))
                {
                    for (int i = 0; i < m_cmbDocType.Properties.Items.Count; i++)
                    {
                        // Document types are matched by numeric id, while tags below are matched
                        // by name ignoring case; a value with no match leaves the combo on its
                        // blank or "all" entry.
                        if (m_cmbDocType.Properties.Items[i] is PaperlessDocumentType pdt && pdt.Id == dtId)
                        {
                            m_suppressFilter = true;
                            m_cmbDocType.SelectedIndex = i;
                            m_suppressFilter = false;
                            break;
                        }
                    }
                }
            }

            if (!string.IsNullOrEmpty(InitialTagName))
            {
                for (int i = 0; i < m_cmbTag.Properties.Items.Count; i++)
                {
                    if (string.Equals(m_cmbTag.Properties.Items[i] as string, InitialTagName, StringComparison.OrdinalIgnoreCase))
                    {
                        m_suppressFilter = true;
                        m_cmbTag.SelectedIndex = i;
                        m_suppressFilter = false;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Uploads each existing file with its name without extension as title and the given
        /// document type name, counts successes and failures, shows one summary and then reloads
        /// the list.
        /// </summary>
        private async Task UploadFilesAsync(string[] files, string docTypeName)
        {
            if (m_client == null || files == null || files.Length == 0) return;

            int success = 0;
            int failed  = 0;

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            try
            {
                foreach (string file in files)
                {
                    // Paths that are no longer files are skipped and counted neither as success
                    // nor failure.
                    if (!File.Exists(file))
                    {
                        continue;
                    }

                    // Each file has its own try, so one failing upload does not stop the rest.
                    try
                    {
                        await m_client.StoreDocument(file, null, Path.GetFileNameWithoutExtension(file), docTypeName, null, null);
                        success++;
                    }
                    catch
                    {
                        failed++;
                    }
                }
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }

            XtraMessageBox.Show(this,
                string.Format(Translator.T("{0} Dokument(e) erfolgreich hochgeladen"), success) +
                (failed > 0 ? ", " + string.Format(Translator.T("{0} fehlgeschlagen."), failed) : "."),
                "PaperlessNGX - Import");

            // Re-querying shows the new uploads if they match the current filters.
            await ApplyFiltersAsync();
        }

        public void Delete() { }
        public void NewFolder() { }
        public bool SupportsAction(ExplorerActions action) { return false; }
        public ExplorerActions SupportedActions { get { return ExplorerActions.None; } }
        /// <summary>
        /// Counts the documents of the current page only, not the server's total.
        /// </summary>
        public int RowCount { get { return m_documents.Count; } }

        // ──────────────────────────────────────────────────────────────────────
        // Column chooser
        // ──────────────────────────────────────────────────────────────────────

        private void BtnColumns_Click(object sender, EventArgs e)
        {
            // The custom field names come from the client, so the chooser needs a connection.
            if (m_client == null) return;

            // Build full available field list: built-ins + custom field definitions
            var available = new List<string>(BuiltInColumns);
            if (m_client.CustomFields != null)
                foreach (var cf in m_client.CustomFields.Results)
                    available.Add(cf.Name);

            var current = GetActiveColumnNames();

            using (var dlg = new FormNgxColumnPicker(available, current))
            {
                if (dlg.ShowDialog(this) != System.Windows.Forms.DialogResult.OK) return;
                List<string> newCols = dlg.SelectedColumns;
                // An empty choice falls back to the same four default columns as
                // GetActiveColumnNames.
                if (newCols.Count == 0)
                    newCols = new List<string> { "Title", "DocumentType", "Tags", "Created" };

                // Saving before rebuilding means GetActiveColumnNames, called inside BindGrid,
                // already returns the new columns; BindGrid reuses the loaded page without
                // querying again.
                SaveListDefinition(newCols);
                RebuildColumns(newCols);
                BindGrid();
            }
        }

        // ──────────────────────────────────────────────────────────────────────
        // List definition persistence & linking
        // ──────────────────────────────────────────────────────────────────────

        /// <summary>
        /// Returns the saved NgxListDefinition that matches the currently bound
        /// folder (doc-type or tag). If none is saved yet and persist==true, a new
        /// one is created and added to Settings.NgxListDefinitions (but not saved to disk).
        /// </summary>
        private NgxListDefinition FindOrCreateListDefinition(bool persist)
        {
            // Without Settings there is nowhere to look up or keep definitions, so callers get
            // null.
            if (Settings == null) return null;

            // Build identity key from profile + bound folder
            var key = OpenConnectionRegistry.GetProfileKey(m_profile);
            // Key is the profile key plus either ":dt:" and the type id or ":tag:" and the tag
            // name, with the document type taking precedence; e.g. profile key K and type id 7
            // give "K:dt:7". With neither set the profile key alone identifies the unfiltered
            // view.
            if (!string.IsNullOrEmpty(InitialDocumentTypeId))
                key += ":dt:" + InitialDocumentTypeId;
            else if (!string.IsNullOrEmpty(InitialTagName))
                key += ":tag:" + InitialTagName;

            var existing = Settings.NgxListDefinitions.FirstOrDefault(d => d.Id == key);
            if (existing != null) return existing;

            if (!persist) return null;

            // A new definition starts with the first four built-in columns; the caller overwrites
            // them with the chosen set.
            var def = new NgxListDefinition
            {
                Id               = key,
                Name             = BuildDefinitionName(),
                BoundFolderIds   = BuildBoundFolderIds(),
                ColumnFieldNames = new List<string>(BuiltInColumns.Take(4))
            };
            Settings.NgxListDefinitions.Add(def);
            return def;
        }

        /// <summary>
        /// Chooses the definition to update: the active one, else a matching or newly added one in
        /// Settings, else a new definition assigned to ActiveListDefinition. The columns are
        /// written to it, Settings is saved when present, and the host form is told to refresh.
        /// </summary>
        private void SaveListDefinition(List<string> columnNames)
        {
            // The displayed list takes the columns; without settings they are kept for this view only.
            var def = ActiveListDefinition ?? FindOrCreateListDefinition(persist: true) ?? (ActiveListDefinition = new NgxListDefinition());
            def.ColumnFieldNames = columnNames;
            Settings?.Save();
            NotifyListDefinitionsChanged();
        }

        private string BuildDefinitionName()
        {
            // The profile name is preferred; the server URL stands in when the profile has none.
            string baseName = string.IsNullOrEmpty(m_profile.ProfileName)
                ? m_profile.IndexServerURL
                : m_profile.ProfileName;
            // A document type id that cannot be parsed or found adds no suffix and falls through
            // to the tag check.
            if (!string.IsNullOrEmpty(InitialDocumentTypeId) && m_client?.DocumentTypes != null)
            {
                if (int.TryParse(InitialDocumentTypeId, out int dtId))
                {
                    var dt = m_client.DocumentTypes.Results.FirstOrDefault(d => d.Id == dtId);
                    if (dt != null) return baseName + " – " + dt.Name;
                }
            }
            if (!string.IsNullOrEmpty(InitialTagName))
                return baseName + " – " + InitialTagName;
            return baseName;
        }

        /// <summary>
        /// Records the bound folder as "docType:&lt;id&gt;" or "tag:&lt;name&gt;", with the
        /// document type taking precedence like the definition key; the unfiltered view gets an
        /// empty list.
        /// </summary>
        private List<string> BuildBoundFolderIds()
        {
            if (!string.IsNullOrEmpty(InitialDocumentTypeId))
                return new List<string> { "docType:" + InitialDocumentTypeId };
            if (!string.IsNullOrEmpty(InitialTagName))
                return new List<string> { "tag:" + InitialTagName };
            return new List<string>();
        }

        private void NotifyListDefinitionsChanged()
        {
            var form = this.FindForm();
            // Only a FormCommander host has a list-view combo to refresh; in any other host the
            // notification is skipped.
            if (form is Forms.FormCommander commander)
                commander.RefreshListViewCombo();
        }
    }
}
