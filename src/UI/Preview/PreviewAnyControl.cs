using System.Windows.Forms;

namespace ECMCommander.UI.Preview
{
    /// <summary>
    /// Vorschau fuer Dateien ohne eigene Anzeige: Name, Art und Groesse, Oeffnen mit dem zugeordneten Programm.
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
    /// Vorschau ueber einen Vorschau-Handler des Systems; wo es keinen gibt (Mono), werden die
    /// Dateiangaben gezeigt und die Datei auf Wunsch extern geoeffnet.
    /// </summary>
    public class PreviewHandlerControl : PreviewAnyControl
    {
        protected override string Hint
        {
            get { return "Kein Vorschau-Handler verfügbar; die Datei wird mit dem zugeordneten Programm geöffnet."; }
        }
    }

    /// <summary>
    /// Audio- und Videodateien: abgespielt vom zugeordneten Programm.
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
