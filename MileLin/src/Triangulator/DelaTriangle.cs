/*
 * A triangle over three indices into a vertex list. At construction it caches the corner
 * coordinates, the edge vectors, a bounding box and the circumcircle, so the Delaunay passes can
 * test points and segments without recomputing them. InCircle tests strict containment in the
 * circumcircle, and Flip reverses the winding. A triangle whose three corners share one y value
 * gets no circle and never reports containment.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Triangulator
{
    public class DelaTriangle
    {
        public int p1;
        public int p2;
        public int p3;
        /// <summary>
        /// Double machine epsilon.
        /// </summary>
        static double EPS = 2.220446049250313e-16;

        /// <summary>
        /// Stored as xmin, ymin, xmax, ymax.
        /// </summary>
        public double[] minMax;
        /// <summary>
        /// pp1, pp2 and pp3 are the vertices' own XY arrays, because arrays are reference types.
        /// </summary>
        public double[] pp1;
        public double[] pp2;
        public double[] pp3;
        public double[] sub21;
        public double[] sub31;
        public double[] sub32;
        private bool sameY;

        //circle related
        private double xc;
        private double yc;
        private double rsqr;
        public DelaTriangle(int point1, int point2, int point3, List<DelaPoint> Vertex)
        {
            p1 = point1;
            p2 = point2;
            p3 = point3;

            pp1 = Vertex[p1].XY;
            pp2 = Vertex[p2].XY;
            pp3 = Vertex[p3].XY;
            sub21 = new double[2] { pp2[0] - pp1[0], pp2[1] - pp1[1] };
            sub31 = new double[2] { pp3[0] - pp1[0], pp3[1] - pp1[1] };
            sub32 = new double[2] { pp3[0] - pp2[0], pp3[1] - pp2[1] };
            // Three equal y values mean a horizontal degenerate triangle, for which no
            // circumcircle exists.
            sameY = Math.Abs(pp1[1] - pp2[1]) < EPS && Math.Abs(pp2[1] - pp3[1]) < EPS;

            prepareCircleData();

            minMax = new double[] {Math.Min(Math.Min(pp1[0],pp2[0]),pp3[0]),
                                  Math.Min(Math.Min(pp1[1], pp2[1]), pp3[1]),
                                  Math.Max(Math.Max(pp1[0], pp2[0]), pp3[0]),
                                  Math.Max(Math.Max(pp1[1], pp2[1]), pp3[1])};
        }
        /// <summary>
        /// Swapping p2 and p3 reverses the orientation; the edge vectors are then rebuilt from the
        /// swapped corners, while the circle and bounding box stay valid because they do not depend
        /// on the order.
        /// </summary>
        public void Flip()
        {
            int i = p2; p2 = p3; p3 = i; // SWAP
            double[] p = sub21; sub21 = sub31; sub31 = p; //swap
            p = pp2; pp2 = pp3; pp3 = p;
            sub32[0] = -sub32[0];
            sub32[1] = -sub32[1];

            sub21 = new double[2] { pp2[0] - pp1[0], pp2[1] - pp1[1] };
            sub31 = new double[2] { pp3[0] - pp1[0], pp3[1] - pp1[1] };
            sub32 = new double[2] { pp3[0] - pp2[0], pp3[1] - pp2[1] };
        }
        /// <summary>
        /// Finds the circumcenter by intersecting the perpendicular bisectors of edges 1-2 and 2-3,
        /// each with slope -dx/dy. A horizontal edge has a vertical bisector, so xc is taken from
        /// its midpoint. For example, (0,0),(2,0),(0,2) gives m32=1, xc=1, yc=1 and rsqr=2.
        /// </summary>
        private void prepareCircleData()
        {
            if (sameY)
            {
                return;
            }
            //lato21 e 31
            if (Math.Abs(sub21[1]) < EPS)
            {//CIRCUMSCRIPTION

                double m32 = -(pp3[0] - pp2[0]) / (pp3[1] - pp2[1]);
                double x32M = (pp2[0] + pp3[0]) * 0.5;
                double y32M = (pp2[1] + pp3[1]) * 0.5;

                xc = (pp2[0] + pp1[0]) * 0.5;
                yc = m32 * (xc - x32M) + y32M;

            }
            else if (Math.Abs(pp3[1] - pp2[1]) < EPS)
            {//CIRCUMSCRIPTION
                double m21 = -sub21[0] / sub21[1];
                double x21M = (pp1[0] + pp2[0]) * 0.5;
                double y21M = (pp1[1] + pp2[1]) * 0.5;

                xc = (pp3[0] + pp2[0]) * 0.5;
                yc = m21 * (xc - x21M) + y21M;
            }
            else
            {//CIRCUMSCRIPTION

                double m21 = -sub21[0] / sub21[1];
                double m32 = -(pp3[0] - pp2[0]) / (pp3[1] - pp2[1]);
                double x21M = (pp1[0] + pp2[0]) * 0.5;
                double x32M = (pp2[0] + pp3[0]) * 0.5;
                double y21M = (pp1[1] + pp2[1]) * 0.5;
                double y32M = (pp2[1] + pp3[1]) * 0.5;

                // Solves m21(x-x21M)+y21M = m32(x-x32M)+y32M for x.
                xc = (m21 * x21M - m32 * x32M + y32M - y21M) / (m21 - m32);
                yc = m21 * (xc - x21M) + y21M;
            }

            double bb = pp2[0] - xc;
            double aa = pp2[1] - yc;

            rsqr = bb * bb + aa * aa;

        }
        public bool InCircle(DelaPoint p)
        {
            if (sameY)
            {
                return false;
            }

            {
                double a = p.XY[0] - xc;
                double b = p.XY[1] - yc;
                double c = a * a + b * b;
                // Subtracting EPS makes a point lying on the circle count as outside.
                return (c <= rsqr - EPS);
            }

        }
    }
}
