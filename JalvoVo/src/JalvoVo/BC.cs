/*
 * Breaks a code string of x-separated tokens into up to nine named parts, each chosen by the
 * token's content or first letter. The nine-output method does the work, and the eight-output
 * overload forwards to it and discards Q. Tokens are read from last to first, so when two tokens
 * fill the same part, the earlier one in the string wins. Because of that order, T is already
 * known when an L token is tested.
 */
using System;
using System.Windows.Forms;
using MileLin;
using OpenTK.Graphics.OpenGL;
using OpenTK;
using System.ServiceProcess;
using StepLib;

namespace JalvoVo
{
	public class BC
	{
		public static void SplitEvmerelCode (
			string EvmerelCode, 
			out
			string S, out
			string M, out
			string T, out
			string H, out
			string D, out
			string O, out
			string P, out
			string C, out
			string Q)
		{
			
			S = "";
			M = "";
			T = "";
			H = "";
			D = "";
			O = "";
			P = "";
			C = "";
			Q = "";
			// A bare "T" or "Q" code is returned whole in T, with every other part empty.
			if (EvmerelCode == "T" || EvmerelCode == "Q") {
				T = EvmerelCode;
				return;
			}
			// Rejoins the x inside MOBILExRAIL so that the split below keeps it as one token.
			EvmerelCode = EvmerelCode.Replace ("MOBILExRAIL", "MOBILE_RAIL");
			string[] Tokens = EvmerelCode.Split ('x');
			for (int j = Tokens.Length - 1; j >= 0; j--) {
				if (Tokens [j].Contains ("BODY") ||
				    Tokens [j].Contains ("BODYV") ||
				    Tokens [j].Contains ("RING") ||
				    Tokens [j].Contains ("ROD") ||
				    Tokens [j].Contains ("SCREW") ||
				    Tokens [j].Contains ("EXTENSION") ||
				    Tokens [j].Contains ("PALLET") ||
				    Tokens [j].Contains ("SHOULDER") ||
				    Tokens [j].Contains ("CUBE") ||
				    Tokens [j].Contains ("RAIL") ||
				    Tokens [j].Contains ("FIXED_RAIL") ||
				    Tokens [j].Contains ("MOBILE_RAIL") ||
				    Tokens [j].Contains ("TP")) {
					T = Tokens [j];
				} else if (Tokens [j].StartsWith ("D") ||
				           (Tokens [j].StartsWith ("L") && T.Contains ("ROD"))) {
					D = Tokens [j];
					if (D.Contains ("H")) {
						// A height may be glued to the diameter: "D20H30" gives H = "H30" and D =
						// "D20".
						H = "H" + D.Split ('H') [1];
						D = D.Split ('H') [0];
					}
				} else if (Tokens [j].StartsWith ("P")) {
					P = Tokens [j];
				} else if (Tokens [j].StartsWith ("C")) {
					C = Tokens [j];
					int ind = C.IndexOf ("_TOOL");
					if (ind >= 0) {
						C = C.Remove (ind);
					}
				} else if (Tokens [j].StartsWith ("H")) {
					H = Tokens [j];
				} else if (Tokens [j].StartsWith ("O")) {
					O = Tokens [j];
				} else if (Tokens [j].StartsWith ("Q")) {
					Q = Tokens [j];
				} else if (Tokens [j].StartsWith ("M")) {
					M = Tokens [j];
					S = M;
					// Because tokens run backwards, the next M token has already set M; here the
					// earlier one wins, so "M12xM16" gives S = "M12" and M = "M12_M16".
					if (j + 1 < Tokens.Length && Tokens [j + 1].StartsWith ("M")) {
						M += "_" + Tokens [j + 1];
					}
				} else {
					// An unrecognised token is glued onto a C token just before it, which is still
					// to be visited, so "C10x5" yields C = "C10_5".
					if (j > 0 && Tokens [j - 1].StartsWith ("C")) {
						Tokens [j - 1] += "_" + Tokens [j];
					}
				}
			}
		}
		public static void SplitEvmerelCode (string EvmerelCode, out string S, out string M, out string T, out string H, out string D, out string O, out string P, out string C)
		{
			string Q;
			SplitEvmerelCode (EvmerelCode, out S, out M, out T, out H, out D, out O, out P, out C, out Q);
		}
	}
}
