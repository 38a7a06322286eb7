/*
 * Represents a NURBS surface whose poles are stored in P as weighted (homogeneous) rows and whose
 * two knot vectors are rescaled in place to 0–1 when the object is built; closed directions and
 * collapsed edges are detected from the poles. Forward evaluation calls NU.dbasis and then
 * evaluatePointPostDbasis, which sums only the window of poles whose basis values can be non-zero,
 * applies the rational quotient rule and moves the point along the normal when an offset is set.
 * Inverse evaluation (evaluateUV) needs the quad grid that InitEvaluator builds lazily from a
 * NurbsSurfEval tessellation. It seeds the Newton-style loop in evaluateUV4 from nearby quads,
 * then from the nearest pole, then from a brute-force parameter grid, and FixUVP and FixUV fold
 * the result back into the domain. Static knot-insertion helpers, scaling, a one-time transform,
 * texture direction and debug output complete the class.
 */
using System;
using System.Collections.Generic;
using OpenTK;
using OpenTK.Graphics.OpenGL;


namespace MileLin
{
    public class NurbsSurf : Surf
    {
        ////////////////////////////////////
        // Nurbs Surface
        ////////////////////////////////////
        public int numpU;
        public int numpV;
        public int orderU;
        public int orderV;
        /// <summary>
        /// A non-zero offset makes every evaluated point move by offset along the unit normal, so
        /// the sign chooses the side.
        /// </summary>
        public double offset; //offset can be either positive or negative
        /// <summary>
        /// k[0] is the u knot vector and k[1] the v knot vector; InitK rewrites both in place, so
        /// arrays handed to the constructor are changed for the caller too.
        /// </summary>
        public double[][] k = new double[2][];
        /// <summary>
        /// First knot of the valid range (index order-1) before normalisation, kept per direction.
        /// </summary>
        public double[] initstartk = new double[2];
        /// <summary>
        /// Holds the length of the valid knot range before normalisation, not its end value; the
        /// default 1 means no rescaling.
        /// </summary>
        public double[] initendk = new double[] { 1, 1 };//Indica se vanno normalizzati e di quanto siano nel caso
        /// <summary>
        /// True for every rationalStatus except 0, so status 1 (all weights 1) still takes the
        /// rational path.
        /// </summary>
        internal bool isRational;
        public bool ExistSingularity;
        public bool offsetSurface;
        /// <summary>
        /// Guards TransformFace so the pole matrix is transformed at most once.
        /// </summary>
        private bool transformed;

        internal Nurbs NU = new Nurbs();

        /// <summary>
        //      0=!rational
        //      1=!rational if every weight is 1.
        //      2=rational
        //      3=non valid
        /// </summary>
        public int rationalStatus;
        /// <summary>
        /// One row per pole, indexed j + numpU*i with u running fastest; columns 0–2 hold x·w, y·w,
        /// z·w and column 3 the weight w, which is why readers divide by P[...,3] to get Cartesian
        /// points.
        /// </summary>
        public double[,] P;
        /// <summary>
        /// Grid of tessellation cells indexed [u cell, v cell], rebuilt by InitEvaluatorPool and
        /// cleared by DisposeEvaluateData.
        /// </summary>
        MELNOTORQuad2[,] Q;
        public NurbsSurfEval tassellato;
        /// <summary>
        /// numpU+orderU
        /// </summary>
        internal int nplusc_;
        /// <summary>
        /// numpV+orderV
        /// </summary>
        internal int mplusc_;

        /// <summary>
        /// Knot arrays and P are stored by reference and the knots are normalised immediately, so
        /// InitK must run before CheckPeriodicity and before any evaluation that expects 0–1
        /// parameters.
        /// </summary>
        public NurbsSurf(int rationalStatus_, double offset_, double[] k_u_, int order_u_, int nump_u_, double[] k_v_, int order_v_, int nump_v_, double[,] P_, bool foro_)
            : base(ModelGeometryType.GEOM_SURF_TYPE_NURBS)
        {
            offset = offset_;
            rationalStatus = rationalStatus_;
            isRational = (rationalStatus == 0 ? false : true);		// set isRational flag
            orderU = order_u_;
            orderV = order_v_;
            k[0] = k_u_;
            k[1] = k_v_;
            numpU = nump_u_;
            numpV = nump_v_;
            foro = foro_;
            P = P_;
            InitK();
            CheckPeriodicity();
            // Because both knot vectors now span 0–1, a closed direction has period 1.
            if (periodic[0] || periodic[1])
                period = new double[] { 1.0, 1.0 };
            //In tutti i nurbs fatti con cura k[0] va da 0 a 1 ed è periodico se l'ultimo punto è uguale al primo.
        }

        /// <summary>
        /// Worked example: orderU=3 and k[0]={2,2,2,4,6,6,6} give initstartk[0]=k[2]=2 and
        /// initendk[0]=k[4]-2=4, so the vector becomes {0,0,0,0.5,1,1,1}; a vector that already
        /// spans 0–1 is left untouched.
        /// </summary>
        public void InitK()
        {
            //Per prima cosa normalizziamo i parametri dei knots in modo da fare evaluate 
            //con parametri compresi fra 0 e 1
            initstartk[0] = k[0][orderU - 1];
            initstartk[1] = k[1][orderV - 1];
            // k.Length-1-(order-1) is the last knot of the valid range, symmetric to index order-1
            // at the start.
            initendk[0] = k[0][k[0].Length - 1 - (orderU - 1)] - initstartk[0];
            initendk[1] = k[1][k[1].Length - 1 - (orderV - 1)] - initstartk[1];
            if (initstartk[0] != 0 || initendk[0] != 1)
            {
                for (int i = 0; i < k[0].Length; i++)
                {
                    k[0][i] = ((k[0][i] - initstartk[0]) / initendk[0]);
                }
            }
            if (initstartk[1] != 0 || initendk[1] != 1)
            {
                for (int i = 0; i < k[1].Length; i++)
                    k[1][i] = ((k[1][i] - initstartk[1]) / initendk[1]);
            }
        }

