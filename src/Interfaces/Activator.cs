using System;

namespace ECMCommander.Interfaces
{
    /// <summary>
    /// Creates objects (e.g. dialogs of the script interface) on the UI
    /// thread and reports the active preview.
    /// </summary>
    public interface IActivator
    {
        object CreateInstance(Type type);
        ECMCommander.UI.Preview.IPreviewControl ActiveViewerControl { get; }
        event EventHandler ActiveViewerControlChanged;
    }
}
