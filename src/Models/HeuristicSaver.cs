using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using ECMCommander.Configuration;

namespace ECMCommander.Models
{
    /// <summary>
    /// Speichert die Schritte einer manuellen Aufteilung als Heuristik: je Lauf ein Ordner unter
    /// %APPDATA%\ECMCommander\Heuristics mit einer Kopie des Quelldokuments (source.pdf) und der
    /// Beschreibung (heuristic.json, HeuristicDescriptor).
    /// </summary>
    public static class HeuristicSaver
    {
        public static string HeuristicsDirectory
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ECMCommander", "Heuristics"); }
        }

        /// <param name="sourceFile">Das aufgeteilte Dokument (sein Name kommt in die Beschreibung).</param>
        /// <param name="sourceCopy">Die Kopie, aus der aufgeteilt wurde; sie wird in den Ordner kopiert.</param>
        /// <returns>Der angelegte Ordner; null, wenn der Modus Disabled ist.</returns>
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
