using System;
using System.Collections.Generic;

namespace MileLin
{

	internal class Delaunay
	{
		internal double[] MaxSpan = { 0.01, 0.01 };

		unsafe double* Vertex;
		internal int vc;
		internal int tc;
		internal bool forceOld;
		FlipEdge[] FEL;
		int ec;
		internal DelaTriangle[] Triangle;
		int ID;
		int cc;
		internal bool surfVerso;
		private bool sv2 = true;
		bool fff;
		int tcdel;

		double[] MinMax;
		private int totnum_edge = -1;
		internal List<DelaEdge>[] Edges;
		private double step;

		/// <summary>
		/// The vertex buffer is not copied; it must have room for 3 more points after vc, because
		/// AddSuperTriangle writes the super-triangle corners there and grows vc by 3.
		/// </summary>
		internal unsafe Delaunay(double* Vertex_, int vc_)
		{
			Vertex = Vertex_;
			vc = vc_;
		}
		internal unsafe void Dispose()
		{
			if (FEL != null)
			{
				for (int i = 0; i < ec; i++)
					FEL[i].Dispose();
			}
			FEL = null;
			Vertex = null;
			Edges = null;
		}

		internal void Triangulate(List<LoopBly> Loops, int[] indiciOrd, int vc2, List<double>[] EL2, bool removeSuper, int ID_)
		{
			ID = ID_;
			int numvert = vc;
			if (numvert < 3)
			{
				tc = 0;
				Triangle = new DelaTriangle[0];
				return;
			}
			// creo spazio per triangoli e lati
			int leng = (indiciOrd == null ? vc : vc2) * 2 + 1;
			Triangle = new DelaTriangle[leng];
			FEL = new FlipEdge[(indiciOrd == null ? vc : vc2) * 3 + 3];
			for (int i = 0; i < leng; i++)
				Triangle[i] = new DelaTriangle();
			for (int i = 0; i < FEL.Length; i++)
				FEL[i] = new FlipEdge();

			// primo triangolo bunny grosso
			AddSuperTriangle(Triangle, Loops, numvert);
			tc = 1;
			ec = 3; // il triang precedente ha tre bordi
			TriangulateAddVertex2(indiciOrd, vc2);
			if (removeSuper)
				RemoveSuperTriangle(numvert);
			else
				FixFlip(Loops, EL2, true, ID);
			// Shrink to the triangles actually kept; removals compact live triangles into the
			// first tc slots.
			Array.Resize(ref Triangle, tc);
			indiciOrd = null;
		}

		// verifica che tutte le flippate rispettino il delaunay
		// v è l'indice del vertice che controllo
		private unsafe bool PropagateFlip(OrFlipEdge E, double* V)
		{
			// Neighbor across E is the triangle on the other side from the one owning this
			// oriented edge. A flip happens only if V lies in its circumcircle and the quad is
			// convex.
			DelaTriangle neighbor = E.verso ? E.F.T2 : E.F.T1;
			if (neighbor == null || !neighbor.InCircle(V)) return false;
			if (!E.F.isFlippable()) return false;

			E.F.Flip();

			// After the flip both triangles touching V get their far edge checked again,
			// recursively, until the Delaunay condition holds locally.
			DelaTriangle T = E.verso ? E.F.T1 : E.F.T2;
			int d = T.IndexOf(V);
			if (d > -1)
				PropagateFlip(T.FE[CONST.p1[d]], V);
			else
				return false;

			neighbor = E.verso ? E.F.T2 : E.F.T1;
			d = neighbor.IndexOf(V);
			if (d > -1)
				PropagateFlip(neighbor.FE[CONST.p1[d]], V);
			else
				return false;
			return true;
		}
		/// <summary>
		/// Inserts point V (index ind) by splitting the containing triangle into three; T is
		/// updated in place so the next search starts near the last insertion.
		/// </summary>
		private unsafe void AddPoint(ref DelaTriangle T, int ind, double* V, DelaTriangle[] TO)
		{
			// classify: verifico se il vertice cade dentro o fuori del triangolo corrente
			int z = 0;
			int i, j;
			double[] vv = new double[2];
			// Walk: if V lies on the outer side of edge j, step into the neighbor across it and
			// restart the edge tests (j = -1). More than tc steps, or reaching no neighbor, means
			// the walk is lost.
			for (j = 0; j < 3; j++)
			{
				vv[0] = (*V) - (*T.FE[j].pp1);
				vv[1] = (*(V + 1)) - (*(T.FE[j].pp1 + 1));
				if (MELNOTORMath.Vec2Cross(vv, T.FE[j].sub) > 0)
				{
					z++;
					if (z > tc) break;
					T = T.FE[j].verso ? T.FE[j].F.T2 : T.FE[j].F.T1;
					if (T == null)
					{
						z = tc + 1;
						break;
					}
					j = -1;
				}
			}
			// Fallback brute-force search over all triangles for one that has V on the inner side
			// of all three edges.
			if (z > tc)
			{
				// C'è un errore su qualche triangolo
				for (i = 0; i < tc; i++)
				{
					T = Triangle[i];
					for (j = 0; j < 3; j++)
					{
						vv[0] = (*V) - (*T.FE[j].pp1);
						vv[1] = (*(V + 1)) - (*(T.FE[j].pp1 + 1));
						if (MELNOTORMath.Vec2Cross(vv, T.FE[j].sub) > 0) break;
					}
					if (j == 3) break;
				}
			}
			// creo tre nuovi edges
			FlipEdge[] FL = new FlipEdge[3];
			for (i = 0; i < 3; i++)
			{
				FEL[ec].Set(ind, T.FE[i].p1, V, T.FE[i].pp1);
				FL[i] = FEL[ec];
				FL[i].OF1.side1 = 0;
				FL[i].OF2.side1 = 2;
				ec++;
			}
			// creo due nuovi triangoli instanziandoli negli ultimi spazi liberi dell'array
			for (i = 0; i < 2; i++)
			{
				Triangle[tc].Set(FL[i].OF1, T.FE[i], FL[i + 1].OF2);
				TO[i] = Triangle[tc];
				tc++;
			}
			TO[2] = T;
			TO[2].FE[0] = FL[2].OF1;
			TO[2].FE[1] = TO[2].FE[2];
			TO[2].FE[2] = FL[0].OF2;
			TO[2].circledataok = false;

			// Side 1 of each new triangle is an old edge of T; its owner pointer is redirected to
			// the new triangle on the matching side.
			for (i = 0; i < 3; i++)
			{
				if (TO[i].FE[1].verso)
					TO[i].FE[1].F.T1 = TO[i];
				else
					TO[i].FE[1].F.T2 = TO[i];
				TO[i].FE[1].side1 = 1;
				FL[i].T1 = TO[i];
				FL[CONST.p1[i]].T2 = TO[i];
			}

			// eseguo un flip se necessario
			for (i = 0; i < 3; i++)
				PropagateFlip(TO[i].FE[1], V);
		}

