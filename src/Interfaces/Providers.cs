namespace ECMCommander.Interfaces
{
    /// <summary>
    /// Liefert das Symbol einer Datei (als Icon oder Image).
    /// </summary>
    public interface IImageProvider
    {
        object GetFileIcon(string fileName, int width, int height);
    }

    /// <summary>
    /// Liefert die Verschlagwortungsmaske.
    /// </summary>
    public interface IKeywordingFormProvider
    {
        IKeywordingForm GetInstance();
    }

    /// <summary>
    /// Die Verschlagwortungsmaske (FormMask).
    /// </summary>
    public interface IKeywordingForm
    {
    }
}
