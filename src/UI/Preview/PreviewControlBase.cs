/*
 * Defines the shared load and unload contract of the preview controls, together with a panel for
 * files that only an external program can show. Assigning FileName a path calls the subclass's
 * LoadFile, while an empty value or Unload clears the name and calls UnloadFile. ExternalFilePanel
 * shows the name, type and size of a file and opens it through OpenExternal.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace ECMCommander.UI.Preview
{
    /// <summary>
    /// Common base of the previews: FileName loads the file (empty = show nothing),
    /// Unload releases it.
    /// </summary>
    public abstract class PreviewControlBase : XtraUserControl, IPreviewControl
    {
        private string m_fileName = string.Empty;

        [DefaultValue("")]
        public string FileName
        {
            get { return m_fileName; }
            set
            {
                // Null and empty are treated alike and never reach LoadFile.
                if (string.IsNullOrEmpty(value))
                {
                    Unload();
                    return;
                }
                // The name is stored before loading, and assigning the same path again loads it
                // again.
                m_fileName = value;
                LoadFile(value);
            }
        }

        public void Unload()
        {
            m_fileName = string.Empty;
            UnloadFile();
        }

        protected abstract void LoadFile(string fileName);

        protected abstract void UnloadFile();

        /// <summary>Opens the file with the program the system associates with it.</summary>
        public static void OpenExternal(string fileName)
        {
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
                return;
            try
            {
                // UseShellExecute is what makes the system pick the associated program; without it
                // the path would be started as an executable.
                Process.Start(new ProcessStartInfo(fileName) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                // Errors are shown to the user rather than thrown, so callers need no handling.
                XtraMessageBox.Show("Die Datei konnte nicht geöffnet werden: " + ex.Message, "PROBLEM", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }

    /// <summary>
    /// Shows name, type and size of a file that an external program has to display, and
    /// opens it at the push of a button.
    /// </summary>
    public class ExternalFilePanel : Panel
    {
        private readonly Label m_lblName;
        private readonly Label m_lblInfo;
        private readonly SimpleButton m_btnOpen;
        private string m_fileName;

        public ExternalFilePanel()
        {
            BackColor = SystemColors.Window;
            m_lblName = new Label { AutoSize = false, Dock = DockStyle.Top, Height = 32, Font = new Font(Font.FontFamily, 12f, FontStyle.Bold), Padding = new Padding(12, 8, 12, 0) };
            m_lblInfo = new Label { AutoSize = false, Dock = DockStyle.Top, Height = 60, Padding = new Padding(12, 4, 12, 0) };
            m_btnOpen = new SimpleButton { Text = "Öffnen", Width = 140, Height = 28, Left = 12, Top = 100 };
            // The button reads the field at click time, so after Clear the null name makes
            // OpenExternal return without action.
            m_btnOpen.Click += (s, e) => PreviewControlBase.OpenExternal(m_fileName);
            Controls.Add(m_btnOpen);
            Controls.Add(m_lblInfo);
            // Top-docked controls stack in reverse order of adding, so the name ends up on top
            // with the info below it. The button sits at a fixed top of 100, below the 32 + 60
            // pixels of the two labels.
            Controls.Add(m_lblName);
        }

        /// <summary>Caption of the button (e.g. "Abspielen").</summary>
        public string OpenCaption
        {
            get { return m_btnOpen.Text; }
            set { m_btnOpen.Text = value; }
        }

        public void ShowFile(string fileName, string hint)
        {
            m_fileName = fileName;
            m_lblName.Text = Path.GetFileName(fileName);
            FileInfo fi = new FileInfo(fileName);
            // A file of at least 1 MiB is shown in MB with one decimal (3,670,016 bytes gives 3.5
            // MB). A smaller file is shown as whole KB with a minimum of 1 (500 bytes gives 1 KB,
            // 5000 gives 4 KB). A missing file is shown as "-".
            string size = fi.Exists ? (fi.Length >= 1024 * 1024 ? (fi.Length / (1024.0 * 1024.0)).ToString("0.0") + " MB" : Math.Max(1, fi.Length / 1024) + " KB") : "-";
            // The extension is shown without its dot and in upper case, e.g. ".pdf" becomes "PDF".
            m_lblInfo.Text = "Typ: " + fi.Extension.TrimStart('.').ToUpperInvariant() + "    Größe: " + size + "\r\n" + (hint ?? string.Empty);
            // The open button is enabled only if the file exists.
            m_btnOpen.Enabled = fi.Exists;
        }

        public void Clear()
        {
            m_fileName = null;
            m_lblName.Text = string.Empty;
            m_lblInfo.Text = string.Empty;
            m_btnOpen.Enabled = false;
        }
    }
}
