using System.Drawing;
using System.Windows.Forms;

namespace ECMCommander.Interfaces
{
    /// <summary>
    /// Browser-Steuerelement mit den Eigenschaften, die der Designer setzt, auf dem
    /// WebBrowser des Frameworks.
    /// </summary>
    public class WebView2CompatBrowser : WebBrowser
    {
        /// <summary>Dateien duerfen in den Browser gezogen werden.</summary>
        public bool AllowExternalDrop
        {
            get { return AllowWebBrowserDrop; }
            set { AllowWebBrowserDrop = value; }
        }

        /// <summary>Erzeugungsoptionen; der WebBrowser des Frameworks braucht keine.</summary>
        public object CreationProperties { get; set; }

        /// <summary>Hintergrund, solange keine Seite geladen ist.</summary>
        public Color DefaultBackgroundColor { get; set; } = Color.White;

        /// <summary>Vergroesserung der Seite (1 = 100 %).</summary>
        public double ZoomFactor { get; set; } = 1d;
    }
}