        /// <summary>
        /// A direction is periodic (closed) when, along every row of poles in that direction, the
        /// first and the last pole coincide (Cartesian, within 1e-8).
        /// </summary>
        private void CheckPeriodicity()
        {
            // np[1-UV] is the number of rows to test: numpV rows of u-poles when checking u, numpU
            // columns of v-poles when checking v.
            int[] np = new int[] { numpU, numpV };
            for (int UV = 0; UV < 2; UV++)
            {
                bool closed = true;
                for (int r = 0; r < np[1 - UV] && closed; r++)
                {
                    // For v (UV=1) a column starts at pole r and ends numpU*(numpV-1) later; with
                    // numpU=4, numpV=3 and r=2 that is poles 2 and 10.
                    int first = UV == 0 ? r * numpU : r, last = UV == 0 ? r * numpU + numpU - 1 : r + numpU * (numpV - 1);
                    for (int i = 0; i < 3; i++)
                        if (Math.Abs(P[first, i] / P[first, 3] - P[last, i] / P[last, 3]) > 1e-8)
                            closed = false;
                }
                // A single mismatching row or column makes the direction open; both periodic and
                // fullyperiodic receive the same result.
                periodic[UV] = fullyperiodic[UV] = closed;
            }
        }

        /// <summary>
        /// With CloneArrays false the copy shares the knot and pole arrays, so the constructor's
        /// InitK finds them already normalised and skips rescaling; with true the copy is
        /// independent.
        /// </summary>
        private NurbsSurf Clone(bool CloneArrays)
        {
            if (CloneArrays)
                return new NurbsSurf(rationalStatus, offset, (double[])k[0].Clone(), orderU, numpU, (double[])k[1].Clone(), orderV, numpV, (double[,])P.Clone(), foro);
            else
                return new NurbsSurf(rationalStatus, offset, k[0], orderU, numpU, k[1], orderV, numpV, P, foro);
        }

        public override void InitData()
        {
            // These counts size the basis scratch arrays used by every evaluation, so InitData
            // must run before evaluateUV4 or reevaluateQUW.
            nplusc_ = numpU + orderU;
            mplusc_ = numpV + orderV;
            // Derived from offset here, so changing offset later needs another InitData call to
            // take effect.
            offsetSurface = offset != 0;
            CompilaSingolarita();
        }

        /// <summary>
        /// Marks an edge as singular when its first two poles coincide in Cartesian space to 10
        /// decimal places; Singularity[0] collects u values (0 or 1) and Singularity[1] collects v
        /// values. It needs at least two poles in each direction.
        /// </summary>
        internal override void CompilaSingolarita()
        {
            // Runs once: after the lists exist, later calls keep the earlier result.
            if (Singularity != null) return;
            //Ad ogni giro aggiungo un 1 se con il giro è evidente una singolarità. da 0.0000001 potrebebro essere + singolarità
            Singularity = new List<double>[] { new List<double>(), new List<double>() };
            int digits = 10;
            // Poles 0 and 1 are the start of the first u-row (v=0), so coinciding poles there mark
            // the v=0 edge.
            if (Math.Round(P[0, 0] / P[0, 3] - P[1, 0] / P[1, 3], digits) == 0
      && Math.Round(P[0, 1] / P[0, 3] - P[1, 1] / P[1, 3], digits) == 0
      && Math.Round(P[0, 2] / P[0, 3] - P[1, 2] / P[1, 3], digits) == 0) Singularity[1].Add(0);
            // Poles 0 and numpU start the first column (u=0), marking the u=0 edge.
            if (Math.Round(P[0, 0] / P[0, 3] - P[numpU, 0] / P[numpU, 3], digits) == 0
      && Math.Round(P[0, 1] / P[0, 3] - P[numpU, 1] / P[numpU, 3], digits) == 0
      && Math.Round(P[0, 2] / P[0, 3] - P[numpU, 2] / P[numpU, 3], digits) == 0) Singularity[0].Add(0);
            int nu = numpU - 1, nv = numpV - 1;
            // numpU*nv is the first pole of the last row, so this tests the v=1 edge.
            if (Math.Round(P[numpU * nv, 0] / P[numpU * nv, 3] - P[1 + numpU * nv, 0] / P[1 + numpU * nv, 3], digits) == 0
      && Math.Round(P[numpU * nv, 1] / P[numpU * nv, 3] - P[1 + numpU * nv, 1] / P[1 + numpU * nv, 3], digits) == 0
      && Math.Round(P[numpU * nv, 2] / P[numpU * nv, 3] - P[1 + numpU * nv, 2] / P[1 + numpU * nv, 3], digits) == 0) Singularity[1].Add(1);
            // nu and nu+numpU start the last column, so this tests the u=1 edge.
            if (Math.Round(P[nu, 0] / P[nu, 3] - P[nu + numpU, 0] / P[nu + numpU, 3], digits) == 0
&& Math.Round(P[nu, 1] / P[nu, 3] - P[nu + numpU, 1] / P[nu + numpU, 3], digits) == 0
      && Math.Round(P[nu, 2] / P[nu, 3] - P[nu + numpU, 2] / P[nu + numpU, 3], digits) == 0) Singularity[0].Add(1);
            ExistSingularity = Singularity[0].Count + Singularity[1].Count > 0;
        }

        public void InitEvaluatorPool()
        {
            // The tessellation is reused if it already exists; only the quad grid is rebuilt.
            if (tassellato == null)
                tassellato = new NurbsSurfEval(this, 0.5, 0.5); //Risoluzione u,v
            // npTassQ holds grid points per direction, so there is one cell fewer than points in
            // each direction.
            Q = new MELNOTORQuad2[tassellato.npTassQ[0] - 1, tassellato.npTassQ[1] - 1];
            List<double>[] uv = tassellato.uvQ;
            double[,][] PPQ = tassellato.PPQ;
            for (int i = 0; i < tassellato.npTassQ[1] - 1; i++)
            {
                for (int j = 0; j < tassellato.npTassQ[0] - 1; j++)
                {
                    // Corners are taken around the cell (j,i), (j+1,i), (j+1,i+1), (j,i+1), and
                    // the quad records the u and v interval it covers so local quad coordinates
                    // can be mapped back to surface parameters.
                    Q[j, i] = new MELNOTORQuad2(PPQ[j, i], PPQ[j + 1, i], PPQ[j + 1, i + 1], PPQ[j, i + 1], uv[0][j], uv[0][j + 1], uv[1][i], uv[1][i + 1]);
                    Q[j, i].InitData();
                }
            }
            // Only the local reference is dropped; tassellato still holds the grid.
            PPQ = null;
        }

        public override void InitEvaluator()
        {
            // The evaluated flag keeps repeated calls from rebuilding; DisposeEvaluateData clears
            // it so the next call starts over.
            if (evaluated) return;
            evaluated = true;
            InitData();
            InitEvaluatorPool();
        }

