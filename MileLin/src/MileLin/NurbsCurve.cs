/*
 * Models a 3D NURBS curve whose poles are stored as weighted rows (x*w, y*w, z*w, w) over a knot
 * vector that InitK rescales so the usable parameter range becomes [0, 1]. A curve is built from
 * arrays or from a binary buffer in the layout WriteData writes. Closedness is found once by
 * matching leading and trailing poles, and a closed curve becomes periodic with period 1. Most
 * queries rely on the cached polyline pl: InitEvaluatorCurve tessellates adaptively by cutting the
 * curve with TrimAt and testing how far each piece's poles lie from its chord. Length, sub-range,
 * projection and axis-section searches walk that polyline before refining with evaluateCurvePoint,
 * so members that read pl directly (Length, LengthP, evaluateT) need InitEvaluatorCurve to have
 * run first.
 */
namespace MileLin {
    using System;
    using System.IO;
    using System.Text;
    using System.Collections.Generic;

    public class NurbsCurve : MELNOTORCurve
    {
        /// <summary>
        /// Each row is (x*w, y*w, z*w, w). evaluateCurvePoint sums columns 0 to 2 and, for rational
        /// curves, divides by the blended column 3. Other methods divide a row by its own column 3
        /// to get the Cartesian pole. Non-rational curves read from a buffer get w = 1.
        /// </summary>
        public double[,] P;
        /// <summary>
        /// After InitK the knots are rescaled in place so that knots[order-1] is 0 and
        /// knots[num_poles] is 1. Pieces made by TrimAt skip this and keep their parent's values.
        /// </summary>
        public double[] knots;
        /// <summary>
        /// With diffk, holds the value of knots[order-1] and the length of the valid knot range
        /// before rescaling; diffk stays 1 until InitK runs.
        /// </summary>
        internal double startk;
        /// <summary>
        /// Set from an int flag where only 1 means rational; it decides whether the weight column
        /// is read, written and divided out.
        /// </summary>
        public bool rationalStatus;
        public int num_poles;
        /// <summary>
        /// Equals the knot count for a consistent curve; FixT uses knots[nplusc - 1] as its upper
        /// clamp.
        /// </summary>
        public int nplusc;
        public int order;
        /// <summary>
        /// Used only in evaluateT2, where the projection line is shifted by this amount along each
        /// segment's normal; it is stored as a float in the binary form.
        /// </summary>
        public double offset;
        /// <summary>
        /// Cached tessellation over [0, 1], built once by InitEvaluatorCurve. Its t array holds the
        /// curve parameter of each vertex, and its p array holds the vertices as consecutive x, y,
        /// z triples.
        /// </summary>
        public Poliline pl;
        /// <summary>
        /// Basis-function evaluator shared by every call to evaluateCurvePoint.
        /// </summary>
        internal Nurbs NU = new Nurbs();
        internal double diffk = 1.0;
        /// <summary>
        /// Cache for isClosed: -1 means not yet computed, 0 means open, 1 means closed.
        /// </summary>
        private int isClosed_ = -1;
        
        /// <summary>
        /// Keeps references to k_ and P_ instead of copying them, so InitK rescales the caller's
        /// knot array in place. Closedness is tested before rescaling, which is possible because
        /// that test reads only poles.
        /// </summary>
        public NurbsCurve(int rationalStatus_, double offset_,
                   double[] k_, int order_,
                   int nump_, double[,] P_)
            : base(MELNOTORType.NURBS_CURVE_3D) {            
            this.rationalStatus = rationalStatus_ == 1;
            this.offset = offset_;            
            this.knots = k_;
            this.order = order_;
            this.num_poles = nump_;
            this.P = P_;
            this.nplusc = num_poles + order;
            this.periodicCurve = this.isClosed;
            this.fullyperiodicCurve = this.periodicCurve;
            InitK();
        }
        /// <summary>
        /// Same as the first constructor, except that knots are rescaled only when init is true and
        /// fullyperiodicCurve is not assigned. TrimAt passes false, so each piece keeps its
        /// parent's parameter values.
        /// </summary>
        public NurbsCurve(int rationalStatus_, double offset_,
                       double[] k_, int order_,
                       int nump_, double[,] P_, bool init)
            : base(MELNOTORType.NURBS_CURVE_3D)
        {
            this.rationalStatus = rationalStatus_ == 1;
            this.offset = offset_;
            this.knots = k_;
            this.order = order_;
            this.num_poles = nump_;
            this.P = P_;
            this.nplusc = num_poles + order;
            this.periodicCurve = this.isClosed;
            if (init)
                InitK();
        }
        /// <summary>
        /// Reads the layout WriteData produces after its leading UInt16 type tag: one rational
        /// byte, a single-precision offset, UInt16 order and pole count, order + num_poles
        /// single-precision knots, then the poles. Every value passes through float, so doubles
        /// come back rounded to single precision.
        /// </summary>
        internal NurbsCurve(byte[] buffer, ref int indexer)
            : base(MELNOTORType.NURBS_CURVE_3D) {
            rationalStatus = buffer[indexer++] == 1;
            offset = BitConverter.ToSingle(buffer, indexer);
            indexer += 4;
            order = BitConverter.ToUInt16(buffer, indexer);
            indexer += 2;
            num_poles = BitConverter.ToUInt16(buffer, indexer);
            indexer += 2;
            // A pole count below the order leaves no valid span, and an order of 0 would make
            // knots[order - 1] in InitK out of range.
            if (order < 1 || num_poles < order)
                throw new InvalidDataException("Invalid spline order or pole count.");
            this.knots = ParserBly.ReadFloatArray(buffer, ref indexer, order + num_poles);
            if (this.knots == null || this.knots.Length != order + num_poles)
                throw new InvalidDataException("Invalid spline knot vector.");
            nplusc = num_poles + order;
            leggpunti(buffer, ref indexer);
        }        
        /// <summary>
        /// Rational poles take four floats each. Non-rational poles take three and get weight 1, so
        /// the P[j, 3] divisions elsewhere never divide by zero for them. Closedness is tested
        /// before InitK rescales the knots.
        /// </summary>
        private void leggpunti(byte[] buffer, ref int indexer)
        {
            this.P = new double[num_poles, 4];
            for (int J = 0; J < num_poles; J++)
            {
                for (int I = 0; I < 4; I++)
                {
                    if (rationalStatus == false && I == 3)
                        P[J, I] = 1.0;
                    else
                    {
                        P[J, I] = BitConverter.ToSingle(buffer, indexer);
                        indexer += 4;
                    }
                }
            }           

            this.periodicCurve = this.isClosed;
            
            InitK();
        }

        

