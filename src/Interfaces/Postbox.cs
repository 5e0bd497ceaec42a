namespace ECMCommander.Interfaces
{
    /// <summary>
    /// Ein Eintrag der Postbox: die Datei und ihre Verschlagwortung (.kwpb daneben).
    /// </summary>
    public interface IPostboxEntry
    {
        string FileName { get; }
        string Caption { get; set; }
        void Delete();
        KeywordingPropertyBag GetKeywordingPropertyBag();
    }

    /// <summary>
    /// Die Postbox des Hauptfensters, wie die Automatisierung sie weitergibt.
    /// </summary>
    public interface IPostboxControl
    {
    }
}
