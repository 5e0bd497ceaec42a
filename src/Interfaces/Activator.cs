using System;

namespace ECMCommander.Interfaces
{
    /// <summary>
    /// Erzeugt Objekte (z.B. Dialoge der Skript-Schnittstelle) auf dem Thread der
    /// Oberflaeche und meldet die aktive Vorschau.
    /// </summary>
    public interface IActivator
    {
        object CreateInstance(Type type);
        ECMCommander.UI.Preview.IPreviewControl ActiveViewerControl { get; }
        event EventHandler ActiveViewerControlChanged;
    }
}
