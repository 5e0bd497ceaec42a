/*
 * Shows the number of notes an entry has on a yellow button, with the note texts as its tooltip; a
 * click opens a modal dialog that lists the notes and creates or changes them. Setting ObjectGUID
 * calls reload, which swaps m_notes for a new collection filled through the app engine's wrapper
 * and then updates the button. editNote writes a note through the wrapper and reloads, so the
 * dialog's fill closure, called after a successful edit, reads the new m_notes. Once the dialog
 * closes, the button is updated again.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using DevExpress.XtraEditors;
using ECMCommander.Interfaces;

namespace ECMCommander.Controls
{
    /// <summary>
    /// The notes of an entry: a narrow bar with the number of notes (text as
    /// tooltip); a click opens the list where notes are created and edited.
    /// </summary>
    public class NoteControl : XtraUserControl
    {
        private readonly Button m_button;
        private readonly ToolTip m_toolTip = new ToolTip();
        /// <summary>
        /// Replaced rather than cleared on each reload; a reference taken from NoteItems before a
        /// reload keeps the older collection.
        /// </summary>
        private ELONoteCollection m_notes = new ELONoteCollection();
        private string m_objectGuid;

        public NoteControl()
        {
            m_button = new Button { Dock = DockStyle.Top, Height = 40, FlatStyle = FlatStyle.Flat, BackColor = Color.FromArgb(255, 245, 150), Text = "0" };
            m_button.FlatAppearance.BorderColor = Color.Goldenrod;
            m_button.Click += (s, e) => showNotes();
            Controls.Add(m_button);
            // Until a GUID is set, the button shows 0 and is disabled.
            updateButton();
        }

        /// <summary>GUID of the entry; setting it reads its notes.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ObjectGUID
        {
            get { return m_objectGuid; }
            set
            {
                m_objectGuid = value;
                reload();
            }
        }

        /// <summary>The notes of the entry.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ELONoteCollection NoteItems
        {
            get { return m_notes; }
        }

        private void reload()
        {
            m_notes = new ELONoteCollection();
            IELOIXWrapper wrapper = AppEngine.IXWrapperInterface;
            // Without a GUID or a wrapper the collection stays empty.
            if (!string.IsNullOrEmpty(m_objectGuid) && wrapper != null)
                m_notes.AddRange(wrapper.ReadNotes(m_objectGuid));
            updateButton();
        }

        private void updateButton()
        {
            m_button.Text = m_notes.Count.ToString();
            m_button.Enabled = !string.IsNullOrEmpty(m_objectGuid);
            // Several note texts are separated by a line holding a dash.
            m_toolTip.SetToolTip(m_button, m_notes.Count == 0 ? "Keine Notizen" : string.Join(Environment.NewLine + "—" + Environment.NewLine, m_notes.Select(n => n.Text)));
        }

        private void showNotes()
        {
            if (string.IsNullOrEmpty(m_objectGuid))
                return;
            using (Form dlg = new Form { Text = "Notizen", StartPosition = FormStartPosition.CenterParent, ClientSize = new Size(460, 340), MinimizeBox = false, ShowInTaskbar = false })
            {
                ListView list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false };
                list.Columns.Add("Notiz", 280);
                list.Columns.Add("Von", 90);
                list.Columns.Add("Seite", 50);
                // Rebuilds the rows from the current m_notes; each row's Tag holds its note so the
                // edit button can find it.
                Action fill = () =>
                {
                    list.Items.Clear();
                    foreach (ELONote note in m_notes)
                        list.Items.Add(new ListViewItem(new[] { (note.Text ?? string.Empty).Replace("\r\n", " "), userName(note.UserID), (note.PageIndex + 1).ToString() }) { Tag = note });
                };
                fill();
                FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, Padding = new Padding(4) };
                Button btnNew = new Button { Text = "Neu ..." };
                Button btnEdit = new Button { Text = "Ändern ..." };
                Button btnClose = new Button { Text = "Schließen", DialogResult = DialogResult.Cancel };
                btnNew.Click += (s, e) => { if (editNote(null)) fill(); };
                // Edits only with a selected row; a cancelled prompt leaves the rows as they are.
                btnEdit.Click += (s, e) => { if (list.SelectedItems.Count > 0 && editNote((ELONote)list.SelectedItems[0].Tag)) fill(); };
                // A double click acts like the edit button.
                list.DoubleClick += (s, e) => btnEdit.PerformClick();
                buttons.Controls.AddRange(new Control[] { btnNew, btnEdit, btnClose });
                dlg.Controls.Add(list);
                dlg.Controls.Add(buttons);
                // Escape closes the dialog through CancelButton.
                dlg.CancelButton = btnClose;
                dlg.ShowDialog(this);
            }
            // Updates count and tooltip after any changes made in the dialog.
            updateButton();
        }

        /// <summary>
        /// If the lookup throws, including when no wrapper is set, the numeric ID is shown as text.
        /// </summary>
        private static string userName(int userId)
        {
            try
            {
                return AppEngine.IXWrapperInterface.LookupUserID(userId);
            }
            catch (Exception)
            {
                return userId.ToString();
            }
        }

        /// <summary>Asks for the text of a new or existing note and saves it.</summary>
        private bool editNote(ELONote note)
        {
            string text = Utils.PromptText("Text der Notiz:", note == null ? "Neue Notiz" : "Notiz ändern", note != null ? note.Text : string.Empty);
            // null from the prompt means cancel and nothing is saved; an empty string is not null
            // and is saved as the text.
            if (text == null)
                return false;
            IELOIXWrapper wrapper = AppEngine.IXWrapperInterface;
            if (note == null)
            {
                // A new note is created for this entry's GUID, given the note type and the active
                // user before its text is set.
                note = wrapper.CreateNote(m_objectGuid);
                note.Type = NoteType.NoteType;
                note.UserID = wrapper.ActiveUserId;
            }
            note.Text = text;
            wrapper.WriteNote(note);
            // Reloads so m_notes and the button match the saved state.
            reload();
            return true;
        }
    }
}
