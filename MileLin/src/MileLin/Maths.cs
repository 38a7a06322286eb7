/*
 * Maps between 3D points and (u,v) parameters on quadrilateral patches, and defines the abstract
 * base for curves read from a byte buffer. MELNOTORQuad2D builds a 3x3 matrix and its inverse from
 * three corners. A fourth corner, when given, sets the scala factors of a bilinear map. InitData
 * must run before evaluatePoint or evaluateUV. MELNOTORQuad splits four corners into two such
 * patches without a fourth corner, and sends each point to the closer triangle. MELNOTORCurve
 * numbers instances from a shared static counter, and LeggiCurva picks a subclass from a two-byte
 * tag.
 */
using System;
using System.Linq;
using System.IO;

namespace MileLin
{
    /// <summary>
    /// Patch with p1 at (0,0), p2 at (1,0) and p4 at (0,1); p3, through scala, lands at (1,1).
    /// Every point array is read at indices 0 to 2, so it needs at least three entries.
    /// </summary>
    public class MELNOTORQuad2D
    {
        internal double[] p1;
        internal double[] p2;
        internal double[] p3;
        internal double[] p4;
        internal bool MatIsGood = false;
        /// <summary>
        /// Bilinear factors: a point maps as if (u,v) were (u+u·v·scala[0], v+u·v·scala[1]). Both
        /// stay 0 when p3 is null, which makes the map affine.
        /// </summary>
        internal double[] scala = new double[2];
        /// <summary>
        /// Columns are p2-p1, p4-p1 and a filler column. The filler is not part of the surface; it
        /// only makes the matrix invertible.
        /// </summary>
        internal double[][] Mat = new double[3][];
        internal double[][] InvMat = new double[3][];
      
        public MELNOTORQuad2D() { }

        public MELNOTORQuad2D(double[] p1_, double[] p2_, double[] p3_, double[] p4_)
        {
            p1 = (double[])p1_.Clone();
            p2 = (double[])p2_.Clone();
            p3 = (double[])p3_.Clone();
            p4 = (double[])p4_.Clone();
        }
    
        /// <summary>
        /// The third argument becomes p4 and p3 stays null, so the patch is the flat triangle p1,
        /// p2, p4.
        /// </summary>
        public MELNOTORQuad2D(double[] p1_, double[] p2_, double[] p3_)
        {
            p1 = (double[])p1_.Clone();
            p2 = (double[])p2_.Clone();
            p4 = (double[])p3_.Clone();
            p3 = null;
        }


        public void InitData()
        {

        
            for (int h = 0; h < 3; h++)
            {
                Mat[h] = new double[3];
                InvMat[h] = new double[3];
            }

            // Tries up to 20 filler columns until the inverse is usable. For counter=-10 the
            // column is (9.88889, 8.88889, 7.88889).
            for (int counter = -10; counter < 10; counter++)
            { 
                for (int i = 0; i < 3; i++)
                {
                    Mat[i][0]=p2[i]-p1[i];
                    Mat[i][1]=p4[i]-p1[i];
                    Mat[i][2]=Math.Abs(counter+i+0.11111);
                }


                MELNOTORMath.InvertMatrix(Mat, 3, InvMat);

             

                // An inverse counts as usable only if InvMat[0][0] is finite and not NaN and none
                // of the three diagonal entries exceeds 100000 in size.
                if (!double.IsInfinity(InvMat[0][0]) && !double.IsNaN(InvMat[0][0]) && !(Math.Abs(InvMat[0][0]) > 100000.0) && !(Math.Abs(InvMat[1][1]) > 100000.0) && !(Math.Abs(InvMat[2][2]) > 100000.0))
                {
                    MatIsGood = true;
                    if (p3 != null)
                    {
                        double[] HHH = new double[3] { 0, 0, 1 };
                        // InvMat gives p3-p1 in the two edge directions plus the filler. The edge
                        // coordinates minus 1 are how far p3 is from a parallelogram corner.
                        MELNOTORMath.TransformPoint(InvMat, MELNOTORMath.Vec3Sub(p3, p1), 3, HHH);
                        scala[0] = HHH[0] - 1;
                        scala[1] = HHH[1] - 1;
                        // A zero scala[1] makes the loop try the next filler. If the loop runs
                        // out, MatIsGood can be true, keeping the values from the last accepted
                        // filler.
                        if (scala[1] != 0)
                            return;
                    }
                    else
                    {
                        scala[0] = 0;
                        scala[1] = 0;
                        return;
                    }
                }

               
            }

            
        }

