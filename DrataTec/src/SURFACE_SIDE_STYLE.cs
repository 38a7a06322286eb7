/*
 * Resolves the first reference of the list in field 1 to a SURFACE_STYLE_FILL_AREA and caches it
 * in StepL.
 */
using MileLin;
namespace DrataTec
{
    public class SURFACE_SIDE_STYLE
    {

        public SURFACE_STYLE_FILL_AREA SURFACE_STYLE_FILL_AREA;

        public SURFACE_SIDE_STYLE(object[] StepL, string S)
        {

            string[] funz = GM.CampiFunzione(S);
            // A record with one field or fewer leaves SURFACE_STYLE_FILL_AREA null, which
            // STYLED_ITEM tests before reading a colour.
            if (funz.Length > 1)
            {
                string[] funz2 = GM.CampiFunzione(funz[1]);
                int indice = GM.NumeroRiga(funz2[0]);
                if (StepL[indice] is string)
                {
                    SURFACE_STYLE_FILL_AREA = new SURFACE_STYLE_FILL_AREA(StepL, (string)StepL[indice]);
                    StepL[indice] = SURFACE_STYLE_FILL_AREA;
                }
                else
                    SURFACE_STYLE_FILL_AREA = (SURFACE_STYLE_FILL_AREA)StepL[indice];
            }
        }
    }
}
