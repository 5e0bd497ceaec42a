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
            m_group = new GroupBox { Dock = DockStyle.Fill, Padding = new Padding(6) };
            Controls.Add(m_group);
            DialogLayout.Setup(this, 640, 480, "OK", DialogResult.OK);
            // A modeless dialog (Show) does not close through DialogResult, so the buttons close it.
            ((Button)AcceptButton).Click += (s, e) => { DialogResult = DialogResult.OK; Close(); };
            ((Button)CancelButton).Click += (s, e) => { DialogResult = DialogResult.Cancel; Close(); };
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
