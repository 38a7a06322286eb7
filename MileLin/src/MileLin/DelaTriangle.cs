/*
 * Holds one triangle as three OrFlipEdge references and answers geometric queries about it: which
 * edge starts at a given point, whether a point lies in its circumcircle, its centroid and an
 * orientation sign. The circumcircle is computed on the first InCircle call and reused from xc, yc
 * and R2 while circledataok stays true. Coordinates are read through each edge's pp1 pointer, so
 * the memory behind those pointers must stay in place while the triangle is used.
 */
using System;

namespace MileLin
{
    public unsafe class DelaTriangle
    {
        /// <summary>
        /// Threshold below which a vertical difference counts as zero, sending prepareCircleData to
        /// a special case.
        /// </summary>
        static double EPS = 2.220446049250313E-08;
        internal bool todel;
        internal OrFlipEdge[] FE = new OrFlipEdge[3];
        internal double xc, yc;
        internal double R2;
        internal bool discard;
        internal bool circledataok;

        internal DelaTriangle()
        {
        }
        internal void Set(OrFlipEdge FE1, OrFlipEdge FE2, OrFlipEdge FE3)
        {
            FE[0] = FE1;
            FE[1] = FE2;
            FE[2] = FE3;
        }
        /// <summary>
        /// Compares pointer addresses, not coordinates, so a point with equal values stored
        /// elsewhere yields -1.
        /// </summary>
        internal int IndexOf(double* ind)
        {
            if (FE[0].pp1 == ind) return 0;
            if (FE[1].pp1 == ind) return 1;
            if (FE[2].pp1 == ind) return 2;
            return -1;
        }

        /// <summary>
        /// Finds the circumcenter where two perpendicular bisectors cross: ma and mb are the slopes
        /// -sub[0]/sub[1] for edges 0 and 1, and (mc, me) and (md, mf) are the midpoints between
        /// the pp1 points of edges 0-1 and 1-2.
        /// </summary>
        void prepareCircleData()
        {
            circledataok = true;
            double ma, mb, mc, md, me, mf;
            // A near-zero sub[1] on edge 0 would make its slope divide by zero, so xc comes
            // straight from the 0-1 midpoint and yc from the other bisector.
            if (Math.Abs(FE[0].sub[1]) < EPS)
            {
                mb = -FE[1].sub[0] / FE[1].sub[1];
                md = (FE[1].pp1[0] + FE[2].pp1[0]) * 0.5;
                mf = (FE[1].pp1[1] + FE[2].pp1[1]) * 0.5;
                xc = (FE[1].pp1[0] + FE[0].pp1[0]) * 0.5;
                yc = mb * (xc - md) + mf;
            }
            else if (Math.Abs(FE[2].pp1[1] - FE[1].pp1[1]) < EPS)
            {
                // Here points 1 and 2 share y, so the 1-2 midpoint fixes xc directly.
                ma = -FE[0].sub[0] / FE[0].sub[1];
                mc = (FE[0].pp1[0] + FE[1].pp1[0]) * 0.5;
                me = (FE[0].pp1[1] + FE[1].pp1[1]) * 0.5;
                xc = (FE[2].pp1[0] + FE[1].pp1[0]) * 0.5;
                yc = ma * (xc - mc) + me;
            }
            else
            {
                ma = -FE[0].sub[0] / FE[0].sub[1];
                mb = -FE[1].sub[0] / FE[1].sub[1];
                mc = (FE[0].pp1[0] + FE[1].pp1[0]) * 0.5;
                md = (FE[1].pp1[0] + FE[2].pp1[0]) * 0.5;
                me = (FE[0].pp1[1] + FE[1].pp1[1]) * 0.5;
                mf = (FE[1].pp1[1] + FE[2].pp1[1]) * 0.5;
                xc = (ma * mc - mb * md + mf - me) / (ma - mb);
                yc = ma * (xc - mc) + me;
            }
            // R2 is a squared distance, so InCircle needs no square root; points exactly on the
            // circle count as inside.
            double dx = FE[1].pp1[0] - xc, dy = FE[1].pp1[1] - yc;
            R2 = dx * dx + dy * dy;
            if (double.IsNaN(R2)) R2 = double.MaxValue;
        }
        internal bool InCircle(double* p)
        {
            if (!circledataok) prepareCircleData();
            return ((p[0] - xc) * (p[0] - xc) + (p[1] - yc) * (p[1] - yc) <= R2);
        }
        internal void baricentro(double[] center)
        {
            center[0] = (FE[0].pp1[0] + FE[1].pp1[0] + FE[2].pp1[0]) / 3;
            center[1] = (FE[0].pp1[1] + FE[1].pp1[1] + FE[2].pp1[1]) / 3;
        }
        /// <summary>
        /// Negated 2D cross product of the sub vectors of edges 0 and 2; for example (1, 0) and (0,
        /// 1) give -1, and the sign tells the winding.
        /// </summary>
        public double FlipCCC()
        {
            return -FE[0].sub[0] * FE[2].sub[1] + FE[0].sub[1] * FE[2].sub[0];
        }
        /// <summary>
        /// After this, any call that reads FE dereferences null.
        /// </summary>
        internal void Dispose()
        {
            FE = null;
        }

    }
}
