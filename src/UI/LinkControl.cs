/*
 * Lists the entries linked to one repository entry and lets the user add a link or jump to a
 * linked entry. Each link's node is read from the index server wrapper. Setting ObjectID rebuilds
 * the list, and adding a link writes through the wrapper and then rebuilds it again. Each list
 * item carries its node in Tag. The jump uses that node to pass its GUID to the main window, and
 * only does so when ExplorerSite also implements the main form interface.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using DevExpress.XtraEditors;
using ECMCommander.Interfaces;

namespace ECMCommander.UI
{
    /// <summary>
    /// The links of an entry: shows them, goes to a linked entry in the main window,
    /// creates new links through the archive selection.
    /// </summary>
    public class LinkControl : XtraUserControl
    {
        /// <summary>
        /// Each item holds its ELORepositoryNode in Tag; gotoSelected depends on that.
        /// </summary>
        private readonly ListView m_list;
        private string m_objectId;

        public LinkControl()
        {
            m_list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false };
            m_list.Columns.Add("Eintrag", 260);
            m_list.Columns.Add("Maske", 120);
            m_list.Columns.Add("ID", 60);
            // Double click and the "Gehe zu" button share one path.
            m_list.DoubleClick += (s, e) => gotoSelected();
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, Padding = new Padding(2) };
            SimpleButton btnAdd = new SimpleButton { Text = "Verknüpfen ...", Width = 110 };
            SimpleButton btnGoto = new SimpleButton { Text = "Gehe zu", Width = 90 };
            btnAdd.Click += (s, e) => addLink();
            btnGoto.Click += (s, e) => gotoSelected();
            buttons.Controls.Add(btnAdd);
            buttons.Controls.Add(btnGoto);
            Controls.Add(m_list);
            // The list is added before the bottom bar, so it is docked last and fills what the
            // button bar leaves.
            Controls.Add(buttons);
        }

        /// <summary>The entry (ID or GUID) whose links are shown.</summary>
        public string ObjectID
        {
            get { return m_objectId; }
            set
            {
                m_objectId = value;
                // Every assignment reloads from the server, the same ID included, so reassigning
                // refreshes the list.
                reload();
            }
        }

        /// <summary>The main window in which "Gehe zu" selects the entry.</summary>
        public IExplorerSite ExplorerSite { get; set; }

        private void reload()
        {
            m_list.Items.Clear();
            IELOIXWrapper wrapper = AppEngine.IXWrapperInterface;
            // The list was already cleared, so an empty ID or a missing wrapper leaves it empty.
            if (string.IsNullOrEmpty(m_objectId) || wrapper == null)
                return;
            // Each linked ID costs a separate ReadNode call, so the load time grows with the
            // number of links.
            foreach (string id in wrapper.CollectLinks(m_objectId, false))
            {
                ELORepositoryNode node = wrapper.ReadNode(id);
                // A null mask name is shown as an empty column instead of failing the item.
                m_list.Items.Add(new ListViewItem(new[] { node.ShortName, node.MaskName ?? string.Empty, node.ID.ToString() }) { Tag = node });
            }
        }

        private void addLink()
        {
            using (ArchiveBrowserDialog dlg = new ArchiveBrowserDialog())
            {
                dlg.Text = "Eintrag zum Verknüpfen wählen";
                // Nothing changes when the user cancels or when no positive object ID was picked.
                if (dlg.ShowDialog(this) != DialogResult.OK || dlg.SelectedObjectID <= 0)
                    return;
                // The picked entry's numeric ID is passed as a string, alongside the shown entry's
                // ID or GUID.
                AppEngine.IXWrapperInterface.AddLink(m_objectId, dlg.SelectedObjectID.ToString());
            }
            // Reloading after the dialog is disposed makes the new link appear in the list.
            reload();
        }

        private void gotoSelected()
        {
            // Selection() reads the items' Selected flags, so this also works while the list is
            // hidden.
            if (m_list.Selection().Length == 0)
                return;
            ELORepositoryNode node = (ELORepositoryNode)m_list.Selection()[0].Tag;
            // If ExplorerSite is null or not an IMainForm, the jump silently does nothing.
            ECMCommander.ComServer.IMainForm main = ExplorerSite as ECMCommander.ComServer.IMainForm;
            if (main != null)
                main.GotoId(node.GUID);
        }
    }
}
