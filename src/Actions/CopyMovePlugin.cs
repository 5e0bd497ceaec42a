/*
 * Moves a source file into a fixed target folder. It creates the folder if needed, copies the file
 * under a free name, then calls Delete on the source and reports the action as handled.
 */
using ECMCommander.Interfaces;
using System.IO;

namespace ECMCommander.Actions
{
  public class CopyMovePlugin : IAutoStoragePlugin
  {
    string m_targetPath = null;

    public CopyMovePlugin(string targetPath)
    {
      m_targetPath = targetPath;
    }

    public bool OnStorage(IAutoStorageAction action)
    {
      if (!Directory.Exists(m_targetPath))
      {
        Directory.CreateDirectory(m_targetPath);
      }

      string dest = Path.Combine(m_targetPath, Path.GetFileName(action.Source.FileName));
      string baseName = Path.GetFileNameWithoutExtension(dest);
      string extension = Path.GetExtension(dest);
      int copy = 1;
      // For report.pdf when that name is taken, it tries report001.pdf, then report002.pdf, and so
      // on; the "000" format is only a minimum width, so copy 1000 gives report1000.pdf.
      while (File.Exists(dest))
      {
        dest = Path.Combine(m_targetPath, baseName + copy.ToString("000") + extension);
        copy++;
      }

      File.Copy(action.Source.FileName, dest);
      action.Source.Delete();

      return true;
    }
  }
}
