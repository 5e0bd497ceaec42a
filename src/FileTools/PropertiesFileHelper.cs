/*
 * Reads and writes key/value files in the .properties format in ISO-8859-1. Load skips blank and
 * comment lines, joins continuation lines, splits each entry at its first unescaped separator and
 * unescapes key and value. Save escapes every key and value so that Load returns them unchanged,
 * and rewrites the whole file in the order given. DetectLanguage takes a language code only from
 * the file name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace ECMCommander.FileTools
{
    /// <summary>
    /// Reads and writes Java .properties files (ISO-8859-1, other characters as \uXXXX,
    /// comments with # or !, continuation lines with \ at the end).
    /// </summary>
    public static class PropertiesFileHelper
    {
        private static readonly Encoding m_latin1 = Encoding.GetEncoding("ISO-8859-1");

        /// <summary>
        /// Language from the file name: "texte_de.properties" and "texte_de_AT.properties" give
        /// "de" and "de_AT", a name without a language part "default".
        /// </summary>
        public static string DetectLanguage(string fileName)
        {
            // "texte_de_AT" splits into ["texte", "de", "AT"], which passes the three-part test
            // and gives "de_AT"; "texte_de" gives "de". The country part is only checked for
            // length.
            string[] parts = Path.GetFileNameWithoutExtension(fileName).Split('_');
            if (parts.Length >= 3 && isLanguage(parts[parts.Length - 2]) && parts[parts.Length - 1].Length == 2)
                return parts[parts.Length - 2] + "_" + parts[parts.Length - 1];
            if (parts.Length >= 2 && isLanguage(parts[parts.Length - 1]))
                return parts[parts.Length - 1];
            return "default";
        }

        private static bool isLanguage(string part)
        {
            // Exactly two lowercase letters, so "EN" or "eng" do not count as a language.
            return part.Length == 2 && char.IsLetter(part[0]) && char.IsLetter(part[1]) && part == part.ToLowerInvariant();
        }

        /// <summary>The entries in file order.</summary>
        public static List<KeyValuePair<string, string>> Load(string fileName)
        {
            List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();
            string[] lines = File.ReadAllLines(fileName, m_latin1);
            for (int i = 0; i < lines.Length; i++)
            {
                // Leading whitespace is removed first, so indented comments are skipped as well.
                string line = lines[i].TrimStart();
                if (line.Length == 0 || line[0] == '#' || line[0] == '!')
                    continue;
                // Append continuation lines (odd number of \ at the end)
                while (endsWithContinuation(line) && i + 1 < lines.Length)
                    line = line.Substring(0, line.Length - 1) + lines[++i].TrimStart();

                // The separator is the first unescaped '=', ':', space or tab: "a\=b=c" gives the
                // key "a\=b", which unescape turns into "a=b", and the value "c".
                int sep = findSeparator(line);
                string key = sep < 0 ? line : line.Substring(0, sep);
                string value = string.Empty;
                if (sep >= 0)
                {
                    int start = sep + 1;
                    // Whitespace around the separator is not part of the value
                    while (start < line.Length && (line[start] == ' ' || line[start] == '\t'))
                        start++;
                    // For "key = value" the separator is the space; the spaces, the single '=' and
                    // the next spaces are skipped, which leaves "value". After a real '=' or ':' a
                    // second one stays in the value: "k=:x" gives ":x".
                    if (char.IsWhiteSpace(line[sep]) && start < line.Length && (line[start] == '=' || line[start] == ':'))
                        start++;
                    while (start < line.Length && (line[start] == ' ' || line[start] == '\t'))
                        start++;
                    value = line.Substring(start);
                }
                // A line without a separator becomes a key with an empty value.
                pairs.Add(new KeyValuePair<string, string>(unescape(key), unescape(value)));
            }
            return pairs;
        }

        /// <summary>Writes the entries in this order (the file is replaced).</summary>
        public static void Save(string fileName, IEnumerable<KeyValuePair<string, string>> pairs)
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> pair in pairs)
                sb.Append(escape(pair.Key, true)).Append('=').Append(escape(pair.Value, false)).Append('\n');
            // The file is replaced and keeps no comments; every line ends in "\n". escape leaves
            // only characters from 0x20 to 0x7e, so the Latin-1 encoding loses nothing.
            File.WriteAllText(fileName, sb.ToString(), m_latin1);
        }

        private static bool endsWithContinuation(string line)
        {
            int count = 0;
            // Counts the trailing backslashes: two ("a\\") are one escaped backslash and do not
            // continue the line, while three do.
            for (int i = line.Length - 1; i >= 0 && line[i] == '\\'; i--)
                count++;
            return count % 2 == 1;
        }

        private static int findSeparator(string line)
        {
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                // Skips the character after a backslash, so an escaped '=', ':' or space does not
                // end the key.
                if (c == '\\')
                    i++;
                else if (c == '=' || c == ':' || c == ' ' || c == '\t')
                    return i;
            }
            return -1;
        }

        private static string unescape(string text)
        {
            StringBuilder sb = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                // A backslash as the last character is kept as it is.
                if (c != '\\' || i + 1 == text.Length)
                {
                    sb.Append(c);
                    continue;
                }
                c = text[++i];
                switch (c)
                {
                    case 't': sb.Append('\t'); break;
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u':
                        if (i + 4 < text.Length)
                        {
                            sb.Append((char)int.Parse(text.Substring(i + 1, 4), NumberStyles.HexNumber));
                            i += 4;
                        }
                        break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }

        private static string escape(string text, bool isKey)
        {
            StringBuilder sb = new StringBuilder();
            // A null text is written as an empty string.
            for (int i = 0; i < (text ?? string.Empty).Length; i++)
            {
                char c = text[i];
                switch (c)
                {
                    case '\\': sb.Append("\\\\"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\f': sb.Append("\\f"); break;
                    case '=':
                    case ':':
                    case '#':
                    case '!':
                        // In keys, '=' and ':' would end the key, and '#' or '!' at the start
                        // would turn the line into a comment, so they are escaped. In values only
                        // a leading '#' or '!' is escaped; '=' and ':' need no escape, because
                        // Load takes the rest of the line after the first separator.
                        if (isKey || (i == 0 && (c == '#' || c == '!')))
                            sb.Append('\\');
                        sb.Append(c);
                        break;
                    case ' ':
                        // Spaces in the key and at the start of the value are kept
                        if (isKey || i == 0)
                            sb.Append('\\');
                        sb.Append(c);
                        break;
                    default:
                        if (c < 0x20 || c > 0x7e)
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }
    }
}
