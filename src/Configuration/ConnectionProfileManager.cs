using System;
using System.IO;
using Newtonsoft.Json;

namespace ECMCommander.Configuration
{
    /// <summary>
    /// The saved connection profiles and the last used server, as JSON in
    /// %APPDATA%\ECMCommander\ConnectionProfiles.json.
    /// </summary>
    public class ConnectionProfileManager
    {
        public static string DefaultFileName
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ECMCommander", "ConnectionProfiles.json"); }
        }

        [JsonIgnore]
        public string FileName { get; set; }

        /// <summary>URL of the server of the last successful login.</summary>
        public string LastServerURL { get; set; }

        public ConnectionProfileCollection Profiles { get; set; } = new ConnectionProfileCollection();

        /// <summary>
        /// Reads the profiles from the file; when it is missing, the list is empty.
        /// </summary>
        public static ConnectionProfileManager Load(string fileName = null)
        {
            fileName = fileName ?? DefaultFileName;
            ConnectionProfileManager manager = File.Exists(fileName)
                ? JsonConvert.DeserializeObject<ConnectionProfileManager>(File.ReadAllText(fileName))
                : null;
            manager = manager ?? new ConnectionProfileManager();
            if (manager.Profiles == null)
                manager.Profiles = new ConnectionProfileCollection();
            manager.FileName = fileName;
            return manager;
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FileName));
            File.WriteAllText(FileName, JsonConvert.SerializeObject(this, Formatting.Indented));
        }
    }
}
