using System;
using System.Collections.Generic;

namespace MileLin
{
	internal partial class Tassellate
	{
		/// <summary>
		/// Returns the vertex at (u,v), adding it unless one is already there: among the loop vertices
		/// when Loops is given, else among all vertices. u and v are in the scaled parameter space of
		/// Vertex (multu, multv); the surface is evaluated at the unscaled values. A vertex added while
		/// indiciOrd is given is also listed there (vc2 counts the list) for the triangulation.
		/// </summary>
		internal unsafe int AddVertexCheck(double u, double v, List<LoopBly> Loops, double* Vertex, int[] indiciOrd, ref int vc2, float[] vertici, float[] normali, ref int vc, int copyFrom)
		{
			const double eps = 1e-9;
			if (Loops != null)
			{
				foreach (LoopBly L in Loops)
					foreach (DelaEdge E in L.Ed)
						if (Math.Abs(Vertex[E.p1 * 2] - u) < eps && Math.Abs(Vertex[E.p1 * 2 + 1] - v) < eps)
							return E.p1;
			}
			else
			{
				for (int i = 0; i < vc; i++)
					if (Math.Abs(Vertex[i * 2] - u) < eps && Math.Abs(Vertex[i * 2 + 1] - v) < eps)
						return i;
			}
			int n = this.AddVertexNoCheck(u / this.multu, v / this.multv, Vertex, vertici, normali, ref vc, copyFrom);
			Vertex[n * 2] = u;
			Vertex[n * 2 + 1] = v;
			if (indiciOrd != null)
				indiciOrd[vc2++] = n;
			return n;
		}
	}
}
