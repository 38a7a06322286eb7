/*
 * Places and draws dimension notes over a rendered assembly. The constructor registers PostRender
 * to run after each render; PostRender skips work while fitting or when every display flag is off,
 * reads the panel's depth buffer and hands over to RenderQuote, which draws each BTQuotes in BTQL
 * at one size shared by all of them. CreaNote fills BTQL with fixed measurements, CompilePoint and
 * CheckPoint mark and test screen areas in a float buffer, and Monta chains the root's children
 * using coordinate frames stored as part strings.
 */
using System;
using Bly3d;
using MileLin.Annotations;
using OpenTK.Graphics.OpenGL;

namespace MileLin
{
    #region MIBEREX
    internal partial class Miberex
    {
        private RenderC R;
        private ComponenteBlyR RootCompo;
        /// <summary>
        /// Only showDims is switched on by the constructor; the others start false.
        /// </summary>
        private bool showAng, showDims, showLabel, showBaloons;
        private Testi TT = new Testi();
        internal System.Collections.Generic.List<BTQuotes> BTQL = new System.Collections.Generic.List<BTQuotes>();
        /// <summary>
        /// Depth buffer read back each frame, reused while it is large enough.
        /// </summary>
        private float[] depth;
        private double distp = 10, distm = 10, distD = 20;
        int[] d;

        internal Miberex(RenderC R_)
        {
            R = R_;
            showDims = true;
            R.AfterRenderFunc += new delegatefunc(PostRender);
            RootCompo = R.Assy.RootCompo;

        }

        /// <summary>
        /// Orders children by their CALLOUT=n attribute, with those lacking one keyed -1 so they
        /// sort first; then for each neighbouring pair the later matrix is multiplied by r2 times
        /// the inverse of r1, relating its own $CSYS=1 frame to the earlier one's $CSYS=0 frame.
        /// </summary>
        internal void Monta()
        {
            int[] pos = new int[R.Assy.RootCompo.ChildrenBly2.Count];
            ComponenteBlyR[] comps = new ComponenteBlyR[R.Assy.RootCompo.ChildrenBly2.Count];
            for (int i = 0; i < comps.Length; i++)
            {
                comps[i] = R.Assy.RootCompo.ChildrenBly2[i];

                pos[i] = -1;
                for (int j = 0; j < comps[i].C.attributes.Length; j++)
                {
                    if (comps[i].C.attributes[j].StartsWith("CALLOUT="))
                    {
                        // A value that is not an integer makes Convert.ToInt32 throw
                        // FormatException.
                        pos[i] = System.Convert.ToInt32(comps[i].C.attributes[j].Replace("CALLOUT=", ""));
                        break;
                    }
                }
            }
            // Sorts comps by the keys in pos; Array.Sort is unstable, so components with equal
            // callouts can come out in any order.
            System.Array.Sort<int, ComponenteBlyR>(pos, comps);
            double[] r1, r2;
            double[] inv = new double[16];
            for (int i = 0; i < comps.Length - 1; i++)
            {
                r1 = GetMat(comps[i + 1], 1);
                r2 = GetMat(comps[i], 0);
                // If either frame is missing, that component keeps its matrix.
                if (r1 != null && r2 != null)
                {
                    MELNOTORMath.invertMatrix(r1, inv);
                    comps[i + 1].C.Mat = MELNOTORMath.MultMat(comps[i + 1].C.Mat, MELNOTORMath.MultMat(r2, inv));
                    comps[i + 1].UpdateMatR();
                }
            }
            R.Assy.RootCompo.Ftrans = null;
            R.Render();
        }

        /// <summary>
        /// Depth-first: the part's own strings are checked before any child and the first match
        /// wins; null when no frame exists anywhere in the subtree.
        /// </summary>
        private double[] GetMat(ComponenteBlyR CR, int p)
        {
            ParteBly P = CR.Part;
            string[] str2;
            double[] ret;
            for (int j = 0; j < P.stringhe.Count; j++)
            {
                if (P.stringhe[j].StartsWith("$CSYS=" + p))
                {
                    // Substring(8) drops "$CSYS=", the digit and the character after them, leaving
                    // 16 '|'-separated numbers parsed with the invariant culture.
                    str2 = P.stringhe[j].Substring(8).Split('|');
                    ret = new double[16];
                    for (int k = 0; k < 16; k++)
                        ret[k] = System.Convert.ToDouble(str2[k], System.Globalization.CultureInfo.InvariantCulture);
                    // The stored frame is combined with the component's matrix before returning.
                    ret = MELNOTORMath.MultMat(ret, CR.Mat);
                    return ret;
                }
            }
            for (int i = 0; i < CR.ChildrenBly2.Count; i++)
            {
                ret = GetMat(CR.ChildrenBly2[i], p);
                if (ret != null) return ret;
            }
            return null;
        }

