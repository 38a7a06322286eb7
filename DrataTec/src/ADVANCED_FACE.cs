/*
 * Builds a face from its record: the bound references become FACE_BOUND objects in BL,
 * SA.LeggiSuperficie resolves the surface reference, and campi[3] sets the orientation flag. Each
 * referenced entity is looked up in StepL. A slot that still holds a record string is parsed once
 * and then overwritten with the built object, so later references share that object.
 */
using System;
using MileLin;

/// <summary>
/// Conserva gli orientamenti delle facce dell'oggetto, per ciascuna faccia ci sono multipli domini ai bordi.
/// </summary>
namespace DrataTec
{
    public class ADVANCED_FACE
    {
        public string s;
        public bool versoAF;
        public SURFACE SURFACE;
        public FACE_BOUND[] BL;

        public double[] rgb;

        public FacciaBly FBly;


        /// <summary>
        /// The constructor replaces '#' with a space before splitting, so the items reaching here
        /// carry no '#'. Each index both reads and updates StepL, so a bound shared by several
        /// faces is built only once.
        /// </summary>
        public void LeggiBL( StepAssembly2 SA, object[] StepL, string[] campi2)
        {
            int[] intss = GM.IntegerArray(campi2);
            BL = new FACE_BOUND[intss.Length];
            for (int i = 0; i < intss.Length; i++)
            {
                int IDt = intss[i];
                if (StepL[IDt] is string)
                {
                    BL[i] = new FACE_BOUND(SA, StepL, (string)StepL[IDt]);
                    StepL[IDt] = BL[i];
                }
                else
                    BL[i] = (FACE_BOUND)StepL[IDt];
            }
        }
        public ADVANCED_FACE()
        { }
        public ADVANCED_FACE(StepAssembly2 SA, object[] StepL, string S)
        {
            s = S;
            string[] campi;
            //C               11       87 #400=ADVANCED_FACE('',(#389),#391,.T.);
           
            campi = GM.CampiFunzione(S.Replace('#', ' '));

            string[] campi2 = GM.CampiFunzione( campi[1]);
            // An empty bound list leaves BL null, because LeggiBL runs only when the first item is
            // not blank.
            if (campi2.Length > 0)
                if (campi2[0].Trim().Length > 0)
                    LeggiBL( SA, StepL, campi2);

            int IDt = GM.NumeroRiga(campi[2]);
            if (StepL[IDt] is string)
            {
                // The name passed to SA.LeggiSuperficie is the text before the first '(', trimmed;
                // for example PLANE for PLANE('',#145).
                SURFACE = SA.LeggiSuperficie( ((string)StepL[IDt]).Split('(')[0].Trim(), (string)StepL[IDt]);
                StepL[IDt] = SURFACE;
            }
            else
                SURFACE = (SURFACE)StepL[IDt];
            versoAF = campi[3].Trim() != ".F.";
        }

    }
}
