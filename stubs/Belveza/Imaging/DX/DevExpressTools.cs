// Stand-in for the maker's Belveza.Imaging.DX.DevExpressTools (text extraction that the maker does
// with DevExpress document servers): the text of a PDF (through PdfPig) or of a plain text file.
using System;
using System.IO;
using System.Linq;

namespace Belveza.Imaging.DX
{
    public static class DevExpressTools
    {
        private static readonly string[] TextExtensions = { ".txt", ".csv", ".xml", ".htm", ".html", ".json", ".log", ".md", ".js", ".vbs", ".ini" };

        /// <summary>
        /// The text of the file: PDF pages are separated by a form feed with pageBreaks, else by a
        /// line break. Other file types give an empty string. When reading fails, throwOnError
        /// decides between the exception and an empty string.
        /// </summary>
        public static string ExtractText(string fileName, bool pageBreaks, bool throwOnError)
        {
            try
            {
                string extension = Path.GetExtension(fileName).ToLowerInvariant();
                if (extension == ".pdf")
                {
                    using (var document = UglyToad.PdfPig.PdfDocument.Open(fileName))
                        return string.Join(pageBreaks ? "\f" : "\n", document.GetPages().Select(p => p.Text));
                }
                if (TextExtensions.Contains(extension))
                    return File.ReadAllText(fileName);
                return string.Empty;
            }
            catch (Exception)
            {
                if (throwOnError)
                    throw;
                return string.Empty;
            }
        }
    }
}
