/*
 * Holds per-size data, parsed element lines and the stacks that can be built from them, and loads
 * a fixed set of sizes from the form's library lines. BreilsLib sets each size's dimensions and
 * then calls FillMaskMat. AggiornaRighe fills each size's EL from BlibLines and calls
 * FillCombinations, which splits each line with BC.SplitEvmerelCode, grows Combination stacks
 * according to the flag letters in each P part, and keeps the finished stacks sorted by height.
 * FindH then searches those sorted stacks for an exact height.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using MileLin;
using OpenTK.Graphics.OpenGL;
using System.IO;
using OpenTK;
using System.ServiceProcess;
using StepLib;

namespace JalvoVo
{
	public class EvmerelM
	{
		public string M;
		public double BodyD;
		public double RingHMax;
		public double BodyVH;
		public double RSede;
		public double toolHeight;
		public double HBore;
		public double DBore;
		public double HMax;
		public double HMaxSuggested;
		public int Size;
		public bool[][][] mask;
		public string Path;
		public bool use_ring;


		/// <summary>
		/// Builds two grids, one for the body (m = 0) and one for the first ring (m = 1). Each grid
		/// is 2R by 2R and marks the cells whose squared distance from the centre lies between
		/// (DBore/2 + 1)² and R²; the marked cells are counted in capacity[m]. For the M10 body, R
		/// = 13 and r0 = 9, so a cell is set when 81 ≤ i² + j² ≤ 169.
		/// </summary>
		public void FillMaskMat ()
		{
			double r0 = DBore / 2.0 + 1;
			this.mask = new bool[2][][];
			for (int m = 0; m < 2; m++) {
				this.capacity [m] = 0;
				double Rbody;
				if (m == 0) {
					Rbody = (int)(BodyD / 2.0);
				} else {
					Rbody = (int)(RingD [0] / 2.0);
				}
				this.mask [m] = new bool[((int)Rbody) * 2][];
				for (int i = 0; i < ((int)Rbody) * 2; i++) {
					this.mask [m] [i] = new bool[((int)Rbody) * 2];
				}
				int r2 = (int)(Rbody * Rbody);
				// Both limits are truncated to int, so M6's r0 of 6.5 gives 42.
				int r = (int)(r0 * r0);
				for (int i = (int)(-Rbody); i < (int)Rbody; i++) {
					for (int j = (int)(-Rbody); j < (int)Rbody; j++) {
						if (Math.Pow (i, 2) + Math.Pow (j, 2) > r2 || Math.Pow (i, 2) + Math.Pow (j, 2) < r) {
							mask [m] [(int)Rbody + i] [(int)Rbody + j] = false;
						} else {
							mask [m] [(int)Rbody + i] [(int)Rbody + j] = true;
							capacity [m]++;
						}
					}
				}
			}
		}
			
		/// <summary>
		/// Orders stacks by height, then stacks without a ring before stacks with one, then fewer
		/// elements first.
		/// </summary>
		private int SortCombs (Combination c1, Combination c2)
		{
			if (c1 == c2) {
				return 0;
			}
			if (c1.H > c2.H) {
				return 1;
			}
			if (c1.H < c2.H) {
				return -1;
			}
			if (c1.use_ring && !c2.use_ring) {
				return 1;
			}
			if (!c1.use_ring && c2.use_ring) {
				return -1;
			}
			if (c1.Pila.Count > c2.Pila.Count) {
				return 1;
			}
			if (c1.Pila.Count < c2.Pila.Count) {
				return -1;
			}
			return 0;
		}

		#region Member variables
		public List <Combination> Combs = new List <Combination> ();
		public List <string> EL = new List<string>();
		public List <double> BodyL = new List<double> ();
		public List <double> RingL = new List<double> ();
		public List <double> RingD = new List<double> ();
		public int [] capacity = new int[2];
		internal List <QTY_Code> QTYS = new List<QTY_Code> ();
		#endregion

		#region Construction and initialization
		public EvmerelM ()
		{
		}


		/// <summary>
		/// Appends to Combs without clearing it, so callers clear Combs first, as AggiornaRighe
		/// does.
		/// </summary>
		public void FillCombinations ()
		{
			bool OnlyOwnedComponent = OpenGLForm.onlyownedcomponent;
			int i;
			List<string> l1 = new List<string> ();
			List<string> l2 = new List<string> ();
			List<string> l3 = new List<string> ();
			List<string> l4 = new List<string> ();
			List<string> l5 = new List<string> ();
			List<string> l6 = new List<string> ();
			List<string> l7 = new List<string> ();
			List<string> l8 = new List<string> ();
			List<string> l9 = new List<string> ();

			use_ring = false;
			QTYS.Clear ();
			for (i = 0; i < EL.Count; i++) {
				string S;
				string M;
				string T;
				string H;
				string D;
				string P;
				string C;
				string O;
				string Q;
				// The split parts go into l1..l9 at the same index as EL, even for lines skipped
				// below, so l6[i - 1] refers to the previous line's P part.
				BC.SplitEvmerelCode (EL [i], out S, out M, out T, out H, out D, out O, out P, out C, out Q);
				l1.Add (S);
				l2.Add (M);
				l3.Add (T);
				l4.Add (H);
				l5.Add (D);
				l6.Add (P);
				l7.Add (C);
				l8.Add (O);
				l9.Add (Q);
				if (Q != "") {
					// A Q part such as "Q3" records quantity 3 against the C part minus its first
					// letter; "Q0" records nothing.
					int qt = Convert.ToInt32 (Q.Substring (1));
					if (qt > 0)
						 QTYS.Add (new QTY_Code (C.Substring (1), qt));
				}
				if (OnlyOwnedComponent && ((Q == "") || (Q == "Q0"))) {
					continue;
				}
				// A "b" flag in P marks an element that can start a stack.
				if (l6 [i].Contains ("b")) {
					Combs.Add (new Combination (EL [i], l4 [i], l6 [i]));
				}
				if (!use_ring && l3 [i].Contains ("RING") && l4 [i] != "H0") {
					use_ring = true;
				}
			}
			int j;
			// Combs grows inside this loop, so stacks added here are extended in turn; closed
			// stacks and those above 1500 are not extended.
			for (j = 0; j < Combs.Count; j++) {
				if (Combs [j].Closed == true) {
					continue;
				}
				if (Combs [j].H > 1500)
					continue;
				for (i = 0; i < EL.Count; i++) {
					if (OnlyOwnedComponent && ((l9 [i] == "") || (l9 [i] == "Q0"))) {
						continue;
					}
					// Candidate rules by P flag: only "i" elements are stacked, and a BODY never
					// goes on a RING. A RING needs "r" in the top's P, "u" allows one copy, and
					// "m" needs "n" on the line before. With "<" the top must not contain this S;
					// without it, the top must start with S.
					if (!l6 [i].Contains ("i")) {
						continue;
					}
					if ((Combs [j].Pila.Count > 0) && l3 [i].Contains ("BODY") && Combs [j].Pila [Combs [j].Pila.Count - 1].Contains ("RING")) {
						continue;
					}
					if (l3 [i].Contains ("RING") && !Combs [j].LastP.Contains ("r")) {
						continue;
					}
					if (l6 [i].Contains ("u") && Combs [j].CountOf (EL [i])>0) {
						continue;
					}
					if (i>0 && l6 [i].Contains("m") && !l6[i-1].Contains("n")){
						continue;
					}
					if (l6[i].Contains("<") && Combs[j].Pila[Combs[j].Pila.Count-1].Contains(l1[i])){
							continue;
					}
					if (!l6[i].Contains("<") && !Combs[j].Pila[Combs[j].Pila.Count-1].StartsWith(l1[i])){
						continue;
					}
					// The comparison is by characters, so M10 and M12 branch through a copy while
					// every other size name compares greater and extends the stack in place. A
					// stack whose last P has "t" is also copied, which keeps the finished stack.
					// After an in-place extension, later candidates in this loop see the new top.
					if (this.M.CompareTo ("M12") <= 0 || Combs [j].LastP.Contains ("t")) {
						Combs.Add (Combs [j].Clone ().Add (EL [i], l4 [i], l6 [i]));
					} else {
						Combs [j].Add (EL [i], l4 [i], l6 [i]);
					}
					if (!use_ring && l3 [i].Contains ("RING") && l4 [i] != "H0") {
						use_ring = true;
					}
				}
			}
			for (j = 0; j < Combs.Count; j++) {
				// Only stacks whose last P has "t" are kept; j-- rechecks the item that shifts
				// into this slot.
				if (!(Combs [j].LastP.Contains ("t"))) {
					Combs.RemoveAt (j);
					j--;
				}
			}
			{
				Combs.Sort (SortCombs);
			}
			// After the removal loop, j equals Combs.Count, so this reads the last and highest
			// stack: sorted heights 20, 35 and 50 give HMax 50.
			if (Combs.Count > 0) {
				HMax = Combs [j - 1].H;
			}
			else {
				HMax = 0;
			}
			// Sizes 8 and below keep the HMaxSuggested value set in the BreilsLib constructor.
			if (Size > 8) {
				HMaxSuggested = HMax;
			}

		}

		private string [] EvmerelCodeList (double H, bool use_ring, double MinH)
		{
			return null;
		}

		/// <summary>
		/// Combs is sorted by height, so the scan stops at the first stack taller than D. It
		/// returns true for a stack of exactly D that checkM12 does not reject. Stacks whose first
		/// entry contains BODYES count only when ExtraStep is set.
		/// </summary>
		public bool FindH (double D, Cube CubeToCheck, bool ExtraStep)
		{
			foreach (Combination c in Combs) {
				if (c.H > D) {
					return false;
				}
				if (ExtraStep || !(c.Pila [0].Contains ("BODYES"))) {
					if (!c.checkM12 (CubeToCheck.Table.parentCube, Size)) {
						if (c.H == D) {
							return true;
						}
					}
				}

			}
			return false;
		}

		#endregion
	}
	public class BreilsLib
	{
		public EvmerelM M30;
		public EvmerelM M24;
		public EvmerelM M16;
		public EvmerelM M12;
		public EvmerelM M10;
		public EvmerelM M8;
		public EvmerelM M6;
		public EvmerelM M5;
		public EvmerelM M4;
		public EvmerelM BIGP;
		/// <summary>
		/// BLL order decides which entry FindBL and FindEL reach first.
		/// </summary>
		public List <EvmerelM> BLL = new List<EvmerelM> ();


		#region Construction and initialization
		public BreilsLib (OpenGLForm F1)
		{
			M10 = new EvmerelM ();
			M12 = new EvmerelM ();
			M16 = new EvmerelM ();
			M24 = new EvmerelM ();
			M30 = new EvmerelM ();
			M6 = new EvmerelM ();
			M5 = new EvmerelM ();
			M4 = new EvmerelM ();
			M8 = new EvmerelM ();
			// BIGP gets -1 placeholders and no mask; its lines are read, but FillCombinations is
			// never called on it.
			this.BIGP = new EvmerelM ();
			this.BIGP.M = "BIGP";
			this.BIGP.BodyD = -1;
			this.BIGP.RingHMax = -1;
			this.BIGP.BodyVH = -1;
			this.BIGP.RSede = -1;
			this.BIGP.Path = "BIGPPATH";
			this.BIGP.Size = -1;
			this.BIGP.toolHeight = -1;
			this.BIGP.DBore = -1;
			this.BIGP.HBore = -1;
			this.BIGP.HMax = -1;
			M30.HMax = -1;
			M24.HMax = -1;
			M16.HMax = -1;
			M12.HMax = -1;
			M10.HMax = -1;
			M8.HMax = -1;
			M6.HMax = -1;
			M30.M = "M30";
			M30.RingD.Add (48);
			M30.BodyD = 148;
			M30.RingHMax = 0;
			M30.BodyVH = 0;
			M30.RSede = 13.3;
			// Each size's Path is its name under a JalvoVo folder in OpenGLForm.DirDRARIRA.
			this.M30.Path = System.IO.Path.Combine (System.IO.Path.Combine (OpenGLForm.DirDRARIRA, "JalvoVo"), M30.M);
			M30.Size = 30;
			M30.toolHeight = 90;
			M30.DBore = 48;
			M30.HBore = 13;
			// FillMaskMat must follow BodyD, DBore and RingD, because it reads them.
			M30.FillMaskMat ();
			M24.M = "M24";
			M24.RingD.Add (42);
			M24.BodyD = 148;
			M24.RingHMax = 0;
			M24.BodyVH = 100;
			M24.RSede = 11;
			this.M24.Path = System.IO.Path.Combine (System.IO.Path.Combine (OpenGLForm.DirDRARIRA, "JalvoVo"), M24.M);
			M24.Size = 24;
			M24.toolHeight = 70;
			M24.DBore = 36;
			M24.HBore = 10;
			M24.FillMaskMat ();
			M16.M = "M16";
			M16.BodyD = 78;
			M16.RingHMax = 50;
			M16.RingD.Add (39);
			M16.BodyVH = 70;
			M16.RSede = 7;
			this.M16.Path = System.IO.Path.Combine (System.IO.Path.Combine (OpenGLForm.DirDRARIRA, "JalvoVo"), M16.M);
			M16.Size = 16;
			M16.toolHeight = 46;
			M16.DBore = 24;
			M16.HBore = 8;
			M16.FillMaskMat ();
			M12.M = "M12";
			M12.BodyD = 49;
			M12.RingHMax = 40;
			M12.RingD.Add (39);
			M12.RSede = 5.15;
			this.M12.Path = System.IO.Path.Combine (System.IO.Path.Combine (OpenGLForm.DirDRARIRA, "JalvoVo"), M12.M);
			M12.Size = 12;
			M12.toolHeight = 40;
			M12.DBore = 20;
			M12.HBore = 7;
			M12.FillMaskMat ();
			M10.M = "M10";
			M10.BodyD = 27;
			M10.RingHMax = 30;
			M10.RingD.Add (28);
			M10.RSede = 4.3;
			this.M10.Path = System.IO.Path.Combine (System.IO.Path.Combine (OpenGLForm.DirDRARIRA, "JalvoVo"), M10.M);
			M10.Size = 10;
			M10.toolHeight = 30;
			M10.DBore = 16;
			M10.HBore = 5;
			M10.FillMaskMat ();
			M8.M = "M8";
			M8.BodyD = 25;
			M8.RingHMax = 30;
			M8.RingD.Add (24);
			M8.RSede = 3;
			this.M8.Path = System.IO.Path.Combine (System.IO.Path.Combine (OpenGLForm.DirDRARIRA, "JalvoVo"), M8.M);
			M8.Size = 8;
			M8.toolHeight = 28;
			M8.DBore = 14;
			M8.HBore = 5;
			M8.HMaxSuggested = 60;
			M8.FillMaskMat ();
			M6.M = "M6";
			M6.BodyD = 22;
			M6.RingHMax = 24;
			M6.RingD.Add (21);
			M6.RSede = 2.65;
			this.M6.Path = System.IO.Path.Combine (System.IO.Path.Combine (OpenGLForm.DirDRARIRA, "JalvoVo"), M6.M);
			M6.Size = 6;
			M6.toolHeight = 19.1;
			M6.DBore = 11;
			M6.HBore = 4.5;
			M6.HMaxSuggested = 48;
			M6.FillMaskMat ();
			M5.M = "M5";
			M5.BodyD = 12;
			M5.RingHMax = 15;
			M5.RingD.Add (12);
			M5.RSede = 2.5;
			this.M5.Path = System.IO.Path.Combine (System.IO.Path.Combine (OpenGLForm.DirDRARIRA, "JalvoVo"), M5.M);
			M5.Size = 5;
			M5.toolHeight = 5;
			M5.DBore = 0;
			M5.HBore = 0;
			M5.HMaxSuggested = 15;
			M5.FillMaskMat ();
			M4.M = "M4";
			M4.BodyD = 6;
			M4.RingHMax = 15;
			M4.RingD.Add (6);
			M4.RSede = 3;
			this.M4.Path = System.IO.Path.Combine (System.IO.Path.Combine (OpenGLForm.DirDRARIRA, "JalvoVo"), M4.M);
			M4.Size = 4;
			M4.toolHeight = 12;
			M4.DBore = 0;
			M4.HBore = 0;
			M4.HMaxSuggested = 15;
			M4.FillMaskMat ();
			BLL.Add (M30);
			BLL.Add (M24);
			BLL.Add (M16);
			BLL.Add (M12);
			BLL.Add (M10);
			BLL.Add (M8);
			BLL.Add (M6);
			BLL.Add (M5);
			BLL.Add (M4);
			BLL.Add (BIGP);
			this.AggiornaRighe (F1);
		}

		/// <summary>
		/// Re-reads the library lines into each size and rebuilds its stacks; EL and Combs are
		/// cleared first because both are only ever appended to.
		/// </summary>
		public void AggiornaRighe (OpenGLForm F1)
		{
			int i;
			M30.EL.Clear ();
			M24.EL.Clear ();
			M16.EL.Clear ();
			M12.EL.Clear ();
			M10.EL.Clear ();
			M8.EL.Clear ();
			M6.EL.Clear ();
			M5.EL.Clear ();
			M4.EL.Clear ();
			BIGP.EL.Clear ();
			M30.Combs.Clear ();
			M24.Combs.Clear ();
			M16.Combs.Clear ();
			M12.Combs.Clear ();
			M10.Combs.Clear ();
			M8.Combs.Clear ();
			M6.Combs.Clear ();
			M5.Combs.Clear ();
			M4.Combs.Clear ();
			EvmerelM CB = null;
			int startindex = 0;
			string [] s = F1.BlibLines;
			// Reading stops at the first line starting with PIASTRE. An M line selects the size
			// whose name it starts with, and a BIGP line selects BIGP without adding itself. Lines
			// holding "***" go to the current size with their leading asterisks removed, so a size
			// must be selected before the first such line.
			for (int j = startindex; j < s.Length; j++) {
				if (s [j].StartsWith ("PIASTRE")) {
					break;
				}
				if (s [j].StartsWith ("M")) {
					for (i = 0; i < BLL.Count; i++) {
						if (s [j].StartsWith (BLL [i].M)) {
							CB = BLL [i];
						}
					}
				} else if (s [j].StartsWith ("BIGP")) {
					CB = BIGP;
					continue;
				}
				if (s [j].Contains ("***")) {
						CB.EL.Add (s [j].TrimStart ('*'));
				}

			}
			M4.FillCombinations ();
			M5.FillCombinations ();
			M6.FillCombinations ();
			M8.FillCombinations ();
			M10.FillCombinations ();
			M12.FillCombinations ();
			M16.FillCombinations ();
			M24.FillCombinations ();
			M30.FillCombinations ();
		}

		/// <summary>
		/// Returns the first entry, in BLL order, whose name equals M as a string, or null
		/// if none does.
		/// </summary>
		public EvmerelM FindBL (string M)
		{
			foreach (EvmerelM B in this.BLL) {
				if (String.Compare (M, B.M) == 0) {
					return B;
				}
			}
			return null;
		}

		public string FindEL (string S, string C)
		{
			// Returns the first EL line, scanning sizes in BLL order, that contains both S and C,
			// or null if none does.
			for (int i = 0; i < BLL.Count; i++) {
				for (int j = 0; j < BLL[i].EL.Count; j++) {
					if(BLL[i].EL[j].Contains(S) && BLL[i].EL[j].Contains(C)) {
						return BLL[i].EL[j];
					}
				}
			}
			return null;
		}
		#endregion
	}
}
