/*
 * A small fixed modal dialog with a caption label and one text field. The caller sets
 * PromptCaption and, if wanted, a default in PromptText before showing it, then reads PromptText
 * after OK. OK and Cancel close it through their DialogResult and are bound to Enter and Escape.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace ECMCommander
{
    /// <summary>
    /// Asks for a text: caption (PromptCaption), default and result (PromptText).
    /// </summary>
    public class FormPrompt : XtraForm
    {
        private readonly LabelControl m_lblCaption;
        private readonly TextEdit m_txtValue;

        public FormPrompt()
        {
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(400, 118);
            // Vertical auto-size keeps the width at 376 and lets a long caption grow in height.
            m_lblCaption = new LabelControl { Location = new Point(12, 12), AutoSizeMode = LabelAutoSizeMode.Vertical, Width = 376 };
            m_txtValue = new TextEdit { Location = new Point(12, 44), Width = 376 };
            SimpleButton ok = new SimpleButton { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(182, 80), Size = new Size(100, 28) };
            SimpleButton cancel = new SimpleButton { Text = "Abbrechen", DialogResult = DialogResult.Cancel, Location = new Point(288, 80), Size = new Size(100, 28) };
            Controls.AddRange(new Control[] { m_lblCaption, m_txtValue, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string PromptCaption
        {
            get { return m_lblCaption.Text; }
            set { m_lblCaption.Text = value; }
        }

        public string PromptText
        {
            get { return m_txtValue.Text; }
            // Null is stored as an empty string; the getter returns the text untrimmed.
            set { m_txtValue.Text = value ?? string.Empty; }
        }
    }
}
