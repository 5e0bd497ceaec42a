using System;

namespace ECMCommander.UI.Preview
{
    /// <summary>
    /// Eine Vorschau im Hauptfenster: zeigt die Datei FileName; Unload gibt die Datei wieder frei.
    /// </summary>
    public interface IPreviewControl
    {
        string FileName { get; set; }
        void Unload();
    }

    /// <summary>
    /// Eine Vorschau mit Seiten (Bilder, PDF).
    /// </summary>
    public interface IPageablePreviewControl : IPreviewControl
    {
        /// <summary>Die angezeigte Seite, ab 0.</summary>
        int PageIndex { get; set; }
        int PageCount { get; }
        /// <summary>Vergroesserung in Zehnteln (10 = 100 %).</summary>
        int Zoom { get; set; }
        /// <summary>Dreht die angezeigte Seite um 90 Grad im Uhrzeigersinn.</summary>
        void RotatePage();
        event EventHandler<PageIndexChangedEventArgs> PageIndexChanged;
    }

    /// <summary>
    /// Eine Vorschau, in der die Datei bearbeitet werden kann (nur im Checkout-Ordner).
    /// </summary>
    public interface IEditControl
    {
        bool ReadOnly { get; set; }
    }

    /// <summary>
    /// Gastgeber der Vorschau-Steuerelemente (das Hauptfenster): meldet die aktive Vorschau.
    /// </summary>
    public interface IViewerSite
    {
        IPreviewControl ActiveViewerControl { get; }
        event EventHandler ActiveViewerControlChanged;
    }

    public class PageIndexChangedEventArgs : EventArgs
    {
        public PageIndexChangedEventArgs(int pageIndex, bool isInternal)
        {
            PageIndex = pageIndex;
            IsInternal = isInternal;
        }

        public int PageIndex { get; private set; }

        /// <summary>True, wenn die Vorschau selbst die Seite gewechselt hat (z.B. durch Blaettern mit der Maus).</summary>
        public bool IsInternal { get; private set; }
    }
}
