using System;
using System.IO;
using Newtonsoft.Json;

namespace ECMCommander.Configuration
{
    /// <summary>
    /// Ein Ablageziel des Scan-Clients: ein Ordner, in den Postbox-Eintraege verschoben werden.
    /// </summary>
    public class StorageTarget
    {
        public string Caption { get; set; }

        /// <summary>Bilddatei des Buttons, relativ zum Ordner der Konfigurationsdatei.</summary>
        public string Icon { get; set; }

        /// <summary>Zielordner.</summary>
        public string Location { get; set; }
    }

    /// <summary>
    /// Die Konfiguration des Scan-Client-Modus (/scanclient), als JSON, Vorgabe
    /// %APPDATA%\ECMCommander\ScanClient.json.
    /// </summary>
    public class ScanClientConfig
    {
        public static string DefaultFileName
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ECMCommander", "ScanClient.json"); }
        }

        [JsonIgnore]
        public string FileName { get; set; }

        public StorageTarget[] Targets { get; set; } = new StorageTarget[0];

        /// <summary>
        /// Liest die Konfiguration; fehlt die Datei, gibt es keine Ablageziele.
        /// </summary>
        public static ScanClientConfig Load(string fileName = null)
        {
            fileName = Path.GetFullPath(fileName ?? DefaultFileName);
            ScanClientConfig config = File.Exists(fileName)
                ? JsonConvert.DeserializeObject<ScanClientConfig>(File.ReadAllText(fileName))
                : null;
            config = config ?? new ScanClientConfig();
            config.FileName = fileName;
            return config;
        }
    }
}
