// Stand-in for the maker's Belveza.Forms.ModalDialog: a dialog that hosts one control (MainControl)
// in a titled group, with OK and Cancel.
using System.Windows.Forms;

namespace Belveza.Forms
{
    public class ModalDialog : Form
    {
        private readonly GroupBox m_group;
        private Control m_mainControl;

        public ModalDialog()
        {
            Width = 640;
            Height = 480;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;

            m_group = new GroupBox { Dock = DockStyle.Fill, Padding = new Padding(6) };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(4) };
            var cancel = new Button { Text = "Abbrechen", DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            // A modeless dialog (Show) does not close through DialogResult, so the buttons close it.
            ok.Click += (s, e) => { DialogResult = DialogResult.OK; Close(); };
            cancel.Click += (s, e) => { DialogResult = DialogResult.Cancel; Close(); };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.Add(m_group);
            Controls.Add(buttons);
        }

        /// <summary>The caption of the group around the hosted control.</summary>
        public string TextGroupControl
        {
            get { return m_group.Text; }
            set { m_group.Text = value; }
        }

        /// <summary>The hosted control; it fills the group.</summary>
        public Control MainControl
        {
            get { return m_mainControl; }
            set
            {
                if (m_mainControl != null)
                    m_group.Controls.Remove(m_mainControl);
                m_mainControl = value;
                if (value != null)
                {
                    value.Dock = DockStyle.Fill;
                    m_group.Controls.Add(value);
                }
            }
        }
    }
}
