/*
 * Turns text into 3D curve outlines. Testi keeps one Libreria per font name; each holds Character
 * entries built once from the glyph outline through CreaCurve, together with a sampled left and
 * right profile of the glyph. CreaTesto looks up or builds every character and places each one so
 * it clears its neighbour at every sampled height. It then scales the result to the requested
 * height and applies an optional matrix. CreaCurve turns GDI+ path runs into NURBS line and cubic
 * Bézier pieces, with y flipped to grow upward.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using OpenTK.Graphics.OpenGL;

namespace MileLin
{
    /// <summary>
    /// One glyph's curves plus its horizontal extent sampled at numpt heights, used to space
    /// letters.
    /// </summary>
    class Character
    {
        internal char C;
        internal List<EdgeBly> EL;
        internal float[] max, min;
        /// <summary>
        /// Number of heights at which each glyph's profile is sampled.
        /// </summary>
        internal static int numpt = 10;                 //  numero di punti della curva
        /// <summary>
        /// Calls Evaluate on every edge before reading its polyline pl. Then, at heights
        /// (i+1)·H/(numpt+1), it intersects each polyline segment with the horizontal line and
        /// keeps the smallest and largest x; H = 22 gives heights 2, 4, ..., 20. min and max start
        /// at 0, so x = 0 always lies in the range, and a height no curve crosses gives 0 for both.
        /// </summary>
        internal Character(char C_, List<EdgeBly> EL_, float H)
        {
            C = C_;
            EL = EL_;
            float l, t, step = H / (numpt + 1);
            min = new float[numpt];
            max = new float[numpt];
            {
                int i = EL.Count - 1;
                for (; i >= 0; i--)
                {
                    EL[i].Evaluate();
                }
            }
            {
                int j;
                for (int i = 0; i < numpt; i++)
                {
                    min[i] = max[i] = 0;
                    l = (i + 1) * (float)step;
                    for (int k = EL.Count - 1; k >= 0; k--)
                    {
                        for (j = EL[k].pl.num_p - 2; j >= 0; j--)
                        {
                            // A crossing is a segment whose endpoints lie on different sides of
                            // height l; x is then interpolated. Endpoints (1, 1) and (5, 3) at l =
                            // 2 give t = 1 + (2 - 1)/(3 - 1)·(5 - 1) = 3.
                            if (((EL[k].pl.p[j * 3 + 1] >= l) != (EL[k].pl.p[(j + 1) * 3 + 1] > l)))
                            {
                                t = (float)(EL[k].pl.p[j * 3] + (l - EL[k].pl.p[j * 3 + 1]) / (EL[k].pl.p[(j + 1) * 3 + 1] - EL[k].pl.p[j * 3 + 1]) * (EL[k].pl.p[(j + 1) * 3] - EL[k].pl.p[j * 3]));
                                if (t > max[i])
                                    max[i] = t;
                                if (t < min[i])
                                    min[i] = t;
                            }
                        }
                    }
                }
            }   
        }
    }
    /// <summary>
    /// Glyph cache for one font name; H is the height its glyphs were built at, fixed by the first
    /// request for that font.
    /// </summary>
    class Libreria
    {
        internal string font;
        internal float H;
        internal List<Character> LC;
        internal Libreria(string font_, float H_)
        {
            font = font_;
            H = H_;
            LC = new List<Character>();
        }
        /// <summary>
        /// Searches from the newest glyph by character alone; mat takes no part in the lookup, and
        /// null means the glyph has not been built yet.
        /// </summary>
        internal Character Find(char C, double[] mat)
        {
            for (int i = LC.Count - 1; i >= 0; i--)
                if (LC[i].C == C)
                    return LC[i];
            return null;
        }
    }
    public class Testi
    {
        List<Libreria> LL = new List<Libreria>();
        /// <summary>
        /// Font names match without regard to case, and a new library takes the first H asked for;
        /// later calls with another H reuse those glyphs and rescale at the end.
        /// </summary>
        public List<EdgeBly> CreaTesto(string Text, double[] mat, string fontScritta, float H)
        {
            Libreria L = null;
            int i;
            for (i = LL.Count - 1; i >= 0; i--)
                if (LL[i].font.ToLower() == fontScritta.ToLower())
                {
                    L = LL[i];
                    break;
                }
            if (L == null)
            {
                L = new Libreria(fontScritta, H);
                LL.Add(L);
            }
            char[] c = Text.ToCharArray();
            Character[] CC = new Character[c.Length];
            for (int kk = 0; kk < c.Length; kk++)
            {
                CC[kk] = L.Find(c[kk], mat);
                if (CC[kk] == null)
                {
                    // A missing glyph is built once at the library height; when the font cannot be
                    // loaded CreaCurve returns null and the character is stored with an empty
                    // curve list.
                    CC[kk] = new Character(c[kk], CreaCurve(c[kk].ToString(), null, fontScritta, L.H) ?? new List<EdgeBly>(), L.H);
                    L.LC.Add(CC[kk]);
                }
            }
            EdgeBly t1;
            List<EdgeBly> EB = new List<EdgeBly>();
            int j;
            double h, s, scala;
            double[] mat0 = MELNOTORMath.IdentiMat();

            // scala is the fixed gap added after each letter, a tenth of the library height.
            scala = L.H / 10;

            for (int kk = 0; kk < c.Length; kk++)           // kk indica i caratteri del testo..
            {
                if (kk > 0)
                {
                    // A newline after the first character returns the pen to x = 0 and lowers it
                    // by one library height plus the gap.
                    if (c[kk] == '\n')          // A capo...
                    {
                        mat0[12] = 0;
                        scala = L.H / 10;
                        mat0[13] -= L.H + scala;
                        continue;
                    }
                    // The advance is the largest overlap, over all sampled heights, between the
                    // previous glyph's right profile and this glyph's left profile, never below 0,
                    // plus the gap. With L.H = 20, a worst overlap of 8 - 1 = 7 gives 7 + 2 = 9.
                    s = 0;
                    for (j = 0; j < Character.numpt; j++)
                        if (CC[kk - 1].max[j] - CC[kk].min[j] > s)
                            s = CC[kk - 1].max[j] - CC[kk].min[j];
                    s += scala;
                    mat0[12] += s;
                }
                for (j = 0; j < CC[kk].EL.Count; j++)
                {
                    // Each glyph's polyline is cloned before it is moved, so the cached Character
                    // stays at its own origin.
                    t1 = new EdgeBly();
                    t1.pl = CC[kk].EL[j].pl.Clone();
                    t1.pl.Transform(mat0);
                    EB.Add(t1);
                }
            }
            // Rescales from the library height to the requested one: glyphs cached at 20 with H =
            // 10 give 0.5; mat, when given, is applied last.
            h = H / L.H;
            for (j = 0; j < EB.Count; j++)
                EB[j].pl.Scale(h);
            if (mat != null)
                for (j = 0; j < EB.Count; j++)
                    EB[j].Transform(mat);
            return EB;
        }
        /// <summary>
        /// Returns null if the font family cannot be created. Otherwise it returns one EdgeBly per
        /// run of lines, one per cubic Bézier piece and one closing line per closed subpath; with
        /// mat null the points stay in the plane z = 0.
        /// </summary>
        public List<EdgeBly> CreaCurve(string Text, double[] mat, string fontScritta, float H)
        {
            FontStyle fs;
            GraphicsPath gp = new GraphicsPath(FillMode.Winding);
            FontFamily font;
            List<EdgeBly> ElencoCurve = new List<EdgeBly>();
            int pathCount, subPathIndex, startPathIndex, endPathIndex;
            bool isClosed;
            int startIndex;
            int endIndex;
            byte pathTypeValue;
            double[] p1, p2;
            Text = Text.Replace(".", ",");
            GraphicsPathIterator gpi;
            Stopwatch st;
            try
            {
                font = new FontFamily(fontScritta);
            }
            catch (System.Exception ee)
            {
                Macro.g_f_f(ee.Data);
                Macro.g_f_f(ee.GetType());
                return null;
            }
            fs = FontStyle.Regular;
            // Outlines the text at an em size of H from the origin (0, 0), using the typographic
            // format so GDI+ adds no padding.
            gp.AddString(Text, font, (int)fs, H, new Point(0, 0), StringFormat.GenericTypographic);
            gpi = new GraphicsPathIterator(gp);
            gpi.Rewind();
            pathCount = gpi.SubpathCount;
            for (subPathIndex = 0; subPathIndex < pathCount; subPathIndex++)
            {
                st = new Stopwatch();
                st.Start();
                gpi.NextSubpath(out startPathIndex, out endPathIndex, out isClosed);
                // Walks runs of the same point type until the end of this subpath is reached; each
                // run starts on the last point of the one before. The runs are read from the
                // point types: Mono's NextPathType runs past the end of the subpath.
                byte[] tipi = gp.PathTypes;
                for (startIndex = startPathIndex; startIndex < endPathIndex; startIndex = endIndex)
                {
                    // The first point of a run only joins it to the run before, so the run's type
                    // is read from the point after it.
                    pathTypeValue = (byte)(tipi[startIndex + 1] & (byte)PathPointType.PathTypeMask);
                    for (endIndex = startIndex + 1; endIndex < endPathIndex && (tipi[endIndex + 1] & (byte)PathPointType.PathTypeMask) == pathTypeValue; endIndex++) ;
                    PathPointType pathType = (PathPointType)pathTypeValue;

                    // Point types other than line and Bézier produce no curve.
                    if (pathType == PathPointType.Line)
                        CreateLinearPath(gp, ElencoCurve, mat, H, startIndex, endIndex);
                    else if (pathType == PathPointType.Bezier)
                        CreateSplinePath(gp, ElencoCurve, mat, H, startIndex, endIndex);
                }

                // A closed subpath gets an explicit line from its last point back to its first,
                // unless Vec3DistanceNoSquare puts the two within 0.000001.
                if (isClosed)
                {
                    p1 = new double[3];
                    p2 = new double[3];
                    if (mat == null)
                    {
                        p1[0] = System.Convert.ToDouble(gp.PathPoints[startPathIndex].X);
                        // GDI+ y grows downward, so y becomes H - y to make the glyphs stand
                        // upright.
                        p1[1] = System.Convert.ToDouble(H - gp.PathPoints[startPathIndex].Y);
                        p2[0] = System.Convert.ToDouble(gp.PathPoints[endPathIndex].X);
                        p2[1] = System.Convert.ToDouble(H - gp.PathPoints[endPathIndex].Y);
                    }
                    else
                    {
                        p1 = MELNOTORMath.TransformPoint(new double[] { gp.PathPoints[startPathIndex].X, H - gp.PathPoints[startPathIndex].Y, 0 }, mat);
                        p2 = MELNOTORMath.TransformPoint(new double[] { gp.PathPoints[endPathIndex].X, H - gp.PathPoints[endPathIndex].Y, 0 }, mat);
                    }
                    if (MELNOTORMath.Vec3DistanceNoSquare(p1, p2) > 0.000001)
                        ElencoCurve.Add(new EdgeBly(new LineCurve(p1, p2), new double[] { 0, 1 }));
                }
            }
            return ElencoCurve;
        }
        /// <summary>
        /// Puts points startIndex to endIndex inclusive into a control array with z 0 and weight 1.
        /// It then builds one curve for the whole run from the knots GeneraKnot returns for 2 and
        /// the point count.
        /// </summary>
        private void CreateLinearPath(GraphicsPath path, List<EdgeBly> curves, double[] mat, float H, int startIndex, int endIndex)
        {
            float recPtX;
            int jj;
            double[] pp1, pp, p2 = new double[3];
            double[,] cv0 = new double[endIndex - startIndex + 1, 4];

            for (jj = startIndex; jj <= endIndex; jj++)
            {
                if (mat == null)
                {
                    recPtX = path.PathPoints[jj].X;
                    cv0[jj - startIndex, 0] = recPtX;
                    recPtX = H - path.PathPoints[jj].Y;
                    cv0[jj - startIndex, 1] = recPtX;
                    cv0[jj - startIndex, 2] = 0;
                    cv0[jj - startIndex, 3] = 1;
                }
                else
                {
                    pp1 = new double[] { path.PathPoints[jj].X, H - path.PathPoints[jj].Y, 0 };
                    p2 = MELNOTORMath.TransformPoint(pp1, mat);
                    cv0[jj - startIndex, 0] = p2[0];
                    cv0[jj - startIndex, 1] = p2[1];
                    cv0[jj - startIndex, 2] = 0;
                    cv0[jj - startIndex, 3] = 1;
                }
            }
            pp = NurbsCurve.GeneraKnot(2, endIndex - startIndex + 1);
            curves.Add(new EdgeBly(new NurbsCurve(0, 0, pp, 2, endIndex - startIndex + 1, cv0), new double[] { 0, 1 }));
        }
        /// <summary>
        /// Cubic Bézier pieces in a run share end points, so j steps by 3 and each piece takes
        /// points j to j + 3; a run from 5 to 11 gives pieces 5–8 and 8–11.
        /// </summary>
        private void CreateSplinePath(GraphicsPath path, List<EdgeBly> curves, double[] mat, float H, int startIndex, int endIndex)
        {
            float recPtX;
            double[] p2 = new double[3];
            for (int j = startIndex; j < endIndex; j += 3)
            {
                double[,] cv2 = new double[4, 4];
                for (int ii = 0; ii < 4; ii++)
                {
                    if (mat == null)
                    {
                        recPtX = path.PathPoints[j + ii].X;
                        cv2[ii, 0] = recPtX;
                        recPtX = H - path.PathPoints[j + ii].Y;
                        cv2[ii, 1] = recPtX;
                        cv2[ii, 2] = 0;
                    }
                    else
                    {
                        p2 = MELNOTORMath.TransformPoint(new double[] { path.PathPoints[j + ii].X, H - path.PathPoints[j + ii].Y, 0 }, mat);
                        for (int i1 = 0; i1 < 3; i1++)
                            cv2[ii, i1] = p2[i1];
                    }
                    cv2[ii, 3] = 1;
                }
                // The clamped knots 0,0,0,0,1,1,1,1 with four control points of weight 1 make each
                // NURBS piece exactly that cubic Bézier segment.
                double[] knots = new double[] { 0, 0, 0, 0, 1, 1, 1, 1 };
                curves.Add(new EdgeBly(new NurbsCurve(0, 0, knots, 4, 4, cv2), new double[] { 0, 1 }));
            }
        }
    }
}
