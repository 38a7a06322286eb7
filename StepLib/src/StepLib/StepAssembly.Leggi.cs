using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace StepLib
{
    public partial class StepAssembly
    {
        /// <summary>
        /// Reads a STEP file into Parti: one StepPart per PRODUCT_DEFINITION that has a
        /// SHAPE_DEFINITION_REPRESENTATION, its solids read through LeggiDatiParte, and one
        /// StepComponent per CONTEXT_DEPENDENT_SHAPE_REPRESENTATION, added to its parent's SC.
        /// TOPAss is the part that is no one's component.
        /// </summary>
        public void LeggiStepFile(string FileName)
        {
            // StepL[N] holds the text after "#N=", ';' included, with the blanks outside quotes
            // dropped, since the readers test the entity names with StartsWith. Numbers not in the
            // file stay "".
            Dictionary<int, string> Righe = new Dictionary<int, string>();
            StringBuilder Riga = new StringBuilder();
            bool InStringa = false;
            int MaxRiga = 0;
            foreach (char c in File.ReadAllText(FileName))
            {
                if (c == '\'') InStringa = !InStringa;
                if (!InStringa && char.IsWhiteSpace(c)) continue;
                Riga.Append(c);
                if (InStringa || c != ';') continue;
                string S = Riga.ToString();
                Riga.Clear();
                int uguale = S.IndexOf('=');
                if (!S.StartsWith("#") || uguale < 0) continue; // header statements, DATA, ENDSEC
                int n = GM.NumeroRiga(S.Substring(0, uguale));
                Righe[n] = S.Substring(uguale + 1);
                MaxRiga = Math.Max(MaxRiga, n);
            }
            string[] StepL = new string[MaxRiga + 1];
            for (int i = 0; i <= MaxRiga; i++)
                StepL[i] = Righe.ContainsKey(i) ? Righe[i] : "";

            // Without a DEGREE unit the angles are in radians, and the face reader converts them.
            bool useDeg = false;
            foreach (string S in StepL)
                if (S.Contains("CONVERSION_BASED_UNIT('DEGREE'")) useDeg = true;

            Parti.Clear();
            for (int i = 0; i <= MaxRiga; i++)
            {
                if (!StepL[i].StartsWith("SHAPE_DEFINITION_REPRESENTATION(")) continue;
                string[] Campi = GM.CampiFunzione(StepL[i]);
                StepPart P = new StepPart();
                P.SHAPE_DEFINITION_REPRESENTATION = i;
                P.PRODUCT_DEFINITION_SHAPE = GM.NumeroRiga(Campi[0]);
                P.SHAPE_REPRESENTATION = GM.NumeroRiga(Campi[1]);
                P.PRODUCT_DEFINITION = GM.NumeroRiga(GM.CampiFunzione(StepL[P.PRODUCT_DEFINITION_SHAPE])[2]);
                if (!StepL[P.PRODUCT_DEFINITION].StartsWith("PRODUCT_DEFINITION(")) continue;
                // The solids sit in an ADVANCED_BREP_SHAPE_REPRESENTATION, either the shape
                // representation itself or one tied to it by a SHAPE_REPRESENTATION_RELATIONSHIP.
                if (StepL[P.SHAPE_REPRESENTATION].StartsWith("ADVANCED_BREP_SHAPE_REPRESENTATION"))
                    P.ADVANCED_BREP_SHAPE_REPRESENTATION = P.SHAPE_REPRESENTATION;
                for (int j = 0; j <= MaxRiga && P.ADVANCED_BREP_SHAPE_REPRESENTATION == 0; j++)
                {
                    if (!StepL[j].StartsWith("SHAPE_REPRESENTATION_RELATIONSHIP(")) continue;
                    Campi = GM.CampiFunzione(StepL[j]);
                    int R1 = GM.NumeroRiga(Campi[2]), R2 = GM.NumeroRiga(Campi[3]);
                    if (R1 == P.SHAPE_REPRESENTATION && StepL[R2].StartsWith("ADVANCED_BREP_SHAPE_REPRESENTATION"))
                        P.ADVANCED_BREP_SHAPE_REPRESENTATION = R2;
                    else if (R2 == P.SHAPE_REPRESENTATION && StepL[R1].StartsWith("ADVANCED_BREP_SHAPE_REPRESENTATION"))
                        P.ADVANCED_BREP_SHAPE_REPRESENTATION = R1;
                }
                if (P.ADVANCED_BREP_SHAPE_REPRESENTATION != 0)
                    P.LeggiDatiParte(StepL, useDeg);
                Parti.Add(P);
            }

            // Components: the relationship carries the placement, the shape definition the
            // NEXT_ASSEMBLY_USAGE_OCCURRENCE that names the parent and the child definitions.
            List<StepPart> Figli = new List<StepPart>();
            for (int i = 0; i <= MaxRiga; i++)
            {
                if (!StepL[i].StartsWith("CONTEXT_DEPENDENT_SHAPE_REPRESENTATION(")) continue;
                string[] Campi = GM.CampiFunzione(StepL[i]);
                StepComponent C = new StepComponent();
                C.REPRESENTATION_RELATIONSHIP = GM.NumeroRiga(Campi[0]);
                C.PRODUCT_DEFINITION_SHAPE = GM.NumeroRiga(Campi[1]);
                C.LeggiDatiComponente(StepL);
                StepPart Figlio = Parti.Find(P => P.PRODUCT_DEFINITION == C.PRODUCT_DEFINITION);
                C.ParentPart = Parti.Find(P => P.PRODUCT_DEFINITION == C.PARENT_PRODUCT_DEFINITION);
                if (Figlio == null || C.ParentPart == null) continue;
                C.SP = Figlio;
                C.ParentPart.SC.Add(C);
                Figli.Add(Figlio);
            }
            TOPAss = Parti.Find(P => !Figli.Contains(P));
        }
    }
}