        internal NurbsCurve(byte[] buffer, ref int indexer, bool Use2D ) : base(MELNOTORType.NURBS_CURVE_3D)
        {
          
            InitK();
        }

        /// <summary>
        /// Maps the valid knot range linearly onto [0, 1]. Example: order 3 with knots
        /// {0,0,0,2,4,4,4} gives startk = knots[2] = 0 and diffk = knots[4] - 0 = 4, so the knots
        /// become {0,0,0,0.5,1,1,1}. Knots whose valid range already runs from 0 to 1 are left
        /// untouched.
        /// </summary>
        public void InitK()
        {
            startk = knots[order - 1];
            diffk = knots[knots.Length - 1 - (order-1)] - startk;
            
            if (startk==0 && diffk==1)
                return;

            for (int I = 0; I < knots.Length; I++)
                knots[I] = (knots[I] - startk) / diffk;
        }
       
        
        /// <summary>
        /// Dumps header fields, knots and every pole row through Macro.g_f_f. The tessellator and
        /// evaluateT2 call it as diagnostic output when an evaluation or search fails.
        /// </summary>
        internal override void print()
        {            
            Macro.g_f_f("XXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXX");
            Macro.g_f_f("Type=" + type + "   ID=" + ID);
            Macro.g_f_f("rationalStatus=" + rationalStatus);
            Macro.g_f_f("offset=" + offset);
            Macro.g_f_f("order=" + order);
            Macro.g_f_f("numpU=" + num_poles);
            Macro.g_f_f(knots);
            Macro.g_f_f("startk=" + startk + "  diffk=" + diffk);
            Macro.g_f_f("uVPeriodicity=" + periodicCurve );            
                      
            for (int I=0;I<num_poles;I++)
                Macro.g_f_f("P"+I.ToString() +"  " + P[I, 0] + "    " + P[I, 1] + "    " + P[I, 2] + "    " + P[I, 3]);

            
            
        }
        /// <summary>
        /// Reports Length, so pl must already exist.
        /// </summary>
        internal override string printInfo(double scale)
        {
            StringBuilder strB = new StringBuilder();
            strB.AppendLine("Curve Type: Spline");
            strB.AppendLine("Length=" + Length);           
            return strB.ToString();
        }
        
        

        /// <summary>
        /// Writes a UInt16 type tag, then exactly the fields the buffer constructor reads, in the
        /// same order. The weight column is dropped for non-rational curves, matching leggpunti,
        /// which restores it as 1.
        /// </summary>
        public override void WriteData(System.IO.BinaryWriter w)
        {
            w.Write((UInt16)type);
            w.Write((byte)(rationalStatus? 1 : 0));
            w.Write((float)offset);
            w.Write((UInt16)order);
            w.Write((UInt16)num_poles);
            
            ParserBly.WriteFloatArray(w, knots);

            for (int J = 0; J < num_poles; J++)
            {
                for (int I = 0; I < 4; I++)
                {
                    if (rationalStatus == false && I == 3)
                        continue;
                    {
                        w.Write((float)P[J,I]);
                    }
                }
            }
        }

        public override void WriteData2D(System.IO.BinaryWriter w)
        {
        }
       
        
        /// <summary>
        /// A curve counts as closed when, for some K below the order, the first K poles match the
        /// last K poles in Cartesian terms within 1e-8 per coordinate. Example for order 3: K = 1
        /// compares P[0] with P[n-1], and K = 2 compares P[0] and P[1] with P[n-2] and P[n-1]. A
        /// match also sets period to 1. Order 1 tests nothing and reports open. The answer is
        /// computed once and kept in isClosed_.
        /// </summary>
        private bool isClosed
        {
            get
            {
                if (isClosed_ >= 0)
                    return isClosed_ == 1;
                
                for (int K = 1; K < this.order; K++)
                {
                    isClosed_ = 1;
                    for (int J = 0; J < K; J++)
                        for (int I = 0; I < 3; I++)
                            if (Math.Abs(P[J,I] / P[J,3]  - P[num_poles - K + J,I] / P[num_poles - K + J,3]) > 0.00000001)
                            {
                                isClosed_ = 0;
                                J = order;
                                break;
                            }

                     if (isClosed_ == 1)
                     {
                        this.period = 1.0;
                        return true;
                     }
                }
                
                isClosed_ = 0;
                return false;
            }
        }

        /// <summary>
        /// The period is 1 because InitK maps the valid range onto [0, 1].
        /// </summary>
        public override void InitDataCurve()
        {            
            if (periodicCurve)
                this.period = 1.0;
        }
        /// <summary>
        /// Uses a default distance tolerance of 0.1 and an angle tolerance of 0.030.
        /// </summary>
        public void InitEvaluatorCurve()
        {            
            InitEvaluatorCurve(0.1, 0.030);
        }

        /// <summary>
        /// Builds pl once over [0, 1]. Later calls return at once, so the tolerances of the first
        /// call stay in effect for as long as the cache lives.
        /// </summary>
        public void InitEvaluatorCurve(double Tol, double AngleTol)
        {            
            if (pl != null)
                return;
            this.pl = new Poliline();
            var minmax = new double[] { 0, 1.0 };
            this.InitEvaluatorCurve2(minmax, pl, Tol,AngleTol);
        }
        /// <summary>
        /// Periodic curves wrap t into [0, 1] by whole periods: 2.3 becomes 1.3 then 0.3, -0.2
        /// becomes 0.8, and exactly 1.0 is kept. Open curves are clamped to the full knot range
        /// instead.
        /// </summary>
        internal void FixT(ref double t)
        {
            
             if (periodicCurve)
            {
                while (t > 1.0)
                    t = 0.0 + (t - 1.0);
                while (t < 0.0)
                    t = 1.0 - (0.0 - t);
            }
            else
                t = Math.Max(Math.Min(t, knots[nplusc - 1]), knots[0]);
        }
        
        /// <summary>
        /// Drops the second-to-last vertex when it nearly coincides with the last one, so the final
        /// vertex, which carries the end parameter, survives. Polylines with fewer than three
        /// points are left alone, so at least one segment remains.
        /// </summary>
        private void RemoveLastLine(Poliline pl2)
        {
            //---togliamo l'ultima linea se troppo piccola 
            if (pl2.num_p < 3)
                return;
            if (MELNOTORMath.Vec3DistanceNoSquare(pl2.GetPoint(pl2.num_p - 2), pl2.GetPoint(pl2.num_p - 1)) < 0.00001)
                pl2.RemovePoint(pl2.num_p - 2);            
        }

