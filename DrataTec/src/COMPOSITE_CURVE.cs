/*
 * Builds a composite curve as an array of COMPOSITE_CURVE_SEGMENT objects. Each segment is
 * resolved through StepL and cached in its slot, so a shared segment is built once.
 */
using System;

namespace DrataTec
{
    public class COMPOSITE_CURVE
    {
        COMPOSITE_CURVE_SEGMENT[] COMPOSITE_CURVE_SEGMENTs;

        public COMPOSITE_CURVE(StepAssembly2 SA, object[] StepL, string S)
        {
            //#641=((COMPOSITE_CURVE((#642,#643,#644,#645,#646,#647))BOUNDED_CURVE()B_SPLINE_CURVE(3,
            //   (#648,#649,#650,#651,#652,#653,#654),.F.)B_SPLINE_CURVE_WITH_KNOTS((4,1,1,1),(0.,0.4465993012867,0.497678591675125,0.547512411533394,0.595147648902086),.UNSPECIFIED.)
            //   CURVE()GEOMETRIC_REPRESENTATION_ITEM()RATIONAL_B_SPLINE_CURVE((1.,1.,1.,1.,1.,1.,1.))REPRESENTATION_ITEM('')));;;;;

            string[] campi;
            // '#' is removed before splitting, so the segment items reach GM.IntegerArray without
            // it, and its results are used unchanged as StepL indices.
            campi = GM.CampiFunzione(S.Replace("#", ""));

            campi = GM.CampiFunzione(campi[1]);
            int IDt;
            int[] ints = GM.IntegerArray(campi);
            COMPOSITE_CURVE_SEGMENTs = new COMPOSITE_CURVE_SEGMENT[ints.Length ];
            for (int i = 0; i < ints.Length; i++)
            {
                IDt = ints[i];
                // A slot that has already been built must hold a COMPOSITE_CURVE_SEGMENT, or the
                // cast in the else branch throws InvalidCastException.
                if (StepL[IDt] is string)
                {
                    COMPOSITE_CURVE_SEGMENTs[i] = new COMPOSITE_CURVE_SEGMENT(SA, StepL, (string)StepL[IDt]);
                    StepL[IDt] = COMPOSITE_CURVE_SEGMENTs[i];
                }
                else
                    COMPOSITE_CURVE_SEGMENTs[i] = (COMPOSITE_CURVE_SEGMENT)StepL[IDt];
            }
        }
    }
}