        /// <summary>
        /// Releases the quad grid and tessellation; evaluateUV rebuilds them on demand because it
        /// checks Q for null.
        /// </summary>
        internal override void DisposeEvaluateData()
        {
            evaluated = false;
            Q = null;
            tassellato.Dispose();
            tassellato = null;
        }

        /// <summary>
        /// Ascending comparison by dist, usable with List.Sort.
        /// </summary>
        private int SortQuads(MELNOTORQuad2 Q1, MELNOTORQuad2 Q2)
        {
            if (Q1.dist < Q2.dist)
                return -1;
            else if (Q1.dist > Q2.dist)
                return 1;
            else
                return 0;
        }

        /// <summary>
        /// 1) Sostituire il punto sulla superficie
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public override bool evaluateUV(double[] point, ref double bestu, ref double bestv, double[] norm)
        {
            double bestup = bestu;
            double bestvp = bestv;
            // MinDist is shared by reference across every evaluateUV3 and evaluateUV4 call below,
            // so bestu and bestv only change when a later try beats all earlier ones.
            double previousMinDist, MinDist = Double.MaxValue;
            if (Q == null) InitEvaluator();
            // -1 marks that the caller has no starting hint.
            if (bestu == -1) //No indicazioni dateci da dove vada il punto.
            {
                bestu = 0;
                bestv = 0;
            }
            bestup = 0;
            bestvp = 0;
            bool e = false;
            // First attempt: each quad close enough to the point seeds a short (50-step)
            // iteration, and the first one that converges is accepted.
            foreach (MELNOTORQuad2 q in Q)
            {
                // With a single quad the distance filter is skipped, so that quad is always tried
                // and e becomes true.
                if (Q.Length > 1)
                {
                    q.dist = q.DistanceTo(point);
                    // Quads farther than 4 model units are skipped in this pass.
                    if (q.dist > 4)
                        continue;
                }
                e = true;
                if (evaluateUV3(point, q, ref MinDist, ref bestu, ref bestv, norm))
                {
                    FixUV(ref bestu, ref bestv, point);
                    return true;
                }
            }
            // Reached only when the grid has more than one quad and every quad was filtered out;
            // then all quads are tried in order of their dist, which was set for each of them
            // above.
            if (!e)
            {
                MELNOTORQuad2[] qs = new MELNOTORQuad2[(tassellato.npTassQ[0] - 1) * (tassellato.npTassQ[1] - 1)];
                double[] ds = new double[qs.Length];
                var i = 0;
                foreach (MELNOTORQuad2 q in Q)
                {
                    qs[i] = q;
                    ds[i] = q.dist;
                    i++;
                }
                // Sorts the quads using their distances as keys, so the nearest quad is tried
                // first.
                Array.Sort(ds, qs);
                foreach (MELNOTORQuad2 q in qs)
                {
                    if (evaluateUV3(point, q, ref MinDist, ref bestu, ref bestv, norm))
                    {
                        FixUV(ref bestu, ref bestv, point);
                        return true;
                    }
                }
                qs = null;
            }
            // A best distance below 0.1 is accepted even without convergence to tol.
            if (MinDist < 0.1)
            {
                FixUV(ref bestu, ref bestv, point);
                return true;
            }
            previousMinDist = double.MaxValue;
            // Second attempt: find the control pole of the tessellation closest to the point.
            int bestx = 0, besty = 0; //Cerco il polo più vicino al punto
            for (int i = 0; i < tassellato.numpU; i++)
            {
                for (int j = 0; j < tassellato.numpV; j++)
                {
                    // The pole is divided by its weight so the comparison uses the Cartesian
                    // position.
                    double[] p = new double[] { tassellato.P[i + j * tassellato.numpU, 0] / tassellato.P[i + j * tassellato.numpU, 3], 
                        tassellato.P[i + j * tassellato.numpU, 1] / tassellato.P[i + j * tassellato.numpU, 3], 
                        tassellato.P[i + j * tassellato.numpU, 2] / tassellato.P[i + j * tassellato.numpU, 3] };
                    double currentDist = MELNOTORMath.Vec3Distance(point, p);
                    if (currentDist < previousMinDist)
                    {
                        bestx = i;
                        besty = j;
                        previousMinDist = currentDist;
                    }
                }
            }
            // The starting parameter is the mean of knots bestx+1 and bestx+orderU-1; for
            // orderU=3, bestx=2 and knots {0,0,0,0.5,1,1,1} it is (0.5+1)/2=0.75.
            bestup = (tassellato.k[0][bestx + 1] + tassellato.k[0][bestx + orderU - 1]) / 2;
            bestvp = (tassellato.k[1][besty + 1] + tassellato.k[1][besty + orderV - 1]) / 2;
            FixUV(ref bestup, ref bestvp, point); //Lo faccio perchè in evaluateUV4 io ricalcolo pur sapendo se sono nell'intervallo o meno
            //Vado a cercare un v 350 volte
            evaluateUV4(point, bestup, bestvp, norm, ref bestu, ref bestv, ref MinDist, 350, 1e-07);
            if (MinDist < 0.1)
            {
                FixUV(ref bestu, ref bestv, point);
                return true;
            }
            Macro.g_f_f("Fallito Secondo Tentativo=" + MinDist);
            //Fine 1° Tentativo
            FixUV(ref bestu, ref bestv, point);

            // Third attempt: brute-force scan of u and v from -0.1 to just below 1.1 in steps of
            // 0.01, about 120×120 evaluations.
            double step = 0.01;
            /////////////////////////////////////////
            //Inizio 3° Tentativo
            /////////////////////////////////////////
            ///
            //ATTENZIONE CRESCE IL COSTO LOGARITMICAMENTE PASSANDO DA 0.1 a 0.01
            ///
            double u, v;
            double[] pointOnSurf = new double[3];
            double[] norm2 = new double[3];
            bool ok = false;
            for (u = -0.1; u < 1.1; u += step)
            {
                for (v = -0.1; v < 1.1; v += step)
                {
                    this.evaluatePoint(u, v, pointOnSurf, norm2);
                    double Temp = MELNOTORMath.Vec3Distance(point, pointOnSurf);
                    if (Temp < MinDist)
                    {
                        MinDist = Temp;
                        bestu = u;
                        bestv = v;
                        ok = true;
                        // This break only leaves the v loop; the u loop keeps scanning.
                        if (MinDist < 0.1) break;
                    }
                }
            }
            // ok means the scan found a closer point, which is then refined with the long
            // iteration.
            if (ok)
            {
                u = bestu;
                v = bestv;
                evaluateUV4(point, u, v, norm, ref bestu, ref bestv, ref MinDist, 350, 1e-07);
                if (MinDist < 0.1)
                {
                    FixUV(ref bestu, ref bestv, point); //Lo faccio perchè in evaluateUV4 io ricalcolo pur sapendo se sono nell'intervallo o meno
                    return true;
                }
            }
            return false;
        }



