using System;
using System.Collections.Generic;
using System.Linq;

namespace ECMCommander.GitTransfer
{
    /// <summary>
    /// Maps repository short names to file and folder names that are valid on Windows and Linux,
    /// and finds the repository entry again for a name on disk.
    /// </summary>
    public static class NameSanitizer
    {
        private const string InvalidChars = "<>:\"/\\|?*";

        /// <summary>
        /// The result of the reverse mapping: no, exactly one or several matching entries.
        /// </summary>
        public class ReverseMatch<T> where T : class
        {
            public ReverseMatch(T match, bool isAmbiguous)
            {
                Match = match;
                IsAmbiguous = isAmbiguous;
            }

            /// <summary>The one matching entry; null when none or several match.</summary>
            public T Match { get; private set; }
            public bool IsAmbiguous { get; private set; }
            public bool HasMatch { get { return Match != null; } }
        }

        /// <summary>
        /// Replaces characters not allowed in file names and control characters with '_' and removes
        /// trailing dots and spaces; an empty name becomes "_".
        /// </summary>
        public static string Sanitize(string name)
        {
            char[] chars = (name ?? string.Empty).Select(c => c < 32 || InvalidChars.IndexOf(c) >= 0 ? '_' : c).ToArray();
            string result = new string(chars).TrimEnd('.', ' ');
            return result.Length == 0 ? "_" : result;
        }

        /// <summary>File name of a document: sanitized short name plus extension (given with or without the dot).</summary>
        public static string DocumentFileName(string shortName, string extension)
        {
            string ext = (extension ?? string.Empty).TrimStart('.');
            return ext.Length == 0 ? Sanitize(shortName) : Sanitize(shortName) + "." + ext;
        }

        /// <summary>
        /// Finds among the candidates the entry whose file name (sanitized name and extension)
        /// matches the name on disk, ignoring case; the whole file name is compared, since a
        /// name with a dot and no extension is split differently on disk.
        /// If several match, the one whose unsanitized name is equal wins; otherwise the
        /// result is ambiguous.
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
