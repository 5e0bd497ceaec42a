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
    /// Bilddateien (auch mehrseitige TIFF) als Bild; die Notizen des Objekts werden auf ihrer Seite gezeigt.
    /// </summary>
    public class PreviewImageControl : PagedImagePreviewBase
    {
        private MemoryStream m_stream;
        private Image m_image;
        private bool m_showNotes = true;

        /// <summary>Die Notizen des angezeigten Objekts.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ELONoteCollection NoteItems { get; set; }

        /// <summary>GUID des Objekts, zu dem die Notizen gehoeren.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ObjectGUID { get; set; }

        /// <summary>Die angezeigte Seite (wie PageIndex).</summary>
        [DefaultValue(0)]
        public int FocusedIndex
        {
            get { return PageIndex; }
            set { PageIndex = value; }
        }

        /// <summary>Notizen auf der Seite zeigen.</summary>
        [DefaultValue(true)]
        public bool ShowNotes
        {
            get { return m_showNotes; }
            set
            {
                m_showNotes = value;
                Invalidate(true);
            }
        }

        /// <summary>Richtet das Kontextmenue der Vorschau ein (einmal, nach dem Anlegen des Hauptfensters).</summary>
        public void Init()
        {
            if (ContextMenuStrip != null)
                return;
            ContextMenuStrip menu = new ContextMenuStrip();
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
            // Das Bild wird aus dem Speicher gelesen, damit die Datei nicht gesperrt bleibt.
            m_stream = new MemoryStream(File.ReadAllBytes(fileName));
            m_image = Image.FromStream(m_stream);
            try
            {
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
            if (pageIndex > 0)
                m_image.SelectActiveFrame(FrameDimension.Page, pageIndex);
            int w = Math.Max(1, (int)(m_image.Width * zoomFactor));
            int h = Math.Max(1, (int)(m_image.Height * zoomFactor));
            Bitmap page = new Bitmap(w, h);
            using (Graphics g = Graphics.FromImage(page))
            {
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
            m_image = null;
            if (m_stream != null)
                m_stream.Dispose();
            m_stream = null;
        }

        protected override void PaintOverlay(Graphics g, int pageIndex, float zoomFactor)
        {
            if (!m_showNotes || NoteItems == null)
                return;
            using (Font font = new Font(Font.FontFamily, 8f * zoomFactor))
            {
                foreach (ELONote note in NoteItems)
                {
                    if (Math.Max(0, note.PageIndex) != pageIndex)
                        continue;
                    // Notizen ohne Groesse bekommen einen Zettel fuer ihren Text.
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
