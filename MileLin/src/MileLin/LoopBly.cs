/*
 * Holds one boundary loop of a face, either as a list of edges in EL or as a single point in
 * vertexL. FixLoop orders the edges into a connected chain. EvaluateLoop then samples them into
 * caller-supplied vertex, normal and UV buffers and builds the Ed segment list. The 2D routines
 * (bounds, intersection, area, winding, containment, periodicity) all work on Ed's pointers into
 * the UV buffer. FixVersus flips Ed and versoB, and WriteData later reverses EL to match. The byte
 * constructor reads back what WriteData writes.
 */
using System;
using System.Collections.Generic;

using System.IO;

namespace MileLin
{
    public class LoopBly
    {
        /// <summary>
        /// Edges in traversal order once FixLoop has run; each EdgeBly carries its own verso flag,
        /// which WriteData flips when it reverses the list.
        /// </summary>
        public List<EdgeBly> EL = new List<EdgeBly>();
        /// <summary>
        /// FixLoop returns at once unless this is set; Dispose disposes it along with this loop.
        /// </summary>
        internal LoopBly LBlyParametric;
        /// <summary>
        /// versoBOrig is the direction EL was last stored in and versoB the current one; FixVersus
        /// toggles only versoB, so WriteData reverses EL whenever the two differ.
        /// </summary>
        internal bool versoBOrig;
        internal bool versoB;
        internal int isOuter = -1;
        /// <summary>
        /// Segments between UV vertices, filled by EvaluateLoop; each DelaEdge keeps indices p1, p2
        /// and matching pointers pp1, pp2 into the Vertex buffer, and the last segment ends back at
        /// startIndex.
        /// </summary>
        public List<DelaEdge> Ed = new List<DelaEdge>();
        /// <summary>
        /// First and last vertex index written by EvaluateLoop; endIndex is set only when at least
        /// one segment was produced.
        /// </summary>
        public int startIndex;
        public int endIndex;

        internal void WriteData(FacciaBly F, BinaryWriter w, EdgeBly[] CLArray)
        {
            // Bring the stored edge order in line with versoB before writing: reverse EL, flip
            // each edge's verso, then sync versoBOrig so this runs once per change.
            if (versoB != versoBOrig)
            {
                EL.Reverse();
                for (int a = 0; a < EL.Count; a++)
                {
                    EL[a].verso = !EL[a].verso;
                }
                versoBOrig = versoB;
            }
            // The direction byte comes first, then an int count; a count of 0 followed by the
            // float array is how the byte constructor recognises a point loop.
            w.Write(Convert.ToByte(versoB));
            if (vertexL != null)
            {
                w.Write(0);
                ParserBly.WriteFloatArray(w, vertexL);
                return;
            }
            w.Write(EL.Count);
            // With a face given, each edge also receives that face's slice of C.vertici, starting
            // at start_vertexx3 and num_vertex * 3 values long.
            if (F != null)
            {
                for (int a = 0; a < EL.Count; a++)
                {
                    EL[a].WriteData(F.C.vertici, F.start_vertexx3, F.num_vertex * 3, w, CLArray);
                }
                return;
            }
            for (int a = 0; a < EL.Count; a++)
            {
                EL[a].WriteData(w, CLArray);
            }
        }

        /// <summary>
        /// insertPre puts the edge at the front of EL, otherwise it is appended; no direction or
        /// continuity check is made.
        /// </summary>
        public void AddEdge(EdgeBly E, bool insertPre)
        {
            if (insertPre)
            {
                EL.Insert(0, E);
            }
            else
            {
                EL.Add(E);
            }
        }

