/*
 * Shows a fixed-size modal dialog, built in code, that lists every available field with a check
 * box. A field starts checked when it is already among the current columns. SelectedColumns is
 * filled only by the OK button's Click handler, so after Cancel or closing the window it stays
 * null; callers should read it only when ShowDialog returns OK.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using ECMCommander.Localization;
using System.Collections.Generic;
using System.Windows.Forms;

#nullable disable
namespace ECMCommander.Controls
{
  internal class FormNgxColumnPicker : XtraForm
  {
    private CheckedListBoxControl m_list;
    private SimpleButton m_btnOk;
    private SimpleButton m_btnCancel;

    public List<string> SelectedColumns { get; private set; }

    public FormNgxColumnPicker(List<string> availableFields, List<string> currentColumns)
    {
      this.Text = Translator.T("Anzuzeigende Felder");
      this.Width = 320;
      this.Height = 420;
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.StartPosition = FormStartPosition.CenterParent;
      Label label = new Label()
      {
        Text = Translator.T("Wählen Sie die anzuzeigenden Felder:"),
        Left = 8,
        Top = 8,
        Width = 290,
        AutoSize = false
      };
      this.m_list = new CheckedListBoxControl()
      {
        Left = 8,
        Top = 28,
        Width = 290,
        Height = 300
      };
      // Current columns that are not among the available fields are dropped, and matching uses
      // List<string>.Contains, which is case-sensitive.
      foreach (string availableField in availableFields)
        this.m_list.Items.Add(availableField, currentColumns.Contains(availableField));
      SimpleButton simpleButton1 = new SimpleButton();
      simpleButton1.Text = Translator.T("OK");
      simpleButton1.Left = 148;
      simpleButton1.Top = 340;
      simpleButton1.Width = 70;
      simpleButton1.Height = 28;
      simpleButton1.DialogResult = DialogResult.OK;
      this.m_btnOk = simpleButton1;
      // The result follows the order of availableFields, not the old column order: with fields A,
      // B, C and current columns C, A, keeping both checked yields A, C. Pressing Enter runs this
      // handler too, through AcceptButton.
      this.m_btnOk.Click += (s, e) =>
      {
        this.SelectedColumns = new List<string>();
        for (int index = 0; index < this.m_list.Items.Count; ++index)
        {
          if (this.m_list.GetItemChecked(index))
            this.SelectedColumns.Add(this.m_list.Items[index].Value?.ToString());
        }
        // Removes entries whose item value was null or empty, so the list holds only usable field
        // names.
        this.SelectedColumns.RemoveAll(new System.Predicate<string>(string.IsNullOrEmpty));
      };
      SimpleButton simpleButton2 = new SimpleButton();
      simpleButton2.Text = Translator.T("Abbrechen");
      simpleButton2.Left = 224;
      simpleButton2.Top = 340;
      simpleButton2.Width = 84;
      simpleButton2.Height = 28;
      simpleButton2.DialogResult = DialogResult.Cancel;
      this.m_btnCancel = simpleButton2;
      this.AcceptButton = this.m_btnOk;
      this.CancelButton = this.m_btnCancel;
      this.Controls.AddRange(new Control[4]
      {
        label,
        this.m_list,
        this.m_btnOk,
        this.m_btnCancel
      });
    }
  }
}
