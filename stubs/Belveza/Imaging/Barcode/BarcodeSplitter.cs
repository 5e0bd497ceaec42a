// Stand-in for the maker's barcode split engine (Belveza.Imaging.Barcode), run by
// FormBarcodeClient: splits scanned files into documents at the pages that carry a barcode.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace Belveza.Imaging.Barcode
{
    public class BarcodeSplitter
    {
        private static readonly string[] InputExtensions = { ".pdf", ".tif", ".tiff", ".png", ".jpg", ".jpeg", ".bmp" };
        private readonly BarcodeSplitOptions m_options;

        public BarcodeSplitter(BarcodeSplitOptions options)
        {
            m_options = options;
        }

        /// <summary>Receives one line of text per step.</summary>
        public event Action<string> Progress;

        /// <summary>The input files: InputFile, or else the image and PDF files of InputPath.</summary>
        public List<string> GetInputFiles()
        {
            if (m_options.InputFile.Count > 0)
                return m_options.InputFile.ToList();
            if (string.IsNullOrEmpty(m_options.InputPath) || !Directory.Exists(m_options.InputPath))
                return new List<string>();
            return Directory.GetFiles(m_options.InputPath)
                .Where(f => InputExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
                .OrderBy(f => f, StringComparer.OrdinalIgnoreCase).ToList();
        }

        /// <summary>
        /// Splits every input file: a document starts at its first page and at every page with a
        /// barcode (with Multipage off, every page is a document). Each document is written as
        /// PDF to OutputPath; gives the files written. A file that fails is reported and skipped.
        /// </summary>
        public List<string> Run()
        {
            var written = new List<string>();
            using (var reader = new BarcodeReader(null) { ProfileName = m_options.ProfileName ?? BarcodeReader.DefaultProfile })
            {
                foreach (string input in GetInputFiles())
                {
                    try
                    {
                        written.AddRange(Split(reader, input));
                        if (m_options.ArchiveFiles)
                            Archive(input);
                    }
                    catch (Exception ex)
                    {
                        Report(Path.GetFileName(input) + ": Fehler - " + ex.Message);
                    }
                }
            }
            Report(written.Count + " Dokument(e) erzeugt.");
            return written;
        }

        private List<string> Split(BarcodeReader reader, string input)
        {
            // Pages of each document, with the barcodes found on its pages.
            var documents = new List<KeyValuePair<List<int>, List<Barcode>>>();
            var images = new List<Bitmap>();
            bool isPdf = string.Equals(Path.GetExtension(input), ".pdf", StringComparison.OrdinalIgnoreCase);
            try
            {
                foreach (var page in BarcodeReader.GetPages(input))
                {
                    List<Barcode> barcodes = reader.Read(page.Value);
                    Report(Path.GetFileName(input) + " Seite " + (page.Key + 1) + ": " +
                        (barcodes.Count == 0 ? "kein Barcode" : string.Join(", ", barcodes.Select(b => b.Type + " " + b.Text))));
                    if (documents.Count == 0 || barcodes.Count > 0 || !m_options.Multipage)
                        documents.Add(new KeyValuePair<List<int>, List<Barcode>>(new List<int>(), new List<Barcode>()));
                    documents.Last().Key.Add(page.Key);
                    documents.Last().Value.AddRange(barcodes);
                    if (isPdf)
                        page.Value.Dispose();
                    else
                        images.Add(page.Value);
                }

                string outputPath = string.IsNullOrEmpty(m_options.OutputPath) ? Path.GetDirectoryName(input) : m_options.OutputPath;
                Directory.CreateDirectory(outputPath);
                var written = new List<string>();
                PdfDocument source = isPdf ? PdfReader.Open(input, PdfDocumentOpenMode.Import) : null;
                for (int d = 0; d < documents.Count; d++)
                {
                    string output = Path.Combine(outputPath, Path.GetFileNameWithoutExtension(input) + "_" + (d + 1).ToString("000") + ".pdf");
                    using (var pdf = new PdfDocument())
                    {
                        foreach (int pageIndex in documents[d].Key)
                        {
                            if (source != null)
                                pdf.AddPage(source.Pages[pageIndex]);
                            else
                                AddImagePage(pdf, images[pageIndex]);
                        }
                        pdf.Save(output);
                    }
                    if (m_options.WriteMetaFiles)
                        WriteMetaFile(output, input, documents[d].Value);
                    written.Add(output);
                    Report("-> " + Path.GetFileName(output) + " (" + documents[d].Key.Count + " Seite(n))");
                }
                source?.Dispose();
                return written;
            }
            finally
            {
                images.ForEach(i => i.Dispose());
            }
        }

        private static void AddImagePage(PdfDocument pdf, Bitmap image)
        {
            using (var ms = new MemoryStream())
            {
                image.Save(ms, ImageFormat.Png);
                ms.Position = 0;
                using (XImage picture = XImage.FromStream(ms))
                {
                    // Images without a resolution count as 96 dpi.
                    double dpiX = image.HorizontalResolution > 1 ? image.HorizontalResolution : 96;
                    double dpiY = image.VerticalResolution > 1 ? image.VerticalResolution : 96;
                    PdfPage page = pdf.AddPage();
                    page.Width = XUnit.FromPoint(image.Width * 72.0 / dpiX);
                    page.Height = XUnit.FromPoint(image.Height * 72.0 / dpiY);
                    using (XGraphics g = XGraphics.FromPdfPage(page))
                        g.DrawImage(picture, 0, 0, page.Width.Point, page.Height.Point);
                }
            }
        }

        /// <summary>An INI text beside the document: its source and the barcodes found.</summary>
        private void WriteMetaFile(string output, string input, List<Barcode> barcodes)
        {
            var sb = new StringBuilder();
            sb.AppendLine("[Document]");
            sb.AppendLine("Source=" + input);
            sb.AppendLine("Profile=" + m_options.ProfileName);
            sb.AppendLine("[Barcodes]");
            sb.AppendLine("Count=" + barcodes.Count);
            for (int i = 0; i < barcodes.Count; i++)
            {
                sb.AppendLine("Type" + (i + 1) + "=" + barcodes[i].Type);
                sb.AppendLine("Value" + (i + 1) + "=" + barcodes[i].Text);
            }
            File.WriteAllText(output + "." + (string.IsNullOrEmpty(m_options.MetaFileFormat) ? "meta" : m_options.MetaFileFormat), sb.ToString(), Encoding.UTF8);
        }

        private void Archive(string input)
        {
            string archive = Path.Combine(Path.GetDirectoryName(input), "Archiv");
            Directory.CreateDirectory(archive);
            string target = Path.Combine(archive, Path.GetFileName(input));
            if (File.Exists(target))
                File.Delete(target);
            File.Move(input, target);
        }

        private void Report(string text)
        {
            Progress?.Invoke(text);
        }
    }
}
