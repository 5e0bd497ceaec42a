// Stand-in for DevExpress.XtraTreeList: TreeList on TreeView (nodes with column values, check
// boxes, focus, BeforeExpand, FocusedNodeChanged, AfterCheckNode and GetSelectImage) with
// TreeListNode on TreeNode and the column types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils.Svg;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList.Data
{
    public enum UnboundColumnType { Bound, String }
}

namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListColumn
    {
        public string Caption { get; set; }
        public string FieldName { get; set; }
        public string Name { get; set; }
        public Data.UnboundColumnType UnboundType { get; set; }
        public int VisibleIndex { get; set; } = -1;
        public bool Visible { get => VisibleIndex >= 0; set => VisibleIndex = value ? Math.Max(0, VisibleIndex) : -1; }
        internal int AbsoluteIndex { get; set; }
    }

    public class TreeListColumnCollection : IEnumerable<TreeListColumn>
    {
        readonly List<TreeListColumn> m_columns = new List<TreeListColumn>();
        public TreeListColumn Add()
        {
            var c = new TreeListColumn();
            Add(c);
            return c;
        }
        void Add(TreeListColumn column) { column.AbsoluteIndex = m_columns.Count; m_columns.Add(column); }
        public void AddRange(TreeListColumn[] columns) { foreach (var c in columns) Add(c); }
        public IEnumerator<TreeListColumn> GetEnumerator() => m_columns.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace DevExpress.XtraTreeList.Nodes
{
    /// <summary>A node: the values of its columns, the first visible one shown as its text.</summary>
    public class TreeListNode : TreeNode
    {
        internal object[] m_values;

        internal TreeListNode(object[] values)
        {
            m_values = values ?? new object[0];
            Nodes = new TreeListNodes(base.Nodes);
        }

        public new TreeListNodes Nodes { get; }
        TreeList TreeList => TreeView as TreeList;
        public TreeListNode ParentNode => Parent as TreeListNode;

        /// <summary>Setting the tag asks the tree's GetSelectImage handlers for the node's image.</summary>
        public new object Tag
        {
            get => base.Tag;
            set { base.Tag = value; TreeList?.UpdateNodeImage(this); }
        }

        public CheckState CheckState
        {
            // An indeterminate state reads and is set as unchecked in this stub, because it maps
            // onto the TreeNode check box. The DevExpress node keeps CheckState.Indeterminate.
            get => Checked ? CheckState.Checked : CheckState.Unchecked;
            set => Checked = value == CheckState.Checked;
        }

        /// <summary>Expands the node, with all its descendants when recursive is set.</summary>
        public void Expand(bool recursive) { if (recursive) ExpandAll(); else base.Expand(); }

        internal object GetValue(int columnIndex) => columnIndex >= 0 && columnIndex < m_values.Length ? m_values[columnIndex] : null;
    }

    public class TreeListNodes : IEnumerable<TreeListNode>
    {
        readonly TreeNodeCollection m_nodes;
        internal TreeListNodes(TreeNodeCollection nodes) { m_nodes = nodes; }
        public int Count => m_nodes.Count;
        public TreeListNode this[int index] => (TreeListNode)m_nodes[index];
        public void Clear() => m_nodes.Clear();
        public IEnumerator<TreeListNode> GetEnumerator() => m_nodes.Cast<TreeListNode>().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace DevExpress.XtraTreeList
{
    public class NodeEventArgs : EventArgs
    {
        public NodeEventArgs(TreeListNode node) { Node = node; }
        public TreeListNode Node { get; }
    }
    public delegate void NodeEventHandler(object sender, NodeEventArgs e);

    public class BeforeExpandEventArgs : NodeEventArgs
    {
        public BeforeExpandEventArgs(TreeListNode node) : base(node) { }
    }
    public delegate void BeforeExpandEventHandler(object sender, BeforeExpandEventArgs e);

    public class FocusedNodeChangedEventArgs : NodeEventArgs
    {
        public FocusedNodeChangedEventArgs(TreeListNode node) : base(node) { }
    }
    public delegate void FocusedNodeChangedEventHandler(object sender, FocusedNodeChangedEventArgs e);

    public class GetSelectImageEventArgs : NodeEventArgs
    {
        public GetSelectImageEventArgs(TreeListNode node) : base(node) { }
        public int NodeImageIndex { get; set; } = -1;
    }
    public delegate void GetSelectImageEventHandler(object sender, GetSelectImageEventArgs e);

    public class TreeListOptionsBehavior
    {
        /// <summary>
        /// Editable is never read in this stub, since the tree has no cell editors; in the
        /// DevExpress tree it controls whether cells can be edited.
        /// </summary>
        public bool Editable { get; set; } = true;
        public bool PopulateServiceColumns { get; set; }
    }

    public class TreeListOptionsView
    {
        internal Action Changed;
        bool m_checkBoxes;
        /// <summary>
        /// ShowColumns and ShowIndicator are only stored. The TreeView draws neither column headers
        /// nor an indicator column, while the DevExpress tree shows or hides them by these flags.
        /// </summary>
        public bool ShowColumns { get; set; } = true;
        public bool ShowIndicator { get; set; } = true;
        public bool ShowCheckBoxes { get => m_checkBoxes; set { m_checkBoxes = value; Changed?.Invoke(); } }
    }

    public class TreeListOptionsSelection
    {
        public bool EnableAppearanceFocusedCell { get; set; } = true;
    }

    public class TreeList : TreeView, ISupportInitialize
    {
        object m_selectImages;

        public TreeList()
        {
            Nodes = new TreeListNodes(base.Nodes);
            OptionsView.Changed = () => CheckBoxes = OptionsView.ShowCheckBoxes;
            HideSelection = false;
        }

        public TreeListColumnCollection Columns { get; } = new TreeListColumnCollection();
        public new TreeListNodes Nodes { get; }
        public TreeListOptionsBehavior OptionsBehavior { get; } = new TreeListOptionsBehavior();
        public TreeListOptionsView OptionsView { get; } = new TreeListOptionsView();
        public TreeListOptionsSelection OptionsSelection { get; } = new TreeListOptionsSelection();

        /// <summary>The node images: an ImageList or an SvgImageCollection.</summary>
        public object SelectImageList
        {
            get => m_selectImages;
            set { m_selectImages = value; ImageList = value as ImageList; }
        }

        /// <summary>The focused (selected) node.</summary>
        public TreeListNode FocusedNode { get => SelectedNode as TreeListNode; set => SelectedNode = value; }

        public new event BeforeExpandEventHandler BeforeExpand;
        public event FocusedNodeChangedEventHandler FocusedNodeChanged;
        public event GetSelectImageEventHandler GetSelectImage;
        public event NodeEventHandler AfterCheckNode;

        /// <summary>Adds a node with the given column values under the parent (null: at the root).</summary>
        public TreeListNode AppendNode(object nodeData, TreeListNode parentNode)
        {
            var node = new TreeListNode(nodeData as object[] ?? new[] { nodeData });
            UpdateNodeText(node);
            if (parentNode == null) base.Nodes.Add(node);
            else ((TreeNode)parentNode).Nodes.Add(node);
            UpdateNodeImage(node);
            return node;
        }

        internal void UpdateNodeText(TreeListNode node)
        {
            var col = Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex).FirstOrDefault();
            node.Text = Convert.ToString(node.GetValue(col?.AbsoluteIndex ?? 0));
        }

        internal void UpdateNodeImage(TreeListNode node)
        {
            if (GetSelectImage == null) return;
            if (m_selectImages is SvgImageCollection svg && (ImageList == null || ImageList.Images.Count != svg.Count)) ImageList = svg.ToImageList();
            var e = new GetSelectImageEventArgs(node);
            GetSelectImage(this, e);
            node.ImageIndex = node.SelectedImageIndex = e.NodeImageIndex;
        }

        /// <summary>All checked nodes, in tree order.</summary>
        public List<TreeListNode> GetAllCheckedNodes()
        {
            var result = new List<TreeListNode>();
            void Walk(TreeListNodes nodes) { foreach (var n in nodes) { if (n.Checked) result.Add(n); Walk(n.Nodes); } }
            Walk(Nodes);
            return result;
        }

        public void ForceInitialize() => Refresh();
        public void BeginInit() { }
        public void EndInit() { }

        protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
        {
            base.OnBeforeExpand(e);
            if (e.Node is TreeListNode n)
            {
                BeforeExpand?.Invoke(this, new BeforeExpandEventArgs(n));
            }
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            base.OnAfterSelect(e);
            FocusedNodeChanged?.Invoke(this, new FocusedNodeChangedEventArgs(e.Node as TreeListNode));
        }

        /// <summary>Only a check by the user raises AfterCheckNode, as in the DevExpress tree.</summary>
        protected override void OnAfterCheck(TreeViewEventArgs e)
        {
            base.OnAfterCheck(e);
            if (e.Action != TreeViewAction.Unknown && e.Node is TreeListNode n) AfterCheckNode?.Invoke(this, new NodeEventArgs(n));
        }
    }
}