        /// <summary>
        /// Fills MinMax with the 2D bounding box of the UV vertices reached through Ed; the
        /// evaluated flag is set before the vc test, so after any call, even with vc &lt;= 0, later
        /// calls return at once.
        /// </summary>
        internal unsafe void EvaluateBoxAndCircle(double* Vertex,int vc) {
            if (evaluated) return;
            evaluated = true;
            if (vc <= 0) return;
            // Only pp1 is read: EvaluateLoop chains the segments and closes them back to
            // startIndex, so every vertex is some segment's pp1.
            for (int a = 0; a < Ed.Count; a++) {
                double* p1 = Ed[a].pp1;
                if (p1[0] < MinMax[0]) MinMax[0] = p1[0];
                if (p1[0] > MinMax[2]) MinMax[2] = p1[0];
                if (p1[1] < MinMax[1]) MinMax[1] = p1[1];
                if (p1[1] > MinMax[3]) MinMax[3] = p1[1];
            }
        }
        /// <summary>
        /// Bounding box as { minU, minV, maxU, maxV }; it starts inverted, so IntersectLoop and
        /// LoopsContains reject every input until EvaluateBoxAndCircle has filled it.
        /// </summary>
        internal double[] MinMax = new double[] { double.MaxValue, double.MaxValue, double.MinValue, double.MinValue };  
        /// <summary>
        /// Dumps the loop's direction flags and either its point or each edge's curve data through
        /// Macro.g_f_f.
        /// </summary>
        internal void printLoop(string S)
        {
            Macro.g_f_f("LLLLLLLLLLLLLLLLLLLLLLLLLLLLLLLLLLLLLLLLL");
            Macro.g_f_f(S);
            Macro.g_f_f("verso=" + versoB + "    " + versoBOrig + "    " + (LBlyParametric != null));
            if (vertexL != null)
            {
                Macro.g_f_f("vertex Loop=", vertexL);
                Macro.g_f_f("Ed=" + Ed.Count);
                return;
            }
            Macro.g_f_f("Edge Count=" + EL.Count);
            for (int a = 0; a < EL.Count; a++)
            {
                Macro.g_f_f("Edge Data=" + EL[a].CBly.type + "    ID=" + EL[a].CBly.ID + "    " + EL[a].verso + "    " + EL[a].MinMaxT[0] + "      " + EL[a].MinMaxT[1] + "   nl=" + (EL[a].pl != null ? EL[a].pl.num_p : 0));
                EL[a].CBly.print();
            }
        }

        /// <summary>
        /// Reports whether segment pp1-pp2 crosses any Ed segment of this loop, returning on the
        /// first hit; sub21 and each Ed[a].sub are handed to SegmentIntersection2D with the
        /// endpoints.
        /// </summary>
        internal unsafe bool IntersectLoop(List<double[]> Vertex, double* pp1, double* pp2, double[] sub21)

