/*
 * Holds the parsed parameters of a B-spline surface: degrees, closed flags, a grid of integer
 * point indices, knot multiplicities, knot values and optional weights. It is filled either field
 * by field through the empty constructor, as BOUNDED_SURFACE does, or from one record string by
 * the string constructor.
 */
using System;
using MileLin;
namespace DrataTec
{
    public class B_SPLINE_SURFACE_WITH_KNOTS : SURFACE
    {
        public bool closedU;//CLOSED_U
        public bool closedV;//CLOSED_V
        public int gradoU;//uDegree
        public int gradoV;//vDegree
        public int[] multi_u;//multiplicitieU
        public int[] multi_v;//multiplicitieV
        public int[][] CARTESIAN_POINTS;
        public double[] kU;//knotU
        public double[] kV;//knotV
        public double[][] rationalVals;//weights
        public B_SPLINE_SURFACE_WITH_KNOTS()
        {
        }
        public B_SPLINE_SURFACE_WITH_KNOTS(string S)
        {
            string[] funz = GM.CampiFunzione(S);
            // With a RATIONAL_B_SPLINE_SURFACE prefix, field 0 holds weight rows, each cut after
            // its first ')'. Degrees, points and flags are read from fields 1, 2, 3, 5 and 6 with
            // or without that prefix.
            if (S.StartsWith("RATIONAL_B_SPLINE_SURFACE"))
            {
                string[] pesi = GM.CampiFunzione(funz[0]);
                rationalVals = new double[pesi.Length][];
                for (int k = 0; k < pesi.Length; k++)
                {
                    if (pesi[k].Contains(")"))
                    {
                        pesi[k] = pesi[k].Substring(0, pesi[k].IndexOf(")") + 1);
                    }
                    string[] funz2 = GM.CampiFunzione(pesi[k]);
                    rationalVals[k] = GM.DoubleArray(funz2);
                }

            }
            gradoU = GM.NumeroRiga(funz[1]);
            gradoV = GM.NumeroRiga(funz[2]);
            closedU = funz[5] == ".T.";
            closedV = funz[6] == ".T.";
            string[] RigheP = GM.CampiFunzione(funz[3]);
            CARTESIAN_POINTS = new int[RigheP.Length][];
            for (int k = 0; k < RigheP.Length; k++)
            {
                string[] funz2 = GM.CampiFunzione(RigheP[k]);
                CARTESIAN_POINTS[k] = new int[funz2.Length];
                for (int k2 = 0; k2 < funz2.Length; k2++)
                {
                    CARTESIAN_POINTS[k][k2] = GM.NumeroRiga(funz2[k2]);
                }
            }
            {
                // A QUASI_UNIFORM_SURFACE prefix returns before fields 8 to 11 are read, leaving
                // multi_u, multi_v, kU and kV null.
                if (S.StartsWith("QUASI_UNIFORM_SURFACE"))
                    return;

                multi_u = GM.IntegerArray(GM.CampiFunzione(funz[8]));
                multi_v = GM.IntegerArray(GM.CampiFunzione(funz[9]));

                kU = GM.DoubleArray(GM.CampiFunzione(funz[10]));
                kV = GM.DoubleArray(GM.CampiFunzione(funz[11]));
            }

        }
    }
}
