/*
 * Shows an e-mail file as header lines and a read-only body. LoadFile parses the file into a
 * MAPIMessage, and UnloadFile sets it to null. The MAPIMessage setter refreshes every label and
 * the body text from that message, and a null message blanks them all. Setting MAPIMessage
 * directly therefore shows a message without any file.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Belveza.Runtime.InteropServices.MAPI;

namespace ECMCommander.UI.Preview
{
    /// <summary>
    /// E-mails (.eml, .msg): header (From, To, Cc, Date, Subject, Attachments) and text of the message.
    /// </summary>
    public class PreviewEmailControl : PreviewControlBase
    {
        private readonly TableLayoutPanel m_header;
        private readonly Label m_lblFrom, m_lblTo, m_lblCc, m_lblDate, m_lblSubject, m_lblAttachments;
        private readonly TextBox m_body;
        private MAPIMessage m_message;

        public PreviewEmailControl()
        {
            BackColor = SystemColors.Window;
            // Column one holds the captions at their natural width, and column two takes the rest
            // for the values.
            m_header = new TableLayoutPanel { Dock = DockStyle.Top, ColumnCount = 2, AutoSize = true, Padding = new Padding(6) };
            m_header.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            m_header.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            m_lblSubject = addRow("Betreff:");
            m_lblSubject.Font = new Font(Font, FontStyle.Bold);
            m_lblFrom = addRow("Von:");
            m_lblTo = addRow("An:");
            m_lblCc = addRow("Cc:");
            m_lblDate = addRow("Datum:");
            m_lblAttachments = addRow("Anlagen:");
            m_body = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, BackColor = SystemColors.Window, BorderStyle = BorderStyle.None };
            // The body is added first, so it is docked last and fills the space below the header
            // and the one-pixel separator line.
            Controls.Add(m_body);
            Controls.Add(new Label { Dock = DockStyle.Top, Height = 1, BackColor = SystemColors.ControlDark });
            Controls.Add(m_header);
        }

        private Label addRow(string caption)
        {
            // Caption and value are added in this order, so each addRow call fills one row of the
            // two-column table.
            m_header.Controls.Add(new Label { Text = caption, AutoSize = true, ForeColor = SystemColors.GrayText, Margin = new Padding(3, 2, 8, 2) });
            // A MaximumSize with height 0 lets long values wrap at 2000 pixels while growing in
            // height as needed.
            Label value = new Label { AutoSize = true, Margin = new Padding(3, 2, 3, 2), MaximumSize = new Size(2000, 0) };
            m_header.Controls.Add(value);
            return value;
        }

        /// <summary>The displayed message; FileName sets it from the file.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public MAPIMessage MAPIMessage
        {
            get { return m_message; }
            set
            {
                m_message = value;
                // The view refreshes on every assignment, including null.
                showMessage();
            }
        }

        protected override void LoadFile(string fileName)
        {
            MAPIMessage = new MAPIMessage(fileName);
        }

        protected override void UnloadFile()
        {
            MAPIMessage = null;
        }

        private void showMessage()
        {
            MAPIMessage m = m_message;
            m_lblSubject.Text = m?.Subject ?? string.Empty;
            m_lblFrom.Text = m?.From ?? string.Empty;
            m_lblTo.Text = m?.To ?? string.Empty;
            m_lblCc.Text = m?.Cc ?? string.Empty;
            m_lblDate.Text = m?.Date?.ToString("dd.MM.yyyy HH:mm") ?? string.Empty;
            m_lblAttachments.Text = m == null ? string.Empty : string.Join("; ", m.AttachmentNames);
            // The plain text body is preferred; only when it is empty is the HTML body converted
            // to text.
            string body = m == null ? string.Empty : (!string.IsNullOrEmpty(m.Body) ? m.Body : PreviewWebControl.HtmlToText(m.HtmlBody));
            // Line ends are first reduced to "\n" and then expanded to the platform's newline, so
            // "a\r\nb\nc" becomes "a\r\nb\r\nc" on Windows and the multiline TextBox breaks every
            // line.
            m_body.Text = (body ?? string.Empty).Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
        }
    }
}
