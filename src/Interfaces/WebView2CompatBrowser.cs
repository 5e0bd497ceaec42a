using System.Drawing;
using System.Windows.Forms;

namespace ECMCommander.Interfaces
{
    /// <summary>
    /// Browser control with the properties the designer sets, on the
    /// framework's WebBrowser.
    /// </summary>
    public class WebView2CompatBrowser : WebBrowser, System.ComponentModel.ISupportInitialize
    {
        /// <summary>The designer sets the properties between BeginInit and EndInit.</summary>
        public void BeginInit() { SuspendLayout(); }
        public void EndInit() { ResumeLayout(); }

        /// <summary>The address shown; null leaves the browser empty.</summary>
        public new System.Uri Url
        {
            get { return base.Url; }
            set { if (value != null) base.Navigate(value); }
        }

        /// <summary>
        /// Loads the address; without a browser engine (Mono without Gecko) the system's default
        /// browser shows it.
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

        /// <summary>Files may be dragged into the browser.</summary>
        public bool AllowExternalDrop
        {
            get { return AllowWebBrowserDrop; }
            set { AllowWebBrowserDrop = value; }
        }

        /// <summary>Creation options; the framework's WebBrowser needs none.</summary>
        public object CreationProperties { get; set; }

        /// <summary>Background as long as no page is loaded.</summary>
        public Color DefaultBackgroundColor { get; set; } = Color.White;

        /// <summary>Zoom of the page (1 = 100 %).</summary>
        public double ZoomFactor { get; set; } = 1d;
    }
}
