/*
 * Holds face boundaries. FACE_BOUND reads a bound record into either an EDGE_LOOP or a
 * VERTEX_LOOP, plus a sense flag. FACE_OUTER_BOUND reuses that parsing unchanged, and
 * BOUNDARY_CURVE builds an EDGE_LOOP by hand from a list of COMPOSITE_CURVE_SEGMENT references.
 * Each reference goes through StepL: a slot that still holds a record string is parsed and
 * replaced by the new object, and a slot that already holds an object is reused.
 */
using System;
using System.Collections.Generic;
using MileLin;

namespace DrataTec
{
    public class FACE_BOUND
    {
        public bool versoB;
        public EDGE_LOOP EDGE_LOOP;
        public VERTEX_LOOP VERTEX_LOOP;
        //x100      52 C               11       32
        public FACE_BOUND()
        { }
        public FACE_BOUND(StepAssembly2 SA, object[] StepL, string S)
        {
            string[] campi;
            //#399=FACE_BOUND('',#390,.T.);
            campi = GM.CampiFunzione(S);
            // Any value other than .F. after trimming counts as true.
            versoB = campi[2].Trim() != ".F.";
            int IDt = GM.NumeroRiga(campi[1]);
            if (StepL[IDt] is string)
            {
                // The choice rests only on the text: a record containing EDGE_LOOP gives an
                // EDGE_LOOP, and any other record is parsed as a VERTEX_LOOP.
                if (((string)StepL[IDt]).Contains("EDGE_LOOP"))
                {
                    EDGE_LOOP = new EDGE_LOOP(SA, StepL, (string)StepL[IDt]);
                    StepL[IDt] = EDGE_LOOP;
                }
                else
                {
                    VERTEX_LOOP = new VERTEX_LOOP(SA, StepL, (string)StepL[IDt]);
                    StepL[IDt] = VERTEX_LOOP;
                }
            }
            else
                if (StepL[IDt] is EDGE_LOOP)
                    EDGE_LOOP = (EDGE_LOOP)StepL[IDt];
                else
                {
                    // A cached object of neither type leaves both EDGE_LOOP and VERTEX_LOOP null,
                    // and no error is raised.
                    if (StepL[IDt] is VERTEX_LOOP)
                        VERTEX_LOOP = (VERTEX_LOOP)StepL[IDt];

                }

        }

    }


    public class BOUNDARY_CURVE : FACE_BOUND
    {

