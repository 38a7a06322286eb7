/*
 * Builds a line from a point and a VECTOR, resolving both references through StepL and caching
 * each new object in its slot. Building the VECTOR in turn resolves its DIRECTION the same way.
 */
namespace DrataTec
{
    public class LINE : STEP_CURVE
    {

        public CARTESIAN_POINT CARTESIAN_POINT;

        public VECTOR VECTOR;

        public LINE(object[] StepL, string S)
        {
            //#180=LINE('',#181,#189);
            string[] campi;
            campi = GM.CampiFunzione(S);
            int IDt = GM.NumeroRiga(campi[1]);
            if (StepL[IDt] is string)
            {
                CARTESIAN_POINT = new CARTESIAN_POINT((string)StepL[IDt]);
                StepL[IDt] = CARTESIAN_POINT;
            }
            else
                CARTESIAN_POINT = (CARTESIAN_POINT)StepL[IDt];
            IDt = GM.NumeroRiga(campi[2]);
            if (StepL[IDt] is string)
            {
                VECTOR = new VECTOR(StepL, (string)StepL[IDt]);

                StepL[IDt] = VECTOR;
            }
            else
            {
                VECTOR = (VECTOR)StepL[IDt];
            }
        }
    }
}
