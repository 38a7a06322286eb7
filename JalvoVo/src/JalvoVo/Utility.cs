using System;
using System.Collections.Generic;
using System.Globalization;
using MileLin;

namespace JalvoVo
{
    /// <summary>
    /// Geometry helpers on the JalvoVo mesh types (CVertex3d, CVector3d, CFace3d, CMesh3d). The
    /// ones on plain arrays that MileLin already has (MELNOTORMath, Wrlm, MileLin.Utility) are
    /// called there by the callers.
    /// </summary>
    public static class Utility
    {
        public static double Scalar(double[] a, double[] b)
        {
            return a[0] * b[0] + a[1] * b[1] + a[2] * b[2];
        }

        public static double Scalar(CVector3d a, CVector3d b)
        {
            return Scalar(a.m_coords, b.m_coords);
        }

        /// <summary>
        /// Angle between two vectors in radians, 0 to PI; 0 when either vector has zero length.
        /// </summary>
        public static double Angle(CVector3d u, CVector3d v)
        {
            double n = u.GetNormL2() * v.GetNormL2();
            if (n == 0) return 0;
            double c = Scalar(u, v) / n;
            return Math.Acos(Math.Max(-1.0, Math.Min(1.0, c)));
        }

        /// <summary>
        /// Vector (cross) product u x v.
        /// </summary>
        public static CVector3d Inner(CVector3d u, CVector3d v)
        {
            double[] r = new double[3];
            Inner(u.m_coords, v.m_coords, r);
            return new CVector3d(r[0], r[1], r[2]);
        }

        public static void Inner(double[] u, double[] v, double[] r)
        {
            double x = u[1] * v[2] - u[2] * v[1], y = u[2] * v[0] - u[0] * v[2], z = u[0] * v[1] - u[1] * v[0];
            r[0] = x; r[1] = y; r[2] = z;
        }

        public static double Distance(double[] a, double[] b)
        {
            return Math.Sqrt((a[0] - b[0]) * (a[0] - b[0]) + (a[1] - b[1]) * (a[1] - b[1]) + (a[2] - b[2]) * (a[2] - b[2]));
        }

        public static double Distance(CVertex3d a, CVertex3d b)
        {
            return Distance(a.m_Coord, b.m_Coord);
        }

        /// <summary>
        /// Distance from p to the infinite line through a and b; the foot of the perpendicular goes
        /// into projected.
        /// </summary>
        public static double DistanceVertexToLine(double[] p, double[] a, double[] b, double[] projected)
        {
            double[] ab = { b[0] - a[0], b[1] - a[1], b[2] - a[2] };
            double[] ap = { p[0] - a[0], p[1] - a[1], p[2] - a[2] };
            double t = Scalar(ap, ab) / Scalar(ab, ab);
            for (int i = 0; i < 3; i++) projected[i] = a[i] + ab[i] * t;
            return Distance(projected, p);
        }

        public static bool IsMyParallel(double[] a, double[] b)
        {
            return IsMyParallel(a, b, 0.99999);
        }

        /// <summary>
        /// Parallel or opposite: |cos| of the angle at least tolerance.
        /// </summary>
        public static bool IsMyParallel(double[] a, double[] b, double tolerance)
        {
            double n = Math.Sqrt(Scalar(a, a) * Scalar(b, b));
            return n > 0 && Math.Abs(Scalar(a, b)) / n >= tolerance;
        }

        public static void Unitize(double[] v)
        {
            double n = Math.Sqrt(Scalar(v, v));
            if (n == 0) return;
            for (int i = 0; i < 3; i++) v[i] /= n;
        }

        public static void Identity(double[] m)
        {
            for (int i = 0; i < 16; i++) m[i] = i % 5 == 0 ? 1 : 0;
        }

        public static void TransformVector(CVector3d v, double[] m, CVector3d result)
        {
            MELNOTORMath.TransformVector(v.m_coords, m, result.m_coords);
        }

        public static void TransformVector(CVector3d v, OpenTK.Matrix4d m, CVector3d result)
        {
            double[] d = new double[16];
            Wrlm.Trasform_Matrix4d_to_double(ref m, d);
            TransformVector(v, d, result);
        }

        public static void AxisFromZ(double[] Z, ref double[] X, ref double[] Y)
        {
            double[][] axis = { X, Y, Z };
            MELNOTORMath.AxisFromZ(axis);
            X = axis[0];
            Y = axis[1];
        }

        /// <summary>
        /// A mesh is a plane when every vertex lies within 0.01 of the plane of its first face:
        /// normal gets that face's unit normal, point the mean of the vertices.
        /// </summary>
        public static bool FindPlane(CMesh3d mesh, double[] normal, double[] point)
        {
            if (mesh.m_ArrayFace.Count == 0 || mesh.m_ArrayVertex.Count == 0) return false;
            double[] n = mesh.m_ArrayFace[0].m_Normal.m_coords, o = mesh.m_ArrayVertex[0].m_Coord;
            double[] c = new double[3];
            foreach (CVertex3d v in mesh.m_ArrayVertex)
            {
                if (Math.Abs(Scalar(n, new double[] { v.m_Coord[0] - o[0], v.m_Coord[1] - o[1], v.m_Coord[2] - o[2] })) > 0.01)
                    return false;
                for (int i = 0; i < 3; i++) c[i] += v.m_Coord[i] / mesh.m_ArrayVertex.Count;
            }
            for (int i = 0; i < 3; i++) { normal[i] = n[i]; point[i] = c[i]; }
            return true;
        }

