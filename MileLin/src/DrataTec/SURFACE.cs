/*
 * Holds the surface geometry types that faces refer to. Most constructors read only their own text
 * and keep referenced placements as entity numbers without looking them up.
 * SURFACE_OF_LINEAR_EXTRUSION and OFFSET_SURFACE each resolve one reference through StepL and
 * cache the built object there. The two B-spline readers fill the same B_SPLINE_SURFACE_WITH_KNOTS
 * fields: degrees, closed flags, a grid of control point entity numbers, knot multiplicities and
 * values, and weight rows for rational surfaces. One reads a simple entity, and BOUNDED_SURFACE
 * reads a complex entity made of several parts.
 */
using System;
using System.Collections.Generic;
using MileLin;

namespace DrataTec
{
    public class SURFACE
    {
        public SURFACE()
        {
        }
    }

    public class PLANE: SURFACE
    {
        public int AXIS2_PLACEMENT_3D_;

        public PLANE(string S)
        {
            List<string> Campi = GM.CampiFunzione(S);
            // Only the placement entity number is kept; the placement itself is not read here.
            AXIS2_PLACEMENT_3D_ = GM.NumeroRiga(Campi[1]);
        }
    }

    public class CYLINDRICAL_SURFACE: SURFACE
    {
        public int AXIS2_PLACEMENT_3D_;
        public double R1;

        public CYLINDRICAL_SURFACE(string S)
        {
            List<string> Campi = GM.CampiFunzione(S);
            AXIS2_PLACEMENT_3D_ = GM.NumeroRiga(Campi[1]);
            // Field 2 is the radius, parsed as a double.
            R1 = GM.Double(Campi[2]);
        }
    }

    public class CONICAL_SURFACE: SURFACE
    {
        public int AXIS2_PLACEMENT_3D_;
        public double R1;
        public double R2;

        public CONICAL_SURFACE(string S, bool useDeg)
        {
            List<string> Campi = GM.CampiFunzione(S);
            AXIS2_PLACEMENT_3D_ = GM.NumeroRiga(Campi[1]);
            R1 = GM.Double(Campi[2]);
            R2 = GM.Double(Campi[3]);
            // With useDeg, the angle in field 3 is taken as degrees and turned into radians, so 45
            // becomes about 0.785; otherwise it is stored as read.
            if (useDeg)
            {
                R2 = GM.Double(Campi[3]) * (Math.PI/180);
            }
        }
    }

    public class SPHERICAL_SURFACE: SURFACE
    {
        public int AXIS2_PLACEMENT_3D_;
        public double R1;

        public SPHERICAL_SURFACE(string S)
        {
            List<string> Campi = GM.CampiFunzione(S);
            AXIS2_PLACEMENT_3D_ = GM.NumeroRiga(Campi[1]);
            R1 = GM.Double(Campi[2]);
        }
    }

    public class TOROIDAL_SURFACE: SURFACE
    {
        public int AXIS2_PLACEMENT_3D_;
        public double R1;
        public double R2;

        public TOROIDAL_SURFACE(string S)
        {
            List<string> Campi = GM.CampiFunzione(S);
            AXIS2_PLACEMENT_3D_ = GM.NumeroRiga(Campi[1]);
            R1 = GM.Double(Campi[2]);
            R2 = GM.Double(Campi[3]);
        }
    }

    public class SURFACE_OF_REVOLUTION: SURFACE
    {
        public int field1;
        public int AXIS1_PLACEMENT_;

        public SURFACE_OF_REVOLUTION(string S)
        {
            List<string> Campi = GM.CampiFunzione(S);
            // Both fields are kept as entity numbers only.
            field1 = GM.NumeroRiga(Campi[1]);        
            AXIS1_PLACEMENT_ = GM.NumeroRiga(Campi[2]);
        }
    }

    public class SURFACE_OF_LINEAR_EXTRUSION: SURFACE
    {
        public int field1;
        public VECTOR VECTOR;

