/*
 * Lets the user split one PDF into several PDF parts: each page gets a card with a thumbnail and
 * check boxes, and BuildGroups cuts the page sequence into documents at pages flagged as document
 * starts, leaving out blank pages. Recognition can flag blank pages, mark pages that carry
 * barcodes as starts, run OCR, and post all page data to an AI inference service whose answer sets
 * starts, document types and field values. Per-page recognition results are cached through
 * AutoRecogState under the source path, so reopening the same file skips work already attempted.
 * Document type and field values live in SplitGroupMeta entries keyed by each group's first page
 * index and are edited in the right-hand pane for the group holding the selected page. Splitting
 * writes one PDF per group beside the source, with optional .txt fulltext and .es8 index data,
 * deletes the source and may send the final grouping back as learning feedback.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Pdf;
using DevExpress.XtraEditors;
using DevExpress.XtraBars;
using ECMCommander.Configuration;
using Belveza.Imaging;
using Belveza.Imaging.Barcode;
using Belveza.Imaging.Barcode.UI;
using Belveza.Imaging.PdfIum;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;

namespace ECMCommander.Forms
{
    /// <summary>
    /// Modal dialog that owns all split state; its result is DialogResult.OK only after a completed
    /// split, and Cancel simply closes it.
    /// </summary>
    public class FormSplitDocument : XtraForm
    {
        /// <summary>
        /// Path of the PDF being split: it is rendered for thumbnails, previews, barcodes and OCR,
        /// serves as the key of the cached recognition state, and is deleted once the split
        /// succeeds.
        /// </summary>
        private readonly string m_sourceFile;
        private FlowLayoutPanel m_flow;
        private ComboBoxEdit m_cmbProfiles;
        private CheckEdit m_chkUseBarcodes;
        private CheckEdit m_chkUseBlankPages;
        private CheckEdit m_chkOcr;
        private ToolTip m_toolTip;
        private Panel m_previewBackdrop;
        private Panel m_previewPanel;
        private PictureBox m_largePreview;
        private Label m_previewHeader;
        private SimpleButton m_btnClosePreview;
        /// <summary>
        /// Page that drives the preview, the status labels and the property pane; while it is null,
        /// the pane falls back to the first card in m_pages.
        /// </summary>
        private SplitPage m_selectedPage;
        /// <summary>
        /// Page whose card started the current drag; Card_DragDrop reads and clears it.
        /// </summary>
        private SplitPage m_dragPage;
        /// <summary>
        /// Set while SetDocumentStart changes a split check box from code, so that the box's
        /// handler does not select the page and rebuild the pane in the middle of a batch update.
        /// </summary>
        private bool m_suppressCheckEvents;
        /// <summary>
        /// Learning id returned at the top level of an AI response; SendLearnFeedback prefers it
        /// over the per-page ids.
        /// </summary>
        private string m_lastLearningId;
        /// <summary>
        /// Directories searched in this order by ResolveTessdataPath; the first one holding German
        /// or English trained data is used.
        /// </summary>
        private static readonly string[] s_tessdataCandidates = new string[]
        {
            @"C:\Entwicklung\Sysworx\ImagingFramework\Data\OCR",
            System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tessdata"),
            System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OCR"),
        };
        /// <summary>
        /// Magnifier bitmap shared by every card's preview button; it is rendered once and then
        /// reused.
        /// </summary>
        private static System.Drawing.Bitmap s_lensIcon;

        // --- State management ---
        private readonly List<SplitPage> m_pages = new List<SplitPage>();
        /// <summary>
        /// Document type and field values per group, keyed by the Index of the group's first page.
        /// Because groups change whenever starts, blank flags or order change, RefreshGroupsAndPane
        /// removes keys that no longer begin a group.
        /// </summary>
        private readonly Dictionary<int, SplitGroupMeta> m_groupMeta = new Dictionary<int, SplitGroupMeta>();
        /// <summary>
        /// Indices of pages whose selection check box is ticked, kept in step by that box's
        /// handler.
        /// </summary>
        private readonly HashSet<int> m_selectedIndices = new HashSet<int>();

        // --- Property pane (right dock) ---
        private Splitter m_propertySplitter;
        private Panel m_propertyPanel;
        private Label m_propertyHeader;
        private Label m_lblDocType;
        private ComboBoxEdit m_cmbDocType;
        private FlowLayoutPanel m_fieldsFlow;
        private ComboBoxEdit m_cmbAddField;
        private SimpleButton m_btnAddField;
        /// <summary>
        /// Pairs each mask line with the editor built for it by BuildFieldEditorsForActiveGroup; it
        /// is cleared on every rebuild.
        /// </summary>
        private readonly List<Tuple<ELODocMaskLine, TextEdit>> m_fieldEditors = new List<Tuple<ELODocMaskLine, TextEdit>>();
        /// <summary>
        /// One learning id per page index, created on the first AI run and kept for the life of the
        /// form, so repeated runs and the later feedback use the same id for a page.
        /// </summary>
        private readonly Dictionary<int, string> m_pageLearnIds = new Dictionary<int, string>();
        /// <summary>
        /// Metadata of the group holding the selected page, or null when no group applies; the
        /// doc-type combo and the field editors write into it.
        /// </summary>
        private SplitGroupMeta m_activeGroupMeta;
        /// <summary>
        /// Set while the doc-type combo is positioned from stored metadata, so that
        /// CmbDocType_SelectedIndexChanged does not treat the change as a user choice and wipe the
        /// fields.
        /// </summary>
        private bool m_suppressDocTypeEvents;

        // --- Status panel below property pane ---
        private Panel m_statusPanel;
        private Label m_lblFulltextStatus;
        private Label m_lblBarcodeStatus;
        private Label m_lblAIStatus;
        /// <summary>
        /// Raw JSON of the last AI answer; shown in the AI info dialog, and while it is non-empty
        /// the AI status label shows a document count.
        /// </summary>
        private string m_lastAIResponse;
        /// <summary>
        /// Request JSON of the last AI run, kept for the info dialog even when the call failed.
        /// </summary>
        private string m_lastAIRequest;
        /// <summary>
        /// Copied from the OCR check box each time recognition starts; it only drives the fulltext
        /// status text.
        /// </summary>
        private bool m_fulltextAvailable;
        /// <summary>
        /// Sum of barcodes over all pages, recomputed after restore and after each detection run.
        /// </summary>
        private int m_totalBarcodeCount;
        private DevExpress.XtraEditors.ComboBoxEdit m_cmbAIScenario;

        // --- Heuristic auto-recognition state ---
        private Models.AutoRecogState m_autoRecogState;

        // --- DX bar status ---
        private BarManager m_barManager;
        private Bar m_bottomBar;
        private BarButtonItem m_btnDetect;
        private BarButtonItem m_btnSplit;
        private BarButtonItem m_btnCancel;
        private BarStaticItem m_barStatus;

        // --- Large preview tabs ---
        private DevExpress.XtraTab.XtraTabControl m_previewTabs;
        private DevExpress.XtraTab.XtraTabPage m_tabImage;
        private DevExpress.XtraTab.XtraTabPage m_tabBarcode;
        private DevExpress.XtraTab.XtraTabPage m_tabFulltext;
        private ListBox m_previewBarcodeDetail;
        private MemoEdit m_previewFulltextDetail;

        /// <summary>
        /// The order matters: InitializeComponent creates the flow panel and the pane,
        /// LoadThumbnails fills m_pages with one card per page, and RestoreAutoRecogState needs
        /// those cards to apply cached results.
        /// </summary>
        public FormSplitDocument(string sourceFile)
        {
            m_sourceFile = sourceFile;
            InitializeComponent();
            LoadThumbnails();
            RestoreAutoRecogState();
        }

        /// <summary>
        /// Builds the whole layout in code. The page flow fills the centre, the property pane with
        /// its status panel docks right, the bar and settings strip dock at the bottom, and the
        /// preview backdrop and panel are added last and brought to front so they can cover
        /// everything.
        /// </summary>
        private void InitializeComponent()
        {
            this.Text = "Dokument aufteilen - " + System.IO.Path.GetFileName(m_sourceFile);
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(980, 720);
            this.MinimizeBox = false;

            m_toolTip = new ToolTip();

            m_flow = new FlowLayoutPanel()
            {
                Dock = DockStyle.Fill,
                AutoScroll = true,
                Padding = new Padding(10),
                BackColor = Color.WhiteSmoke
            };

            m_previewBackdrop = new Panel()
            {
                Visible = false,
                Dock = DockStyle.Fill,
                BackColor = Color.Black
            };
            m_previewBackdrop.Click += (s, e) => HidePagePreview();

            m_previewPanel = new Panel()
            {
                Visible = false,
                BackColor = Color.White,
                BorderStyle = BorderStyle.FixedSingle,
                Anchor = AnchorStyles.None
            };

            m_previewHeader = new Label()
            {
                Dock = DockStyle.Top,
                Height = 32,
                TextAlign = ContentAlignment.MiddleLeft,
                Padding = new Padding(8, 0, 0, 0),
                Font = new Font(this.Font, FontStyle.Bold)
            };

            m_btnClosePreview = new SimpleButton()
            {
                Text = "X",
                Width = 28,
                Height = 24,
                Anchor = AnchorStyles.Top | AnchorStyles.Right
            };
            m_btnClosePreview.Click += (s, e) => HidePagePreview();

            // --- Tab control for large preview ---
            m_previewTabs = new DevExpress.XtraTab.XtraTabControl()
            {
                Dock = DockStyle.Fill
            };

            // Image tab
            m_tabImage = new DevExpress.XtraTab.XtraTabPage() { Text = "Bild" };
            m_largePreview = new PictureBox()
            {
                Dock = DockStyle.Fill,
                SizeMode = PictureBoxSizeMode.Zoom,
                BackColor = Color.FromArgb(32, 32, 32)
            };
            m_tabImage.Controls.Add(m_largePreview);

            // Barcode tab
            m_tabBarcode = new DevExpress.XtraTab.XtraTabPage() { Text = "Barcode" };
            m_previewBarcodeDetail = new ListBox()
            {
                Dock = DockStyle.Fill,
                IntegralHeight = false
            };
            m_tabBarcode.Controls.Add(m_previewBarcodeDetail);

            // Fulltext tab
            m_tabFulltext = new DevExpress.XtraTab.XtraTabPage() { Text = "Volltext" };
            m_previewFulltextDetail = new MemoEdit()
            {
                Dock = DockStyle.Fill,
                ReadOnly = true
            };
            m_previewFulltextDetail.Properties.ScrollBars = ScrollBars.Vertical;
            m_tabFulltext.Controls.Add(m_previewFulltextDetail);

            m_previewTabs.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] { m_tabImage, m_tabBarcode, m_tabFulltext });
            m_previewTabs.SelectedPageChanged += (s, e) =>
            {
                if (m_previewTabs.SelectedTabPage == m_tabFulltext)
                    RefreshPreviewFulltextTab();
            };

            m_previewPanel.Controls.Add(m_previewTabs);
            m_previewPanel.Controls.Add(m_btnClosePreview);
            m_previewPanel.Controls.Add(m_previewHeader);

            // --- Property pane (right dock) ---
            m_propertySplitter = new Splitter
            {
                Dock = DockStyle.Right,
                Width = 5
            };
            m_propertyPanel = new Panel
            {
                Dock = DockStyle.Right,
                Width = 320,
                BackColor = Color.White
            };

            // --- Status panel (bottom of right dock) ---
            m_statusPanel = new Panel
            {
                Dock = DockStyle.Bottom,
                Height = 96,
                BackColor = Color.FromArgb(245, 245, 245),
                Padding = new Padding(4)
            };

            m_lblFulltextStatus = new Label()
            {
                Text = "Volltext: -",
                Left = 4, Top = 2, Width = 260, Height = 30,
                TextAlign = ContentAlignment.MiddleLeft,
                AutoEllipsis = true,
                Font = new Font(this.Font, FontStyle.Regular)
            };
            var lblFulltextInfoLink = new LinkLabel()
            {
                Text = "[Info]",
                Left = 268, Top = 2, Width = 38, Height = 30,
                TextAlign = ContentAlignment.MiddleCenter
            };
            lblFulltextInfoLink.LinkClicked += (s, e) =>
            {
                Belveza.Forms.DialogTools.ShowInfoBox(BuildFulltextInfoText(m_selectedPage), "Volltext-Information", false);
            };

            m_lblBarcodeStatus = new Label()
            {
                Text = "Barcodes: -",
                Left = 4, Top = 32, Width = 260, Height = 30,
                TextAlign = ContentAlignment.MiddleLeft,
                AutoEllipsis = true
            };
            var lblBarcodeInfoLink = new LinkLabel()
            {
                Text = "[Info]",
                Left = 268, Top = 32, Width = 38, Height = 30,
                TextAlign = ContentAlignment.MiddleCenter
            };
            lblBarcodeInfoLink.LinkClicked += (s, e) =>
            {
                Belveza.Forms.DialogTools.ShowInfoBox(BuildBarcodeInfoText(m_selectedPage), "Barcode-Information", false);
            };

            m_lblAIStatus = new Label()
            {
                Text = "KI: -",
                Left = 4, Top = 62, Width = 260, Height = 30,
                TextAlign = ContentAlignment.MiddleLeft,
                AutoEllipsis = true
            };
            var lblAIInfoLink = new LinkLabel()
            {
                Text = "[Info]",
                Left = 268, Top = 62, Width = 38, Height = 30,
                TextAlign = ContentAlignment.MiddleCenter
            };
            lblAIInfoLink.LinkClicked += (s, e) => ShowAIInfoDialog();

            m_statusPanel.Controls.Add(m_lblFulltextStatus);
            m_statusPanel.Controls.Add(lblFulltextInfoLink);
            m_statusPanel.Controls.Add(m_lblBarcodeStatus);
            m_statusPanel.Controls.Add(lblBarcodeInfoLink);
            m_statusPanel.Controls.Add(m_lblAIStatus);
            m_statusPanel.Controls.Add(lblAIInfoLink);

            m_propertyHeader = new Label()
            {
                Dock = DockStyle.Top,
                Height = 32,
                TextAlign = ContentAlignment.MiddleLeft,
                Padding = new Padding(8, 0, 0, 0),
                Font = new Font(this.Font, FontStyle.Bold),
                Text = "Dokumenttyp & Indexierung"
            };

            var selectorPanel = new Panel
            {
                Dock = DockStyle.Top,
                Height = 116
            };

            m_lblDocType = new Label { Text = "Dokumenttyp:", AutoSize = true, Left = 8, Top = 8 };
            m_cmbDocType = new ComboBoxEdit { Left = 8, Top = 26, Width = 300 };
            m_cmbDocType.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            m_cmbDocType.SelectedIndexChanged += CmbDocType_SelectedIndexChanged;

            m_cmbAddField = new ComboBoxEdit { Left = 8, Top = 58, Width = 250 };
            m_cmbAddField.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            m_btnAddField = new SimpleButton { Text = "+", Left = 262, Top = 58, Width = 30, Height = 22 };
            m_btnAddField.Click += BtnAddField_Click;

            selectorPanel.Controls.Add(m_lblDocType);
            selectorPanel.Controls.Add(m_cmbDocType);
            selectorPanel.Controls.Add(m_cmbAddField);
            selectorPanel.Controls.Add(m_btnAddField);

            m_fieldsFlow = new FlowLayoutPanel
            {
                Dock = DockStyle.Fill,
                Padding = new Padding(8, 4, 8, 4),
                FlowDirection = FlowDirection.TopDown,
                WrapContents = false,
                AutoScroll = true
            };

            var bodyPanel = new Panel
            {
                Dock = DockStyle.Fill
            };
            bodyPanel.Controls.Add(m_fieldsFlow);
            bodyPanel.Controls.Add(selectorPanel);

            m_propertyPanel.Controls.Add(bodyPanel);
            m_propertyPanel.Controls.Add(m_statusPanel);
            m_propertyPanel.Controls.Add(m_propertyHeader);

            PopulateDocTypes();

            m_barManager = new BarManager { Form = this };
            m_barManager.ForceInitialize();

            m_bottomBar = new Bar(m_barManager, "BottomBar")
            {
                DockStyle = BarDockStyle.Bottom,
                BarName = "BottomBar",
                OptionsBar = { DrawBorder = false, DisableClose = true, DisableCustomization = true }
            };

            m_btnDetect = new BarButtonItem(m_barManager, "Erkennung starten") { Width = 150 };
            m_btnDetect.ItemClick += BtnDetect_Click;

            m_btnSplit = new BarButtonItem(m_barManager, "Aufteilen") { Width = 100 };
            m_btnSplit.ItemClick += BtnSplit_Click;

            m_btnCancel = new BarButtonItem(m_barManager, "Abbrechen") { Width = 100 };
            m_btnCancel.ItemClick += (s, e) => this.Close();

            m_bottomBar.AddItem(m_btnDetect).BeginGroup = false;
            m_bottomBar.AddItem(m_btnSplit).BeginGroup = true;
            m_bottomBar.AddItem(m_btnCancel);

            m_barStatus = new BarStaticItem { Caption = "", Width = 500 };
            m_barStatus.ItemAppearance.Normal.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            m_barManager.Items.Add(m_barStatus);
            m_bottomBar.AddItem(m_barStatus).BeginGroup = true;

            m_barManager.Bars.Add(m_bottomBar);

            var barDockControl = new DevExpress.XtraBars.BarDockControl { Dock = DockStyle.Bottom };

            var settingsPanel = new Panel { Dock = DockStyle.Bottom, Height = 36 };
            var lblProfile = new Label { Text = "Barcode-Profil:", AutoSize = true, Left = 10, Top = 12 };
            m_cmbProfiles = new ComboBoxEdit { Left = 95, Top = 6, Width = 160 };
            m_cmbProfiles.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            m_cmbProfiles.Properties.Buttons.Clear();
            m_cmbProfiles.Properties.Buttons.Add(new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo));
            m_cmbProfiles.Properties.Buttons.Add(new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Plus));
            m_cmbProfiles.Properties.Buttons.Add(new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph));
            m_cmbProfiles.Properties.ButtonClick += BarcodeProfile_ButtonClick;

            m_chkUseBarcodes = new CheckEdit { Text = "Barcodes", Left = 270, Top = 8, Width = 90, Checked = true };
            m_chkUseBlankPages = new CheckEdit { Text = "Leere Seiten", Left = 370, Top = 8, Width = 110, Checked = true };
            m_chkOcr = new CheckEdit { Text = "OCR", Left = 490, Top = 8, Width = 60 };
            m_toolTip.SetToolTip(m_chkOcr, "Texterkennung (Tesseract) für die Volltextsuche ausführen.");

            var lblAIScenario = new Label { Text = "KI-Szenario:", AutoSize = true, Left = 564, Top = 12 };
            m_cmbAIScenario = new DevExpress.XtraEditors.ComboBoxEdit { Left = 648, Top = 6, Width = 160 };
            m_cmbAIScenario.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            m_cmbAIScenario.Properties.Buttons.Clear();
            m_cmbAIScenario.Properties.Buttons.Add(
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo));
            m_cmbAIScenario.Properties.Items.AddRange(new[] { "Kein", "Belege", "Lebenslauf", "Fahrzeugdokumente" });
            m_cmbAIScenario.EditValue = "Kein";
            m_cmbAIScenario.EditValueChanged += (s, ev) =>
            {
                // AI f\u00FCr Dokumentenklassifizierung braucht OCR als Input
                if (Convert.ToString(m_cmbAIScenario.EditValue) != "Kein")
                    m_chkOcr.Checked = true;
            };
            m_toolTip.SetToolTip(m_cmbAIScenario, "KI-gestützte Dokumentenerkennung und Metadatenanreicherung.");

            settingsPanel.Controls.Add(lblProfile);
            settingsPanel.Controls.Add(m_cmbProfiles);
            settingsPanel.Controls.Add(m_chkUseBarcodes);
            settingsPanel.Controls.Add(m_chkUseBlankPages);
            settingsPanel.Controls.Add(m_chkOcr);
            settingsPanel.Controls.Add(lblAIScenario);
            settingsPanel.Controls.Add(m_cmbAIScenario);

            this.Controls.Add(m_flow);
            this.Controls.Add(m_propertySplitter);
            this.Controls.Add(m_propertyPanel);
            this.Controls.Add(barDockControl);
            this.Controls.Add(settingsPanel);
            this.Controls.Add(m_previewBackdrop);
            this.Controls.Add(m_previewPanel);
            m_previewBackdrop.BringToFront();
            m_previewPanel.BringToFront();

            PopulateBarcodeProfiles();
            ECMCommander.Localization.Translator.Translate(this);
        }

        /// <summary>
        /// Gives ScreenshotHelper the first chance at each command key; when it reports the key
        /// handled, the form does no further processing.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // True from the helper ends processing here, so the base class never sees that key.
            if (ScreenshotHelper.HandleCmdKey(this, keyData)) return true;
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Disposes the large preview bitmap when the form closes so it does not outlive the
        /// dialog.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Done before the base call, which raises FormClosed to other listeners.
            ReleaseLargePreviewImage();
            base.OnFormClosed(e);
        }

        // ---------------- Barcode profiles ----------------

        private void PopulateBarcodeProfiles()
        {
            // Reloads profile names from a BarcodeReader and keeps the previous choice when it
            // still exists; otherwise "Default" is chosen if present, else the first name.
            // Example: names {"A","Default"} with nothing selected picks index 1. Any error is
            // swallowed, which can leave the list empty.
            try
            {
                // Read before Clear, since clearing the items can reset the edit value.
                object selected = m_cmbProfiles.EditValue;
                m_cmbProfiles.Properties.Items.Clear();
                using (var reader = new BarcodeReader(null))
                {
                    var names = reader.GetProfileNames();
                    m_cmbProfiles.Properties.Items.AddRange(names);
                    if (selected != null && m_cmbProfiles.Properties.Items.Contains(selected))
                        m_cmbProfiles.EditValue = selected;
                    else if (names.Length > 0)
                        m_cmbProfiles.EditValue = names[Array.IndexOf(names, "Default") >= 0 ? Array.IndexOf(names, "Default") : 0];
                }
            }
            catch { }
        }

        // ---------------- Thumbnails & cards ----------------

        private void LoadThumbnails()
        {
            // Opens the source PDF once and adds one card per page in page order, so a card's
            // Index equals its zero-based page number in the file.
            using (var handle = new PDFIumFileHandle(m_sourceFile, null))
            {
                int pageCount = handle.GetPageCount();
                for (int i = 0; i < pageCount; i++)
                {
                    // The thumbnail is kept in the SplitPage and also used later for blank-page
                    // detection.
                    var thumb = handle.GetPageImage(i, 110f);
                    AddPageCard(i, thumb);
                }
            }
        }

        /// <summary>
        /// Applies cached recognition results to the freshly built cards; when no cache exists for
        /// the source file, nothing changes and the status panel keeps its defaults.
        /// </summary>
        private void RestoreAutoRecogState()
        {
            m_autoRecogState = Models.AutoRecogState.TryLoad(m_sourceFile);
            if (m_autoRecogState == null) return;

            foreach (var ps in m_autoRecogState.Pages)
            {
                // Cached entries are matched by page index, and entries for pages the PDF no
                // longer has are skipped.
                var page = m_pages.FirstOrDefault(p => p.Index == ps.PageIndex);
                if (page == null) continue;

                // Only results that were actually attempted are applied, so pages never checked
                // stay unflagged and will be processed by the next detection run.
                if (ps.BlankAttempted)
                {
                    page.IsBlank = ps.IsBlank;
                    page.BlankAttempted = true;
                    // Setting the box raises its CheckedChanged handler, which again sets IsBlank
                    // and regroups, so the flag, the box and the grouping agree.
                    page.chkBlank.Checked = ps.IsBlank;
                    UpdateCardState(page);
                }
                // Barcodes are rebuilt from stored type and value pairs, since the cache holds
                // only those two parts.
                if (ps.BarcodeAttempted)
                {
                    page.Barcodes.Clear();
                    foreach (var b in ps.Barcodes)
                        page.Barcodes.Add(new Barcode { Type = b.Type, Text = b.Value });
                    page.BarcodeAttempted = true;
                    // As in DetectBarcodePages, any barcode makes the page a document start.
                    if (page.Barcodes.Count > 0) SetDocumentStart(page, true);
                    UpdateBarcodeBadge(page);
                    UpdateCardState(page);
                }
                if (ps.OcrAttempted)
                {
                    page.OcrText = ps.OcrText;
                    page.OcrAttempted = true;
                }
            }

            // The total count is recomputed once after all pages are restored and feeds the status
            // panel.
            m_totalBarcodeCount = m_pages.Sum(p => p.Barcodes.Count);
            RefreshStatusPanel();
        }

        /// <summary>
        /// Writes a full snapshot of every page's recognition state to the cache for the source
        /// file; pages are rewritten from scratch, so no stale entry survives.
        /// </summary>
        private void SaveAutoRecogState()
        {
            // The first save for a file with no earlier cache creates the state object.
            if (m_autoRecogState == null) m_autoRecogState = new Models.AutoRecogState();
            m_autoRecogState.Pages.Clear();
            foreach (var page in m_pages)
            {
                var ps = new Models.AutoRecogPageState
                {
                    PageIndex = page.Index,
                    IsBlank = page.IsBlank,
                    BlankAttempted = page.BlankAttempted,
                    BarcodeAttempted = page.BarcodeAttempted,
                    OcrText = page.OcrText,
                    OcrAttempted = page.OcrAttempted,
                    Barcodes = page.Barcodes.Select(b => new Models.AutoRecogBarcode { Type = b.Type, Value = b.Text }).ToList()
                };
                m_autoRecogState.Pages.Add(ps);
            }
            m_autoRecogState.Save(m_sourceFile);
        }

        /// <summary>
        /// Builds one page card, creates its SplitPage and wires its events; the card's controls
        /// are also stored on the SplitPage so that later code can update them without searching
        /// the control tree.
        /// </summary>
        private void AddPageCard(int index, Bitmap thumb)
        {
            var page = new SplitPage { Index = index, Thumbnail = thumb };

            var card = new Panel
            {
                Width = 260,
                Height = 376,
                BorderStyle = BorderStyle.FixedSingle,
                Margin = new Padding(8),
                BackColor = Color.White
            };

            var pictureBox = new PictureBox
            {
                Width = 240,
                Height = 240,
                Left = 8,
                Top = 36,
                SizeMode = PictureBoxSizeMode.Zoom,
                Image = thumb,
                BorderStyle = BorderStyle.FixedSingle
            };

            // Badge over the thumbnail's lower right corner, shown only when the page has
            // barcodes; UpdateBarcodeBadge sets it and its tooltip.
            var badge = new Label
            {
                Text = "BC",
                Left = 200,
                Top = 238,
                Width = 42,
                Height = 28,
                BackColor = Color.FromArgb(230, Color.Gold),
                ForeColor = Color.Black,
                Font = new Font(FontFamily.GenericSansSerif, 9f, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleCenter,
                Visible = false
            };

            // Preview button aligned with the thumbnail's right edge: 8 + 240 - 22 gives Left 226.
            var lensButton = new PictureBox
            {
                Image = GetLensIcon(),
                SizeMode = PictureBoxSizeMode.Zoom,
                Width = 22,
                Height = 22,
                Left = pictureBox.Left + pictureBox.Width - 22,
                Top = 6,
                BackColor = Color.FromArgb(230, Color.White),
                BorderStyle = BorderStyle.FixedSingle,
                Cursor = Cursors.Hand
            };
            m_toolTip.SetToolTip(lensButton, "Seitenvorschau anzeigen");
            // Opens the overlay and renders the large image for this page.
            lensButton.Click += (s, e) => ShowPagePreview(page);

            // Clicking the picture or the card background selects the page, which updates the pane
            // and the status labels.
            pictureBox.Click += (s, e) => SelectPage(page);
            card.Click += (s, e) => SelectPage(page);

            // Drag-to-reorder
            card.AllowDrop = true;
            // Pressing the left button on the card or the picture starts a drag at once, so any
            // click on these surfaces is also a drag start.
            card.MouseDown += (s, e) => Card_MouseDown(page, e);
            card.DragEnter += (s, e) => { e.Effect = DragDropEffects.Move; };
            card.DragDrop += (s, e) => Card_DragDrop(page, e);
            pictureBox.MouseDown += (s, e) => Card_MouseDown(page, e);

            // Selection box: it only marks pages and does not change m_selectedPage.
            var chkSelect = new CheckEdit
            {
                Left = 8,
                Top = 6,
                Width = 22,
                Height = 22
            };
            // Keeps IsSelected and m_selectedIndices in step with the box, then refreshes the
            // status labels and the pane.
            chkSelect.CheckedChanged += (s, e) =>
            {
                page.IsSelected = chkSelect.Checked;
                if (chkSelect.Checked) m_selectedIndices.Add(page.Index);
                else m_selectedIndices.Remove(page.Index);
                RefreshStatusPanel();
                LoadPropertyPaneForSelectedPage(BuildGroups());
            };

            var lblNumber = new Label
            {
                Text = "Seite " + (index + 1),
                Left = 8,
                Top = 280,
                Width = 240,
                TextAlign = ContentAlignment.MiddleCenter
            };

            // Split box: ticking it makes this page the first page of a new document part.
            var chkSplit = new CheckEdit
            {
                Text = "Neues Dokument hier",
                Left = 8,
                Top = 308,
                Width = 240
            };
            // A user change marks or clears the start, recolours the card, selects the page and
            // regroups. Changes made through SetDocumentStart return at once because of the
            // suppress flag.
            chkSplit.CheckedChanged += (s, e) =>
            {
                if (m_suppressCheckEvents) return;
                page.IsDocumentStart = chkSplit.Checked;
                UpdateCardState(page);
                SelectPage(page);
                RefreshGroupsAndPane();
            };

            // Blank box: BuildGroups leaves blank pages out of every output part.
            var chkBlank = new CheckEdit
            {
                Text = "Leer",
                Left = 8,
                Top = 334,
                Width = 240
            };
            // There is no suppress check here, so changes made from code, such as in
            // DetectBlankPages, regroup as well.
            chkBlank.CheckedChanged += (s, e) =>
            {
                page.IsBlank = chkBlank.Checked;
                UpdateCardState(page);
                RefreshGroupsAndPane();
            };

            card.Controls.Add(pictureBox);
            card.Controls.Add(chkSelect);
            card.Controls.Add(badge);
            card.Controls.Add(lensButton);
            card.Controls.Add(lblNumber);
            card.Controls.Add(chkSplit);
            card.Controls.Add(chkBlank);
            // Sends the thumbnail behind the other controls so the check box, the badge and the
            // preview button sit on top of it.
            pictureBox.SendToBack();

            page.PictureBox = pictureBox;
            page.chkSelect = chkSelect;
            page.chkSplit = chkSplit;
            page.chkBlank = chkBlank;
            page.BarcodeBadge = badge;
            page.ZoomButton = lensButton;
            page.Card = card;

            // Card order in m_flow and page order in m_pages start out the same; Card_DragDrop
            // moves both together.
            m_pages.Add(page);
            m_flow.Controls.Add(card);
        }

        /// <summary>
        /// Card colour precedence: blank wins over document start, which wins over plain white, so
        /// a blank start page shows grey.
        /// </summary>
        private void UpdateCardState(SplitPage page)
        {
            if (page.IsBlank)
                page.Card.BackColor = Color.FromArgb(245, 245, 245);
            else if (page.IsDocumentStart)
                page.Card.BackColor = Color.FromArgb(232, 246, 255);
            else
                page.Card.BackColor = Color.White;
        }

        /// <summary>
        /// Sets the start flag and brings the split box into line without running its handler;
        /// callers recolour the card and regroup themselves.
        /// </summary>
        private void SetDocumentStart(SplitPage page, bool value)
        {
            page.IsDocumentStart = value;
            // The box is touched only when it differs, which avoids needless events and works for
            // pages whose box was never created.
            if (page.chkSplit != null && page.chkSplit.Checked != value)
            {
                m_suppressCheckEvents = true;
                try { page.chkSplit.Checked = value; }
                finally { m_suppressCheckEvents = false; }
            }
        }

        /// <summary>
        /// Starts a move drag of this page; DoDragDrop blocks until the drop ends.
        /// </summary>
        private void Card_MouseDown(SplitPage page, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) return;
            m_dragPage = page;
            page.Card.DoDragDrop(page, DragDropEffects.Move);
        }

        /// <summary>
        /// Moves the dragged page to the target's position in both m_pages and the flow panel.
        /// Example: order [0,1,2,3], dragging 3 onto 1 gives from 3 and to 1; RemoveAt yields
        /// [0,1,2], and Insert at 1 yields [0,3,1,2].
        /// </summary>
        private void Card_DragDrop(SplitPage targetPage, DragEventArgs e)
        {
            // Dropping on itself or with no drag source does nothing.
            if (m_dragPage == null || m_dragPage == targetPage) return;
            int from = m_pages.IndexOf(m_dragPage);
            int to = m_pages.IndexOf(targetPage);
            if (from < 0 || to < 0) return;
            m_pages.RemoveAt(from);
            m_pages.Insert(to, m_dragPage);
            // The card takes the target card's child index, so the visible order follows the list
            // order.
            m_flow.Controls.SetChildIndex(m_dragPage.Card, m_flow.Controls.GetChildIndex(targetPage.Card));
            m_dragPage = null;
            // Groups depend on list order, so stale metadata keys are pruned and the pane is
            // refreshed.
            RefreshGroupsAndPane();
        }

        /// <summary>
        /// Rebuilds the groups, drops metadata whose key no longer starts a group, and reloads the
        /// pane. Example: merging the groups starting at 0 and 3 by clearing page 3's start removes
        /// the entry under key 3 together with its doc type and fields.
        /// </summary>
        private void RefreshGroupsAndPane()
        {
            var groups = BuildGroups();
            var validKeys = new HashSet<int>(groups.Where(g => g.Count > 0).Select(g => g[0]));
            foreach (var stale in m_groupMeta.Keys.Where(k => !validKeys.Contains(k)).ToList())
                m_groupMeta.Remove(stale);
            LoadPropertyPaneForSelectedPage(groups);
        }

        /// <summary>
        /// Returns the group that holds the page's Index, or null for a null page or a blank page
        /// left out of every group.
        /// </summary>
        private List<int> FindGroupForPage(List<List<int>> groups, SplitPage page)
        {
            if (page == null) return null;
            return groups.FirstOrDefault(g => g.Contains(page.Index));
        }

        /// <summary>
        /// Finds the group of the selected page, or else of the first card, and makes its metadata
        /// active, creating an empty entry on first visit. Then it shows the stored doc type and
        /// rebuilds the field editors. With no page or no group, the metadata is set to null and
        /// the controls keep their old contents.
        /// </summary>
        private void LoadPropertyPaneForSelectedPage(List<List<int>> groups)
        {
            SplitPage selected = m_selectedPage ?? m_pages.FirstOrDefault();
            if (selected == null)
            {
                m_activeGroupMeta = null;
                return;
            }

            var group = FindGroupForPage(groups, selected);
            if (group == null || group.Count == 0)
            {
                m_activeGroupMeta = null;
                return;
            }

            // The group's first page index is the metadata key used throughout, including by
            // split, heuristic saving and feedback.
            int firstPageId = group[0];
            SplitGroupMeta meta;
            if (!m_groupMeta.TryGetValue(firstPageId, out meta))
            {
                meta = new SplitGroupMeta();
                m_groupMeta[firstPageId] = meta;
            }
            m_activeGroupMeta = meta;

            // The combo is moved without its change handler firing, because that handler would
            // clear the fields of the group that was just loaded.
            m_suppressDocTypeEvents = true;
            try { SelectComboItemByMaskId(meta.MaskId); }
            finally { m_suppressDocTypeEvents = false; }

            BuildFieldEditorsForActiveGroup();
        }

        // ---------------- Large preview ----------------

        private void ShowPagePreview(SplitPage page)
        {
            // Sizes and centres the panel before showing it, opens the image tab and renders this
            // page at the larger preview size.
            PositionPreviewOverlay();
            m_previewBackdrop.Visible = true;
            m_previewPanel.Visible = true;
            m_previewBackdrop.BringToFront();
            m_previewPanel.BringToFront();
            m_previewTabs.SelectedTabPage = m_tabImage;
            SelectPage(page, true);
        }

        private void HidePagePreview()
        {
            m_previewBackdrop.Visible = false;
            m_previewPanel.Visible = false;
            ReleaseLargePreviewImage();
        }

        /// <summary>
        /// Centres the preview in the client area, capped at 700 by 680 pixels. Example: client 980
        /// by 720 gives width min(700, 900) = 700 and height min(680, 660) = 660, at left 140 and
        /// top 30.
        /// </summary>
        private void PositionPreviewOverlay()
        {
            Size overlaySize = new Size(Math.Min(700, this.ClientSize.Width - 80), Math.Min(680, this.ClientSize.Height - 60));
            m_previewPanel.Bounds = new Rectangle(
                (this.ClientSize.Width - overlaySize.Width) / 2,
                (this.ClientSize.Height - overlaySize.Height) / 2,
                overlaySize.Width,
                overlaySize.Height);
            // The close button stays in the top right corner, 4 pixels from each edge.
            m_btnClosePreview.Location = new Point(overlaySize.Width - m_btnClosePreview.Width - 4, 4);
        }

        /// <summary>
        /// Makes the page current: sets the header, the barcode list, the pane and the status
        /// labels, and refreshes the fulltext tab if it is showing. The large image is rendered
        /// only while the overlay is visible or when asked, so browsing with the preview closed
        /// does not render pages.
        /// </summary>
        private void SelectPage(SplitPage page, bool renderLargePreview = false)
        {
            if (page == null) return;
            m_selectedPage = page;
            m_previewHeader.Text = "Seite " + (page.Index + 1);

            UpdatePreviewBarcodeList(page);
            LoadPropertyPaneForSelectedPage(BuildGroups());
            RefreshStatusPanel();

            if (m_previewTabs != null && m_previewTabs.SelectedTabPage == m_tabFulltext)
                RefreshPreviewFulltextTab();

            // Returns before any PDF work unless the preview is open or was just requested.
            if (!m_previewPanel.Visible && !renderLargePreview) return;

            // Render the image on demand to avoid keeping PDFium bitmaps alive while
            // users browse pages.
            var old = m_largePreview.Image;
            // The old image is detached before it is disposed, so the picture box never paints a
            // disposed bitmap.
            m_largePreview.Image = null;
            if (old != null) old.Dispose();

            // A new handle is opened for each render and closed straight after, so no handle stays
            // on the source file between renders.
            using (var handle = new PDFIumFileHandle(m_sourceFile, null))
            {
                m_largePreview.Image = handle.GetPageImage(page.Index, 180f);
            }
        }

        /// <summary>
        /// Fills the preview's barcode tab with one "Type: Text" line per barcode, or a single
        /// placeholder line when there are none.
        /// </summary>
        private void UpdatePreviewBarcodeList(SplitPage page)
        {
            m_previewBarcodeDetail.Items.Clear();
            if (page == null || page.Barcodes.Count == 0)
            {
                m_previewBarcodeDetail.Items.Add("Keine Barcodes erkannt");
                return;
            }

            foreach (var barcode in page.Barcodes)
                m_previewBarcodeDetail.Items.Add(FormatBarcode(barcode));
        }

        /// <summary>
        /// Setting the text can trigger OCR for the selected page through BuildFulltextInfoText, so
        /// it runs only when the tab is shown.
        /// </summary>
        private void RefreshPreviewFulltextTab()
        {
            m_previewFulltextDetail.Text = BuildFulltextInfoText(m_selectedPage);
        }

        /// <summary>
        /// Refreshes the three status lines: fulltext availability, barcode totals with up to two
        /// codes of the selected page, and the AI document count.
        /// </summary>
        private void RefreshStatusPanel()
        {
            // Fulltext status (no truncated text - [Info] link shows full text)
            string ftStatus = m_fulltextAvailable ? "Volltext: verfügbar" : "Volltext: -";
            m_lblFulltextStatus.Text = ftStatus;

            // Barcode status
            string bcForPage = "Barcodes: " + m_totalBarcodeCount + " erkannt";
            if (m_selectedPage != null && m_selectedPage.Barcodes.Count > 0)
            {
                // At most two barcodes are listed. Example: three codes on page 2 give "Barcodes:
                // 5 erkannt | Seite 2: QR: A, EAN: B...".
                bcForPage += " | Seite " + (m_selectedPage.Index + 1) + ": " +
                    string.Join(", ", m_selectedPage.Barcodes.Select(b => b.Type + ": " + b.Text).Take(2));
                if (m_selectedPage.Barcodes.Count > 2)
                    bcForPage += "...";
            }
            m_lblBarcodeStatus.Text = bcForPage;

            // AI status shows number of detected document groups after a recognition run
            if (string.IsNullOrEmpty(m_lastAIResponse))
            {
                m_lblAIStatus.Text = "KI: -";
            }
            else
            {
                // The count comes from the current grouping, so it follows manual edits made after
                // the AI run.
                int groupCount = BuildGroups().Count;
                m_lblAIStatus.Text = "KI: " + groupCount + " Dokument(e) erkannt";
            }
        }

        /// <summary>
        /// Shows the last AI request and response in a modal dialog with two read-only tabs;
        /// placeholders appear before the first run.
        /// </summary>
        private void ShowAIInfoDialog()
        {
            using (var dlg = new Form())
            {
                dlg.Text = "KI-Informationen";
                dlg.Size = new Size(820, 580);
                dlg.MinimumSize = new Size(500, 400);
                dlg.StartPosition = FormStartPosition.CenterParent;
                dlg.Font = new Font(FontFamily.GenericMonospace, 9f);

                var tabs = new TabControl { Dock = DockStyle.Fill };
                var tabInput = new TabPage("Eingabe (Input)");
                var txtInput = new TextBox
                {
                    Dock = DockStyle.Fill,
                    Multiline = true,
                    ScrollBars = ScrollBars.Both,
                    ReadOnly = true,
                    WordWrap = false,
                    Text = string.IsNullOrEmpty(m_lastAIRequest)
                        ? "Noch keine KI-Erkennung durchgeführt."
                        : m_lastAIRequest
                };
                tabInput.Controls.Add(txtInput);

                var tabOutput = new TabPage("Ausgabe (Output)");
                var txtOutput = new TextBox
                {
                    Dock = DockStyle.Fill,
                    Multiline = true,
                    ScrollBars = ScrollBars.Both,
                    ReadOnly = true,
                    WordWrap = false,
                    Text = string.IsNullOrEmpty(m_lastAIResponse)
                        ? "Noch keine KI-Antwort vorhanden."
                        : m_lastAIResponse
                };
                tabOutput.Controls.Add(txtOutput);

                tabs.TabPages.Add(tabInput);
                tabs.TabPages.Add(tabOutput);

                var btnClose = new Button
                {
                    Text = "Schließen",
                    Dock = DockStyle.Bottom,
                    Height = 32,
                    DialogResult = DialogResult.OK
                };

                dlg.Controls.Add(tabs);
                dlg.Controls.Add(btnClose);
                dlg.AcceptButton = btnClose;
                // Disposed by the using block once closed; the button's DialogResult closes the
                // dialog.
                dlg.ShowDialog(this);
            }
        }

        /// <summary>
        /// Text for the barcode info box: the document total, then the selected page's barcodes,
        /// one per line.
        /// </summary>
        private string BuildBarcodeInfoText(SplitPage page)
        {
            var sb = new System.Text.StringBuilder();
            sb.AppendLine("Gesamt im Dokument: " + m_totalBarcodeCount + " Barcode(s) erkannt.");
            sb.AppendLine();

            if (page == null)
            {
                sb.Append("Keine Seite ausgewählt.");
                return sb.ToString();
            }

            sb.AppendLine("Seite " + (page.Index + 1) + ":");
            if (page.Barcodes.Count == 0)
                sb.Append("Keine Barcodes auf dieser Seite erkannt.");
            else
            {
                foreach (var b in page.Barcodes)
                    sb.AppendLine("  " + FormatBarcode(b));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Fulltext for a page, or a message explaining why there is none. While the OCR box is
        /// off, it does not run OCR even if text is cached.
        /// </summary>
        private string BuildFulltextInfoText(SplitPage page)
        {
            if (page == null)
                return "Keine Seite ausgewählt.";

            if (!m_chkOcr.Checked)
                return "OCR (Tesseract) ist derzeit deaktiviert. Aktivieren Sie die Option \"OCR\", um Volltext zu erzeugen.";

            string error;
            // May run OCR for this page now; a failure is returned through the error argument
            // instead of being thrown.
            string text = GetPageOcrText(page, out error);
            if (error != null)
                return "Volltexterkennung fehlgeschlagen: " + error;

            return string.IsNullOrWhiteSpace(text) ? "Kein Text auf dieser Seite erkannt." : text;
        }

        /// <summary>
        /// Runs OCR for the page at most once per cached state. The page is marked attempted before
        /// OCR runs, so a failure is not retried: the error reaches only this call, and later calls
        /// return the stored text, which stays null after a failure. Every attempt is saved to the
        /// cache.
        /// </summary>
        private string GetPageOcrText(SplitPage page, out string error)
        {
            error = null;
            if (page.OcrAttempted) return page.OcrText;

            page.OcrAttempted = true;
            try
            {
                page.OcrText = ExtractOcrText(new List<int> { page.Index });
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            // Saving after each page means an interrupted run keeps the pages already processed.
            SaveAutoRecogState();
            return page.OcrText;
        }

        // ---------------- Auto-recognition (blank pages, barcodes) ----------------

        private void BtnDetect_Click(object sender, EventArgs e)
        {
            // Fulltext is shown as available based on the OCR box alone, whether or not OCR has
            // produced any text.
            m_fulltextAvailable = m_chkOcr.Checked;
            using (new WaitCursor())
            {
                // Blank pages come first, then barcodes, then AI, so the AI request includes the
                // blank flags, barcodes and starts found before it.
                if (m_chkUseBlankPages.Checked)
                    DetectBlankPages();
                if (m_chkUseBarcodes.Checked)
                    DetectBarcodePages();

                // AI detection
                string scenario = Convert.ToString(m_cmbAIScenario.EditValue);
                if (scenario != "Kein")
                    RunAIDetection(scenario);
            }

            // Recomputed here because barcode detection may have filled new pages.
            m_totalBarcodeCount = m_pages.Sum(p => p.Barcodes.Count);
            RefreshStatusPanel();
            // Clears the progress text left by the detection loops.
            UpdateStatus(string.Empty);
            XtraMessageBox.Show(this, "Erkennung abgeschlossen.", "Aufteilen");
        }

        // ---------------- AI detection ----------------

        private void RunAIDetection(string scenario)
        {
            // Synchronous AI run on the UI thread. It makes sure every page has OCR text, builds a
            // JSON request with page data and ECM type and field names, posts it to the scenario
            // endpoint, and applies the answer. Failures are reported in a message box and leave
            // the page state unchanged.
            string baseUrl = GetInferenceBaseUrl();
            string endpoint = GetScenarioEndpoint(scenario);
            // The trailing slash is trimmed from the base, so joining it with an endpoint that
            // starts with a slash never doubles the slash.
            string url = baseUrl.TrimEnd('/') + endpoint;

            // Lese ALLE Seiten — nicht nur gecachte
            int totalPages = m_pages.Count;
            // Pages with an OCR attempt are skipped, including failed ones, which are sent with
            // empty text.
            for (int i = 0; i < totalPages; i++)
            {
                var p = m_pages[i];
                if (p.OcrAttempted) continue;
                UpdateStatus($"OCR — Seite {i + 1} von {totalPages}");
                string err;
                GetPageOcrText(p, out err);
            }

            UpdateStatus($"KI — {totalPages} Seiten werden analysiert …");

            // One entry per card in current list order, each with its barcodes, OCR text, blank
            // and start flags, a stable learning id and an empty metadata object.
            var pages = m_pages.Select(p =>
            {
                string lid;
                if (!m_pageLearnIds.TryGetValue(p.Index, out lid))
                {
                    lid = Guid.NewGuid().ToString("N");
                    m_pageLearnIds[p.Index] = lid;
                }
                return new
                {
                    pageIndex = p.Index,
                    barcodes = p.Barcodes.Select(b => new { type = b.Type, value = b.Text }).ToArray(),
                    ocr = p.OcrText ?? string.Empty,
                    isBlank = p.IsBlank,
                    learningId = lid,
                    isDocumentStart = p.IsDocumentStart,
                    metadata = new Dictionary<string, string>()
                };
            }).ToList();

            // Get ECM doc types and field names from the active profile
            string[] ecmDocTypes = GetEcmDocTypes();
            // Both lists come back empty unless the active connection profile is of type NGX.
            string[] ecmFieldNames = GetEcmFieldNames();

            var request = new
            {
                ecmDocTypes = ecmDocTypes,
                ecmFieldNames = ecmFieldNames,
                pages = pages
            };

            // Indented and relaxed escaping keep umlauts readable in the request text, which is
            // stored for the info dialog and also sent as the body.
            string requestJson = System.Text.Json.JsonSerializer.Serialize(request,
                new System.Text.Json.JsonSerializerOptions
                {
                    WriteIndented = true,
                    Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping
                });
            // Stored before sending, so the info dialog can show the request even when the call
            // fails.
            m_lastAIRequest = requestJson;

            try
            {
                // No timeout is set here, so the request uses the default of HttpWebRequest.
                var httpRequest = System.Net.WebRequest.Create(url) as System.Net.HttpWebRequest;
                httpRequest.Method = "POST";
                httpRequest.ContentType = "application/json";
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(requestJson);
                httpRequest.ContentLength = bytes.Length;
                using (var stream = httpRequest.GetRequestStream())
                {
                    stream.Write(bytes, 0, bytes.Length);
                }

                // The whole body is read as UTF-8 and handed to ApplyAIResult, which also records
                // it as the last response.
                using (var response = httpRequest.GetResponse() as System.Net.HttpWebResponse)
                using (var reader = new System.IO.StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8))
                {
                    string json = reader.ReadToEnd();
                    ApplyAIResult(json);
                }
            }
            catch (System.Net.WebException wex) when (wex.Response != null)
            {
                // An HTTP error status with a body is caught here; the server's text is read when
                // possible and appended to the message.
                string serverBody = string.Empty;
                try
                {
                    using (var errReader = new System.IO.StreamReader(wex.Response.GetResponseStream(), System.Text.Encoding.UTF8))
                        serverBody = errReader.ReadToEnd();
                }
                catch { }
                XtraMessageBox.Show(this,
                    "KI-Erkennung fehlgeschlagen.\n\nURL: " + url + "\n\nFehler: " + wex.Message + (string.IsNullOrEmpty(serverBody) ? "" : "\n\nServer: " + serverBody),
                    "KI-Szenario", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show(this,
                    "KI-Erkennung fehlgeschlagen.\n\nURL: " + url + "\n\nFehler: " + ex.Message,
                    "KI-Szenario", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Accepts two response shapes: an object with "learning_id" and a "pages" array, or a bare
        /// array. The first element decides the format: per-page items with "page_id" and
        /// "start_document", or group items with "page_ids". All existing starts are cleared first,
        /// so the answer fully replaces them, while metadata entries are reused and updated key by
        /// key.
        /// </summary>
        private void ApplyAIResult(string responseJson)
        {
            // Recorded before parsing, so even an unusable answer appears in the info dialog and
            // makes the AI status show a count.
            m_lastAIResponse = responseJson;
            try
            {
                using (var doc = System.Text.Json.JsonDocument.Parse(responseJson))
                {
                    System.Text.Json.JsonElement pages;
                    // The object form must carry both "learning_id" and "pages"; an object lacking
                    // either one is ignored entirely.
                    if (doc.RootElement.ValueKind == System.Text.Json.JsonValueKind.Object
                        && doc.RootElement.TryGetProperty("learning_id", out var lidEl)
                        && doc.RootElement.TryGetProperty("pages", out pages))
                    {
                        m_lastLearningId = lidEl.GetString() ?? string.Empty;
                    }
                    else if (doc.RootElement.ValueKind == System.Text.Json.JsonValueKind.Array)
                    {
                        pages = doc.RootElement;
                    }
                    else return;

                    // In the object form, "pages" must itself be an array, or nothing is applied.
                    if (pages.ValueKind != System.Text.Json.JsonValueKind.Array) return;

                    var arr = pages.EnumerateArray().ToList();
                    // An empty array returns before the starts are reset, so the current split
                    // survives.
                    if (arr.Count == 0) return;

                    // Check if this is the new group-based format (has "page_ids") or old page-based ("page_id")
                    bool isPageBased = arr[0].TryGetProperty("page_id", out _)
                        && arr[0].TryGetProperty("start_document", out _);

                    // Reset all document starts
                    foreach (var p in m_pages)
                        SetDocumentStart(p, false);

                    // Per-page format: each item marks or skips one page, and a start item may
                    // also carry a doc type and metadata for the group it opens.
                    if (isPageBased)
                    {
                        // Legacy: per-page data
                        foreach (var item in arr)
                        {
                            // Items without a usable integer "page_id", or naming a page that has
                            // no card, are skipped.
                            if (!item.TryGetProperty("page_id", out var pidEl) || pidEl.ValueKind != System.Text.Json.JsonValueKind.Number || !pidEl.TryGetInt32(out int pageId)) continue;
                            var p = m_pages.FirstOrDefault(page => page.Index == pageId);
                            if (p == null) continue;
                            // A missing "start_document" counts as false.
                            bool start = item.TryGetProperty("start_document", out var sdEl) && sdEl.GetBoolean();
                            if (start)
                            {
                                SetDocumentStart(p, true);
                                // Existing metadata for this start page is kept and only
                                // overwritten where the answer provides values.
                                var meta = m_groupMeta.ContainsKey(pageId) ? m_groupMeta[pageId] : new SplitGroupMeta();
                                m_groupMeta[pageId] = meta;
                                if (item.TryGetProperty("doctype", out var dtEl) && dtEl.ValueKind == System.Text.Json.JsonValueKind.String)
                                {
                                    meta.MaskName = dtEl.GetString();
                                    SetGroupDocTypeByName(pageId, meta.MaskName);
                                }
                                // Every metadata property is stored as its JSON text, so numbers
                                // and nested values become strings.
                                if (item.TryGetProperty("metadata", out var mdEl))
                                {
                                    foreach (var kv in mdEl.EnumerateObject())
                                        meta.FieldValues[kv.Name] = kv.Value.ToString();
                                }
                            }
                        }
                    }
                    else
                    {
                        // New group-based format: each element has "page_ids" array
                        foreach (var grp in arr)
                        {
                            // Group format: each element lists its page indices, and the first
                            // index is the group's start and its metadata key.
                            if (!grp.TryGetProperty("page_ids", out var pidsEl) || pidsEl.ValueKind != System.Text.Json.JsonValueKind.Array) continue;
                            // Entries that are not integers are dropped. Example: [4, "x", 5]
                            // yields [4, 5], and page 4 becomes a start.
                            var pageIds = pidsEl.EnumerateArray().Where(p => p.ValueKind == System.Text.Json.JsonValueKind.Number && p.TryGetInt32(out _)).Select(p => p.GetInt32()).ToList();
                            if (pageIds.Count == 0) continue;

                            // The first listed index is used as given, so the order the service
                            // sends decides the start page.
                            int startId = pageIds[0];
                            var p = m_pages.FirstOrDefault(page => page.Index == startId);
                            if (p != null) SetDocumentStart(p, true);

                            // Metadata is stored under the start index even when no card has that
                            // index.
                            var meta = m_groupMeta.ContainsKey(startId) ? m_groupMeta[startId] : new SplitGroupMeta();
                            m_groupMeta[startId] = meta;

                            if (grp.TryGetProperty("doctype", out var dtEl) && dtEl.ValueKind == System.Text.Json.JsonValueKind.String)
                            {
                                meta.MaskName = dtEl.GetString();
                                SetGroupDocTypeByName(startId, meta.MaskName);
                            }
                            if (grp.TryGetProperty("metadata", out var mdEl))
                            {
                                foreach (var kv in mdEl.EnumerateObject())
                                    meta.FieldValues[kv.Name] = kv.Value.ToString();
                            }
                        }
                    }

                    // Cards are recoloured once at the end, after all starts are final.
                    foreach (var p in m_pages) UpdateCardState(p);
                }
            }
            catch
            {
                // Ignore malformed AI response
            }
        }

        /// <summary>
        /// Shows progress in the bottom bar and pumps pending messages, so the caption repaints
        /// during the long loops that run on the UI thread.
        /// </summary>
        private void UpdateStatus(string text)
        {
            m_barStatus.Caption = text;
            System.Windows.Forms.Application.DoEvents();
        }

        private static string GetInferenceBaseUrl()
        {
            return AIKeywordingClient.GetInferenceBaseUrl();
        }

        /// <summary>
        /// Maps a combo choice to a scenario endpoint; any other value, including "Belege", uses
        /// the "Belege" endpoint.
        /// </summary>
        private static string GetScenarioEndpoint(string scenario)
        {
            switch (scenario)
            {
                case "Lebenslauf": return AIKeywordingClient.ResolveScenarioEndpointLocal("Lebenslauf");
                case "Fahrzeugdokumente": return AIKeywordingClient.ResolveScenarioEndpointLocal("Fahrzeugdokumente");
                default: return AIKeywordingClient.ResolveScenarioEndpointLocal("Belege");
            }
        }

        /// <summary>
        /// Document type names from the ECM system for the AI request. Only NGX profiles are
        /// queried, blocking on the client's load, and any error or missing data gives an empty
        /// array.
        /// </summary>
        private static string[] GetEcmDocTypes()
        {
            try
            {
                // The registry's active profile wins over the single configured profile; with
                // neither, the type is empty and nothing is queried.
                string type = (Program.ConnectionRegistry?.ActiveProfile?.Type ?? Program.ConnectionProfile?.Type ?? string.Empty);
                if (string.Equals(type, "NGX", StringComparison.OrdinalIgnoreCase))
                {
                    var client = CreateNgxClient();
                    if (client == null) return new string[0];
                    client.EnsureLoadedAsync().GetAwaiter().GetResult();
                    return client.DocumentTypes?.Results?.Where(dt => dt.Name != null).Select(dt => dt.Name).ToArray() ?? new string[0];
                }
            }
            catch { }
            return new string[0];
        }

        /// <summary>
        /// Custom field names from the ECM system, resolved the same way as GetEcmDocTypes, with an
        /// empty array on any failure.
        /// </summary>
        private static string[] GetEcmFieldNames()
        {
            try
            {
                string type = (Program.ConnectionRegistry?.ActiveProfile?.Type ?? Program.ConnectionProfile?.Type ?? string.Empty);
                if (string.Equals(type, "NGX", StringComparison.OrdinalIgnoreCase))
                {
                    var client = CreateNgxClient();
                    if (client == null) return new string[0];
                    client.EnsureLoadedAsync().GetAwaiter().GetResult();
                    return client.CustomFields?.Results?.Where(f => f.Name != null).Select(f => f.Name).ToArray() ?? new string[0];
                }
            }
            catch { }
            return new string[0];
        }

        /// <summary>
        /// Builds a client for the active profile, using token authentication when a token is set
        /// and user name and password otherwise; returns null without a profile.
        /// </summary>
        private static Belveza.ECM.PaperlessNGX.PaperlessClient CreateNgxClient()
        {
            var profile = Program.ConnectionRegistry?.ActiveProfile ?? Program.ConnectionProfile;
            if (profile == null) return null;
            return !string.IsNullOrEmpty(profile.Token)
                ? new Belveza.ECM.PaperlessNGX.PaperlessClient(profile.IndexServerURL, profile.Token)
                : new Belveza.ECM.PaperlessNGX.PaperlessClient(profile.IndexServerURL, profile.UserName, profile.PasswordDecrypted);
        }

        /// <summary>
        /// Sets the group's MaskId to the first combo item whose name part equals maskName,
        /// ignoring case; an unknown or empty name leaves MaskId unchanged. The metadata entry must
        /// already exist, and both callers create it first.
        /// </summary>
        private void SetGroupDocTypeByName(int firstPageId, string maskName)
        {
            if (string.IsNullOrEmpty(maskName)) return;
            // the type list holds "<id> - <name>" (PopulateDocTypes)
            foreach (object item in m_cmbDocType.Properties.Items)
            {
                string txt = Convert.ToString(item);
                int id = ParseMaskIdFromComboItem(item);
                // The name is the text after the first " - ". Example: "12 - Invoice" gives id 12
                // and name "Invoice". The id check skips the placeholder item, which has no " - ".
                if (id >= 0 && string.Equals(txt.Substring(txt.IndexOf(" - ", StringComparison.Ordinal) + 3), maskName, StringComparison.OrdinalIgnoreCase))
                {
                    m_groupMeta[firstPageId].MaskId = id;
                    return;
                }
            }
        }

        /// <summary>
        /// Tests each page not yet checked for blankness on its stored thumbnail, without a new
        /// render, and saves the cache only when at least one page was processed.
        /// </summary>
        private void DetectBlankPages()
        {
            int total = m_pages.Count;
            bool changed = false;
            for (int i = 0; i < total; i++)
            {
                var page = m_pages[i];
                if (page.BlankAttempted) continue;
                UpdateStatus($"Leere Seite — Seite {i + 1} von {total}");
                bool isBlank = ImageTools.IsBlank(page.Thumbnail, 97.0);
                page.IsBlank = isBlank;
                page.BlankAttempted = true;
                // Setting the box also runs its handler, which regroups the pages and refreshes
                // the pane for every changed page.
                page.chkBlank.Checked = isBlank;
                UpdateCardState(page);
                changed = true;
            }
            if (changed) SaveAutoRecogState();
        }

        /// <summary>
        /// Renders each unprocessed page to a PNG in a private temp folder, reads it with the
        /// chosen barcode profile and marks pages with barcodes as document starts. A page without
        /// barcodes keeps any start it already had.
        /// </summary>
        private void DetectBarcodePages()
        {
            // When every page is already processed, no reader, temp folder or save is created.
            if (m_pages.All(p => p.BarcodeAttempted)) return;
            string profile = Convert.ToString(m_cmbProfiles.EditValue);
            // A fresh GUID folder per run keeps concurrent runs and earlier leftovers apart.
            string tempDir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ECMCommanderSplit_" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(tempDir);

            try
            {
                using (var reader = new BarcodeReader(null))
                using (var handle = new PDFIumFileHandle(m_sourceFile, null))
                {
                    // An empty selection leaves the reader on its own default profile.
                    if (!string.IsNullOrEmpty(profile))
                        reader.ProfileName = profile;

                    int total = m_pages.Count;
                    for (int i = 0; i < total; i++)
                    {
                        var page = m_pages[i];
                        if (page.BarcodeAttempted) continue;
                        UpdateStatus($"Barcode — Seite {i + 1} von {total}");
                        string temp = System.IO.Path.Combine(tempDir, "page_" + page.Index + ".png");
                        using (var bmp = handle.GetPageImage(page.Index, 300f))
                        {
                            bmp.Save(temp, System.Drawing.Imaging.ImageFormat.Png);
                        }
                        var results = reader.ReadBarcodes(temp);
                        page.Barcodes.Clear();
                        // Only the first result's barcodes are taken for the page.
                        if (results.Count > 0 && results[0].Barcodes.Count > 0)
                            page.Barcodes.AddRange(results[0].Barcodes.Cast<Barcode>());
                        page.BarcodeAttempted = true;

                        bool isStart = page.Barcodes.Count > 0;
                        if (isStart) SetDocumentStart(page, true);
                        UpdateBarcodeBadge(page);
                        UpdateCardState(page);
                        // Reselecting refreshes the preview list and the status labels when the
                        // current page just gained results.
                        if (page == m_selectedPage) SelectPage(page);
                    }
                }
            }
            finally
            {
                // Folder removal is attempted even after a failure, and any error from it is
                // ignored.
                try { System.IO.Directory.Delete(tempDir, true); } catch { }
            }
            // Reached only when the loop finished without an exception.
            SaveAutoRecogState();
        }

        /// <summary>
        /// Shows the badge only when the page has barcodes, with a tooltip listing each as "Type:
        /// Text" on its own line; otherwise it hides the badge and clears the tooltip.
        /// </summary>
        private void UpdateBarcodeBadge(SplitPage page)
        {
            if (page.BarcodeBadge == null) return;
            bool hasBarcodes = page.Barcodes.Count > 0;
            page.BarcodeBadge.Visible = hasBarcodes;

            if (!hasBarcodes)
            {
                m_toolTip.SetToolTip(page.BarcodeBadge, string.Empty);
                return;
            }

            string tooltipText = string.Join(Environment.NewLine, page.Barcodes.Select(FormatBarcode).ToArray());
            m_toolTip.SetToolTip(page.BarcodeBadge, tooltipText);
        }

        /// <summary>
        /// Shared "Type: Text" format for the tooltip, the preview list and the info box; null
        /// gives an empty string.
        /// </summary>
        private static string FormatBarcode(Barcode barcode)
        {
            if (barcode == null) return string.Empty;
            return string.Format("{0}: {1}", barcode.Type, barcode.Text);
        }

        /// <summary>
        /// The plus button opens the editor on a copy of "Default" named "NewProfile"; the glyph
        /// button edits the current profile, or "Default" when none is chosen. After OK, the list
        /// is reloaded and the saved name selected; the combo button just opens the list.
        /// </summary>
        private void BarcodeProfile_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            if (e.Button.Kind == DevExpress.XtraEditors.Controls.ButtonPredefines.Plus)
            {
                using (var dlg = new FormBarcodeProfileEditor())
                {
                    dlg.LoadProfile("Default");
                    dlg.ProfileName = "NewProfile";
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                    {
                        // Reloaded first so the new or renamed profile exists as an item before it
                        // is selected.
                        PopulateBarcodeProfiles();
                        m_cmbProfiles.EditValue = dlg.ProfileName;
                    }
                }
            }
            else if (e.Button.Kind == DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph)
            {
                string current = Convert.ToString(m_cmbProfiles.EditValue);
                if (string.IsNullOrEmpty(current)) current = "Default";
                using (var dlg = new FormBarcodeProfileEditor())
                {
                    dlg.LoadProfile(current);
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                    {
                        PopulateBarcodeProfiles();
                        m_cmbProfiles.EditValue = dlg.ProfileName;
                    }
                }
            }
        }

        // ---------------- Property pane: doc type & indexing ----------------

        private void PopulateDocTypes()
        {
            // Fills the doc-type combo with a "(kein Dokumenttyp)" placeholder at index 0,
            // followed by "<id> - <name>" items; SetGroupDocTypeByName and
            // ParseMaskIdFromComboItem depend on this format.
            try
            {
                m_cmbDocType.Properties.Items.Clear();
                m_cmbDocType.Properties.Items.Add("(kein Dokumenttyp)");

                ELODocMaskName[] masks;
                var wrapper = Interfaces.AppEngine.IXWrapperInterface;
                // Without an interface wrapper, only the placeholder is listed.
                if (wrapper != null)
                    masks = wrapper.GetKeywordingFormNames2() ?? Array.Empty<ELODocMaskName>();
                else
                    masks = Array.Empty<ELODocMaskName>();
                foreach (var m in masks)
                {
                    // Only document masks that are not system masks are offered.
                    if (!m.DocumentMask || m.IsSystemMask) continue;
                    m_cmbDocType.Properties.Items.Add(m.ID + " - " + m.Name);
                }
                // Starts on the placeholder; no group metadata is active yet, so the change
                // handler does nothing.
                m_cmbDocType.SelectedIndex = 0;
            }
            catch { }
        }

        /// <summary>
        /// Selects the item whose text starts with "&lt;id&gt; - ", falling back to the placeholder
        /// for negative or unknown ids. The separator in the prefix stops id 1 from matching "12 -
        /// Invoice".
        /// </summary>
        private void SelectComboItemByMaskId(int maskId)
        {
            if (maskId < 0)
            {
                m_cmbDocType.SelectedIndex = 0;
                return;
            }
            string prefix = maskId.ToString() + " - ";
            for (int i = 0; i < m_cmbDocType.Properties.Items.Count; i++)
            {
                if (Convert.ToString(m_cmbDocType.Properties.Items[i]).StartsWith(prefix))
                {
                    m_cmbDocType.SelectedIndex = i;
                    return;
                }
            }
            m_cmbDocType.SelectedIndex = 0;
        }

        /// <summary>
        /// Returns the number before the first " - ", or -1 when there is no separator at position
        /// 1 or later or the part is not an integer. Example: "(kein Dokumenttyp)" gives -1, and "7
        /// - Letter" gives 7.
        /// </summary>
        private static int ParseMaskIdFromComboItem(object item)
        {
            string txt = Convert.ToString(item);
            int dash = txt.IndexOf(" - ", StringComparison.Ordinal);
            if (dash <= 0) return -1;
            int id;
            return int.TryParse(txt.Substring(0, dash), out id) ? id : -1;
        }

        /// <summary>
        /// A user choice of doc type resets the active group: the new mask id is stored, the old
        /// name, values and added fields are discarded, and the editors are rebuilt.
        /// </summary>
        private void CmbDocType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_suppressDocTypeEvents || m_activeGroupMeta == null) return;
            int maskId = ParseMaskIdFromComboItem(m_cmbDocType.SelectedItem);
            m_activeGroupMeta.MaskId = maskId;
            // The name is filled again from the resolved mask when the editors are rebuilt.
            m_activeGroupMeta.MaskName = null;
            m_activeGroupMeta.FieldValues.Clear();
            m_activeGroupMeta.AddedFieldNames.Clear();
            BuildFieldEditorsForActiveGroup();
        }

        /// <summary>
        /// Looks up a mask by id in the wrapper's cache; a negative id, a missing wrapper or any
        /// lookup error gives null.
        /// </summary>
        private static ELODocMask ResolveMask(int maskId)
        {
            if (maskId < 0) return null;
            try
            {
                var wrapper = Interfaces.AppEngine.IXWrapperInterface;
                if (wrapper == null) return null;
                return wrapper.MaskCache[maskId.ToString()];
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Lists the visible, non-system lines of the mask that the active group has not added yet;
        /// without a mask or metadata the list is empty.
        /// </summary>
        private List<ELODocMaskLine> GetAddableFields(ELODocMask mask)
        {
            var result = new List<ELODocMaskLine>();
            if (mask == null || m_activeGroupMeta == null) return result;

            foreach (ELODocMaskLine line in mask.Lines)
            {
                if (!line.Visible || line.SystemLine) continue;
                if (m_activeGroupMeta.AddedFieldNames.Contains(line.Name)) continue;
                result.Add(line);
            }
            return result;
        }

        /// <summary>
        /// Refills the add-field picker with the addable fields as "&lt;name&gt; - &lt;caption or
        /// name&gt;", and disables both the picker and the button when there is no mask or nothing
        /// is left to add.
        /// </summary>
        private void RefreshAddFieldPicker()
        {
            m_cmbAddField.Properties.Items.Clear();
            if (m_activeGroupMeta == null || m_activeGroupMeta.MaskId < 0)
            {
                m_cmbAddField.Enabled = false;
                m_btnAddField.Enabled = false;
                return;
            }

            var mask = ResolveMask(m_activeGroupMeta.MaskId);
            var addable = GetAddableFields(mask);
            foreach (var line in addable)
                m_cmbAddField.Properties.Items.Add(line.Name + " - " + (string.IsNullOrEmpty(line.Caption) ? line.Name : line.Caption));

            bool enabled = m_cmbAddField.Properties.Items.Count > 0;
            m_cmbAddField.Enabled = enabled;
            m_btnAddField.Enabled = enabled;
            if (enabled) m_cmbAddField.SelectedIndex = 0;
        }

        /// <summary>
        /// Adds the field chosen in the picker to the active group, taking the part before the
        /// first " - " as its name; a name already added is not added twice.
        /// </summary>
        private void BtnAddField_Click(object sender, EventArgs e)
        {
            if (m_activeGroupMeta == null || m_activeGroupMeta.MaskId < 0) return;
            if (m_cmbAddField.SelectedIndex < 0) return;
            string text = Convert.ToString(m_cmbAddField.SelectedItem);
            int dash = text.IndexOf(" - ", StringComparison.Ordinal);
            string fieldName = dash > 0 ? text.Substring(0, dash) : text;
            if (!m_activeGroupMeta.AddedFieldNames.Contains(fieldName))
                m_activeGroupMeta.AddedFieldNames.Add(fieldName);
            BuildFieldEditorsForActiveGroup();
        }

        /// <summary>
        /// Removes the field and its typed value from the active group and rebuilds the editors.
        /// </summary>
        private void RemoveField(string fieldName)
        {
            if (m_activeGroupMeta == null) return;
            m_activeGroupMeta.AddedFieldNames.Remove(fieldName);
            m_activeGroupMeta.FieldValues.Remove(fieldName);
            BuildFieldEditorsForActiveGroup();
        }

        /// <summary>
        /// Rebuilds the field editors for the active group from scratch: one caption, remove button
        /// and text box per added field that still exists in the mask, followed by the add-field
        /// picker. Editors write straight into the active metadata on every change.
        /// </summary>
        private void BuildFieldEditorsForActiveGroup()
        {
            m_fieldsFlow.SuspendLayout();
            m_fieldsFlow.Controls.Clear();
            m_fieldEditors.Clear();

            if (m_activeGroupMeta == null || m_activeGroupMeta.MaskId < 0)
            {
                RefreshAddFieldPicker();
                m_fieldsFlow.ResumeLayout();
                return;
            }

            var mask = ResolveMask(m_activeGroupMeta.MaskId);
            if (mask == null)
            {
                RefreshAddFieldPicker();
                m_fieldsFlow.ResumeLayout();
                return;
            }

            // The resolved mask's name replaces the stored one, so split output and feedback use
            // the mask's own name.
            m_activeGroupMeta.MaskName = mask.Name;

            var lines = mask.Lines.Cast<ELODocMaskLine>();
            // A copy is iterated because names of lines missing from the mask are removed from the
            // list during the loop.
            foreach (string fieldName in m_activeGroupMeta.AddedFieldNames.ToArray())
            {
                var capturedFieldName = fieldName;
                var line = lines.FirstOrDefault(l => l.Name == fieldName);
                if (line == null)
                {
                    m_activeGroupMeta.AddedFieldNames.Remove(fieldName);
                    continue;
                }

                var fieldGroup = new Panel { Width = 290, Height = 42, Margin = new Padding(0, 0, 0, 4) };
                var label = new Label
                {
                    Text = string.IsNullOrEmpty(line.Caption) ? line.Name : line.Caption,
                    Left = 0,
                    Top = 0,
                    Width = 240,
                    AutoEllipsis = true
                };
                var btnRemove = new SimpleButton
                {
                    Text = "x",
                    Left = 250,
                    Top = 0,
                    Width = 24,
                    Height = 18
                };
                btnRemove.Click += (s, e) => RemoveField(capturedFieldName);

                var editor = new TextEdit
                {
                    Left = 0,
                    Top = 18,
                    Width = 290
                };
                string current;
                m_activeGroupMeta.FieldValues.TryGetValue(line.Name, out current);
                // Shows the stored value, else the line's default, else an empty string. The
                // default is not written back to the metadata until the user edits the box.
                editor.EditValue = current ?? line.DefaultValue ?? string.Empty;
                var capturedLine = line; // capture in closure
                editor.EditValueChanged += (s, e) =>
                {
                    if (m_activeGroupMeta != null)
                        m_activeGroupMeta.FieldValues[capturedLine.Name] = Convert.ToString(editor.EditValue);
                };

                fieldGroup.Controls.Add(editor);
                fieldGroup.Controls.Add(btnRemove);
                fieldGroup.Controls.Add(label);

                m_fieldsFlow.Controls.Add(fieldGroup);
                m_fieldEditors.Add(Tuple.Create(line, editor));
            }

            RefreshAddFieldPicker();
            m_fieldsFlow.ResumeLayout();
        }

        // ---------------- Split action ----------------

        private void BtnSplit_Click(object sender, EventArgs e)
        {
            // Groups are built once here and the same list is used for the confirmation count, the
            // extraction, the heuristic save and the feedback.
            var groups = BuildGroups();
            if (groups.Count == 0)
            {
                XtraMessageBox.Show(this, "Es wurden keine Seiten zum Aufteilen gefunden.", "Aufteilen");
                return;
            }

            // The source is deleted after splitting, so the user must confirm the number of parts
            // first.
            if (XtraMessageBox.Show(this, "Das Dokument wird in " + groups.Count + " Teile aufgeteilt und das Original gelöscht. Fortfahren?", "Aufteilen", MessageBoxButtons.YesNo) != DialogResult.Yes)
                return;

            using (new WaitCursor())
            {
                string outputDir = System.IO.Path.GetDirectoryName(m_sourceFile);
                string baseName = System.IO.Path.GetFileNameWithoutExtension(m_sourceFile);
                // Temp copy with a unique name that the parts are cut from.
                string sourceCopy = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ECMCommanderSplitSource_" + Guid.NewGuid().ToString("N") + ".pdf");

                try
                {
                    // The viewer control may still hold the source PDF while this dialog is open.
                    // Release the large selected-page image and split from a stable temporary copy.
                    ReleaseLargePreviewImage();
                    // The copy is made after the preview image is released; an existing file at
                    // the temp name is overwritten.
                    System.IO.File.Copy(m_sourceFile, sourceCopy, true);

                    SaveHeuristic(groups, sourceCopy);

                    for (int i = 0; i < groups.Count; i++)
                    {
                        var group = groups[i];
                        // Parts are numbered from 1 in group order. Example: "Scan.pdf" gives
                        // "Scan_Teil1.pdf", "Scan_Teil2.pdf" in the same folder, and an existing
                        // part of that name is replaced.
                        string destFile = System.IO.Path.Combine(outputDir, baseName + "_Teil" + (i + 1) + ".pdf");
                        ExtractPages(sourceCopy, destFile, group);

                        SplitGroupMeta meta;
                        // A group with no metadata entry gets null, and WriteIndexAndFulltext then
                        // writes only fulltext, if any.
                        m_groupMeta.TryGetValue(group[0], out meta);
                        WriteIndexAndFulltext(destFile, group, meta);
                    }

                    // The recognition cache is removed before the source, so no cache is left for
                    // a file that no longer exists.
                    Models.AutoRecogState.Delete(m_sourceFile);
                    DeleteFileWithRetry(m_sourceFile);
                }
                finally
                {
                    // The temp copy is removed whether or not the split succeeded.
                    try { System.IO.File.Delete(sourceCopy); } catch { }
                }
            }

            // Auto-learning: send feedback if AI split was used
            string splitScenario = Convert.ToString(m_cmbAIScenario.EditValue);
            // Feedback is sent only when an AI scenario is chosen and an AI run created learning
            // ids on this form.
            if (splitScenario != "Kein" && m_pageLearnIds.Count > 0)
            {
                SendLearnFeedback(groups, splitScenario);
            }

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Passes page states and the final groups to HeuristicSaver when the configured mode, as
        /// adjusted by DevComputerChecker, is not Disabled; every error is ignored so it cannot
        /// block the split.
        /// </summary>
        private void SaveHeuristic(List<List<int>> groups, string sourceCopy)
        {
            try
            {
                var mode = ECMCommander.Configuration.DevComputerChecker.EffectiveHeuristicMode(Program.Config?.HeuristicMode ?? HeuristicMode.Disabled);
                if (mode == HeuristicMode.Disabled) return;

                var pageStates = m_pages.Select(p => new Models.AutoRecogPageState
                {
                    PageIndex = p.Index,
                    IsBlank = p.IsBlank,
                    BlankAttempted = p.BlankAttempted,
                    BarcodeAttempted = p.BarcodeAttempted,
                    OcrText = p.OcrText,
                    OcrAttempted = p.OcrAttempted,
                    Barcodes = p.Barcodes.Select(b => new Models.AutoRecogBarcode { Type = b.Type, Value = b.Text }).ToList()
                }).ToList();

                // Each group carries its first page, its pages, and the mask name as both doctype
                // and mask name, with empty fields when it has no metadata.
                var splitGroups = groups.Select(g =>
                {
                    SplitGroupMeta meta;
                    m_groupMeta.TryGetValue(g[0], out meta);
                    return new Models.HeuristicSplitGroup
                    {
                        FirstPageIndex = g[0],
                        PageIndices = g,
                        Doctype = meta?.MaskName,
                        MaskName = meta?.MaskName,
                        FieldValues = meta?.FieldValues ?? new Dictionary<string, string>()
                    };
                }).ToList();

                Models.HeuristicSaver.Save(m_sourceFile, sourceCopy, pageStates, splitGroups, mode);
            }
            catch { }
        }

        /// <summary>
        /// Posts the final grouping to the service's training endpoint: for each group, its pages,
        /// the learning ids of those pages, the mask name and the field values. All errors are
        /// ignored.
        /// </summary>
        private void SendLearnFeedback(List<List<int>> groups, string scenario)
        {
            // Best-effort: send corrections to /training/manual.
            try
            {
                var baseUrl = GetInferenceBaseUrl();
                var url = baseUrl.TrimEnd('/') + "/training/manual";

                var corrections = groups.Select(g =>
                {
                    int firstPageId = g[0];
                    SplitGroupMeta meta;
                    m_groupMeta.TryGetValue(firstPageId, out meta);
                    // Pages with no learning id, added after the AI run, are left out of a group's
                    // id list.
                    var ids = g.Select(pid =>
                    {
                        string lid;
                        return m_pageLearnIds.TryGetValue(pid, out lid) ? lid : null;
                    }).Where(lid => lid != null).ToList();

                    return new
                    {
                        page_ids = g,
                        learning_ids = ids,
                        doctype = meta?.MaskName,
                        corrected_fields = meta?.FieldValues ?? new Dictionary<string, string>()
                    };
                }).ToList();

                // The learning id comes from the last AI response, else from any stored page id,
                // else a new GUID.
                string lid2 = !string.IsNullOrEmpty(m_lastLearningId)
                    ? m_lastLearningId
                    : m_pageLearnIds.Values.FirstOrDefault() ?? Guid.NewGuid().ToString("N");

                var body = new
                {
                    learning_id = lid2,
                    scenario = GetScenarioName(scenario),
                    groups = corrections
                };

                string json = System.Text.Json.JsonSerializer.Serialize(body,
                    new System.Text.Json.JsonSerializerOptions
                    {
                        Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping
                    });
                var httpRequest = System.Net.WebRequest.Create(url) as System.Net.HttpWebRequest;
                httpRequest.Method = "POST";
                httpRequest.ContentType = "application/json";
                // A five second limit keeps closing the dialog from hanging on an unreachable
                // service.
                httpRequest.Timeout = 5000;
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(json);
                httpRequest.ContentLength = bytes.Length;
                using (var stream = httpRequest.GetRequestStream())
                    stream.Write(bytes, 0, bytes.Length);
                // The response is only opened and disposed; its content is not read.
                using (httpRequest.GetResponse()) { }
            }
            catch
            {
                // Learn-feedback is best-effort — ignore failures
            }
        }

        /// <summary>
        /// Maps combo choices to the scenario names used in the feedback body; anything else maps
        /// to "belege".
        /// </summary>
        private static string GetScenarioName(string displayName)
        {
            switch (displayName)
            {
                case "Lebenslauf": return "cv";
                case "Fahrzeugdokumente": return "vehicle";
                default: return "belege";
            }
        }

        /// <summary>
        /// Walks m_pages in its current order, skips blank pages, and starts a new group at each
        /// document start. The first non-blank page always starts a group, even when unflagged.
        /// Example: pages 0,1,2,3 with 2 blank and 3 a start give [[0,1],[3]].
        /// </summary>
        private List<List<int>> BuildGroups()
        {
            var groups = new List<List<int>>();
            for (int i = 0; i < m_pages.Count; i++)
            {
                var page = m_pages[i];
                if (page.IsBlank)
                    continue;

                if (page.IsDocumentStart || groups.Count == 0)
                    groups.Add(new List<int> { page.Index });
                else
                    groups[groups.Count - 1].Add(page.Index);
            }
            return groups;
        }

        /// <summary>
        /// Copies the whole source into a new document and deletes every page not in pageIndexes,
        /// so kept pages appear in source order.
        /// </summary>
        private static void ExtractPages(string sourceFile, string destFile, List<int> pageIndexes)
        {
            if (System.IO.File.Exists(destFile))
                System.IO.File.Delete(destFile);

            // Baut das Ziel, indem ALLE Quellseiten angehängt und die nicht gewünschten danach entfernt werden.
            using (var pdf = new PdfDocumentProcessor())
            {
                pdf.CreateEmptyDocument();
                pdf.AppendDocument(sourceFile);

                int totalPages = pdf.Document.Pages.Count;
                var keep = new HashSet<int>(pageIndexes);
                // Zero-based indices become one-based page numbers, deleted from the highest down.
                // Example: 5 pages keeping {1,2} removes 5, 4 and 1.
                int[] removeIndexes = Enumerable.Range(0, totalPages)
                    .Where(i => !keep.Contains(i))
                    .Select(i => i + 1)
                    .OrderByDescending(i => i)
                    .ToArray();
                pdf.DeletePages(removeIndexes);

                pdf.SaveDocument(destFile);
                pdf.CloseDocument();
            }
        }

        /// <summary>
        /// Writes the companion files of one part: OCR text as .txt when OCR is on and finds text,
        /// and an .es8 index file with the mask and non-empty field values. Nothing is written when
        /// there is neither a mask nor text, or when no interface wrapper exists.
        /// </summary>
        private void WriteIndexAndFulltext(string destFile, List<int> pageIndexes, SplitGroupMeta meta)
        {
            string fullText = null;
            if (m_chkOcr.Checked)
            {
                // A failed OCR only shows a message; the part can still get its index file with
                // the mask.
                try { fullText = ExtractOcrText(pageIndexes); }
                catch (Exception ex) { XtraMessageBox.Show(this, "OCR für '" + System.IO.Path.GetFileName(destFile) + "' fehlgeschlagen: " + ex.Message, "Aufteilen"); }
            }

            bool hasMask = meta != null && meta.MaskId >= 0;
            if (!hasMask && string.IsNullOrEmpty(fullText))
                return;

            var wrapper = Interfaces.AppEngine.IXWrapperInterface;
            if (wrapper == null) return;

            try
            {
                var node = new ELORepositoryNode();
                if (hasMask)
                {
                    node.MaskID = meta.MaskId;
                    node.MaskName = meta.MaskName;
                    node.Type = meta.MaskId;

                    var mask = ResolveMask(meta.MaskId);
                    if (mask != null)
                    {
                        foreach (ELODocMaskLine line in mask.Lines)
                        {
                            // Only lines of the mask with a non-empty value are written, using the
                            // line's own index and name.
                            if (meta.FieldValues.TryGetValue(line.Name, out string value) && !string.IsNullOrEmpty(value))
                                node.Keys.SetValue(line.Index, line.Name, value);
                        }
                    }
                }

                if (!string.IsNullOrEmpty(fullText))
                {
                    node.FullText = true;
                    // Fulltext goes to a .txt file with the part's base name, and the index node
                    // is flagged as having fulltext.
                    System.IO.File.WriteAllText(System.IO.Path.ChangeExtension(destFile, ".txt"), fullText);
                }

                var es = new ELOESWSerializer(wrapper);
                // The index file also shares the part's base name, for example "Scan_Teil1.es8".
                es.Save(System.IO.Path.ChangeExtension(destFile, ".es8"), node);
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show(this, "Schreiben der Indexdaten (.es8) für '" + System.IO.Path.GetFileName(destFile) + "' fehlgeschlagen: " + ex.Message, "Aufteilen");
            }
        }

        // ---------------- Helpers ----------------

        private static System.Drawing.Bitmap GetLensIcon()
        {
            // A cached icon is returned at once; if rendering failed or the file was missing, it
            // is retried for each new card.
            if (s_lensIcon != null) return s_lensIcon;
            try
            {
                string svgPath = System.IO.Path.Combine(@"C:\Entwicklung\Sysworx\IconFramework\svg\svgRepo", "search-optimization-magnifying-glass-svgrepo-com.svg");
                // Without the SVG file the card's button has no image but still works.
                if (!System.IO.File.Exists(svgPath)) return null;
                using (var fs = new System.IO.MemoryStream(System.IO.File.ReadAllBytes(svgPath), false))
                {
                    var svgImage = DevExpress.Utils.Svg.SvgImage.FromStream(fs);
                    if (svgImage == null) return null;
                    var svgBitmap = DevExpress.Utils.Svg.SvgBitmap.Create(svgImage);
                    var rendered = svgBitmap.Render(new System.Drawing.Size(16, 16), null, DevExpress.Utils.DefaultBoolean.False, DevExpress.Utils.DefaultBoolean.True);
                    // The SVG is rendered at 16 by 16 and converted to a Bitmap when the render
                    // result is another Image type.
                    s_lensIcon = rendered as System.Drawing.Bitmap ?? new System.Drawing.Bitmap(rendered, new Size(16, 16));
                }
            }
            catch { s_lensIcon = null; }
            return s_lensIcon;
        }

        private static string ResolveTessdataPath()
        {
            // The first candidate that exists and holds either trained data file is used; null
            // means OCR cannot run.
            foreach (var candidate in s_tessdataCandidates)
            {
                if (System.IO.Directory.Exists(candidate) &&
                    (System.IO.File.Exists(System.IO.Path.Combine(candidate, "deu.traineddata")) ||
                     System.IO.File.Exists(System.IO.Path.Combine(candidate, "eng.traineddata"))))
                    return candidate;
            }
            return null;
        }

        private string ExtractOcrText(List<int> pageIndexes)
        {
            // A missing data folder throws, so callers report the failure as an OCR error.
            string tessdata = ResolveTessdataPath();
            if (string.IsNullOrEmpty(tessdata))
                throw new InvalidOperationException("Kein Tesseract-Sprachdatenverzeichnis (tessdata) gefunden.");

            var pageTexts = new List<string>();
            using (var handle = new PDFIumFileHandle(m_sourceFile, null))
            using (var engine = new Tesseract.TesseractEngine(tessdata, "deu", Tesseract.EngineMode.Default))
            {
                foreach (var index in pageIndexes)
                {
                    using (var bitmap = handle.GetPageImage(index, 300f))
                    using (var ms = new System.IO.MemoryStream())
                    {
                        bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                        ms.Position = 0;
                        using (var pix = Tesseract.Pix.LoadFromMemory(ms.ToArray()))
                        using (var page = engine.Process(pix))
                            pageTexts.Add(page.GetText() ?? string.Empty);
                    }
                }
            }
            // Page texts are joined with form feeds in the order given, and pages with no text are
            // dropped, so an all-blank range gives an empty string.
            return string.Join("\f", pageTexts.Where(t => !string.IsNullOrWhiteSpace(t)));
        }
        /// <summary>
        /// Detaches and disposes the large preview image; safe to call before the controls exist
        /// and when no image is set.
        /// </summary>
        private void ReleaseLargePreviewImage()
        {
            var image = m_largePreview != null ? m_largePreview.Image : null;
            if (m_largePreview != null)
                m_largePreview.Image = null;
            if (image != null)
                image.Dispose();
        }

        private static void DeleteFileWithRetry(string fileName)
        {
            Exception lastException = null;
            // Tries the delete up to 10 times, pausing 150 ms and forcing a full collection with
            // finalizers between tries, so finalizers can close handles that still hold the file.
            // A file that is already gone counts as success.
            for (int attempt = 0; attempt < 10; attempt++)
            {
                try
                {
                    if (!System.IO.File.Exists(fileName))
                        return;

                    // Attributes are reset first so a read-only source can still be deleted.
                    System.IO.File.SetAttributes(fileName, System.IO.FileAttributes.Normal);
                    System.IO.File.Delete(fileName);
                    return;
                }
                catch (Exception ex)
                {
                    lastException = ex;
                    System.Threading.Thread.Sleep(150);
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                }
            }
            // After the tenth failure, the last exception is rethrown to the split handler.
            throw lastException;
        }

        /// <summary>
        /// Shows the wait cursor for the scope of a using block and restores the default cursor on
        /// dispose.
        /// </summary>
        private sealed class WaitCursor : IDisposable
        {
            public WaitCursor() { Cursor.Current = Cursors.WaitCursor; }
            public void Dispose() { Cursor.Current = Cursors.Default; }
        }

        /// <summary>
        /// State of one page card. Index is the zero-based page in the source PDF and stays the
        /// same when cards are reordered; the flags record which recognition steps have run, so
        /// cached and repeated runs can skip them.
        /// </summary>
        private class SplitPage
        {
            public int Index;
            public Bitmap Thumbnail;
            public bool IsDocumentStart;
            public bool IsBlank;
            public bool IsSelected;
            public PictureBox PictureBox;
            public CheckEdit chkSelect;
            public CheckEdit chkSplit;
            public CheckEdit chkBlank;
            public Label BarcodeBadge;
            public PictureBox ZoomButton;
            public Panel Card;
            public List<Barcode> Barcodes = new List<Barcode>();
            public string OcrText;
            public bool OcrAttempted;
            public bool BlankAttempted;
            public bool BarcodeAttempted;
        }

        /// <summary>
        /// Metadata of one output part: the chosen mask, the fields the user added and their
        /// values.
        /// </summary>
        private class SplitGroupMeta
        {
            public string MaskName;
            /// <summary>
            /// -1 means no document type; SelectComboItemByMaskId then shows the placeholder, and
            /// WriteIndexAndFulltext writes no mask.
            /// </summary>
            public int MaskId = -1;
            public Dictionary<string, string> FieldValues = new Dictionary<string, string>();
            public List<string> AddedFieldNames = new List<string>();
        }
    }
}
