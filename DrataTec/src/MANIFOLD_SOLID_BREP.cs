/*
 * Wraps one closed shell. It resolves the shell reference in field 1, caching it in StepL, and
 * exposes the shell's faces as its own. Field 0, without its quotes, is kept as Nome.
 */
using MileLin;
using System.Collections.Generic;

namespace DrataTec
{
    public class MANIFOLD_SOLID_BREP : STEP_MODEL
    {
        public CLOSED_SHELL CLOSED_SHELL;
        string Nome;
        public MANIFOLD_SOLID_BREP(StepAssembly2 SA, object[] StepL, string S)
        {
            string[] funz = GM.CampiFunzione(S);
            this.Nome = funz[0].Trim('\'');
            int indice = GM.NumeroRiga(funz[1]);
            if (StepL[indice] is string)
            {
                this.CLOSED_SHELL = new CLOSED_SHELL(SA, StepL, (string)StepL[indice]);
                StepL[indice] = this.CLOSED_SHELL;
            }
            else
            {
                this.CLOSED_SHELL = (CLOSED_SHELL)StepL[indice];
            }
			
			// The shell is taken out of SA.STEP_MODELL. Its faces are then reached through this
			// solid's ADVANCED_FACEs, which refers to the same array as the shell.
			SA.STEP_MODELL.Remove(this.CLOSED_SHELL);
            
			ADVANCED_FACEs = CLOSED_SHELL.ADVANCED_FACEs;

        }

    }
}
