/*
 * Resolves the two representations named in fields 2 and 3, building each from StepL text if
 * needed and caching it. Only the representation from field 2 is added to SA.SHAPE_REPRESENTATIONL
 * when newly built. The one from field 3 is cached but not listed.
 */
using MileLin;
namespace DrataTec
{
    public class SHAPE_REPRESENTATION_RELATIONSHIP
    {

        public SHAPE_REPRESENTATION ADVANCED_BREP_SHAPE_REPRESENTATION;
        public SHAPE_REPRESENTATION SHAPE_REPRESENTATION;
        public SHAPE_REPRESENTATION_RELATIONSHIP(StepAssembly2 SA, object[] StepL, string S)
        {
            string[] funz2 = GM.CampiFunzione(S);
            int indice = GM.NumeroRiga(funz2[2]);
            if (StepL[indice] is string)
            {
                this.SHAPE_REPRESENTATION = new SHAPE_REPRESENTATION(SA, StepL, (string)StepL[indice]);
                StepL[indice] = this.SHAPE_REPRESENTATION;
                
                
                
                SA.SHAPE_REPRESENTATIONL.Add(this.SHAPE_REPRESENTATION);
            }
            else
                this.SHAPE_REPRESENTATION = (SHAPE_REPRESENTATION)StepL[indice];


            // Field 2 is resolved first. If fields 2 and 3 name the same index, the second lookup
            // finds the cached object.
            indice = GM.NumeroRiga(funz2[3]);

            if (StepL[indice] is string)
            {
                this.ADVANCED_BREP_SHAPE_REPRESENTATION = new SHAPE_REPRESENTATION(SA, StepL, (string)StepL[indice]);
                StepL[indice] = this.ADVANCED_BREP_SHAPE_REPRESENTATION;
            }
            else
                this.ADVANCED_BREP_SHAPE_REPRESENTATION = (SHAPE_REPRESENTATION)StepL[indice];
        }
    }
}
