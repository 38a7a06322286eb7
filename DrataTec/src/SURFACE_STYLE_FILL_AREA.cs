/*
 * Resolves the single reference in field 0 to a FILL_AREA_STYLE. The first time, it builds the
 * object from StepL text and caches it in the same slot.
 */
using MileLin;
namespace DrataTec
{
    public class SURFACE_STYLE_FILL_AREA
    {
        public FILL_AREA_STYLE FILL_AREA_STYLE;

        public SURFACE_STYLE_FILL_AREA(object[] StepL, string S)
        {
            string[] funz = GM.CampiFunzione(S);
            int indice = GM.NumeroRiga(funz[0]);
            if (StepL[indice] is string)
            {
                FILL_AREA_STYLE = new FILL_AREA_STYLE(StepL, (string)StepL[indice]);
                StepL[indice] = FILL_AREA_STYLE;
            }
            else
                FILL_AREA_STYLE = (FILL_AREA_STYLE)StepL[indice];
        }
    }
}
