using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using Belveza.Imaging.PdfIum;

namespace ECMCommander
{
    /// <summary>
    /// Druckt eine Datei: PDF-Seiten und Bilder (jedes Bild, jeder TIFF-Rahmen eine Seite)
    /// seitenfuellend, alles andere als Text.
    /// </summary>
    public static class PrintDocumentHelper
    {
        private static readonly string[] m_imageExtensions = { ".bmp", ".png", ".jpg", ".jpeg", ".gif", ".tif", ".tiff" };

        /// <param name="preview">true: Druckvorschau zeigen (dort wird gedruckt); false: direkt auf den Standarddrucker.</param>
        public static void PrintDocument(string fileName, bool preview)
        {
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
                throw new FileNotFoundException("Keine Datei zum Drucken vorhanden.", fileName);

            string ext = Path.GetExtension(fileName).ToLowerInvariant();
            List<Image> pages = null;
            string[] lines = null;
            if (ext == ".pdf")
                pages = loadPdfPages(fileName);
            else if (Array.IndexOf(m_imageExtensions, ext) >= 0)
                pages = loadImagePages(fileName);
            else
                lines = File.ReadAllLines(fileName);

            int pageIndex = 0;
            int lineIndex = 0;
            using (PrintDocument doc = new PrintDocument { DocumentName = Path.GetFileName(fileName) })
            using (Font font = new Font(FontFamily.GenericMonospace, 9f))
            {
                doc.BeginPrint += (s, e) => { pageIndex = 0; lineIndex = 0; };
                doc.PrintPage += (s, e) =>
                {
                    if (pages != null)
                    {
                        drawScaled(e.Graphics, pages[pageIndex], e.MarginBounds);
                        pageIndex++;
                        e.HasMorePages = pageIndex < pages.Count;
                    }
                    else
                    {
                        float y = e.MarginBounds.Top;
                        float lineHeight = font.GetHeight(e.Graphics);
                        while (lineIndex < lines.Length && y + lineHeight <= e.MarginBounds.Bottom)
                        {
                            e.Graphics.DrawString(lines[lineIndex++], font, Brushes.Black, e.MarginBounds.Left, y);
                            y += lineHeight;
                        }
                        e.HasMorePages = lineIndex < lines.Length;
                    }
                };

                try
                {
                    if (preview)
                    {
                        using (PrintPreviewDialog dlg = new PrintPreviewDialog { Document = doc, Width = 800, Height = 900 })
                            dlg.ShowDialog();
                    }
                    else
                        doc.Print();
                }
                finally
                {
                    if (pages != null)
                        foreach (Image page in pages)
                            page.Dispose();
                }
            }
        }

        private static List<Image> loadPdfPages(string fileName)
        {
            List<Image> pages = new List<Image>();
            using (PDFIumFileHandle handle = new PDFIumFileHandle(fileName, null))
            {
                int count = handle.GetPageCount();
                for (int i = 0; i < count; i++)
                    pages.Add(handle.GetPageImage(i, 150f));
            }
            return pages;
        }

        private static List<Image> loadImagePages(string fileName)
        {
            List<Image> pages = new List<Image>();
            using (Image image = Image.FromFile(fileName))
            {
                int frames = image.GetFrameCount(FrameDimension.Page);
                for (int i = 0; i < frames; i++)
                {
                    image.SelectActiveFrame(FrameDimension.Page, i);
                    pages.Add(new Bitmap(image));
                }
            }
            return pages;
        }

        private static void drawScaled(Graphics g, Image image, Rectangle bounds)
        {
            float scale = Math.Min((float)bounds.Width / image.Width, (float)bounds.Height / image.Height);
            g.DrawImage(image, bounds.Left, bounds.Top, image.Width * scale, image.Height * scale);
        }
    }
}
