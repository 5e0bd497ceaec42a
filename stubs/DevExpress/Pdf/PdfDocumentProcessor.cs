// Stand-in for DevExpress.Pdf.PdfDocumentProcessor: creating a document, appending the pages of
// another, deleting pages and saving, handed on to PDFsharp.
using System;
using System.Collections.Generic;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace DevExpress.Pdf
{
    public class PdfPageList
    {
        readonly PdfSharp.Pdf.PdfDocument m_doc;
        internal PdfPageList(PdfSharp.Pdf.PdfDocument doc) { m_doc = doc; }
        public int Count => m_doc.PageCount;
    }

    public class PdfDocumentInfo
    {
        internal PdfDocumentInfo(PdfSharp.Pdf.PdfDocument doc) { Pages = new PdfPageList(doc); }
        public PdfPageList Pages { get; }
    }

    public class PdfDocumentProcessor : IDisposable
    {
        PdfSharp.Pdf.PdfDocument m_doc;

        /// <summary>The open document; null before one is created or loaded.</summary>
        public PdfDocumentInfo Document => m_doc == null ? null : new PdfDocumentInfo(m_doc);

        public void CreateEmptyDocument()
        {
            m_doc?.Dispose();
            m_doc = new PdfSharp.Pdf.PdfDocument();
        }

        /// <summary>Appends all pages of the file to the open document.</summary>
        public void AppendDocument(string path)
        {
            if (m_doc == null) CreateEmptyDocument();
            using (var src = PdfReader.Open(path, PdfDocumentOpenMode.Import))
                for (int i = 0; i < src.PageCount; i++) m_doc.AddPage(src.Pages[i]);
        }

        /// <summary>Deletes the pages with the given one-based numbers, in the order given.</summary>
        public void DeletePages(IEnumerable<int> pageNumbers)
        {
            foreach (int n in pageNumbers) m_doc.Pages.RemoveAt(n - 1);
        }

        public void SaveDocument(string path) => m_doc.Save(path);

        public void CloseDocument()
        {
            m_doc?.Dispose();
            m_doc = null;
        }

        public void Dispose() => CloseDocument();
    }
}
