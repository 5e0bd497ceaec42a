using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Belveza.Imaging.PdfIum;

namespace ECMCommander.Helpers
{
    /// <summary>
    /// Full text of a postbox file: cached as a text file of the same name with the
    /// extension .txt beside it (as splitting writes it), else by text recognition.
    /// </summary>
    public static class DocumentFullTextHelper
    {
        private static readonly string[] m_tessdataCandidates =
        {
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tessdata"),
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OCR"),
        };

        public static string GetCacheFileName(string fileName)
        {
            return Path.ChangeExtension(fileName, ".txt");
        }

        /// <summary>The saved full text; empty when there is none (or the file itself is .txt).</summary>
        public static string ReadCachedFullText(string fileName)
        {
            string cache = GetCacheFileName(fileName);
            if (string.Equals(cache, fileName, StringComparison.OrdinalIgnoreCase) || !File.Exists(cache))
                return string.Empty;
            return File.ReadAllText(cache);
        }

        public static void SaveCachedFullText(string fileName, string text)
        {
            string cache = GetCacheFileName(fileName);
            if (!string.Equals(cache, fileName, StringComparison.OrdinalIgnoreCase))
                File.WriteAllText(cache, text ?? string.Empty);
        }

        /// <summary>
        /// Text recognition (Tesseract, German) over all pages of a PDF or image (each
        /// TIFF frame a page), 300 dpi. Pages without text are left out.
        /// </summary>
        /// <param name="pageSeparators">true: separate pages with a form feed (\f), else with a line break.</param>
        public static string ExtractOcrText(string fileName, bool pageSeparators)
        {
            string tessdata = m_tessdataCandidates.FirstOrDefault(d =>
                File.Exists(Path.Combine(d, "deu.traineddata")) || File.Exists(Path.Combine(d, "eng.traineddata")));
            if (tessdata == null)
                throw new InvalidOperationException("Kein Tesseract-Sprachdatenverzeichnis (tessdata) gefunden.");

            List<string> texts = new List<string>();
            using (Tesseract.TesseractEngine engine = new Tesseract.TesseractEngine(tessdata, "deu", Tesseract.EngineMode.Default))
            {
                foreach (Bitmap page in pageImages(fileName))
                {
                    using (page)
                    using (MemoryStream ms = new MemoryStream())
                    {
                        page.Save(ms, ImageFormat.Png);
                        using (Tesseract.Pix pix = Tesseract.Pix.LoadFromMemory(ms.ToArray()))
                        using (Tesseract.Page result = engine.Process(pix))
                            texts.Add(result.GetText() ?? string.Empty);
                    }
                }
            }
            return string.Join(pageSeparators ? "\f" : "\n", texts.Where(t => !string.IsNullOrWhiteSpace(t)));
        }

        private static IEnumerable<Bitmap> pageImages(string fileName)
        {
            if (string.Equals(Path.GetExtension(fileName), ".pdf", StringComparison.OrdinalIgnoreCase))
            {
                using (PDFIumFileHandle handle = new PDFIumFileHandle(fileName, null))
                {
                    int count = handle.GetPageCount();
                    for (int i = 0; i < count; i++)
                        yield return handle.GetPageImage(i, 300f);
                }
            }
            else
            {
                using (Image image = Image.FromFile(fileName))
                {
                    int frames = image.GetFrameCount(FrameDimension.Page);
                    for (int i = 0; i < frames; i++)
                    {
                        image.SelectActiveFrame(FrameDimension.Page, i);
                        yield return new Bitmap(image);
                    }
                }
            }
        }
    }
}
