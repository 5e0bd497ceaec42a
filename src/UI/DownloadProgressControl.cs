using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using ECMCommander.Interfaces;

namespace ECMCommander.UI
{
    /// <summary>
    /// Shows the progress of a download from the repository (name, amount loaded,
    /// cancel). Without room in a window it appears in a small window of its own.
    /// </summary>
    public class DownloadProgressControl : XtraUserControl
    {
        private readonly Label m_lblText;
        private readonly ProgressBar m_progress;
        private readonly SimpleButton m_btnCancel;

        public DownloadProgressControl()
        {
            BackColor = SystemColors.Window;
            m_lblText = new Label { Dock = DockStyle.Top, Height = 40, Padding = new Padding(8, 8, 8, 0) };
            m_progress = new ProgressBar { Dock = DockStyle.Top, Height = 18, Style = ProgressBarStyle.Marquee, MarqueeAnimationSpeed = 30 };
            m_btnCancel = new SimpleButton { Text = "Abbrechen", Size = new Size(100, 26), Anchor = AnchorStyles.Top };
            m_btnCancel.Click += (s, e) => Cancel = true;
            Panel buttons = new Panel { Dock = DockStyle.Top, Height = 40 };
            m_btnCancel.Location = new Point(8, 8);
            buttons.Controls.Add(m_btnCancel);
            Controls.Add(buttons);
            Controls.Add(m_progress);
            Controls.Add(m_lblText);
        }

        /// <summary>The user cancelled; the download then returns no file.</summary>
        [DefaultValue(false)]
        public bool Cancel { get; set; }

        /// <summary>
        /// Downloads the file of an entry ("!id" for a specific document version) to fileName
        /// (the document's extension is appended) and shows the progress meanwhile. After a
        /// cancel the file is discarded and fileName is cleared.
        /// </summary>
        public void VisualizedDownloadDocument(string objId, ref string fileName)
        {
            Cancel = false;
            Form host = null;
            if (Parent == null)
            {
                host = new Form { Text = "Download", FormBorderStyle = FormBorderStyle.FixedToolWindow, StartPosition = FormStartPosition.CenterScreen, ClientSize = new Size(360, 100), ShowInTaskbar = false, TopMost = true };
                Dock = DockStyle.Fill;
                host.Controls.Add(this);
                host.Show();
            }
            else
            {
                Visible = true;
                BringToFront();
            }

            string target = fileName;
            string baseName = Path.GetFileName(fileName);
            string folder = Path.GetDirectoryName(Path.GetFullPath(fileName));
            Exception error = null;
            Task download = Task.Run(() =>
            {
                try
                {
                    AppEngine.IXWrapperInterface.DownloadDocument(objId, ref target);
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            });
            try
            {
                while (!download.IsCompleted)
                {
                    // the size of the file being written shows the progress
                    long size = Directory.Exists(folder) ? new DirectoryInfo(folder).GetFiles(baseName + "*").Select(f => f.Length).DefaultIfEmpty(0).Max() : 0;
                    m_lblText.Text = "Lade " + objId + " ...  " + (size / 1024) + " KB" + (Cancel ? "  (wird abgebrochen)" : string.Empty);
                    Application.DoEvents();
                    Thread.Sleep(40);
                }
            }
            finally
            {
                if (host != null)
                {
                    host.Controls.Remove(this);
                    host.Close();
                    host.Dispose();
                }
                else
                    Visible = false;
            }
            if (error != null)
                throw error;
            if (Cancel)
            {
                if (File.Exists(target))
                    File.Delete(target);
                fileName = string.Empty;
                return;
            }
            fileName = target;
        }
    }
}
