/*
 * A checkbox tree for picking users and groups. fill builds one bold node per group holding its
 * member users, then an "Alle Benutzer" node holding every non-group user, and checks each node
 * whose ID is in the preselection. Checking a node that has children passes the state down to them
 * through Utils.CheckChildrenNodes, guarded by a flag. When the form closes with OK, collect walks
 * all nodes and puts each checked user or group into ResultList once. A user can appear under
 * several groups and again under "Alle Benutzer", so a check in any one place is enough.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using DevExpress.XtraEditors;
using ECMCommander.Interfaces;

namespace ECMCommander.Forms
{
    /// <summary>
    /// Selection of users in the tree of groups: each group with its members, users
    /// without a group below. A check on a group sets it on all members. The
    /// preselection comes as IDs, the result is in ResultList (checked users and groups).
    /// </summary>
    public class FormUserTree : XtraForm
    {
        private readonly TreeView m_tree;
        /// <summary>
        /// Preselected user and group IDs; a null array gives an empty set.
        /// </summary>
        private readonly HashSet<int> m_existing;
        /// <summary>
        /// True while children are being checked, so the AfterCheck events raised for those
        /// children do not start another propagation.
        /// </summary>
        private bool m_checking;

        public FormUserTree(int[] existingSelection)
        {
            m_existing = new HashSet<int>(existingSelection ?? new int[0]);
            Text = "Benutzer auswählen";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(380, 480);
            MinimizeBox = false;
            ShowInTaskbar = false;
            m_tree = new TreeView { Dock = DockStyle.Fill, CheckBoxes = true };
            m_tree.AfterCheck += tree_AfterCheck;
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 38, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(4) };
            SimpleButton cancel = new SimpleButton { Text = "Abbrechen", DialogResult = DialogResult.Cancel, Width = 100 };
            SimpleButton ok = new SimpleButton { Text = "OK", DialogResult = DialogResult.OK, Width = 100 };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            Controls.Add(m_tree);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
            Load += (s, e) => fill();
            // ResultList is set only when the form closes with OK; otherwise it stays null.
            FormClosing += (s, e) => { if (DialogResult == DialogResult.OK) ResultList = collect(); };
        }

        /// <summary>The selected users and groups (after OK), each ID once.</summary>
        public ELOUserInfoList ResultList { get; private set; }

        private void fill()
        {
            ELOUserInfoList users = AppEngine.UserTable;
            m_tree.BeginUpdate();
            foreach (ELOUserInfo group in users.Where(u => u.IsGroup).OrderBy(u => u.UserName, StringComparer.CurrentCultureIgnoreCase))
            {
                // Group nodes are checked by the group's own ID. Members are non-group users whose
                // GroupList contains that ID.
                TreeNode groupNode = new TreeNode(group.UserName) { Tag = group, Checked = m_existing.Contains(group.ID), NodeFont = new Font(m_tree.Font, FontStyle.Bold) };
                foreach (ELOUserInfo member in users.Where(u => !u.IsGroup && u.GroupList != null && u.GroupList.Contains(group.ID)).OrderBy(u => u.UserName, StringComparer.CurrentCultureIgnoreCase))
                    groupNode.Nodes.Add(new TreeNode(member.UserName) { Tag = member, Checked = m_existing.Contains(member.ID) });
                m_tree.Nodes.Add(groupNode);
            }
            // This node has no Tag, so collect skips it; its checkbox only checks or unchecks the
            // users below it.
            TreeNode others = new TreeNode("Alle Benutzer") { NodeFont = new Font(m_tree.Font, FontStyle.Italic) };
            foreach (ELOUserInfo user in users.Where(u => !u.IsGroup).OrderBy(u => u.UserName, StringComparer.CurrentCultureIgnoreCase))
                others.Nodes.Add(new TreeNode(user.UserName) { Tag = user, Checked = m_existing.Contains(user.ID) });
            m_tree.Nodes.Add(others);
            m_tree.EndUpdate();
            // Expands each top node that has a checked child, so the preselection is visible on
            // opening.
            foreach (TreeNode n in m_tree.Nodes)
                if (n.Nodes.Cast<TreeNode>().Any(c => c.Checked))
                    n.Expand();
        }

        private void tree_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Leaf nodes have nothing to pass down.
            if (m_checking || e.Node.Nodes.Count == 0)
                return;
            m_checking = true;
            try
            {
                Utils.CheckChildrenNodes(e.Node, e.Node.Checked);
            }
            finally
            {
                m_checking = false;
            }
        }

        private ELOUserInfoList collect()
        {
            ELOUserInfoList result = new ELOUserInfoList();
            HashSet<int> seen = new HashSet<int>();
            // Depth-first tree order. Checked group nodes count too, because their Tag is an
            // ELOUserInfo. For example, user 7 checked both under a group and under "Alle
            // Benutzer" is added only once, since the second seen.Add returns false.
            foreach (TreeNode node in all(m_tree.Nodes))
            {
                ELOUserInfo user = node.Tag as ELOUserInfo;
                if (node.Checked && user != null && seen.Add(user.ID))
                    result.Add(user);
            }
            return result;
        }

        /// <summary>
        /// Yields each node before its children, recursing through all levels.
        /// </summary>
        private static IEnumerable<TreeNode> all(TreeNodeCollection nodes)
        {
            foreach (TreeNode n in nodes)
            {
                yield return n;
                foreach (TreeNode c in all(n.Nodes))
                    yield return c;
            }
        }
    }
}
