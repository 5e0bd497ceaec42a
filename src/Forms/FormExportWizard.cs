/*
 * A fixed-size modal dialog that asks for one of two archive transfer formats and for a ZIP file
 * or a folder. The caller reads the choice through SelectedFormat and ZipData after the dialog
 * closes with OK. The protected constructor takes the title, button and checkbox texts, so
 * FormFolderImport reuses the same layout and properties with import wording.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace ECMCommander.Forms
{
    /// <summary>
    /// Export of the selected branch: format (ECMCommander or old ELO format) and whether it is
    /// exported as a ZIP file or into a folder.
    /// </summary>
    public class FormExportWizard : XtraForm
    {
        /// <summary>
        /// Both radio buttons sit in the same group box, so checking one unchecks the other; the
        /// modern format starts checked.
        /// </summary>
        private readonly RadioButton m_rbModern;
        private readonly RadioButton m_rbLegacy;
        private readonly CheckEdit m_chkZip;

        public FormExportWizard() : this("Export", "Exportieren", "Als ZIP-Datei exportieren (sonst in einen Ordner)")
        {
        }

        protected FormExportWizard(string title, string okText, string zipText)
        {
            Text = title;
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(420, 190);
            GroupBox format = new GroupBox { Text = "Format", Location = new Point(12, 10), Size = new Size(396, 80) };
            m_rbModern = new RadioButton { Text = "ECMCommander (Ordner mit Metadaten)", Location = new Point(12, 22), AutoSize = true, Checked = true };
            m_rbLegacy = new RadioButton { Text = "ELO-Altformat (ESW-Dateien)", Location = new Point(12, 48), AutoSize = true };
            format.Controls.Add(m_rbModern);
            format.Controls.Add(m_rbLegacy);
            m_chkZip = new CheckEdit { Text = zipText, Location = new Point(14, 104), AutoSize = true, Checked = true };
            // OK and Cancel carry a DialogResult, so either button closes the modal dialog with
            // that result without a click handler.
            SimpleButton ok = new SimpleButton { Text = okText, DialogResult = DialogResult.OK, Location = new Point(202, 148), Size = new Size(100, 28) };
            SimpleButton cancel = new SimpleButton { Text = "Abbrechen", DialogResult = DialogResult.Cancel, Location = new Point(308, 148), Size = new Size(100, 28) };
            Controls.AddRange(new Control[] { format, m_chkZip, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public ArchiveTransferFormat SelectedFormat
        {
            // Only the legacy button is tested, so any state where it is unchecked maps to the
            // ECMCommander format.
            get { return m_rbLegacy.Checked ? ArchiveTransferFormat.ELOLegacy : ArchiveTransferFormat.ECMCommander; }
        }

        public bool ZipData
        {
            // Starts checked, so ZIP is the default.
            get { return m_chkZip.Checked; }
        }
    }

    /// <summary>
    /// Import into the selected folder: format and whether it reads from a ZIP file or a folder.
    /// </summary>
    public class FormFolderImport : FormExportWizard
    {
        /// <summary>
        /// Only the texts differ; for import, ZipData means reading from a ZIP file.
        /// </summary>
        public FormFolderImport() : base("Import", "Importieren", "Aus einer ZIP-Datei importieren (sonst aus einem Ordner)")
        {
        }
    }
}
