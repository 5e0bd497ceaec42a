/*
 * Shared base for the repository trees, where each TreeNode keeps its repository node in Tag and
 * special nodes keep something else there. Folders start with one LoadMarker child so they can be
 * expanded before anything is read; expanding such a node calls LoadChildren, which takes the data
 * from the overridable GetWrapper and ReadChildren, while nodes without a repository Tag go to
 * LoadSpecialChildren. Selection raises QueryUnloadItem for the previous entry, then
 * OnNodeSelected, NodeSelected and SelectedItemChanged, in that order. Drops onto folder nodes
 * either move a tree node through MoveReference or store files and postbox entries through
 * StoreFile, and the target branch is then read again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using DevExpress.XtraEditors;
using ECMCommander.Interfaces;

namespace ECMCommander.UI
{
    /// <summary>A node of the repository was selected or double-clicked.</summary>
    public delegate void ArchiveTreeNodeEventHandler(object sender, ELORepositoryNode repNode);

    /// <summary>
    /// Base of the repository trees: nodes with their ELORepositoryNode in Tag, children are
    /// read on expand; icons from the ImageList ("Type{type}_0", empty folders "_1"),
    /// font color from the color list; dragging nodes (as TreeNode), dropping files and
    /// postbox entries onto folders.
    /// </summary>
    public abstract class RepositoryTreeControl : XtraUserControl, IRepositoryExplorer
    {
        /// <summary>Placeholder child of a folder that has not been read yet.</summary>
        protected static readonly object LoadMarker = new object();

        protected readonly TreeView m_tree;
        /// <summary>
        /// Only ReadChildren reads this, so a change affects branches loaded afterwards, not those
        /// already shown.
        /// </summary>
        private bool m_showDocuments = true;
        /// <summary>
        /// The previously selected repository entry for QueryUnloadItem; null when the previous
        /// node was a special node.
        /// </summary>
        private ELORepositoryNode m_lastSelected;

        public event ArchiveTreeNodeEventHandler NodeSelected;
        public event ArchiveTreeNodeEventHandler NodeDoubleClick;
        public event ItemEventHandler QueryUnloadItem;
        public event ItemEventHandler SelectedItemChanged;

        protected RepositoryTreeControl()
        {
            m_tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false, BorderStyle = BorderStyle.None, ShowLines = true, FullRowSelect = false };
            m_tree.BeforeExpand += tree_BeforeExpand;
            m_tree.AfterSelect += tree_AfterSelect;
            m_tree.NodeMouseDoubleClick += tree_NodeMouseDoubleClick;
            // A right-click also selects the node, so everything that reads SelectedNode sees the
            // node that was clicked.
            m_tree.NodeMouseClick += (s, e) => { if (e.Button == MouseButtons.Right) m_tree.SelectedNode = e.Node; };
            m_tree.ItemDrag += tree_ItemDrag;
            m_tree.DragOver += tree_DragOver;
            m_tree.DragDrop += tree_DragDrop;
            m_tree.KeyDown += (s, e) => { if (e.KeyCode == Keys.F5) RefreshCurrentBranch(); };
            Controls.Add(m_tree);
        }

        #region Properties

        [DefaultValue(null)]
        public ImageList ImageList
        {
            get { return m_tree.ImageList; }
            set
            {
                m_tree.ImageList = value;
                // A new image list re-applies the keys to every node already in the tree;
                // placeholder and special nodes are skipped by applyImage.
                foreach (TreeNode n in allNodes(m_tree.Nodes))
                    applyImage(n);
            }
        }

        /// <summary>The colors of the entries (ColorID of a node).</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ELOColorList ColorList { get; set; }

        [DefaultValue(false)]
        public bool CheckBoxes
        {
            get { return m_tree.CheckBoxes; }
            set { m_tree.CheckBoxes = value; }
        }

        /// <summary>Show documents below the folders (otherwise only folders).</summary>
        [DefaultValue(true)]
        public bool ShowDocuments
        {
            get { return m_showDocuments; }
            set { m_showDocuments = value; }
        }

        /// <summary>Drag nodes and drop files/postbox entries onto folders.</summary>
        [DefaultValue(false)]
        public bool EnableDragDrop { get; set; }

        public override bool AllowDrop
        {
            get { return base.AllowDrop; }
            set
            {
                base.AllowDrop = value;
                // The inner TreeView raises DragOver and DragDrop only when its own AllowDrop is
                // set, so the value is mirrored to it.
                m_tree.AllowDrop = value;
            }
        }

        /// <summary>On drop, Outlook messages (.msg) are saved as .eml.</summary>
        [DefaultValue(false)]
        public bool ConvertMSGToEML { get; set; }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ELORepositoryNode SelectedNode
        {
            // Null for special nodes and for placeholders.
            get { return m_tree.SelectedNode != null ? m_tree.SelectedNode.Tag as ELORepositoryNode : null; }
        }

        #endregion

        #region Loading

        /// <summary>The connection a node comes from.</summary>
        protected virtual IELOIXWrapper GetWrapper(TreeNode node)
        {
            return AppEngine.IXWrapperInterface;
        }

        /// <summary>The children of a repository node.</summary>
        protected virtual IEnumerable<ELORepositoryNode> ReadChildren(IELOIXWrapper wrapper, ELORepositoryNode parent)
        {
            // The parent is addressed by its GUID, or by its numeric ID as text when the GUID is
            // null.
            return wrapper.CollectChildList(parent.GUID ?? parent.ID.ToString(), null, true, m_showDocuments);
        }

        /// <summary>Reads the children of a non-repository node (profiles, NGX groups ...).</summary>
        protected virtual void LoadSpecialChildren(TreeNode node)
        {
        }

        protected TreeNode CreateNode(ELORepositoryNode repNode)
        {
            TreeNode node = new TreeNode(repNode.ShortName ?? repNode.ID.ToString()) { Tag = repNode };
            applyColor(node);
            applyImage(node);
            // Each folder gets the placeholder whatever its child count, so an empty folder can be
            // expanded once and then shows no children.
            if (repNode.IsFolder)
                node.Nodes.Add(new TreeNode("...") { Tag = LoadMarker });
            return node;
        }

        protected void LoadChildren(TreeNode node)
        {
            ELORepositoryNode repNode = node.Tag as ELORepositoryNode;
            // The wait cursor and BeginUpdate are undone in finally, even when ReadChildren throws
            // or the method returns early.
            Cursor old = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            m_tree.BeginUpdate();
            try
            {
                // Clearing first removes the placeholder or old children, so a failed or skipped
                // read leaves the node empty.
                node.Nodes.Clear();
                if (repNode == null)
                {
                    LoadSpecialChildren(node);
                    return;
                }
                IELOIXWrapper wrapper = GetWrapper(node);
                if (wrapper == null)
                    return;
                foreach (ELORepositoryNode child in ReadChildren(wrapper, repNode))
                    node.Nodes.Add(CreateNode(child));
                // The icon is set again because the empty and non-empty icons depend on the loaded
                // child nodes.
                applyImage(node);
            }
            finally
            {
                m_tree.EndUpdate();
                Cursor.Current = old;
            }
        }

        private void tree_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            // Only a node whose single child is the placeholder is read; a node that is already
            // loaded expands without a read.
            if (e.Node.Nodes.Count == 1 && e.Node.Nodes[0].Tag == LoadMarker)
            {
                try
                {
                    LoadChildren(e.Node);
                }
                catch (Exception ex)
                {
                    // With the placeholder gone the folder is not read again on expand until
                    // RefreshCurrentBranch puts one back.
                    e.Node.Nodes.Clear();
                    XtraMessageBox.Show("Fehler beim Lesen der Einträge: " + ex.Message, "PROBLEM", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>Reads the selected node again and, if it was expanded, its children.</summary>
        public virtual void RefreshCurrentBranch()
        {
            TreeNode node = m_tree.SelectedNode;
            if (node == null)
                return;
            ELORepositoryNode repNode = node.Tag as ELORepositoryNode;
            IELOIXWrapper wrapper = GetWrapper(node);
            if (repNode != null && wrapper != null)
            {
                ELORepositoryNode fresh = wrapper.ReadNode(repNode.GUID ?? repNode.ID.ToString());
                // Tag is replaced by the new instance; the old object held in m_lastSelected stays
                // as it was.
                node.Tag = fresh;
                node.Text = fresh.ShortName;
                applyColor(node);
            }
            // For special nodes repNode is null and the cast is not evaluated; special nodes and
            // folders get their children back, while a document loses any child nodes.
            if (repNode == null || ((ELORepositoryNode)node.Tag).IsFolder)
            {
                // an expanded branch is read again right away, a collapsed one on its next expand
                if (node.IsExpanded)
                    LoadChildren(node);
                else
                {
                    // A collapsed branch drops its children and gets the placeholder, so its next
                    // expand reads fresh data.
                    node.Nodes.Clear();
                    node.Nodes.Add(new TreeNode("...") { Tag = LoadMarker });
                    applyImage(node);
                }
            }
            else
                node.Nodes.Clear();
        }

        #endregion

        #region Selection

        private void tree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // The previous entry is reported before the selection state moves on.
            if (m_lastSelected != null)
                QueryUnloadItem?.Invoke(this, m_lastSelected);
            ELORepositoryNode repNode = e.Node.Tag as ELORepositoryNode;
            m_lastSelected = repNode;
            // Runs for every node, special ones included, before NodeSelected.
            OnNodeSelected(e.Node);
            if (repNode != null)
                NodeSelected?.Invoke(this, repNode);
            // Raised for special nodes too, then with null.
            SelectedItemChanged?.Invoke(this, repNode);
        }

        /// <summary>Before NodeSelected: e.g. activate the node's profile.</summary>
        protected virtual void OnNodeSelected(TreeNode node)
        {
        }

        private void tree_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            ELORepositoryNode repNode = e.Node.Tag as ELORepositoryNode;
            if (repNode != null)
                NodeDoubleClick?.Invoke(this, repNode);
            else
                OnSpecialNodeDoubleClick(e.Node);
        }

        protected virtual void OnSpecialNodeDoubleClick(TreeNode node)
        {
        }

        /// <summary>
        /// Selects the object in the tree: its path from the root is expanded. False if it
        /// is not below the shown nodes.
        /// </summary>
        public bool SelectObject(string objId)
        {
            IELOIXWrapper wrapper = AppEngine.IXWrapperInterface;
            if (wrapper == null || string.IsNullOrEmpty(objId))
                return false;
            // Collect the path upwards: object, parent ... up to the root (ID 1).
            List<int> path = new List<int>();
            // The walk goes upwards from the object, e.g. object 57 in folder 12 below entry 1
            // gives the path [1, 12, 57].
            int id = wrapper.GetSordID(objId);
            // The limit of 64 entries ends the walk if the parent data loops.
            while (id > 0 && path.Count < 64)
            {
                path.Insert(0, id);
                if (id == 1)
                    break;
                string parent = wrapper.GetParentID(id.ToString(), false);
                int parentId;
                // Unreadable text or an entry that is its own parent ends the walk, and the path
                // then starts below the root.
                if (!int.TryParse(parent, out parentId) || parentId == id)
                    break;
                id = parentId;
            }
            TreeNodeCollection nodes = m_tree.Nodes;
            TreeNode found = null;
            foreach (int step in path)
            {
                // The lambda reads the current nodes variable, so each call searches the level
                // reached so far.
                Func<TreeNode> findStep = () => nodes.Cast<TreeNode>().FirstOrDefault(n => n.Tag is ELORepositoryNode && ((ELORepositoryNode)n.Tag).ID == step);
                TreeNode next = findStep();
                // A single reload is tried, and only once an earlier step has matched a node.
                if (next == null && found != null)
                {
                    // the entry may have been made after the folder was opened: read its children again once
                    LoadChildren(found);
                    next = findStep();
                }
                if (next == null)
                {
                    // Leading entries that are not shown as roots are skipped, e.g. in a tree
                    // whose roots are children of 1, step 1 is passed over and the search starts
                    // at 12.
                    if (found == null)
                        continue; // node above the shown root
                    // A gap after the first match means the object lies outside the shown nodes.
                    return false;
                }
                found = next;
                if (step != path[path.Count - 1])
                {
                    // Expand raises BeforeExpand, which reads the children before the next step
                    // searches them.
                    found.Expand();
                    nodes = found.Nodes;
                }
            }
            if (found == null)
                return false;
            // Setting SelectedNode raises AfterSelect and with it the selection events.
            m_tree.SelectedNode = found;
            found.EnsureVisible();
            return true;
        }

        #endregion

        #region Display

        private void applyImage(TreeNode node)
        {
            ELORepositoryNode repNode = node.Tag as ELORepositoryNode;
            if (repNode == null || m_tree.ImageList == null)
                return;
            string key;
            // Documents always use this key, without checking the image list.
            if (repNode.IsDocument)
                key = "Type254_0";
            else
            {
                // At creation the placeholder is added after this runs, so an unread folder counts
                // as empty only by ChildCount; once children are loaded it is no longer empty.
                bool empty = repNode.ChildCount == 0 && !(node.Nodes.Count > 0);
                // E.g. an empty folder of Type 3 gets "Type3_1", or "Type1_1" if that key is
                // missing; Type 0 is raised to 1.
                key = "Type" + Math.Max(1, repNode.Type) + (empty ? "_1" : "_0");
                if (!m_tree.ImageList.Images.ContainsKey(key))
                    key = "Type1" + (empty ? "_1" : "_0");
            }
            node.ImageKey = key;
            node.SelectedImageKey = key;
        }

        private void applyColor(TreeNode node)
        {
            ELORepositoryNode repNode = node.Tag as ELORepositoryNode;
            ELOColor color = repNode != null && ColorList != null && repNode.ColorID != 0 ? ColorList.GetByID(repNode.ColorID) : null;
            // Color.Empty lets the TreeView draw the text in its default color.
            node.ForeColor = color != null ? Utils.ConvertRGBColor(color.RGB) : Color.Empty;
            // Deleted entries show gray whatever their color.
            if (repNode != null && repNode.IsDeleted)
                node.ForeColor = SystemColors.GrayText;
        }

        /// <summary>
        /// Walks the nodes depth-first, parent before children, placeholders included.
        /// </summary>
        protected static IEnumerable<TreeNode> allNodes(TreeNodeCollection nodes)
        {
            foreach (TreeNode n in nodes)
            {
                yield return n;
                foreach (TreeNode c in allNodes(n.Nodes))
                    yield return c;
            }
        }

        #endregion

        #region Drag and drop

        private void tree_ItemDrag(object sender, ItemDragEventArgs e)
        {
            TreeNode node = e.Item as TreeNode;
            // The drag payload is the TreeNode itself, which tree_DragOver and tree_DragDrop read
            // back by type.
            if (EnableDragDrop && node != null && node.Tag is ELORepositoryNode)
                m_tree.DoDragDrop(node, DragDropEffects.Copy | DragDropEffects.Move);
        }

        private TreeNode dropTarget(DragEventArgs e)
        {
            TreeNode target = m_tree.GetNodeAt(m_tree.PointToClient(new Point(e.X, e.Y)));
            ELORepositoryNode repNode = target != null ? target.Tag as ELORepositoryNode : null;
            // Only folder nodes accept drops.
            return repNode != null && repNode.IsFolder ? target : null;
        }

        private void tree_DragOver(object sender, DragEventArgs e)
        {
            TreeNode target = EnableDragDrop ? dropTarget(e) : null;
            if (target == null)
                e.Effect = DragDropEffects.None;
            else if (e.Data.GetDataPresent(typeof(TreeNode)))
            {
                TreeNode source = (TreeNode)e.Data.GetData(typeof(TreeNode));
                bool intoItself = false;
                // The walk from the target up through its parents refuses a drop of a folder onto
                // itself or onto one of its descendants.
                for (TreeNode t = target; t != null; t = t.Parent)
                    intoItself |= t == source;
                // Nodes dragged from another tree are refused.
                e.Effect = intoItself || source.TreeView != m_tree ? DragDropEffects.None : DragDropEffects.Move;
            }
            else if (e.Data.GetDataPresent(DataFormats.FileDrop) || e.Data.GetDataPresent(typeof(IPostboxEntry[])))
                e.Effect = DragDropEffects.Copy;
            else
                e.Effect = DragDropEffects.None;
        }

        private void tree_DragDrop(object sender, DragEventArgs e)
        {
            TreeNode target = EnableDragDrop ? dropTarget(e) : null;
            if (target == null)
                return;
            ELORepositoryNode folder = (ELORepositoryNode)target.Tag;
            IELOIXWrapper wrapper = GetWrapper(target);
            try
            {
                if (e.Data.GetDataPresent(typeof(TreeNode)))
                {
                    TreeNode source = (TreeNode)e.Data.GetData(typeof(TreeNode));
                    ELORepositoryNode moved = (ELORepositoryNode)source.Tag;
                    ELORepositoryNode oldParent = source.Parent != null ? source.Parent.Tag as ELORepositoryNode : null;
                    // A node at the top level has no parent node, so the entry's own ParentID is
                    // used.
                    string oldParentId = oldParent != null ? oldParent.ID.ToString() : moved.ParentID.ToString();
                    wrapper.MoveReference(moved.GUID, oldParentId, folder.ID.ToString());
                    // The node is removed locally after the move; the target branch is read again
                    // at the end.
                    source.Remove();
                }
                else if (e.Data.GetDataPresent(typeof(IPostboxEntry[])))
                {
                    foreach (IPostboxEntry entry in (IPostboxEntry[])e.Data.GetData(typeof(IPostboxEntry[])))
                    {
                        KeywordingPropertyBag bag = entry.GetKeywordingPropertyBag();
                        // If storing throws, the entry is not deleted and the remaining entries
                        // are not processed.
                        StoreFile(wrapper, folder, entry.FileName, bag);
                        ECMCommander.Controls.PostboxControl.PostboxEntryWrapper wrapped = entry as ECMCommander.Controls.PostboxControl.PostboxEntryWrapper;
                        if (wrapped != null)
                            wrapped.DeleteWithMetadata();
                        else
                            entry.Delete();
                    }
                }
                else if (e.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    // Paths that are not files, such as folders, are skipped.
                    foreach (string file in (string[])e.Data.GetData(DataFormats.FileDrop))
                        if (File.Exists(file))
                            StoreFile(wrapper, folder, file, null);
                }
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show("Fehler beim Ablegen: " + ex.Message, "PROBLEM", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            // The target is selected first so RefreshCurrentBranch reads it; this also runs after
            // an error.
            m_tree.SelectedNode = target;
            RefreshCurrentBranch();
            target.Expand();
        }

        /// <summary>
        /// Stores a file as a document in the folder; short name and index values from the
        /// keywording, otherwise the file name. Returns the ID of the new document.
        /// </summary>
        protected string StoreFile(IELOIXWrapper wrapper, ELORepositoryNode folder, string fileName, KeywordingPropertyBag bag)
        {
            string file = fileName;
            string temp = null;
            if (ConvertMSGToEML && string.Equals(Path.GetExtension(file), ".msg", StringComparison.OrdinalIgnoreCase))
            {
                // The temporary copy is named after the source, e.g. "Report.msg" becomes
                // "Report.eml" in the temp folder.
                temp = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(file) + ".eml");
                MailConverter.MsgToEml(file, temp);
                file = temp;
            }
            try
            {
                // The short name comes from the original file name, e.g. "Report".
                return StoreWithKeywording(wrapper, file, Path.GetFileNameWithoutExtension(fileName), bag, folder);
            }
            finally
            {
                // The temporary copy is deleted whether or not storing succeeded.
                if (temp != null && File.Exists(temp))
                    File.Delete(temp);
            }
        }

        /// <summary>
        /// Stores a file in the folder: short name, mask and index values from the
        /// keywording (without a short name there: shortName). Returns the ID of the new document.
        /// </summary>
        internal static string StoreWithKeywording(IELOIXWrapper wrapper, string file, string shortName, KeywordingPropertyBag bag, ELORepositoryNode folder)
        {
            if (bag != null && !string.IsNullOrEmpty(bag.ShortName))
                shortName = bag.ShortName;
            string maskName = null;
            List<string> keyNames = new List<string>();
            List<string> keyValues = new List<string>();
            if (bag != null)
            {
                foreach (KeywordingProperty p in bag.Properties)
                {
                    // Properties with empty names or names starting with "__" are not sent.
                    if (string.IsNullOrEmpty(p.Name) || p.Name.StartsWith("__"))
                        continue;
                    // The property named MaskName selects the mask and does not become an index
                    // value.
                    if (string.Equals(p.Name, "MaskName", StringComparison.OrdinalIgnoreCase))
                    {
                        maskName = Convert.ToString(p.Value);
                        continue;
                    }
                    // Names and values are kept in parallel lists, so the same position pairs
                    // them.
                    keyNames.Add(p.Name);
                    keyValues.Add(Convert.ToString(p.Value));
                }
            }
            // Both dates are set to the time of storing.
            return wrapper.StoreDocument(file, null, shortName, string.Empty, DateTime.Now, DateTime.Now, maskName,
                keyNames.ToArray(), keyValues.ToArray(), folder.ID.ToString(), null);
        }

        #endregion

        #region IExplorer

        /// <summary>Name of the selected document (without extension); null for folders.</summary>
        public string FileName
        {
            get
            {
                ELORepositoryNode node = SelectedNode;
                return node != null && node.IsDocument ? node.ShortName : null;
            }
        }

        public virtual ExplorerActions SupportedActions
        {
            get
            {
                ELORepositoryNode node = SelectedNode;
                if (node == null)
                    return ExplorerActions.None;
                // Every selected repository entry offers delete, color and link.
                ExplorerActions a = ExplorerActions.DeleteAction | ExplorerActions.ColorSelectorAction | ExplorerActions.CreateLinkAction;
                if (node.IsFolder)
                    a |= ExplorerActions.AddFolderAction | ExplorerActions.AddDocumentAction | ExplorerActions.SortModeAction;
                else
                    a |= ExplorerActions.PrintAction | ExplorerActions.CreatePDFAction | ExplorerActions.SendToMarkedInPostbox;
                return a;
            }
        }

        public bool SupportsAction(ExplorerActions action)
        {
            // Flags that are combined must all be supported, e.g. Print together with AddFolder is
            // false for a folder; None always gives false.
            return (SupportedActions & action) == action && action != ExplorerActions.None;
        }

        public int RowCount
        {
            // The count includes all nested nodes, placeholders among them.
            get { return m_tree.GetNodeCount(true); }
        }

        /// <summary>Deletes the selected entry (after confirmation).</summary>
        public virtual void Delete()
        {
            TreeNode node = m_tree.SelectedNode;
            ELORepositoryNode repNode = node != null ? node.Tag as ELORepositoryNode : null;
            if (repNode == null)
            {
                Belveza.Forms.DialogTools.ShowAlertBox("Kein Objekt selektiert!", "PROBLEM", false);
                return;
            }
            if (XtraMessageBox.Show("Soll der Eintrag \"" + repNode.ShortName + "\" gelöscht werden?", "Löschen", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;
            // The entry is deleted on the server by GUID before the node is removed from the tree.
            GetWrapper(node).DeleteObject(repNode.GUID, false);
            node.Remove();
        }

        /// <summary>Creates a new folder below the selected folder (the name is asked for).</summary>
        public virtual void NewFolder()
        {
            TreeNode node = m_tree.SelectedNode;
            ELORepositoryNode parent = node != null ? node.Tag as ELORepositoryNode : null;
            if (parent == null || !parent.IsFolder)
                return;
            string name = Utils.PromptText("Name des neuen Ordners:", "Neuer Ordner", string.Empty);
            // Null means the prompt was cancelled.
            if (name == null)
                return;
            if (name.Trim().Length == 0)
            {
                XtraMessageBox.Show("Bitte geben Sie einen Namen für den neuen Ordner ein.", "Neuer Ordner", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            IELOIXWrapper wrapper = GetWrapper(node);
            ELORepositoryNode folder = wrapper.CreateNode(parent.ID.ToString());
            folder.ShortName = name.Trim();
            folder.ParentID = parent.ID;
            // Folders are one level deeper than their parent folder (cabinet, folder, register ...).
            folder.Type = Math.Min(253, Math.Max(1, parent.Type + 1));
            // The hook runs before WriteNode so a subclass can set the mask of the new folder.
            ApplyFolderMask(wrapper, folder);
            wrapper.WriteNode(folder);
            // The parent is still selected, so this reads its children again, including the new
            // folder.
            RefreshCurrentBranch();
            node.Expand();
        }

        protected virtual void ApplyFolderMask(IELOIXWrapper wrapper, ELORepositoryNode folder)
        {
        }

        #endregion
    }
}