		/// <summary>
		/// Points are inserted in input order when fewer than 50; otherwise sorted by first
		/// coordinate so consecutive points are close and the walk from the last triangle stays
		/// short. vct excludes the 3 super-triangle corners.
		/// </summary>
		private unsafe void TriangulateAddVertex2(int[] indiciOrd, int vc2)
		{
			int i;
			DelaTriangle T = Triangle[tc - 1];
			// creo un array di tre elementi per le nuove triple di triangoli
			DelaTriangle[] TO;
			TO = new DelaTriangle[3];
			int vct;
			if (indiciOrd == null)
			{
				vct = vc - 3;
				if (vct < 50)
				{
					double* ptV = Vertex;
					for (i = 0; i < vct; i++)
					{
						AddPoint(ref T, i, ptV, TO);
						ptV += 2;
					}
				}
				else
				{
					vc2 = vct;
					indiciOrd = new int[vct];
					double[] ax = new double[vct];
					for (i = 0; i < vct; i++)
					{
						indiciOrd[i] = i;
						ax[i] = Vertex[i * 2];
					}
					Array.Sort(ax, indiciOrd);
					ax = null;
				}
			}
			if (indiciOrd != null)
			{
				vct = vc2;
				for (i = 0; i < vct; i++)
					AddPoint(ref T, indiciOrd[i], Vertex + 2 * indiciOrd[i], TO);
			}
			TO = null;
		}
		/// <summary>
		/// Discover the first index k such that EV[k] is bigger than pp but EV[k] is the smallest bigger than pp
		/// </summary>
		/// <param name="EV">vector of ordered doubles</param>
		/// <param name="pp">double to search</param>
		/// <returns>The index k</returns>
		int findK(List<double> EV, double pp)
		{
			int first = 0;
			int last = EV.Count;
			int mezzo = EV.Count / 2;
			do
			{
				if (EV[mezzo] >= pp)
					last = mezzo;
				else first = mezzo;
				mezzo = (first + last) / 2;
			}
			while (last - first > 1);
			if (last >= EV.Count)
				return last - 1;
			return last;
		}

		/// <summary>
		/// Evaluate if the segment defined by p1 and p2 crosses more marked edges
		/// </summary>
		internal unsafe bool CrossSpans(int[,] kk, double* p1, double* p2, List<double>[] EdVirtual, double[] val)
		{
			int k1, k2;
			int k;
			double q1, q2, dif;
			for (k = 0; k < 2; k++)
			{
				if (EdVirtual[k].Count == 0)
				{
					val[k] = 0;
					continue;
				}
				k1 = kk[(int)(p1 - Vertex) / 2, k];
				if (k1 == EdVirtual[k].Count)
				{
					val[0] = val[1] = double.MaxValue;
					return true;
				}
				k2 = kk[(int)(p2 - Vertex) / 2, k];
				if (k2 == EdVirtual[k].Count)
				{
					val[0] = val[1] = double.MaxValue;
					return true;
				}
				if (k1 == k2)
				{
					val[k] = 0;
					continue;
				}
				val[k] = double.MaxValue;
				q1 = k1 + (p1[k] - EdVirtual[k][k1 - 1]) / (EdVirtual[k][k1] - EdVirtual[k][k1 - 1]);
				q2 = k2 + (p2[k] - EdVirtual[k][k2 - 1]) / (EdVirtual[k][k2] - EdVirtual[k][k2 - 1]);
				dif = Math.Abs(q1 - q2);
				if (dif < val[k])
					val[k] = dif;
			}
			val[0] *= val[0];
			val[1] *= val[1];
			return val[0] > MaxSpan[0] || val[1] > MaxSpan[1];
		}

