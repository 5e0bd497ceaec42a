// Stand-in for the maker's Belveza.Imaging.PdfIum.PDFIumFileHandle (a PDF renderer handle), as the
// split dialog uses it. The page count and page sizes are read with PDFsharp. No renderer is
// rebuilt: a page image is a white page of the page's size at the given resolution, with the
// images placed on the page (as on scanned pages) drawn into it, read with PdfPig.
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using UglyToad.PdfPig.Content;

namespace Belveza.Imaging.PdfIum
{
    public class PDFIumFileHandle : IDisposable
    {
        private readonly PdfSharp.Pdf.PdfDocument m_document;
        private readonly UglyToad.PdfPig.PdfDocument m_images;

        public PDFIumFileHandle(string fileName, string password)
        {
            m_document = string.IsNullOrEmpty(password)
                ? PdfReader.Open(fileName, PdfDocumentOpenMode.Import)
                : PdfReader.Open(fileName, password, PdfDocumentOpenMode.Import);
            m_images = UglyToad.PdfPig.PdfDocument.Open(fileName, new UglyToad.PdfPig.ParsingOptions { Password = password });
        }

        public int GetPageCount()
        {
            return m_document.PageCount;
        }

        /// <summary>The page (from 0) as an image of dpi dots per inch.</summary>
        public Bitmap GetPageImage(int pageIndex, float dpi)
        {
            PdfPage page = m_document.Pages[pageIndex];
            double scale = dpi / 72.0;
            var bitmap = new Bitmap(Math.Max(1, (int)Math.Round(page.Width.Point * scale)), Math.Max(1, (int)Math.Round(page.Height.Point * scale)));
            bitmap.SetResolution(dpi, dpi);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.White);
                Page content = m_images.GetPage(pageIndex + 1);
                foreach (IPdfImage image in content.GetImages())
                {
                    using (Image picture = ToImage(image))
                    {
                        if (picture == null)
                            continue;
                        // PDF coordinates start bottom left, bitmap coordinates top left.
                        var r = image.Bounds;
                        g.DrawImage(picture, (float)(r.Left * scale), (float)((content.Height - r.Top) * scale), (float)(r.Width * scale), (float)(r.Height * scale));
                    }
                }
            }
            return bitmap;
        }

        /// <summary>The image as decoded by PdfPig, or the JPEG data of a DCT image; null when neither works.</summary>
        private static Image ToImage(IPdfImage image)
        {
            byte[] png;
            byte[] data = image.TryGetPng(out png) ? png : image.RawBytes.ToArray();
            try
            {
                using (var ms = new MemoryStream(data))
                    return new Bitmap(Image.FromStream(ms));
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        public void Dispose()
        {
            m_document.Dispose();
            m_images.Dispose();
        }
    }
}
