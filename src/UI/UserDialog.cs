/*
 * Lets the user pick users and groups from the application's user table, narrowed by a search
 * text. Load takes AppEngine.UserTable and calls fill, and every change of the search text calls
 * fill again to rebuild the list. A check mark set before a rebuild stays on an entry that is
 * still listed afterwards. An OK close turns the checked or selected rows into m_result. If
 * nothing is chosen, the close is cancelled, so UserIDList only changes after a successful choice.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using DevExpress.XtraEditors;
using ECMCommander.Interfaces;

namespace ECMCommander.UI
{
    /// <summary>
    /// Selection of users and groups of the repository, with a search box; MultiSelect allows
    /// several, SuppressOwnName hides the logged-in user. The result is in UserIDList.
    /// </summary>
    public class UserDialog : XtraForm
    {
        private readonly TextEdit m_txtFilter;
        private readonly ListView m_list;
        private ELOUserInfoList m_users;
        /// <summary>
        /// Starts as an empty array, so UserIDList never returns null; a close without OK leaves
        /// the previous result in place.
        /// </summary>
        private int[] m_result = new int[0];

        public UserDialog()
        {
            Text = "Benutzer auswählen";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(380, 440);
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            m_txtFilter = new TextEdit { Dock = DockStyle.Top };
            // This event can fire before Load, while m_users is still null; fill then returns
            // without doing anything.
            m_txtFilter.TextChanged += (s, e) => fill();
            m_list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false };
            m_list.Columns.Add("Name", 220);
            m_list.Columns.Add("Art", 80);
            // Double-click only confirms in single-select mode. Setting DialogResult on the modal
            // form closes it, which runs UserDialog_FormClosing to read the selection.
            m_list.DoubleClick += (s, e) => { if (!MultiSelect && m_list.Selection().Length > 0) { DialogResult = DialogResult.OK; } };
            FlowLayoutPanel buttons = TaskListControl.dialogButtons(this);
            // The fill control is added first: WinForms docks the controls added last at the outer
            // edge. So the "Suche:" label sits above the search box, and the list takes the space
            // left over.
            Controls.Add(m_list);
            Controls.Add(m_txtFilter);
            Controls.Add(new Label { Dock = DockStyle.Top, Text = "Suche:", Height = 18 });
            Controls.Add(buttons);
            Load += (s, e) => { m_users = AppEngine.UserTable; fill(); };
            FormClosing += UserDialog_FormClosing;
        }

        /// <summary>The logged-in user is not offered.</summary>
        [DefaultValue(false)]
        public bool SuppressOwnName { get; set; }

        /// <summary>Select several entries (with check marks).</summary>
        [DefaultValue(false)]
        public bool MultiSelect
        {
            get { return m_list.CheckBoxes; }
            set { m_list.CheckBoxes = value; }
        }

        /// <summary>The IDs of the selected users and groups (after OK).</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int[] UserIDList
        {
            get { return m_result; }
        }

        private void fill()
        {
            if (m_users == null)
                return;
            string filter = m_txtFilter.Text.Trim();
            int own = AppEngine.IXWrapperInterface.ActiveUserId;
            // The checked IDs are read before Clear, so the new items can get their marks back by
            // ID.
            var checkedIds = m_list.CheckedItems.Cast<ListViewItem>().Select(i => ((ELOUserInfo)i.Tag).ID).ToList();
            // BeginUpdate and EndUpdate stop the list from redrawing for each item added during
            // the rebuild.
            m_list.BeginUpdate();
            m_list.Items.Clear();
            // Users come before groups, since false sorts before true; each part is sorted by
            // name, ignoring case.
            foreach (ELOUserInfo user in m_users.OrderBy(u => u.IsGroup).ThenBy(u => u.UserName, StringComparer.CurrentCultureIgnoreCase))
            {
                if (SuppressOwnName && user.ID == own)
                    continue;
                // Matches the filter anywhere in the name, ignoring case. For example, "mei" keeps
                // both "Meier" and "Kleimeier". A null name counts as empty, so it is hidden
                // whenever a filter is set.
                if (filter.Length > 0 && (user.UserName ?? string.Empty).IndexOf(filter, StringComparison.CurrentCultureIgnoreCase) < 0)
                    continue;
                ListViewItem item = new ListViewItem(new[] { user.UserName, user.IsGroup ? "Gruppe" : "Benutzer" }) { Tag = user, Checked = checkedIds.Contains(user.ID) };
                m_list.Items.Add(item);
            }
            m_list.EndUpdate();
        }

        private void UserDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (DialogResult != DialogResult.OK)
                return;
            // With check boxes, the checked rows count, not the highlighted one; without them, the
            // selected row counts.
            var items = MultiSelect ? m_list.CheckedItems.Cast<ListViewItem>() : m_list.Selection();
            m_result = items.Select(i => ((ELOUserInfo)i.Tag).ID).ToArray();
            if (m_result.Length == 0)
            {
                XtraMessageBox.Show("Bitte wählen Sie einen Eintrag aus.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                // Cancelling the close keeps the dialog open for another try; m_result is empty at
                // this point.
                e.Cancel = true;
            }
        }
    }
}
