using System;
using System.Collections.Generic;

namespace JalvoVo
{
    /// <summary>
    /// What a placed item is; the default means not set.
    /// </summary>
    public enum TableType
    {
        None,
        PALLET,
        FASE_MACCHINA
    }

    /// <summary>
    /// An item placed in a set-up (OpenGLForm.cubelist): a table, pallet, cube or machine phase,
    /// its document, its hole faces (In underneath, Out to clamp on) and where it stands.
    /// </summary>
    public class Cube
    {
        /// <summary>
        /// The old name of the item types: a Euro item is a pallet.
        /// </summary>
        public static class CubeType
        {
            public const TableType Euro = TableType.PALLET;
        }

        public OpenGLForm F1;
        public CMeshDoc CDoc;
        public TableType Type;
        public EvmerelM CurSize;
        public List<ListOfHoles> In = new List<ListOfHoles>();
        public List<ListOfHoles> Out = new List<ListOfHoles>();
        /// <summary>
        /// The face it stands on, the document that face belongs to, and its height above it.
        /// </summary>
        public ListOfHoles Table;
        public CMeshDoc Parent;
        public double distanceCubeParent;
        /// <summary>
        /// Its own holes that must meet holes of Table.
        /// </summary>
        public ListOfHoles holestocheck;
        public List<Cube> childCube = new List<Cube>();
        public int passo;

        /// <summary>
        /// The holes of holestocheck placed with mview, in the plane of Table.
        /// </summary>
        public List<Point2d> GimmePointsOnTable(double[] mview)
        {
            if (holestocheck == null || Table == null) return new List<Point2d>();
            return PuntiSu(holestocheck, mview, Table);
        }

        /// <summary>
        /// The holes of face, where its document places them, in the plane of table; index i is
        /// face.holes[i].
        /// </summary>
        public List<Point2d> GimmePointsOnTable(ListOfHoles face, ListOfHoles table)
        {
            return PuntiSu(face, face.parentCube.CDoc.mview, table);
        }

        static List<Point2d> PuntiSu(ListOfHoles face, double[] mview, ListOfHoles table)
        {
            double[] T = table.Mrotated16;
            List<Point2d> l = new List<Point2d>();
            foreach (Point2d h in face.holes)
            {
                double[] p = new double[3];
                for (int i = 0; i < 3; i++)
                    p[i] = face.O[i] + h.X * face.M[i] + h.Y * face.M[3 + i];
                p = MileLin.MELNOTORMath.TransformPoint(p, mview);
                double[] d = { p[0] - T[12], p[1] - T[13], p[2] - T[14] };
                l.Add(new Point2d(d[0] * T[0] + d[1] * T[1] + d[2] * T[2], d[0] * T[4] + d[1] * T[5] + d[2] * T[6]));
            }
            return l;
        }

        /// <summary>
        /// Lowest X and lowest Y of the points (not necessarily a point of the list).
        /// </summary>
        public static Point2d MinPoint(List<Point2d> l)
        {
            double x = double.MaxValue, y = double.MaxValue;
            foreach (Point2d p in l) { x = Math.Min(x, p.X); y = Math.Min(y, p.Y); }
            return new Point2d(x, y);
        }

        public static Point2d MaxPoint(List<Point2d> l)
        {
            double x = double.MinValue, y = double.MinValue;
            foreach (Point2d p in l) { x = Math.Max(x, p.X); y = Math.Max(y, p.Y); }
            return new Point2d(x, y);
        }

        /// <summary>
        /// The point of l that is a hole of face and lies within maxdist (X, Y) of other, lowest in
        /// X then Y; MinPoint(l) when there is none.
        /// </summary>
        public static Point2d MinPoint(List<Point2d> l, Point2d other, ListOfHoles face, double[] maxdist)
        {
            return Angolo(l, other, face, maxdist, -1) ?? MinPoint(l);
        }

        public static Point2d MaxPoint(List<Point2d> l, Point2d other, ListOfHoles face, double[] maxdist)
        {
            return Angolo(l, other, face, maxdist, 1) ?? MaxPoint(l);
        }

        static Point2d Angolo(List<Point2d> l, Point2d other, ListOfHoles face, double[] maxdist, int verso)
        {
            Point2d best = null;
            foreach (Point2d p in l)
            {
                if (!face.holes.Contains(p)) continue;
                if (maxdist != null && (Math.Abs(p.X - other.X) > maxdist[0] || Math.Abs(p.Y - other.Y) > maxdist[1])) continue;
                if (best == null || verso * (p.X - best.X) > 0 || (p.X == best.X && verso * (p.Y - best.Y) > 0)) best = p;
            }
            return best;
        }
    }
}
