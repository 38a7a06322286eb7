/*
 * Builds objects for several STEP entity kinds from their raw text. The three context classes only
 * split their field text. PRODUCT and the category class keep a few parsed values.
 * SHAPE_REPRESENTATION_RELATIONSHIP resolves two representation references through the shared
 * StepL table, where each slot holds either an entity's unparsed string or the object already
 * built from it. It then records itself in the assembly's relationship list.
 */
using System;
using System.Collections.Generic;
using MileLin;

namespace DrataTec
{
    class APPLICATION_CONTEXT
    {
        public APPLICATION_CONTEXT(string S)
        {
            List<string> Campi = GM.CampiFunzione(S);
        }
    }
    class APPLICATION_PROTOCOL_DEFINITION
    {
        public APPLICATION_PROTOCOL_DEFINITION(string S)
        {
            List<string> Campi = GM.CampiFunzione(S);
        }
    }
    class PRODUCT_CONTEXT
    {
        public PRODUCT_CONTEXT(string S)
        {
            List<string> Campi = GM.CampiFunzione(S);
        }
    }
    public class PRODUCT
    {
        public string PartName;
        public PRODUCT(object[] StepL, string S)
        {
            // '#' is replaced by a space before splitting, so reference fields such as Campi[3]
            // parse as plain numbers.
            List<string> Campi = GM.CampiFunzione(S.Replace('#', ' '));
            PartName = Campi[0].Trim('\'');
            // A trailing ".1" is cut off the quoted name, so 'Part.1' becomes "Part"; a name
            // without that suffix is kept whole.
            if (PartName.EndsWith(".1"))
                PartName = PartName.Substring(0, PartName.Length - 2);
            int[] nrL = GM.IntegerArray(GM.CampiFunzione(Campi[3]));
        }
    }
    class PRODUCT_RELATED_PRODUCT_CATEGORY
    {
        public int[] fileds2;
        public PRODUCT_RELATED_PRODUCT_CATEGORY(string S)
        {
            List<string> Campi = GM.CampiFunzione(S.Replace('#', ' '));

            // Field 2 is read as a list of integers, with '#' already turned into spaces.
            fileds2 = GM.IntegerArray(GM.CampiFunzione(Campi[2]));
        }

    }
    public class SHAPE_REPRESENTATION_RELATIONSHIP
    {
        public SHAPE_REPRESENTATION ADVANCED_BREP_SHAPE_REPRESENTATION;
        public SHAPE_REPRESENTATION SHAPE_REPRESENTATION;
        public SHAPE_REPRESENTATION_RELATIONSHIP(StepAssembly2 SA, object[] StepL, string S, int nr)
        {
            List<string> Campi = GM.CampiFunzione(S);

            // The object is stored in its own slot before its references are resolved, so any
            // lookup of slot nr made while building the referenced representations gets this
            // object rather than its raw string.
            StepL[nr] = this;

            int nr2 = GM.NumeroRiga(Campi[2]);
            // A string slot is still unparsed and is built here; any other value is taken to be a
            // SHAPE_REPRESENTATION already made and is cast.
            if (StepL[nr2] is string)
            {
                SHAPE_REPRESENTATION = new SHAPE_REPRESENTATION(SA, StepL, nr2);
            }
            else
            {
                SHAPE_REPRESENTATION = (SHAPE_REPRESENTATION)StepL[nr2];
            }

            // The field at index 3 fills ADVANCED_BREP_SHAPE_REPRESENTATION, while index 2 above
            // filled SHAPE_REPRESENTATION.
            nr2 = GM.NumeroRiga(Campi[3]);
            if (StepL[nr2] is string)
            {
                ADVANCED_BREP_SHAPE_REPRESENTATION = new SHAPE_REPRESENTATION(SA, StepL, nr2);
            }
            else
            {
                ADVANCED_BREP_SHAPE_REPRESENTATION = (SHAPE_REPRESENTATION)StepL[nr2];
            }

            SA.SHAPE_REPRESENTATION_RELATIONSHIPL.Add(this);
        }
    }
}
