/*
 * Holds the user's UI settings and stores them as indented JSON in an ECMCommander folder under
 * the roaming application data directory. Load reads the file, then restores missing collections
 * and out-of-range numbers, so callers can use those members without null checks. If the file is
 * absent, unreadable or deserializes to null, Load returns fresh defaults. Save creates the folder
 * if needed and overwrites the file, and both methods swallow every exception. The remaining
 * classes are the JSON shapes for column layouts, list definitions and saved searches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace ECMCommander.Configuration
{
  public class CommanderUiSettings
  {
    [JsonIgnore]
    public static string SettingsFile => Path.Combine(
      Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
      "ECMCommander", "CommanderUiSettings.json");

    public const int DefaultSearchLimit = 100;

    /// <summary>
    /// Load resets a stored value of zero or less to 100.
    /// </summary>
    public int SearchLimit { get; set; } = DefaultSearchLimit;

    // Per-folder-view column layout
    public Dictionary<string, FolderViewSettings> FolderViews { get; set; }
      = new Dictionary<string, FolderViewSettings>(StringComparer.OrdinalIgnoreCase);

    // Persisted "Save Search" entries
    public List<SavedSearchSettings> SavedSearches { get; set; } = new List<SavedSearchSettings>();

    /// <summary>
    /// Keys are matched case-insensitively, both here and in the replacement dictionary that Load
    /// creates.
    /// </summary>
    public Dictionary<string, List<string>> NewFolderFieldsByMask { get; set; }
      = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

    // Script editor window dimensions
    public int ScriptEditorWidth { get; set; } = 0;
    /// <summary>
    /// Load clamps a negative stored width or height to 0.
    /// </summary>
    public int ScriptEditorHeight { get; set; } = 0;

    public List<NgxListDefinition> NgxListDefinitions { get; set; }
      = new List<NgxListDefinition>();

    public bool FolderViewEnabled { get; set; } = true;

    /// <summary>
    /// Stays null by default, and Load leaves a null value as it is, unlike the collections it
    /// repairs.
    /// </summary>
    public List<string> MultiProfileSelectedKeys { get; set; } = null;

    public static CommanderUiSettings Load()
    {
      try
      {
        string path = SettingsFile;
        if (File.Exists(path))
        {
          var result = JsonConvert.DeserializeObject<CommanderUiSettings>(File.ReadAllText(path));
          if (result != null)
          {
            if (result.SearchLimit <= 0) result.SearchLimit = DefaultSearchLimit;
            // A JSON null for a collection arrives as null; these lines restore empty collections
            // with the same case-insensitive comparer as the initializers.
            if (result.FolderViews == null) result.FolderViews = new Dictionary<string, FolderViewSettings>(StringComparer.OrdinalIgnoreCase);
            if (result.SavedSearches == null) result.SavedSearches = new List<SavedSearchSettings>();
            if (result.NewFolderFieldsByMask == null) result.NewFolderFieldsByMask = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            if (result.NgxListDefinitions == null) result.NgxListDefinitions = new List<NgxListDefinition>();
            if (result.ScriptEditorWidth < 0) result.ScriptEditorWidth = 0;
            if (result.ScriptEditorHeight < 0) result.ScriptEditorHeight = 0;
            return result;
          }
        }
      }
      catch { }

      // Covers a missing file, a null result and any read or parse exception caught above.
      return new CommanderUiSettings();
    }

    public void Save()
    {
      try
      {
        string path = SettingsFile;
        // Creates the folder on first save; it does nothing if the folder already exists.
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, JsonConvert.SerializeObject(this, Formatting.Indented));
      }
      catch
      {
        // Intentionally swallowed — settings are non-critical
      }
    }
  }

  public class FolderViewSettings
  {
    public string Guid { get; set; }
    public string MaskId { get; set; }
    public int EndLevel { get; set; }
    public List<FolderViewColumnSettings> Columns { get; set; } = new List<FolderViewColumnSettings>();
  }

  public class FolderViewColumnSettings
  {
    public string FieldName { get; set; }
    public int VisibleIndex { get; set; }
    public int Width { get; set; }
    public bool Visible { get; set; } = true;
    public string SortOrder { get; set; }
    public int SortIndex { get; set; }
  }

  public class NgxListDefinition
  {
    /// <summary>
    /// Each new instance gets a 32-character hex GUID without hyphens; when it is deserialized, a
    /// stored Id replaces it.
    /// </summary>
    public string Id { get; set; } = Guid.NewGuid().ToString("N");
    public string Name { get; set; }
    public List<string> BoundFolderIds { get; set; } = new List<string>();
    public List<NgxListColumnDefinition> Columns { get; set; } = new List<NgxListColumnDefinition>();

    /// <summary>
    /// Has no initializer, so it stays null unless set or present in the JSON.
    /// </summary>
    public List<string> ColumnFieldNames { get; set; }

    public string GetColumnType(string fieldName)
    {
      // Matches the field name case-insensitively. A column amount typed Decimal returns Decimal
      // for "Amount"; an unknown field, a null Columns list or an empty type all return String.
      var col = Columns?.FirstOrDefault(c =>
        string.Equals(c.FieldName, fieldName, StringComparison.OrdinalIgnoreCase));
      return !string.IsNullOrEmpty(col?.ColumnType) ? col.ColumnType : "String";
    }
  }

  public class NgxListColumnDefinition
  {
    public string FieldName { get; set; }
    public string ColumnType { get; set; } = "String";
  }

  public class SavedSearchSettings
  {
    public string Id { get; set; } = Guid.NewGuid().ToString("N");
    public string Name { get; set; }
    public string FindOptionsJson { get; set; }   // serialized FindOptions
    /// <summary>
    /// Uses local time when the entry is created; a stored value overwrites it on load.
    /// </summary>
    public DateTime Created { get; set; } = DateTime.Now;
  }
}
