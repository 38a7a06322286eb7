/*
 * Axis-aligned box helpers and a bounding-volume tree over one face's triangles. Boxes are
 * six-element arrays holding the minimum x, y, z followed by the maximum x, y, z. UtilityBox tests
 * overlap, containment and point inclusion on such boxes, measures gaps between boxes and bounds a
 * box moved by a 4x4 matrix. AABB bounds a FacciaBlyR, through EvalRotatedBox when it carries a
 * matrix. It then copies the face's vertices into one shared array, transforming them when there
 * is a matrix, and halves its box along the longest axis until the pieces are small or sparse.
 * Each non-empty leaf keeps the triangles that hit its box and goes into a list the constructor
 * returns.
 */
using System;
using System.Collections.Generic;
using NX2Bly3dLib2;

namespace MileLin
{
    public static class UtilityBox
    {
        /// <summary>
        /// Returns true only when box strictly encloses, on all six sides, the box that
        /// MELNOTORMath.EvalRotatedBox writes into faceBox2 from faceBox's centre, half lengths and
        /// Mat2; touching a side counts as not enclosed.
        /// </summary>
        public static bool isRotBoxRotated(double[] Mat2, double[] faceBox, double[] box)
        {

            double[] MatR2 = Mat2;
            double[] midPoint = new double[] { (faceBox[0] + faceBox[3]) / 2, (faceBox[1] + faceBox[4]) / 2, (faceBox[2] + faceBox[5]) / 2 };
            double[] HalfLens = new double[] { ((faceBox[3] - faceBox[0])) / 2, ((faceBox[4] - faceBox[1])) / 2, ((faceBox[5] - faceBox[2])) / 2 };
            double[] faceBox2 = null;
            MELNOTORMath.EvalRotatedBox(MatR2, midPoint, HalfLens,ref faceBox2);
            if (box[0] < faceBox2[0] && box[1] < faceBox2[1] && box[2] < faceBox2[2] && box[3] > faceBox2[3] && box[4] > faceBox2[4] && box[5] > faceBox2[5])
                return true;
            return false;
        }
        /// <summary>
        /// Squared gap between two boxes given as centre and half lengths. On each axis the gap is
        /// the centre distance minus both half lengths, and an axis where they overlap adds
        /// nothing. Example: centres 0 and 10 on x with half lengths 2 and 3, overlapping on y and
        /// z, give a gap of 5 and a result of 25. Overlapping boxes give 0.
        /// </summary>
        static public double BoxToAlignedBoxDistanceNoSqrt(double[] midpt1, double[] halflens1, double[] midpt2, double[] halflens2)
        {
            double[] spread_vec = MELNOTORMath.Vec3Sub(midpt2, midpt1);
            for (int i = 0; i < 3; i++)
            {
                spread_vec[i] = Math.Abs(spread_vec[i]) - (halflens1[i] + halflens2[i]);
            }
            double x_spread = spread_vec[0] <= 0 ? 0 : spread_vec[0] * spread_vec[0];
            double y_spread = spread_vec[1] <= 0 ? 0 : spread_vec[1] * spread_vec[1];
            double z_spread = spread_vec[2] <= 0 ? 0 : spread_vec[2] * spread_vec[2];
            return (x_spread + y_spread + z_spread);
        }
        static public double BoxToAlignedBoxDistance(double[] midpt1, double[] halflens1, double[] midpt2, double[] halflens2)
        {
            return Math.Sqrt(BoxToAlignedBoxDistanceNoSqrt(midpt1, halflens1, midpt2, halflens2));
        }

        /// <summary>
        /// True when all eight corners of box2 lie strictly inside box1 grown by Margin on every
        /// side.
        /// </summary>
        static public bool Box1Contains2(double[] box1, double[] box2, double Margin)
        {
            double[][] points;
            BoxTo8Points(box2, out points);
            for (int i = 0; i < 8; i++)
            {
                if (!IntersectionVertexBox(box1, points[i], Margin)) return false; }
            return true;
        }

