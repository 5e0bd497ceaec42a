using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using DevExpress.XtraEditors;
using ECMCommander.Interfaces;
using EloixClient.IndexServer;
using EloixClient.Server;

namespace ECMCommander.UI
{
    /// <summary>
    /// The tasks (active workflow nodes) of the logged-in user. The selection shows the
    /// task's object in the preview; complete, forward, delegate, postpone,
    /// take over, workflow history and workflow overview.
    /// </summary>
    public class TaskListControl : XtraUserControl, IRepositoryExplorer
    {
        /// <summary>A task: the workflow node (with form) and the object the workflow runs on.</summary>
        public class UserTask
        {
            public WFCollectNode Task { get; internal set; }
            public WFCollectNode WFNode { get { return Task; } }
            public ELORepositoryNode Node { get; internal set; }
            public DateTime ActivateDate { get { return IsoDate.Parse(Task.activateDateIso); } }
            public DateTime PostponeDate { get { return IsoDate.Parse(Task.postponeDateIso); } }
        }

        private readonly ListView m_list;
        private UserTask m_selected;

        public event ItemEventHandler QueryUnloadItem;
        public event ItemEventHandler SelectedItemChanged;

        public TaskListControl()
        {
            m_list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, BorderStyle = BorderStyle.None };
            m_list.Columns.Add("Aufgabe", 140);
            m_list.Columns.Add("Objekt", 140);
            m_list.Columns.Add("Workflow", 120);
            m_list.Columns.Add("Benutzer", 90);
            m_list.Columns.Add("Seit", 110);
            m_list.Columns.Add("Prio", 40);
            m_list.SelectedIndexChanged += list_SelectedIndexChanged;
            m_list.DoubleClick += (s, e) => WorkflowHandoff();
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.Items.Add("Abgeben ...", null, (s, e) => WorkflowHandoff());
            menu.Items.Add("Weiterleiten an ...", null, (s, e) => WorkflowForward());
            menu.Items.Add("Delegieren ...", null, (s, e) => WorkflowDelegate());
            menu.Items.Add("Übernehmen", null, (s, e) => WorkflowTakeover());
            menu.Items.Add("Zurückstellen ...", null, (s, e) => WorkflowPostpone());
            menu.Items.Add("Workflow-Verlauf", null, (s, e) => WorkflowShow());
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add("Aktualisieren", null, (s, e) => RefreshView());
            m_list.ContextMenuStrip = menu;
            Controls.Add(m_list);
            VisibleChanged += (s, e) => { if (Visible && m_list.Items.Count == 0 && !DesignMode && AppEngine.IXWrapperInterface is IELOHasIxInterface) RefreshView(); };
        }

        /// <summary>Also show the tasks of the user's groups.</summary>
        [DefaultValue(true)]
        public bool IncludeGroupTasks { get; set; } = true;

        /// <summary>Also show the tasks delegated to the user (substitution).</summary>
        [DefaultValue(true)]
        public bool IncludeSubstituteTasks { get; set; } = true;

