/*
 * Lets the user pick an expiry and creates a public download link when they confirm.
 * CreateModalDialog builds the control, carries a future expiry over from the options and hooks
 * the dialog's FormClosing so the link is created at the moment OK closes the dialog. createLink
 * copies the chosen expiry into the options object, asks the repository wrapper for the download,
 * and puts its URL into the read-only box and onto the clipboard. If creation fails the close is
 * cancelled so the user can try again; once a download exists, a later OK closes without creating
 * another.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Belveza.Forms;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using DevExpress.XtraEditors;
using ECMCommander.Interfaces;

namespace ECMCommander.UI
{
    /// <summary>
    /// Creates a public download link (external link) to a document: choose an expiry
    /// date; after OK the link is created, shown and copied to the clipboard.
    /// </summary>
    public class PublicDownloadControl : XtraUserControl
    {
        private readonly DateTimePicker m_expiration;
        private readonly TextBox m_url;

        public PublicDownloadControl()
        {
            TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(8) };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            // MinDate keeps past times from being chosen; the picker starts at the current time.
            m_expiration = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "dd.MM.yyyy HH:mm", MinDate = DateTime.Now, Width = 180 };
            m_url = new TextBox { ReadOnly = true, Dock = DockStyle.Fill };
            table.Controls.Add(new Label { Text = "Gültig bis", AutoSize = true, Margin = new Padding(0, 6, 8, 0) }, 0, 0);
            table.Controls.Add(m_expiration, 1, 0);
            table.Controls.Add(new Label { Text = "Link", AutoSize = true, Margin = new Padding(0, 6, 8, 0) }, 0, 1);
            table.Controls.Add(m_url, 1, 1);
            Controls.Add(table);
        }

        public string ObjectID { get; set; }

        public ELOPublicDownloadOptions Options { get; set; }

        /// <summary>The created link (after OK).</summary>
        public ELOPublicDownload Download { get; private set; }

        /// <summary>The dialog that creates the link to the entry objectId with these settings.</summary>
        public static ModalDialog CreateModalDialog(string objectId, ELOPublicDownloadOptions options)
        {
            PublicDownloadControl control = new PublicDownloadControl { ObjectID = objectId, Options = options ?? new ELOPublicDownloadOptions() };
            // Only a future expiry is taken over, because a value below MinDate would be rejected
            // by the picker.
            if (control.Options.Expiration > DateTime.Now)
                control.m_expiration.Value = control.Options.Expiration;
            ModalDialog dlg = new ModalDialog { Text = "Externer Link", TextGroupControl = "Öffentlicher Download-Link", ClientSize = new Size(520, 170) };
            dlg.MainControl = control;
            dlg.FormClosing += (s, e) =>
            {
                // Any result other than OK closes without creating a link, and an existing
                // Download skips creation.
                if (dlg.DialogResult == DialogResult.OK && control.Download == null)
                    e.Cancel = !control.createLink();
            };
            return dlg;
        }

        private bool createLink()
        {
            try
            {
                // This writes into the options object passed to CreateModalDialog, or into the new
                // one created when none was given.
                Options.Expiration = m_expiration.Value;
                Download = AppEngine.IXWrapperInterface.CreatePublicDownload(ObjectID, Options);
                m_url.Text = Download.Url;
                Clipboard.SetText(Download.Url ?? string.Empty);
                XtraMessageBox.Show("Der Link wurde angelegt und in die Zwischenablage kopiert:\r\n" + Download.Url, "Externer Link", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return true;
            }
            catch (Exception ex)
            {
                // Returning false cancels the close, so the dialog stays open.
                XtraMessageBox.Show("Der Link konnte nicht angelegt werden: " + ex.Message, "PROBLEM", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
        }
    }
}
