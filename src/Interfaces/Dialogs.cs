using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ECMCommander.Interfaces
{
    /// <summary>
    /// Control kinds of the script dialog (AddAutoDlgControl).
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
    /// A dialog with a title.
    /// </summary>
    public interface IDialog
    {
        string Text { get; set; }
    }

    /// <summary>
    /// The dialog built by scripts: add controls, read the values after OK.
    /// </summary>
    public interface IAutoDialog
    {
        /// <param name="rasterInc">Sort order, 100 top, 0 bottom</param>
        void AddControl(ControlType controlType, int rasterInc, string caption, object defValue);

        /// <summary>One value per control, in the order they were added.</summary>
        object[] Values { get; }
    }

    /// <summary>
    /// A section of the server's global settings (name = value), as the registered
    /// function returns it as a JSON object.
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
