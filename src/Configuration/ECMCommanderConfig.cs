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
    /// Kind of an AI endpoint.
    /// </summary>
    public enum AIEndpointType
    {
        /// <summary>An inference server (keywording, splitting, learning).</summary>
        Local
    }

    /// <summary>
    /// A configured AI endpoint.
    /// </summary>
    public class AIEndpoint
    {
        public string Caption { get; set; }
        public AIEndpointType Type { get; set; } = AIEndpointType.Local;
        public string AIEndpointURL { get; set; }
        public bool Enabled { get; set; } = true;
    }

    /// <summary>
    /// Whether the user's steps are saved as a heuristic when splitting.
    /// </summary>
    public enum HeuristicMode
    {
        Disabled,
        /// <summary>Only on development machines (see DevComputerChecker).</summary>
        DevComputerOnly,
        Enabled
    }

    /// <summary>
    /// The program's settings, as JSON in %APPDATA%\ECMCommander\ECMCommanderConfig.json.
    /// </summary>
    public class ECMCommanderConfig
    {
        public static string DefaultFileName
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ECMCommander", "ECMCommanderConfig.json"); }
        }

        [JsonIgnore]
        public string FileName { get; set; }

        /// <summary>Language of the user interface (de/en/fr/cs/es/sk).</summary>
        public string Language { get; set; } = "de";

        /// <summary>Last chosen multiple login.</summary>
        public bool MultiMode { get; set; }

        public string SkinName { get; set; }

        public Size MainWindowSize { get; set; } = Size.Empty;

        public FormWindowState MainWindowState { get; set; } = FormWindowState.Normal;

        /// <summary>Width of the left bar; -1 = the window's default.</summary>
        public int MainSplitterPosition { get; set; } = -1;

        /// <summary>Port of the REST interface on 127.0.0.1; 0 = default.</summary>
        public int RestPort { get; set; }

        /// <summary>Base URL of the inference server (AI keywording, splitting).</summary>
        public string InferenceBaseUrl { get; set; } = "http://127.0.0.1:8765";

        public List<AIEndpoint> AIEndPoints { get; set; } = new List<AIEndpoint>();

        public HeuristicMode HeuristicMode { get; set; } = HeuristicMode.Disabled;

        /// <summary>The scanner: folder whose image files a scan delivers (scanner stand-in).</summary>
        public string ScanSourceFolder { get; set; }

        /// <summary>Number of enabled endpoints with a URL.</summary>
        public int ValidAIEndPointsCount()
        {
            return AIEndPoints == null ? 0 : AIEndPoints.Count(e => e != null && e.Enabled && !string.IsNullOrWhiteSpace(e.AIEndpointURL));
        }

        /// <summary>
        /// Reads the settings; when the file is missing, the defaults apply.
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
    /// Detects development machines: the environment variable ECMCOMMANDER_DEVCOMPUTER is "1".
    /// </summary>
    public static class DevComputerChecker
    {
        public static bool IsDevComputer()
        {
            return Environment.GetEnvironmentVariable("ECMCOMMANDER_DEVCOMPUTER") == "1";
        }

        /// <summary>
        /// The effective heuristic mode: DevComputerOnly applies only on development machines.
        /// </summary>
        public static HeuristicMode EffectiveHeuristicMode(HeuristicMode configured)
        {
            if (configured == HeuristicMode.DevComputerOnly)
                return IsDevComputer() ? HeuristicMode.Enabled : HeuristicMode.Disabled;
            return configured;
        }
    }
}
