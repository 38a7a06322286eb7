/*
 * Pairs an EDGE_CURVE with a sense flag. The edge is resolved through StepL, so two oriented edges
 * naming the same edge share one EDGE_CURVE instance.
 */
using System;

namespace DrataTec
{
    public class ORIENTED_EDGE
    {
        public EDGE_CURVE EDGE_CURVE;
        public bool versoEF;

        public ORIENTED_EDGE()
        { }
        //x100      57 C               11       21 #284=ORIENTED_EDGE('',*,*,#274,.T.);
        public ORIENTED_EDGE(StepAssembly2 SA, object[] StepL, string S)
        {
            string[] campi;
            //#279=ORIENTED_EDGE('',*,*,#409,.T.);
            campi = GM.CampiFunzione(S);
            // Only .F. after trimming gives false. The items before campi[3] are not read.
            versoEF = campi[4].Trim() != ".F.";
            int IDt = GM.NumeroRiga(campi[3]);
            if (StepL[IDt] is string)
            {
                EDGE_CURVE = new EDGE_CURVE(SA, StepL, (string)StepL[IDt]);
                StepL[IDt] = EDGE_CURVE;
            }
            else
                EDGE_CURVE = (EDGE_CURVE)StepL[IDt];


        }
    }
}