        /// <summary>
        /// Returns the part of the tessellation between MinMaxT[0] and MinMaxT[1]. For the whole
        /// range the shared cache pl itself is handed back, so edits to the result change the
        /// cache. Otherwise pl2 must be a non-null empty polyline; it is filled with an evaluated
        /// start point, the cached vertices inside the range and an evaluated end point.
        /// </summary>
        public override void InitEvaluatorCurve(double[] MinMaxT, ref Poliline pl2)
        {            
            if (pl == null)
                InitEvaluatorCurve();
            if (Math.Round(MinMaxT[0],8) == 0.0 && Math.Round(MinMaxT[1],8) == 1.0)
            {                
                pl2 = pl;
                return;                
            }
            //---se min e max all'interno non posssiamo utilizzare t
            //---bisognerebbe spezzare la curva esattamente in quel punto
            bool started = false;
            double shift = 0;
            
            double minX;
            double maxX;
            double[] pnt = new double[3], tangent=null;
            
            // On periodic curves a negative start is moved up by one period. An end below the
            // start means the range crosses the seam, so the end is moved up too. Example: MinMaxT
            // = {0.8, 0.2} gives minX = 0.8 and maxX = 1.2.
            minX = MinMaxT[0] < 0 && periodicCurve ? MinMaxT[0] + period : MinMaxT[0];
            maxX = minX > MinMaxT[1] && periodicCurve ? MinMaxT[1] + period : MinMaxT[1];            
            this.evaluateCurvePoint(minX, pnt, tangent);
            // The first vertex keeps the caller's MinMaxT[0] as its parameter, not the wrapped
            // minX.
            pl2.AddPoint(MinMaxT[0], pnt);
            int I;

            // On a closed curve, reaching the last segment restarts the walk with shift = period.
            // In the example above, vertices with t >= 0.8 are taken on the first lap and those
            // with t + 1 <= 1.2 on the second.
            for (I = 0; I < pl.num_p-1; I++)
            {                   
                if (pl.t[I] + shift > maxX && started)
                    break;
                
                if (!started)
                    started = pl.t[I] + shift >= minX;
                
                if (pl.t[I] + shift >= minX && pl.t[I] + shift <= maxX)
                    pl2.AddPoint(I, pl);

                if (pl.t[I+1] + shift >= maxX && started )
                    break;

                if (this.isClosed && I == pl.num_p-2)
                {
                    shift = period;
                    // I = -1 becomes 0 after the loop increment, so the second lap starts from the
                    // first cached vertex.
                    I = -1;
                }
            }
            
            // Only the start point was added, meaning no cached vertex lay inside the range. The
            // result is rebuilt as the single segment between the evaluated start and end points.
            if (pl2.num_p < 2)
            {
                pl2.num_p = 0;
                this.evaluateCurvePoint(minX, pnt, tangent);
                pl2.AddPoint(MinMaxT[0], pnt);
                this.evaluateCurvePoint(MinMaxT[1], pnt, tangent);
                pl2.AddPoint(MinMaxT[1], pnt);

                return;
            }
            // Ends the range with an evaluated point when the last kept vertex stops short of
            // maxX. Subtracting shift turns the end back into a parameter in [0, 1] after a second
            // lap.
            if (pl2.t[pl2.num_p - 1] + shift < maxX)
            {
               this.evaluateCurvePoint(maxX - shift, pnt, tangent);
               pl2.AddPoint(maxX - shift, pnt);
            }
            
            RemoveLastLine(pl2);
            pl2.Resize();
        }


