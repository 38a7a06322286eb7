/*
 * Links a Macro1 relationship group and a PRODUCT_DEFINITION_SHAPE, taking campi[0] and campi[1]
 * as their references. Each is resolved through StepL: it is parsed once from its record string
 * and then cached in the slot, so other records reuse the same object.
 */
namespace DrataTec
{
    public class CONTEXT_DEPENDENT_SHAPE_REPRESENTATION
    {
        public PRODUCT_DEFINITION_SHAPE PRODUCT_DEFINITION_SHAPE;
        public Macro1 Macro1;
        public CONTEXT_DEPENDENT_SHAPE_REPRESENTATION(StepAssembly2 SA, object[] StepL, string S)
        {

            //#162=CONTEXT_DEPENDENT_SHAPE_REPRESENTATION(#161,#168);
            string[] campi = GM.CampiFunzione(S);
            int IDt = GM.NumeroRiga(campi[0]);
            if (StepL[IDt] is string)
            {
                Macro1 = new Macro1(SA , StepL, (string)StepL[IDt]);
                StepL[IDt] = Macro1;
            }
            else
                Macro1 = (Macro1)StepL[IDt];

            IDt = GM.NumeroRiga(campi[1]);
            if (StepL[IDt] is string)
            {
                PRODUCT_DEFINITION_SHAPE = new PRODUCT_DEFINITION_SHAPE(StepL, (string)StepL[IDt]);
                StepL[IDt] = PRODUCT_DEFINITION_SHAPE;
            }
            else
                PRODUCT_DEFINITION_SHAPE = (PRODUCT_DEFINITION_SHAPE)StepL[IDt];

        }

    }
}
