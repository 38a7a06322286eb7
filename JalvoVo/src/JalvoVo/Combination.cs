/*
 * Tracks one stack of elements as it is built up: each entry's code with the height it sits at,
 * the running heights, whether a ring is present and the flags of the last element. A stack starts
 * from one element code or from a Ball and grows through Add. Clone copies it before a branch, so
 * the original can still grow another way. checkM12 tests a stack against a table and returns true
 * when the stack must be rejected.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MileLin;
using OpenTK.Graphics.OpenGL;
using OpenTK;
using System.ServiceProcess;
using StepLib;
using System.Collections.Generic;


namespace JalvoVo
{
	public class Combination : IDisposable
	{
		/// <summary>
		/// With the string constructor and Add, each entry is the element code plus "xO" and the
		/// stack height before that element was placed; the Ball constructor stores codes as given.
		/// </summary>
		public List <string> Pila = new List <string> ();
		/// <summary>
		/// Running totals: the stack height after each element.
		/// </summary>
		public List <double> HL = new List <double> ();
		public bool use_ring;
		public double H;
		/// <summary>
		/// Height from the first ring element upward; it stays 0 until a ring is present.
		/// </summary>
		public double HRing;
		public string LastP;
		public bool Closed;

		public void Dispose ()
		{
			for (int i = 0; i < Pila.Count; i++) {
				Pila [i] = null;
			}
			Pila = null;
			HL = null;
			LastP = null;
		}

		public Combination ()
		{
		}
		public bool checkM12 (Cube table, int sizeComb)
		{
			return checkM12 (table, sizeComb, false);
		}
		/// <summary>
		/// With checkball, only size-12 stacks are tested. Otherwise the rule depends on the
		/// table's current size, and any size not handled falls through to false, which means
		/// accepted.
		/// </summary>
		public bool checkM12 (Cube table, int sizeComb, bool checkball)
		{
			if (checkball) {
				if (sizeComb == 12) {
					if (Pila.Count == 1) {
						if (!Pila [0].Contains ("M12")) {
							return true;
						}
					}
					if (table.CDoc.wrmlFilename.Contains("M12_PALLET") && this.H==0) {
						return true;
					}
					if (table.Out.Count > 0 && table.Out [0].SizeOut.Contains (OpenGLForm.BL.M16)) {
						if (!Pila [0].Contains ("M16")) {
							return true;
						}
					}
				}
				return false;
			}
			if (table.CurSize.Size == 12) {
				if (table.CDoc.wrmlFilename.Contains ("M12_PALLET")) {
					//Solo sotto.
					if (this.H == 0) {
						return true;
					}
					return false;
				} else {
					if (table.CDoc.wrmlFilename.Contains ("07600")) {
						if (Pila [0].Contains ("M16")) {
							return true;
						}
						return false;
					}
					if (table.Type != default (TableType)) {
						if (table.Out [0].SizeOut.Contains (OpenGLForm.BL.M16)) {
							if (!Pila [0].Contains ("M16")) {
								return true;
							}
						}
					}
					if (Pila.Count == 1) {
						if (!Pila [0].Contains ("M12")) {
							if (sizeComb == 12) {
								return true;
							}
						}
					}
				}
			} else if (table.CurSize.Size == 10) {
				if (table.Out [0].SizeOut.Contains (OpenGLForm.BL.M12) && table.Type == TableType.PALLET) {
					if (Pila [0].Contains ("M10"))
						return true;
				}
				if (!table.Out [0].SizeOut.Contains (OpenGLForm.BL.M12) && table.Type == TableType.PALLET) {
					if (Pila [0].Contains ("M12"))
						return true;
				}
			} else if (table.CurSize.Size == 16) {
			} else if (table.CurSize.Size == 8 || table.CurSize.Size == 6) {
				// For sizes 8 and 6: if any output hole list names this size, only stacks starting
				// with M12 are rejected. If none does, the stack is rejected unless some entry has
				// "<" and this size's name.
				int S = table.CurSize.Size;
				bool countet = true;
				foreach (ListOfHoles L in table.Out) {
					if (!countet)
						break;
					foreach (EvmerelM B in L.SizeOut) {
						if (B.Size == S) {
							countet = false;
							break;
						}
					}
				}
				if (!countet) {
					if (Pila [0].Contains ("M12")) {
						return true;
					}
					return false;
				}
				foreach (string s in Pila) {
					if (s.Contains ("<") && s.Contains ($"M{S}")) {
						return false;
					}
				}
				return true;
			}
			return false;
		}

		public Combination (string EL, string H_, string P_)
		{
			// H_ is a token such as "H30"; dropping the letter gives 30.
			H = Convert.ToDouble (H_.Substring (1));
			use_ring = EL.Contains ("RING");
			if (!use_ring) {
				HRing = 0;
			} else {
				HRing = H;
			}
			HL.Add (H);
			LastP = P_;
			Pila.Add (EL + "xO" + "0");
			// Pila already holds EL here, so CountOf is at least 1, and P_ "bi(1)" closes a
			// one-element stack at once.
			Closed = (P_.Contains ("e") || P_.Contains ("(" + CountOf (EL).ToString () + ")"));
		}

		/// <summary>
		/// BL.Pila must not be empty, since Pila[i - 1] is read after the loop. Codes whose height
		/// is negative add nothing to H or HL, and if none yields a height, H stays 0.
		/// </summary>
		public Combination (Ball BL)
		{
			H = 0;
			int i = 0;
			for (i = 0; i < BL.Pila.Count; i++) {
				Pila.Add (BL.Pila [i].Code);
				double hTmp = Utility.HFromEvmerelCode (BL.Pila [i].Code);
				if (hTmp >= 0) {
					H += hTmp;
					HL.Add (H);
				}
			}
			LastP = Pila [i - 1];
			H = HL.Count > 0 ? HL [HL.Count - 1] : H;
			use_ring = Pila [i - 1].Contains ("RING");
			if (!use_ring) {
				HRing = 0;
			} else {
				HRing = H;
			}
		}

		public Combination Add (string EL, string H_, string P_)
		{
			// The offset written here is the height before this element is added.
			Pila.Add (EL + "xO" + H.ToString());
			// Once a ring is in, use_ring stays true and every later height also goes into HRing.
			use_ring = use_ring | EL.Contains ("RING");
			H += Convert.ToDouble (H_.Substring (1));
			HL.Add (H);
			if (!use_ring) {
				HRing = 0;
			} else {
				HRing += Convert.ToDouble (H_.Substring (1));
			}
			LastP = P_;
			Closed = (P_.Contains ("e") || P_.Contains ("(" + CountOf (EL).ToString () + ")"));
			return this;
		}

		public int CountOf (string EL)
		{
			int ct = 0;
			for (int i = 0; i < Pila.Count; i++) {
				if (Pila [i].Contains (EL))
					ct++;
			}
			return ct;
		}

		/// <summary>
		/// New lists are made, so a later Add on the copy leaves this stack unchanged.
		/// </summary>
		public Combination Clone ()
		{
			int i;
			Combination R = new Combination ();
			for (i = 0; i < Pila.Count; i++) {
				R.Pila.Add (Pila [i]);
			}
			R.H = H;
			R.HL.AddRange (HL);
			R.use_ring = use_ring;
			R.HRing = HRing;
			R.Closed = Closed;
			return R;
		}
	}
}
