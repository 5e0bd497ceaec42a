/*
 * A modal dialog that collects a ProgId and an all-users flag for registering the COM server; it
 * performs no registration itself. The constructor prefills the ProgId with the given default,
 * where null gives an empty field. The caller reads ProgId and RegisterForAllUsers after the
 * dialog closes with OK.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace ECMCommander.Forms
{
    /// <summary>
    /// Registration of the COM server: ProgId and whether for all users (else only the current one).
    /// </summary>
    public class FormRegisterComServer : XtraForm
    {
        private readonly TextEdit m_txtProgId;
        private readonly CheckEdit m_chkAllUsers;

        public FormRegisterComServer(string defaultProgId)
        {
            Text = "COM-Server registrieren";
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(420, 150);
            LabelControl lbl = new LabelControl { Text = "ProgId", Location = new Point(12, 16) };
            m_txtProgId = new TextEdit { Text = defaultProgId ?? string.Empty, Location = new Point(90, 12), Width = 318 };
            // Starts unchecked, so registering only for the current user is the default.
            m_chkAllUsers = new CheckEdit { Text = "Für alle Benutzer registrieren (Administratorrechte nötig)", Location = new Point(90, 44), AutoSize = true };
            SimpleButton ok = new SimpleButton { Text = "Registrieren", DialogResult = DialogResult.OK, Location = new Point(202, 108), Size = new Size(100, 28) };
            SimpleButton cancel = new SimpleButton { Text = "Abbrechen", DialogResult = DialogResult.Cancel, Location = new Point(308, 108), Size = new Size(100, 28) };
            Controls.AddRange(new Control[] { lbl, m_txtProgId, m_chkAllUsers, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string ProgId
        {
            // Trimmed on every read, so " Foo.Bar " gives "Foo.Bar". An empty field yields an
            // empty string, which this form does not reject.
            get { return m_txtProgId.Text.Trim(); }
        }

        public bool RegisterForAllUsers
        {
            get { return m_chkAllUsers.Checked; }
        }
    }
}
