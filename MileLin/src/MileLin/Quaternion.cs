/*
 * Holds a rotation as a quaternion (x, y, z, w) and a separate translation (X, Y, Z), and converts
 * it to and from a 16-element matrix with the rotation in elements 0–2, 4–6 and 8–10 and the
 * translation in 12–14. The array constructor and Matrix3DSetUsingQuaternion3D are inverse
 * mappings for unit quaternions, so a matrix can be read, blended with the interpolating
 * constructor, and written back. Values built by the * operator, the conjugate and the axis-angle
 * constructor carry no translation, so their X, Y, Z stay zero.
 */
using System;

namespace MileLin
{
    public class Quaternion
    {
        /// <summary>
        /// Rotation components with w as the scalar part; the matrix, axis-angle and multiplication
        /// code assume unit length.
        /// </summary>
        internal double x;
        internal double y;
        internal double z;
        internal double w;
        /// <summary>
        /// Translation kept beside the rotation; only the array and interpolating constructors set
        /// it, otherwise it keeps its default of zero.
        /// </summary>
        internal double X;
        internal double Y;
        internal double Z;
        /// <summary>
        /// Threshold of about 0.1 on each fallback square root; a candidate at or below it, or NaN
        /// from a negative radicand, is rejected and the next axis is tried.
        /// </summary>
        private double QUATERNION_TRACE_ZERO_TOLERANCE = 0.10000000149011612;
        /// <summary>
        /// Sets only the rotation, leaving X, Y, Z at zero.
        /// </summary>
        internal Quaternion(double x_, double y_, double z_, double w_)
        {
            this.x = x_;
            this.y = y_;
            this.z = z_;
            this.w = w_;
        }

        /// <summary>
        /// Reads at least 15 elements: the translation from 12–14 and the rotation from the
        /// upper-left 3x3 block.
        /// </summary>
        public Quaternion(double[] matrix)
        {
            this.X = matrix[12];
            this.Y = matrix[13];
            this.Z = matrix[14];
            // The trace equals 4w² − 1 for a unit quaternion, so a positive trace means w is large
            // enough to divide by.
            double num = (matrix[0] + matrix[5]) + matrix[10];
            double num2;
            // Identity example: trace 3, sqrt(4) = 2, w = 1, scale 0.25, and every off-diagonal
            // difference is 0, so x = y = z = 0.
            if (num > 0.0)
            {
                num2 = Math.Sqrt(num + 1.0);
                this.w = num2 * 0.5;
                num2 = 0.5 / num2;
                // Element 9 minus element 6 is 4xw, and the scale 0.5 / (2w) turns it back into x.
                this.x = (matrix[9] - matrix[6]) * num2;
                this.y = (matrix[2] - matrix[8]) * num2;
                this.z = (matrix[4] - matrix[1]) * num2;
                return;
            }
            NsInterger nsInterger;
            if (matrix[0] > matrix[5])
            {
                if (matrix[10] > matrix[0])
                {
                    nsInterger = NsInterger.I;
                }
                else
                {
                    nsInterger = NsInterger.A;
                }
            }
            else if (matrix[10] > matrix[0])
            {
                nsInterger = NsInterger.I;
            }
            else
            {
                nsInterger = NsInterger.E;
            }
            NsInterger interger = nsInterger;
            switch (interger)
            {
                // Tries z, then x, then y; each branch derives the other three components from
                // sums and differences of mirrored off-diagonal elements.
                case NsInterger.I:
                    num2 = Math.Sqrt((matrix[10] - (matrix[0] + matrix[5])) + 1.0);
                    if (num2 > this.QUATERNION_TRACE_ZERO_TOLERANCE)
                    {
                        // Continuing the half-turn example: sqrt(1 + 2 + 1) = 2 gives z = 1, and
                        // w, x, y come out 0.
                        this.z = num2 * 0.5;
                        num2 = 0.5 / num2;
                        this.w = (matrix[4] - matrix[1]) * num2;
                        this.x = (matrix[8] + matrix[2]) * num2;
                        this.y = (matrix[9] + matrix[6]) * num2;
                        return;
                    }
                    num2 = Math.Sqrt((matrix[0] - (matrix[5] + matrix[10])) + 1.0);
                    if (num2 > this.QUATERNION_TRACE_ZERO_TOLERANCE)
                    {
                        this.x = num2 * 0.5;
                        num2 = 0.5 / num2;
                        this.w = (matrix[9] - matrix[6]) * num2;
                        this.y = (matrix[1] + matrix[4]) * num2;
                        this.z = (matrix[2] + matrix[8]) * num2;
                        return;
                    }
                    num2 = Math.Sqrt((matrix[5] - (matrix[10] + matrix[0])) + 1.0);
                    if (num2 > this.QUATERNION_TRACE_ZERO_TOLERANCE)
                    {
                        this.y = num2 * 0.5;
                        num2 = 0.5 / num2;
                        this.w = (matrix[2] - matrix[8]) * num2;
                        this.z = (matrix[6] + matrix[9]) * num2;
                        this.x = (matrix[4] + matrix[1]) * num2;
                    }
                    // If no candidate passes the tolerance, the rotation fields remain zero.
                    return;
                // Tries x, then z, then y.
                case NsInterger.A:
                    num2 = Math.Sqrt((matrix[0] - (matrix[5] + matrix[10])) + 1.0);
                    if (num2 > this.QUATERNION_TRACE_ZERO_TOLERANCE)
                    {
                        this.x = num2 * 0.5;
                        num2 = 0.5 / num2;
                        this.w = (matrix[9] - matrix[6]) * num2;
                        this.y = (matrix[1] + matrix[4]) * num2;
                        this.z = (matrix[2] + matrix[8]) * num2;
                        return;
                    }
                    num2 = Math.Sqrt((matrix[10] - (matrix[0] + matrix[5])) + 1.0);
                    if (num2 > this.QUATERNION_TRACE_ZERO_TOLERANCE)
                    {
                        this.z = num2 * 0.5;
                        num2 = 0.5 / num2;
                        this.w = (matrix[4] - matrix[1]) * num2;
                        this.x = (matrix[8] + matrix[2]) * num2;
                        this.y = (matrix[9] + matrix[6]) * num2;
                        return;
                    }
                    num2 = Math.Sqrt((matrix[5] - (matrix[10] + matrix[0])) + 1.0);
                    if (num2 > this.QUATERNION_TRACE_ZERO_TOLERANCE)
                    {
                        this.y = num2 * 0.5;
                        num2 = 0.5 / num2;
                        this.w = (matrix[2] - matrix[8]) * num2;
                        this.z = (matrix[6] + matrix[9]) * num2;
                        this.x = (matrix[4] + matrix[1]) * num2;
                        return;
                    }
                    return;
                // Tries y, then z, then x.
                case NsInterger.E:
                    num2 = Math.Sqrt((matrix[5] - (matrix[10] + matrix[0])) + 1.0);
                    if (num2 > this.QUATERNION_TRACE_ZERO_TOLERANCE)
                    {
                        this.y = num2 * 0.5;
                        num2 = 0.5 / num2;
                        this.w = (matrix[2] - matrix[8]) * num2;
                        this.z = (matrix[6] + matrix[9]) * num2;
                        this.x = (matrix[4] + matrix[1]) * num2;
                        return;
                    }
                    num2 = Math.Sqrt((matrix[10] - (matrix[0] + matrix[5])) + 1.0);
                    if (num2 > this.QUATERNION_TRACE_ZERO_TOLERANCE)
                    {
                        this.z = num2 * 0.5;
                        num2 = 0.5 / num2;
                        this.w = (matrix[4] - matrix[1]) * num2;
                        this.x = (matrix[8] + matrix[2]) * num2;
                        this.y = (matrix[9] + matrix[6]) * num2;
                        return;
                    }
                    num2 = Math.Sqrt((matrix[0] - (matrix[5] + matrix[10])) + 1.0);
                    if (num2 > this.QUATERNION_TRACE_ZERO_TOLERANCE)
                    {
                        this.x = num2 * 0.5;
                        num2 = 0.5 / num2;
                        this.w = (matrix[9] - matrix[6]) * num2;
                        this.y = (matrix[1] + matrix[4]) * num2;
                        this.z = (matrix[2] + matrix[8]) * num2;
                        return;
                    }
                    return;
            }
        }

