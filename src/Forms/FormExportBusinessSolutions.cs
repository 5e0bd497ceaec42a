/*
 * Scans three fixed repository folders on a background thread for entries whose mask marks them as
 * business solutions, and builds an HTML report from what it finds. For each match it reads index
 * metadata, JSON documents from a .eloinst subfolder and form names from keywording subfolders.
 * The Run button starts RunCollect on a worker thread. RunCollect passes each match to
 * ScanBsChildren, which hands subfolders to the .eloinst and keywording readers; together they
 * fill one BsSolutionInfo per solution. GenerateHtml turns the list into HTML, kept in m_lastHtml
 * for the preview tab and the Save button, while Log carries every progress line onto the UI
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraTab;
using ECMCommander.Interfaces;
using ECMCommander.UI;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;

namespace ECMCommander.Forms
{
    /// <summary>
    /// Scans all ELO Business Solutions in the repository (Administration/Business Solutions*)
    /// and generates an HTML report with version info, colors, workflows, sordTypes etc.
    /// </summary>
    public class FormExportBusinessSolutions : XtraForm
    {
        #region Constants

        /// <summary>
        /// Compared case-insensitively, braces included, against each child's MaskGUID. A child
        /// whose mask name equals the fixed business-solution mask name is accepted as well.
        /// </summary>
        private const string BS_MASK_GUID = "(B10B1000-B100-B100-B100-D10D10D10D10)";

        /// <summary>
        /// Scanned in this order. Each path is shortened by removing the prefix and replacing
        /// separators with '/'. The short form becomes SourceFolder and must equal the literal
        /// strings GenerateHtml counts for its summary cards. A folder that cannot be read is
        /// logged and skipped, so the other folders are still scanned.
        /// </summary>
        private static readonly string[] BS_FOLDER_PATHS = new[]
        {
            "ARCPATH:¶Administration¶Business Solutions",
            "ARCPATH:¶Administration¶Business Solutions Custom",
            "ARCPATH:¶Administration¶Business Solutions Hotfix"
        };

        #endregion

        #region Data Classes

        /// <summary>
        /// Per-solution accumulator filled in stages. RunCollect sets identity and index fields,
        /// the .eloinst readers set SetupName and the lists, and the keywording reader appends form
        /// names. The lists start empty rather than null, so the parsers and GenerateHtml can test
        /// Count directly.
        /// </summary>
        private class BsSolutionInfo
        {
            public string Name;
            public string Guid;
            /// <summary>
            /// Short path of the root folder the solution was found in; used to group and count
            /// solutions in the report.
            /// </summary>
            public string SourceFolder;
            // From Sord metadata
            public string VersionNo;
            public string BuildNo;
            public string SetupNameSuffix;
            public string Git;
            // From .eloinst JSON files
            public string SetupName;
            /// <summary>
            /// Replaced as a whole, not merged, when a build or install JSON yields a non-empty
            /// array; see ParseBuildJson and ParseInstallJson.
            /// </summary>
            public List<string> WorkflowTemplates = new List<string>();
            public List<string> SordTypes = new List<string>();
            /// <summary>
            /// Appended to for every install document read, so a solution with several install
            /// documents collects entries from each of them.
            /// </summary>
            public List<ColorEntry> Colors = new List<ColorEntry>();
            public List<PreviewFormEntry> PreviewForms = new List<PreviewFormEntry>();
            /// <summary>
            /// Holds both document names and folder names found under keywording folders, in
            /// traversal order and without de-duplication.
            /// </summary>
            public List<string> KeywordingForms = new List<string>();
        }

        private class ColorEntry
        {
            public string Name;
            /// <summary>
            /// Colour number as parsed from the JSON, or 0 when the number is missing or does not
            /// parse. It is rendered as six hex digits, so 16711680 becomes #FF0000.
            /// </summary>
            public int Rgb;
        }

        private class PreviewFormEntry
        {
            public string Mask;
            public string Form;
        }

        #endregion

        #region UI Fields

        private SimpleButton m_btnRun;
        private SimpleButton m_btnSave;
        private MemoEdit m_log;
        private XtraTabControl m_tabs;
        private XtraTabPage m_tabSummary;
        private XtraTabPage m_tabPreview;
        private WebView2CompatBrowser m_browser;
        /// <summary>
        /// Set by the worker thread once the report is generated and read by Save and the preview.
        /// It is cleared at the start of each run, so Save does nothing until a new report exists.
        /// </summary>
        private string m_lastHtml;
        /// <summary>
        /// Keeps BtnRun_Click from starting a second scan. It is set on the UI thread when a scan
        /// starts and cleared inside the BeginInvoke delegates at the end of RunCollect.
        /// </summary>
        private bool m_running;

        #endregion

        #region Constructor

        public FormExportBusinessSolutions()
        {
            InitializeComponent();
            Localization.Translator.Translate(this);
        }

        /// <summary>
        /// Builds the layout in code: a top button panel and a tab control holding the log memo and
        /// the HTML preview. The tabs are added before the top-docked panel; WinForms docks in
        /// reverse z-order, so the panel claims the top strip and the tabs fill the rest.
        /// </summary>
        private void InitializeComponent()
        {
            Text = "Business Solutions – Versionsbericht";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(900, 620);
            MinimizeBox = false;

            var panel = new Panel { Dock = DockStyle.Top, Height = 44 };

            m_btnRun = new SimpleButton
            {
                Text = "Bericht erstellen",
                Left = 10,
                Top = 8,
                Width = 150,
                Height = 28
            };
            m_btnRun.Click += BtnRun_Click;

            m_btnSave = new SimpleButton
            {
                Text = "HTML speichern…",
                Left = 170,
                Top = 8,
                Width = 150,
                Height = 28,
                Enabled = false
            };
            m_btnSave.Click += BtnSave_Click;

            panel.Controls.Add(m_btnRun);
            panel.Controls.Add(m_btnSave);

            m_tabs = new XtraTabControl { Dock = DockStyle.Fill };

            m_tabSummary = new XtraTabPage { Text = "Zusammenfassung" };
            m_log = new MemoEdit
            {
                Dock = DockStyle.Fill,
                ReadOnly = true
            };
            m_log.Properties.ScrollBars = ScrollBars.Both;
            m_log.Properties.WordWrap = false;
            m_tabSummary.Controls.Add(m_log);

            m_tabPreview = new XtraTabPage { Text = "HTML-Vorschau" };
            m_browser = new WebView2CompatBrowser { Dock = DockStyle.Fill };
            m_tabPreview.Controls.Add(m_browser);

            m_tabs.TabPages.Add(m_tabSummary);
            m_tabs.TabPages.Add(m_tabPreview);

            Controls.Add(m_tabs);
            Controls.Add(panel);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Appends one line to the log memo and scrolls to it. From the worker thread it re-posts
        /// itself with BeginInvoke and returns, so lines arrive in order on the UI thread without
        /// blocking the scan. BeginInvoke needs a live window handle; the error path in RunCollect
        /// catches the InvalidOperationException raised once the dialog is gone.
        /// </summary>
        private void Log(string text)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<string>(Log), text);
                return;
            }
            m_log.Text += text + Environment.NewLine;
            // Putting the caret at the end before ScrollToCaret keeps the newest line visible.
            m_log.SelectionStart = m_log.Text.Length;
            m_log.ScrollToCaret();
        }

        /// <summary>
        /// Resets the UI for a fresh run and starts RunCollect on a separate thread so the window
        /// stays responsive. IsBackground lets the process exit even while a scan is still running.
        /// </summary>
        private void BtnRun_Click(object sender, EventArgs e)
        {
            if (m_running)
                return;

            m_running = true;
            m_btnRun.Enabled = false;
            m_btnSave.Enabled = false;
            m_log.Text = string.Empty;
            m_lastHtml = null;
            // Shows the log tab so progress is visible while the worker runs.
            m_tabs.SelectedTabPage = m_tabSummary;

            var thread = new System.Threading.Thread(RunCollect) { IsBackground = true };
            thread.Start();
        }

        /// <summary>
        /// Writes the last generated report to a user-chosen file, then opens that file with the
        /// shell's associated program. It returns at once when no report exists or the dialog is
        /// cancelled.
        /// </summary>
        private void BtnSave_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(m_lastHtml))
                return;

            using (var sfd = new SaveFileDialog())
            {
                sfd.Title = "HTML-Bericht speichern";
                sfd.Filter = "HTML-Datei (*.html)|*.html";
                // The yyyyMMdd_HHmmss pattern gives a sortable default name with no colons, which
                // file names cannot contain.
                sfd.FileName = "BS-Versionen-" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".html";
                if (sfd.ShowDialog(this) != DialogResult.OK)
                    return;

                // new UTF8Encoding(false) writes no byte-order mark; the HTML declares UTF-8 in
                // its own meta tag.
                File.WriteAllText(sfd.FileName, m_lastHtml, new UTF8Encoding(false));
                // UseShellExecute is needed to open a document path rather than start an
                // executable.
                Process.Start(new ProcessStartInfo(sfd.FileName) { UseShellExecute = true });
            }
        }

        #endregion

        #region Background Collection

        /// <summary>
        /// Body of the worker thread. Takes the connection from AppEngine, then lists the children
        /// of each root folder and keeps those whose mask identifies a business solution. For each
        /// match it copies four index fields, scans the solution's subfolders and adds the result
        /// to the list. After all folders it builds the HTML and hands the control updates back to
        /// the UI thread.
        /// </summary>
        private void RunCollect()
        {
            try
            {
                var ix = AppEngine.IXWrapperInterface;
                if (ix == null)
                {
                    Log("FEHLER: Keine ELO-Verbindung verfügbar.");
                    return;
                }

                var solutions = new List<BsSolutionInfo>();

                foreach (string folderPath in BS_FOLDER_PATHS)
                {
                    // For example ARCPATH:¶Administration¶Business Solutions Custom becomes
                    // Administration/Business Solutions Custom.
                    string shortPath = folderPath.Replace("ARCPATH:¶", "").Replace("¶", "/");
                    Log("──────────────────────────────────────────");
                    Log("Ordner: " + shortPath);

                    ELORepositoryNode folderNode;
                    // A ReadNode exception and a null result are handled alike: the folder is
                    // logged as not found and skipped.
                    try
                    {
                        folderNode = ix.ReadNode(folderPath, ReadNodeFlags.None);
                    }
                    catch
                    {
                        Log("  → nicht gefunden, übersprungen.");
                        continue;
                    }

                    if (folderNode == null)
                    {
                        Log("  → nicht gefunden, übersprungen.");
                        continue;
                    }

                    var children = ix.CollectChildList(folderNode.GUID, null, true, true);
                    Log("  " + children.Count + " Einträge gefunden.");

                    foreach (var child in children)
                    {
                        if (child == null) continue;

                        // BS-Solution = Document (non-folder) with BS mask
                        bool isBsMask = string.Equals(child.MaskGUID, BS_MASK_GUID, StringComparison.OrdinalIgnoreCase)
                                     || string.Equals(child.MaskName, "ELO Business Solution", StringComparison.OrdinalIgnoreCase);

                        // Only children with the business-solution mask go on; other entries in
                        // the folder are ignored without logging.
                        if (!isBsMask)
                            continue;

                        Log("  BS: " + child.ShortName + "  (Maske: " + child.MaskName + ")");

                        var bs = new BsSolutionInfo
                        {
                            Name = child.ShortName,
                            Guid = child.GUID,
                            SourceFolder = shortPath
                        };

                        // Read Sord metadata
                        var meta = child.GetMetaData(IndexValueType.Data);
                        // GetString returns null for absent keys or null values. A missing index
                        // field leaves its property null, and the report then omits that row.
                        bs.VersionNo          = GetString(meta, "BS_VERSION_NO");
                        bs.BuildNo            = GetString(meta, "BS_BUILD_NO");
                        bs.SetupNameSuffix    = GetString(meta, "BS_SETUP_NAME_SUFFIX");
                        bs.Git                = GetString(meta, "BS_GIT");
                        // The version line is logged only when a version exists; a null BuildNo
                        // then appears as empty text.
                        if (!string.IsNullOrEmpty(bs.VersionNo))
                            Log("    Version: " + bs.VersionNo + "  Build: " + bs.BuildNo);

                        // Scan children for .eloinst folder and KEYWORDINGFORMS folder
                        ScanBsChildren(ix, child, bs);

                        // Added even if the subfolder scan failed, because ScanBsChildren catches
                        // and logs its own errors. The solution still appears in the report with
                        // its index data.
                        solutions.Add(bs);
                    }
                }

                Log("");
                Log("══════════════════════════════════════════");
                Log(solutions.Count + " Business Solutions gesammelt. Generiere Bericht...");

                // Generate HTML
                string html = GenerateHtml(solutions);
                // Assigned on the worker thread before the BeginInvoke below, so the delegate
                // reads the finished string.
                m_lastHtml = html;

                Log("Fertig.");

                // Control changes are made inside this delegate because controls may only be
                // touched on the UI thread. Switching to the preview tab shows the finished
                // report.
                BeginInvoke(new Action(() =>
                {
                    m_btnSave.Enabled  = true;
                    m_btnRun.Enabled   = true;
                    m_running          = false;
                    m_browser.DocumentText = m_lastHtml;
                    m_tabs.SelectedTabPage = m_tabPreview;
                }));
            }
            catch (Exception ex)
            {
                // Any exception from the scan ends up here. The Run button is re-enabled so the
                // user can try again, but Save is not enabled on this path.
                try
                {
                    Log("FEHLER: " + ex);
                    BeginInvoke(new Action(() =>
                    {
                        m_btnRun.Enabled = true;
                        m_running = false;
                    }));
                }
                catch (InvalidOperationException)
                {
                    // The dialog was closed while the scan was running; there is nothing left to update.
                }
            }
        }

        /// <summary>
        /// Looks only at direct folder children of a solution entry. A folder named .eloinst, in
        /// any case, goes to the JSON reader; any folder whose name contains "keywording" goes to
        /// the keywording reader. Documents are skipped, and a folder that passes both tests is
        /// handled as .eloinst only, because of the else-if. Errors are caught and logged, so one
        /// broken solution does not end the whole scan.
        /// </summary>
        private void ScanBsChildren(IELOIXWrapper ix, ELORepositoryNode bsNode, BsSolutionInfo info)
        {
            try
            {
                var children = ix.CollectChildList(bsNode.GUID, null, true, true);
                Log("    Unterordner von '" + bsNode.ShortName + "': " + children.Count + " Einträge");
                foreach (var child in children)
                {
                    if (child == null || !child.IsFolder)
                        continue;

                    Log("      Unterordner: '" + child.ShortName + "'");

                    if (string.Equals(child.ShortName, ".eloinst", StringComparison.OrdinalIgnoreCase))
                    {
                        ReadEloInstFolder(ix, child, info);
                    }
                    else if (child.ShortName.IndexOf("keywording", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        ReadKeywordingFormsFolder(ix, child, info);
                    }
                }
            }
            catch (Exception ex)
            {
                Log("    Scan-Fehler: " + ex.Message);
            }
        }

        /// <summary>
        /// Wraps the recursive reader so that any repository or parsing exception is logged. The
        /// solution keeps whatever was collected before the failure.
        /// </summary>
        private void ReadEloInstFolder(IELOIXWrapper ix, ELORepositoryNode eloInstNode, BsSolutionInfo info)
        {
            try
            {
                Log("      → .eloinst gefunden, lese JSON-Dateien...");
                ReadEloInstFolderRecursive(ix, eloInstNode, info, 0);
            }
            catch (Exception ex)
            {
                Log("      .eloinst Fehler: " + ex.Message);
            }
        }

        /// <summary>
        /// Walks the .eloinst tree depth-first to depth 3 below it and handles only documents named
        /// build or install, with or without .json, in any case. Each match is downloaded and
        /// parsed into the same info object. When several such documents exist, their results
        /// combine by the parse rules: SetupName keeps the first non-empty value, while colours and
        /// preview forms accumulate.
        /// </summary>
        private void ReadEloInstFolderRecursive(IELOIXWrapper ix, ELORepositoryNode folder, BsSolutionInfo info, int depth)
        {
            // A call at depth 4 returns at once, which limits the walk to four levels, depth 0 to
            // 3.
            if (depth > 3) return;

            var children = ix.CollectChildList(folder.GUID, null, true, true);
            // Depth 0 is labelled .eloinst whatever the folder's own name is.
            Log("        " + (depth == 0 ? ".eloinst" : folder.ShortName) + ": " + children.Count + " Einträge");

            foreach (var child in children)
            {
                if (child == null) continue;

                // Subfolders are searched before later siblings are looked at, so a nested
                // build.json can be parsed before one that sits later at the current level.
                if (child.IsFolder)
                {
                    ReadEloInstFolderRecursive(ix, child, info, depth + 1);
                    continue;
                }

                // Entries that are neither folder nor document are skipped.
                if (!child.IsDocument)
                    continue;

                // ShortName may be null; the empty fallback lets the name comparisons run without
                // a null check.
                string name = child.ShortName ?? string.Empty;
                bool isBuild   = name.Equals("build.json",   StringComparison.OrdinalIgnoreCase)
                              || name.Equals("build",        StringComparison.OrdinalIgnoreCase);
                bool isInstall = name.Equals("install.json", StringComparison.OrdinalIgnoreCase)
                              || name.Equals("install",      StringComparison.OrdinalIgnoreCase);

                if (!isBuild && !isInstall)
                    continue;

                Log("        JSON: " + name);

                string json = DownloadAsText(ix, child);
                // DownloadAsText returns null on any failure, so a failed download and an empty
                // file look the same here.
                if (string.IsNullOrEmpty(json))
                {
                    Log("          (leer/Download fehlgeschlagen)");
                    continue;
                }

                Log("          " + json.Length + " Zeichen geladen.");

                if (isBuild)
                {
                    ParseBuildJson(json, info);
                    // The logged counts are totals held in info, not only what this document
                    // added.
                    Log("          workflowTemplates: " + info.WorkflowTemplates.Count
                        + "  sordTypes: " + info.SordTypes.Count
                        + "  setupName: " + (info.SetupName ?? "(leer)"));
                }
                else
                {
                    ParseInstallJson(json, info);
                    Log("          colors: " + info.Colors.Count
                        + "  previewForms: " + info.PreviewForms.Count);
                }
            }
        }

        /// <summary>
        /// Collects form names below a keywording folder and logs the running total; like the
        /// .eloinst reader, it logs and swallows errors. The list is shared, so the logged count
        /// includes forms from earlier keywording folders of the same solution.
        /// </summary>
        private void ReadKeywordingFormsFolder(IELOIXWrapper ix, ELORepositoryNode kwFolder, BsSolutionInfo info)
        {
            try
            {
                Log("      → Keywording-Forms-Ordner: '" + kwFolder.ShortName + "'");
                CollectKeywordingFormsRecursive(ix, kwFolder, info, 0);
                Log("        " + info.KeywordingForms.Count + " Keywording Forms gefunden.");
            }
            catch (Exception ex)
            {
                Log("      Keywording-Fehler: " + ex.Message);
            }
        }

        /// <summary>
        /// Records every named document and every named subfolder as a form name, then descends
        /// into subfolders, to depth 5 below the starting folder. A form folder is both recorded
        /// and searched, so documents inside it are recorded too. For example, a folder Invoice
        /// that holds a document layout yields two entries, Invoice and layout.
        /// </summary>
        private void CollectKeywordingFormsRecursive(IELOIXWrapper ix, ELORepositoryNode folder, BsSolutionInfo info, int depth)
        {
            if (depth > 5) return;

            var children = ix.CollectChildList(folder.GUID, null, true, true);

            Log("          [kw depth=" + depth + "] '" + folder.ShortName + "': " + children.Count + " Einträge");
            foreach (var child in children)
            {
                // Nameless entries are skipped because the name is the only thing stored.
                if (child == null || string.IsNullOrEmpty(child.ShortName)) continue;

                if (child.IsDocument)
                {
                    // Document directly in KEYWORDINGFORMS folder → it IS a form
                    info.KeywordingForms.Add(child.ShortName);
                }
                else if (child.IsFolder)
                {
                    // Each sub-folder is a form folder — store the folder NAME (= form name)
                    info.KeywordingForms.Add(child.ShortName);
                    CollectKeywordingFormsRecursive(ix, child, info, depth + 1);
                }
            }
        }

        #endregion

        #region JSON Parsing Helpers

        /// <summary>Downloads a document to a temp file and reads its text.</summary>
        private string DownloadAsText(IELOIXWrapper ix, ELORepositoryNode doc)
        {
            // Downloads into a new temp file with a random name, so repeated downloads never
            // collide. The path is passed by ref and used afterwards, so whatever path the call
            // leaves in it is the one checked, read and deleted.
            try
            {
                string tmp = Path.Combine(Path.GetTempPath(), "ecm_bs_" + Guid.NewGuid().ToString("N") + ".json");
                string path = tmp;
                ix.DownloadDocument(doc.GUID, ref path);
                // A missing file gives null, the same result as an exception.
                if (!File.Exists(path))
                    return null;
                string text = File.ReadAllText(path, Encoding.UTF8);
                // A failed delete is ignored because the text has already been read.
                try { File.Delete(path); } catch { }
                return text;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Sets SetupName only if no earlier document supplied one. The workflow-template and
        /// sord-type lists are replaced only when this document's array is non-empty, so a missing
        /// or empty array never clears values read before. For example, a first build.json with two
        /// templates and a second with an empty array leave the two templates in place.
        /// </summary>
        private void ParseBuildJson(string json, BsSolutionInfo info)
        {
            if (string.IsNullOrEmpty(info.SetupName))
                info.SetupName = JsonStringValue(json, "setupName");

            var templates = JsonStringArray(json, "workflowTemplates");
            if (templates.Count > 0) info.WorkflowTemplates = templates;

            var sordTypes = JsonStringArray(json, "sordTypes");
            if (sordTypes.Count > 0) info.SordTypes = sordTypes;
        }

        /// <summary>
        /// Adds every colour object that has a name and every preview form that has a mask; entries
        /// without these are dropped. Workflow templates and sord types are taken from here only
        /// while the lists are still empty. ParseBuildJson replaces them whenever its array is
        /// non-empty, so a non-empty array from build.json takes effect whichever file is read
        /// first.
        /// </summary>
        private void ParseInstallJson(string json, BsSolutionInfo info)
        {
            if (string.IsNullOrEmpty(info.SetupName))
                info.SetupName = JsonStringValue(json, "setupName");

            // colors: [{name, rgb}, ...]
            var colorObjects = JsonObjectArray(json, "colors");
            foreach (string obj in colorObjects)
            {
                string cname = JsonStringValue(obj, "name");
                string crgb  = JsonNumberValue(obj, "rgb");
                if (!string.IsNullOrEmpty(cname))
                {
                    int rgb;
                    // A failed TryParse leaves rgb at 0, so a missing or unparseable number still
                    // produces an entry, shown as #000000.
                    int.TryParse(crgb, out rgb);
                    info.Colors.Add(new ColorEntry { Name = cname, Rgb = rgb });
                }
            }

            // previewForms: [{mask, form}, ...]
            var previewObjects = JsonObjectArray(json, "previewForms");
            foreach (string obj in previewObjects)
            {
                string mask = JsonStringValue(obj, "mask");
                string form = JsonStringValue(obj, "form");
                // Form may be null here; H renders it as an empty string.
                if (!string.IsNullOrEmpty(mask))
                    info.PreviewForms.Add(new PreviewFormEntry { Mask = mask, Form = form });
            }

            // workflowTemplates + sordTypes may also appear in install.json
            if (info.WorkflowTemplates.Count == 0)
                info.WorkflowTemplates = JsonStringArray(json, "workflowTemplates");
            if (info.SordTypes.Count == 0)
                info.SordTypes = JsonStringArray(json, "sordTypes");
        }

        // ── Minimal JSON string-value extractor ──────────────────────────────

        /// <summary>Finds the first occurrence of  "key" : "value"  and returns value.</summary>
        private static string JsonStringValue(string json, string key)
        {
            // Takes the first occurrence of the quoted key anywhere in the text, whatever the
            // nesting level.
            string search = "\"" + key + "\"";
            int pos = json.IndexOf(search, StringComparison.Ordinal);
            if (pos < 0) return null;
            // Skip past key + colon
            int colon = json.IndexOf(':', pos + search.Length);
            if (colon < 0) return null;
            // Find opening quote of the value
            int quote = json.IndexOf('"', colon + 1);
            if (quote < 0) return null;
            int start = quote + 1;
            int end = start;
            // Stops at the first quote not preceded by a backslash, and escape sequences are
            // returned as written. For the text "setupName": "abc", start points at a and end
            // stops at the quote after c, returning abc.
            while (end < json.Length && (json[end] != '"' || json[end - 1] == '\\'))
                end++;
            if (end > json.Length) return null;
            // With no closing quote, end reaches the text length and the rest of the text is
            // returned.
            return json.Substring(start, end - start);
        }

        /// <summary>Finds  "key": <number>  and returns the number as string.</summary>
        private static string JsonNumberValue(string json, string key)
        {
            string search = "\"" + key + "\"";
            int pos = json.IndexOf(search, StringComparison.Ordinal);
            if (pos < 0) return null;
            int colon = json.IndexOf(':', pos + search.Length);
            if (colon < 0) return null;
            // Only spaces are skipped after the colon; the number is the run of digits and minus
            // signs that follows. For "rgb": 255 this returns 255, while a value preceded by a tab
            // or newline returns null.
            int start = colon + 1;
            while (start < json.Length && json[start] == ' ') start++;
            int end = start;
            // A decimal point or exponent ends the run, so 1.5 yields 1.
            while (end < json.Length && (char.IsDigit(json[end]) || json[end] == '-'))
                end++;
            return end > start ? json.Substring(start, end - start) : null;
        }

        /// <summary>Extracts  "key": ["a", "b", ...]  as a flat string list.</summary>
        private static List<string> JsonStringArray(string json, string key)
        {
            var result = new List<string>();
            string search = "\"" + key + "\"";
            int pos = json.IndexOf(search, StringComparison.Ordinal);
            if (pos < 0) return result;
            int arrStart = json.IndexOf('[', pos + search.Length);
            if (arrStart < 0) return result;
            // The array is taken to end at the first ] after the opening bracket; the fragment is
            // the text between the two.
            int arrEnd = json.IndexOf(']', arrStart);
            if (arrEnd < 0) return result;

            string fragment = json.Substring(arrStart + 1, arrEnd - arrStart - 1);
            int i = 0;
            while (i < fragment.Length)
            {
                // Each quoted run in the fragment becomes one item, and unquoted items such as
                // numbers are not returned. For ["a", "b"] the loop finds a, resumes after its
                // closing quote and then finds b.
                int qs = fragment.IndexOf('"', i);
                if (qs < 0) break;
                int qe = qs + 1;
                while (qe < fragment.Length && (fragment[qe] != '"' || fragment[qe - 1] == '\\'))
                    qe++;
                // An unterminated last string is dropped rather than returned.
                if (qe >= fragment.Length) break;
                result.Add(fragment.Substring(qs + 1, qe - qs - 1));
                i = qe + 1;
            }
            return result;
        }

        /// <summary>
        /// Collects all top-level {…} objects inside the array at "key": […].
        /// Each entry is an object whose JSON fragment is returned as-is.
        /// </summary>
        private static List<string> JsonObjectArray(string json, string key)
        {
            var result = new List<string>();
            string search = "\"" + key + "\"";
            int pos = json.IndexOf(search, StringComparison.Ordinal);
            if (pos < 0) return result;
            int arrStart = json.IndexOf('[', pos + search.Length);
            if (arrStart < 0) return result;

            // Tracks brace depth: an object starts when depth goes from 0 to 1 and is emitted when
            // depth returns to 0, so nested objects stay inside their parent's fragment. A ] stops
            // the scan only at depth 0, which lets arrays nested inside objects pass. For
            // [{"a":{"b":1}},{"c":2}] it returns two fragments.
            int depth = 0;
            int objStart = -1;
            for (int i = arrStart; i < json.Length; i++)
            {
                char c = json[i];
                if (c == '{')
                {
                    if (depth == 0) objStart = i;
                    depth++;
                }
                else if (c == '}')
                {
                    depth--;
                    if (depth == 0 && objStart >= 0)
                    {
                        result.Add(json.Substring(objStart, i - objStart + 1));
                        objStart = -1;
                    }
                }
                else if (c == ']' && depth == 0)
                {
                    // With no closing ] at depth 0, the loop runs to the end of the text and also
                    // collects any later top-level objects.
                    break;
                }
            }
            return result;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// A null dictionary, an absent key and a null value all give null. Any other value is
        /// turned into text with ToString, so non-string index values still appear.
        /// </summary>
        private static string GetString(Dictionary<string, object> dict, string key)
        {
            if (dict == null) return null;
            object val;
            return dict.TryGetValue(key, out val) && val != null ? val.ToString() : null;
        }

        #endregion

        #region HTML Generation

        /// <summary>
        /// Builds the whole report in one StringBuilder. It holds fixed CSS, a header with the
        /// generation time and total, three summary cards, then one collapsible section per source
        /// folder with one collapsible card per solution. Every repository-derived string passes
        /// through H before insertion. Groups are ordered by folder path and cards by name, both
        /// with the default string comparer.
        /// </summary>
        private string GenerateHtml(List<BsSolutionInfo> solutions)
        {
            var sb = new StringBuilder();

            sb.Append(@"<!DOCTYPE html>
<html lang=""de"">
<head>
<meta charset=""UTF-8"">
<meta name=""viewport"" content=""width=device-width,initial-scale=1"">
<title>Business Solutions – Versionsbericht</title>
<style>
*,*::before,*::after{box-sizing:border-box;margin:0;padding:0}
body{font-family:'Segoe UI',Arial,sans-serif;background:#f0f2f5;color:#222;padding:24px;font-size:14px;line-height:1.5}
.report-header{background:#1a3a5c;color:#fff;padding:20px 28px;border-radius:10px;margin-bottom:20px}
.report-header h1{font-size:1.5em;font-weight:700;margin-bottom:4px}
.report-header .meta{opacity:.75;font-size:.85em}
.summary-bar{display:flex;gap:14px;margin-bottom:20px;flex-wrap:wrap}
.stat-card{flex:1 1 120px;background:#fff;border-radius:8px;padding:14px 20px;text-align:center;
  box-shadow:0 1px 4px rgba(0,0,0,.1);border-top:4px solid #ccc}
.stat-card.bs{border-color:#2980b9}.stat-card.custom{border-color:#8e44ad}.stat-card.hotfix{border-color:#e67e22}
.stat-card .num{font-size:2.2em;font-weight:700;line-height:1.1}
.stat-card .lbl{font-size:.8em;color:#666;margin-top:2px}
.stat-card.bs .num{color:#2980b9}.stat-card.custom .num{color:#8e44ad}.stat-card.hotfix .num{color:#e67e22}
.category{background:#fff;border-radius:10px;margin-bottom:18px;box-shadow:0 1px 5px rgba(0,0,0,.09);overflow:hidden}
.cat-header{display:flex;align-items:center;gap:10px;padding:14px 20px;cursor:pointer;user-select:none;
  font-weight:600;font-size:1.05em;background:#f7f8fa;border-bottom:2px solid transparent}
.cat-header:hover{background:#eef0f3}
.bs-group .cat-header{border-color:#2980b9}.custom-group .cat-header{border-color:#8e44ad}.hotfix-group .cat-header{border-color:#e67e22}
.cat-count{background:#e0e0e0;border-radius:12px;padding:2px 10px;font-size:.85em;font-weight:700;color:#444}
.bs-group .cat-count{background:#d0e8fb;color:#1a5a9a}.custom-group .cat-count{background:#e8daef;color:#6c3483}.hotfix-group .cat-count{background:#fde8d0;color:#c0540a}
.bs-card{border:1px solid #e0e0e0;border-radius:7px;margin:10px 16px;overflow:hidden}
.bs-card>summary{list-style:none;display:flex;align-items:center;flex-wrap:wrap;gap:8px;padding:9px 14px;
  cursor:pointer;background:#f4f6f8;font-weight:600;transition:background .12s}
.bs-card>summary:hover{background:#e8ecf0}
.bs-card[open]>summary{background:#edf2f7;border-bottom:1px solid #ddd}
.bs-name{font-size:1em;color:#1a3a5c}
.bs-ver{margin-left:auto;font-size:.82em;color:#2980b9;font-weight:600;white-space:nowrap}
.bs-body{padding:14px 18px}
.bs-cols{display:flex;gap:20px;flex-wrap:wrap}
.bs-col{flex:1 1 280px}
.info-table{width:100%;border-collapse:collapse;font-size:.88em;margin-bottom:10px}
.info-table th{background:#f4f6f8;color:#444;padding:6px 10px;text-align:left;border-bottom:1px solid #e0e0e0;font-weight:600;width:140px;white-space:nowrap}
.info-table td{padding:6px 10px;border-bottom:1px solid #eee;word-break:break-all}
.info-table tr:last-child th,.info-table tr:last-child td{border-bottom:none}
.section-title{font-weight:600;color:#1a3a5c;margin:12px 0 5px;font-size:.92em}
.item-list{list-style:none;padding:0;font-size:.86em}
.item-list li{padding:2px 0;border-bottom:1px solid #f2f2f2;font-family:'Cascadia Code','Consolas',monospace;color:#444}
.color-swatch{display:inline-block;width:14px;height:14px;border-radius:3px;vertical-align:middle;margin-right:6px;border:1px solid rgba(0,0,0,.12)}
.empty{color:#aaa;font-style:italic;font-size:.88em}
</style>
</head>
<body>
");

            // These literals must equal the short paths RunCollect derives from BS_FOLDER_PATHS;
            // otherwise a card shows 0 while its group still appears below.
            int bsCount     = solutions.Count(s => s.SourceFolder == "Administration/Business Solutions");
            int customCount = solutions.Count(s => s.SourceFolder == "Administration/Business Solutions Custom");
            int hotfixCount = solutions.Count(s => s.SourceFolder == "Administration/Business Solutions Hotfix");

            // Report header
            sb.AppendFormat(@"<div class=""report-header"">
  <h1>&#9881; Business Solutions – Versionsbericht</h1>
  <div class=""meta"">Erstellt: {0} &nbsp;|&nbsp; Gesamt: <strong>{1}</strong> Business Solutions</div>
</div>",
                H(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")),
                solutions.Count);

            // Summary bar
            sb.Append(@"<div class=""summary-bar"">");
            sb.AppendFormat(@"<div class=""stat-card bs""><div class=""num"">{0}</div><div class=""lbl"">Business Solutions</div></div>", bsCount);
            sb.AppendFormat(@"<div class=""stat-card custom""><div class=""num"">{0}</div><div class=""lbl"">Custom</div></div>", customCount);
            sb.AppendFormat(@"<div class=""stat-card hotfix""><div class=""num"">{0}</div><div class=""lbl"">Hotfix</div></div>", hotfixCount);
            sb.Append(@"</div>");

            // Groups by source folder
            var groups = solutions.GroupBy(s => s.SourceFolder).OrderBy(g => g.Key);
            foreach (var group in groups)
            {
                // The group CSS class is chosen by substring, testing Custom before Hotfix; any
                // other folder falls back to the plain business-solutions style.
                string groupClass = group.Key.Contains("Custom") ? "custom-group"
                                  : group.Key.Contains("Hotfix") ? "hotfix-group"
                                  : "bs-group";

                sb.AppendFormat(@"<details class=""category {0}"" open>", groupClass);
                // The header shows the folder path and its solution count; the open attribute on
                // the enclosing details makes every group start expanded.
                sb.AppendFormat(@"<summary class=""cat-header""><span>{1}</span><span class=""cat-count"">{2}</span></summary>",
                    groupClass, H(group.Key), group.Count());

                foreach (var bs in group.OrderBy(s => s.Name))
                {
                    sb.AppendFormat(@"<details class=""bs-card""><summary><span class=""bs-name"">{0}</span>",
                        H(bs.Name));

                    // The version badge appears only when a version exists; the build number is
                    // added in parentheses when present, as in v1.2 (345).
                    if (!string.IsNullOrEmpty(bs.VersionNo))
                        sb.AppendFormat(@"<span class=""bs-ver"">v{0}{1}</span>",
                            H(bs.VersionNo),
                            string.IsNullOrEmpty(bs.BuildNo) ? "" : " (" + H(bs.BuildNo) + ")");

                    sb.Append(@"</summary><div class=""bs-body""><div class=""bs-cols"">");

                    // Left: metadata table
                    sb.Append(@"<div class=""bs-col"">");
                    sb.Append(@"<div class=""section-title"">Metadaten</div>");
                    sb.Append(@"<table class=""info-table"">");
                    Row(sb, "Version",      bs.VersionNo);
                    Row(sb, "Build",        bs.BuildNo);
                    // Falls back to the index suffix when no JSON supplied a setup name; Row skips
                    // the line when both are empty.
                    Row(sb, "Setup-Name",   bs.SetupName ?? bs.SetupNameSuffix);
                    Row(sb, "Suffix",       bs.SetupNameSuffix);
                    Row(sb, "Git",          bs.Git);
                    Row(sb, "GUID",         bs.Guid);
                    sb.Append(@"</table>");

                    if (bs.Colors.Count > 0)
                    {
                        sb.Append(@"<div class=""section-title"">Farben</div><ul class=""item-list"">");
                        foreach (var c in bs.Colors)
                        {
                            // X6 gives at least six uppercase hex digits, so Rgb 255 renders as
                            // #0000FF.
                            string rgb = "#" + c.Rgb.ToString("X6").PadLeft(6, '0');
                            // Placeholder 0 is used twice, for the swatch background and for the
                            // visible colour code.
                            sb.AppendFormat(@"<li><span class=""color-swatch"" style=""background:{0}""></span>{1} <span style=""color:#999;font-size:.82em"">({0})</span></li>",
                                rgb, H(c.Name));
                        }
                        sb.Append("</ul>");
                    }

                    sb.Append("</div>"); // bs-col

                    // Right: lists
                    sb.Append(@"<div class=""bs-col"">");

                    // AppendList and the Colours and Preview-Forms blocks emit nothing for empty
                    // lists, so a section with no data is left out rather than shown empty.
                    AppendList(sb, "Workflow-Templates", bs.WorkflowTemplates);
                    AppendList(sb, "Sord-Typen", bs.SordTypes);

                    if (bs.PreviewForms.Count > 0)
                    {
                        sb.Append(@"<div class=""section-title"">Preview-Forms</div><ul class=""item-list"">");
                        foreach (var pf in bs.PreviewForms)
                            sb.AppendFormat(@"<li><strong>{0}</strong>: {1}</li>", H(pf.Mask), H(pf.Form));
                        sb.Append("</ul>");
                    }

                    AppendList(sb, "Keywording Forms", bs.KeywordingForms);

                    sb.Append("</div>"); // bs-col
                    sb.Append(@"</div></div></details>");
                }

                sb.Append("</details>");
            }

            // The empty-state notice appears only when nothing was found, in which case no group
            // sections were emitted.
            if (solutions.Count == 0)
                sb.Append(@"<div class=""empty"" style=""text-align:center;padding:40px"">Keine Business Solutions gefunden.</div>");

            sb.Append("</body></html>");

            string result = sb.ToString();
            return result;
        }

        /// <summary>
        /// Emits a table row only for a non-empty value, so missing metadata leaves no blank rows.
        /// </summary>
        private static void Row(StringBuilder sb, string label, string value)
        {
            if (string.IsNullOrEmpty(value)) return;
            sb.AppendFormat(@"<tr><th>{0}</th><td>{1}</td></tr>", H(label), H(value));
        }

        /// <summary>
        /// Renders a titled list; a null or empty list produces no output at all, heading included.
        /// </summary>
        private static void AppendList(StringBuilder sb, string title, List<string> items)
        {
            if (items == null || items.Count == 0) return;
            sb.AppendFormat(@"<div class=""section-title"">{0}</div><ul class=""item-list"">", H(title));
            foreach (var v in items)
                sb.AppendFormat(@"<li>{0}</li>", H(v));
            sb.Append("</ul>");
        }

        /// <summary>HTML-encode a string to prevent XSS from document/guid names.</summary>
        private static string H(string s) =>
            System.Net.WebUtility.HtmlEncode(s ?? string.Empty);

        #endregion
    }
}
