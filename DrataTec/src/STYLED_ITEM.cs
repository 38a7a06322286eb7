/*
 * Follows a styled item's style chain down to a colour. The first style reference in field 1 leads
 * through PRESENTATION_STYLE_ASSIGNMENT, SURFACE_STYLE_USAGE, SURFACE_SIDE_STYLE and
 * SURFACE_STYLE_FILL_AREA to an RGB triple. Field 2, read as an index, is kept in REF_LINE.
 */
using MileLin;
namespace DrataTec
{
    public class STYLED_ITEM
    {
        public int REF_LINE;
        public PRESENTATION_STYLE_ASSIGNMENT PRESENTATION_STYLE_ASSIGNMENT;
        public double[] rgb;

        public STYLED_ITEM(object[] StepL, string S)
        {
            string[] funz = GM.CampiFunzione(S);
            REF_LINE = GM.NumeroRiga(funz[2]);
            string[] funz2 = GM.CampiFunzione(funz[1]);
            int indice = GM.NumeroRiga(funz2[0]);
            if (StepL[indice] is string)
            {

                PRESENTATION_STYLE_ASSIGNMENT = new PRESENTATION_STYLE_ASSIGNMENT(StepL, (string)StepL[indice]);
                StepL[indice] = PRESENTATION_STYLE_ASSIGNMENT;
            }
            else
                PRESENTATION_STYLE_ASSIGNMENT = (PRESENTATION_STYLE_ASSIGNMENT)StepL[indice];

            // Each level is tested for null because, for example, a side style with a single field
            // has no fill area. In that case rgb stays null.
            if (PRESENTATION_STYLE_ASSIGNMENT.SURFACE_STYLE_USAGE != null)
            {
                if (PRESENTATION_STYLE_ASSIGNMENT.SURFACE_STYLE_USAGE.SURFACE_SIDE_STYLE != null)
                {
                    if (PRESENTATION_STYLE_ASSIGNMENT.SURFACE_STYLE_USAGE.SURFACE_SIDE_STYLE.SURFACE_STYLE_FILL_AREA != null)
                    {
                        this.rgb = PRESENTATION_STYLE_ASSIGNMENT.SURFACE_STYLE_USAGE.SURFACE_SIDE_STYLE.SURFACE_STYLE_FILL_AREA.FILL_AREA_STYLE.FILL_AREA_STYLE_COLOUR.rgb;
                    }
                }
            }
        }
    }
}