        /// <summary>
        /// Two faces of a hole follow each other along the axis: the end of one (maxDot) lies within
        /// tolerance of the start of the other (minDot). Both must have had SettaDoteH.
        /// </summary>
        public static bool Sequenziale(CMesh3d a, CMesh3d b, double tolerance)
        {
            return Math.Abs(a.maxDot - b.minDot) <= tolerance || Math.Abs(b.maxDot - a.minDot) <= tolerance;
        }

        /// <summary>
        /// The two faces meet: their ranges along the axis (minDot..maxDot, from SettaDoteH) and
        /// their boxes overlap, each widened by tolerance.
        /// </summary>
        public static bool IntersectionMeshMeshWithDot(CMesh3d a, CMesh3d b, double tolerance)
        {
            if (a.minDot > b.maxDot + tolerance || b.minDot > a.maxDot + tolerance) return false;
            a.CalculateBox();
            b.CalculateBox();
            for (int i = 0; i < 3; i++)
                if (a.box[i] > b.box[i + 3] + tolerance || b.box[i] > a.box[i + 3] + tolerance) return false;
            return true;
        }

        /// <summary>
        /// Quick test before the triangle tests: the box of the segment v0-v1, widened by radius
        /// and tolerance, overlaps the face box.
        /// </summary>
        public static bool IntersectionLineFaceBox(double[] v0, double[] v1, FacciaBly face, double radius, double tolerance)
        {
            for (int i = 0; i < 3; i++)
                if (Math.Min(v0[i], v1[i]) - radius - tolerance > face.faceBox[i + 3] || Math.Max(v0[i], v1[i]) + radius + tolerance < face.faceBox[i])
                    return false;
            return true;
        }

        /// <summary>
        /// Point in triangle, in the plane XY of the face's vertices (the callers build the face in
        /// plane coordinates).
        /// </summary>
        public static bool VertexInFace(ref double[] p, CFace3d face)
        {
            double[] a = face.v1().m_Coord, b = face.v2().m_Coord, c = face.v3().m_Coord;
            double d1 = (p[0] - b[0]) * (a[1] - b[1]) - (a[0] - b[0]) * (p[1] - b[1]);
            double d2 = (p[0] - c[0]) * (b[1] - c[1]) - (b[0] - c[0]) * (p[1] - c[1]);
            double d3 = (p[0] - a[0]) * (c[1] - a[1]) - (c[0] - a[0]) * (p[1] - a[1]);
            return !((d1 < 0 || d2 < 0 || d3 < 0) && (d1 > 0 || d2 > 0 || d3 > 0));
        }

        /// <summary>
        /// Height of an element from the H field of its code ("H70" gives 70); -1 without one.
        /// </summary>
        public static double HFromEvmerelCode(string code)
        {
            string S, M, T, H, D, O, P, C, Q;
            BC.SplitEvmerelCode(code, out S, out M, out T, out H, out D, out O, out P, out C, out Q);
            double h;
            if (H.Length > 1 && double.TryParse(H.Substring(1), NumberStyles.Float, CultureInfo.InvariantCulture, out h))
                return h;
            return -1;
        }

        static bool Vicine(CFace3d f1, CFace3d f2)
        {
            int n = 0;
            for (int i = 0; i < 3; i++) if (f2.HasVertex(f1.v(i))) n++;
            return n == 2;
        }

        static double SinAngle(CFace3d f1, CFace3d f2)
        {
            return Math.Sin(Angle(f1.m_Normal, f2.m_Normal));
        }

        /// <summary>
        /// Number of neighbouring face pairs whose normals' sine reaches threshold; a single face
        /// counts 2, none 0.
        /// </summary>
        public static int NbSharpEdge(ref List<CFace3d> faces, double threshold)
        {
            if (faces.Count < 2) return faces.Count * 2;
            int n = 0;
            for (int i = 0; i < faces.Count - 1; i++)
                for (int j = i + 1; j < faces.Count; j++)
                    if (Vicine(faces[i], faces[j]) && SinAngle(faces[i], faces[j]) >= threshold) n++;
            return n;
        }

        /// <summary>
        /// Sum of the sines between neighbouring faces; returns 0 (sum untouched) under two faces.
        /// </summary>
        public static int NormalSum(ref List<CFace3d> faces, ref double sum)
        {
            return SuiVicini(faces, SinAngle, (a, b) => a + b, ref sum);
        }

        public static int NormalMax(ref List<CFace3d> faces, ref double max)
        {
            return SuiVicini(faces, SinAngle, Math.Max, ref max);
        }

        public static int MaxAngleBetweenFaces(ref List<CFace3d> faces, ref double max)
        {
            return SuiVicini(faces, (f1, f2) => Angle(f1.m_Normal, f2.m_Normal), Math.Max, ref max);
        }

        /// <summary>
        /// Folds misura over every pair of neighbouring faces, starting from 0.
        /// </summary>
        static int SuiVicini(List<CFace3d> faces, Func<CFace3d, CFace3d, double> misura, Func<double, double, double> unisci, ref double result)
        {
            if (faces.Count < 2) return 0;
            double r = 0;
            for (int i = 0; i < faces.Count - 1; i++)
                for (int j = i + 1; j < faces.Count; j++)
                    if (Vicine(faces[i], faces[j])) r = unisci(r, misura(faces[i], faces[j]));
            result = r;
            return 1;
        }
    }
}
