using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace MileLin
{
    public static class FormUtility
    {
        /// <summary>
        /// Sets up F as a small tool window of the viewer with the given title and client size.
        /// </summary>
        internal static void Strumento(Form F, string titolo, int w, int h)
        {
            F.Text = titolo;
            F.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            F.ShowInTaskbar = false;
            F.ClientSize = new Size(w, h);
        }

        /// <summary>
        /// Cursor made from an icon, with the hot spot at (xHotSpot, yHotSpot).
        /// </summary>
        public static Cursor CreateCursor(System.IntPtr hIcon, int xHotSpot, int yHotSpot)
        {
            using (Bitmap b = Icon.FromHandle(hIcon).ToBitmap())
                return new Cursor(new MemoryStream(CurBytes(b, xHotSpot, yHotSpot)));
        }

        /// <summary>
        /// Data of a 32x32 monochrome .cur file drawn from the bitmap: transparent pixels stay
        /// transparent, light ones become white and the others black.
        /// </summary>
        internal static byte[] CurBytes(Bitmap b, int xHotSpot, int yHotSpot)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            // Header and single directory entry (type 2 = cursor), image right after (offset 22).
            w.Write((ushort)0); w.Write((ushort)2); w.Write((ushort)1);
            w.Write((byte)32); w.Write((byte)32); w.Write((byte)2); w.Write((byte)0);
            w.Write((ushort)xHotSpot); w.Write((ushort)yHotSpot);
            w.Write((uint)(40 + 8 + 256)); w.Write((uint)22);
            // Bitmap header: height counts the XOR and AND masks together.
            w.Write(40); w.Write(32); w.Write(64); w.Write((ushort)1); w.Write((ushort)1);
            w.Write(0); w.Write(256); w.Write(0); w.Write(0); w.Write(0); w.Write(0);
            w.Write(0); w.Write(0x00FFFFFF);
            byte[] xor = new byte[128], and = new byte[128];
            for (int y = 0; y < 32; y++)
                for (int x = 0; x < 32; x++)
                {
                    Color c = (x < b.Width && y < b.Height) ? b.GetPixel(x, y) : Color.Transparent;
                    // Rows are stored bottom-up, 4 bytes each.
                    int i = (31 - y) * 4 + x / 8;
                    byte bit = (byte)(0x80 >> (x % 8));
                    if (c.A < 128) and[i] |= bit;
                    else if (c.GetBrightness() > 0.5f) xor[i] |= bit;
                }
            w.Write(xor);
            w.Write(and);
            return ms.ToArray();
        }
    }
}