        /// <summary>
        /// Tessellates adaptively. From the last accepted parameter prev_t, it trims the remaining
        /// curve to a trial end currentT and tests the interior poles of that piece against the
        /// chord between the two evaluated end points. A NURBS piece lies inside the hull of its
        /// poles, so a small pole deviation bounds the chord error. A failed test shrinks the trial
        /// step to 0.9 of its length; an accepted one appends the point and lets the next step grow
        /// to three times the last.
        /// </summary>
        public void InitEvaluatorCurve2(double[] MinMaxT, Poliline pl2, double distTolUser, double angleTolUser)
        {

            // A curve of order 2 is its own control polygon, so the poles, divided by their
            // weights, become the vertices directly, each labelled with knots[I + 1]. Example:
            // knots {0,0,0.5,1,1} give parameters 0, 0.5 and 1. MinMaxT and both tolerances are
            // ignored on this path.
            if (this.order==2)
            {
                pl2.Alloc(num_poles);

                for (int I = 0; I < num_poles; I++)
                    pl2.AddPoint(knots[I + 1], new double []{ P[I, 0] / P[I, 3], P[I, 1] / P[I, 3], P[I, 2] / P[I, 3]} );
                return;
            }

            NurbsCurve curveStart = this;
            NurbsCurve curve = this;
            int len;
            int J;
            double[] point = new double[3], point2 = new double[3],
                     versCurve = new double[3];
            
            double distance, distanceMax, distanceMin, angle, per1, angolopunto;
            double t, currentT, prev_t, diffT;
                     
            bool isnear;
            double distTol, angleTol;
            double distsegmento;
            angle = angleTolUser;            
            distTol=distTolUser;
            
            prev_t = MinMaxT[0];
            currentT = MinMaxT[1];
            t = currentT;
            // The first trial covers the whole range. If it fails, the next trial end is prev_t +
            // 0.9 * diffT, which is 45% of the range, because diffT starts at half the span.
            diffT = (currentT - prev_t) / 2;
            
            double dd = 0;
            this.evaluateCurvePoint(prev_t, point, null);
                       
            pl2.AddPoint(prev_t, point);

            distsegmento = distTol * distTol;
            // distanceMax and distanceMin set floors for the ratio test: a chord of length up to
            // distanceMax, or a deviation up to distanceMin, is judged by the distance test alone.
            distanceMax = 0.0001;
            distanceMin = 0.000001;
            double angleLimit = angle * 2;
            while (true)
            {
              
                // Only the interior poles 1 to len - 1 of the trial piece are tested against the
                // chord.
                len = curve.num_poles - 1;
                this.evaluateCurvePoint(currentT, point2, null);

                // On a NaN evaluation the curve is dumped, and the trial end falls back to the
                // range end t.
                if (double.IsNaN(point2[0]))
                {
                    print();
                    Macro.g_f_f("NOOOOOOOOOOOOOOOO=" + currentT);
                    currentT = t;
                }

                distance = MELNOTORMath.Vec3DistanceNoSquare(point, point2);
                // When the chord is shorter than 0.001 in every coordinate, the distance from the
                // start point to each pole replaces the distance to the line, and the ratio test
                // is switched off.
                isnear = Math.Abs(point[0] - point2[0]) < 0.001 && Math.Abs(point[1] - point2[1]) < 0.001 && Math.Abs(point[2] - point2[2]) < 0.001;
                per1 = 0;
                angolopunto = 0;
                
                        
                for (J = 1; J < len; J++)
                {
                    if (!isnear)
                    {
                        per1 = Math.Max(
                          per1, UtilityDistance.DistanceVertexToLineNoSquare(
                          new double[] { curve.P[J, 0]/curve.P[J,3], curve.P[J, 1] / curve.P[J, 3], curve.P[J, 2] / curve.P[J, 3] }, point, point2, versCurve));

                        // The ratio of pole deviation to chord length grows as the piece bends
                        // away from its chord.
                        angolopunto = Math.Max(per1 / distance, angolopunto);
                    }
                    else
                    {
                        per1 = Math.Max(per1, MELNOTORMath.Vec3DistanceNoSquare(point, new double[] { curve.P[J, 0] / curve.P[J, 3], curve.P[J, 1] / curve.P[J, 3], curve.P[J, 2] / curve.P[J, 3] }));
                        angolopunto = Math.Max(0, angolopunto);
                    }                                    
                    // Rejects the trial if any interior pole exceeds the squared distance
                    // tolerance. It also rejects it, for chords longer than distanceMax with
                    // deviation above distanceMin, if the deviation ratio exceeds twice the angle
                    // tolerance.
                    if (per1 > distsegmento || (distance > distanceMax  && per1 > distanceMin  && angolopunto > angleLimit))
                    {
                        if (dd != 0)
                            currentT = (currentT + dd) / 2;
                        else
                             currentT = prev_t + diffT * 0.9;
                        
                        // Steps shrink geometrically: from the start, one, two and three
                        // rejections leave trial ends at 0.45, 0.405 and 0.3645 of the range.
                        diffT = currentT - prev_t;

                        // Once the step is below 1e-14, setting J = len forces acceptance so the
                        // loop cannot stall. In every case the piece is re-cut from the same
                        // curveStart at the new, shorter end.
                        if (diffT < 1e-14)
                            J = len;
                        curve = curveStart.TrimAt(currentT, true);                        
                        break;
                    }
                }
                //---aggiungiamo il punto alla curva poligonale 
                if (J == len)
                {
                    // All poles passed, so the trial end is accepted, and the loop stops once it
                    // reaches the range end t.
                    pl2.AddPoint(currentT, point2);
                    if (currentT >= t)
                        break;
                    // Trimming with trimEnd false keeps the part after currentT, so curveStart
                    // always begins at the last accepted point and later trials are cut from it.
                    curve= curveStart.TrimAt(currentT, false);
                    curveStart = curve;
                    diffT = currentT - prev_t;
                    prev_t=currentT;
                    // A very short accepted chord makes the next trial jump straight to the range
                    // end. Otherwise the next trial end is three accepted step lengths further,
                    // capped at t. Example: accepting 0.1 from 0 makes the next trial end 0.4.
                    if (distance <= distanceMin)
                        currentT = t;
                    else
                        currentT = Math.Min(t, currentT + diffT * 3);
                    
                    diffT = currentT - prev_t;

                    dd = 0;
                    Array.Copy(point2, point, 3);
                }
            }
            // A closed curve that ends up with fewer than three vertices is rebuilt from its first
            // vertex plus points at t = 0.5, 0.75 and 1.0, because currentT is advanced before
            // each evaluation.
            if (this.isClosed && pl2.num_p < 3)
            {
                prev_t = 0;
                currentT=0.25;
                pl2.num_p=1;
                for (int I = 1; I < 4; I++)
                {
                    currentT += 0.25;
                    this.evaluateCurvePoint(currentT, point2, null);
                    pl2.AddPoint(currentT, point2);
                }

            }else 
                RemoveLastLine(pl2);

            // A two-vertex result gets the point at the middle parameter inserted, so every result
            // of the adaptive path has at least three vertices. The local P here shadows the pole
            // field.
            if (pl2.num_p == 2)
            {
               double t_=(MinMaxT[0] + MinMaxT[1])/ 2;
               double[] P = new double[3];
               this.evaluateCurvePoint(t_, P, null);
               pl2.Insert(1, t_,P);
            }
   
            pl2.Resize();
        }

        /// <summary>
        /// Read from the cached polyline, so this is the length of the tessellation, and pl must
        /// exist.
        /// </summary>
        public override double Length
        {
            get
            {
                return pl.Length;
            }
        }
        /// <summary>
        /// Takes basis values from NU.dbasis and uses the first num_poles of them. Rational curves
        /// divide the blended weighted coordinates by the blended weights; non-rational ones use
        /// the sum directly and rely on w = 1. When requested, the tangent sums the basis
        /// derivatives times each pole's Cartesian position and is not normalized.
        /// </summary>
        public override void evaluateCurvePoint(double t, double[] point, double[] tangent)
        {
            double denom = 0.0;
            double[] basisfunction = new double[(num_poles + order)];
            double[] basisfunctionDer1 = null;
            bool evaluateDerivative = (tangent != null);
            int js;
            if (evaluateDerivative)
            {
                basisfunctionDer1 = new double[(num_poles + order)];
                NU.dbasis(order, t, this.knots, basisfunction, basisfunctionDer1);
            }
            else
                NU.dbasis(order, t, this.knots, basisfunction, null);

            // The outputs are accumulated, so they are zeroed first; the caller must supply arrays
            // with at least three entries.
            for (js = 0; js < 3; js++)
            {
                if (evaluateDerivative) 
                    tangent[js] = 0;
                point[js] = 0;
            }

            for (int j = 0; j < num_poles; j++)
            {
                for (js = 0; js < 3; js++)
                {
                    point[js] += basisfunction[j] * P[j, js];
                    if (evaluateDerivative) 
                        tangent[js] += basisfunctionDer1[j] * P[j, js] / P[j, 3];
                }

                if (rationalStatus)
                    denom += basisfunction[j] * P[j, 3];
            }
            
            if (rationalStatus)            
                for (js = 0; js < 3 ; js++)
                    point[js]/= denom;            
        }




