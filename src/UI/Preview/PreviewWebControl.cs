/*
 * Shows HTML files in a browser control, with a plain-text view as fallback. If the browser cannot
 * be created, the constructor builds a TextBox instead. If navigation fails, showText displays the
 * text that HtmlToText strips out of the page. HtmlToText removes scripts, styles, the head and
 * tags, and turns block ends into line breaks.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ECMCommander.Interfaces;

namespace ECMCommander.UI.Preview
{
    /// <summary>
    /// HTML pages in the framework's WebBrowser; if no browser is available, the
    /// text of the page is shown.
    /// </summary>
    public class PreviewWebControl : PreviewControlBase
    {
        private readonly WebView2CompatBrowser m_browser;
        private readonly TextBox m_text;

        public PreviewWebControl()
        {
            try
            {
                m_browser = new WebView2CompatBrowser { Dock = DockStyle.Fill, ScriptErrorsSuppressed = true };
                Controls.Add(m_browser);
            }
            catch (Exception)
            {
                // without a browser engine (e.g. Mono without Gecko) the text view stays
                m_browser = null;
                m_text = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, BackColor = SystemColors.Window };
                Controls.Add(m_text);
            }
        }

        protected override void LoadFile(string fileName)
        {
            if (m_browser != null)
            {
                try
                {
                    // The file is opened through a file URI built from its absolute path. Only a
                    // thrown exception leads to the text fallback.
                    m_browser.Navigate(new Uri(Path.GetFullPath(fileName)));
                    return;
                }
                catch (Exception)
                {
                    // falls back to the text view
                }
            }
            // The page text is decoded by the same rules as the text preview before its markup is
            // removed.
            showText(HtmlToText(PreviewTextControl.ReadText(fileName)));
        }

        protected override void UnloadFile()
        {
            if (m_browser != null)
            {
                try
                {
                    // Navigates to an empty page so the browser no longer shows the unloaded file.
                    // Any error here is ignored.
                    m_browser.Navigate("about:blank");
                }
                catch (Exception)
                {
                }
            }
            if (m_text != null)
                m_text.Text = string.Empty;
        }

        private void showText(string text)
        {
            TextBox box = m_text;
            if (box == null)
            {
                // This path is taken only when a browser exists but navigation failed. The new box
                // is placed in front of the browser.
                box = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, BackColor = SystemColors.Window };
                Controls.Add(box);
                box.BringToFront();
            }
            box.Text = text;
        }

        /// <summary>The readable text of an HTML page: without scripts, styles and tags, paragraphs as lines.</summary>
        internal static string HtmlToText(string html)
        {
            if (string.IsNullOrEmpty(html))
                return string.Empty;
            // The backreference \1 makes each match end at the closing tag of the same name, and
            // the lazy .*? stops at the first one. With Singleline, blocks that span lines are
            // removed too.
            string s = Regex.Replace(html, "<(script|style|head)[^>]*>.*?</\\1>", string.Empty, RegexOptions.Singleline | RegexOptions.IgnoreCase);
            // Line breaks and ends of paragraphs, divs, table rows, headings and list items become
            // line breaks before the other tags are stripped.
            s = Regex.Replace(s, "<(br|/p|/div|/tr|/h[1-6]|/li)[^>]*>", "\r\n", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, "<[^>]+>", string.Empty);
            // Entities are decoded last, after the tags are gone. Example:
            // "<p>A</p><p>B&amp;C</p>" becomes "A", a line break, then "B&C".
            s = WebUtility.HtmlDecode(s);
            s = Regex.Replace(s, "[ \t]+", " ");
            // Three or more line breaks in a row collapse into a single blank line.
            s = Regex.Replace(s, "(\r\n\\s*){3,}", "\r\n\r\n");
            return s.Trim();
        }
    }
}