        /// <summary>
        /// dumu and dumv are local coordinates inside the quad, mapped linearly into its u,v
        /// interval; for loweru 0.2, upperu 0.4 and dumu 0.5 the start is u=0.3. Only 50 iterations
        /// are allowed from this seed.
        /// </summary>
        public bool evaluateUV3(double[] point, MELNOTORQuad2 bestQ, ref double MinDist, ref double bestu, ref double bestv, double[] n)
        {
            double u, v, dumu, dumv;
            bestQ.evaluateUV(point, out dumu, out dumv);
            u = bestQ.loweru + (bestQ.upperu - bestQ.loweru) * dumu;
            v = bestQ.lowerv + (bestQ.upperv - bestQ.lowerv) * dumv;
            bool val = evaluateUV4(point, u, v, n, ref bestu, ref bestv, ref MinDist, 50, 1e-07);
            return val;
        }

        /// <summary>
        /// Iterates from (u,v): it evaluates the point, records it in bestu, bestv, MinDist and n
        /// if closer than any earlier try, then moves each parameter by the residual projected on
        /// its tangent. It returns true once MinDist drops below tol and false when the parameters
        /// stop changing or limit steps are used.
        /// </summary>
        public bool evaluateUV4(double[] point, double u, double v, double[] n, ref double bestu, ref double bestv, ref double MinDist, int limit, double tol)
        {
            double[] temp = new double[3];
            double[] Pu = new double[3];
            double[] Pw = new double[3];
            double[] dir = new double[3];
            double[] Pu2 = new double[3];
            double[] nbasis;
            double[] mbasis;
            double[] uIfNeeded;
            double[] wIfNeeded;
            nbasis = new double[nplusc_];
            // Scratch arrays are allocated once per call and reused by every iteration.
            mbasis = new double[mplusc_]; //Già predisposto per offset
            uIfNeeded = new double[nplusc_];
            wIfNeeded = new double[mplusc_];
            double previousu = -1;
            double previousw = -1;
            int iter = 0;
            while (true)
            {
                // Identical parameters on two passes mean the step had no effect, so further
                // iterations would repeat the same point.
                if (u == previousu && v == previousw) return false;
                previousu = u;
                previousw = v;
                // Fills temp with the point, Pu and Pw with the u and v tangents and Pu2 with the
                // normal.
                evaluatePoint(u, v, nbasis, mbasis, uIfNeeded, wIfNeeded, Pu, Pw, temp, Pu2);

                MELNOTORMath.Vec3Sub(point, temp, dir);
                // The comparison uses Vec3ModNoSqtr of the residual, so tol must be given on that
                // same scale.
                if (MinDist > MELNOTORMath.Vec3ModNoSqtr(dir))
                {
                    bestu = u;
                    bestv = v;
                    MinDist = MELNOTORMath.Vec3ModNoSqtr(dir);
                    MELNOTORMath.Vec3Copy(Pu2, n);
                    if (MinDist < tol)
                        return true;
                }
                if (iter++ >= limit)
                {
                    return false;
                }

                // un comes from the v tangent and wn from the u tangent; each step divides by 1.05
                // times its own tangent's value, which damps it slightly.
                double un = MELNOTORMath.Vec3ModNoSqtr(Pw) * 1.05; //Fattore di ragionevolezza
                double wn = MELNOTORMath.Vec3ModNoSqtr(Pu) * 1.05;
                // A zero tangent leaves that parameter unchanged instead of dividing by zero.
                if (wn > 0) u += MELNOTORMath.Vec3Dot(dir, Pu) / wn;
                if (un > 0) v += MELNOTORMath.Vec3Dot(dir, Pw) / un;

                // Folds the new parameters back into range before the next evaluation.
                FixUVP(ref u, ref v);
            }
        }

        /// <summary>
        /// Values above 2 snap to 1 and below -1 to 0 in any direction; otherwise only periodic
        /// directions are wrapped into 0–1, e.g. periodic u=1.3 becomes 0.3 and u=-0.2 becomes 0.8.
        /// Open directions keep values between -1 and 2.
        /// </summary>
        public void FixUVP(ref double u, ref double v)
        {
            if (u > 2) u = 1;
            else if (u < -1) u = 0;
            else if (periodic[0])
            {
                while (u > 1) u -= 1;
                while (u < 0) u = 1 + u;
            }

            if (v > 2) v = 1;
            else if (v < -1) v = 0;
            else if (periodic[1])
            {
                while (v > 1) v -= 1;
                while (v < 0) v = 1 + v;
            }
        }

        /// <summary>
        /// Fix problems like when u=1.0001 that isn't periodic, and determines wrong derivatives. Preferibilmente da mettere alla fine
        /// </summary>
        /// <param name="u"></param>
        /// <param name="v"></param>
        public void FixUV(ref double u, ref double v, double[] targetpoint)
        {
            FixUVP(ref u, ref v);
            // Only out-of-range values in a direction of order greater than 2 are considered for
            // clamping.
            if (orderU > 2 && (u < 0 || u > 1) || orderV > 2 && (v < 0 || v > 1))
            {
                double[] temp;
                temp = new double[3];
                double[] temp1;
                temp1 = new double[3];
                double[] Pu;
                Pu = new double[3];
                // Pu is just a normal buffer here; evaluating at the raw and the clamped
                // parameters gives the two candidate points.
                evaluatePoint(u, v, temp, Pu);
                evaluatePoint(Math.Max(Math.Min(u, 1), 0), Math.Max(Math.Min(v, 1), 0), temp1, Pu);
                // Clamps both u and v together when the clamped point is no farther from the
                // target than the raw one, allowing 1e-5 slack.
                if (MELNOTORMath.Vec3DistanceNoSquare(targetpoint, temp1) <= MELNOTORMath.Vec3DistanceNoSquare(temp, targetpoint) + 0.00001)
                {
                    u = Math.Max(Math.Min(u, 1), 0);
                    v = Math.Max(Math.Min(v, 1), 0);
                }
            }
        }