        /// <summary>
        /// Finds the first cached segment across which both the distance from Axis and the position
        /// along Axis.dir pass those of point, then interpolates t linearly by the fraction of the
        /// distance change. No refinement follows, unlike evaluateTSect. tangente must be a
        /// non-null array because it is written before the curve evaluation fills it. Returns false
        /// when no segment crosses both.
        /// </summary>
        public bool evaluateTSectNew(double[] point, LineCurve Axis, out double t, out double[] res_point, double[] tangente)
        {            
            double perCoord, y;
            Axis.distanceToPoint(point);
            
            t = 0;
            res_point = null;

            if (pl == null)
                InitEvaluatorCurve();
            
            double distance0 = Math.Abs(Axis.distanceToPoint(point));
            double y0 = MELNOTORMath.Vec3Dot(MELNOTORMath.Vec3Sub(point, Axis.start), Axis.dir);
            double[] pnt_current = (double[])pl.GetPoint(0).Clone();
            double distance1 = Math.Abs(Axis.distanceToPoint(pnt_current));
            double y1 = MELNOTORMath.Vec3Dot(MELNOTORMath.Vec3Sub(pnt_current, Axis.start), Axis.dir);
            for (int i = 1; i < pl.num_p; i++)
            {
                pnt_current = (double[])pl.GetPoint(i).Clone();
                perCoord = Math.Abs(Axis.distanceToPoint(pnt_current));
                y = MELNOTORMath.Vec3Dot(MELNOTORMath.Vec3Sub(pnt_current, Axis.start), Axis.dir);
                
                // True only when the two vertices straddle point's axis distance and, at the same
                // time, its axial position.
                if (((distance1 - distance0) >= 0) != ((perCoord - distance0) >= 0) && ((y1 - y0) >= 0) != ((y - y0) >= 0))
                {

                    // Example: distances of 2 and 4 at the segment ends with a target of 2.5 give
                    // a fraction of 0.25, so t lies a quarter of the way from pl.t[i-1] to
                    // pl.t[i].
                    perCoord = (distance0 - distance1) / (perCoord - distance1);
                    t = pl.t[i - 1] + perCoord * (pl.t[i] - pl.t[i - 1]);
                    MELNOTORMath.Vec3Sub(pnt_current, pl.GetPoint(i - 1), tangente);
                    res_point = new double[3];
                    MELNOTORMath.Vec3SubScaled(pl.GetPoint(i - 1), -perCoord, tangente, res_point);
                    MELNOTORMath.Vec3Unitize(tangente);
                    
                    double[] sub2 = new double[3], sub3 = new double[3];
                    
                    evaluateCurvePoint(t, sub2, tangente);                    
                    double distZ1 = Math.Sqrt(sub2[0] * sub2[0] + sub2[1] * sub2[1]);
                    // When the evaluated point lies farther than 327.5 from the z axis,
                    // diagnostics comparing this result with evaluateT are logged. The returned t
                    // does not change, although tangente is overwritten by the evaluation at tsqr.
                    if (distZ1 > 327.5)
                    {
                        double tsqr = evaluateT(res_point, null, sub3, tangente);
                        Macro.g_f_f("R=" + distZ1 + "  uv=" + t + "   " + tsqr);

                        evaluateCurvePoint(tsqr, sub2, tangente);
                        Macro.g_f_f("point=", point);
                        Macro.g_f_f("res_point=", res_point);
                        Macro.g_f_f("sub2=", sub2);
                        Macro.g_f_f("sub3=", sub3);
                    }
                    return true;
                }
                distance1 = perCoord;
                y1 = y;
            }
            return false;
        }
        /// <summary>
        /// Works in two stages. First, every cached segment is intersected against point relative
        /// to Axis through LineCurve.evaluateTSect, and the hit with the smallest mismatch is kept.
        /// Then the parameter is refined on the real curve by repeated chord intersections inside
        /// that segment's parameter bracket. Returns false only when no segment gives a hit.
        /// </summary>
        public override bool evaluateTSect(double[] point, LineCurve Axis, out double t, out double[] res_point, double[] tangente)
        {
            double perpendicularDistance, d, y;
            double minDist = double.MaxValue;
            double localperpendicularDistance = Axis.distanceToPoint(point);
            double t2 = 0;
            double[] pnt_start;
            double[] dir = new double[3];
            int iMin = -1, I;

            t = 0;
            res_point = null;

            if (pl == null)
                InitEvaluatorCurve();

            //---abbiamo supposto la non concavita
            y = MELNOTORMath.Vec3Dot(MELNOTORMath.Vec3Sub(point, Axis.start), Axis.dir);
            for (I = 0; I < pl.num_p - 1; I++)
            {
                MELNOTORMath.Vec3Sub(pl.GetPoint(I + 1), pl.GetPoint(I), dir);
                MELNOTORMath.Vec3Unitize(dir);                                    
                //---proiettiamo il punto sul segmento 
                if (LineCurve.evaluateTSect(pl.GetPoint(I), pl.GetPoint(I + 1), dir, point, Axis, out t, out pnt_start, tangente))
                {
                    //---calcoliamo la distanza punto proiettato e asse di rotazione a partire da 
                    //   un quadrilatero immaginario.
                    //   In questo modo abbiamo minori errori
                    perpendicularDistance = Math.Abs(Axis.distanceToPoint(pnt_start) - localperpendicularDistance);                    
                    d = Math.Abs(MELNOTORMath.Vec3Dot(MELNOTORMath.Vec3Sub(pnt_start, Axis.start), Axis.dir) - y);
                    
                    // The mismatch is the squared radial gap plus the squared axial gap. Example:
                    // gaps of 0.03 and 0.04 give d = 0.0025. An exact hit (d = 0) ends the scan
                    // early.
                    d = perpendicularDistance * perpendicularDistance + d * d;
                    if (minDist > d)
                    {
                        minDist = d;
                        iMin = I;
                        t2 = t;
                        res_point = pnt_start;
                        if (d == 0)
                            break;
                    }
                }
            }
            if (minDist == double.MaxValue)
            {
                Macro.g_f_f(point);
                Macro.g_f_f(Axis);
                return false;
            }
            // t2 is the fraction along the chosen segment, turned here into a curve parameter
            // between that segment's end parameters.
            t = pl.t[iMin] + t2 * (pl.t[iMin + 1] - pl.t[iMin]);
            //--calcoliamo l'intersezione della curva 
            int count = 0;
            double tminore = pl.t[iMin];
            double tmaggiore = pl.t[iMin + 1];
            double[] point_minore = pl.GetPoint(iMin);
            double[] point_maggiore = pl.GetPoint(iMin + 1);
            // Runs up to 100 refinements. The result is reported as found even when the limit is
            // reached without meeting the 1e-8 test.
            while (count++ < 100)
            {                
                evaluateCurvePoint(t, res_point,  tangente);
                //---calcoliamo la distanza punto proiettato e asse di rotazione a partire da 
                //   un quadrilatero immaginario.
                //   In questo modo abbiamo minori errori
                perpendicularDistance = Math.Abs(Axis.distanceToPoint(res_point) - localperpendicularDistance);
                // The same mismatch measure as the scan, now taken at the evaluated curve point.
                d = MELNOTORMath.Vec3Dot(MELNOTORMath.Vec3Sub(res_point, Axis.start), Axis.dir) - y;

                d = perpendicularDistance * perpendicularDistance + d * d;

                //--Caso migliore possibile
                if (d < 0.00000001)
                    return true;

                // If the chord from the lower bracket point to the current curve point crosses the
                // target, the upper end moves to t and keeps the crossing point as its position.
                // Otherwise the chord from the current point to the upper point is used, and the
                // lower end moves to t. t2 from whichever chord was tried gives the next t.
                MELNOTORMath.Vec3Sub(res_point, point_minore, dir);
                MELNOTORMath.Vec3Unitize(dir);
                if (LineCurve.evaluateTSect(point_minore, res_point, dir, point, Axis, out t2, out pnt_start, tangente))
                {
                    point_maggiore = pnt_start;
                    tmaggiore = t;
                }
                else
                {                    
                    MELNOTORMath.Vec3Sub(point_maggiore, res_point, dir);
                    MELNOTORMath.Vec3Unitize(dir);
                    LineCurve.evaluateTSect(res_point, point_maggiore, dir, point, Axis, out t2, out pnt_start, tangente);
                
                    point_minore = pnt_start;
                    tminore = t;
                }
                t = tminore + t2 * (tmaggiore - tminore);
            }           

            return true;
        }
        /// <summary>
        /// With a projection direction, a LineCurve through point along projection_dir, built with
        /// the length argument 10000, is passed on, and the search targets the curve where it comes
        /// closest to that line. Without a direction the search targets point directly.
        /// </summary>
        public override double evaluateT(double[] point, double[] projection_dir, double[] res_point, double[] tangent)
        {
            if (projection_dir != null )            
            {
                LineCurve ll = new LineCurve(point, projection_dir, 10000);
                return this.evaluateT2(ll, point, projection_dir, res_point, tangent);
            }
            return this.evaluateT2(null, point, projection_dir, res_point, tangent);
        }
        /// <summary>
        /// Needs pl to exist and writes the curve point into the caller's res_point. Stage one
        /// picks the cached segment closest to the target, scanning from the last segment backwards
        /// and stopping at the first gap under 1e-4. Stage two narrows that segment's parameter
        /// bracket for up to 10 rounds.
        /// </summary>
        private unsafe double evaluateT2(LineCurve ll,double [] point, double[] projection_dir, double [] res_point , double [] tangent)
        {
           double[] dummy = new[] { 0.0, 0.0, 0.0 };
           double guess, d1, d2, dd;
           double minDist = double.MaxValue, dist;
           int count;
           int iMin=-1,I;                        
           double[] p1, p2;
           LineCurve pmin = null;
           double tprev, tsucc;

           if (ll != null)
           {
               LineCurve lineUsed = null;
               double[] startP = new double[3];
               double[] endP = new double[3];
               double[] dirCurve = new double[3];
               double[] normalDir = new double[3];
               
               // With a nonzero offset, the line is moved for each segment by offset along the
               // unit normal segment × projection_dir. The saved start and end are copied back
               // after each test so the shift does not build up.
               if (offset != 0)
               {
                   ll.end.CopyTo(endP,0);
                   ll.start.CopyTo(startP,0);
               }
               fixed (double* pts = pl.p, ddir = dirCurve)
               {
                   for (I = pl.num_p - 1; I > 0; I--)
                   {
                       if (offset != 0)
                       {
                           MELNOTORMath.Vec3Sub(pts + I*3, pts + (I - 1)*3, ddir);
                           MELNOTORMath.Vec3Cross(dirCurve, projection_dir, normalDir);
                           MELNOTORMath.Vec3Unitize(normalDir);

                           MELNOTORMath.Vec3SubScaled(ll.start, offset, normalDir, ll.start);
                           MELNOTORMath.Vec3SubScaled(ll.end, offset, normalDir, ll.end);
                           LineCurve p3d = Utility.dist3D_Segment_to_Segment(pts + I*3, pts + (I - 1)*3, ll);
                           startP.CopyTo(ll.start, 0);
                           endP.CopyTo(ll.end, 0);
                           lineUsed = p3d;
                       }
                       else
                       {
                           lineUsed = Utility.dist3D_Segment_to_Segment(pts + I*3, pts + (I - 1)*3, ll);                           
                       }
                       dist = lineUsed.Length;
                       if (dist < minDist)
                       {
                           pmin = lineUsed;
                           iMin = I;
                           minDist = dist;
                           if (minDist < 0.0001)
                               break;
                       }
                   }
               }
               // The end of the closest connecting segment returned by dist3D_Segment_to_Segment
               // becomes the target, replacing the caller's point.
               point = pmin.end;
           }

           else
           {
               for (I = pl.num_p - 1; I > 0; I--)
               {
                   dist = UtilityDistance.DistanceVertexToSegment(point, pl.GetPoint(I - 1), pl.GetPoint(I), dummy);
                   if (dist < minDist)
                   {
                       iMin = I;
                       minDist = dist;
                       if (minDist < 0.0001)
                           break;
                   }
               }
               // No segment scanned means the polyline has fewer than two vertices. The curve is
               // dumped and 0 is returned, with res_point untouched.
               if (iMin == -1)
               {
                   print();
                   return 0;
               }
           }
           p1 = pl.GetPoint(iMin-1);
           p2 = pl.GetPoint(iMin );
           guess = tprev = pl.t[iMin-1];
           tsucc = pl.t[iMin];
           
           // Each round interpolates by distance: dd = d1 / (d1 + d2). Example: d1 = 1 and d2 = 3
           // with bracket [0.4, 0.6] give dd = 0.25 and a guess of 0.45. The dot product with p2 -
           // p1 tells whether the target lies beyond the guess, and the matching end of the
           // bracket moves to it.
           for (count = 0; count++ < 10; )
           {
               d1 = MELNOTORMath.Vec3Distance(point, p1);
               d2 = MELNOTORMath.Vec3Distance(point, p2);
               //--then the point is projected on segment2
               //--We pick the figure  of perpendicular line (t=0)
               if (d2 > d1 && d1 < 0.001)
               {
                   // When the target lies within 0.001 of a bracket end, that polyline vertex is
                   // returned without evaluating the curve.
                   Array.Copy(p1, res_point, 3);
                   guess = tprev;
                   break;
               }
               if (d2 < 0.001)
               {
                   Array.Copy(p2, res_point, 3);
                   guess = tsucc;
                   break;
               }
               //--if not we apply the  denominator method
               dd = d1 / (d1+d2);
               guess = tprev + (tsucc -tprev) * dd;
               this.evaluateCurvePoint(guess, res_point, tangent);
               if (MELNOTORMath.Vec3DistanceNoSquare(point, res_point) < 0.00001)
                   break;
               if (MELNOTORMath.Vec3Dot( MELNOTORMath.Vec3Sub(point, res_point), MELNOTORMath.Vec3Sub(p2, p1)  ) > 0)
               {                    
                   p1 = (double[])res_point.Clone();
                   tprev = guess;               
               }
               else
               {                                  
                   p2 = (double[])res_point.Clone();
                   tsucc = guess;                                                             
               }
           }
           // Re-evaluates at the final guess so that tangent is filled even when the loop ended on
           // a bracket vertex, which copied a polyline point. res_point is then replaced by the
           // curve point as well.
           if (tangent!=null)
              this.evaluateCurvePoint(guess, res_point, tangent);
           return guess;
        }

