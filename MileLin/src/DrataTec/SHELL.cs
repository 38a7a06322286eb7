/*
 * Builds closed and open shells the same way. In each, '#' becomes a space and field 1 is split
 * into face reference strings. The inherited LeggiAdvancedFaces then reads those faces through
 * StepL.
 */
using System;
using System.Collections.Generic;
using MileLin;

namespace DrataTec
{
    public class CLOSED_SHELL: STEP_MODEL
    {
        public CLOSED_SHELL(StepAssembly2 SA, object[] StepL, string S):base(S)
        {
            List<string> Campi = GM.CampiFunzione(S.Replace('#',' '));
            List<string> nrL = GM.CampiFunzione(Campi[1]);

            LeggiAdvancedFaces(SA, StepL, nrL);
        }
    }
    public class OPEN_SHELL: STEP_MODEL
    {
        public OPEN_SHELL(StepAssembly2 SA, object[] StepL, string S)
            : base(S)
        {
            List<string> Campi = GM.CampiFunzione(S.Replace('#', ' '));
            List<string> nrL = GM.CampiFunzione(Campi[1]);

            LeggiAdvancedFaces(SA, StepL, nrL);
        }
    }
}
