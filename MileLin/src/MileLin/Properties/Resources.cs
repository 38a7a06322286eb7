/*
 * Supplies the viewer's images, wallpapers and cursors as static properties that build a new
 * object on every read, using four helpers: an empty bitmap, a bitmap filled with one colour, a
 * top-to-bottom two-colour gradient and a 32 by 32 cross. The cursor properties turn the cross
 * into cursor bytes through FormUtility.CurBytes, and PointSel turns it into an icon. Because
 * nothing is cached, two reads of the same property give two distinct objects, and each read
 * allocates again.
 */
using System.Drawing;

namespace MileLin.Properties
{
    /// <summary>
    /// Images and cursors of the viewer. The original art is not in the repository: each entry is
    /// a blank placeholder of the size the viewer uses (a grey-blue gradient for the default
    /// wallpaper, white for the white one, a cross for the cursors), made in code so no resource
    /// file is needed.
    /// </summary>
    public static class Resources
    {
        /// <summary>
        /// A new Bitmap starts with every pixel transparent black, so the images built here draw
        /// nothing visible.
        /// </summary>
        static Bitmap Vuota(int w, int h) { return new Bitmap(w, h); }

        /// <summary>
        /// Clearing the whole surface with c gives a uniform image, for example all white for
        /// rainbow and Sfondo2___white.
        /// </summary>
        static Bitmap Piena(int w, int h, Color c)
        {
            Bitmap b = new Bitmap(w, h);
            using (Graphics g = Graphics.FromImage(b)) g.Clear(c);
            return b;
        }

        /// <summary>
        /// With an angle of 90 degrees the brush runs down the image: sopra is the colour at the
        /// top row and sotto the colour at the bottom. For Sfondo2 at 64 pixels high, row 0 is near
        /// (96,112,144) and row 63 is near (208,216,232).
        /// </summary>
        static Bitmap Sfumata(int w, int h, Color sopra, Color sotto)
        {
            Bitmap b = new Bitmap(w, h);
            using (Graphics g = Graphics.FromImage(b))
            using (System.Drawing.Drawing2D.LinearGradientBrush br = new System.Drawing.Drawing2D.LinearGradientBrush(new Rectangle(0, 0, w, h), sopra, sotto, 90f))
                g.FillRectangle(br, 0, 0, w, h);
            return b;
        }

        /// <summary>
        /// Black lines from 4 to 27 cross at pixel (15,15). A white square outline from 13 to 17
        /// surrounds the crossing, and the rest of the image stays transparent.
        /// </summary>
        static Bitmap Croce()
        {
            Bitmap b = new Bitmap(32, 32);
            using (Graphics g = Graphics.FromImage(b))
            {
                g.DrawLine(Pens.Black, 15, 4, 15, 27);
                g.DrawLine(Pens.Black, 4, 15, 27, 15);
                g.DrawRectangle(Pens.White, 13, 13, 4, 4);
            }
            return b;
        }

        /// <summary>
        /// The hot spot (15,15) is where the cross lines meet, so the cursor points from its
        /// centre. The bitmap is disposed once CurBytes has returned its bytes.
        /// </summary>
        static byte[] Cursore() { using (Bitmap b = Croce()) return FormUtility.CurBytes(b, 15, 15); }

        /// <summary>
        /// The 24 by 24 entries share one size and are all empty.
        /// </summary>
        public static Bitmap assy { get { return Vuota(24, 24); } }
        public static Bitmap Body { get { return Vuota(24, 24); } }
        public static Bitmap face { get { return Vuota(24, 24); } }
        public static Bitmap curve4 { get { return Vuota(24, 24); } }
        public static Bitmap pan { get { return Vuota(24, 24); } }
        public static Bitmap zoominout { get { return Vuota(24, 24); } }
        public static Bitmap rotate { get { return Vuota(24, 24); } }
        public static Bitmap fit { get { return Vuota(24, 24); } }
        public static Bitmap zoomwindow { get { return Vuota(24, 24); } }
        public static Bitmap top { get { return Vuota(24, 24); } }
        public static Bitmap front { get { return Vuota(24, 24); } }
        public static Bitmap back { get { return Vuota(24, 24); } }
        public static Bitmap bottom { get { return Vuota(24, 24); } }
        public static Bitmap left { get { return Vuota(24, 24); } }
        public static Bitmap right { get { return Vuota(24, 24); } }
        public static Bitmap trimetric { get { return Vuota(24, 24); } }
        public static Bitmap isometric { get { return Vuota(24, 24); } }
        /// <summary>
        /// BlyBlack is the only 36 by 36 entry.
        /// </summary>
        public static Bitmap BlyBlack { get { return Vuota(36, 36); } }
        /// <summary>
        /// These 32 by 32 entries are all empty as well.
        /// </summary>
        public static Bitmap measurebox { get { return Vuota(32, 32); } }
        public static Bitmap section2 { get { return Vuota(32, 32); } }
        public static Bitmap buss_wiz { get { return Vuota(32, 32); } }
        public static Bitmap monta { get { return Vuota(32, 32); } }
        public static Bitmap note { get { return Vuota(32, 32); } }
        public static Bitmap info { get { return Vuota(32, 32); } }
        public static Bitmap sferaverde { get { return Vuota(32, 32); } }
        public static Bitmap sferarossa { get { return Vuota(32, 32); } }
        public static Bitmap conoverde { get { return Vuota(32, 32); } }
        public static Bitmap conorosso { get { return Vuota(32, 32); } }
        public static Bitmap reverse { get { return Vuota(32, 32); } }
        public static Bitmap endpoint { get { return Vuota(32, 32); } }
        public static Bitmap midpoint { get { return Vuota(32, 32); } }
        public static Bitmap arccenter { get { return Vuota(32, 32); } }
        public static Bitmap pointoncurve { get { return Vuota(32, 32); } }
        public static Bitmap pointonface { get { return Vuota(32, 32); } }
        public static Bitmap pointLabel { get { return Vuota(32, 32); } }
        public static Bitmap rainbow { get { return Piena(64, 64, Color.White); } }
        // Wallpapers and logo are loaded as GL textures, so they keep power-of-two sizes.
        public static Bitmap Sfondo2 { get { return Sfumata(64, 64, Color.FromArgb(96, 112, 144), Color.FromArgb(208, 216, 232)); } }
        public static Bitmap Sfondo2___white { get { return Piena(64, 64, Color.White); } }
        public static Bitmap BLY { get { return Vuota(64, 64); } }
        // The bitmap is kept: under Mono the icon handle refers to its pixels.
        public static Icon PointSel { get { return Icon.FromHandle(Croce().GetHicon()); } }
        /// <summary>
        /// All five cursor properties return the same cross with the same hot spot, so the cursors
        /// look the same.
        /// </summary>
        public static byte[] blendcursor { get { return Cursore(); } }
        public static byte[] move { get { return Cursore(); } }
        public static byte[] zoom { get { return Cursore(); } }
        public static byte[] rot { get { return Cursore(); } }
        public static byte[] zoomSelCur { get { return Cursore(); } }
    }
}
