namespace ECMCommander.Interfaces
{
    /// <summary>
    /// An entry of the postbox: the file and its keywording (.kwpb beside it).
    /// </summary>
    public interface IPostboxEntry
    {
        string FileName { get; }
        string Caption { get; set; }
        void Delete();
        KeywordingPropertyBag GetKeywordingPropertyBag();
    }

    /// <summary>
    /// The postbox of the main window, as the automation passes it on.
    /// </summary>
    public interface IPostboxControl
    {
    }
}
