/*
 * Wraps a curve record by resolving its first reference, campi[1], into SC through SA.LeggiCurva.
 * The curve name passed there is the text before the first '('. The new curve is stored back into
 * StepL, so a shared curve is built once.
 */
using System;
using MileLin;

namespace DrataTec
{
    public class SURFACE_CURVE : STEP_CURVE
    {
        public STEP_CURVE SC;
      
        /*
        x100      280 #286=SURFACE_CURVE('',#287,(#294),.PCURVE_S1.); 16.036812970399999
        x100      280 #401=SURFACE_CURVE('',#402,(#404),.PCURVE_S1.);0.70465907693299998

        x100      280 #434=SURFACE_CURVE('',#435,(#309),.GEOMETRIC_CURVE_SET.);

        */
        public SURFACE_CURVE(StepAssembly2 SA, object[] StepL, string S)
        {
            string[] campi;
            //#286=(SURFACE_CURVE('',#287,(#294),.PCURVE_S1.)B_SPLINE_CURVE((#287))STEP);
            campi = GM.CampiFunzione(S);
            int IDt = GM.NumeroRiga(campi[1]);


            if (StepL[IDt] is string)
            {
                SC = SA.LeggiCurva( ((string)StepL[IDt]).Split('(')[0].Trim(), (string)StepL[IDt]);
                StepL[IDt] = SC;
            }
            else
                SC = (STEP_CURVE)StepL[IDt];

        }
    }
}
