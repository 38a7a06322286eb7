/*
 * Evaluates points, and optionally unit normals, on a B-spline or rational B-spline surface. After
 * construction, InitData must run before any evaluation. evaluatePoint wraps periodic parameters,
 * clamps low values to the first knot, calls dbasis once per direction, and hands the basis values
 * to evaluatePointPostDbasis. That method sums only the control points whose basis can be nonzero,
 * divides by the weight sum, and, when a normal is requested, builds the normal from the u and v
 * tangents, flips it if foro is set and shifts the point by offset along it.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using System.Drawing.Imaging;



using OpenTK;
using OpenTK.Graphics.OpenGL;



namespace MileLin
{
    public class NurbsSurfD
    {

        /// <summary>
        /// When true, every computed normal is negated.
        /// </summary>
        public bool foro;

        public int numpU;
        public int numpV;
        public int orderU;
        public int orderV;
        public double offset;
        public bool offsetSurface;
        public int uPeriodicity;
        public int vPeriodicity;

        /// <summary>
        /// Zero marks a non-rational surface, so the weight sum is replaced by 1 before the
        /// division.
        /// </summary>
        public int rationalStatus;

        /// <summary>
        /// k[0] holds the U knots and k[1] the V knots; each should have numpU+orderU or
        /// numpV+orderV entries, because dbasis writes knots.Length values into basis arrays of
        /// that size.
        /// </summary>
        public double[][] k = new double[2][];

        /// <summary>
        /// One row per control point, indexed a + numpU*b, with columns x, y, z, w; the x, y, z
        /// columns are divided by the weight sum after summing, so for rational surfaces they are
        /// expected already multiplied by their weight.
        /// </summary>
        public double[,] P;

        internal int nplusc_;
        internal int mplusc_;


        public NurbsSurfD(int rationalStatus_, double offset_, int uPeriodicity_, int vPeriodicity_, double[] k_u_, int order_u_, int nump_u_, double[] k_v_, int order_v_, int nump_v_, double[,] P_)
        {
            uPeriodicity = uPeriodicity_;
            vPeriodicity = vPeriodicity_;
            offset = offset_;

            rationalStatus = rationalStatus_;
            // Any nonzero offset turns on offset evaluation.
            offsetSurface = offset == 0 ? false : true;

            orderU = order_u_;
            orderV = order_v_;

            k[0] = k_u_;
            k[1] = k_v_;
            
            numpU = nump_u_;
            numpV = nump_v_;

            P = P_;
        }

        /// <summary>
        /// Without this call both sizes stay zero, so evaluatePoint would allocate empty basis
        /// arrays and dbasis would index past them.
        /// </summary>
        public void InitData()
        {
            nplusc_ = numpU + orderU;
            mplusc_ = numpV + orderV;
        }


    /// <summary>
    /// q receives x, y, z; passing a null n skips all derivative work, the normal and the offset.
    /// </summary>
    public void evaluatePoint(double u, double v, double[] q, double[] n)
    {
        // single point evaluation

        double[] nbasis = new double[nplusc_];
        double[] mbasis = new double[mplusc_];
        double[] d1nbasis;
        double[] d1mbasis;
        // dbasis computes derivatives only when its derivative array is non-null.
        if (n != null)
        {
            d1nbasis = new double[nplusc_];
            d1mbasis = new double[mplusc_];
        }
        else
        {
            d1nbasis = null;
            d1mbasis = null;
        }
        // Periodic wrap; for example, with knots 0..7 (nplusc_ 8) and orderU 4, the limit is
        // k[5]=5 and the shift target is k[2]=2, so u=5.5 becomes 5.5-5+2=2.5.
        if (uPeriodicity == 1 && u > k[0][nplusc_ - 1 - orderU / 2]) /*se periodica u*/
        {
            u = u - k[0][nplusc_ - 1 - orderU / 2] + k[0][orderU / 2]; //di quanto si sono spostati i valori del knots all'uno? si sposta anche l'u di quium per fare un giro completo
        }
        if (vPeriodicity == 1 && v > k[1][mplusc_ - 1 - orderV / 2]) /*se periodica v*/
        {
            v = v - k[1][mplusc_ - 1 - orderV / 2] + k[1][orderV / 2]; //di quanto si sono spostati i valori del knots all'uno? si sposta anche l'v di quium per fare un giro completo
        }
        // Clamping keeps dbasis from searching below the first span; values past the last knot are
        // handled by the end case in dbasis.
        if (u < k[0][0])
        {
            u = k[0][0];
        }
        if (v < k[1][0])
        {
            v = k[1][0];
        }

        // k1 and k2 are the span indices that bound the control-point loops.
        int k1 = dbasis(orderU, u, k[0], nbasis, d1nbasis);
        int k2 = dbasis(orderV, v, k[1], mbasis, d1mbasis);

        evaluatePointPostDbasis(k1, k2, nbasis, mbasis, d1nbasis, d1mbasis, q, n);
    }


        /// <summary>
        /// Works on a window of orderU+1 by orderV+1 control points ending one past each span index
        /// and clamped to the grid; for example, k1=5 with orderU=4 gives columns 1 up to min(6,
        /// numpU). Outside that window every basis product is zero.
        /// </summary>
        internal unsafe void evaluatePointPostDbasis(int k1, int k2, double[] nbasis, double[] mbasis, double[] d1nbasis, double[] d1mbasis, double[] q, double[] n)
        {
            int a, b, c, d, L, M;
            double r;
            double sub;
            double B_uW = 0.0;
            double B_vW = 0.0;
            double xSum = 0.0, ySum = 0.0, zSum = 0.0, wSum = 0.0;
            double tmp_u = 0.0;
            double tmp_v = 0.0;
            double A_uX = 0.0, A_vX = 0.0; /* for normals */
            double A_uY = 0.0, A_vY = 0.0;

            r = 1.0;

            c = Math.Max(k1 - orderU, 0);
            L = Math.Min(c + orderU + 1, numpU);
            d = Math.Max(k2 - orderV, 0);
            M = Math.Min(d + orderV + 1, numpV);
            // Pins P so that each 4-double row can be walked with a pointer; the rows of a
            // rectangular array are contiguous, so row r starts at basePtr + r*4.
            fixed (double* basePtr = &P[0,0])
            {
                double* pointer = basePtr;
                for (b = d; b < M; b++)
                {
                    for (a = c; a < L; a++)
                    { 
                        pointer = basePtr + ( a + numpU * b ) * 4;

                        // This control point's weight; dividing by it turns the stored coordinates
                        // into Cartesian ones for the tangent sums.
                        r = P[a + numpU * b, 3];

                        sub = nbasis[a] * mbasis[b];

                        xSum += (*pointer) * (sub); //xPoint
                        if (n != null)
                        {
                            // Derivative basis products: tmp_u, A_uX and A_uY collect the x, y and
                            // z of the u tangent, and the _v sums collect the v tangent. Despite
                            // their names, A_uX and A_vX hold y, and A_uY and A_vY hold z.
                            B_uW = d1nbasis[a] * mbasis[b];
                            B_vW = nbasis[a] * d1mbasis[b];
                            tmp_u += (*pointer) / r * (B_uW);
                            tmp_v += (*pointer) / r * (B_vW);
                        }
                        pointer++;

                        ySum += (*pointer) * (sub); //yPoint
                        if (n != null)
                        {
                            A_uX += (* pointer) / r * (B_uW);
                            A_vX += (*pointer) / r * (B_vW);
                        }
                        pointer++;

                        zSum += (*pointer) * (sub); //zPoint
                        if (n != null)
                        {
                            A_uY += (*pointer) / r * (B_uW);
                            A_vY += (*pointer) / r * (B_vW);
                        }
                        pointer++;

                        wSum += sub * *pointer; // weight

                        pointer++;
                    }
                }
            }

            // Non-rational surfaces skip the weight division, since their w column need not sum to
            // 1.
            if (rationalStatus == 0)
            {
                wSum = 1.0;
            }

            q[0] = xSum / wSum;
            q[1] = ySum / wSum;
            q[2] = zSum / wSum;
            
            // These are the tangents in u and v; their cross product gives the normal direction.
            double[] d1uknot = new double[3] { tmp_u, A_uX, A_uY };
            double[] d1vknot = new double[3] { tmp_v, A_vX, A_vY };

            if (n != null)
            {
                // The normal is unitized before the offset, so the point moves exactly offset
                // units.
                MELNOTORMath.Vec3Cross(d1uknot, d1vknot, n);
                MELNOTORMath.Vec3Unitize(n);
                if (foro)
                {
                    MELNOTORMath.Negate(n, n);
                }
                // The offset is applied only inside this block, because it needs the normal.
                if (offsetSurface)
                {
                    for (int i1 = 0; i1 < 3; i1++)
                    {
                        q[i1] += n[i1] * offset;
                    }
                }
            }

        nbasis = null;
        mbasis = null;
        d1nbasis = null;
        d1mbasis = null;
}

        /// <summary>
        /// Applies the Cox-de Boor recursion in place: it starts from the order-1 value nn[k]=1
        /// and, for each order j, rewrites entries max(k-j+1,0)..k from left to right. Each entry
        /// reads its right neighbour before that neighbour is overwritten. nn and a non-null dd1
        /// must have at least knots.Length entries.
        /// </summary>
        public static unsafe int dbasis(int order, double t, double[] knots, double[] nn, double[] dd1)
        {/* returns the knot span index k with knots[k] <= t < knots[k + 1] and evaluates the basis functions */
            int i, j;
            int nknots = knots.Length;
            bool calculate1derivative = dd1 == null ? false : true;

            for (i = 0; i < nknots; i++)
            {
                nn[i] = 0.0;
                if (calculate1derivative)
                {
                    dd1[i] = 0.0;
                }
            }
            // With repeated knots, the first span with knots[i] <= t < knots[i+1] is the non-empty
            // one.
            int k = 0;
            for (i = 0; i < nknots - 1; i++)
            {
                if (t >= knots[i] && t < knots[i + 1])
                {
                    k = i;
                    break;
                }
            }
            // At the end of the range, the search finds no span, so the last span with a full set
            // of nonzero functions is used; for example, knots 0,0,0,0,1,1,1,1 with order 4 and
            // t=1 give k=8-4-1=3.
            if (t >= knots[nknots - 1] - 5e-06)
            {
                k = nknots - order - 1;
            }

            nn[k] = 1.0;

            // When dd1 is null, pd1 is a null pointer, and every use of it sits behind
            // calculate1derivative.
            fixed (double* pn_storage = &nn[0], pknots = &knots[0], pd1 = dd1)
            {
                double* pn = null;
                double* pd = null;

                double* pd1_curr = null;
                double* pd1_next = null;

                for (j = 2; j <= order; j++)
                {
                    // This is the leftmost index that can be nonzero at order j, clamped to 0.
                    i = Math.Max(k - j + 1, 0);
                    pn = pn_storage + i;
                    pd = pn + 1;
                    double* pk1 = pknots + i + j;/*punta a KNOTS*/
                    double* pk = pknots + i;/*punta a KNOTS*/
                                     
                    *pn = (*pk1 - t) * (*pd) / (*pk1 - *(pk + 1));

                    // The first entry has only a right-hand term, because the entry to its left
                    // was zero at the previous order; the derivative adds its second term only
                    // when the next derivative is nonzero.
                    if (calculate1derivative)
                    {
                        pd1_curr = pd1 + i;
                        pd1_next = pd1_curr + 1;

                        *pd1_curr = -*pd / (*pk1 - *(pk + 1));

                        if (*pd1_next != 0)
                        {
                            *pd1_curr = *pd1_curr + (*pk1 - t) * *pd1_next / (*pk1 - *(pk + 1));
                        }
                    }

                    i++;

                    for (; i < k; i++)
                    {
                        pn = pn + 1;
                        pd = pd + 1;
                        pk1 = pk1 + 1;
                        pk = pk + 1;
                        
                        // Each middle entry updates the derivative before *pn, because the
                        // derivative formula needs the lower-order value still stored in *pn.
                        if (calculate1derivative)
                        {
                            pd1_curr = pd1_curr + 1;
                            pd1_next = pd1_next + 1;

                            //sub 1derivative
                            *pd1_curr = ((t - *pk) * *pd1_curr + *pn) / (*(pk1 - 1) - *pk) +
                                (-*pd + (*pk1 - t) * *pd1_next) / (*pk1 - *(pk + 1));
                        }

                        *pn = (t - *pk) * *pn / (*(pk1 - 1) - *pk) + (*pk1 - t) * *pd / (*pk1 - *(pk + 1));
                    }
                    
                    


                    pn = pn + 1;
                    pk1 = pk1 + 1;
                    pk = pk + 1;
                    // The last entry, at index k, has only a left-hand term; its derivative is
                    // again taken before *pn is overwritten.
                    if (calculate1derivative)
                    {
                        pd1_curr = pd1_curr + 1;

                        *pd1_curr = (*pn + (t - *pk) * *pd1_curr) / (*(pk1 - 1) - *pk);
                    }


                    *pn = (t - *pk) * *pn / (*(pk1 - 1) - *pk);
                }
            }

            return k;
        }     

    /// <summary>
    /// Releases the knot and control arrays; any evaluation after this call fails.
    /// </summary>
    public void Dispose()
        {
            k[0] = null;
            k[1] = null;
            P = null;            
        }     

    }
}