        /// <summary>
        /// versoB is not set here and keeps its default of false. The loop holds one segment per
        /// reference, in list order.
        /// </summary>
        public BOUNDARY_CURVE(StepAssembly2 SA, object[] StepL, string S)
        {
            //C               11       93 #627=CURVE_BOUNDED_SURFACE('',#628,(#578,#579, #580,#581));
            //        C               11      100 #636=BOUNDARY_CURVE('',(#637),.T.);
            string[] campi;
            // '#' is removed before splitting so that the reference list converts through
            // GM.IntegerArray, whose values index StepL directly.
            campi = GM.CampiFunzione(S.Replace("#", ""));
            //        #636=(BOUNDARY_CURVE('',(#637),.T.)COMPOSITE_CURVE((#638))CURVE()GEOMETRIC_REPRESENTATION_ITEM()REPRESENTATION_ITEM(''));
            campi = GM.CampiFunzione(campi[1]);
            int[] intss = GM.IntegerArray(campi);
            this.EDGE_LOOP = new EDGE_LOOP();
            // The array's runtime type is COMPOSITE_CURVE_SEGMENT[], so storing a plain
            // ORIENTED_EDGE into it would throw ArrayTypeMismatchException, even though the field
            // is declared as ORIENTED_EDGE[].
            this.EDGE_LOOP.ORIENTED_EDGEs = new COMPOSITE_CURVE_SEGMENT[intss.Length];

            /*
                C               11      100 #636=BOUNDARY_CURVE('',(#637),.T.);
                C               11      100 #637=ORIENTED_EDGE('',*,*,#638,.F.);
                C               11      100 #638=(COMPOSITE_CURVE((#639))BOUNDED_CURVE()B_SPLINE_CURVE(3,(#640),.U.)B_SPLINE_CURVE_WITH_KNOTS((4,4),(0.,1.),.UNSPECIFIED.)
                C               11      100   CURVE()GEOMETRIC_REPRESENTATION_ITEM()RATIONAL_B_SPLINE_CURVE((1.,1.))REPRESENTATION_ITEM('')TRIMMED_CURVE('',#641,(PARAMETER_VALUE(1.)),
                C               11      100   (PARAMETER_VALUE(2.)),.T.,.PARAMETER.));
                C               11      100 #639=((COMPOSITE_CURVE((#642,#643,#644,#645,#646,#647))BOUNDED_CURVE()B_SPLINE_CURVE(3,(#648,#649,#650,#651,#652,#653,#654),.F.)
                C               11      100   B_SPLINE_CURVE_WITH_KNOTS((4,1,1,1),(0.,0.4465993012867,0.497678591675125,0.547512411533394,0.595147648902086),.UNSPECIFIED.)CURVE()
                C               11      100   GEOMETRIC_REPRESENTATION_ITEM()RATIONAL_B_SPLINE_CURVE((1.,1.,1.,1.,1.,1.,1.))REPRESENTATION_ITEM('')));
                C               11      100 #642=((COMPOSITE_CURVE_SEGMENT(.T.,.T.,#820))BOUNDED_CURVE()B_SPLINE_CURVE(3,(#824,#825),.F.)
                C               11      100   B_SPLINE_CURVE_WITH_KNOTS((4,4),(0.,0.1468446258102),.UNSPECIFIED.)CURVE()GEOMETRIC_REPRESENTATION_ITEM()
                C               11      100   RATIONAL_B_SPLINE_CURVE((1.,1.))REPRESENTATION_ITEM('')SURFACE_CURVE('',#826,(#309),.PCURVE_S1.));
                C               11      100 #643=((COMPOSITE_CURVE_SEGMENT(.T.,.T.,#821))BOUNDED_CURVE()B_SPLINE_CURVE(3,(#827,#828,#829),.F.)
                C               11      100   B_SPLINE_CURVE_WITH_KNOTS((4,1,4),(0.,0.332284039008,0.4778821813446),.UNSPECIFIED.)CURVE()GEOMETRIC_REPRESENTATION_ITEM()
                C               11      100   RATIONAL_B_SPLINE_CURVE((1.,1.,1.))REPRESENTATION_ITEM('')SURFACE_CURVE('',#830,(#309),.PCURVE_S1.));
                C               11      100 #644=((COMPOSITE_CURVE_SEGMENT(.T.,.T.,#822))BOUNDED_CURVE()B_SPLINE_CURVE(3,(#831,#832,#833),.F.)
                C               11      100   B_SPLINE_CURVE_WITH_KNOTS((4,1,4),(0.,0.600205003087,0.1001824185309),.UNSPECIFIED.)CURVE()GEOMETRIC_REPRESENTATION_ITEM()
                C               11      100   RATIONAL_B_SPLINE_CURVE((1.,1.,1.))REPRESENTATION_ITEM('')SURFACE_CURVE('',#834,(#309),.PCURVE_S1.));


           */
            List<TRIMMED_CURVE> TRIMMED_CURVEs = new List<TRIMMED_CURVE>();
            List<ORIENTED_EDGE> ks = new List<ORIENTED_EDGE>();

            for (int i = 0; i < intss.Length; i++)
            {
                int IDt = intss[i];
                // A record string is parsed as a COMPOSITE_CURVE_SEGMENT. A slot that has already
                // been built must hold that type, or the cast throws InvalidCastException.
                if (StepL[IDt] is string)
                {
                    this.EDGE_LOOP.ORIENTED_EDGEs[i] = new COMPOSITE_CURVE_SEGMENT(SA, StepL, (string)StepL[IDt]);
                    StepL[IDt] = this.EDGE_LOOP.ORIENTED_EDGEs[i];
                }
                else
                    this.EDGE_LOOP.ORIENTED_EDGEs[i] = (COMPOSITE_CURVE_SEGMENT)StepL[IDt];
            }

        }

    }

    /// <summary>
    /// Parses exactly like FACE_BOUND, so only its type tells it apart.
    /// </summary>
    class FACE_OUTER_BOUND : FACE_BOUND
    {
        public FACE_OUTER_BOUND(StepAssembly2 SA, object[] StepL, string S)
            : base( SA, StepL, S)
        { }
    }
}
