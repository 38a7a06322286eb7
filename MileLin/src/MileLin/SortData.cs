using System;
using System.Collections.Generic;

namespace MileLin
{
    public enum SortRelation { NoGiudizio, O1Contained, O2Contained, ExistSeparator }

    /// <summary>
    /// Relation between the oriented boxes of two models, used to order translucent models.
    /// minDAxis2vs1 holds the world axes (box face normals) that separate the two boxes, each
    /// pointing from the first model toward the second.
    /// </summary>
    public class SortData
    {
        public SortRelation Sr = SortRelation.NoGiudizio;
        public double[][] minDAxis2vs1 = new double[0][];

        public SortData(ModelloBlyR M1, ModelloBlyR M2)
        {
            double[][] A1 = Assi(M1.CR.Mat), A2 = Assi(M2.CR.Mat);
            double[] c1 = MELNOTORMath.TransformPoint(M1.midPoint, M1.CR.Mat);
            double[] c2 = MELNOTORMath.TransformPoint(M2.midPoint, M2.CR.Mat);
            double[] d = new double[3];
            MELNOTORMath.Vec3Sub(c2, c1, d);
            List<double[]> sep = new List<double[]>();
            foreach (double[][] AA in new double[][][] { A1, A2 })
                foreach (double[] a in AA)
                {
                    double dist = MELNOTORMath.Vec3Dot(d, a);
                    // The boxes are apart along a when the centre distance exceeds the sum of the
                    // two half projections.
                    if (Math.Abs(dist) > Proiezione(A1, M1.HalfLens, a) + Proiezione(A2, M2.HalfLens, a))
                        sep.Add(dist >= 0 ? a : new double[] { -a[0], -a[1], -a[2] });
                }
            if (sep.Count > 0)
            {
                Sr = SortRelation.ExistSeparator;
                minDAxis2vs1 = sep.ToArray();
                return;
            }
            double[] B1 = Ingombro(c1, A1, M1.HalfLens), B2 = Ingombro(c2, A2, M2.HalfLens);
            if (Contiene(B2, B1)) Sr = SortRelation.O1Contained;
            else if (Contiene(B1, B2)) Sr = SortRelation.O2Contained;
        }

        static double[][] Assi(double[] Mat)
        {
            double[][] A = new double[3][];
            for (int i = 0; i < 3; i++)
            {
                A[i] = new double[] { Mat[4 * i], Mat[4 * i + 1], Mat[4 * i + 2] };
                MELNOTORMath.Vec3Unitize(A[i]);
            }
            return A;
        }

        static double Proiezione(double[][] A, double[] HalfLens, double[] a)
        {
            double r = 0;
            for (int i = 0; i < 3; i++)
                r += Math.Abs(HalfLens[i] * MELNOTORMath.Vec3Dot(A[i], a));
            return r;
        }

        /// <summary>
        /// World-aligned box (min xyz, max xyz) around the oriented box.
        /// </summary>
        static double[] Ingombro(double[] c, double[][] A, double[] HalfLens)
        {
            double[] B = new double[6];
            for (int k = 0; k < 3; k++)
            {
                double e = 0;
                for (int i = 0; i < 3; i++) e += Math.Abs(HalfLens[i] * A[i][k]);
                B[k] = c[k] - e;
                B[k + 3] = c[k] + e;
            }
            return B;
        }

        static bool Contiene(double[] Bout, double[] Bin)
        {
            for (int k = 0; k < 3; k++)
                if (Bin[k] < Bout[k] || Bin[k + 3] > Bout[k + 3]) return false;
            return true;
        }
    }
}