        /// <summary>
        /// Evaluate a NurbsSurface Normals in u
        /// </summary>
        /// <param name="u">Parametro u</param>
        /// <param name="w">Parametro w</param>
        /// <param name="n">Resulting normals</param>
        public unsafe void reevaluateQUW(double u, double w, double[] n)
        {
            // Recomputes the normal from the two tangents, treating each weight-divided pole as a
            // non-rational control point weighted by the basis derivatives.
            double[] Pu;
            Pu = new double[3];
            double[] temp1;
            temp1 = new double[3];
            double[] nbasis;
            nbasis = new double[nplusc_];
            double[] mbasis;
            mbasis = new double[mplusc_];
            double[] d1nbasis;
            d1nbasis = new double[nplusc_];
            double[] d1mbasis;
            d1mbasis = new double[mplusc_];
            NU.dbasis(orderU, u, k[0], nbasis, d1nbasis);
            // Any w above the last v knot minus 5e-6 is set to that knot.
            if (k[1][mplusc_ - 1] - w < 0.000005) w = k[1][mplusc_ - 1];
            NU.dbasis(orderV, w, k[1], mbasis, d1mbasis);
            double pw = 0, ppw = 0, pppw = 0;
            double ptw = 0, pptw = 0, ppptw = 0;
            double wei = 1;
            double du, dw;
            // The pointer walks P row by row in the same order as the loops (u inner, v outer),
            // four doubles per pole.
            fixed (double* p = &P[0, 0])
            {
                double* pw_ = p;
                for (int i = 0; i < numpV; i++)
                {
                    for (int j = 0; j < numpU; j++)
                    {
                        // The weight is read through the array while x, y, z are read through the
                        // pointer; each coordinate is divided by it.
                        wei = P[j + numpU * i, 3];//ATTENZIONE: faccio il calcolo in codice nativo della moltiplicazione w*P 
                        du = d1nbasis[j] * mbasis[i];
                        dw = nbasis[j] * d1mbasis[i];
                        pw += pw_[0] / wei * du;
                        ptw += pw_[0] / wei * dw;
                        pw_++;
                        ppw += pw_[0] / wei * du;
                        pptw += pw_[0] / wei * dw;
                        pw_++;
                        pppw += pw_[0] / wei * du;
                        ppptw += pw_[0] / wei * dw;
                        pw_++;
                        // Skips the weight column to reach the next pole.
                        pw_++;
                    }
                }
            }
            Pu[0] = pw;
            Pu[1] = ppw;
            Pu[2] = pppw;
            temp1[0] = ptw;
            temp1[1] = pptw;
            temp1[2] = ppptw;
            nbasis = null; mbasis = null; d1nbasis = null; d1mbasis = null;
            Pu[0] = pw;
            Pu[1] = ppw;
            Pu[2] = pppw;
            temp1[0] = ptw;
            temp1[1] = pptw;
            temp1[2] = ppptw;
            // The normal is the unit cross product of the u and v tangents, reversed for holes
            // (foro).
            MELNOTORMath.Vec3Cross(Pu, temp1, n);
            MELNOTORMath.Vec3Unitize(n);
            if (foro) MELNOTORMath.Negate(n, n);
        }

        /// <summary>
        /// 1) Se la superficie ha un offset la normale serve comunque, quindi creo n se non è stata richiesta.
        /// 2) Creo basis, basisU, basisW per calcolare i valori da dare a evaluatePointPostDbasis
        /// Inserisco i valori di base, basisu e basisw in evaluatePointPostDbasis
        /// </summary>
        /// <param name="u">0-1. Periodico o no bisogna prima normalizzare Ad es.312-33 lo rende 0-1</param>
        /// <param name="v">0-1. Periodico o no bisogna prima normalizzare Ad es.312-33 lo rende 0-1</param>
        /// <param name="q">Punto di out</param>
        /// <param name="n">Normale di out</param>
        public override void evaluatePoint(double u, double v, double[] q, double[] n)
        {
            // Tangent buffers are local here, so callers of this overload only receive q and n.
            double[] qu = new double[3];
            double[] qw = new double[3];
            // An offset surface needs the normal to shift the point, so one is made even if the
            // caller passed null.
            if (offsetSurface && n == null) n = new double[3];
            double[] basis = new double[nplusc_];
            double[] mbasis = new double[mplusc_];
            double[] basisU;
            double[] basisW;
            // Without a normal the derivative basis arrays are passed as null.
            if (n == null) { basisU = null; basisW = null; }
            else { basisU = new double[nplusc_]; basisW = new double[mplusc_]; }
            evaluatePoint(u, v, basis, mbasis, basisU, basisW, qu, qw, q, n);
        }

        /// <summary>
        /// Same as the override but returns the tangents in qu and qw; they are only written when a
        /// normal is computed (n given or offset set).
        /// </summary>
        public void evaluatePoint(double u, double v, double[] q, double[] qu, double[] qw, double[] n)
        {
            if (offsetSurface && n == null) n = new double[3];
            double[] basis = new double[nplusc_];
            double[] mbasis = new double[mplusc_];
            double[] basisU, basisW;
            if (n == null) { basisU = null; basisW = null; }
            else { basisU = new double[nplusc_]; basisW = new double[mplusc_]; }
            evaluatePoint(u, v, basis, mbasis, basisU, basisW, qu, qw, q, n);
        }

        /// <summary>
        /// Calcolo le basi con dbasis e inserisco i valori di base, basisu e basisw in evaluatePointPostDbasis
        /// </summary>
        /// <param name="u">0-1. Periodico o no bisogna prima normalizzare Ad es.312-33 lo rende 0-1</param>
        /// <param name="v">0-1. Periodico o no bisogna prima normalizzare Ad es.312-33 lo rende 0-1</param>
        /// <param name="q">Punto di out</param>
        /// <param name="n">Normale di out</param>
        internal void evaluatePoint(double u, double v, double[] nbasis, double[] mbasis, double[] d1nbasis, double[] d1mbasis, double[] qu, double[] qw, double[] q, double[] n)
        {
            // dbasis fills the basis arrays and returns an index that evaluatePointPostDbasis uses
            // to find the non-zero pole window.
            int k1 = NU.dbasis(orderU, u, this.k[0], nbasis, d1nbasis);
            int k2 = NU.dbasis(orderV, v, this.k[1], mbasis, d1mbasis);
            // Calls the general routine directly, never the non-rational shortcut.
            evaluatePointPostDbasis(u, v, k1, k2, nbasis, mbasis, d1nbasis, d1mbasis, qu, qw, q, n);
            d1nbasis = null;
            d1mbasis = null;
        }

