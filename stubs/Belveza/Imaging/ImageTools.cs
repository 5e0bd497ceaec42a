// Stand-in for the maker's Belveza.Imaging.ImageTools: blank page detection for the split dialog.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Belveza.Imaging
{
    public static class ImageTools
    {
        /// <summary>
        /// A page is blank when at least threshold percent of its pixels are near white (each
        /// colour channel 200 or more), e.g. 97.0 allows 3 % of specks, edges or lines.
        /// </summary>
        public static bool IsBlank(Bitmap image, double threshold)
        {
            if (image == null)
                throw new ArgumentNullException(nameof(image));
            var rect = new Rectangle(0, 0, image.Width, image.Height);
            using (var copy = image.Clone(rect, PixelFormat.Format32bppArgb))
            {
                BitmapData data = copy.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                try
                {
                    var pixels = new int[data.Stride / 4 * data.Height];
                    Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
                    long white = 0;
                    for (int y = 0; y < data.Height; y++)
                    {
                        int row = y * data.Stride / 4;
                        for (int x = 0; x < data.Width; x++)
                        {
                            int p = pixels[row + x];
                            if ((p & 0xFF) >= 200 && ((p >> 8) & 0xFF) >= 200 && ((p >> 16) & 0xFF) >= 200)
                                white++;
                        }
                    }
                    return white * 100.0 / ((long)data.Width * data.Height) >= threshold;
                }
                finally
                {
                    copy.UnlockBits(data);
                }
            }
        }
    }
}
