/*
 * Tessellates one trimmed parametric surface into triangles. Trim loops arrive as edges over a raw
 * buffer of interleaved (u,v) doubles, and the vertici and normali float arrays grow in step with
 * that buffer under the shared counter vc. TassellateSurfaceStart is the entry point. It calls
 * FillGrid to build a list of parameter values for each direction and PreTassellate to rescale
 * coordinates for the surface type. Periodic surfaces first go through CutPeriodicSpace and
 * SplitLoop so that every group becomes a flat region Delaunay can handle, and each group is then
 * triangulated by TassellateSurface. Finally ExtractFloatArray undoes the multu/multv scaling to
 * produce the uv output, so PreTassellate must run before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OpenTK;
using System.Windows.Forms;
using System.Diagnostics;

namespace MileLin
{
	internal partial class Tassellate
	{
		/// <summary>
		/// Parameter value at which a periodic direction is cut open. TassellateSurfaceStart resets
		/// it to zero before FillGrid, and CrossCut, FindCutPoints and FixLineLoopsBorders measure
		/// distances from it.
		/// </summary>
		internal double cutParam;
		/// <summary>
		/// Same array reference as surfData.limits. FillGrid reads entries 0 and 1 as the range of
		/// the first parameter and entries 2 and 3 as the range of the second.
		/// </summary>
		double[] limits;
		Surf surfData;
		public static bool showF = false;
		internal bool reversedFace;
		[DebuggerStepThrough]
		internal Tassellate(Surf S)
		{
			// Both fields share the surface's limits array, so later writes to its entries are
			// seen by both. TassellateSurfaceStart replaces the array on both together so that
			// they stay in step.
			this.surfData = S;
			this.limits = this.surfData.limits;
		}

		/// <summary>
		/// Compiled away unless DEBUG_Tassel is defined. It prints each of the vc vertices as its
		/// index followed by the u and v read from the interleaved buffer.
		/// </summary>
		[DebuggerStepThrough]
		[Conditional("DEBUG_Tassel")]
		private unsafe void scriviVertici(string S, double* Vertex, int vc)
		{
			Macro.g_f_f("XXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXX   " + S);
			for (int i = 0; i < vc; ++i)
			{
				Macro.g_f_f("N=" + i + "   " + Vertex[i * 2] + "   " + Vertex[i * 2 + 1]);
			}
		}

		/// <summary>
		/// Debug-only dump that prints the loop count, then hands each loop to scriviVerticiLoop.
		/// </summary>
		[DebuggerStepThrough]
		[Conditional("DEBUG_Tassel")]
		private unsafe void scriviVerticiLoops(string S, System.Collections.Generic.List<LoopBly> Loops, double* Vertex, int vc)
		{
			Macro.g_f_f("LLLLLLLLLLLLLLLLLLLLLLL   " + S + "   " + Loops.Count);
			for (int L = 0; L < Loops.Count; L++)
			{
				this.scriviVerticiLoop(S, Loops[L], Vertex, vc);
			}
		}

		/// <summary>
		/// Debug-only dump that prints, for each edge, the (u,v) of both endpoints and then their
		/// vertex indices p1 and p2.
		/// </summary>
		[Conditional("DEBUG_Tassel")]
		private unsafe void scriviVerticiLoop(string S, LoopBly Loop, double* Vertex, int vc)
		{
			Macro.g_f_f("TTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTT  " + S + "   " + Loop.Ed.Count);
			for (int j = 0; j < Loop.Ed.Count; j++)
			{
				Macro.g_f_f(string.Concat(new object[]
					{
						Vertex[Loop.Ed[j].p1 * 2],
						"      ",
						Vertex[Loop.Ed[j].p1 * 2 + 1],
						"      ",
						Vertex[Loop.Ed[j].p2 * 2],
						"      ",
						Vertex[Loop.Ed[j].p2 * 2 + 1],
						" ----   ",
						Loop.Ed[j].p1,
						"    ",
						Loop.Ed[j].p2
					}));
			}
		}

		/// <summary>
		/// Builds the float uv output from the first nvx2 doubles, at even slots for u and odd
		/// slots for v. It divides by multu and multv to undo PreTassellate's scaling. For periodic
		/// NURBS surfaces it then wraps each value that lies outside [0,1] by exactly one unit:
		/// -0.2 becomes 0.8 and 1.3 becomes 0.3, while a value such as 2.5 stays outside after the
		/// single shift.
		/// </summary>
		private unsafe float[] ExtractFloatArray(double* Vertex, int nvx2)
		{
			float[] F = new float[nvx2];
			// An exact comparison is enough here because multu is either its initial 1.0 or a
			// constant assigned in PreTassellate.
			if (this.multu == 1.0)
			{
				for (int i = 0; i < nvx2; i += 2)
				{
					F[i] = Convert.ToSingle(Vertex[i]);
				}
			}else
			{
				for (int j = 0; j < nvx2; j += 2)
				{
					F[j] = Convert.ToSingle(Vertex[j] / this.multu);
				}
			}
			if (this.multv == 1.0)
			{
				for (int k = 1; k < nvx2; k += 2)
				{
					F[k] = Convert.ToSingle(Vertex[k]);
				}
			}
			else
			{
				for (int l = 1; l < nvx2; l += 2)
				{
					F[l] = Convert.ToSingle(Vertex[l] / this.multv);
				}
			}
			// Wrapping applies only to NurbsSurf instances. Other periodic surface types keep
			// whatever values the loops produced.
			if (this.surfData.periodic[0] || this.surfData.periodic[1])
			{
				if (this.surfData is NurbsSurf)
				{
					if (this.surfData.periodic[0])
					{
						for (int m = 0; m < nvx2; m += 2)
						{
							if (F[m] < 0)	F[m]++;else	if (F[m] > 1)	F[m]--;
						}
					}
					if (this.surfData.periodic[1])
					{
						for (int n = 1; n < nvx2; n += 2)
						{
							if (F[n] < 0)	F[n]++;else	if (F[n] > 1)	F[n]--;
						}
					}
				}
			}
			return F;
		}

		/// <summary>
		/// vc is both input and output. On entry it counts the boundary vertices already stored in
		/// Vertex, and it grows as grid and seam vertices are added. Vertex, vertici and normali
		/// must have room for every vertex added later, because AddVertexNoCheck writes without
		/// bounds checks. On return, Triangle and tc hold the triangles and uvf holds 2*vc floats,
		/// or null in the early exits.
		/// </summary>
		public unsafe void TassellateSurfaceStart(out DelaTriangle[] Triangle, out int tc, System.Collections.Generic.List<LoopBly> Loops, double* Vertex, float[] vertici, float[] normali, ref int vc, out float[] uvf, bool createIndex)
		{
			// One or two vertices cannot form a triangle. The one exception is a type 16 surface
			// (a CylinderSurface in FillGrid) trimmed by a single loop of two equal curves. That
			// case is turned into an untrimmed patch spanning a full turn.
			if (vc < 3 && vc > 0)
			{
				if (this.surfData.type == 16 && Loops.Count == 1 && Loops[0].EL.Count == 2 && Utility.EqualCurve(Loops[0].EL[0].CBly, Loops[0].EL[1].CBly))
				{
					double dummy = 0.0;
					double[] parry = new double[2];
					double[] U = new double[3];
					// Only the second parameter of each curve endpoint is kept, in parry. The two
					// values are sorted ascending so they can serve as limits[2] and limits[3].
					this.surfData.evaluateUV(Loops[0].EL[0].start, ref dummy, ref parry[0], U);
					this.surfData.evaluateUV(Loops[0].EL[0].end, ref dummy, ref parry[1], U);
					if (parry[0] > parry[1])
					{
						System.Array.Reverse(parry);
					}
					// A new array covering 0 to 2π in the first direction is stored on the surface
					// and here, so FillGrid picks it up. vc and Loops are then cleared, which
					// sends control into the untrimmed branch below.
					this.limits = (this.surfData.limits = new double[]{0.0, 6.2831853071795862, parry[0], parry[1]});
					vc = 0;
					Loops.Clear();
				}else
				{
					// All other tiny inputs return no triangles and a null uvf.
					Macro.g_f_f("Few Vertex" + vc);
					Triangle = new DelaTriangle[0];
					tc = 0;
					uvf = null;
					return;
				}
			}
			// EL2[0] and EL2[1] collect the grid parameter values for the first and second
			// direction. They are filled by FillGrid and later consumed by the cutting and
			// grid-insertion steps.
			System.Collections.Generic.List<double>[] EL2 = new System.Collections.Generic.List<double>[]{
				new System.Collections.Generic.List<double>(), 
				new System.Collections.Generic.List<double>()
			};
			this.cutParam = 0.0;
			this.FillGrid(Loops, ref EL2);

			// No usable trim loop, so the whole parameter range is tessellated.
			if (Loops.Count == 0 || (Loops.Count == 1 && Loops[0].EL.Count == 0))
			{
				// For type 22 the limits array itself is read as (u,v) pairs, and each pair
				// becomes a vertex. vc is reset, so any existing vertices are overwritten from
				// slot 0.
				if (this.surfData.type == 22)
				{
					vc = 0;
					if (this.surfData.limits != null)
					{
						for (int p = 0; p < this.surfData.limits.Length; p += 2)
						{
							this.AddVertexNoCheck(this.surfData.limits[p], this.surfData.limits[p + 1], Vertex, vertici, normali, ref vc, -1);
						}
					}
				}else
				{
					if (EL2[0].Count + EL2[1].Count == 0)
					{
						tc = 0;
						Triangle = new DelaTriangle[0];
						uvf = null;
						return;
					}
					vc = 0;
					// Thins the grid until the tensor product fits below 65534 vertices. Removing
					// at n=1,3,5 while the list shrinks takes out original entries 1, 4, 7 and so
					// on. For a ten-entry list, 0..9 becomes 0,2,3,5,6,8,9. Entry 0 always
					// survives.
					while (vc + EL2[0].Count * EL2[1].Count >= 65534)
					{
						for (int n2 = 0; n2 < 2; n2++)
						{
							for (int n = 1; n < EL2[n2].Count; n += 2)
							{
								EL2[n2].RemoveAt(n);
							}
						}
					}

					// Full tensor grid with u in the outer loop, so vertex index = i*EL2[1].Count
					// + j.
					for (int i = 0; i < EL2[0].Count; i++)
					{
						for (int j = 0; j < EL2[1].Count; j++)
						{
							this.AddVertexNoCheck(EL2[0][i], EL2[1][j], Vertex, vertici, normali, ref vc, -1);
						}
					}
				}
				// Scaling happens only after all vertices exist, so the grid points are rescaled
				// too. Delaunay then runs with no loops and no index list.
				this.PreTassellate(Loops, Vertex, vc * 2);
				Delaunay myDSTest = new Delaunay(Vertex, vc);
				myDSTest.Triangulate(null, null, 0, null, true, this.surfData.ID);
				Triangle = myDSTest.Triangle;
				tc = myDSTest.tc;
				myDSTest.Dispose();
				myDSTest = null;
			}else
			{
				// Periodic surfaces must be cut open at the seam before Delaunay can work in the
				// plane.
				if (this.surfData.periodic[0] || this.surfData.periodic[1])
				{
					int io1 = 0;

					for (int L = 0; L < Loops.Count; L++)
					{
						// Box and circle data are refreshed from the current vertex coordinates
						// before any cutting moves vertices.
						Loops[L].EvaluateBoxAndCircle(Vertex, vc);
					}

					List<LoopBly> LoopsPost = new List<LoopBly>();
					// Returns true when at least one loop crossed a seam. In that case
					// LoopsPost[0] is a new border loop followed by the loops that stayed whole.
					bool needToSplit = this.CutPeriodicSpace(Loops, LoopsPost, Vertex, EL2, vertici, normali, ref vc);

					int[] indiciOrd = new int[vc];
					List<List<LoopBly>> LL = new List<List<LoopBly>>();
					// SplitLoop turns the border edges into closed groups and attaches each whole
					// loop to the group that encloses it. Without a split, the caller's loops form
					// the only group.
					if (needToSplit)
					{
						this.SplitLoop(LoopsPost, LL, Vertex, EL2, vertici, normali, ref vc);
					}else
					{
						LL.Add(Loops);
					}
					// Scaling is applied once, with the final vc, so it covers every vertex added
					// by the cutting steps.
					this.PreTassellate(Loops, Vertex, vc * 2);
					Triangle = new DelaTriangle[0];
					DelaTriangle[] TriangleArray;
					int tc1;

					tc = 0;
					foreach (List<LoopBly> group in LL)
					{
						// Makes each group's orientation agree with surfData.foro. For example, if
						// the first loop's signed area is negative while foro is false, every loop
						// in the group is flipped.
						if (group.Count > 0 && (group[0].Area2D(Vertex) < 0 != this.surfData.foro))
						{
							for (int n = 0; n < group.Count; n++)
							{
								group[n].FixVersus(!group[n].versoB);
							}
						}
						// The index list holds each edge's start vertex p1 in loop order. It is
						// sized to the group's total edge count and reused across groups, growing
						// when needed.
						io1 = 0;
						foreach (LoopBly current in group)
						{
							io1 += current.Ed.Count;
						}
						if (indiciOrd.Length < io1)
						{
							Array.Resize<int>(ref indiciOrd, io1);
						}
						io1 = 0;
						foreach (LoopBly current in group)
						{
							for (int n = 0; n < current.Ed.Count; n++)
							{
								indiciOrd[io1++] = current.Ed[n].p1;
							}
						}
						// Each group is triangulated separately. Its triangles are appended to
						// Triangle by resizing the array and copying them at offset tc.
						this.TassellateSurface(out TriangleArray, out tc1, group, EL2, indiciOrd, ref io1, Vertex, vertici, normali, ref vc);
						System.Array.Resize(ref Triangle, Triangle.Length + tc1);
						TriangleArray.CopyTo((System.Array)Triangle, tc);
						tc = tc + tc1;
						TriangleArray = null;
						// Loops created during cutting are not in the caller's list, so they are
						// disposed here. The caller's own loops are left alone.
						foreach (LoopBly current in group)
						{
							if (Loops.Contains(current) == false)
							{
								current.Dispose();
							}
						}
						if (group != Loops)
							group.Clear();
					}
					LL.Clear();
					LL = null;
					TriangleArray = null;
					indiciOrd = null;
				}else
				{
					// Non-periodic surfaces need no cut. An optional boundary index list is built
					// and a single triangulation is done.
					int[] indiciOrd = null;
					int io1 = 0;

					this.FixLinesCrossingTooManySectors(Loops, EL2, Vertex, vertici, normali, ref vc);
					// With createIndex, degenerate loops and zero-length edges are removed first.
					// Otherwise indiciOrd stays null and io1 stays 0, which makes
					// TassellateSurface skip its minimum-vertex test.
					if (createIndex)
					{
						this.PulisciLoops(Loops, Vertex);
						foreach (LoopBly Loop in Loops)
						{
							io1 += Loop.Ed.Count;
						}
						indiciOrd = new int[io1];
						io1 = 0;
						foreach (LoopBly Loop in Loops)
						{
							for (int i8 = 0; i8 < Loop.Ed.Count; i8++)
							{
								indiciOrd[io1++] = Loop.Ed[i8].p1;
							}
						}
					}
					this.PreTassellate(Loops, Vertex, vc * 2);
					this.TassellateSurface(out Triangle, out tc, Loops, EL2, indiciOrd, ref io1, Vertex, vertici, normali, ref vc);
				}
				if (EL2 != null)
				{
					EL2[0].Clear();
					EL2[1].Clear();
					EL2[0] = null;
					EL2[1] = null;
					EL2 = null;
				}
			}
			// Runs on every non-early path, after PreTassellate has set multu and multv, so uvf
			// holds unscaled parameters.
			uvf = this.ExtractFloatArray(Vertex, vc * 2);
		}

		/// <summary>
		/// Drops loops with fewer than three edges, then removes edges whose squared parametric
		/// length is below 1e-20, which means shorter than 1e-10. The scan starts at edge 1, so
		/// edge 0 is never removed. Removing an edge only deletes it from the list; the
		/// neighbouring edges are not rewritten. The L-- and i-- steps keep the index on the
		/// element that slid into the removed slot.
		/// </summary>
		private unsafe void PulisciLoops(List<LoopBly> Loops, double* Vertex)
		{
			for (int L = 0; L < Loops.Count; L++)
			{
				if (Loops[L].Ed.Count < 3)
				{
					Loops.RemoveAt(L);
					L--;
				}else
				{
					List<DelaEdge> Ed = Loops[L].Ed;
					for (int i = 1; i < Ed.Count; i++)
					{
						if (Math.Pow(Vertex[Ed[i].p1 * 2] - Vertex[Ed[i].p2 * 2], 2) + Math.Pow(Vertex[Ed[i].p1 * 2 + 1] - Vertex[Ed[i].p2 * 2 + 1], 2) < 1E-20)
						{
							Ed.RemoveAt(i);
							i--;
						}
					}
				}
			}
		}

		/// <summary>
		/// vc2 counts the valid entries of indiciOrd and grows as interior grid points are
		/// accepted. If an index list is given with fewer than three entries, nothing is
		/// triangulated.
		/// </summary>
		public unsafe void TassellateSurface(out DelaTriangle[] Triangle, out int tc, List<LoopBly> Loops, System.Collections.Generic.List<double>[] EL2, int[] indiciOrd, ref int vc2, double* Vertex, float[] vertici, float[] normali, ref int vc)
		{
			if (indiciOrd != null && vc2 < 3)
			{
				Triangle = new DelaTriangle[0];
				tc = 0;
			}else
			{
				for (int l = 0; l < Loops.Count; l++)
				{
					// Clearing evaluated forces box and circle data to be recomputed, because
					// cutting and PreTassellate may have moved vertices since they were last
					// computed.
					Loops[l].evaluated = false;
					Loops[l].EvaluateBoxAndCircle(Vertex, vc);
				}
				Delaunay myDSTest = new Delaunay(Vertex, vc);
				myDSTest.surfVerso = !this.surfData.foro;
				// When TassellateOneStep is false, interior grid points inside the loops are added
				// before triangulating. When it is true, only the boundary vertices are used.
				if (!this.TassellateOneStep)
				{
					this.surfData.CompilaSingolarita();
					// skip and free keep only interior grid lines. Index Count-1 is always
					// excluded, and index 0 is excluded only in a non-periodic direction. For
					// example, [0, π/2, π, 3π/2, 2π] yields indices 0..3 when periodic and 1..3
					// when not, so the seam value 2π is never duplicated.
					int[] skip = new int[]{this.surfData.periodic[0] ? 0 : 1, this.surfData.periodic[1] ? 0 : 1};
					int[] free = new int[]{EL2[0].Count - 1, EL2[1].Count - 1};

					// Must run before AddVertex3, whose LoopsContains test relies on the loop data
					// prepared here.
					myDSTest.Evaluate4EdgeLoop(Loops, vc);
					// Same thinning as the untrimmed path, so that the vertex count plus the
					// interior grid stays below 65534.
					if (vc + free[0] * free[1] >= 65534)
					{
						for (int i = 0; i < 2; i++)
						{
							for (int j = 1; j < EL2[i].Count; j += 2)
							{
								EL2[i].RemoveAt(j);
							}
						}
						free = new int[]{EL2[0].Count - 1, EL2[1].Count - 1};
					}
					// Grows the index list to the worst case of every grid point being accepted.
					// The resized array is local to this call and is the one Triangulate receives.
					if (indiciOrd != null && indiciOrd.Length < vc2 + free[0] * free[1])
					{
						System.Array.Resize<int>(ref indiciOrd, vc2 + free[0] * free[1]);
					}
					for (int i = skip[0]; i < free[0]; i++)
					{
						for (int j = skip[1]; j < free[1]; j++)
						{
							this.AddVertex3(myDSTest, EL2[0][i], EL2[1][j], Loops, Vertex, indiciOrd, ref vc2, vertici, normali, ref vc);
						}
					}
					// Tells Delaunay about the vertices just appended to the shared buffer.
					myDSTest.vc = vc;
				}
				// In one-step mode a null grid is passed to Triangulate.
				if (this.TassellateOneStep)	EL2 = null;
				myDSTest.Triangulate(Loops, indiciOrd, vc2, EL2, false, this.surfData.ID);
				// If the first run yields no triangles, it is retried once with forceOld set.
				if (myDSTest.tc == 0 && !myDSTest.forceOld)
				{
					myDSTest.forceOld = true;
					myDSTest.Triangulate(Loops, indiciOrd, vc2, EL2, false, this.surfData.ID);
				}
				Triangle = myDSTest.Triangle;
				tc = myDSTest.tc;
				if (tc == 0)
				{
					Macro.g_f_f("No Tri Loops.Count=" + Loops.Count + "   " + surfData.ID + "   surfData.type=" + surfData.type + "   surfData.type=" + surfData.type);
				}
				myDSTest.Dispose();
				myDSTest = null;
			}
		}

		/// <summary>
		/// Applies only to a type 43 surface with one loop of exactly four curves, and only when at
		/// least one grid direction has ten or more values. Each edge flagged by
		/// CrossingTooManySectors is replaced by ten equal segments whose nine inner vertices are
		/// evaluated on the surface.
		/// </summary>
		private unsafe void FixLinesCrossingTooManySectors(List<LoopBly> Loops, System.Collections.Generic.List<double>[] EL2, double* Vertex, float[] vertici, float[] normali, ref int vc)
		{
			if (this.surfData.type != 43 || Loops.Count != 1 || Loops[0].EL == null || Loops[0].EL.Count != 4 || EL2 == null || (EL2[0].Count < 10 && EL2[1].Count < 10))
			{
				return;
			}
			int numCut = 10;
			for (int L = 0; L < Loops.Count; L++)
			{
				for (int j = 0; j < Loops[L].Ed.Count; j++)
				{
					if (CrossingTooManySectors(Loops[L].Ed[j], EL2))
					{
						int i1 = Loops[L].Ed[j].p1;
						int i2 = Loops[L].Ed[j].p2;
						// Endpoints are read through pp1 and pp2, which point into Vertex, so the
						// values are the current (u,v) of those vertices.
						double x = *Loops[L].Ed[j].pp1;
						double y = *(Loops[L].Ed[j].pp1 + 1);
						double xpart = (*Loops[L].Ed[j].pp2 - *Loops[L].Ed[j].pp1) / (double)numCut;
						double ypart = (*(Loops[L].Ed[j].pp2 + 1) - *(Loops[L].Ed[j].pp1 + 1)) / (double)numCut;
						for (int v = 1; v < numCut; v++)
						{
							this.AddVertexNoCheck(x + xpart * (double)v, y + ypart * (double)v, Vertex, vertici, normali, ref vc, -1);
							// Each new segment runs from the previous vertex to the newly added
							// one. The first segment starts at the original p1.
							Loops[L].Ed.Insert(j + v, new DelaEdge(i1, vc - 1, Vertex));
							i1 = vc - 1;
						}
						// The final segment reaches the original p2 at position j+10. Removing the
						// original edge then shifts the ten new edges to j..j+9, and j += 9 plus
						// the loop's j++ resumes at the next original edge. For example, edge 5
						// becomes edges 5..14 and checking continues at 15.
						Loops[L].Ed.Insert(j + numCut, new DelaEdge(i1, i2, Vertex));
						Loops[L].Ed.RemoveAt(j);
						j += numCut - 1;
					}
				}
			}

		}
		/// <summary>
		/// Reports an edge that spans too many grid lines in either direction that has at least 15
		/// values. The edge qualifies when grid values j and j+5 both lie strictly between its
		/// endpoints, in either order. The scan stops once a grid value passes either endpoint,
		/// which assumes ascending grid values. With grid 0, 0.1, 0.2 and so on, an edge from u
		/// 0.05 to 0.75 qualifies at j=1 because 0.1 &gt; 0.05 and 0.6 &lt; 0.75, while an edge
		/// from 0.05 to 0.3 breaks out at j=1.
		/// </summary>
		private unsafe bool CrossingTooManySectors(DelaEdge Ed, System.Collections.Generic.List<double>[] EL2)
		{
			int j;
			const int tm = 15;
			for (int a = 0; a < 2; a++)
			{
				if (EL2[a].Count >= tm)
				{
					for (j = 1; j < EL2[a].Count - tm; j++)
					{
						if (EL2[a][j] > Ed.pp1[a] && EL2[a][j + 5] < Ed.pp2[a]) return true;
						else	if (EL2[a][j] > Ed.pp2[a] && EL2[a][j + 5] < Ed.pp1[a]) return true;
						else	if (EL2[a][j] > Ed.pp1[a] || EL2[a][j] > Ed.pp2[a]) break;
					}
				}
			}
			return false;
		}

		/*
		 * Fa modifiche precalcolate su Loop, Vertex e param di Delaunay che dipendono da surfData.type
		 */
		internal unsafe void PreTassellate(List<LoopBly> Loops, double* Vertex, int nxv2)
		{
			// Each type either sets TassellateOneStep or scales one parameter in place, and the
			// two cases for type 43 can do both. Types 16 and 17 multiply v by 0.0001, so v = 250
			// becomes 0.025, and type 20 multiplies u by 10000. Each multiplier is remembered in
			// multu or multv, and ExtractFloatArray divides it back out.
			if (this.surfData.type == 16)
			{
				this.TassellateOneStep = true;
				this.multv = 0.0001;
				for (int i = 1; i < nxv2; i += 2)	Vertex[i] *= this.multv;
				return;
			}
			if (this.surfData.type == 17)
			{
				this.TassellateOneStep = true;
				this.multv = 0.0001;
				for (int i = 1; i < nxv2; i += 2)	Vertex[i] *= this.multv;
				return;
			}
			if (this.surfData.type == 18)
			{
				this.TassellateOneStep = false;
				return;
			}
			if (this.surfData.type == 19)
			{
				this.TassellateOneStep = false;
				return;
			}
			if (this.surfData.type == 20)
			{
				this.multu = 10000.0;
				for (int i = 0; i < nxv2; i += 2)	Vertex[i] *= this.multu;
				return;
			}
			if (this.surfData.type == 21)
			{
				this.TassellateOneStep = false;
				return;
			}
			if (this.surfData.type == 22)
			{
				this.TassellateOneStep = true;
				return;
			}
			if (this.surfData.type == 43)
			{
				NurbsSurf nu = (NurbsSurf)this.surfData;
				// For type 43, one-step mode is used when the U and V orders are either both 2 or
				// both not 2, and both control counts are 2. When exactly one order is 2, a
				// direction with order 2 and two control points turns on one-step mode and
				// stretches the other parameter by 10000.
				if ((nu.orderU == 2) == (nu.orderV == 2))
				{
					if (nu.numpU == 2 && nu.numpV == 2)	this.TassellateOneStep = true;
				}else
				{
					if (nu.orderU == 2 && nu.numpU == 2)
					{
						this.TassellateOneStep = true;
						this.multv = 10000.0;
						for (int i = 1; i < nxv2; i += 2)	Vertex[i] *= this.multv;
					}
					if (nu.orderV == 2 && nu.numpV == 2)
					{
						this.TassellateOneStep = true;
						this.multu = 10000.0;
						for (int i = 0; i < nxv2; i += 2)	Vertex[i] *= this.multu;
					}
				}
			}
		}

		/// <summary>
		/// Grid points outside the loops that Delaunay knows about are rejected with -1. Accepted
		/// points go to AddVertexCheck, which also receives the index list and vc2.
		/// </summary>
		internal unsafe int AddVertex3(Delaunay De, double u, double v, List<LoopBly> Loops, double* Vertex, int[] indiciOrd, ref int vc2, float[] vertici, float[] normali, ref int vc)
		{
			if (!De.LoopsContains(u, v))	return -1;
			return this.AddVertexCheck(u, v, Loops, Vertex, indiciOrd, ref vc2, vertici, normali, ref vc, -1);
		}

		/// <summary>
		/// Evaluates the surface at (u,v) and writes the point and the second evaluation output
		/// into slot vc of vertici and normali. It stores u and v at Vertex[2*vc] and
		/// Vertex[2*vc+1], then returns the new index, which is the old vc. Nothing checks capacity
		/// or duplicates, so every caller must have sized the buffers.
		/// </summary>
		internal unsafe int AddVertexNoCheck(double u, double v, double* Vertex, float[] vertici, float[] normali, ref int vc, int copyFrom)
		{
			double[] pa = new double[3];
			double[] Du = new double[3];

			this.surfData.evaluatePoint(u, v, pa, Du);
			for (int i = 0; i < 3; i++)
			{
				vertici[vc * 3 + i] = Convert.ToSingle(pa[i]);
				normali[vc * 3 + i] = Convert.ToSingle(Du[i]);
			}
			Vertex[vc * 2] = u;
			Vertex[vc * 2 + 1] = v;
			vc++;
			return vc - 1;
		}

		/// <summary>
		/// Records one seam crossing found by FindCutPoints. i1 and i2 are the vertex indices on
		/// the two sides of the cut, and cutp is the other-direction parameter where the edge meets
		/// the cut. CloseBorder pairs fromL entries with toL entries by cutp.
		/// </summary>
		private class fromto
		{
			internal int i1;
			internal int i2;
			internal double cutp;
			internal fromto(int i1_, int i2_, double cutp_)
			{
				this.i1 = i1_;
				this.i2 = i2_;
				this.cutp = cutp_;
			}
			internal void Reverse()
			{
				int t = this.i1;
				this.i1 = this.i2;
				this.i2 = t;
			}
		}
		/// <summary>
		/// Multipliers applied to u and v by PreTassellate and divided out by ExtractFloatArray.
		/// Both stay 1.0 until PreTassellate changes them.
		/// </summary>
		private double multu = 1.0;
		private double multv = 1.0;
		internal bool TassellateOneStep = true;
		/// <summary>
		/// Classifies the loops and adds or reshapes loops so the periodic cut can work. tipi[0]
		/// and tipi[1] count loops that cover a full period in u or v and have no singular edges;
		/// tipi[2] counts point loops, tipi[3] loops with singular edges, and tipi[4] outer loops.
		/// sommaCoperture sums their signed period coverage. It returns true only after the
		/// singular-edge rework with no covering loops, and CutPeriodicSpace then skips cutting.
		/// </summary>
		private unsafe bool FirstCheck(System.Collections.Generic.List<LoopBly> Loops, double* Vertex, System.Collections.Generic.List<double>[] EL2, float[] vertici, float[] normali, ref int vc)
		{
			int perIndex = 0;
			// Loops are first made continuous across the seam so that CheckFullPeriodicity
			// measures real coverage.
			this.MoveNearestLoopNew(Loops, EL2);
			for (int j = 0; j < Loops.Count; j++)
			{
				Loops[j].CheckFullPeriodicity(Vertex, this.surfData);
			}
			int[] tipi = new int[5];
			int sommaCoperture = 0;
			for (int j = 0; j < Loops.Count; j++)
			{
				if (Loops[j].isOuter != 0)	tipi[4]++;
				if (Loops[j].SingolarityEdgeOnP2.Count > 0)	tipi[3]++;
				if (Loops[j].vertexL != null)	tipi[2]++;
				if (Loops[j].SingolarityEdgeOnP2.Count == 0)
				{
					for (int i = 0; i < 2; i++)
					{
						if (Loops[j].coprePeriodo[i] != 0)
						{
							tipi[i]++;
							sommaCoperture += Loops[j].coprePeriodo[i];
						}
					}
				}
			}

			if (tipi[4] == 0)
			{
				if (this.surfData.Singularity != null && this.surfData.Singularity[0].Count + this.surfData.Singularity[1].Count > 0)
				{
					for (int i = 0; i < 2; i++)
					{
						// In a direction that is periodic, with exactly two singular values across
						// it and not exactly two loops covering it, two point loops are placed at
						// half the period on those singular values. The method then returns.
						if (this.surfData.periodic[i] && this.surfData.Singularity[1 - i].Count == 2 && tipi[i] != 2)
						{
							double[] coordinateSing2d = new double[2];
							double[] coordinateSing = new double[3];
							double[] Du = new double[3];
							coordinateSing2d[i] = this.surfData.period[i] / 2.0;
							coordinateSing2d[1 - i] = this.surfData.Singularity[1 - i][0];
							this.surfData.evaluatePoint(coordinateSing2d[0], coordinateSing2d[1], coordinateSing, Du);
							Loops.Insert(0, new LoopBly(coordinateSing));
							coordinateSing2d[1 - i] = this.surfData.Singularity[1 - i][1];
							this.surfData.evaluatePoint(coordinateSing2d[0], coordinateSing2d[1], coordinateSing, Du);
							Loops.Insert(0, new LoopBly(coordinateSing));
							return false;
						}
					}
				}else
				{
					// A surface periodic in both directions whose loops cover neither period.
					// LoopsContains returns an angle (SplitLoop compares it with 2π), and a
					// magnitude above π/2 - 0.1 counts as one loop containing the other's first
					// vertex.
					if (this.surfData.periodic[0] && this.surfData.periodic[1] && tipi[0] == 0 && tipi[1] == 0)
					{
						bool atLeastOnePointOuterSide = true;
						if (Loops.Count > 1)
						{
							for (int j = 1; j < Loops.Count; j++)
							{
								if (Loops[j].Ed != null && Loops[j].Ed.Count > 0)
								{
									if (Math.Abs(Loops[j - 1].LoopsContains(Loops[j].Ed[0].pp1, Vertex, !this.surfData.foro)) > Math.PI / 2.0 - 0.1)
									{
										atLeastOnePointOuterSide = false;
										break;
									}
								}
								if (Loops[j - 1].Ed != null && Loops[j - 1].Ed.Count > 0)
								{
									if (Math.Abs(Loops[j].LoopsContains(Loops[j - 1].Ed[0].pp1, Vertex, !this.surfData.foro)) > Math.PI / 2.0 - 0.1)
									{
										atLeastOnePointOuterSide = false;
										break;
									}
								}
							}
						}
						// When no pair of consecutive loops contains each other, two seam loops
						// are built along the grid of direction i. One lies at 0 and the other at
						// the full period in the other direction, and the second is walked in
						// reverse. Both are inserted at the front, and the method returns after
						// the first direction that has a grid list.
						if (atLeastOnePointOuterSide)
						{
							for (int i = 0; i < 2; i++)
							{
								if (EL2[i] != null)
								{
									int index = 0;
									LoopBly newloop1 = new LoopBly(true);
									LoopBly newloop2 = new LoopBly(true);
									double[] coordinateSing1 = new double[2];
									double[] coordinateSing2 = new double[2];
									coordinateSing1[1 - i] = 0.0;
									coordinateSing2[1 - i] = this.surfData.period[1 - i];

									for (int j = 0; j < EL2[i].Count; j++)
									{
										coordinateSing1[i] = EL2[i][j];
										int indexVertex = this.AddVertexCheck(coordinateSing1[0], coordinateSing1[1], null, Vertex, null, ref perIndex, vertici, normali, ref vc, -1);
										if (j > 0)	newloop1.Ed.Add(new DelaEdge(index, indexVertex, Vertex));
										index = indexVertex;
									}

									// Closing edge from the last grid vertex back to the loop's
									// first vertex.
									newloop1.Ed.Add(new DelaEdge(index, newloop1.Ed[0].p1, Vertex));
									for (int j = EL2[i].Count - 1; j >= 0; j--)
									{
										coordinateSing2[i] = EL2[i][j];
										int indexVertex = this.AddVertexCheck(coordinateSing2[0], coordinateSing2[1], null, Vertex, null, ref perIndex, vertici, normali, ref vc, -1);
										if (j < EL2[i].Count - 1)	newloop2.Ed.Add(new DelaEdge(index, indexVertex, Vertex));
										index = indexVertex;
									}
									newloop2.Ed.Add(new DelaEdge(index, newloop2.Ed[0].p1, Vertex));
									Loops.Insert(0, newloop2);
									Loops.Insert(0, newloop1);
									return false;
								}
							}
						}
					}
				}
			}

			// Reshapes each singular edge i1 of loop 0 and the edge i2 after it. The end of i1 is
			// moved to i1's start value in the periodic direction, written through its pointer so
			// the shared vertex changes. A new vertex at (i2's end periodic value, i1's end other
			// value) becomes i2's start and is joined to i1's end. For example, with fi=0, an i1
			// from (1.0,0.5) to (2.0,0.9) and an i2 ending at (3.0,0.2): i1 then ends at
			// (1.0,0.9), and i2 starts at a new vertex (3.0,0.9).
			if (tipi[0] == 0 && tipi[1] == 0 && tipi[3] > 0)
			{
				int fi = this.surfData.periodic[0] ? 0 : 1;//l'indice della direzione periodica
				double[] valori = new double[2];
				for (int a = 0; a < Loops[0].SingolarityEdgeOnP2.Count; a++)
				{
					int i1 = Loops[0].SingolarityEdgeOnP2[a];
					int i2 = (i1 == Loops[0].Ed.Count - 1) ? 0 : i1 + 1;
					double* pp1 = Loops[0].Ed[i1].pp1;
					double* pp2_1 = Loops[0].Ed[i1].pp2;
					double* pp2_2 = Loops[0].Ed[i2].pp2;
					pp2_1[fi] = pp1[fi];
					valori[fi] = pp2_2[fi];
					valori[1 - fi] = pp2_1[1 - fi];
					Loops[0].Ed[i2].p1 = this.AddVertexNoCheck(valori[0], valori[1], Vertex, vertici, normali, ref vc, -1);
					Loops[0].Ed[i2].pp1 = Vertex + 2* Loops[0].Ed[i2].p1;
					Loops[0].Ed.Insert(i2, new DelaEdge(Loops[0].Ed[i1].p2, Loops[0].Ed[i2].p1, Vertex));
				}
				return true;
			}

			// The same rework for a single loop that covers exactly one period, except that the
			// path runs through seam vertices at the full period and at 0. The extra edges are
			// inserted only when the vertex at 0 differs from i1's end.
			if (Loops.Count == 1 && Math.Abs(sommaCoperture) == 1 && tipi[3] > 0)
			{
				int fi = this.surfData.periodic[0] ? 0 : 1;//l'indice della direzione periodica
				double[] valori = new double[2];
				for (int a = 0; a < Loops[0].SingolarityEdgeOnP2.Count; a++)
				{
					int i1 = Loops[0].SingolarityEdgeOnP2[a];
					int i2 = (i1 == Loops[0].Ed.Count - 1) ? 0 : i1 + 1;
					double* pp1 = Loops[0].Ed[i1].pp1;
					double* pp2_1 = Loops[0].Ed[i1].pp2;
					double* pp2_2 = Loops[0].Ed[i2].pp2;
					pp2_1[fi] = pp1[fi];
					valori[fi] = pp2_2[fi];
					valori[1 - fi] = pp2_1[1 - fi];
					Loops[0].Ed[i2].p1 = this.AddVertexCheck(valori[0], valori[1], null, Vertex, null, ref perIndex, vertici, normali, ref vc, -1);
					Loops[0].Ed[i2].pp1 = Vertex + 2 * Loops[0].Ed[i2].p1;
					valori[fi] = this.surfData.period[fi];
					int newInd = this.AddVertexCheck(valori[0], valori[1], null, Vertex, null, ref perIndex, vertici, normali, ref vc, -1);
					valori[fi] = 0.0;
					int newInd2 = this.AddVertexCheck(valori[0], valori[1], null, Vertex, null, ref perIndex, vertici, normali, ref vc, -1);
					Loops[0].Ed.Insert(i2, new DelaEdge(Loops[0].Ed[i1].p2, newInd, Vertex));
					if (newInd2 != Loops[0].Ed[i1].p2)
					{
						Loops[0].Ed.Insert(i2 + 1, new DelaEdge(newInd, newInd2, Vertex));
						Loops[0].Ed.Insert(i2 + 2, new DelaEdge(newInd2, Loops[0].Ed[i2 + 2].p1, Vertex));
					}
				}
			}

			// Runs when the combined count of covering loops and point loops is neither 0 nor 2.
			if (tipi[0] + tipi[1] + tipi[2] != 0 && tipi[0] + tipi[1] + tipi[2] != 2)
			{
				int fi = this.surfData.periodic[0] ? 0 : 1;
				// For a type 18 sphere without singular edges, a point loop is added at a pole.
				// The pole is the center plus or minus R along Axis[2], or along z when Axis is
				// null, with the minus sign used when sommaCoperture is positive.
				if (this.surfData.type == 18 && tipi[3] == 0)
				{
					double[] valori = new double[3];
					double val = 1;
					val = sommaCoperture > 0 ? -1 : 1;
					SphereSurface ss = (SphereSurface)this.surfData;
					if (ss.Axis != null)
					{
						for (int a = 0; a < 3; a++)
						{
							valori[a] = ss.center[a] + val * ss.R * ss.Axis[2][a];
						}
					}else
					{
						for (int a = 0; a < 3; a++)
						{
							valori[a] = ss.center[a];
						}
						valori[2] += val * ss.R;
					}
					Loops.Add(new LoopBly(valori));
				}else
				{
					if (this.surfData.type == 43 || this.surfData.type == 17 || this.surfData.type == 21)
					{
						if (this.surfData.Singularity != null && this.surfData.Singularity[0].Count + this.surfData.Singularity[1].Count > 0 && tipi[3] == 0)
						{
							// Each direction that has singular values replaces 0.5 with its first
							// singular value, and the point is evaluated there. The new loop is
							// then filled by PopolaVertexLoop, and loop 0 is flipped when the new
							// loop's coverage sign matches sommaCoperture's.
							double[] coordinateSing2d = new double[] { 0.5, 0.5 };
							double[] coordinateSing = new double[3];
							double[] Du = new double[3];
							for (int k = 0; k < 2; k++)
							{
								if (this.surfData.Singularity[k].Count != 0)
								{
									coordinateSing2d[k] = this.surfData.Singularity[k][0];
									this.surfData.evaluatePoint(coordinateSing2d[0], coordinateSing2d[1], coordinateSing, Du);
								}
							}
							LoopBly newloop = new LoopBly(coordinateSing);
							Loops.Add(newloop);
							this.PopolaVertexLoop(sommaCoperture, newloop, EL2, Vertex, vertici, normali, ref vc);
							newloop.CheckFullPeriodicity(Vertex, this.surfData);
							if (sommaCoperture > 0 == (newloop.coprePeriodo[fi] > 0))
							{
								Loops[0].FixVersus(!Loops[0].versoB);
							}
						}
					}
				}
			}
			// With a total coverage of ±2, only the first loop that covers a period is flipped.
			if (sommaCoperture != 0 && Math.Abs(sommaCoperture) == 2)
			{
				for (int j = 0; j < Loops.Count; j++)
				{
					if (Loops[j].coprePeriodo[0] != 0 || Loops[j].coprePeriodo[1] != 0)
					{
						Loops[j].FixVersus(!Loops[j].versoB);
						break;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Turns a point loop into a closed ring along the periodic direction. The ring sits at the
		/// point's other-direction parameter, recovered with evaluateUV; when v is the periodic
		/// direction, u is copied into vLocal. Vertices are placed at grid entry 0 and at entries
		/// 1..Count-2, with the last entry left out because it duplicates the first across the
		/// seam. For example, grid [0, π/2, π, 3π/2, 2π] gives four vertices and four edges. When
		/// versoB is false the inner positions become period minus value.
		/// </summary>
		private unsafe void PopolaVertexLoop(int somma, LoopBly L, System.Collections.Generic.List<double>[] EL2P, double* Vertex, float[] vertici, float[] normali, ref int vc)
		{
			int indexOld, indexNew, indexFirst;
			double uLocal = 0;
			double vLocal = 0;
			double[] valori = new double[2];
			double[] coordinateSing = new double[3];
			surfData.evaluateUV(L.vertexL, ref uLocal, ref vLocal, coordinateSing);
			int iper;
			if (surfData.periodic[0])	iper = 0;	else
			{
				iper = 1;
				vLocal = uLocal;
			}
			L.versoB = surfData.foro;
			bool inverti = surfData.foro;

			// inverti decides whether the grid is walked backwards. It depends on the sign of
			// somma for types 17 and 18, otherwise on which side of a threshold the fixed
			// parameter lies, and foro flips the result where applied.
			if ((surfData.type == 17 || surfData.type == 18) && somma != 0)
			{
				inverti = (somma < 0);
				if (surfData.foro)	inverti = !inverti;
			}else
			{
				if (surfData.type == 43 || surfData.type == 21)
				{
					if (vLocal < 0.5)	inverti = !inverti;
				}else
				{
					if (surfData.type == 18)
					{
						if (vLocal > 0)	inverti = !inverti;
					}else
					{
						if (surfData.type != 17)
						if (vLocal < 0)	inverti = !inverti;
					}
				}
			}
			// An empty grid leaves the loop without edges, although versoB has already been set.
			if (EL2P[iper].Count == 0)	return;
			if (inverti)	EL2P[iper].Reverse();
			valori[iper] = EL2P[iper][0];
			valori[1 - iper] = vLocal;
			indexOld = this.AddVertexNoCheck(valori[0], valori[1], Vertex, vertici, normali, ref vc, -1);
			indexFirst = indexOld;
			for (int j = 1; j < EL2P[iper].Count - 1; j++)
			{
				if (L.versoB)
				{
					valori[iper] = EL2P[iper][j];
				}
				else
				{
					valori[iper] = surfData.period[iper] - EL2P[iper][j];
				}
				indexNew = this.AddVertexNoCheck(valori[0], valori[1], Vertex, vertici, normali, ref vc, -1);
				L.Ed.Add(new DelaEdge(indexOld, indexNew, Vertex));
				indexOld = indexNew;
			}
			L.Ed.Add(new DelaEdge(indexOld, indexFirst, Vertex));
			// The grid list belongs to the caller, so it is reversed back after use.
			if (inverti)	EL2P[iper].Reverse();
		}

		/// <summary>
		/// perIndex sums the signed coverage of every loop over all periodic directions. Each point
		/// loop that still has no edges is expanded with that sum, and surfData.singPoint2 is set.
		/// </summary>
		private unsafe void SviluppaVertexLoop(System.Collections.Generic.List<LoopBly> Loops, double* Vertex, System.Collections.Generic.List<double>[] EL2, float[] vertici, float[] normali, ref int vc)
		{
			int perIndex = 0;
			for (int a = 0; a < 2; a++)
			{
				if (this.surfData.periodic[a])
				{
					for (int i7 = 0; i7 < Loops.Count; i7++)
					{
						if (Loops[i7].coprePeriodo != null)
						{
							perIndex += Loops[i7].coprePeriodo[a];
						}
					}
				}
			}
			for (int L = 0; L < Loops.Count; L++)
			{
				if (Loops[L].vertexL != null && Loops[L].Ed.Count == 0)
				{
					this.surfData.singPoint2 = true;
					this.PopolaVertexLoop(perIndex, Loops[L], EL2, Vertex, vertici, normali, ref vc);
				}
			}
		}

		/// <summary>
		/// An edge crosses the cut in direction ppa only when it spans more than half the period
		/// (plus 1e-6) and its two ends lie nearer opposite ends of the range, measured from
		/// cutParam and from the period. For example, with period 2π and cutParam 0, an edge from
		/// 0.2 to 6.0 spans 5.8 &gt; π, and 0.2 is near the low end while 6.0 is near the high end,
		/// so it crosses. Edges of non-point loops that change their other coordinate and touch a
		/// singular value, rounded to 3 decimals, never count.
		/// </summary>
		private unsafe bool CrossCut(LoopBly L, int ppa, int side, DelaEdge Ed, double* Vertex)
		{
			if (Math.Abs(Ed.pp1[ppa] - Ed.pp2[ppa]) < this.surfData.period[ppa] / 2.0 + 0.000001)
			{
				return false;
			}
			if (L.vertexL == null && this.surfData.Singularity != null)
			{
				if (*(Ed.pp1 + 1 - ppa) != *(Ed.pp2 + 1 - ppa))
				{
					if (this.surfData.Singularity[1 - ppa].Contains(Math.Round(*(Ed.pp1 + 1 - ppa), 3)) || this.surfData.Singularity[1 - ppa].Contains(Math.Round(*(Ed.pp2 + 1 - ppa), 3)))
					{
						return false;
					}
				}
			}
			return !(Ed.pp1[ppa] - this.cutParam < this.surfData.period[ppa] - Ed.pp1[ppa] == Ed.pp2[ppa] - this.cutParam < this.surfData.period[ppa] - Ed.pp2[ppa]);
		}

		/// <summary>
		/// A loop lies on one side of the cut when none of its edges crosses it.
		/// </summary>
		internal unsafe bool isOnSide(LoopBly L, int ppa, List<DelaEdge> Ed, double* Vertex)
		{
			int side = 0;
			for (int a = 0; a < Ed.Count; a++)
			{
				if (this.CrossCut(L, ppa, side, Ed[a], Vertex))	return false;
			}
			return true;
		}

		/// <summary>
		/// Debug-only viewer that turns each edge start pointer back into a vertex index by pointer
		/// difference and shows the loop in a dialog.
		/// </summary>
		[Conditional("DEBUG_Tassel")]
		private unsafe void ShowLoop(LoopBly L, double* Vertex, int vc)
		{
			System.Collections.Generic.List<int> indici = new System.Collections.Generic.List<int>();
			for (int ic = 0; ic < L.Ed.Count; ic++)
			{
				indici.Add((int)(L.Ed[ic].pp1 - Vertex) / 2);
			}
			List<LoopBly> Loops = new List<LoopBly>();
			Loops.Add(L);
			new FormTass(Vertex, vc, Loops, null, indici.ToArray(), indici.Count).ShowDialog();
		}

		/// <summary>
		/// For each periodic direction, handles edges whose both ends sit on the cut value or on
		/// the period, rounded to 5 decimals, unless the edge spans exactly one period at a
		/// constant other coordinate. goesOnPeriodSide then moves both ends onto the same side.
		/// Vertex is written through the pointers, so neighbouring edges sharing these vertices
		/// move too. For example, with period 2π, an edge from (0,0.3) to (2π,0.7) goes low, and
		/// both ends end up at u=0.
		/// </summary>
		private unsafe void FixLineLoopsBorders(LoopBly L, double* Vertex, int vc)
		{
			if (vc == 0)	return;
			System.Collections.Generic.List<DelaEdge> Ed = L.Ed;
			const int ResRound = 5;
			for (int a = 0; a < 2; a++)
			{
				if (this.surfData.periodic[a])
				{
					double[] valIns = new double[]{this.cutParam, Math.Round(this.surfData.period[a], ResRound)};
					for (int i = 0; i < Ed.Count; i++)
					{
						if (Array.IndexOf(valIns, Math.Round(Ed[i].pp1[a], ResRound)) >= 0 && Array.IndexOf(valIns, Math.Round(Ed[i].pp2[a], ResRound)) >= 0)
						{
							if (Ed[i].pp1[1 - a] != Ed[i].pp2[1 - a] || Math.Abs(Ed[i].pp1[a] - Ed[i].pp2[a]) != this.surfData.period[a])
							{
								if (this.goesOnPeriodSide(a, L, Ed[i].pp1, Ed[i].pp2))
								{
									if (Ed[i].pp1[a] < this.surfData.period[a] / 2.0)	Ed[i].pp1[a] += this.surfData.period[a];
									if (Ed[i].pp2[a] < this.surfData.period[a] / 2.0)	Ed[i].pp2[a] += this.surfData.period[a];
								}
								else
								{
									if (Ed[i].pp1[a] > this.surfData.period[a] / 2.0)	Ed[i].pp1[a] -= this.surfData.period[a];
									if (Ed[i].pp2[a] > this.surfData.period[a] / 2.0)	Ed[i].pp2[a] -= this.surfData.period[a];
								}
							}
						}
					}
				}
			}
		}

		/*
		 * Torna true se si deve andare nel senso di crescita in direzione "ppa" Per aggirare il confine periodico
		 */
		private unsafe bool goesOnPeriodSide(int ppa, LoopBly L, double* p1, double* p2)
		{
			// When the other direction is also periodic and the endpoints differ there by more
			// than half its period, the edge takes the short way across that seam, so the answer
			// is inverted.
			if (this.surfData.periodic[1 - ppa])
			{
				bool isInner = *(p1 + 1 - ppa) > *(p2 + 1 - ppa) == (ppa == 0);
				if (Math.Abs(*(p1 + 1 - ppa) - *(p2 + 1 - ppa)) > this.surfData.period[1 - ppa] / 2.0)	isInner = !isInner;
				return isInner;
			}
			// For ppa 0 the answer is true when p1's v exceeds p2's v. For ppa 1 it is true when
			// p1's u is smaller.
			return *(p1 + 1 - ppa) > *(p2 + 1 - ppa) == (ppa == 0);
		}

		/// <summary>
		/// serie di fix per non imbrogliare la Delaunay
		/// </summary>
		private unsafe void seguiFix(System.Collections.Generic.List<DelaEdge> Ed, int partenza, int ppa, double lastotherside, double l1, double l2, double m, bool[] alreadyFixed, bool checkSing)
		{
			// Walks the loop from vertex index partenza in both directions and marks vertices in
			// alreadyFixed. Inside the band (l1,l2) it only records which side of m the walk is
			// on, ignoring points within 0.1 of m. Outside the band it shifts a vertex by one
			// period when it lies opposite the current side, so the loop stays continuous. For
			// example, with period 1 and band 0.1..0.9, walking from 0.6 onto 0.05 turns it into
			// 1.05. A walk stops at a fixed vertex or, with checkSing, at a singular vertex.
			int mio;
			bool thisone;
			bool ValorMaggi = false;
			for (int verso = 0; verso < 2; verso++)
			{
				ValorMaggi = Ed[partenza].pp1[ppa] > m;
				for (int i = 1; i <= Ed.Count; i++)
				{
					if (ValorMaggi == (verso == 0))
					{
						mio = i + partenza >= Ed.Count ? i + partenza - Ed.Count : i + partenza;
					}else
					{
						mio = partenza - i >= 0 ? partenza - i : partenza - i + Ed.Count;
					}
					if (alreadyFixed[mio] || (checkSing && this.surfData.Singularity[1 - ppa].Contains(Math.Round(Ed[mio].pp1[1 - ppa], 3))))	break;
					alreadyFixed[mio] = true;
					if (Ed[mio].pp1[ppa] < l2 && Ed[mio].pp1[ppa] > l1)
					{
						lastotherside = Ed[mio].pp1[1 - ppa];
						if (Math.Abs(Ed[mio].pp1[ppa] - m) > 0.1)   ValorMaggi = Ed[mio].pp1[ppa] > m;
					}
					else
					{
						thisone = Ed[mio].pp1[ppa] > m;
						if (thisone != ValorMaggi)
						{
							if (thisone)	Ed[mio].pp1[ppa] -= this.surfData.period[ppa];	else	Ed[mio].pp1[ppa] += this.surfData.period[ppa];
							ValorMaggi = !thisone;
						}else	ValorMaggi = thisone;
						lastotherside = Ed[mio].pp1[1 - ppa];
					}
				}
			}
		}

		/// <summary>
		/// For each periodic direction the band runs from the second grid value (or 0.001) to
		/// period minus that value, and m is half the period. Each loop starts from the vertex
		/// farthest from m whose distance stays below 17/18 of m. With period 2π, a vertex at u=0.1
		/// is about 3.04 from π, above the 2.97 limit, so it is not chosen. seguiFix then runs from
		/// every band vertex not yet fixed. A loop with no qualifying vertex is left unchanged.
		/// </summary>
		private unsafe void MoveNearestLoopNew(List<LoopBly> Loops, List<double>[] EL2U)
		{
			bool[] alreadyFixed = new bool[0];
			bool checkSing;
			int maxValInd;
			double maxVal, l1, l2, m, partenza;
			for (int ppa = 0; ppa < 2; ++ppa)
			{
				if (this.surfData.periodic[ppa])
				{
					checkSing = this.surfData.Singularity != null && this.surfData.Singularity[1 - ppa] != null;
					l1 = EL2U[ppa].Count > 1 ? EL2U[ppa][1] : 0.001;
					l2 = this.surfData.period[ppa] - l1;
					m = this.surfData.period[ppa] / 2.0;
					partenza = (l1 + l2) / 2.0;

					for (int L = 0; L < Loops.Count; L++)
					{
						// The flag buffer is reused for every loop and cleared first, growing only
						// when a loop has more edges.
						if (alreadyFixed.Length < Loops[L].Ed.Count)	Array.Resize<bool>(ref alreadyFixed, Loops[L].Ed.Count);
						Array.Clear(alreadyFixed, 0, alreadyFixed.Length);
						maxVal = double.MinValue;
						maxValInd = 0;
						for (int j = 0; j < Loops[L].Ed.Count; j++)
						{
							if (Math.Abs(*(Loops[L].Ed[j].pp1 + ppa) - m) > maxVal && Math.Abs(*(Loops[L].Ed[j].pp1 + ppa) - m) < m * 17 / 18)
							{
								maxVal = Math.Abs(*(Loops[L].Ed[j].pp1 + ppa) - m);
								maxValInd = j;
							}
						}
						if (maxVal != double.MinValue)
						{
							for (int k = 0; k < Loops[L].Ed.Count; k++)
							{
								int j = k + maxValInd >= Loops[L].Ed.Count ? k + maxValInd - Loops[L].Ed.Count : k + maxValInd;
								if (!alreadyFixed[j])
								{
									if (!checkSing || !this.surfData.Singularity[1 - ppa].Contains(Math.Round(*(Loops[L].Ed[j].pp1 + 1 - ppa), 3)))
									if (*(Loops[L].Ed[j].pp1 + ppa) < l2 && *(Loops[L].Ed[j].pp1 + ppa) > l1)
									{
										this.seguiFix(Loops[L].Ed, j, ppa, *(Loops[L].Ed[j].pp1 + 1 - ppa), l1, l2, partenza, alreadyFixed, checkSing);
									}
								}
							}
						}
					}
				}
			}
		}

		/*
		Crea uno o più loops a boro piatto che possano essere tessellati da Delanuay
		*/
		private unsafe bool CutPeriodicSpace(List<LoopBly> Loops, List<LoopBly> LoopsPost, double* Vertex, System.Collections.Generic.List<double>[] EL2U, float[] vertici, float[] normali, ref int vc)
		{
			// Orients all loops by foro and lets FirstCheck add or reshape loops; a true result
			// ends the method with no split. Seam edges are then fixed before and after expanding
			// point loops, and loops are aligned across the seam. Loops crossing a cut are wrapped
			// back into range and gathered into one border loop, placed at LoopsPost[0], together
			// with the cut-point pairs and gap-filling edges. Loops that stay whole follow it.
			this.surfData.CompilaSingolarita();
			for (int L = 0; L < Loops.Count; L++)
			{
				Loops[L].FixVersus(this.surfData.foro);
			}

			if (this.FirstCheck(Loops, Vertex, EL2U, vertici, normali, ref vc))	return false;
			for (int L = 0; L < Loops.Count; L++)	this.FixLineLoopsBorders(Loops[L], Vertex, vc);

			this.SviluppaVertexLoop(Loops, Vertex, EL2U, vertici, normali, ref vc);
			LoopBly LoopBorder = null;
			// Every entry starts true, so a non-periodic direction always counts as inside.
			bool[,] inSide2d = new bool[Loops.Count, 2];

			for (int j = 0; j < Loops.Count; j++)
			{
				for (int i = 0; i < 2; i++)
				{
					inSide2d[j, i] = true;
				}
			}
			for (int L = 0; L < Loops.Count; L++)	this.FixLineLoopsBorders(Loops[L], Vertex, vc);

			this.MoveNearestLoopNew(Loops, EL2U);
			for (int ppa = 0; ppa < 2; ppa++)
			{
				if (this.surfData.periodic[ppa])
				{
					for (int j = 0; j < Loops.Count; j++)
					{
						inSide2d[j, ppa] = this.isOnSide(Loops[j], ppa, Loops[j].Ed, Vertex);
						if (!inSide2d[j, ppa])
						{
							for (int i = 0; i < Loops[j].Ed.Count; i++)
							{
								// Vertices of a crossing loop are brought back into [0, period] by
								// a single shift of one period.
								if (Vertex[Loops[j].Ed[i].p1 * 2 + ppa] < 0.0)	Vertex[Loops[j].Ed[i].p1 * 2 + ppa] += this.surfData.period[ppa];else	if (Vertex[Loops[j].Ed[i].p1 * 2 + ppa] > this.surfData.period[ppa])	Vertex[Loops[j].Ed[i].p1 * 2 + ppa] -= this.surfData.period[ppa];
							}
						}
					}
				}
			}

			for (int L = 0; L < Loops.Count; L++)
			{
				if (inSide2d[L, 0] && inSide2d[L, 1])
					LoopsPost.Add(Loops[L]);
			}
			// No loop crosses any cut, so the loops can be triangulated as they are.
			if (Loops.Count == LoopsPost.Count)
			{
				return false;
			}
			if (LoopBorder == null)
			{
				LoopBorder = new LoopBly(this.surfData.foro);
				LoopBorder.fixVersoNeeded = Loops[0].fixVersoNeeded;
				LoopBorder.versoBOrig = true;
			}

			List<fromto>[] fromL = new List<fromto>[] { new List<fromto>(), new List<fromto>() };
			List<fromto>[] toL = new List<fromto>[] { new List<fromto>(), new List<fromto>() };
			LoopsPost.Insert(0, LoopBorder);
			for (int PPA = 0; PPA < 2; PPA++)
			{
				if (this.surfData.periodic[PPA])
				{
					// For the second direction, when the first is also periodic, the border loop
					// and whole loops built so far are scanned for crossings too. Only column PPA
					// of inSide2d2 is filled, and that is the only column FindCutPoints reads.
					if (PPA == 1)
					{
						bool[,] inSide2d2 = new bool[LoopsPost.Count, 2];
						for (int j = 0; j < LoopsPost.Count; j++)
						{
							inSide2d2[j, PPA] = this.isOnSide(LoopsPost[j], PPA, LoopsPost[j].Ed, Vertex);
						}
						if (this.surfData.periodic[0])	this.FindCutPoints(PPA, LoopsPost, Vertex, inSide2d2, fromL, toL, vertici, normali, ref vc);
					}
					this.FindCutPoints(PPA, Loops, Vertex, inSide2d, fromL, toL, vertici, normali, ref vc);
					this.CloseBorder(PPA, LoopBorder, fromL, toL, Vertex, EL2U, vertici, normali, ref vc);
				}
			}
			// The edges of the crossing loops go into the border after the seam edges, and
			// SplitLoop later chains them together through shared vertex pointers.
			for (int i = 0; i < Loops.Count; i++)
			{
				if (!inSide2d[i, 0] || !inSide2d[i, 1])
				{
					List<DelaEdge> Eds = Loops[i].Ed;
					for (int j = 0; j < Eds.Count; j++)	LoopBorder.Ed.Add(Eds[j]);
				}
			}
			fromL[0].Clear();
			toL[0].Clear();
			fromL[1].Clear();
			toL[1].Clear();
			// LoopBorder is always set by this point, so reaching here returns true.
			return LoopBorder != null;
		}
		/// <summary>
		/// Handles every loop flagged as crossing in ppa. At each crossing edge, its end vertex pp
		/// is moved across the seam by one period, and a new vertex is created at pp's old
		/// coordinates, so each side keeps its own copy. The next edge is redirected to start at
		/// that copy, which opens the loop at the seam. The pair of indices and the crossing
		/// parameter cutp go to toL or fromL depending on the side.
		/// </summary>
		private unsafe void FindCutPoints(int ppa, List<LoopBly> Loops, double* Vertex, bool[,] inSide2d, List<fromto>[] fromL, List<fromto>[] toL, float[] vertici, float[] normali, ref int vc)
		{
			List<DelaEdge> Ed;
			int i2;
			double cutp = 0.0;
			int[] side = new int[2];
			double* pp;
			double[] coord = new double[2];
			bool iNeg;
			int thisv;
			bool[] valiti;
			int a, frp;
			int[] val = new int[2];
			double[] lonM = new double[2];
			double[] lMDer = new double[2];
			iNeg = false;
			for (val[0] = 0; val[0] < Loops.Count; val[0]++)
			{
				if (!inSide2d[val[0], ppa])
				{
					Ed = Loops[val[0]].Ed;
					valiti = new bool[Ed.Count];
					for (int i = valiti.Length - 1; i >= 0; i--)
					{
						valiti[i] = false;
					}

					cutp = 0.0;
					for (frp = 0; frp < Ed.Count; frp++)
					{
						if (this.CrossCut(Loops[val[0]], ppa, side[ppa], Ed[frp], Vertex))
						{
							// A start vertex outside [0, period] is wrapped and the same edge is
							// tested again.
							if (Ed[frp].pp1[ppa] < 0 || Ed[frp].pp1[ppa] > surfData.period[ppa])
							{
								if (Ed[frp].pp1[ppa] < 0)
								{
									Ed[frp].pp1[ppa] += this.surfData.period[ppa];
								}
								else
								{
									Ed[frp].pp1[ppa] -= this.surfData.period[ppa];
								}
								frp--;
							}else
							{
								// When the start is nearer the seam than the end, the start is
								// moved across instead, and processing continues on the preceding
								// edge. iNeg then moves frp forward again afterwards.
								if (Math.Min(Ed[frp].pp1[ppa] - this.cutParam, this.surfData.period[ppa] - Ed[frp].pp1[ppa]) < Math.Min(Ed[frp].pp2[ppa] - cutParam, this.surfData.period[ppa] - Ed[frp].pp2[ppa]))
								{
									iNeg = true;
									if (Ed[frp].pp1[ppa] - cutParam < surfData.period[ppa] - Ed[frp].pp1[ppa])
									{
										Ed[frp].pp1[ppa] += this.surfData.period[ppa];
									}
									else
									{
										Ed[frp].pp1[ppa] -= this.surfData.period[ppa];
									}
									frp--;
								}
							}
							a = frp < 0 ? Ed.Count - 1 : frp;
							pp = Ed[a].pp2;
							i2 = a + 1 == Ed.Count ? 0 : a + 1;
							coord[0] = *pp;
							coord[1] = *(pp + 1);
							// valiti keeps an edge's end vertex from being moved across the seam
							// twice.
							if (!valiti[a])
							{
								if (pp[ppa] - this.cutParam < this.surfData.period[ppa] - pp[ppa])
								{
									pp[ppa] += this.surfData.period[ppa];
								}
								else
								{
									pp[ppa] -= this.surfData.period[ppa];
								}
							}
							lonM[0] = Math.Min(Math.Abs(pp[ppa] - this.cutParam), Math.Abs(this.surfData.period[ppa] - pp[ppa]));
							lMDer[0] = Math.Min(Math.Abs(Ed[a].pp1[ppa] - this.cutParam), Math.Abs(this.surfData.period[ppa] - Ed[a].pp1[ppa]));
							if (lonM[0] + lMDer[0] < 1e-30)
							{
								cutp = pp[1 - ppa];
							}
							else
							{
								// Linear interpolation weighted by each endpoint's distance to the
								// seam. For example, cutParam 0, period 2π, pp moved from
								// (0.1,0.4) to (6.383,0.4), and the start at (6.1,0.6): lonM is
								// 0.1, lMDer is about 0.183, and cutp is about 0.4 + 0.2·0.1/0.283
								// ≈ 0.471.
								cutp = pp[1 - ppa] + (Ed[a].pp1[1 - ppa] - pp[1 - ppa]) * lonM[0] / (lonM[0] + lMDer[0]);
							}
							thisv = this.AddVertexNoCheck(coord[0], coord[1], Vertex, vertici, normali, ref vc, (int)(pp - Vertex) / 2);

							if (pp[ppa] - this.cutParam < this.surfData.period[ppa] - pp[ppa] != valiti[a])
							{
								toL[ppa].Add(new fromto((int)(pp - Vertex) / 2, thisv, cutp));
							}else
							{
								fromL[ppa].Add(new fromto(thisv, (int)(pp - Vertex) / 2, cutp));
							}
							valiti[a] = true;
							Ed[i2].pp1 = Vertex + 2 * thisv;
							Ed[i2].p1 = thisv;
							if (iNeg)
							{
								frp = frp + 1 >= Ed.Count ? 0 : frp + 1;
								iNeg = false;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Angle in radians of a vertex around a 2D center, in (-π, π].
		/// </summary>
		private unsafe double ANG(double[] center, double* Vertex, int index)
		{
			double[] xy = new double[]{Vertex[index * 2] - center[0], Vertex[index * 2 + 1] - center[1]};
			return Math.Atan2(xy[1], xy[0]);
		}

		/*
		Chiude il bordo delle triangolazioni
		*/
		private unsafe void CloseBorder(int ppa, LoopBly LBorder, List<fromto>[] fromL, List<fromto>[] toL, double* Vertex, List<double>[] EL2U, float[] vertici, float[] normali, ref int vc)
		{
			int fintoX;
			// When the from and to counts differ, only a single unmatched crossing on a non-sphere
			// surface is closed, with one direct edge. Otherwise pairs are consumed one at a time:
			// the from entry with the smallest cutp is matched to the to entry whose cutp
			// difference is smallest but at least -1e-4. FillGap2 then joins the i1 vertices along
			// one side of the cut and the i2 vertices along the other.
			if (fromL[ppa].Count != toL[ppa].Count)
			{
				if (this.surfData.type != 18 && fromL[ppa].Count == 1 && toL[ppa].Count == 0)
				{
					LBorder.Ed.Add(new DelaEdge(fromL[ppa][0].i2, fromL[ppa][0].i1, Vertex));
					return;
				}
				if (this.surfData.type != 18 && fromL[ppa].Count == 0 && toL[ppa].Count == 1)
				{
					LBorder.Ed.Add(new DelaEdge(toL[ppa][0].i1, toL[ppa][0].i2, Vertex));
				}
			}else
			{
				while (fromL[ppa].Count > 0)
				{
					int ipx = 0;
					int ipy = 0;
					if (fromL[ppa][0].i1 >= 0)
					{
						double cutp = fromL[ppa][0].cutp;
						double lineFactorForCornerPoints = double.MaxValue;
						for (fintoX = 1; fintoX < fromL[ppa].Count; fintoX++)
						{
							if (fromL[ppa][fintoX].cutp < cutp)
							{
								cutp = fromL[ppa][fintoX].cutp;
								ipx = fintoX;
							}
						}
						for (fintoX = 0; fintoX < toL[ppa].Count; fintoX++)
						{
							double res = cutp - toL[ppa][fintoX].cutp;
							// When the other direction is periodic, a difference of the wrong sign
							// for this direction is negated, and one period is added if it is then
							// negative, so the distance is measured the other way round the
							// period.
							if (this.surfData.periodic[1 - ppa] && ((res < 0) != (ppa == 0)))
							{
								res *= -1;
								if (res < 0)
								{
									res += this.surfData.period[1 - ppa];
								}
							}
							// For example, with ppa 0 and a non-periodic other direction, a from
							// cutp of 0.3 against to cutps of 0.1 and 0.25 gives 0.2 and 0.05, so
							// 0.25 is chosen. If nothing qualifies, entry 0 is used.
							if (res >= -0.0001 && res < lineFactorForCornerPoints)
							{
								lineFactorForCornerPoints = res;
								ipy = fintoX;
							}
						}
						this.FillGap2(ppa, Vertex[toL[ppa][ipy].i1 * 2 + 1 - ppa], Vertex[fromL[ppa][ipx].i1 * 2 + 1 - ppa], EL2U[ppa].Count > 0 ? EL2U[ppa][0] : 0, fromL[ppa][ipx].i1, toL[ppa][ipy].i1, LBorder, EL2U[1 - ppa], ppa, Vertex, vertici, normali, ref vc);
					}
					if (fromL[ppa][ipx].i2 >= 0)
					{
						this.FillGap2(ppa, Vertex[fromL[ppa][ipx].i2 * 2 + 1 - ppa], Vertex[toL[ppa][ipy].i2 * 2 + 1 - ppa], EL2U[ppa].Count > 0 ? EL2U[ppa][EL2U[ppa].Count - 1] : this.surfData.period[ppa], toL[ppa][ipy].i2, fromL[ppa][ipx].i2, LBorder, EL2U[1 - ppa], 1 - ppa, Vertex, vertici, normali, ref vc);
					}
					fromL[ppa].RemoveAt(ipx);
					toL[ppa].RemoveAt(ipy);
				}
			}
		}

		/*
		Crea un grigliato di punti lungo i bordi delle unioni per dare punti alle triangolazioni di Delaunay
		*/
		private unsafe void FillGap2(int ppa, double from, double to, double cutused, int firstindex, int lastIndex, LoopBly L, List<double> EL2U, int side, double* Vertex, float[] vertici, float[] normali, ref int vc)
		{
			// Walks the grid values of the other direction from 'from' toward 'to' at the fixed
			// ppa coordinate cutused. Each grid value becomes a vertex chained from lastIndex, and
			// a final edge returns to firstindex. With fewer than three grid values, a single edge
			// is added. For example, grid [0,0.25,0.5,0.75,1] from 0.2 to 0.8 on side 0 adds
			// vertices at 0.25, 0.5 and 0.75, then closes at 1.0 back to firstindex.
			if (EL2U.Count < 3)
			{
				L.Ed.Add(new DelaEdge(lastIndex, firstindex, Vertex));
				return;
			}
			int perIndex = 0;
			int thisindex = 0;
			int il;
			bool startPoint = false;
			bool onBorder = false;
			double[] fromTo = new double[2];
			double eps = 1e-6;

			fromTo[ppa] = cutused;
			eps = 1e-6;
			// Unless the other direction is fully periodic, the walking direction is forced to
			// follow the order of from and to: ascending for side 0, descending otherwise.
			if (!this.surfData.fullyperiodic[1 - ppa])
			{
				if ((from < to) != (side == 0))
				{
					side = 1 - side;
				}
			}
			if (side == 0)
			{
				from -= eps;
				for (il = 0; il < EL2U.Count; il++)
				{
					if (!onBorder && EL2U[il] < from)
					{
						if (il >= EL2U.Count - 1)
						{
							onBorder = true;
						}else
						{
							continue;
						}
					}else
					{
						onBorder = true;
					}
					if (!((startPoint && il == EL2U.Count - 1) || ((to > from || startPoint) && (il == EL2U.Count - 1 || EL2U[il] >= to))))
					{
						// A grid value within eps of the current last vertex's coordinate is
						// skipped, so no zero-length edge is made.
						if (Math.Abs(Vertex[lastIndex * 2 + 1 - ppa] - EL2U[il]) > eps)
						{
							fromTo[1 - ppa] = EL2U[il];
							thisindex = this.AddVertexCheck(fromTo[0], fromTo[1], null, Vertex, null, ref perIndex, vertici, normali, ref vc, -1);

							if (lastIndex >= 0)
							{
								L.Ed.Add(new DelaEdge(lastIndex, thisindex, Vertex));
							}
							lastIndex = thisindex;
						}
						// On reaching the end of the list, the walk wraps to the start once,
						// marked by startPoint. A seam vertex at the first grid value is added
						// unless ppa is 0 and v is periodic.
						if (il == EL2U.Count - 1)
						{
							il = 0;
							startPoint = true;
							if ((ppa == 0 && this.surfData.periodic[1]))
							{
							}else
							{
								fromTo[1 - ppa] = EL2U[0];
								thisindex = this.AddVertexCheck(fromTo[0], fromTo[1], null, Vertex, null, ref perIndex, vertici, normali, ref vc, -1);
								lastIndex = thisindex;
							}
						}
					}else
					{
						if (lastIndex >= 0 && lastIndex != firstindex)	L.Ed.Add(new DelaEdge(lastIndex, firstindex, Vertex));
						break;
					}
				}
				return;
			}
			from += eps;
			for (il = EL2U.Count - 1; il >= 0; il--)
			{
				if (!onBorder && EL2U[il] > from)
				{
					if (il <= 0)
					{
						onBorder = true;
					}else
					{
						continue;
					}
				}else
				{
					onBorder = true;
				}
				// Mirror of the ascending walk: it starts from the last grid value, moves toward
				// lower values and wraps once to the end of the list.
				if (!((startPoint && il == 0) || ((to < from || startPoint) && (il == 0 || EL2U[il] <= to))))
				{
					if (Math.Abs(Vertex[lastIndex * 2 + 1 - ppa] - EL2U[il]) > eps)
					{
						fromTo[1 - ppa] = EL2U[il];
						thisindex = this.AddVertexCheck(fromTo[0], fromTo[1], null, Vertex, null, ref perIndex, vertici, normali, ref vc, -1);

						if (lastIndex >= 0)
						{
							L.Ed.Add(new DelaEdge(lastIndex, thisindex, Vertex));
						}
						lastIndex = thisindex;
					}
					if (il == 0)
					{
						il = EL2U.Count - 1;
						startPoint = true;
						if ((ppa == 0 && this.surfData.periodic[1]))
						{
						}else
						{
							fromTo[1 - ppa] = EL2U[EL2U.Count - 1];
							thisindex = this.AddVertexCheck(fromTo[0], fromTo[1], null, Vertex, null, ref perIndex, vertici, normali, ref vc, -1);
							lastIndex = thisindex;
						}
					}
				}else
				{
					if (lastIndex >= 0 && lastIndex != firstindex)	L.Ed.Add(new DelaEdge(lastIndex, firstindex, Vertex));
					break;
				}
			}
		}

		/*
		Divide in più loops i loop originali in funzione se sono connessi dopo il taglio
		*/
		private unsafe void SplitLoop(List<LoopBly> LoopsPost, List<List<LoopBly>> LL, double* Vertex, System.Collections.Generic.List<double>[] EL2U, float[] vertici, float[] normali, ref int vc)
		{
			// Chains border edges into closed paths by comparing pointers, linking an edge whose
			// start slot is the current end slot. The scan restarts after each link and stops when
			// the path returns to its first slot. Each path starts a new group. With a single
			// path, every other loop joins it. Otherwise paths whose start index equals another's
			// end index are merged.
			List<DelaEdge> Ed = new List<DelaEdge>();
			Ed.AddRange(LoopsPost[0].Ed);
			while (Ed.Count > 0)
			{
				List<LoopBly> sublist = new List<LoopBly>();
				LoopBly Loo = new LoopBly(this.surfData.foro);
				Loo.fixVersoNeeded = true;
				Loo.versoBOrig = true;
				sublist.Add(Loo);
				LL.Add(sublist);
				double* pp1, pp2;
				pp1 = Ed[0].pp1;
				pp2 = Ed[0].pp2;
				LoopBly L = sublist[0];
				L.Ed.Add(Ed[0]);
				Ed.RemoveAt(0);
				for (int j = 0; j < Ed.Count; j++)
				{
					if (Ed[j].pp1 == pp2)
					{
						pp2 = Ed[j].pp2;
						L.Ed.Add(Ed[j]);
						Ed.RemoveAt(j);
						if (pp1 == pp2)	break;
						j = -1;
					}
				}
			}
			if (LL.Count == 1)
			{
				for (int i = 1; i < LoopsPost.Count; i++)
				{
					LL[0].Add(LoopsPost[i]);
				}
				return;
			}
			for (int i = 0; i < LL.Count; i++)
			{
				for (int j = i + 1; j < LL.Count; j++)
				{
					if (LL[i][0].Ed[0].p1 == LL[j][0].Ed[LL[j][0].Ed.Count - 1].p2)
					{
						LL[j][0].Ed.AddRange(LL[i][0].Ed);
						LL.RemoveAt(i);
						i--;
						break;
					}
				}
			}
			// When both directions are periodic, a path that is still open is closed with grid
			// vertices along v at the u of its first vertex.
			if (this.surfData.periodic[0] && this.surfData.periodic[1])
			{
				for (int i = 0; i < LL.Count; i++)
				{
					if (LL[i][0].Ed[0].p1 != LL[i][0].Ed[LL[i][0].Ed.Count - 1].p2)
					{
						int iii = 0;
						{
							int side = (*(LL[i][0].Ed[LL[i][0].Ed.Count - 1].pp2 + 1) > *(LL[i][0].Ed[0].pp1 + 1)) ? 0 : 1;

							this.FillGap2(iii, *(LL[i][0].Ed[0].pp1 + 1), *(LL[i][0].Ed[LL[i][0].Ed.Count - 1].pp2 + 1), *LL[i][0].Ed[0].pp1, LL[i][0].Ed[0].p1, LL[i][0].Ed[LL[i][0].Ed.Count - 1].p2, LL[i][0], EL2U[1 - iii], side, Vertex, vertici, normali, ref vc);
						}
					}
				}
			}
			// Each non-empty whole loop joins the first group containing a loop that winds at
			// least 2π-0.01 around the whole loop's first vertex. A loop enclosed by no group is
			// left out.
			for (int p = 1; p < LoopsPost.Count; p++)
			{
				if (LoopsPost[p].Ed.Count == 0)	continue;
				for (int j = 0; j < LL.Count; j++)
				{
					for (int n = 0; n < LL[j].Count; n++)
					{
						LL[j][n].EvaluateBoxAndCircle(Vertex, vc);
						double angolo = LL[j][n].LoopsContains(LoopsPost[p].Ed[0].pp1, Vertex, !this.surfData.foro);
						if (angolo >= 6.283185307179586 - 0.01)
						{
							LL[j].Add(LoopsPost[p]);
							break;
						}
					}
					if (LL[j].Contains(LoopsPost[p]))	break;
				}
			}
		}

		/// <summary>
		/// Fills EL2 with grid values for each surface type. Several types fill only one direction
		/// when trim loops exist. Angular steps come from CONST.RadStep or from fixed fractions of
		/// π. Several branches also set cutParam, period or TassellateOneStep, which later steps
		/// depend on.
		/// </summary>
		internal void FillGrid(System.Collections.Generic.List<LoopBly> Loops, ref System.Collections.Generic.List<double>[] EL2)
		{
			double stepang, lengthToLine;
			if (this.surfData.type == 16)
			{
				// Untrimmed cylinder: u runs from limits[0] to limits[1], including every multiple
				// of stepang counted from -2π strictly inside that range, and v holds just the two
				// limits. For example, limits 0..2π with a step of π/2 gives [0, π/2, π, 3π/2,
				// 2π].
				if (Loops.Count == 0 && this.limits != null)
				{
					CylinderSurface cil = (CylinderSurface)this.surfData;
					stepang = CONST.RadStep(cil.R, MELNOTORCurve.distTol, MELNOTORCurve.angTol);
					lengthToLine = 0;
					EL2[0].Add(this.limits[0] + lengthToLine);
					for (double i = -2 * Math.PI; i < this.limits[1]; i += stepang)
					{
						if (i > this.limits[0])
						{
							EL2[0].Add(i + lengthToLine);
						}
					}
					EL2[0].Add(this.limits[1] + lengthToLine);
					EL2[1].Add(Math.Min(this.limits[2], this.limits[3]));
					EL2[1].Add(Math.Max(this.limits[2], this.limits[3]));
				}
			}else
			{
				if (this.surfData.type == 17)
				{
					// cono
					if (Loops.Count == 0 && this.limits != null)
					{
						ConeSurface cone = (ConeSurface)this.surfData;
						// The step is derived from the cone's largest radius, the larger limit
						// times tanHalf. With trim loops present, u is simply cut every π/6 and v
						// stays empty.
						stepang = CONST.RadStep(Math.Abs(Math.Max(this.limits[2], this.limits[3]) * cone.tanHalf), MELNOTORCurve.distTol, MELNOTORCurve.angTol);
						lengthToLine = 0;
						EL2[0].Add(this.limits[0] + lengthToLine);
						for (double i = -2 * Math.PI; i < this.limits[1]; i += stepang)
						{
							if (i > this.limits[0])
							{
								EL2[0].Add(i + lengthToLine);
							}
						}
						EL2[0].Add(this.limits[1] + lengthToLine);
						EL2[1].Add(Math.Min(this.limits[2], this.limits[3]));
						EL2[1].Add(Math.Max(this.limits[2], this.limits[3]));
					}else
					{
						stepang = Math.PI / 6;
						for (double i = 0; i < 2 * Math.PI - 0.00001; i += stepang)
						{
							EL2[0].Add(i);
						}
						EL2[0].Add(2 * Math.PI);
					}
				}else
				{
					if (this.surfData.type == 18)
					{
						this.cutParam = 0;
						stepang = CONST.RadStep(((SphereSurface)this.surfData).R, 0.2, 0.2);
						for (double i = 0; i <= 2 * Math.PI + 0.000001; i += stepang)
						{
							EL2[0].Add(i);
						}
						// The last value is overwritten rather than appended, so it lands exactly
						// on 2π (and on π/2 below). With a step of 1, the last spacing becomes 5
						// to 2π, about 1.28.
						EL2[0][EL2[0].Count - 1] = 2 * Math.PI;

						for (double i = -Math.PI / 2; i <= Math.PI / 2 + 0.000001; i += stepang)
						{
							EL2[1].Add(i);
						}
						EL2[1][EL2[1].Count - 1] = Math.PI / 2;
					}else
					{
						if (this.surfData.type == 19)
						{
							this.cutParam = 0;
							// The torus uses R for the step around one direction and r for the
							// other, each running 0..2π.
							stepang = CONST.RadStep(((TorusSurface)this.surfData).R, 0.2, 0.2);
							lengthToLine = CONST.RadStep(((TorusSurface)this.surfData).r, 0.2, 0.2);
							for (double i = 0; i <= 2 * Math.PI + 0.00001; i += stepang)
							{
								EL2[0].Add(i);
							}

							for (double i = 0; i <= 2 * Math.PI + 0.00001; i += lengthToLine)
							{
								EL2[1].Add(i);
							}
							EL2[0][EL2[0].Count - 1] = 2 * Math.PI;
							EL2[1][EL2[1].Count - 1] = 2 * Math.PI;
						}else
						{
							if (this.surfData.type == 20)
							{
								MELNOTORCurve Cd = ((ExtrudeSurface)this.surfData).CBly;
								// For an extrusion the u grid comes from the profile curve: π/12
								// steps with period 2π for type 6, the values in Cn.pl.t with
								// period 1 for type 9, and just 0 and 1 for type 2. v is set only
								// when the surface is untrimmed.
								if (Cd.type == 6)
								{
									stepang = Math.PI / 12;
									for (double i = 0; i <= 2 * Math.PI + 0.00001; i += stepang)
									{
										EL2[0].Add(i);
									}
									this.surfData.period[0] = 2 * Math.PI;
								}
								else
								{
									if (Cd.type == 9)
									{
										NurbsCurve Cn = (NurbsCurve)Cd;
										if (Cn.pl == null)	Cn.InitEvaluatorCurve();
										EL2[0].AddRange(Cn.pl.t);
										if (this.surfData.period != null)	this.surfData.period[0] = 1;
									}
									else
									{
										if (Cd.type == 2)
										{
											EL2[0].Add(0);
											EL2[0].Add(1);
										}
									}
								}

								if (Loops.Count == 0 && this.limits != null)
								{
									EL2[1].Add(this.limits[2]);
									EL2[1].Add(this.limits[3]);
								}
							}else
							{
								if (this.surfData.type == 21)
								{
									//REVOLVE
									MELNOTORCurve Cd = ((RevolvedSurface)this.surfData).CBly;
									this.cutParam = 0;

									stepang = Math.PI / 18;
									// For a revolution the u grid comes from the profile curve:
									// π/18 steps over the curve's angle range for type 6, the
									// values in Cn.pl.t with period 1 for type 9, and just 0 and 1
									// for type 2. v follows the limits offset by FirstPointAngle
									// when untrimmed, and otherwise runs 0..2π in π/18 steps.
									if (Cd.type == 6)
									{
										for (double i = ((ConicCurve)Cd).startA; i <= ((ConicCurve)Cd).endA + 0.00001; i += stepang)
										{
											EL2[0].Add(i);
										}

										this.surfData.period[0] = 2 * Math.PI;
									}else
									{
										if (Cd.type == 9)
										{
											//NURBS
											NurbsCurve Cn = (NurbsCurve)Cd;
											if (Cn.pl == null)	Cn.InitEvaluatorCurve();
											EL2[0].AddRange(Cn.pl.t);
											this.surfData.period[0] = 1;
										}else
										{
											if (Cd.type == 2)
											{
												EL2[0].Add(0);
												EL2[0].Add(1);
											}
										}
									}

									if (Loops.Count == 0 && this.limits != null)
									{
										lengthToLine = ((RevolvedSurface)this.surfData).FirstPointAngle();
										EL2[1].Add(this.limits[2] + lengthToLine);
										for (double i = -2 * Math.PI; i < this.limits[3]; i += stepang)
										{
											if (i > this.limits[2])
											{
												EL2[1].Add(i + lengthToLine);
											}
										}
										EL2[1].Add(this.limits[3] + lengthToLine);
									}else
									{
										for (double i = 0; i <= 2 * Math.PI + 0.00001; i += stepang)
										{
											EL2[1].Add(i);
										}
									}
								}else
								{
									if (this.surfData.type == 43)
									{
										this.cutParam = 0;
										// PreTassellate may still switch this back to one-step
										// mode for NURBS surfaces that are flat in one or both
										// directions.
										this.TassellateOneStep = false;
										NurbsSurf nu = (NurbsSurf)this.surfData;
										if (nu.tassellato == null)	nu.tassellato = new NurbsSurfEval(nu, 0.5, 0.5);
										// Points the evaluator's own tassellato at itself when it
										// is empty, so that scanGrid can be called through it.
										if (nu.tassellato.tassellato == null)	nu.tassellato.tassellato = nu.tassellato;
										System.Collections.Generic.List<double>[] grid;
										int[] gridCount;
										nu.tassellato.tassellato.scanGrid(new int[]{1, 1}, out grid, out gridCount);
										EL2[0].Capacity = gridCount[0];
										// Grid values are multiplied by the current multu and
										// multv. FillGrid runs before PreTassellate, so on a fresh
										// instance both are still 1.0.
										for (int i = 0; i < gridCount[0]; i++)
										{
											EL2[0].Add(grid[0][i] * this.multu);
										}
										EL2[1].Capacity = gridCount[1];
										for (int i = 0; i < gridCount[1]; i++)
										{
											EL2[1].Add(grid[1][i] * this.multv);
										}
									}
								}
							}
						}
					}
				}
			}
		}
	}
}
