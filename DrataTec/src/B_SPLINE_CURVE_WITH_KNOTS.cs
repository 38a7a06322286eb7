/*
 * Holds a B-spline curve: its degree, control points resolved through StepL, knot multiplicities,
 * knot values and weights. The parameterless constructor lets BOUNDED_CURVE fill the fields
 * itself. The other constructor parses one record and shifts its item indices by one when the
 * record names B_SPLINE_CURVE_WITH_KNOTS or QUASI_UNIFORM_CURVE.
 */
using System;

namespace DrataTec
{
    public class B_SPLINE_CURVE_WITH_KNOTS : STEP_CURVE
    {
        public bool isClosed;
        public int grado;
        public CARTESIAN_POINT[] CARTESIAN_POINTs;
        //#221=(B_SPLINE_CURVE_WITH_KNOTS('',3,(#222,#223,#224),.U.,.F.,.F.,(4,1,4),(0.,1.122731407205,1.57079632679),.UNSPECIFIED.));
        public int[] multiplicicy;
        public double[] knot;
        //(B_SPLINE_CURVE_WITH_KNOTS('',3,(#1782,#2546,#1781,#2544),.U.,.F.,.F.,(4,1,4),(0.,4.014563406801,35.317005114019,39.331568520821),.UNSPECIFIED.)
        //   RATIONAL_B_SPLINE_CURVE((0.707106781187,1.,1.,0.707106781187))STEP)
       
        
        
        public double[] rationalVals; 
        public B_SPLINE_CURVE_WITH_KNOTS()
        { }

        public B_SPLINE_CURVE_WITH_KNOTS(object[] StepL, string S)
        {
            //#221=(B_SPLINE_CURVE_WITH_KNOTS('',3,(#222,#223,#224),.U.,.F.,.F.,(4,1,4),(0.,1.122731407205,1.57079632679),.UNSPECIFIED.));
            string[] campi = GM.CampiFunzione(S);

            // p is an offset for every later index. With p = 1 the degree comes from campi[1], the
            // points from campi[2] and the closed flag from campi[4]. With p = 0 they shift down
            // to campi[0], campi[1] and campi[3].
            int p = 0;
            if (S.Contains("B_SPLINE_CURVE_WITH_KNOTS"))
            {
                p = 1;
                multiplicicy = GM.IntegerArray(GM.CampiFunzione(campi[6]));
                knot = GM.DoubleArray(GM.CampiFunzione(campi[7]));
            }
            else if (S.Contains("QUASI_UNIFORM_CURVE"))
                p = 1;

            isClosed = campi[3 + p]==".T.";
            grado = Convert.ToInt32(campi[0 + p]);
            string[] campi2 = GM.CampiFunzione(campi[1 + p]);
            CARTESIAN_POINTs = new CARTESIAN_POINT[campi2.Length];
            for (int i = 0; i < campi2.Length; i++)
            {
                int IDt = GM.NumeroRiga(campi2[i]);
                if (StepL[IDt] is string)
                {
                    CARTESIAN_POINTs[i] = new CARTESIAN_POINT((string)StepL[IDt]);
                    StepL[IDt] = CARTESIAN_POINTs[i];
                }
                else
                    CARTESIAN_POINTs[i] = (CARTESIAN_POINT)StepL[IDt];

            }
           


        }
    }
}