		/// <summary>
		/// flippo le edge che intersecano il parallelepipedo di scorr delle sup z,
		/// solo intersecazioni con i vertici della nuvola.
		/// </summary>
		/// <param name="nv">numero dei vertici della nuvola</param>
		unsafe bool FlipIntersections1(int[,] kk, List<double>[] EdVirtual, int limit, int nv)
		{
			bool edgeFlipped = false;
			int j;
			double[] val1 = new double[2];
			double[] val2 = new double[2];
			for (j = 0; j < ec; j++)
			{
				if (FEL[j].ToCheck < 0 || FEL[j].ToCheck > limit || !FEL[j].isFlippable())
					continue;
				if (FEL[j].OF1.p1 >= nv || FEL[j].OF2.p1 >= nv)
				{
					FEL[j].ToCheck = -1;
					continue;
				}
				if (CrossSpans(kk, FEL[j].pp1, FEL[j].pp2, EdVirtual, val1))
				{
					double* p1 = FEL[j].T1.FE[CONST.m1[FEL[j].OF1.side1]].pp1;
					double* p2 = FEL[j].T2.FE[CONST.m1[FEL[j].OF2.side1]].pp1;
					if (FEL[j].T1.FE[CONST.m1[FEL[j].OF1.side1]].p1 >= nv || FEL[j].T2.FE[CONST.m1[FEL[j].OF2.side1]].p1 >= nv ||
						CrossSpans(kk, p1, p2, EdVirtual, val2) && (val2[0] + val2[1]) * 1.0001 >= val1[0] + val1[1])
						continue;
					FEL[j].Flip();
					edgeFlipped = true;
				}
				else FEL[j].ToCheck = -1;
			}
			return edgeFlipped;
		}

		/// <summary>
		/// Forces boundary edge E into the mesh by flipping every triangle edge crossing it. cc
		/// caps recursion at about 1000 calls per start; trovato[E.p1] marks E as present. When an
		/// edge shares both endpoints with E it is marked as a loop edge and its direction is
		/// stored.
		/// </summary>
		private unsafe void PropagateIntersectionFlip(DelaTriangle T, DelaEdge E, int ind, bool[] trovato, DelaEdge[,] sv)
		{
			if (cc++ > 1000) return;
			if (T == null) return;
			if (trovato[E.p1]) return;
			double[] s2 = new double[2];
			double[] s3 = new double[2];
			int q;
			for (q = 0; q < 3; q++)
			{
				if (q == ind)
					continue;
				FlipEdge F = T.FE[q].F;
				int v0 = (F.pp1 == E.pp1 || F.pp2 == E.pp1) ? 1 : 0;
				int v1 = (F.pp1 == E.pp2 || F.pp2 == E.pp2) ? 1 : 0;
				int v = v0 + v1;
				if (v == 2)
				{
					F.isEdge2_ = true;
					F.verso = F.pp1 == E.pp1;
					trovato[E.p1] = true;
					return;
				}
				if (v == 1)
					continue;

				double* p1 = F.pp1;
				double* p2 = F.pp2;
				s3[0] = (*p2) - (*p1);
				s3[1] = (*(p2 + 1)) - (*(p1 + 1));

				if (MELNOTORMath.SegmentIntersection2D(E.pp2, E.pp1, p2, p1, E.sub, s3, s2))
				{
					// An edge that cannot be flipped is stepped over into the triangle on its far
					// side.
					if (!F.isFlippable())
					{
						if (T == F.T1)
						{
							ind = F.OF2.side1;
							T = F.T2;
						}
						else
						{
							ind = F.OF1.side1;
							T = F.T1;
						}
						PropagateIntersectionFlip(T, E, ind, trovato, sv);
						return;
					}
					if (F.isEdge2_) return;
					if (!F.isEdge2_)
					{
						// Flipping may remove a previously recovered loop edge, so that edge's
						// found flag is cleared to retry it.
						int ia = F.OF1.p1;
						int ib = F.OF2.p1;
						if (sv[ia, 0] != null && sv[ia, 0].pp2 == F.pp2) trovato[ia] = false;
						else if (sv[ib, 0] != null && sv[ib, 0].pp2 == F.pp1) trovato[ib] = false;
					}
					F.Flip();
					ind = F.OF2.side1;
					T = F.T2;
					PropagateIntersectionFlip(T, E, ind, trovato, sv);
					ind = F.OF1.side1;
					T = F.T1;
					PropagateIntersectionFlip(T, E, ind, trovato, sv);
				}
			}
		}

