/*
 * Splits a bracketed group of relationship records into its parts and keeps the
 * REPRESENTATION_RELATIONSHIP and REPRESENTATION_RELATIONSHIP_WITH_TRANSFORMATION pieces. The
 * constructor strips spaces, the trailing ';' and the outer parentheses. LeggiMacro1 then cuts one
 * piece per call at the first ')' and recurses on the rest until no ')' remains.
 */
using System;

namespace DrataTec
{
    public class Macro1
    {


        public REPRESENTATION_RELATIONSHIP REPRESENTATION_RELATIONSHIP;
        public REPRESENTATION_RELATIONSHIP_WITH_TRANSFORMATION REPRESENTATION_RELATIONSHIP_WITH_TRANSFORMATION;

        private void LeggiMacro1(StepAssembly2 SA, object[] StepL, string S)
        {
            //#161=(REPRESENTATION_RELATIONSHIP(' '*)REPRESENTATION_RELATIONSHIP_WITH_TRANSFORMATION(#157)SHAPE_REPRESENTATION_RELATIONSHIP())
            if (!S.Contains(")")) return;
            // For example,
            // REPRESENTATION_RELATIONSHIP_WITH_TRANSFORMATION(#157)SHAPE_REPRESENTATION_RELATIONSHIP()
            // yields the piece up to (#157) and then recurses on
            // SHAPE_REPRESENTATION_RELATIONSHIP(). That piece matches neither branch and is
            // skipped, and the empty rest ends the recursion.
            int p = S.IndexOf(')') + 1;
            string S1;
            string nn = S.Substring(0, S.IndexOf("(")).Trim();
            if (nn == "REPRESENTATION_RELATIONSHIP")
            {
                S1 = S.Substring(0, p);
                REPRESENTATION_RELATIONSHIP = new REPRESENTATION_RELATIONSHIP(SA, StepL, S1);
            }
            else if (nn == "REPRESENTATION_RELATIONSHIP_WITH_TRANSFORMATION")
            {
                S1 = S.Substring(0, p);
                REPRESENTATION_RELATIONSHIP_WITH_TRANSFORMATION = new REPRESENTATION_RELATIONSHIP_WITH_TRANSFORMATION(StepL, S1);
            }
            S = S.Substring(p);
            LeggiMacro1(SA, StepL, S);
        }


        public Macro1(StepAssembly2 SA, object[] StepL , string S)
        {
          //C               11       34 #161=(REPRESENTATION_RELATIONSHIP(' '*)REPRESENTATION_RELATIONSHIP_WITH_TRANSFORMATION(#157)SHAPE_REPRESENTATION_RELATIONSHIP());
            S =  S.Trim().Trim(';');
            S = S.Substring(1, S.Length - 2);

            LeggiMacro1(SA , StepL , S);
        }
    }
}
