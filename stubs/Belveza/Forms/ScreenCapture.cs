// Stand-in for the maker's Belveza.Forms.ScreenCapture: saves a window of this program, as it is
// on the screen, as an image file (ScreenshotHelper, Ctrl+B).
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Belveza.Forms
{
    public class ScreenCapture
    {
        /// <summary>Copies the window with the given handle, as it is on the screen, into an image file of the given format.</summary>
        public void CaptureWindowToFile(IntPtr handle, string fileName, ImageFormat format)
        {
            Control control = Control.FromHandle(handle);
            if (control == null)
                throw new ArgumentException("Kein Fenster dieses Programms: " + handle, nameof(handle));
            Rectangle bounds = control.Parent == null ? control.Bounds : control.RectangleToScreen(control.ClientRectangle);
            // only the part on the screen can be copied; the rest of the image stays empty
            Rectangle shown = Rectangle.Intersect(bounds, SystemInformation.VirtualScreen);
            using (var bitmap = new Bitmap(Math.Max(1, bounds.Width), Math.Max(1, bounds.Height)))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                    if (!shown.IsEmpty)
                        g.CopyFromScreen(shown.Location, new Point(shown.X - bounds.X, shown.Y - bounds.Y), shown.Size);
                bitmap.Save(fileName, format);
            }
        }
    }
}
