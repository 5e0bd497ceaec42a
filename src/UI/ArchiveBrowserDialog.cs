using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using DevExpress.XtraEditors;
using ECMCommander.Interfaces;

namespace ECMCommander.UI
{
    /// <summary>
    /// Selects an entry in the repository tree (without documents when ShowDocuments is off);
    /// the result is in SelectedObjectID.
    /// </summary>
    public class ArchiveBrowserDialog : XtraForm
    {
        private readonly ArchiveTreeNew m_tree;
        private readonly SimpleButton m_btnOk;
        // the entry last selected: the tree has lost its selection once the dialog is closed
        private ELORepositoryNode m_selected;

        public ArchiveBrowserDialog()
        {
            Text = "Archiv";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(420, 520);
            MinimizeBox = false;
            ShowInTaskbar = false;
            m_tree = new ArchiveTreeNew { Dock = DockStyle.Fill, ShowDocuments = true };
            m_tree.NodeSelected += (s, node) => m_btnOk.Enabled = (m_selected = node) != null;
            m_tree.NodeDoubleClick += (s, node) => { if (node != null) DialogResult = DialogResult.OK; };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 38, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(4) };
            SimpleButton cancel = new SimpleButton { Text = "Abbrechen", DialogResult = DialogResult.Cancel, Width = 100 };
            m_btnOk = new SimpleButton { Text = "OK", DialogResult = DialogResult.OK, Width = 100, Enabled = false };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(m_btnOk);
            Controls.Add(m_tree);
            Controls.Add(buttons);
            AcceptButton = m_btnOk;
            CancelButton = cancel;
            Load += (s, e) =>
            {
                m_tree.ImageList = AppEngine.TreeViewImages;
                m_tree.ColorList = AppEngine.IXWrapperInterface.GetColorList();
            };
        }

        /// <summary>Offer documents (otherwise only folders).</summary>
        [DefaultValue(true)]
        public bool ShowDocuments
        {
            get { return m_tree.ShowDocuments; }
            set { m_tree.ShowDocuments = value; }
        }

        /// <summary>ID of the selected entry; 0 if none is selected.</summary>
        [Browsable(false)]
        public int SelectedObjectID
        {
            get { return m_selected != null ? m_selected.ID : 0; }
        }
    }
}
