/*
 * A dialog in which the user picks a document in the repository tree as a template and edits the
 * short name for the new document. Selecting a document node enables OK and copies the node's
 * short name into the text box. Callers read SelectedTemplateNode and NewDocumentShortName after
 * an OK result. On Load the tree gets its colors and images from AppEngine and expands, and the
 * buttons and text box are placed again on Load and on every resize.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using ECMCommander.Interfaces;
using ECMCommander.UI;

using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;

namespace ECMCommander.Forms
{
	internal sealed class TemplateDocumentSelectionDialog : XtraForm
	{
		private readonly ArchiveTreeNew m_tree;
		private readonly LabelControl m_infoLabel;
		private readonly LabelControl m_nameLabel;
		private readonly TextEdit m_nameEdit;
		private readonly SimpleButton m_okButton;
		private readonly SimpleButton m_cancelButton;

		public TemplateDocumentSelectionDialog()
		{
			Text = "Dokument aus Vorlage";
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(700, 520);
			MinimizeBox = false;
			MaximizeBox = false;

			m_infoLabel = new LabelControl();
			m_infoLabel.Text = "Bitte wählen Sie ein Dokument als Vorlage aus.";
			m_infoLabel.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			m_infoLabel.Dock = DockStyle.Top;
			m_infoLabel.Padding = new Padding(12, 12, 12, 8);

			m_tree = new ArchiveTreeNew();
			m_tree.Dock = DockStyle.Fill;
			m_tree.EnableDragDrop = false;
			m_tree.ShowDocuments = true;
			m_tree.SelectedItemChanged += Tree_SelectedItemChanged;
			m_tree.NodeDoubleClick += Tree_NodeDoubleClick;

			m_nameLabel = new LabelControl();
			m_nameLabel.Text = "Neuer Kurzname";
			m_nameLabel.Dock = DockStyle.Top;
			m_nameLabel.Padding = new Padding(12, 8, 12, 4);

			m_nameEdit = new TextEdit();
			m_nameEdit.Dock = DockStyle.Top;
			m_nameEdit.Margin = new Padding(12);
			m_nameEdit.Properties.AutoHeight = true;

			Panel bottomPanel = new Panel();
			bottomPanel.Dock = DockStyle.Bottom;
			bottomPanel.Height = 86;
			bottomPanel.Padding = new Padding(12);

			m_cancelButton = new SimpleButton();
			m_cancelButton.Text = "Abbrechen";
			m_cancelButton.DialogResult = DialogResult.Cancel;
			m_cancelButton.Width = 110;
			m_cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

			m_okButton = new SimpleButton();
			m_okButton.Text = "OK";
			m_okButton.DialogResult = DialogResult.OK;
			m_okButton.Width = 110;
			m_okButton.Enabled = false;
			m_okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			// This is only the starting position, because UpdateButtonPositions overwrites it on
			// Load.
			m_okButton.Left = ClientSize.Width - m_okButton.Width - m_cancelButton.Width - 36;

			bottomPanel.Controls.Add(m_cancelButton);
			bottomPanel.Controls.Add(m_okButton);

			// Docking is laid out in reverse of add order. The last-added info label lands at the
			// very top, above the name label and the name edit, and the panel sits at the bottom.
			// The tree, added first, fills the space that is left.
			Controls.Add(m_tree);
			Controls.Add(bottomPanel);
			Controls.Add(m_nameEdit);
			Controls.Add(m_nameLabel);
			Controls.Add(m_infoLabel);

			AcceptButton = m_okButton;
			CancelButton = m_cancelButton;
			Load += TemplateDocumentSelectionDialog_Load;
			Resize += TemplateDocumentSelectionDialog_Resize;
		}

		public ELORepositoryNode SelectedTemplateNode { get; private set; }
		/// <summary>
		/// The text is read live from the box, so it includes any edits made after the node was
		/// selected.
		/// </summary>
		public string NewDocumentShortName => m_nameEdit.Text;

		private void TemplateDocumentSelectionDialog_Load(object sender, EventArgs e)
		{
			m_tree.ColorList = AppEngine.IXWrapperInterface.GetColorList();
			m_tree.ImageList = AppEngine.TreeViewImages;
			m_tree.Expand();
			UpdateButtonPositions();
		}

		private void TemplateDocumentSelectionDialog_Resize(object sender, EventArgs e)
		{
			UpdateButtonPositions();
		}

		/// <summary>
		/// Example at width 700: Cancel's Left is 700-110-12 = 578 and OK's Left is 578-110-8 =
		/// 460, and the name box spans from 12 to 688.
		/// </summary>
		private void UpdateButtonPositions()
		{
			int top = 12;
			m_cancelButton.Top = top;
			m_okButton.Top = top;
			m_cancelButton.Left = ClientSize.Width - m_cancelButton.Width - 12;
			m_okButton.Left = m_cancelButton.Left - m_okButton.Width - 8;
			m_nameEdit.Left = 12;
			m_nameEdit.Width = ClientSize.Width - 24;
		}

		private void Tree_NodeDoubleClick(object sender, ELORepositoryNode repNode)
		{
			// A double-click confirms only when the current selection is a document, which is
			// exactly when OK is enabled.
			if (m_okButton.Enabled)
			{
				DialogResult = DialogResult.OK;
				Close();
			}
		}

		private void Tree_SelectedItemChanged(object sender, object selectedItem)
		{
			ELORepositoryNode node = selectedItem as ELORepositoryNode;
			// Node types at or above LBT_DOCUMENT count as documents. A lower type or a non-node
			// selection clears the choice and disables OK.
			bool isDocument = node != null && node.Type >= EloixClient.IndexServer.SordC.LBT_DOCUMENT;
			SelectedTemplateNode = isDocument ? node : null;
			m_okButton.Enabled = isDocument;

			if (isDocument)
			{
				// Only a document selection overwrites the name, so picking a folder keeps
				// whatever was typed.
				m_nameEdit.Text = node.ShortName;
			}
		}
	}
}
