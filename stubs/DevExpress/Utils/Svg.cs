// Stand-in for DevExpress.Utils.Svg: SVG images kept as their bytes and drawn to bitmaps
// by the Svg package (SvgImage, SvgBitmap, SvgImageCollection).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace DevExpress.Utils.Svg
{
    [Serializable]
    public class SvgImage
    {
        readonly byte[] m_data;
        [NonSerialized] Dictionary<Size, Image> m_cache;

        public SvgImage(byte[] data) { m_data = data; }

        public static SvgImage FromStream(Stream stream)
        {
            var ms = new MemoryStream();
            stream.CopyTo(ms);
            return new SvgImage(ms.ToArray());
        }

        public static SvgImage FromFile(string path) => new SvgImage(File.ReadAllBytes(path));

        /// <summary>Draws the image at the given size; null when the data is not drawable SVG.</summary>
        public Image Render(Size size)
        {
            if (m_cache == null) m_cache = new Dictionary<Size, Image>();
            if (m_cache.TryGetValue(size, out var img)) return img;
            try
            {
                using (var ms = new MemoryStream(m_data))
                {
                    var doc = global::Svg.SvgDocument.Open<global::Svg.SvgDocument>(ms);
                    img = doc.Draw(size.Width, size.Height);
                }
            }
            catch (Exception) { img = null; }
            return m_cache[size] = img;
        }
    }

    public class SvgBitmap
    {
        readonly SvgImage m_image;
        SvgBitmap(SvgImage image) { m_image = image; }
        public static SvgBitmap Create(SvgImage image) => new SvgBitmap(image);

        /// <summary>Draws the SVG image at the size; palette and the two flags change nothing here.</summary>
        public Image Render(Size size, object palette, DefaultBoolean useDefaultPalette, DefaultBoolean renderToBitmap)
            => m_image.Render(size);
    }

    /// <summary>A list of SVG images, used as the image list of a tree.</summary>
    public class SvgImageCollection : List<SvgImage>
    {
        /// <summary>The images drawn at 16x16 into a WinForms image list.</summary>
        public System.Windows.Forms.ImageList ToImageList()
        {
            var list = new System.Windows.Forms.ImageList { ImageSize = new Size(16, 16), ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit };
            foreach (var img in this) list.Images.Add(img?.Render(new Size(16, 16)) ?? new Bitmap(16, 16));
            return list;
        }
    }
}
