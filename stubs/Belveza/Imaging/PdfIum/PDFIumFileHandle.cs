// The maker's Belveza.Imaging.PdfIum.PDFIumFileHandle: a thin wrapper that hands on to PDFium's C API
// (libpdfium.so of the bblanchon.PDFium.Linux package, copied beside the program by the build).
// PDFium is not thread-safe, so every call runs under one lock.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace Belveza.Imaging.PdfIum
{
    public class PDFIumFileHandle : IDisposable
    {
        private static readonly object s_lock = new object();
        private IntPtr m_document;

        static PDFIumFileHandle()
        {
            FPDF_InitLibrary();
        }

        public PDFIumFileHandle(string fileName, string password)
        {
            lock (s_lock)
                m_document = FPDF_LoadDocument(fileName, password);
            if (m_document == IntPtr.Zero)
                throw new IOException("PDF-Dokument kann nicht geöffnet werden: " + fileName);
        }

        public int GetPageCount()
        {
            lock (s_lock)
                return FPDF_GetPageCount(m_document);
        }

        /// <summary>The page (from 0) as an image of dpi dots per inch.</summary>
        public Bitmap GetPageImage(int pageIndex, float dpi)
        {
            lock (s_lock)
            {
                IntPtr page = FPDF_LoadPage(m_document, pageIndex);
                if (page == IntPtr.Zero)
                    throw new ArgumentOutOfRangeException(nameof(pageIndex));
                try
                {
                    double scale = dpi / 72.0;
                    int width = Math.Max(1, (int)Math.Round(FPDF_GetPageWidthF(page) * scale));
                    int height = Math.Max(1, (int)Math.Round(FPDF_GetPageHeightF(page) * scale));
                    var bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
                    bitmap.SetResolution(dpi, dpi);
                    BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                    try
                    {
                        IntPtr target = FPDFBitmap_CreateEx(width, height, FPDFBitmap_BGRA, data.Scan0, data.Stride);
                        FPDFBitmap_FillRect(target, 0, 0, width, height, 0xFFFFFFFF);
                        FPDF_RenderPageBitmap(target, page, 0, 0, width, height, 0, FPDF_ANNOT);
                        FPDFBitmap_Destroy(target);
                    }
                    finally
                    {
                        bitmap.UnlockBits(data);
                    }
                    return bitmap;
                }
                finally
                {
                    FPDF_ClosePage(page);
                }
            }
        }

        public void Dispose()
        {
            lock (s_lock)
            {
                if (m_document != IntPtr.Zero)
                    FPDF_CloseDocument(m_document);
                m_document = IntPtr.Zero;
            }
        }

        private const int FPDFBitmap_BGRA = 4;
        private const int FPDF_ANNOT = 0x01;

        [DllImport("pdfium")]
        private static extern void FPDF_InitLibrary();
        [DllImport("pdfium")]
        private static extern IntPtr FPDF_LoadDocument([MarshalAs(UnmanagedType.LPUTF8Str)] string filePath, [MarshalAs(UnmanagedType.LPUTF8Str)] string password);
        [DllImport("pdfium")]
        private static extern void FPDF_CloseDocument(IntPtr document);
        [DllImport("pdfium")]
        private static extern int FPDF_GetPageCount(IntPtr document);
        [DllImport("pdfium")]
        private static extern IntPtr FPDF_LoadPage(IntPtr document, int pageIndex);
        [DllImport("pdfium")]
        private static extern void FPDF_ClosePage(IntPtr page);
        [DllImport("pdfium")]
        private static extern float FPDF_GetPageWidthF(IntPtr page);
        [DllImport("pdfium")]
        private static extern float FPDF_GetPageHeightF(IntPtr page);
        [DllImport("pdfium")]
        private static extern IntPtr FPDFBitmap_CreateEx(int width, int height, int format, IntPtr firstScan, int stride);
        [DllImport("pdfium")]
        private static extern void FPDFBitmap_FillRect(IntPtr bitmap, int left, int top, int width, int height, uint color);
        [DllImport("pdfium")]
        private static extern void FPDF_RenderPageBitmap(IntPtr bitmap, IntPtr page, int startX, int startY, int sizeX, int sizeY, int rotate, int flags);
        [DllImport("pdfium")]
        private static extern void FPDFBitmap_Destroy(IntPtr bitmap);
    }
}