		/// <summary>
		/// Se un edge interseca il parallelepipedo di scorr
		/// flippo i triangoli confinanti con tale edge (SOLO se va fuori dal parallelepipedo).
		/// </summary>
		private unsafe bool FlipIntersections3(List<LoopBly> Loops, DelaEdge[,] sv, bool[] tv)
		{
			for (int i = 0; i < tc; i++)
			{
				DelaTriangle T = Triangle[i];
				for (int j = 0; j < 3; j++)
				{
					cc = 0;
					if (sv[T.FE[j].p1, 0] != null && !tv[T.FE[j].p1])
						PropagateIntersectionFlip(T, sv[T.FE[j].p1, 0], -1, tv, sv);
					if (sv[T.FE[j].p1, 1] != null && !tv[sv[T.FE[j].p1, 1].p1])
						PropagateIntersectionFlip(T, sv[T.FE[j].p1, 1], -1, tv, sv);
				}
			}
			for (int i = 0; i < vc; i++)
			{
				if (sv[i, 0] != null && !tv[i])
					return true;
			}
			return false;
		}

		private void FixTriangles(DelaTriangle[] Triangle, int tc)
		{
			int offFlip = 0;
			double br;
			double bm = 0;
			for (int j = 0; j < tc; j++)
			{
				if (Triangle[j].FlipCCC() > 1e-30) continue;
				for (int i = 0; i < 3; i++)
				{
					br = MELNOTORMath.Vec2Mod(Triangle[j].FE[i].sub);
					if (br > bm)
					{
						bm = br;
						offFlip = i;
					}
				}
				// flippo l'edge piu lungo del triangolo piu lungo
				if (!Triangle[j].FE[offFlip].F.isEdge2_ && Triangle[j].FE[offFlip].F.T1 != null && Triangle[j].FE[offFlip].F.T2 != null)
					Triangle[j].FE[offFlip].F.Flip();
			}
		}

		/// <summary>
		/// Loops are sorted by decreasing absolute area; a loop inside a larger one must have the
		/// opposite orientation, an outermost loop must match surfVerso. Loops with no edges or
		/// zero area are dropped first.
		/// </summary>
		private unsafe void FixVersus(List<LoopBly> Loops)
		{
			if (Loops == null || Loops.Count < 2) return;
			bool flag = false;
			int i;
			for (i = 0; i < Loops.Count; i++)
			{
				if (Loops[i].fixVersoNeeded)
				{
					flag = true;
					break;
				}
			}
			if (!flag) return;
			// Gli elementi del loop più esterno hanno area maggiore,
			// gli elementi del loop più interno hanno area minore,
			// quindi:
			LoopBly[] OrdLoops = new LoopBly[Loops.Count];
			int[] M1 = new int[Loops.Count];
			double[] areaN = new double[Loops.Count];
			double[] areaO = new double[Loops.Count];
			double[] area = new double[Loops.Count];
			double[] NewO = new double[Loops.Count];
			for (int i1 = 0; i1 < Loops.Count; i1++)
			{
				OrdLoops[i1] = null;
				if (Loops[i1].Ed.Count == 0)
				{
					Loops.RemoveAt(i1);
					i1--;
					continue;
				}
				NewO[i1] = Loops[i1].LoopsVerso(Vertex);
				area[i1] = Math.Abs(Loops[i1].Area2D(Vertex));
				if (area[i1] == 0)
				{
					Loops.RemoveAt(i1);
					i1--;
				}
			}
			for (int i1 = 0; i1 < Loops.Count; i1++)
			{
				M1[i1] = 0;
				for (int j1 = 0; j1 < Loops.Count; j1++)
				{
					if (i1 != j1 && area[i1] < area[j1]) M1[i1]++;
				}
				while (OrdLoops[M1[i1]] != null) M1[i1]++;
				OrdLoops[M1[i1]] = Loops[i1];
				areaN[M1[i1]] = area[i1];
				areaO[M1[i1]] = NewO[i1];
			}
			Loops = null;
			area = null;
			NewO = null;
			double crossval;
			for (int i1 = 0; i1 < OrdLoops.Length; i1++)
			{
				if (OrdLoops[i1] == null)
					return;
				OrdLoops[i1].fixVersoNeeded = false;
				bool vers = true;
				// verifico che sia fuori degli altri cicli
				for (int j1 = i1 - 1; j1 >= 0; j1--)
				{
					if (areaN[j1] != areaN[i1])
					{
						crossval = OrdLoops[j1].LoopsContains(OrdLoops[i1].Ed[0].pp1, Vertex, surfVerso);
						if (!(Math.Abs(crossval) < Math.PI / 2))
						{
							vers = false;
							if (areaO[i1] * areaO[j1] > 0) // hanno ugual verso
							{
								OrdLoops[i1].FixVersus(!OrdLoops[i1].versoB);
								areaO[i1] *= -1;
								break;
							}
						}
					}
				}
				if (vers && (areaO[i1] > 0) != surfVerso)
				{
					OrdLoops[i1].FixVersus(!OrdLoops[i1].versoB);
					areaO[i1] *= -1;
				}
			}
		}

