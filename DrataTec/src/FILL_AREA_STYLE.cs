/*
 * Resolves the first reference in field 1's list to a FILL_AREA_STYLE_COLOUR. The first time, it
 * builds the object from StepL text and stores it back in StepL, so later references share the
 * same instance.
 */
using MileLin;
namespace DrataTec
{
    public class FILL_AREA_STYLE
    {
        public FILL_AREA_STYLE_COLOUR FILL_AREA_STYLE_COLOUR;

        public FILL_AREA_STYLE(object[] StepL, string S)
        {
            string[] funz = GM.CampiFunzione(S);
            string[] funz2 = GM.CampiFunzione(funz[1]);
            int indice = GM.NumeroRiga(funz2[0]);
            if (StepL[indice] is string)
            {
                FILL_AREA_STYLE_COLOUR = new FILL_AREA_STYLE_COLOUR(StepL, (string)StepL[indice]);
                StepL[indice] = FILL_AREA_STYLE_COLOUR;
            }
            else
                FILL_AREA_STYLE_COLOUR = (FILL_AREA_STYLE_COLOUR)StepL[indice];
        }
    }
}
