using System;

namespace JalvoVo
{
    public class Point2d
    {
        public double X_;
        public double Y_;
        public double X__;
        public double Y__;
        public double UntrasformedX_;
        public double UntrasformedY_;

        /// <summary>
        /// This is the primary constructor for Point2d.
        /// </summary>
        /// <param name="X_"></param>
        /// <param name="Y_"></param>
        public Point2d(double X_, double Y_)
        {
            // This constructor leaves UntrasformedX and UntrasformedY at 0.
            X = X_;
            Y = Y_;
        }

        /// <summary>
        /// This is an alternate constructor for Point2d. It takes as arguements the current and original locations of the point.
        /// </summary>
        /// <param name="X_">The current X location of the point.</param>
        /// <param name="Y_">The current Y location of the point.</param>
        /// <param name="OrX_">The original X location of the point.</param>
        /// <param name="OrY_">The original Y location of the point.</param>
        public Point2d(double X_, double Y_, double OrX_, double OrY_)
        {
            X = X_;
            Y = Y_;
            // Original coordinates keep six decimals only and take no part in equality.
            UntrasformedX = OrX_;
            UntrasformedY = OrY_;
        }

        /// <summary>
        /// The current X value of the point.
        /// </summary>
        public double X
        {
            get { return X_; }
            // X_ keeps six decimals and X__ keeps one decimal, which equality reads. Assign
            // through X rather than the fields so both stay in step. For example, 3.14159265
            // stores 3.141593 and 3.1.
            set { X_ = Math.Round(value, 6); X__ = Math.Round(value, 1); }
        }

        /// <summary>
        /// The current Y value of the point.
        /// </summary>
        public double Y
        {
            get { return Y_; }
            // As with X, Y__ holds the one-decimal value that equality compares.
            set { Y_ = Math.Round(value, 6); Y__ = Math.Round(value, 1); }
        }
        /// <summary>
        /// The original X value of the point.
        /// </summary>
        public double UntrasformedX
        {
            get { return UntrasformedX_; }
            set { UntrasformedX_ = Math.Round(value, 6); }
        }

        /// <summary>
        /// The original Y value of the point.
        /// </summary>
        public double UntrasformedY
        {
            get { return UntrasformedY_; }
            set { UntrasformedY_ = Math.Round(value, 6); }
        }

        /// <summary>
        /// Serves to circumvent all of the Math.Round annoyances.
        /// </summary>
        /// <param name="X_">The new X value.</param>
        /// <param name="Y_">The new Y value.</param>
        public void Set(double X_, double Y_)
        {
            // Going through the properties rounds both values and refreshes X__ and Y__.
            X = X_;
            Y = Y_;
        }

        /// <summary>
        /// Determines if the X and Y values of two points are equal. <br></br>
        /// X and Y are compared using their respective X__ and Y__ values to allow comparison of two points that were
        /// calculated using two different methods that have not yet been rounded to the limits of a double.
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static bool operator ==(Point2d a, Point2d b)
        {
            // Casting to object keeps this null test from calling this operator again. Two nulls
            // are equal, and one null against a point is not.
            if ((object)a == null || (object)b == null)
            {
                return (object)a == (object)b;
            }

            // Points match when both one-decimal values match. (1.04, 2.0) equals (1.0449, 2.02),
            // but 1.04 and 1.06 differ because they round to 1.0 and 1.1.
            return a.X__ == b.X__ && a.Y__ == b.Y__;
        }

        /// <summary>
        /// Determines if at least one of the X or Y values of two points are different. <br></br>
        /// X and Y are compared using their respective X__ and Y__ values to allow comparison of two points that were
        /// calculated using two different methods that have not yet been rounded to the limits of a double.
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static bool operator !=(Point2d a, Point2d b)
        {
            // Built on == so both operators follow the same null and one-decimal rules.
            return !(a == b);
        }

        /// <summary>
        /// Determines whether the other object is equal to this object. <br></br>
        /// X and Y are compared using their respective X__ and Y__ values to allow comparison of two points that were
        /// calculated using two different methods that have not yet been rounded to the limits of a double.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            Point2d p = obj as Point2d;

            // The object cast makes this a reference test rather than a call to the overloaded ==.
            if ((object)p == null)
            {
                return false;
            }

            return this.X__ == p.X__ && this.Y__ == p.Y__;
        }

        /// <summary>
        /// Determines whether the other object is equal to this object. <br></br>
        /// X and Y are compared using their respective X__ and Y__ values to allow comparison of two points that were
        /// calculated using two different methods that have not yet been rounded to the limits of a double.
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public bool Equals(Point2d p)
        {
            if ((object)p == null)
            {
                return false;
            }

            return this.X__ == p.X__ && this.Y__ == p.Y__;
        }

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        /// <returns>A hash built from the X__ and Y__ values that equality compares.</returns>
        public override int GetHashCode()
        {
            return unchecked((X__.GetHashCode() * 397) ^ Y__.GetHashCode());
        }
    }
}
