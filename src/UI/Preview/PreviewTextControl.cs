/*
 * A read-only text preview and a code editor preview that share ReadText. ReadText decodes a file
 * as UTF-8 or by its byte order mark and falls back to Windows-1252 when the UTF-8 is invalid. The
 * code editor picks a highlighting schema by file extension and tracks unsaved edits in m_dirty,
 * together with the name of the file they belong to. Before another file is loaded or the file is
 * unloaded, it asks whether to save the edits. Ctrl+S writes the text back as UTF-8 without a BOM.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Belveza.Forms.IDE;
using DevExpress.XtraEditors;

namespace ECMCommander.UI.Preview
{
    /// <summary>
    /// Text files as text (read-only).
    /// </summary>
    public class PreviewTextControl : PreviewControlBase
    {
        private readonly TextBox m_text;

        public PreviewTextControl()
        {
            m_text = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, BackColor = SystemColors.Window, Font = new Font(FontFamily.GenericMonospace, 9f) };
            Controls.Add(m_text);
        }

        protected override void LoadFile(string fileName)
        {
            m_text.Text = ReadText(fileName);
        }

        protected override void UnloadFile()
        {
            m_text.Text = string.Empty;
        }

        /// <summary>
        /// Reads a text file: UTF-8 or the encoding of its BOM; files that are not valid
        /// UTF-8 as Windows-1252.
        /// </summary>
        internal static string ReadText(string fileName)
        {
            byte[] data = File.ReadAllBytes(fileName);
            // The strict UTF8Encoding throws on invalid bytes instead of substituting characters.
            // With BOM detection on, a UTF-16 or UTF-32 byte order mark overrides UTF-8.
            using (StreamReader reader = new StreamReader(new MemoryStream(data), new UTF8Encoding(false, true), true))
            {
                try
                {
                    return reader.ReadToEnd();
                }
                catch (DecoderFallbackException)
                {
                    // The whole byte array is decoded again as code page 1252, so a lone byte such
                    // as 0xE4, invalid as UTF-8, still gives a character.
                    return Encoding.GetEncoding(1252).GetString(data);
                }
            }
        }
    }

    /// <summary>
    /// Source code and configuration files with highlighting; editable in the checkout folder,
    /// Ctrl+S saves the file.
    /// </summary>
    public class PreviewCodeControl : PreviewControlBase, IEditControl
    {
        private readonly SyntaxHighlightingTextBox m_editor;
        private readonly Label m_lblState;
        private bool m_dirty;

        public PreviewCodeControl()
        {
            m_editor = new SyntaxHighlightingTextBox { Dock = DockStyle.Fill, ReadOnly = true, WordWrap = false, AcceptsTab = true, BackColor = SystemColors.Window, Font = new Font(FontFamily.GenericMonospace, 9f) };
            // Edits count only in editable mode. LoadFile still resets the flag after it sets the
            // text, because setting Text also raises this event.
            m_editor.TextChanged += (s, e) => { if (!m_editor.ReadOnly) setDirty(true); };
            m_editor.KeyDown += editor_KeyDown;
            m_lblState = new Label { Dock = DockStyle.Bottom, Height = 20, Padding = new Padding(4, 2, 4, 0) };
            Controls.Add(m_editor);
            Controls.Add(m_lblState);
        }

        public bool ReadOnly
        {
            get { return m_editor.ReadOnly; }
            set
            {
                m_editor.ReadOnly = value;
                m_editor.BackColor = SystemColors.Window;
                m_lblState.Text = value ? "Schreibgeschützt" : "Bearbeitbar – Strg+S speichert";
            }
        }

        protected override void LoadFile(string fileName)
        {
            // Runs before the new text replaces the old, so pending edits can still be saved.
            askSave();
            string ext = Path.GetExtension(fileName).ToLowerInvariant();
            HighlightSchema schema = null;
            try
            {
                // Unknown extensions and a missing schema resource, which shows up as
                // ArgumentException, both leave the text without highlighting.
                if (ext == ".vbs" || ext == ".vb")
                    schema = HighlightSchema.FromResource("vbscript");
                else if (ext == ".js" || ext == ".ts" || ext == ".java" || ext == ".cs" || ext == ".c" || ext == ".cpp" || ext == ".h" || ext == ".hpp" || ext == ".json" || ext == ".php" || ext == ".php3" || ext == ".php4" || ext == ".php5")
                    schema = HighlightSchema.FromResource("jscript");
            }
            catch (ArgumentException)
            {
                schema = null;
            }
            // The new text is assigned while no schema is active, and the new file's schema is
            // applied afterward.
            m_editor.HighlightSchema = null;
            m_editor.Text = PreviewTextControl.ReadText(fileName);
            m_editor.HighlightSchema = schema;
            setDirty(false);
        }

        protected override void UnloadFile()
        {
            askSave();
            m_editor.HighlightSchema = null;
            m_editor.Text = string.Empty;
            setDirty(false);
        }

        /// <summary>
        /// The FileName recorded at the last dirty-state change. askSave saves to this name rather
        /// than to FileName.
        /// </summary>
        private string m_lastFile;

        /// <summary>Before changed text is discarded, asks whether to save it to the previous file.</summary>
        private void askSave()
        {
            // Asks only if there are unsaved edits and the editor is still editable. Answering No
            // discards the edits.
            if (m_dirty && !m_editor.ReadOnly && XtraMessageBox.Show("Änderungen an " + Path.GetFileName(m_lastFile) + " speichern?", "Vorschau", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                save(m_lastFile);
        }

        private void editor_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.S && !m_editor.ReadOnly)
            {
                save(FileName);
                e.SuppressKeyPress = true;
            }
        }

        private void save(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return;
            // Always writes UTF-8 without a BOM, so a file that was read as Windows-1252 is saved
            // as UTF-8.
            File.WriteAllText(fileName, m_editor.Text, new UTF8Encoding(false));
            setDirty(false);
        }

        private void setDirty(bool dirty)
        {
            m_dirty = dirty;
            // Remembers which file the dirty state belongs to.
            m_lastFile = FileName;
            // In read-only mode the label keeps the text set by the ReadOnly setter.
            if (!m_editor.ReadOnly)
                m_lblState.Text = dirty ? "Geändert – Strg+S speichert" : "Bearbeitbar – Strg+S speichert";
        }
    }
}
