/*
 * Reads the render panel's current OpenGL pixels into a bitmap, then returns a copy scaled to the
 * requested size.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using OpenTK.Graphics.OpenGL;

namespace MileLin.Extras
{
    class ScreenShot
    {
        public static Bitmap GrabScreenshot(RenderC R, int Width, int Height)
        {
            Rectangle displayRectangle = new Rectangle(0, 0, R.RenderPanel.Width, R.RenderPanel.Height);
            Bitmap bmp = new Bitmap(displayRectangle.Width, displayRectangle.Height);
            BitmapData data = bmp.LockBits(displayRectangle, ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            GL.ReadPixels(0, 0, displayRectangle.Width, displayRectangle.Height, OpenTK.Graphics.OpenGL.PixelFormat.Bgr, PixelType.UnsignedByte, data.Scan0);
            GL.Finish();
            bmp.UnlockBits(data);
            // GL rows start at the bottom, so the image is flipped vertically; the 4-byte padding
            // of the 24-bit rows matches GL's default pack alignment.
            bmp.RotateFlip(RotateFlipType.Rotate180FlipX);
            Bitmap scaled = new Bitmap(bmp, Width, Height);
            bmp.Dispose();
            return scaled;
        }
    }
}
