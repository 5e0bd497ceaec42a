/*
 * Lists workflows on the left and, for the selected one, its nodes on the right. Each left item
 * carries its WFDiagram in Tag, and showNodes reads the nodes from that Tag on every selection
 * change, without asking the server again. One public constructor loads templates or running
 * workflows from the index server when the form loads, and for templates it adds a button that
 * builds a new linear template, checks it in and reloads the list. The other shows one given
 * diagram. Both first run the private constructor, which builds the layout.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using DevExpress.XtraEditors;
using ECMCommander.Interfaces;
using EloixClient.IndexServer;
using EloixClient.Server;

namespace ECMCommander.UI
{
    /// <summary>
    /// Overview of the workflows: on the left the templates or the running workflows, on the right the
    /// nodes of the selected workflow with assignee, times, state and comment. For the
    /// templates, "Neue Vorlage" creates a template: a sequence of nodes with assignee and deadline.
    /// </summary>
    public class WorkflowOverviewDialog : XtraForm
    {
        private readonly ListView m_flows;
        private readonly ListView m_nodes;
        private readonly Panel m_bottom;

        /// <param name="templates">Show templates instead of running workflows.</param>
        public WorkflowOverviewDialog(bool templates) : this()
        {
            Text = templates ? "Workflow-Vorlagen" : "Laufende Workflows";
            // Selecting the first entry at the end of loadFlows also fills the node list.
            Load += (s, e) => loadFlows(templates);
            if (templates)
            {
                Button add = new Button { Text = "Neue Vorlage ...", Dock = DockStyle.Left, Width = 120 };
                add.Click += (s, e) => newTemplate();
                // Docks left in the bottom panel, opposite the close button, which docks right.
                m_bottom.Controls.Add(add);
            }
        }

        /// <summary>Shows the history of a single workflow.</summary>
        public WorkflowOverviewDialog(WFDiagram flow) : this()
        {
            Text = "Workflow-Verlauf: " + flow.name;
            m_flows.Items.Add(flowItem(flow));
            // Selecting the item raises SelectedIndexChanged, so the nodes of this diagram appear
            // at once.
            m_flows.Items[0].Selected = true;
        }

        private WorkflowOverviewDialog()
        {
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(900, 480);
            MinimizeBox = false;
            ShowInTaskbar = false;
            m_flows = new ListView { Dock = DockStyle.Left, Width = 330, View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false };
            m_flows.Columns.Add("Workflow", 150);
            m_flows.Columns.Add("Besitzer", 80);
            m_flows.Columns.Add("Gestartet", 95);
            // This also fires when the selection is cleared; showNodes then empties the node list
            // and stops.
            m_flows.SelectedIndexChanged += (s, e) => showNodes();
            m_nodes = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
            m_nodes.Columns.Add("Knoten", 140);
            m_nodes.Columns.Add("Benutzer", 90);
            m_nodes.Columns.Add("Zustand", 80);
            m_nodes.Columns.Add("Beginn", 105);
            m_nodes.Columns.Add("Ende", 105);
            m_nodes.Columns.Add("Kommentar", 180);
            Button close = new Button { Text = "Schließen", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right, Width = 100 };
            m_bottom = new Panel { Dock = DockStyle.Bottom, Height = 34, Padding = new Padding(4) };
            m_bottom.Controls.Add(close);
            CancelButton = close;
            Controls.Add(m_nodes);
            // The splitter is added between the node list and the flow list so that it docks just
            // to the right of the left-docked flow list.
            Controls.Add(new Splitter { Dock = DockStyle.Left });
            Controls.Add(m_flows);
            Controls.Add(m_bottom);
        }

        private void loadFlows(bool templates)
        {
            // Workflows are reached through the index server interface; if the wrapper does not
            // offer it, the list stays empty after the message.
            IELOHasIxInterface ix = AppEngine.IXWrapperInterface as IELOHasIxInterface;
            if (ix == null)
            {
                XtraMessageBox.Show("Workflows sind mit diesem Client nicht verfügbar.", "Workflow", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            m_flows.Items.Clear();
            // The templates flag chooses between templates and running workflows; both are sorted
            // by name.
            foreach (WFDiagram flow in ix.IndexServer.checkoutWorkFlows(templates).OrderBy(f => f.name))
                m_flows.Items.Add(flowItem(flow));
            if (m_flows.Items.Count > 0)
                m_flows.Items[0].Selected = true;
        }

        /// <summary>
        /// Creates a template: start, the entered nodes one after the other (assignee a user
        /// or a group, deadline in days until escalation to the starter) and end.
        /// </summary>
        private void newTemplate()
        {
            using (Form dlg = new Form { Text = "Neue Workflow-Vorlage", StartPosition = FormStartPosition.CenterParent, ClientSize = new Size(460, 320), MinimizeBox = false, MaximizeBox = false, ShowInTaskbar = false })
            {
                TextBox name = new TextBox { Dock = DockStyle.Top };
                DataGridView steps = new DataGridView { Dock = DockStyle.Fill, RowHeadersVisible = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };
                steps.Columns.Add("Knoten", "Knoten");
                DataGridViewComboBoxColumn user = new DataGridViewComboBoxColumn { HeaderText = "Benutzer / Gruppe" };
                user.Items.AddRange(AppEngine.UserTable.Select(u => u.UserName).OrderBy(n => n).ToArray());
                steps.Columns.Add(user);
                steps.Columns.Add("Frist", "Frist (Tage)");
                dlg.Controls.Add(steps);
                dlg.Controls.Add(new Label { Dock = DockStyle.Top, Text = "Knoten in ihrer Reihenfolge:", Height = 20 });
                dlg.Controls.Add(name);
                dlg.Controls.Add(new Label { Dock = DockStyle.Top, Text = "Name:", Height = 20 });
                dlg.Controls.Add(TaskListControl.dialogButtons(dlg));
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;
                // Each node's id equals its position in nodes, and each edge in matrix links the
                // previous node to the new one. For example, rows "Prüfen" and "Freigabe" give the
                // nodes 0 Start, 1 Prüfen, 2 Freigabe and 3 Ende, with the edges 0→1, 1→2 and 2→3.
                WFDiagram flow = new WFDiagram { name = name.Text.Trim(), template = true };
                flow.nodes.Add(new WFNode { id = 0, name = "Start", type = WFNodeC.TYPE_BEGINNODE });
                // The grid's empty new-entry row and any row without a node name are skipped.
                foreach (DataGridViewRow row in steps.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow && !string.IsNullOrWhiteSpace(Convert.ToString(r.Cells[0].Value))))
                {
                    int days;
                    // A deadline that is empty or not a number leaves days at 0, because TryParse
                    // sets its out value to 0 when it fails.
                    int.TryParse(Convert.ToString(row.Cells[2].Value), out days);
                    flow.nodes.Add(new WFNode { id = flow.nodes.Count, name = Convert.ToString(row.Cells[0].Value).Trim(), type = WFNodeC.TYPE_PERSONNODE, userName = Convert.ToString(row.Cells[1].Value), timeLimitDays = days });
                    flow.matrix.Add(new WFNodeAssoc { nodeFrom = flow.nodes.Count - 2, nodeTo = flow.nodes.Count - 1 });
                }
                // A count of 1 means only the start node exists. Returning here skips both the
                // check-in and the reload below.
                if (flow.name.Length == 0 || flow.nodes.Count == 1)
                {
                    XtraMessageBox.Show("Bitte geben Sie einen Namen und mindestens einen Knoten an.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                flow.nodes.Add(new WFNode { id = flow.nodes.Count, name = "Ende", type = WFNodeC.TYPE_ENDNODE });
                flow.matrix.Add(new WFNodeAssoc { nodeFrom = flow.nodes.Count - 2, nodeTo = flow.nodes.Count - 1 });
                ((IELOHasIxInterface)AppEngine.IXWrapperInterface).IndexServer.checkinWorkFlow(flow);
            }
            // Reached only after a check-in, so the new template shows up in the list.
            loadFlows(true);
        }

        private static ListViewItem flowItem(WFDiagram flow)
        {
            // Finished workflows are shown in grey text.
            return new ListViewItem(new[] { flow.name, flow.ownerName ?? string.Empty, date(flow.startDateIso) }) { Tag = flow, ForeColor = flow.done ? SystemColors.GrayText : SystemColors.WindowText };
        }

        private void showNodes()
        {
            m_nodes.Items.Clear();
            WFDiagram flow = m_flows.Selection().Length > 0 ? (WFDiagram)m_flows.Selection()[0].Tag : null;
            if (flow == null)
                return;
            foreach (WFNode n in flow.nodes.OrderBy(n => n.enterDateIso ?? "\uffff", StringComparer.Ordinal).ThenBy(n => n.id))
            {
                // An active node is shown as active even if it is also marked done.
                string state = n.active ? "aktiv" : n.done ? "erledigt" : "offen";
                ListViewItem item = new ListViewItem(new[] { n.name, n.userName ?? string.Empty, state, date(n.enterDateIso), date(n.exitDateIso), n.comment ?? string.Empty });
                if (n.active)
                    item.Font = new Font(m_nodes.Font, FontStyle.Bold);
                m_nodes.Items.Add(item);
            }
        }

        private static string date(string iso)
        {
            DateTime d = IsoDate.Parse(iso);
            // DateTime.MinValue is taken to mean no date and gives an empty cell.
            return d == DateTime.MinValue ? string.Empty : d.ToString("dd.MM.yyyy HH:mm");
        }
    }
}