        /// <summary>
        /// Spherical interpolation of the rotations with progress in [0, 1], plus linear
        /// interpolation of the translations.
        /// </summary>
        internal Quaternion(Quaternion start, Quaternion finish, double progress)
        {
            double num2;
            double num3;
            // The 4D dot product is the cosine of the angle between the two quaternions.
            double num = ((start.x * finish.x) + (start.y * finish.y)) + (start.z * finish.z) + (start.w * finish.w);
            // Falls back to plain linear weights when the rotations are within about 0.01 of
            // parallel, where sin θ nears zero.
            if ((1.0 - Math.Abs(num)) > 0.009999999776482582)
            {
                // Example: identity and a half turn about z give dot 0 and θ = π/2; at progress
                // 0.5 both weights are sin(π/4) ≈ 0.707, giving (0, 0, 0.707, 0.707), a quarter
                // turn about z.
                double num4 = Math.Acos(Math.Abs(num));
                double num5 = 1.0 / Math.Sin(num4);
                num2 = Math.Sin(num4 * (1.0 - progress)) * num5;
                num3 = Math.Sin(num4 * progress) * num5;
                // A negative dot flips the start weight so the blend takes the shorter arc; q and
                // −q are the same rotation.
                if (num < 0.0)
                {
                    num2 = -num2;
                }
            }
            else
            {
                num2 = 1.0 - progress;
                num3 = progress;
            }
            this.x = (start.x * num2) + (finish.x * num3);
            this.y = (start.y * num2) + (finish.y * num3);
            this.z = (start.z * num2) + (finish.z * num3);
            this.w = (start.w * num2) + (finish.w * num3);
            this.X = (start.X * (1.0 - progress)) + (finish.X * progress);
            this.Y = (start.Y * (1.0 - progress)) + (finish.Y * progress);
            this.Z = (start.Z * (1.0 - progress)) + (finish.Z * progress);
            // Linear weights and rounding leave the result off unit length, so it is rescaled; the
            // translation is not touched.
            this.Quaternion3DNormalize();
        }

