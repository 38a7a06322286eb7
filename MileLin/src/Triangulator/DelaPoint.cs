/*
 * A 2D point held in a two-element array; Equals2D treats points within 1e-8 on both axes as the
 * same point.
 */
using System;

namespace Triangulator
{
	public class DelaPoint
	{
        public double[] XY = new double[2];
        private double tol = 0.00000001;

		public DelaPoint(double x, double y) 
        {
            XY[0] = x;
            XY[1] = y;
		}

        public bool Equals2D(DelaPoint other)
        {
            return (Math.Abs(XY[0] - other.XY[0]) < tol) && (Math.Abs(XY[1] - other.XY[1]) < tol);
        }
	}
}
