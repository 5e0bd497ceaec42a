using System.Windows.Forms;

namespace ECMCommander.UI.Preview
{
    /// <summary>
    /// Preview for files without a display of their own: name, type and size, opening with the associated program.
    /// </summary>
    public class PreviewAnyControl : PreviewControlBase
    {
        protected readonly ExternalFilePanel m_panel;

        public PreviewAnyControl()
        {
            m_panel = new ExternalFilePanel { Dock = DockStyle.Fill };
            Controls.Add(m_panel);
        }

        protected virtual string Hint
        {
            get { return "Für diesen Dateityp gibt es keine eingebaute Vorschau."; }
        }

        protected override void LoadFile(string fileName)
        {
            m_panel.ShowFile(fileName, Hint);
        }

        protected override void UnloadFile()
        {
            m_panel.Clear();
        }
    }

    /// <summary>
    /// Preview through a preview handler of the system; where there is none (Mono), the
    /// file details are shown and the file is opened externally on request.
    /// </summary>
    public class PreviewHandlerControl : PreviewAnyControl
    {
        protected override string Hint
        {
            get { return "Kein Vorschau-Handler verfügbar; die Datei wird mit dem zugeordneten Programm geöffnet."; }
        }
    }

    /// <summary>
    /// Audio and video files: played by the associated program.
    /// </summary>
    public class PreviewVideoControl : PreviewAnyControl
    {
        public PreviewVideoControl()
        {
            m_panel.OpenCaption = "Abspielen";
        }

        protected override string Hint
        {
            get { return "Audio/Video wird mit dem zugeordneten Wiedergabeprogramm abgespielt."; }
        }
    }
}
