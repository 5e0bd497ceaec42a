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
    /// An extension that offers the AI chat.
    /// </summary>
    public interface IAIExtension
    {
        void StartAIChat();
    }

    /// <summary>
    /// Environment of the client: the checkout folder and checking out documents.
    /// </summary>
    public class ClientEnvironment
    {
        /// <summary>
        /// Folder of the checked-out documents (%APPDATA%\ECMCommander\Checkout); created when needed.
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
        /// Downloads the document as "Kurzname_ID.ext" into the checkout folder and locks it for the
        /// logged-in user (like the checkout button of the main window).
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
    /// Central access points of the application: the current repository connection, users,
    /// tree icons, translation.
    /// </summary>
    public static class AppEngine
    {
        private static ImageList m_treeViewImages = null;

        /// <summary>
        /// The connection the main window is bound to; before the main window, the one of the login.
        /// </summary>
        public static IELOIXWrapper IXWrapperInterface
        {
            get
            {
                IMainForm mainForm = ELOComServerStack.MainForm;
                return (mainForm != null ? mainForm.IXWrapper : null) ?? Program.ELOIXWrapper;
            }
        }

        /// <summary>The current connection as Index Server wrapper (null for other wrappers).</summary>
        public static ELOIXWrapper IXWrapper
        {
            get { return IXWrapperInterface as ELOIXWrapper; }
        }

        public static ClientEnvironment Environment { get; } = new ClientEnvironment();

        /// <summary>All users of the repository of the current connection.</summary>
        public static ELOUserInfoList UserTable
        {
            get { return IXWrapperInterface.GetUserInfoList(); }
        }

        /// <summary>Show script errors (else only log them).</summary>
        public static bool ShowScriptErrors { get; set; }

        /// <summary>The AI extension; null as long as none is loaded.</summary>
        public static IAIExtension AIExtensionObject { get; set; }

        /// <summary>
        /// Translates a text of the repository into the language of the user interface; without a
        /// translation, defaultText applies.
        /// </summary>
        public static string TranslateText(string text, string defaultText)
        {
            string translated;
            return Translator.TryTranslate(text, out translated) ? translated : defaultText;
        }

        /// <summary>
        /// Icons of the repository entries, key "Type{object type}_0", for empty folders
        /// "Type{object type}_1" (1..253 folders, 254 document, 9999 special node).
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
        /// Discards the icons; the next access builds them again.
        /// </summary>
        public static void ResetImageSystem()
        {
            m_treeViewImages = null;
        }

        private static ImageList buildTreeViewImages()
        {
            ImageList images = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(16, 16) };
            // Folder levels (cabinet, folder, register ...) in graded colours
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
                // a filled folder shows a sheet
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
