using System;
using System.Collections.Generic;
using System.Globalization;

namespace MileLin
{
	/// <summary>
	///  utilita per import dxf / step
	///  non so cosa siano cdi preciso gli M
	/// </summary>
	public static class GM
	{
		/// <summary>
		/// Crea la matrice che orienta un asse coincidente con l'asseZ in asseXZ
		/// </summary>
		public static double[] GetMat(double[] punto, double[] asseZ, double[] asseX)
		{
			double[] RefAsseY = new double[3];
			double[] mat;
			// Y comes from Z cross X, so the frame is right-handed only if asseZ and asseX are
			// perpendicular unit vectors.
			MELNOTORMath.Vec3Cross(asseZ, asseX, RefAsseY);
			// Column-major 4x4 layout: indices 0-2 hold X, 4-6 Y, 8-10 Z, 12-14 the translation.
			mat = new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };
			mat[12] = punto[0];
			mat[13] = punto[1];
			mat[14] = punto[2];

			for (int i = 0; i < 3; i++)
			{
				mat[i] = asseX[i];
				mat[i + 4] = RefAsseY[i];
				mat[i + 8] = asseZ[i];
			}
			return mat;
		}

		/// <summary>
		///  individua un perpendicolare casuale  all'asse corrente
		/// </summary>
		public static void AskPerpendicular(double[] asse, ref double[] perp)
		{
			perp = new double[3];

			// Each branch sets two components from the other two axis values so the dot product
			// cancels; an all-zero axis yields a zero vector.
			if (asse[0] == 0)
			{
				perp[1] = asse[2];
				perp[2] = -asse[1];
			}
			else
				if (asse[1] == 0)
				{
					perp[0] = asse[2];
					perp[2] = -asse[0];
				}
				else
					if (asse[2] == 0)
					{
						perp[0] = asse[1];
						perp[1] = -asse[0];
					}
					else
					{
						perp[0] = asse[1];
						perp[1] = -asse[0];
						// Axis has no zero component here, so the division is defined; perp[2] is
						// chosen so the dot product with asse is zero, e.g. asse (1,2,4) gives
						// perp (2,-1,0).
						perp[2] = (-perp[0] * asse[0] - perp[1] * asse[1]) / asse[2];
					}
		}

		//******************** parser per formato STEP ********
		
		
		/// <summary>
		/// costruiece una lista di parametri a partire dalla stringa della funzione iniziale
		/// che deve avere il formato "=XXXX(val1,val2,...)" Le stringhe tra ' ' vengono estratte
		/// senza gli apici 
		/// </summary>
		public static List<string> CampiFunzione(string SL)
		{
			//it estrae il campo dopo primaparentesi separato da virgola non tenendo conto di eventuali virgole comprese nelle stringhe
			int i = SL.IndexOf("(") + 1;
			SL = SL.Substring(i, SL.LastIndexOf(")") - i);
			if (SL.Length == 0)
				return new List<string>();
			bool SottoStringa;
			int i0, Apre;
			List<string> S = new List<string>();
			i0 = 0;
			Apre = 0; SottoStringa = false;
			int m = SL.Length;
			char[] CCChar = SL.ToCharArray();
			for (i = 0; i < m; i++)
			{
				// Commas and parentheses inside quoted text are ignored; nested parentheses keep a
				// sublist as one field.
				if (CCChar[i] == '\'')
					SottoStringa = !SottoStringa;
				else
					if (!SottoStringa)
					{
						if (CCChar[i] == '(')
							Apre++;
						else
							if (CCChar[i] == ')')
								Apre--;
							else
								if (Apre == 0)
					if (CCChar[i] == ',')
					{
						S.Add(SL.Substring(i0, i - i0).Trim(new char[] { '\'' }).Trim());
						i0 = i + 1;
					}
					}
			}
			// The last field is not stripped of quotes, unlike the earlier ones.
			S.Add(SL.Substring(i0, SL.Length - i0).Trim());
			return S;

		}

		/// <summary>
		/// converte il puntatore del formato step in un numero che essa rappresenta
		/// se il campo e' un $ ritorna -1 
		/// </summary>
		public static int NumeroRiga(string campo)
		{
			// A "$" anywhere marks an unset reference and returns -1.
			if (campo.Contains("$"))
			    return -1;
			if (campo.Contains("#"))
				return Convert.ToInt32(campo.Substring(1).Trim());
			return Convert.ToInt32(campo.Trim());
		}

		public static double Double(string campo)
		{
			// Convert uses the invariant culture, so "1.5" parses the same under any system culture.
			return Convert.ToDouble(campo, CultureInfo.InvariantCulture);
		}
		
		public static double[] DoubleArray(List<string> campi)
		{
			double[] ret = new double[campi.Count];
			for (int i = 0; i < campi.Count; i++)
				ret[i] = Convert.ToDouble(campi[i], CultureInfo.InvariantCulture);
			return ret;
		}
		
		public static double[] DoubleArray3(List<string> campi)
		{
			// Always at least three entries; missing ones stay zero.
			double[] ret = new double[Math.Max(campi.Count,3)];
			for (int i = 0; i < campi.Count; i++)
				ret[i] = Convert.ToDouble(campi[i], CultureInfo.InvariantCulture);
			return ret;
		}
		
		public static int[] IntegerArray(List<string> campi)
		{
			int[] ret = new int[campi.Count];
			for (int i = 0; i < campi.Count; i++)
				ret[i] = Convert.ToInt32(campi[i]);
			return ret;
		}
		
	}
}
