/*
 * Builds a 2D Delaunay triangulation by Bowyer-Watson incremental insertion inside a temporary
 * super-triangle, then imposes constraint edges. TriangulateConstrained runs Triangulate and then
 * AddConstraint. AddConstraint drops triangles on the wrong side of a constraint, triangles at
 * constraint vertices and triangles crossed by constraints, then refills the gaps by fanning new
 * triangles along the free boundary. Triangles refer to vertices by index into the caller's list,
 * which is temporarily extended by three points and restored. Elapsed times are kept in the t1..t5
 * fields.
 */
using System;
using System.Collections.Generic;
using MileLin;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using System.Diagnostics;

namespace Triangulator
{
    public class Delaunay
    {
        public List<DelaTriangle> TriangulateConstrained(List<DelaPoint> Vertex,List<DelaEdge> Ed)
        {
            List<DelaTriangle> l1 = Triangulate(Vertex);
            AddConstraint(l1, Vertex, Ed);
            return l1;
        }
        public List<DelaTriangle> Triangulate(List<DelaPoint> Vertex)
        {
            #region INIT::
            int nv = Vertex.Count;
            if (nv < 3)
            {
                throw new ArgumentException("Need at least three vertices for triangulation");
            }
            Stopwatch sw = new Stopwatch();
            sw.Start();
            // find the maximum and minimum value of x and y.
            double xmin = Vertex[0].XY[0];
            double ymin = Vertex[0].XY[1];
            double xmax = xmin;
            double ymax = ymin;
            for(int i=1;i<nv;i++)
            {
                if (Vertex[i].XY[0] < xmin) xmin = Vertex[i].XY[0];
                if (Vertex[i].XY[0] > xmax) xmax = Vertex[i].XY[0];
                if (Vertex[i].XY[1] < ymin) ymin = Vertex[i].XY[1];
                if (Vertex[i].XY[1] > ymax) ymax = Vertex[i].XY[1];
            }
            double dx = xmax - xmin;
            double dy = ymax - ymin;
            // For example, points spanning [0,10]x[0,4] give dmax=10 and midpoint (5,2), so the
            // super vertices are (-15,-8), (5,22) and (25,-8), which enclose every input point.
            double dmax = (dx > dy) ? dx : dy;
            double xmid = (xmax + xmin) * 0.5;
            double ymid = (ymax + ymin) * 0.5;
            // Add 3 extras vertices for the 3 supertriangle.
            Vertex.Add(new DelaPoint(xmid - 2 * dmax, ymid - dmax));
            Vertex.Add(new DelaPoint(xmid, ymid + 2 * dmax));
            Vertex.Add(new DelaPoint(xmid + 2 * dmax, ymid - dmax));

            List<DelaTriangle> Triangle = new List<DelaTriangle>();
            // Indices nv, nv+1 and nv+2 are the super vertices; later, any triangle using an index
            // of nv or more is discarded.
            Triangle.Add(new DelaTriangle(nv, nv + 1, nv + 2,Vertex));
            #endregion
            // Add the vertices one by one
            List<DelaEdge> Edges = new List<DelaEdge>();
            for (int i = 0; i < nv; i++)
            {
                // validate all the triangle in the list of triangle
                for (int j = 0; j < Triangle.Count; j++)
                {
                    // Each triangle whose circumcircle holds the new point is removed and its
                    // edges are collected; j-- offsets the shift caused by RemoveAt.
                    if (Triangle[j].InCircle(Vertex[i]))
                    {
                        // First, Remove all common outside edges
                        Edges.Add(new DelaEdge(Triangle[j].p1, Triangle[j].p2));
                        Edges.Add(new DelaEdge(Triangle[j].p2, Triangle[j].p3));
                        Edges.Add(new DelaEdge(Triangle[j].p3, Triangle[j].p1));
                        Triangle.RemoveAt(j);
                        j--;
                    }
                }
                // Do a last pass to find any comon edges and remove them as well
                for (int j = (Edges.Count - 2); j >= 0; j--)
                {
                    for (int k = (Edges.Count - 1); k >= (j + 1); k--)
                    {
                        if (Edges[j].Equals(Edges[k]))
                        {
                            Edges.RemoveAt(k);
                            Edges.RemoveAt(j);
                            k--;
                        }
                    }
                }
                // Add a new Triangle whose all the point and connected by the vertices
                for (int j = 0; j < Edges.Count; j++)
                {
                    Triangle.Add(new DelaTriangle(Edges[j].p1, Edges[j].p2, i, Vertex));
                }
                Edges.Clear();
            }
            Edges = null;
            /* Remove the triangles where the points are also from supertriangle */
            for (int i = (Triangle.Count - 1); i >= 0; i--)
            {
                if (Triangle[i].p1 >= nv || Triangle[i].p2 >= nv || Triangle[i].p3 >= nv)
                {
                    Triangle.RemoveAt(i);
                }
            }
            /* at this point. I reset the 3 extras vertices so that the ened candidate are reset as antial state */
            Vertex.RemoveAt(Vertex.Count - 1);
            Vertex.RemoveAt(Vertex.Count - 1);
            Vertex.RemoveAt(Vertex.Count - 1);
            Triangle.TrimExcess();

            t1 = sw.ElapsedMilliseconds;
            sw.Stop();

            // A negative cross product of sub21 and sub31 means clockwise, so every returned
            // triangle ends up counter-clockwise; for example, (0,0),(0,1),(1,0) gives -1 and is
            // flipped.
            for (int i = 0; i < Triangle.Count; i++)
            {
                if (Triangle[i].sub21[0] * Triangle[i].sub31[1] -
                    Triangle[i].sub21[1] * Triangle[i].sub31[0] < 0)
                {
                    Triangle[i].Flip(); // clockwise / counterwise check
                }
            }

            return Triangle;
        }