        public SURFACE_OF_LINEAR_EXTRUSION(object[] StepL, string S)
        {
            List<string> Campi = GM.CampiFunzione(S);
            field1 = GM.NumeroRiga(Campi[1]);
            int nr = GM.NumeroRiga(Campi[2]);
            // A string slot is built into a VECTOR and cached in the slot; otherwise the slot
            // already holds the VECTOR.
            if (StepL[nr] is string)
            {
                VECTOR = new VECTOR(StepL, (string)StepL[nr]);
                StepL[nr] = VECTOR;
            }
            else
            {
                VECTOR = (VECTOR)StepL[nr];
            }
        }
    }

    public class B_SPLINE_SURFACE_WITH_KNOTS: SURFACE
    {
        public bool closedU;
        public bool closedV;
        public int gradoU;
        public int gradoV;
        public int[] multi_u;
        public int[] multi_v;

       
        /// <summary>
        /// Row i, column j holds the entity number of one control point, in the nesting order of
        /// the source list.
        /// </summary>
        public int[][] CARTESIAN_POINTS;
        public double[] kU;
        public double[] kV;
        /// <summary>
        /// Weight rows, filled only for rational input and left null otherwise.
        /// </summary>
        public double[][] rationalVals;

        public B_SPLINE_SURFACE_WITH_KNOTS()
        {
        }
        public B_SPLINE_SURFACE_WITH_KNOTS(string S)
        {
            List<string> sList = GM.CampiFunzione(S);
            List<string> rList, sList1, sList2;
            // Only text starting with "RATIONAL_B_SPLINE_SURFACE" gets weights; fields 1, 2, 3, 5
            // and 6 are read the same way in every case.
            if (S.StartsWith("RATIONAL_B_SPLINE_SURFACE"))
            {
                // In the rational form, the weight rows are read from the first field into their
                // own list, and the following indices are read from sList.
                List<string> wList = GM.CampiFunzione(sList[0]);
                rationalVals = new double[wList.Count][];
                for (int i = 0; i < wList.Count; i++)
                {
                    // Each entry is cut just after its first ")", and only that part is parsed as
                    // doubles.
                    if (wList[i].Contains(")"))
                        wList[i] = wList[i].Substring(0, wList[i].IndexOf(")") + 1);
                    rList = GM.CampiFunzione(wList[i]);
                    rationalVals[i] = GM.DoubleArray(rList);
                }
            }

            // Degrees are read from fields 1 and 2 with NumeroRiga, the same call used for
            // references.
            gradoU = GM.NumeroRiga(sList[1]);
            gradoV = GM.NumeroRiga(sList[2]);
            // A closed flag is true only when its field is exactly ".T.".
            closedU = sList[5]==".T.";
            closedV = sList[6] == ".T.";
            sList1 = GM.CampiFunzione(sList[3]);
            CARTESIAN_POINTS = new int[sList1.Count][];
            for (int i=0;i<sList1.Count;i++)
            {
                sList2 = GM.CampiFunzione(sList1[i]);
                CARTESIAN_POINTS[i] = new int[sList2.Count];
                for (int j = 0; j < sList2.Count;j++ )
                {
                    CARTESIAN_POINTS[i][j] = GM.NumeroRiga(sList2[j]);
                }
            }

            // Quasi-uniform surfaces stop here, leaving multi_u, multi_v, kU and kV null. Other
            // input reads multiplicities from fields 8 and 9 and knot values from fields 10 and
            // 11.
            if (S.StartsWith("QUASI_UNIFORM_SURFACE"))
            {
                return;
            }
            //Continuo con B_SPLINE_SURFACE_WITH_KNOTS
            multi_u = GM.IntegerArray(GM.CampiFunzione(sList[8]));
            multi_v = GM.IntegerArray(GM.CampiFunzione(sList[9]));
            kU = GM.DoubleArray(GM.CampiFunzione(sList[10]));
            kV = GM.DoubleArray(GM.CampiFunzione(sList[11]));
        }
    }

    public class OFFSET_SURFACE: SURFACE
    {
        public object BASE_SURFACE;
        public double offset;
        public bool versoF;