        public void evaluatePoint(double u, double v, double[] point, double[] normal)
        {
            // The filler column, added through the 1, is taken off again with p1. For p1=(0,0,0),
            // p2=(1,0,0), p4=(0,1,0) and scala=(1,1), (1,1) gives (2,2,0).
            MELNOTORMath.TransformPoint(Mat, new double[3] { (u + u * v * scala[0]), (v + u * v * scala[1]), 1 }, 3, point);
            for (int h = 0; h < 3; h++)
                point[h] += (p1[h]-Mat[h][2]);
        }

        public void evaluateUV(double[] point, out double u, out double v)
        {
            double[] newPoint = new double[3] { 0, 0, 1 };
            double[] tempPoint = new double[3] { 0, 0, 1 };
            for (int i = 0; i < 3; i++)
            {
                // Adding the filler column back makes InvMat return u'=u+u·v·scala[0] and
                // v'=v+u·v·scala[1].
                newPoint[i] = point[i] - p1[i] + Mat[i][2];
            }
            MELNOTORMath.TransformPoint(InvMat, newPoint, 3, tempPoint);
            tempPoint[2] = 1;
            u = tempPoint[0];
            v = tempPoint[1];

            
            // Substituting v=v'/(1+u·scala[1]) into u' gives
            // scala[1]·u²+(1+v'·scala[0]-u'·scala[1])·u-u'=0.
            double a = scala[1];
            double b = 1.0 + tempPoint[1] * scala[0] - tempPoint[0] * scala[1];
            double c = -tempPoint[0];
 
            if (Math.Abs(a) > 0.000001)
            {
                // The loop runs once, so only the plus root is taken. With scala=(1,1), u'=v'=2:
                // a=1, b=1, c=-2, u=(-1+3)/2=1, v=2/2=1.
                for (int sign = 1; sign <= 1; sign += 2)
                {
                    u = (-b + sign * Math.Sqrt((double)(b * b - 4 * a * c))) / (2 * a);
                    v = ((double)tempPoint[1]) / (1 + u * scala[1]);
                }
                return;
            }
            else
            {
                // When the quadratic term is negligible, u is u' divided by (1+v'·scala[0]) and v is
                // still divided by the same factor.
                u = tempPoint[0] / (1 + tempPoint[1] * scala[0]);
                v = tempPoint[1] / (1 + u * scala[1]);
                return;
            }

            
        }
    }

    public class MELNOTORQuad
    {
        internal double[] p1;
        internal double[] p2;
        internal double[] p3;
        internal double[] p4;
        /// <summary>
        /// ppp holds the same arrays as p1..p4, and T1 and T2 receive those arrays, not copies.
        /// </summary>
        internal double[][] ppp;
        internal double[] scala = new double[3];
       /// <summary>
       /// These are made without p3, so InitData leaves their scala at 0 and each acts as an affine
       /// triangle.
       /// </summary>
       MELNOTORQuad2D T1 = new MELNOTORQuad2D();
       MELNOTORQuad2D T2 = new MELNOTORQuad2D();

        public MELNOTORQuad() { }

        public MELNOTORQuad(double[] p1_, double[] p2_, double[] p3_, double[] p4_)
        {
            p1 = (double[])p1_.Clone();
            p2 = (double[])p2_.Clone();
            p3 = (double[])p3_.Clone();
            p4 = (double[])p4_.Clone();
            ppp = new double[][] { p1, p2, p3, p4 };
        }


        public void InitData()
        {

            // T1 is built from corners 0, 1 and 3. T2 is built from corners 2, 3 and 1, opposite
            // T1, and the result of T2 is mirrored with 1-u and 1-v in evaluateUV.
            T1.p1 = ppp[0];
            T1.p2 = ppp[1];
            T1.p4 = ppp[3];

            T2.p1 = ppp[2];
            T2.p2 = ppp[3];
            T2.p4 = ppp[1];



            T1.InitData();
            T2.InitData();
            // Only when both triangles fail is T1 rebuilt on corners 0, 2 and 3. T2 stays
            // unusable.
            if (!T1.MatIsGood && !T2.MatIsGood)
            {
                T1.p1 = ppp[0];
                T1.p2 = ppp[2];
                T1.p4 = ppp[3];
                T1.InitData();
            }
            
        }
        internal void evaluateUV(double[] point, out double u, out double v)
        {
            double[] p1 = new double[3];
            double[] p2 = new double[3];
            double Dis1;
            double Dis2;

            if (T1.MatIsGood)
                Dis1 = UtilityDistance.ClosestPointToTriangle(ppp[0], ppp[1], ppp[3], point, p1);
            else
                Dis1 = double.MaxValue;
            
            if (T2.MatIsGood)
                Dis2 = UtilityDistance.ClosestPointToTriangle(ppp[2], ppp[3], ppp[1], point, p2);
            else
                Dis2 = double.MaxValue;
            
            // Ties go to T2, and so does the case where both distances are double.MaxValue.
            if (Dis1 < Dis2)
            {
                T1.evaluateUV(p1, out u, out v);
                return;
            }
            else
            {
                T2.evaluateUV(p2, out u, out v);
                // T2 has its origin at ppp[2], so its (0,0) becomes (1,1) for the whole quad.
                u = 1 - u;
                v = 1 - v;
                return;
            }


        }

