/*
 * Builds text notes as part curves: CreaScritta turns a string into outline curves and shifts them
 * so the text is centred horizontally on the origin and vertically about half its height, then
 * RiquadraScritta draws a frame around the text box grown by a margin. CreaScritta must run first,
 * because RiquadraScritta reads Box and adds to Curve.
 */
using System;
using System.Windows.Forms;

using OpenTK.Graphics.OpenGL;

namespace MileLin.Annotations {
    public class Notes:CurveParteBly {
        public CercaPunto CP;
		public MarcaArray MA;
        public string NoteText, Attribute;

        public Notes(float[] color) : base(color) {}

        public void CreaScritta(Testi TT, string S, float H) {
            NoteText = S;
            Curve = TT.CreaTesto(S, null, "Arial", H);
            double[] m = MELNOTORMath.IdentiMat();
            // Box[3]-Box[0] serves as the text width, so a width of 40 moves the text left by 20.
            m[12] = -(Box[3] - Box[0]) / 2;
            m[13] = -H / 2;
            Transform(m);
        }

        public void RiquadraScritta(double margin) {
            EdgeBly EP = new EdgeBly();
            // Box itself is enlarged, so calling this twice widens the frame by the margin each
            // time.
            Box[0] -= margin; Box[1] -= margin;
            Box[3] += margin; Box[4] += margin;
            EP.pl = new Poliline();
            EP.pl.Alloc(5);
            EP.pl.AddPoint(0, new double[] { Box[0], Box[1], 0 });
            EP.pl.AddPoint(0, new double[] { Box[3], Box[1], 0 });
            EP.pl.AddPoint(0, new double[] { Box[3], Box[4], 0 });
            EP.pl.AddPoint(0, new double[] { Box[0], Box[4], 0 });
            EP.pl.AddPoint(0, new double[] { Box[0], Box[1], 0 });
            Curve.Add(EP);
        }
    }

    public class BTTNotes : Notes {
        public double R;
        public double[] axis, point = new double[3];
        public BTTNotes(float[] f) : base(f) {}
    }
}
