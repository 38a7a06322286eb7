/*
 * Maps points between 3D space and (u, v) parameters on a four-corner patch built from cloned
 * corners p1..p4. InitData turns the corners into a 4×4 frame matrix, its inverse, and a per-axis
 * bend term in scala. evaluatePoint and evaluateUV then map between the two spaces using that
 * state, so InitData has to run first. The parameterless constructor leaves the corners null, and
 * InitData then cannot be used.
 */
using System;

namespace MileLin {
   public class MELNOTORQuadMM {
      internal float[] p1;
      internal float[] p2;
      internal float[] p3;
      internal float[] p4;
      internal float[][] ppp;
      /// <summary>
      /// Local coordinates of p3 minus one on each axis; all zero when p3 maps to exactly (1, 1, 1)
      /// in the frame.
      /// </summary>
      internal float[] scala = new float[3];
      /// <summary>
      /// Rows are the p1→p2 edge, the p1→p4 edge, their cross product and p1 with its z set to 1;
      /// InvMat is its inverse.
      /// </summary>
      internal float[][] Mat = new float[4][];
      internal float[][] InvMat = new float[4][];

      public MELNOTORQuadMM() {

      }

      public MELNOTORQuadMM( float[] p1_, float[] p2_, float[] p3_, float[] p4_ ) {
         this.p1 = (float[]) p1_.Clone();
         this.p2 = (float[]) p2_.Clone();
         this.p3 = (float[]) p3_.Clone();
         this.p4 = (float[]) p4_.Clone();
         this.ppp = new float[4][];
         this.ppp[0] = this.p1;
         this.ppp[1] = this.p2;
         this.ppp[2] = this.p3;
         this.ppp[3] = this.p4;
      }
      public void InitData() {
         this.Mat[0] = MELNOTORMath.Vec3Sub( p2, p1 );
         this.Mat[1] = MELNOTORMath.Vec3Sub(p4, p1);
         // Resize pads the three-component differences with a trailing zero so every row is four
         // wide before inversion.
         Array.Resize( ref Mat[0], 4 );
         Array.Resize( ref Mat[1], 4 );
         Mat[2] = new float[4];
         MELNOTORMath.Vec3Cross( Mat[0], Mat[1], Mat[2] );
         Mat[3] = (float[]) p1.Clone();
         Mat[3][2] = 1f;
         for ( int i = 0; i < 4; i++ )
            InvMat[i] = new float[4];
         MELNOTORMath.InvertMatrix( Mat, 4, InvMat );
         float[] p5;
         // p3 is pushed through the inverse with w = 1 to find how far the fourth corner sits from
         // where a flat frame would put it.
         MELNOTORMath.TransformPoint( InvMat, new float[] { p3[0], p3[1], p3[2], 1f }, 4, p5 = new float[3] );
         this.scala[0] = p5[0] - 1f;
         this.scala[1] = p5[1] - 1f;
         this.scala[2] = p5[2] - 1f;
      }
      public float DistanceTo(float[] P, out bool inside, out float U, out float V) {
         U = 0;
         V = 0;
         inside = true;
         return 0;
      }
      // P = Mat*(u+uv(k-1), v+uv(k-1), 1);
      // evaluate P with respect to u, v and k
      public void evaluatePoint( float u, float v, float k, float[] point, float[] normal ) {
         // Bends the plain (u, v) by u·v·scala, so with scala zero this is a straight affine map
         // of the frame.
         MELNOTORMath.TransformPoint( Mat, new float[] { u + u * v * scala[0], v + u * v * scala[1], 1 }, 3, point );
      }

      public void evaluateUV( float[] point, out float u, out float v ) {
         float[] pointUVW = new float[3]{0, 0, 1};
         MELNOTORMath.TransformPoint(InvMat, point, 3, pointUVW);
         pointUVW[2] = 1f;
         u = pointUVW[0];
         v = pointUVW[1];
         float A = scala[1];
         // Solving x = u + uv·s0 and y = v + uv·s1 for u gives A·u² + B·u + C = 0 with these
         // coefficients.
         float B = 1 + pointUVW[1] * scala[0] - pointUVW[0] * scala[1];
         float C = -pointUVW[0];
         if ( A != 0 ) {
            // Only the "+" root is tried; v then comes back from y = v(1 + u·s1).
            for ( int sq = 1; sq <= 1; sq++ ) {
               u = ( -B + sq * MELNOTORMath.Sqrt( B * B - 4 * A * C ) ) / ( 2 * A );

               v = pointUVW[1] / ( 1 + u * scala[1] );

               if ( u >= 0 && u <= 1 && v >= 0 && v <= 1  ){ 
                   break; }
            }
         }
         else{
            // With scala[1] zero the equation is linear; for example, with all scala zero, B = 1
            // and u, v are just the local x, y.
            u = pointUVW[0] / B;
            v = pointUVW[1] / ( 1 + u * scala[1] );
         }
      }
   }
}