        internal void evaluatePointPostDbasisPre(double u, double v, int k1, int k2,
            double[] nbasis, double[] mbasis, double[] d1nbasis, double[] d1mbasis, double[] qu, double[] qw, double[] q, double[] n)
        {
            // The shortcut skips weights and derivatives, so it is only taken when neither a
            // normal nor rational weights nor an offset are involved.
            if (n == null && !isRational && !offsetSurface)
                evaluatePointPostDbasis1(u, v, k1, k2, nbasis, mbasis, d1nbasis, d1mbasis, qu, qw, q, n);
            else
                evaluatePointPostDbasis(u, v, k1, k2, nbasis, mbasis, d1nbasis, d1mbasis, qu, qw, q, n);
        }

        /// <summary>
        /// Sums only poles inside the window; it ignores column 3, so it is correct only for
        /// non-rational poles.
        /// </summary>
        internal unsafe void evaluatePointPostDbasis1(double u, double v, int k1, int k2, double[] nbasis, double[] mbasis,
            double[] d1nbasis, double[] d1mbasis, double[] qu, double[] qw, double[] q, double[] n)
        {
            int i, j;
            double basiksmjkt;
            double tmpx = 0, tmpy = 0, tmpz = 0;
            // For k1=5 and orderU=3 the window spans poles 2 to 5, and it is clipped to the pole
            // count.
            int sui = Math.Max(k1 - orderU, 0);//Calcolo gli indici dei u dove i basis non sono nulli
            int eui = Math.Min(sui + orderU + 1, numpU);
            int svi = Math.Max(k2 - orderV, 0);//Calcolo gli indici dei v dove i basis non sono nulli
            int evi = Math.Min(svi + orderV + 1, numpV);
            fixed (double* p = &P[0, 0])
            {
                for (i = svi; i < evi; i++)
                    for (j = sui; j < eui; j++)
                    {
                        // Pole (j,i) starts (j + numpU*i)*4 doubles into the flat array.
                        double* ponti = p + (j + numpU * i) * 4;
                        basiksmjkt = nbasis[j] * mbasis[i];
                        tmpx += ponti[0] * basiksmjkt;
                        tmpy += ponti[1] * basiksmjkt;
                        tmpz += ponti[2] * basiksmjkt;
                    }
            }
            q[0] = tmpx;
            q[1] = tmpy;
            q[2] = tmpz;
            nbasis = null;
            mbasis = null;
            d1nbasis = null;
            d1mbasis = null;
        }

