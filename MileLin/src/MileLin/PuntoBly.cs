/*
 * Holds a point as a double array, stored as passed or built from three values.
 */
namespace MileLin
{
    public class PuntoBly
    {
        internal PuntoBly(double[] p_)
        {
            p = p_;
        }
        internal PuntoBly(double p1, double p2, double p3)
        {
            p = new double[3] { p1, p2, p3 };
        }
        public double[] p;
    }
}
