/*
 * Defines a tessellation quad that adds the u and v parameter range it spans on the surface, plus
 * a dist value that callers set and use for sorting.
 */
using System.Windows.Forms;
using OpenTK;
using OpenTK.Graphics.OpenGL;




namespace MileLin
{
    public class MELNOTORQuad2 : MELNOTORQuad
    {
        public double loweru, upperu, lowerv, upperv, dist;
        public MELNOTORQuad2(double[] p1_, double[] p2_, double[] p3_, double[] p4_, double loweru_, double upperu_, double lowerv_, double upperv_) : base(p1_, p2_, p3_, p4_)
        {
            loweru = loweru_;
            upperu = upperu_;
            lowerv = lowerv_;
            upperv = upperv_;
        }
    }

}
