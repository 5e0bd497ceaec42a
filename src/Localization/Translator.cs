using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

namespace ECMCommander.Localization
{
    /// <summary>
    /// Uebersetzt die Texte der Oberflaeche. Deutsch ist der Quelltext; jede andere Sprache hat
    /// eine Datei Localization\Languages\&lt;code&gt;.txt neben dem Programm mit Zeilen
    /// "Deutscher Text=Uebersetzung" (\n und \r stehen fuer Zeilenumbrueche, Zeilen mit # sind
    /// Kommentare). Was dort fehlt, bleibt deutsch.
    /// </summary>
    public static class Translator
    {
        private static readonly string[] m_supportedLanguages = { "de", "en", "fr", "cs", "es", "sk" };
        private static readonly string[] m_displayNames = { "Deutsch", "English", "Français", "Čeština", "Español", "Slovenčina" };

        private static string m_currentLanguage = "de";
        private static Dictionary<string, string> m_texts = new Dictionary<string, string>();

        /// <summary>
        /// Je schon uebersetztem Steuerelement der deutsche Text und die zuletzt gesetzte
        /// Uebersetzung, damit ein Sprachwechsel wieder vom Deutschen ausgeht.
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
        /// Sprachcode (de/en/fr/cs/es/sk); das Setzen laedt die Texte der Sprache.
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
        /// Ordner der Sprachdateien.
        /// </summary>
        public static string LanguageDirectory
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Localization", "Languages"); }
        }

        /// <summary>
        /// Liest eine Sprachdatei; fehlt sie (oder ist die Sprache Deutsch), bleibt alles deutsch.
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
        /// Liefert die Uebersetzung eines deutschen Textes, ohne Uebersetzung den Text selbst.
        /// </summary>
        public static string T(string text)
        {
            string translated;
            return TryTranslate(text, out translated) ? translated : text;
        }

        /// <summary>
        /// true, wenn die aktuelle Sprache eine Uebersetzung des Textes hat.
        /// </summary>
        public static bool TryTranslate(string text, out string translated)
        {
            translated = null;
            return !string.IsNullOrEmpty(text) && m_texts.TryGetValue(text, out translated);
        }

        /// <summary>
        /// Uebersetzt die Texte eines Steuerelements, seiner Kinder und seiner Menue-/Toolbar-Eintraege
        /// in die aktuelle Sprache.
        /// </summary>
        public static void Translate(Control control)
        {
            if (control == null)
                return;
            // Der Fenstertitel eines Formulars enthaelt oft Laufzeitwerte und bleibt, wie er ist;
            // Eingabefelder enthalten Benutzereingaben.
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
            // Hat das Programm den Text seit der letzten Uebersetzung selbst gesetzt, gilt der neue Text.
            if (entry[1] != currentText)
                entry[0] = currentText;
            entry[1] = T(entry[0]);
            return entry[1];
        }
    }
}