        /// <summary>
        /// The angle is in radians and halved because a unit quaternion stores sin and cos of half
        /// the rotation angle.
        /// </summary>
        internal Quaternion(double[] v, double angle)
        {
            angle *= 0.5;
            // The axis is passed through Vec3Unitize before its components are scaled.
            MELNOTORMath.Vec3Unitize(v);
            double num = Math.Sin(angle);
            this.x = v[0] * num;
            this.y = v[1] * num;
            this.z = v[2] * num;
            this.w = Math.Cos(angle);
        }
        /// <summary>
        /// Because of the operand order in *, this rotation is applied first and the axis rotation
        /// second. The product has zero translation, so Mat receives zeros in 12–14, and this
        /// instance is unchanged.
        /// </summary>
        public void RotateAroundAxis(double[] v, double angle, double[] Mat)
        {
            (this * new Quaternion(v, angle)).Matrix3DSetUsingQuaternion3D(Mat);
        }

        /// <summary>
        /// Inverts the axis-angle form for a unit quaternion, giving an angle in [0, 2π]. With no
        /// rotation, x = y = z = 0 and the axis becomes NaN; a w rounded slightly above 1 makes
        /// Acos return NaN.
        /// </summary>
        internal void getAxisAngle(double[] axis, out double angle)
        {
            double num = Math.Sqrt(((this.x * this.x) + (this.y * this.y)) + (this.z * this.z));
            axis[0] = this.x / num;
            axis[1] = this.y / num;
            axis[2] = this.z / num;
            angle = Math.Acos(this.w) * 2.0;
        }

        /// <summary>
        /// A zero-length quaternion yields NaN in every component.
        /// </summary>
        internal void Quaternion3DNormalize()
        {
            double num = Math.Sqrt((((this.x * this.x) + (this.y * this.y)) + (this.z * this.z)) + (this.w * this.w));
            this.x /= num;
            this.y /= num;
            this.z /= num;
            this.w /= num;
        }

        /// <summary>
        /// For a unit quaternion this is the inverse rotation; the translation is not copied.
        /// </summary>
        private Quaternion getConjugate()
        {
            return new Quaternion(-this.x, -this.y, -this.z, this.w);
        }

        /// <summary>
        /// Expands to the Hamilton product rq2·rq, with the operands swapped, so a * b applies a's
        /// rotation before b's. The result has no translation.
        /// </summary>
        public static Quaternion operator *(Quaternion rq, Quaternion rq2)
        {
            double rX = ((rq2.w * rq.x) + (rq2.x * rq.w)) + (rq2.y * rq.z) - (rq2.z * rq.y);
            double rY = ((rq2.w * rq.y) + (rq2.y * rq.w)) + (rq2.z * rq.x) - (rq2.x * rq.z);
            double rZ = ((rq2.w * rq.z) + (rq2.z * rq.w)) + (rq2.x * rq.y) - (rq2.y * rq.x);
            double rW = (((rq2.w * rq.w) - (rq2.x * rq.x)) - (rq2.y * rq.y)) - (rq2.z * rq.z);
            return new Quaternion(rX, rY, rZ, rW);
        }

        /// <summary>
        /// Writes all 16 elements of matrix. The rotation block is correct only for a unit
        /// quaternion, elements 3, 7 and 11 are zeroed and 15 is set to 1.
        /// </summary>
        internal void Matrix3DSetUsingQuaternion3D(double[] matrix)
        {
            matrix[0] = (double)(1.0 - 2.0 * ((this.y * this.y) + (this.z * this.z)));
            matrix[1] = (double)((2.0 * this.x) * this.y - (2.0 * this.z) * this.w);
            matrix[2] = (double)((2.0 * this.x) * this.z + (2.0 * this.y) * this.w);
            matrix[3] = 0.0;
            matrix[4] = (double)((2.0 * this.x) * this.y + (2.0 * this.z) * this.w);
            matrix[5] = (double)(1.0 - 2.0 * ((this.x * this.x) + (this.z * this.z)));
            matrix[6] = (double)((2.0 * this.y) * this.z - (2.0 * this.x) * this.w);
            matrix[7] = 0.0;
            matrix[8] = (double)((2.0 * this.x) * this.z - (2.0 * this.y) * this.w);
            matrix[9] = (double)((2.0 * this.y) * this.z + (2.0 * this.x) * this.w);
            matrix[10] = (double)(1.0 - 2.0 * ((this.x * this.x) + (this.y * this.y)));
            matrix[11] = 0.0;
            // The translation goes to 12–14, the same slots the array constructor reads.
            matrix[12] = this.X;
            matrix[13] = this.Y;
            matrix[14] = this.Z;
            matrix[15] = 1.0;
        }

        /// <summary>
        /// Selects which fallback order the array constructor uses, as set from the diagonal
        /// comparisons.
        /// </summary>
        private enum NsInterger
        {
            A,
            E,
            I
        }
    }
}
