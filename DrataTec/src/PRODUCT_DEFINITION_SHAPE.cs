/*
 * Resolves field 2 to either a PRODUCT_DEFINITION or a NEXT_ASSEMBLY_USAGE_OCCURRENCE, and caches
 * a newly built object in StepL. The PRODUCT_DEFINITION property returns the direct definition
 * when it is set. Otherwise it takes the definition from the occurrence on first read and keeps it
 * in the backing field, so the occurrence must be resolved before that read.
 */
using System;
using MileLin;
namespace DrataTec
{
    public class PRODUCT_DEFINITION_SHAPE
    {
        PRODUCT_DEFINITION PRODUCT_DEFINITION_;
        public NEXT_ASSEMBLY_USAGE_OCCURRENCE NEXT_ASSEMBLY_USAGE_OCCURRENCE;
        public PRODUCT_DEFINITION PRODUCT_DEFINITION { get { if (PRODUCT_DEFINITION_ != null) return PRODUCT_DEFINITION_; if (NEXT_ASSEMBLY_USAGE_OCCURRENCE != null) PRODUCT_DEFINITION_ = NEXT_ASSEMBLY_USAGE_OCCURRENCE.PRODUCT_DEFINITION; return PRODUCT_DEFINITION_; } set { PRODUCT_DEFINITION_ = value; } }

        public PRODUCT_DEFINITION_SHAPE(object[] StepL, string S)
        {

            string[] funz = GM.CampiFunzione(S);

            int indice = GM.NumeroRiga(funz[2]);
            if (StepL[indice] is string)
            {
                string S2 = (string)StepL[indice];
                // The test uses StartsWith, so the record text must begin with the entity name.
                // Any other name shows a message box naming the record and leaves both references
                // null.
                if (S2.StartsWith("PRODUCT_DEFINITION"))
                {
                    PRODUCT_DEFINITION = new PRODUCT_DEFINITION(StepL, S2);
                    StepL[indice] = PRODUCT_DEFINITION;
                }
                else if (S2.StartsWith("NEXT_ASSEMBLY_USAGE_OCCURRENCE"))
                {
                    NEXT_ASSEMBLY_USAGE_OCCURRENCE = new NEXT_ASSEMBLY_USAGE_OCCURRENCE(StepL, S2);
                    StepL[indice] = NEXT_ASSEMBLY_USAGE_OCCURRENCE;
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("Add " + S2);
                }
            }
            else
                if (StepL[indice] is PRODUCT_DEFINITION)
            {
                PRODUCT_DEFINITION = (PRODUCT_DEFINITION)StepL[indice];
            }
            else if (StepL[indice] is NEXT_ASSEMBLY_USAGE_OCCURRENCE)
            {
                NEXT_ASSEMBLY_USAGE_OCCURRENCE = (NEXT_ASSEMBLY_USAGE_OCCURRENCE)StepL[indice];
            }
        }
    }
}
