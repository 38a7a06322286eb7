using System;
using NX2Bly3dLib2;

namespace MileLin
{
    /// <summary>
    /// Class for define the diferent value to stabilize the transformations between viewport and 3d data.
    /// </summary>
    public static class CONST
    {
        public const Int32 size = 8;

        public const Int32 sizex4 = size * 4;

        /// <summary>
        ///  Constant to set the Value for the Pi
        /// </summary>
        public const Double PI = Math.PI;

        /// <summary>
        ///  Constant to set the Value for the PI2
        /// </summary>
        public const Double PI2 = 2 * PI;

        /// <summary>
        ///  Constant to set the Value for the PI3
        /// </summary>
        public const Double PI3 = 3 * PI;

        /// <summary>
        ///  Constant to set the Value for the PIDiv2
        /// </summary>
        public const Double PIDiv2 = Math.PI / 2;

        /// <summary>
        ///  Constant to set the Value for the PI3Div2
        /// </summary>
        public const Double PI3Div2 = 3 * PIDiv2;

        /// <summary>
        /// Constant to change Degree unit measure to Radians unit measure
        /// </summary>
        public const Double Deg2Rad = PI / 180;

        /// <summary>
        /// Constant to change Radians unit measure to Degrees unit measure
        /// </summary>
        public const Double Rad2Deg = 180 / PI;

        //##############################################################################
        public static Double RadStep(Double R, Double Delta, Double MinAng)
        {
            // Above a radius of 10000 the step is fixed at 36 degrees (PI/5), whatever Delta and
            // MinAng are.
            if (R > 10000)
                return (Math.PI / 180 * 36);
            // Acos(1 - Delta/R) is the half angle whose chord sagitta equals Delta. Capping Delta
            // at R/2 keeps this at or below PI/3. Rounding up an integer count makes the step
            // divide PI evenly and stay at or below twice that angle. For example, R=10, Delta=0.1
            // and MinAng=1 give 0.1415, then 11.1, rounded up to 12, so the step is PI/12.
            return (Math.PI / Math.Ceiling(PIDiv2 / Math.Min(MinAng, Math.Acos(1 - Math.Min(Delta, R / 2) / R))));
        }

        //##############################################################################
        public const Boolean isDouble = true;

        //'###########################################################################
        //'  GeoTrypo
        public const Double angTol = 0.2; //' Tolleranza angolare in gradi
        //'###########################################################################
        //'  GeoCurvLib
        public const Double distTol = angTol / 2.0;
        /// <summary>
        /// distTol is 0.1, so this is 0.01.
        /// </summary>
        public const Double distTol2 = distTol * distTol;

        //######################################
        public static Int32[] m1 = new Int32[] { 2, 0, 1 };
        /// <summary>
        /// p1[i] = (i+1)%3 and m1[i] = (i+2)%3 give the cyclic next and previous of indices 0..2.
        /// </summary>
        public static Int32[] p1 = new Int32[] { 1, 2, 0 };


        public static Double angTol2 =
        Math.Pow((1 - Math.Cos(angTol / 2)) / (2 * Math.Sin(angTol / 2)), 2) * 2;
    }
}
