/*
 * Holds four cloned corners and offers a distance test plus several ways to turn a point into (U,
 * V). DistanceTo calls evaluateUV and branches on whether U and V fall in [0, 1]. The distance
 * branches and evaluateUVOls read the uppercase corners, O, center, ZAxis, the edge vectors and
 * lineParallelism rather than p1..p4. InitData leaves all of these as they are.
 */
using System;
using System.Linq;

namespace MileLin
{
    public class MELNOTORQuadOld
    {
        internal float[] p1;
        internal float[] p2;
        internal float[] p3;
        internal float[] p4;
        
        private float[] P1;
        private float[] P2;
        private float[] P3;
        private float[] P4;

        private float[] O;
        private float[] center;

        private float[] ZAxis = new float[3];
        private float[] V32 = new float[3];
        private float[] V41 = new float[3];

        // True if this line is parallel with respect to the other line
        // (x-Axis - y-axis)
        private bool[] lineParallelism = new bool[2];


        internal MELNOTORQuadOld() { }

        internal MELNOTORQuadOld(float[] p1_, float[] p2_, float[] p3_, float[] p4_)
        {
            this.p1 = (float[])p1_.Clone();
            this.p2 = (float[])p2_.Clone();
            this.p3 = (float[])p3_.Clone();
            this.p4 = (float[])p4_.Clone();
        }

        public void InitData()
        {
            
        }

        public float DistanceTo(float[] P, out bool inside, out float U, out float V)
        {
            evaluateUV(P, out U, out V);
            if (U >= 0 && U <= 1 && V >= 0 && V <= 1)
            {
                inside = true;
                // Inside the unit square, the result is the absolute projection of P − center onto
                // ZAxis, which is a plane distance when ZAxis has unit length.
                return Math.Abs(MELNOTORMath.Vec3Dot(MELNOTORMath.Vec3Sub(P, center), ZAxis));
            }
            else
            {
                inside = false;
                // Outside, the result falls back to the smallest straight distance to any of the
                // four uppercase corners.
                return Math.Min(Math.Min(Math.Min(MELNOTORMath.Vec3Distance(P, P1), MELNOTORMath.Vec3Distance(P, P2)),
                    MELNOTORMath.Vec3Distance(P, P3)), MELNOTORMath.Vec3Distance(P, P4));
            }

        }

        public void evaluateUV( float[] P, out float U, out float V ) {
            U=0;
            V=0;
            // Bilinear blend with P[0], P[1] as weights; after two passes U holds the blended x
            // and V the blended y, e.g. P = (0, 0) gives p1[0], p1[1].
            for ( int i = 0; i < 2; i++ ){
            U = V;
            V = p1[i]*(1-P[0])*(1-P[1])+p2[i]*P[0]*(1-P[1])+p3[i]*P[0]*P[1]+p4[i]*P[1]*(1-P[0]);
            }
        }

       /// <summary>
       /// In the case this quad show 2 parallel lines, we need to compute the value of u and v.
       /// </summary>
       public void evaluateUVOls( float[] P, out float U, out float V ) {
          float[] norm = new float[3];
          U = V = 0;
          // With edges P1P2 and P3P4 parallel, V is P's distance from P1P2 over the strip width,
          // made negative when P lies farther from P3P4 than both.
          if ( lineParallelism[0] ) {
             float A = Utility.DistanceVertexToLine( P, P1, P2, norm );
             float C = Utility.DistanceVertexToLine( P, P3, P4, norm );
             float B = Utility.DistanceVertexToLine( P1, P3, P4, norm );
             V = Math.Abs( A / B );
             if ( C > B && C > A ) {
                V = V * -1;
             }
          }
          // The same ratio is taken across P1P4 and P2P3 for U, and this branch takes absolute
          // values of the distances first.
          if ( lineParallelism[1] ) {
             float A = Math.Abs( Utility.DistanceVertexToLine( P, P1, P4, norm ) );
             float C = Math.Abs( Utility.DistanceVertexToLine( P, P2, P3, norm ) );
             float B = Math.Abs( Utility.DistanceVertexToLine( P1, P2, P3, norm ) );
             U = Math.Abs( A / B );
             if ( C > B && C > A ) {
                U = U * -1;
             }
          }

          // Only when both pairs are parallel do the ratios above survive; otherwise U and V are
          // recomputed below.
          if ( lineParallelism[0] && lineParallelism[1] ) {
             return;
          }

          // The midpoints of the shortest segments between line O→P and the edge lines through P1
          // (along V41) and P3 (along V32) give where that line crosses each side.
          float[] midP13 = MELNOTORMath.shortesLinebetween( new LineCurve( O, P ), new LineCurve( P1, V41, 1 ) ).MidPoint();
          float[] midP24 = MELNOTORMath.shortesLinebetween( new LineCurve( O, P ), new LineCurve( P3, V32, 1 ) ).MidPoint();

          // U is P's position between the two crossings; V is how far the first crossing sits
          // along P1→P4 relative to that edge's length.
          U = MELNOTORMath.Vec3Distance( P, midP13 ) / MELNOTORMath.Vec3Distance( midP24, midP13 );
          V = MELNOTORMath.Vec3Distance( midP13, P1 ) / MELNOTORMath.Vec3Distance( P4, P1 );
        }
    }
}