        public OFFSET_SURFACE(StepAssembly2 SA, object[] StepL, string S)
        {
            List<string> Campi = GM.CampiFunzione(S);
            int nr = GM.NumeroRiga(Campi[1]);
            if (StepL[nr] is string)
            {
                string code = (string)StepL[nr];
                // The base surface type is the text before the first "(", trimmed, and
                // LeggiSuperficie builds it from the full text. The result is kept as object and
                // cached in the slot.
                BASE_SURFACE = SA.LeggiSuperficie(code.Split('(')[0].Trim(), code);
                StepL[nr] = BASE_SURFACE;
            }
            else
            {
                BASE_SURFACE = StepL[nr];
            }
            offset = GM.Double(Campi[2]);
            // The flag is true only when field 3 is exactly ".T.".
            versoF = Campi[3] == ".T.";
        }
    }

    public class BOUNDED_SURFACE: SURFACE
    {

        public B_SPLINE_SURFACE_WITH_KNOTS BS;
        
        public BOUNDED_SURFACE(string S)
        {
            // When the text has no "B_SPLINE_SURFACE" part, BS stays null and nothing else is
            // read.
            int i1 = S.IndexOf("B_SPLINE_SURFACE");
            if (i1 >=0)
            {
                BS = new B_SPLINE_SURFACE_WITH_KNOTS();
                List<string> Campi, campi1, C2;
                string s = S.Substring(i1);

                // Fields are counted from the B_SPLINE_SURFACE part, so the degrees are at 0 and 1
                // and the closed flags at 4 and 5, one index lower than in the simple entity.
                Campi = GM.CampiFunzione(s);
                BS.gradoU = GM.NumeroRiga(Campi[0]);
                BS.gradoV = GM.NumeroRiga(Campi[1]);
                BS.closedU = Campi[4] == ".T.";
                BS.closedV = Campi[5] == ".T.";
                bool inPunti = true;
                // From field 2 on, each field starting with "(" is read as the control point grid
                // until the first field that does not start with "("; after that, no later field
                // is read as points.
                for (int t = 2; t < Campi.Count; t++)
                {

                    if (Campi[t].StartsWith("(")&&inPunti)
                    {
                        campi1 = GM.CampiFunzione(Campi[t]);
                        BS.CARTESIAN_POINTS = new int[campi1.Count][];

                        for (int k = 0; k < campi1.Count; k++)
                        {
                            C2 = GM.CampiFunzione(campi1[k]);
                            BS.CARTESIAN_POINTS[k] = new int[C2.Count];
                            for (int l = 0; l < C2.Count;l++ )
                            {
                                BS.CARTESIAN_POINTS[k][l] = GM.NumeroRiga(C2[l]);
                            }
                        }
                    }
                    else
                    {
                        inPunti = false;
                    }
                }
                //Continuo con B_SPLINE_SURFACE_WITH_KNOTS
                if (S.Contains("B_SPLINE_SURFACE_WITH_KNOTS"))
                {
                    // The knot part is parsed from its own substring, with multiplicities in
                    // fields 0 and 1 and knot values in fields 2 and 3; without that part the knot
                    // arrays stay null.
                    s = S.Substring(S.IndexOf("B_SPLINE_SURFACE_WITH_KNOTS"));
                    Campi = GM.CampiFunzione(s);
                    BS.multi_u = GM.IntegerArray(GM.CampiFunzione(Campi[0]));
                    BS.multi_v = GM.IntegerArray(GM.CampiFunzione(Campi[1]));
                    BS.kU = GM.DoubleArray(GM.CampiFunzione(Campi[2]));
                    BS.kV = GM.DoubleArray(GM.CampiFunzione(Campi[3]));
                }

                // Weights come from field 0 of the rational part, with each row cut after its
                // first ")" as in the simple constructor.
                if (S.Contains("RATIONAL_B_SPLINE_SURFACE"))
                {
                    s = S.Substring(S.IndexOf("RATIONAL_B_SPLINE_SURFACE"));
                    Campi = GM.CampiFunzione(s);
                    Campi = GM.CampiFunzione(Campi[0]);
                    BS.rationalVals = new double[Campi.Count][];
                    for(int i=0;i<Campi.Count;i++)
                    {
                        if (Campi[i].Contains(")"))
                            Campi[i] = Campi[i].Substring(0, Campi[i].IndexOf(")") + 1);
                        campi1 = GM.CampiFunzione(Campi[i]);
                        BS.rationalVals[i] = GM.DoubleArray(campi1);
                    }
                }
            }
        }
    }
}