        /// <summary>Also show the tasks past their deadline in the workflows the user has started.</summary>
        [DefaultValue(true)]
        public bool IncludeEscalations { get; set; } = true;

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public UserTask SelectedTask
        {
            get { return m_selected; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ELORepositoryNode SelectedNode
        {
            get { return m_selected != null ? m_selected.Node : null; }
        }

        private static IXConnIXServicePortIF_2 indexServer
        {
            get
            {
                IELOHasIxInterface ix = AppEngine.IXWrapperInterface as IELOHasIxInterface;
                if (ix == null)
                    throw new InvalidOperationException("Aufgaben sind mit diesem Client nicht verfügbar.");
                return ix.IndexServer;
            }
        }

        /// <summary>Reads the tasks again.</summary>
        public void RefreshView()
        {
            if (AppEngine.IXWrapperInterface == null)
                return;
            int selFlow = m_selected != null ? m_selected.Task.flowId : -1, selNode = m_selected != null ? m_selected.Task.nodeId : -1;
            m_list.BeginUpdate();
            try
            {
                m_list.Items.Clear();
                foreach (WFCollectNode task in indexServer.findTasks(IncludeGroupTasks, IncludeSubstituteTasks, IncludeEscalations).OrderByDescending(t => t.activateDateIso))
                {
                    UserTask userTask = new UserTask { Task = task };
                    // Postponed tasks show up again only from their date on.
                    if (userTask.PostponeDate > DateTime.Now)
                        continue;
                    ListViewItem item = new ListViewItem(new[] { task.nodeName, task.objName, task.flowName, task.userName, userTask.ActivateDate == DateTime.MinValue ? string.Empty : userTask.ActivateDate.ToString("dd.MM.yyyy HH:mm"), task.prio.ToString() }) { Tag = userTask };
                    if (task.overTime)
                        item.ForeColor = Color.Red;
                    m_list.Items.Add(item);
                    if (task.flowId == selFlow && task.nodeId == selNode)
                        item.Selected = true;
                }
            }
            finally
            {
                m_list.EndUpdate();
            }
            if (m_list.Selection().Length == 0)
                select(null);
        }

        private void list_SelectedIndexChanged(object sender, EventArgs e)
        {
            ListViewItem item = m_list.Selection().FirstOrDefault();
            if (item == null)
                return;
            select((UserTask)item.Tag);
        }

        private void select(UserTask task)
        {
            if (m_selected != null && m_selected.Node != null)
                QueryUnloadItem?.Invoke(this, m_selected.Node);
            m_selected = task;
            if (task != null)
            {
                // The object is read only when the task is selected.
                task.Node = AppEngine.IXWrapperInterface.ReadNode(task.Task.objGuid ?? task.Task.objId.ToString());
            }
            SelectedItemChanged?.Invoke(this, task != null ? task.Node : null);
        }

        /// <summary>Removes the selected task from the list (e.g. after its form has completed it).</summary>
        public void RemoveCurrentTask()
        {
            ListViewItem item = m_list.Selection().FirstOrDefault();
            if (item == null)
                return;
            int index = item.Index;
            m_list.Items.Remove(item);
            m_selected = null;
            if (m_list.Items.Count > 0)
                m_list.Items[Math.Min(index, m_list.Items.Count - 1)].Selected = true;
            else
                SelectedItemChanged?.Invoke(this, null);
        }

        private bool hasTask()
        {
            if (m_selected != null)
                return true;
            XtraMessageBox.Show("Bitte wählen Sie eine Aufgabe aus.", "Aufgaben", MessageBoxButtons.OK, MessageBoxIcon.Information);
            return false;
        }

        /// <summary>Completes the finished task: with several successor nodes the user chooses which ones become active.</summary>
        public void WorkflowHandoff()
        {
            if (!hasTask())
                return;
            WFEditNode edit = indexServer.beginEditWorkFlowNode(m_selected.Task.flowId, m_selected.Task.nodeId, null);
            using (Form dlg = new Form { Text = "Weiterleiten: " + m_selected.Task.nodeName, StartPosition = FormStartPosition.CenterParent, ClientSize = new Size(420, 320), MinimizeBox = false, MaximizeBox = false, ShowInTaskbar = false })
            {
                CheckedListBox succ = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };
                foreach (WFNode n in edit.succNodes)
                    succ.Items.Add(new NodeItem(n), edit.succNodes.Length == 1);
                TextBox comment = new TextBox { Dock = DockStyle.Bottom, Height = 60, Multiline = true, Text = edit.node.comment ?? string.Empty };
                FlowLayoutPanel buttons = dialogButtons(dlg);
                dlg.Controls.Add(succ);
                dlg.Controls.Add(new Label { Dock = DockStyle.Top, Text = edit.succNodes.Length > 0 ? "Folgeknoten:" : "Der Workflow endet mit diesem Knoten.", Height = 20 });
                dlg.Controls.Add(comment);
                dlg.Controls.Add(new Label { Dock = DockStyle.Bottom, Text = "Kommentar:", Height = 20 });
                dlg.Controls.Add(buttons);
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;
                int[] ids = succ.CheckedItems.Cast<NodeItem>().Select(i => i.Node.id).ToArray();
                if (edit.succNodes.Length > 0 && ids.Length == 0)
                {
                    XtraMessageBox.Show("Bitte wählen Sie mindestens einen Folgeknoten.", "Weiterleiten", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                indexServer.endEditWorkFlowNode(m_selected.Task.flowId, m_selected.Task.nodeId, false, false, null, comment.Text, ids);
            }
            RemoveCurrentTask();
        }

        /// <summary>Forwards the task to another user, who takes it over as the responsible user.</summary>
        public void WorkflowForward()
        {
            string user = chooseUser("Weiterleiten an");
            if (user == null)
                return;
            indexServer.assignWorkFlowNode(m_selected.Task.flowId, m_selected.Task.nodeId, user, false);
            RefreshView();
        }

        /// <summary>Delegates the task to another user (the responsible user stays the same).</summary>
        public void WorkflowDelegate()
        {
            string user = chooseUser("Delegieren an");
            if (user == null)
                return;
            indexServer.assignWorkFlowNode(m_selected.Task.flowId, m_selected.Task.nodeId, user, true);
            RefreshView();
        }

        /// <summary>Takes over the task (e.g. a group's task) for the logged-in user.</summary>
        public void WorkflowTakeover()
        {
            if (!hasTask())
                return;
            indexServer.assignWorkFlowNode(m_selected.Task.flowId, m_selected.Task.nodeId, AppEngine.IXWrapperInterface.ActiveUserName, false);
            RefreshView();
        }

        /// <summary>Postpones the task until a date.</summary>
        public void WorkflowPostpone()
        {
            if (!hasTask())
                return;
            using (Form dlg = new Form { Text = "Zurückstellen bis", StartPosition = FormStartPosition.CenterParent, ClientSize = new Size(280, 90), FormBorderStyle = FormBorderStyle.FixedDialog, MinimizeBox = false, MaximizeBox = false, ShowInTaskbar = false })
            {
                DateTimePicker date = new DateTimePicker { Dock = DockStyle.Top, Value = DateTime.Today.AddDays(1), MinDate = DateTime.Today };
                dlg.Controls.Add(date);
                dlg.Controls.Add(dialogButtons(dlg));
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;
                indexServer.postponeWorkFlowNode(m_selected.Task.flowId, m_selected.Task.nodeId, date.Value.Date);
            }
            RefreshView();
        }

        /// <summary>Shows the history of the task's workflow (all nodes with assignee and times).</summary>
        public void WorkflowShow()
        {
            if (!hasTask())
                return;
            WFDiagram flow = indexServer.checkoutWorkFlow(m_selected.Task.flowId);
            using (WorkflowOverviewDialog dlg = new WorkflowOverviewDialog(flow))
                dlg.ShowDialog(this);
        }

        /// <summary>Shows the running workflows (templates = false) or the templates.</summary>
        public void WorkflowOverview(bool templates)
        {
            using (WorkflowOverviewDialog dlg = new WorkflowOverviewDialog(templates))
                dlg.ShowDialog(this);
        }

        private string chooseUser(string caption)
        {
            if (!hasTask())
                return null;
            using (UserDialog dlg = new UserDialog())
            {
                dlg.Text = caption;
                dlg.SuppressOwnName = true;
                if (dlg.ShowDialog(this) != DialogResult.OK || dlg.UserIDList.Length == 0)
                    return null;
                return AppEngine.IXWrapperInterface.LookupUserID(dlg.UserIDList[0]);
            }
        }

        private class NodeItem
        {
            public NodeItem(WFNode node) { Node = node; }
            public WFNode Node { get; private set; }
            public override string ToString() { return Node.name + (string.IsNullOrEmpty(Node.userName) ? string.Empty : " (" + Node.userName + ")"); }
        }

        /// <summary>OK and Cancel for the small dialogs.</summary>
        internal static FlowLayoutPanel dialogButtons(Form dlg)
        {
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(4) };
            Button cancel = new Button { Text = "Abbrechen", DialogResult = DialogResult.Cancel };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            dlg.AcceptButton = ok;
            dlg.CancelButton = cancel;
            return buttons;
        }

        #region IExplorer

        public string FileName
        {
            get { return m_selected != null && m_selected.Node != null ? m_selected.Node.ShortName : null; }
        }

        /// <summary>Ends the workflow of the selected task (after confirmation).</summary>
        public void Delete()
        {
            if (!hasTask())
                return;
            if (XtraMessageBox.Show("Workflow \"" + m_selected.Task.flowName + "\" beenden?", "Aufgaben", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;
            indexServer.endEditWorkFlowNode(m_selected.Task.flowId, m_selected.Task.nodeId, true, false, null, m_selected.Task.comment, null);
            RemoveCurrentTask();
        }

        /// <summary>Tasks have no folders: creates the folder below the task's object if that is a folder.</summary>
        public void NewFolder()
        {
            SearchResultsControl.NewFolderBelow(SelectedNode);
        }

        public ExplorerActions SupportedActions
        {
            get
            {
                if (m_selected == null)
                    return ExplorerActions.None;
                ExplorerActions a = ExplorerActions.FinishAction | ExplorerActions.ResubmitAction | ExplorerActions.WorkflowDelegateAction | ExplorerActions.PostponeAction
                    | ExplorerActions.WorkflowShowLog | ExplorerActions.TakeoverResponsibleUserAction | ExplorerActions.DeleteAction;
                if (m_selected.Node != null && m_selected.Node.IsDocument)
                    a |= ExplorerActions.PrintAction;
                if (m_selected.WFNode != null && !string.IsNullOrEmpty(m_selected.WFNode.formSpec))
                    a |= ExplorerActions.TaskDisplayForm;
                return a;
            }
        }

        public bool SupportsAction(ExplorerActions action)
        {
            return action != ExplorerActions.None && (SupportedActions & action) == action;
        }

        public int RowCount
        {
            get { return m_list.Items.Count; }
        }

        #endregion
    }
}
