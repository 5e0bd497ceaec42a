// Stand-in for the maker's Belveza.Forms.IDE.HighlightSchema: the keyword list and comment markers
// of a script language, read from the library's resources ("vbscript", "jscript").
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace Belveza.Forms.IDE
{
    public class HighlightSchema
    {
        public string Name { get; private set; }

        public bool IgnoreCase { get; private set; }

        /// <summary>Markers that start a comment running to the end of the line.</summary>
        public string[] LineComments { get; private set; }

        public HashSet<string> Keywords { get; private set; }

        public Color KeywordColor { get; set; } = Color.Blue;

        public Color CommentColor { get; set; } = Color.Green;

        public Color StringColor { get; set; } = Color.Brown;

        /// <summary>
        /// Loads the schema resource of that name. The resource's first line (after "#" lines)
        /// holds the comment markers, the rest the keywords; VBScript keywords ignore case.
        /// </summary>
        public static HighlightSchema FromResource(string name)
        {
            string resource = "Belveza.Forms.IDE.Schemas." + name.ToLowerInvariant() + ".txt";
            using (Stream stream = typeof(HighlightSchema).Assembly.GetManifestResourceStream(resource))
            {
                if (stream == null)
                    throw new ArgumentException("Kein Schema für " + name, nameof(name));
                string[] lines = new StreamReader(stream).ReadToEnd()
                    .Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                    .Where(l => !l.StartsWith("#")).ToArray();
                bool ignoreCase = string.Equals(name, "vbscript", StringComparison.OrdinalIgnoreCase);
                var words = lines.Skip(1).SelectMany(l => l.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
                return new HighlightSchema
                {
                    Name = name,
                    IgnoreCase = ignoreCase,
                    LineComments = lines[0].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries),
                    Keywords = new HashSet<string>(words, ignoreCase ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal)
                };
            }
        }
    }
}