        /// <summary>
        /// On periodic curves, values beyond ±2 snap to an end (2.5 becomes 1.0, -3 becomes 0.0),
        /// and the rest are wrapped by one period, so 1.3 becomes 0.3 and -0.4 becomes 0.6. Open
        /// curves are clamped to [0, 1].
        /// </summary>
        private void FixU (double u, out double up)
        {
            if (periodicCurve)
            {
                if (u > 2.0)
                    u = 1.0;
                else if (u < -2.0) 
                    u = 0.0;
   	            if (u > 1.0)				
	                u -= 1.0;
			
                if (u < 0.0)
                    u = 1.0 + u;
                up= u;
            }
            else 
                up = Math.Max(Math.Min(u, 1.0), 0.0);
            
        }

        /// <summary>
        /// Splits at t by blending a cloned pole array as if t were inserted order - 1 times.
        /// Returns the part before t when trimEnd is true and the part after it otherwise, built
        /// with init false so its knots keep the parent's values. Example with order 3, four poles,
        /// knots {0,0,0,0.5,1,1,1} and t = 0.25: the head gets knots {0,0,0,0.25,0.25,0.25} and 3
        /// poles; the tail gets {0.25,0.25,0.25,0.5,1,1,1} and 4 poles.
        /// </summary>
        public NurbsCurve TrimAt(double t, bool trimEnd)
        {
            int i, j, I = 0;
            int indexStart = 0;
            int indexEnd = 0;
            int ordmeno;
            double compte;
            double [] aknot= new double [knots.Length];
            double[,] Pp = null;
            ordmeno = order - 1;
            Pp = (double[,])P.Clone ();
            
            indexStart = ordmeno;
            // The span is the first index from order - 1 whose next knot exceeds t; the search
            // stops at knots.Length - order - 1 when t is at or past the end.
            for (; indexStart < knots.Length - order - 1; indexStart++)        
                if (knots[indexStart + 1] > t)
                    break;
                        
            // For the tail, indexStart becomes the tail's last pole index and indexEnd the first
            // parent pole it keeps; in the example, span 2 gives indexStart = 4 - 2 + 2 - 1 = 3
            // and indexEnd = 0. For the head, a t equal to the span's start knot steps the span
            // back by one.
            if (!trimEnd ) 
            {
                indexStart = (num_poles - indexStart + ordmeno - 1);
                indexEnd = (num_poles - indexStart - 1);
            }
            else if (indexStart > 0 && knots[indexStart] == t)
                indexStart--;
            
            
            if (trimEnd) 
            {
                for (i = 0; i < ordmeno; i++)
                {
                    for (j = indexStart; j >= indexStart - ordmeno + 1 + i; j--)
                    {
                        // Skipping equal knots avoids a zero denominator in the blend factor.
                        if (knots[j + ordmeno - i] != knots[j]) 
                        {
                            compte = (t - knots[j]) / (knots[j + ordmeno - i] - knots[j]);
                            for ( I = 0 ; I  < 4; I++)
                                Pp[j ,I ] = (1.0 - compte) * Pp[j - 1 ,I ] + compte * Pp[j ,I ];
                        }
                    }
                }
            }
            else
            {
                for (int i1 = 0 ; i1 < ordmeno; i1++)
                {
                    for (int i2 = indexEnd; i2 <= indexEnd + ordmeno - 1 - i1; i2++)
                    {
                        j = ordmeno + 1 + i2;
                        if (knots[j] != knots[j - ordmeno + i1 ]) 
                        {
                            compte = (t - knots[j]) / (knots[j - ordmeno + i1 ] - knots[j]);
                            for ( I = 0 ; I  < 4; I++)
                                Pp[i2,I] = (1.0 - compte) * Pp[i2 + 1, I] + compte * Pp[i2,I];
                        }
                    }
                }
            }

            // The head keeps the knots up to its span, followed by order copies of t. The tail
            // starts with order copies of t, followed by the parent knots from indexEnd + order
            // on.
            if (trimEnd) 
            {
                for (i = 0; i <= indexStart; i++)
                    aknot[i] = knots[i];

                for (i = indexStart + 1; i <= indexStart + order; i++)
                    aknot[i] = t;
            }
            else 
            {
                for (i = 0; i <  order; i++)
                    aknot[i] = t;                

                for (i = order; i <= indexStart + order; i++)
                    aknot[i] = knots[indexEnd + i];
            }

            // Cuts the scratch knot array to order + indexStart + 1 entries, which is the new pole
            // count plus the order.
            double[] Temp = new double[order + indexStart + 1];
            Array.Copy(aknot, Temp, order + indexStart + 1);
            aknot = Temp;                                 
            if (!trimEnd)
            {
                // The tail copies its rows starting at indexEnd. The head passes the whole cloned
                // array but reports indexStart + 1 poles, and evaluateCurvePoint reads only that
                // many rows.
                double[,] Pp2 = new double[indexStart + 1,4];
                for (I = 0; I <= indexStart; I++)
                for (int w = 0; w < 4; w++)
                        Pp2[I , w] = Pp[indexEnd + I, w];
                return new NurbsCurve(rationalStatus ? 1 : 0, offset, aknot, order, indexStart + 1, Pp2, false);
            }
            return new  NurbsCurve(rationalStatus ? 1 : 0,offset, aknot, order, indexStart + 1, Pp,false);
        }
        /// <summary>
        /// Inserts one knot in place by Boehm insertion. The span J containing t is found, and t
        /// goes in after knots[J]. Poles up to J - order + 1 are kept, the next order - 1 are
        /// blended from their neighbours, and the rest shift up by one. If t equals knots[J],
        /// nothing changes. Example: order 3, knots {0,0,0,0.5,1,1,1} and t = 0.25 give J = 2,
        /// blend factors 0.5 for pole 1 and 0.25 for pole 2, five poles, and knots
        /// {0,0,0,0.25,0.5,1,1,1}.
        /// </summary>
        public void InsertKnot(double t)
        {           
            int J, I;
            double denom;
            double[] temp = new double[knots.Length +1 ];
            double[,] PTemp = new double[num_poles+1,4];
            
            //---Find the span of this new knot
            for (J = order-1; J < knots.Length - order - 1; J++)        
                   if (knots[J + 1] > t)
                           break;
            
            if (knots[J] == t) 
                return;

            //--copy u-knots
            for (int K = 0; K <= J; K++) 
                temp[K]=knots[K]; 

            temp[J + 1] = t;
            for (int K = J+1 ; K < knots.Length; K++) 
                temp[K + 1]=knots[K]; 
            
            //---copy the unaltered P points

            int count = order-1 ;
            // Buffer.BlockCopy treats the pole array as one flat row-major run of doubles, so
            // whole rows of four are copied by byte count.
            Buffer.BlockCopy(P, 0, PTemp, 0 , sizeof (double) * 4 * ( J - count + 1));
            //---modify the P points
            for (int K = J - count+1; K <= J; K++) 
            {
                denom = (t - knots[K]) / (knots[K+count] - knots[K]);
                for (I=0; I<4; I++)
                      PTemp[K,I] = (1.0-denom) * P[K-1,I ] + 
                               denom * P[K,I];
            }
            
            //copy P points after the new P
            Buffer.BlockCopy(P, sizeof(double) * 4 * J, PTemp, sizeof(double) * 4 * (J + 1), sizeof(double) * 4 * (num_poles-J));
            num_poles++;
            P = PTemp;
            knots = temp;
        }
        
