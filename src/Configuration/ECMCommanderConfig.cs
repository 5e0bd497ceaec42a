using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace ECMCommander.Configuration
{
    /// <summary>
    /// Art eines KI-Endpunkts.
    /// </summary>
    public enum AIEndpointType
    {
        /// <summary>Ein Inferenz-Server (Verschlagwortung, Aufteilen, Lernen).</summary>
        Local
    }

    /// <summary>
    /// Ein konfigurierter KI-Endpunkt.
    /// </summary>
    public class AIEndpoint
    {
        public string Caption { get; set; }
        public AIEndpointType Type { get; set; } = AIEndpointType.Local;
        public string AIEndpointURL { get; set; }
        public bool Enabled { get; set; } = true;
    }

    /// <summary>
    /// Ob beim Aufteilen die Schritte des Benutzers als Heuristik gespeichert werden.
    /// </summary>
    public enum HeuristicMode
    {
        Disabled,
        /// <summary>Nur auf Entwicklungsrechnern (siehe DevComputerChecker).</summary>
        DevComputerOnly,
        Enabled
    }

    /// <summary>
    /// Die Einstellungen des Programms, als JSON in %APPDATA%\ECMCommander\ECMCommanderConfig.json.
    /// </summary>
    public class ECMCommanderConfig
    {
        public static string DefaultFileName
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ECMCommander", "ECMCommanderConfig.json"); }
        }

        [JsonIgnore]
        public string FileName { get; set; }

        /// <summary>Sprache der Oberflaeche (de/en/fr/cs/es/sk).</summary>
        public string Language { get; set; } = "de";

        /// <summary>Zuletzt gewaehlte Mehrfachanmeldung.</summary>
        public bool MultiMode { get; set; }

        public string SkinName { get; set; }

        public Size MainWindowSize { get; set; } = Size.Empty;

        public FormWindowState MainWindowState { get; set; } = FormWindowState.Normal;

        /// <summary>Breite der linken Leiste; -1 = Vorgabe des Fensters.</summary>
        public int MainSplitterPosition { get; set; } = -1;

        /// <summary>Port der REST-Schnittstelle auf 127.0.0.1; 0 = Vorgabe.</summary>
        public int RestPort { get; set; }

        /// <summary>Basis-URL des Inferenz-Servers (KI-Verschlagwortung, Aufteilen).</summary>
        public string InferenceBaseUrl { get; set; } = "http://127.0.0.1:8765";

        public List<AIEndpoint> AIEndPoints { get; set; } = new List<AIEndpoint>();

        public HeuristicMode HeuristicMode { get; set; } = HeuristicMode.Disabled;

        /// <summary>Der Scanner: Ordner, dessen Bilddateien ein Scan liefert (Scanner-Stand-in).</summary>
        public string ScanSourceFolder { get; set; }

        /// <summary>Anzahl der eingeschalteten Endpunkte mit URL.</summary>
        public int ValidAIEndPointsCount()
        {
            return AIEndPoints == null ? 0 : AIEndPoints.Count(e => e != null && e.Enabled && !string.IsNullOrWhiteSpace(e.AIEndpointURL));
        }

        /// <summary>
        /// Liest die Einstellungen; fehlt die Datei, gelten die Vorgaben.
        /// </summary>
        public static ECMCommanderConfig Load(string fileName = null)
        {
            fileName = fileName ?? DefaultFileName;
            ECMCommanderConfig config = File.Exists(fileName)
                ? JsonConvert.DeserializeObject<ECMCommanderConfig>(File.ReadAllText(fileName))
                : null;
            config = config ?? new ECMCommanderConfig();
            if (config.AIEndPoints == null)
                config.AIEndPoints = new List<AIEndpoint>();
            config.FileName = fileName;
            return config;
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FileName));
            File.WriteAllText(FileName, JsonConvert.SerializeObject(this, Formatting.Indented));
        }
    }

    /// <summary>
    /// Erkennt Entwicklungsrechner: die Umgebungsvariable ECMCOMMANDER_DEVCOMPUTER ist "1".
    /// </summary>
    public static class DevComputerChecker
    {
        public static bool IsDevComputer()
        {
            return Environment.GetEnvironmentVariable("ECMCOMMANDER_DEVCOMPUTER") == "1";
        }

        /// <summary>
        /// Der wirksame Heuristik-Modus: DevComputerOnly gilt nur auf Entwicklungsrechnern.
        /// </summary>
        public static HeuristicMode EffectiveHeuristicMode(HeuristicMode configured)
        {
            if (configured == HeuristicMode.DevComputerOnly)
                return IsDevComputer() ? HeuristicMode.Enabled : HeuristicMode.Disabled;
            return configured;
        }
    }
}
