using System.Drawing;
using System.Windows.Forms;

namespace ECMCommander.Interfaces
{
    /// <summary>
    /// Browser-Steuerelement mit den Eigenschaften, die der Designer setzt, auf dem
    /// WebBrowser des Frameworks.
    /// </summary>
    public class WebView2CompatBrowser : WebBrowser, System.ComponentModel.ISupportInitialize
    {
        /// <summary>Der Designer setzt die Eigenschaften zwischen BeginInit und EndInit.</summary>
        public void BeginInit() { SuspendLayout(); }
        public void EndInit() { ResumeLayout(); }

        /// <summary>Die angezeigte Adresse; null laesst den Browser leer.</summary>
        public new System.Uri Url
        {
            get { return base.Url; }
            set { if (value != null) base.Navigate(value); }
        }

        /// <summary>
        /// Laedt die Adresse; ohne Browser-Engine (Mono ohne Gecko) zeigt sie der Standardbrowser
        /// des Systems.
        /// </summary>
        public new void Navigate(string url)
        {
            try
            {
                base.Navigate(url);
            }
            catch (System.NullReferenceException)
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url) { UseShellExecute = true });
            }
        }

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
