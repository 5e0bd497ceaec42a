using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using ECMCommander.ComServer;
using ECMCommander.Localization;

namespace ECMCommander.Interfaces
{
    /// <summary>
    /// Eine Erweiterung, die den KI-Chat anbietet.
    /// </summary>
    public interface IAIExtension
    {
        void StartAIChat();
    }

    /// <summary>
    /// Umgebung des Clients: der Checkout-Ordner und das Auschecken von Dokumenten.
    /// </summary>
    public class ClientEnvironment
    {
        /// <summary>
        /// Ordner der ausgecheckten Dokumente (%APPDATA%\ECMCommander\Checkout); wird bei Bedarf angelegt.
        /// </summary>
        public string CheckoutDir
        {
            get
            {
                string dir = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "ECMCommander", "Checkout");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        /// <summary>
        /// Laedt das Dokument als "Kurzname_ID.ext" in den Checkout-Ordner und sperrt es fuer den
        /// angemeldeten Benutzer (wie der Checkout-Button des Hauptfensters).
        /// </summary>
        public string CheckoutDocument(string objectId)
        {
            ELOIXWrapper ix = AppEngine.IXWrapper;
            ELORepositoryNode node = ix.ReadNode(objectId);
            string fileName = Path.Combine(CheckoutDir, node.ShortName + "_" + node.ID + node.GetExtension());
            using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                string version = "";
                ix.DownloadDocument(node.GUID, stream, ref version, new ELOTransferStatus());
            }
            if (!node.IsLocked)
                ix.LockSord(node.GUID, false);
            return fileName;
        }
    }

    /// <summary>
    /// Zentrale Zugriffe der Anwendung: die aktuelle Repository-Verbindung, Benutzer,
    /// Baum-Symbole, Uebersetzung.
    /// </summary>
    public static class AppEngine
    {
        private static ImageList m_treeViewImages = null;

        /// <summary>
        /// Die Verbindung, an die das Hauptfenster gebunden ist; vor dem Hauptfenster die der Anmeldung.
        /// </summary>
        public static IELOIXWrapper IXWrapperInterface
        {
            get
            {
                IMainForm mainForm = ELOComServerStack.MainForm;
                return (mainForm != null ? mainForm.IXWrapper : null) ?? Program.ELOIXWrapper;
            }
        }

        /// <summary>Die aktuelle Verbindung als Index-Server-Wrapper (null bei anderen Wrappern).</summary>
        public static ELOIXWrapper IXWrapper
        {
            get { return IXWrapperInterface as ELOIXWrapper; }
        }

        public static ClientEnvironment Environment { get; } = new ClientEnvironment();

        /// <summary>Alle Benutzer des Repositorys der aktuellen Verbindung.</summary>
        public static ELOUserInfoList UserTable
        {
            get { return IXWrapperInterface.GetUserInfoList(); }
        }

        /// <summary>Skriptfehler anzeigen (sonst nur protokollieren).</summary>
        public static bool ShowScriptErrors { get; set; }

        /// <summary>Die KI-Erweiterung; null, solange keine geladen ist.</summary>
        public static IAIExtension AIExtensionObject { get; set; }

        /// <summary>
        /// Uebersetzt einen Text des Repositorys in die Sprache der Oberflaeche; ohne
        /// Uebersetzung gilt defaultText.
        /// </summary>
        public static string TranslateText(string text, string defaultText)
        {
            string translated;
            return Translator.TryTranslate(text, out translated) ? translated : defaultText;
        }

        /// <summary>
        /// Symbole der Repository-Eintraege, Schluessel "Type{Objekttyp}_0", bei leeren Ordnern
        /// "Type{Objekttyp}_1" (1..253 Ordner, 254 Dokument, 9999 Sonderknoten).
        /// </summary>
        public static ImageList TreeViewImages
        {
            get
            {
                if (m_treeViewImages == null)
                    m_treeViewImages = buildTreeViewImages();
                return m_treeViewImages;
            }
        }

        /// <summary>
        /// Verwirft die Symbole; der naechste Zugriff baut sie neu auf.
        /// </summary>
        public static void ResetImageSystem()
        {
            m_treeViewImages = null;
        }

        private static ImageList buildTreeViewImages()
        {
            ImageList images = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(16, 16) };
            // Ordnerebenen (Schrank, Ordner, Register ...) in abgestuften Farben
            Color[] folderColors = { Color.Goldenrod, Color.Gold, Color.Khaki, Color.LightSkyBlue, Color.LightGreen };
            for (int type = 1; type <= folderColors.Length; type++)
            {
                images.Images.Add("Type" + type + "_0", drawFolder(folderColors[type - 1], true));
                images.Images.Add("Type" + type + "_1", drawFolder(folderColors[type - 1], false));
            }
            images.Images.Add("Type254_0", drawDocument(Color.White));
            images.Images.Add("Type9999_0", drawDocument(Color.LightGray));
            return images;
        }

        private static Bitmap drawFolder(Color color, bool filled)
        {
            Bitmap bmp = new Bitmap(16, 16);
            using (Graphics g = Graphics.FromImage(bmp))
            using (Brush b = new SolidBrush(color))
            {
                g.FillRectangle(b, 1, 3, 6, 2);
                g.FillRectangle(b, 1, 4, 14, 10);
                g.DrawRectangle(Pens.DimGray, 1, 4, 13, 9);
                // ein gefuellter Ordner zeigt ein Blatt
                if (filled)
                    g.FillRectangle(Brushes.White, 3, 6, 9, 3);
            }
            return bmp;
        }

        private static Bitmap drawDocument(Color color)
        {
            Bitmap bmp = new Bitmap(16, 16);
            using (Graphics g = Graphics.FromImage(bmp))
            using (Brush b = new SolidBrush(color))
            {
                g.FillRectangle(b, 3, 1, 10, 14);
                g.DrawRectangle(Pens.DimGray, 3, 1, 9, 13);
                for (int y = 4; y < 13; y += 3)
                    g.DrawLine(Pens.SteelBlue, 5, y, 10, y);
            }
            return bmp;
        }
    }
}
