/*
 * Links a product definition to its formation in field 2 and its context in field 3. Each is built
 * from StepL text on first use and cached in the same slot. Fields 0 and 1 are kept as they stand,
 * quotes included, in Nome1 and Nome2.
 */
using System;
using MileLin;
namespace DrataTec
{
    public class PRODUCT_DEFINITION
    {

        public PRODUCT_DEFINITION_FORMATION_WITH_SPECIFIED_SOURCE PRODUCT_DEFINITION_FORMATION_WITH_SPECIFIED_SOURCE;
        public PRODUCT_DEFINITION_CONTEXT PRODUCT_DEFINITION_CONTEXT;
        string Nome1, Nome2;
        public PRODUCT_DEFINITION(object[] StepL, string S)
        {

            // Replacing '#' with a space applies to every field, including the two names kept as
            // they are.
            string[] funz = GM.CampiFunzione(S.Replace('#', ' '));
            Nome1 = funz[0]; Nome2 = funz[1];
            int indice = GM.NumeroRiga(funz[2]);
            if (StepL[indice] is string)
            {
                this.PRODUCT_DEFINITION_FORMATION_WITH_SPECIFIED_SOURCE = new PRODUCT_DEFINITION_FORMATION_WITH_SPECIFIED_SOURCE(StepL, (string)StepL[indice]);
                StepL[indice] = this.PRODUCT_DEFINITION_FORMATION_WITH_SPECIFIED_SOURCE;
            }
            else
                this.PRODUCT_DEFINITION_FORMATION_WITH_SPECIFIED_SOURCE = (PRODUCT_DEFINITION_FORMATION_WITH_SPECIFIED_SOURCE)StepL[indice];

            // The formation is resolved first, so its PRODUCT is already cached in StepL before
            // the context is looked up.
            indice = GM.NumeroRiga(funz[3]);
            if (StepL[indice] is string)
            {
                this.PRODUCT_DEFINITION_CONTEXT = new PRODUCT_DEFINITION_CONTEXT(StepL, (string)StepL[indice]);
                StepL[indice] = this.PRODUCT_DEFINITION_CONTEXT;
            }
            else
                this.PRODUCT_DEFINITION_CONTEXT = (PRODUCT_DEFINITION_CONTEXT)StepL[indice];
        }
    }
}
