/*
 * Holds general commands for the commander form; printing takes the file currently shown in the
 * viewer from ELOComServerStack and hands it to PrintDocumentHelper.
 */
using DevExpress.XtraEditors;
using ECMCommander.ComServer;
using ECMCommander.Forms;
using System;
using System.Windows.Forms;

#nullable disable
namespace ECMCommander.Commands
{
  public class CommonCommands
  {
    private FormCommander m_commander = null;

    public CommonCommands(FormCommander parentCommander) => this.m_commander = parentCommander;

    public void PrintCurrentDocument()
    {
      try
      {
        string activeViewerFile = ELOComServerStack.ActiveViewerFile;
        PrintDocumentHelper.PrintDocument(activeViewerFile, true);
      }
      catch (Exception ex)
      {
        // Any failure, including one while reading the viewer file, is shown to the user instead
        // of reaching the caller.
        XtraMessageBox.Show("Fehler beim Drucken des Dokuments: " + ex.Message, "PROBLEM", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
      }
    }
  }
}
