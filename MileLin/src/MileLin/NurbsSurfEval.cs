/*
 * Refines a NURBS surface by knot insertion until its control polygon is flat enough, then samples
 * it on a parameter grid. The constructor copies the source surface into the base class and calls
 * EvaluateTass. EvaluateTass runs up to eight passes. In each pass it asks FindSpansToRefine for
 * knots in U and then in V, and inserts them row by row into P and k, updating numpU and numpV.
 * After refinement, scanGrid picks the sample parameters for each direction, and EvaluateTass
 * fills PPQ with surface points, reusing the V basis values across rows.
 */
using System;
using System.Collections.Generic;

namespace MileLin
{
    public class NurbsSurfEval : NurbsSurf 
    {
        /// <summary>
        /// Tolerances for FindSpansToRefine: distTol bounds a pole's distance from the chord of its
        /// neighbours, and angTol bounds the polygon's turn in radians.
        /// </summary>
        double distTol = 0,angTol = 0;
        /// <summary>
        /// Sample grid from the last EvaluateTass: uvQ holds the U and V parameters, npTassQ their
        /// counts, and PPQ[i, j] the surface point at uvQ[0][i], uvQ[1][j].
        /// </summary>
        public int[] npTassQ;
        public double[,][] PPQ;
        internal List<double>[] uvQ;

        /// <summary>
        /// Evaluation runs during construction, so PPQ is filled as soon as the object exists.
        /// </summary>
        public NurbsSurfEval(NurbsSurf ns, double distTol_, double angTol_): base(ns.rationalStatus, ns.offset, ns.k[0],
            ns.orderU, ns.numpU, ns.k[1], ns.orderV, ns.numpV,
            ns.P,ns.foro){
            distTol = distTol_;
            angTol = angTol_;
            InitData();
            EvaluateTass();
        }
      