		/// <summary>
		/// Order matters: loop orientation is fixed before guide-line flips, and loop edges are
		/// recovered last so those flips cannot break them.
		/// </summary>
		private unsafe void FixFlip(List<LoopBly> Loops, List<double>[] EdVirtual, bool removeSuper, int ID)
		{
			FixVersus(Loops);
			int c = 0;
			int nv = vc - 3;
			// Predispongo il flip speciale per le edge virtuali
			if (EdVirtual != null)
			{
				int k;
				int[,] kk = new int[vc, 2];
				int m, n;
				for (m = 0; m < vc; m++)
				{
					for (n = 0; n < 2; n++)
						kk[m, n] = EdVirtual[n].Count == 0 ? 0 : findK(EdVirtual[n], Vertex[m * 2 + n]);
				}
				while (FlipIntersections1(kk, EdVirtual, 1000, nv))
					c++;
				// Reset flip counters so later steps start clean.
				for (k = 0; k < ec; k++)
					FEL[k].ToCheck = 0;
				kk = null;
				c = 0;
			}
			// Predispongo il flip dei triangoli che oltrepassano i bordi definiti
			// corrispondenti a delle linee nel disegno
			bool sfora = false;
			if (Loops != null)
			{
				// devo costruire il VMap
				DelaEdge[,] sv = new DelaEdge[vc, 2];
				bool[] tv = new bool[vc];
				int k, w, j;
				for (k = 0; k < vc; k++)
				{
					sv[k, 0] = sv[k, 1] = null;
					tv[k] = false;
				}
				for (j = 0; j < Loops.Count; j++)
				{
					for (w = 0; w < Loops[j].Ed.Count; w++)
					{
						sv[Loops[j].Ed[w].p1, 0] = Loops[j].Ed[w];
						sv[Loops[j].Ed[w].p2, 1] = Loops[j].Ed[w];
					}
				}
				while (FlipIntersections3(Loops, sv, tv))
				{
					if (c++ == 30)
						// in questo caso il ciclo non è chiuso
						// o si interseca
						// o qualche missing triangulation
					{
						sfora = true;
						break;
					}
				}
				sv = null;
				tv = null;
			}
			// forceOld is sticky: once recovery fails, later calls always use the
			// barycenter-in-loop filter.
			if (forceOld) sfora = true;
			else if (sfora) forceOld = true;
			if (sfora) // se ha sforato le linee metto tutti i triangoli nel loop maggiore
			{
				if (removeSuper)
					RemoveSuperTriangle(nv);
				ROBNew(ref Triangle, ref tc, Loops);
				return;
			}
			ROBNew3(Triangle, ref tc, FEL, ec);
			// The 3 super-triangle corners are no longer counted as vertices.
			if (vc > 3) vc -= 3;
		}

		/// <summary>
		/// Flood fill marking triangles for deletion, stopping at loop edges. The first loop edge
		/// reached fixes sv2, which tells which side of a loop edge is outside.
		/// </summary>
		private void Remove4(DelaTriangle T)
		{
			if (T == null || T.todel) return;
			OrFlipEdge[] T1 = T.FE;
			T.todel = true;
			tcdel++;
			foreach (OrFlipEdge orFlipEdge in T1)
			{
				if (orFlipEdge.F.isEdge2_)
				{
					if (!fff)
					{
						sv2 = orFlipEdge.F.T2 == T == orFlipEdge.F.verso;
						fff = true;
					}
				}
				else
				{
					Remove4(orFlipEdge.F.T1);
					Remove4(orFlipEdge.F.T2);
				}
			}
		}

		private void ROBNew3(DelaTriangle[] Triangle, ref int tc, FlipEdge[] FEL, int ec)
		{
			// Rimuovo tutti i triangoli collegati a triangoli del superbunny
			int numtriang = vc - 3;
			int i;
			DelaTriangle TT;
			for (i = 0; i < tc; i++)
			{
				if (Triangle[i].FE[0].p1 >= numtriang || Triangle[i].FE[1].p1 >= numtriang || Triangle[i].FE[2].p1 >= numtriang)
					Remove4(Triangle[i]);
			}
			// se uno degli edge fa parte di un loop taglio i triangoli
			FlipEdge F;
			for (i = 0; i < ec; i++)
			{
				F = FEL[i];
				if (!F.isEdge2_)
					continue;
				// Side of each loop edge chosen by verso and sv2 is cut off and flood-deleted,
				// removing everything outside the loops.
				if (F.verso == sv2)
				{
					TT = F.T2;
					F.T2 = null;
				}
				else
				{
					TT = F.T1;
					F.T1 = null;
				}
				Remove4(TT);
			}
			// Backward swap-with-last removal keeps live triangles in the first tc slots.
			for (i = tc - 1; i >= 0; i--)
			{
				if (Triangle[i].todel)
				{
					tc--;
					Triangle[i] = Triangle[tc];
				}
			}
		}

