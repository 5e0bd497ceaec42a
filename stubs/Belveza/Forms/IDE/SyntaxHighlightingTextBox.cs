// Stand-in for the maker's Belveza.Forms.IDE.SyntaxHighlightingTextBox: the script editor's text
// box, a RichTextBox that colours the keywords, strings and comments of its HighlightSchema.
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Belveza.Forms.IDE
{
    public class SyntaxHighlightingTextBox : RichTextBox
    {
        private HighlightSchema m_schema;
        private bool m_highlighting;

        /// <summary>Whether typing offers the schema's keywords for completion; the editor turns it off.</summary>
        public bool FilterAutoComplete { get; set; }

        public HighlightSchema HighlightSchema
        {
            get { return m_schema; }
            set
            {
                m_schema = value;
                Highlight();
            }
        }

        /// <summary>Colours set before the box has a window are not kept by every runtime, so they are set again.</summary>
        protected override void OnHandleCreated(System.EventArgs e)
        {
            base.OnHandleCreated(e);
            Highlight();
        }

        protected override void OnTextChanged(System.EventArgs e)
        {
            if (!m_highlighting)
                Highlight();
            base.OnTextChanged(e);
        }

        /// <summary>Colours the whole text anew; the caret and selection stay where they were.</summary>
        private void Highlight()
        {
            if (m_schema == null || m_highlighting)
                return;
            m_highlighting = true;
            int start = SelectionStart, length = SelectionLength;
            try
            {
                string text = Text;
                SelectAll();
                SelectionColor = ForeColor;

                string comments = string.Join("|", System.Array.ConvertAll(m_schema.LineComments, c => Regex.Escape(c) + (char.IsLetter(c[0]) ? "\\b" : string.Empty)));
                var options = m_schema.IgnoreCase ? RegexOptions.IgnoreCase | RegexOptions.Multiline : RegexOptions.Multiline;
                // Strings and comments in one pass, so a comment marker inside a string stays a string.
                foreach (Match m in Regex.Matches(text, "(\"[^\"\\n]*\"?)|((" + comments + ").*$)", options))
                    Colour(m.Index, m.Length, m.Groups[1].Success ? m_schema.StringColor : m_schema.CommentColor);

                foreach (Match m in Regex.Matches(text, "\\b[A-Za-z_][A-Za-z0-9_]*\\b"))
                {
                    if (!m_schema.Keywords.Contains(m.Value))
                        continue;
                    Select(m.Index, m.Length);
                    if (SelectionColor == ForeColor)
                        SelectionColor = m_schema.KeywordColor;
                }
            }
            finally
            {
                Select(start, length);
                if (length == 0)
                    SelectionColor = ForeColor;
                m_highlighting = false;
            }
        }

        private void Colour(int index, int length, Color colour)
        {
            Select(index, length);
            SelectionColor = colour;
        }
    }
}
