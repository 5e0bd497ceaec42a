namespace ECMCommander.Interfaces
{
    /// <summary>
    /// Explorer, dessen Eintraege automatisch abgelegt werden koennen (z.B. die Postbox).
    /// </summary>
    public interface IAutoStorageSite
    {
        IAutoStorageSource[] GetSourceList();
    }

    /// <summary>
    /// Ein abzulegender Eintrag: seine Datei, ob er ausgewaehlt ist, und das Entfernen nach der Ablage.
    /// </summary>
    public interface IAutoStorageSource
    {
        string FileName { get; }
        bool Selected { get; }
        void Delete();
    }

    /// <summary>
    /// Die Ablage-Aktion eines Eintrags, wie ein Ablage-Plugin sie sieht.
    /// </summary>
    public interface IAutoStorageAction
    {
        IAutoStorageSource Source { get; }
        bool HasProgress { get; set; }
        string ProgressText { get; set; }
        int ProgressValue { get; set; }
        int ProgressMax { get; set; }
    }

    /// <summary>
    /// Legt einen Eintrag ab; true, wenn das Plugin ihn behandelt hat.
    /// </summary>
    public interface IAutoStoragePlugin
    {
        bool OnStorage(IAutoStorageAction action);
    }

    /// <summary>
    /// Ein Client-Plugin, das der ClientPluginManager aus dem Plugin-Ordner laedt.
    /// </summary>
    public interface IClientExtensibility
    {
    }
}
