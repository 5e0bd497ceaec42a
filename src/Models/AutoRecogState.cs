using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ECMCommander.Models
{
    /// <summary>
    /// Die Erkennungsergebnisse je Seite (leer, Barcodes, OCR) eines Dokuments, das aufgeteilt
    /// wird; als JSON neben dem Dokument gespeichert ("&lt;datei&gt;.autorecog.json"), damit ein
    /// erneutes Oeffnen sie nicht wiederholen muss.
    /// </summary>
    public class AutoRecogState
    {
        [JsonPropertyName("pages")]
        public List<AutoRecogPageState> Pages { get; set; } = new List<AutoRecogPageState>();

        public static string GetStateFileName(string sourceFile)
        {
            return sourceFile + ".autorecog.json";
        }

        /// <summary>Der gespeicherte Zustand; null, wenn keiner vorhanden oder lesbar ist.</summary>
        public static AutoRecogState TryLoad(string sourceFile)
        {
            try
            {
                string file = GetStateFileName(sourceFile);
                if (!File.Exists(file))
                    return null;
                AutoRecogState state = JsonSerializer.Deserialize<AutoRecogState>(File.ReadAllText(file));
                if (state != null && state.Pages == null)
                    state.Pages = new List<AutoRecogPageState>();
                return state;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public void Save(string sourceFile)
        {
            File.WriteAllText(GetStateFileName(sourceFile), JsonSerializer.Serialize(this, new JsonSerializerOptions { WriteIndented = true }));
        }

        public static void Delete(string sourceFile)
        {
            string file = GetStateFileName(sourceFile);
            if (File.Exists(file))
                File.Delete(file);
        }
    }
}
