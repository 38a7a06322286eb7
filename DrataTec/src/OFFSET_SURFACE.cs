/*
 * Reads an offset surface. The base surface reference in field 1 is read through
 * SA.LeggiSuperficie and cached in StepL. Field 2 then gives the distance and field 3 the
 * orientation flag.
 */
using System;
using MileLin;
namespace DrataTec
{
    public class OFFSET_SURFACE : SURFACE
    {

        public object BASE_SURFACE;
        public double offset;//distance
        public bool versoF;
        public OFFSET_SURFACE(StepAssembly2 SA, object[] StepL, string S)
        {
            string[] funz = GM.CampiFunzione(S);

            int index = GM.NumeroRiga(funz[1]);
            if (StepL[index] is string)
            {
                string S2 = (string)StepL[index];
                // The entity name before the first '(' selects which surface reader is used.
                BASE_SURFACE = SA.LeggiSuperficie(S2.Split('(')[0].Trim(), S2);
                StepL[index] = BASE_SURFACE;
            }
            else
                BASE_SURFACE = StepL[index];

            offset = GM.Double(funz[2]);
            versoF = funz[3] == ".T.";
        }

    }
}
