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
    /// Volltext einer Postbox-Datei: zwischengespeichert als Textdatei gleichen Namens mit der
    /// Endung .txt daneben (wie das Aufteilen sie schreibt), sonst per Texterkennung.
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

        /// <summary>Der gespeicherte Volltext; leer, wenn keiner vorhanden ist (oder die Datei selbst .txt ist).</summary>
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
        /// Texterkennung (Tesseract, deutsch) ueber alle Seiten eines PDFs oder Bildes (jeder
        /// TIFF-Rahmen eine Seite), 300 dpi. Seiten ohne Text entfallen.
        /// </summary>
        /// <param name="pageSeparators">true: Seiten mit Seitenvorschub (\f) trennen, sonst mit Zeilenumbruch.</param>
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
