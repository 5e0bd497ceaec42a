/*
 * Lists each subfolder of the local and the central postbox with its count of files other than
 * keywording files. When the dialog is confirmed, it moves the chosen folder's files, each with
 * its keywording file, into the local postbox. Both path properties must be set before the form
 * loads, because the Load handler fills the list from them once. The move runs in the FormClosing
 * handler, so both the Holen button and a double-click end there. A missing selection or a missing
 * local path cancels the close.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using ECMCommander.UI;

namespace ECMCommander.Forms
{
    /// <summary>
    /// Sub-postboxes: the subfolders of the local and the central postbox. The files of the
    /// selected sub-postbox are fetched into the local postbox with their keywording.
    /// </summary>
    public class SubPostboxDialog : XtraForm
    {
        private readonly ListView m_list;

        public SubPostboxDialog()
        {
            Text = "Unter-Postboxen";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(520, 360);
            MinimizeBox = false;
            ShowInTaskbar = false;
            m_list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false };
            m_list.Columns.Add("Unter-Postbox", 180);
            m_list.Columns.Add("Dateien", 60, HorizontalAlignment.Right);
            m_list.Columns.Add("Ort", 250);
            // Setting DialogResult on a modal form closes it, so a double-click on a row takes the
            // same FormClosing route as the Holen button. It does so only when Selection() yields
            // at least one item.
            m_list.DoubleClick += (s, e) => { if (m_list.Selection().Length > 0) { DialogResult = DialogResult.OK; } };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 38, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(4) };
            SimpleButton cancel = new SimpleButton { Text = "Abbrechen", DialogResult = DialogResult.Cancel, Width = 100 };
            SimpleButton ok = new SimpleButton { Text = "Holen", DialogResult = DialogResult.OK, Width = 100 };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            // The Fill list is added before the Top label and the Bottom buttons, so WinForms
            // docks those edges first and the list takes only the space left over.
            Controls.Add(m_list);
            Controls.Add(new Label { Dock = DockStyle.Top, Height = 22, Padding = new Padding(4, 4, 4, 0), Text = "Die Dateien der gewählten Unter-Postbox werden in die eigene Postbox verschoben." });
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
            Load += (s, e) => fill();
            FormClosing += SubPostboxDialog_FormClosing;
        }

        /// <summary>The user's own postbox; its subfolders are sub-postboxes, it receives the files.</summary>
        public string LocalPostboxPath { get; set; }

        /// <summary>The central postbox; its subfolders are sub-postboxes too.</summary>
        public string CentralPostboxPath { get; set; }

        private void fill()
        {
            m_list.Items.Clear();
            // Null, empty or missing paths are skipped. Distinct with a case-insensitive comparer
            // lists a folder once when both properties name it in different letter case.
            foreach (string root in new[] { LocalPostboxPath, CentralPostboxPath }.Where(p => !string.IsNullOrEmpty(p) && Directory.Exists(p)).Distinct(StringComparer.OrdinalIgnoreCase))
            {
                // Only direct subfolders are listed, and the files inside them are counted without
                // descending further.
                foreach (string dir in Directory.GetDirectories(root).OrderBy(d => d))
                {
                    // Keywording files are left out of the count. For example, a.pdf, its
                    // keywording file and b.tif give 2.
                    int count = Directory.GetFiles(dir).Count(f => !f.EndsWith(ECMCommander.Controls.PostboxControl.KEYWORDING_EXTENSION, StringComparison.OrdinalIgnoreCase));
                    // Tag keeps the full folder path that the closing handler reads back as the
                    // move source; the third column shows which root the folder came from.
                    m_list.Items.Add(new ListViewItem(new[] { Path.GetFileName(dir), count.ToString(), root }) { Tag = dir });
                }
            }
        }

        private void SubPostboxDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Any close other than OK, such as Abbrechen, Escape or the window's close box, leaves
            // the files where they are.
            if (DialogResult != DialogResult.OK)
                return;
            if (m_list.Selection().Length == 0 || string.IsNullOrEmpty(LocalPostboxPath))
            {
                XtraMessageBox.Show("Bitte wählen Sie eine Unter-Postbox aus.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                // Cancelling the close keeps the dialog open so that the user can pick a row.
                e.Cancel = true;
                return;
            }
            string source = (string)m_list.Selection()[0].Tag;
            try
            {
                string ext = ECMCommander.Controls.PostboxControl.KEYWORDING_EXTENSION;
                // GetFiles returns a fixed array before anything moves. Keywording files are
                // skipped here and only move together with their file, so a keywording file
                // without its file stays in the source.
                foreach (string file in Directory.GetFiles(source).Where(f => !f.EndsWith(ext, StringComparison.OrdinalIgnoreCase)))
                {
                    string target = Path.Combine(LocalPostboxPath, Path.GetFileName(file));
                    // The loop numbers the name until it is free. If report.pdf exists, the target
                    // becomes report (1).pdf, then report (2).pdf, and so on. The keywording file
                    // then takes the same numbered name plus its extension.
                    for (int i = 1; File.Exists(target); i++)
                        target = Path.Combine(LocalPostboxPath, Path.GetFileNameWithoutExtension(file) + " (" + i + ")" + Path.GetExtension(file));
                    File.Move(file, target);
                    // the keywording follows its file
                    if (File.Exists(file + ext))
                        File.Move(file + ext, target + ext);
                }
            }
            catch (Exception ex)
            {
                // An exception ends the loop. Files already moved stay in the local postbox, and
                // because e.Cancel is not set, the dialog still closes with OK.
                XtraMessageBox.Show("Fehler beim Holen der Dateien: " + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }
}