		private unsafe void EvaluateMinMax(List<LoopBly> Loops, int nv)
		{
			if (MinMax != null) return;
			MinMax = new double[] { double.MaxValue, double.MaxValue, double.MinValue, double.MinValue };
			totnum_edge = 0;
			if (Loops != null && Loops.Count > 0)
			{
				for (int i = 0; i < Loops.Count; i++)
				{
					Loops[i].EvaluateBoxAndCircle(Vertex, vc);
					MinMax[0] = Math.Min(Loops[i].MinMax[0], MinMax[0]);
					MinMax[1] = Math.Min(Loops[i].MinMax[1], MinMax[1]);
					MinMax[2] = Math.Max(Loops[i].MinMax[2], MinMax[2]);
					MinMax[3] = Math.Max(Loops[i].MinMax[3], MinMax[3]);
					totnum_edge += Loops[i].Ed.Count;
				}

			}
			else
			{
				for (int i = 0; i < nv; i++)
				{
					if (Vertex[i * 2] < MinMax[0])
						MinMax[0] = Vertex[i * 2];
					if (Vertex[i * 2] > MinMax[2])
						MinMax[2] = Vertex[i * 2];
					if (Vertex[i * 2 + 1] < MinMax[1])
						MinMax[1] = Vertex[i * 2 + 1];
					if (Vertex[i * 2 + 1] > MinMax[3])
						MinMax[3] = Vertex[i * 2 + 1];
				}
			}
		}

		/// <summary>
		/// Create a list of edges associated to a list of ranges based on a linear subdivision along U direction
		/// </summary>
		/// <param name="Loops">list of edges</param>
		/// <param name="nv">number of vertex</param>
		internal unsafe void Evaluate4EdgeLoop(List<LoopBly> Loops, int nv)
		{
			// Buckets loop edges into vertical strips of width step along the first coordinate,
			// with half as many strips as loop edges. Computed once; vertical edges are skipped.
			if (Edges != null) return;
			EvaluateMinMax(Loops, nv);
			totnum_edge = totnum_edge / 2;
			Edges = new List<DelaEdge>[totnum_edge];
			int i;
			for (i = 0; i < totnum_edge; i++)
				Edges[i] = new List<DelaEdge>();
			step = (MinMax[2] - MinMax[0]) / (totnum_edge);
			int j;
			int[] a = new int[2];
			for (i = 0; i < Loops.Count; i++)
			{
				for (j = 0; j < Loops[i].Ed.Count; j++)
				{
					if (Math.Abs((*Loops[i].Ed[j].pp1) - (*Loops[i].Ed[j].pp2)) < 1e-30) continue;
					a[0] = (int)Math.Floor(((*Loops[i].Ed[j].pp1) - MinMax[0]) / (step));
					a[1] = (int)Math.Floor(((*Loops[i].Ed[j].pp2) - MinMax[0]) / (step));
					if (a[0] > a[1])
						Array.Reverse(a);
					for (int k = Math.Max(0, a[0]); k <= a[1] && k < totnum_edge; k++)
					{
						Edges[k].Add(Loops[i].Ed[j]);
					}
				}
			}
		}


		internal bool LoopsContains(double[] center)
		{
			return LoopsContains(center[0], center[1]);
		}
		/// <summary>
		/// Evaluate if the point is contained inside the loops, counting the crossings of a ray going up from the point.
		/// When a ray crosses an end point we must count 1/2 crossing and not 2 crossing.
		/// This happens when the ray cross two edges when it is very near or cross a common end point
		/// So we can verify this fact checking the parity of odd or even numbers of crossings.
		/// </summary>
		/// <param name="u">first coordinate of the point</param>
		/// <param name="v">second coordinate of the point</param>
		/// <returns>True if the point is inside o false if the point is out of the loop</returns>
		internal unsafe bool LoopsContains(double u, double v)
		{
			if (u >= MinMax[2] || u <= MinMax[0]) return false;
			if (v >= MinMax[3] || v <= MinMax[1]) return false;
			int indirect = (int)Math.Floor((u - MinMax[0]) / step);
			indirect = Math.Max(0, Math.Min(Edges.Length - 1, indirect));
			int ints = 0; // intersections with the loop: if odd => true
			double* p1;
			double* p2;
			for (int j = 0; j < Edges[indirect].Count; j++)
			{
				p1 = Edges[indirect][j].pp1;
				p2 = Edges[indirect][j].pp2;
				if ((*p1) == u || ((*p1) - u) * ((*p2) - u) < 0)
				{
					if (*(p1 + 1) < v && *(p2 + 1) < v) continue;
					if (*(p1 + 1) >= v && *(p2 + 1) >= v)
					{
						ints++;
						continue;
					}
					if (v <= (*(p1 + 1) + (*(p2 + 1) - (*(p1 + 1))) * (u - (*p1)) / ((*p2) - (*p1))))
					{
						ints++;
					}
				}
			}
			// Odd crossing count means inside.
			return (ints / 2) * 2 != ints;
		}
		/// <summary>
		/// Keeps only triangles whose barycenter lies inside the loops.
		/// </summary>
		internal void ROBNew(ref DelaTriangle[] Triangle, ref int tc, List<LoopBly> Loops)
		{
			double[] center;
			center = new double[2];
			Evaluate4EdgeLoop(Loops, vc);
			for (int i = tc - 1; i >= 0; i--)
			{
				Triangle[i].baricentro(center);
				if (!LoopsContains(center))
				{
					tc--;
					Triangle[i] = Triangle[tc];
				}
			}
		}