        public void EvaluateTass()
        {
            InitData();

            int nnp = 0;
            List<double> newJ = new List<double>();
            int np, p;
            int[] npU_V = new int[2] { numpU, numpV };
            int[] order_U_V = new int[2] { orderU, orderV };
            double[] newknots = null;
            double[,] newPole = null;
            double[,] polit;
            // An order-2 direction is linear and never gets knots; any direction is also marked
            // done once a pass finds nothing to insert in it.
            bool[] skipTass = new bool[2] { order_U_V[0] == 2, order_U_V[1] == 2 };

            // At most eight refinement passes; each pass refines U first, then V using the pole
            // counts that U just produced.
            for (int loops = 0; loops < 8; loops++)
            {
                if (skipTass[0] && skipTass[1])
                {
                    break;//tassello triangolare o quadrilatero
                }
                for (int UV = 0; UV < 2; UV++)
                {
                    if (!skipTass[UV])//se richiesto il tassello triangolare non inserisco knot  
                    {
                        newJ.Clear();

                        FindSpansToRefine(distTol, angTol, newJ, order_U_V[UV] - 1, npU_V, UV);

                        // A periodic direction with no interior knots (knot count exactly twice
                        // the order) that needs no refinement on the first pass still gets the
                        // knots 1/30 through 29/30 that are not already present.
                        if (periodic[UV] && loops == 0
                            && newJ.Count == 0
                            && k[UV].Length - 2 * order_U_V[UV] == 0)
                        {
                            //se non ho punti di inserzione e la superficie non ha rangi meglio mettere dei passi altrimenti avro' solo tre quadrati
                            for (int j = 1; j <30; j++)
                            {
                                if (Array.IndexOf(k[UV], j / 30.0) < 0)
                                {
                                    newJ.Add(j / 30.0);
                                }
                            }
                        }
                        // Nothing to insert here, so this direction is left alone in all later
                        // passes.
                        if(newJ.Count==0)
                        {
                            skipTass[UV] = true;
                            continue;
                        }
                        // Each row (UV 0) or column (UV 1) of the pole net is refined separately,
                        // starting from a fresh copy of the knot vector, so every row gets the
                        // same insertions and ends with the same count nnp.
                        for (int k1 = 0; k1 < npU_V[1 - UV]; k1++)
                        {

                            //--------------------------NUOVI PUNTI SUPERFICIE-----------------------------------
                            newknots = (double[])k[UV].Clone();
                            polit = new double[npU_V[UV], 4];//polit = POLIgone TemporanEo

                            // Poles are stored with U varying fastest, at index u + numpU * v, 32
                            // bytes (four doubles) each. A U row is therefore one contiguous
                            // block, while a V column is gathered with stride numpU.
                            if (UV == 0)
                                Buffer.BlockCopy(P, 32 * k1 * npU_V[UV], polit, 0, 32 * npU_V[UV]);
                            else
                                for (int i = 0; i < npU_V[UV]; i++)
                                    for (int j = 0; j < 4; j++)
                                        polit[i, j] = P[i * npU_V[0] + k1, j];

                            nnp = npU_V[UV];

                            foreach (double mulu in newJ)
                            {
                                double u = mulu;

                                // The pole part runs before the knot part because it must read
                                // newknots before u is added; nnp is updated through ref.
                                np = NurbsSurf.InsertKnotFindSpan(u, order_U_V[UV], newknots);
                                if (polit.GetLength(0) <= np)
                                {
                                    Macro.test("TTTT");
                                }

                                NurbsSurf.InsertKnotPolePart(u, order_U_V[UV], ref nnp, np,
                                        newknots, ref polit);

                                NurbsSurf.InsertKnotKnotPart(u, np, ref newknots);
                            }
                            //New Poles
                            if (k1 == 0)
                                newPole = new double[nnp * npU_V[1 - UV], 4];
                            if (UV == 0)
                                Buffer.BlockCopy(polit, 0, newPole, 32 * k1 * nnp, 32 * nnp);
                            else
                                for (int i = 0; i < nnp; i++)
                                    for (int j = 0; j < 4; j++)
                                        newPole[i * npU_V[0] + k1, j] = polit[i, j];

                        }
                        // The new knots, poles and counts replace the surface's own before the
                        // other direction is refined in the same pass.
                        k[UV] = newknots;
                        P = newPole; npU_V[UV] = nnp;
                        numpU = npU_V[0]; 
                        numpV = npU_V[1]; 

                    }
                }//for
            }

            // Knot vector lengths (pole count plus order), used to size the basis arrays.
            nplusc_ = numpU + orderU;
            mplusc_ = numpV + orderV;

            // The orders serve as scanGrid's step through the knots.
            scanGrid(order_U_V, out uvQ, out npTassQ);
            double[] pvp = new double[3];
            double[] u_uvvplus = new double[3];
            double[] DUtemp = new double[3];
            double[] DVtemp = new double[3];
            double[] bu = new double[nplusc_];
            // V basis values and derivatives are computed once per V sample and reused for every U
            // sample; s keeps the span index returned by NU.dbasis for each sample.
            double[][] bv = new double[npTassQ[1]][];
 
            double[] bud = new double[nplusc_];
            double[][] bvd = new double[npTassQ[1]][];

            int[] s = new int[npTassQ[1]];
            for (p = 0; p < npTassQ[1]; p++)
            {
                bv[p] = new double[mplusc_];
                bvd[p] = new double[mplusc_];
                s[p] = NU.dbasis(order_U_V[1], uvQ[1][p], k[1], bv[p], bvd[p]);
            }

            PPQ = new double[npTassQ[0], npTassQ[1]][];
            for (np = 0; np < npTassQ[0]; np++)
            {
                double u = uvQ[0][np];

                int pp = NU.dbasis(order_U_V[0], u, k[0], bu, bud);
                for (p = 0; p < npTassQ[1]; p++)
                {
                    double v = uvQ[1][p];

                    evaluatePointPostDbasis(u, v, pp, s[p], bu, bv[p], bud, bvd[p], DUtemp, DVtemp, pvp, u_uvvplus);
                    // pvp is a shared output buffer, so each point is cloned before it is stored.
                    PPQ[np, p] = (double[])pvp.Clone();
                }
            }
            return;
        }
        /// <summary>
        /// Adds to newJ the knots to insert in direction UV: the middle of the knot support of each
        /// inner pole whose control polygon bends, in any row, by more than angTol (radians) or
        /// leaves the chord of its two neighbours by more than distTol.
        /// </summary>
        internal void FindSpansToRefine(double distTol, double angTol, List<double> newJ, int degree, int[] npU_V, int UV)
        {
            double[] kk = k[UV];
            double[][] p = new double[3][];
            double[] proj = new double[3];
            for (int j = 1; j < npU_V[UV] - 1; j++)
            {
                bool refine = false;
                for (int r = 0; r < npU_V[1 - UV] && !refine; r++)
                {
                    for (int q = 0; q < 3; q++)
                    {
                        // Three consecutive poles along direction UV in row r, using the same u +
                        // numpU * v layout as EvaluateTass.
                        int index = UV == 0 ? j - 1 + q + npU_V[0] * r : r + npU_V[0] * (j - 1 + q);
                        // Dividing by the weight in column 3 turns the homogeneous poles into
                        // Cartesian points.
                        p[q] = new double[] { P[index, 0] / P[index, 3], P[index, 1] / P[index, 3], P[index, 2] / P[index, 3] };
                    }
                    double[] a = MELNOTORMath.Vec3Sub(p[1], p[0]), b = MELNOTORMath.Vec3Sub(p[2], p[1]);
                    double la = MELNOTORMath.Vec3Mod(a), lb = MELNOTORMath.Vec3Mod(b);
                    // The cosine is clamped to [-1, 1] so rounding cannot make Math.Acos return
                    // NaN; a zero-length leg skips the angle test and goes straight to the
                    // distance test.
                    if (la > 0 && lb > 0 && Math.Acos(Math.Max(-1, Math.Min(1, MELNOTORMath.Vec3Dot(a, b) / (la * lb)))) > angTol)
                        refine = true;
                    else if (UtilityDistance.DistanceVertexToSegment(p[1], p[0], p[2], proj) > distTol)
                        refine = true;
                }
                // Midpoint of the support [kk[j], kk[j + degree + 1]] of pole j. For example,
                // degree 2, kk = {0,0,0,1,1,1}, j = 1 gives u = 0.5, which lies inside (kk[2],
                // kk[3]) = (0, 1) and is added. Values on the domain ends, already queued, or
                // already knots are dropped.
                double u = (kk[j] + kk[j + degree + 1]) / 2;
                if (refine && u > kk[degree] && u < kk[kk.Length - 1 - degree] && !newJ.Contains(u) && Array.IndexOf(kk, u) < 0)
                    newJ.Add(u);
            }
        }

