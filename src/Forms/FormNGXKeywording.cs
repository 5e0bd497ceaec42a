/*
 * Provides one keywording window that edits the title, document type, tags and custom fields of
 * either a local postbox file or a document already stored in Paperless NGX. LoadEntry and
 * LoadDocument reset the controls and raise m_loading so change events cannot mark the form dirty.
 * They then start an async load that fetches tag, type and field definitions through
 * EnsureMetadataAsync and fills the controls from a .kwpb file or from the server document.
 * Whether m_currentDocument is set decides the save path: entries are written to the .kwpb file,
 * server documents get a patch, and the auto-store button uploads the file and deletes the entry.
 * Optional AI assistance extracts or OCRs the file text on a worker thread and merges the returned
 * fields only into empty slots. The window is reused through GetInstance, and its Close button
 * only hides it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraEditors.Repository;
using ECMCommander.Configuration;
using ECMCommander.Helpers;
using ECMCommander.Interfaces;
using Belveza.ECM.PaperlessNGX;

namespace ECMCommander.Forms
{
    /// <summary>
    /// Keywording tool window for a Paperless NGX connection.
    /// Singleton pattern: use GetInstance() / RefreshOpen() from the caller.
    /// </summary>
    public class FormNGXKeywording : XtraForm
    {
        // ------------------------------------------------------------------ //
        //  Singleton
        // ------------------------------------------------------------------ //
        private static FormNGXKeywording m_singleton;

        /// <summary>
        /// Shared client for metadata and document calls. In entry mode it is built on first use
        /// from the active connection profile; in document mode LoadDocument replaces it with the
        /// caller's client.
        /// </summary>
        private PaperlessClient m_ngxClient;
        /// <summary>
        /// True once the client's definitions have been loaded and pushed into the combos.
        /// LoadDocument clears it because the caller may hand in a different client.
        /// </summary>
        private bool m_metadataLoaded;

        /// <summary>
        /// Wraps an AIEndpoint so the endpoint combo can show it. The combo displays ToString,
        /// which prefers the caption, then the type plus " - " plus the URL, then the type alone.
        /// </summary>
        private sealed class AIEndpointComboItem
        {
            public AIEndpoint Endpoint { get; set; }

            public override string ToString()
            {
                if (!string.IsNullOrWhiteSpace(Endpoint?.Caption))
                    return Endpoint.Caption;
                if (!string.IsNullOrWhiteSpace(Endpoint?.AIEndpointURL))
                    return Endpoint.Type.ToString() + " - " + Endpoint.AIEndpointURL;
                return Endpoint?.Type.ToString() ?? string.Empty;
            }
        }

        /// <summary>
        /// Returns the singleton instance, creating it if needed.
        /// </summary>
        public static FormNGXKeywording GetInstance()
        {
            // Creates a new window when none exists or the previous one was disposed. A hidden
            // window is returned as it is, keeping its loaded entry and edits.
            if (m_singleton == null || m_singleton.IsDisposed)
                m_singleton = new FormNGXKeywording();
            return m_singleton;
        }

        /// <summary>
        /// Refreshes form content if the form is open; no-op otherwise.
        /// Call this instead of LoadEntry directly so the caller doesn’t need an open-check.
        /// </summary>
        public static void RefreshOpen(IPostboxEntry entry)
        {
            // Only a visible window is reloaded, so a hidden or never-created window ignores
            // selection changes until the caller shows it and loads an entry.
            if (m_singleton != null && !m_singleton.IsDisposed && m_singleton.Visible)
                m_singleton.LoadEntry(entry);
        }

        protected override void OnClosed(EventArgs e)
        {
            // The static reference is cleared only while it still points to this instance, so a
            // newer window is not dropped when an older one closes later.
            base.OnClosed(e);
            if (m_singleton == this)
                m_singleton = null;
        }

        // ------------------------------------------------------------------ //
        //  UI controls
        // ------------------------------------------------------------------ //
        private LabelControl      m_lblFileName;
        private TextEdit          m_txtTitle;
        private ComboBoxEdit      m_cmbDocType;
        private TokenEdit         m_tokenTags;
        private LabelControl      m_lblAIMode;
        private ComboBoxEdit      m_cmbAIMode;
        private LabelControl      m_lblAIEndpoint;
        private ComboBoxEdit      m_cmbAIEndpoint;
        private SimpleButton      m_btnAI;
        private LabelControl      m_lblStatus;

        private GridControl       m_gridCustom;
        private GridView          m_gridView;
        private GridColumn        m_colFieldName;
        private GridColumn        m_colValue;

        private SimpleButton      m_btnSave;
        private SimpleButton      m_btnSaveNext;
        private SimpleButton      m_btnAutoStore;
        private SimpleButton      m_btnClose;

        // Repository items for custom field value editing
        private RepositoryItemDateEdit   m_riDate;
        private RepositoryItemSpinEdit   m_riSpin;
        private RepositoryItemComboBox   m_riFieldName;
        /// <summary>
        /// Select-type editors keyed by custom field definition id, built on first use by
        /// GetOrBuildSelectRepo.
        /// </summary>
        private readonly Dictionary<int, RepositoryItemComboBox> m_selectRepos
            = new Dictionary<int, RepositoryItemComboBox>();
        /// <summary>
        /// Maps document type names shown in the combo back to their NGX ids, ignoring case.
        /// PopulateDocTypeCombo fills it, and every save path reads the numeric id from it.
        /// </summary>
        private readonly Dictionary<string, int> m_docTypeNameToId
            = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        // ------------------------------------------------------------------ //
        //  State
        // ------------------------------------------------------------------ //
        private DataTable    m_customTable;
        /// <summary>
        /// Path of the postbox file in entry mode, or the document id as invariant text in document
        /// mode. IsCurrentFile and GetEffectiveTitle both read it.
        /// </summary>
        private string       m_fileName;
        /// <summary>
        /// LoadEntry and LoadDocument each set one of these two fields and clear the other. A
        /// non-null m_currentDocument switches Save and Save &amp; Next to the server patch path.
        /// </summary>
        private IPostboxEntry m_currentEntry;
        /// <summary>
        /// Supplied by the document browser in document mode. It is used to advance to the next
        /// document and to refresh the browser after a save.
        /// </summary>
        private INGXKeywordingFolderContext m_folderContext;
        private PaperlessDocument m_currentDocument;
        /// <summary>
        /// Held true while a load fills the controls. SetDirty ignores the change events that the
        /// filling raises, and the automatic AI trigger stays quiet.
        /// </summary>
        private bool m_loading;
        private bool m_dirty;
        /// <summary>
        /// Set for the duration of RunAIAssistanceAsync. It disables the AI button and stops the
        /// automatic trigger from starting a second run.
        /// </summary>
        private bool m_aiRunning;
        /// <summary>
        /// Set by the endpoint combo's SelectedIndexChanged handler. When true, a rebuilt endpoint
        /// list tries to keep the earlier selection instead of falling back to the first item.
        /// </summary>
        private bool m_aiEndpointManuallySelected;

        // ------------------------------------------------------------------ //
        //  Constructor
        // ------------------------------------------------------------------ //
        public FormNGXKeywording()
        {
            // Builds every control before any load method runs, because the load paths expect the
            // controls and m_customTable to exist.
            BuildUI();
        }

        // ------------------------------------------------------------------ //
        //  Public entry point
        // ------------------------------------------------------------------ //
        public void LoadEntry(IPostboxEntry entry)
        {
            // Every step before LoadEntryAsync runs synchronously with m_loading set, so resetting
            // the controls cannot leave the form dirty. The async load ends by clearing m_loading
            // on both success and failure.
            if (entry == null) return;
            m_loading = true;
            // Clearing the document-mode fields makes Save use the .kwpb path for this entry.
            m_folderContext = null;
            m_currentDocument = null;
            m_currentEntry = entry;
            m_fileName     = entry.FileName;

            m_lblFileName.Text = Path.GetFileName(m_fileName);
            Text = "NGX Keywording – " + m_lblFileName.Text;
            SetFolderMode(false);

            // Reset form
            m_txtTitle.Text         = string.Empty;
            m_cmbDocType.EditValue  = null;
            m_tokenTags.EditValue   = null;
            m_customTable.Rows.Clear();
            SetDirty(false);

            // The returned task is not awaited, so LoadEntry returns at once. LoadEntryAsync
            // reports its own errors through the status label.
            LoadEntryAsync(entry.FileName);
        }

        /// <summary>
        /// Document mode edits an NGX document in place instead of a local file. m_fileName becomes
        /// the id text, e.g. id 42 gives "42", which GetEffectiveTitle falls back to when the title
        /// box is empty.
        /// </summary>
        public void LoadDocument(PaperlessClient client, PaperlessDocument document, INGXKeywordingFolderContext folderContext)
        {
            if (client == null || document == null) return;
            m_loading = true;
            m_ngxClient = client;
            // Forcing a metadata reload makes the definitions come from the client just handed in.
            m_metadataLoaded = false;
            m_folderContext = folderContext;
            m_currentDocument = document;
            m_currentEntry = null;
            m_fileName = document.Id?.ToString(System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;

            // The caption prefers the title, then the original file name, then the archived file
            // name, then the id text.
            m_lblFileName.Text = document.Title ?? document.OriginalFileName ?? document.ArchivedFileName ?? m_fileName;
            Text = "NGX Keywording – " + m_lblFileName.Text;
            SetFolderMode(true);

            m_txtTitle.Text        = string.Empty;
            m_cmbDocType.EditValue = null;
            m_tokenTags.EditValue  = null;
            m_customTable.Rows.Clear();
            SetDirty(false);

            LoadDocumentAsync(document);
        }

        /// <summary>
        /// Continues an entry load once metadata is ready. It fills the controls from the .kwpb
        /// file, then clears m_loading before SetDirty(false), so the filling cannot count as an
        /// edit.
        /// </summary>
        private async Task LoadEntryAsync(string fileName)
        {
            try
            {
                await EnsureMetadataAsync();
                // The user may have moved to another file while metadata loaded. The check
                // compares paths ignoring case and drops this outdated load, so it cannot
                // overwrite the newer one.
                if (!IsCurrentFile(fileName))
                    return;

                // The InvokeRequired branches put control updates on the form's thread when the
                // continuation resumes on another thread.
                if (InvokeRequired)
                    Invoke(new Action(() => PopulateFromKwpb(fileName)));
                else
                    PopulateFromKwpb(fileName);
                if (InvokeRequired)
                    Invoke(new Action(() => { m_loading = false; SetDirty(false); }));
                else
                {
                    m_loading = false;
                    SetDirty(false);
                }
            }
            catch (Exception ex)
            {
                // On failure m_loading is cleared so later edits can mark the form dirty again.
                // The message goes to the status label.
                m_loading = false;
                SetStatus("Error loading NGX metadata: " + ex.Message);
            }
        }

        /// <summary>
        /// Loads tag, document type and custom field definitions once per client. With no client
        /// and no active profile it only sets a status message and returns without setting
        /// m_metadataLoaded, so callers continue with a null client and the next call tries again.
        /// </summary>
        private async Task EnsureMetadataAsync()
        {
            if (m_metadataLoaded)
                return;

            if (m_ngxClient == null)
                m_ngxClient = CreateClient();

            if (m_ngxClient == null)
            {
                SetStatus("No active NGX profile.");
                return;
            }

            SetStatus("Loading NGX metadata…");
            // m_metadataLoaded is set only after this await succeeds. An exception leaves it false
            // and passes to the caller's catch block.
            await m_ngxClient.EnsureLoadedAsync();
            m_metadataLoaded = true;
            if (InvokeRequired)
                Invoke(new Action(PopulateMetadataUI));
            else
                PopulateMetadataUI();
            SetStatus(string.Empty);
        }

        /// <summary>
        /// Continues a document load. After metadata is ready it fetches the document again by id,
        /// so the form shows the server's current values rather than the copy passed in by the
        /// browser.
        /// </summary>
        private async Task LoadDocumentAsync(PaperlessDocument document)
        {
            try
            {
                await EnsureMetadataAsync();
                // The reference comparison drops this load if LoadDocument was called for another
                // document while metadata loaded.
                if (!ReferenceEquals(m_currentDocument, document))
                    return;

                if (document.Id.HasValue)
                    document = await m_ngxClient.GetDocument(document.Id.Value);

                // The stored document is replaced only when the fetched one has the same id as the
                // one still current, so a late result for a previous document does not become
                // m_currentDocument.
                if (m_currentDocument != null && document != null && document.Id == m_currentDocument.Id)
                    m_currentDocument = document;

                if (InvokeRequired)
                    Invoke(new Action(() => PopulateFromDocument(document)));
                else
                    PopulateFromDocument(document);
                if (InvokeRequired)
                    Invoke(new Action(() => { m_loading = false; SetDirty(false); }));
                else
                {
                    m_loading = false;
                    SetDirty(false);
                }
            }
            catch (Exception ex)
            {
                m_loading = false;
                SetStatus("Error loading NGX keywording: " + ex.Message);
            }
        }

        /// <summary>
        /// Prefers the registry's active profile over the single configured profile. A token, when
        /// present, is used instead of user name and password. Returns null only when neither
        /// profile exists.
        /// </summary>
        private PaperlessClient CreateClient()
        {
            var profile = Program.ConnectionRegistry?.ActiveProfile ?? Program.ConnectionProfile;
            if (profile == null) return null;

            return !string.IsNullOrEmpty(profile.Token)
                ? new PaperlessClient(profile.IndexServerURL, profile.Token)
                : new PaperlessClient(profile.IndexServerURL, profile.UserName, profile.PasswordDecrypted);
        }

        // ------------------------------------------------------------------ //
        //  Populate combo / token / field-name from NGX API
        // ------------------------------------------------------------------ //
        private void PopulateMetadataUI()
        {
            // Each call rebuilds one editor's choices from the loaded definitions and returns
            // early when its list is missing, so a partial response fills what it can.
            PopulateDocTypeCombo();
            PopulateTagTokens();
            PopulateFieldNameRepo();
            PopulateAIEndpointCombo();
        }

        /// <summary>
        /// Rebuilds the endpoint list from configuration every time metadata loads. The selection
        /// falls back to the first item unless the manual-selection flag is set and the earlier
        /// endpoint is still present, matched by reference or by URL ignoring case.
        /// </summary>
        private void PopulateAIEndpointCombo()
        {
            if (m_cmbAIEndpoint == null) return;
            AIEndpoint previous = GetSelectedAIEndpoint();
            // BeginUpdate and EndUpdate batch the item changes. The finally block ends the update
            // even if reading the configuration throws.
            m_cmbAIEndpoint.Properties.Items.BeginUpdate();
            try
            {
                m_cmbAIEndpoint.Properties.Items.Clear();
                foreach (AIEndpoint endpoint in GetAvailableAIEndpoints())
                    m_cmbAIEndpoint.Properties.Items.Add(new AIEndpointComboItem { Endpoint = endpoint });
            }
            finally
            {
                m_cmbAIEndpoint.Properties.Items.EndUpdate();
            }

            if (m_cmbAIEndpoint.Properties.Items.Count == 0)
                return;

            if (m_aiEndpointManuallySelected && previous != null)
            {
                foreach (object item in m_cmbAIEndpoint.Properties.Items)
                {
                    AIEndpoint candidate = (item as AIEndpointComboItem)?.Endpoint;
                    if (ReferenceEquals(candidate, previous)
                        || string.Equals(candidate?.AIEndpointURL, previous.AIEndpointURL, StringComparison.OrdinalIgnoreCase))
                    {
                        m_cmbAIEndpoint.SelectedItem = item;
                        return;
                    }
                }
            }

            m_cmbAIEndpoint.SelectedIndex = 0;
        }

        /// <summary>
        /// Yields the configured endpoints that are enabled and have a URL, in configuration order.
        /// It then always yields a local inference endpoint, so the sequence is never empty and the
        /// local entry is always last.
        /// </summary>
        private static IEnumerable<AIEndpoint> GetAvailableAIEndpoints()
        {
            ECMCommanderConfig cfg = Program.Config;
            if (cfg?.AIEndPoints != null)
            {
                foreach (AIEndpoint endpoint in cfg.AIEndPoints)
                {
                    if (endpoint != null
                        && endpoint.Enabled
                        && !string.IsNullOrWhiteSpace(endpoint.AIEndpointURL))
                    {
                        yield return endpoint;
                    }
                }
            }

            // The local entry's URL is read from AIKeywordingClient.GetInferenceBaseUrl on each
            // enumeration.
            yield return new AIEndpoint
            {
                Caption = "Local inference",
                Type = AIEndpointType.Local,
                AIEndpointURL = AIKeywordingClient.GetInferenceBaseUrl()
            };
        }

        /// <summary>
        /// Rebuilds the type list with an empty first item so the user can clear the selection. A
        /// type without an id still appears but gets no map entry, so choosing it saves no document
        /// type. If two names match ignoring case, the later id wins in the map.
        /// </summary>
        private void PopulateDocTypeCombo()
        {
            if (m_ngxClient?.DocumentTypes?.Results == null) return;
            m_cmbDocType.Properties.Items.BeginUpdate();
            try
            {
                m_cmbDocType.Properties.Items.Clear();
                m_cmbDocType.Properties.Items.Add(string.Empty);
                m_docTypeNameToId.Clear();
                foreach (var dt in m_ngxClient.DocumentTypes.Results)
                {
                    m_cmbDocType.Properties.Items.Add(dt.Name);
                    if (dt.Id.HasValue)
                        m_docTypeNameToId[dt.Name] = dt.Id.Value;
                }
            }
            finally
            {
                m_cmbDocType.Properties.Items.EndUpdate();
            }
        }

        /// <summary>
        /// Each tag becomes a token whose description is the tag name and whose value is the id as
        /// text, e.g. tag "Invoice" with id 7 gives value "7". Tags without an id are left out.
        /// CollectTagIds reads these values back as ids.
        /// </summary>
        private void PopulateTagTokens()
        {
            if (m_ngxClient?.Tags?.Results == null) return;
            m_tokenTags.Properties.Tokens.Clear();
            foreach (var tag in m_ngxClient.Tags.Results)
                if (tag.Id.HasValue) m_tokenTags.Properties.Tokens.Add(new TokenEditToken(tag.Name, tag.Id.Value.ToString()));
        }

        /// <summary>
        /// Fills the dropdown of the grid's first column with the custom field names. m_riFieldName
        /// is null only before BuildUI has created it.
        /// </summary>
        private void PopulateFieldNameRepo()
        {
            if (m_riFieldName == null || m_ngxClient?.CustomFields?.Results == null) return;
            m_riFieldName.Items.Clear();
            foreach (var cf in m_ngxClient.CustomFields.Results)
                m_riFieldName.Items.Add(cf.Name);
        }

        // ------------------------------------------------------------------ //
        //  Restore saved metadata from .kwpb
        // ------------------------------------------------------------------ //
        private void PopulateFromKwpb(string fileName)
        {
            // Checked again because this call can run after another entry was loaded.
            if (!IsCurrentFile(fileName))
                return;

            // Metadata is kept in a file whose name is the full file path with .kwpb appended. If
            // that file is missing, the reset controls stay empty.
            string kwpbPath = fileName + ".kwpb";
            if (!File.Exists(kwpbPath)) return;

            try
            {
                var bag = KeywordingPropertyBag.FromFile(kwpbPath);
                foreach (var p in bag.Properties)
                {
                    string propName  = p.Name ?? string.Empty;
                    string propValue = p.Value?.ToString() ?? string.Empty;

                    // Three reserved names, compared ignoring case, restore the type, the tags and
                    // the title. Every other property becomes a custom field row in file order.
                    // These rows are added while m_loading is true, so they do not mark the form
                    // dirty.
                    if      (string.Compare(propName, "__doctype__", true) == 0) RestoreDocType(propValue);
                    else if (string.Compare(propName, "__tags__",    true) == 0) RestoreTags(propValue);
                    else if (string.Compare(propName, "__title__",   true) == 0) m_txtTitle.Text = propValue;
                    else m_customTable.Rows.Add(propName, propValue);
                }
            }
            catch (Exception ex)
            {
                SetStatus("Error loading keywording data: " + ex.Message);
            }
        }

        /// <summary>
        /// Passes the stored value to LookupDocType and puts the resolved type's name in the combo.
        /// An unresolved value leaves the combo as it was reset.
        /// </summary>
        private void RestoreDocType(string storedId)
        {
            if (m_ngxClient?.DocumentTypes == null) return;
            var dt = m_ngxClient.DocumentTypes.LookupDocType(storedId, true);
            if (dt != null) m_cmbDocType.EditValue = dt.Name;
        }

        /// <summary>
        /// Turns a comma list of tag ids or names into selected tokens. For "7, Invoice,,3" the
        /// parts are "7", "Invoice" and "3". A part that resolves to a definition is matched to a
        /// token by its id text. Any other part goes through ResolveTagId and FindTagToken, which
        /// also match a token by its name.
        /// </summary>
        private void RestoreTags(string csv)
        {
            if (string.IsNullOrEmpty(csv) || m_ngxClient?.Tags == null) return;
            var selected = new List<TokenEditToken>();
            foreach (var part in csv.Split(','))
            {
                string id = part.Trim();
                if (string.IsNullOrEmpty(id))
                    continue;

                var tag = m_ngxClient.Tags.LookupDefinition(id, true);
                if (tag?.Id != null)
                {
                    var tagToken = FindTagToken(tag.Id.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    if (tagToken != null)
                        selected.Add(tagToken);
                    continue;
                }

                string resolvedId = ResolveTagId(id);
                if (!string.IsNullOrEmpty(resolvedId))
                {
                    var resolvedToken = FindTagToken(resolvedId);
                    if (resolvedToken != null)
                        selected.Add(resolvedToken);
                }
            }

            try
            {
                m_tokenTags.EditValue = null;
                // Distinct drops a token found twice. If selecting the token object throws, its
                // value is tried instead, and a token that fails both ways is skipped so the rest
                // still load.
                foreach (TokenEditToken token in selected.Distinct())
                {
                    try { m_tokenTags.SelectItem(token); }
                    catch { try { m_tokenTags.SelectItem(token.Value); } catch { } }
                }
            }
            catch (Exception ex)
            {
                SetStatus("Error loading tags: " + ex.Message);
            }
        }

        /// <summary>
        /// Matches a token by its value text or by its description, both ignoring case, and returns
        /// the first hit or null.
        /// </summary>
        private TokenEditToken FindTagToken(string value)
        {
            if (string.IsNullOrEmpty(value) || m_tokenTags?.Properties?.Tokens == null)
                return null;

            foreach (TokenEditToken token in m_tokenTags.Properties.Tokens)
            {
                if (string.Equals(Convert.ToString(token.Value), value, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(token.Description, value, StringComparison.OrdinalIgnoreCase))
                    return token;
            }

            return null;
        }

        /// <summary>
        /// Fills the form from a server document. The tag ids are joined into the same comma form
        /// that RestoreTags reads from a .kwpb file. Custom rows are built only when field
        /// definitions are loaded. Each row is named by its definition, or by the numeric field id
        /// if none matches, and uses the text value before the native one.
        /// </summary>
        private void PopulateFromDocument(PaperlessDocument document)
        {
            if (document == null)
                return;

            m_txtTitle.Text = document.Title ?? string.Empty;

            if (document.DocumentType.HasValue)
                RestoreDocType(document.DocumentType.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            if (document.Tags != null && document.Tags.Count > 0)
                RestoreTags(string.Join(",", document.Tags.Select(i => i.ToString(System.Globalization.CultureInfo.InvariantCulture))));

            m_customTable.Rows.Clear();
            if (document.CustomFields == null || m_ngxClient?.CustomFields?.Results == null)
                return;

            foreach (var cf in document.CustomFields)
            {
                var def = m_ngxClient.CustomFields.Results.FirstOrDefault(i => i.Id == cf.Field);
                string fieldName = def?.Name ?? cf.Field.ToString(System.Globalization.CultureInfo.InvariantCulture);
                object value = !string.IsNullOrEmpty(cf.Value) ? cf.Value : cf.NativeValue;
                m_customTable.Rows.Add(fieldName, value ?? string.Empty);
            }
        }

        /// <summary>
        /// Runs AI automatically after a document type is picked. It runs only in entry mode, only
        /// when the mode combo says "auto", never during a load or another run, and only when a
        /// type is chosen and the file exists. RunAIAssistanceAsync catches its own errors, so none
        /// escape this async void handler.
        /// </summary>
        private async void CmbDocType_EditValueChanged(object sender, EventArgs e)
        {
            if (m_loading || m_aiRunning || m_currentDocument != null)
                return;
            if (!string.Equals(GetAIMode(), "auto", StringComparison.OrdinalIgnoreCase))
                return;

            string docType = Convert.ToString(m_cmbDocType.EditValue) ?? string.Empty;
            if (string.IsNullOrWhiteSpace(docType) || string.IsNullOrWhiteSpace(m_fileName) || !File.Exists(m_fileName))
                return;

            await RunAIAssistanceAsync(docType);
        }

        /// <summary>
        /// Manual AI trigger. Unlike the automatic one, it tells the user when no document type is
        /// chosen. It does nothing when the file is missing.
        /// </summary>
        private async void BtnAI_Click(object sender, EventArgs e)
        {
            string docType = Convert.ToString(m_cmbDocType.EditValue) ?? string.Empty;
            if (string.IsNullOrWhiteSpace(docType))
            {
                XtraMessageBox.Show(this, "Please select a document type first.", "NGX Keywording",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            if (string.IsNullOrWhiteSpace(m_fileName) || !File.Exists(m_fileName))
                return;

            await RunAIAssistanceAsync(docType);
        }

        /// <summary>
        /// Ensures metadata and reads the file text off the UI thread. It then configures a client
        /// with the chosen type plus all type and field names, sends the query and merges the
        /// result. The finally block clears m_aiRunning and refreshes the buttons whether the run
        /// succeeded, found no text or failed.
        /// </summary>
        private async Task RunAIAssistanceAsync(string docType)
        {
            m_aiRunning = true;
            UpdateButtonState();
            SetStatus("AI assistance: loading document text...");
            try
            {
                await EnsureMetadataAsync();
                bool ranOcr = false;
                // Text extraction and OCR run on a pool thread. ranOcr is a captured local that
                // the lambda writes and the code reads after the await.
                string text = await Task.Run(() => ExtractDocumentText(m_fileName, out ranOcr));
                if (ranOcr)
                    SetStatus("AI assistance: OCR text saved.");
                if (string.IsNullOrWhiteSpace(text))
                {
                    SetStatus("AI assistance: no text found.");
                    return;
                }

                // The endpoint is read only when the query starts, so a change made in the combo
                // during text extraction still applies to this run.
                AIEndpoint endpoint = GetSelectedAIEndpoint();
                SetStatus("AI assistance: querying " + GetAIEndpointCaption(endpoint) + "...");
                var client = new AIKeywordingClient(endpoint);
                client.SetDocumentType(docType);
                client.SetDocumentTypes(m_ngxClient?.DocumentTypes?.Results?.Select(i => i.Name) ?? Enumerable.Empty<string>());
                client.SetFields(m_ngxClient?.CustomFields?.Results?.Select(i => i.Name) ?? Enumerable.Empty<string>());
                AIKeywordingResult result = await client.QueryDocument(text, "\f");
                ApplyAIAssistanceResult(result);
                SetStatus("AI assistance: completed.");
            }
            catch (Exception ex)
            {
                SetStatus("AI assistance failed: " + ex.Message);
                XtraMessageBox.Show(this, "AI assistance failed:\n" + ex.Message,
                    "NGX Keywording", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                m_aiRunning = false;
                UpdateButtonState();
            }
        }

        /// <summary>
        /// A missing combo or null value counts as "disabled", which turns the AI button off and
        /// stops the automatic trigger.
        /// </summary>
        private string GetAIMode()
        {
            return Convert.ToString(m_cmbAIMode?.EditValue ?? "disabled") ?? "disabled";
        }

        /// <summary>
        /// Uses the combo's selected item. With nothing selected it takes the first available
        /// endpoint, which is the local one when configuration lists none.
        /// </summary>
        private AIEndpoint GetSelectedAIEndpoint()
        {
            AIEndpoint endpoint = (m_cmbAIEndpoint?.SelectedItem as AIEndpointComboItem)?.Endpoint;
            if (endpoint != null)
                return endpoint;

            endpoint = GetAvailableAIEndpoints().FirstOrDefault();
            if (endpoint != null)
                return endpoint;
            return new AIEndpoint
            {
                Caption = "Local inference",
                Type = AIEndpointType.Local,
                AIEndpointURL = AIKeywordingClient.GetInferenceBaseUrl()
            };
        }

        /// <summary>
        /// Builds a caption for status text: the configured caption, else the type followed by "
        /// endpoint", else a generic phrase.
        /// </summary>
        private static string GetAIEndpointCaption(AIEndpoint endpoint)
        {
            if (!string.IsNullOrWhiteSpace(endpoint?.Caption))
                return endpoint.Caption;
            if (!string.IsNullOrWhiteSpace(endpoint?.AIEndpointURL))
                return endpoint.Type.ToString() + " endpoint";
            return "AI endpoint";
        }
        /// <summary>
        /// Static and run on a worker thread, so it touches no controls. It tries the cached full
        /// text first, then direct text extraction, then OCR. Only OCR output is written back to
        /// the cache. ranOcr is true whenever OCR was tried, even if it returned nothing.
        /// </summary>
        private static string ExtractDocumentText(string fileName, out bool ranOcr)
        {
            ranOcr = false;
            if (string.IsNullOrWhiteSpace(fileName) || !File.Exists(fileName))
                return string.Empty;

            string cached = DocumentFullTextHelper.ReadCachedFullText(fileName);
            if (!string.IsNullOrWhiteSpace(cached))
                return cached;

            string text = string.Empty;
            try
            {
                text = Belveza.Imaging.DX.DevExpressTools.ExtractText(fileName, true, false);
            }
            catch
            {
                // A failed direct extraction counts as an empty result, so OCR still gets a
                // chance.
                text = string.Empty;
            }

            if (!string.IsNullOrWhiteSpace(text))
                return text;

            string ocrText = DocumentFullTextHelper.ExtractOcrText(fileName, true);
            ranOcr = true;
            if (!string.IsNullOrWhiteSpace(ocrText))
                DocumentFullTextHelper.SaveCachedFullText(fileName, ocrText);

            return ocrText;
        }

        /// <summary>
        /// Merges AI output without overriding the user. A title-like key fills the title only when
        /// the title is empty. Any other key must name a known custom field, ignoring case. Its row
        /// is written under the definition's own name with overwrite off, so a non-empty value
        /// stays as it is.
        /// </summary>
        private void ApplyAIAssistanceResult(AIKeywordingResult result)
        {
            if (result == null || result.Fields == null || result.Fields.Count == 0)
                return;

            foreach (var pair in result.Fields)
            {
                string name = pair.Key ?? string.Empty;
                string value = pair.Value ?? string.Empty;
                if (string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(value))
                    continue;

                if (IsTitleField(name))
                {
                    if (string.IsNullOrWhiteSpace(m_txtTitle.Text))
                        m_txtTitle.Text = value;
                    continue;
                }

                var definition = m_ngxClient?.CustomFields?.Results?.FirstOrDefault(f => String.Compare(f.Name, name, StringComparison.OrdinalIgnoreCase) == 0);
                if (definition == null)
                    continue;

                SetCustomFieldValue(definition.Name, value, false);
            }

            // The form is marked dirty whenever the result had any fields, even if every pair was
            // skipped, so Save becomes available after every AI run that returned data.
            SetDirty(true);
        }

        /// <summary>
        /// Keys treated as the title are "title", "titel" and the reserved "__title__", all
        /// ignoring case.
        /// </summary>
        private static bool IsTitleField(string name)
        {
            return string.Equals(name, "title", StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, "titel", StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, "__title__", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Updates the first row whose name matches ignoring case. With overwrite false it only
        /// replaces DBNull or blank values. A name with no matching row gets a new row at the end.
        /// </summary>
        private void SetCustomFieldValue(string fieldName, object value, bool overwrite)
        {
            foreach (DataRow row in m_customTable.Rows)
            {
                string current = row["Name"]?.ToString();
                if (string.Equals(current, fieldName, StringComparison.OrdinalIgnoreCase))
                {
                    if (overwrite || row["Value"] == DBNull.Value || string.IsNullOrWhiteSpace(Convert.ToString(row["Value"])))
                        row["Value"] = value ?? string.Empty;
                    return;
                }
            }

            m_customTable.Rows.Add(fieldName, value ?? string.Empty);
        }

        // ------------------------------------------------------------------ //
        //  Save button
        // ------------------------------------------------------------------ //
        private async void BtnSave_Click(object sender, EventArgs e)
        {
            // A loaded server document is patched on NGX; otherwise the metadata goes to the .kwpb
            // file.
            if (m_currentDocument != null)
                await SaveDocumentMetadataAsync();
            else
                SaveMetadata();
        }

        /// <summary>
        /// Writes the form state to the .kwpb file and returns whether the write succeeded. Save
        /// &amp; Next and auto-store use that result to decide whether to go on.
        /// </summary>
        private bool SaveMetadata()
        {
            if (string.IsNullOrEmpty(m_fileName))
                return false;

            // Commits an open grid cell edit into m_customTable first; without this the value
            // being typed would be missing from the file.
            m_gridView.PostEditor();
            m_gridView.UpdateCurrentRow();

            var bag = new KeywordingPropertyBag();

            // Title → ShortName
            string title = GetEffectiveTitle();
            // ShortName always gets a value: the typed title, or the file name without its
            // extension, e.g. "scan_01" for "scan_01.pdf".
            bag.ShortName = title;
            // __title__ is stored only for a typed title, so reopening an untitled entry shows an
            // empty title box rather than the file name.
            if (!string.IsNullOrWhiteSpace(m_txtTitle.Text))
                bag.Properties.SetPropertyValue("__title__", m_txtTitle.Text.Trim());

            // Document type: store the NGX doc type ID
            string docTypeName = Convert.ToString(m_cmbDocType.EditValue) ?? string.Empty;
            // Only a name found in the id map is stored, so a typed name that matches no type is
            // not saved.
            if (!string.IsNullOrEmpty(docTypeName) && m_docTypeNameToId.TryGetValue(docTypeName, out int docTypeId))
                bag.Properties.SetPropertyValue("__doctype__", docTypeId.ToString());

            // Tags: store as comma-separated NGX tag IDs
            string tagIds = CollectTagIds();
            if (!string.IsNullOrEmpty(tagIds))
                bag.Properties.SetPropertyValue("__tags__", tagIds);

            // Custom fields
            foreach (DataRow row in m_customTable.Rows)
            {
                // Rows with an empty name, such as an unfinished new row, are skipped. A missing
                // value is stored as empty text.
                var propName = row["Name"]?.ToString();
                var propVal  = row["Value"]?.ToString();
                if (!string.IsNullOrEmpty(propName))
                    bag.Properties.SetPropertyValue(propName, propVal ?? string.Empty);
            }

            try
            {
                bag.Save(m_fileName + ".kwpb");
                // After a successful write, the postbox entry's caption follows the typed title. A
                // blank title leaves the caption unchanged.
                if (!string.IsNullOrWhiteSpace(m_txtTitle.Text) && m_currentEntry != null)
                    m_currentEntry.Caption = m_txtTitle.Text.Trim();
                SetDirty(false);
                SetStatus("Saved.");
                return true;
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show("Error saving:\n" + ex.Message, "NGX Keywording",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Patches the current server document from the form. A custom field is sent only when a
        /// definition with the row's name exists, and tag parts that are not numbers are dropped.
        /// After the patch the document is fetched again and handed to the folder context, so the
        /// browser shows the stored values.
        /// </summary>
        private async Task<bool> SaveDocumentMetadataAsync()
        {
            if (m_currentDocument?.Id == null)
                return false;

            m_gridView.PostEditor();
            m_gridView.UpdateCurrentRow();

            try
            {
                await EnsureMetadataAsync();
                var patch = m_ngxClient.NewPatchDocument();
                // In document mode m_fileName is the id text, so a blank title sends the id, e.g.
                // "42".
                patch.Title = GetEffectiveTitle();

                string docTypeId = GetSelectedDocumentTypeId();
                if (!string.IsNullOrEmpty(docTypeId) && int.TryParse(docTypeId, out int docTypeId32))
                    patch.DocumentType = docTypeId32;

                patch.InitTags();
                // CollectTagIds joins with ", ", so splitting on "," and trimming yields each id.
                // The Contains check keeps a tag from being added twice.
                foreach (string part in CollectTagIds().Split(','))
                {
                    string tag = part.Trim();
                    if (int.TryParse(tag, out int tagId) && !patch.Tags.Contains(tagId))
                        patch.Tags.Add(tagId);
                }

                patch.InitCustomFields();
                foreach (DataRow row in m_customTable.Rows)
                {
                    string fieldName = row["Name"]?.ToString();
                    object value = row["Value"];
                    // DBNull values are skipped, but blank text is still converted and sent as an
                    // empty string.
                    if (string.IsNullOrEmpty(fieldName) || value == DBNull.Value)
                        continue;

                    var definition = m_ngxClient.CustomFields?.Results?.FirstOrDefault(f => String.Compare(f.Name, fieldName, StringComparison.OrdinalIgnoreCase) == 0);
                    if (definition == null)
                        continue;

                    patch.CustomFields.SetValue(fieldName, ConvertCustomFieldValue(fieldName, value));
                }

                await m_ngxClient.PatchDocument(m_currentDocument.Id.Value, patch);
                m_currentDocument = await m_ngxClient.GetDocument(m_currentDocument.Id.Value);
                m_folderContext?.RefreshDocument(m_currentDocument);
                SetDirty(false);
                SetStatus("Saved.");
                return true;
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show("Error saving NGX document:\n" + ex.Message,
                    "NGX Keywording", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Builds the tag list as comma-and-space separated ids, e.g. "3, 7". Selected tokens are
        /// read first. Only when they yield nothing is EditValue parsed: as text split on commas or
        /// semicolons, as a sequence of tokens or objects, or as a single value. Every candidate
        /// goes through AddTagId.
        /// </summary>
        private string CollectTagIds()
        {
            var parts = new List<string>();

            // Prefer selected token values. If the editor did not retain token
            // collections, fall back to the visible editor value.
            var selectedTokens = m_tokenTags.GetTokenList();
            if (selectedTokens != null && selectedTokens.Count > 0)
            {
                foreach (TokenEditToken token in selectedTokens)
                    AddTagId(parts, token?.Value ?? token?.Description);
            }

            if (parts.Count == 0 && m_tokenTags.EditValue != null)
            {
                if (m_tokenTags.EditValue is string text)
                {
                    foreach (string tagText in text.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
                        AddTagId(parts, tagText.Trim());
                }
                else if (m_tokenTags.EditValue is System.Collections.IEnumerable enumerable)
                {
                    foreach (var item in enumerable)
                    {
                        if (item is TokenEditToken tokenItem && tokenItem.Value != null)
                            AddTagId(parts, tokenItem.Value);
                        else if (item is TokenEditToken textItem && textItem.Description != null)
                            AddTagId(parts, textItem.Description);
                        else if (item != null)
                            AddTagId(parts, item);
                    }
                }
                else
                {
                    AddTagId(parts, m_tokenTags.EditValue);
                }
            }

            return string.Join(", ", parts);
        }

        /// <summary>
        /// Resolves one candidate to an id and appends it unless it is empty or already present, so
        /// the output keeps first-seen order.
        /// </summary>
        private void AddTagId(List<string> parts, object value)
        {
            string id = ResolveTagId(Convert.ToString(value));
            if (!string.IsNullOrEmpty(id) && !parts.Contains(id))
                parts.Add(id);
        }

        /// <summary>
        /// Normalises token/editor values to Paperless NGX tag IDs. DevExpress
        /// token values are tag IDs, but older .kwpb/editor state may contain
        /// names; values without a matching tag definition are returned unchanged.
        /// </summary>
        private string ResolveTagId(string idOrName)
        {
            // Blank input yields an empty string, which AddTagId ignores. A definition found by
            // LookupDefinition is reduced to its id text, e.g. "Invoice" with id 7 gives "7".
            if (string.IsNullOrWhiteSpace(idOrName))
                return string.Empty;

            if (m_ngxClient?.Tags != null)
            {
                var tag = m_ngxClient.Tags.LookupDefinition(idOrName, true);
                if (tag?.Id != null)
                    return tag.Id.Value.ToString();
            }

            return idOrName;
        }

        /// <summary>
        /// Compares paths ignoring case; two nulls also compare equal.
        /// </summary>
        private bool IsCurrentFile(string fileName)
        {
            return string.Compare(fileName, m_fileName, true) == 0;
        }

        /// <summary>
        /// Returns the trimmed title, or the file name without its extension when the title is
        /// blank.
        /// </summary>
        private string GetEffectiveTitle()
        {
            string title = m_txtTitle == null ? string.Empty : m_txtTitle.Text.Trim();
            return string.IsNullOrEmpty(title) ? Path.GetFileNameWithoutExtension(m_fileName) : title;
        }

        /// <summary>
        /// Returns the selected type's id as text, or null when nothing is chosen or the name is
        /// not in the id map. Callers pass null on as "no type".
        /// </summary>
        private string GetSelectedDocumentTypeId()
        {
            string docTypeName = Convert.ToString(m_cmbDocType.EditValue) ?? string.Empty;
            if (!string.IsNullOrEmpty(docTypeName) && m_docTypeNameToId.TryGetValue(docTypeName, out int docTypeId))
                return docTypeId.ToString();
            return null;
        }

        /// <summary>
        /// Collects the grid rows into a case-insensitive map for uploading and converts each value
        /// by its field type. A later row with the same name, ignoring case, replaces an earlier
        /// one. Rows are kept even when no definition matches.
        /// </summary>
        private Dictionary<string, object> BuildCustomFields()
        {
            var fields = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (DataRow row in m_customTable.Rows)
            {
                string fieldName = row["Name"]?.ToString();
                object value = row["Value"];
                if (!string.IsNullOrEmpty(fieldName) && value != DBNull.Value)
                    fields[fieldName] = ConvertCustomFieldValue(fieldName, value);
            }
            return fields;
        }

        /// <summary>
        /// Paperless REST uses JSON: floats and money must be numbers (not 1,50 strings).
        /// Money NGX format is "EUR1.50" — currency prefix + dot + two decimals.
        /// Date fields use yyyy-MM-dd invariant formatting.
        /// </summary>
        private object ConvertCustomFieldValue(string fieldName, object value)
        {
            // Null, DBNull and blank text all become an empty string, so empty cells are sent as
            // empty strings rather than nulls.
            if (value == null || value == DBNull.Value)
                return string.Empty;

            string text = Convert.ToString(value) ?? string.Empty;
            if (string.IsNullOrWhiteSpace(text))
                return string.Empty;

            // A name with no definition, or a type other than monetary, float or date, returns the
            // value unchanged.
            var def = m_ngxClient?.CustomFields?.Results?.FirstOrDefault(
                f => String.Compare(f.Name, fieldName, StringComparison.OrdinalIgnoreCase) == 0);

            if (def?.DataTypeEnum == PaperlessDataType.Monetary)
                return FormatNgxDecimal(text, true);

            if (def?.DataTypeEnum == PaperlessDataType.Float)
                return FormatNgxDecimal(text, false);

            if (def?.DataTypeEnum == PaperlessDataType.Date)
            {
                if (value is DateTime dt)
                    return dt.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                // Text is parsed with the current culture first, then with the invariant culture.
                // Text that neither can parse is returned as entered.
                if (DateTime.TryParse(text, System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out DateTime d)
                    || DateTime.TryParse(text, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out d))
                    return d.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
            }

            return value;
        }

        /// <summary>
        /// Converts locale-formatted input (EUR1.234,56, 1.234,56, 0,10) to Paperless NGX format.
        /// Money: EUR1234.56  Float: 1234.56 (invariant, dot as decimal separator).
        /// </summary>
        private static string FormatNgxDecimal(string text, bool twoDecimals)
        {
            // Normalises one amount string. "EUR1.234,56" takes the prefix "EUR"; its last comma
            // comes after its last dot, so the dots are dropped and the comma becomes the decimal
            // point. That gives 1234.56, or "EUR1234.56" with two decimals. For "1,234.56" the
            // comma is dropped instead, and "0,10" becomes "0.10".
            string t = (text ?? string.Empty).Trim();
            string prefix = string.Empty;

            // Three leading letters are taken as a currency code and upper-cased, so "eur 5" gives
            // the prefix "EUR" and the number "5".
            if (t.Length >= 3 && t.Take(3).All(char.IsLetter))
            {
                prefix = t.Substring(0, 3).ToUpperInvariant();
                t = t.Substring(3).Trim();
            }

            t = t.Replace(" ", string.Empty);

            if (t.Contains(",") && t.Contains("."))
            {
                t = t.LastIndexOf(',') > t.LastIndexOf('.')
                    ? t.Replace(".", string.Empty).Replace(',', '.')
                    : t.Replace(",", string.Empty);
            }
            else if (t.Contains(","))
            {
                // A lone comma is always read as the decimal separator, so "12,345" becomes
                // 12.345.
                t = t.Replace(',', '.');
            }

            // Input that does not parse, e.g. "abc" (prefix "ABC" with nothing left), returns the
            // original text unchanged.
            if (!decimal.TryParse(t, System.Globalization.NumberStyles.Number,
                System.Globalization.CultureInfo.InvariantCulture, out decimal amount))
                return text;

            // Money always gets two decimals, e.g. 5 becomes "5.00". Floats keep the decimal's own
            // digits, so "1.50" stays "1.50".
            string number = twoDecimals
                ? amount.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)
                : amount.ToString(System.Globalization.CultureInfo.InvariantCulture);

            return prefix + number;
        }

        /// <summary>
        /// Saves through the current mode's path and advances only when the save reported success,
        /// so a failed save keeps the current item open.
        /// </summary>
        private async void BtnSaveNext_Click(object sender, EventArgs e)
        {
            if (m_currentDocument != null)
            {
                if (!await SaveDocumentMetadataAsync())
                    return;
                SelectNextDocument();
                return;
            }

            if (!SaveMetadata())
                return;
            SelectNextEntry();
        }

        /// <summary>
        /// Uploads the postbox file to NGX with the form's metadata, then removes it from the
        /// postbox. The .kwpb file is written first, so a failed upload leaves the metadata on disk
        /// and the entry in place.
        /// </summary>
        private async void BtnAutoStore_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(m_fileName) || !File.Exists(m_fileName))
                return;
            if (!SaveMetadata())
                return;

            try
            {
                await EnsureMetadataAsync();
                if (m_ngxClient == null)
                {
                    SetStatus("No active NGX profile.");
                    return;
                }

                // Buttons stay disabled during the upload. The finally block turns them back on
                // and then applies the normal rules again.
                SetButtonsEnabled(false);
                SetStatus("Storing document in NGX...");
                // Uses the same comma split as the patch path but keeps the non-empty trimmed ids
                // as strings.
                string[] tags = CollectTagIds().Split(',').Select(i => i.Trim()).Where(i => !String.IsNullOrEmpty(i)).ToArray();
                await m_ngxClient.StoreDocument(m_fileName, null, GetEffectiveTitle(), GetSelectedDocumentTypeId(), tags, BuildCustomFields());

                // The next entry is loaded before the old one is deleted. SelectNextEntry reads
                // m_currentEntry, which must still be the uploaded entry, and afterwards
                // m_currentEntry already points to the next one.
                var oldEntry = m_currentEntry;
                var next = SelectNextEntry();
                // A postbox wrapper is deleted together with its metadata; any other entry type
                // gets a plain Delete.
                if (oldEntry is ECMCommander.Controls.PostboxControl.PostboxEntryWrapper oldPostboxEntry)
                    oldPostboxEntry.DeleteWithMetadata();
                else
                    oldEntry?.Delete();
                SetStatus("Stored in NGX.");
                // With no next entry the window hides, because nothing is left to keyword.
                if (next == null)
                    Hide();
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show("Error storing document in NGX:\n" + ex.Message,
                    "NGX Keywording", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                SetButtonsEnabled(true);
                UpdateButtonState();
            }
        }

        /// <summary>
        /// Only a postbox wrapper can advance. For other entry types, or at the end of the list,
        /// this returns null and nothing is loaded.
        /// </summary>
        private IPostboxEntry SelectNextEntry()
        {
            var wrapper = m_currentEntry as ECMCommander.Controls.PostboxControl.PostboxEntryWrapper;
            var next = wrapper?.SelectNext(true);
            if (next != null)
                LoadEntry(next);
            return next;
        }

        /// <summary>
        /// Asks the folder context for the document after the current one and loads it with the
        /// same client and context.
        /// </summary>
        private void SelectNextDocument()
        {
            var next = m_folderContext?.SelectNext(m_currentDocument);
            if (next != null)
                LoadDocument(m_ngxClient, next, m_folderContext);
        }

        /// <summary>
        /// Folder mode hides the auto-store button and all AI controls, whose handlers need a local
        /// file. The buttons are then laid out again and their enabled state refreshed.
        /// </summary>
        private void SetFolderMode(bool folderMode)
        {
            if (m_btnAutoStore == null)
                return;
            m_btnAutoStore.Visible = !folderMode;
            if (m_lblAIMode != null)
                m_lblAIMode.Visible = !folderMode;
            if (m_cmbAIMode != null)
                m_cmbAIMode.Visible = !folderMode;
            if (m_lblAIEndpoint != null)
                m_lblAIEndpoint.Visible = !folderMode;
            if (m_cmbAIEndpoint != null)
                m_cmbAIEndpoint.Visible = !folderMode;
            if (m_btnAI != null)
                m_btnAI.Visible = !folderMode;
            PositionButtons();
            UpdateButtonState();
        }

        /// <summary>
        /// While a load is in progress every request becomes "clean", so only edits made after
        /// loading turn on Save and Save &amp; Next.
        /// </summary>
        private void SetDirty(bool dirty)
        {
            if (m_loading)
                dirty = false;
            m_dirty = dirty;
            UpdateButtonState();
        }

        /// <summary>
        /// Shared handler for the editors' EditValueChanged events.
        /// </summary>
        private void MarkDirty(object sender, EventArgs e)
        {
            SetDirty(true);
        }

        /// <summary>
        /// Handler for DataTable row changes and deletions.
        /// </summary>
        private void MarkDirtyData(object sender, DataRowChangeEventArgs e)
        {
            SetDirty(true);
        }

        /// <summary>
        /// Applies the same rules as UpdateButtonState but ANDs each one with enabled, so passing
        /// false turns off the four action buttons. The Close button is not touched.
        /// </summary>
        private void SetButtonsEnabled(bool enabled)
        {
            if (m_btnSave != null)
                m_btnSave.Enabled = enabled && m_dirty;
            if (m_btnSaveNext != null)
                m_btnSaveNext.Enabled = enabled && m_dirty;
            if (m_btnAutoStore != null)
                m_btnAutoStore.Enabled = enabled && m_btnAutoStore.Visible && !string.IsNullOrEmpty(m_fileName);
            if (m_btnAI != null)
                m_btnAI.Enabled = enabled && m_btnAI.Visible && !m_aiRunning && !string.Equals(GetAIMode(), "disabled", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The save buttons follow the dirty flag. Auto-store needs a visible button and a file
        /// name. AI needs a visible button, no run in progress and a mode other than "disabled".
        /// </summary>
        private void UpdateButtonState()
        {
            if (m_btnSave != null)
                m_btnSave.Enabled = m_dirty;
            if (m_btnSaveNext != null)
                m_btnSaveNext.Enabled = m_dirty;
            if (m_btnAutoStore != null)
                m_btnAutoStore.Enabled = m_btnAutoStore.Visible && !string.IsNullOrEmpty(m_fileName);
            if (m_btnAI != null)
                m_btnAI.Enabled = m_btnAI.Visible && !m_aiRunning && !string.Equals(GetAIMode(), "disabled", StringComparison.OrdinalIgnoreCase);
        }
        // ------------------------------------------------------------------ //
        //  Grid: date/spin/select repository switch
        // ------------------------------------------------------------------ //
        private void GridView_CustomRowCellEdit(object sender,
                                                CustomRowCellEditEventArgs e)
        {
            // Picks the value editor for each row from the field named in the first column. Date
            // fields get the date picker, float and monetary fields the spin editor, and select
            // fields a dropdown of their options. Unknown names and other types keep the column's
            // default editor.
            if (e.Column != m_colValue || m_ngxClient?.CustomFields?.Results == null)
                return;

            var fieldNameVal = m_gridView.GetRowCellValue(e.RowHandle, m_colFieldName)?.ToString();
            if (string.IsNullOrEmpty(fieldNameVal)) return;

            var def = m_ngxClient.CustomFields.Results
                                 .FirstOrDefault(f => string.Compare(f.Name, fieldNameVal, StringComparison.OrdinalIgnoreCase) == 0);
            if (def == null) return;

            switch (def.DataTypeEnum)
            {
                case PaperlessDataType.Date:
                    e.RepositoryItem = m_riDate;
                    break;
                case PaperlessDataType.Float:
                case PaperlessDataType.Monetary:
                    e.RepositoryItem = m_riSpin;
                    break;
                case PaperlessDataType.Select:
                    e.RepositoryItem = GetOrBuildSelectRepo(def);
                    break;
            }
        }

        /// <summary>
        /// Builds a dropdown of the field's valid option labels once per definition id, registers
        /// it with the grid and keeps it for the life of the window, so later calls reuse it.
        /// </summary>
        private RepositoryItemComboBox GetOrBuildSelectRepo(PaperlessCustomFieldDefinition def)
        {
            if (m_selectRepos.TryGetValue(def.Id, out var repo))
                return repo;

            repo = new RepositoryItemComboBox
            {
                TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.Standard
            };
            if (def.ExtraData?.SelectOptions != null)
            {
                foreach (var opt in def.ExtraData.SelectOptions.Where(o => o.IsValid))
                    repo.Items.Add(opt.Label);
            }
            m_gridCustom.RepositoryItems.Add(repo);
            m_selectRepos[def.Id] = repo;
            return repo;
        }

        private void SetStatus(string message)
        {
            // Status may be set from a worker thread; BeginInvoke reposts the call to the form's
            // thread without waiting.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(()=>SetStatus(message)));
                return;
            }
            m_lblStatus.Text = message;
            // An empty message hides the label.
            m_lblStatus.Visible = !string.IsNullOrEmpty(message);
        }
        // ------------------------------------------------------------------ //
        //  UI construction
        // ------------------------------------------------------------------ //
        private void BuildUI()
        {
            // Creates and lays out all controls in code. Rows stack from y = 10 in steps of 28
            // pixels, with 60 after the taller tag box: file at 10, title 38, type 66, tags 94, AI
            // mode 154, endpoint 182, status 212, the custom fields caption 232 and the grid 252.
            // PositionButtons sets the buttons and the grid height later.
            Text          = "NGX Keywording";
            Size          = new Size(560, 500);
            MinimumSize   = new Size(460, 420);
            StartPosition = FormStartPosition.Manual;
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            ShowInTaskbar = false;
            MinimizeBox   = false;
            MaximizeBox   = false;
            TopMost       = false;

            var wa = Screen.PrimaryScreen.WorkingArea;
            // Places the window near the top right of the primary screen's work area, 20 pixels in
            // from the right edge and 40 down.
            Location = new Point(wa.Right - Width - 20, wa.Top + 40);

            // ---- Layout constants ---- //
            int y = 10;
            const int lblW  = 112;
            const int ctlX  = 124;
            const int ctlW  = 300;

            // File name (read-only label)
            var lblFilePrompt = MakeLabel("File:", 8, y + 2, lblW);
            m_lblFileName = new LabelControl
            {
                Location           = new Point(ctlX, y),
                AutoSizeMode       = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal,
                Size               = new Size(ctlW, 20),
                Anchor             = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
            };
            m_lblFileName.Appearance.Font = new Font(Font.FontFamily, Font.Size, FontStyle.Bold);
            m_lblFileName.Appearance.TextOptions.Trimming =
                DevExpress.Utils.Trimming.EllipsisCharacter;
            y += 28;

            // Title
            var lblTitlePrompt = MakeLabel("Title:", 8, y + 3, lblW);
            m_txtTitle = new TextEdit
            {
                Location = new Point(ctlX, y),
                Size     = new Size(ctlW, 20),
                Anchor   = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
            };
            m_txtTitle.EditValueChanged += MarkDirty;
            y += 28;

            // Document type
            var lblDocTypePrompt = MakeLabel("Document Type:", 8, y + 3, lblW);
            m_cmbDocType = new ComboBoxEdit
            {
                Location = new Point(ctlX, y),
                Size     = new Size(ctlW, 20),
                Anchor   = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
            };
            m_cmbDocType.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.Standard;
            m_cmbDocType.Properties.NullText = "No type";
            // Null input is allowed so the type can be cleared; the combo then shows "No type".
            m_cmbDocType.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.True;
            m_cmbDocType.Properties.Items.Add(string.Empty);
            m_cmbDocType.EditValueChanged += MarkDirty;
            // Subscribed in this order, so MarkDirty is followed by the automatic AI trigger.
            m_cmbDocType.EditValueChanged += CmbDocType_EditValueChanged;
            y += 28;

            // Tags
            var lblTagsPrompt = MakeLabel("Tags:", 8, y + 3, lblW);
            m_tokenTags = new TokenEdit
            {
                Location = new Point(ctlX, y),
                Size     = new Size(ctlW, 52),
                Anchor   = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
            };
            m_tokenTags.Properties.EditMode = DevExpress.XtraEditors.TokenEditMode.Manual;
            m_tokenTags.EditValueChanged += MarkDirty;
            y += 60;

            m_lblAIMode = MakeLabel("AI Assist Mode:", 8, y + 3, lblW);
            m_cmbAIMode = new ComboBoxEdit
            {
                Location = new Point(ctlX, y),
                Size = new Size(ctlW, 20),
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
            };
            m_cmbAIMode.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // "manual" and "auto" both turn on the AI button; "auto" also runs AI when a document
            // type is picked, and "disabled" turns off both. The text editor is disabled, so only
            // these three values can be chosen.
            m_cmbAIMode.Properties.Items.AddRange(new object[] { "disabled", "auto", "manual" });
            m_cmbAIMode.EditValue = "disabled";
            m_cmbAIMode.EditValueChanged += (s, ev) => UpdateButtonState();

            y += 28;
            m_lblAIEndpoint = MakeLabel("AI Endpoint:", 8, y + 3, lblW);
            m_cmbAIEndpoint = new ComboBoxEdit
            {
                Location = new Point(ctlX, y),
                Size = new Size(228, 20),
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
            };
            m_cmbAIEndpoint.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // Any index change sets the flag that PopulateAIEndpointCombo reads to keep the chosen
            // endpoint.
            m_cmbAIEndpoint.SelectedIndexChanged += (s, ev) => m_aiEndpointManuallySelected = true;
            m_btnAI = new SimpleButton
            {
                Text = "AI",
                Location = new Point(360, y - 1),
                Size = new Size(64, 23),
                Anchor = AnchorStyles.Top | AnchorStyles.Right,
            };
            m_btnAI.Click += BtnAI_Click;
            // The list is filled here so an endpoint can be chosen before any metadata loads;
            // EnsureMetadataAsync rebuilds it later.
            PopulateAIEndpointCombo();
            y += 30;
            m_lblStatus = new LabelControl
            {
                Location = new Point(8, y),
                AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal,
                Size = new Size(420, 16),
                ForeColor = Color.DimGray,
                Visible = false,
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
            };
            y += 20;

            // Custom fields label
            var lblCustPrompt = MakeLabel("Custom Fields:", 8, y, 200);
            lblCustPrompt.Appearance.Font = new Font(Font.FontFamily, Font.Size, FontStyle.Bold);
            y += 20;

            // ---- Custom fields grid ---- //
            m_riDate = new RepositoryItemDateEdit();
            m_riDate.DisplayFormat.FormatString = "yyyy-MM-dd";
            m_riDate.DisplayFormat.FormatType   = DevExpress.Utils.FormatType.DateTime;
            m_riDate.EditFormat.FormatString    = "yyyy-MM-dd";
            m_riDate.EditFormat.FormatType      = DevExpress.Utils.FormatType.DateTime;

            // Float and monetary values are edited as numbers and shown with two decimals in the
            // current culture's format. ConvertCustomFieldValue turns them into invariant text
            // when saving.
            m_riSpin = new RepositoryItemSpinEdit { IsFloatValue = true };
            m_riSpin.DisplayFormat.FormatString = "N2";
            m_riSpin.DisplayFormat.FormatType   = DevExpress.Utils.FormatType.Numeric;

            m_riFieldName = new RepositoryItemComboBox
            {
                AutoComplete  = true,
                TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.Standard
            };

            m_gridView = new GridView();
            m_gridView.OptionsView.ShowGroupPanel       = false;
            m_gridView.OptionsBehavior.AllowAddRows     = DevExpress.Utils.DefaultBoolean.True;
            m_gridView.OptionsBehavior.AllowDeleteRows  = DevExpress.Utils.DefaultBoolean.True;
            m_gridView.OptionsView.NewItemRowPosition   = NewItemRowPosition.Bottom;
            m_gridView.CustomRowCellEdit               += GridView_CustomRowCellEdit;

            m_colFieldName = new GridColumn
            {
                FieldName   = "Name",
                Caption     = "Field Name",
                Visible     = true,
                VisibleIndex= 0,
                Width       = 175,
                ColumnEdit  = m_riFieldName,
            };
            m_colValue = new GridColumn
            {
                FieldName   = "Value",
                Caption     = "Value",
                Visible     = true,
                VisibleIndex= 1,
            };
            m_gridView.Columns.Add(m_colFieldName);
            m_gridView.Columns.Add(m_colValue);

            m_customTable = new DataTable();
            m_customTable.Columns.Add("Name",  typeof(string));
            // Values are typed object so the date and spin editors can store DateTime and numeric
            // values, which ConvertCustomFieldValue formats by field type.
            m_customTable.Columns.Add("Value", typeof(object));
            // Row changes, deletions and column changes all mark the form dirty. During loads,
            // SetDirty keeps the flag false.
            m_customTable.RowChanged += MarkDirtyData;
            m_customTable.RowDeleted += MarkDirtyData;
            m_customTable.ColumnChanged += (s, e) => SetDirty(true);

            m_gridCustom = new GridControl
            {
                Location = new Point(8, y),
                Size     = new Size(Width - 16 - 4, 200),
                Anchor   = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
            };
            m_gridCustom.RepositoryItems.Add(m_riFieldName);
            m_gridCustom.RepositoryItems.Add(m_riDate);
            m_gridCustom.RepositoryItems.Add(m_riSpin);
            m_gridCustom.ViewCollection.Add(m_gridView);
            m_gridCustom.MainView       = m_gridView;
            m_gridCustom.DataSource     = m_customTable;

            // ---- Buttons ---- //
            m_btnSave = new SimpleButton
            {
                Text     = "Save",
                Size     = new Size(88, 26),
                Anchor   = AnchorStyles.Bottom | AnchorStyles.Right,
            };
            m_btnSave.Click += BtnSave_Click;

            m_btnSaveNext = new SimpleButton
            {
                Text     = "Save && Next",
                Size     = new Size(100, 26),
                Anchor   = AnchorStyles.Bottom | AnchorStyles.Right,
            };
            m_btnSaveNext.Click += BtnSaveNext_Click;

            m_btnAutoStore = new SimpleButton
            {
                Text     = "Automatische Ablage",
                Size     = new Size(130, 26),
                Anchor   = AnchorStyles.Bottom | AnchorStyles.Right,
            };
            m_btnAutoStore.Click += BtnAutoStore_Click;

            m_btnClose = new SimpleButton
            {
                Text     = "Close",
                Size     = new Size(88, 26),
                Anchor   = AnchorStyles.Bottom | AnchorStyles.Right,
            };
            m_btnClose.Click += (s, ev) => Hide();   // toolwindow — hide, not close, so state is preserved

            Controls.AddRange(new Control[]
            {
                lblFilePrompt, m_lblFileName,
                lblTitlePrompt, m_txtTitle,
                lblDocTypePrompt, m_cmbDocType,
                lblTagsPrompt, m_tokenTags,
                m_lblAIMode, m_cmbAIMode,
                m_lblAIEndpoint, m_cmbAIEndpoint, m_btnAI,
                m_lblStatus,
                lblCustPrompt, m_gridCustom,
                m_btnSave, m_btnSaveNext, m_btnAutoStore, m_btnClose,
            });

            // Initial layout; the SizeChanged handler repeats both steps on every resize.
            PositionAIControls();
            PositionButtons();
            UpdateButtonState();

            SizeChanged += (s, ev) =>
            {
                PositionAIControls();
                PositionButtons();
            };
        }

        private static LabelControl MakeLabel(string text, int x, int y, int width)
        {
            return new LabelControl
            {
                Text               = text,
                Location           = new Point(x, y),
                AutoSizeMode       = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal,
                Size               = new Size(width, 18),
            };
        }

        /// <summary>
        /// Lays out the buttons right to left from the bottom-right corner with 8-pixel gaps. For
        /// client width W in entry mode, Close is at W-96, auto-store at W-234, Save &amp; Next at
        /// W-342 and Save at W-438; in folder mode Save is at W-300. The grid then stretches to 8
        /// pixels above the highest button, with equal side margins and at least 60 pixels of
        /// height.
        /// </summary>
        private void PositionButtons()
        {
            if (m_btnSave == null) return;
            int bot = ClientSize.Height - 8;
            m_btnClose.Location     = new Point(ClientSize.Width - m_btnClose.Width - 8, bot - m_btnClose.Height);
            int saveRight = m_btnClose.Left;
            if (m_btnAutoStore.Visible)
            {
                m_btnAutoStore.Location = new Point(m_btnClose.Left - m_btnAutoStore.Width - 8,
                                                    bot - m_btnAutoStore.Height);
                saveRight = m_btnAutoStore.Left;
            }
            m_btnSaveNext.Location  = new Point(saveRight - m_btnSaveNext.Width - 8,
                                                bot - m_btnSaveNext.Height);
            m_btnSave.Location      = new Point(m_btnSaveNext.Left - m_btnSave.Width - 8,
                                                bot - m_btnSave.Height);

            // Not enough room: move the auto-store button to the left edge.
            if (m_btnSave.Left < 8 && m_btnAutoStore.Visible)
            {
                m_btnAutoStore.Location = new Point(8, bot - m_btnAutoStore.Height);
                m_btnClose.Location = new Point(ClientSize.Width - m_btnClose.Width - 8, bot - m_btnClose.Height);
                m_btnSaveNext.Location = new Point(m_btnClose.Left - m_btnSaveNext.Width - 8, bot - m_btnSaveNext.Height);
                m_btnSave.Location = new Point(m_btnSaveNext.Left - m_btnSave.Width - 8, bot - m_btnSave.Height);
                if (m_btnSave.Left < m_btnAutoStore.Right + 8)
                {
                    // As a last resort, move Automatische Ablage above the other buttons instead of overlapping.
                    int row = bot - Math.Max(m_btnAutoStore.Height, m_btnSave.Height) - 6;
                    m_btnAutoStore.Location = new Point(8, row - m_btnAutoStore.Height);
                }
            }

            // Let the grid fill the remaining vertical space.
            if (m_gridCustom != null)
                m_gridCustom.Size = new Size(ClientSize.Width - m_gridCustom.Left * 2, Math.Max(60, Math.Min(m_btnSave.Top, m_btnAutoStore.Visible ? m_btnAutoStore.Top : m_btnSave.Top) - m_gridCustom.Top - 8));
        }
        /// <summary>
        /// Pins the AI button 8 pixels from the right edge and gives the endpoint combo the space
        /// before it. With the button 64 wide and the combo starting at x 124, the combo width is
        /// W-204, but never less than 120.
        /// </summary>
        private void PositionAIControls()
        {
            if (m_cmbAIEndpoint == null || m_btnAI == null)
                return;
            int right = ClientSize.Width - 8;
            m_btnAI.Location = new Point(right - m_btnAI.Width, m_btnAI.Top);
            m_cmbAIEndpoint.Size = new Size(Math.Max(120, m_btnAI.Left - m_cmbAIEndpoint.Left - 8), m_cmbAIEndpoint.Height);
        }
    }
}