		#region Triangulation
		/// <summary>
		/// Avvolge tutta la nuvola di punti all'interno di un gigantesco triangolo, che verrà poi rimosso
		/// </summary>
		public unsafe void AddSuperTriangle(DelaTriangle[] Triangle, List<LoopBly> Loops, int nv)
		{
			// Corners at mid ± 2·dmax and mid + 2·dmax vertically, e.g. box 0..1 gives
			// (-1.5,-0.5), (0.5,2.5), (2.5,-0.5), enclosing every point.
			EvaluateMinMax(Loops, nv);
			double dx = MinMax[2] - MinMax[0];
			double dy = MinMax[3] - MinMax[1];
			double dmax = dx > dy ? dx : dy;
			double xmid = (MinMax[2] + MinMax[0]) * 0.5;
			double ymid = (MinMax[3] + MinMax[1]) * 0.5;

			Vertex[vc * 2] = xmid - 2 * dmax;
			Vertex[vc * 2 + 1] = ymid - dmax;
			vc++;
			Vertex[vc * 2] = xmid;
			Vertex[vc * 2 + 1] = ymid + 2 * dmax;
			vc++;
			Vertex[vc * 2] = xmid + 2 * dmax;
			Vertex[vc * 2 + 1] = ymid - dmax;
			vc++;
			FEL[0].Set(nv, nv + 2, Vertex + 2 * nv, Vertex + (2 * (nv + 2)));
			FEL[1].Set(nv + 2, nv + 1, Vertex + (2 * (nv + 2)), Vertex + (2 * (nv + 1)));
			FEL[2].Set(nv + 1, nv, Vertex + (2 * (nv + 1)), Vertex + 2 * nv);
			Triangle[0].Set(FEL[0].OF1, FEL[1].OF1, FEL[2].OF1);
			FEL[0].T1 = Triangle[0];
			FEL[0].OF1.side1 = 0;
			FEL[1].T1 = Triangle[0];
			FEL[1].OF1.side1 = 1;
			FEL[2].T1 = Triangle[0];
			FEL[2].OF1.side1 = 2;
		}
		/// <summary>
		/// elimina i triangoli che contengono i vertici del quadratone
		/// usato per triangolare la nuvola di punti
		/// </summary>
		public void RemoveSuperTriangle(int nv)
		{
			// Drops any triangle using a super-triangle corner (index >= nv).
			for (int i = tc - 1; i >= 0; i--)
			{
				if (Triangle[i].FE[0].p1 >= nv || Triangle[i].FE[1].p1 >= nv || Triangle[i].FE[2].p1 >= nv)
				{
					tc--;
					Triangle[i] = Triangle[tc];
				}
			}
			if (vc > 3) vc -= 3;
		}

		#endregion

	}


	class OrFlipEdge
	{
		internal FlipEdge F; // flipedge originale da cui è composto
		internal unsafe double* pp1; // punto di inizio dell'edge (p1 o p2 del flipedge originale a seconda del verso)
		internal int p1; // num di vertice
		internal bool verso; // vero sse verso <-
		internal double[] sub; // direzione 
		internal double[] subU;
		internal int side1;
		internal unsafe void Set(FlipEdge F_, bool verso_, int p1_)
		{
			F = F_;
			verso = verso_;
			sub = verso ? F.sub : F.revsub;
			subU = verso ? F.subU : F.revsubU;
			pp1 = verso ? F.pp1 : F.pp2;
			p1 = p1_;
		}
		internal unsafe void Dispose()
		{
			F = null;
			sub = null;
			subU = null;
			pp1 = null;
		}
	}

	class FlipEdge
	{
		internal unsafe double* pp1;
		internal unsafe double* pp2;
		internal int ToCheck;
		internal double[] sub;
		internal double[] subU;

		internal double[] revsub;
		internal double[] revsubU;
		internal OrFlipEdge OF1 = new OrFlipEdge();
		internal OrFlipEdge OF2 = new OrFlipEdge();
		internal FlipEdge()
		{
			sub = new double[2];
			subU = new double[2];
			revsub = new double[2];
			revsubU = new double[2];
			isEdge2_ = false;
			ToCheck = 0;
		}

		internal DelaTriangle T1;
		internal DelaTriangle T2;
		internal bool isEdge2_; // true sse appartiene al contorno dei loop
		internal bool verso; // se isEdge2 allora c'è il vero sse ORIGINAL_F.verso = true

