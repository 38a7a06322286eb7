/*
 * Resolves the colour reference in field 1 to either a COLOUR_RGB or a
 * DRAUGHTING_PRE_DEFINED_COLOUR, and caches a newly built object in StepL. At most one of the two
 * fields is set, and rgb reads from whichever one is present.
 */
using MileLin;
namespace DrataTec
{
    public class FILL_AREA_STYLE_COLOUR
    {

        COLOUR_RGB COLOUR_RGB;
        DRAUGHTING_PRE_DEFINED_COLOUR DRAUGHTING_PRE_DEFINED_COLOUR;
        /// <summary>
        /// Prefers COLOUR_RGB. Returns null when the reference matched neither colour type, because
        /// the constructor then leaves both fields unset.
        /// </summary>
        public double[] rgb { get { if (COLOUR_RGB != null) return COLOUR_RGB.rgb; if (DRAUGHTING_PRE_DEFINED_COLOUR != null) return DRAUGHTING_PRE_DEFINED_COLOUR.rgb; return null; } }



        public FILL_AREA_STYLE_COLOUR(object[] StepL, string S)
        {
            string[] funz = GM.CampiFunzione(S);
            int indice = GM.NumeroRiga(funz[1]);
            if (StepL[indice] is string)
            {
                // Matching is by substring in the raw text. A string containing neither name stays
                // in StepL unchanged.
                if (((string)StepL[indice]).Contains("COLOUR_RGB"))
                {

                    StepL[indice] = COLOUR_RGB = new COLOUR_RGB((string)StepL[indice]);
                    return;
                }
                else if (((string)StepL[indice]).Contains("DRAUGHTING_PRE_DEFINED_COLOUR"))
                {
                    StepL[indice] = DRAUGHTING_PRE_DEFINED_COLOUR = new DRAUGHTING_PRE_DEFINED_COLOUR((string)StepL[indice]);
                    return;
                }
            }
            else
            {
                // An already built object of any other type also leaves both fields null.
                if (StepL[indice] is COLOUR_RGB)
                {
                    COLOUR_RGB = (COLOUR_RGB)StepL[indice];
                    return;
                }
                else if (StepL[indice] is DRAUGHTING_PRE_DEFINED_COLOUR)
                {
                    DRAUGHTING_PRE_DEFINED_COLOUR = (DRAUGHTING_PRE_DEFINED_COLOUR)StepL[indice];
                    return;
                }
            }

        }
    }
}
