/*
 * Resolves field 1 to a SURFACE_SIDE_STYLE. A slot still holding text is parsed and replaced by
 * the object, so later records sharing that slot reuse one instance.
 */
using MileLin;
namespace DrataTec
{
    public class SURFACE_STYLE_USAGE
    {
        public SURFACE_SIDE_STYLE SURFACE_SIDE_STYLE;
        public SURFACE_STYLE_USAGE(object[] StepL, string S)
        {

            string[] funz = GM.CampiFunzione(S);
            int indice = GM.NumeroRiga(funz[1]);
            if (StepL[indice] is string)
            {
                SURFACE_SIDE_STYLE = new SURFACE_SIDE_STYLE(StepL, (string)StepL[indice]);
                StepL[indice] = SURFACE_SIDE_STYLE;
            }
            else
                SURFACE_SIDE_STYLE = (SURFACE_SIDE_STYLE)StepL[indice];

        }
    }
}
