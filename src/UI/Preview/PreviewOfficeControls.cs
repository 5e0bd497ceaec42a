/*
 * Office previews built on a shared base class. The base owns a top bar with the file label and
 * the Open and Edit buttons and keeps the ReadOnly state; subclasses supply LoadContent and
 * UnloadContent and may react in OnReadOnlyChanged. Office Open XML files are copied into memory
 * as a ZIP package, and single XML parts are pulled out with ReadPart. The Word preview shows RTF
 * formatted and can write it back with Ctrl+S, and shows DOCX/DOCM as plain paragraph text. The
 * Excel preview builds one tab with a read-only grid per worksheet, resolving shared strings and
 * sheet paths through the workbook relationships.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using DevExpress.XtraEditors;

namespace ECMCommander.UI.Preview
{
    /// <summary>
    /// Common bar of the Office previews: file name, state and "Bearbeiten" with the
    /// associated program, which is offered only in the checkout folder (ReadOnly = false).
    /// </summary>
    public abstract class PreviewOfficeControlBase : PreviewControlBase, IEditControl
    {
        private readonly Label m_lblFile;
        private readonly SimpleButton m_btnEdit;
        private readonly SimpleButton m_btnOpen;
        /// <summary>
        /// Starts as true, so Edit stays disabled until a host sets ReadOnly to false.
        /// </summary>
        private bool m_readOnly = true;

        protected PreviewOfficeControlBase()
        {
            // Inside the bar, the label is added first and the buttons after it. WinForms docks in
            // reverse order, so Edit sits at the far right, Open to its left, and the label fills
            // the rest.
            Panel bar = new Panel { Dock = DockStyle.Top, Height = 34, Padding = new Padding(4) };
            m_btnEdit = new SimpleButton { Text = "Bearbeiten", Dock = DockStyle.Right, Width = 110, Enabled = false };
            // Edit and Open run the same action; only their availability differs in the ReadOnly
            // setter.
            m_btnEdit.Click += (s, e) => OpenExternal(FileName);
            m_btnOpen = new SimpleButton { Text = "Öffnen", Dock = DockStyle.Right, Width = 90 };
            m_btnOpen.Click += (s, e) => OpenExternal(FileName);
            m_lblFile = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft };
            bar.Controls.Add(m_lblFile);
            bar.Controls.Add(m_btnOpen);
            bar.Controls.Add(m_btnEdit);
            Controls.Add(bar);
        }

        public bool ReadOnly
        {
            get { return m_readOnly; }
            set
            {
                m_readOnly = value;
                // Edit needs both write access and a loaded file. Open is shown only while
                // read-only, so exactly one of the two buttons is offered.
                m_btnEdit.Enabled = !value && !string.IsNullOrEmpty(FileName);
                m_btnOpen.Visible = value;
                // Subclasses adjust their own content first, then the label shows the new state.
                OnReadOnlyChanged();
                showState();
            }
        }

        protected virtual void OnReadOnlyChanged()
        {
        }

        protected override void LoadFile(string fileName)
        {
            LoadContent(fileName);
            // A file was just loaded, so only the read-only flag decides here.
            m_btnEdit.Enabled = !m_readOnly;
            showState();
        }

        protected override void UnloadFile()
        {
            UnloadContent();
            m_btnEdit.Enabled = false;
            m_lblFile.Text = string.Empty;
        }

        protected abstract void LoadContent(string fileName);

        protected abstract void UnloadContent();

        private void showState()
        {
            m_lblFile.Text = string.IsNullOrEmpty(FileName) ? string.Empty : Path.GetFileName(FileName) + (m_readOnly ? "  (schreibgeschützt)" : "  (ausgecheckt – bearbeitbar)");
        }

        /// <summary>Reads an entry of an Office package (ZIP) as XML; null if there is none.</summary>
        protected static XDocument ReadPart(ZipArchive zip, string name)
        {
            ZipArchiveEntry entry = zip.GetEntry(name);
            if (entry == null)
                return null;
            using (Stream s = entry.Open())
                return XDocument.Load(s);
        }

        protected static ZipArchive OpenPackage(string fileName)
        {
            // The whole file is read into a MemoryStream, so the file on disk is not kept open
            // while the archive is in use. Callers dispose the returned archive.
            return new ZipArchive(new MemoryStream(File.ReadAllBytes(fileName)), ZipArchiveMode.Read);
        }
    }

    /// <summary>
    /// Word processing: RTF is shown formatted and edited directly in the checkout folder
    /// (Ctrl+S saves); for DOCX the text of the paragraphs; DOC opens the associated program.
    /// </summary>
    public class PreviewEditWordControl : PreviewOfficeControlBase
    {
        private readonly RichTextBox m_text;
        private bool m_isRtf;

        public PreviewEditWordControl()
        {
            m_text = new RichTextBox { Dock = DockStyle.Fill, ReadOnly = true, BackColor = SystemColors.Window, BorderStyle = BorderStyle.None };
            m_text.KeyDown += text_KeyDown;
            Controls.Add(m_text);
            // The base constructor already added the top bar. Bringing the text box to the front
            // makes it dock last, so it fills the space below the bar.
            m_text.BringToFront();
        }

        /// <summary>
        /// The base ReadOnly setter calls this hook. Only RTF can be edited; DOCX text and the
        /// notice for other formats stay read-only even in the checkout folder.
        /// </summary>
        protected override void OnReadOnlyChanged()
        {
            m_text.ReadOnly = ReadOnly || !m_isRtf;
            // Keeps the white background after ReadOnly is switched.
            m_text.BackColor = SystemColors.Window;
        }

        protected override void LoadContent(string fileName)
        {
            string ext = Path.GetExtension(fileName).ToLowerInvariant();
            m_isRtf = ext == ".rtf";
            if (m_isRtf)
                m_text.Rtf = File.ReadAllText(fileName, Encoding.Default);
            else if (ext == ".docx" || ext == ".docm")
                m_text.Text = readDocx(fileName);
            else
                m_text.Text = "Dieses Format kann nur das zugeordnete Programm anzeigen (Öffnen).";
            // Repeats the hook's rule, because m_isRtf changes with each loaded file.
            m_text.ReadOnly = ReadOnly || !m_isRtf;
        }

        protected override void UnloadContent()
        {
            m_text.Clear();
            m_isRtf = false;
        }

        private static string readDocx(string fileName)
        {
            // Text is gathered from word/document.xml only, so headers, footers and footnotes do
            // not appear.
            using (ZipArchive zip = OpenPackage(fileName))
            {
                XDocument doc = ReadPart(zip, "word/document.xml");
                if (doc == null)
                    return string.Empty;
                StringBuilder sb = new StringBuilder();
                foreach (XElement p in doc.Descendants().Where(e => e.Name.LocalName == "p"))
                {
                    foreach (XElement r in p.Descendants())
                    {
                        // Runs are visited in document order. Example: a paragraph with "Hello", a
                        // tab and "World" becomes "Hello\tWorld" plus a line break.
                        if (r.Name.LocalName == "t")
                            sb.Append(r.Value);
                        else if (r.Name.LocalName == "tab")
                            sb.Append('\t');
                        else if (r.Name.LocalName == "br")
                            sb.AppendLine();
                    }
                    // Every paragraph ends with a line break, including empty ones, so empty
                    // paragraphs show as blank lines.
                    sb.AppendLine();
                }
                return sb.ToString();
            }
        }

        private void text_KeyDown(object sender, KeyEventArgs e)
        {
            // Saves only an RTF file that is editable and has a name.
            if (e.Control && e.KeyCode == Keys.S && m_isRtf && !ReadOnly && !string.IsNullOrEmpty(FileName))
            {
                File.WriteAllText(FileName, m_text.Rtf, Encoding.Default);
                // Keeps Ctrl+S from reaching the RichTextBox as a keystroke.
                e.SuppressKeyPress = true;
            }
        }
    }

    /// <summary>
    /// Spreadsheets (XLSX/XLSM): each sheet as a table; XLS opens the associated program.
    /// </summary>
    public class PreviewEditExcelControl : PreviewOfficeControlBase
    {
        private readonly TabControl m_sheets;

        public PreviewEditExcelControl()
        {
            m_sheets = new TabControl { Dock = DockStyle.Fill, Alignment = TabAlignment.Bottom };
            Controls.Add(m_sheets);
            m_sheets.BringToFront();
        }

        protected override void LoadContent(string fileName)
        {
            // Clears the tabs of any earlier file before new ones are added.
            UnloadContent();
            string ext = Path.GetExtension(fileName).ToLowerInvariant();
            // Formats other than xlsx and xlsm get one tab with a notice; the package is never
            // opened for them.
            if (ext != ".xlsx" && ext != ".xlsm")
            {
                TabPage page = new TabPage(Path.GetFileName(fileName));
                page.Controls.Add(new Label { Dock = DockStyle.Fill, Text = "Dieses Format kann nur das zugeordnete Programm anzeigen (Öffnen).", Padding = new Padding(8) });
                m_sheets.TabPages.Add(page);
                return;
            }
            using (ZipArchive zip = OpenPackage(fileName))
            {
                List<string> shared = new List<string>();
                XDocument sst = ReadPart(zip, "xl/sharedStrings.xml");
                // Each si entry may hold rich-text runs. Their t texts are joined, so the list
                // index matches the shared-string index used by the cells.
                if (sst != null)
                    foreach (XElement si in sst.Root.Elements().Where(e => e.Name.LocalName == "si"))
                        shared.Add(string.Concat(si.Descendants().Where(e => e.Name.LocalName == "t").Select(t => t.Value)));

                XDocument workbook = ReadPart(zip, "xl/workbook.xml");
                XDocument rels = ReadPart(zip, "xl/_rels/workbook.xml.rels");
                foreach (XElement sheet in workbook.Descendants().Where(e => e.Name.LocalName == "sheet"))
                {
                    // The sheet's relationship id is found by local name, so any namespace prefix
                    // on the id attribute works.
                    string relId = sheet.Attributes().Where(a => a.Name.LocalName == "id").Select(a => a.Value).FirstOrDefault();
                    // A missing rels part or an unmatched Id gives null, and the sheet is skipped.
                    string target = rels?.Root.Elements().Where(r => (string)r.Attribute("Id") == relId).Select(r => (string)r.Attribute("Target")).FirstOrDefault();
                    if (target == null)
                        continue;
                    // Targets are relative to the xl folder unless they start with "/". So
                    // "worksheets/sheet1.xml" becomes "xl/worksheets/sheet1.xml", and
                    // "/xl/worksheets/sheet1.xml" loses its leading slash.
                    target = target.StartsWith("/") ? target.TrimStart('/') : "xl/" + target;
                    XDocument data = ReadPart(zip, target);
                    if (data == null)
                        continue;
                    // The tab is captioned with the sheet's display name, not its file name.
                    TabPage page = new TabPage((string)sheet.Attribute("name"));
                    page.Controls.Add(new DataGridView
                    {
                        Dock = DockStyle.Fill,
                        ReadOnly = true,
                        AllowUserToAddRows = false,
                        RowHeadersWidth = 50,
                        DataSource = readSheet(data, shared)
                    });
                    m_sheets.TabPages.Add(page);
                }
            }
        }

        protected override void UnloadContent()
        {
            // Each page is disposed from a copied list, because disposing a page removes it from
            // the collection being read.
            foreach (TabPage page in m_sheets.TabPages.Cast<TabPage>().ToList())
                page.Dispose();
            m_sheets.TabPages.Clear();
        }

        /// <summary>The cells of a sheet as a table; columns are named as in Excel (A, B, ...).</summary>
        private static DataTable readSheet(XDocument sheet, List<string> shared)
        {
            // Rows are added in document order. Rows the XML leaves out leave no gap, so row 5
            // right after row 2 shows directly beneath it.
            DataTable table = new DataTable();
            foreach (XElement row in sheet.Descendants().Where(e => e.Name.LocalName == "row"))
            {
                DataRow dataRow = table.NewRow();
                foreach (XElement c in row.Elements().Where(e => e.Name.LocalName == "c"))
                {
                    string reference = (string)c.Attribute("r") ?? string.Empty;
                    // A cell without an r reference falls into column A.
                    int col = columnIndex(reference);
                    // Columns are created on demand up to the highest cell seen. Rows added
                    // earlier get nulls in the new columns, and those show as empty cells.
                    while (table.Columns.Count <= col)
                        table.Columns.Add(columnName(table.Columns.Count));
                    string value = c.Elements().Where(e => e.Name.LocalName == "v").Select(e => e.Value).FirstOrDefault();
                    string type = (string)c.Attribute("t");
                    int idx;
                    // Only type "s" with an index in range is resolved to the shared string, and
                    // inline strings are joined from their t texts. Everything else, numbers,
                    // dates and booleans included, shows the raw v text.
                    if (type == "s" && int.TryParse(value, out idx) && idx < shared.Count)
                        value = shared[idx];
                    else if (type == "inlineStr")
                        value = string.Concat(c.Descendants().Where(e => e.Name.LocalName == "t").Select(e => e.Value));
                    dataRow[col] = value ?? string.Empty;
                }
                table.Rows.Add(dataRow);
            }
            return table;
        }

        private static int columnIndex(string reference)
        {
            int col = 0;
            // Base-26 with A = 1 over the leading letters. Example: "AB12" gives 1·26 + 2 = 28,
            // then minus one gives index 27.
            foreach (char ch in reference.TakeWhile(char.IsLetter))
                col = col * 26 + (char.ToUpperInvariant(ch) - 'A' + 1);
            return Math.Max(0, col - 1);
        }

        private static string columnName(int index)
        {
            string name = string.Empty;
            // The inverse of columnIndex. Example: index 27 becomes 28; (28−1) % 26 = 1 gives 'B',
            // then (28−1)/26 = 1 gives 'A', so the name is "AB".
            for (index++; index > 0; index = (index - 1) / 26)
                name = (char)('A' + (index - 1) % 26) + name;
            return name;
        }
    }
}