        internal double DistanceTo(double[] point)
        {
            double[] closepoint = new double[3];
            double a;
            double b;
            a = UtilityDistance.ClosestPointToTriangle(ppp[0], ppp[1], ppp[3], point, closepoint);
            // closepoint is only scratch and is overwritten; only the two distances are used,
            // whether or not MatIsGood is set.
            b = UtilityDistance.ClosestPointToTriangle(ppp[2], ppp[3], ppp[1], point, closepoint);
            return Math.Min(a, b);
        }
    }

    public abstract class MELNOTORCurve
    {
        public int ID;

        internal static double angTol = 0.2;
        /// <summary>
        /// Copied from CONST once, when the class is first used.
        /// </summary>
        internal static double angTol2 = CONST.angTol2;

        internal static double distTol = 0.1;
        /// <summary>
        /// Kept as the square of distTol, for comparisons against squared distances.
        /// </summary>
        internal static double distTol2 = 0.1 * 0.1;


        public static int IDC = 0;

        internal bool LenEvaluated;
        public bool alreadyscaled;
        public int type;
        public bool periodicCurve;
        public bool fullyperiodicCurve;
        public double period;

        public abstract void evaluateCurvePoint(double t, double[] point, double[] tangente);

        public abstract double evaluateT(double[] point, double[] projection_dir, double[] res_point, double[] norm);

        public abstract bool evaluateTSect(double[] point, LineCurve Axis, out double t, out double[] res_point, double[] tangente);

        internal abstract void print();
        internal abstract string printInfo(double scale);

        public abstract double Length { get; }

        public abstract double LengthP(double t);

        public abstract double distanceToPoint(double[] point);

        public abstract void InitDataCurve();

        public abstract void InitEvaluatorCurve(double[] MinMaxT, ref Poliline LL);

        internal abstract void TransformCurve(double[] Mat);

        public abstract void Scale(double scale); //modifica la scala

        public MELNOTORCurve(int type_)
        {
            // IDC is shared by all curves, so each new curve takes the next number, starting at 0.
            ID = IDC++;
            type = type_;
            // Only type 6 is marked periodic here, with a period of one full turn in radians.
            if (type == 6)
            {
                periodicCurve = true;
                period = 2 * Math.PI;
            }
        }

        public abstract  void WriteData(System.IO.BinaryWriter w);




        public static MELNOTORCurve LeggiCurva(byte[] buffer, ref int indexer)
        {
            {

                // Reads a two-byte tag and moves the index past it. Tags 2, 6 and 9 pick the
                // subclass, which gets the index by ref. Any other tag returns null with the index
                // already advanced.
                ushort checkbyte = BitConverter.ToUInt16(buffer, indexer);
                indexer += 2;
                if (checkbyte == 2)
                {
                    return new LineCurve(buffer, ref indexer);
                }
                else if (checkbyte == 6)
                {
                    return new ConicCurve(buffer, ref indexer);

                }
                else if (checkbyte == 9)
                {
                    return new NurbsCurve(buffer, ref indexer);
                }
                else
                    return null;
            }
        }


        public static MELNOTORCurve LeggiCurva2D(byte[] buffer, ref int indexer)
        {
            {

                // Same tags and index handling as LeggiCurva, but each subclass is constructed
                // with its 2D flag set.
                ushort checkbyte = BitConverter.ToUInt16(buffer, indexer);
                indexer += 2;
                if (checkbyte == 2)
                {
                    return new LineCurve(buffer, ref indexer, true);
                }
                else if (checkbyte == 6)
                {
                    return new ConicCurve(buffer, ref indexer, true);

                }
                else if (checkbyte == 9)
                {
                    return new NurbsCurve(buffer, ref indexer, true);
                }
                else
                    return null;
            }
        }

        public abstract void WriteData2D(System.IO.BinaryWriter w);

        internal void Dispose2()
        {

        }

        internal abstract void Dispose();
    }












}