        /// <summary>
        /// Eseguendo questa function conosco gli effettivi punti coinvolti nel calcolo. Conosco qual'è la base e calcolando il quadrato di
        /// pole coinvolto in questo punto di superficie richiesto.
        /// </summary>
        /// <param name="u">0-1. Periodico o no bisogna prima normalizzare Ad es.312-33 lo rende 0-1</param>
        /// <param name="v">0-1. Periodico o no bisogna prima normalizzare Ad es.312-33 lo rende 0-1</param>
        /// <param name="k1">Il valore che mi ha calcolato dBasis come N</param>
        /// <param name="k2">Il valore che mi ha calcolato dBasis come M</param>
        /// <param name="nbasis">basisPkt1 in Fortran</param>
        /// <param name="mbasis">basisPkt2 in Fortran</param>
        /// <param name="d1nbasis">basisPkt1Der in Fortran</param>
        /// <param name="d1mbasis">basisPkt2Der in Fortran</param>
        /// <param name="qu">Derivata prima in u in out</param>
        /// <param name="qw">Derivata prima in w in out</param>
        /// <param name="q">Punto di out</param>
        /// <param name="n">Normale di out</param>
        unsafe internal void evaluatePointPostDbasis(double u, double v, int k1, int k2, double[] nbasis, double[] mbasis, double[] d1nbasis, double[] d1mbasis, double[] qu, double[] qw, double[] q, double[] n)
        {
            // Sums the weighted poles and their derivative contributions over the window, divides
            // by the total weight for rational surfaces, builds the normal from the tangents and
            // finally applies the offset.
            double* p;
            double nb, mb, d1nb, d1mb;
            int i, j;
            double wpt = 1.0;
            double basiksmjkt;
            double basikDer1, basikDer2;
            double w = 0;
            double atempx = 0, atempy = 0, atempz = 0;
            double derivate_in_first_direction_x = 0, derivate_in_first_direction_y = 0, derivate_in_first_direction_z = 0;
            double derivate_in_second_direction_x = 0, derivate_in_second_direction_y = 0, derivate_in_second_direction_z = 0;
            double wpt_and_der1basik = 0, wpt_and_der2basik = 0;
            #region Calcolo i box del punto
            int suj = Math.Max(k1 - orderU, 0);//Calcolo gli indici dei u dove i basis non sono nulli
            int euj = Math.Min(suj + orderU + 1, numpU);
            int svi = Math.Max(k2 - orderV, 0);//Calcolo gli indici dei v dove i basis non sono nulli
            int evi = Math.Min(svi + orderV + 1, numpV);
            #endregion
            // The offset needs a normal, so one is forced here as in the public overloads.
            bool makeNormalsTwo = (n != null);
            if (offsetSurface && !makeNormalsTwo)
            {
                n = new double[3];
                makeNormalsTwo = true;
            }
            // With no derivative arrays, zero-filled ones are created so the loop can run; the
            // derivatives then add nothing.
            if (d1mbasis == null) { d1mbasis = new double[evi]; d1nbasis = new double[euj]; }
            fixed (double* p1 = &P[0, 0], pnbasis = nbasis, pmbasis = mbasis)
            {
                p = p1;
                for (i = svi; i < evi; i++)
                {
                    mb = pmbasis[i];
                    d1mb = d1mbasis[i];
                    for (j = suj; j < euj; j++)
                    {
                        nb = pnbasis[j];
                        d1nb = d1nbasis[j];
                        // Each pole is located from the base pointer, not stepped, because the
                        // window does not start at the first column.
                        p = p1 + (j + numpU * i) * 4;
                        basiksmjkt = nb * mb;
                        // For non-rational surfaces wpt stays 1 and w is not used.
                        if (isRational)
                        {
                            wpt = p[3];
                            w += basiksmjkt * wpt;
                        }
                        basikDer1 = d1nb * mb;
                        basikDer2 = d1mb * nb;
                        // Sum of weight times basis derivative; it is the derivative of the
                        // denominator in the quotient rule below.
                        wpt_and_der1basik += basikDer1 * wpt;
                        wpt_and_der2basik += basikDer2 * wpt;
                        atempx += p[0] * basiksmjkt;
                        derivate_in_first_direction_x += p[0] * basikDer1;
                        derivate_in_second_direction_x += p[0] * basikDer2;
                        atempy += p[1] * basiksmjkt;
                        derivate_in_first_direction_y += p[1] * basikDer1;
                        derivate_in_second_direction_y += p[1] * basikDer2;
                        atempz += p[2] * basiksmjkt;
                        derivate_in_first_direction_z += p[2] * basikDer1;
                        derivate_in_second_direction_z += p[2] * basikDer2;
                    }
                }
            }
            if (!isRational)
            {
                q[0] = atempx;
                q[1] = atempy;
                q[2] = atempz;
            }
            else
            {
                // P holds weighted coordinates, so dividing by the summed weight gives the
                // Cartesian point.
                q[0] = atempx / w;
                q[1] = atempy / w;
                q[2] = atempz / w;
            }
            if (makeNormalsTwo)
            {
                double wSquare;
                if (isRational)
                {
                    wSquare = w * w;
                    // Quotient rule: (A'·w − A·w')/w², where A is the weighted numerator.
                    qu[0] = (derivate_in_first_direction_x * w - atempx * wpt_and_der1basik) / wSquare;
                    qu[1] = (derivate_in_first_direction_y * w - atempy * wpt_and_der1basik) / wSquare;
                    qu[2] = (derivate_in_first_direction_z * w - atempz * wpt_and_der1basik) / wSquare;
                    qw[0] = (derivate_in_second_direction_x * w - atempx * wpt_and_der2basik) / wSquare;
                    qw[1] = (derivate_in_second_direction_y * w - atempy * wpt_and_der2basik) / wSquare;
                    qw[2] = (derivate_in_second_direction_z * w - atempz * wpt_and_der2basik) / wSquare;
                }
                else
                {
                    qu[0] = derivate_in_first_direction_x;
                    qu[1] = derivate_in_first_direction_y;
                    qu[2] = derivate_in_first_direction_z;
                    qw[0] = derivate_in_second_direction_x;
                    qw[1] = derivate_in_second_direction_y;
                    qw[2] = derivate_in_second_direction_z;
                }
                // Scaling both tangents by 1e10 multiplies the cross product by 1e20 without
                // changing its direction, so very short tangents are less likely to give an
                // exactly zero normal before unitising.
                double[] puScaled = new double[3];
                double[] pwScaled = new double[3];
                MELNOTORMath.Vec3Scale(qw, 1e+10, pwScaled);
                MELNOTORMath.Vec3Scale(qu, 1e+10, puScaled);
                MELNOTORMath.Vec3Cross(puScaled, pwScaled, n);
                // On a marked singular edge, or when the normal is zero, the normal is taken
                // slightly inside the domain instead. Singularity[0] is tested against u and
                // Singularity[1] against v.
                if (ExistSingularity && (Singularity[0].Contains(u) || Singularity[1].Contains(v)) || (n[0] == 0 && n[1] == 0 && n[2] == 0))
                {
                    double SignU, SignV;
                    // Steps forward from a point before the last knot and backward at the end, so
                    // the shifted parameter stays inside the domain.
                    if (u < k[0][nplusc_ - 1])
                        SignU = 1;
                    else
                        SignU = -1;
                    if (v < k[1][mplusc_ - 1])
                        SignV = 1;
                    else
                        SignV = -1;
                    // The u shift is 1e-5 and the v shift 1e-6.
                    reevaluateQUW(u + SignU * 0.00001, v + SignV * 0.000001, n);
                    // reevaluateQUW already flips hole normals; undo it so the flip below applies once.
                    if (foro) MELNOTORMath.Negate(n, n);
                }
                MELNOTORMath.Vec3Unitize(n);
                if (foro)
                {
                    MELNOTORMath.Negate(n, n);
                }
            }
            // The offset uses the final unit normal, including the hole reversal, so foro also
            // decides the side of the offset.
            if (offsetSurface)
                for (int kk = 0; kk < 3; kk++)
                    q[kk] += n[kk] * offset;
            nbasis = null;
            mbasis = null;
            d1nbasis = null;
            d1mbasis = null;
        }

        /// <summary>
        /// Binary search for the knot span containing t within the valid range. For knots
        /// {0,0,0,0.5,1,1,1} and order 3: t=0.7 returns 3 and t=0.2 returns 2.
        /// </summary>
        public static int InsertKnotFindSpan(double t, int order, double[] knots)
        {
            int low = order - 1;
            int high = knots.Length - order - 1;
            int mid = (low + high) / 2;
            do
            {
                if (knots[mid + 1] > t) high = mid; else low = mid;
                mid = (low + high) / 2;
            }
            while (high - low > 1);
            // The loop leaves low and low+1 as candidates; this picks the upper one when t has
            // reached its start knot.
            if (knots[low + 1] <= t) return low + 1;

            return low;
        }
        /// <summary>
        /// Returns a new array with t placed after index k; the caller's reference is replaced
        /// through ref.
        /// </summary>
        public static void InsertKnotKnotPart(double t, int k, ref double[] knots)
        {
            double[] uknots = new double[knots.Length + 1];
            for (int i = 0; i <= k; i++)
                uknots[i] = knots[i];
            uknots[k + 1] = t;
            for (int i = k + 1; i < knots.Length; i++)
                uknots[i + 1] = knots[i];
            knots = uknots;
        }
        /// <summary>
        /// Inserts one knot: poles up to k-order+1 are copied, poles k-order+2 to k are blended
        /// from neighbours with alpha, and the rest shift up by one. It expects the knot vector
        /// from before t was inserted.
        /// </summary>
        public static void InsertKnotPolePart(double t, int order, ref int num_poles, int k, double[] knots, ref double[,] P)
        {
            int i;
            double alpha;
            double[,] p3;
            p3 = new double[num_poles + 1, 4];
            int l;
            l = order - 1;
            // 32 bytes is one pole row of four doubles, so this copies rows 0 to k-l.
            Buffer.BlockCopy(P, 0, p3, 0, 32 * (k - l + 1));
            for (i = k - l + 1; i <= k; i++)
            {
                // alpha is where t sits inside the knot interval of length l that influences pole
                // i.
                alpha = (t - knots[i]) / (knots[i + l] - knots[i]);
                for (int j = 0; j < 4; j++)
                    p3[i, j] = (1 - alpha) * P[i - 1, j] + alpha * P[i, j];
            }
            // Rows k onwards move one place up; the blended row k written above is not
            // overwritten.
            Buffer.BlockCopy(P, 32 * k, p3, 32 * (k + 1), 32 * (num_poles - k));
            num_poles++;
            P = p3;
        }

