using System;
using System.Collections.Generic;
using System.Linq;

namespace ECMCommander.GitTransfer
{
    /// <summary>
    /// Bildet Repository-Kurznamen auf Datei- und Ordnernamen ab, die unter Windows und Linux
    /// gueltig sind, und findet zu einem Namen auf der Platte den Repository-Eintrag wieder.
    /// </summary>
    public static class NameSanitizer
    {
        private const string InvalidChars = "<>:\"/\\|?*";

        /// <summary>
        /// Das Ergebnis der Rueckzuordnung: kein, genau ein oder mehrere passende Eintraege.
        /// </summary>
        public class ReverseMatch<T> where T : class
        {
            public ReverseMatch(T match, bool isAmbiguous)
            {
                Match = match;
                IsAmbiguous = isAmbiguous;
            }

            /// <summary>Der eindeutig passende Eintrag; null, wenn keiner oder mehrere passen.</summary>
            public T Match { get; private set; }
            public bool IsAmbiguous { get; private set; }
            public bool HasMatch { get { return Match != null; } }
        }

        /// <summary>
        /// Ersetzt in Dateinamen unzulaessige Zeichen und Steuerzeichen durch '_' und entfernt
        /// Punkte und Leerzeichen am Ende; ein leerer Name wird "_".
        /// </summary>
        public static string Sanitize(string name)
        {
            char[] chars = (name ?? string.Empty).Select(c => c < 32 || InvalidChars.IndexOf(c) >= 0 ? '_' : c).ToArray();
            string result = new string(chars).TrimEnd('.', ' ');
            return result.Length == 0 ? "_" : result;
        }

        /// <summary>Dateiname eines Dokuments: bereinigter Kurzname plus Endung (ohne Punkt angegeben oder mit).</summary>
        public static string DocumentFileName(string shortName, string extension)
        {
            string ext = (extension ?? string.Empty).TrimStart('.');
            return ext.Length == 0 ? Sanitize(shortName) : Sanitize(shortName) + "." + ext;
        }

        /// <summary>
        /// Sucht unter den Kandidaten den Eintrag, dessen Dateiname (bereinigter Name und Endung)
        /// dem Namen auf der Platte entspricht, ohne Gross-/Kleinschreibung; verglichen wird der
        /// ganze Dateiname, da ein Name mit Punkt ohne Endung auf der Platte anders geteilt wird.
        /// Passen mehrere, gewinnt der eine, dessen Name unbereinigt gleich ist; sonst ist das
        /// Ergebnis mehrdeutig.
        /// </summary>
        public static ReverseMatch<T> ResolveExisting<T>(string diskName, string diskExtension, IEnumerable<T> candidates, Func<T, string> nameOf, Func<T, string> extensionOf) where T : class
        {
            string ext = (diskExtension ?? string.Empty).TrimStart('.');
            string diskFileName = ext.Length == 0 ? diskName : diskName + "." + ext;
            List<T> matches = candidates.Where(c =>
                string.Equals(DocumentFileName(nameOf(c), extensionOf(c)), diskFileName, StringComparison.OrdinalIgnoreCase)).ToList();
            if (matches.Count > 1)
            {
                List<T> exact = matches.Where(c => string.Equals(nameOf(c), diskName, StringComparison.Ordinal)).ToList();
                if (exact.Count == 1)
                    return new ReverseMatch<T>(exact[0], false);
                return new ReverseMatch<T>(null, true);
            }
            return new ReverseMatch<T>(matches.FirstOrDefault(), false);
        }
    }
}
