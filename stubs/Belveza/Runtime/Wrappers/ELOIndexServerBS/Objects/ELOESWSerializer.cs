// Stand-in for the index data file serializer of the repository wrapper
// (Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELOESWSerializer): writes and reads the index
// data of a node as an INI-style text file ([GENERAL] fields, [KEYS] index lines).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    public class ELOESWSerializer
    {
        private const string DateFormat = "dd.MM.yyyy HH:mm:ss";
        private readonly string m_extension;

        public ELOESWSerializer(IELOIXWrapper wrapper) : this(wrapper, null)
        {
        }

        /// <summary>With an extension, Save writes to the given path with that extension.</summary>
        public ELOESWSerializer(IELOIXWrapper wrapper, string extension)
        {
            m_extension = extension;
        }

        private static string esc(string s) => (s ?? string.Empty).Replace("\\", "\\\\").Replace("\r", "").Replace("\n", "\\n");

        private static string unesc(string s) => s.Replace("\\n", "\n").Replace("\\\\", "\\");

        public void Save(string path, ELORepositoryNode node)
        {
            if (!string.IsNullOrEmpty(m_extension))
                path = Path.ChangeExtension(path, m_extension);
            var sb = new StringBuilder();
            sb.AppendLine("[GENERAL]");
            sb.AppendLine("SHORTDESC=" + esc(node.ShortName));
            sb.AppendLine("TYPE=" + node.Type);
            sb.AppendLine("MASK=" + node.MaskID);
            sb.AppendLine("MASKNAME=" + esc(node.MaskName));
            sb.AppendLine("GUID=" + node.GUID);
            sb.AppendLine("IDATE=" + (node.InsertDate == DateTime.MinValue ? string.Empty : node.InsertDate.ToString(DateFormat, CultureInfo.InvariantCulture)));
            sb.AppendLine("XDATE=" + (node.ExternalDate == DateTime.MinValue ? string.Empty : node.ExternalDate.ToString(DateFormat, CultureInfo.InvariantCulture)));
            sb.AppendLine("MEMO=" + esc(node.Memo));
            sb.AppendLine("FULLTEXT=" + (node.FullText ? "1" : "0"));
            sb.AppendLine("[KEYS]");
            foreach (ELOObjectKey k in node.Keys.Where(k => !string.IsNullOrEmpty(k.Name)))
                sb.AppendLine(k.Index + "|" + esc(k.Name) + "=" + string.Join("¶", (k.Values ?? new string[0]).Select(esc)));
            File.WriteAllText(path, sb.ToString(), Encoding.Default);
        }

        public ELORepositoryNode Load(string path)
        {
            var node = new ELORepositoryNode();
            string section = string.Empty;
            foreach (string raw in File.ReadAllLines(path, Encoding.Default))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]")) { section = line.ToUpperInvariant(); continue; }
                int eq = line.IndexOf('=');
                if (eq <= 0) continue;
                string key = line.Substring(0, eq);
                string value = line.Substring(eq + 1);
                if (section == "[KEYS]")
                {
                    int bar = key.IndexOf('|');
                    int index = bar > 0 ? int.Parse(key.Substring(0, bar)) : node.Keys.Count;
                    node.Keys.Add(new ELOObjectKey { Index = index, Name = unesc(key.Substring(bar + 1)), Caption = unesc(key.Substring(bar + 1)), Values = value.Split('¶').Select(unesc).ToArray() });
                    continue;
                }
                DateTime d;
                switch (key.ToUpperInvariant())
                {
                    case "SHORTDESC": node.ShortName = unesc(value); break;
                    case "TYPE": node.Type = int.Parse(value); break;
                    case "MASK": node.MaskID = int.Parse(value); break;
                    case "MASKNAME": node.MaskName = unesc(value); break;
                    case "GUID": node.GUID = value; break;
                    case "MEMO": node.Memo = unesc(value); break;
                    case "FULLTEXT": node.FullText = value == "1"; break;
                    case "IDATE": if (DateTime.TryParseExact(value, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out d)) node.InsertDate = d; break;
                    case "XDATE": if (DateTime.TryParseExact(value, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out d)) node.ExternalDate = d; break;
                }
            }
            return node;
        }
    }
}
