/*
 * Provides the shared paging, zoom and rotation logic for page previews. A subclass supplies
 * OpenPages, RenderPage and ClosePages, and may override PaintOverlay. LoadFile opens the pages
 * and shows page 0. After that, every change of page, zoom or rotation goes through showPage.
 * showPage renders the current page into a new image, applies that page's stored rotation and
 * hands the image to the picture box, which owns it until clearPicture disposes it. Page changes
 * raise PageIndexChanged, with isInternal set for keyboard paging.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ECMCommander.UI.Preview
{
    /// <summary>
    /// Base of the page previews (images, PDF): shows a page as an image, with
    /// zoom, rotation and paging (Page Up/Down; Ctrl+mouse wheel zooms).
    /// </summary>
    public abstract class PagedImagePreviewBase : PreviewControlBase, IPageablePreviewControl
    {
        private readonly PictureBox m_picture;
        /// <summary>
        /// Rotation is kept per page index and reapplied to each fresh render; pages without an
        /// entry are shown unrotated.
        /// </summary>
        private readonly Dictionary<int, RotateFlipType> m_rotation = new Dictionary<int, RotateFlipType>();
        private int m_pageIndex;
        private int m_pageCount;
        /// <summary>
        /// Zoom is stored in tenths, so 10 is 100 % and ZoomFactor divides by 10 (15 gives 1.5).
        /// </summary>
        private int m_zoom = 10;

        public event EventHandler<PageIndexChangedEventArgs> PageIndexChanged;

        protected PagedImagePreviewBase()
        {
            AutoScroll = true;
            BackColor = SystemColors.AppWorkspace;
            m_picture = new PictureBox { SizeMode = PictureBoxSizeMode.AutoSize, Location = new Point(0, 0), BackColor = Color.White };
            // The overlay is painted on the picture itself, with the current page and zoom, so it
            // scrolls and scales with the page.
            m_picture.Paint += (s, e) => PaintOverlay(e.Graphics, m_pageIndex, ZoomFactor);
            m_picture.MouseWheel += picture_MouseWheel;
            m_picture.Click += (s, e) => Focus();
            Controls.Add(m_picture);
        }

        /// <summary>Opens the file; returns the page count.</summary>
        protected abstract int OpenPages(string fileName);

        /// <summary>The page as an image at the given zoom (1 = 100 %).</summary>
        protected abstract Image RenderPage(int pageIndex, float zoomFactor);

        protected abstract void ClosePages();

        /// <summary>Draws over the page (e.g. notes).</summary>
        protected virtual void PaintOverlay(Graphics g, int pageIndex, float zoomFactor)
        {
        }

        protected float ZoomFactor
        {
            get { return m_zoom / 10f; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int PageCount
        {
            get { return m_pageCount; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int PageIndex
        {
            get { return m_pageIndex; }
            set { setPage(value, false); }
        }

        /// <summary>Zoom in tenths: 10 = 100 %, allowed from 1 to 80.</summary>
        [DefaultValue(10)]
        public int Zoom
        {
            get { return m_zoom; }
            set
            {
                // The value is clamped to 1..80 before rendering, e.g. 0 becomes 1 (10 %) and 100
                // becomes 80 (800 %).
                m_zoom = Math.Max(1, Math.Min(80, value));
                showPage();
            }
        }

        public void RotatePage()
        {
            if (m_pageCount == 0)
                return;
            RotateFlipType r;
            m_rotation.TryGetValue(m_pageIndex, out r);
            // The first four RotateFlipType values are the pure rotations, so each call adds 90°
            // clockwise and the fourth call returns to unrotated.
            m_rotation[m_pageIndex] = (RotateFlipType)(((int)r + 1) % 4);
            showPage();
        }

        /// <summary>Sets the zoom so that the page fits the width.</summary>
        public void ZoomToWidth()
        {
            if (m_pageCount == 0)
                return;
            // The page is rendered at 100 % only to measure it and is disposed right after.
            using (Image page = RenderPage(m_pageIndex, 1f))
                if (page != null && page.Width > 0)
                    Zoom = (int)Math.Floor(10.0 * (ClientSize.Width - SystemInformation.VerticalScrollBarWidth) / page.Width);
        }

        /// <summary>
        /// clearPicture releases the displayed render before ClosePages releases the source, and
        /// the rotations of the previous file are dropped.
        /// </summary>
        protected override void LoadFile(string fileName)
        {
            clearPicture();
            ClosePages();
            m_rotation.Clear();
            m_pageCount = OpenPages(fileName);
            m_pageIndex = 0;
            showPage();
            // This event is raised even when the index was already 0, so listeners learn about the
            // new document.
            PageIndexChanged?.Invoke(this, new PageIndexChangedEventArgs(0, false));
        }

        protected override void UnloadFile()
        {
            clearPicture();
            ClosePages();
            m_pageCount = 0;
            m_pageIndex = 0;
            m_rotation.Clear();
        }

        private void setPage(int index, bool isInternal)
        {
            if (m_pageCount == 0)
                return;
            // The index is clamped, so paging past the last page stays on it; an unchanged index
            // renders nothing and raises no event.
            index = Math.Max(0, Math.Min(m_pageCount - 1, index));
            if (index == m_pageIndex)
                return;
            m_pageIndex = index;
            showPage();
            PageIndexChanged?.Invoke(this, new PageIndexChangedEventArgs(index, isInternal));
        }

        private void showPage()
        {
            clearPicture();
            if (m_pageCount == 0)
                return;
            Image page = RenderPage(m_pageIndex, ZoomFactor);
            RotateFlipType r;
            if (page != null && m_rotation.TryGetValue(m_pageIndex, out r))
                page.RotateFlip(r);
            m_picture.Image = page;
            // Every new render scrolls back to the top left corner.
            AutoScrollPosition = new Point(0, 0);
        }

        private void clearPicture()
        {
            Image old = m_picture.Image;
            m_picture.Image = null;
            if (old != null)
                old.Dispose();
        }

        private void picture_MouseWheel(object sender, MouseEventArgs e)
        {
            if ((ModifierKeys & Keys.Control) == Keys.Control)
                Zoom = m_zoom + (e.Delta > 0 ? 1 : -1);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // keyData includes modifiers, so only plain Page Up and Page Down are handled here.
            if (keyData == Keys.PageDown || keyData == Keys.PageUp)
            {
                setPage(m_pageIndex + (keyData == Keys.PageDown ? 1 : -1), true);
                // The key is consumed even at the first or last page or with no pages loaded.
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
    }
}
