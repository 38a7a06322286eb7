/*
 * Draws 3D annotations in OpenGL: labels with a leader line, dimension quotes with extension and
 * arrow lines, and translucent triangles that mark an angle against a coordinate axis. BTLabels
 * projects its anchor onto the panel and lets the CP callback move the text or cancel it. It then
 * draws a three-point leader and the note text through a matrix built from the screen axes in
 * R.proj. BTQuotes builds its segment and four two-point edges in SetPoints and moves those edges
 * toward the text position on every Render. AngledAxis draws its list of quotes before its own
 * triangle.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using OpenTK.Graphics.OpenGL;


namespace MileLin.Annotations
{
    /// <summary>
    /// Note with one 3D anchor; RenderLabel draws a leader from beside the text to that anchor, and
    /// draws nothing while isVisible is false.
    /// </summary>
    public class BTLabels : MileLin.Annotations.Notes
    {
        /// <summary>
        /// Leader edge, rebuilt at the start of each RenderLabel call and set back to null once it
        /// has been drawn.
        /// </summary>
        internal EdgeBly E;
        /// <summary>
        /// World-space anchor where the leader ends; BTQuotes overwrites it with the midpoint of
        /// its extension-line ends before it calls RenderLabel.
        /// </summary>
        public double[] point = new double[3];
        public BTLabels(float[] color) : base(color)
        {
        }
        public void RenderLabel(RenderC R)
        {
            if (!isVisible)
                return;
            int i;
            int[] imgsize = new int[2];
            double ddist, drot;
            double[] pp = new double[3], picpixel = new double[2], shift = new double[3], t = new double[3], t2 = new double[3], mat = MELNOTORMath.IdentiMat();
            bool skip;
            R.Map3DToRenderPanel(point, pp);
            // pp receives the anchor's panel position; outside 0..Width by 0..Height nothing is
            // drawn, so the label vanishes as soon as its anchor leaves the panel.
            if (pp[0] < 0 || pp[1] < 0 || pp[0] > R.Width || pp[1] > R.Height)
                return;
            E = new EdgeBly();
            // Text size from the note's Box (entries 3 and 4 minus 0 and 1), truncated by the int
            // cast; it is handed to CP so the callback can place the text.
            imgsize[0] = (int)(Box[3] - Box[0]);
            imgsize[1] = (int)(Box[4] - Box[1]);
            skip = false;
            // CP may fill picpixel (a panel position for the text) and shift (the world position
            // to start from), and may set skip; with no callback, or when it returns false, shift
            // falls back to the anchor and picpixel stays zero.
            if (CP == null || !CP(this, pp, imgsize, picpixel, shift, ref skip))
            {
                MELNOTORMath.Vec3Copy(point, shift);
            }
            if (skip)
                return;
            // Picks the side for the text: when picpixel lies left of the anchor on screen, the
            // offsets are positive along screen horizontal, otherwise negative. Without a callback
            // picpixel[0] is 0, so every visible anchor gets positive offsets.
            if (picpixel[0] < pp[0])
            {
                ddist = 10 * R.zoom;
                drot = (Box[3] - Box[0]) / 2 * R.zoom;
            }
            else
            {
                ddist = -10 * R.zoom;
                drot = -((Box[3] - Box[0]) / 2) * R.zoom;
            }
            // Entries 0, 4 and 8 of R.proj serve as the world direction of screen horizontal.
            // Example with no callback, Box width 40 and zoom 1: drot = 20 and ddist = 10, so t =
            // point + 20h, t2 = point + 30h, and the text origin is t2 + 25h = point + 55h.
            for (i = 0; i < 3; i++)
            {
                t[i] = shift[i] + drot * R.proj[0 + 4 * i];
                t2[i] = t[i] + ddist * R.proj[0 + 4 * i];
                // The first three rows of mat are the screen axes scaled by zoom, so the text lies
                // in the screen plane and its size follows R.zoom.
                mat[0 + i] = R.proj[4 * i] * R.zoom;
                mat[4 + i] = R.proj[4 * i + 1] * R.zoom;
                mat[8 + i] = R.proj[4 * i + 2] * R.zoom;
                // With a callback the text origin is shift itself; otherwise it sits beyond t2 by
                // drot + 5 along screen horizontal.
                if (CP != null)
                    mat[12 + i] = shift[i];
                else
                    mat[12 + i] = t2[i] + (drot + 5) * R.proj[i * 4];
            }
            // Leader polyline through t, then t2, then the anchor, at parameters 0, 0.5 and 1.
            E.pl = new Poliline();
            E.pl.Alloc(3);
            E.pl.AddPoint(0, t);
            E.pl.AddPoint(0.5, t2);
            E.pl.AddPoint(1, point);          // Qui concludo la ScreenLine     
            // The depth test always passes and lighting is off, so the leader and text draw over
            // the model in the flat note color; both settings are restored at the end for the
            // geometry drawn later.
            GL.DepthFunc(DepthFunction.Always);
            GL.Disable(EnableCap.Lighting);
            GL.Color3(color[0], color[1], color[2]);
            E.RenderEdge();
            E = null;
            // The note text is drawn placed by mat, after the leader and while the depth test
            // still always passes.
            RenderEdge(mat, false);
            GL.Enable(EnableCap.Lighting);
            GL.DepthFunc(DepthFunction.Lequal);
        }
    }
    /// <summary>
    /// Linear dimension between two points: an extension line at each end, two arrow lines toward
    /// the text, and the value text. The text sits between the arrows, or becomes a leader label
    /// when the segment is short on screen.
    /// </summary>
    public class BTQuotes : BTLabels
    {
        public LineCurve L;
        internal EdgeBly ExtL1, ExtL2;             // Qui ora sono interne
        internal EdgeBly ArrowL1, ArrowL2;             // Qui ora sono interne
        /// <summary>
        /// Set these flags to leave out single pieces; Render still updates the geometry of skipped
        /// pieces.
        /// </summary>
        internal bool ExtL1Skip, ExtL2Skip, ArrowL1Skip, ArrowL2Skip;
        /// <summary>
        /// Distance between the two measured points, set by SetPoints.
        /// </summary>
        internal double D;
        /// <summary>
        /// midPoint is the default text position; secondDirForced, when not null, is used as the
        /// offset direction instead of the one derived from the camera.
        /// </summary>
        internal double[] midPoint, secondDirForced;
        public BTQuotes(double[] p1, double[] p2, float[] color) : base(color)
        {
            isVisible = true;
            SetPoints(p1, p2);
            ExtL1Skip = ExtL2Skip = ArrowL1Skip = ArrowL2Skip = false;
        }
        /// <summary>
        /// Must run before Render: it builds L, whose start, end, dir and Length Render reads, and
        /// resets the four components so that both points of each sit on the matching measured
        /// point.
        /// </summary>
        public void SetPoints(double[] p1, double[] p2)
        {
            D = MELNOTORMath.Vec3Distance(p1, p2);
            midPoint = MELNOTORMath.Vec3MidPoint(p1, p2);
            L = new LineCurve(p1, p2);
            L.InitDataCurve();
            initQuoteCompo(ref ExtL1, p1, p1);
            initQuoteCompo(ref ExtL2, p2, p2);
            initQuoteCompo(ref ArrowL1, p1, p1);
            initQuoteCompo(ref ArrowL2, p2, p2);
        }
        /// <summary>
        /// Keeps an existing EdgeBly when there is one but always gives it a new two-point polyline
        /// holding p and pp; Render later overwrites point 1 of every component, and point 0 of
        /// each arrow.
        /// </summary>
        internal void initQuoteCompo(ref EdgeBly QCompo, double[] p, double[] pp)
        {
            if (QCompo == null)
                QCompo = new EdgeBly();
            QCompo.pl = new Poliline();
            QCompo.pl.Alloc(2);
            QCompo.pl.AddPoint(0, p);
            QCompo.pl.AddPoint(0, pp);
        }

        /// <summary>
        /// A coneR or coneL of 0 asks for a default derived from zoom and segment length.
        /// </summary>
        public void Render(RenderC R, double coneR, double coneL)
        {
            if (!isVisible)
                return;
            bool flattenCones = false, sameSegmentSide = true;
            int i;
            int[] imgsize = new int[2];
            double ddist, distlabel, scale;
            double[] pp, v1, v2, v3, v4, horiz, vert, tmp = new double[3], screenpos = new double[3], picpixel = new double[2], t = new double[3], dircam = new double[] { R.proj[2], R.proj[6], R.proj[10] }, mat = MELNOTORMath.IdentiMat();
            bool showCone, skip;
            pp = new double[3];
            // v2 is the direction in which the dimension is offset from the segment. Unless
            // forced, it is the unit cross product of the view direction (R.proj entries 2, 6, 10)
            // and the segment direction, so it runs across the segment as the camera sees it.
            if (secondDirForced != null)
                v2 = secondDirForced;
            else
            {
                v2 = MELNOTORMath.Vec3Cross(dircam, L.dir);
                MELNOTORMath.Vec3Unitize(v2);
            }
            imgsize[0] = (int)(Box[3] - Box[0]);
            imgsize[1] = (int)(Box[4] - Box[1]);
            R.Map3DToRenderPanel(MELNOTORMath.Vec3MidPoint(L.start, L.end), screenpos);
            skip = false;
            // CP gets the panel position of the segment midpoint; it may write the world text
            // position into pp or cancel with skip. Otherwise pp is the cached midpoint, which
            // puts the text on the segment.
            if (CP == null || !CP(this, screenpos, imgsize, picpixel, pp, ref skip))
            {
                MELNOTORMath.Vec3Copy(midPoint, pp);
            }
            if (skip)
                return;
            GL.Color4(color[0], color[1], color[2], color[3]);
            GL.DepthFunc(DepthFunction.Always);
            GL.Disable(EnableCap.Lighting);
            // sameSegmentSide is set true above and is not changed, so scale is R.zoom here.
            if (sameSegmentSide)
                scale = R.zoom;
            else
                scale = 1;
            MELNOTORMath.Vec3Sub(L.end, L.start, t);
            // The on-screen length is Length times the sine of the angle between segment and view
            // direction; the text does not fit when that is below 1.2 text widths times scale.
            // Example: Length 100 square to the view, width 50, zoom 1: 100 < 60 is false, so
            // distlabel = 50/2*1 + 3 = 28, and a width of 51 also gives 28 through integer
            // division.
            showCone = L.Length * Math.Sqrt(1 - Math.Pow(MELNOTORMath.Vec3Dot(dircam, L.dir), 2)) < imgsize[0] * 1.2 * scale;
            if (showCone)
                distlabel = 0;
            else
                distlabel = imgsize[0] / 2 * scale + 3;
            // ddist is pp's offset from the midpoint along v2. Moving both endpoints by it along
            // v2 puts the dimension line level with the text, and each extension line joins a
            // measured point to its moved copy.
            ddist = MELNOTORMath.Vec3Dot(MELNOTORMath.Vec3Sub(midPoint, pp), v2);
            MELNOTORMath.Vec3SubScaled(L.start, ddist, v2, tmp);
            ExtL1.pl.SetPoint(1, tmp);
            MELNOTORMath.Vec3SubScaled(L.end, ddist, v2, tmp);
            ExtL2.pl.SetPoint(1, tmp);
            // The arrow lines end at the same moved endpoints as the extension lines.
            MELNOTORMath.Vec3SubScaled(L.start, ddist, v2, tmp);
            ArrowL1.pl.SetPoint(1, tmp);
            MELNOTORMath.Vec3SubScaled(L.end, ddist, v2, tmp);
            ArrowL2.pl.SetPoint(1, tmp);
            // When the text fits, each arrow starts distlabel from pp along the segment direction,
            // one on each side, which leaves a gap for the text.
            if (!showCone)
            {
                MELNOTORMath.Vec3SubScaled(pp, distlabel, L.dir, tmp);
                ArrowL1.pl.SetPoint(0, tmp);
                MELNOTORMath.Vec3SubScaled(pp, -distlabel, L.dir, tmp);
                ArrowL2.pl.SetPoint(0, tmp);
            }
            else
            {
                // When the text does not fit, each arrow starts at the other arrow's end, so both
                // cover the whole dimension line.
                MELNOTORMath.Vec3Copy(ArrowL2.pl.end, tmp);
                ArrowL1.pl.SetPoint(0, tmp);
                MELNOTORMath.Vec3Copy(ArrowL1.pl.end, tmp);
                ArrowL2.pl.SetPoint(0, tmp);
            }
            // Orientation of the new ref. sys. for the quote and the text
            if (flattenCones)
            {
                horiz = new double[] { R.proj[0], R.proj[4], R.proj[8] };
                vert = new double[] { R.proj[1], R.proj[5], R.proj[9] };
                if (MELNOTORMath.Vec3Dot(L.dir, horiz) > 0)
                    v1 = L.dir;
                else
                    v1 = new double[] { -L.dir[0], -L.dir[1], -L.dir[2] };
                if (MELNOTORMath.Vec3Dot(v2, vert) > 0)
                    v3 = v2;
                else
                    v3 = new double[] { -v2[0], -v2[1], -v2[2] };
                v4 = MELNOTORMath.Vec3Cross(v1, v2);
                for (i = 0; i < 3; i++)
                {
                    mat[0 + i] = v1[i] * scale;
                    mat[4 + i] = v3[i] * scale;
                    mat[8 + i] = v4[i] * scale;
                    mat[12 + i] = pp[i];
                }
            }
            else
            {
                for (i = 0; i < 3; i++)
                {                                             // Qui considero l'orientamento della direzione primaria premoltiplicata per l'intensità dello zoom rispetto alla direzione orizzontale del piano di proiezione (R.proj[i*4])
                    mat[0 + i] = R.proj[4 * i] * R.zoom;
                    mat[4 + i] = R.proj[4 * i + 1] * R.zoom;
                    mat[8 + i] = R.proj[4 * i + 2] * R.zoom;
                    mat[12 + i] = pp[i];
                }
            }
            if (NoteText == "3327")
            {
                Macro.g_f_f("RRR");
            }
            // Clears the array and element buffer bindings before the edges are drawn.
            GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
            GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
            // The polyline of each drawn piece is also passed to the MA callback, if one is set.
            if (!ExtL1Skip)
            {
                ExtL1.RenderEdge();
                this.MarcaArray(ExtL1.pl);
            }
            if (!ExtL2Skip)
            {
                ExtL2.RenderEdge();
                this.MarcaArray(ExtL2.pl);
            }
            if (!ArrowL1Skip)
            {
                ArrowL1.RenderEdge();
                this.MarcaArray(ArrowL1.pl);
            }
            if (!ArrowL2Skip)
            {
                ArrowL2.RenderEdge();
                this.MarcaArray(ArrowL2.pl);
            }
            // Defaults: coneL is the smaller of 30 zoom units and a sixth of the segment length,
            // and coneR is half of coneL; zoom 1 and length 60 give 10 and 5.
            if (coneL == 0)
                coneL = Math.Min(30 * R.zoom, L.Length / 6);
            if (coneR == 0)
                coneR = coneL / 2;
            double[] marcarrow = new double[3];
            MELNOTORMath.Vec3Negate(L.dir, marcarrow);
            // Short on screen: the text becomes a leader label anchored between the extension-line
            // ends, going through RenderLabel's own visibility and panel checks. Otherwise it is
            // drawn at pp with mat.
            if (showCone)
            {
                point = MELNOTORMath.Vec3MidPoint(ExtL1.pl.end, ExtL2.pl.end);
                RenderLabel(R);
            }
            else
                RenderEdge(mat, false);
            GL.Enable(EnableCap.Lighting);
            GL.DepthFunc(DepthFunction.Lequal);
        }
        /// <summary>
        /// Forwards a polyline to the MA callback and does nothing when no callback is set.
        /// </summary>
        private void MarcaArray(Poliline linee)
        {
            if (MA == null)
                return;
            MA(linee);
        }
    }
    /// <summary>
    /// Marks the angle between a given axis and the nearest signed coordinate axis with a
    /// translucent triangle p1, p2, p3, and carries a list of quotes drawn with it.
    /// </summary>
    public class AngledAxis : Notes
    {
        public double[] p1, p2;
        internal double[] n1, axis1, axis2;
        internal double Rad;
        public double[] p3 = new double[3];
        public System.Collections.Generic.List<BTQuotes> BTQL = new List<BTQuotes>();
        /// <summary>
        /// Finds the component of dot with the largest magnitude; a later component replaces the
        /// current one only when it is strictly larger, so ties keep the lower index. Example: dot
        /// = (0.2, -0.9, 0.1) gives j = 1.
        /// </summary>
        public AngledAxis(double[] Axis_, double[] dot, double[] p1_, double[] p2_, float[] f) : base(f)
        {

            p1 = p1_;
            p2 = p2_;
            axis1 = Axis_;
            int i, j = 0;
            double max, min;
            max = min = Math.Abs(dot[0]);
            for (i = 1; i < 3; i++)
            {
                if (Math.Abs(dot[i]) > max)
                {
                    max = Math.Abs(dot[i]);
                    j = i;
                }
                else if (Math.Abs(dot[i]) < min)
                    min = Math.Abs(dot[i]);
            }
           
            // axis2 is the unit coordinate axis at index j, signed like dot[j], where a zero
            // dot[j] gives -1; the example above gives (0, -1, 0).
            axis2 = new double[] { j != 0 ? 0 : dot[j] > 0 ? 1 : -1, j != 1 ? 0 : dot[j] > 0 ? 1 : -1, j != 2 ? 0 : dot[j] > 0 ? 1 : -1 };
            // n1 is the unit normal of the plane spanned by axis1 and axis2, used as the normal of
            // the triangle.
            n1 = MELNOTORMath.Vec3Cross(axis1, axis2);
            MELNOTORMath.Vec3Unitize(n1);
            // Rad is the distance from p1 to p2; p3 is built from p1 with a step along axis2 whose
            // size is Rad times axis1·axis2.
            Rad = MELNOTORMath.Vec3Distance(p1, p2);
            MELNOTORMath.Vec3SubScaled(p1, -(Rad * MELNOTORMath.Vec3Dot(axis1, axis2)), axis2, p3);
            // The color handed to the base constructor is replaced by the fixed translucent RGBA
            // 0.8, 0.5, 0.5, 0.3.
            color[0] = 0.8f;
            color[1] = 0.5f;
            color[2] = 0.5f;
            color[3] = 0.3f;
        }
        /// <summary>
        /// Nothing is drawn until axis2 exists; the quotes are drawn first, each with default cone
        /// sizes.
        /// </summary>
        public void Render(RenderC R)
        {
            if (axis2 == null)
                return;
            foreach (BTQuotes BTQ in BTQL)
                BTQ.Render(R, 0, 0);
            GL.Color4(color[0], color[1], color[2], color[3]);
            // With the normal array disabled, GL uses this one current normal for all three
            // vertices.
            GL.Normal3(n1[0], n1[1], n1[2]);
            {
                double[] tri = { p1[0], p1[1], p1[2], p2[0], p2[1], p2[2], p3[0], p3[1], p3[2] };
                GL.DisableClientState(ArrayCap.NormalArray);
                // The vertices come from client memory, which needs the vertex array client state
                // enabled and no array buffer bound.
                GL.VertexPointer<double>(3, VertexPointerType.Double, 0, tri);
                GL.DrawArrays(BeginMode.Triangles, 0, 3);
            }
        }
    }    
}
