/*
 * Turns '#' into spaces, then passes the reference list in field 1 to the inherited
 * LeggiAdvancedFaces.
 */
using System;
using MileLin;
namespace DrataTec
{
    public class CLOSED_SHELL : STEP_MODEL
    {
        public CLOSED_SHELL(StepAssembly2 SA, object[] StepL, string S)
        {

            string[] funz = GM.CampiFunzione(S.Replace('#', ' '));
            string[] funz2 = GM.CampiFunzione(funz[1]);
            LeggiAdvancedFaces(SA, StepL, funz2);
        }
    }
}