        // remove the triangles that intersect the constraints
        // and fill the cavity again
        double tolL = 0.001;
        /// <summary>
        /// EPS2 is the smallest cross product that SegmentIntersection2D accepts as non-parallel,
        /// and tolL is the margin trimmed off each end of a segment, so meeting at or near an
        /// endpoint does not count as a crossing.
        /// </summary>
        double EPS2 = 0.0001;
        double EPS = 0.02220446049250313;
        /// <summary>
        /// The four passes run in this order because AddMissingTriangles2 rebuilds from the free
        /// edges left by the removals. The timings are reported only when the last Triangulate took
        /// over 10 ms.
        /// </summary>
        public void AddConstraint(List<DelaTriangle> Triangle, List<DelaPoint> Vertex, List<DelaEdge> Ed)
        {
            Stopwatch s = new Stopwatch();
            s.Start();
            t2 = s.ElapsedMilliseconds;
            s.Reset();
            s.Start();

            RemoveOutOfBoundTriangles(Triangle, Ed);

            t4 = s.ElapsedMilliseconds;
            s.Reset();
            s.Start();

            RemoveVertexTouchingTriangles(Triangle, Vertex, Ed);

            t4 = s.ElapsedMilliseconds;
            s.Reset();
            s.Start();

            RemoveIntersectionTriangles(Triangle, Vertex, Ed);

            t3 = s.ElapsedMilliseconds;
            s.Reset();
            s.Start();

            AddMissingTriangles2(Triangle, Vertex, Ed);

            t5 = s.ElapsedMilliseconds;
            s.Reset();
            s.Start();

            s.Stop();

            if (t1 > 10)
            {
                Macro.g_f_f("TIme=" + t1 +"   " + t2 +"   " + t3 +"   " + t4+"   "+t5);
            }
        }
        /// <summary>
        /// Removes every triangle with an edge that properly crosses some constraint; the
        /// bounding-box test avoids the three segment tests for distant triangles.
        /// </summary>
        bool RemoveIntersectionTriangles(List<DelaTriangle> Triangle, List<DelaPoint> Vertex, List<DelaEdge> Ed)
        {
            int OriginalCount = Vertex.Count;
            double[] pp1;
            double[] pp2;
            double[] sub = new double[2];

            for (int mm = 0; mm < Ed.Count; mm++)
            {
                pp1 = Vertex[Ed[mm].p1].XY;
                pp2 = Vertex[Ed[mm].p2].XY;

                sub[0] = pp1[0] - pp2[0];
                sub[1] = pp1[1] - pp2[1];

                for (int nn = 0; nn < Triangle.Count; nn++)
                {
                    // Skips triangles whose box does not strictly overlap the constraint's box.
                    if (
                        !( Math.Max(pp1[0],pp2[0]) <= Triangle[nn].minMax[0]) &&
                        !( Math.Max(pp1[1], pp2[1]) <= Triangle[nn].minMax[1]) &&
                        !( Math.Min(pp1[0], pp2[0]) >= Triangle[nn].minMax[2]) &&
                        !( Math.Min(pp1[1], pp2[1]) >= Triangle[nn].minMax[3]))
                    {
                        if (
                        SegmentIntersection2D(Triangle[nn].pp2, Triangle[nn].pp1, pp1, pp2, Triangle[nn].sub21, sub) ||
                        SegmentIntersection2D(Triangle[nn].pp3, Triangle[nn].pp1, pp1, pp2, Triangle[nn].sub31, sub) ||
                        SegmentIntersection2D(Triangle[nn].pp3, Triangle[nn].pp2, pp1, pp2, Triangle[nn].sub32, sub)
                        )
                        {
                            Triangle.RemoveAt(nn);
                            nn--;
                        }
                    }
                }
            }

            return (OriginalCount == Vertex.Count);
        }
        /// <summary>
        /// Intersects the lines S1-E1 and S2-E2 with the determinant formula, which requires subT =
        /// S1-E1 and sub = S2-E2. It then requires the point to lie inside both segments by more
        /// than tolL, using x when a segment spans more than tolL in x and y otherwise. For
        /// example, (0,0)-(2,0) against (1,-1)-(1,1) gives denom 4 and point (1,0), which lies
        /// inside both, so the result is true.
        /// </summary>
        public bool SegmentIntersection2D(double[] S1, double[] E1, double[] S2, double[] E2, double[] subT, double[] sub)
        {
            double denom2 = subT[0] * sub[1] - subT[1] * sub[0];
            if (Math.Abs(denom2) < EPS2)
            {
                return false;
            }

            double numx = sub[0] * (S1[0] * E1[1] - S1[1] * E1[0]) - subT[0] * (S2[0] * E2[1] - S2[1] * E2[0]);
            double numy = sub[1] * (S1[0] * E1[1] - S1[1] * E1[0]) - subT[1] * (S2[0] * E2[1] - S2[1] * E2[0]);

            double xc = numx / denom2;
            double yc = numy / denom2;

            double melnotor_c = 1;
            if (Math.Abs(subT[0]) >tolL)
            {
                if (xc < (Math.Min(S1[0], E1[0]) + tolL) * melnotor_c ||
                    xc > (Math.Max(S1[0], E1[0]) - tolL) * melnotor_c)
                {
                    return false;
                }
            }
            else if (yc < (Math.Min(S1[1], E1[1]) + tolL) * melnotor_c ||
                    yc > (Math.Max(S1[1], E1[1]) - tolL) * melnotor_c)
            {
                return false;
            }


            if (Math.Abs(sub[0]) > tolL)
            {
                
                if (xc < (Math.Min(S2[0], E2[0]) + tolL) * melnotor_c ||
                    xc > (Math.Max(S2[0], E2[0]) - tolL) * melnotor_c)
                {
                    return false;
                }
            }
            else if (yc < (Math.Min(S2[1], E2[1]) + tolL) * melnotor_c ||
                     yc > (Math.Max(S2[1], E2[1]) - tolL) * melnotor_c)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// After Triangulate every triangle is counter-clockwise, so a triangle edge running from
        /// the constraint's p2 to its p1 puts the triangle on the right of p1-&gt;p2. Each such
        /// triangle is removed, which means constraints are expected to keep the region on their
        /// left.
        /// </summary>
        void RemoveOutOfBoundTriangles(List<DelaTriangle> Triangle, List<DelaEdge> Ed)
        {
            for (int mm = 0; mm < Ed.Count; mm++)
            {
                int p1 = Ed[mm].p1;
                int p2 = Ed[mm].p2;

                for (int nn = 0; nn < Triangle.Count; nn++)
                {
                    if ( ( (Triangle[nn].p1 == p2) && (Triangle[nn].p2 == p1)) ||
                         ( (Triangle[nn].p2 == p2) && (Triangle[nn].p3 == p1)) ||
                         ( (Triangle[nn].p3 == p2) && (Triangle[nn].p1 == p1)) )
                    {
                        Triangle.RemoveAt(nn);
                        nn--;
                    }
                }
            }
        }
        /// <summary>
        /// For corner p1 only, bissect is the difference of the unit vectors along edges 1-2 and
        /// 1-3. The triangle is removed when any constraint touching p1 has a direction Ed.p2-Ed.p1
        /// with a negative dot product against it. For example, corner (0,0) with (1,0),(0,1) gives
        /// (1,-1), so a constraint toward (-1,0) removes it.
        /// </summary>
        void RemoveVertexTouchingTriangles(List<DelaTriangle> Triangle, List<DelaPoint> Vertex, List<DelaEdge> Ed)
        {
            int p1;
            bool remove;
            double[] bissect = new double[2];
            double l1;
            double l2;

            for(int nn = 0; nn < Triangle.Count; nn++)
            {
                remove = false;

                p1 = Triangle[nn].p1;
                l1 = Math.Sqrt( Math.Pow(Triangle[nn].sub21[0], 2) + Math.Pow(Triangle[nn].sub21[1], 2));
                l2 = Math.Sqrt( Math.Pow(Triangle[nn].sub31[0], 2) + Math.Pow(Triangle[nn].sub31[1], 2));
                bissect[0] = Triangle[nn].sub21[0] / l1 - Triangle[nn].sub31[0] / l2;
                bissect[1] = Triangle[nn].sub21[1] / l1 - Triangle[nn].sub31[1] / l2;;

                for (int n2 = 0; n2 < Ed.Count; n2++)
                {
                    if (Ed[n2].p1 == p1 || Ed[n2].p2 == p1)
                    {
                        if (
                        bissect[0] * (Vertex[Ed[n2].p2].XY[0] - Vertex[Ed[n2].p1].XY[0]) +
                        bissect[1] * (Vertex[Ed[n2].p2].XY[1] - Vertex[Ed[n2].p1].XY[1]) < 0
                            )
                        {
                            remove = true;
                            break;
                        }
                    }
                }

                if (remove)
                {
                    Triangle.RemoveAt(nn);
                    nn--;
                }
            }
        }
        /// <summary>
        /// Toggles membership, adding the edge when no match exists and removing the match
        /// otherwise, so across all triangles a shared edge cancels and only boundary edges
        /// survive.
        /// </summary>
        void AddEdge(List<DelaEdge> Edges, DelaEdge eNew)
        {
            DelaEdge Found = Edges.Find(delegate(DelaEdge p) { return eNew.Equals(p); });
            if (Found == null)
            {
                Edges.Add(eNew);
            }
            else
            {
                Edges.Remove(Found);
            }
        }
        /// <summary>
        /// FreeEdges collects the boundary edges of the remaining triangles in reversed direction.
        /// A constraint already on that boundary cancels its copy and is dropped from Ed2; every
        /// other constraint joins FreeEdges and stays in Ed2 as a starting edge. The first AddMMM
        /// fans from those constraints, and the second from whatever free edges remain.
        /// </summary>
        void AddMissingTriangles2(List<DelaTriangle> Triangle, List<DelaPoint> Vertex, List<DelaEdge> Ed)
        {
            List<DelaEdge> Ed2 = new List<DelaEdge>();
            List<DelaEdge> FreeEdges = new List<DelaEdge>();


            for (int nn = 0; nn < Triangle.Count; nn++)
            {
                DelaEdge eNew = new DelaEdge(Triangle[nn].p2, Triangle[nn].p1); AddEdge(FreeEdges, eNew);
                eNew = new DelaEdge(Triangle[nn].p3, Triangle[nn].p2); AddEdge(FreeEdges, eNew);
                eNew = new DelaEdge(Triangle[nn].p1, Triangle[nn].p3); AddEdge(FreeEdges, eNew);
            }
            Ed2.AddRange(Ed);

            for (int nn = 0; nn < Ed.Count; nn++)
            {
                DelaEdge eNew = new DelaEdge(Ed[nn].p1, Ed[nn].p2);
                DelaEdge Found = FreeEdges.Find(delegate(DelaEdge p) { return eNew.Equals(p); });
                if (Found == null)
                {
                    FreeEdges.Add(eNew);
                }
                else
                {
                    FreeEdges.Remove(Found);
                    Ed2.Remove(Ed[nn]);
                }
            }
            AddMMM(Ed2, FreeEdges, Triangle, Vertex, Ed);
            AddMMM(FreeEdges, FreeEdges, Triangle, Vertex, Ed); 
        }
        /// <summary>
        /// For each start edge, it looks among the free edges leaving the start's end point for the
        /// widest left turn. It forms a triangle from the start's p1 and that free edge, unless the
        /// closing edge crosses a constraint. Any change restarts the scan, and the method ends
        /// after a full pass adds nothing.
        /// </summary>
        void AddMMM(List<DelaEdge> Ed2, List<DelaEdge> FreeEdges, List<DelaTriangle> Triangle, List<DelaPoint> Vertex, List<DelaEdge> Ed)
        {
            /*aggiungo le triangolazioni mancanti, partendo dal phantom*/

            if (Ed2.Count == 0 || FreeEdges.Count == 0)
            {
                return;
            }

            int maxAngPhatomIndex = 0;
            int maxAngPolyIndex = 0;
            double[] subPhantom;
            double[] subPoly;
            double[] sub = new double[2];
            double[] s1f;
            double[] nn;
            double[] ff;
            double Cosine; double maxAngleCosine;
            bool adesso;
            int hh;
            for (int h1 = 0; h1 < Ed2.Count; h1++)
            {
                adesso = false;
                maxAngleCosine = double.MaxValue;
                for (int h2 = 0; h2 < FreeEdges.Count; h2++)
                {
                    if (Ed2[h1].p2 == FreeEdges[h2].p1)
                    {
                        int H1 = h1;
                        int H2 = h2;

                        // Three components are used because Vec3Unitize works on three; the third
                        // stays 0.
                        ff = new double[3];
                        nn = new double[3];
                        ff[0] = Vertex[FreeEdges[H2].p2].XY[0] - Vertex[FreeEdges[H2].p1].XY[0];
                        ff[1] = Vertex[FreeEdges[H2].p2].XY[1] - Vertex[FreeEdges[H2].p1].XY[1];
                        nn[0] = Vertex[Ed2[H1].p2].XY[0] - Vertex[Ed2[H1].p1].XY[0];
                        nn[1] = Vertex[Ed2[H1].p2].XY[1] - Vertex[Ed2[H1].p1].XY[1];

                        // A non-negative cross product keeps only candidates that turn left or go
                        // straight.
                        if (nn[0] * ff[1] - nn[1] * ff[0] >= 0)
                        {
                            MELNOTORMath.Vec3Unitize(ff);
                            MELNOTORMath.Vec3Unitize(nn);
                            Cosine = ff[0] * nn[0] + ff[1] * nn[1];
                            // The smallest cosine gives the widest angle; for nn=(1,0),
                            // ff=(-1,1)/√2 with cosine -0.707 beats (0,1) with cosine 0.
                            if (Cosine < maxAngleCosine)
                            { // here i try to find the maximum angle between edges
                                adesso = true;
                                maxAngleCosine = Cosine;
                                maxAngPolyIndex = H2;
                                maxAngPhatomIndex = H1;
                            }
                        } 
                    }
                }
                if (adesso)
                {
                    subPoly = Vertex[FreeEdges[maxAngPolyIndex].p2].XY;
                    subPhantom = Vertex[Ed2[maxAngPhatomIndex].p1].XY;
                    sub[0] = subPoly[0] - subPhantom[0];
                    sub[1] = subPoly[1] - subPhantom[1];
                    // The closing edge runs from the free edge's end to the start's p1, and
                    // reaching hh == Ed.Count means it crossed no constraint.
                    for (hh = 0; hh < Ed.Count; hh++) // IN ORDER TO NOT INTERSECT THE CONSTRAINTS
                    {
                        s1f = new double[2];
                        s1f[0] = Vertex[Ed[hh].p2].XY[0] - Vertex[Ed[hh].p1].XY[0];
                        s1f[1] = Vertex[Ed[hh].p2].XY[1] - Vertex[Ed[hh].p1].XY[1];
                        if (SegmentIntersection2D(Vertex[Ed[hh].p2].XY, Vertex[Ed[hh].p1].XY,
                            subPoly, subPhantom, s1f, sub))
                        {
                            break;

                        }

                    }
                    if (hh >= Ed.Count)
                    {

                        Triangle.Add(new DelaTriangle(Ed2[maxAngPhatomIndex].p1, FreeEdges[maxAngPolyIndex].p1, FreeEdges[maxAngPolyIndex].p2,Vertex));
                        DelaEdge freeEdge = FreeEdges[maxAngPolyIndex];
                        DelaEdge phedge = Ed2[maxAngPhatomIndex];
                        // The closing edge becomes a new free edge, or cancels one that is already
                        // present; the two used edges then leave the lists.
                        AddEdge(FreeEdges, new DelaEdge(Ed2[maxAngPhatomIndex].p1, FreeEdges[maxAngPolyIndex].p2));
                      
                        FreeEdges.Remove(freeEdge);
                        FreeEdges.Remove(phedge);

                        Ed2.Remove(phedge);
                        // Setting h1 to -1 makes the loop increment restart at 0, because the
                        // lists have changed.
                        h1 = -1;

                    }
                }
            }

            return;
        }
        /// <summary>
        /// Elapsed milliseconds for each phase.
        /// </summary>
        double t1,t2,t3,t4,t5;
    }
}
