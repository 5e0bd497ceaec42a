/*
 * Displays image files, multi-page TIFF included, as a paged preview with the object's notes drawn
 * on their pages. OpenPages loads the file into memory and counts its frames. RenderPage draws the
 * requested frame scaled into a new bitmap that the base class then owns. PaintOverlay draws the
 * notes of the current page at the current zoom. Init adds a context menu that drives the base
 * class's zoom, rotation and fit-to-width, and the ShowNotes switch.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;

namespace ECMCommander.UI.Preview
{
    /// <summary>
    /// Image files (multi-page TIFF too) as an image; the object's notes are shown on their page.
    /// </summary>
    public class PreviewImageControl : PagedImagePreviewBase
    {
        /// <summary>
        /// The stream has to stay open as long as m_image, because GDI+ reads an image lazily from
        /// its stream; ClosePages disposes both.
        /// </summary>
        private MemoryStream m_stream;
        private Image m_image;
        private bool m_showNotes = true;

        /// <summary>The notes of the displayed object.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ELONoteCollection NoteItems { get; set; }

        /// <summary>GUID of the object the notes belong to.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ObjectGUID { get; set; }

        /// <summary>The displayed page (like PageIndex).</summary>
        [DefaultValue(0)]
        public int FocusedIndex
        {
            get { return PageIndex; }
            set { PageIndex = value; }
        }

        /// <summary>Show notes on the page.</summary>
        [DefaultValue(true)]
        public bool ShowNotes
        {
            get { return m_showNotes; }
            set
            {
                m_showNotes = value;
                // Invalidating the children too repaints the picture box, where the notes are
                // drawn.
                Invalidate(true);
            }
        }

        /// <summary>Sets up the preview's context menu (once, after the main window is created).</summary>
        public void Init()
        {
            // A menu that is already set means Init has run before, so repeated calls add nothing.
            if (ContextMenuStrip != null)
                return;
            ContextMenuStrip menu = new ContextMenuStrip();
            // Each step is 2 tenths, i.e. 20 %, clamped by the Zoom setter to 10 % to 800 %.
            menu.Items.Add("Vergrößern", null, (s, e) => Zoom = Zoom + 2);
            menu.Items.Add("Verkleinern", null, (s, e) => Zoom = Zoom - 2);
            menu.Items.Add("Originalgröße", null, (s, e) => Zoom = 10);
            menu.Items.Add("Seitenbreite", null, (s, e) => ZoomToWidth());
            menu.Items.Add("Drehen", null, (s, e) => RotatePage());
            menu.Items.Add(new ToolStripSeparator());
            ToolStripMenuItem notes = new ToolStripMenuItem("Notizen anzeigen") { Checked = m_showNotes, CheckOnClick = true };
            notes.CheckedChanged += (s, e) => ShowNotes = notes.Checked;
            menu.Items.Add(notes);
            ContextMenuStrip = menu;
            foreach (Control c in Controls)
                c.ContextMenuStrip = menu;
        }

        protected override int OpenPages(string fileName)
        {
            // The image is read from memory so that the file does not stay locked.
            m_stream = new MemoryStream(File.ReadAllBytes(fileName));
            m_image = Image.FromStream(m_stream);
            try
            {
                // At least one page is reported; images without a page dimension throw here and
                // count as one page.
                return Math.Max(1, m_image.GetFrameCount(FrameDimension.Page));
            }
            catch (Exception)
            {
                return 1;
            }
        }

        protected override Image RenderPage(int pageIndex, float zoomFactor)
        {
            if (m_image == null)
                return null;
            // Only pages after the first need a frame switch, because the active frame is reset to
            // 0 after every render.
            if (pageIndex > 0)
                m_image.SelectActiveFrame(FrameDimension.Page, pageIndex);
            int w = Math.Max(1, (int)(m_image.Width * zoomFactor));
            // The size scales with the zoom and is at least 1 pixel, e.g. 850 px at 1.5 gives
            // 1275, and 5 px at 0.1 gives 1 instead of 0.
            int h = Math.Max(1, (int)(m_image.Height * zoomFactor));
            Bitmap page = new Bitmap(w, h);
            using (Graphics g = Graphics.FromImage(page))
            {
                // The white fill is the background behind transparent images.
                g.Clear(Color.White);
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.DrawImage(m_image, 0, 0, w, h);
            }
            if (pageIndex > 0)
                m_image.SelectActiveFrame(FrameDimension.Page, 0);
            return page;
        }

        protected override void ClosePages()
        {
            if (m_image != null)
                m_image.Dispose();
            // After closing, RenderPage returns null until a file is opened again.
            m_image = null;
            if (m_stream != null)
                m_stream.Dispose();
            m_stream = null;
        }

        protected override void PaintOverlay(Graphics g, int pageIndex, float zoomFactor)
        {
            if (!m_showNotes || NoteItems == null)
                return;
            // The font scales with the zoom (8 pt at 100 %) and is created and disposed on every
            // paint.
            using (Font font = new Font(Font.FontFamily, 8f * zoomFactor))
            {
                foreach (ELONote note in NoteItems)
                {
                    // Notes with a negative page index are drawn on the first page.
                    if (Math.Max(0, note.PageIndex) != pageIndex)
                        continue;
                    // Notes without a size get a sticky note for their text.
                    SizeF textSize = g.MeasureString(note.Text ?? string.Empty, font, (int)(200 * zoomFactor));
                    RectangleF r = new RectangleF(note.XPos * zoomFactor, note.YPos * zoomFactor,
                        note.Width > 0 ? note.Width * zoomFactor : textSize.Width + 6, note.Height > 0 ? note.Height * zoomFactor : textSize.Height + 6);
                    using (Brush b = new SolidBrush(Color.FromArgb(200, 255, 245, 150)))
                        g.FillRectangle(b, r);
                    g.DrawRectangle(Pens.Goldenrod, r.X, r.Y, r.Width, r.Height);
                    g.DrawString(note.Text ?? string.Empty, font, Brushes.Black, RectangleF.Inflate(r, -3, -3));
                }
            }
        }
    }
}