        /// <summary>
        /// Walks pl, adding the Vec3DistanceNoSquare value of each segment whose end parameter is
        /// below t. It then adds the segment containing t, scaled by the ratio of that segment's
        /// parameter width to t - t[i-1], and returns the square root of the total. Needs pl to
        /// exist.
        /// </summary>
        public override double LengthP ( double t)
        {            
                     
            double length = 0.0;
            
            unsafe
            {
                fixed (double *ptr = this.pl.p)
                {
                    double *pPrec = ptr;
                    for (int i = 1; i < this.pl.num_p; i++)
                    {
                        if (t > this.pl.t[i])
                            length += MELNOTORMath.Vec3DistanceNoSquare(pPrec, pPrec + 3);
                        else
                        {                            
                            length += MELNOTORMath.Vec3DistanceNoSquare(pPrec, pPrec + 3) * (this.pl.t[i] - this.pl.t[i - 1]) / (t - this.pl.t[i - 1]);
                            break;
                        }
                    }
                }
            }

            return Math.Sqrt(length);	                       
        }
        
        public override double distanceToPoint(double[] point)
        {
            return 0.0;
        }

        /// <summary>
        /// Logs the order and every knot, then appends the midpoint of each non-empty span in the
        /// valid range to the caller's list without clearing it first. Example: knots
        /// {0,0,0,0.5,1,1,1} with order 3 add 0.25 and 0.75.
        /// </summary>
        public void FindSpanMidVals(List<double> midvals) 
        {
            int i;
            Macro.g_f_f("Order " + this.order);
            for (int j = 0; j < this.knots.Length; j++)            
                Macro.g_f_f("K=" + this.knots[j]);            

            for (i = this.order-1; i < this.knots.Length-this.order; i++)
                if ( this.knots[i] != this.knots[i + 1] )
                    {
                        Macro.g_f_f("KK="+ this.knots[i] +"   "+this.knots[i+1]);
                        midvals.Add( (this.knots[i] + this.knots[i + 1] ) / 2.0);                      
                    }
            
        }
        /// <summary>
        /// Scaling columns 0 to 2 of a weighted row scales the Cartesian pole, because the weight
        /// is unchanged. The alreadyscaled flag makes every call after the first do nothing.
        /// </summary>
        public override void Scale(double scale)
        {
            if (alreadyscaled) return;
            alreadyscaled = true;
            for (int j = 0; j < num_poles; j++)
                for (int i = 0; i < 3; i++)
                    P[j, i] *= scale;
            if (pl != null)
                pl.Scale(scale);
        }

