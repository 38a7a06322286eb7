/*
 * Supplies static vector, matrix and geometry routines for 2D and 3D points held in double or
 * float arrays, with pointer overloads that read three consecutive values (8 bytes apart for
 * double, 4 for float). Transform matrices are 16-element arrays whose 3x3 part keeps column j at
 * indices 4j..4j+2 and whose translation sits at 12..14. TransformPoint, TransformVector,
 * ObjectMatrix, MatrixFromPointAndDir, RotateAroundAxis, invertMatrix and MultMat all use that
 * layout, so their results can be fed into each other. The only shared state is a set of private
 * static tolerance and constant fields that the methods read. Output-parameter overloads expect
 * arrays the caller has already allocated, with at least 3 or 16 elements as the method needs.
 */
using System;
namespace MileLin
{
	/// <summary>
	/// Many operations come both as a version that returns a new array and as one that writes into
	/// a caller's array, each in double and float form; whether the output may be the same array as
	/// an input differs from method to method.
	/// </summary>
	public static class MELNOTORMath
	{
		/// <summary>
		/// Each of these copies a member of the IDENTITY enum as an int constant, so code that
		/// keeps a geometry kind as an int can compare against it without a cast.
		/// </summary>
		public const int surfacePlaneOn = (int)IDENTITY.PLANE, surfaceCylinderOn = (int)IDENTITY.CYLINDER, surfaceConeOn = (int)IDENTITY.CONE,
			LINE_ACOSCURVE = (int)IDENTITY.CONIC, LINE_NURBSCURVE = (int)IDENTITY.NURBS_CURVE;

    /// <summary>
    /// Rounds every element to single precision and back, so the copy keeps only float precision;
    /// for example 0.1 becomes 0.10000000149011612. The input array is not modified.
    /// </summary>
    public static double[] DoubleToMELNOTORReal(double[] a)
    {
      double[] array = new double[a.Length];
      for (int i = 0; i < a.Length; i++)
      {
        array[i] = (double)System.Convert.ToSingle(a[i]);
      }
      return array;
    }

    /// <summary>
    /// Pointer form of the same rounding: it reads Length consecutive doubles starting at a, so the
    /// caller must make sure that many values are addressable, for example through a fixed block.
    /// </summary>
    public unsafe static double[] DoubleToMELNOTORReal(double* a, int Length)
    {
      double[] array = new double[Length];
      for (int i = 0; i < Length; i++)
      {
        array[i] = (double)System.Convert.ToSingle(a[i]);
      }
      return array;
    }

    /// <summary>
    /// Two-dimensional form; the result has the same dimensions as a and each element is rounded
    /// through float the same way.
    /// </summary>
    public static double[,] DoubleToMELNOTORReal(double[,] a)
    {
      double[,] array = new double[a.GetLength(0), a.GetLength(1)];
      for (int i = 0; i < a.GetLength(0); i++)
      {
        for (int j = 0; j < a.GetLength(1); j++)
        {
          array[i, j] = System.Convert.ToSingle(a[i, j]);
        }
      }
      return array;
    }

		/// <summary>
		/// Applies the affine matrix to the point at orig: result i = x*M[i] + y*M[i+4] + z*M[i+8]
		/// + M[12+i]. The sums go into a temporary array first, so transform may point to the same
		/// memory as orig for an in-place transform.
		/// </summary>
		public static unsafe void TransformPoint(double* orig, double[] Matrix, double* transform)
		{
			double[] array = new double[3];
			for (int i = 0; i < 3; i++)
			{
				array[i] = *orig * Matrix[i] + *(double*)((IntPtr)orig + 8) * Matrix[i + 4] + *(double*)((IntPtr)orig + 16) * Matrix[i + 8] + Matrix[12 + i];
			}
			int num = 0;
			while (num < 3)
			{
				transform[num] = array[num];
				num++;
			}
		}