        /// <summary>
        /// Chooses the sample parameters for each direction from the knot vector; skip is the order
        /// in that direction.
        /// </summary>
        internal void scanGrid(int[] skip, out List<double>[] uv, out int[] npTass)
        {
            int[] npU_V = new int[2] { numpU, numpV };
            int[] order_U_V = new int[2] { orderU, orderV };
            int j;
            int offset;

            uv = new List<double>[2] { new List<double>(), new List<double>() };
            int[] npTassi = new int[2];
            // npTass and npTassi are the same array, so the counts written below end up in the out
            // parameter.
            npTass = npTassi;
            for (int UV = 0; UV < 2; UV++)
            {
                // Linear direction: take the first knot, then the interior knots other than
                // exactly 0.0 and 1.0, then the last knot.
                if (order_U_V[UV] == 2)
                {
                    uv[UV].Add(k[UV][0]);
                    for (j = 1; j < k[UV].Length - 2; j++)
                        if (k[UV][j] != 0.0 && k[UV][j] != 1.0)
                            uv[UV].Add(k[UV][j]);
                    uv[UV].Add(k[UV][k[UV].Length - 1]);
                    npTass[UV] = uv[UV].Count;
                }
                else
                {
                    // Otherwise start at k[order - 1], the domain start, and every order poles add
                    // the midpoint of k[j + 1] and k[j + order - 1], but only if it exceeds the
                    // last sample.
                    offset = skip[UV] - 1;

                    npTass[UV] = 1;
                    uv[UV].Add(k[UV][order_U_V[UV] - 1]);

                    for (j = 0; j < npU_V[UV]; j += skip[UV])
                    {
                        if (((k[UV][j + 1] + k[UV][j + offset]) / 2.0) > uv[UV][uv[UV].Count - 1])
                        {
                            npTass[UV]++;
                            uv[UV].Add((k[UV][j + 1] + k[UV][j + offset]) / 2.0);
                        }
                    }
                    // The domain end k[k.Length - order] is appended, or it overwrites the last
                    // sample once that sample has reached it. For example, order 3, k =
                    // {0,0,0,0.5,1,1,1}, four poles: start at 0; j = 0 gives 0 (skipped); j = 3
                    // gives 1 (added); 1 is not below k[4] = 1, so it is overwritten with 1,
                    // leaving {0, 1}.
                    if (uv[UV][uv[UV].Count - 1] < k[UV][k[UV].Length - order_U_V[UV]])
                    {
                        npTass[UV]++;
                        uv[UV].Add(k[UV][k[UV].Length - order_U_V[UV]]);
                    }
                    else
                        uv[UV][uv[UV].Count - 1] = k[UV][k[UV].Length - order_U_V[UV]];
                }
            }
            return;

        }
    }
}
