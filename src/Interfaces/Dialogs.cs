using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ECMCommander.Interfaces
{
    /// <summary>
    /// Steuerelement-Arten des Skript-Dialogs (AddAutoDlgControl).
    /// </summary>
    public enum ControlType
    {
        StaticTextType = 10,
        EditLineType = 20,
        MultiTextType = 30,
        GroupBoxType = 40,
        ComboBoxType = 50,
        ButtonType = 60,
        ListBoxType = 70
    }

    /// <summary>
    /// Ein Dialog mit Titel.
    /// </summary>
    public interface IDialog
    {
        string Text { get; set; }
    }

    /// <summary>
    /// Der von Skripten aufgebaute Dialog: Steuerelemente hinzufuegen, nach OK die Werte lesen.
    /// </summary>
    public interface IAutoDialog
    {
        /// <param name="rasterInc">Sortierung, 100 oben, 0 unten</param>
        void AddControl(ControlType controlType, int rasterInc, string caption, object defValue);

        /// <summary>Ein Wert je Steuerelement, in der Reihenfolge des Hinzufuegens.</summary>
        object[] Values { get; }
    }

    /// <summary>
    /// Ein Kapitel der globalen Einstellungen des Servers (Name = Wert), wie die registrierte
    /// Funktion es als JSON-Objekt liefert.
    /// </summary>
    public class GlobalSettings : Dictionary<string, string>
    {
        public GlobalSettings() : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        public string ChapterName { get; set; }

        public DateTime LastRefreshTime { get; set; }

        public static GlobalSettings FromString(string settings)
        {
            GlobalSettings gs = new GlobalSettings();
            Dictionary<string, string> values = JsonConvert.DeserializeObject<Dictionary<string, string>>(settings ?? string.Empty);
            if (values != null)
                foreach (KeyValuePair<string, string> kvp in values)
                    gs[kvp.Key] = kvp.Value;
            return gs;
        }
    }
}
