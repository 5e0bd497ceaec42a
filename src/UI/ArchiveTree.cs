/*
 * Shows either the repository from its root node or the clipboard entries as roots in one tree,
 * depending on Mode. reload rebuilds all nodes from AppEngine.IXWrapperInterface, and FilterMask
 * is applied both to clipboard roots and, through ReadChildren, to children read later. Setting
 * Mode swaps the ListChanged subscription, so clipboard changes trigger a queued reload.
 * Ctrl+click marks go into m_marked, which SelectedNodes and Delete read. Property setters reload
 * only once the handle exists; before that, OnHandleCreated does the first load.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using ECMCommander.Interfaces;

namespace ECMCommander.UI
{
    public enum ArchiveTreeMode
    {
        /// <summary>The repository from the root.</summary>
        Archive,
        /// <summary>The entries of the clipboard (ELOClipboardManager) with their content.</summary>
        Clipboard
    }

    /// <summary>
    /// Tree of the clipboard: the collected objects as roots, folders can be expanded.
    /// FilterMask shows only documents of one mask; with EnableMultiSelect, Ctrl+click marks
    /// several entries (Remove applies to all marked ones).
    /// </summary>
    public class ArchiveTree : RepositoryTreeControl
    {
        private ArchiveTreeMode m_mode = ArchiveTreeMode.Archive;
        /// <summary>
        /// Any negative value disables the filter, because accepts tests for &lt; 0 and not only
        /// for -1.
        /// </summary>
        private int m_filterMask = -1;
        /// <summary>
        /// Holds TreeNode objects, so it must be cleared whenever the nodes are recreated, as
        /// reload does.
        /// </summary>
        private readonly List<TreeNode> m_marked = new List<TreeNode>();
        /// <summary>
        /// Non-null only in Clipboard mode, and only while this control is subscribed to its
        /// ListChanged.
        /// </summary>
        private ELOClipboardManager m_clipboard;

        public ArchiveTree()
        {
            m_tree.NodeMouseClick += tree_NodeMouseClick;
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.Items.Add("Aus der Ablage entfernen", null, (s, e) => Delete());
            menu.Items.Add("Ablage leeren", null, (s, e) => { if (m_clipboard != null) m_clipboard.Clear(); });
            menu.Items.Add("Aktualisieren", null, (s, e) => reload());
            // Items are addressed by index, so the first two Add calls must stay the
            // clipboard-only remove and clear entries; "Aktualisieren" stays visible in every
            // mode.
            menu.Opening += (s, e) => { menu.Items[0].Visible = menu.Items[1].Visible = m_mode == ArchiveTreeMode.Clipboard; };
            m_tree.ContextMenuStrip = menu;
        }

        [DefaultValue(ArchiveTreeMode.Archive)]
        public ArchiveTreeMode Mode
        {
            get { return m_mode; }
            set
            {
                m_mode = value;
                // The handler is removed from the old manager before replacing it, so leaving
                // Clipboard mode stops reloads and setting Clipboard again does not add a second
                // subscription.
                if (m_clipboard != null)
                    m_clipboard.ListChanged -= clipboard_ListChanged;
                m_clipboard = value == ArchiveTreeMode.Clipboard ? ELOClipboardManager.GetCurrent() : null;
                if (m_clipboard != null)
                    m_clipboard.ListChanged += clipboard_ListChanged;
                // Before the handle exists, the load is left to OnHandleCreated.
                if (IsHandleCreated)
                    reload();
            }
        }

        /// <summary>Show only documents of this mask; -1 = all.</summary>
        [DefaultValue(-1)]
        public int FilterMask
        {
            get { return m_filterMask; }
            set
            {
                m_filterMask = value;
                if (IsHandleCreated)
                    reload();
            }
        }

        [DefaultValue(false)]
        public bool EnableMultiSelect { get; set; }

        /// <summary>The marked entries, otherwise the selected one.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ELORepositoryNode[] SelectedNodes
        {
            get
            {
                // Marks take precedence over the plain selection, and marked nodes whose Tag is
                // not an ELORepositoryNode are dropped by OfType.
                if (m_marked.Count > 0)
                    return m_marked.Select(n => n.Tag).OfType<ELORepositoryNode>().ToArray();
                // Returns an empty array, never null, so callers can loop without checking.
                return SelectedNode != null ? new[] { SelectedNode } : new ELORepositoryNode[0];
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (!DesignMode && AppEngine.IXWrapperInterface != null)
            {
                try
                {
                    reload();
                }
                catch (Exception)
                {
                    // without a reachable repository the tree stays empty
                    m_tree.Nodes.Clear();
                }
            }
        }

        protected override IEnumerable<ELORepositoryNode> ReadChildren(IELOIXWrapper wrapper, ELORepositoryNode parent)
        {
            // Children are filtered lazily as the base enumerates them.
            return base.ReadChildren(wrapper, parent).Where(accepts);
        }

        private bool accepts(ELORepositoryNode node)
        {
            // Folders always pass so documents below them stay reachable. For example, with filter
            // 5, a document of mask 3 is hidden and one of mask 5 is shown.
            return m_filterMask < 0 || node.IsFolder || node.MaskID == m_filterMask;
        }

        private void clipboard_ListChanged(object sender, ListChangedEventArgs e)
        {
            // BeginInvoke needs a created handle and queues reload on the control's message loop
            // instead of rebuilding the tree inside the event.
            if (IsHandleCreated)
                BeginInvoke((Action)reload);
        }

        private void reload()
        {
            IELOIXWrapper wrapper = AppEngine.IXWrapperInterface;
            // The old nodes are about to be removed, so their marks would point at nodes that no
            // longer exist.
            m_marked.Clear();
            m_tree.BeginUpdate();
            try
            {
                m_tree.Nodes.Clear();
                // Returning here still runs the finally block, so EndUpdate is always paired with
                // BeginUpdate, also on exceptions.
                if (wrapper == null)
                    return;
                if (m_mode == ArchiveTreeMode.Clipboard)
                {
                    // The clipboard is copied first, so the loop works on a fixed list of entries.
                    foreach (ELOClipboardEntry entry in m_clipboard.ToList())
                    {
                        ELORepositoryNode node;
                        try
                        {
                            node = wrapper.ReadNode(entry.ObjectID);
                        }
                        catch (Exception)
                        {
                            // an object deleted in the meantime does not stay in the view
                            continue;
                        }
                        if (accepts(node))
                            m_tree.Nodes.Add(CreateNode(node));
                    }
                }
                else
                {
                    // The root is read by the ID string "1". If it has no text, the repository
                    // name from GetArcName is used.
                    TreeNode root = CreateNode(wrapper.ReadNode("1"));
                    if (string.IsNullOrEmpty(root.Text))
                        root.Text = wrapper.GetArcName();
                    m_tree.Nodes.Add(root);
                    root.Expand();
                }
            }
            finally
            {
                m_tree.EndUpdate();
            }
        }

        private void tree_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (!EnableMultiSelect || e.Button != MouseButtons.Left)
                return;
            if ((ModifierKeys & Keys.Control) == Keys.Control)
            {
                // Ctrl+click toggles a mark, shown as a background colour.
                if (m_marked.Contains(e.Node))
                {
                    m_marked.Remove(e.Node);
                    e.Node.BackColor = Color.Empty;
                }
                else
                {
                    m_marked.Add(e.Node);
                    e.Node.BackColor = SystemColors.GradientInactiveCaption;
                }
            }
            else
            {
                // A plain left click clears all marks, so SelectedNodes falls back to the selected
                // node.
                foreach (TreeNode n in m_marked)
                    n.BackColor = Color.Empty;
                m_marked.Clear();
            }
        }

        /// <summary>In the clipboard: removes the marked (otherwise the selected) entries from the clipboard.</summary>
        public override void Delete()
        {
            if (m_mode != ArchiveTreeMode.Clipboard)
            {
                base.Delete();
                return;
            }
            foreach (ELORepositoryNode node in SelectedNodes)
            {
                // An entry matches by GUID (case-insensitive) or by the numeric ID as a string,
                // and only the first match is removed. Nodes without an entry are skipped. Each
                // removal can raise ListChanged and queue a reload.
                ELOClipboardEntry entry = m_clipboard.FirstOrDefault(c => string.Equals(c.ObjectID, node.GUID, StringComparison.OrdinalIgnoreCase) || c.ObjectID == node.ID.ToString());
                if (entry != null)
                    m_clipboard.Remove(entry);
            }
        }

        public override ExplorerActions SupportedActions
        {
            get
            {
                // Clipboard mode keeps the base actions but removes adding folders and documents.
                ExplorerActions a = base.SupportedActions;
                // no folders are created in the clipboard
                if (m_mode == ArchiveTreeMode.Clipboard)
                    a &= ~(ExplorerActions.AddFolderAction | ExplorerActions.AddDocumentAction);
                return a;
            }
        }
    }
}