        internal void CreaNota(string Pre, double[] p1, double[] p2)
        {
            float[] c = new float[4] { 0, 0, 0, 1 };
            BTQuotes BT = new BTQuotes(p1, p2, c);
            // Label text is the prefix plus the distance rounded up: p1 x 629.5 and p2 x 704.5
            // give "75".
            BT.CreaScritta(TT, Pre + System.Math.Ceiling(MELNOTORMath.Vec3Distance(p1, p2)).ToString(), 20);
            BT.CP = CercaPuntoQ;
            BTQL.Add(BT);
        }

        internal void CreaNote()
        {
            // Rebuilds BTQL from scratch with fixed coordinates.
            BTQL.Clear();
            double[] p1 = new double[3], p2 = new double[3];
            p1[0] = 629.5;
            p2[0] = 704.5;
            CreaNota("", p1, p2);
            p1[0] = 834.5;
            p2[0] = 1007.5;
            CreaNota("", p1, p2);
            p1[0] = 629.5;
            p2[0] = 1611.5;
            CreaNota("", p1, p2);

            // Reverses the three horizontal notes, which also flips their drawing order in
            // RenderQuote's backward loop.
            BTQL.Reverse();
            for (int i = BTQL.Count - 1; i >= 0; i--)
                BTQL[i].Attribute = "SUP";

            double[] m = new double[16];
            double ang = Math.PI / 2;
            // A 90-degree rotation about the z axis through the origin, applied to each "D " note
            // after it is created.
            MELNOTORMath.RotateAroundAxis(ang, new double[3], new double[3] { 0, 0, 1 }, m);
            // A vertical span from 317.5 to -317.5 at x 850.5, labelled "D 635".
            p1[0] = p2[0] = 850.5;
            p1[1] = 317.5;
            p2[1] = -p1[1];
            CreaNota("D ", p1, p2);
            BTQL[BTQL.Count - 1].CP = CercaPuntoD;
            BTQL[BTQL.Count - 1].secondDirForced = new double[3] { 1, 0, 0 };
            BTQL[BTQL.Count - 1].Transform(m);
            BTQL[BTQL.Count - 1].Attribute = "D";

            p1[0] = p2[0] = 640.5;
            // Span of 275, labelled "D 275".
            p1[1] = 137.5;
            p2[1] = -p1[1];
            CreaNota("D ", p1, p2);
            BTQL[BTQL.Count - 1].CP = CercaPuntoD;
            BTQL[BTQL.Count - 1].secondDirForced = new double[3] { 1, 0, 0 };
            BTQL[BTQL.Count - 1].Transform(m);
            BTQL[BTQL.Count - 1].Attribute = "D";
            p1[0] = p2[0] = 640.5;
            // Span of 202, labelled "D 202".
            p1[1] = 101;
            p2[1] = -p1[1];
            CreaNota("D ", p1, p2);
            BTQL[BTQL.Count - 1].CP = CercaPuntoD;
            BTQL[BTQL.Count - 1].secondDirForced = new double[3] { 1, 0, 0 };
            BTQL[BTQL.Count - 1].Transform(m);
            BTQL[BTQL.Count - 1].Attribute = "D";

        }

