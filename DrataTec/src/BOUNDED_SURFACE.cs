/*
 * Builds a B_SPLINE_SURFACE_WITH_KNOTS in BS from a compound surface record by finding named
 * sections inside S. Degrees, closed flags and the point-index grid come from the text after the
 * first occurrence of B_SPLINE_SURFACE. Knots and weights are added only when their own sections
 * appear. Without any B_SPLINE_SURFACE text, BS stays null.
 */
using MileLin;
namespace DrataTec
{
    public class BOUNDED_SURFACE : SURFACE
    {

        public B_SPLINE_SURFACE_WITH_KNOTS BS;

        public BOUNDED_SURFACE(string S)
        {
            int Pos = S.IndexOf("B_SPLINE_SURFACE");
            if (Pos >= 0)
            {
                BS = new B_SPLINE_SURFACE_WITH_KNOTS();
                string S2 = S.Substring(Pos);
                string[] funz = GM.CampiFunzione(S2);

                BS.gradoU = GM.NumeroRiga(funz[0]);
                BS.gradoV = GM.NumeroRiga(funz[1]);
                // Fields 4 and 5 are true only for the STEP literal .T.; .F., .U. or any other
                // text gives false.
                BS.closedU = funz[4] == ".T."; 
                BS.closedV = funz[5] == ".T.";

                // Scanning starts at field 2, and each field in parentheses rebuilds
                // CARTESIAN_POINTS until the first field without a leading '(' ends the run. With
                // fields 2 and 3 in parentheses and field 4 not, the grid comes from field 3.
                bool continua = true;
                for (int k = 2; k < funz.Length; k++)
                {
                    if (funz[k].StartsWith("(") && continua != false)
                    {
                        string[] funz2 = GM.CampiFunzione(funz[k]);
                        BS.CARTESIAN_POINTS = new int[funz2.Length][];
                        for (int k1 = 0; k1 < funz2.Length; k1++)
                        {
                            string[] funz3 = GM.CampiFunzione(funz2[k1]);
                            BS.CARTESIAN_POINTS[k1] = new int[funz3.Length];
                            for (int k2 = 0; k2 < funz3.Length; k2++)
                            {
                                BS.CARTESIAN_POINTS[k1][k2] = GM.NumeroRiga(funz3[k2]);
                            }
                        }

                    }
                    else
                    {
                        continua = false;
                    }
                }

                // Multiplicities and knots come from fields 0 to 3 after this name; without it
                // they stay null.
                if (S.Contains("B_SPLINE_SURFACE_WITH_KNOTS"))
                {
                     S2 = S.Substring(S.IndexOf("B_SPLINE_SURFACE_WITH_KNOTS"));
                     funz = GM.CampiFunzione(S2);

                    BS.multi_u = GM.IntegerArray(GM.CampiFunzione(funz[0]));
                    BS.multi_v = GM.IntegerArray(GM.CampiFunzione(funz[1]));
                    BS.kU = GM.DoubleArray(GM.CampiFunzione(funz[2]));
                    BS.kV = GM.DoubleArray(GM.CampiFunzione(funz[3]));
                }

                if (S.Contains("RATIONAL_B_SPLINE_SURFACE"))
                {
                    S2 = S.Substring(S.IndexOf("RATIONAL_B_SPLINE_SURFACE"));
                    funz = GM.CampiFunzione(S2);
                    funz = GM.CampiFunzione(funz[0]);
                    BS.rationalVals = new double[funz.Length][];
                    for (int k = 0; k < funz.Length; k++)
                    {
                        // Each weight row is cut just after its first ')' before it is parsed into
                        // doubles.
                        if (funz[k].Contains(")"))
                        {
                            funz[k] = funz[k].Substring(0, funz[k].IndexOf(")") + 1);
                        }
                        string[] funz2 = GM.CampiFunzione(funz[k]);
                        BS.rationalVals[k] = GM.DoubleArray(funz2);
                    }

                }


            }



        }
    }
}