		/// <summary>
		/// Returns a new transformed point. Example: the identity with M[12..14] = (5,0,0) maps
		/// (1,2,3) to (6,2,3).
		/// </summary>
		public static double[] TransformPoint(double[] orig, double[] Matrix)
		{
			double[] array = new double[]
			{
				0,
				0,
				0
			};
			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					array[i] += orig[j] * Matrix[i + j * 4];
				}
				array[i] += Matrix[12 + i];
			}
			return array;
		}

		/// <summary>
		/// transform is written only after all three sums are complete, so orig and transform may
		/// be the same array.
		/// </summary>
		public static void TransformPoint(double[] orig, double[] Matrix, double[] transform)
		{
			double[] array = new double[]
			{
				0,
				0,
				0
			};
			for (int i = 0; i < 3; i++)
			{
				array[i] = 0;
				for (int j = 0; j < 3; j++)
				{
					array[i] += orig[j] * Matrix[i + j * 4];
				}
				array[i] += Matrix[12 + i];
			}
			for (int j = 0; j < 3; j++)
			{
				transform[j] = array[j];
			}
		}
    /// <summary>
    /// Writes each coordinate straight into transform with no temporary, so transform must not
    /// overlap the memory orig points to, or later rows would read input that has already been
    /// overwritten.
    /// </summary>
    public unsafe static void TransformPoint(double* orig, double[] Matrix, double[] transform)
    {
      for (int i = 0; i < 3; i++)
      {
        transform[i] = *orig * Matrix[i] + *(double*)((IntPtr)orig + 8) * Matrix[i + 4] + *(double*)((IntPtr)orig + 16) * Matrix[i + 8] + Matrix[12 + i];
      }
    }

    /// <summary>
    /// Reads float coordinates at a 4-byte stride, does the arithmetic in double and buffers it
    /// before copying, so precision is kept until the double output.
    /// </summary>
    public unsafe static void TransformPoint(float* orig, double[] Matrix, double[] transform)
    {
      double[] array = new double[3];
      for (int i = 0; i < 3; i++)
      {
        array[i] = *orig * Matrix[i] + *(float*)((IntPtr)orig + 4) * Matrix[i + 4] + *(float*)((IntPtr)orig + 8) * Matrix[i + 8] + Matrix[12 + i];
      }
      for (int j = 0; j < 3; j++)
      {
        transform[j] = array[j];
      }
    }

    /// <summary>
    /// Transforms the float point in place. All three coordinates are computed from the original
    /// values and rounded to float before any of them is written back, which keeps the update from
    /// mixing old and new components.
    /// </summary>
    public unsafe static void TransformPoint(float* orig, double[] Matrix)
    {
      float[] array = new float[]
      {
        (float)(*orig * Matrix[0] + (double)orig[1] * Matrix[4] + (double)orig[2] * Matrix[8] + Matrix[12]),  
        (float)(*orig * Matrix[1] + (double)orig[1] * Matrix[4 + 1] + (double)orig[2] * Matrix[8 + 1] + Matrix[12 + 1]),  
        (float)(*orig * Matrix[2] + (double)orig[1] * Matrix[4 + 2] + (double)orig[2] * Matrix[8 + 2] + Matrix[12 + 2]) 
      };
      for (int i = 0; i < 3; i++)
      {
        orig[i] = array[i];
      }
    }

    /// <summary>
    /// Applies only the 3x3 part and ignores translation (indices 12..14), as directions and
    /// normals need. Buffered, so transform may be orig.
    /// </summary>
    public static void TransformVector(double[] orig, double[] Matrix, double[] transform)
    {
      double[] array = new double[3];
      for (int i = 0; i < 3; i++)
      {
        array[i] = orig[0] * Matrix[i] + orig[1] * Matrix[i + 4] + orig[2] * Matrix[i + 8];
      }
      for (int i = 0; i < 3; i++)
      {
        transform[i] = array[i];
      }
    }

    /// <summary>
    /// In-place float form: the results are rounded to float and copied back only after all three
    /// are computed from the original components.
    /// </summary>
    public unsafe static void TransformVector(float* orig, double[] Matrix)
    {
      float[] array = new float[3];
      int i;
      for (i = 0; i < 3; i++)
      {
        array[i] = (float)((double)(*orig) * Matrix[i] + (double)(*(float*)((IntPtr)orig + 4)) * Matrix[i + 4] + (double)(*(float*)((IntPtr)orig + 8)) * Matrix[i + 8]);
      }
      for (i = 0; i < 3; i++)
      {
        orig[i] = array[i];
      }
    }

    /// <summary>
    /// Unbuffered form of TransformVector; transform is a separate double array, so there is no
    /// read-after-write hazard on orig.
    /// </summary>
    public unsafe static void TransformVectorFast(float* orig, double[] Matrix, double[] transform)
    {
      for (int i = 0; i < 3; i++)
      {
        transform[i] = *orig * Matrix[i] + *(float*)((IntPtr)orig + 4) * Matrix[i + 4] + *(float*)((IntPtr)orig + 8) * Matrix[i + 8];
      }
    }

		/// <summary>
		/// Builds a frame matrix with column 0 = Direction1 (X), column 1 = Direction3 x Direction1
		/// (Y), column 2 = Direction3 (Z) and translation = punto. When punto is null it returns
		/// the identity and does not read the directions. Nothing is normalized, so the frame is
		/// orthonormal only if the two directions are perpendicular unit vectors. Example:
		/// Direction3 (0,0,1) and Direction1 (1,0,0) give Y (0,1,0) and the identity rotation.
		/// </summary>
		public static double[] MatrixFromPointAndDir(double[] punto, double[] Direction3, double[] Direction1)
		{
			double[] result;
			if (punto == null)
			{
				result = MELNOTORMath.IdentiMat();
			}
			else
			{
				double[] array = new double[16];
				// Sets the bottom row (indices 3, 7, 11, 15) to 0,0,0,1; the loop below does not
				// touch those entries.
				MELNOTORMath.IdentiMat(array);
				double[] array2 = MELNOTORMath.Vec3Cross(Direction3, Direction1);
				for (int i = 0; i < 3; i++)
				{
					array[i] = Direction1[i];
					array[4 + i] = array2[i];
					array[8 + i] = Direction3[i];
					array[12 + i] = punto[i];
				}
				result = array;
			}
			return result;
		}

		/// <summary>
		/// Copies src into the (order-1)-square dest, leaving out the given row and column and
		/// packing the remaining entries in order. dest must already hold order-1 rows of order-1
		/// entries. The return value is 1 in every case.
		/// </summary>
		public static int GetMinor(double[][] src, double[][] dest, int row, int col, int order)
		{
			int num = 0;
			int num2 = 0;
			for (int i = 0; i < order; i++)
			{
				if (i != row)
				{
					num = 0;
					for (int j = 0; j < order; j++)
					{
						if (j != col)
						{
							dest[num2][num] = src[i][j];
							num++;
						}
					}
					num2++;
				}
			}
			return 1;
		}

		/// <summary>
		/// Computes the determinant by Laplace expansion along row 0, recursing on each minor. The
		/// cost grows factorially with order, so this suits only small matrices. Example for a 2x2
		/// [[a,b],[c,d]]: a*det([d]) - b*det([c]) = ad - bc.
		/// </summary>
		public static double CalcDeterminant(double[][] mat, int order)
		{
			double result;
			if (order == 1)
			{
				result = mat[0][0];
			}
			else
			{
				double num = 0.0;
				// One scratch buffer is reused for every column: GetMinor overwrites it fully
				// before each recursive call, and the recursion only reads its input.
				double[][] array = new double[order - 1][];
				for (int i = 0; i < order - 1; i++)
				{
					array[i] = new double[order - 1];
				}
				for (int j = 0; j < order; j++)
				{
					MELNOTORMath.GetMinor(mat, array, 0, j, order);
					// Math.Pow(-1, j) gives the alternating cofactor sign +, -, +, ... across row
					// 0.
					num += Math.Pow(-1.0, (double)j) * mat[0][j] * MELNOTORMath.CalcDeterminant(array, order - 1);
				}
				for (int k = 0; k < order - 1; k++)
				{
					array[k] = null;
				}
				array = null;
				result = num;
			}
			return result;
		}

		/// <summary>
		/// Inverts A as adjugate divided by determinant: each entry of Y is a cofactor times 1/det.
		/// Y must be a preallocated order x order jagged array and must not be A, because A is
		/// re-read for every cofactor. For a singular A, 1/0 in double gives infinity, so the
		/// entries come out infinite or NaN and no exception is thrown.
		/// </summary>
		public static void InvertMatrix(double[][] A, int order, double[][] Y)
		{
			double num = 1.0 / MELNOTORMath.CalcDeterminant(A, order);
			double[] array = new double[(order - 1) * (order - 1)];
			double[][] array2 = new double[order - 1][];
			for (int i = 0; i < order - 1; i++)
			{
				array2[i] = new double[order - 1];
				for (int j = 0; j < order - 1; j++)
				{
					array2[i][j] = array[i * (order - 1) + j];
				}
			}
			for (int k = 0; k < order; k++)
			{
				for (int l = 0; l < order; l++)
				{
					MELNOTORMath.GetMinor(A, array2, k, l, order);
					// Storing at [l][k] instead of [k][l] transposes the cofactor matrix, which
					// turns it into the adjugate.
					Y[l][k] = num * MELNOTORMath.CalcDeterminant(array2, order - 1);
					// Checkerboard sign: a cofactor whose row plus column is odd is negated.
					if ((l + k) % 2 == 1)
					{
						Y[l][k] = -Y[l][k];
					}
				}
			}
			array2[0] = null;
			array2 = null;
		}

		/// <summary>
		/// General matrix-vector product over a row-major jagged matrix: mm[i] = sum of
		/// a[i][j]*b[j]. mm is zeroed and filled row by row while b is still being read, so mm must
		/// not be the same array as b.
		/// </summary>
		public static void TransformPoint(double[][] a, double[] b, int order, double[] mm)
		{
			for (int i = 0; i < order; i++)
			{
				mm[i] = 0.0;
				for (int j = 0; j < order; j++)
				{
					mm[i] += a[i][j] * b[j];
				}
			}
		}

		/// <summary>
		/// Pointer subtraction returning a new array; each pointer must address three consecutive
		/// doubles.
		/// </summary>
		public static unsafe double[] Vec3Sub(double* v1, double* v2)
		{
			return new double[]
			{
				*v1 - *v2,
				*(double*)((void*)((IntPtr)v1 + 8)) - ((*(double*)((void*)((IntPtr)v2 + 8)))),
				*(double*)((void*)((IntPtr)v1 + 16)) - ((*(double*)((void*)((IntPtr)v2 + 16))))
			};
		}

		/// <summary>
		/// Writes v1 - v2 one component at a time. Each component reads only its own inputs before
		/// writing, so v3 may equal v1 or v2.
		/// </summary>
		public static unsafe void Vec3Sub(double* v1, double* v2, double* v3)
		{
			*v3 = *v1 - *v2;
			*(double*)((IntPtr)v3 + 8) = *(double*)((IntPtr)v1 + 8) - *(double*)((IntPtr)v2 + 8);
			*(double*)((IntPtr)v3 + 16) = *(double*)((IntPtr)v1 + 16) - *(double*)((IntPtr)v2 + 16);
		}

		public static double[] Vec3Sub(double[] v1, double[] v2)
		{
			double[] array = new double[]
			{
				v1[0] - v2[0],
				v1[1] - v2[1],
				v1[2] - v2[2]
			};
			return array;
		}

		public static void Vec3Sub(double[] v1, double[] v2, double[] sub)
		{
			sub[0] = v1[0] - v2[0];
			sub[1] = v1[1] - v2[1];
			sub[2] = v1[2] - v2[2];
		}

		/// <summary>
		/// Computes v1 - scale*v2 per component; for example v1 (1,1,1), scale 2 and v2 (0,1,0)
		/// give (1,-1,1).
		/// </summary>
		public static unsafe void Vec3SubScaled(double* v1, double scale, double* v2, double[] sub)
		{
			for (int i = 0; i < 3; i++)
			{
				sub[i] = v1[i] - scale * v2[i];
			}
		}

		public static unsafe void Vec3SubScaled(double* v1, double scale, double* v2, double* sub)
		{
			for (int i = 0; i < 3; i++)
			{
				sub[i] = v1[i] - scale * v2[i];
			}
		}

		public static void Vec3SubScaled(double[] v1, double scale, double[] v2, double[] sub)
		{
			for (int i = 0; i < 3; i++)
			{
				sub[i] = v1[i] - scale * v2[i];
			}
		}

		/// <summary>
		/// v2 may be v1, which scales the vector in place.
		/// </summary>
		public static void Vec3Scale(double[] v1, double scale, double[] v2)
		{
			for (int i = 0; i < 3; i++)
			{
				v2[i] = v1[i] * scale;
			}
		}

		public static double[] Vec3Scale(double[] v1, double scale)
		{
			double[] array = new double[3];
			for (int i = 0; i < 3; i++)
			{
				array[i] = v1[i] * scale;
			}
			return array;
		}

		/// <summary>
		/// Allocates the result and delegates to the three-argument overload.
		/// </summary>
		public static double[] Vec3Cross(double[] v1, double[] v2)
		{
			double[] array = new double[3];
			MELNOTORMath.Vec3Cross(v1, v2, array);
			return array;
		}

		/// <summary>
		/// Right-handed cross product written directly into w. w must not be v1 or v2, because w[0]
		/// is overwritten before the w[1] and w[2] lines read it. Example: (1,0,0) x (0,1,0) =
		/// (0,0,1).
		/// </summary>
		public static void Vec3Cross(double[] v1, double[] v2, double[] w)
		{
			w[0] = v1[1] * v2[2] - v1[2] * v2[1];
			w[1] = v1[2] * v2[0] - v1[0] * v2[2];
			w[2] = v1[0] * v2[1] - v1[1] * v2[0];
		}

		/// <summary>
		/// Squared distance, used to compare or threshold distances without taking a square root.
		/// </summary>
		public static double Vec3DistanceNoSquare(double[] v1, double[] v2)
		{
			return (v1[0] - v2[0]) * (v1[0] - v2[0]) + (v1[1] - v2[1]) * (v1[1] - v2[1]) + (v1[2] - v2[2]) * (v1[2] - v2[2]);
		}

		public static unsafe double Vec3DistanceNoSquare(double* v1, double* v2)
		{
			return (*v1 - *v2) * (*v1 - *v2) + (*(double*)((IntPtr)v1 + 8) - ((*(double*)((IntPtr)v2 + 8)))) * (*(double*)((IntPtr)v1 + 8) - ((*(double*)((IntPtr)v2 + 8)))) + (*(double*)((IntPtr)v1 + 16) - ((*(double*)((IntPtr)v2 + 16)))) * (*(double*)((IntPtr)v1 + 16) - ((*(double*)((IntPtr)v2 + 16))));
		}

		/// <summary>
		/// Euclidean distance; for example (0,0,0) to (1,2,2) is 3.
		/// </summary>
		public static double Vec3Distance(double[] v1, double[] v2)
		{
			return Math.Sqrt(Math.Pow(v1[0] - v2[0], 2.0) + Math.Pow(v1[1] - v2[1], 2.0) + Math.Pow(v1[2] - v2[2], 2.0));
		}

		public static unsafe double Vec3Distance(double* v1, double* v2)
		{
			return Math.Sqrt(Math.Pow(*v1 - *v2, 2.0) + Math.Pow(unchecked(*(double*)((IntPtr)v1 + 8)) - unchecked((double)(*(double*)((IntPtr)v2 + 8))), 2.0) + Math.Pow(unchecked(*(double*)((IntPtr)v1 + 16)) - unchecked((double)(*(double*)((IntPtr)v2 + 16))), 2.0));
		}

		/// <summary>
		/// The 2D forms read only indices 0 and 1, so 3D points can be passed to measure distance
		/// in their XY projection.
		/// </summary>
		public static double Vec2DistanceNoSquare(double[] v1, double[] v2)
		{
			return Math.Pow(v1[0] - v2[0], 2.0) + Math.Pow(v1[1] - v2[1], 2.0);
		}

		public static double Vec2Distance(double[] v1, double[] v2)
		{
			return Math.Sqrt(Math.Pow(v1[0] - v2[0], 2.0) + Math.Pow(v1[1] - v2[1], 2.0));
		}

		public static unsafe double Vec2Distance(double* v1, double* v2)
		{
			return Math.Sqrt(Math.Pow(unchecked(*v1 - *v2), 2.0) + Math.Pow(*(double*)((IntPtr)v1 + 8) - ((*(double*)((IntPtr)v2 + 8))), 2.0));
		}

		public static void Vec2Scale(double[] v1, double scale, double[] v2)
		{
			for (int i = 0; i < 2; i++)
			{
				v2[i] = v1[i] * scale;
			}
		}

		/// <summary>
		/// Length of the XY part; Vec2ModNoSquare returns its square.
		/// </summary>
		public static double Vec2Mod(double[] v1)
		{
			return Math.Sqrt(v1[0] * v1[0] + v1[1] * v1[1]);
		}

		public static double Vec2ModNoSquare(double[] v1)
		{
			return v1[0] * v1[0] + v1[1] * v1[1];
		}

		public static double Vec3Mod(double[] v1)
		{
			return Math.Sqrt(v1[0] * v1[0] + v1[1] * v1[1] + v1[2] * v1[2]);
		}

		public static unsafe double Vec3Mod(double* v1)
		{
			return Math.Sqrt(*v1 * *v1 + *(double*)((IntPtr)v1 + 8) * *(double*)((IntPtr)v1 + 8) + *(double*)((IntPtr)v1 + 16) * *(double*)((IntPtr)v1 + 16));
		}

		/// <summary>
		/// Squared length, without the square root.
		/// </summary>
		public static double Vec3ModNoSqtr(double[] v1)
		{
			return v1[0] * v1[0] + v1[1] * v1[1] + v1[2] * v1[2];
		}

		/// <summary>
		/// Normalizes v1 in place and returns its original length. A zero vector is left as it is
		/// and 0 is returned, so callers can test the result for a degenerate input. The length
		/// uses the first three components, but the loop divides every element of the array.
		/// Example: (3,0,4) becomes (0.6,0,0.8) and 5 is returned.
		/// </summary>
		public static double Vec3Unitize(double[] v1)
		{
			double num = MELNOTORMath.Vec3Mod(v1);
			bool flag = num == 0.0;
			double result;
			if (flag)
			{
				result = 0.0;
			}
			else
			{
				for (int i = 0; i < v1.Length; i++)
				{
					v1[i] /= num;
				}
				result = num;
			}
			return result;
		}

		/// <summary>
		/// Writes the unit vector into v2 and leaves v1 unchanged. When v1 has zero length, v2 is
		/// not written at all and keeps its earlier contents.
		/// </summary>
		public static double Vec3Unitize(double[] v1, double[] v2)
		{
			double num = MELNOTORMath.Vec3Mod(v1);
			bool flag = num == 0.0;
			double result;
			if (flag)
			{
				result = 0.0;
			}
			else
			{
				for (int i = 0; i < v1.Length; i++)
				{
					v2[i] = v1[i] / num;
				}
				result = num;
			}
			return result;
		}

		/// <summary>
		/// The pointer form divides exactly three components.
		/// </summary>
		public static unsafe double Vec3Unitize(double* v1, double* v2)
		{
			double num = MELNOTORMath.Vec3Mod(v1);
			bool flag = num == 0.0;
			double result;
			if (flag)
			{
				result = 0.0;
			}
			else
			{
				for (int i = 0; i < 3; i++)
				{
					v2[i] = v1[i] / num;
				}
				result = num;
			}
			return result;
		}

		public static void Negate(double[] v1, double[] v2)
		{
			for (int i = 0; i < 3; i++)
			{
				v2[i] = -v1[i];
			}
		}

		/// <summary>
		/// Component-wise average of the two points, for example (0,0,0) and (2,4,6) give (1,2,3).
		/// </summary>
		public static double[] Vec3MidPoint(double[] v1, double[] v2)
		{
			return new double[]
			{
				(v1[0] + v2[0]) / 2.0,
				(v1[1] + v2[1]) / 2.0,
				(v1[2] + v2[2]) / 2.0
			};
		}

		public static void Vec3MidPoint(double[] v1, double[] v2, double[] v3)
		{
			v3[0] = (v1[0] + v2[0]) / 2.0;
			v3[1] = (v1[1] + v2[1]) / 2.0;
			v3[2] = (v1[2] + v2[2]) / 2.0;
		}

		public static unsafe double[] Vec3MidPoint(double* v1, double* v2)
		{
			return new double[]
			{
				(*v1 + *v2) / 2.0,
				(*(double*)((IntPtr)v1 + 8) + *(double*)((IntPtr)v2 + 8)) / 2.0,
				(*(double*)((IntPtr)v1 + 16) + *(double*)((IntPtr)v2 + 16)) / 2.0
			};
		}

		public static unsafe void Vec3MidPoint(double* v1, double* v2, double* v3)
		{
			*v3 = (*v1 + *v2) / 2.0;
			*(double*)((IntPtr)v3 + 8) = (*(double*)((IntPtr)v1 + 8) + *(double*)((IntPtr)v2 + 8)) / 2.0;
			*(double*)((IntPtr)v3 + 16) = (*(double*)((IntPtr)v1 + 16) + *(double*)((IntPtr)v2 + 16)) / 2.0;
		}

		public static double Vec3Dot(double[] v1, double[] v2)
		{
			return v1[0] * v2[0] + v1[1] * v2[1] + v1[2] * v2[2];
		}

		public static unsafe double Vec3Dot(double* v1, double* v2)
		{
			return *v1 * *v2 + *(double*)((IntPtr)v1 + 8) * *(double*)((IntPtr)v2 + 8) + *(double*)((IntPtr)v1 + 16) * *(double*)((IntPtr)v2 + 16);
		}

		/// <summary>
		/// Treats the vectors as parallel when the absolute cosine of their angle exceeds aa, the
		/// cosine of an angle of about 0.001 radian, so same and opposite directions both count. A
		/// zero-length vector makes the ratio NaN, and the comparison then returns false.
		/// </summary>
		public static bool IsParallel(double[] v1, double[] v2)
		{
			return Math.Abs(MELNOTORMath.Vec3Dot(v1, v2)) / (MELNOTORMath.Vec3Mod(v1) * MELNOTORMath.Vec3Mod(v2)) > MELNOTORMath.aa;
		}

		/// <summary>
		/// angleTol is a cosine threshold, not an angle: to allow 0.01 radian, pass Math.Cos(0.01).
		/// </summary>
		public static bool IsParallel(double[] v1, double[] v2, double angleTol)
		{
			return Math.Abs(MELNOTORMath.Vec3Dot(v1, v2)) / (MELNOTORMath.Vec3Mod(v1) * MELNOTORMath.Vec3Mod(v2)) > angleTol;
		}

		public unsafe static bool IsParallel(double* v1, double* v2)
		{
			return Math.Abs(MELNOTORMath.Vec3Dot(v1, v2)) / (MELNOTORMath.Vec3Mod(v1) * MELNOTORMath.Vec3Mod(v2)) > MELNOTORMath.aa;
		}

		public unsafe static bool IsParallel(double* v1, double* v2, double angleTol)
		{
			return Math.Abs(MELNOTORMath.Vec3Dot(v1, v2)) / (MELNOTORMath.Vec3Mod(v1) * MELNOTORMath.Vec3Mod(v2)) > angleTol;
		}

		/// <summary>
		/// The identity in the 16-element layout, with ones at indices 0, 5, 10 and 15.
		/// </summary>
		public static double[] IdentiMat()
		{
			return new double[]
			{
				1.0,
				0.0,
				0.0,
				0.0,
				0.0,
				1.0,
				0.0,
				0.0,
				0.0,
				0.0,
				1.0,
				0.0,
				0.0,
				0.0,
				0.0,
				1.0
			};
		}

		/// <summary>
		/// Resets an existing array of at least 16 elements to the identity through chained
		/// assignments: the diagonal 0, 5, 10, 15 gets 1 and all other entries get 0.
		/// </summary>
		public static void IdentiMat(double[] Mat)
		{
			Mat[0] = (Mat[5] = (Mat[10] = (Mat[15] = 1.0)));
			Mat[1] = (Mat[2] = (Mat[3] = (Mat[4] = (Mat[6] = (Mat[7] = (Mat[8] = (Mat[9] = (Mat[11] = (Mat[12] = (Mat[13] = (Mat[14] = 0.0)))))))))));
		}

		/// <summary>
		/// Inverts a rigid transform: the 3x3 part is transposed and the translation becomes -R^T
		/// t. That is the true inverse only when the 3x3 part is orthonormal; scale or shear is not
		/// undone. A temporary is filled first, so inverse may be orig itself.
		/// </summary>
		public static void invertMatrix(double[] orig, double[] inverse)
		{
			double[] array = new double[16];
			array[0] = orig[0];
			array[1] = orig[4];
			array[2] = orig[8];
			array[3] = 0.0;
			array[4] = orig[1];
			array[5] = orig[5];
			array[6] = orig[9];
			array[7] = 0.0;
			array[8] = orig[2];
			array[9] = orig[6];
			array[10] = orig[10];
			array[11] = 0.0;
			for (int i = 0; i < 3; i++)
			{
				// New translation component i is minus the dot product of the old translation with
				// axis i (orig[4i..4i+2]). Example: a pure translation (5,0,0) inverts to
				// (-5,0,0).
				array[12 + i] = -orig[12] * orig[i * 4] - orig[13] * orig[1 + i * 4] - orig[14] * orig[2 + i * 4];
			}
			array[15] = 1.0;
			for (int j = 0; j < 16; j++)
			{
				inverse[j] = array[j];
			}
			array = null;
		}

		/// <summary>
		/// Multiplies the stored arrays as row-major 4x4 matrices. With the column layout
		/// TransformPoint reads, the product moves a point by a first and then by b. a[3], a[7],
		/// a[11] must be 0 and a[15] must be 1 for the translation to combine correctly.
		/// </summary>
		public static double[] MultMat(double[] a, double[] b)
		{
			double[] array = new double[16];
			for (int i = 0; i < 4; i++)
			{
				for (int j = 0; j < 4; j++)
				{
					array[j + 4 * i] = a[4 * i] * b[j] + a[4 * i + 1] * b[4 + j] + a[4 * i + 2] * b[8 + j] + a[4 * i + 3] * b[12 + j];
				}
			}
			return array;
		}

		/// <summary>
		/// Writes into mm while a and b are still being read, so mm must be a separate array.
		/// </summary>
		public static void MultMat(double[] a, double[] b, double[] mm)
		{
			for (int i = 0; i < 4; i++)
			{
				for (int j = 0; j < 4; j++)
				{
					mm[j + 4 * i] = a[4 * i] * b[j] + a[4 * i + 1] * b[4 + j] + a[4 * i + 2] * b[8 + j] + a[4 * i + 3] * b[12 + j];
				}
			}
		}

		/// <summary>
		/// Returns only the z output of TransformPoint, skipping the other two sums.
		/// </summary>
		public static double TransformPointZOnly(double[] orig, double[] Matrix)
		{
			return orig[0] * Matrix[2] + orig[1] * Matrix[6] + orig[2] * Matrix[10] + Matrix[14];
		}

		/// <summary>
		/// Returning form of TransformVector; translation is ignored.
		/// </summary>
		public static double[] TransformVector(double[] orig, double[] Matrix)
		{
			double[] array = new double[3];
			for (int i = 0; i < 3; i++)
			{
				array[i] = orig[0] * Matrix[i] + orig[1] * Matrix[i + 4] + orig[2] * Matrix[i + 8];
			}
			return array;
		}

		/// <summary>
		/// Completes a frame from the Z axis stored in Axis[2]. X starts as (1,0,0), Y = Z x X
		/// normalized, and X = Y x Z, which makes all three perpendicular. Example: Z (0,0,1) gives
		/// X (1,0,0) and Y (0,1,0). X has unit length only if Z does. Axis[0] and Axis[1] are
		/// replaced with new arrays.
		/// </summary>
		public static void AxisFromZ(double[][] Axis)
		{
			Axis[0] = new double[]
			{
				1.0,
				0.0,
				0.0
			};
			// When Z lies along the X axis, (1,0,0) would make Z x X zero, so X switches to
			// (0,1,0) and Y = Z x X is used directly. Example: Z (1,0,0) gives Y (0,0,1). The test
			// is done in float, so x values that round to +-1 take this branch.
			bool flag = Math.Abs((float)Axis[2][0]) == 1f;
			if (flag)
			{
				Axis[0][0] = 0.0;
				Axis[0][1] = 1.0;
				Axis[1] = MELNOTORMath.Vec3Cross(Axis[2], Axis[0]);
			}
			else
			{
				Axis[1] = MELNOTORMath.Vec3Cross(Axis[2], Axis[0]);
				MELNOTORMath.Vec3Unitize(Axis[1]);
				Axis[0] = MELNOTORMath.Vec3Cross(Axis[1], Axis[2]);
			}
		}

		/// <summary>
		/// Axis-aligned bounds of a box after a transform. The center is transformed, and
		/// half-extent i of the output is the sum over j of |HalfLens[j]*M[i+4j]|. RotBox is
		/// replaced with a new array [minX,minY,minZ,maxX,maxY,maxZ]. Example: HalfLens (1,2,3)
		/// under a 90 degree turn about Z gives half-extents (2,1,3).
		/// </summary>
		public static void EvalRotatedBox(double[] MatR2, double[] midPoint, double[] HalfLens, ref double[] RotBox)
		{
			RotBox = null;
			RotBox = new double[6];
			RotBox[0] = 3.4028234663852886E+38;
			RotBox[1] = 3.4028234663852886E+38;
			RotBox[2] = 3.4028234663852886E+38;
			RotBox[3] = -3.4028234663852886E+38;
			RotBox[4] = -3.4028234663852886E+38;
			RotBox[5] = -3.4028234663852886E+38;
			double[] array = MELNOTORMath.TransformPoint(midPoint, MatR2);
			for (int i = 0; i < 3; i++)
			{
				double num = Math.Abs(HalfLens[0] * MatR2[i]) + Math.Abs(HalfLens[1] * MatR2[i + 4]) + Math.Abs(HalfLens[2] * MatR2[i + 8]);
				RotBox[i] = array[i] - num;
				RotBox[3 + i] = array[i] + num;
			}
			array = null;
		}

		/// <summary>
		/// Builds a local-to-world matrix: Axis[j] becomes column j (indices 4j..4j+2), origin
		/// becomes the translation and the bottom row becomes 0,0,0,1. The constant writes inside
		/// the loop repeat each pass and give the same result.
		/// </summary>
		public static void ObjectMatrix(double[] origin, double[][] Axis, double[] Matrix)
		{
			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					Matrix[j * 4 + i] = Axis[j][i];
				}
				Matrix[12 + i] = origin[i];
				Matrix[3] = (Matrix[7] = (Matrix[11] = 0.0));
				Matrix[15] = 1.0;
			}
		}

		/// <summary>
		/// Intersects the infinite line pV0 + t*dir with the plane a*x + b*y + c*z + d = 0, using t
		/// = -(n.pV0 + d)/(n.dir). It returns false only when n.dir is exactly 0. t may be
		/// negative, so the hit can lie behind pV0. Example: plane z = 5 (c 1, d -5), pV0 at the
		/// origin and dir (0,0,2) give t 2.5 and the hit (0,0,5).
		/// </summary>
		public static bool IntersectionLineFace(double[] pV0, double[] dir, double a, double b, double c, double d, double[] pVertexResult)
		{
			double num = a * dir[0] + b * dir[1] + c * dir[2];
			bool result;
			bool flag = num == 0.0;
			if (flag)
			{
				result = false;
			}
			else
			{
				double num2 = -(a * pV0[0] + b * pV0[1] + c * pV0[2] + d);
				double num3 = num2 / num;
				for (int i = 0; i < 3; i++)
				{
					pVertexResult[i] = pV0[i] + num3 * dir[i];
				}
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Finds the closest points of the lines A + s*u and B + t*v; if they are closer than tol
		/// it writes their midpoint to center and returns true. s and t solve the closest-point
		/// equations built from a = u.u, b = u.v, c = v.v, d = u.w, e = v.w with w = A - B. u and v
		/// are scaled in place by s and t, so the caller's direction arrays are changed. center
		/// must already hold 3 elements.
		/// </summary>
		public static bool InstersectionLineToLine3D(double[] A, double[] u, double[] B, double[] v, ref double[] center, double tol)
		{
			double num = 2.2204460492503131E-16;
			double[] array = new double[]
			{
				A[0] - B[0],
				A[1] - B[1],
				A[2] - B[2]
			};
			double num2 = MELNOTORMath.Vec3Dot(u, u);
			double num3 = MELNOTORMath.Vec3Dot(u, v);
			double num4 = MELNOTORMath.Vec3Dot(v, v);
			double num5 = MELNOTORMath.Vec3Dot(u, array);
			double num6 = MELNOTORMath.Vec3Dot(v, array);
			double num7 = num2 * num4 - num3 * num3;
			double num9;
			double num10;
			// A determinant below machine epsilon means the lines are close to parallel. s is then
			// fixed at 0, and t is taken from d/b or e/c, whichever denominator is larger.
			bool flag = num7 < num;
			if (flag)
			{
				num9 = 0.0;
				num10 = ((num3 > num4) ? (num5 / num3) : (num6 / num4));
			}
			else
			{
				// Example: A at the origin, u (1,0,0), B (2,-1,0), v (0,1,0) give w (-2,1,0), s =
				// 2 and t = 1. Both closest points are (2,0,0), so that is the center.
				num9 = (num3 * num6 - num4 * num5) / num7;
				num10 = (num2 * num6 - num3 * num5) / num7;
			}
			for (int i = 0; i < 3; i++)
			{
				u[i] *= num9;
				v[i] *= num10;
				// array becomes w + s*u = A + s*u - B, so adding B below gives the closest point
				// on the first line.
				array[i] += u[i];
			}
			double[] array2 = new double[3];
			double[] array3 = new double[3];
			for (int j = 0; j < 3; j++)
			{
				array2[j] = B[j] + array[j];
				array3[j] = B[j] + v[j];
			}
			double num11 = MELNOTORMath.Vec3Distance(array2, array3);
			bool result;
			bool flag2 = num11 < tol;
			if (flag2)
			{
				for (int k = 0; k < 3; k++)
				{
					center[k] = (array2[k] + array3[k]) / 2.0;
				}
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// z component of the cross product of two XY vectors: it is positive when v2 turns
		/// counterclockwise from v1, and its absolute value is twice the triangle area they span.
		/// </summary>
		public static double Vec2Cross(double[] v1, double[] v2)
		{
			return v1[0] * v2[1] - v1[1] * v2[0];
		}

		public static void Vec3Copy(double[] n1, double[] n2)
		{
			n2[0] = n1[0];
			n2[1] = n1[1];
			n2[2] = n1[2];
		}

		public static unsafe void Vec3Copy(double* n1, double* n2)
		{
			*n2 = *n1;
			*(double*)((IntPtr)n2 + 8) = *(double*)((IntPtr)n1 + 8);
			*(double*)((IntPtr)n2 + 16) = *(double*)((IntPtr)n1 + 16);
		}

		public static void Vec3Negate(double[] n1, double[] n2)
		{
			n2[0] = -n1[0];
			n2[1] = -n1[1];
			n2[2] = -n1[2];
		}

		public static unsafe void Vec3Negate(double* n1, double* n2)
		{
			*n2 = -*n1;
			*(double*)((IntPtr)n2 + 8) = -*(double*)((IntPtr)n1 + 8);
			*(double*)((IntPtr)n2 + 16) = -*(double*)((IntPtr)n1 + 16);
		}

		/// <summary>
		/// Pins the four arrays and forwards to the pointer overload; each must have at least one
		/// element, because &amp;S1[0] is taken.
		/// </summary>
		public static bool SegmentIntersection2D(double[] S1, double[] E1, double[] S2, double[] E2, double[] subT, double[] sub, double[] res)
		{
			bool result;
			unsafe
			{
				fixed (double* ptr = &S1[0])
				{
					fixed (double* ptr2 = &E1[0])
					{
						fixed (double* ptr3 = &S2[0])
						{
							fixed (double* ptr4 = &E2[0])
							{
								result = MELNOTORMath.SegmentIntersection2D(ptr, ptr2, ptr3, ptr4, subT, sub, res);
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Tests whether segments S1-E1 and S2-E2 cross and, if so and res is not null, writes the
		/// crossing point to res. subT and sub serve as the segment directions; the determinant
		/// formula yields the true crossing point when subT = S1 - E1 and sub = S2 - E2. The steps
		/// are: reject on bounding boxes, reject nearly parallel directions, intersect the two
		/// lines, then check that the point lies within each segment.
		/// </summary>
		public unsafe static bool SegmentIntersection2D(double* S1, double* E1, double* S2, double* E2, double[] subT, double[] sub, double[] res)
		{
			double[] array = new double[]
			{
				Math.Min(*S1, *E1),
				Math.Min(*(double*)((IntPtr)S1 + 8), *(double*)((IntPtr)E1 + 8)),
				Math.Max(*S1, *E1),
				Math.Max(*(double*)((IntPtr)S1 + 8), *(double*)((IntPtr)E1 + 8))
			};
			double[] array2 = new double[]
			{
				Math.Min(*S2, *E2),
				Math.Min(*(double*)((IntPtr)S2 + 8), *(double*)((IntPtr)E2 + 8)),
				Math.Max(*S2, *E2),
				Math.Max(*(double*)((IntPtr)S2 + 8), *(double*)((IntPtr)E2 + 8))
			};
			bool result;
			// Boxes that only touch count as separate, so two segments that meet only at a shared
			// endpoint are rejected here.
			bool flag = array[2] <= array2[0] || array[3] <= array2[1] || array[0] >= array2[2] || array[1] >= array2[3];
			if (flag)
			{
				result = false;
			}
			else
			{
				double num = subT[0] * sub[1] - subT[1] * sub[0];
				// A direction cross product below EPS2 means the lines are parallel or collinear,
				// and they are reported as not crossing.
				bool flag2 = Math.Abs(num) < MELNOTORMath.EPS2;
				if (flag2)
				{
					result = false;
				}
				else
				{
					// Standard two-line intersection by determinants. Example: S1 (0,0), E1 (2,2),
					// S2 (0,2), E2 (2,0) with subT (-2,-2) and sub (-2,2) give a denominator of
					// -8, S1xE1 = 0 and S2xE2 = -4, hence (1,1).
					double num2 = (sub[0] * (*S1 * *(double*)((IntPtr)E1 + 8) - *(double*)((IntPtr)S1 + 8) * *E1) - subT[0] * (*S2 * *(double*)((IntPtr)E2 + 8) - *(double*)((IntPtr)S2 + 8) * *E2)) / num;
					double num3 = (sub[1] * (*S1 * *(double*)((IntPtr)E1 + 8) - *(double*)((IntPtr)S1 + 8) * *E1) - subT[1] * (*S2 * *(double*)((IntPtr)E2 + 8) - *(double*)((IntPtr)S2 + 8) * *E2)) / num;
					// The point is checked against each segment's box along that segment's longer
					// axis, because the other axis can have zero width. The tolL margin leaves out
					// points at the very ends of a segment.
					bool flag3 = Math.Abs(subT[0]) > Math.Abs(subT[1]);
					if (flag3)
					{
						bool flag4 = num2 < array[0] + MELNOTORMath.tolL || num2 > array[2] - MELNOTORMath.tolL;
						if (flag4)
						{
							result = false;
							return result;
						}
					}
					else
					{
						bool flag5 = num3 < array[1] + MELNOTORMath.tolL || num3 > array[3] - MELNOTORMath.tolL;
						if (flag5)
						{
							result = false;
							return result;
						}
					}
					bool flag6 = Math.Abs(sub[0]) > Math.Abs(sub[1]);
					if (flag6)
					{
						bool flag7 = num2 < array2[0] + MELNOTORMath.tolL || num2 > array2[2] - MELNOTORMath.tolL;
						if (flag7)
						{
							result = false;
							return result;
						}
					}
					else
					{
						bool flag8 = num3 < array2[1] + MELNOTORMath.tolL || num3 > array2[3] - MELNOTORMath.tolL;
						if (flag8)
						{
							result = false;
							return result;
						}
					}
					// res is optional; passing null gives a yes/no test only.
					if (res != null)
					{
						res[0] = num2;
						res[1] = num3;
					}
					array = null;
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Squared distance over x and y only, despite the 3D name; any z component is ignored.
		/// </summary>
		public static double Vec3DistanceNoSquare2D(double[] pVertex1, double[] pVertex2)
		{
			return (pVertex1[0] - pVertex2[0]) * (pVertex1[0] - pVertex2[0]) + (pVertex1[1] - pVertex2[1]) * (pVertex1[1] - pVertex2[1]);
		}

		public static unsafe double Vec3DistanceNoSquare2D(double* pVertex1, double* pVertex2)
		{
			return (*pVertex1 - *pVertex2) * (*pVertex1 - *pVertex2) + (*(double*)((IntPtr)pVertex1 + 8) - ((*(double*)((IntPtr)pVertex2 + 8)))) * (*(double*)((IntPtr)pVertex1 + 8) - ((*(double*)((IntPtr)pVertex2 + 8))));
		}

		public static double Vec2Dot(double[] v1, double[] v2)
		{
			return v1[0] * v2[0] + v1[1] * v2[1];
		}

		public static double[] Vec2Sub(double[] v1, double[] v2)
		{
			return new double[]
			{
				v1[0] - v2[0],
				v1[1] - v2[1]
			};
		}

		public static void Vec2Sub(double[] v1, double[] v2, double[] v3)
		{
			v3[0] = v1[0] - v2[0];
			v3[1] = v1[1] - v2[1];
		}

		/// <summary>
		/// Mixed form: v1 is a pointer to at least two doubles, and v2 is an array.
		/// </summary>
		public static unsafe double[] Vec2Sub(double* v1, double[] v2)
		{
			return new double[]
			{
				*v1 - v2[0],
				*(double*)((IntPtr)v1 + 8) - v2[1]
			};
		}

		public static unsafe void Vec2Sub(double* v1, double* v2, double[] v3)
		{
			v3[0] = *v1 - *v2;
			v3[1] = *(double*)((IntPtr)v1 + 8) - ((*(double*)((IntPtr)v2 + 8)));
		}

		/// <summary>
		/// Midpoint of the XY parts, computed by multiplying the sum by 0.5.
		/// </summary>
		public static double[] Vec2MidPoint(double[] v1, double[] v2)
		{
			return new double[]
			{
				(v1[0] + v2[0]) * 0.5,
				(v1[1] + v2[1]) * 0.5
			};
		}

		public static void Vec2MidPoint(double[] v1, double[] v2, double[] v3)
		{
			v3[0] = (v1[0] + v2[0]) * 0.5;
			v3[1] = (v1[1] + v2[1]) * 0.5;
		}

		/// <summary>
		/// Normalizes in place and returns the old length. There is no zero check, so a zero vector
		/// divides 0 by 0 and becomes NaN.
		/// </summary>
		public static double Vec2Unitize(double[] v1)
		{
			double num = Math.Sqrt(v1[0] * v1[0] + v1[1] * v1[1]);
			v1[0] /= num;
			v1[1] /= num;
			return num;
		}

		/// <summary>
		/// Like the one-argument form, but writes into v2 and leaves v1 unchanged.
		/// </summary>
		public static double Vec2Unitize(double[] v1, double[] v2)
		{
			double num = Math.Sqrt(v1[0] * v1[0] + v1[1] * v1[1]);
			v2[0] = v1[0] / num;
			v2[1] = v1[1] / num;
			return num;
		}

		/// <summary>
		/// Projects pVertex onto segment pVa-pVb with the parameter clamped to [0,1], writes the
		/// projection to pProjected and returns the squared distance. Example: Va (0,0), Vb (4,0)
		/// and vertex (1,3) give parameter 0.25, projection (1,0) and result 9; vertex (6,1) clamps
		/// to 1, giving projection (4,0) and result 5. When pVa equals pVb the parameter is 0/0,
		/// and the outputs are NaN.
		/// </summary>
		public static double Vec3DistanceNoSquareVertexToSegment2D(double[] pVertex, double[] pVa, double[] pVb, double[] pProjected)
		{
			double[] v = new double[]
			{
				pVertex[0] - pVa[0],
				pVertex[1] - pVa[1]
			};
			double[] v2 = new double[]
			{
				pVb[0] - pVa[0],
				pVb[1] - pVa[1]
			};
			double num = Vec3DistanceNoSquare2D(pVa, pVb);
			double num2 = Vec2Dot(v, v2) / num;
			for (int i = 0; i < 2; i++)
			{
				pProjected[i] = pVa[i] + Math.Max(Math.Min(num2, 1.0), 0.0) * v2[i];
			}
			return Vec3DistanceNoSquare2D(pProjected, pVertex);
		}

		/// <summary>
		/// Circumcircle test: finds the circumcenter of pp1, pp2 and pp3 where two edge
		/// perpendicular bisectors cross, then checks whether p lies inside. A horizontal edge has
		/// a vertical bisector x = its midpoint x, which gives the center x directly; that is why
		/// horizontal edges are handled separately. Example: (0,0), (2,0), (0,2) give center (1,1)
		/// and radius squared 2.
		/// </summary>
		public static bool InCircle2D(double[] p, double[] pp1, double[] pp2, double[] pp3)
		{
			double[] v = new double[]
			{
				pp2[0] - pp1[0],
				pp2[1] - pp1[1]
			};
			double[] v2 = new double[]
			{
				pp3[0] - pp2[0],
				pp3[1] - pp2[1]
			};
			double num2;
			double num3;
			double num4;
			double num5;
			double num6;
			double num7;
			double num8;
			double num9;
			bool flag = Math.Abs(v[1]) < MELNOTORMath.EPS;
			if (flag)
			{
				// The bisector of pp2-pp3 has slope -dx/dy, and the center lies on it at x equal
				// to the midpoint of the horizontal edge pp1-pp2.
				num4 = -v2[0] / v2[1];
				num6 = (pp2[0] + pp3[0]) * 0.5;
				num8 = (pp2[1] + pp3[1]) * 0.5;
				num2 = (pp2[0] + pp1[0]) * 0.5;
				num3 = num4 * (num2 - num6) + num8;
			}
			else
			{
				bool flag2 = Math.Abs(pp3[1] - pp2[1]) < MELNOTORMath.EPS;
				if (flag2)
				{
					num5 = -v[0] / v[1];
					num7 = (pp1[0] + pp2[0]) * 0.5;
					num9 = (pp1[1] + pp2[1]) * 0.5;
					num2 = (pp3[0] + pp2[0]) * 0.5;
					num3 = num5 * (num2 - num7) + num9;
				}
				else
				{
					num5 = -v[0] / v[1];
					num4 = -v2[0] / v2[1];
					num7 = (pp1[0] + pp2[0]) * 0.5;
					num6 = (pp2[0] + pp3[0]) * 0.5;
					num9 = (pp1[1] + pp2[1]) * 0.5;
					num8 = (pp2[1] + pp3[1]) * 0.5;
					// Solves m1(x - mx1) + my1 = m2(x - mx2) + my2 for x, where the two bisector
					// lines meet.
					num2 = (num5 * num7 - num4 * num6 + num8 - num9) / (num5 - num4);
					num3 = num5 * (num2 - num7) + num9;
				}
			}
			double num11 = pp2[0] - num2;
			double num12 = pp2[1] - num3;
			// Shrinks the radius squared slightly, so that a point exactly on the circle, such as
			// one of the three vertices, tests as outside.
			double num13 = (num11 * num11 + num12 * num12) * 0.999999999999;
			num11 = p[0] - num2;
			num12 = p[1] - num3;
			return num11 * num11 + num12 * num12 <= num13;
		}

		/// <summary>
		/// Strict point-in-triangle test from the signs of three 2D cross products. It is true only
		/// when all three are positive, which requires v1, v2, v3 in counterclockwise order; points
		/// on an edge and clockwise triangles give false. Example: triangle (0,0), (1,0), (0,1)
		/// with point (0.25,0.25) gives 0.25, 0.5 and 0.25, so true.
		/// </summary>
		public static bool VertexInFace2D(double[] pV, double[] v1, double[] v2, double[] v3)
		{
			double[] v4 = MELNOTORMath.Vec2Sub(pV, v1);
			double[] v5 = MELNOTORMath.Vec2Sub(pV, v2);
			double[] v6 = MELNOTORMath.Vec2Sub(pV, v3);
			double num = MELNOTORMath.Vec2Cross(v4, v5);
			double num2 = MELNOTORMath.Vec2Cross(v5, v6);
			double num3 = MELNOTORMath.Vec2Cross(v6, v4);
			bool result = num > 0.0 && num2 > 0.0 && num3 > 0.0;
			v4 = null;
			v5 = null;
			v6 = null;
			return result;
		}

		/// <summary>
		/// 3D form: the normals of the three sub-triangles must point the same way (pairwise dot
		/// &gt;= 0), so either winding passes, and so do points on an edge. Only directions are
		/// compared; the point's distance from the triangle's plane is not measured.
		/// </summary>
		public static bool VertexInFace(double[] pV, double[] v1, double[] v2, double[] v3)
		{
			double[] v4 = MELNOTORMath.Vec3Sub(pV, v1);
			double[] v5 = MELNOTORMath.Vec3Sub(pV, v2);
			double[] v6 = MELNOTORMath.Vec3Sub(pV, v3);
			double[] v7 = MELNOTORMath.Vec3Cross(v4, v5);
			double[] v8 = MELNOTORMath.Vec3Cross(v5, v6);
			double[] v9 = MELNOTORMath.Vec3Cross(v6, v4);
			bool result = MELNOTORMath.Vec3Dot(v7, v8) >= 0.0 && MELNOTORMath.Vec3Dot(v8, v9) >= 0.0 && MELNOTORMath.Vec3Dot(v7, v9) >= 0.0;
			v4 = null;
			v5 = null;
			v6 = null;
			v7 = null;
			v8 = null;
			v9 = null;
			return result;
		}

    /// <summary>
    /// Uses a tolerance of EPS on each axis separately rather than a Euclidean distance, so the
    /// accepted region is a square.
    /// </summary>
    public static bool Equals2D(double[] p, double[] pNew)
    {
      return Math.Abs(p[0] - pNew[0]) < MELNOTORMath.EPS && Math.Abs(p[1] - pNew[1]) < MELNOTORMath.EPS;
    }

    public unsafe static bool Equals2D(double* p, double* pNew)
    {
      return Math.Abs(*p - *pNew) < MELNOTORMath.EPS && Math.Abs(*(double*)((IntPtr)p + 8) - *(double*)((IntPtr)pNew + 8)) < MELNOTORMath.EPS;
    }

		/// <summary>
		/// Builds a rotation by angle radians about axis v through point O, using the unit
		/// quaternion (v*sin(angle/2), cos(angle/2)) and the standard quaternion-to-matrix entries.
		/// v is normalized in place, so the caller's vector changes. Example: angle pi/2 about
		/// (0,0,1) through the origin maps (1,0,0) to (0,1,0).
		/// </summary>
		internal static void RotateAroundAxis(double angle, double[] O, double[] v, double[] matrix)
		{
			angle *= MELNOTORMath.punto5;
			MELNOTORMath.Vec3Unitize(v);
			double num = Math.Sin(angle);
			double num2 = v[0] * num;
			double num3 = v[1] * num;
			double num4 = v[2] * num;
			double num5 = Math.Cos(angle);
			matrix[0] = MELNOTORMath.uno - MELNOTORMath.due * (num3 * num3 + num4 * num4);
			matrix[4] = MELNOTORMath.due * (num2 * num3 - num4 * num5);
			matrix[8] = MELNOTORMath.due * (num2 * num4 + num3 * num5);
			matrix[3] = 0.0;
			matrix[1] = MELNOTORMath.due * (num2 * num3 + num4 * num5);
			matrix[5] = MELNOTORMath.uno - MELNOTORMath.due * (num2 * num2 + num4 * num4);
			matrix[9] = MELNOTORMath.due * (num3 * num4 - num2 * num5);
			matrix[7] = 0.0;
			matrix[2] = MELNOTORMath.due * (num2 * num4 - num3 * num5);
			matrix[6] = MELNOTORMath.due * (num3 * num4 + num2 * num5);
			matrix[10] = MELNOTORMath.uno - MELNOTORMath.due * (num2 * num2 + num3 * num3);
			matrix[11] = 0.0;
			// The translation O - R*O keeps O fixed. It reads the rotation entries written above,
			// so those lines must run first.
			matrix[12] = O[0] - (O[0] * matrix[0] + O[1] * matrix[4] + O[2] * matrix[8]);
			matrix[13] = O[1] - (O[0] * matrix[1] + O[1] * matrix[5] + O[2] * matrix[9]);
			matrix[14] = O[2] - (O[0] * matrix[2] + O[1] * matrix[6] + O[2] * matrix[10]);
			matrix[15] = 1.0;
		}

		/// <summary>
		/// Widens each float to double in a new array of the same length.
		/// </summary>
		public static double[] FloatTodouble(float[] a)
		{
			double[] a2 = new double[a.Length];
			for (int i = 0; i < a.Length; i++)
			{
				a2[i] = (double)a[i];
			}
			return a2;
		}

		/// <summary>
		/// Narrowing cast; values beyond float range become infinity, and small ones lose
		/// precision.
		/// </summary>
		public static float[] doubleToFloatA(double[] a)
		{
			float[] array = new float[a.Length];
			for (int i = 0; i < a.Length; i++)
			{
				array[i] = (float)a[i];
			}
			return array;
		}

		public unsafe static float[] doubleToFloatA(double* a, int Length)
		{
			float[] array = new float[Length];
			for (int i = 0; i < Length; i++)
			{
				array[i] = (float)a[i];
			}
			return array;
		}

		public static float[,] doubleToFloatA(double[,] a)
		{
			float[,] array = new float[a.GetLength(0), a.GetLength(1)];
			for (int i = 0; i < a.GetLength(0); i++)
			{
				for (int j = 0; j < a.GetLength(1); j++)
				{
					array[i, j] = (float)a[i, j];
				}
			}
			return array;
		}

		/// <summary>
		/// Copies element by element into a new array; the cast does not change the values.
		/// </summary>
		public static double[] DoubleTodouble(double[] a)
		{
			double[] a2 = new double[a.Length];
			for (int i = 0; i < a.Length; i++)
			{
				a2[i] = (double)a[i];
			}
			return a2;
		}

		public unsafe static double[] DoubleTodouble(double* a, int Length)
		{
			double[] array = new double[Length];
			for (int i = 0; i < Length; i++)
			{
				array[i] = (double)a[i];
			}
			return array;
		}

		public static double[,] DoubleTodouble(double[,] a)
		{
			double[,] array = new double[a.GetLength(0), a.GetLength(1)];
			for (int i = 0; i < a.GetLength(0); i++)
			{
				for (int j = 0; j < a.GetLength(1); j++)
				{
					array[i, j] = (double)a[i, j];
				}
			}
			return array;
		}

		public static double[] doubleToDoubleA(double[] a)
		{
			double[] array = new double[a.Length];
			for (int i = 0; i < a.Length; i++)
			{
				array[i] = (double)System.Convert.ToDouble(a[i]);
			}
			return array;
		}

		/// <summary>
		/// Float wrappers: each computes in double and rounds once to float.
		/// </summary>
		public static float Pow(float a, float b)
		{
			return (float)Math.Pow((double)a, (double)b);
		}

		public static float Sqrt(float angle)
		{
			return System.Convert.ToSingle(Math.Sqrt((double)angle));
		}

		public static float Atan(float angle)
		{
			return System.Convert.ToSingle(Math.Atan((double)angle));
		}

		public static float Asin(float angle)
		{
			return System.Convert.ToSingle(Math.Asin((double)angle));
		}

		public static float Acos(float angle)
		{
			return System.Convert.ToSingle(Math.Acos((double)angle));
		}

		public static float Cos(float angle)
		{
			return System.Convert.ToSingle(Math.Cos((double)angle));
		}

		public static float Sin(float angle)
		{
			return System.Convert.ToSingle(Math.Sin((double)angle));
		}

		public static float Tan(float angle)
		{
			return System.Convert.ToSingle(Math.Tan((double)angle));
		}

		/// <summary>
		/// Float counterpart of the double GetMinor, with the same packing rule and constant return
		/// value.
		/// </summary>
		public static int GetMinor(float[][] src, float[][] dest, int row, int col, int order)
		{
			int num = 0;
			int num2 = 0;
			for (int i = 0; i < order; i++)
			{
				if (i != row)
				{
					num = 0;
					for (int j = 0; j < order; j++)
					{
						if (j != col)
						{
							dest[num2][num] = src[i][j];
							num++;
						}
					}
					num2++;
				}
			}
			return 1;
		}

		/// <summary>
		/// Float Laplace expansion; the sum accumulates in float, so large orders lose more
		/// precision than in the double form.
		/// </summary>
		public static float CalcDeterminant(float[][] mat, int order)
		{
			float result;
			if (order == 1)
			{
				result = mat[0][0];
			}
			else
			{
				float num = 0f;
				float[][] array = new float[order - 1][];
				for (int i = 0; i < order - 1; i++)
				{
					array[i] = new float[order - 1];
				}
				for (int j = 0; j < order; j++)
				{
					MELNOTORMath.GetMinor(mat, array, 0, j, order);
					num += (float)Math.Pow(-1.0, (double)j) * mat[0][j] * MELNOTORMath.CalcDeterminant(array, order - 1);
				}
				for (int k = 0; k < order - 1; k++)
				{
					array[k] = null;
				}
				array = null;
				result = num;
			}
			return result;
		}

		/// <summary>
		/// Float adjugate inverse with the same rules as the double form: Y must be distinct from
		/// A, and a zero determinant gives infinite or NaN entries.
		/// </summary>
		public static void InvertMatrix(float[][] A, int order, float[][] Y)
		{
			float num = 1f / MELNOTORMath.CalcDeterminant(A, order);
			float[] array = new float[(order - 1) * (order - 1)];
			float[][] array2 = new float[order - 1][];
			for (int i = 0; i < order - 1; i++)
			{
				array2[i] = new float[order - 1];
				for (int j = 0; j < order - 1; j++)
				{
					array2[i][j] = array[i * (order - 1) + j];
				}
			}
			for (int k = 0; k < order; k++)
			{
				for (int l = 0; l < order; l++)
				{
					MELNOTORMath.GetMinor(A, array2, k, l, order);
					Y[l][k] = num * MELNOTORMath.CalcDeterminant(array2, order - 1);
					if ((l + k) % 2 == 1)
					{
						Y[l][k] = -Y[l][k];
					}
				}
			}
			array2[0] = null;
			array2 = null;
		}

		/// <summary>
		/// Same product as the double form; mm must not be b.
		/// </summary>
		public static void TransformPoint(float[][] a, float[] b, int order, float[] mm)
		{
			for (int i = 0; i < order; i++)
			{
				mm[i] = 0f;
				for (int j = 0; j < order; j++)
				{
					mm[i] += a[i][j] * b[j];
				}
			}
		}

		public static unsafe float[] Vec3Sub(float* v1, float* v2)
		{
			return new float[]
			{
				*v1 - *v2,
				*(float*)((IntPtr)v1 + 4) - ((*(float*)((IntPtr)v2 + 4))),
				*(float*)((IntPtr)v1 + 8) - ((*(float*)((IntPtr)v2 + 8)))
			};
		}

		public static float[] Vec3Sub(float[] v1, float[] v2)
		{
			float[] array = new float[]
			{
				v1[0] - v2[0],
				v1[1] - v2[1],
				v1[2] - v2[2]
			};
			return array;
		}

		/// <summary>
		/// Loops over all three components; sub may be v1 or v2, because each index reads its own
		/// inputs before writing.
		/// </summary>
		public static void Vec3Sub(float[] v1, float[] v2, float[] sub)
		{
			for (int i = 0; i < 3; i++)
			{
				sub[i] = v1[i] - v2[i];
			}
		}

		public static unsafe void Vec3SubScaled(float* v1, float scale, float* v2, float[] sub)
		{
			for (int i = 0; i < 3; i++)
			{
				sub[i] = v1[i] - scale * v2[i];
			}
		}

		public static void Vec3SubScaled(float[] v1, float scale, float[] v2, float[] sub)
		{
			for (int i = 0; i < 3; i++)
			{
				sub[i] = v1[i] - scale * v2[i];
			}
		}

		public static void Vec3Scale(float[] v1, float scale, float[] v2)
		{
			for (int i = 0; i < 3; i++)
			{
				v2[i] = v1[i] * scale;
			}
		}

		public static float[] Vec3Cross(float[] v1, float[] v2)
		{
			float[] array = new float[3];
			MELNOTORMath.Vec3Cross(v1, v2, array);
			return array;
		}

		/// <summary>
		/// As in the double form, w must not be v1 or v2.
		/// </summary>
		public static void Vec3Cross(float[] v1, float[] v2, float[] w)
		{
			w[0] = v1[1] * v2[2] - v1[2] * v2[1];
			w[1] = v1[2] * v2[0] - v1[0] * v2[2];
			w[2] = v1[0] * v2[1] - v1[1] * v2[0];
		}

		/// <summary>
		/// Squares and the root are computed in double and the result is rounded to float.
		/// </summary>
		public static float Vec3Distance(float[] v1, float[] v2)
		{
			return (float)Math.Sqrt(Math.Pow((double)(v1[0] - v2[0]), 2.0) + Math.Pow((double)(v1[1] - v2[1]), 2.0) + Math.Pow((double)(v1[2] - v2[2]), 2.0));
		}

		public static unsafe float Vec3Distance(float* v1, float* v2)
		{
			return (float)Math.Sqrt(Math.Pow((double)(*v1 - *v2), 2.0) + Math.Pow((double)(*(float*)((IntPtr)v1 + 4) - *(float*)((IntPtr)v2 + 4)), 2.0) + Math.Pow((double)(*(float*)((IntPtr)v1 + 8) - *(float*)((IntPtr)v2 + 8)), 2.0));
		}

		public static float Vec3DistanceNoSquare(float[] v1, float[] v2)
		{
			return (v1[0] - v2[0]) * (v1[0] - v2[0]) + (v1[1] - v2[1]) * (v1[1] - v2[1]) + (v1[2] - v2[2]) * (v1[2] - v2[2]);
		}

		public static unsafe float Vec3DistanceNoSquare(float* v1, float* v2)
		{
			return (*v1 - *v2) * (*v1 - *v2) + (*(float*)((IntPtr)v1 + 4) - ((*(float*)((IntPtr)v2 + 4)))) * (*(float*)((IntPtr)v1 + 4) - ((*(float*)((IntPtr)v2 + 4)))) + (*(float*)((IntPtr)v1 + 8) - ((*(float*)((IntPtr)v2 + 8)))) * (*(float*)((IntPtr)v1 + 8) - ((*(float*)((IntPtr)v2 + 8))));
		}

		public static float Vec3Mod(float[] v1)
		{
			return (float)Math.Sqrt((double)(v1[0] * v1[0] + v1[1] * v1[1] + v1[2] * v1[2]));
		}

		public static float Vec3ModNoSqtr(float[] v1)
		{
			return v1[0] * v1[0] + v1[1] * v1[1] + v1[2] * v1[2];
		}

		/// <summary>
		/// Same rules as the double Unitize: a zero vector is left unchanged and 0 is returned;
		/// otherwise every element of the array is divided.
		/// </summary>
		public static float Vec3Unitize(float[] v1)
		{
			float num = MELNOTORMath.Vec3Mod(v1);
			bool flag = num == 0f;
			float result;
			if (flag)
			{
				result = 0f;
			}
			else
			{
				for (int i = 0; i < v1.Length; i++)
				{
					v1[i] /= num;
				}
				result = num;
			}
			return result;
		}

		public static float Vec3Unitize(float[] v1, float[] v2)
		{
			float num = MELNOTORMath.Vec3Mod(v1);
			bool flag = num == 0f;
			float result;
			if (flag)
			{
				result = 0f;
			}
			else
			{
				for (int i = 0; i < v1.Length; i++)
				{
					v2[i] = v1[i] / num;
				}
				result = num;
			}
			return result;
		}

		public static void Negate(float[] v1, float[] v2)
		{
			for (int i = 0; i < 3; i++)
			{
				v2[i] = -v1[i];
			}
		}

		public static float[] Vec3MidPoint(float[] v1, float[] v2)
		{
			return new float[]
			{
				(v1[0] + v2[0]) / 2f,
				(v1[1] + v2[1]) / 2f,
				(v1[2] + v2[2]) / 2f
			};
		}

		public static void Vec3MidPoint(float[] v1, float[] v2, float[] v3)
		{
			v3[0] = (v1[0] + v2[0]) / 2f;
			v3[1] = (v1[1] + v2[1]) / 2f;
			v3[2] = (v1[2] + v2[2]) / 2f;
		}

		public static float Vec3Dot(float[] v1, float[] v2)
		{
			return v1[0] * v2[0] + v1[1] * v2[1] + v1[2] * v2[2];
		}

		public unsafe static float Vec3Dot(float* v1, float* v2)
		{
			return *v1 * *v2 + *(float*)((IntPtr)v1 + 4) * *(float*)((IntPtr)v2 + 4) + *(float*)((IntPtr)v1 + 8) * *(float*)((IntPtr)v2 + 8);
		}

		/// <summary>
		/// The float ratio is widened to double before it is compared with aa.
		/// </summary>
		public static bool IsParallel(float[] v1, float[] v2)
		{
			return Math.Abs(MELNOTORMath.Vec3Dot(v1, v2)) / (MELNOTORMath.Vec3Mod(v1) * MELNOTORMath.Vec3Mod(v2)) > MELNOTORMath.aa;
		}

		public static bool IsParallel(float[] v1, float[] v2, float angleTol)
		{
			return Math.Abs(MELNOTORMath.Vec3Dot(v1, v2)) / (MELNOTORMath.Vec3Mod(v1) * MELNOTORMath.Vec3Mod(v2)) > angleTol;
		}

		public static float[] IdentiMatF()
		{
			return new float[]
			{
				1f,
				0f,
				0f,
				0f,
				0f,
				1f,
				0f,
				0f,
				0f,
				0f,
				1f,
				0f,
				0f,
				0f,
				0f,
				1f
			};
		}

		public static void IdentiMat(float[] Mat)
		{
			Mat[0] = (Mat[5] = (Mat[10] = (Mat[15] = 1f)));
			Mat[1] = (Mat[2] = (Mat[3] = (Mat[4] = (Mat[6] = (Mat[7] = (Mat[8] = (Mat[9] = (Mat[11] = (Mat[12] = (Mat[13] = (Mat[14] = 0f)))))))))));
		}

		public static void invertMatrix(float[] orig, float[] inverse)
		{
			float[] array = new float[16];
			array[0] = orig[0];
			array[1] = orig[4];
			array[2] = orig[8];
			array[3] = 0f;
			array[4] = orig[1];
			array[5] = orig[5];
			array[6] = orig[9];
			array[7] = 0f;
			array[8] = orig[2];
			array[9] = orig[6];
			array[10] = orig[10];
			array[11] = 0f;
			for (int i = 0; i < 3; i++)
			{
				array[12 + i] = -orig[12] * orig[i * 4] - orig[13] * orig[1 + i * 4] - orig[14] * orig[2 + i * 4];
			}
			array[15] = 1f;
			for (int j = 0; j < 16; j++)
			{
				inverse[j] = array[j];
			}
			array = null;
		}

		/// <summary>
		/// Returns the 8 corners of a box laid out as [minX,minY,minZ,maxX,maxY,maxZ]. Corners 0-3
		/// lie on the min-z face, going (min,min), (max,min), (max,max), (min,max) in x and y;
		/// corners 4-7 repeat that order on the max-z face. The three flag tables pick min (0) or
		/// max (1) for x, y and z.
		/// </summary>
		public static float[][] BoxTo8Points(float[] box)
		{
			float[] array = new float[]
			{
				box[3] - box[0],
				box[4] - box[1],
				box[5] - box[2]
			};
			float[] array2 = new float[]
			{
				0f,
				1f,
				1f,
				0f,
				0f,
				1f,
				1f,
				0f
			};
			float[] array3 = new float[]
			{
				0f,
				0f,
				1f,
				1f,
				0f,
				0f,
				1f,
				1f
			};
			float[] array4 = new float[]
			{
				0f,
				0f,
				0f,
				0f,
				1f,
				1f,
				1f,
				1f
			};
			float[][] array5 = new float[8][];
			for (int i = 0; i < 8; i++)
			{
				array5[i] = new float[]
				{
					box[0] + array2[i] * array[0],
					box[1] + array3[i] * array[1],
					box[2] + array4[i] * array[2]
				};
			}
			return array5;
		}

		/// <summary>
		/// Example: box [0,0,0,4,2,6] gives midPoint (2,1,3) and HalfLens (2,1,3).
		/// </summary>
		public static void ExtractBoxInfo(float[] box, out float[] midPoint, out float[] HalfLens)
		{
			midPoint = new float[]
			{
				(box[3] + box[0]) / 2f,
				(box[4] + box[1]) / 2f,
				(box[5] + box[2]) / 2f
			};
			HalfLens = new float[]
			{
				(box[3] - box[0]) / 2f,
				(box[4] - box[1]) / 2f,
				(box[5] - box[2]) / 2f
			};
		}

		/// <summary>
		/// Float form of the rotated-box bounds; midPoint and HalfLens have the same form that
		/// ExtractBoxInfo produces.
		/// </summary>
		public static void EvalRotatedBox(float[] MatR2, float[] midPoint, float[] HalfLens, ref float[] RotBox)
		{
			RotBox = null;
			RotBox = new float[6];
			RotBox[0] = 3.40282347E+38f;
			RotBox[1] = 3.40282347E+38f;
			RotBox[2] = 3.40282347E+38f;
			RotBox[3] = -3.40282347E+38f;
			RotBox[4] = -3.40282347E+38f;
			RotBox[5] = -3.40282347E+38f;
			float[] array = MELNOTORMath.TransformPoint(midPoint, MatR2);
			for (int i = 0; i < 3; i++)
			{
				float num = Math.Abs(HalfLens[0] * MatR2[i]) + Math.Abs(HalfLens[1] * MatR2[i + 4]) + Math.Abs(HalfLens[2] * MatR2[i + 8]);
				RotBox[i] = array[i] - num;
				RotBox[3 + i] = array[i] + num;
			}
			array = null;
		}

		public static float[] MultMat(float[] a, float[] b)
		{
			float[] array = new float[16];
			for (int i = 0; i < 4; i++)
			{
				for (int j = 0; j < 4; j++)
				{
					array[j + 4 * i] = a[4 * i] * b[j] + a[4 * i + 1] * b[4 + j] + a[4 * i + 2] * b[8 + j] + a[4 * i + 3] * b[12 + j];
				}
			}
			return array;
		}

		/// <summary>
		/// Allocates a new mm, so an array the caller passed in is replaced, not filled.
		/// </summary>
		public static void MultMat(float[] a, float[] b, out float[] mm)
		{
			mm = new float[16];
			for (int i = 0; i < 4; i++)
			{
				for (int j = 0; j < 4; j++)
				{
					mm[j + 4 * i] = a[4 * i] * b[j] + a[4 * i + 1] * b[4 + j] + a[4 * i + 2] * b[8 + j] + a[4 * i + 3] * b[12 + j];
				}
			}
		}

		public static float TransformPointZOnly(float[] orig, float[] Matrix)
		{
			return orig[0] * Matrix[2] + orig[1] * Matrix[6] + orig[2] * Matrix[10] + Matrix[14];
		}

		public unsafe static void TransformPoint(float* orig, float[] Matrix, float[] transform)
		{
			for (int i = 0; i < 3; i++)
			{
				transform[i] = *orig * Matrix[i] + *(float*)((IntPtr)orig + 4) * Matrix[i + 4] + *(float*)((IntPtr)orig + 8) * Matrix[i + 8] + Matrix[12 + i];
			}
		}

		public unsafe static void TransformPoint(float* orig, double[] Matrix, float* transform)
		{
			for (int i = 0; i < 3; i++)
			{
				transform[i] = (float)(*orig * Matrix[i] + *(float*)((IntPtr)orig + 4) * Matrix[i + 4] + *(float*)((IntPtr)orig + 8) * Matrix[i + 8] + Matrix[12 + i]);
			}
		}

		/// <summary>
		/// If an exception occurs, diagnostic strings are passed to Macro.g_f_f and the partly
		/// filled array is returned instead of the exception being rethrown; entries never reached
		/// stay 0.
		/// </summary>
		public static float[] TransformPoint(float[] orig, float[] Matrix)
		{
			float[] array = new float[3];
			try
			{
				for (int i = 0; i < 3; i++)
				{
					for (int j = 0; j < 3; j++)
					{
						array[i] += orig[j] * Matrix[i + j * 4];
					}
					array[i] += Matrix[12 + i];
				}
			}
			catch (Exception)
			{
				string str = (orig == null).ToString() + "  " + (Matrix == null).ToString();
				Macro.g_f_f(str);
				Macro.g_f_f("OO=" + orig.Length);
				Macro.g_f_f("Matrix=" + Matrix.Length);
			}
			return array;
		}

		/// <summary>
		/// Also catches and reports exceptions; transform is written after the catch with whatever
		/// the buffer holds.
		/// </summary>
		public static void TransformPoint(float[] orig, float[] Matrix, float[] transform)
		{
			float[] array = new float[3];
			try
			{
				for (int i = 0; i < 3; i++)
				{
					array[i] = 0f;
					for (int j = 0; j < 3; j++)
					{
						array[i] += orig[j] * Matrix[i + j * 4];
					}
					array[i] += Matrix[12 + i];
				}
			}
			catch (Exception)
			{
				string str = (orig == null).ToString() + "  " + (Matrix == null).ToString();
				Macro.g_f_f(str);
				Macro.g_f_f("OO=" + orig.Length);
				Macro.g_f_f("Matrix=" + Matrix.Length);
			}
			for (int k = 0; k < 3; k++)
			{
				transform[k] = array[k];
			}
		}

		public static float[] TransformVector(float[] orig, float[] Matrix)
		{
			float[] array = new float[3];
			for (int i = 0; i < 3; i++)
			{
				array[i] = orig[0] * Matrix[i] + orig[1] * Matrix[i + 4] + orig[2] * Matrix[i + 8];
			}
			return array;
		}

		public static void TransformVector(float[] orig, float[] Matrix, float[] transform)
		{
			float[] array = new float[3];
			for (int i = 0; i < 3; i++)
			{
				array[i] = orig[0] * Matrix[i] + orig[1] * Matrix[i + 4] + orig[2] * Matrix[i + 8];
			}
			for (int i = 0; i < 3; i++)
			{
				transform[i] = array[i];
			}
		}

		/// <summary>
		/// Float form of the Z-based frame completion. Axis[1] is newly allocated and the cross
		/// products write into existing arrays; Axis[2] is only read.
		/// </summary>
		public static void AxisFromZ(float[][] Axis)
		{
			Axis[0] = new float[]
			{
				1f,
				0f,
				0f
			};
			Axis[1] = new float[3];
			// Same degenerate-axis branch as the double form, with the test done in double here.
			bool flag = Math.Abs((double)Axis[2][0]) == 1.0;
			if (flag)
			{
				Axis[0][0] = 0f;
				Axis[0][1] = 1f;
				MELNOTORMath.Vec3Cross(Axis[2], Axis[0], Axis[1]);
			}
			else
			{
				MELNOTORMath.Vec3Cross(Axis[2], Axis[0], Axis[1]);
				MELNOTORMath.Vec3Unitize(Axis[1]);
				MELNOTORMath.Vec3Cross(Axis[1], Axis[2], Axis[0]);
			}
		}

		/// <summary>
		/// Same column layout as the double ObjectMatrix.
		/// </summary>
		public static void ObjectMatrix(float[] origin, float[][] Axis, float[] Matrix)
		{
			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					Matrix[j * 4 + i] = Axis[j][i];
				}
				Matrix[12 + i] = origin[i];
				Matrix[3] = (Matrix[7] = (Matrix[11] = 0f));
				Matrix[15] = 1f;
			}
		}

		/// <summary>
		/// Float line-plane intersection with the same formula and the same exact-zero parallel
		/// test.
		/// </summary>
		public static bool IntersectionLineFace(float[] pV0, float[] dir, float a, float b, float c, float d, float[] pVertexResult)
		{
			float num = a * dir[0] + b * dir[1] + c * dir[2];
			bool result;
			bool flag = (double)num == 0.0;
			if (flag)
			{
				result = false;
			}
			else
			{
				float num2 = -(a * pV0[0] + b * pV0[1] + c * pV0[2] + d);
				float num3 = num2 / num;
				for (int i = 0; i < 3; i++)
				{
					pVertexResult[i] = pV0[i] + num3 * dir[i];
				}
				result = true;
			}
			return result;
		}

		public static float Vec2Cross(float[] v1, float[] v2)
		{
			return v1[0] * v2[1] - v1[1] * v2[0];
		}

		/// <summary>
		/// Float form of the segment crossing test, with the same requirement that subT = S1 - E1
		/// and sub = S2 - E2.
		/// </summary>
		public static bool SegmentIntersection2D(float[] S1, float[] E1, float[] S2, float[] E2, float[] subT, float[] sub, float[] res)
		{
			float[] array = new float[]
			{
				Math.Min(S1[0], E1[0]),
				Math.Min(S1[1], E1[1]),
				Math.Max(S1[0], E1[0]),
				Math.Max(S1[1], E1[1])
			};
			float[] array2 = new float[]
			{
				Math.Min(S2[0], E2[0]),
				Math.Min(S2[1], E2[1]),
				Math.Max(S2[0], E2[0]),
				Math.Max(S2[1], E2[1])
			};
			bool flag = array[2] <= array2[0] || array[3] <= array2[1] || array[0] >= array2[2] || array[1] >= array2[3];
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				float num = subT[0] * sub[1] - subT[1] * sub[0];
				bool flag2 = Math.Abs(num) < MELNOTORMath.EPS2;
				if (flag2)
				{
					result = false;
				}
				else
				{
					float num2 = (sub[0] * (S1[0] * E1[1] - S1[1] * E1[0]) - subT[0] * (S2[0] * E2[1] - S2[1] * E2[0])) / num;
					float num3 = (sub[1] * (S1[0] * E1[1] - S1[1] * E1[0]) - subT[1] * (S2[0] * E2[1] - S2[1] * E2[0])) / num;
					// With num at 1, the bound multiplications below leave the bounds unchanged,
					// so the range checks match those of the double overload.
					num = 1f;
					bool flag3 = Math.Abs(subT[0]) > Math.Abs(subT[1]);
					if (flag3)
					{
						bool flag4 = num2 < (array[0] + MELNOTORMath.tolL) * num || num2 > (array[2] - MELNOTORMath.tolL) * num;
						if (flag4)
						{
							result = false;
							return result;
						}
					}
					else
					{
						bool flag5 = num3 < (array[1] + MELNOTORMath.tolL) * num || num3 > (array[3] - MELNOTORMath.tolL) * num;
						if (flag5)
						{
							result = false;
							return result;
						}
					}
					bool flag6 = Math.Abs(sub[0]) > Math.Abs(sub[1]);
					if (flag6)
					{
						bool flag7 = num2 < (array2[0] + MELNOTORMath.tolL) * num || num2 > (array2[2] - MELNOTORMath.tolL) * num;
						if (flag7)
						{
							result = false;
							return result;
						}
					}
					else
					{
						bool flag8 = num3 < (array2[1] + MELNOTORMath.tolL) * num || num3 > (array2[3] - MELNOTORMath.tolL) * num;
						if (flag8)
						{
							result = false;
							return result;
						}
					}
					if (res != null)
					{
						res[0] = num2;
						res[1] = num3;
					}
					array = null;
					result = true;
				}
			}
			return result;
		}

		public static float Vec3DistanceNoSquare2D(float[] pVertex1, float[] pVertex2)
		{
			return (pVertex1[0] - pVertex2[0]) * (pVertex1[0] - pVertex2[0]) + (pVertex1[1] - pVertex2[1]) * (pVertex1[1] - pVertex2[1]);
		}

		public static float Vec2Dot(float[] v1, float[] v2)
		{
			return v1[0] * v2[0] + v1[1] * v2[1];
		}

		public static float[] Vec2Sub(float[] v1, float[] v2)
		{
			return new float[]
			{
				v1[0] - v2[0],
				v1[1] - v2[1]
			};
		}

		public static void Vec2Sub(float[] v1, float[] v2, float[] v3)
		{
			v3[0] = v1[0] - v2[0];
			v3[1] = v1[1] - v2[1];
		}

		public static float[] Vec2MidPoint(float[] v1, float[] v2)
		{
			return new float[]
			{
				(v1[0] + v2[0]) * 0.5f,
				(v1[1] + v2[1]) * 0.5f
			};
		}

		public static void Vec2MidPoint(float[] v1, float[] v2, float[] v3)
		{
			v3[0] = (v1[0] + v2[0]) * 0.5f;
			v3[1] = (v1[1] + v2[1]) * 0.5f;
		}

		public static float Vec2Unitize(float[] v1)
		{
			float num = (float)Math.Sqrt((double)(v1[0] * v1[0] + v1[1] * v1[1]));
			v1[0] /= num;
			v1[1] /= num;
			return num;
		}

		/// <summary>
		/// Float form of the clamped projection; the same example holds: (1,3) against (0,0)-(4,0)
		/// gives 9.
		/// </summary>
		public static float Vec3DistanceNoSquareVertexToSegment2D(float[] pVertex, float[] pVa, float[] pVb, float[] pProjected)
		{
			float[] v = new float[]
			{
				pVertex[0] - pVa[0],
				pVertex[1] - pVa[1]
			};
			float[] v2 = new float[]
			{
				pVb[0] - pVa[0],
				pVb[1] - pVa[1]
			};
			float num = MELNOTORMath.Vec3DistanceNoSquare2D(pVa, pVb);
			float num2 = MELNOTORMath.Vec2Dot(v, v2) / num;
			for (int i = 0; i < 2; i++)
			{
				pProjected[i] = pVa[i] + Math.Max(Math.Min(num2, 1f), 0f) * v2[i];
			}
			return MELNOTORMath.Vec3DistanceNoSquare2D(pProjected, pVertex);
		}

		/// <summary>
		/// Float circumcircle test with the same three branches as the double form.
		/// </summary>
		public static bool InCircle2D(float[] p, float[] pp1, float[] pp2, float[] pp3)
		{
			float[] v = new float[]
			{
				pp2[0] - pp1[0],
				pp2[1] - pp1[1]
			};
			float[] v2 = new float[]
			{
				pp3[0] - pp2[0],
				pp3[1] - pp2[1]
			};
			float num2;
			float num3;
			float num4;
			float num5;
			float num6;
			float num7;
			float num8;
			float num9;
			bool flag = Math.Abs(v[1]) < MELNOTORMath.EPS;
			if (flag)
			{
				num4 = -v2[0] / v2[1];
				num6 = (pp2[0] + pp3[0]) * 0.5f;
				num8 = (pp2[1] + pp3[1]) * 0.5f;
				num2 = (pp2[0] + pp1[0]) * 0.5f;
				num3 = num4 * (num2 - num6) + num8;
			}
			else
			{
				bool flag2 = Math.Abs(pp3[1] - pp2[1]) < MELNOTORMath.EPS;
				if (flag2)
				{
					num5 = -v[0] / v[1];
					num7 = (pp1[0] + pp2[0]) * 0.5f;
					num9 = (pp1[1] + pp2[1]) * 0.5f;
					num2 = (pp3[0] + pp2[0]) * 0.5f;
					num3 = num5 * (num2 - num7) + num9;
				}
				else
				{
					num5 = -v[0] / v[1];
					num4 = -v2[0] / v2[1];
					num7 = (pp1[0] + pp2[0]) * 0.5f;
					num6 = (pp2[0] + pp3[0]) * 0.5f;
					num9 = (pp1[1] + pp2[1]) * 0.5f;
					num8 = (pp2[1] + pp3[1]) * 0.5f;
					num2 = (num5 * num7 - num4 * num6 + num8 - num9) / (num5 - num4);
					num3 = num5 * (num2 - num7) + num9;
				}
			}
			float num11 = pp2[0] - num2;
			float num12 = pp2[1] - num3;
			// The scale factor here is 1, so unlike the double overload a point exactly on the
			// circle counts as inside.
			float num13 = (num11 * num11 + num12 * num12) * 1f;
			num11 = p[0] - num2;
			num12 = p[1] - num3;
			return num11 * num11 + num12 * num12 <= num13;
		}

		/// <summary>
		/// Same counterclockwise, strictly positive rule as the double VertexInFace2D.
		/// </summary>
		public static bool VertexInFace2D(float[] pV, float[] v1, float[] v2, float[] v3)
		{
			float[] v4 = MELNOTORMath.Vec2Sub(pV, v1);
			float[] v5 = MELNOTORMath.Vec2Sub(pV, v2);
			float[] v6 = MELNOTORMath.Vec2Sub(pV, v3);
			float num = MELNOTORMath.Vec2Cross(v4, v5);
			float num2 = MELNOTORMath.Vec2Cross(v5, v6);
			float num3 = MELNOTORMath.Vec2Cross(v6, v4);
			bool result = num > 0f && num2 > 0f && num3 > 0f;
			v4 = null;
			v5 = null;
			v6 = null;
			return result;
		}

		/// <summary>
		/// Same normal-agreement rule as the double VertexInFace.
		/// </summary>
		public static bool VertexInFace(float[] pV, float[] v1, float[] v2, float[] v3)
		{
			float[] v4 = MELNOTORMath.Vec3Sub(pV, v1);
			float[] v5 = MELNOTORMath.Vec3Sub(pV, v2);
			float[] v6 = MELNOTORMath.Vec3Sub(pV, v3);
			float[] v7 = MELNOTORMath.Vec3Cross(v4, v5);
			float[] v8 = MELNOTORMath.Vec3Cross(v5, v6);
			float[] v9 = MELNOTORMath.Vec3Cross(v6, v4);
			bool result = MELNOTORMath.Vec3Dot(v7, v8) >= 0f && MELNOTORMath.Vec3Dot(v8, v9) >= 0f && MELNOTORMath.Vec3Dot(v7, v9) >= 0f;
			v4 = null;
			v5 = null;
			v6 = null;
			v7 = null;
			v8 = null;
			v9 = null;
			return result;
		}

		public static bool Equals2D(float[] p, float[] pNew)
		{
			return Math.Abs(p[0] - pNew[0]) < MELNOTORMath.EPS && Math.Abs(p[1] - pNew[1]) < MELNOTORMath.EPS;
		}

		/// <summary>
		/// Cosine threshold for IsParallel. Static fields are initialized before any member of the
		/// class is used, so declaring them after the methods does no harm.
		/// </summary>
		private static double aa = Math.Cos(0.0010000000474974513);

		/// <summary>
		/// End margin for the segment range checks in SegmentIntersection2D.
		/// </summary>
		private static double tolL = 1E-16;

		/// <summary>
		/// Smallest direction cross product that SegmentIntersection2D treats as non-parallel.
		/// </summary>
		private static double EPS2 = 1E-16;

		/// <summary>
		/// Tolerance for horizontal-edge detection in InCircle2D and for Equals2D.
		/// </summary>
		private static double EPS = 2.220446049250313E-08;

		/// <summary>
		/// Half-angle factor used by RotateAroundAxis.
		/// </summary>
		private static double punto5 = 0.5;
		private static double uno = 1.0;

		/// <summary>
		/// Together with uno, the factor in RotateAroundAxis's quaternion matrix terms 1 - 2(...)
		/// and 2(...).
		/// </summary>
		private static double due = 2.0;

		/// <summary>
		/// Two pi as a float; it is public and not readonly, so other code can assign it.
		/// </summary>
		public static float PI2 = System.Convert.ToSingle(6.283185307179586);

		private static float tolLF = 1E-08f;

		private static float EPS2F = 1E-08f;

		private static float EPSF = 2.220446E-08f;
	}
}
