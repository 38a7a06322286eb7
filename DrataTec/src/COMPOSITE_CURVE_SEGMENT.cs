/*
 * Holds two loop-building types. COMPOSITE_CURVE_SEGMENT turns a segment record into an
 * ORIENTED_EDGE whose edge has only a curve, and EDGE_LOOP collects the oriented edges of a loop.
 * Both resolve references through StepL, parsing a record string once and storing the object back
 * into its slot.
 */
namespace DrataTec
{
    /// <summary>
    /// Rappresenta una generica curva composta
    /// </summary>
    public class COMPOSITE_CURVE_SEGMENT : ORIENTED_EDGE
    {
        public COMPOSITE_CURVE_SEGMENT(StepAssembly2 SA, object[] StepL, string S)
        {
            //#1021=COMPOSITE_CURVE_SEGMENT(.T.,.T.,#820))
            //#642=COMPOSITE_CURVE_SEGMENT(.T.,.T.,#648);
            string[] campi;
            campi = GM.CampiFunzione(S);
            // Unlike ORIENTED_EDGE, only an exact .T. gives true here; any other text, including
            // text with spaces, gives false.
            versoEF = campi[1] == ".T.";
            int IDt = GM.NumeroRiga(campi[2]);
            // A new EDGE_CURVE is created for each segment and is not stored in StepL, though its
            // constructor adds it to SA.EDGE_CURVEL. This edge has no vertices.
            this.EDGE_CURVE = new EDGE_CURVE(SA); 
            this.EDGE_CURVE.versoE = true;
            if (StepL[IDt] is string)
            {
                this.EDGE_CURVE.SC = SA.LeggiCurva((string)StepL[IDt]);
                StepL[IDt] = this.EDGE_CURVE.SC;
            }
            else
                this.EDGE_CURVE.SC = (STEP_CURVE)StepL[IDt];
        }
    }


    public class EDGE_LOOP
    {
        public ORIENTED_EDGE[] ORIENTED_EDGEs;
        public EDGE_LOOP()
        {
        }

        public EDGE_LOOP(StepAssembly2 SA, object[] StepL, string S)
        {
            //#280=EDGE_LOOP('',(#281,#283,#285,#286));
            string[] campi;
            campi = GM.CampiFunzione(S);
            string[] campi2 = GM.CampiFunzione(campi[1]);
            ORIENTED_EDGEs = new ORIENTED_EDGE[campi2.Length];
            int IDt;
            for (int i = 0; i < campi2.Length; i++)
            {

                IDt = GM.NumeroRiga(campi2[i]);
                if (StepL[IDt] is string)
                {
                    ORIENTED_EDGEs[i] = new ORIENTED_EDGE(SA, StepL, (string)StepL[IDt]);
                    StepL[IDt] = ORIENTED_EDGEs[i];
                }
                else
                    ORIENTED_EDGEs[i] = (ORIENTED_EDGE)StepL[IDt];

            }

        }
    }
}
