/*
 * Reads a loop made of one vertex. Its vertex reference is resolved through StepL and is built and
 * cached there if still a string. The punto property returns that vertex's coordinates.
 */
using System.Collections.Generic;
using MileLin;

namespace DrataTec
{
    public class VERTEX_LOOP
    {
        public VERTEX_POINT VERTEX_POINT;

        public double[] punto
        {
            get
            {
                return VERTEX_POINT.punto;
            }
        }

        public VERTEX_LOOP(StepAssembly2 SA, object[] StepL, string S)
        {
            List<string> Campi = GM.CampiFunzione(S);

            int nr = GM.NumeroRiga(Campi[1]);
            if (StepL[nr] is string)
            {
                VERTEX_POINT = new VERTEX_POINT(StepL, (string)StepL[nr]);
                StepL[nr] = VERTEX_POINT;
            }
            else
            {
                VERTEX_POINT = (VERTEX_POINT)StepL[nr];
            }
        }
    }
}
