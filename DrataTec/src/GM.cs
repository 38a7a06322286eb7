/*
 * Static helpers shared by the STEP readers and the geometry code. The readers use CampiFunzione
 * to split a record's argument list into top-level fields, then convert those fields into entity
 * numbers and values. Moving geometry relies on a 16-element matrix: elements 0-2, 4-6 and 8-10
 * hold the X, Y and Z axes and 12-14 the translation. GetMat builds it, MultMatrix combines such
 * matrices, and TransformPoint and TransformVector apply it. IsInTable checks a grid position
 * against a circular limit.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DrataTec
{
    public static class GM
    {
        /// <summary>
        /// Formats with invariant culture and adds a trailing '.' when none is present, so 3 gives
        /// "3." and 2.5 gives "2.5".
        /// </summary>
        public static string DD(double d)
        {
            string s = d.ToString(CultureInfo.InvariantCulture);
            if (!(s.Contains(".")))
            {
                return s + ".";
            }
            return s;
        }
        /// <summary>
        /// Writes u × v into w one component at a time, so w must not be the same array as u or v.
        /// For example, (1,0,0) × (0,1,0) = (0,0,1).
        /// </summary>
        public static void Cross(double[] u, double[] v, double[] w)
        {
            w[0] = (u[1] * v[2]) - (u[2] * v[1]);
            w[1] = (u[2] * v[0]) - (u[0] * v[2]);
            w[2] = (u[0] * v[1]) - (u[1] * v[0]);
        }
        /// <summary>
        /// Y is Z × X, and the frame is rigid only when X and Z are unit length and perpendicular.
        /// With punto (10,0,0), Z (0,0,1) and X (1,0,0), TransformPoint maps the local point
        /// (1,2,3) to (11,2,3).
        /// </summary>
        public static double[] GetMat(double[] punto, double[] asseZ, double[] asseX)
        {
            double[] asseY = new double[3];
            Cross(asseZ, asseX, asseY);
            double[] Mat = { 1d, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };
            Mat[12] = punto[0];
            Mat[13] = punto[1];
            Mat[14] = punto[2];
            for (int i = 0; i < 3; i++)
            {
                Mat[i] = asseX[i];
                Mat[4 + i] = asseY[i];
                Mat[8 + i] = asseZ[i];
            }
            return Mat;
        }

        /// <summary>
        /// Builds a vector whose dot product with asse is zero, picking the case by which component
        /// is zero; the result is not unit length. For example, (1,1,1) gives (1,-1,0), and a zero
        /// axis gives a zero vector.
        /// </summary>
        public static void AskPerpendicular(double[] asse,ref double[] perp)
        {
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
                perp[2] = (-perp[0] * asse[0] - perp[1] * asse[1]) / asse[2];
            }
        }
        /// <summary>
        /// Each coordinate scales its axis from the matrix and the translation is added. Working in
        /// a temporary array lets orig and transform be the same array, as MuoviEdge passes them.
        /// </summary>
        public static void TransformPoint(double[] orig, double[] Matrix, double[] transform)
        {
            double[] result = new double[3];
            for (int i = 0; i < 3; i++)
            {
                result[i] = orig[0] * Matrix[i] + orig[1] * Matrix[i + 4] + orig[2] * Matrix[i + 8] + Matrix[12 + i];
            }
            for (int j = 0; j < 3; j++)
            {
                transform[j] = result[j];
            }
        }
        /// <summary>
        /// Works like TransformPoint without the translation, so directions only rotate and scale.
        /// </summary>
        public static void TransformVector(double[] orig, double[] Matrix, double[] transform)
        {
            double[] result = new double[3];
            for (int i = 0; i < 3; i++)
            {
                result[i] =  orig[0] * Matrix[i] + orig[1] * Matrix[i + 4] + orig[2] * Matrix[i + 8];
            }
            for (int j = 0; j < 3; j++)
            {
                transform[j] = result[j];
            }
        }

        /// <summary>
        /// Row-major product Mat1 · Mat2. With TransformPoint's row-vector convention, the result
        /// applies Mat1 first and then Mat2. MatOut must be a separate array because it is written
        /// while both inputs are still being read.
        /// </summary>
        public static void MultMatrix(double [] Mat1, double[] Mat2, double[] MatOut)
        {
            for (int j = 0; j < 4; j++)
            {
                for (int k = 0; k < 4; k++)
                {
                    MatOut[(j * 4) + (k)] = Mat1[(j * 4) + (0)] * Mat2[k + (0)] +
                    Mat1[(j * 4) + (1)] * Mat2[k + (4)] +
                    Mat1[(j * 4) + (2)] * Mat2[k + (8)] +
                    Mat1[(j * 4) + (3)] * Mat2[k + (12)];
                }
            }
        }

        /// <summary>
        /// Moves the point in place by the first three components of Delta.
        /// </summary>
        public static void AddDelta(double [] point, double [] Delta)
        {
            for (int i = 0; i < 3; i++)
            {
                point[i] += Delta[i];
            }
        }
        /// <summary>
        /// Takes the text between the first '(' and the last ')' and splits it at commas that lie
        /// outside nested parentheses and quoted text. "EDGE_CURVE('',#5,#6,#7,.T.)" gives "",
        /// "#5", "#6", "#7" and ".T.". Empty parentheses give an empty array. A ')' that closes an
        /// earlier group drives the depth below zero, so every later comma is ignored and the rest
        /// joins the last field.
        /// </summary>
        public static string[] CampiFunzione(string StepL)
        {
            int posStart = StepL.IndexOf("(")+1;
            StepL = StepL.Substring(posStart, StepL.LastIndexOf(")") - posStart);
            if (StepL.Length == 0)
            {
                return new string[0];
            }
            int pos2 = 0;
            int parenthesisCounter = 0;
            bool inComma = false;
            List<string> campi = new List<string>();
            int sL = StepL.Length;
            campi.Capacity = sL;
            char[] chars = StepL.ToCharArray();
            for (int i = 0; i < sL; i++)
            {

                if (chars[i] == '\'')
                {
                    inComma = !inComma;
                }
                else if (!inComma)
                {
                    if (chars[i] == '(')
                    {
                        parenthesisCounter++;
                    }
                    else if (chars[i] == ')')
                    {
                        parenthesisCounter--;
                    }
                    else if (parenthesisCounter == 0 && chars[i] == ',')
                    {

                        // Quotes around a field ended by a comma are removed, so '' becomes an
                        // empty string.
                        campi.Add(StepL.Substring(pos2, i - pos2).Trim(new char[] {'\''}).Trim());
                        pos2 = i + 1;
                    }
                }
            }
            campi.Add(StepL.Substring(pos2, StepL.Length - pos2).Trim());
            return campi.ToArray();
        }

        /// <summary>
        /// '$' gives -1, and "#12" gives 12 by dropping the first character. Plain text such as "3"
        /// is parsed as an integer, which is how degrees are read.
        /// </summary>
        public static int NumeroRiga(string campo)
        {
            if (campo.Contains("$"))
            {
                return -1;
            }
            if (campo.Contains("#"))
            {
                return Convert.ToInt32(campo.Substring(1).Trim());
            }
            return Convert.ToInt32(campo.Trim());
        }

        /// <summary>
        /// Parses with invariant culture, so '.' is the decimal separator whatever the system
        /// locale is.
        /// </summary>
        public static double Double(string campo)
        {
            return Convert.ToDouble(campo, CultureInfo.InvariantCulture);
        }
        public static double[] DoubleArray(string[] campi)
        {
            double[] pts = new double[campi.Length];
            for (int c = 0; c < campi.Length; c++)
            {
                pts[c] = Convert.ToDouble(campi[c], CultureInfo.InvariantCulture);
            }
            return pts;
        }
        public static int[] IntegerArray(string[] campi)
        {
            int[] pts = new int[campi.Length];
            for (int c = 0; c < campi.Length; c++)
            {
                pts[c] = Convert.ToInt32(campi[c]);
            }
            return pts;
        }
        /// <summary>
        /// Places grid position (nfx, nfy) at deltaX, deltaY plus steps of distFori. It accepts the
        /// position when its distance from (R, R) is at most R - rFori - wallThk. For example, R
        /// 200, both deltas 25 and nfx = nfy = 3 give (175, 175); the squared distance 1250 is
        /// within 178² = 31684, so the result is true.
        /// </summary>
        public static bool IsInTable(double R, double deltaX, double deltaY, int nfx, int nfy)
        {
            double wallThk = 10.0;
            double distFori = 50.0;
            double rFori = 12.0;
            double xP = deltaX + nfx * distFori;
            double yP = deltaY + nfy * distFori;
            double maxDist = R - rFori - wallThk;
            bool inTable = true;
            // Squared distances are compared so that no square root is needed; a point exactly on
            // the limit counts as inside.
            double distanceSq = Math.Pow(xP - R, 2) + Math.Pow(yP - R, 2);
            if (distanceSq > Math.Pow(maxDist, 2))
            {
                inTable = false;
            }
            return inTable;
        }

        
        
    }
}