        internal override void TransformCurve(double[] Mat)
        {
            // The poles are weighted (x*w, y*w, z*w, w): they are moved as Cartesian points.
            double[] p = new double[3];
            // Dividing by w, transforming and multiplying back keeps each weight unchanged. pl, if
            // built, is transformed as well so the cache stays in step with the poles.
            for (int j = 0; j < num_poles; j++)
            {
                for (int i = 0; i < 3; i++)
                    p[i] = P[j, i] / P[j, 3];
                MELNOTORMath.TransformPoint(p, Mat, p);
                for (int i = 0; i < 3; i++)
                    P[j, i] = p[i] * P[j, 3];
            }
            if (pl != null)
                pl.Transform(Mat);
        }

        /// <summary>
        /// After the base cleanup the arrays are released, so any later evaluation finds P and
        /// knots null.
        /// </summary>
        internal override void Dispose()
        {
            this.Dispose2();
            this.P = null;
            this.knots = null;            
            if (pl != null) this.pl.Dispose();                  
        }
        /// <summary>
        /// Builds a clamped uniform knot vector: order zeros, then nump - order evenly spaced
        /// interior values i / (nump - order + 1), then order ones. Example: order 3 and nump 5
        /// give {0,0,0,1/3,2/3,1,1,1}. nump must be at least order, or the two end runs do not fit
        /// in the array.
        /// </summary>
        public static void GeneraKnot(int order, int nump, out double[] knot) 
        {
           int i, j;
           knot = new double[order+nump];
           j = 0;

           for (i = 0; i < order; i++)
               knot[j++] = 0.0;

           for (i = 1; i < nump-order+1; i++)
               knot[j++] = (double)i / (double)(nump-order+1);

           for (i = 0; i < order; i++)
               knot[j++] = 1.0;
        }

        /// <summary>
        /// Produces the same values as the out-parameter overload but returns the array directly.
        /// </summary>
        public static double[] GeneraKnot(int order, int nump)
        {
            int i, j;
            double[] knot = new double [order + nump];
            j = 0;

            for (i = 0; i < order; i++)
                knot[j++] = 0.0;

            for (i = 1; i < nump - order + 1; i++)
                knot[j++] = (double)i / (double)(nump - order + 1);

            for (i = 0; i < order; i++)
                knot[j++] = 1.0;
            return knot;
        }
    }
}
