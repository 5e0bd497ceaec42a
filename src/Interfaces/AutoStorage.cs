namespace ECMCommander.Interfaces
{
    /// <summary>
    /// Explorer whose entries can be filed automatically (e.g. the postbox).
    /// </summary>
    public interface IAutoStorageSite
    {
        IAutoStorageSource[] GetSourceList();
    }

    /// <summary>
    /// An entry to be filed: its file, whether it is selected, and the removal after filing.
    /// </summary>
    public interface IAutoStorageSource
    {
        string FileName { get; }
        bool Selected { get; }
        void Delete();
    }

    /// <summary>
    /// The filing action of an entry, as a filing plugin sees it.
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
    /// Files an entry; true when the plugin has handled it.
    /// </summary>
    public interface IAutoStoragePlugin
    {
        bool OnStorage(IAutoStorageAction action);
    }

    /// <summary>
    /// A client plugin that the ClientPluginManager loads from the plugin folder.
    /// </summary>
    public interface IClientExtensibility
    {
    }
}
