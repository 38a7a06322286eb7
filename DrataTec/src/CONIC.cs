/*
 * Reads circles and ellipses into one shape: a placement resolved through StepL and two radii.
 * CIRCLE and ELLIPSE add nothing to CONIC's parsing.
 */
using System;

namespace DrataTec

{
    public class CONIC : STEP_CURVE
    {
        public AXIS2_PLACEMENT_3D AXIS2_PLACEMENT_3D;
        public double R1;
        public double R2;

        public CONIC(object[] StepL, string S)
        {
            //#2043=ELLIPSE('',#339,88.,77.074190852897999);
            string[] campi = GM.CampiFunzione(S);
            // Three items mean a single radius, which fills both R1 and R2; for example, a value
            // of 5 gives R1 = R2 = 5. With more items, campi[2] goes to R1 and campi[3] to R2.
            if (campi.Length == 3)
            {
                R2 = R1 = GM.Double(campi[2]);
            }
            else
            {
                R1 = GM.Double(campi[2]);
                R2 = GM.Double(campi[3]);
            }
            int IDt = GM.NumeroRiga(campi[1]);
            if (StepL[IDt] is string)
            {
                AXIS2_PLACEMENT_3D = new AXIS2_PLACEMENT_3D(StepL, (string)StepL[IDt]);
                StepL[IDt] = AXIS2_PLACEMENT_3D;
            }
            else
                AXIS2_PLACEMENT_3D = (AXIS2_PLACEMENT_3D)StepL[IDt];
        }

    }

    class CIRCLE : CONIC
    {
        public CIRCLE(object[] StepL, string S)
            : base(StepL, S)
        {
        }

    }

    class ELLIPSE : CONIC
    {
        public ELLIPSE(object[] StepL, string S)
            : base(StepL, S)
        {
        }

    }
}
