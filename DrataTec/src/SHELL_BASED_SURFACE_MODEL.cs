/*
 * Gathers the faces of every open shell listed in field 1 into one ADVANCED_FACEs array, keeping
 * shell order. Each shell is built from StepL text on first use and cached there. A shell listed
 * twice therefore adds its faces twice.
 */
using System;
using MileLin;
using System.Collections.Generic;
namespace DrataTec
{
    //MANIFOLD SURFACE SHAPE REPRESENTATION
    class SHELL_BASED_SURFACE_MODEL : STEP_MODEL
    {
        public OPEN_SHELL[] OPEN_SHELLs;
        string Nome;
        public SHELL_BASED_SURFACE_MODEL(StepAssembly2 SA, object[] StepL, string S)
        {
            string[] funz = GM.CampiFunzione(S.Replace('#', ' '));
            this.Nome = funz[0].Trim('\'');
            string[] funz2 = GM.CampiFunzione(funz[1]);
            int[] data = GM.IntegerArray(funz2);
            OPEN_SHELLs = new OPEN_SHELL[data.Length];
            List<ADVANCED_FACE> AFL = new List<ADVANCED_FACE>();
            for (int i = 0; i < data.Length; i++)
            {
                int indice = data[i];
                if (StepL[indice] is string)
                {
                    OPEN_SHELLs[i] = new OPEN_SHELL(SA, StepL, (string)StepL[indice]);
                    StepL[indice] = OPEN_SHELLs[i];
                }
                else
                {
                    // A cached entry must be an OPEN_SHELL for the cast to succeed.
                    OPEN_SHELLs[i] = (OPEN_SHELL)StepL[indice];
                }

                AFL.AddRange(OPEN_SHELLs[i].ADVANCED_FACEs);
            }
            ADVANCED_FACEs = AFL.ToArray();
        }
    }
}
