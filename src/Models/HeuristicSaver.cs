using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using ECMCommander.Configuration;

namespace ECMCommander.Models
{
    /// <summary>
    /// Saves the steps of a manual split as a heuristic: per run a folder below
    /// %APPDATA%\ECMCommander\Heuristics with a copy of the source document (source.pdf) and the
    /// description (heuristic.json, HeuristicDescriptor).
    /// </summary>
    public static class HeuristicSaver
    {
        public static string HeuristicsDirectory
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ECMCommander", "Heuristics"); }
        }

        /// <param name="sourceFile">The split document (its name goes into the description).</param>
        /// <param name="sourceCopy">The copy that was split; it is copied into the folder.</param>
        /// <returns>The created folder; null when the mode is Disabled.</returns>
        public static string Save(string sourceFile, string sourceCopy, List<AutoRecogPageState> pages, List<HeuristicSplitGroup> splits, HeuristicMode mode)
        {
            if (mode == HeuristicMode.Disabled)
                return null;

            string dir = Path.Combine(HeuristicsDirectory, DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + "_" + Path.GetFileNameWithoutExtension(sourceFile));
            Directory.CreateDirectory(dir);
            File.Copy(sourceCopy, Path.Combine(dir, "source" + Path.GetExtension(sourceFile)), true);

            HeuristicDescriptor descriptor = new HeuristicDescriptor
            {
                SavedAt = DateTime.Now,
                SourceFileName = Path.GetFileName(sourceFile),
                MachineName = Environment.MachineName,
                Pages = pages,
                Splits = splits
            };
            File.WriteAllText(Path.Combine(dir, "heuristic.json"), JsonSerializer.Serialize(descriptor, new JsonSerializerOptions { WriteIndented = true }));
            return dir;
        }
    }
}
