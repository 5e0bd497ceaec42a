using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ECMCommander.Models
{
    /// <summary>
    /// The recognition results per page (blank, barcodes, OCR) of a document being
    /// split; saved as JSON beside the document ("&lt;file&gt;.autorecog.json") so that
    /// opening it again need not repeat them.
    /// </summary>
    public class AutoRecogState
    {
        [JsonPropertyName("pages")]
        public List<AutoRecogPageState> Pages { get; set; } = new List<AutoRecogPageState>();

        public static string GetStateFileName(string sourceFile)
        {
            return sourceFile + ".autorecog.json";
        }

        /// <summary>The saved state; null when there is none or it is not readable.</summary>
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
