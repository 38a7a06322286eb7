using System;
using MileLin;

/// <summary>
/// Conserva gli orientamenti delle facce dell'oggetto, per ciascuna faccia ci sono multipli domini ai bordi.
/// </summary>
namespace DrataTec
{
    /// <summary>
    /// Face read from a curve-bounded record: field 1 is the surface, field 2 the boundaries.
    /// </summary>
    public class CURVE_BOUNDED_SURFACE : ADVANCED_FACE
    {
        public CURVE_BOUNDED_SURFACE( StepAssembly2 SA, object[] StepL, string S)
        {
            s = S;
            string[] campi;



            campi = GM.CampiFunzione(S.Replace('#', ' '));
            
            string[] campi2 = GM.CampiFunzione(campi[2]);
            
            LeggiBL( SA, StepL, campi2);

            //     C               11       93 #627=CURVE_BOUNDED_SURFACE('',#628,(#578,#579, #580,#581));

            int IDt = GM.NumeroRiga(campi[1]);
            // Unlike ADVANCED_FACE, the parsed surface is not written back to StepL, so each
            // reference parses it again.
            if (StepL[IDt] is string)
            {
                SURFACE = SA.LeggiSuperficie(((string)StepL[IDt]).Split('(')[0].Trim(), (string)StepL[IDt]);
            }
            else
                SURFACE = (SURFACE)StepL[IDt];
            versoAF = true;
        }

    }
}