		private static double tol = 1e-8;

		internal unsafe void Set(int p1, int p2, double* pp1_, double* pp2_)
		{
			pp1 = pp1_;
			pp2 = pp2_;
			OF1.Set(this, true, p1);
			OF2.Set(this, false, p2);
			UpdateE();
		}

		/// <summary>
		/// Aggiorna tutti i dati di E dopo un flip
		/// </summary>
		internal unsafe void UpdateE()
		{
			sub[0] = (*pp2) - (*pp1);
			sub[1] = (*(pp2 + 1)) - (*(pp1 + 1));
			// subU is the direction scaled by 1e10 so cross products of tiny edges stay above the
			// 1e-8 flip tolerance.
			MELNOTORMath.Vec2Scale(sub, 1e10, subU);

			revsub[0] = -sub[0];
			revsub[1] = -sub[1];
			revsubU[0] = -subU[0];
			revsubU[1] = -subU[1];
		}

		/// <summary>
		/// Esegue processo di flip edge
		/// </summary>
		internal unsafe void Flip()
		{
			OrFlipEdge[] Et1t2 = new[] { T1.FE[CONST.p1[OF1.side1]], T1.FE[CONST.m1[OF1.side1]], T2.FE[CONST.p1[OF2.side1]], T2.FE[CONST.m1[OF2.side1]] };

			OF1.pp1 = pp1 = Et1t2[3].pp1;
			OF2.pp1 = pp2 = Et1t2[1].pp1;
			OF1.p1 = Et1t2[3].p1;
			OF2.p1 = Et1t2[1].p1;
			T1.FE[0] = OF1;
			T1.FE[1] = Et1t2[1];
			T1.FE[2] = Et1t2[2];
			T2.FE[0] = OF2;
			T2.FE[1] = Et1t2[3];
			T2.FE[2] = Et1t2[0];
			OF1.side1 = OF2.side1 = 0;
			Et1t2[0].side1 = 2;
			if (Et1t2[0].verso)
				Et1t2[0].F.T1 = T2;
			else
				Et1t2[0].F.T2 = T2;
			Et1t2[1].side1 = 1;
			Et1t2[2].side1 = 2;
			if (Et1t2[2].verso)
				Et1t2[2].F.T1 = T1;
			else
				Et1t2[2].F.T2 = T1;
			Et1t2[3].side1 = 1;
			UpdateE();
			ToCheck++;
			if (T1.circledataok) T1.circledataok = false;
			if (T2.circledataok) T2.circledataok = false;
			// A flip always turns the loop-edge mark off.
			isEdge2_ = false;
		}

		/// <summary>
		/// Flippable only with two neighbors and a strictly convex quad, checked by cross products
		/// over the 1e-8 tolerance.
		/// </summary>
		internal bool isFlippable()
		{
			if (T1 == null || T2 == null) return false;
			double dotprod = MELNOTORMath.Vec2Cross(T1.FE[CONST.m1[OF1.side1]].subU, T2.FE[CONST.p1[OF2.side1]].subU);
			double dotprodB = MELNOTORMath.Vec2Cross(T2.FE[CONST.m1[OF2.side1]].subU, T1.FE[CONST.p1[OF1.side1]].subU);
			if (dotprod <= tol || dotprodB <= tol)
				return false;
			return true;
		}

		
		internal unsafe void Dispose()
		{
			if (OF1 == null) return;
			OF1.Dispose();
			OF2.Dispose();
			OF1 = null;
			OF2 = null;
			sub = null;
			subU = null;
			revsub = null;
			revsubU = null;
			pp1 = null;
			pp2 = null;
		}
	}

	/// <summary>
	/// Segment between two vertices reporting all the cartesian data used for the triangulation 
	/// </summary>
	public class DelaEdge
	{
		public unsafe double* pp1; // pointer to first point
		public unsafe double* pp2; // pointer to second point
		internal int p1; // idg first point
		internal int p2; // idg second point
		private bool subok; // if the 2D coordinates are evaluated
		internal double[] sub_; // The 2D coordinates of segment
		/// <summary>
		/// Computed once on first access; later changes to the points are not seen.
		/// </summary>
		public unsafe double[] sub
		{
			get
			{
				if (!subok)
				{
					subok = true;
					sub_ = new[] { (*pp2) - (*pp1), (*(pp2 + 1)) - (*(pp1 + 1)) };
				}
				return sub_;
			}
		}
		public unsafe DelaEdge(int p1_, int p2_, double* Vertex)
		{
			p1 = p1_;
			p2 = p2_;
			pp1 = Vertex + 2 * p1;
			pp2 = Vertex + 2 * p2;
		}

		public unsafe bool Equals(DelaEdge other)
		{
			return ((pp1 == other.pp2 && pp2 == other.pp1)||(pp1 == other.pp1 && pp2 == other.pp2));
		}
		public unsafe bool Equals3(DelaEdge other)
		{
			return (pp1 == other.pp2 && pp2 == other.pp1);
		}
	}
}
