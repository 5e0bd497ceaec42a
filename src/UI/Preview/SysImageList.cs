using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace ECMCommander.UI.Preview
{
    public enum SysImageListSize
    {
        SmallIcons = 16,
        LargeIcons = 32
    }

    /// <summary>
    /// Icons of files by their extension, created once per extension: the icon the system
    /// associates with the file where there is one, otherwise a drawn sheet with the extension.
    /// </summary>
    public class SysImageList : IDisposable
    {
        private readonly int m_size;
        private readonly List<Icon> m_icons = new List<Icon>();
        private readonly List<Bitmap> m_bitmaps = new List<Bitmap>();
        private readonly Dictionary<string, int> m_indexByKey = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        public SysImageList(SysImageListSize size)
        {
            m_size = (int)size;
        }

        /// <summary>
        /// Index of a file's icon; with forceLoadFromDisk the icon of the existing
        /// file itself is read instead of the one of its extension.
        /// </summary>
        public int IconIndex(string fileName, bool forceLoadFromDisk)
        {
            string ext = Path.GetExtension(fileName ?? string.Empty);
            string key = forceLoadFromDisk && File.Exists(fileName) ? fileName : ext;
            int index;
            if (m_indexByKey.TryGetValue(key, out index))
                return index;

            Icon icon = null;
            if (File.Exists(fileName))
            {
                try
                {
                    using (System.Drawing.Icon associated = System.Drawing.Icon.ExtractAssociatedIcon(fileName))
                        if (associated != null)
                            icon = new System.Drawing.Icon(associated, m_size, m_size);
                    // without an icon of this size (e.g. under Mono) one is drawn
                    if (icon != null && icon.Width != m_size)
                    {
                        icon.Dispose();
                        icon = null;
                    }
                }
                catch (Exception)
                {
                    icon = null;
                }
            }
            if (icon == null)
                icon = drawIcon(ext);

            m_icons.Add(icon);
            index = m_icons.Count - 1;
            m_indexByKey[key] = index;
            return index;
        }

        public Icon Icon(int index)
        {
            return index >= 0 && index < m_icons.Count ? m_icons[index] : null;
        }

        private Icon drawIcon(string ext)
        {
            // The bitmap lives as long as the icon created from it.
            Bitmap bmp = new Bitmap(m_size, m_size);
            m_bitmaps.Add(bmp);
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.Transparent);
                    Rectangle page = new Rectangle(m_size / 8, 0, m_size * 3 / 4 - 1, m_size - 1);
                    g.FillRectangle(Brushes.White, page);
                    g.DrawRectangle(Pens.DimGray, page);
                    string text = ext.TrimStart('.').ToUpperInvariant();
                    if (text.Length > 3) text = text.Substring(0, 3);
                    using (Font f = new Font(FontFamily.GenericSansSerif, Math.Max(4f, m_size / 4f), GraphicsUnit.Pixel))
                    using (StringFormat sf = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                        g.DrawString(text, f, Brushes.SteelBlue, page, sf);
                }
                IntPtr handle = bmp.GetHicon();
                return System.Drawing.Icon.FromHandle(handle);
            }
        }

        public void Dispose()
        {
            foreach (Icon icon in m_icons)
                icon.Dispose();
            m_icons.Clear();
            foreach (Bitmap bmp in m_bitmaps)
                bmp.Dispose();
            m_bitmaps.Clear();
            m_indexByKey.Clear();
        }
    }
}
