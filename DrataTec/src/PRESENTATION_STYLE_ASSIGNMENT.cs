/*
 * Resolves the first reference of the list in field 0 to a SURFACE_STYLE_USAGE, parsing it once
 * from StepL text and caching the object there. A cached entry must already be a
 * SURFACE_STYLE_USAGE for the cast to succeed.
 */
using MileLin;
namespace DrataTec
{
    public class PRESENTATION_STYLE_ASSIGNMENT
    {
        public SURFACE_STYLE_USAGE SURFACE_STYLE_USAGE;
        public PRESENTATION_STYLE_ASSIGNMENT(object[] StepL, string S)
        {
            string[] funz2 = null;
            string[] funz = GM.CampiFunzione(S);
            funz2 = GM.CampiFunzione(funz[0]);

            int indice = GM.NumeroRiga(funz2[0]);
            if (StepL[indice] is string)
            {
                SURFACE_STYLE_USAGE = new SURFACE_STYLE_USAGE(StepL, (string)StepL[indice]);
                StepL[indice] = SURFACE_STYLE_USAGE;
            }
            else
                SURFACE_STYLE_USAGE = (SURFACE_STYLE_USAGE)StepL[indice];
        }
    }
}
