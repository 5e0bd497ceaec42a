/*
 * Turns Markdown text into HTML one block at a time. ConvertToHtmlFragment walks the lines with a
 * single index. Each block branch consumes one or more lines, and before it writes anything it
 * flushes the plain lines that the fallback branch has been collecting as a paragraph. Text inside
 * headings, list items, table cells and paragraphs goes through inline, which HTML-encodes it
 * before its regexes insert tags, so the tags it generates are not escaped again. Quote blocks
 * recurse into ConvertToHtmlFragment. WrapWithHelpStyle then puts a finished fragment into a
 * complete styled page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace ECMCommander.FileTools
{
    /// <summary>
    /// Converts Markdown to HTML: headings (#), paragraphs, lists (-, *, +, 1.), quotes (&gt;),
    /// code blocks (```), horizontal rules, tables (| a | b |) and, within text, code, bold, italic,
    /// links and images. Text is HTML-escaped.
    /// </summary>
    public static class MarkdownToHtmlConverter
    {
        /// <summary>
        /// Group 1 holds the hashes, whose count is the level, and group 2 the text without
        /// optional closing hashes; "## Setup ##" gives level 2 and "Setup". "#Setup" has no space
        /// after the hashes, so it does not match and becomes paragraph text.
        /// </summary>
        private static readonly Regex m_heading = new Regex(@"^(#{1,6})\s+(.*?)(?:\s+#+)?\s*$");
        private static readonly Regex m_unordered = new Regex(@"^\s*[-*+]\s+(.*)$");
        /// <summary>
        /// Accepts "1." as well as "1)" markers; the number itself is dropped, so the browser
        /// numbers the items from 1.
        /// </summary>
        private static readonly Regex m_ordered = new Regex(@"^\s*\d+[.)]\s+(.*)$");
        /// <summary>
        /// Three or more of the same character, with optional spaces, such as "***" or "- - -".
        /// This test runs before the list test, so "- - -" becomes a rule and not a list item.
        /// </summary>
        private static readonly Regex m_rule = new Regex(@"^\s*([-*_])(\s*\1){2,}\s*$");
        private static readonly Regex m_tableSeparator = new Regex(@"^\s*\|?\s*:?-+:?\s*(\|\s*:?-+:?\s*)*\|?\s*$");

        /// <summary>The HTML of the Markdown blocks, without a surrounding document.</summary>
        public static string ConvertToHtmlFragment(string markdown)
        {
            // CRLF and lone CR are normalised to LF, so that Split yields one entry per line; null
            // input becomes one empty line and gives an empty result.
            string[] lines = (markdown ?? string.Empty).Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
            StringBuilder html = new StringBuilder();
            List<string> paragraph = new List<string>();
            int i = 0;
            // Every branch must advance i by at least one line, or the loop would not end; the
            // list, quote and table branches do this through their own inner loops.
            while (i < lines.Length)
            {
                string line = lines[i];
                Match m;
                if (line.Trim().Length == 0)
                {
                    flushParagraph(html, paragraph);
                    i++;
                }
                else if (line.TrimStart().StartsWith("```"))
                {
                    flushParagraph(html, paragraph);
                    List<string> code = new List<string>();
                    // Collects raw lines up to the closing fence; any text after the opening ```
                    // on its line is ignored.
                    for (i++; i < lines.Length && !lines[i].TrimStart().StartsWith("```"); i++)
                        code.Add(lines[i]);
                    // Skips the closing fence; with no closing fence, i has already passed the end
                    // and the rest of the input is code.
                    i++;
                    // Code is only HTML-encoded, never passed through inline.
                    html.Append("<pre><code>").Append(WebUtility.HtmlEncode(string.Join("\n", code))).Append("</code></pre>\n");
                }
                else if ((m = m_heading.Match(line)).Success)
                {
                    flushParagraph(html, paragraph);
                    int level = m.Groups[1].Length;
                    html.AppendFormat("<h{0}>{1}</h{0}>\n", level, inline(m.Groups[2].Value));
                    i++;
                }
                else if (m_rule.IsMatch(line))
                {
                    flushParagraph(html, paragraph);
                    html.Append("<hr />\n");
                    i++;
                }
                else if (m_unordered.IsMatch(line) || m_ordered.IsMatch(line))
                {
                    flushParagraph(html, paragraph);
                    // A line that matches the unordered pattern counts as unordered, and the list
                    // then continues only while lines match that same kind.
                    bool ordered = !m_unordered.IsMatch(line);
                    Regex item = ordered ? m_ordered : m_unordered;
                    html.Append(ordered ? "<ol>\n" : "<ul>\n");
                    // The list ends at the first line of the other kind, a blank line or plain
                    // text; "- a" followed by "1. b" gives a ul and then an ol. Because the
                    // patterns allow leading whitespace, indented items are flattened into the
                    // same list.
                    for (; i < lines.Length && (m = item.Match(lines[i])).Success; i++)
                        html.Append("<li>").Append(inline(m.Groups[1].Value)).Append("</li>\n");
                    html.Append(ordered ? "</ol>\n" : "</ul>\n");
                }
                else if (line.TrimStart().StartsWith(">"))
                {
                    flushParagraph(html, paragraph);
                    List<string> quote = new List<string>();
                    for (; i < lines.Length && lines[i].TrimStart().StartsWith(">"); i++)
                        quote.Add(lines[i].TrimStart().Substring(1).TrimStart());
                    html.Append("<blockquote>\n").Append(ConvertToHtmlFragment(string.Join("\n", quote))).Append("</blockquote>\n");
                }
                else if (line.Contains("|") && i + 1 < lines.Length && m_tableSeparator.IsMatch(lines[i + 1]) && lines[i + 1].Contains("-"))
                {
                    flushParagraph(html, paragraph);
                    html.Append("<table>\n<tr>");
                    foreach (string cell in tableCells(line))
                        html.Append("<th>").Append(inline(cell)).Append("</th>");
                    html.Append("</tr>\n");
                    // Skips the header and separator rows; body rows run while lines contain "|"
                    // and are not blank. Rows are not padded to the header's cell count.
                    for (i += 2; i < lines.Length && lines[i].Contains("|") && lines[i].Trim().Length > 0; i++)
                    {
                        html.Append("<tr>");
                        foreach (string cell in tableCells(lines[i]))
                            html.Append("<td>").Append(inline(cell)).Append("</td>");
                        html.Append("</tr>\n");
                    }
                    html.Append("</table>\n");
                }
                else
                {
                    // Paragraph lines are trimmed and kept until a block line or a blank line
                    // flushes them.
                    paragraph.Add(line.Trim());
                    i++;
                }
            }
            flushParagraph(html, paragraph);
            return html.ToString();
        }

        /// <summary>A complete HTML document with a title and the style of the help pages.</summary>
        public static string WrapWithHelpStyle(string title, string htmlBody)
        {
            // Only the title is encoded; htmlBody is inserted as it is, so it must already be
            // HTML, such as the output of ConvertToHtmlFragment.
            return "<!DOCTYPE html>\n<html>\n<head>\n<meta charset=\"utf-8\" />\n<title>" + WebUtility.HtmlEncode(title ?? string.Empty) + "</title>\n"
                + "<style>\n"
                + "body { font-family: Segoe UI, Tahoma, Arial, sans-serif; font-size: 10pt; margin: 16px; color: #222; }\n"
                + "h1, h2, h3 { color: #1f4e79; }\n"
                + "pre { background: #f4f4f4; border: 1px solid #ddd; padding: 8px; overflow: auto; }\n"
                + "code { font-family: Consolas, monospace; background: #f4f4f4; }\n"
                + "table { border-collapse: collapse; } th, td { border: 1px solid #ccc; padding: 4px 8px; }\n"
                + "blockquote { border-left: 4px solid #ccc; margin-left: 0; padding-left: 12px; color: #555; }\n"
                + "</style>\n</head>\n<body>\n" + htmlBody + "</body>\n</html>\n";
        }

        private static void flushParagraph(StringBuilder html, List<string> paragraph)
        {
            if (paragraph.Count == 0)
                return;
            // The lines are joined with newlines inside one p element, which the browser renders
            // as spaces.
            html.Append("<p>").Append(inline(string.Join("\n", paragraph))).Append("</p>\n");
            paragraph.Clear();
        }

        /// <summary>
        /// Removes at most one outer pipe on each side, then splits; "| a | b |" gives "a" and "b".
        /// A pipe inside a cell's text always splits it.
        /// </summary>
        private static IEnumerable<string> tableCells(string line)
        {
            string row = line.Trim();
            if (row.StartsWith("|")) row = row.Substring(1);
            if (row.EndsWith("|")) row = row.Substring(0, row.Length - 1);
            return row.Split('|').Select(c => c.Trim());
        }

        /// <summary>Inline markup; code spans stay unchanged.</summary>
        private static string inline(string text)
        {
            StringBuilder result = new StringBuilder();
            // Text between a pair of backticks lands at odd indexes: "a `x` b" gives ["a ", "x", "
            // b"], and "x" becomes code.
            string[] parts = text.Split('`');
            for (int i = 0; i < parts.Length; i++)
            {
                // Odd parts are between backticks (not so for an unpaired last backtick).
                if (i % 2 == 1 && i < parts.Length - 1)
                {
                    result.Append("<code>").Append(WebUtility.HtmlEncode(parts[i])).Append("</code>");
                    continue;
                }
                // An unpaired last backtick, as in "a `x" giving ["a ", "x"], is put back in front
                // of its text. Encoding happens first, so the tags added below survive, and an "&"
                // in a URL ends up as "&amp;" inside href.
                string s = WebUtility.HtmlEncode(i % 2 == 1 ? "`" + parts[i] : parts[i]);
                // Images are replaced before links; otherwise the link pattern would take
                // "[alt](src)" and leave a stray "!".
                s = Regex.Replace(s, @"!\[([^\]]*)\]\(([^)\s]+)\)", "<img src=\"$2\" alt=\"$1\" />");
                s = Regex.Replace(s, @"\[([^\]]+)\]\(([^)\s]+)\)", "<a href=\"$2\">$1</a>");
                // Double markers are handled before single ones, so "**x**" does not become two
                // nested em elements.
                s = Regex.Replace(s, @"(\*\*|__)(?=\S)(.+?)(?<=\S)\1", "<strong>$2</strong>");
                // The lookarounds reject markers next to word characters, so "a_b_c" and "2*3*4"
                // stay as they are.
                s = Regex.Replace(s, @"(?<![\w*])([*_])(?=\S)(.+?)(?<=\S)\1(?![\w*])", "<em>$2</em>");
                result.Append(s);
            }
            return result.ToString();
        }
    }
}
