/*
 * Prints a file by first rendering all of its pages to an in-memory image list. renderPages picks
 * the renderer by extension: PDFium for .pdf, GDI+ frames for the listed image types, and text
 * layout for any other file. The images then go either to a PrintDocument, whose PrintPage handler
 * draws one image per call, or to a scrolling window when no printer is installed. The finally
 * block disposes every image once printing or the window returns.
 */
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
    /// Prints a file page by page: PDF pages, images (each TIFF frame a page) and text
    /// (set on A4 pages). When no printer is installed, a preview window shows the pages.
    /// </summary>
    public static class PrintDocumentHelper
    {
        /// <summary>
        /// Compared after lower-casing; a file that is neither .pdf nor in this list is read as
        /// text lines.
        /// </summary>
        private static readonly string[] m_imageExtensions = { ".bmp", ".png", ".jpg", ".jpeg", ".gif", ".tif", ".tiff" };
        /// <summary>
        /// Rendering resolution for PDF pages and text bitmaps; renderText scales its
        /// hundredths-of-an-inch sizes by it.
        /// </summary>
        private const int Dpi = 150;

        /// <param name="preview">true: show the print preview (printing happens there); false: straight to the default printer.</param>
        public static void PrintDocument(string fileName, bool preview)
        {
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
                throw new FileNotFoundException("Keine Datei zum Drucken vorhanden.", fileName);

            // Rendering happens before any print job or window exists, so an unreadable file
            // throws here.
            List<Image> pages = renderPages(fileName);
            try
            {
                if (PrinterSettings.InstalledPrinters.Count == 0)
                {
                    showPages(Path.GetFileName(fileName), pages);
                    return;
                }

                int pageIndex = 0;
                using (PrintDocument doc = new PrintDocument { DocumentName = Path.GetFileName(fileName) })
                {
                    // A PrintDocument can run more than once, for example once for the preview and
                    // again when printing from that dialog, so the counter restarts at each run.
                    doc.BeginPrint += (s, e) => pageIndex = 0;
                    doc.PrintPage += (s, e) =>
                    {
                        Image page = pages[pageIndex++];
                        Rectangle bounds = e.MarginBounds;
                        // Uniform scale that fits the page inside the margins: margins of 650×900
                        // and a 1240×1754 image give min(0.524, 0.513) = 0.513, so the height
                        // fills and the width becomes 636.
                        float scale = Math.Min((float)bounds.Width / page.Width, (float)bounds.Height / page.Height);
                        e.Graphics.DrawImage(page, bounds.Left, bounds.Top, page.Width * scale, page.Height * scale);
                        // Checked after the increment, so the job ends once the last image has
                        // been drawn.
                        e.HasMorePages = pageIndex < pages.Count;
                    };
                    if (preview)
                    {
                        using (PrintPreviewDialog dlg = new PrintPreviewDialog { Document = doc, Width = 800, Height = 900 })
                            dlg.ShowDialog();
                    }
                    else
                        doc.Print();
                }
            }
            finally
            {
                // Runs for the printer, preview and no-printer paths alike; the images must live
                // until here because PrintPage and the window draw them.
                foreach (Image page in pages)
                    page.Dispose();
            }
        }

        private static List<Image> renderPages(string fileName)
        {
            List<Image> pages = new List<Image>();
            string ext = Path.GetExtension(fileName).ToLowerInvariant();
            if (ext == ".pdf")
            {
                using (PDFIumFileHandle handle = new PDFIumFileHandle(fileName, null))
                {
                    int count = handle.GetPageCount();
                    for (int i = 0; i < count; i++)
                        pages.Add(handle.GetPageImage(i, Dpi));
                }
            }
            else if (Array.IndexOf(m_imageExtensions, ext) >= 0)
            {
                using (Image image = Image.FromFile(fileName))
                {
                    int frames = image.GetFrameCount(FrameDimension.Page);
                    for (int i = 0; i < frames; i++)
                    {
                        // Copies each page frame into its own Bitmap, because the source image is
                        // disposed after the loop.
                        image.SelectActiveFrame(FrameDimension.Page, i);
                        pages.Add(new Bitmap(image));
                    }
                }
            }
            else
                pages.AddRange(renderText(File.ReadAllLines(fileName)));
            return pages;
        }

        /// <summary>Sets text lines on A4 pages (2 cm margin, 9 pt fixed-width font).</summary>
        private static IEnumerable<Image> renderText(string[] lines)
        {
            // A4 is 8.27×11.69 inches; at 150 dpi this gives 1240×1753 pixels, and a margin of
            // 0.79 inch gives 118 pixels.
            Size a4 = new Size(827 * Dpi / 100, 1169 * Dpi / 100);
            int margin = 79 * Dpi / 100;
            int line = 0;
            using (Font font = new Font(FontFamily.GenericMonospace, 9f))
            {
                // The do-while yields one blank page for an empty file, so the page list is never
                // empty.
                do
                {
                    Bitmap page = new Bitmap(a4.Width, a4.Height);
                    page.SetResolution(Dpi, Dpi);
                    using (Graphics g = Graphics.FromImage(page))
                    {
                        g.Clear(Color.White);
                        float lineHeight = font.GetHeight(g);
                        // The line index persists across pages, so each new page continues at the
                        // first line that did not fit on the previous one.
                        for (float y = margin; line < lines.Length && y + lineHeight <= a4.Height - margin; y += lineHeight)
                            g.DrawString(lines[line++], font, Brushes.Black, margin, y);
                    }
                    yield return page;
                }
                while (line < lines.Length);
            }
        }

        /// <summary>Preview without a printer: the pages one below the other in a window.</summary>
        private static void showPages(string title, List<Image> pages)
        {
            using (Form form = new Form { Text = title, Width = 800, Height = 900, StartPosition = FormStartPosition.CenterScreen })
            {
                FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true, FlowDirection = FlowDirection.TopDown, WrapContents = false, BackColor = Color.Gray };
                foreach (Image page in pages)
                {
                    // Fixed display width with the aspect ratio kept: 1240×1753 becomes 720×1017.
                    // Math.Max avoids division by zero.
                    int width = 720;
                    panel.Controls.Add(new PictureBox { Image = page, SizeMode = PictureBoxSizeMode.Zoom, Width = width, Height = page.Height * width / Math.Max(1, page.Width), Margin = new Padding(20, 10, 10, 10) });
                }
                form.Controls.Add(panel);
                // The dialog is modal, so the images are disposed only after the window closes.
                form.ShowDialog();
            }
        }
    }
}
