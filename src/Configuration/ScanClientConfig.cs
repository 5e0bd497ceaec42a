using System;
using System.IO;
using Newtonsoft.Json;

namespace ECMCommander.Configuration
{
    /// <summary>
    /// A filing target of the scan client: a folder that postbox entries are moved to.
    /// </summary>
    public class StorageTarget
    {
        public string Caption { get; set; }

        /// <summary>Image file of the button, relative to the folder of the configuration file.</summary>
        public string Icon { get; set; }

        /// <summary>Target folder.</summary>
        public string Location { get; set; }
    }

    /// <summary>
    /// The configuration of the scan client mode (/scanclient), as JSON, by default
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
        /// Reads the configuration; when the file is missing, there are no filing targets.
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
