/*
 * Two PDF previews built on PDFIumFileHandle. PreviewPDFControl gives the paged image base an open
 * document, renders single pages on request and disposes the handle when the pages are closed.
 * PreviewAcrobatControl opens a handle only to count the pages, then shows a summary panel with an
 * open button and the document's extracted text.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Belveza.Imaging.DX;
using Belveza.Imaging.PdfIum;

namespace ECMCommander.UI.Preview
{
    /// <summary>
    /// PDF files as page images, rendered by Belveza.Imaging.
    /// </summary>
    public class PreviewPDFControl : PagedImagePreviewBase
    {
        /// <summary>
        /// Open from OpenPages until ClosePages, and shared by every RenderPage call in between.
        /// </summary>
        private PDFIumFileHandle m_pdf;

        protected override int OpenPages(string fileName)
        {
            m_pdf = new PDFIumFileHandle(fileName, null);
            return m_pdf.GetPageCount();
        }

        protected override Image RenderPage(int pageIndex, float zoomFactor)
        {
            // The resolution scales with the zoom, so a factor of 1.5 renders at 144 dpi. Without
            // an open document the result is null.
            return m_pdf == null ? null : m_pdf.GetPageImage(pageIndex, 96f * zoomFactor);
        }

        protected override void ClosePages()
        {
            if (m_pdf != null)
                m_pdf.Dispose();
            // Set back to null so that later RenderPage calls return null.
            m_pdf = null;
        }
    }

    /// <summary>
    /// PDF for Acrobat: page count and text of the document; Acrobat (or the system's PDF
    /// viewer) opens the file at the push of a button.
    /// </summary>
    public class PreviewAcrobatControl : PreviewControlBase
    {
        private readonly ExternalFilePanel m_panel;
        private readonly TextBox m_text;

        public PreviewAcrobatControl()
        {
            m_panel = new ExternalFilePanel { Dock = DockStyle.Top, Height = 140, OpenCaption = "Im PDF-Betrachter öffnen" };
            m_text = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, BackColor = SystemColors.Window };
            Controls.Add(m_text);
            Controls.Add(m_panel);
        }

        protected override void LoadFile(string fileName)
        {
            int pages = 0;
            // Any failure to open or count the pages counts as zero pages, and the panel then
            // reports the PDF as not readable.
            try
            {
                using (PDFIumFileHandle pdf = new PDFIumFileHandle(fileName, null))
                    pages = pdf.GetPageCount();
            }
            catch (Exception)
            {
                pages = 0;
            }
            m_panel.ShowFile(fileName, pages > 0 ? "PDF-Dokument mit " + pages + " Seite(n)" : "PDF-Dokument (nicht lesbar)");
            // Bare "\n" line breaks are turned into the system's line break so the multiline
            // TextBox shows them as new lines.
            m_text.Text = DevExpressTools.ExtractText(fileName, false, false).Replace("\n", Environment.NewLine);
        }

        protected override void UnloadFile()
        {
            m_panel.Clear();
            m_text.Text = string.Empty;
        }
    }
}
