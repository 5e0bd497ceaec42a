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
    /// Uebersicht der Workflows: links die Vorlagen oder die laufenden Workflows, rechts die
    /// Knoten des gewaehlten Workflows mit Bearbeiter, Zeiten, Zustand und Kommentar.
    /// </summary>
    public class WorkflowOverviewDialog : XtraForm
    {
        private readonly ListView m_flows;
        private readonly ListView m_nodes;

        /// <param name="templates">Vorlagen statt laufender Workflows zeigen.</param>
        public WorkflowOverviewDialog(bool templates) : this()
        {
            Text = templates ? "Workflow-Vorlagen" : "Laufende Workflows";
            Load += (s, e) => loadFlows(templates);
        }

        /// <summary>Zeigt den Verlauf eines einzelnen Workflows.</summary>
        public WorkflowOverviewDialog(WFDiagram flow) : this()
        {
            Text = "Workflow-Verlauf: " + flow.name;
            m_flows.Items.Add(flowItem(flow));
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
            m_flows.SelectedIndexChanged += (s, e) => showNodes();
            m_nodes = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
            m_nodes.Columns.Add("Knoten", 140);
            m_nodes.Columns.Add("Benutzer", 90);
            m_nodes.Columns.Add("Zustand", 80);
            m_nodes.Columns.Add("Beginn", 105);
            m_nodes.Columns.Add("Ende", 105);
            m_nodes.Columns.Add("Kommentar", 180);
            Button close = new Button { Text = "Schließen", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right, Width = 100 };
            Panel bottom = new Panel { Dock = DockStyle.Bottom, Height = 34, Padding = new Padding(4) };
            bottom.Controls.Add(close);
            CancelButton = close;
            Controls.Add(m_nodes);
            Controls.Add(new Splitter { Dock = DockStyle.Left });
            Controls.Add(m_flows);
            Controls.Add(bottom);
        }

        private void loadFlows(bool templates)
        {
            IELOHasIxInterface ix = AppEngine.IXWrapperInterface as IELOHasIxInterface;
            if (ix == null)
            {
                XtraMessageBox.Show("Workflows sind mit diesem Client nicht verfügbar.", "Workflow", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            foreach (WFDiagram flow in ix.IndexServer.checkoutWorkFlows(templates).OrderBy(f => f.name))
                m_flows.Items.Add(flowItem(flow));
            if (m_flows.Items.Count > 0)
                m_flows.Items[0].Selected = true;
        }

        private static ListViewItem flowItem(WFDiagram flow)
        {
            return new ListViewItem(new[] { flow.name, flow.ownerName ?? string.Empty, date(flow.startDateIso) }) { Tag = flow, ForeColor = flow.done ? SystemColors.GrayText : SystemColors.WindowText };
        }

        private void showNodes()
        {
            m_nodes.Items.Clear();
            WFDiagram flow = m_flows.Selection().Length > 0 ? (WFDiagram)m_flows.Selection()[0].Tag : null;
            if (flow == null)
                return;
            foreach (WFNode n in flow.nodes.OrderBy(n => n.enterDateIso ?? "\uffff").ThenBy(n => n.id))
            {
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
            return d == DateTime.MinValue ? string.Empty : d.ToString("dd.MM.yyyy HH:mm");
        }
    }
}
