/*
 * Reads a representation. Field 0 is its unquoted name, field 1 lists item indices, and field 2 is
 * a reference that becomes a Macro2 cached in StepL. Each item still held as text is handed to
 * SA.LeggiModello under the name before its first '('. The object StepL then holds at that index
 * is kept if it is a STEP_MODEL.
 */
using System;
using MileLin;
namespace DrataTec
{
    public class SHAPE_REPRESENTATION
    {
        public STEP_MODEL[] STEP_MODELs;
        public string field0;
        public Macro2 M2;
        public MileLin.ParteBly PBly;
        public SHAPE_REPRESENTATION(StepAssembly2 SA, object[] StepL, string S)
        {
            string[] funz = GM.CampiFunzione(S.Replace('#', ' '));
            int[] funz2 = GM.IntegerArray(GM.CampiFunzione(funz[1]));
            this.field0 = funz[0].Trim('\'');

            int indice = GM.NumeroRiga(funz[2]);
            if (StepL[indice] is string)
            {
                this.M2 = new Macro2(SA, StepL, (string)StepL[indice]);
                StepL[indice] = this.M2;
            }
            else
                this.M2 = (Macro2)StepL[indice];



            STEP_MODELs = new STEP_MODEL[funz2.Length];

            for (int k = 0; k < funz2.Length; k++)
            {
                indice = funz2[k];
                if (StepL[indice] is string)
                {
                    string S2 = (string)StepL[indice];
                    string nome = S2.Split('(')[0].Trim();
                    SA.LeggiModello(nome, S2, indice);
                }

                // Items that are not STEP_MODELs after reading stay null in STEP_MODELs, so the
                // array can have gaps.
                if (StepL[indice] is STEP_MODEL)
                    STEP_MODELs[k] = (STEP_MODEL)StepL[indice];
            }
        }
    }
}
