/*
 * Builds a solid from its closed shell, resolving the shell through StepL, caching it there, and
 * reusing the shell's face array as the solid's own faces.
 */
using System;
using System.Collections.Generic;
using MileLin;

namespace DrataTec
{
    public class MANIFOLD_SOLID_BREP : STEP_MODEL
    {
        public CLOSED_SHELL CLOSED_SHELL;

        private string Nome;

        public MANIFOLD_SOLID_BREP(StepAssembly2 SA, object[] StepL, string S)
            : base(S)
        {
            List<string> Campi = GM.CampiFunzione(S);
            Nome =  Campi[0].Trim('\'');

            int nr = GM.NumeroRiga(Campi[1]);
            if (StepL[nr] is string)
            {
                CLOSED_SHELL = new CLOSED_SHELL(SA, StepL, (string)StepL[nr]);
                StepL[nr] = CLOSED_SHELL;
            }
            else
            {
                CLOSED_SHELL = (CLOSED_SHELL)StepL[nr];
            }

            // The shell is taken out of the assembly's model list, so its faces are reached
            // through this solid rather than as a model of their own.
            SA.STEP_MODELL.Remove(CLOSED_SHELL);

            ADVANCED_FACEs = CLOSED_SHELL.ADVANCED_FACEs;
        }

    }
}
