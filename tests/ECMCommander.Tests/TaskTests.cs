/*
 * Tests the task list and workflow ribbon commands of the main window, driving the real forms and
 * checking both the visible rows and the index server's state. The constructor builds a fresh
 * repository with a group, a second user in that group, and one stored document. Every flow
 * started here runs on that document. The helpers check templates straight into the server, start
 * flows, log in further users, and open a main window per user with the task list shown.
 * `WithDialogs` answers modal dialogs from a timer while a command blocks in them. Each window is
 * kept in `m_windows` and disposed with the test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Belveza.Forms;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using DevExpress.XtraNavBar;
using ECMCommander.ComServer;
using ECMCommander.Forms;
using ECMCommander.UI;
using EloixClient.IndexServer;
using Xunit;
using static ECMCommander.Tests.TestEnvironment;

namespace ECMCommander.Tests
{
    /// <summary>
    /// Tasks and workflows in a stand-in repository with two users: the administrator and Meier,
    /// member of the group Buchhaltung, and a document "Rechnung" in the root.
    /// </summary>
    public class TaskTests : IDisposable
    {
        /// <summary>
        /// Administrator connection of this test's own repository. `Start` uses it when no other
        /// user is given, and `Login` copies its URL so other users reach the same repository.
        /// </summary>
        private readonly ELOIXWrapper m_admin;
        /// <summary>
        /// ID string returned by `StoreDocument`. It is compared later with
        /// `GetCurrentObject().ID.ToString()` and the archive tree's selected ID.
        /// </summary>
        private readonly string m_doc;
        /// <summary>
        /// Every main window `OpenTasks` creates; `Dispose` disposes them all.
        /// </summary>
        private readonly List<Form> m_windows = new List<Form>();

        public TaskTests()
        {
            // `NewRepositoryUrl` gives each test instance a repository of its own, so flows and
            // templates of one test never show in another's lists.
            m_admin = (ELOIXWrapper)TestEnvironment.LoginNewRepository();
            ELOUserInfo group = new ELOUserInfo { UserName = "Buchhaltung", IsGroup = true };
            // The group is written before the user because the user's `GroupList` refers to
            // `group.ID`.
            m_admin.WriteUser(group);
            m_admin.WriteUser(new ELOUserInfo { UserName = "Meier", GroupList = new[] { group.ID } });
            // Lets the tests log in as the second user with `Login` and this password.
            m_admin.SetUserPassword("Meier", "meier");
            // A random file name keeps repeated stores in the shared `Root` folder from colliding.
            string file = Path.Combine(TestEnvironment.Root, Guid.NewGuid().ToString("N") + ".txt");
            // `Root` is only a path string; the folder may not exist before the first write.
            Directory.CreateDirectory(TestEnvironment.Root);
            File.WriteAllText(file, "Rechnung 4711");
            m_doc = m_admin.StoreDocument(file, null, "Rechnung", string.Empty, DateTime.Now, DateTime.Now, string.Empty, new string[0], new string[0], "1", string.Empty);
        }

        /// <summary>
        /// Runs after each test, since xUnit creates a new instance per test.
        /// </summary>
        public void Dispose()
        {
            foreach (Form f in m_windows)
                f.Dispose();
            // Clears the static reference to this test's main window so the next test's window
            // does not find a disposed one there.
            ELOComServerStack.MainForm = null;
        }

        /// <summary>A template Start, the steps (node, user or group, time limit in days), Ende; as the template designer stores it.</summary>
        private void Template(string name, params string[] steps)
        {
            // `template = true` makes the diagram a template that `StartWorkflow` and the start
            // dialog can offer by name.
            WFDiagram flow = new WFDiagram { name = name, template = true };
            flow.nodes.Add(new WFNode { id = 0, name = "Start", type = WFNodeC.TYPE_BEGINNODE });
            // "Ende" is appended so each chain closes with an end node; every element adds one
            // node and one edge.
            foreach (string step in steps.Concat(new[] { "Ende" }))
            {
                // For "Zahlen/Administrator/1", p is ["Zahlen", "Administrator", "1"]: a person
                // node for that user with a one-day limit. "Ende" gives one part: an end node with
                // no user and 0 days.
                string[] p = step.Split('/');
                // The id is the count before the add, so ids 0, 1, 2 … match list positions and
                // `nodes[1]` is always the first step.
                flow.nodes.Add(new WFNode { id = flow.nodes.Count, name = p[0], userName = p.Length > 1 ? p[1] : null, timeLimitDays = p.Length > 2 ? int.Parse(p[2]) : 0,
                    type = p.Length > 1 ? WFNodeC.TYPE_PERSONNODE : WFNodeC.TYPE_ENDNODE });
                // After the add, Count-2 is the previous node and Count-1 this one. For a single
                // step, the edges are 0→1 and 1→2, a straight chain.
                flow.matrix.Add(new WFNodeAssoc { nodeFrom = flow.nodes.Count - 2, nodeTo = flow.nodes.Count - 1 });
            }
            m_admin.IndexServer.checkinWorkFlow(flow);
        }

        /// <summary>
        /// The template name is also passed as the flow name, which is why the list's third column
        /// shows the template name. The returned flow ID feeds `checkoutWorkFlow` and
        /// `assignWorkFlowNode`.
        /// </summary>
        private int Start(string template, IELOIXWrapper by = null)
        {
            return (by ?? m_admin).StartWorkflow(m_doc, template, template);
        }

        private ELOIXWrapper Login(string user, string password)
        {
            // The connection is not made the program's one; `OpenTasks` sets
            // `Program.ELOIXWrapper` before opening a window for it.
            ELOIXWrapper w = new ELOIXWrapper(new ELOIXConfig { IndexServerURL = m_admin.Config.IndexServerURL, UserName = user, Password = password });
            w.Login();
            return w;
        }

        /// <summary>The main window of a user with the task list shown.</summary>
        private FormCommander OpenTasks(IELOIXWrapper wrapper)
        {
            // Earlier windows are hidden so the new user's window is the only main window showing.
            foreach (Form f in m_windows)
                f.Hide();
            // `OpenMainWindow` builds `FormCommander` on `Program.ELOIXWrapper`, so this must be
            // set first.
            Program.ELOIXWrapper = wrapper;
            FormCommander form = TestEnvironment.OpenMainWindow();
            m_windows.Add(form);
            TestEnvironment.ClickNavigation(form, "nbiTasks");
            // The list fills asynchronously; `PumpUntil` throws after 20 seconds if it never
            // shows.
            TestEnvironment.PumpUntil(() => TaskList(form).Visible);
            return form;
        }

        /// <summary>The main window of a user with the one task of the list selected.</summary>
        private FormCommander OpenTask(IELOIXWrapper wrapper)
        {
            FormCommander form = OpenTasks(wrapper);
            // Waits until the server's tasks arrive, and requires exactly one row so index 0 is
            // the test's task.
            TestEnvironment.PumpUntil(() => TaskList(form).RowCount == 1);
            SelectTask(form, 0);
            return form;
        }

        private static TaskListControl TaskList(FormCommander form)
        {
            return TestEnvironment.Field<TaskListControl>(form, "taskListControl1");
        }

        /// <summary>The rows of the task list: task, entry, workflow, user.</summary>
        private static string[] Rows(FormCommander form)
        {
            // Joins the first four columns, e.g. "Prüfen|Rechnung|Freigabe|Administrator": node
            // name, document name, flow name, user or group.
            return TestEnvironment.Field<ListView>(TaskList(form), "m_list").Items.Cast<ListViewItem>()
                .Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Take(4).Select(s => s.Text))).ToArray();
        }

        private static void SelectTask(FormCommander form, int index)
        {
            // The ribbon commands act on the list's `SelectedNode`. The wait ensures the selection
            // has reached the control before a command is clicked.
            TestEnvironment.Field<ListView>(TaskList(form), "m_list").Items[index].Selected = true;
            TestEnvironment.PumpUntil(() => TaskList(form).SelectedNode != null);
        }

        /// <summary>
        /// Runs an action that opens modal dialogs; each step is offered the topmost dialog and
        /// answers it (returning true) or waits for the next one. Returns the message box texts.
        /// </summary>
        private static List<string> WithDialogs(Action action, params Func<Form, bool>[] steps)
        {
            List<string> messages = new List<string>();
            Queue<Func<Form, bool>> queue = new Queue<Func<Form, bool>>(steps);
            // A Windows Forms timer ticks on the UI thread, and a modal dialog's own message loop
            // keeps it ticking while `action` is blocked in `ShowDialog`.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // The last visible modal form among the open forms is taken as the topmost dialog.
                Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
                if (top == null)
                    return;
                // Message boxes are recognised by their private `msgbox_text` field. They are
                // recorded and closed with OK without using up a step.
                FieldInfo text = top.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                if (text != null)
                {
                    messages.Add((string)text.GetValue(top));
                    top.DialogResult = DialogResult.OK;
                }
                else if (queue.Count > 0 && queue.Peek()(top))
                    queue.Dequeue();
            };
            timer.Start();
            // The timer stops even if `action` throws, so it cannot answer dialogs in later tests.
            try { action(); }
            finally { timer.Stop(); timer.Dispose(); }
            // Each step must have answered a dialog; a step whose dialog never came fails the test
            // here.
            Assert.Empty(queue);
            return messages;
        }

        /// <summary>Answers the user selection with a user by name.</summary>
        private static Func<Form, bool> ChooseUser(string name)
        {
            return f =>
            {
                // Any other dialog is left alone, and the step waits for the user selection.
                if (!(f is UserDialog))
                    return false;
                ListView list = AllControls(f).OfType<ListView>().Single();
                // `Single` fails if the name is missing or listed twice.
                list.Items.Cast<ListViewItem>().Single(i => i.Text == name).Selected = true;
                ((Button)f.AcceptButton).PerformClick();
                return true;
            };
        }

        /// <summary>
        /// With `T` as `Form`, it accepts whatever dialog comes first, after the optional `fill`.
        /// </summary>
        private static Func<Form, bool> Accept<T>(Action<T> fill = null) where T : Form
        {
            return f =>
            {
                if (!(f is T))
                    return false;
                fill?.Invoke((T)f);
                ((Button)f.AcceptButton).PerformClick();
                return true;
            };
        }

        [Fact]
        public void WorkflowDesignerCreatesTemplateThatStartWorkflowLists()
        {
            using (FormCommander form = OpenTasks(m_admin))
            {
                string[] nodes = null;
                // Three dialogs in order: the template overview, the template editor opened from
                // it, then the overview again with the new template's nodes.
                WithDialogs(() => TestEnvironment.ClickItem(form, "rbtnWorkflowDesigner"),
                    f =>
                    {
                        Button add = AllControls(f).OfType<Button>().Single(b => b.Text == "Neue Vorlage ...");
                        // Posted with `BeginInvoke` so the editor's modal loop starts after this
                        // tick handler returns rather than inside it.
                        f.BeginInvoke((Action)add.PerformClick);
                        return true;
                    },
                    f =>
                    {
                        // Until the editor opens, the overview is still topmost, so this step
                        // waits.
                        if (f is WorkflowOverviewDialog)
                            return false;
                        AllControls(f).OfType<TextBox>().Single().Text = "Freigabe";
                        DataGridView steps = AllControls(f).OfType<DataGridView>().Single();
                        steps.Rows.Add("Prüfen", "Meier", "2");
                        // An empty third cell means no time limit.
                        steps.Rows.Add("Buchen", "Buchhaltung", "");
                        ((Button)f.AcceptButton).PerformClick();
                        return true;
                    },
                    f =>
                    {
                        ListView nodeList = AllControls(f).OfType<ListView>().First();
                        // Back in the overview, this waits until the node list is filled.
                        if (nodeList.Items.Count == 0)
                            return false;
                        nodes = nodeList.Items.Cast<ListViewItem>().Select(i => i.Text + "|" + i.SubItems[1].Text).ToArray();
                        f.DialogResult = DialogResult.Cancel;
                        return true;
                    });
                // Start and end nodes have no user, hence the empty second column.
                Assert.Equal(new[] { "Start|", "Prüfen|Meier", "Buchen|Buchhaltung", "Ende|" }, nodes);
                // The "2" typed into the grid ends up as `timeLimitDays` of `nodes[1]`, the first
                // step; `Single` also shows only one template exists.
                Assert.Equal(2, m_admin.IndexServer.checkoutWorkFlows(true).Single().nodes[1].timeLimitDays);

                // The start dialog offers only the new template, and OK starts it on the document.
                Assert.Equal(new[] { "Freigabe" }, StartFromRibbon(form));
            }
            using (FormCommander form = OpenTasks(Login("Meier", "meier")))
            {
                TestEnvironment.PumpUntil(() => TaskList(form).RowCount == 1);
                // The flow started from the ribbon gave its first step to the second user.
                Assert.Equal(new[] { "Prüfen|Rechnung|Rechnung|Meier" }, Rows(form));
                // a start from the ribbon shows the new task at once
                StartFromRibbon(form);
                // The list goes from one to two rows without a refresh click.
                Assert.Equal(2, TaskList(form).RowCount);
            }
        }

        /// <summary>Starts the first template offered on the document selected in the archive, from the ribbon; returns the templates offered.</summary>
        private string[] StartFromRibbon(FormCommander form)
        {
            TestEnvironment.ClickNavigation(form, "nbiArchive");
            ArchiveTreeNew tree = TestEnvironment.Field<ArchiveTreeNew>(form, "arcTree");
            // Waits until the archive tree is visible and has more than one row before selecting.
            TestEnvironment.PumpUntil(() => tree.Visible && tree.RowCount > 1);
            Assert.True(tree.SelectObject(m_doc));
            string[] offered = null;
            WithDialogs(() => TestEnvironment.ClickItem(form, "rbtnStartWorkflow"),
                f =>
                {
                    // Reads the first column of every grid row; OK then starts the selection, the
                    // first row.
                    offered = AllControls(f).OfType<DataGridView>().Single().Rows.Cast<DataGridViewRow>().Select(r => Convert.ToString(r.Cells[0].Value)).ToArray();
                    f.DialogResult = DialogResult.OK;
                    return true;
                });
            return offered;
        }

        [Fact]
        public void DraggingEntryOntoTasksGroupStartsWorkflowForItsUser()
        {
            Template("Freigabe", "Prüfen/Meier");
            using (FormCommander form = OpenTasks(m_admin))
            {
                TestEnvironment.ClickNavigation(form, "nbiArchive");
                ArchiveTreeNew tree = TestEnvironment.Field<ArchiveTreeNew>(form, "arcTree");
                TestEnvironment.PumpUntil(() => tree.Visible && tree.RowCount > 1);
                Assert.True(tree.SelectObject(m_doc));
                // The archive tree's own `TreeNode` for the document is what gets dragged.
                TreeNode dragged = TestEnvironment.Field<TreeView>(tree, "m_tree").SelectedNode;

                // the drag enters the navigation bar while the archive shows; the entry is dropped
                // onto the tasks group (its captions are hidden: the group shown after switching to it)
                NavBarControl nav = TestEnvironment.Field<NavBarControl>(form, "nbMain");
                DragEventArgs enter = new DragEventArgs(new DataObject(dragged), 0, 0, 0, DragDropEffects.Copy | DragDropEffects.Move, DragDropEffects.None);
                // `OnDragEnter` is protected, so it is called through reflection, as a drag
                // entering the bar would.
                typeof(Control).GetMethod("OnDragEnter", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(nav, new object[] { enter });
                // Switching to the tasks group gives its container the size and position the drop
                // point is taken from.
                TestEnvironment.ClickNavigation(form, "nbiTasks");
                Control tasks = TestEnvironment.Field<NavBarGroup>(form, "grpTasks").ControlContainer;
                // `DragEventArgs` carries screen coordinates, so the container's centre is
                // converted to screen space.
                System.Drawing.Point at = tasks.PointToScreen(new System.Drawing.Point(tasks.Width / 2, tasks.Height / 2));
                DragEventArgs drop = new DragEventArgs(new DataObject(dragged), 0, at.X, at.Y, DragDropEffects.Copy | DragDropEffects.Move, DragDropEffects.None);
                WithDialogs(() => typeof(Control).GetMethod("OnDragDrop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(nav, new object[] { drop }),
                    Accept<SearchListDialog>(d => d.View.FocusedRowHandle = 0));
            }
            using (FormCommander form = OpenTasks(Login("Meier", "meier")))
            {
                TestEnvironment.PumpUntil(() => TaskList(form).RowCount == 1);
                Assert.Equal(new[] { "Prüfen|Rechnung|Rechnung|Meier" }, Rows(form));
            }
        }

        [Fact]
        public void TaskListFiltersRefreshesAndOpensTheTasksEntry()
        {
            Template("Eigen", "Prüfen/Meier");
            Template("Gruppe", "Buchen/Buchhaltung");
            Template("Vertretung", "Freigeben/Administrator");
            // The one-day limit makes this step escalate once its entry date is two days old.
            Template("Frist", "Zahlen/Administrator/1");
            Start("Eigen");
            Start("Gruppe");
            int delegated = Start("Vertretung");
            // Gives node 1, the only step, to the second user. The list later shows it under that
            // user and hides it with the substitution filter.
            m_admin.IndexServer.assignWorkFlowNode(delegated, 1, "Meier", true);
            ELOIXWrapper meier = Login("Meier", "meier");
            // started by Meier, two days ago: past its time limit it escalates to Meier
            WFDiagram overdue = meier.IndexServer.checkoutWorkFlow(Start("Frist", meier));
            // `enterDateIso` uses the yyyyMMddHHmmss form. Two days back passes the one-day limit,
            // so the task reaches its starter, the second user, while its user column stays
            // Administrator.
            overdue.nodes[1].enterDateIso = DateTime.Now.AddDays(-2).ToString("yyyyMMddHHmmss");
            meier.IndexServer.checkinWorkFlow(overdue);

            using (FormCommander form = OpenTasks(meier))
            {
                TestEnvironment.PumpUntil(() => TaskList(form).RowCount == 4);
                // Compares task|user pairs sorted, so the order of the list does not matter.
                Assert.Equal(new[] { "Buchen|Buchhaltung", "Freigeben|Meier", "Prüfen|Meier", "Zahlen|Administrator" }, Rows(form).Select(r => r.Split('|')[0] + "|" + r.Split('|')[3]).OrderBy(r => r));
                // Each check item hides one kind of task, and the filters add up. After all three,
                // only the user's own task remains.
                TestEnvironment.ClickItem(form, "rchkTasksGroups");
                Assert.DoesNotContain(Rows(form), r => r.StartsWith("Buchen|"));
                TestEnvironment.ClickItem(form, "rchkTasksSubs");
                Assert.DoesNotContain(Rows(form), r => r.StartsWith("Freigeben|"));
                TestEnvironment.ClickItem(form, "rchkTasksEscalation");
                Assert.Equal(new[] { "Prüfen|Rechnung|Eigen|Meier" }, Rows(form));

                // A second flow is started after the list loaded; it appears only once Refresh is
                // clicked.
                Start("Eigen");
                TestEnvironment.ClickItem(form, "rbtnRefresh");
                // With the filters still on, the list shows the two own tasks: both flows of the
                // first template.
                Assert.Equal(2, Rows(form).Length);

                SelectTask(form, 0);
                // The current object of the window is the selected task's document.
                Assert.Equal(m_doc, form.GetCurrentObject().ID.ToString());
                TestEnvironment.ClickItem(form, "rbtnGotoItem");
                ArchiveTreeNew tree = TestEnvironment.Field<ArchiveTreeNew>(form, "arcTree");
                // "Go to item" switches to the archive and selects that document.
                TestEnvironment.PumpUntil(() => tree.Visible && tree.SelectedNode != null && tree.SelectedNode.ID.ToString() == m_doc);
            }
        }

        [Fact]
        public void ForwardGivesTheTaskToAnotherUser()
        {
            Template("Freigabe", "Prüfen/Administrator");
            int flow = Start("Freigabe");
            using (FormCommander form = OpenTask(m_admin))
            {
                // Forwarding is enabled only once a task is selected.
                Assert.True(TestEnvironment.Field<DevExpress.XtraBars.BarItem>(form, "rbtnTasksForward").Enabled);
                WithDialogs(() => TestEnvironment.ClickItem(form, "rbtnTasksForward"), ChooseUser("Meier"));
                // The forwarded task leaves the sender's list at once.
                Assert.Empty(Rows(form));
            }
            WFCollectNode task = Login("Meier", "meier").IndexServer.findTasks(false).Single();
            Assert.Equal(flow, task.flowId);
            Assert.Equal("Meier", task.userName);
        }

        [Fact]
        public void ForwardWithoutSelectedTaskShowsMessage()
        {
            using (FormCommander form = OpenTasks(m_admin))
            {
                // No steps are given, so only message boxes are answered and their texts returned.
                List<string> messages = WithDialogs(() => TestEnvironment.ClickItem(form, "rbtnTasksForward"));
                Assert.Equal(new[] { "Bitte wählen Sie eine Aufgabe aus." }, messages);
            }
        }

        [Fact]
        public void TakeoverMakesAGroupTaskTheUsersOwn()
        {
            Template("Buchung", "Buchen/Buchhaltung");
            Start("Buchung");
            using (FormCommander form = OpenTask(Login("Meier", "meier")))
            {
                Assert.Equal(new[] { "Buchen|Rechnung|Buchung|Buchhaltung" }, Rows(form));
                TestEnvironment.ClickItem(form, "rbtnTasksTakeover");
                // Taking over replaces the group in the user column with the user.
                Assert.Equal(new[] { "Buchen|Rechnung|Buchung|Meier" }, Rows(form));
            }
        }

        [Fact]
        public void HandoffFinishesTheTaskAndActivatesTheNextNode()
        {
            Template("Freigabe", "Prüfen/Administrator", "Freigeben/Meier");
            int flow = Start("Freigabe");
            using (FormCommander form = OpenTask(m_admin))
            {
                WithDialogs(() => TestEnvironment.ClickItem(form, "rbtnTasksHandoff"),
                    Accept<Form>(f => AllControls(f).OfType<TextBox>().Single().Text = "geprüft"));
                Assert.Empty(Rows(form));
            }
            WFDiagram diagram = m_admin.IndexServer.checkoutWorkFlow(flow);
            Assert.Equal("geprüft", diagram.nodes[1].comment);
            // Node 1 is done, and the next node becomes the second user's only task.
            Assert.True(diagram.nodes[1].done);
            Assert.Equal("Freigeben", Login("Meier", "meier").IndexServer.findTasks(false).Single().nodeName);
        }

        [Fact]
        public void DelegateShowsTheTaskToTheSubstitute()
        {
            Template("Freigabe", "Prüfen/Administrator");
            Start("Freigabe");
            using (FormCommander form = OpenTask(m_admin))
            {
                WithDialogs(() => TestEnvironment.ClickItem(form, "rbtnWorkflowDelegate"), ChooseUser("Meier"));
                Assert.Equal(new[] { "Prüfen|Rechnung|Freigabe|Meier" }, Rows(form));
            }
            IXConnIXServicePortIF_2 meier = Login("Meier", "meier").IndexServer;
            // With the second argument true, the delegated task is found; with false, the list is
            // empty.
            Assert.Equal("Prüfen", meier.findTasks(false, true).Single().nodeName);
            Assert.Empty(meier.findTasks(false, false));
        }

        [Fact]
        public void PostponeHidesTheTaskUntilItsDate()
        {
            Template("Freigabe", "Prüfen/Administrator");
            int flow = Start("Freigabe");
            using (FormCommander form = OpenTask(m_admin))
            {
                // Accepting the dialog's defaults postpones the task to tomorrow, which takes it
                // out of the list.
                WithDialogs(() => TestEnvironment.ClickItem(form, "rbtnTasksPostpone"), Accept<Form>());
                Assert.Empty(Rows(form));
            }
            // Only the date part, the first eight characters, is compared, so the time of day does
            // not matter.
            Assert.Equal(DateTime.Today.AddDays(1).ToString("yyyyMMdd"), m_admin.IndexServer.checkoutWorkFlow(flow).nodes[1].postponeDateIso.Substring(0, 8));
        }

        [Fact]
        public void ShowWorkflowListsTheNodesOfTheTasksFlow()
        {
            Template("Freigabe", "Prüfen/Administrator");
            Start("Freigabe");
            using (FormCommander form = OpenTask(m_admin))
            {
                string[] nodes = null;
                WithDialogs(() => TestEnvironment.ClickItem(form, "rbtnWorkflowShow"), f =>
                {
                    // Column 2 holds each node's state.
                    nodes = AllControls(f).OfType<ListView>().First().Items.Cast<ListViewItem>().Select(i => i.Text + "|" + i.SubItems[2].Text).ToArray();
                    f.DialogResult = DialogResult.Cancel;
                    return true;
                });
                Assert.Equal(new[] { "Start|erledigt", "Prüfen|aktiv", "Ende|offen" }, nodes);
            }
        }

        [Fact]
        public void WorkflowOverviewListsTheRunningFlows()
        {
            Template("Freigabe", "Prüfen/Administrator");
            Template("Buchung", "Buchen/Buchhaltung");
            Start("Freigabe");
            Start("Buchung");
            using (FormCommander form = OpenTasks(m_admin))
            {
                string[] flows = null;
                WithDialogs(() => TestEnvironment.ClickItem(form, "rbtnWorkflowOverview"), f =>
                {
                    // The last list view of the overview holds the running flows: flow name and
                    // starter.
                    flows = AllControls(f).OfType<ListView>().Last().Items.Cast<ListViewItem>().Select(i => i.Text + "|" + i.SubItems[1].Text).ToArray();
                    f.DialogResult = DialogResult.Cancel;
                    return true;
                });
                // Buchung comes first although started second, so the expected order is by name,
                // not start order.
                Assert.Equal(new[] { "Buchung|Administrator", "Freigabe|Administrator" }, flows);
            }
        }
    }
}
