// Stand-in for the maker's Belveza.Forms.ScreenCapture: saves a window of this program as an
// image file (ScreenshotHelper, Ctrl+B).
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Belveza.Forms
{
    public class ScreenCapture
    {
        /// <summary>Draws the window with the given handle into an image file of the given format.</summary>
        public void CaptureWindowToFile(IntPtr handle, string fileName, ImageFormat format)
        {
            Control control = Control.FromHandle(handle);
            if (control == null)
                throw new ArgumentException("Kein Fenster dieses Programms: " + handle, nameof(handle));
            using (var bitmap = new Bitmap(Math.Max(1, control.Width), Math.Max(1, control.Height)))
            {
                control.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));
                bitmap.Save(fileName, format);
            }
        }
    }
}
