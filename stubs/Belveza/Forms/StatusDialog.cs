// Stand-in for the maker's Belveza.Forms.ActionBase and StatusDialog: a unit of work with a
// progress state, and a dialog that runs its Actions one after the other, showing for each its
// progress and its outcome.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Belveza.Forms
{
    /// <summary>A unit of work run by a StatusDialog; Execute sets Finished when done.</summary>
    public abstract class ActionBase
    {
        public bool Finished { get; set; }
        public bool HasProgress { get; set; }
        public string ProgressText { get; set; }
        public int ProgressValue { get; set; }
        public int ProgressMax { get; set; }

        public abstract void Execute();
    }

    /// <summary>Runs its Actions when shown; each gets a line with its progress text and result.</summary>
    public class StatusDialog : Form
    {
        private readonly ListView m_list;
        private readonly ProgressBar m_progress;
        private readonly Button m_close;

        public StatusDialog()
        {
            Text = "Status";
            m_list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
            m_list.Columns.Add("Aktion", 320);
            m_list.Columns.Add("Ergebnis", 180);
            m_progress = new ProgressBar { Dock = DockStyle.Top, Height = 18 };
            Controls.Add(m_list);
            Controls.Add(m_progress);
            m_close = DialogLayout.Setup(this, 560, 360, "Schließen", DialogResult.OK);
        }

        public ActionBase[] Actions { get; set; } = new ActionBase[0];

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            m_close.Enabled = false;
            m_progress.Maximum = Math.Max(1, Actions.Length);
            foreach (ActionBase action in Actions)
            {
                ListViewItem item = m_list.Items.Add(action.ToString());
                item.SubItems.Add("läuft ...");
                Application.DoEvents();
                try
                {
                    action.Execute();
                    item.SubItems[1].Text = action.Finished ? "erledigt" : "nicht beendet";
                }
                catch (Exception ex)
                {
                    item.SubItems[1].Text = "Fehler: " + ex.Message;
                    item.ForeColor = Color.Firebrick;
                }
                if (!string.IsNullOrEmpty(action.ProgressText))
                    item.Text = action.ProgressText;
                m_progress.Value++;
            }
            m_close.Enabled = true;
        }
    }
}