        public override void EvaluatTextureCoords(double u1, double v1, double u2, double v2, out double dist, out double ang)
        {
            // Parameters are normalised by the full knot range, first to last knot.
            u1 = (u1 - k[0][0]) / (k[0][k[0].Length - 1] - k[0][0]);
            v1 = (v1 - k[1][0]) / (k[1][k[1].Length - 1] - k[1][0]);
            u2 = (u2 - k[0][0]) / (k[0][k[0].Length - 1] - k[0][0]);
            v2 = (v2 - k[1][0]) / (k[1][k[1].Length - 1] - k[1][0]);
            double[] dir = new double[] { u2 - u1, v2 - v1, 0 };
            // dist is the length of the parameter-space displacement.
            dist = MELNOTORMath.Vec3Unitize(dir);
            // Equal parameter pairs give no direction, so the angle is 0.
            if (dist == 0) { ang = 0; return; }
            // acos gives 0–π from the +u axis; a negative v component maps it to π–2π, e.g.
            // direction (0,-1) gives 3π/2.
            ang = Math.Acos(MELNOTORMath.Vec3Dot(dir, new double[] { 1, 0, 0 }));
            if (MELNOTORMath.Vec3Dot(dir, new double[] { 0, 1, 0 }) < 0)
                ang = Math.PI * 2 - ang;
        }

        internal override unsafe void Scale(double scale)
        {
            // Offset is scaled with the geometry so the offset distance stays proportional.
            offset *= scale;
            fixed (double* p = &P[0, 0])
            {
                double* pts = p;
                for (int i = 0; i < numpV; i++)
                {
                    for (int j = 0; j < numpU; j++)
                    {
                        pts = p + (j + numpU * i) * 4;
                        // Only the first three columns change; with weighted coordinates this
                        // scales the Cartesian pole by the same factor and keeps the weight.
                        for (int i2 = 0; i2 < 3; i2++)
                        {
                            pts[i2] = pts[i2] * scale;
                        }
                    }
                }
            }
        }

        internal override unsafe void TransformFace(double[] Mat)
        {
            if (transformed)
            {
                Macro.g_f_f("TTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTT");
                return;
            }
            // Set before transforming, so later calls leave the poles alone.
            transformed = true;
            fixed (double* p = &P[0, 0])
            {
                double* pts = p;
                for (int i = 0; i < numpV; i++)
                {
                    for (int j = 0; j < numpU; j++)
                    {
                        pts = p + (j + numpU * i) * 4;
                        // Weighted poles are divided by the weight, transformed as Cartesian
                        // points and multiplied back.
                        if (isRational && pts[3] != 1)
                        {
                            pts[0] = pts[0] / pts[3];
                            pts[1] = pts[1] / pts[3];
                            pts[2] = pts[2] / pts[3];
                            MELNOTORMath.TransformPoint(pts, Mat, pts);
                            pts[0] = pts[0] * pts[3];
                            pts[1] = pts[1] * pts[3];
                            pts[2] = pts[2] * pts[3];
                        }
                        else
                        {
                            MELNOTORMath.TransformPoint(pts, Mat, pts);
                        }
                        pts[0] = pts[0];
                        pts[1] = pts[1];
                        pts[2] = pts[2];
                        pts[3] = pts[3];
                    }
                }
            }
        }

        /// <summary>
        /// Dumps the surface's parameters, knots, periodicity, singularity counts and every pole.
        /// </summary>
        internal override void print()
        {
            Macro.g_f_f("XXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXX" + ID);
            Macro.g_f_f("Foro=" + Convert.ToByte(foro));
            Macro.g_f_f("rationalStatus=" + rationalStatus);
            Macro.g_f_f("offset=" + offset);
            Macro.g_f_f("orderU=" + orderU);
            Macro.g_f_f("numpU=" + numpU);
            Macro.g_f_f(k[0]);
            Macro.g_f_f("orderV=" + orderV);
            Macro.g_f_f("numpV=" + numpV);
            Macro.g_f_f(k[1]);
            Macro.g_f_f("uVPeriodicity=" + periodic[0] + "   " + periodic[1]);
            if (Singularity != null)
                Macro.g_f_f("Singularity=" + Singularity[0].Count + "   " + Singularity[1].Count);
            for (int i = 0; i < numpV; i++)
            {
                for (int j = 0; j < numpU; j++)
                    Macro.g_f_f("P" + j + "  " + i + "   " + P[j + numpU * i, 0] + "    " + P[j + numpU * i, 1] + "    " + P[j + numpU * i, 2] + "    " + P[j + numpU * i, 3]);
            }
            Macro.g_f_f("Evaluated " + evaluated);
        }

        /// <summary>
        /// Draws a sphere at each pole; red goes from 0 on the first v-row to 1 on the last.
        /// </summary>
        public void RenderPoles()//Valid only for weight=1
        {
            double[] c = new double[] { 0, 0.5, 0.5 };
            for (int v = 0; v < numpV; v++)
            {
                c[0] = v / (double)(numpV - 1);
                GL.Color3(c);
                for (int u = 0; u < numpU; u++)
                {
                    // Translating there and back around each sphere leaves the current matrix as
                    // it was.
                    GL.Translate(P[u + numpU * v, 0], P[u + numpU * v, 1], P[u + numpU * v, 2]);
                    gluHelper.DrawSphere(0.03, 20);
                    GL.Translate(-P[u + numpU * v, 0], -P[u + numpU * v, 1], -P[u + numpU * v, 2]);
                }
            }
        }

        internal override Surf Clone()
        {
            return null;
        }

        /// <summary>
        /// Drops references to knots, poles, tessellation and singularity data.
        /// </summary>
        public override void Dispose()
        {
            k[0] = null;
            k[1] = null;
            P = null;
            tassellato = null;
            limits = null;
            NU = null;
            Singularity = null;
        }
    }
}
