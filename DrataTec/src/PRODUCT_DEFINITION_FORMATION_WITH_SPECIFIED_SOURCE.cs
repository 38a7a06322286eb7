/*
 * Resolves the PRODUCT referenced in field 2. It is parsed from StepL text only once, and the
 * built object replaces the text in that slot, so later references share it.
 */
using MileLin;
namespace DrataTec
{
    public class PRODUCT_DEFINITION_FORMATION_WITH_SPECIFIED_SOURCE
    {
        public PRODUCT PRODUCT;
        public PRODUCT_DEFINITION_CONTEXT PRODUCT_DEFINITION_CONTEXT;
        public PRODUCT_DEFINITION_FORMATION_WITH_SPECIFIED_SOURCE(object[] StepL, string S)
        {
            string[] funz = GM.CampiFunzione(S);

            int indice = GM.NumeroRiga(funz[2]);
            if (StepL[indice] is string)
            {
                this.PRODUCT = new PRODUCT(StepL, (string)StepL[indice]);
                StepL[indice] = this.PRODUCT;
            }
            else
                this.PRODUCT = (PRODUCT)StepL[indice];
        }
    }
}
