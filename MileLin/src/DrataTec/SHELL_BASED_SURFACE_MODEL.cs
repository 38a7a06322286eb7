/*
 * Builds a surface model from a list of shells, resolving each one through StepL and collecting
 * all of their faces into one array in reference order.
 */
using System;
using System.Collections.Generic;
using MileLin;

namespace DrataTec
{
    class SHELL_BASED_SURFACE_MODEL : STEP_MODEL
    {
        public STEP_MODEL[] STEP_MODELs;
        private string Nome;

        public SHELL_BASED_SURFACE_MODEL(StepAssembly2 SA, object[] StepL, string S)
            : base(S)
        {
            List<string> Campi = GM.CampiFunzione(S.Replace('#',' '));
            Nome = Campi[0].Trim('\'');

            List<string> Campi2 = GM.CampiFunzione(Campi[1]);

            int nr;
            int[] nrL = GM.IntegerArray(Campi2);
            STEP_MODELs = new STEP_MODEL[nrL.Length];

            List<ADVANCED_FACE> AdvancedFacesList = new List<ADVANCED_FACE>();

            for (int i=0;i<nrL.Length;i++)
            {
                nr = nrL[i];

                if (StepL[nr] is string)
                {
                    //Mi serve una sola volta.
                    string s = (string)StepL[nr];
                    // The entity name is the text before the first "(", so "OPEN_SHELL('',(#5))"
                    // gives "OPEN_SHELL". LeggiModello uses that name, together with the full text
                    // and the slot number, to pick what to build.
                    if (s.Contains("("))
                        s = s.Substring(0, s.IndexOf("(")).Trim();
                    STEP_MODELs[i] = (STEP_MODEL)SA.LeggiModello(s, (string)StepL[nr], nr);
                    StepL[nr] = STEP_MODELs[i];
                }
                else
                {
                    STEP_MODELs[i] = (STEP_MODEL)StepL[nr];
                }

                // Faces are appended shell by shell, so the shells listed first contribute the
                // first faces.
                AdvancedFacesList.AddRange(STEP_MODELs[i].ADVANCED_FACEs);
            }

            ADVANCED_FACEs = AdvancedFacesList.ToArray();
        }

    }
}
