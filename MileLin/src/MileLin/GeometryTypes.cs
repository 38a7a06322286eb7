using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace MileLin
{
    /// <summary>
    /// Type codes of curves (MELNOTORCurve.type) and surfaces (Surf.type), as stored in .bly files:
    /// the curve codes are those MELNOTORCurve.LeggiCurva reads, the surface codes those FacciaBly
    /// reads. The other spellings used in the code point at these values.
    /// </summary>
    public enum IDENTITY
    {
        LINE = 2, CONIC = 6, NURBS_CURVE = 9,
        CYLINDER = 16, CONE = 17, SPHERE = 18, TORUS = 19, EXTRUDE = 20, REVOLVED = 21, PLANE = 22, OFFSET = 30, NURBS = 43
    }

    public enum TipoCurva { LINEA = IDENTITY.LINE, ARCO = IDENTITY.CONIC, NURBS = IDENTITY.NURBS_CURVE }

    public static class MELNOTORCurveTypes { public const int LINE = (int)IDENTITY.LINE, CONIC = (int)IDENTITY.CONIC; }

    public static class MELNOTORType { public const int NURBS_CURVE_3D = (int)IDENTITY.NURBS_CURVE; }

    public static class _MELNOTORCurve { public const int NURBSCURVE = (int)IDENTITY.NURBS_CURVE; }

    public static class ModelGeometryType { public const int GEOM_SURF_TYPE_NURBS = (int)IDENTITY.NURBS; }

    public static class BTSurface { public static class SurfaceType { public const int Plane = (int)IDENTITY.PLANE; } }

    public static class SurfaceType
    {
        public const int NUBS = Surf.NURBS, PLANE = Surf.PLANE, CYLINDER = Surf.CYLINDER, CONE = Surf.CONE, TORUS = Surf.TORUS,
            EXTRUDED = Surf.EXTRUDE, REVOLVED = Surf.REVOLVE;
    }

    /// <summary>
    /// No curve class has a point code and no reader yields one, so Point is a code no curve carries.
    /// </summary>
    public static class CurveTypes { public const int Point = -1, Line = MELNOTORCurveTypes.LINE, Conic = MELNOTORCurveTypes.CONIC; }

    /// <summary>
    /// Codes of TraceObjR.type (0 face, 1 edge).
    /// </summary>
    public static class TraceType { public const int FACE = 0; }

    /// <summary>
    /// Torus of major radius R (centre line) and minor radius r (tube) about Axis[2] through
    /// center. u turns about the axis, v about the tube; both are periodic over 2π.
    /// </summary>
    public class TorusSurface : Surf
    {
        public double R, r;
        public double[] center;
        public double[][] Axis = new double[3][];

        public TorusSurface(double R_, double r_, double[] center_, double[] Axis_, bool foro_)
            : base((int)IDENTITY.TORUS)
        {
            R = R_;
            r = r_;
            center = (double[])center_.Clone();
            Axis[2] = (double[])Axis_.Clone();
            foro = foro_;
        }

        public override void InitData()
        {
            MELNOTORMath.AxisFromZ(Axis);
        }

        public override void InitEvaluator()
        {
            InitData();
            evaluated = true;
        }

        internal override void DisposeEvaluateData()
        { }

        public override void evaluatePoint(double u, double v, double[] point, double[] normale)
        {
            if (normale == null)
                normale = new double[3];
            double cu = Math.Cos(u), su = Math.Sin(u), cv = Math.Cos(v), sv = Math.Sin(v);
            for (int i = 0; i < 3; i++)
            {
                double radial = Axis[0][i] * cu + Axis[1][i] * su;
                normale[i] = radial * cv + Axis[2][i] * sv;
                point[i] = center[i] + radial * R + normale[i] * r;
            }
            if (foro)
                MELNOTORMath.Negate(normale, normale);
        }

        public override bool evaluateUV(double[] point, ref double u, ref double v, double[] norm)
        {
            double[] d = MELNOTORMath.Vec3Sub(point, center);
            double h = MELNOTORMath.Vec3Dot(d, Axis[2]);
            double x = MELNOTORMath.Vec3Dot(d, Axis[0]), y = MELNOTORMath.Vec3Dot(d, Axis[1]);
            u = Math.Atan2(y, x);
            if (u < 0)
                u += 2 * Math.PI;
            double rho = Math.Sqrt(x * x + y * y) - R;
            v = Math.Atan2(h, rho);
            if (v < 0)
                v += 2 * Math.PI;
            if (norm != null)
            {
                double[] p = new double[3];
                evaluatePoint(u, v, p, norm);
            }
            return true;
        }

        internal override void CompilaSingolarita()
        { }

        /// <summary>
        /// Distance and direction of the (u,v) step on the torus unrolled about its centre line.
        /// </summary>
        public override void EvaluatTextureCoords(double u1, double v1, double u2, double v2, out double dist, out double ang)
        {
            double du = (u2 - u1) * R, dv = (v2 - v1) * r;
            dist = Math.Sqrt(du * du + dv * dv);
            ang = dist == 0 ? 0 : Math.Acos(Math.Max(Math.Min(Math.Abs(du) / dist, 1), -1));
        }

        internal override void Scale(double scale)
        {
            R *= scale;
            r *= scale;
            for (int i = 0; i < 3; i++)
                center[i] *= scale;
        }

        internal override void TransformFace(double[] Mat)
        {
            MELNOTORMath.TransformPoint(center, Mat, center);
            MELNOTORMath.TransformVector(Axis[2], Mat, Axis[2]);
            if (Axis[0] != null)
                MELNOTORMath.AxisFromZ(Axis);
        }

        internal override void print()
        {
            Macro.g_f_f("Tipo=Toro");
            Macro.g_f_f("Foro=" + foro.ToString());
            Macro.g_f_f("R=" + R + "  r=" + r);
            Macro.g_f_f("center=", center);
            Macro.g_f_f("Axis[2]=", Axis[2]);
        }

        internal override Surf Clone()
        {
            return null;
        }

        public override void Dispose()
        {
            Axis = null;
            center = null;
        }
    }

    /// <summary>
    /// A cylinder recognised in another surface (a ruled NURBS or a revolved line); S1 keeps the
    /// surface it replaces, whose parameter space the trimming curves may still refer to.
    /// </summary>
    public class Cyl2 : CylinderSurface
    {
        public Surf S1;

        public Cyl2(Surf S1_, double R_, double[] pointOnAxis_, double[] Axis_, bool foro_)
            : base(R_, pointOnAxis_, Axis_, foro_)
        {
            S1 = S1_;
        }
    }

    /// <summary>
    /// A cone recognised in another surface; S1 keeps the surface it replaces.
    /// </summary>
    public class Cone2 : ConeSurface
    {
        public Surf S1;

        public Cone2(Surf S1_, double halfAngle_, double[] pointOnAxis_, double[] Axis_, bool foro_)
            : base(halfAngle_, pointOnAxis_, Axis_, foro_)
        {
            S1 = S1_;
        }
    }

    /// <summary>
    /// Point, line, segment and triangle distances. The NoSquare variants return the squared
    /// distance, like MELNOTORMath.Vec3DistanceNoSquare.
    /// </summary>
    public static class UtilityDistance
    {
        /// <summary>
        /// Squared distance from P to the line through A and B; proj gets the foot of the
        /// perpendicular. If A and B coincide the distance is to A.
        /// </summary>
        public static double DistanceVertexToLineNoSquare(double[] P, double[] A, double[] B, double[] proj)
        {
            double[] ab = MELNOTORMath.Vec3Sub(B, A);
            double l2 = MELNOTORMath.Vec3Dot(ab, ab);
            double t = l2 == 0 ? 0 : MELNOTORMath.Vec3Dot(MELNOTORMath.Vec3Sub(P, A), ab) / l2;
            for (int i = 0; i < 3; i++)
                proj[i] = A[i] + t * ab[i];
            return MELNOTORMath.Vec3DistanceNoSquare(P, proj);
        }

        public static double DistanceVertexToLine(double[] P, double[] A, double[] B, double[] proj)
        {
            return Math.Sqrt(DistanceVertexToLineNoSquare(P, A, B, proj));
        }

        /// <summary>
        /// Distance from P to the segment AB; proj gets the closest point of the segment.
        /// </summary>
        public static double DistanceVertexToSegment(double[] P, double[] A, double[] B, double[] proj)
        {
            double[] ab = MELNOTORMath.Vec3Sub(B, A);
            double l2 = MELNOTORMath.Vec3Dot(ab, ab);
            double t = l2 == 0 ? 0 : Math.Max(0, Math.Min(1, MELNOTORMath.Vec3Dot(MELNOTORMath.Vec3Sub(P, A), ab) / l2));
            for (int i = 0; i < 3; i++)
                proj[i] = A[i] + t * ab[i];
            return MELNOTORMath.Vec3Distance(P, proj);
        }

        /// <summary>
        /// Distance from P to the triangle ABC; closest gets the nearest point of the triangle
        /// (inside, or on the nearest edge).
        /// </summary>
        public static double ClosestPointToTriangle(double[] A, double[] B, double[] C, double[] P, double[] closest)
        {
            double[] ab = MELNOTORMath.Vec3Sub(B, A), ac = MELNOTORMath.Vec3Sub(C, A);
            double[] n = MELNOTORMath.Vec3Cross(ab, ac);
            double n2 = MELNOTORMath.Vec3Dot(n, n);
            if (n2 > 0)
            {
                // Projection on the plane, kept when its barycentric coordinates are all positive.
                double[] ap = MELNOTORMath.Vec3Sub(P, A);
                double d = MELNOTORMath.Vec3Dot(ap, n) / n2;
                double[] q = new double[] { P[0] - d * n[0], P[1] - d * n[1], P[2] - d * n[2] };
                double[] aq = MELNOTORMath.Vec3Sub(q, A);
                double b = MELNOTORMath.Vec3Dot(MELNOTORMath.Vec3Cross(aq, ac), n) / n2;
                double c = MELNOTORMath.Vec3Dot(MELNOTORMath.Vec3Cross(ab, aq), n) / n2;
                if (b >= 0 && c >= 0 && b + c <= 1)
                {
                    Array.Copy(q, closest, 3);
                    return MELNOTORMath.Vec3Distance(P, q);
                }
            }
            double best = double.MaxValue;
            double[] e = new double[3];
            double[][] v = new double[][] { A, B, C };
            for (int i = 0; i < 3; i++)
            {
                double dd = DistanceVertexToSegment(P, v[i], v[(i + 1) % 3], e);
                if (dd < best)
                {
                    best = dd;
                    Array.Copy(e, closest, 3);
                }
            }
            return best;
        }

        /// <summary>
        /// Points of a picked entity in world space: one point (step 1), a polyline (step 2,
        /// consecutive points) or triangles (step 3, point triplets).
        /// </summary>
        private class Forma
        {
            internal List<double[]> p = new List<double[]>();
            internal int passo;
        }

        private static Forma Punto(double[] P)
        {
            Forma f = new Forma { passo = 1 };
            f.p.Add(P);
            return f;
        }

        private static Forma Facce(IEnumerable<FacciaBlyR> faces)
        {
            Forma f = new Forma { passo = 3 };
            foreach (FacciaBlyR FR in faces)
            {
                FacciaBly F = FR.F;
                for (int t = F.start_trix3; t < F.start_trix3 + F.num_trix3; t++)
                {
                    int v = F.C.indicitriangolo[t] * 3;
                    f.p.Add(MELNOTORMath.TransformPoint(new double[] { F.C.vertici[v], F.C.vertici[v + 1], F.C.vertici[v + 2] }, FR.CR.Mat));
                }
            }
            return f;
        }

        private static Forma Facce(ModelloBlyR M)
        {
            List<FacciaBlyR> l = new List<FacciaBlyR>(M.FRLPieni);
            l.AddRange(M.FRLTrans);
            return Facce(l);
        }

        private static Forma Curva(EdgeBlyR E)
        {
            Forma f = new Forma { passo = 2 };
            if (E.E.pl == null)
                E.E.Evaluate();
            for (int i = 0; i < E.E.pl.num_p; i++)
                f.p.Add(E.CR != null ? MELNOTORMath.TransformPoint(E.E.pl.GetPoint(i), E.CR.Mat) : E.E.pl.GetPoint(i));
            return f;
        }

        /// <summary>
        /// Distance from P to the entity A; onA gets the nearest point of A.
        /// </summary>
        private static double Vicino(Forma A, double[] P, double[] onA)
        {
            double best = double.MaxValue, d;
            double[] q = new double[3];
            if (A.passo == 1)
            {
                Array.Copy(A.p[0], onA, 3);
                return MELNOTORMath.Vec3Distance(P, A.p[0]);
            }
            for (int i = 0; i + A.passo - 1 < A.p.Count; i += A.passo == 2 ? 1 : 3)
            {
                if (A.passo == 2)
                    d = DistanceVertexToSegment(P, A.p[i], A.p[i + 1], q);
                else
                    d = ClosestPointToTriangle(A.p[i], A.p[i + 1], A.p[i + 2], P, q);
                if (d < best)
                {
                    best = d;
                    Array.Copy(q, onA, 3);
                }
            }
            return best;
        }

        /// <summary>
        /// Least distance between the entities, taken from the points of each to the other;
        /// onA and onB (when not null) get the two nearest points.
        /// </summary>
        private static double Distanza(Forma A, Forma B, double[] onA, double[] onB)
        {
            double best = double.MaxValue, d;
            double[] q = new double[3];
            foreach (double[] v in A.p)
                if ((d = Vicino(B, v, q)) < best)
                {
                    best = d;
                    if (onA != null) Array.Copy(v, onA, 3);
                    if (onB != null) Array.Copy(q, onB, 3);
                }
            if (A.passo > 1)
                foreach (double[] v in B.p)
                    if ((d = Vicino(A, v, q)) < best)
                    {
                        best = d;
                        if (onA != null) Array.Copy(q, onA, 3);
                        if (onB != null) Array.Copy(v, onB, 3);
                    }
            return best;
        }

        public static double PointToBodyDistance(double[] P, ModelloBlyR M, double[] onM) { return Distanza(Punto(P), Facce(M), null, onM); }
        public static double PointToFaceDistance(double[] P, FacciaBlyR F, double[] onF) { return Distanza(Punto(P), Facce(new[] { F }), null, onF); }
        public static double PointToCurvDistance(double[] P, EdgeBlyR E, double[] onE) { return Distanza(Punto(P), Curva(E), null, onE); }
        public static double BodyToBodyDistance(ModelloBlyR M1, ModelloBlyR M2, double[] on1, double[] on2) { return Distanza(Facce(M1), Facce(M2), on1, on2); }
        public static double DistanceCurveToFace(EdgeBlyR E, FacciaBlyR F, double[] onE, double[] onF) { return Distanza(Curva(E), Facce(new[] { F }), onE, onF); }
        public static double DistanceCurveToBody(EdgeBlyR E, ModelloBlyR M, double[] onE, double[] onM) { return Distanza(Curva(E), Facce(M), onE, onM); }
        public static double FaceToBodyDistance(FacciaBlyR F, ModelloBlyR M, double[] onF, double[] onM) { return Distanza(Facce(new[] { F }), Facce(M), onF, onM); }
        public static double FaceToFaceDistance(FacciaBlyR F1, FacciaBlyR F2, double[] on1, double[] on2) { return Distanza(Facce(new[] { F1 }), Facce(new[] { F2 }), on1, on2); }
        public static double CurveToCurveDistance(EdgeBlyR E1, EdgeBlyR E2, double[] on1, double[] on2) { return Distanza(Curva(E1), Curva(E2), on1, on2); }

        /// <summary>
        /// True when the triangle p[0..2] touches the axis-aligned box whose eight corners are v8
        /// (separating-axis test on the box axes, the triangle normal and their edge crosses).
        /// </summary>
        public static unsafe bool isectboxtri2(float[][] v8, float*[] p)
        {
            double[] c = new double[3], h = new double[3];
            for (int i = 0; i < 3; i++)
            {
                double mn = double.MaxValue, mx = double.MinValue;
                foreach (float[] q in v8)
                {
                    mn = Math.Min(mn, q[i]);
                    mx = Math.Max(mx, q[i]);
                }
                c[i] = (mn + mx) / 2;
                h[i] = (mx - mn) / 2;
            }
            double[][] t = new double[3][];
            for (int k = 0; k < 3; k++)
                t[k] = new double[] { p[k][0] - c[0], p[k][1] - c[1], p[k][2] - c[2] };
            double[][] e = new double[][] { MELNOTORMath.Vec3Sub(t[1], t[0]), MELNOTORMath.Vec3Sub(t[2], t[1]), MELNOTORMath.Vec3Sub(t[0], t[2]) };
            List<double[]> axes = new List<double[]>();
            for (int i = 0; i < 3; i++)
            {
                double[] a = new double[3];
                a[i] = 1;
                axes.Add(a);
                foreach (double[] ed in e)
                    axes.Add(MELNOTORMath.Vec3Cross(a, ed));
            }
            axes.Add(MELNOTORMath.Vec3Cross(e[0], e[1]));
            foreach (double[] a in axes)
            {
                double r = h[0] * Math.Abs(a[0]) + h[1] * Math.Abs(a[1]) + h[2] * Math.Abs(a[2]);
                double p0 = MELNOTORMath.Vec3Dot(t[0], a), p1 = MELNOTORMath.Vec3Dot(t[1], a), p2 = MELNOTORMath.Vec3Dot(t[2], a);
                if (Math.Min(p0, Math.Min(p1, p2)) > r || Math.Max(p0, Math.Max(p1, p2)) < -r)
                    return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Translation, rotation (axis and angle) and scale of a VRML Transform node, as Wrlm reads
    /// them.
    /// </summary>
    public class CTransform
    {
        private double[] translation, rotation, scale;
        private double valueRotation;

        public void Clear()
        {
            translation = new double[3];
            rotation = new double[3];
            scale = new double[] { 1, 1, 1 };
            valueRotation = 0;
        }

        public CTransform()
        {
            Clear();
        }

        public void SetTranslation(double[] t) { translation = (double[])t.Clone(); }
        public double[] GetTranslation() { return translation; }
        public void SetRotation(double[] axis) { rotation = (double[])axis.Clone(); }
        public double[] GetRotation() { return rotation; }
        public void SetValueRotation(double angle) { valueRotation = angle; }
        public double GetValueRotation() { return valueRotation; }
        public void SetScale(double[] s) { scale = (double[])s.Clone(); }
    }

    /// <summary>
    /// Result handed back by the VRML background reader.
    /// </summary>
    public class WrlmParameter
    {
        public AssemblyBly Assy;
    }

    /// <summary>
    /// Debug window of the tessellator: draws the (u,v) vertices, the listed loop vertices joined
    /// in order, and the triangles if given.
    /// </summary>
    public class FormTass : Form
    {
        private PointF[] uv;
        private int[] indici;
        private DelaTriangle[] triangles;

        public unsafe FormTass(double* Vertex, int vc, List<LoopBly> Loops, DelaTriangle[] Triangle, int[] indici_, int ni)
        {
            uv = new PointF[vc];
            for (int i = 0; i < vc; i++)
                uv[i] = new PointF((float)Vertex[i * 2], (float)Vertex[i * 2 + 1]);
            indici = new int[ni];
            Array.Copy(indici_, indici, ni);
            triangles = Triangle;
            Text = "Tassellate " + vc + " vertices";
            ClientSize = new Size(600, 600);
            DoubleBuffered = true;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (uv.Length == 0)
                return;
            float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
            foreach (PointF p in uv)
            {
                x0 = Math.Min(x0, p.X); y0 = Math.Min(y0, p.Y);
                x1 = Math.Max(x1, p.X); y1 = Math.Max(y1, p.Y);
            }
            float s = Math.Min((ClientSize.Width - 20) / Math.Max(x1 - x0, 1e-9f), (ClientSize.Height - 20) / Math.Max(y1 - y0, 1e-9f));
            Func<int, PointF> P = i => new PointF(10 + (uv[i].X - x0) * s, ClientSize.Height - 10 - (uv[i].Y - y0) * s);
            if (triangles != null)
                foreach (DelaTriangle t in triangles)
                    if (t != null)
                        e.Graphics.DrawPolygon(Pens.LightGray, new PointF[] { P(t.FE[0].p1), P(t.FE[1].p1), P(t.FE[2].p1) });
            for (int i = 0; i < indici.Length; i++)
                e.Graphics.DrawLine(Pens.Blue, P(indici[i]), P(indici[(i + 1) % indici.Length]));
            for (int i = 0; i < uv.Length; i++)
                e.Graphics.FillRectangle(Brushes.Red, P(i).X - 1, P(i).Y - 1, 3, 3);
        }
    }
}
