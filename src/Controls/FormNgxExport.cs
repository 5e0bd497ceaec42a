/*
 * Shows a modal export dialog in which the user picks what to export (the selected entries or the
 * current folder view), how to export (into a folder or a ZIP file) and the target path. Callers
 * read ExportSelectedItems, ExportToZip and TargetPath after ShowDialog returns. Switching between
 * folder and ZIP clears the target, and the browse button opens the matching file or folder
 * picker. The OK handler validates the target before the dialog may close.
 */
using DevExpress.XtraEditors;
using ECMCommander.Localization;
using System;
using System.IO;
using System.Windows.Forms;

#nullable disable
namespace ECMCommander.Controls
{
  internal class FormNgxExport : XtraForm
  {
    private readonly RadioButton m_rbSelected;
    private readonly RadioButton m_rbView;
    private readonly RadioButton m_rbFolder;
    private readonly RadioButton m_rbZip;
    private readonly TextEdit m_txtTarget;
    private readonly SimpleButton m_btnBrowse;
    private readonly SimpleButton m_btnOk;
    private readonly SimpleButton m_btnCancel;

    /// <summary>
    /// False when nothing was selected, because that option is then disabled and the view option is
    /// checked instead.
    /// </summary>
    public bool ExportSelectedItems => this.m_rbSelected.Checked;

    public bool ExportToZip => this.m_rbZip.Checked;

    public string TargetPath => this.m_txtTarget.Text;

    public FormNgxExport(int selectedCount, int viewCount)
    {
      this.Text = Translator.T("Export");
      this.Width = 560;
      this.Height = 260;
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.StartPosition = FormStartPosition.CenterParent;
      // These two buttons sit directly on the form and form one exclusive group; the folder and
      // ZIP buttons sit in the group box and form a second, independent group. With selectedCount
      // 0 this option is disabled and unchecked; with 3 it is checked and its label shows 3.
      this.m_rbSelected = new RadioButton()
      {
        Left = 16,
        Top = 18,
        Width = 500,
        Text = string.Format(Translator.T("Ausgewählte Einträge exportieren ({0})"), selectedCount),
        Enabled = selectedCount > 0,
        Checked = selectedCount > 0
      };
      this.m_rbView = new RadioButton()
      {
        Left = 16,
        Top = 44,
        Width = 500,
        Text = string.Format(Translator.T("Aktuelle Ordneransicht exportieren ({0})"), viewCount),
        Checked = selectedCount <= 0
      };
      GroupBox groupBox = new GroupBox()
      {
        Left = 16,
        Top = 76,
        Width = 510,
        Height = 58,
        Text = Translator.T("Exportmodus")
      };
      this.m_rbFolder = new RadioButton()
      {
        Left = 14,
        Top = 24,
        Width = 140,
        Text = Translator.T("In Ordner"),
        Checked = true
      };
      this.m_rbZip = new RadioButton()
      {
        Left = 170,
        Top = 24,
        Width = 140,
        Text = Translator.T("In ZIP-Datei")
      };
      // A path picked for one mode does not fit the other, so any change of mode empties the
      // target field.
      this.m_rbFolder.CheckedChanged += (s, e) => this.UpdateTargetButton();
      this.m_rbZip.CheckedChanged += (s, e) => this.UpdateTargetButton();
      groupBox.Controls.AddRange(new Control[2]
      {
        this.m_rbFolder,
        this.m_rbZip
      });
      Label label = new Label()
      {
        Left = 16,
        Top = 150,
        Width = 80,
        Text = Translator.T("Ziel") + ":"
      };
      this.m_txtTarget = new TextEdit()
      {
        Left = 96,
        Top = 146,
        Width = 386
      };
      this.m_btnBrowse = new SimpleButton()
      {
        Left = 488,
        Top = 144,
        Width = 38,
        Height = 24,
        Text = "..."
      };
      this.m_btnBrowse.Click += (s, e) => this.BrowseTarget();
      SimpleButton simpleButton1 = new SimpleButton();
      simpleButton1.Left = 360;
      simpleButton1.Top = 184;
      simpleButton1.Width = 78;
      simpleButton1.Height = 28;
      simpleButton1.Text = "OK";
      simpleButton1.DialogResult = DialogResult.OK;
      this.m_btnOk = simpleButton1;
      // The Click handler runs before the modal dialog closes, so resetting DialogResult to None
      // when validation fails keeps the dialog open for correction.
      EventHandler eventHandler1 = (s, e) =>
      {
        if (this.ValidateTarget())
          return;
        this.DialogResult = DialogResult.None;
      };
      this.m_btnOk.Click += eventHandler1;
      SimpleButton simpleButton2 = new SimpleButton();
      simpleButton2.Left = 448;
      simpleButton2.Top = 184;
      simpleButton2.Width = 78;
      simpleButton2.Height = 28;
      simpleButton2.Text = Translator.T("Abbrechen");
      simpleButton2.DialogResult = DialogResult.Cancel;
      this.m_btnCancel = simpleButton2;
      this.Controls.AddRange(new Control[8]
      {
        this.m_rbSelected,
        this.m_rbView,
        groupBox,
        label,
        this.m_txtTarget,
        this.m_btnBrowse,
        this.m_btnOk,
        this.m_btnCancel
      });
      this.AcceptButton = this.m_btnOk;
      this.CancelButton = this.m_btnCancel;
      this.UpdateTargetButton();
    }

    private void BrowseTarget()
    {
      // The save dialog suggests a name built from the ngxExport_ prefix and the current local
      // time in yyyyMMddHHmmss form, ending in .zip.
      if (this.m_rbZip.Checked)
      {
        using (SaveFileDialog saveFileDialog = new SaveFileDialog())
        {
          saveFileDialog.Filter = "ZIP (*.zip)|*.zip";
          saveFileDialog.FileName = "ngxExport_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".zip";
          if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
            this.m_txtTarget.Text = saveFileDialog.FileName;
        }
      }
      else
      {
        using (FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog())
        {
          // The folder picker starts at the typed path only when that directory exists; otherwise
          // it keeps its default start location.
          if (Directory.Exists(this.m_txtTarget.Text))
            folderBrowserDialog.SelectedPath = this.m_txtTarget.Text;
          if (folderBrowserDialog.ShowDialog(this) == DialogResult.OK)
            this.m_txtTarget.Text = folderBrowserDialog.SelectedPath;
        }
      }
    }

    private void UpdateTargetButton()
    {
      // The guard keeps a mode change harmless if it fires before the text box has been created.
      if (this.m_txtTarget == null)
        return;
      this.m_txtTarget.Text = string.Empty;
    }

    private bool ValidateTarget()
    {
      // Blank or whitespace-only targets are rejected with a message and false, which keeps the
      // dialog open.
      if (string.IsNullOrWhiteSpace(this.m_txtTarget.Text))
      {
        XtraMessageBox.Show(this, Translator.T("Bitte wählen Sie ein Exportziel aus."), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        return false;
      }
      // In ZIP mode the extension is compared case-insensitively and .zip is appended when
      // missing: out.ZIP stays as is, out becomes out.zip and out.tar becomes out.tar.zip. Folder
      // targets pass without any existence check.
      if (this.m_rbZip.Checked && string.Compare(Path.GetExtension(this.m_txtTarget.Text), ".zip", true) != 0)
        this.m_txtTarget.Text += ".zip";
      return true;
    }
  }
}
