/*
 * Static helpers for three jobs: a test of whether a grid position lies inside a circular area, 3D
 * vector and matrix math, and parsing and formatting of STEP-style text records. Matrices are flat
 * 16-element arrays. Elements 0–2, 4–6 and 8–10 hold the X, Y and Z axis rows, and 12–14 hold the
 * translation. GetMat builds such a matrix, and TransformPoint, TransformVector and MultMatrix
 * consume it. CampiFunzione splits a record into fields, which NumeroRiga and DoubleArray then
 * convert.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Globalization;
using StepLib;

namespace StepLib
{
    public static class GM
    {
        public static bool IsInTable(double R, double deltaX, double deltaY, int nfx, int nfy)
        {
            double spessorePB = 10;
            double centroPB = 50;
            double lungTubo = 12;
            // Grid index times the 50-unit pitch plus the offset gives the position. With R=100
            // the allowed radius is 100-12-10=78, so (50,50) gives 5000 ≤ 6084 and passes.
            double xPB = deltaX + nfx * centroPB;
            double yPB = deltaY + nfy * centroPB;
            // Squared distances are compared on both sides, so no square root is needed.
            double len = Math.Pow(xPB - R, 2) + Math.Pow(yPB - R, 2);
            if (len > Math.Pow((R - lungTubo - spessorePB), 2)) return false;
            return true;
        }
        public static void Cross(double[] u, double[] v, double[] w)
        {
            w[0] = u[1] * v[2] - u[2] * v[1];
            w[1] = u[2] * v[0] - u[0] * v[2];
            w[2] = u[0] * v[1] - u[1] * v[0];
        }
        public static double[] GetMat(double[] punto, double[] asseZ, double[] asseX)
        {
            // dati X e Z trova matrice
            double[] asseY = new double[3];
            // Y is computed as Z×X, so X, Y, Z form a right-handed set when X and Z are
            // perpendicular.
            Cross(asseZ, asseX, asseY);


            double[] Sposta =    { 1,0,0,0,
                                    0,1,0,0,
                                    0,0,1,0, punto[0],punto[1],punto[2],1  };

            // Pt is the same array as Sposta, so the identity rows are overwritten in place.
            // Elements 3, 7 and 11 stay 0, and 15 stays 1.
            double[] Pt = Sposta;

            for (int i = 0; i < 3; i++)
            {
                Pt[i] = asseX[i];
                Pt[i + 4] = asseY[i];
                Pt[i + 8] = asseZ[i];
            }
            
            return Pt;
        }

        public static void AskPerpendicular(double[] asse, ref double[] perp)
        {
            // The caller's array is replaced, not filled. The result always has zero dot product
            // with asse, and a zero axis gives a zero vector.
            perp = new double[3];
            if (asse[0] == 0)
            {
                perp[1] = asse[2];
                perp[2] = -asse[1];
            }
            else if (asse[1] == 0)
            {
                perp[0] = asse[2];
                perp[2] = -asse[0];
            }
            else if (asse[2] == 0)
            {
                perp[0] = asse[1];
                perp[1] = -asse[0];
            }
            else
            {
                perp[0] = asse[1];
                perp[1] = -asse[0];
                // Here the numerator is a1·a0 − a0·a1, so perp[2] is 0 and the result is (a1, −a0,
                // 0).
                perp[2] = -(perp[0] * asse[0] + perp[1] * asse[1]) / asse[2];
            }
        }
        public static void TransformPoint(double[] orig, double[] Matrix, double[] transform)
        {
            // Writing into tmp first lets orig and transform be the same array.
            double[] tmp = new double[3];

            for (int i = 0; i < 3; i++)
                tmp[i] = orig[0] * Matrix[i] + orig[1] * Matrix[i + 4] + orig[2] * Matrix[i + 8]
                    + Matrix[12 + i];

            for (int i = 0; i < 3; i++) transform[i] = tmp[i];
        }

        public static void TransformVector(double[] orig, double[] Matrix, double[] transform)
        {
            double[] tmp = new double[3];

            // The translation row is skipped, so directions are only rotated.
            for (int i = 0; i < 3; i++)
                tmp[i] = orig[0] * Matrix[i] + orig[1] * Matrix[i + 4] + orig[2] * Matrix[i + 8];

            for (int i = 0; i < 3; i++) transform[i] = tmp[i];
        }

        public static void MultMatrix(double[] Mat1, double[] Mat2, double[] MatOut)
        {
            int i, j;

            // MatOut is written while Mat1 and Mat2 are still being read, so it must not be either
            // input.
            for (i = 0; i < 4; i++)
                for (j = 0; j < 4; j++)
                    MatOut[i * 4 + j] = Mat1[i * 4] * Mat2[j] + Mat1[i * 4 + 1] * Mat2[j + 4]
                               + Mat1[i * 4 + 2] * Mat2[j + 8] + Mat1[i * 4 + 3] * Mat2[j + 12];
        }

        public static void AddDelta(double[] point, double[] Delta)
        {
            for (int i = 0; i < 3; i++)
                point[i] += Delta[i];
        }



        //utilità
        public static string[] CampiFunzione(string StepL)
        {
            List<string> ris = new List<string>();
            // Only the text between the first '(' and the last ')' is kept.
            string st = StepL.Substring(StepL.IndexOf('(') + 1);
            st = st.Substring(0,st.LastIndexOf(')'));
            int inizio = 0;
            int liv = 0;
            bool noerr = false;
            for (int i = 0; i < st.Length; i++)
            {
                // An apostrophe toggles the quoted state, so commas inside quotes do not split
                // fields. For example, X('a',(1.,2.),#3) gives "a", "(1.,2.)" and "#3".
                if (st[i] == '\'') noerr = (noerr ? false : true);
                else if (st[i] == '(') liv++;
                else if (st[i] == ')') liv--;
                else if (!noerr && liv == 0 && st[i] == ',')
                {
                    ris.Add(st.Substring(inizio, i - inizio).Trim('\'').Trim());
                    inizio = i + 1;
                }
            }
            // The last field is trimmed of spaces only, not of quotes.
            ris.Add(st.Substring(inizio, st.Length - inizio).Trim());
            return ris.ToArray();
        }
        public static int NumeroRiga(string campo)
        {
            // A field containing "$" returns -1. Otherwise "#12" becomes 12.
            if (campo.Contains("$")) return -1;
            return Convert.ToInt32(campo.Replace("#", ""));
        }
        public static double[] DoubleArray(string[] campi)
        {
            List<double> ris = new List<double>();
            for (int i = 0; i < campi.Length; i++)
                ris.Add(Convert.ToDouble(campi[i], CultureInfo.InvariantCulture));

            return ris.ToArray();
        }
        public static string DD(double d)
        {
            string s= d.ToString(CultureInfo.InvariantCulture);
            // Whole numbers get a trailing dot, for example 5 becomes "5."; the value is formatted
            // with the invariant culture, so "." is always the decimal separator.
            if (!s.Contains(".")) return s + ".";
            return s;
        }

    }
}
