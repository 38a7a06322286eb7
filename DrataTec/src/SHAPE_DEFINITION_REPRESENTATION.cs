/*
 * Pairs a PRODUCT_DEFINITION_SHAPE from field 0 with a SHAPE_REPRESENTATION from field 1,
 * resolving each from StepL and caching the built objects there. The shape is resolved first, so
 * the product chain is parsed before the representation's items.
 */
using MileLin;
namespace DrataTec
{
    public class SHAPE_DEFINITION_REPRESENTATION
    {

        public PRODUCT_DEFINITION_SHAPE PRODUCT_DEFINITION_SHAPE;
        public SHAPE_REPRESENTATION SHAPE_REPRESENTATION;
        public SHAPE_DEFINITION_REPRESENTATION(StepAssembly2 SA, object[] StepL, string S)
        {

            string[] funz = GM.CampiFunzione(S);


            int indice = GM.NumeroRiga(funz[0]);
            if (StepL[indice] is string)
            {
                this.PRODUCT_DEFINITION_SHAPE = new PRODUCT_DEFINITION_SHAPE(StepL, (string)StepL[indice]);
                StepL[indice] = this.PRODUCT_DEFINITION_SHAPE;
            }
            else
                this.PRODUCT_DEFINITION_SHAPE = (PRODUCT_DEFINITION_SHAPE)StepL[indice];

            indice = GM.NumeroRiga(funz[1]);
            if (StepL[indice] is string)
            {
                string S2= (string)StepL[indice];
                this.SHAPE_REPRESENTATION = new SHAPE_REPRESENTATION(SA, StepL,S2);
                StepL[indice] = this.SHAPE_REPRESENTATION;
               
              
              
               // Only a newly built representation is added to SA.SHAPE_REPRESENTATIONL, so one
               // reached again through StepL is not added twice here.
               SA.SHAPE_REPRESENTATIONL.Add(this.SHAPE_REPRESENTATION);
            }
            else
                this.SHAPE_REPRESENTATION = (SHAPE_REPRESENTATION)StepL[indice];
        }
    }
}
