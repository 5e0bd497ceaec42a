namespace ECMCommander.Interfaces
{
    /// <summary>
    /// Provides the icon of a file (as Icon or Image).
    /// </summary>
    public interface IImageProvider
    {
        object GetFileIcon(string fileName, int width, int height);
    }

    /// <summary>
    /// Provides the keywording mask.
    /// </summary>
    public interface IKeywordingFormProvider
    {
        IKeywordingForm GetInstance();
    }

    /// <summary>
    /// The keywording mask (FormMask).
    /// </summary>
    public interface IKeywordingForm
    {
    }
}
