using System;
using MileLin.Annotations;

namespace MileLin
{
    internal partial class Miberex
    {
        /// <summary>
        /// Places a dimension label: along the note's offset direction (perpendicular to the line
        /// on screen), on both sides, from distp/distm outwards, the first spot whose label box and
        /// dimension line are free in the depth buffer is taken and marked used; the next labels
        /// start further out.
        /// </summary>
        private bool CercaPuntoQ(Notes N, double[] screenpos, int[] imgsize, double[] picpixel, double[] pp, ref bool skip)
        {
            return Cerca((BTQuotes)N, screenpos, imgsize, picpixel, pp, ref distp, ref distm);
        }

        /// <summary>
        /// As CercaPuntoQ for diameter notes, along their forced direction, from distD outwards.
        /// </summary>
        private bool CercaPuntoD(Notes N, double[] screenpos, int[] imgsize, double[] picpixel, double[] pp, ref bool skip)
        {
            double dp = distD, dm = distD;
            return Cerca((BTQuotes)N, screenpos, imgsize, picpixel, pp, ref dp, ref dm);
        }

        private unsafe bool Cerca(BTQuotes Q, double[] screenpos, int[] imgsize, double[] picpixel, double[] pp, ref double dplus, ref double dminus)
        {
            if (depth == null || depth.Length < R.Width * R.Height)
                return false;
            double[] s1 = new double[3], s2 = new double[3], so = new double[3];
            R.Map3DToRenderPanel(Q.L.start, s1);
            R.Map3DToRenderPanel(Q.L.end, s2);
            double[] l = { s2[0] - s1[0], s2[1] - s1[1] };
            double Hlen = Math.Sqrt(l[0] * l[0] + l[1] * l[1]) / 2;
            if (Hlen == 0)
                return false;
            l[0] /= 2 * Hlen;
            l[1] /= 2 * Hlen;
            // Screen direction of the offset: the forced one, or across the line.
            double[] dir = { -l[1], l[0] };
            if (Q.secondDirForced != null)
            {
                R.Map3DToRenderPanel(MELNOTORMath.Vec3Sub(Q.midPoint, MELNOTORMath.Vec3Scale(Q.secondDirForced, -1)), so);
                R.Map3DToRenderPanel(Q.midPoint, s1);
                double m = Math.Sqrt((so[0] - s1[0]) * (so[0] - s1[0]) + (so[1] - s1[1]) * (so[1] - s1[1]));
                if (m > 0)
                    dir = new double[] { (so[0] - s1[0]) / m, (so[1] - s1[1]) / m };
            }
            int[] box = { imgsize[0] / 2 + 1, imgsize[1] / 2 + 1 };
            double limit = R.Width + R.Height;
            fixed (float* f = depth)
            {
                for (double d = 0; dplus + d < limit || dminus + d < limit; d += 2)
                    for (int side = 1; side >= -1; side -= 2)
                    {
                        double off = side * ((side > 0 ? dplus : dminus) + d);
                        int xs2 = (int)(screenpos[0] + dir[0] * off), ys2 = (int)(screenpos[1] + dir[1] * off);
                        if (xs2 - box[0] < 0 || xs2 + box[0] > R.Width || ys2 - box[1] < 0 || ys2 + box[1] > R.Height)
                            continue;
                        if (!CheckPoint(xs2, ys2, box, Hlen, l, f))
                            continue;
                        CompilePoint(Q, xs2, ys2, screenpos[2], box, Hlen, picpixel, pp, l, f);
                        if (side > 0)
                            dplus += d + box[1];
                        else
                            dminus += d + box[1];
                        return true;
                    }
            }
            return false;
        }
    }
}