        /// <summary>
        /// Records a screen point and its 3D position at depth Z, then marks its footprint in f
        /// with 0.5: a box 2*box[0] wide and 2*box[1] tall around (xs2, ys2), plus a line along l
        /// from box[1] out to Hlen on both sides. R.Width is the row stride of f.
        /// </summary>
        unsafe void CompilePoint(Notes N, int xs2, int ys2, double Z, int[] box, double Hlen, double[] point2D, double[] point3D, double[] l, float* f)
        {
            point2D[0] = xs2;
            point2D[1] = ys2;
            R.MapRenderPanelTo3D(xs2, ys2, (float)Z, point3D);
            int i, j, ind;
            int xs = box[0] + xs2;
            for (i = -box[1]; i < box[1]; i++)
            {
                ind = R.Width * (ys2 + i);
                for (j = xs2 - box[0]; j < xs; j++)
                    f[j + ind] = 0.5f;
            }
            double k;
            for (k = box[1]; k < Hlen; k++)
            {
                int I = (int)(l[0] * k), J = (int)(l[1] * k);
                ind = xs2 + I + R.Width * (ys2 + J);
                f[ind] = 0.5f;
                I = (int)(l[0] * -k); J = (int)(l[1] * -k);
                ind = xs2 + I + R.Width * (ys2 + J);
                f[ind] = 0.5f;
            }

        }

        /// <summary>
        /// Tests the same footprint CompilePoint marks: false if the line's reach |l| * Hlen leaves
        /// the panel or if any sampled value is below 0.8, which includes every pixel CompilePoint
        /// set to 0.5.
        /// </summary>
        unsafe bool CheckPoint(int xs2, int ys2, int[] box, double Hlen, double[] l, float* f)
        {
            if (
                 xs2 + (int)(Math.Abs(l[0]) * Hlen) > R.Width ||
                 xs2 - (int)(Math.Abs(l[0]) * Hlen) < 0 ||
                 ys2 + (int)(Math.Abs(l[1]) * Hlen) > R.Height ||
                 ys2 - (int)(Math.Abs(l[1]) * Hlen) < 0
                 )
                return false;
            int i, j, ind;
            int xs = box[0] + xs2;
            for (i = -box[1]; i < box[1]; i++)
            {
                ind = R.Width * (ys2 + i);
                for (j = xs2 - box[0]; j < xs; j++)
                    if (f[j + ind] < 0.8)
                    {
                        return false;
                    }
            }
            double k;
            for (k = box[1]; k < Hlen; k++)
            {
                int I = (int)(l[0] * k), J = (int)(l[1] * k);
                ind = xs2 + I + R.Width * (ys2 + J);
                if (f[ind] < 0.8)
                {
                    return false;
                }
                I = (int)(l[0] * -k); J = (int)(l[1] * -k);
                ind = xs2 + I + R.Width * (ys2 + J);
                if (f[ind] < 0.8)
                {
                    return false;
                }
            }
            return true;
        }

        private void PostRender()
        {
            if (RootCompo == null || R.fitting) return;
            if (!showAng && !showBaloons && !showDims && !showLabel) return;
           
            // Reallocated only when the panel outgrows the buffer, so after a shrink the larger
            // array is reused.
            if (depth == null || depth.Length < R.RenderPanel.Width * R.RenderPanel.Height)
                depth = new float[R.RenderPanel.Width * R.RenderPanel.Height];
            // OpenGL returns rows starting from the bottom of the panel.
            GL.ReadPixels<float>(0, 0, R.RenderPanel.Width, R.RenderPanel.Height, PixelFormat.DepthComponent, PixelType.Float, depth);

            RenderQuote();
        }

        private void RenderQuote()
        {
            if (!showDims) return;
            int i;
            // s starts at 1000 as a cap and each note lowers it to min(30 * zoom, L.Length / 6);
            // zoom 0.5 with a length of 120 gives 15 and rif 7.5, and with an empty BTQL s stays
            // 1000.
            double s = 1000;
            for (i = BTQL.Count - 1; i >= 0; i--)
            {
                s = Math.Min(s, Math.Min(30 * R.zoom, BTQL[i].L.Length / 6));
            }
            double rif = s / 2;
            // These three states are off while notes draw and are switched back on afterwards,
            // whatever they were before.
            GL.Disable(EnableCap.ColorMaterial);
            GL.Disable(EnableCap.Lighting);
            GL.Disable(EnableCap.VertexArray);
            distp = distm = 10;
            for (i = BTQL.Count - 1; i >= 0; i--)
                BTQL[i].Render(R, rif, s);
            GL.Enable(EnableCap.ColorMaterial);
            GL.Enable(EnableCap.Lighting);
            GL.Enable(EnableCap.VertexArray);
        }

    }
    #endregion
}