        {
            // Cheap rejection: a segment lying wholly outside the MinMax box cannot cross the
            // loop.
            if (Math.Max(pp1[0], pp2[0]) < MinMax[0] || Math.Max(pp1[1], pp2[1]) < MinMax[1] || Math.Min(pp1[0], pp2[0]) > MinMax[2] || Math.Min(pp1[1], pp2[1]) > MinMax[3])
            {
                return false;
            }
            double[] intersection = { 0, 0 };
            
            for (int a = 0; a < Ed.Count; a++)
            {
                // Segments sharing an endpoint are skipped by pointer identity, not by
                // coordinates, so a touching neighbour does not count as a crossing.
                if (Ed[a].pp1 == pp1 || Ed[a].pp2 == pp2 || Ed[a].pp1 == pp2 || Ed[a].pp2 == pp1) continue;

                if (MELNOTORMath.SegmentIntersection2D(Ed[a].pp2, Ed[a].pp1, pp2, pp1, Ed[a].sub, sub21, intersection))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Finds the EL edge whose polyline start or end is nearest to ss; versoCurva is true when
        /// a start won, false for an end, and best keeps its incoming value if EL is empty.
        /// </summary>
        private double MinDist(double[] ss, out bool versoCurva, ref int best)
        {
            double dd;
            double min = Double.MaxValue;
            versoCurva = true;
            for (int a = 0; a < EL.Count; a++)
            {
                dd = MELNOTORMath.Vec3DistanceNoSquare(EL[a].pl.start, ss);
                if (dd < min)
                {
                    versoCurva = true;
                    min = dd;
                    best = a;
                }
                dd = MELNOTORMath.Vec3DistanceNoSquare(EL[a].pl.end, ss);
                if (dd < min)
                {
                    versoCurva = false;
                    min = dd;
                    best = a;
                }


                // A match this close cannot be beaten meaningfully, so the scan stops early; ties
                // keep the first edge found, start before end.
                if (min < 1e-8) break;
            }
            return min;
        }
        /// <summary>
        /// Rebuilds EL as a connected chain: drops a class of periodic NURBS edges, removes pairs
        /// of coincident line edges, then greedily links edges end to start, possibly splitting off
        /// extra loops into FBly.Loops. It does nothing unless LBlyParametric is set.
        /// </summary>
        internal void FixLoop(FacciaBly FBly)
        {
            if (LBlyParametric == null) return;
             
            EdgeBly edgeBly_;

            int a;
            // Walking backwards keeps RemoveAt from skipping the element that slides into the
            // removed slot.
            for (a = EL.Count - 1; a >= 0; a--)
            {
                edgeBly_ = EL[a];
                if (edgeBly_.CBly == null) continue;
                if (edgeBly_.CBly.periodicCurve && edgeBly_.CBly.type == 9 && ((NurbsCurve)edgeBly_.CBly).order == 2 && ((NurbsCurve)edgeBly_.CBly).num_poles == 3)
                {
                    EL.RemoveAt(a);
                    continue;
                }
            }

            double[] ss = null;
            if (EL.Count > 1)
            {
                List<EdgeBly> L = new List<EdgeBly>();
                int iMin = 0;
                int iMin2 = 0;
                bool versoB_ = true, verso2 = true;
                double minDist;


                for (a = 0; a < EL.Count; a++)
                {
                    edgeBly_ = EL[a];
                    // The chaining below reads pl.start and pl.end, so every edge needs its
                    // polyline; edges are assumed to have a curve from here on.
                    if (edgeBly_.pl == null) edgeBly_.Evaluate();
                }
                var multipleLine = false;
                LineCurve Lc1, Lc2;
                if (EL.Count >1)
                {
                    // Looks for two line edges covering the same segment, in either direction, and
                    // removes both; after index b reaches the end it wraps to index 0 once, unless
                    // a is 0.
                    for (a = 0; a < EL.Count; a++)
                    {
                        if (EL[a].CBly.type != 2)continue;
                        Lc1 = (LineCurve)EL[a].CBly;
                        for (int b = a + 1; b <= EL.Count; b++)
                        {
                            if(b==EL.Count )
                            {
                                if (a == 0) break;
                                b = 0;
                            }
                            if (EL[b].CBly.type != 2)
                            {
                                if (b == 0) break;
                                continue;
                            }
                            Lc2 = (LineCurve)EL[b].CBly;
                            // A pair matches when start-to-end and end-to-start distances sum to
                            // at most 1e-16, or start-to-start and end-to-end do.
                            if (MELNOTORMath.Vec3Distance(Lc1.start, Lc2.end) + MELNOTORMath.Vec3Distance(Lc2.start, Lc1.end) > 1e-16 &&
                                MELNOTORMath.Vec3Distance(Lc1.start, Lc2.start) + MELNOTORMath.Vec3Distance(Lc2.end, Lc1.end) > 1e-16)
                            {
                                if (b == 0)break;
                                continue;
                            }
                            multipleLine = true;
                            // Removing the higher index first keeps the lower index valid for the
                            // second RemoveAt.
                            if (a < b)
                            {
                                EL.RemoveAt(b);
                                EL.RemoveAt(a);
                            }
                            else
                            {
                                EL.RemoveAt(a);
                                EL.RemoveAt(b);
                            }
                            // On a cone face with a single loop, a removed line touching
                            // pointOnAxis adds a point loop at that axis point.
                            if (FBly.surfData is ConeSurface && FBly.Loops.Count == 1)
                            {
                                if (MELNOTORMath.Vec3Distance(((ConeSurface)FBly.surfData).pointOnAxis, Lc2.start) < 1e-10 ||
                                    MELNOTORMath.Vec3Distance(((ConeSurface)FBly.surfData).pointOnAxis, Lc2.end) < 1e-10)
                                {
                                    FBly.Loops.Add(new LoopBly(((ConeSurface)FBly.surfData).pointOnAxis));
                                }

                            }
                            // Together with the loop's a++, this re-examines index a after the
                            // list has shifted.
                            a--;
                            break;
                        }
                    }
                }
                fixVersoNeeded = true;

                // The chain starts with the first edge; ss is its trailing end, pl.end when verso
                // is true, otherwise pl.start.
                if (EL.Count > 0)
                {
                    L.Add(EL[0]);
                    EL.RemoveAt(0);
                    if (L[0].verso)
                    {
                        ss = L[0].pl.end;
                    }
                    else
                    {
                        ss = L[0].pl.start;
                    }
                }
                var nLoop = false;
                while (EL.Count > 0)
                {
                    minDist = MinDist(ss, out versoB_, ref iMin);
                    
                    // Once coincident lines were removed, a gap above 1e-3 closes the current
                    // chain into a new LoopBly in FBly.Loops and starts a fresh chain from the
                    // next remaining edge.
                    if (multipleLine && minDist > 1e-3)
                    {
                        FBly.Loops.Add(new LoopBly(true));
                        nLoop = !nLoop;
                        FBly.Loops[FBly.Loops.Count - 1].EL.AddRange(L);
                        L.Clear();
                        L.Add(EL[0]);
                        EL.RemoveAt(0);
                        if (L[0].verso)
                        {
                            ss = L[0].pl.end;
                        }
                        else
                        {
                            ss = L[0].pl.start;
                        }
                        iMin = 0;
                        iMin2 = 0;
                        versoB_ = true;
                        verso2 = true;
                    }
                    else
                    {
                        // While the chain has one edge, the first edge's leading end is also
                        // tried; if an edge lies nearer to it, the first edge is reversed and that
                        // match is used instead.
                        if(L.Count ==1)
                        {
                            var dMin1 = MinDist(L[0].verso ? L[0].pl.start : L[0].pl.end, out verso2, ref iMin2);
                            if (minDist> dMin1)
                            {
                                L[0].Reverse(); 
                                versoB_ = verso2;
                                iMin = iMin2;
                            }
                        }

                        // versoB_ is true when the matched edge's pl.start touched ss; its verso
                        // is brought into line, and ss moves to its other end. Example: edge C's
                        // start lies at ss, so C stays forward and ss becomes C.pl.end.
                        if (EL[iMin].verso != versoB_)
                        {
                            EL[iMin].Reverse();
                        }

                        if (versoB_)
                        {
                            ss = EL[iMin].pl.end;
                        }
                        else
                        {
                            ss = EL[iMin].pl.start;
                        }
                        L.Add(EL[iMin]);
                        EL.RemoveAt(iMin);
                    }

                }
                // After splits, only the last chain remains in this loop; earlier chains were
                // moved to FBly.Loops.
                EL.Clear();
                EL = L;

                L = null;
                if (EL.Count > 1)
                {
                    // If the chain's leading end lies more than 0.001 from its trailing end, the
                    // edges are regrouped with FacciaBly.CreaLoops and the first resulting loop's
                    // edges are kept.
                    if (MELNOTORMath.Vec3Distance(EL[0].verso ? EL[0].pl.start : EL[0].pl.end, EL[EL.Count - 1].verso ? EL[EL.Count - 1].pl.end : EL[EL.Count - 1].pl.start) > .001)
                    {
                        List<LoopBly> refLoops = new List<LoopBly>();
                        FacciaBly.CreaLoops(ref refLoops, EL.Count, EL.ToArray(), true);
                        if (refLoops.Count > 0)
                        {
                            EL = refLoops[0].EL;
                        }
                    }
                }
            }
            

        }

        /// <summary>
        /// Each loop takes the next value of the static ID_ counter.
        /// </summary>
        public LoopBly(bool versoB_)
        {
            versoBOrig = versoB = versoB_;
            ID = ID_++;
        }
        /// <summary>
        /// A point loop: no edges, forward direction, and its own copy of the point array.
        /// </summary>
        internal LoopBly(double[] vertex_)
        {
            versoBOrig = versoB = true;
            vertexL = (double[])vertex_.Clone();
            ID = ID_++;
        }

        //--------------------------------------------------------------------------------------------------------
        //-------------------------------------------------File------------------------------------------------------
        //--------------------------------------------------------------------------------------------------------
        internal LoopBly(byte[] buffer, ref int indexer, MELNOTORCurve[] CLArray)
        {
            // Reads the layout WriteData writes: a direction byte (1 means true), an int count,
            // then either a 3-value point when the count is 0 or that many edges.
            versoB = versoBOrig = (buffer[indexer] == 1);
            indexer++;
            int c = BitConverter.ToInt32(buffer, indexer);
            indexer += 4;
            int b;
            if (c == 0)
            {
                vertexL = ParserBly.ReadFloatArray(buffer, ref indexer, 3);
            }
            else
            {
                for (b = 0; b < c; b++)
                {
                    EdgeBly E = new EdgeBly(buffer, ref indexer, CLArray,false);
                    // Edges whose curve could not be resolved from CLArray are dropped, so EL may
                    // end up shorter than c.
                    if (E.CBly != null)
                    {
                        EL.Add(E);
                    }
                }
            }
            ID = ID_++;
        }
         /// <summary>
         /// Writes this loop's sampled points into vertici, normali and the UV buffer Vertex
         /// starting at index vc, advances vc, and builds Ed linking them in order with a closing
         /// segment. FixLoop runs first so the edges are chained, and point loops write nothing.
         /// </summary>
         internal unsafe void EvaluateLoop(FacciaBly FBly, Surf surfData, ref int vc, float[] vertici, double* Vertex, float[] normali)
        {
            if (vertexL != null) return;
            startIndex = vc;
            FixLoop(FBly);
            EdgeBly EdgeLoop_ = null;
            double[] p2_prec = { 0, 0 };
            double[] nParam_prec = null;
            double[] p2 = { 0, 0 };
            double[] nn = new double[3];
            double[] nParam = null;

            for (int a = 0; a < EL.Count; a++)
            {
                EdgeLoop_ = EL[a];
                if (EdgeLoop_.pl == null)
                {
                    EdgeLoop_.Evaluate();
                }
                // If this edge's points would reach index 65535 it returns early, leaving Ed
                // without its closing segment and endIndex unset.
                if (vc + EdgeLoop_.pl.num_p >= 65535)
                {
                    return;
                }
                // The last polyline point is skipped because the next edge starts there; an edge
                // with num_p = 5 contributes at most 4 vertices, read backwards when verso is
                // false.
                for (int i = 0; i < EdgeLoop_.pl.num_p - 1; i++)
                {
                    if (EdgeLoop_.verso)
                    {
                        nParam = EdgeLoop_.pl.GetPoint(i);
                    }
                    else
                    {
                        nParam = EdgeLoop_.pl.GetPoint(EdgeLoop_.pl.num_p - i - 1);
                    }
                    surfData.evaluateUV(nParam, ref p2[0], ref p2[1], nn);
                    // A point mapping onto the previous UV position is dropped, so no zero-length
                    // segment is made; the previous values still advance.
                    if (nParam_prec != null && MELNOTORMath.Vec2DistanceNoSquare(p2, p2_prec) < 1e-30)
                    {
                        p2_prec[0] = p2[0];
                        p2_prec[1] = p2[1];
                        nParam_prec = nParam;
                        continue;
                    }

                    nParam_prec = nParam;
                    p2_prec[0] = p2[0];
                    p2_prec[1] = p2[1];

                    // Each kept point writes three floats of position and normal at vc * 3 and two
                    // doubles of UV at vc * 2.
                    for (int j = 0; j < 3; j++)
                    {

                        vertici[vc * 3 + j] = Convert.ToSingle(nParam[j]);
                        normali[vc * 3 + j] = Convert.ToSingle(nn[j]);

                    }
                    Vertex[vc * 2] = p2[0];
                    Vertex[vc * 2 + 1] = p2[1];
                    vc++;
                    // Every vertex but the loop's first gets a segment from the vertex before it.
                    if (a != 0 || i != 0)
                    {

                        Ed.Add(new DelaEdge(vc - 2, vc - 1, Vertex));
                    }
                }
            }
            if (Ed.Count > 0)
            {
               
                // If the last vertex coincides with the first in UV, it is discarded and the last
                // segment is redirected to startIndex; otherwise a closing segment is added.
                if (MELNOTORMath.Vec3DistanceNoSquare2D(&Vertex[(vc - 1) * 2], &Vertex[startIndex * 2]) < 1e-8)
                {
                    vc--;
                    Ed[Ed.Count - 1].p2 = startIndex;
                    Ed[Ed.Count - 1].pp2 = Vertex + 2 * startIndex;
                }
                else
                {
                    Ed.Add(new DelaEdge(vc - 1, startIndex, Vertex));
                }
                endIndex = vc-1;
            }


            EdgeLoop_ = null;
            p2 = null;
            nn = null;
            p2_prec = null;
            nParam_prec = null;
            nParam = null;
            

        }

        /// <summary>
        /// Makes the loop's traversal direction equal foro by reversing Ed and swapping each
        /// segment's endpoints, then toggling versoB; EL is left alone until WriteData sees versoB
        /// differ from versoBOrig.
        /// </summary>
        internal unsafe void FixVersus(bool foro)
        {
            if (versoB == foro) return;
            double* nn;
            Ed.Reverse();
            for (int a = 0; a < Ed.Count; a++)
            {
                nn = Ed[a].pp1;
                Ed[a].pp1 = Ed[a].pp2;
                Ed[a].pp2 = nn;
                int p = Ed[a].p1;
                Ed[a].p1 = Ed[a].p2;
                Ed[a].p2 = p;
            }
            versoB = !versoB;
            // The winding counts from CheckFullPeriodicity change sign with the direction.
            if (coprePeriodo != null)
            {
                coprePeriodo[0] = -coprePeriodo[0];
                coprePeriodo[1] = -coprePeriodo[1];
            }

        }
        internal unsafe void printEdge()
        {
            Macro.g_f_f("TTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTT");
            for (int a = 0; a < Ed.Count; a++)
            {
                Macro.g_f_f(Ed[a].pp1[0] + "      " + Ed[a].pp1[1] + "      " + Ed[a].pp2[0] + "      " + Ed[a].pp2[1]);

            }
        }

        internal int[] coprePeriodo = null;
        internal List<int> SingolarityEdgeOnP2 = null;
        //se il loop di bordo corpre completamente una superficie periodica  
        internal unsafe void CheckFullPeriodicity( double*Vertex, Surf surfData )
        {
            double delta_, period_, delta__, diff;
            int a,b, b1;
            bool cS;

            // For each periodic parameter direction, sums the per-segment change along the loop,
            // unwrapping seam jumps, and stores +1 or -1 in coprePeriodo when the loop's net
            // travel exceeds half a period, 0 otherwise.
            coprePeriodo = new int[2] { 0, 0 };
            SingolarityEdgeOnP2 = new List<int>();

            // For each direction with singular values, records the first segment whose end,
            // rounded to 3 decimals, lies on one of them; such segments are not unwrapped below.
            if (surfData.Singularity != null)
            {
                for ( a = 0; a < 2; a++)
                {
                    if (surfData.Singularity[a].Count == 0) continue;

                    for (int b_ = 0; b_ < Ed.Count;b_ ++)
                    {
                        if (surfData.Singularity[a].Contains( Math.Round(Ed[b_].pp2[a],3)))
                        {
                            SingolarityEdgeOnP2.Add(b_);
                            break;
                        }

                    }
                }
            }
            for (b = 0; b < 2; b++)
            {
                if (surfData.periodic[b])
                {
                    delta_ = 0;
                    period_ = surfData.period[b];
                    delta__ = period_ / 2.0+.00001;

                    for (b1 = 0; b1 < Ed.Count; b1++)
                    {
                        diff = Ed[b1].pp2[b] - Ed[b1].pp1[b];
                        // A jump larger than half a period counts as a seam crossing and is
                        // corrected by one period, unless the segment is a recorded singular one
                        // or starts where one ends.
                        if (Math.Abs(diff) > delta__)
                        {
                            cS = false;
                            foreach (var spe in SingolarityEdgeOnP2)
                            {
                                if (b1 == spe || Ed[b1].pp1 == Ed[spe].pp2)
                                {
                                    cS = true;
                                    break;
                                }
                            }
                            if (!cS)
                            {
                                if (diff > 0) diff -= period_;
                                else diff += period_;
                            }
                        }
                        delta_ += diff;
                    }
                    // Example with period 2π: steps 2, 2, 2.2 and a jump of -6.2 unwrapped to
                    // about 0.083 sum to about 6.283, which exceeds π, so coprePeriodo[b] becomes
                    // 1.
                    if (delta_ > delta__) coprePeriodo[b] = 1;
                    else if (-delta_ > delta__) coprePeriodo[b] = -1;
                }
            }
        }
        internal unsafe void LoopsPrint()
        {
            // Prints the first segment's start and then every segment's end, giving the closed
            // vertex sequence.
            Macro.g_f_f(Ed[0].pp1[0] + "    " + Ed[0].pp1[1]);
            for (int a = 0; a < Ed.Count; a++)
            {
                Macro.g_f_f(Ed[a].pp2[0] + "    " + Ed[a].pp2[1]);
            }
        }
        double Area2D_;
        bool areaEvaluated = false;
        /// <summary>
        /// Sums (v2 - v1) * (u1 + u2) over Ed, giving twice the signed area; the unit square walked
        /// (0,0), (1,0), (1,1), (0,1) gives 0 + 2 + 0 + 0 = 2.
        /// </summary>
        internal unsafe double Area2D(double* Vertex)
        {
            if (areaEvaluated) return Area2D_;
            Area2D_ = 0;
            for (int a = 0; a < Ed.Count; a++)
            {
                Area2D_ += (Ed[a].pp2[1] - Ed[a].pp1[1]) * (Ed[a].pp1[0] + Ed[a].pp2[0]);
            }
            return Area2D_;
        }
        /// <summary>
        /// Sums the angle Utility.Angle2D reports between each segment's direction and the previous
        /// one's, starting with the last segment so the turn at the closing vertex is included.
        /// </summary>
        internal unsafe double LoopsVerso(double* Vertex)
        {
            double delta = 0;
            double[] sub1 = { 1, 0 }, sub2 = new double[2];
            MELNOTORMath.Vec2Sub(Ed[Ed.Count - 1].pp2, Ed[Ed.Count - 1].pp1, sub2);
            
            for (int a = 0; a < Ed.Count; a++)
            {
                
                sub2.CopyTo(sub1, 0);
                MELNOTORMath.Vec2Sub(Ed[a].pp2, Ed[a].pp1, sub2);
                delta += Utility.Angle2D(sub1, sub2);
            }
            return delta;
        }
        /// <summary>
        /// Sums the angles that each Ed segment subtends at point V, a winding measure; the result
        /// is negated when versoB differs from surfVerso, and points outside the MinMax box return
        /// 0. Ed must not be empty.
        /// </summary>
        internal unsafe double LoopsContains(double* V, double* Vertex, bool surfVerso)
        {
            if (V[0] < MinMax[0] || V[1] < MinMax[1] || V[0] > MinMax[2] || V[1] > MinMax[3])
            {
                return 0;
            }
            double delta = 0;
            double[][] sub = new double[2][] { new double[2], new double[2] };
            MELNOTORMath.Vec2Sub(Ed[0].pp1, V, sub[0]);
            for (int a = 0; a < Ed.Count; a++)
            {
                MELNOTORMath.Vec2Sub(Ed[a].pp2, V, sub[1]);
                delta += Utility.Angle2D(sub[0], sub[1]);
                sub[1].CopyTo(sub[0], 0);
            }
            if (versoB != surfVerso) delta *= -1;
            return delta;
        }
        /// <summary>
        /// Clears and releases the lists and arrays and disposes the parametric loop; the loop is
        /// not usable afterwards.
        /// </summary>
        internal void Dispose()
        {
            if(EL!=null)EL.Clear();
            EL = null;
            if(Ed != null)Ed.Clear();
            Ed = null;
            
            MinMax = null;
            vertexL = null;
            if(SingolarityEdgeOnP2!=null) SingolarityEdgeOnP2.Clear();
            SingolarityEdgeOnP2 = null;
            coprePeriodo = null;
            if(LBlyParametric!=null)LBlyParametric.Dispose();
            LBlyParametric = null;
        }
        /// <summary>
        /// When set, the loop is a single point; WriteData, EvaluateLoop and printLoop each branch
        /// on it.
        /// </summary>
        internal double[] vertexL = null;

        internal LoopBly Clone()
        {
            return null;
        }

        internal bool evaluated;
        /// <summary>
        /// Shared counter behind ID, incremented by every constructor.
        /// </summary>
        private static int ID_ = 0;
        public int ID = 0;
        internal bool fixVersoNeeded = false;

    

    }
}
