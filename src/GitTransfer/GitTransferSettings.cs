using System;
using System.IO;
using Newtonsoft.Json;

namespace ECMCommander.GitTransfer
{
    /// <summary>
    /// The last chosen options of the Git export/import, as JSON in
    /// %APPDATA%\ECMCommander\GitTransferSettings.json.
    /// </summary>
    public class GitTransferSettings
    {
        public static string SettingsFile
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ECMCommander", "GitTransferSettings.json"); }
        }

        public string ExportDirectory { get; set; } = string.Empty;
        public bool DoExport { get; set; } = true;
        public bool DoImport { get; set; }
        public bool PreviewChanges { get; set; } = true;

        /// <summary>Reads the options; when the file is missing, the defaults apply.</summary>
        public static GitTransferSettings Load()
        {
            if (!File.Exists(SettingsFile))
                return new GitTransferSettings();
            return JsonConvert.DeserializeObject<GitTransferSettings>(File.ReadAllText(SettingsFile)) ?? new GitTransferSettings();
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(SettingsFile));
            File.WriteAllText(SettingsFile, JsonConvert.SerializeObject(this, Formatting.Indented));
        }
    }
}