        /// <summary>
        /// Boxes that only touch count as separate when Margin is 0, because each test uses &lt;=
        /// or &gt;=; a positive Margin grows box2 in every direction.
        /// </summary>
        static public bool IntersectionBoxBox(double[] box1, double[] box2,double Margin)
        {
            //Intersezione
            if (box1[3] <= box2[0] - Margin ||
                box1[4] <= box2[1] - Margin ||
                box1[5] <= box2[2] - Margin ||
                box1[0] >= box2[3] + Margin ||
                box1[1] >= box2[4] + Margin ||
                box1[2] >= box2[5] + Margin)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the x-y rectangle shared by both boxes into Area2D as min x, min y, max x, max y,
        /// even when it returns false, so Area2D needs at least four entries. Rectangles meeting at
        /// an edge return true with zero width, and the z range is not compared.
        /// </summary>
        static public bool OverlapBoxBox(double[] box1, double[] box2, double Margin, double[] Area2D)
        {
            Area2D[0] = Math.Max(box1[0], box2[0]);
            Area2D[1] = Math.Max(box1[1], box2[1]);
            Area2D[2] = Math.Min(box1[3], box2[3]);
            Area2D[3] = Math.Min(box1[4], box2[4]);

            if(Area2D[2]< Area2D[0] || Area2D[3] < Area2D[1])
                return false;

            return true;
        }
        static public bool IntersectionVertexFaceBox(FacciaBly Faccia, double[] Vertice, double Margin)
        {
            // Strict point-in-box test against the face's faceBox grown by Margin; a point exactly
            // on the grown border counts as outside.
            return Vertice[0] > Faccia.faceBox[0] - Margin && Vertice[0] < Faccia.faceBox[3] + Margin && Vertice[1] > Faccia.faceBox[1] - Margin && Vertice[1] < Faccia.faceBox[4] + Margin && Vertice[2] > Faccia.faceBox[2] - Margin && Vertice[2] < Faccia.faceBox[5] + Margin;
        }
        static public bool IntersectionVertexBox(double[] box, double[] Vertice, double Margin)
        {
            return Vertice[0] > box[0] - Margin && Vertice[0] < box[3] + Margin && Vertice[1] > box[1] - Margin && Vertice[1] < box[4] + Margin && Vertice[2] > box[2] - Margin && Vertice[2] < box[5] + Margin;
        }
        static public void BoxTo8Points(double[] box, out double[][] point)
        {
            // These are full extents, not halves, so a corner offset of 0 or 1 picks either the
            // minimum or the maximum on that axis.
            double[] halfLens = new double[] { box[3] - box[0], box[4] - box[1], box[5] - box[2] };

            // Reading j, k and w at the same position gives the x, y and z choice for one of the
            // eight corners.
            double[] j =  { 0, 1, 1, 0, 0, 1, 1, 0 };
            double[] k =  { 0, 0, 1, 1, 0, 0, 1, 1 };
            double[] w =  { 0, 0, 0, 0, 1, 1, 1, 1 };
            point = new double[8][];
            for (int p = 0; p < 8; p++)
            {
                point[p] = new double[3] { box[0] + j[p] * halfLens[0], box[1] + k[p] * halfLens[1], box[2] + w[p] * halfLens[2] };
            }
        }
        public static void ExtractBoxInfo(double[] box, out double[] midPoint, out double[] HalfLens)
        {
            // center of hitbox
            midPoint = new double[] { (box[3] + box[0]) / 2, (box[4] + box[1]) / 2, (box[5] + box[2]) / 2 };
            // radii of hitbox (halflens... haha)
            HalfLens = new double[] { (box[3] - box[0]) / 2, (box[4] - box[1]) / 2, (box[5] - box[2]) / 2 };
        }
        public static double[] EvalRotatedBox(double[] MatR2, double[] midPoint, double[] HalfLens)
        {
            double[] newBox = new double[]{
              double.MaxValue, double.MaxValue, double.MaxValue,
              double.MinValue, double.MinValue, double.MinValue
           };
            double[] tmp = new double[3];
            // The centre is moved by a 16-entry matrix whose translation sits at 12 to 14 and
            // whose coefficients for output axis i are at i, i+4 and i+8.
            tmp[0] = midPoint[0] * MatR2[0] + midPoint[1] * MatR2[4] + midPoint[2] * MatR2[8] + MatR2[12];
            tmp[1] = midPoint[0] * MatR2[1] + midPoint[1] * MatR2[5] + midPoint[2] * MatR2[9] + MatR2[13];
            tmp[2] = midPoint[0] * MatR2[2] + midPoint[1] * MatR2[6] + midPoint[2] * MatR2[10] + MatR2[14];
      
            double rout;
            for (int i = 0; i < 3; i++)
            {
                // The half width on axis i is the sum of each half length times the absolute
                // matrix coefficient, which bounds every corner of the moved box. Example: entries
                // 0 and 5 zero, entry 1 equal to 1, entry 4 equal to -1, entry 10 equal to 1, and
                // half lengths 4, 1, 1 give an x radius of 1 and a y radius of 4.
                rout = Math.Abs(HalfLens[0] * MatR2[i]) + Math.Abs(HalfLens[1] * MatR2[i + 4]) + Math.Abs(HalfLens[2] * MatR2[i + 8]);

                newBox[i] = tmp[i] - rout;
                newBox[i + 3] = tmp[i] + rout;
            }
            tmp = null;
            return newBox;
        }

    }
    public class AABB
    {
        /// <summary>
        /// Leaf threshold on half the longest side, in the same units as the box.
        /// </summary>
        private const float M = 50;
        /// <summary>
        /// Triangle corner indices, three per triangle, counted from the face's first vertex in v2.
        /// </summary>
        internal ushort[] tot;
        private AABB[] figli;
        private float[] box;
        /// <summary>
        /// Set only on leaves, as the centre and half lengths of the leaf box.
        /// </summary>
        internal double[] midPointAB, halfLensAB;
        /// <summary>
        /// Vertex coordinates as x, y, z per vertex; every node of one tree holds the same array.
        /// </summary>
        internal float[] v2;
        /// <summary>
        /// aabbA receives every non-empty leaf in the order the recursion added them; if the root
        /// is already small or sparse, it is the only entry.
        /// </summary>
        internal AABB(FacciaBlyR FR, out AABB[] aabbA)
        {
            box = new float[6];
            if (FR.CR != null)
            {
                double[] ArhsTemp = UtilityBox.EvalRotatedBox(FR.CR.Mat, FR.midPoint, FR.HalfLens);
                for (int i = 0; i < 6; i++)
                    box[i] = (float)ArhsTemp[i];
            }
            else
            {
                for (int i = 0; i < 3; ++i)
                {
                    box[i] = (float)(FR.midPoint[i] - FR.HalfLens[i]);
                    box[i + 3] = (float)(FR.midPoint[i] + FR.HalfLens[i]);
                }
            }
            List<AABB> aabblist = new List<AABB>();
            ComponiAlbero(FR, box, aabblist);
            aabbA = aabblist.ToArray();
        }
        /// <summary>
        /// Child node that keeps from trivals the triangles UtilityDistance.isectboxtri2 accepts
        /// against the eight corners of box_, then subdivides further.
        /// </summary>
        private AABB(float[] v2_, float[] box_, ushort[] trivals, List<AABB> aabb)
        {
            v2 = v2_;
            unsafe
            {
                float*[] p = new float*[3];
                int tovals = 0;
                box = box_;
                float[][] v8 = new float[8][] { 
                       new float[]{box[3],box[4],box[5]},new float[]{box[3],box[4],box[2]}, new float[]{box[3],box[1],box[5]},      new float[]{box[3],box[1],box[2]},
                       new float[]{box[0],box[4],box[5]},new float[]{box[0],box[4],box[2]},new float[] { box[0],box[1],box[5]} ,new float[]{ box[0],box[1],box[2]} };
                tot = new ushort[trivals.Length];
                fixed (ushort* trivals2 = trivals)
                fixed (float* v2_2 = v2)
                {
                    ushort* trivals10 = trivals2;
                    // Triangles are walked from last to first, so the kept ones end up in reverse
                    // order; tot starts as long as trivals and is trimmed afterwards.
                    for (int i = trivals.Length / 3 - 1; i >= 0; i--)
                    {
                        // Each index is scaled by 3 to point at that vertex's x in v2.
                        p[0] = v2_2 + *trivals10++ * 3;
                        p[1] = v2_2 + *trivals10++ * 3;
                        p[2] = v2_2 + *trivals10++ * 3;
                        if (UtilityDistance.isectboxtri2(v8, p))
                        {
                            // Reads back the three indices just consumed.
                            tot[tovals++] = *(trivals10 - 3);
                            tot[tovals++] = *(trivals10 - 2);
                            tot[tovals++] = *(trivals10 - 1);
                        }
                    }
                }
                Array.Resize(ref tot, tovals);
                suddividi(aabb);
            }
        }
        private void ComponiAlbero(FacciaBlyR FR, float[] box, List<AABB> aabb)
        {

            // v2 has to be allocated here, before trasformaVertici pins and fills it.
            v2 = new float[FR.F.num_vertex * 3];
            tot = new ushort[FR.F.num_trix3];
            Array.Copy(FR.F.C.indicitriangolo, FR.F.start_trix3, tot, 0, FR.F.num_trix3);
            // Subtracting delta turns indices into the shared vertex array into indices within
            // this face's block, matching v2's layout. Example: a start_vertexx3 of 300 gives a
            // delta of 100, so index 105 becomes 5.
            ushort delta = (ushort)(FR.F.start_vertexx3 / 3);
            for (int i = tot.Length - 1; i >= 0; i--)
                tot[i] = (ushort)(tot[i] - delta);
            trasformaVertici(FR);
            suddividi(aabb);
        }
        private void suddividi(List<AABB> aabb)
        {
            float[] c = new float[3];
            for (int i = 0; i < 3; i++) c[i] = box[3 + i] - box[i];
            // Longest axis, with ties going to x, then y.
            int wAx = (c[0] >= c[1] && c[0] >= c[2]) ? 0 : ((c[1] >= c[2]) ? 1 : 2);
            // Stops when half the longest side is at most 50 or fewer than 30 indices (under ten
            // triangles) remain. Example: a box 300 long is halved to 150, then to 75, where the
            // half is 37.5, so it becomes a leaf.
            if (c[wAx] / 2 <= M || tot.Length<30)
            {
                // Empty leaves are dropped and never reach the list.
                if (tot.Length == 0)
                    return;
                midPointAB = new double[3];
                halfLensAB = new double[3];
                for (int i = 0; i < 3; i++)
                {
                    midPointAB[i] = (box[i] + box[3 + i]) / 2;
                    halfLensAB[i] = (box[3 + i] - box[i]) / 2;
                }
                aabb.Add(this);
            }
            else
            {
                figli = new AABB[2];
                float[] b1 = (float[])box.Clone();
                float[] b2 = (float[])box.Clone();
                // b1 is the upper half and b2 the lower half along the longest axis; a triangle
                // accepted by both boxes is kept in both children.
                b1[wAx] += c[wAx] / 2;
                b2[3 + wAx] -= c[wAx] / 2;
                figli[0] = new AABB(v2, b1, tot, aabb);
                figli[1] = new AABB(v2, b2, tot, aabb);
            }
        }
        private void trasformaVertici(FacciaBlyR FR)
        {
            unsafe
            {
                // Pins the face's slice of the shared vertex array, starting at start_vertexx3.
                fixed (float* vertici = &FR.F.C.vertici[FR.F.start_vertexx3])
                fixed (float* output = v2)
                {
                    int nv = FR.F.num_vertex * 3;
                    if (FR.CR != null)
                    {
                        // Each vertex goes through MELNOTORMath.TransformPoint with FR.CR.Mat, the
                        // same matrix that bounded the root box in the constructor.
                        for (int i = 0; i < nv; i += 3)
                            MELNOTORMath.TransformPoint(vertici + i, FR.CR.Mat, output + i);
                    }
                    else
                    {
                        for (int i = 0; i < nv; i++)
                            output[i] = vertici[i];
                    }
                }
            }
        }
    }

}
