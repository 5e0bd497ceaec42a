using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

namespace ECMCommander.Localization
{
    /// <summary>
    /// Translates the texts of the user interface. German is the source text; every other language has
    /// a file Localization\Languages\&lt;code&gt;.txt beside the program with lines
    /// "German text=translation" (\n and \r stand for line breaks, lines starting with # are
    /// comments). Whatever is missing there stays German.
    /// </summary>
    public static class Translator
    {
        private static readonly string[] m_supportedLanguages = { "de", "en", "fr", "cs", "es", "sk" };
        private static readonly string[] m_displayNames = { "Deutsch", "English", "Français", "Čeština", "Español", "Slovenčina" };

        private static string m_currentLanguage = "de";
        private static Dictionary<string, string> m_texts = new Dictionary<string, string>();

        /// <summary>
        /// Per control already translated, the German text and the translation set last,
        /// so that a language change starts from the German again.
        /// </summary>
        private static readonly ConditionalWeakTable<object, string[]> m_sourceTexts = new ConditionalWeakTable<object, string[]>();

        public static string[] SupportedLanguages
        {
            get { return m_supportedLanguages; }
        }

        public static string GetDisplayName(string code)
        {
            int index = Array.IndexOf(m_supportedLanguages, code);
            return index < 0 ? code : m_displayNames[index];
        }

        /// <summary>
        /// Language code (de/en/fr/cs/es/sk); setting it loads the texts of the language.
        /// </summary>
        public static string CurrentLanguage
        {
            get { return m_currentLanguage; }
            set
            {
                string code = string.IsNullOrEmpty(value) ? "de" : value.ToLowerInvariant();
                m_texts = LoadLanguage(code);
                m_currentLanguage = code;
            }
        }

        /// <summary>
        /// Folder of the language files.
        /// </summary>
        public static string LanguageDirectory
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Localization", "Languages"); }
        }

        /// <summary>
        /// Reads a language file; when it is missing (or the language is German), everything stays German.
        /// </summary>
        public static Dictionary<string, string> LoadLanguage(string code)
        {
            Dictionary<string, string> texts = new Dictionary<string, string>();
            string file = Path.Combine(LanguageDirectory, code + ".txt");
            if (code == "de" || !File.Exists(file))
                return texts;

            foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
            {
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                int eq = line.IndexOf('=');
                if (eq <= 0)
                    continue;
                texts[Unescape(line.Substring(0, eq))] = Unescape(line.Substring(eq + 1));
            }
            return texts;
        }

        private static string Unescape(string text)
        {
            return text.Replace("\\r", "\r").Replace("\\n", "\n");
        }

        /// <summary>
        /// Returns the translation of a German text, without a translation the text itself.
        /// </summary>
        public static string T(string text)
        {
            string translated;
            return TryTranslate(text, out translated) ? translated : text;
        }

        /// <summary>
        /// true when the current language has a translation of the text.
        /// </summary>
        public static bool TryTranslate(string text, out string translated)
        {
            translated = null;
            return !string.IsNullOrEmpty(text) && m_texts.TryGetValue(text, out translated);
        }

        /// <summary>
        /// Translates the texts of a control, its children and its menu/toolbar items
        /// into the current language.
        /// </summary>
        public static void Translate(Control control)
        {
            if (control == null)
                return;
            // The title of a form often holds runtime values and stays as it is;
            // input fields hold user input.
            if (!(control is Form || control is TextBoxBase || control is ComboBox || control is UpDownBase || control is DateTimePicker))
            {
                string text = TranslateSource(control, control.Text);
                if (text != control.Text)
                    control.Text = text;
            }

            ToolStrip toolStrip = control as ToolStrip;
            if (toolStrip != null)
                foreach (ToolStripItem item in toolStrip.Items)
                    Translate(item);

            if (control.ContextMenuStrip != null)
                foreach (ToolStripItem item in control.ContextMenuStrip.Items)
                    Translate(item);

            foreach (Control child in control.Controls)
                Translate(child);
        }

        private static void Translate(ToolStripItem item)
        {
            item.Text = TranslateSource(item, item.Text);
            ToolStripDropDownItem dropDown = item as ToolStripDropDownItem;
            if (dropDown != null)
                foreach (ToolStripItem child in dropDown.DropDownItems)
                    Translate(child);
        }

        private static string TranslateSource(object owner, string currentText)
        {
            string[] entry = m_sourceTexts.GetValue(owner, o => new string[] { currentText, currentText });
            // If the program has set the text itself since the last translation, the new text applies.
            if (entry[1] != currentText)
                entry[0] = currentText;
            entry[1] = T(entry[0]);
            return entry[1];
        }
    }
}
